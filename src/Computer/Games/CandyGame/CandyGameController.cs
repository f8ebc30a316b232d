using Computer.Games.ScriptableObjects;
using Managers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System;

namespace Computer.Games.CandyGame
{
    /// <summary>
    /// Runs one round as clear, drop, pop matches and refill repeated until no match is left, then
    /// applies multiplier bombs and pays out. Rows call back after each animation phase.
    /// </summary>
    public class CandyGameController : GameBase
    {
#pragma warning disable 0649
        [SerializeField] List<CandyRow> _candyRows;
        [SerializeField] CandyRatios candyRatios;
        [SerializeField] CandyDataHolder candyDataHolder;
        [SerializeField] HorizontalLayoutGroup horizontalLayoutGroup;

        [SerializeField] TextMeshProUGUI winningText;
        float _currentWinningAmount;
        float _winningAmount;

        [SerializeField] TextMeshProUGUI totalCreditText;
        /// <summary>
        /// Reads the saved money; setting it only passes the difference to MoneyManager, so the
        /// stored value changes only through those calls.
        /// </summary>
        float TotalCredit
        {
            get => SaveManager.Instance.GetGameData().money;
            set
            {
                float difference = value - SaveManager.Instance.GetGameData().money;

                if (difference > 0)
                    MoneyManager.Instance.MoneyIncrease(difference);
                else if (difference < 0)
                    MoneyManager.Instance.MoneyDiscount(-difference);
            }
        }

        [SerializeField] TextMeshProUGUI betAmountText;
        /// <summary>
        /// This starting value is replaced by 10 on every open, before any bet can be placed.
        /// </summary>
        float _betAmount = 50;
        [SerializeField] Button betUpButton;
        [SerializeField] Button betDownButton;
        [SerializeField] Button spinButton;

        bool _isAutoSpinning;
        [SerializeField] Button autoSpinButton;
        bool _isPlaying;
        bool _isDealt;

        WaitForSeconds _waitTime;

        //time spent on each candy cluster animation
        [SerializeField] float candyPopTime = 0.5f;
        [SerializeField] float candyPositionTime = 0.5f;
        [SerializeField] float candyClearTime = 0.5f;
        [SerializeField] AnimationCurve candyPositionCurve;
#pragma warning restore 0649

        private void OnEnable()
        {
            OpenGame();
        }

        private void OnDisable()
        {
            CloseGame();
        }

        /// <summary>
        /// Gets called when the game is closed
        /// </summary>
        public override void CloseGame()
        {
            _isAutoSpinning = false;
            // A round left mid-spin is called off, since a hidden panel runs no coroutine to deal
            // its candies: before the deal the bet comes back, after it what it has won so far is
            // paid. Its animations are stopped, so none of them reaches a later round.
            if (_isPlaying)
            {
                _isPlaying = false;
                TotalCredit += _isDealt ? _winningAmount : _betAmount;
                foreach (CandyRow row in _candyRows)
                {
                    row.StopAnimations();
                }
                DOTween.Kill(this);
            }
            base.CloseGame();
        }

        /// <summary>
        /// Gets called when the game is opened
        /// </summary>
        public override void OpenGame()
        {
            horizontalLayoutGroup.enabled = true;
            // Layout runs for two frames to place the clusters, then is turned off so tweens can
            // move them freely.
            StartCoroutine(DisableLayoutGroup());
        }

        /// <summary>
        /// Gets called when the game is open
        /// </summary>
        IEnumerator DisableLayoutGroup()
        {
            // Rows must be initialised after layout places clusters, since Init stores their
            // positions as defaults.
            yield return null;
            yield return null; //waits for game panel scaling
            Debug.Log("OpenGame CandyGameController");

            base.OpenGame();
            // The bet goes back to the minimum every time the game opens.
            _betAmount = 10;
            InitRows();

            candyRatios.Init();

            _waitTime = new WaitForSeconds(0.05f);

            ResetAllUI();

            horizontalLayoutGroup.enabled = false;
        }

