// The web shop: the website's item, edit and chat pages under the computer's canvas, the buyers' scheduler, and the item row and chat bubble prefabs.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>The buyers the item rows pick from, data/CustomerData1..3.json, each with data/DialogueData.json.</summary>
        public static readonly string[] WebShopCustomers = { "CustomerData1", "CustomerData2", "CustomerData3" };

        static partial void BuildWebShop()
        {
            // The buyers' timers run while the computer is closed, so the scheduler lives with the managers.
            var rates = AddManager<CustomerRateController>();
            // Web shop prices use the multipliers 1.5 to 3.
            rates.priceMultipliers = new List<float> { 1.5f, 2f, 2.5f, 3f };

            var dialogueData = DataAssets.Load<DialogueData>("DialogueData");
            var customers = new List<CustomerData>();
            foreach (var name in WebShopCustomers)
            {
                var customer = DataAssets.Load<CustomerData>(name);
                // All three web shop customers get the one DialogueData.
                customer.dialogueData = dialogueData;
                customers.Add(customer);
            }
            // There are five condition colours, from red to cyan.
            var conditionColors = new List<Color> { Color.red, new Color(1f, 0.5f, 0f), Color.yellow, Color.green, Color.cyan };

            // Prefabs: active roots under an inactive holder, so their copies come out active as from a prefab asset.
            var prefabs = Make("WebShopPrefabs");
            prefabs.SetActive(false);

            var row = Make("ItemRow", prefabs.transform).AddComponent<ItemRowControlller>()
                .Set("customerDatas", customers).Set("conditionColors", new List<Color>(conditionColors));
            var customerButton = Make("CustomerButton", row.transform, typeof(Image), typeof(Button));
            customerButton.GetComponent<Button>().onClick.AddPersistentListener(row, "StartHaggle");
            // The customer's image is the button's own Image.
            row.Set("customerButton", customerButton).Set("customerImage", customerButton.GetComponent<Image>());
            Make("EditButton", row.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(row, "Edit");

            // DialogueController writes a customer's line into child 0 of the bubble and the seller's into child 1.
            var customerBubble = Make("CustomerMessageBox", prefabs.transform);
            Make("Text", customerBubble.transform, typeof(Text));
            Make("Avatar", customerBubble.transform, typeof(Image));
            var sellerBubble = Make("SellerMessageBox", prefabs.transform);
            // The seller's avatar comes first so that its Text is child 1.
            Make("Avatar", sellerBubble.transform, typeof(Image));
            Make("Text", sellerBubble.transform, typeof(Text));
            var thinkingBubble = Make("ThinkingMessageBox", prefabs.transform, typeof(Image));

            var site = Make("WebSite", ComputerCanvas.transform).AddComponent<WebSiteController>();

            var itemPage = Make("ItemPage", site.transform).AddComponent<ItemPageController>()
                .Set("gameData", GameData).Set("customerRateController", rates).Set("itemRowPrefab", row.gameObject);
            itemPage.Set("itemParent", Make("Rows", itemPage.transform).transform);
            Placeholders.Fill(itemPage.gameObject);
            Click(itemPage, "autoSellBtn", "SetAutoSell");
            // The scheduler gets a list holding only this one item page.
            rates.Set("itemPageController", new List<ItemPageController> { itemPage });

            var editPage = Make("EditPage", site.transform).AddComponent<EditePageController>()
                .Set("gameData", GameData).Set("webSiteController", site).Set("customerRateController", rates)
                .Set("conditionColors", new List<Color>(conditionColors));
            Placeholders.Fill(editPage.gameObject);
            // Both buttons call Save: the sale button passes true and the storage button passes
            // false.
            Click(editPage, "saleButton", "Save", true);
            Click(editPage, "inStorageButton", "Save", false);
            var price = Field<TMP_InputField>(editPage, "price");
            // DecimalNumber limits the price to digits and a decimal point.
            price.contentType = TMP_InputField.ContentType.DecimalNumber;
            price.onValueChanged.AddPersistentListener(editPage, "OnPriceChange");
            Make("CloseButton", editPage.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(editPage, "ClosePanel");
            // Only the item page starts visible; the edit and message pages start hidden.
            editPage.gameObject.SetActive(false);

            var messagePage = Make("MessagePage", site.transform).AddComponent<MessagePageController>();
            var dialogue = messagePage.gameObject.AddComponent<DialogueController>()
                .Set("customerMessageBox", customerBubble).Set("sellerMessageBox", sellerBubble).Set("thinkingMessageBox", thinkingBubble)
                .Set("parentOfMassageBoxes", Make("Messages", messagePage.transform).transform);
            var customerController = messagePage.gameObject.AddComponent<CustomerController>()
                .Set("messagePageController", messagePage).Set("possibilities", new List<float> { 50f, 30f, 10f });
            var haggleButtons = Make("HaggleButtons", messagePage.transform);
            Make("OfferButton", haggleButtons.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(messagePage, "SendOffer");
            Make("AcceptButton", haggleButtons.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(messagePage, "Accept");
            var offer = Make("OfferInput", messagePage.transform, typeof(Image)).AddComponent<TMP_InputField>();
            offer.contentType = TMP_InputField.ContentType.DecimalNumber;
            messagePage.Set("dialogueController", dialogue).Set("customerController", customerController).Set("haggleButtons", haggleButtons).Set("offerInput", offer);
            // Back returns to the item list through the same handler as the Items button.
            Make("BackButton", messagePage.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(site, "ItemListPage");
            messagePage.gameObject.SetActive(false);

            site.Set("itemPageController", itemPage).Set("editePageController", editPage).Set("messagePageController", messagePage);
            GameButton("ItemsButton", site.transform).onClick.AddPersistentListener(site, "ItemListPage");
        }
    }
}
