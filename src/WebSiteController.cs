using Managers;
using UnityEngine;

/// <summary>
/// Switches the web shop's pages: the item list, the listing editor and the chat with a buyer.
/// </summary>
public class WebSiteController : MonoBehaviour
{
    [SerializeField] private ItemPageController itemPageController;
    [SerializeField] private EditePageController editePageController;
    [SerializeField] private MessagePageController messagePageController;

    public void ItemListPage()
    {
        editePageController.gameObject.SetActive(false);
        messagePageController.gameObject.SetActive(false);
        itemPageController.gameObject.SetActive(true);

        // Closing first stops the running refresh and rebuilds the rows at once.
        itemPageController.CloseItemPage();
        itemPageController.OpenItemPage();
    }

    public void EditItemPage(Item item)
    {
        CloseItemPage();
        editePageController.gameObject.SetActive(true);
        editePageController.SetProperties(item);
    }

    public void StartHaggle(string title, float askPrice, float customerPrice, Item item, CustomerData customerData)
    {
        CloseItemPage();
        messagePageController.gameObject.SetActive(true);
        messagePageController.StartHaggle(title, askPrice, customerPrice, item, customerData);
    }

    private void CloseItemPage()
    {
        itemPageController.CloseItemPage();
        itemPageController.gameObject.SetActive(false);
    }
}
