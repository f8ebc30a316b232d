/*
 * Runs a single-seat blackjack round against a dealer and settles the bet through the shared money
 * store. When the object is enabled, it initializes once, syncs the balance and opens the chip
 * panel. Chips are debited as they are placed, and the panel's ready button starts the FirstDeal
 * coroutine. Hands are then prompted through AskPlayers, Hit and Stand until none is still in
 * play, after which DealerTurn draws and settles. Every settlement pays out, clears the chips and
 * schedules ClearGame, which calls StartGame a second later. _isGameStarted separates betting from
 * play, so closing during betting refunds the chips already placed.
 */
namespace Computer.Games.BlackJack
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.SimpleLocalization.Scripts;
    using DG.Tweening;
    using Managers;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class BlackJackController : GameBase
    {
        /// <summary>
        /// Only the first entry is used, by Init, to build the single player hand.
        /// </summary>
        [SerializeField] private List<Image> handPositions;
        [SerializeField] private Deck deck;
        [SerializeField] private Image dealerHandPosition;
        [SerializeField] private BlackJackPlayer player;
        [SerializeField] private ChipsPanel chipsPanel;
        [SerializeField] private Text maxBetText;

        /// <summary>
        /// Passed to ChipsPanel.Init, where it sets what share of the balance may be bet in a
        /// round.
        /// </summary>
        [Range(0, 100)]
        [SerializeField] private float maxBetPercentage = 50;
        [SerializeField] private TextMeshProUGUI balanceText;
        [SerializeField] private TextMeshProUGUI _dealerHandValueText;
        /// <summary>
        /// Player hands, in the order they are dealt to and asked. Init adds exactly one.
        /// </summary>
        private readonly List<Hand> _hands = new();
        /// <summary>
        /// One cached half-second wait, reused by every coroutine yield here.
        /// </summary>
        private WaitForSeconds _wait_05 = new(0.5f);
        
        /// <summary>
        /// Starting figure only. ReadyGame overwrites it from MoneyManager before the panel reads
        /// it.
        /// </summary>
        private int _currentBalance = 1000;
        /// <summary>
        /// Index of the next hand to prompt. AskPlayer advances it after each prompt and AskPlayers
        /// wraps it back to 0.
        /// </summary>
        private int _currentHandIndex;
        private Hand _dealerHand;
        /// <summary>
        /// Makes Init run once, even though OnEnable and AgainUse reopen the game many times.
        /// </summary>
        private bool _initialized = false;
        /// <summary>
        /// True from the ready press until StartGame runs again. While it is false, CloseGame
        /// refunds the chips on the table and AgainUse may restart the game.
        /// </summary>
        private bool _isGameStarted;

        /// <summary>
        /// A positive delta is credited and a negative one is discounted by its magnitude; zero
        /// only re-reads the balance. The local balance is then the floored money value. Example:
        /// buying a 50 chip calls this with -50, which gives MoneyDiscount(50, true).
        /// </summary>
        private void UpdateBalance(int value)
        {
            if (value > 0)
                MoneyManager.Instance.MoneyIncrease(value);
            else if (value < 0)
                MoneyManager.Instance.MoneyDiscount(-value,true);

            _currentBalance = Mathf.FloorToInt(MoneyManager.Instance.GetMoney());
            this.balanceText.text = "Balance: " + this._currentBalance + "$";
        }

        /// <summary>
        /// Applies the delta like UpdateBalance, but reads the result from the saved game data and
        /// animates the label. Over 0.3 s the figure counts up from (balance - value) to the
        /// balance while the label turns green and grows to 1.5x. It then eases back to white and
        /// 1x, keeping the final figure. Example: balance 1100 after +200 counts 900 to 1100.
        /// </summary>
        private void UpdateBalanceWithAnimation(int value)
        {
            if (value > 0)
                MoneyManager.Instance.MoneyIncrease(value);
            else if (value < 0)
                MoneyManager.Instance.MoneyDiscount(-value,true);
            
            _currentBalance = Mathf.FloorToInt(SaveManager.Instance.GetGameData().money);
            var baseValue = 0f;
            var startColor = Color.white;
            var endColor = Color.green;
            DOTween.To(() => baseValue, x => baseValue = x, 1f, 0.3f).OnUpdate(() =>
            {
                balanceText.text = "Balance: " + Mathf.RoundToInt(Mathf.Lerp(_currentBalance-value, _currentBalance, baseValue)) + "$";
                balanceText.color = Color.Lerp(startColor, endColor, baseValue);
                balanceText.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.5f, baseValue);
            }).OnComplete(() =>
            {
                DOTween.To(() => baseValue, x => baseValue = x, 0f, 0.3f).OnUpdate(() =>
                {
                    balanceText.color = Color.Lerp(startColor, endColor, baseValue);
                    balanceText.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.5f, baseValue);
                }).SetEase(Ease.InCirc);
            }).SetEase(Ease.OutCirc);
        }

        /// <summary>
        /// OpenGame has to come before StartGame, because StartGame reads _currentBalance and uses
        /// the chip panel, which Init sets up.
        /// </summary>
        private void OnEnable()
        {
            OpenGame();
            StartGame();
            EventManager.useComputer += AgainUse;
        }

        /// <summary>
        /// Unsubscribing stops a disabled table from being restarted by useComputer.
        /// </summary>
        private void OnDisable()
        {
            CloseGame();
            EventManager.useComputer -= AgainUse;
        }

        public override  void OpenGame()
        {
            base.OpenGame();
            ReadyGame();
        }

        /// <summary>
        /// Restarts the betting phase when the computer is used again, but only if no cards are in
        /// play. Closing first refunds any chips placed so far.
        /// </summary>
        private void AgainUse()
        {
            if (!_isGameStarted)
            {
                CloseGame();
                OpenGame();
                StartGame();
            }
        }

        /// <summary>
        /// Chips are debited when placed, so they are refunded only before the deal; once cards are
        /// dealt, the payout methods settle the bet. Needs Init to have run, since _dealerHand is
        /// dereferenced.
        /// </summary>
        public override void CloseGame()
        {
            base.CloseGame();
            if (!_isGameStarted)
            {
                int totalChipValue = player.GetTotalChipValue();
                UpdateBalance(totalChipValue);
            }
            _dealerHand.ClearHand();
            foreach (var hand in _hands)
                hand.ClearHand();

            player.ClearHand();
            player.HideButtons();
            player.ClearChips();
        }

        /// <summary>
        /// The label shows half the balance, truncated and capped at 2000. Example: 1500 gives 750,
        /// and 5000 gives 2500, which is capped to 2000. Clearing _isGameStarted reopens betting.
        /// </summary>
        public override void StartGame()
        {
            base.StartGame();
            chipsPanel.ShowPanel(_currentBalance);
            
            float maxBet = _currentBalance;
            maxBet = (int)(maxBet / 100f * 50f);
            if(maxBet > 2000f)
            {
                maxBet = 2000;
            }
            maxBetText.text = LocalizationManager.Localize("MaxBet") + " : $" + maxBet.ToString();
            _isGameStarted = false;
        }

        private void ReadyGame()
        {
            if (!_initialized)
            {
                Init();
            }
            
            UpdateBalance(0);
        }

        /// <summary>
        /// The dealer hand gets no owning player. The player is initialized before its hand, which
        /// takes the player's HandValueText. PlayerReady becomes the panel's ready callback.
        /// </summary>
        private void Init()
        {
            this._dealerHand = new Hand(dealerHandPosition,_dealerHandValueText);
            this._dealerHand.Init(null, PlayerType.Dealer,deck);
            deck.Init();

            player.Init(PlayerType.Player, this);

            var hand = new Hand (handPositions[0], player.HandValueText);
            _hands.Add(hand);
            hand.Init(player, PlayerType.Player, deck);
            
            chipsPanel.Init(this, PlayerReady, player,maxBetPercentage);
            _initialized = true;
        }

        /// <summary>
        /// Called by the chip panel's ready button. It marks the round as in play before dealing.
        /// </summary>
        private void PlayerReady()
        {
            _isGameStarted = true;
            StartCoroutine(FirstDeal());
        }

        /// <summary>
        /// Deals dealer up, each player, dealer face down, then each player again, marking both
        /// sides CardCount2. After an extra second, a first hand worth 21 goes to PlayerNatural21
        /// and skips player actions; otherwise players are prompted.
        /// </summary>
        private IEnumerator FirstDeal()
        {
            deck.ResetRenderQueue();
            GiveCard(_dealerHand);
            yield return _wait_05;
            foreach (var hand in this._hands)
            {
                GiveCard(hand);
                yield return _wait_05;
            }

            GiveCard(_dealerHand, false);
            _dealerHand.SetHandState(HandState.CardCount2);
            yield return _wait_05;
            foreach (var hand in this._hands)
            {
                GiveCard(hand);
                hand.SetHandState(HandState.CardCount2);

                yield return _wait_05;
            }

            yield return _wait_05;
            yield return _wait_05;

            this._currentHandIndex = 0;
            if (this._hands[0].GetHandValue() == 21)
            {
                StartCoroutine(PlayerNatural21());
            }
            else
            {
                AskPlayers();
            }
        }

        /// <summary>
        /// Counts the hands still in play, meaning neither Stand nor Bust. Example: with one hand
        /// that has just stood, the count is 0 and the dealer plays.
        /// </summary>
        private void AskPlayers()
        {
            if (this._currentHandIndex >= this._hands.Count)
            {
                this._currentHandIndex = 0;
            }                
            Debug.Log(this._hands[0].HandState);
            var handCount = this._hands.Count(h => h.HandState != HandState.Stand && h.HandState != HandState.Bust);
            if (handCount == 0) //no player left to ask, its dealer's turn
            {
                StartCoroutine(DealerTurn());
            }
            else
            {
                AskPlayer();
            }
        }

        /// <summary>
        /// Only hit and stand are offered. Advancing the index right away means the next AskPlayers
        /// call moves to the following hand, or wraps to 0 when there is one hand.
        /// </summary>
        private void AskPlayer()
        {
            _hands[_currentHandIndex].AskForAction(Hit, Stand);
            this._currentHandIndex++;
        }

        /// <summary>
        /// Reveals the dealer's hole card and compares. If the dealer is under 21, the natural pays
        /// 2.5x the stake. If the dealer also has 21, the stake is returned.
        /// </summary>
        private IEnumerator PlayerNatural21()
        {
            this._dealerHand.ShowHand();
            yield return this._wait_05;
            if (this._dealerHand.GetHandValue() < 21)
            {
                PlayerWonNatural();
            }
            else if (this._dealerHand.GetHandValue() == 21)
            {
                PlayerPush();
            }
        }

        /// <summary>
        /// Reveals the hole card and draws every half second while the dealer's value is below 17.
        /// A dealer over 21 pays every unbusted hand; otherwise the hands are compared. Half a
        /// second later the cards are cleared.
        /// </summary>
        private IEnumerator DealerTurn()
        {
            this._dealerHand.ShowHand();
            yield return this._wait_05;
            while (this._dealerHand.GetHandValue() < 17)
            {
                GiveCard(this._dealerHand);
                yield return this._wait_05;
            }

            if (this._dealerHand.GetHandValue() > 21)
            {
                DealerBust();
            }
            else
            {
                CheckHands();
            }

            yield return _wait_05;
            foreach (var hand in this._hands)
            {
                hand.ClearHand();
            }

            this._dealerHand.ClearHand();
        }

        /// <summary>
        /// Every hand that has not busted wins, and each win pays out.
        /// </summary>
        private void DealerBust()
        {
            foreach (var hand in this._hands.Where(h => h.HandState != HandState.Bust))
            {
                hand.SetHandState(HandState.Win);
                PlayerWon();
            }
        }

        /// <summary>
        /// Example with a dealer on 18: a hand of 19 wins, 18 pushes, 17 loses, and 22 busts and
        /// loses.
        /// </summary>
        private void CheckHands()
        {
            foreach (var hand in this._hands)
            {
                if (hand.GetHandValue() > 21)
                {
                    hand.SetHandState(HandState.Bust);
                    PlayerLost();
                    Debug.Log("Player Lost");
                }
                else if (hand.GetHandValue() > this._dealerHand.GetHandValue())
                {
                    hand.SetHandState(HandState.Win);
                    PlayerWon();
                    Debug.Log("Player Won");
                }
                else if (hand.GetHandValue() == this._dealerHand.GetHandValue())
                {
                    hand.SetHandState(HandState.Push);
                    PlayerPush();
                    Debug.Log("Player Push");
                }
                else
                {
                    hand.SetHandState(HandState.Lose);
                    PlayerLost();
                    Debug.Log("Player Lose");
                }
            }
        }

        /// <summary>
        /// Runs one second after a settlement. StartGame follows a second later and reopens the
        /// chip panel.
        /// </summary>
        private void ClearGame()
        {
            this._dealerHand.ClearHand();
            foreach (var hand in this._hands)
            {
                hand.ClearHand();
            }

            player.ClearHand();
            Invoke("StartGame", 1f);
        }

        /// <summary>
        /// The face is set before AddCard, so the hand receives the card already flipped.
        /// </summary>
        private void GiveCard(Hand hand, bool isFaceUp = true)
        {
            var cardData = deck.DrawCard();
            
            if (isFaceUp) 
                cardData.SetCardFront();
            else
                cardData.SetCardBack();            
            
            hand.AddCard(cardData);
        }

        /// <summary>
        /// Hit callback from the player's button. A bust settles the loss at once, without a dealer
        /// turn. Exactly 21 stands automatically. Example: 15 plus a 6 makes 21, so the hand
        /// stands, AskPlayers finds none in play and the dealer plays.
        /// </summary>
        public void Hit(Hand hand)
        {
            var cardData = deck.DrawCard();
            cardData.SetCardFront();
            hand.AddCard(cardData);
            if (hand.GetHandValue() > 21)
            {
                HandBusted(hand);
            }
            else if (hand.GetHandValue() == 21)
            {
                hand.SetHandState(HandState.Stand);
                AskPlayers();
            }
            else
            {

                AskPlayers();
            }
        }

        private void CheckPlayerBust()
        {
            var countBust = this._hands.Count(h => h.HandState != HandState.CardCount2 && h.HandState != HandState.Bust);
            if (countBust == 0)
            {
                PlayerLost();
            }
        }

        /// <summary>
        /// Here the card joins the hand before it is turned face down.
        /// </summary>
        public void HitFaceDown(Hand hand)
        {
            var cardData = deck.DrawCard();
            hand.AddCard(cardData);
            cardData.SetCardBack();
        }
        public void Stand(Hand hand)
        {
            hand.SetHandState(HandState.Stand);
            AskPlayers();
        }

        private void HandBusted(Hand hand)
        {
            hand.SetHandState(HandState.Bust);
            PlayerLost();
        }

        /// <summary>
        /// Called by ChipsPanel.BuyChip. The stake leaves the balance now and lives in the chips on
        /// the table.
        /// </summary>
        public void AddChip(ChipType chipType)
        {
            UpdateBalance(-BlackJackHelpers.GetChipValue(chipType));
            player.AddChip(chipType);
        }

        /// <summary>
        /// Reached through BlackJackPlayer when a table chip is clicked. It credits the chip's
        /// value back and returns it to the panel's allowance.
        /// </summary>
        public void ChipRemoved(ChipType chipType)
        {
            UpdateBalance(BlackJackHelpers.GetChipValue(chipType));
            chipsPanel.ChipRetrieved(chipType);
        }
        /// <summary>
        /// The stake was already debited, so paying twice the bet returns the stake plus an equal
        /// win. Example: a bet of 100 credits 200.
        /// </summary>
        private void PlayerWon()
        {
            var bet = player.GetTotalChipValue();
            UpdateBalanceWithAnimation(2 * bet);
            player.ClearChips();
            Invoke("ClearGame", 1f);
        }
        /// <summary>
        /// The int cast truncates. Example: a bet of 15 gives 37.5, so 37 is credited.
        /// </summary>
        private void PlayerWonNatural()
        {
            var bet = player.GetTotalChipValue();
            UpdateBalanceWithAnimation((int)(2.5f * bet));
            player.ClearChips();
            Invoke("ClearGame", 1f);
        }

        /// <summary>
        /// No balance change is needed, because the stake was debited when the chips were placed.
        /// </summary>
        private void PlayerLost()
        {
            player.ClearChips();
            Invoke("ClearGame", 1f);
        }

        /// <summary>
        /// Returns the stake only.
        /// </summary>
        private void PlayerPush()
        {
            var bet = player.GetTotalChipValue();
            UpdateBalance(bet);
            player.ClearChips();
            Invoke("ClearGame", 1f);
        }
    }
}
