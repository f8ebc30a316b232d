using Managers;
using UnityEngine;

/// <summary>
/// Keeps the names of the items the player has scanned.
/// </summary>
public class ItemScannerManager : MonoBehaviour
{
    public static ItemScannerManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void ItemScanned(string itemName)
    {
        var gameData = SaveManager.Instance.GetGameData();

        // Each name is listed once, however many items of it are scanned.
        if (!gameData.scannedItemsList.Contains(itemName))
        {
            gameData.scannedItemsList.Add(itemName);
        }
    }
}
