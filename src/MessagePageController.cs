using Assets.SimpleLocalization.Scripts;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The website's chat with a buyer: shows the lines through the DialogueController, passes the
/// player's counteroffers and accept to the CustomerController, and settles the sale.
/// CarSaleMessagePageController is its twin for cars.
/// </summary>
public class MessagePageController : MonoBehaviour
{
    [SerializeField] protected DialogueController dialogueController;
    [SerializeField] private CustomerController customerController;

    [Header("Ui Items")]
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private TextMeshProUGUI customerNameText;
    [SerializeField] private Image customerImage;
    [SerializeField] private TMP_InputField offerInput;
    [SerializeField] private GameObject haggleButtons;

    protected Item item;

    public void StartHaggle(string title, float askPrice, float customerPrice, Item _item, CustomerData customerData)
    {
        OpenChat(title, askPrice, _item, customerData);
        // The buyer weighs the asking price against the fair value for the item's condition.
        customerController.SetPrice(askPrice, customerPrice, customerData, (int)_item.rarity);
    }

    protected void OpenChat(string title, float askPrice, Item _item, CustomerData customerData)
    {
        item = _item;

        dialogueController.FinishTrade();

        titleText.text = title;
        priceText.text = "$" + askPrice.ToString("0.##");
        customerNameText.text = LocalizationManager.Localize(customerData.customerName);
        customerImage.sprite = customerData.profileImage;

        offerInput.text = "";
        offerInput.interactable = true;
        haggleButtons.SetActive(true);
    }

    /// <summary>
    /// The buyer takes the asking price at once, so there is nothing left to counter.
    /// </summary>
    public void StartAcceptOffet(string message)
    {
        dialogueController.SendMessage(true, message, 0);
        offerInput.interactable = false;
    }

    /// <summary>
    /// The message carries the offer already; an offer of 0 is the opening line.
    /// </summary>
    public void SetCustomerOffer(float offer, string message)
    {
        dialogueController.SendMessage(true, message, 0);
    }

    public void BuyItem(float price, string message)
    {
        dialogueController.SendMessage(true, message, price);
        haggleButtons.SetActive(false);
        SellItem(price);
    }

    public void AbandonTrade(string message)
    {
        dialogueController.SendMessage(true, message, 0);
        haggleButtons.SetActive(false);
        TradeAbandoned();
    }

    /// <summary>
    /// The counter button: the typed price goes to the buyer.
    /// </summary>
    public void SendOffer()
    {
        if (!float.TryParse(offerInput.text, out float offer))
        {
            return;
        }

        offerInput.text = "";

        dialogueController.SendMessage(false, "", offer);
        OfferToCustomer(offer);
    }

    /// <summary>
    /// The accept button: the player takes the buyer's last offer.
    /// </summary>
    public void Accept()
    {
        AcceptCustomerOffer();
    }

    protected virtual void OfferToCustomer(float offer)
    {
        customerController.GetOffer(offer);
    }

    protected virtual void AcceptCustomerOffer()
    {
        customerController.AcceptOffer();
    }

    protected virtual void SellItem(float price)
    {
        MoneyManager.Instance.MoneyIncrease(price);
        Storage.PersonalStorage.Instance.ObjectSold(item);
        CustomerRateController.Instance.RemoveToCustomerOrder(item.id);

        var expData = LevelManager.instance.expData;
        float exp = item.rarity switch
        {
            Rarity.Rare => expData.onlineRareSellExp,
            Rarity.Epic => expData.onlineEpicSellExp,
            Rarity.Legendary => expData.onlineLegandarySellExp,
            _ => expData.onlineCommonSellExp
        };
        LevelManager.instance.ExpEarned("Sold" + item.rarity + "Item", exp);
    }

    /// <summary>
    /// The buyer leaves the row; the item stays on sale, so the next buyer is scheduled.
    /// </summary>
    protected virtual void TradeAbandoned()
    {
        CustomerRateController.Instance.StartToSetCustomerByItem(item.id);
    }
}
