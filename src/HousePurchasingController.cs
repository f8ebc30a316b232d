/*
 * Runs one buyable house. Awake initializes the house's junk objects. Buy compares the player's
 * money with the price, charges it, has HousePurchasingManager record the purchase, switches the
 * scene to the owned state through Check, shows the junk and makes this house's bed the current
 * one. Check is also what the manager calls at start with each saved purchase flag, so it is the
 * only place that toggles the sign, doors and collider.
 */
using Assets.SimpleLocalization.Scripts;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HousePurchasingController : MonoBehaviour
{
    [SerializeField] private HousePurchasingManager manager;

    [SerializeField] private GameObject sign;
    [SerializeField] private float price;
    [SerializeField] private Text priceText;
    [SerializeField] private List<GameObject> lockedDoors = new List<GameObject>();
    [SerializeField] private List<GameObject> unlockedDoors = new List<GameObject>();
    [SerializeField] private List<StorableObject> houseJunks = new List<StorableObject>();
    [SerializeField] private GameData gameData;
    [SerializeField] private new Collider collider;
    [SerializeField] private int houseIndex;

    private void Awake()
    {
        foreach (StorableObject g in houseJunks)
        {
            g.Init();
        }
    }
    private void Start()
    {
        // From here on Buy reads and writes the SaveManager's game data, not the object assigned
        // in the inspector.
        gameData = Managers.SaveManager.Instance.GetGameData();
    }
    /// <summary>
    /// Check(true) hides the sign and locked doors, shows the unlocked doors and disables the
    /// collider, and Check(false) does the reverse. The price label is rewritten on every call
    /// either way.
    /// </summary>
    public void Check(bool check = false)
    {
        sign.SetActive(!check);
        foreach (GameObject go in lockedDoors)
        {
            go.SetActive(!check);
        }
        foreach (GameObject go in unlockedDoors)
        {
            go.SetActive(check);
        }
        collider.enabled = !check;
        priceText.text = "$" + price.ToString();
    }
    public void Buy()
    {
        // Equal money is enough: with 500 money and a price of 500 the purchase goes through.
        if (gameData.money >= price)
        {
            Managers.MoneyManager.Instance.MoneyDiscount(price);
            manager.Purchase(this);
            Check(true);
            foreach (StorableObject g in houseJunks)
            {
                g.gameObject.SetActive(true);
            }
            NotificationController.instance.SetNotification(LocalizationManager.Localize("BoughtAHouse"));
            // HousePurchasingManager.GetCurrentBedPosition uses this value as an index into its
            // beds list, so houseIndex must match that list's order.
            gameData.currentBedId = houseIndex;
            return;
        }
        NotificationController.instance.SetNotification(LocalizationManager.Localize("NoMoney"));
    }
    
}
