/*
 * Runs the betting phase: chip buy buttons, a running bet allowance and a ready button. Buying a
 * chip debits through the controller and lowers the allowance, while a chip taken back from the
 * table raises it through ChipRetrieved. Ready hides the panel, starts the deal through the
 * callback and locks the table chips.
 */
namespace Computer.Games.BlackJack
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    
    public class ChipsPanel : MonoBehaviour
    {
        [SerializeField] private List<ChipData> chips;
        [SerializeField] private Button readyButton;
        private BlackJackController _blackJackController;
        /// <summary>
        /// Dollars that may still be bet this round.
        /// </summary>
        private int _betAllowance;
        private System.Action _playerReady;
        private BlackJackPlayer _blackJackPlayer;
        private float _maxBetPercentage;

        public void Init(BlackJackController blackJackController, System.Action playerReady, BlackJackPlayer blackJackPlayer, float maxBetPercentage)
        {
            _maxBetPercentage = maxBetPercentage;
            this._blackJackPlayer = blackJackPlayer;
            this._playerReady = playerReady;
            this._blackJackController = blackJackController;
            foreach (var chipData in this.chips)
            {
                var button = chipData.ChipButton;
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() => BuyChip(chipData));
            }
            
            this.readyButton.onClick.RemoveAllListeners();
            // The panel is hidden before the deal callback runs.
            this.readyButton.onClick.AddListener(() =>
                                                 {
                                                     gameObject.SetActive(false);
                                                     this._playerReady();
                                                     this._blackJackPlayer.DisableChips();
                                                 });
        }

        /// <summary>
        /// Allowance is balance times percentage over 100, truncated and capped at 2000. Example:
        /// 1000 at 50 gives 500, and 6000 gives 3000, which is capped to 2000.
        /// </summary>
        public void ShowPanel(int currentBalance)
        {
            gameObject.SetActive(true);
            _betAllowance = (int)(currentBalance / 100f * _maxBetPercentage);
            if (_betAllowance > 2000)
            {
                _betAllowance = 2000;
            }
            UpdateChips();
            this._blackJackPlayer.EnableChips();
        }

        public void ChipRetrieved(ChipType chipType) {
            this._betAllowance += BlackJackHelpers.GetChipValue(chipType);
            UpdateChips();
        }
        /// <summary>
        /// A chip is enabled only if its value fits the remaining allowance. Example: with 30 left,
        /// the 50, 100 and 500 chips are disabled. Ready needs a bet above zero on the table.
        /// </summary>
        private void UpdateChips()
        {
            foreach (var chipData in chips)
            {
                if (BlackJackHelpers.GetChipValue(chipData.ChipType) > _betAllowance)
                {
                    chipData.DisableChipButton();
                }
                else
                {
                    chipData.EnableChipButton();
                }
            }
            
            this.readyButton.interactable = this._blackJackPlayer.GetTotalChipValue() > 0;
        }

        private void BuyChip(ChipData chipData)
        {
            var chipValue = BlackJackHelpers.GetChipValue(chipData.ChipType);
            this._betAllowance -= chipValue;
            this._blackJackController.AddChip(chipData.ChipType);
            UpdateChips();
        }
    }
}
