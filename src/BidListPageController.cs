/*
 * Shows the storages still open for bidding in the chosen zone as rows, each with its start bid
 * and its auction plan, and opens the bid page for a picked row. ChangeRows rebuilds the rows from
 * StorageManager and StorageAuctionPlanner data and hides the loading page. The other methods show
 * the loading page and schedule ChangeRows through Invoke. currentArea, set by LoadAuctions, picks
 * the zone for both the rows and BidController.SelectBid.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Computer.WebSite;
using ScriptableObjects;
using UnityEngine;
public class BidListPageController : MonoBehaviour
{
	[SerializeField]
	[Header("Item Variables")]
	private GameObject storageRowPrefab;
	[SerializeField]
	private BidIncreaseAmountHolder bidIncreaseAmountHolder;
	[SerializeField]
	private Transform storageRowParent;
	[SerializeField]
	private GameObject bidPage;
	[SerializeField]
	private BidController bidController;
	[SerializeField]
	private GameObject storageEmptyText;
	[SerializeField]
	private GameObject loadinPage;
	/// <summary>
	/// Rows currently shown; ChangeRows destroys and clears them before it builds new ones.
	/// </summary>
	private List<GameObject> storages = new List<GameObject>();
	/// <summary>
	/// ClosePage sets this so that the next LoadAuctions schedules a rebuild; LoadAuctions and
	/// LoadBidView clear it.
	/// </summary>
	private bool isDisabled;
	private int currentArea;
	private void Awake()
	{
	}
	private IEnumerator Start()
	{
		loadinPage.SetActive(value: true);
		yield return new WaitForSeconds(0.7f);
		loadinPage.SetActive(value: false);
		ChangeRows();
	}
	public void LoadAuctions(int areaId)
	{
		// A rebuild is scheduled here only after ClosePage has run, because ClosePage cancelled
		// the pending ChangeRows.
		if (isDisabled)
		{
			Invoke("ChangeRows", 0.5f);
		}
		currentArea = areaId;
		loadinPage.SetActive(value: true);
		isDisabled = false;
	}
	private void LoadBidView()
	{
		foreach (GameObject storage in storages)
		{
			// Rows are destroyed but stay in the list; ChangeRows clears the list when it runs 0.5
			// s later.
			Object.Destroy(storage);
		}
		Invoke("ChangeRows", 0.5f);
		loadinPage.SetActive(value: true);
		isDisabled = false;
	}
	private void ChangeRows()
	{
		loadinPage.SetActive(value: false);
		List<Storage.StorageData> list = Storage.StorageManager.Instance.GetStorageDatas();
		List<AuctionPlan> plans = StorageAuctionPlanner.Instance.GetPlans();
		list = (from s in list
			where !s.BidDone && s.StorageZone == (StorageZone)currentArea
			select s).ToList();
		foreach (GameObject storage in storages)
		{
			Object.Destroy(storage);
		}
		storages.Clear();
		storageEmptyText.SetActive(list.Count <= 0);
		for (int i = 0; i < list.Count; i++)
		{
			GameObject row = Object.Instantiate(storageRowPrefab);
			row.transform.SetParent(storageRowParent);
			row.transform.localScale = Vector3.one;
			row.transform.localPosition = Vector3.zero;
			row.transform.localEulerAngles = Vector3.zero;
			Storage.BidData bidData = new Storage.BidData(list[i], bidIncreaseAmountHolder, 40f);
			// FirstOrDefault runs the query at once, so the lambda reads this iteration's i. A
			// storage with no matching plan gets the default value.
			AuctionPlan auctionPlan = plans.Where((AuctionPlan c) => c._storageId == list[i].Id).FirstOrDefault();
			BidRowController rowController = row.GetComponent<BidRowController>();
			// i is the row's position in the filtered list, and OpenBidPage later hands this value
			// to SelectBid.
			rowController.SetProperties(list[i].Id.ToString(), list[i].Rarity, list[i].StorageZone, bidData.StartValue, i, auctionPlan, list[i].StorageController.transform.position);
			storages.Add(row);
		}
	}
	public void OpenBidPage(int index, Sprite sprite)
	{
		StartCoroutine(LoadPage());
		bidPage.SetActive(value: true);
		bidController.SelectBid(index, (StorageZone)currentArea);
	}
	public void CloseBidPage()
	{
		bidController.ClosePage();
		StartCoroutine(LoadPage());
		bidPage.SetActive(value: false);
		LoadBidView();
	}
	public void ClosePage()
	{
		CloseBidPage();
		// CloseBidPage scheduled a ChangeRows through LoadBidView; it is cancelled here because
		// the page is being hidden.
		CancelInvoke("ChangeRows");
		isDisabled = true;
		loadinPage.SetActive(value: false);
		gameObject.SetActive(value: false);
	}
	private IEnumerator LoadPage()
	{
		loadinPage.SetActive(value: true);
		yield return new WaitForSeconds(0.5f);
		loadinPage.SetActive(value: false);
	}
}
