/*
 * Fills one shop row from an Item and forwards its buttons to the parent WebSiteController.
 * SetProperties writes the texts, a condition colour and either a price or a status label.
 * SetCustomer picks or restores a customer portrait and returns its index so ItemPageController
 * can store it. Edit and StartHaggle also advance the tutorial when it sits at their step.
 */
using Assets.SimpleLocalization.Scripts;
using Managers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemRowControlller : MonoBehaviour
{
    /// <summary>
    /// SetCustomer's customer index points into this list.
    /// </summary>
    [SerializeField] private List<CustomerData> customerDatas = new List<CustomerData>();
    /// <summary>
    /// Indexed by the numeric situationType value, with the last colour used for any value past the
    /// end.
    /// </summary>
    [SerializeField] private List<Color> conditionColors = new List<Color>();

    public WebSiteController webSiteController;
    [SerializeField] private Image image;
    [SerializeField] private Image customerImage;
    [SerializeField] private Text titleText;
    [SerializeField] private Text typeText;
    [SerializeField] private Text situationText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text priceText;
    [SerializeField] private GameObject onSaleText;
    [SerializeField] private GameObject customerButton;

    [HideInInspector] public Item item;

    /// <summary>
    /// Stays null until SetCustomer runs; StartHaggle passes it on either way.
    /// </summary>
    private CustomerData customerData;

    private void Awake()
    {
        // The customer button stays hidden until a customer is assigned.
        customerButton.SetActive(false);
    }

    public void SetProperties(Item _item)
    {
        item = _item;
        if (item.img != null)
            image.sprite = item.img;

        // A non-empty custom title wins over the localized item name.
        if (!string.IsNullOrEmpty(item.title))
        {
            titleText.text = item.title;
        }
        else
        {
            titleText.text = LocalizationManager.Localize(item.name);
        }

        typeText.text = LocalizationManager.Localize(item.itemType.ToString());
        situationText.text = LocalizationManager.Localize(item.situationType.ToString());
        int conditionIndex;
        Color color = Color.white;
        conditionIndex = (int)item.situationType;
        // With 3 colours and situation value 5, index 2 is used; the list needs at least one
        // colour.
        if (conditionColors.Count - 1 >= conditionIndex)
        {
            color = conditionColors[conditionIndex];
        }
        else
        {
            color = conditionColors[conditionColors.Count - 1];
        }
        
        situationText.color = color;
        descriptionText.text = LocalizationManager.Localize(item.description);

        // The three storage-related states show a localized status label; every other state shows
        // the price and the on-sale marker.
        switch (item.state)
        {
            case ItemState.InStorage:
                priceText.color = Color.yellow;
                onSaleText.SetActive(false);
                priceText.text = LocalizationManager.Localize(item.state.ToString());
                break;
            case ItemState.FarFromGarrage:
                priceText.color = Color.red;
                onSaleText.SetActive(false);
                priceText.text = LocalizationManager.Localize(item.state.ToString());
                break;
            case ItemState.InContainer:
                priceText.color = Color.red;
                onSaleText.SetActive(false);
                priceText.text = LocalizationManager.Localize(item.state.ToString());
                break;
            default:
                priceText.color = Color.green;
                onSaleText.SetActive(true);
                // The "0.##" format drops trailing zeros: 12.5 shows as "$12.5" and 12.0 as "$12".
                priceText.text = "$" + item.price.ToString("0.##");
                break;
        }
    }

    public void Edit()
    {
        // Advances only when the tutorial is unfinished and at step 16.
        if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 16)
        {
            TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
        }
        GetComponentInParent<WebSiteController>().EditItemPage(item);
    }

    public void StartHaggle()
    {
        string title = "";
        if (!string.IsNullOrEmpty(item.title))
        {
            title = item.title;
        }
        else
        {
            title = LocalizationManager.Localize(item.name);
        }
        // The customer's offer comes from base price and condition, while item.price is the asking
        // price.
        float customerPrice = CustomerRateController.Instance.GetPrice(item.basePrice, item.situationType);

        GetComponentInParent<WebSiteController>().StartHaggle(title, item.price, customerPrice, item, customerData);


        // Advances after the haggle opens, only at tutorial step 18.
        if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 18)
        {
            TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
        }
    }

    public void HideCustomer(bool check)
    {
        // Hiding makes the button non-interactable but leaves it visible.
        customerButton.GetComponent<Button>().interactable = !check;
    }

    public int SetCustomer(int customerId)
    {
        // Integer Random.Range gives 0 to Count-1; any other value is used directly and must be
        // below Count.
        if (customerId == 30)
        {
            customerId = Random.Range(0, customerDatas.Count);
        }

        customerData = customerDatas[customerId];
        customerImage.sprite = customerData.profileImage;
        customerButton.SetActive(true);
        return customerId;
    }
}