        /// <summary>
        /// Reset candies in every row
        /// </summary>
        void ResetCandies()
        {
            foreach (CandyRow row in _candyRows)
            {
                row.ResetAllClusters();
            }
        }

        /// <summary>
        /// Called when the game starts
        /// </summary>
        public override void StartGame()
        {
            base.StartGame();
            _isPlaying = true;
            _isDealt = false;
            _currentWinningAmount = 0;
            _winningAmount = 0;

            ResetAllUI();
            // Auto-spin stays clickable during a round so it can be switched off mid-round.
            DisableUI();
            // A round starts by clearing the old grid; CandiesCleared then refills it once every
            // row is done.
            ClearCandies();
            // A grid left empty by a called-off round has nothing to clear.
            CandiesCleared();

            autoSpinButton.image.color = _isAutoSpinning ? Color.black : Color.white;
        }

        /// <summary>
        /// Reset all UI
        /// </summary>
        void ResetAllUI()
        {
            ResetBetAmountUI();
            ResetTotalCreditUI();
            ResetWinningUI();
            ResetAllButtons();
        }

        /// <summary>
        /// Reset bet amount UI
        /// </summary>
        void ResetBetAmountUI()
        {
            betAmountText.text = "$" + _betAmount.ToString("F1");
        }

        /// <summary>
        /// Reset total credit UI
        /// </summary>
        void ResetTotalCreditUI()
        {
            totalCreditText.text = "$" + TotalCredit.ToString("F0");
        }

        /// <summary>
        /// Reset winning UI
        /// </summary>
        void ResetWinningUI()
        {
            winningText.text = _currentWinningAmount.ToString("F1");
        }

        /// <summary>
        /// Reset buttons
        /// </summary>
        void ResetAllButtons()
        {
            betDownButton.interactable = true;
            betUpButton.interactable = true;
            spinButton.interactable = true;
            autoSpinButton.interactable = true;

            betDownButton.onClick.RemoveAllListeners();
            betDownButton.onClick.AddListener(BetDown);

            betUpButton.onClick.RemoveAllListeners();
            betUpButton.onClick.AddListener(BetUp);

            spinButton.onClick.RemoveAllListeners();
            spinButton.onClick.AddListener(Spin);

            autoSpinButton.onClick.RemoveAllListeners();
            autoSpinButton.onClick.AddListener(AutoSpin);
        }


        /// <summary>
        /// Toggles autospin
        /// </summary>
        void AutoSpin()
        {
            if (!_isPlaying)
            {
                // Charges the first bet only when starting from idle; toggling during a round
                // costs nothing.
                if (_betAmount > TotalCredit)
                {
                    Debug.LogError("no credit");
                    return;
                }

                TotalCredit -= _betAmount;
                ResetTotalCreditUI();
                StartGame();
            }

            _isAutoSpinning = !_isAutoSpinning;

            if (_isAutoSpinning)
                autoSpinButton.image.color = Color.black;
            else
                autoSpinButton.image.color = Color.white;
        }

        /// <summary>
        /// Spins the machine
        /// </summary>
        void Spin()
        {
            if(_betAmount > TotalCredit)
            {
                Debug.LogError("no credit");
                return;
            }

            TotalCredit -= _betAmount;
            ResetTotalCreditUI();
            StartGame();
        }

        /// <summary>
        /// Increases bet amount by 10 up to 100
        /// </summary>
        void BetUp()
        {
            // Steps of 10 keep the bet between 10 and 100; above 90 a further step would pass 100.
            if (_betAmount > 90)
                return;

            _betAmount += 10;
            ResetBetAmountUI();
        }

        /// <summary>
        /// Decreases bet amount by 10 down to 10
        /// </summary>
        void BetDown()
        {
            if (_betAmount <= 10)
                return;

            _betAmount -= 10;
            ResetBetAmountUI();
        }

