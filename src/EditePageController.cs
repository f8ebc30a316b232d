/*
 * Edits one item's listing. SetProperties fills the form from the item. Save writes the title,
 * description, state and price back into gameData.items, then reschedules or drops its customer
 * through CustomerRateController, and every exit returns to the website's item list. Editing and
 * selling are locked while the item is FarFromGarrage or InContainer. The fair price is shown only
 * for scanned items, and with trade skill 7 a meter shows how far the typed price sits above it.
 */
using System.Collections.Generic;
using DG.Tweening;
using Managers;
using Assets.SimpleLocalization.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class EditePageController : MonoBehaviour
{
	[Header("Data")]
	[SerializeField]
	private GameData gameData;
	[SerializeField]
	[Header("Website Controller")]
	private WebSiteController webSiteController;
	[SerializeField]
	private CustomerRateController customerRateController;
	[SerializeField]
	[Header("Ui Items")]
	private TextMeshProUGUI nameText;
	[SerializeField]
	private TMP_InputField titleText;
	[SerializeField]
	private Image image;
	[SerializeField]
	private TMP_InputField description;
	[SerializeField]
	private TMP_InputField price;
	[SerializeField]
	private Button saleButton;
	[SerializeField]
	private Button inStorageButton;
	[SerializeField]
	private TextMeshProUGUI basePriceText;
	[SerializeField]
	private TextMeshProUGUI conditionText;
	[SerializeField]
	private TextMeshProUGUI rarityText;
	[SerializeField]
	private TextMeshProUGUI typeText;
	[SerializeField]
	private GameObject priceMeter;
	[SerializeField]
	private Slider priceSlider;
	[SerializeField]
	private List<Color> conditionColors = new List<Color>();
	private Item item;
	private void Awake()
	{
		customerRateController = CustomerRateController.Instance;
	}
	public void SetProperties(Item _item)
	{
		item = _item;
		// Trade skill 7 unlocks the price meter that OnPriceChange moves.
		priceMeter.SetActive(gameData.tradeSkills[7]);
		if (item.state == ItemState.FarFromGarrage || item.state == ItemState.InContainer)
		{
			saleButton.interactable = false;
			inStorageButton.interactable = false;
			price.interactable = false;
		}
		else
		{
			saleButton.interactable = true;
			inStorageButton.interactable = true;
			price.interactable = true;
		}
		// An empty title falls back to the localized item name.
		titleText.text = ((item.title == null || item.title == "") ? LocalizationManager.Localize(item.name) : item.title);
		nameText.text = LocalizationManager.Localize(item.name);
		description.text = ((item.description == null || item.description == "") ? "" : LocalizationManager.Localize(item.description));
		image.sprite = _item.img;
		if (item.isScanned)
		{
			float fairPrice = customerRateController.GetPrice(item.basePrice, item.situationType);
			basePriceText.text = "$" + fairPrice;
			// An item price of 0 counts as not set, so the field is filled with the fair price;
			// for example, base 1000 in Good condition gives 800.
			this.price.text = ((item.price == 0f) ? fairPrice.ToString() : item.price.ToString());
		}
		else
		{
			basePriceText.text = "$???";
			this.price.text = ((item.price == 0f) ? "0" : item.price.ToString());
		}
		int conditionIndex = (int)item.situationType;
		Color color = Color.white;
		// A condition beyond the colour list uses its last colour; with three colours, index 4
		// takes colour 2.
		color = ((conditionColors.Count - 1 < conditionIndex) ? conditionColors[conditionColors.Count - 1] : conditionColors[conditionIndex]);
		conditionText.color = color;
		conditionText.text = LocalizationManager.Localize(item.situationType.ToString());
		// Any rarity outside the four listed throws.
		string colorTag = item.rarity switch
		{
			Rarity.Common => "<color=grey>", 
			Rarity.Rare => "<color=blue>", 
			Rarity.Epic => "<color=purple>", 
			Rarity.Legendary => "<color=orange>", 
			_ => throw new System.Runtime.CompilerServices.SwitchExpressionException(item.rarity), 
		};
		rarityText.text = colorTag + LocalizationManager.Localize(item.rarity.ToString()) + "</color>";
		typeText.text = LocalizationManager.Localize(item.itemType.ToString());
	}
	public void OnPriceChange()
	{
		if (gameData.tradeSkills[7])
		{
			// Empty text, or a lone sign or point, reads as 0.
			float.TryParse(this.price.text, out float typed);
			float price = CustomerRateController.Instance.GetPrice(item.basePrice, item.situationType);
			float num = typed - price;
			// The markup over the fair price picks a meter step: above the fair price gives 1,
			// from half of it 0.625, from a tenth 0.375, any positive markup 0.125, and none 0.
			// With a fair price of 800, typing 1300 gives a markup of 500 and 0.625; typing 850
			// gives 50 and 0.125.
			num = ((!(num <= price)) ? 1f : ((!(num < price / 2f)) ? 0.625f : ((!(num < price / 10f)) ? 0.375f : ((!(num <= 0f)) ? 0.125f : 0f))));
			priceSlider.DOValue(num, 0.25f);
		}
	}
	public void ChangeState()
	{
		// Putting an item back in storage cancels its pending customer. Any other state, Stored
		// and FarFromGarrage included, restarts scheduling, which drops an earlier order first.
		if (item.state == ItemState.InStorage)
		{
			customerRateController.RemoveToCustomerOrder(item.id);
		}
		else
		{
			customerRateController.StartToSetCustomerByItem(item.id);
		}
	}
	public void Save(bool sale)
	{
		int index = -1;
		// There is no break, so the last matching id wins.
		foreach (Item storedItem in gameData.items)
		{
			if (this.item.id == storedItem.id)
			{
				index = gameData.items.IndexOf(storedItem);
			}
		}
		// The item is gone (sold meanwhile): nothing is edited.
		if (index == -1)
		{
			webSiteController.ItemListPage();
			return;
		}
		// A title equal to the localized name is not stored, so the item keeps following the
		// current language.
		if (LocalizationManager.Localize(item.name) != titleText.text)
		{
			gameData.items[index].title = titleText.text;
		}
		gameData.items[index].description = description.text;
		// An item already FarFromGarrage keeps that state. Otherwise sale sets Stored (on sale) and
		// !sale sets InStorage.
		if (gameData.items[index].state != ItemState.FarFromGarrage)
		{
			gameData.items[index].state = (sale ? ItemState.Stored : ItemState.InStorage);
			this.item.state = (sale ? ItemState.Stored : ItemState.InStorage);
			if (sale && !SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 17)
			{
				TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
			}
		}
		if (gameData.items[index].state == ItemState.Stored)
		{
			// The price is stored only while the item is on sale; empty text, or a lone sign or point, counts as 0.
			gameData.items[index].price = (float.TryParse(price.text, out float typed) ? typed : 0f);
		}
		// This runs after the state writes because ChangeState reads this.item.state.
		ChangeState();
		webSiteController.ItemListPage();
	}
	public void ClosePanel()
	{
		webSiteController.ItemListPage();
	}
}
