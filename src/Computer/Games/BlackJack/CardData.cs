/*
 * Describes one playing card, with its suit, value and face sprite, and flips its on-screen image
 * between the face and a back sprite. Each flip records the face state and, once a hand is set,
 * asks that hand to refresh its value text. Clone copies only the serialized suit, value and
 * sprite, so a copy has no image, back sprite or hand yet.
 */
namespace Computer.Games.BlackJack
{
    using UnityEngine;
    using UnityEngine.UI;

    [System.Serializable]
    public class CardData
    {
        [SerializeField] private CardSuit cardSuit;
        [SerializeField] private CardValue cardValue;
        private bool _isFaceUp = false;

        [SerializeField] private Sprite cardSprite;

        public CardSuit CardSuit => this.cardSuit;

        public CardValue CardValue => this.cardValue;

        public bool IsFaceUp => this._isFaceUp;

        public Sprite CardSprite => this.cardSprite;

        public Image CardImage => this._cardImage;

        private Image _cardImage;
        private Sprite _cardBackSprite;
        private Hand _hand;

        public void SetHand(Hand hand)
        {
            this._hand = hand;
        }

        /// <summary>
        /// Shows the face sprite but leaves _isFaceUp unchanged. SetCardFront or SetCardBack sets
        /// the state.
        /// </summary>
        public void SetCardImage(Image cardImage)
        {
            this._cardImage = cardImage;
            this._cardImage.sprite = cardSprite;
        }

        public void SetCardBackSprite(Sprite cardBackSprite)
        {
            this._cardBackSprite = cardBackSprite;
        }
        /// <summary>
        /// Must follow SetCardImage, since it writes to _cardImage.
        /// </summary>
        public void SetCardBack()
        {
            this._cardImage.sprite = this._cardBackSprite;
            this._isFaceUp = false;
            if (this._hand != null)
            {
                this._hand.UpdateHandValueText();
            }
        }

        public void SetCardFront()
        {
            this._cardImage.sprite = this.cardSprite;
            this._isFaceUp = true;
            if (this._hand != null)
            {
                this._hand.UpdateHandValueText();
            }
        }

        public CardData Clone()
        {
            var ret = new CardData();
            ret.cardSprite = cardSprite;
            ret.cardSuit = cardSuit;
            ret.cardValue = cardValue;
            return ret;
        }
    }
}
