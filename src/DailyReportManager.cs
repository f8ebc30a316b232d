/*
 * Keeps the day's running spending and earning totals in the shared GameData asset and turns them
 * into a report. Callers add amounts through AddSpending and AddEarning, GetDailyReport copies the
 * totals plus one random entry, and ClearData zeroes both totals for the next day.
 */
using Storage;
using UnityEngine;

public class DailyReportManager : MonoBehaviour
{
    public static DailyReportManager instance;

    [SerializeField] private GameData gameData;
    [SerializeField] private DailyRandomData randomData;

    /// <summary>
    /// Only the first instance is kept in the static field; any later copy destroys its own
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public bool IsThereADailyReport()
    {
        // Either total being positive counts as a report, so a day with only earnings still has
        // one.
        if (gameData.spendings > 0 || gameData.eanings > 0) return true;

        return false;
    }
    public void AddSpending(float value)
    {
        gameData.spendings += value;
    }

    public void AddEarning(float value)
    {
        gameData.eanings += value;
    }

    public void ClearData()
    {
        gameData.spendings = 0;
        gameData.eanings = 0;
    }

    public DailyData GetDailyReport()
    {
        DailyData dailyData = new DailyData();
        dailyData.earning = gameData.eanings;
        dailyData.spending = gameData.spendings;
        dailyData.dailyRandom = new DailyRandomPrice();
        // With no money the random entry stays a fresh default DailyRandomPrice instead of a drawn
        // one.
        if (gameData.money > 0)
        {
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to Count-1;
            // the list needs at least one entry.
            DailyRandomPrice dailyRandomPrice = randomData.dailyRandomPrices[Random.Range(0, randomData.dailyRandomPrices.Count)];
            dailyData.dailyRandom.value = dailyRandomPrice.value;
            dailyData.dailyRandom.description = dailyRandomPrice.description;
        }
        return dailyData;
    }
}
