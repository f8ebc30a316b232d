using System.Collections.Generic;
using System.Linq;
using Storage;
using UnityEngine;

/// <summary>
/// Plans the day's auction hours of each storage unit: a whole-hour window between the first and
/// the last auction hour.
/// </summary>
public class StorageAuctionPlanner : MonoBehaviour
{
    public static StorageAuctionPlanner Instance;

    [SerializeField] private int firstAuctionHour = 8;
    [SerializeField] private int lastAuctionHour = 20;
    [SerializeField] private int minAuctionHours = 2;
    [SerializeField] private int maxAuctionHours = 6;

    private readonly List<AuctionPlan> _plans = new List<AuctionPlan>();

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
    }

    /// <summary>
    /// A unit is planned the first time the plans are asked for after it was generated, and keeps
    /// its plan for the day.
    /// </summary>
    public List<AuctionPlan> GetPlans()
    {
        foreach (var storageData in StorageManager.Instance.GetStorageDatas())
        {
            if (_plans.Any(p => p._storageId == storageData.Id))
                continue;

            var hours = Random.Range(minAuctionHours, maxAuctionHours + 1);
            var startHour = Random.Range(firstAuctionHour, lastAuctionHour - hours + 1);

            _plans.Add(new AuctionPlan(new Vector2(startHour, startHour + hours), storageData.Id));
        }

        return _plans;
    }

    /// <summary>
    /// After a level-up the signs are set again, so the units of a zone the new level opens (Second
    /// at 4, Third at 9, Fourth at 14) lose their level lock.
    /// </summary>
    public void LevelPlanCheck()
    {
        var plans = GetPlans();

        foreach (var storageData in StorageManager.Instance.GetStorageDatas().Where(s => !s.BidDone))
        {
            var plan = plans.First(p => p._storageId == storageData.Id);
            storageData.StorageController.SetAuctionProperties(plan._time);
        }
    }
}
