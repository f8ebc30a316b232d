/*
 * Plays the day cycle in the game scene: nightfall, sleeping through the daily report into the
 * next day, buying a house at its sign, and the end screen after the playable-day limit. Each test
 * starts with StartGame, which sets English so literal UI strings match, then steps frames through
 * EngineLoop with simulated Input. A new day arrives as a freshly loaded scene, so a day change is
 * detected when the DailyReportUiController instance is replaced and the old objects read as null.
 * SavedJson reads the save file back to check what was written.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.SimpleLocalization.Scripts;
using Example;
using Managers;
using ScriptableObjects;
using Storage;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;

namespace Game.Tests
{
    public class DayTests : SceneTest
    {
        static GameData Data => SaveManager.Instance.GetGameData();
        static DailyReportUiController Report => DailyReportUiController.instance;
        static Text ReportText(string field) => Field<Text>(Report, field);
        static Bed BedNamed(string name) => Object.FindObjectsOfType<Bed>().Single(b => b.name == name);
        static GameObject EndScreen => Field<GameObject>(DemoManager.Instance, "canvas");

        static void StartGame()
        {
            LocalizationManager.Language = "English";
            LoadGame();
            // Two frames give the loaded scene time to set itself up before the test acts.
            EngineLoop.Run(2);
        }

        /// <summary>
        /// Press and release happen in separate frames so both are seen.
        /// </summary>
        static void Tap(KeyCode key)
        {
            Input.Press(key);
            EngineLoop.Run(1);
            Input.Release(key);
            EngineLoop.Run(1);
        }

        /// <summary>Turns the player from where it woke (its back to the bed) to look down at the bed.</summary>
        static void LookAtTheBed()
        {
            // Mouse X 180 turns the player around toward the bed. Mouse Y −40 tilts the view down
            // onto it for one frame, and then both axes are zeroed.
            Input.SetAxis("Mouse X", 180f);
            Input.SetAxis("Mouse Y", -40f);
            EngineLoop.Run(1);
            Input.SetAxis("Mouse X", 0f);
            Input.SetAxis("Mouse Y", 0f);
            EngineLoop.Run(1);
        }

        /// <summary>Sleeps as the player does: a click on the bed in view, then the report and the next day's scene.</summary>
        static void SleepUntilTheNextDay()
        {
            // The current report is kept so the wait can detect the next day's scene, whose report
            // is a new instance.
            var report = Report;
            LookAtTheBed();
            Tap(KeyCode.Mouse0);
            Assert.True(EngineLoop.RunUntil(() => Report != report, 20f));
            EngineLoop.Run(2);
        }

        static string SavedJson()
        {
            // Each character of the save file is XORed with the repeating key. Spaces are then
            // removed so assertions can look for compact fragments such as "day":1,.
            string text = File.ReadAllText(Path.Combine(Application.persistentDataPath, "GameData.txt"));
            const string key = "4672037";
            return new string(text.Select((c, i) => (char)(c ^ key[i % key.Length])).ToArray()).Replace(" ", "");
        }

        static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, $"expected {expected}, got {actual}");

        [Fact]
        public void NightFallsAtTwentyAndTheCanvasIsToldOnce()
        {
            StartGame();
            var notice = Field<GameObject>(MainCanvasManager.Instance, "midnightPanel");
            // 240 is four times the speed that RunClockToItsHours uses, so the clock reaches 19.8
            // within ten seconds.
            Time.timeScale = 240f;
            Assert.True(EngineLoop.RunUntil(() => Clock.time >= 19.8f, 10f));
            Assert.False(notice.activeSelf);
            // The night notice is off at 19.8 and comes on within a tenth of a second, during hour
            // 20.
            Assert.True(EngineLoop.RunUntil(() => notice.activeSelf, 0.1f));
            Assert.Equal(20, Mathf.FloorToInt(Clock.time));

            Assert.True(EngineLoop.RunUntil(() => !notice.activeSelf, 0.1f));
            // The notice goes off again and stays off through midnight, so it is shown only once.
            Assert.True(EngineLoop.RunUntil(() => Clock.currentTime == "Midnight", 2f));
            Assert.False(notice.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SleepingShowsTheReportRowByRowThenStartsTheNextDayFromTheSave()
        {
            StartGame();
            Assert.True(EngineLoop.RunUntil(() => StorageManager.Instance.GetStorageDatas().Count == StorageUnits.Length, 30f));
            var won = StorageManager.Instance.GetStorageDatas()[0];
            // Marks the first unit won and saves it, so there is one storage save that the next
            // day must clear.
            new BidData(won, DataAssets.Load<BidIncreaseAmountHolder>("BidIncreaseAmountHolder")).BidDone(true);
            SaveManager.Instance.SaveData();
            Assert.Single(Data.GetStorageSaves());
            Data.charackterSkills[4] = true;
            // The 1000 loan is counted as earnings and the 250 as spending. The profit is
            // therefore 1000 − 250 = 750 plus the day's random amount.
            BankManager.Instance.SetLoan(1000f);
            MoneyManager.Instance.MoneyDiscount(250f);
            float money = Data.money;
            var report = Report;
            var player = PlayerController.instance;

            LookAtTheBed();
            Tap(KeyCode.Mouse0);
            Assert.True(Field<GameObject>(report, "panel").activeSelf);
            Assert.False(Field<GameObject>(MainCanvasManager.Instance, "hudPanel").activeSelf);
            // The report shows row by row. After 0.6 s only the spending row shows, and a click
            // reveals the next row.
            EngineLoop.RunSeconds(0.6f);
            Assert.True(ReportText("spendingsText").gameObject.activeSelf);
            Assert.False(ReportText("earningsText").gameObject.activeSelf);

            Tap(KeyCode.Mouse0);
            Assert.Equal("Spendings<color=red> -$250</Color>", ReportText("spendingsText").text);
            Assert.True(ReportText("earningsText").gameObject.activeSelf);

            var daily = Field<DailyData>(report, "dailyData");
            Assert.Contains(DataAssets.Load<DailyRandomData>("DailyRandomData").dailyRandomPrices, p => p.description == daily.dailyRandom.description && p.value == daily.dailyRandom.value);
            // Waits until the profit row is filled in and the report is no longer animating.
            Assert.True(EngineLoop.RunUntil(() => ReportText("totalText").text != "Profit 0" && !Field<bool>(report, "animating"), 10f));
            Assert.Equal("Earnings<color=green> +$1000</Color>", ReportText("earningsText").text);
            string sign = daily.dailyRandom.value < 0 ? "<color=red> -$" : "<color=green> +$";
            Assert.Equal(daily.dailyRandom.description.Localize() + sign + Mathf.Abs(daily.dailyRandom.value).ToString("F0") + "</Color>", ReportText("dailyRandomText").text);
            Assert.Equal("Profit<color=green> +$" + (750f + daily.dailyRandom.value).ToString("F0") + "</Color>", ReportText("totalText").text);
            // The day still reads 0 while the report is up. It moves to 1 only in the next day's
            // scene.
            Assert.Equal(0, Data.day);

            Assert.True(EngineLoop.RunUntil(() => Report != report, 5f));
            EngineLoop.Run(2);
            Assert.True(report == null && player == null);
            Assert.NotNull(PlayerController.instance);
            AssertNear(BedNamed("Bed0").PlayerSpawnPoint.position, PlayerController.instance.transform.position);
            Assert.Equal(1, Data.day);
            // The earnings and spendings were already counted in the money, so only the random
            // amount is added. The day's report totals then reset to zero.
            Assert.Equal(money + daily.dailyRandom.value, Data.money);
            Assert.Equal(0f, Data.spendings + Data.eanings);
            Assert.Equal(5, Data.quickSellCount);
            Assert.Equal(1, Data.loanDay);
            // The new day drops the storage saves and generates fresh units, none of them
            // purchased.
            Assert.Empty(Data.GetStorageSaves());
            Assert.True(EngineLoop.RunUntil(() => StorageManager.Instance.GetStorageDatas().Count == StorageUnits.Length, 30f));
            Assert.DoesNotContain(StorageManager.Instance.GetStorageDatas(), d => d.Purchased);
            Assert.Contains("\"day\":1,", SavedJson());
            Assert.False(EndScreen.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void EOnTheSignBuysTheHouseOnlyWithTheMoney()
        {
            StartGame();
            var player = PlayerController.instance;
            var sale = Object.FindObjectsOfType<HousePurchasingController>().Single(h => h.transform.parent.name == "House1");
            // The player stands 2.5 m in front of the sale sign, and one frame of Mouse Y −15
            // points the view at it.
            player.SetPosition(sale.transform.position - new Vector3(0f, 0f, 2.5f));
            Input.SetAxis("Mouse Y", -15f);
            EngineLoop.Run(1);
            Input.SetAxis("Mouse Y", 0f);
            var notice = Field<Text>(NotificationController.instance, "notificationText");
            var junks = Field<List<StorableObject>>(sale, "houseJunks");
            var lockedDoor = Field<List<GameObject>>(sale, "lockedDoors")[0];
            Assert.NotEmpty(junks);
            Assert.All(junks, j => Assert.False(j.gameObject.activeSelf));

            Tap(KeyCode.E);
            // Without enough money, pressing E only shows a notice and takes no money.
            Assert.Equal("Not enough money.", notice.text);
            Assert.Equal(750f, Data.money);
            // Walking backward for two seconds must leave the player on the outside (higher z) of
            // the locked door. The same holds after stepping 1.5 m sideways against the wall.
            Walk(KeyCode.S, 2f);
            Assert.True(player.transform.position.z > lockedDoor.transform.position.z, "the locked door keeps the player out");
            player.SetPosition(player.transform.position + Vector3.right * 1.5f);
            Walk(KeyCode.S, 2f);
            Assert.True(player.transform.position.z > lockedDoor.transform.position.z, "the walls keep the player out");
            EngineLoop.RunSeconds(1f); // the walk eases out against the wall
            // Turning 166° aims the player at the bed inside. Walking forward next to the wall
            // must still not get the player in.
            Turn(166f);
            Walk(KeyCode.W, 2f);
            Assert.True(player.transform.position.z > lockedDoor.transform.position.z, "turned to the bed beside a wall, the player stays out");
            Turn(-166f);
            player.SetPosition(player.transform.position - Vector3.right * 1.5f);
            EngineLoop.Run(1);

            Data.money = 20000f;
            Tap(KeyCode.E);
            Assert.Equal("You bought a house!", notice.text);
            // Buying with 20000 leaves 5000, so the house costs 15000. It marks the first house
            // bought and sets the current bed to 1.
            Assert.Equal(5000f, Data.money);
            Assert.Equal(new[] { true, false }, Data.purchasedHouses);
            Assert.Equal(1, Data.currentBedId);
            Assert.False(Field<GameObject>(sale, "sign").activeSelf);
            Assert.False(lockedDoor.activeSelf);
            Assert.True(Field<List<GameObject>>(sale, "unlockedDoors")[0].activeSelf);
            // The junk items start hidden and become active with the purchase. The locked door
            // swaps for the unlocked one, and the sign hides.
            Assert.All(junks, j => Assert.True(j.gameObject.activeInHierarchy));

            // Pressing E again on the bought house charges nothing, and the player can now walk
            // in.
            Tap(KeyCode.E);
            Assert.Equal(5000f, Data.money);
            Walk(KeyCode.S, 2f);
            Assert.True(player.transform.position.z < lockedDoor.transform.position.z, "a bought house lets the player in");
            Assert.Empty(EngineLoop.Exceptions);
        }

        static void Walk(KeyCode key, float seconds)
        {
            Input.Press(key);
            EngineLoop.RunSeconds(seconds);
            Input.Release(key);
        }

        static void Turn(float degrees)
        {
            Input.SetAxis("Mouse X", degrees);
            EngineLoop.Run(1);
            Input.SetAxis("Mouse X", 0f);
        }

        [Fact]
        public void AfterThePlayableDaysTheEndScreenStaysAndItsButtonsLeave()
        {
            StartGame();
            // Each sleep before the limit adds one to demoDayCount, and the end screen stays
            // hidden.
            for (int day = 1; day < DemoPlayableDays; day++)
            {
                SleepUntilTheNextDay();
                Assert.Equal(day, Data.demoDayCount);
                Assert.False(EndScreen.activeSelf);
            }
            var report = Report;
            LookAtTheBed();
            Tap(KeyCode.Mouse0);
            Assert.True(EngineLoop.RunUntil(() => EndScreen.activeSelf, 5f));
            EngineLoop.RunSeconds(2f);
            // On the last sleep the end screen appears instead of a new scene, so the same report
            // instance stays in place.
            Assert.Same(report, Report);
            Assert.Equal(DemoPlayableDays, Data.day);
            Assert.Contains("\"demoDayCount\":" + DemoPlayableDays, SavedJson());
            Assert.True(Cursor.visible);

            var buttons = EndScreen.GetComponentsInChildren<Button>();
            buttons.Single(b => b.name == "DiscordButton").onClick.Invoke();
            // The external buttons are checked only through the URL prefix each one opens.
            Assert.StartsWith("https://discord.gg/", Application.LastOpenedURL);
            buttons.Single(b => b.name == "SteamWishlistButton").onClick.Invoke();
            Assert.StartsWith("steam://openurl/", Application.LastOpenedURL);
            // Exit only records a quit request. Main menu then loads the main menu scene.
            buttons.Single(b => b.name == "ExitButton").onClick.Invoke();
            Assert.True(Application.QuitRequested);
            buttons.Single(b => b.name == "MainMenuButton").onClick.Invoke();
            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData(DemoPlayableDays - 1, false)]
        [InlineData(DemoPlayableDays, true)]
        [InlineData(DemoPlayableDays + 4, true)]
        public void ASaveAtTheLimitStartsOnTheEndScreen(int playedDays, bool ended)
        {
            StartGame();
            // A save whose played days are at or past the limit must reopen straight onto the end
            // screen. DataAssets is cleared before the reload so no cached data carries over.
            Data.demoDayCount = playedDays;
            SaveManager.Instance.SaveData();
            DataAssets.Clear();
            StartGame();
            Assert.Equal(ended, EndScreen.activeSelf);
            // Neither the tablet nor the pause menu opens over the end screen and frees the player.
            Tap(KeyCode.Tab);
            Tap(KeyCode.Escape);
            Assert.Equal(1f, Time.timeScale);

            var player = PlayerController.instance.transform;
            var before = player.position;
            Input.Press(KeyCode.W);
            EngineLoop.RunSeconds(0.5f);
            Input.Release(KeyCode.W);
            // Half a second of W moves the player more than 0.1 m only when the end screen is not
            // shown.
            Assert.Equal(!ended, Vector3.Distance(before, player.position) > 0.1f);
        }

        [Theory]
        [InlineData(1000f, 200f, "<color=green> +$")]
        [InlineData(200f, 1000f, "<color=red> -$")]
        public void ProfitTakesTheSignOfTheDaysTotal(float earned, float spent, string sign)
        {
            StartGame();
            DailyReportManager.instance.AddEarning(earned);
            DailyReportManager.instance.AddSpending(spent);
            BedNamed("Bed0").Sleep();
            Assert.True(EngineLoop.RunUntil(() => ReportText("totalText").text != "Profit 0" && !Field<bool>(Report, "animating"), 10f));
            // The profit is earnings − spendings + the random amount, shown with its own sign. For
            // example, 1000 − 200 gives "+$800" before the random amount.
            float total = earned - spent + Field<DailyData>(Report, "dailyData").dailyRandom.value;
            Assert.Equal("Profit" + sign + Mathf.Abs(total).ToString("F0") + "</Color>", ReportText("totalText").text);
        }

        [Fact]
        public void WithoutMoneyTheReportHasNoRandomEvent()
        {
            StartGame();
            // With all 750 spent, the random row reads +$0 and the profit is −750.
            MoneyManager.Instance.MoneyDiscount(750f);
            BedNamed("Bed0").Sleep();
            Assert.True(EngineLoop.RunUntil(() => ReportText("totalText").text != "Profit 0" && !Field<bool>(Report, "animating"), 10f));
            Assert.Equal("<color=green> +$0</Color>", ReportText("dailyRandomText").text);
            Assert.Equal("Profit<color=red> -$750</Color>", ReportText("totalText").text);
        }

        [Fact]
        public void ADayWithNothingToReportShowsZerosAndChangesAfterASecond()
        {
            StartGame();
            var report = Report;
            // Sleep is called directly, without looking at the bed. The random row stays hidden at
            // first.
            BedNamed("Bed0").Sleep();
            Assert.True(Field<GameObject>(report, "panel").activeSelf);
            Assert.False(ReportText("dailyRandomText").gameObject.activeSelf);
            // At 0.9 s the rows read zero and the day is still 0. By 1.1 s the day is 1, and the
            // next scene replaces the report within another second.
            EngineLoop.RunSeconds(0.9f);
            Assert.Equal("Earnings 0", ReportText("earningsText").text);
            Assert.Equal("Spendings 0", ReportText("spendingsText").text);
            Assert.Equal("Profit 0", ReportText("totalText").text);
            Assert.Equal(0, Data.day);
            EngineLoop.RunSeconds(0.2f);
            Assert.Equal(1, Data.day);
            Assert.True(EngineLoop.RunUntil(() => Report != report, 1f));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData("Bed0")]
        [InlineData("Bed2")]
        public void TheNextDayStartsAtTheBedSleptIn(string bedName)
        {
            StartGame();
            // The current bed is set to 1, yet the next day starts at the bed slept in, whether
            // Bed0 or Bed2.
            Data.currentBedId = 1;
            var report = Report;
            BedNamed(bedName).Sleep();
            Assert.True(EngineLoop.RunUntil(() => Report != report, 5f));
            EngineLoop.Run(2);
            AssertNear(BedNamed(bedName).PlayerSpawnPoint.position, PlayerController.instance.transform.position);
        }
    }
}
