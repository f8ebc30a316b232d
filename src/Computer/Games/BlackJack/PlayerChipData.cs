/*
 * Tracks how many chips of one denomination sit on the table and shows them as a button labelled
 * "xN". The first chip added shows the button. Clicking it removes one chip, hides the button at
 * zero and reports the type through the removal callback so the stake can be refunded. Init must
 * run first, because it finds the count label that the other methods write.
 */
namespace Computer.Games.BlackJack {
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    [Serializable]
    public class PlayerChipData {
        [SerializeField] private Button chipButton;
        [SerializeField] private ChipType chipType;
        private TextMeshProUGUI _chipCountText;
        private int _chipCount;

        public ChipType ChipType => this.chipType;

        public int ChipCount => this._chipCount;

        private Action<ChipType> _removeChipAction;

        private void ShowChip() {
            this.chipButton.gameObject.SetActive(true);
        }

        public Vector2 SizeDelta => this.chipButton.GetComponent<Image>().rectTransform.sizeDelta;

        private void HideChip() {
            this._chipCountText.text = "";
            this.chipButton.gameObject.SetActive(false);
        }

        public void Init(Action<ChipType> removeChipAction) {
            this._removeChipAction = removeChipAction;
            this._chipCountText = this.chipButton.GetComponentInChildren<TextMeshProUGUI>();
            this.chipButton.onClick.RemoveAllListeners();
            this.chipButton.onClick.AddListener(RemoveChip);
            ClearChips();
        }

        public void EnableInteractable() {
            this.chipButton.interactable = true;
        }

        public void DisableInteractable() {
            this.chipButton.interactable = false;
        }

        public void AddChip() {
            if (this._chipCount == 0) {
                ShowChip();
            }

            this._chipCount++;
            this._chipCountText.text = "x" + this._chipCount;
        }

        /// <summary>
        /// Does nothing at zero, so the refund callback never fires for a chip that is not there.
        /// </summary>
        private void RemoveChip() {
            if (this._chipCount == 0) {
                return;
            }

            this._chipCount--;
            this._chipCountText.text = "x" + this._chipCount;
            if (this._chipCount == 0) {
                HideChip();
            }
            this._removeChipAction?.Invoke(this.chipType);
        }

        /// <summary>
        /// Unlike RemoveChip, this raises no callback, so nothing is refunded.
        /// </summary>
        public void ClearChips() {
            HideChip();
            this._chipCount = 0;
        }

        /// <summary>
        /// Example: three Twenty chips give 60.
        /// </summary>
        public int GetTotalChipValue() {
            return this._chipCount * BlackJackHelpers.GetChipValue(this.chipType);
        }
    }
}
