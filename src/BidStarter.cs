/*
 * Prepares the bid prompt for one storage unit and opens its auction when started. SetProperties
 * finds the unit by id among units whose bidding is not done, builds its bid data, and shows the
 * start price as a star fill and color. StartTheBid then advances the tutorial, switches to the
 * hand tool, opens the bid window, shows the unit and hides the prompt.
 */
using System.Linq;
using ScriptableObjects;
using Storage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BidStarter : MonoBehaviour
{
    public int BidId => bidId;

    [Header("Ui items")] [SerializeField] Image stars;
    [SerializeField] Text priceText;
    [SerializeField] BidIncreaseAmountHolder amountHolder;

    [SerializeField] GameObject parent;

    Transform _transform;

    int bidId;

    BidData bidData;
    StorageData storageData;

    GameData gameData;

    public void SetProperties(int _bidId)
    {
        bidId = _bidId;

        var openStorages = StorageManager.Instance.GetStorageDatas().Where(s => !s.BidDone).ToList();

        // FirstOrDefault yields null when no open unit has this id.
        storageData = openStorages.Where(s => s.Id == _bidId).FirstOrDefault();

        bidData = new BidData(storageData, amountHolder, 40f);

        // Fill and color both scale with the start price up to 3000, and Lerp clamps above that: a
        // 1500 start gives ratio 0.5, a fill of 0.55 and a color halfway from red to green.
        stars.fillAmount = Mathf.Lerp(.1f, 1f, bidData.StartValue / 3000f);
        stars.color = Color.Lerp(Color.red, Color.green, bidData.StartValue / 3000f);

        priceText.text = "$" + bidData.StartValue.ToString("F0");
    }

    public void StartTheBid()
    {
        // A unit whose bidding is done offers no auction.
        if (storageData.BidDone) return;
        gameData = Managers.SaveManager.Instance.GetGameData();
        if (!gameData.tutorialPlayed && gameData.tutorialIndex <= 5)
        {
            // Called twice, so the tutorial moves two steps while it is unfinished and its index
            // is 5 or below.
            TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
            TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
        }

        UserToolManager.Instance.UseHand();
        MainCanvasManager.Instance.OpenBid(bidData, transform.parent, storageData);
        storageData.StorageController.ShowStorage();
        parent.gameObject.SetActive(false);
    }
}
