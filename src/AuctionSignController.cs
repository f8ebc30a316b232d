/*
 * Shows an auction sign as open or closed by the game clock. CheckAuction compares Clock.time with
 * a start and end hour, then either shows the active object with the closing hour or the locked
 * object with the opening window. A second check against the saved player level can then turn on
 * the level-lock panel over either result, so it must run after the time check.
 */
using Managers;
using UnityEngine;
using UnityEngine.UI;

public class AuctionSignController : MonoBehaviour
{
    [SerializeField] private GameObject activeObject;
    [SerializeField] private GameObject lockedObject;
    
    [Header("Ui items")]
    [SerializeField] private Text timeText;
    [SerializeField] private Text endTimeText;
    [SerializeField] private GameObject activePanel;
    [SerializeField] private GameObject lockedPanel;
    [SerializeField] private GameObject levelLockPanel;

    public void CheckAuction(float startTime, float endTime, StorageZone zone)
    {
        GameData data = SaveManager.Instance.GetGameData();
        
        // The window is half-open: with start 9 and end 17, a time of 17 already locks.
        if (Clock.time >= startTime && Clock.time < endTime)
        {
            UnlockAuction(endTime);
        }

        else
        {
            LockAuction(startTime, endTime);
        }

        // && binds tighter than ||, so each zone is paired with its own level threshold, and zones
        // not listed here never level-lock.
        if (zone == StorageZone.Second && data.playerLevel < 4 ||
            zone == StorageZone.Third && data.playerLevel < 9 ||
            zone == StorageZone.Fourth && data.playerLevel < 14)
            {
                LevelLock();
            }
    }

    private void LevelLock()
    {
        activeObject.SetActive(false);
        levelLockPanel.SetActive(true);
        lockedObject.SetActive(true);
    }

    private void LockAuction(float startTime, float endTime)
    {
        activeObject.SetActive(false);
        activePanel.SetActive(false);
        levelLockPanel.SetActive(false);
        
        lockedObject.SetActive(true);
        lockedPanel.SetActive(true);

        // Only the start hour gets a leading zero: start 8 and end 14 give "08:00 - 14:00".
        string zero = startTime < 10 ? "0" : "";

        timeText.text = zero + startTime.ToString() + ":00 - " + endTime.ToString() + ":00";
    }

    private void UnlockAuction(float endTime)
    {
        endTimeText.text = endTime.ToString() + ":00";
        
        lockedObject.SetActive(false);
        lockedPanel.SetActive(false);
        levelLockPanel.SetActive(false);
        
        activeObject.SetActive(true);
        activePanel.SetActive(true);
    }
}
