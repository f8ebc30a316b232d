/*
 * Holds the cards of one blackjack hand, lays them out on screen and computes their score. AddCard
 * stores the card, links it back to this hand, advances the card-count state, tweens every card
 * into place and refreshes the score text. The constructor sets the position reference and score
 * label, and Init then supplies the player, player type and deck. AskForAction and ClearHand rely
 * on those Init values. GetHandValue counts only face-up cards, so a hidden dealer card is left
 * out until ShowHand turns it over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

namespace Computer.Games.BlackJack
{
    [Serializable]
    public class Hand
    {
        private Image _initialPositionReference;
        private HandState _handState;
        private PlayerType _playerType;
        private BlackJackPlayer _blackJackPlayer;
        private Deck _deck;
        private TextMeshProUGUI _handValueText;
        
        public HandState HandState => _handState;
        public PlayerType PlayerType => _playerType;
        public BlackJackPlayer BlackJackPlayer => _blackJackPlayer;
        
        public void SetHandState(HandState handState)
        {
            _handState = handState;
        }

        /// <summary>
        /// Cards in the order they were dealt; the index decides each card's horizontal offset.
        /// </summary>
        private List<CardData> _cards = new List<CardData>();
        
        public Hand(Image initialPositionReference, TextMeshProUGUI handValueText)
        {
            _initialPositionReference = initialPositionReference;
            _handValueText = handValueText;
            // With no cards yet, the label shows 0.
            UpdateHandValueText();
        }

        public void Init(BlackJackPlayer blackJackPlayer, PlayerType playerType, Deck deck)
        {
            _blackJackPlayer = blackJackPlayer;
            _playerType = playerType;
            _deck = deck;
            UpdateHandValueText();
        }

        public void AddCard(CardData cardData)
        {
            _cards.Add(cardData);
            cardData.SetHand(this);
            // Counts the cards up to two and then stays at CardCountMoreThan2; states other than
            // the three count states are left as they are.
            _handState = _handState switch
            {
                HandState.CardCount0 => HandState.CardCount1,
                HandState.CardCount1 => HandState.CardCount2,
                HandState.CardCount2 => HandState.CardCountMoreThan2,
                _ => _handState
            };
            PositionCards();
            UpdateHandValueText();
        }

        private void PositionCards()
        {
            // Cards overlap by half a card width: with a reference 100 units wide, cards 0, 1 and
            // 2 sit at offsets 0, 50 and 100.
            float positionDistance = _initialPositionReference.rectTransform.sizeDelta.x/2;
            
            for (int i = 0; i < _cards.Count; i++)
            {
                CardData card = _cards[i];
                Vector2 initialPos = card.CardImage.rectTransform.anchoredPosition;
                
                Vector2 targetPos = _initialPositionReference.rectTransform.anchoredPosition +
                                    new Vector2(positionDistance * i, 0);
                
                // Each card's own tween moves a local copy of its position over half a second and
                // writes it to the image on every update. Every card is tweened again on each add.
                DOTween.To(() => initialPos, x => initialPos = x, targetPos, 0.5f).OnUpdate(() =>
                {
                    card.CardImage.rectTransform.anchoredPosition = initialPos;
                });
            }
        }

        public int GetHandValue()
        {
            int handValue = 0;
            int aceCount = 0;
            // Aces are only counted here and valued after all other cards, because an ace's value
            // depends on the final total.
            foreach (CardData cardData in _cards.Where(c => c.IsFaceUp))
            {
                if (cardData.CardValue == CardValue.Ace)
                {
                    aceCount++;
                    continue;
                }

                handValue += cardData.CardValue switch
                {
                    CardValue.Two => 2,
                    CardValue.Three => 3,
                    CardValue.Four => 4,
                    CardValue.Five => 5,
                    CardValue.Six => 6,
                    CardValue.Seven => 7,
                    CardValue.Eight => 8,
                    CardValue.Nine => 9,
                    CardValue.Ten => 10,
                    CardValue.Jack => 10,
                    CardValue.Queen => 10,
                    CardValue.King => 10,
                    _ => 0
                };
            }

            for (int i = 0; i < aceCount; i++)
            {
                // An ace counts 11 if that, plus 1 for each ace still left, stays at or under 21.
                // For example, Nine plus two aces gives 9+11+1=21, so the first ace counts 11
                // (total 20). The second would make 31, so it counts 1, for a total of 21.
                if(handValue + 11 + (aceCount - i - 1) > 21)
                {
                    handValue += 1;
                }
                else
                {
                    handValue += 11;
                }
            }
            
            return handValue;
        }

        public void AskForAction(Action<Hand> hitAction = null, Action<Hand> standAction = null,
            Action<Hand> doubleAction = null, Action<Hand> splitAction = null)
        {
            // The unused callbacks default to null and are passed on unchanged to the player.
            BlackJackPlayer.AskForAction(this, hitAction, standAction, doubleAction, splitAction);
        }

        public void ShowHand()
        {
            // Turns the second dealt card face up, so the hand must hold at least two cards.
            _cards[1].SetCardFront();
        }

        public void ClearHand()
        {
            foreach (CardData card in _cards)
            {
                // Each card's image goes back to the deck's pool before the list is cleared.
                _deck.DiscardCard(card);
            }
            
            _cards.Clear();
            _handState = HandState.None;
            UpdateHandValueText();
        }

        public void UpdateHandValueText()
        {
            // A hand created without a score label skips the text update.
            if( _handValueText == null )
            {
                return;
            }
            _handValueText.text = GetHandValue().ToString();
        }
    }
}
