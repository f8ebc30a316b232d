/*
 * Builds the shop's item rows from GameData and rebuilds them on a timer while the page is open.
 * OpenItemPage draws the rows at once when coming from closed and then schedules ChangeRows;
 * CloseItemPage cancels that schedule. Customer picks are remembered in settedCustomerList by item
 * id, so each rebuilt row shows the same customer portrait. When the auto-sell trade skill and
 * toggle are both on, SetCustomer sells the item straight away through the customer rate, money
 * and storage managers.
 */
using System.Collections.Generic;
using System.Linq;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemPageController : MonoBehaviour
{
    [Header("Data")]
    [SerializeField] private GameData gameData;

    [SerializeField] private CustomerRateController customerRateController;

    [SerializeField] private Button autoSellBtn;
    [SerializeField] private Text autoSellText;

    [Header("Item Variables")]
    [SerializeField] private GameObject itemRowPrefab;
    [SerializeField] private Transform itemParent;

    [SerializeField] private GameObject shopEmptyText;

    /// <summary>
    /// True while the page is closed; Awake sets it so the first open draws rows immediately.
    /// </summary>
    private bool isDisabled;

    private List<GameObject> items = new List<GameObject>();
    private List<SettedCustomer> settedCustomerList = new List<SettedCustomer>();
    private int customerCount;
    /// <summary>
    /// Passed to every row to make its customer button non-interactable; reset to false on close.
    /// </summary>
    private bool hideCustomers =false;

    private void Awake()
    {
        isDisabled = true;
    }

    void ChangeRows()
    {
        // Index 8 of tradeSkills gates both the auto-sell button here and the instant sale in
        // SetCustomer.
        if (gameData.tradeSkills[8] == true)
        {
            autoSellBtn.gameObject.SetActive(true);
            autoSellText.text = gameData.autoSell == false ? Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Auto Sell") : Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Close Auto Sell");
        }
        else
        {
            autoSellBtn.gameObject.SetActive(false);
        }

        // Every rebuild destroys all old rows and creates new ones; rows are never reused.
        foreach (GameObject child in items)
        {
            Destroy(child);
        }

        items.Clear();

        // Returning here leaves the row list empty after the clear above.
        if (gameData.items.Count <= 0)
        {
            shopEmptyText.SetActive(true);
            return;
        }

        // Only items with basePrice above 2 are listed: 2 is hidden, 2.5 is shown. If all are
        // filtered out the empty text shows as well.
        List<Item> copy = gameData.items.Where(x => x.basePrice > 2f).ToList();
        shopEmptyText.SetActive(copy.Count <= 0);

        for (int i = 0; i < copy.Count; i++)
        {
            GameObject itemRow = Instantiate(itemRowPrefab);
            itemRow.transform.SetParent(itemParent, false);
            itemRow.GetComponent<ItemRowControlller>().SetProperties(copy[i]);
            itemRow.GetComponent<ItemRowControlller>().HideCustomer(hideCustomers);
            itemRow.transform.localScale = Vector3.one;
            itemRow.transform.localPosition = Vector3.zero;
            itemRow.transform.localEulerAngles = Vector3.zero;
            // Walks backward because entries may be removed inside the loop, which keeps the
            // remaining indices valid.
            for (int u = settedCustomerList.Count - 1; u >= 0; u--)
            {
                if (copy[i].id == settedCustomerList[u].id && copy[i].state == ItemState.Stored)
                {    
                    // The row returns the resolved customer index, so the 30 marker becomes a real
                    // random index on first draw and is stored for later rebuilds.
                    settedCustomerList[u].customerId = itemRow.GetComponent<ItemRowControlller>().SetCustomer(settedCustomerList[u].customerId);
                }
                else if(copy[i].id == settedCustomerList[u].id && copy[i].state != ItemState.Stored)
                {
                    // Once an item is off sale its buyer entry is dropped for good.
                    settedCustomerList.Remove(settedCustomerList[u]);
                }
            }
            // Tracked so the next rebuild can destroy it.
            items.Add(itemRow);
        }
    }
    public void OpenItemPage()
    {
        // Rows are drawn at once only when opening from closed.
        if (isDisabled)
        {
            ChangeRows();
        }
        isDisabled = false;
        // First timed rebuild runs after 0.5 seconds, then every 2 seconds until CloseItemPage
        // cancels it.
        InvokeRepeating(nameof(ChangeRows), 0.5f, 2f);
    }
    public void CloseItemPage()
    {
        isDisabled = true;
        hideCustomers = false;
        CancelInvoke(nameof(ChangeRows));
    }

    public void SetCustomer(int id)
    {
        SettedCustomer settedCustomer = new SettedCustomer();
        settedCustomer.id = id;
        // 30 is the value ItemRowControlller.SetCustomer treats as no customer chosen yet, so it
        // picks one at random.
        settedCustomer.customerId = 30;
        settedCustomerList.Add(settedCustomer);

        // Sale price is the customer price for the base price and condition times the rarity
        // multiplier, e.g. 10 × 1.5 gives 15 added to money.
        if (gameData.tradeSkills[8] == true && gameData.autoSell == true)
        {
            Item selectedItem = gameData.items.Where(x=>x.id == id).FirstOrDefault();
            // With no matching item nothing is sold, but the customer entry added above stays in
            // the list.
            if(selectedItem == null)  return;
              

            float price = customerRateController.GetPrice(selectedItem.basePrice, selectedItem.situationType);
            price *= customerRateController.priceMultipliers[(int)selectedItem.rarity];
            Managers.MoneyManager.Instance.MoneyIncrease(price);
            Storage.PersonalStorage.Instance.ObjectSold(selectedItem);
            customerRateController.RemoveToCustomerOrder(id);
        }
    }
    public void RemoveCustomerToList(int id)
    {
        // Removes only the first entry with this id, then rebuilds so the row drops its customer.
        if (settedCustomerList.Where(s => s.id == id).ToList().Count() > 0)
        {
            settedCustomerList.Remove(settedCustomerList.Where(s => s.id == id).First());
        }
        ChangeRows();
    }

    public void ChangeCustomerProperties(bool check)
    {
        hideCustomers = check;
        // Rebuilding pushes the new hide flag to every row.
        ChangeRows();
    }
    public void SetAutoSell()
    {
        // Flips the stored flag and relabels the button; the button's visibility is handled in
        // ChangeRows.
        gameData.autoSell = !gameData.autoSell;
        autoSellText.text = gameData.autoSell == false ? Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Auto Sell") : Assets.SimpleLocalization.Scripts.LocalizationManager.Localize("Close Auto Sell");
    }

}
