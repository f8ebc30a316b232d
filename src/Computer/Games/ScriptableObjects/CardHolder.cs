/*
 * The card source for blackjack. It builds a shoe of six copies of every serialized card, shuffles
 * it, and deals from the front, rebuilding the shoe when it runs empty. Dealt cards are clones
 * with the shared back sprite set on them. GetSpecificCard searches the single-deck list instead
 * and returns a clone without setting the back sprite. If the card is absent, it logs and returns
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using Computer.Games.BlackJack;
using UnityEngine;

namespace Computer.Games.ScriptableObjects
{
    [CreateAssetMenu(fileName = "CardHolder", menuName = "Games/BlackJack/CardHolder", order = 0)]
    public class CardHolder : ScriptableObject
    {
        [SerializeField]
        private List<CardData> cardDataContainer;
        [SerializeField]
        private Sprite backSprite;
        private List<CardData> _cardPool = new List<CardData>();
        private const int DeckCount = 6;

        public void Init()
        {
            GenerateCardPool();
        }
        
        private void GenerateCardPool()
        {
            _cardPool.Clear();
            for (int i = 0; i < DeckCount; i++)
            {
                foreach (var card in cardDataContainer)
                {
                    _cardPool.Add(card);
                }
            }
            Shuffle();
            Shuffle();
            Shuffle();
        }

        private void Shuffle()
        {
            // Sorts by a random key per card and builds a new list; each rebuild calls this three
            // times in a row.
            _cardPool = _cardPool.OrderBy(c => Random.Range(0, 1000)).ToList();
        }
        
        public CardData GetARandomCard()
        {
            if (_cardPool.Count == 0)
            {
                GenerateCardPool();
            }
            // After shuffling, taking index 0 is a random draw; for example, a 52-card list gives
            // 312 deals before a rebuild.
            var card = _cardPool[0];
            _cardPool.RemoveAt(0);
            
            var clone = card.Clone();
            clone.SetCardBackSprite(backSprite);
            return clone;
        }

        public CardData GetSpecificCard(CardSuit cardSuit, CardValue cardValue)
        {
            CardData cardData = cardDataContainer.FirstOrDefault(c => c.CardSuit == cardSuit && c.CardValue == cardValue);
            if (cardData == null)
            {
                Debug.LogError($"Card not found: {cardSuit} {cardValue}");
                return null;
            }
            return cardData.Clone();
        }
    }
}
