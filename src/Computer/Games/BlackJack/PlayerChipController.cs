/*
 * Shows the player's bet as a row of chip stacks, one per chip type, and keeps a total-value label
 * beside it. Init takes the first chip entry's size as the unit size and gives each chip entry a
 * callback into ChipRemoved, which forwards the removal to the player. Every change to the chips
 * resizes the row and refreshes the total. The buttons can be switched on and off across all
 * entries together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Computer.Games.BlackJack
{
    public class PlayerChipController : MonoBehaviour
    {
        [SerializeField]
        private List<PlayerChipData> playerChips;
        [SerializeField]
        private TextMeshProUGUI chipValueText;
        
        private Image _image;
        private BlackJackPlayer _blackJackPlayer;
        private Vector2 _chipSizeDelta;

        public void Init(BlackJackPlayer blackJackPlayer)
        {
            // The first entry's size serves as the size of every stack, so playerChips must not be
            // empty.
            _chipSizeDelta = playerChips[0].SizeDelta;
            _image = GetComponent<Image>();
            _blackJackPlayer = blackJackPlayer;
            foreach (PlayerChipData playerChip in playerChips)
            {
                // Each chip entry reports its removals back through ChipRemoved.
                playerChip.Init(ChipRemoved);
            }
            UpdateSize();
            UpdateChipValueText();
        }

        public void DisableButtons()
        {
            foreach (PlayerChipData playerChip in playerChips)
            {
                playerChip.DisableInteractable();
            }
        }

        public void EnableButtons()
        {
            foreach (PlayerChipData playerChip in playerChips)
            {
                playerChip.EnableInteractable();
            }
        }

        public void ClearChips()
        {
            foreach (PlayerChipData playerChip in playerChips)
            {
                playerChip.ClearChips();
            }
            UpdateSize();
            UpdateChipValueText();
        }

        public void AddChip(ChipType chipType)
        {
            // Adds to the first entry whose type matches; an entry is expected to exist for every
            // type passed in.
            playerChips.Find(x => x.ChipType == chipType).AddChip();
            UpdateSize();
            UpdateChipValueText();
        }

        public void ChipRemoved(ChipType chipType)
        {
            _blackJackPlayer.ChipRemoved(chipType);
            UpdateSize();
            UpdateChipValueText();
        }
        
        private void UpdateSize()
        {
            // Only types with at least one chip take up space. For example, with a unit of 40×40
            // and two non-empty types, the row becomes 80×40, and with none it shrinks to zero
            // width.
            int chipCount = playerChips.Count(x => x.ChipCount > 0);
            float width = _chipSizeDelta.x * chipCount;
            
            _image.rectTransform.sizeDelta = new Vector2(width, _chipSizeDelta.y);
        }

        public int GetTotalChipValue()
        {
            int totalChipValue = 0;
            foreach (PlayerChipData playerChip in playerChips)
            {
                totalChipValue += playerChip.GetTotalChipValue();
            }
            return totalChipValue;
        }
        
        private void UpdateChipValueText()
        {
            // For example, a total of 150 shows as "Total: $150".
            chipValueText.text = "Total: $" + GetTotalChipValue();
        }
    }
}
