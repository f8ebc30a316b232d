using Assets.SimpleLocalization.Scripts;
using Managers;
using UnityEngine;

/// <summary>
/// The chat with a car buyer: the website's chat with a CarCustomerController in place of the
/// CustomerController. The buyer's accept runs CarSaleAreaController.CarSold through
/// CarSaleNpcController.Accept, so the sale here only pays.
/// </summary>
public class CarSaleMessagePageController : MessagePageController
{
    [SerializeField] private CarCustomerController carCustomerController;

    private CarSaleNpcController npcController;

    public void StartHaggle(float price, float basePrice, CustomerData customerData, Item carData, CarSaleNpcController npc)
    {
        npcController = npc;

        // A blank title falls back to the localized model name, as on the sign.
        string title = string.IsNullOrWhiteSpace(carData.title) ? LocalizationManager.Localize(carData.name) : carData.title;
        OpenChat(title, price, carData, customerData);

        carCustomerController.SetPrice(price, basePrice, customerData, (int)carData.rarity, npc);
    }

    protected override void OfferToCustomer(float offer)
    {
        npcController.Thinking();
        carCustomerController.GetOffer(offer);
    }

    protected override void AcceptCustomerOffer()
    {
        carCustomerController.AcceptOffer();
    }

    protected override void SellItem(float price)
    {
        MoneyManager.Instance.MoneyIncrease(price);
        LevelManager.instance.ExpEarned("SoldACar", LevelManager.instance.expData.carSellExp);
    }

    /// <summary>
    /// The buyer walks away by himself (CarSaleNpcController.Abandon).
    /// </summary>
    protected override void TradeAbandoned()
    {
    }
}
