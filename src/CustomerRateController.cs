/*
 * Schedules a customer for each item on sale after a random wait that depends on how far its price
 * sits above a fair price. When the wait ends, it calls SetCustomer on every ItemPageController;
 * when an order is dropped, it tells each of them to remove it. startToSetCustomersIds and
 * coroutines are parallel lists, and the entry at one index in each belongs to the same item.
 * StartToSetCustomerByItem drops any earlier order for the id before it adds one. GetPrice turns a
 * base price into the fair price by condition, and the edit page uses it too.
 */
using System.Collections;
using System.Collections.Generic;
using Managers;
using UnityEngine;
public class CustomerRateController : MonoBehaviour
{
	public static CustomerRateController Instance;
	[SerializeField]
	private List<ItemPageController> itemPageController;
	private GameData gameData;
	private int currentItem;
	[SerializeField]
	[Header("Situation Percentage")]
	private float perfectPercentage = 100f;
	[SerializeField]
	private float goodPercentage = 80f;
	[SerializeField]
	private float normalPercentage = 65f;
	[SerializeField]
	private float badPercentage = 50f;
	[SerializeField]
	private float brokenPercentage = 30f;
	/// <summary>
	/// Item ids with a scheduled customer, kept aligned by index with coroutines. An id stays here
	/// after its customer arrives, until RemoveToCustomerOrder drops it.
	/// </summary>
	private List<int> startToSetCustomersIds = new List<int>();
	private List<Coroutine> coroutines = new List<Coroutine>();
	[SerializeField]
	[Header("Timer settings for customer")]
	private float minHighPriceCustomerTime = 15f;
	[SerializeField]
	private float maxHighPriceCustomerTime = 20f;
	[SerializeField]
	private float minLowPriceCustomerTime = 5f;
	[SerializeField]
	private float maxLowPriceCustomerTime = 15f;
	/// <summary>
	/// Extra wait added to both windows for items priced at 500 or more.
	/// </summary>
	[SerializeField]
	private float bigPriceTimer = 5f;
	[Header("Price Multipliers")]
	public List<float> priceMultipliers = new List<float>();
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
		currentItem = 0;
	}
	/// <summary>
	/// Waits 2 s, then schedules customers for every item already listed (Stored); a listing
	/// saved before then is scheduled at once.
	/// </summary>
	private IEnumerator Start()
	{
		gameData = SaveManager.Instance.GetGameData();
		yield return new WaitForSeconds(2f);
		StartToSetCustomer(SaveManager.Instance.GetGameData());
	}
	public void StartToSetCustomer(GameData _gameData)
	{
		gameData = _gameData;
		foreach (Item item in gameData.items)
		{
			if (item.state == ItemState.Stored)
			{
				StartToSetCustomerByItem(item.id);
			}
		}
	}
	public void RemoveToCustomerOrder(int id)
	{
		for (int i = 0; i < startToSetCustomersIds.Count; i++)
		{
			if (startToSetCustomersIds[i] == id)
			{
				// The coroutine and the id at index i belong together, so both are removed before
				// the loop breaks.
				StopCoroutine(coroutines[i]);
				coroutines.Remove(coroutines[i]);
				startToSetCustomersIds.Remove(id);
				{
					foreach (ItemPageController item in itemPageController)
					{
						item.RemoveCustomerToList(id);
					}
					break;
				}
			}
		}
	}
	public void StartToSetCustomerByItem(int id)
	{
		RemoveToCustomerOrder(id);
		Item item = null;
		foreach (Item storedItem in gameData.items)
		{
			if (storedItem.id == id)
			{
				item = storedItem;
				break;
			}
		}
		if (item == null)
		{
			return;
		}

		float delay = item.price < 500f ? 0f : bigPriceTimer;

		float reducer = 0f;
		float fairPrice = GetPrice(item.basePrice, item.situationType);
		// Each unlocked trade skill (0, 1 and 6) subtracts its upgrade value from the wait.
		reducer -= (gameData.tradeSkills[0] ? SkillManager.Instance.tradeUpgradesData.firstCustomerRateUpgrade : 0f);
		reducer -= (gameData.tradeSkills[1] ? SkillManager.Instance.tradeUpgradesData.secondCustomerRateUpgrade : 0f);
		reducer -= (gameData.tradeSkills[6] ? SkillManager.Instance.tradeUpgradesData.thirdCustomerRateUpgrade : 0f);
		// Example: base 1000 in Good condition gives a fair price of 800. A price of 1300 gives a
		// markup of 500, which lies between 400 and 4000, so the high window applies. A price of
		// 500 or more adds 5, giving a wait of 20 to 25 s, less any unlocked skill values.
		float markup = item.price - fairPrice;
		if (markup >= fairPrice / 2f && markup <= fairPrice * 5f)
		{
			startToSetCustomersIds.Add(item.id);
			delay = Random.Range(delay + minHighPriceCustomerTime, delay + maxHighPriceCustomerTime) + reducer;
			coroutines.Add(StartCoroutine(SetCustomer(delay, item.id)));
			return;
		}
		// Markups up to half the fair price, discounts included, use the shorter window; a markup
		// of exactly half already took the high window above. Markups above five times the fair
		// price schedule nothing.
		if (markup <= fairPrice / 2f)
		{
			startToSetCustomersIds.Add(item.id);
			delay = Random.Range(delay + minLowPriceCustomerTime, delay + maxLowPriceCustomerTime) + reducer;
			coroutines.Add(StartCoroutine(SetCustomer(delay, item.id)));
		}
	}
	private IEnumerator SetCustomer(float time, int id)
	{
		yield return new WaitForSeconds(time);
		NotificationController.instance.SetNotification("CustomerNotification");
		foreach (ItemPageController item in itemPageController)
		{
			item.SetCustomer(id);
		}
	}
	/// <summary>
	/// Example: 200 in Bad condition with the default 50% gives 100.
	/// </summary>
	public float GetPrice(float price, SituationType type)
	{
		switch (type)
		{
		case SituationType.Bad:
			return price * (badPercentage / 100f);
		case SituationType.Normal:
			return price * (normalPercentage / 100f);
		case SituationType.Good:
			return price * (goodPercentage / 100f);
		case SituationType.Perfect:
			return price * (perfectPercentage / 100f);
		default:
			return price * (brokenPercentage / 100f);
		}
	}
}
