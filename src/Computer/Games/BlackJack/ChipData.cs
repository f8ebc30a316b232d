/*
 * Pairs a chip shop button with its denomination. ChipsPanel wires the click and disables the
 * button when the chip costs more than the remaining allowance.
 */
namespace Computer.Games.BlackJack {
    using UnityEngine;
    using UnityEngine.UI;

    [System.Serializable]
    public class ChipData {
        [SerializeField] private Button chipButton;
        [SerializeField] private ChipType chipType;
        
        public Button ChipButton => chipButton;

        public ChipType ChipType => chipType;

        public void EnableChipButton() {
            this.chipButton.interactable = true;
        }

        public void DisableChipButton() {
            this.chipButton.interactable = false;
        }
    }
}
