/*
 * Shows and buys upgrades for the repair and scanner tools. Each tool's level in GameData indexes
 * its price list in ToolsData, and a level equal to the list length means maxed. OnOpen redraws
 * both panels when the page is enabled and after each purchase attempt, enabling a buy button only
 * when money covers the price.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.SimpleLocalization.Scripts;

public class ToolsUpgradePageController : MonoBehaviour
{
    [Header("Data")]
    [SerializeField] private ToolsData toolsData;
    [SerializeField] private GameData gameData;

    [SerializeField]
    [Header("Repair Tool Ui Elements")]
    private TextMeshProUGUI repairToolLevelText;
    [SerializeField] private TextMeshProUGUI repairToolPriceText;
    [SerializeField] private Button repairToolUpgradeButton;
    [SerializeField]
    [Header("Scanner Tool Ui Elements")]
    private TextMeshProUGUI scannerToolLevelText;
    [SerializeField] private TextMeshProUGUI scannerToolPriceText;
    [SerializeField] private Button scannerToolUpgradeButton;

    private void OnEnable()
    {
        OnOpen();
    }

    public void OnOpen()
    {
        // With 3 prices, levels 0 to 2 can still be bought and level 3 is max.
        bool isRepairMaxLevel = gameData.repairToolLevel == toolsData.repairToolUpgradePrices.Count;
        bool isScannerMaxLevel = gameData.scannerToolLevel == toolsData.scannerToolUpgradePrices.Count;
        
        if (!isRepairMaxLevel)
        {
            // The next upgrade's price sits at the current level's index.
            float price = toolsData.repairToolUpgradePrices[gameData.repairToolLevel];
            repairToolPriceText.text = "$" + price.ToString();
            repairToolUpgradeButton.interactable = gameData.money >= price;
            // Shows level plus one, so stored level 0 reads "Level 1".
            repairToolLevelText.text = LocalizationManager.Localize("Level") + " " + (gameData.repairToolLevel + 1).ToString();
        }
        else
        {
            repairToolPriceText.text = LocalizationManager.Localize("Max");
            repairToolLevelText.text = LocalizationManager.Localize("Max Level");
            repairToolUpgradeButton.interactable = false;
        }

        if (!isScannerMaxLevel)
        {
            float price = toolsData.scannerToolUpgradePrices[gameData.scannerToolLevel];
            scannerToolPriceText.text = "$" + price.ToString();
            scannerToolUpgradeButton.interactable = gameData.money >= price;
            scannerToolLevelText.text = LocalizationManager.Localize("Level") + " " + (gameData.scannerToolLevel + 1).ToString();
        }
        else
        {
            scannerToolPriceText.text = LocalizationManager.Localize("Max");
            scannerToolLevelText.text = LocalizationManager.Localize("Max Level");
            scannerToolUpgradeButton.interactable = false;
        }
    }

    public void UpgradeRepair()
    {
        // Must only be called below max level, where the index is valid; OnOpen keeps the button
        // non-interactable at max.
        float price = toolsData.repairToolUpgradePrices[gameData.repairToolLevel];
        if (gameData.money >= price)
        {
            // Money is deducted before the level rises; OnOpen then shows the next price or Max.
            Managers.MoneyManager.Instance.MoneyDiscount(price, false);
            gameData.repairToolLevel++;
        }
        OnOpen();
    }

    public void UpgradeScanner()
    {
        // Same rules as the repair upgrade, using the scanner price list and level.
        float price = toolsData.scannerToolUpgradePrices[gameData.scannerToolLevel];
        if (gameData.money >= price)
        {
            Managers.MoneyManager.Instance.MoneyDiscount(price, false);
            gameData.scannerToolLevel++;
        }
        OnOpen();
    }
    
    public void ClosePage() {
        // OnEnable redraws the panels the next time the page is shown.
        gameObject.SetActive(false);
    }
}