        void CheckAutoSpin()
        {
            // A round already started in the pause, by the auto-spin button, checks again when it
            // ends.
            if (_isPlaying)
                return;

            // Buttons come back even if auto-spin then starts a new round, since StartGame
            // disables them again.
            EnableUI();

            if (!_isAutoSpinning)
                return;

            // Auto-spin stops itself when credit no longer covers the bet.
            if (_betAmount > TotalCredit)
            {
                _isAutoSpinning = false;
                return;
            }

            TotalCredit -= _betAmount;
            ResetTotalCreditUI();
            StartGame();
        }

        void DisableUI()
        {
            betDownButton.interactable = false;
            betUpButton.interactable = false;
            spinButton.interactable = false;
        }

        void EnableUI()
        {
            betDownButton.interactable = true;
            betUpButton.interactable = true;
            spinButton.interactable = true;
        }

        /// <summary>
        /// Starts the coroutine to bring new random candies
        /// </summary>
        void BringNewCandies()
        {
            if (!_isPlaying)
                return;

            _isDealt = true;
            StartCoroutine(BringNewCandiesRoutine());
        }

        /// <summary>
        /// Coroutine to bring new random candies
        /// </summary>
        IEnumerator BringNewCandiesRoutine()
        {
            foreach (CandyRow row in _candyRows)
            {
                // Rows are filled 0.05 s apart, so the columns drop one after another.
                row.AssignRandomCandyTypes(candyRatios, candyDataHolder, candyPositionTime);
                StartCoroutine(row.PositionCandiesRoutine(candyPositionTime, candyPositionCurve));
                yield return _waitTime;
            }
        }

        /// <summary>
        /// Inits rows
        /// </summary>
        void InitRows()
        {
            foreach (CandyRow row in _candyRows)
            {
                row.Init(this);
                StartCoroutine(row.DisableVerticalLayoutGroup());
            }
        }

        /// <summary>
        /// Position candies in every row
        /// </summary>
        void PositionCandies()
        {
            foreach (CandyRow row in _candyRows)
            {
                row.PositionCandies(candyPositionTime, candyPositionCurve);
            }
        }


        /// <summary>
        /// If 8 or more's the same candies occur pops them
        /// </summary>
        void CheckCandyPop()
        {
            // Matches count across the whole grid, not by adjacency. The sort runs inside the loop
            // but has no effect on FindAll counts.
            List<CandyType> candyList = new List<CandyType>();
            foreach (CandyRow row in _candyRows)
            {
                candyList.AddRange(row.GetCandyTypes());
                candyList.Sort();
            }

            bool foundCandies = false;
            foreach (int i in Enum.GetValues(typeof(CandyType)))
            {
                CandyType candy = (CandyType)i;

                // Multiplier bombs never count as a match; they are handled only once no match is
                // left.
                if (candy == CandyType.candy5x ||
                    candy == CandyType.candy10x ||
                    candy == CandyType.candy20x ||
                    candy == CandyType.candy50x ||
                    candy == CandyType.candy100x)
                    continue;

                List<CandyType> values = candyList.FindAll(c => c == candy);

                if (values.Count >= 8)
                {
                    PopCandies(candy);
                    foundCandies = true;
                    // Adds the payout per bet unit for this count, times the bet. Several types
                    // can match in one pass, and each adds its own amount.
                    _winningAmount += candyDataHolder.GetDefaultValue(candy, values.Count) * _betAmount;
                }
            }

            // With no match the cascade ends; otherwise PopCandies leads through CandiesPopped and
            // a refill back here.
            if(!foundCandies)
                CalculateMultipliers();
        }

        /// <summary>
        /// Gets called when round ended
        /// </summary>
        void RoundEnded()
        {
            if (!_isPlaying)
                return;

            _isPlaying = false;
            // Pays out the displayed amount, which the tweens have already moved up to
            // _winningAmount.
            TotalCredit += _currentWinningAmount;
            ResetTotalCreditUI();
            // A short pause before the next auto-spin, so the last result stays visible.
            Invoke(nameof(CheckAutoSpin), 0.5f);
        }

