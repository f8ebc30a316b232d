/*
 * Manages the card images for a blackjack table. DrawCard picks card data from the CardHolder,
 * attaches a UI image taken from a pool or cloned from the prefab, and gives that image its own
 * material with a rising render queue so that each newly drawn card renders above earlier ones.
 * DiscardCard hides the image and returns it to the pool. ResetRenderQueue restarts the queue
 * numbering, and Init raises the deck's own image to a queue above the card range.
 */
using System.Collections.Generic;
using Computer.Games.ScriptableObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Computer.Games.BlackJack
{
    public class Deck : MonoBehaviour
    {
        [SerializeField]
        private Image cardPrefab;
        [SerializeField]
        private CardHolder cardHolder;

        /// <summary>
        /// Discarded card images waiting for reuse; they are taken from the front, so the earliest
        /// discarded image is reused first.
        /// </summary>
        private List<Image> _imagePool = new List<Image>();

        /// <summary>
        /// Render queue for the next drawn card; it rises by one per draw until ResetRenderQueue
        /// sets it back to 3010.
        /// </summary>
        private int _currentRenderQueue = 3010;

        public void Init()
        {
            Image cardImage = GetComponent<Image>();
            // The material is copied so that changing its render queue does not affect other
            // images using the same material.
            Material material = Instantiate(cardImage.material);
            // 3900 keeps the deck image in front of the cards, which start at 3010, as long as
            // fewer than 890 cards are drawn between resets.
            material.renderQueue = 3900;
            cardImage.material = material;
        }

        public void ResetRenderQueue()
        {
            _currentRenderQueue = 3010;
        }

        public CardData DrawCard(CardSuit cardSuit = CardSuit.None, CardValue cardValue = CardValue.None)
        {
            // With the default suit of None, a random card is drawn and cardValue is ignored; any
            // other suit requests that exact suit and value.
            CardData cardData = cardSuit == CardSuit.None ? cardHolder.GetARandomCard() : cardHolder.GetSpecificCard(cardSuit, cardValue);
            Image cardImage = GetImage();
            cardData.SetCardImage(cardImage);

            InstanceMaterial(cardImage);
            
            return cardData;
        }

        private void InstanceMaterial(Image cardImage)
        {
            // A pooled image keeps the copy made on its first draw; only its queue changes.
            Material material = cardImage.material == cardPrefab.material ? Instantiate(cardImage.material) : cardImage.material;
            // For example, after a reset the first three draws get queues 3010, 3011 and 3012, so
            // the third card draws over the other two.
            material.renderQueue = _currentRenderQueue;
            _currentRenderQueue++;
            cardImage.material = material;
        }

        public void DiscardCard(CardData cardData)
        {
            Image image = cardData.CardImage;
            image.gameObject.SetActive(false);
            // The image returns to the prefab's position, so the next hand's tween starts from the
            // deck's spot.
            image.rectTransform.anchoredPosition = cardPrefab.rectTransform.anchoredPosition;
            _imagePool.Add(image);
        }

        private Image GetImage()
        {
            if (_imagePool.Count == 0)
            {
                // With an empty pool, a new card image is created as a child of the deck.
                return Instantiate(cardPrefab.gameObject, transform).GetComponent<Image>();
            }
            Image image = _imagePool[0];
            _imagePool.RemoveAt(0);
            image.gameObject.SetActive(true);
            return image;
        }
    }
}
