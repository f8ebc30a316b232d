/*
 * Fills one auction row with the storage number, zone, start bid, a bar whose length and colour
 * grow with the start bid, and the plan's bidding window. The row shows either that window or an
 * open marker with the end hour. Its button opens the bid page through the parent list, and
 * SetDestination points the map at the storage.
 */
using Assets.SimpleLocalization.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Managers;
using TMPro;
public class BidRowController : MonoBehaviour
{
	[SerializeField]
	[Header("Ui items")]
	private Text nameText;
	[SerializeField]
	private Text startBidText;
	[SerializeField]
	private Text quickBuyText;
	[SerializeField]
	private TextMeshProUGUI zoneText;
	[SerializeField]
	private Image rarityImage;
	[SerializeField]
	private Image storageImage;
	[SerializeField]
	private Text timeText;
	[SerializeField]
	private GameObject availableObject;
	[SerializeField]
	private Text endText;
	private Vector3 storagePosition;
	public int index;
	public void OpenBidPageButton()
	{
		GetComponentInParent<BidListPageController>().OpenBidPage(index, storageImage.sprite);
	}
	public void SetProperties(string _name, Rarity rarity, StorageZone zone, float startBid, int index, AuctionPlan plan, Vector3 position)
	{
		nameText.text = "No : " + _name;
		// Lerp clamps t, so start bids of 3000 or more give a full green bar; a 1500 start bid
		// gives fill 0.55, half way from red to green.
		rarityImage.fillAmount = Mathf.Lerp(0.1f, 1f, startBid / 3000f);
		rarityImage.color = Color.Lerp(Color.red, Color.green, startBid / 3000f);
		zoneText.text = LocalizationManager.Localize(zone.ToString());
		startBidText.text = "$" + startBid.ToString("F0");
		quickBuyText.text = "???";
		this.index = index;
		// _time.x and _time.y are read as start and end hours, and only the start is padded, so x
		// 9 and y 14 give "09:00 - 14:00".
		string zero = plan._time.x < 10f ? "0" : "";
		timeText.text = zero + plan._time.x + ":00 - " + plan._time.y + ":00";
		// The row counts as open from the start hour up to, but not including, the end hour.
		bool isOpen = Clock.time >= plan._time.x && Clock.time < plan._time.y;
		timeText.gameObject.SetActive(!isOpen);
		availableObject.SetActive(isOpen);
		endText.text = "End :" + plan._time.y + ":00";
		endText.gameObject.SetActive(isOpen);
		storagePosition = position;
	}
	public void SetDestination()
	{
		
		if (!SaveManager.Instance.GetGameData().tutorialPlayed && SaveManager.Instance.GetGameData().tutorialIndex == 3)
		{
		TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();	
		}	
		MapPointerManager.Instance.SetPoint(storagePosition);
	}
}
