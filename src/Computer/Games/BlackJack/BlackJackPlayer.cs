/*
 * Holds the player's action buttons and forwards chip calls for the blackjack table. Each turn,
 * the controller passes callbacks through AskForAction. Clicking a button hides every button and
 * calls the matching callback with the hand. Chip calls go to PlayerChipController, and chip
 * removals are passed back to the controller, which credits the balance.
 */
namespace Computer.Games.BlackJack
{
    using System;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class BlackJackPlayer : MonoBehaviour
    {
        [SerializeField] private Button hitButton;
        [SerializeField] private Button standButton;
        [SerializeField] private Button doubleButton;
        [SerializeField] private Button splitButton;
        [SerializeField] private TextMeshProUGUI handValueText;
        [SerializeField] private PlayerChipController playerChipController;

        private PlayerType _playerType;
        public TextMeshProUGUI HandValueText => this.handValueText;
        private BlackJackController _blackJackController;

        /// <summary>
        /// _playerType gates AskForAction: only PlayerType.Player shows buttons.
        /// </summary>
        public void Init(PlayerType playerType, BlackJackController blackJackController)
        {
            _blackJackController = blackJackController;
            _playerType = playerType; 
            FixMaterialQueue(hitButton);
            FixMaterialQueue(standButton);
            FixMaterialQueue(doubleButton);
            FixMaterialQueue(splitButton);
            // Shown only when the player is asked; they stay active until here for the label lookup.
            HideButtons();
            
            this.playerChipController.Init(this);
        }

        /// <summary>
        /// Instantiates private copies of the image and label materials, so the render queue change
        /// affects only this button and not a shared material. Queue 3900 draws the button after
        /// the default transparent range.
        /// </summary>
        private void FixMaterialQueue(Button button)
        {
            var newMaterial = Instantiate(button.GetComponent<Image>().material);
            newMaterial.renderQueue = 3900;
            button.GetComponent<Image>().material = newMaterial;

            newMaterial = Instantiate(button.GetComponentInChildren<Text>().material);
            newMaterial.renderQueue = 3900;
            button.GetComponentInChildren<Text>().material = newMaterial;
        }

        /// <summary>
        /// A null callback leaves its button non-interactable. The controller supplies only hit and
        /// stand.
        /// </summary>
        public void AskForAction(Hand hand, Action<Hand> hitAction = null, Action<Hand> standAction = null, Action<Hand> doubleAction = null, Action<Hand> splitAction = null)
        {
            if (this._playerType == PlayerType.Player)
            {
                ShowButtons();
                UpdateButton(hitButton, hand, hitAction);
                UpdateButton(standButton, hand, standAction);
                UpdateButton(doubleButton, hand, doubleAction);
                UpdateButton(splitButton, hand, splitAction);
            }
        }

        /// <summary>
        /// Double and split stay hidden here even when callbacks are given.
        /// </summary>
        private void ShowButtons()
        {
            this.hitButton.gameObject.SetActive(true);
            this.standButton.gameObject.SetActive(true);
            this.doubleButton.gameObject.SetActive(false);
            this.splitButton.gameObject.SetActive(false);
        }

        public void HideButtons()
        {
            this.hitButton.gameObject.SetActive(false);
            this.standButton.gameObject.SetActive(false);
            this.doubleButton.gameObject.SetActive(false);
            this.splitButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Old listeners are removed first, so a click never runs a callback from an earlier turn.
        /// Buttons are hidden before the action runs, so an action such as Hit, which prompts
        /// again, can show them afresh.
        /// </summary>
        private void UpdateButton(Button button, Hand hand, Action<Hand> action = null)
        {
            button.onClick.RemoveAllListeners();
            if (action == null)
            {
                button.interactable = false;
                return;
            }

            button.interactable = true;
            button.onClick.AddListener(() =>
                                       {
                                           HideButtons();
                                           action(hand);
                                       });
        }

        public void AddChip(ChipType chipType)
        {
            this.playerChipController.AddChip(chipType);
        }

        public void ChipRemoved(ChipType chipType) {
            this._blackJackController.ChipRemoved(chipType);
        }

        public void ClearChips()
        {
            this.playerChipController.ClearChips();
        }

        public int GetTotalChipValue()
        {
            return this.playerChipController.GetTotalChipValue();
        }

        /// <summary>
        /// Only the value label is blanked; cards are cleared through Hand.
        /// </summary>
        public void ClearHand()
        {
            this.handValueText.text = "";
        }

        public void EnableChips() {
            this.playerChipController.EnableButtons();
        }

        public void DisableChips() {
            this.playerChipController.DisableButtons();
        }
    }
}