        /// <summary>
        /// Clears candies in every row
        /// </summary>
        void ClearCandies()
        {
            foreach (CandyRow row in _candyRows)
            {
                row.ClearCandies(candyClearTime);
            }
        }

        /// <summary>
        /// Pops candies in every row
        /// </summary>
        /// <param name="candyType"></param>
        void PopCandies(CandyType candyType)
        {
            foreach (CandyRow row in _candyRows)
            {
                row.PopCandies(candyType, candyPopTime);
            }
        }

        /// <summary>
        /// Bursts bombs in every row
        /// </summary>
        void BurstBombs()
        {
            foreach (CandyRow row in _candyRows)
            {
                row.BurstBombs();
            }
        }

        /// <summary>
        /// Called by every candy row when every cluster is in position
        /// </summary>
        public void CandiesPositioned()
        {
            if (!_isPlaying)
                return;

            // Each row calls this when it finishes, so only the last row to finish moves the round
            // on.
            if (_candyRows.TrueForAll(x => x.AllCandiesPositioned()))
            {
                CheckCandyPop();
            }
        }

        /// <summary>
        /// Called by every candy row when every cluster is popped
        /// </summary>
        public void CandiesPopped()
        {
            if (_candyRows.TrueForAll(x => x.AllCandiesPopped()))
            {
                // Counts the shown winnings up to the new total over 0.3 s, then drops replacement
                // candies into the gaps.
                DOTween.To(() => _currentWinningAmount, x => _currentWinningAmount = x, _winningAmount, 0.3f)
                    .OnUpdate(() =>
                    {
                        winningText.text = _currentWinningAmount.ToString("F1");
                    })
                    .OnComplete(() =>
                    {
                        BringNewCandies();
                    })
                    .SetTarget(this);
            }
        }

        /// <summary>
        /// Called by every candy row when bombs are blown
        /// </summary>
        public void BombsBurst()
        {
            if (_candyRows.TrueForAll(x => x.AllCandiesBurst()))
            {
                // After the bombs are gone, counts up to the multiplied total and ends the round.
                DOTween.To(() => _currentWinningAmount, x => _currentWinningAmount = x, _winningAmount, 0.3f)
                    .OnUpdate(() =>
                    {
                        winningText.text = _currentWinningAmount.ToString("F1");
                    })
                    .OnComplete(() =>
                    {
                        RoundEnded();
                    })
                    .SetTarget(this);
            }
        }

        /// <summary>
        /// Called by every candy row when every is candy is cleared
        /// </summary>
        public void CandiesCleared()
        {
            if (_candyRows.TrueForAll(x => x.AllCandiesCleared()))
            {
                BringNewCandies();
            }
        }

        /// <summary>
        /// Call when the plays are all over and calculates multipliers if there are some
        /// </summary>
        void CalculateMultipliers()
        {
            // Bomb values are added, not multiplied: a 5x bomb and a 10x bomb together give 15x.
            float multipliers = 0;
            foreach (CandyRow row in _candyRows)
            {
                foreach (CandyType candy in row.GetCandyTypes())
                {
                    switch (candy)
                    {
                        case CandyType.candy5x:
                            multipliers += 5;
                            break;
                        case CandyType.candy10x:
                            multipliers += 10;
                            break;
                        case CandyType.candy20x:
                            multipliers += 20;
                            break;
                        case CandyType.candy50x:
                            multipliers += 50;
                            break;
                        case CandyType.candy100x:
                            multipliers += 100;
                            break;
                    }
                }
            }

            // With no bomb, or winnings under 0.01, the round ends without any burst animation,
            // because bombs cannot raise a zero win.
            if (multipliers < 1 || _winningAmount < 0.01f)
            {
                RoundEnded();
                return;
            }

            _winningAmount *= multipliers;
            BurstBombs();
        }
    }
}
