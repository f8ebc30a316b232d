/*
 * Drives the loaded game scene through website auctions, live auctions at a unit's bid starter,
 * and the bid rules, then checks money, unit state, doors, XP and UI afterwards. AuctionTest holds
 * the shared steps. LoadGameAndGenerate must come first: it seeds Random and waits until every
 * unit exists. OneWindowForAll or RunClockToItsHours then bring a unit into its auction hours, and
 * the open steps show its page or live canvas before a bid can start. Many tests end by asserting
 * that EngineLoop recorded no exceptions after generation.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization.Scripts;
using Computer.WebSite;
using Example;
using Managers;
using ScriptableObjects;
using Storage;
using Storage.Interactables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shared lookups and steps for the auction tests. Units, storage data and doors are looked up
    /// by unit Id on each call, so the results reflect the scene as it is at that moment.
    /// </summary>
    public abstract class AuctionTest : SceneTest
    {
        protected static GameData Data => SaveManager.Instance.GetGameData();
        protected static float Money => MoneyManager.Instance.GetMoney();
        protected static StorageController Unit(int id) => Object.FindObjectsOfType<StorageController>().First(c => c.Id == id);
        protected static StorageData Storage(int id) => StorageManager.Instance.GetStorageDatas().First(d => d.Id == id);
        protected static DoorWithAnimation Door(int id) => Scenes.Field<DoorWithAnimation>(Unit(id), "doorWithAnimation");
        protected static Button ButtonOf(object auction, string field) => Scenes.Field<Button>(auction, field);
        protected static bool Shown(object target, string field) => Scenes.Field<GameObject>(target, field).activeSelf;
        /// <summary>
        /// Reads the price off the auction's current-value label by dropping the leading '$'. For
        /// example, "$250" gives 250f.
        /// </summary>
        protected static float CurrentValue(object auction) => float.Parse(Scenes.Field<TextMeshProUGUI>(auction, "currentValueText").text.TrimStart('$'));

        /// <summary>Loads the game scene and runs it until every unit is generated, shot and has its bid starter set up.</summary>
        protected static void LoadGameAndGenerate(int seed = 1)
        {
            // Seeding Random first makes the unit draw repeatable, so a given seed always yields
            // the same units, values and auction hours.
            Random.InitState(seed);
            LoadGame();
            // Generation spreads over frames. The wait ends once there is one storage data per
            // scene unit and each unit is either already bid out or shows its bid starter, with a
            // 30 second limit.
            Assert.True(EngineLoop.RunUntil(() => StorageManager.Instance.GetStorageDatas().Count == Scenes.StorageUnits.Length
                && StorageManager.Instance.GetStorageDatas().All(d => d.BidDone || Scenes.Field<GameObject>(d.StorageController, "bidStarterObject").activeSelf), 30f));
            // Exceptions raised while the scene loads are dropped, so each test's closing
            // Assert.Empty judges only its own steps.
            EngineLoop.Exceptions.Clear();
        }

        /// <summary>Gives every unit the same auction hours, so a test's units are open together whatever the draw.</summary>
        protected static void OneWindowForAll()
        {
            // Every plan gets the 9 to 15 window, so any unit's hours also cover every other unit.
            foreach (var plan in StorageAuctionPlanner.Instance.GetPlans()) plan._time = new Vector2(9f, 15f);
            // The level check runs after the windows are rewritten, and the tests then expect
            // units to be open together.
            StorageAuctionPlanner.Instance.LevelPlanCheck();
        }

        /// <summary>Runs the day clock, a game minute a frame, into the unit's auction hours.</summary>
        protected static void RunClockToItsHours(int id)
        {
            // Clock.time counts hours, so 0.05 past the opening is three game minutes inside the
            // window. The loop stops there, and the last assert checks it has not run past the
            // closing hour.
            var plan = StorageAuctionPlanner.Instance.GetPlans().First(p => p._storageId == id)._time;
            Time.timeScale = 60f;
            Assert.True(EngineLoop.RunUntil(() => Clock.time >= plan.x + 0.05f, 20f));
            // Game speed goes back to normal so the auction that follows runs in real seconds.
            Time.timeScale = 1f;
            Assert.True(Clock.time < plan.y);
        }

        /// <summary>Clicks the player's bid button whenever it is the player's turn, until the auction is settled.</summary>
        protected static void BidUntilSettled(object auction, bool bid = true)
        {
            // The 1x button is interactable only on the player's turn, so clicking it each frame
            // keeps the player leading. With bid false nobody clicks, and the timer settles the
            // auction. The wait ends on either result panel, within 300 seconds.
            Assert.True(EngineLoop.RunUntil(() =>
            {
                if (bid && ButtonOf(auction, "bidButton1x").interactable) ButtonOf(auction, "bidButton1x").onClick.Invoke();
                return Shown(auction, "winPanel") || Shown(auction, "losePanel");
            }, 300f));
        }
    }

    public class WebsiteAuctionTests : AuctionTest
    {
        BidController _page;
        /// <summary>
        /// The true argument makes the search include inactive objects, so the rows can be found
        /// even while the list page is hidden.
        /// </summary>
        Transform Rows => Object.FindObjectOfType<BidListPageController>(true).transform.Find("Rows");
        string Title => Scenes.Field<TextMeshProUGUI>(_page, "title").text;

        /// <summary>
        /// Press and release happen in separate frames so the game sees both a key-down and a
        /// key-up.
        /// </summary>
        static void Tap(KeyCode key)
        {
            Input.Press(key);
            EngineLoop.Run(1);
            Input.Release(key);
            EngineLoop.Run(1);
        }

        /// <summary>Opens the computer with F at the desk.</summary>
        static void OpenComputer()
        {
            // Putting the player on the computer's own position makes F reach the computer without
            // any aiming.
            PlayerController.instance.SetPosition(Object.FindObjectOfType<ComputerController>().transform.position);
            EngineLoop.Run(1);
            Tap(KeyCode.F);
            Assert.True(Scenes.ComputerCanvas.activeSelf);
        }

        /// <summary>A row's open button, which shows in the unit's auction hours.</summary>
        Button OpenButton(int row) => Rows.GetChild(row).Find("Available/OpenButton").GetComponent<Button>();

        /// <summary>Runs the clock into the unit's hours, opens the computer, the zone's auction list, then the page of the given row.</summary>
        void OpenRow(int zone, int row)
        {
            // Picks the row-th unit of the zone that is not bid out, in storage data order, and
            // runs the clock into that unit's hours. This relies on the list rows following the
            // same order.
            RunClockToItsHours(StorageManager.Instance.GetStorageDatas().Where(d => !d.BidDone && d.StorageZone == (StorageZone)zone).ElementAt(row).Id);
            OpenComputer();
            Scenes.ComputerCanvas.transform.Find("AuctionZones/Zone" + zone + "Button").GetComponent<Button>().onClick.Invoke();
            // Rows may be built over later frames, so the wait is for at least row + 1 children.
            Assert.True(EngineLoop.RunUntil(() => Rows.childCount > row, 5f));
            Assert.True(OpenButton(row).gameObject.activeInHierarchy);
            OpenButton(row).onClick.Invoke();
            _page = Object.FindObjectOfType<BidController>(true);
            Assert.True(_page.gameObject.activeInHierarchy);
        }

        /// <summary>
        /// Starts the auction on the open page by clicking its start bid button.
        /// </summary>
        void Start() => ButtonOf(_page, "startBidButton").onClick.Invoke();

        [Fact]
        public void AWonAuctionTakesTheMoneyOpensTheUnitGivesXpAndAdvancesTheTutorial()
        {
            LoadGameAndGenerate();
            // Setting the tutorial to step 3 lets the test see starting an auction move it to 4
            // and winning move it to 5.
            Data.tutorialIndex = 3;
            OpenRow(1, 0);
            Assert.Equal("Storage1".Localize() + " : 1", Title);
            // Unit 1 starts at $200, where the bid step is 25 (see
            // TheBidStepIsTheAmountOfTheHighestThresholdReached). So the 1x button adds $25 and
            // the 2x button adds $50.
            Assert.Equal("+$25", Scenes.Field<TextMeshProUGUI>(_page, "bidButton1xText").text);
            Assert.Equal("+$50", Scenes.Field<TextMeshProUGUI>(_page, "bidButton2xText").text);

            Start();
            Assert.Equal(4, Data.tutorialIndex);
            Assert.True(EngineLoop.RunUntil(() => ButtonOf(_page, "bidButton2x").interactable, 5f));
            ButtonOf(_page, "bidButton2x").onClick.Invoke();
            // The 2x bid on the $200 start gives 200 + 50 = 250.
            Assert.Equal(250f, CurrentValue(_page));
            BidUntilSettled(_page);

            Assert.True(Shown(_page, "winPanel"));
            // Winning charges the final price. The player starts with 750, so ending at 300 would
            // leave 450.
            Assert.Equal(750f - CurrentValue(_page), Money);
            Assert.True(Storage(1).Purchased);
            Assert.True(Door(1).GetComponent<Collider>().enabled);
            Assert.Equal(5, Data.tutorialIndex);
            // XP and closing the page come after a delay, which 2.5 seconds covers.
            EngineLoop.RunSeconds(2.5f);
            Assert.Equal(5f, Data.currentExp);
            Assert.False(_page.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void WhenTheTimerRunsOutWithoutThePlayerLeadingTheUnitIsLostAndLeavesTheList()
        {
            LoadGameAndGenerate();
            OpenRow(1, 0);
            Start();
            BidUntilSettled(_page, bid: false);

            Assert.True(Shown(_page, "losePanel"));
            // Losing charges nothing, so the starting 750 is left untouched.
            Assert.Equal(750f, Money);
            Assert.True(Storage(1).BidDone);
            Assert.False(Storage(1).Purchased);
            Assert.False(Door(1).GetComponent<Collider>().enabled);
            EngineLoop.RunSeconds(3f);
            Assert.False(_page.gameObject.activeSelf);
            // Zone 1 lists two units at the start (see AtSixInTheMorningNoRowOpensAnAuction). Once
            // unit 1 is lost, only unit 2's row remains.
            Assert.Equal("No : 2", Scenes.Field<Text>(Rows.GetChild(0).GetComponent<BidRowController>(), "nameText").text);
            Assert.Equal(1, Rows.childCount);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void LeavingThePageMidAuctionThroughTheWarningLosesTheUnitWithoutCharging()
        {
            LoadGameAndGenerate();
            OpenRow(1, 0);
            Start();
            Assert.True(EngineLoop.RunUntil(() => ButtonOf(_page, "bidButton1x").interactable, 5f));
            // One bid puts the player in the lead, so leaving then has to give up a running
            // auction.
            ButtonOf(_page, "bidButton1x").onClick.Invoke();

            _page.transform.Find("BackButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(Shown(_page, "warningWindow"));
            _page.transform.Find("WarningWindow/LeaveButton").GetComponent<Button>().onClick.Invoke();
            // Eight seconds let any delayed closing finish before the checks.
            EngineLoop.RunSeconds(8f);

            Assert.False(_page.gameObject.activeSelf);
            Assert.True(Storage(1).BidDone);
            Assert.False(Storage(1).Purchased);
            Assert.Equal(750f, Money);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void QuickBuyPaysTheFullValueOnceStopsTheRoundsAndIsOfferedAgainOnTheNextPage()
        {
            LoadGameAndGenerate();
            OneWindowForAll();
            Data.tradeSkills[(int)TradeSkillProperties.QuickBuy] = true;
            OpenRow(1, 0);
            Assert.Equal("Quick Buy".Localize() + " : $500", Scenes.Field<Text>(_page, "quickBuyText").text);
            Start();
            var slider = Scenes.Field<Slider>(_page, "timerFillSlider");
            // The quick buy comes on the player's turn with the timer below a quarter, so it must
            // end the round late in the timer too.
            Assert.True(EngineLoop.RunUntil(() => ButtonOf(_page, "bidButton1x").interactable && slider.value < 0.25f, 60f));

            ButtonOf(_page, "quickBuyButton").onClick.Invoke();
            // The button turns off as soon as it is clicked, which stops a second purchase.
            Assert.False(ButtonOf(_page, "quickBuyButton").interactable);
            EngineLoop.RunSeconds(3f);
            // The quick buy price is the unit's full value of 500, so 750 − 500 leaves 250.
            Assert.Equal(250f, Money);
            Assert.True(Storage(1).Purchased);
            // Neither result panel may appear, which shows the rounds stopped instead of settling
            // on their own.
            Assert.False(Shown(_page, "losePanel") || Shown(_page, "winPanel"));
            Assert.False(_page.gameObject.activeSelf);

            // Enough money for the next unit's prices, so its quick buy button can be
            // interactable.
            Data.money = 5000f;
            Assert.True(OpenButton(0).gameObject.activeInHierarchy);
            OpenButton(0).onClick.Invoke();
            // The first row now opens unit 2's page, and its quick buy is offered again.
            Assert.Equal("Storage1".Localize() + " : 2", Title);
            Assert.True(ButtonOf(_page, "quickBuyButton").interactable);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void EachZonesFirstRowOpensItsOwnUnit()
        {
            LoadGameAndGenerate();
            OneWindowForAll();
            for (int zone = 1; zone <= 4; zone++)
            {
                OpenRow(zone, 0);
                // The row label reads "No : <id>", so removing the prefix leaves the unit id to
                // compare with the page title.
                var id = Scenes.Field<Text>(Rows.GetChild(0).GetComponent<BidRowController>(), "nameText").text.Replace("No : ", "");
                Assert.Equal(("Storage" + zone).Localize() + " : " + id, Title);
                // Going back to the zone list before the next loop lets the next zone's button be
                // clicked.
                Object.FindObjectOfType<BidListPageController>().transform.Find("BackButton").GetComponent<Button>().onClick.Invoke();
            }
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AtSixInTheMorningNoRowOpensAnAuction()
        {
            // The clock is not run, so the game is still at its six o'clock start, before any
            // unit's hours.
            LoadGameAndGenerate();
            OpenComputer();
            Scenes.ComputerCanvas.transform.Find("AuctionZones/Zone1Button").GetComponent<Button>().onClick.Invoke();
            // Both of zone 1's rows are listed, but neither shows its open button.
            Assert.True(EngineLoop.RunUntil(() => Rows.childCount == 2, 5f));
            Assert.False(OpenButton(0).gameObject.activeInHierarchy || OpenButton(1).gameObject.activeInHierarchy);
        }

        [Fact]
        public void AnAuctionLeftByClosingTheComputerGoesOnWhenItIsOpenedAgain()
        {
            LoadGameAndGenerate();
            Data.tradeSkills[(int)TradeSkillProperties.QuickBuy] = true;
            OpenRow(1, 0);
            Start();
            Assert.True(EngineLoop.RunUntil(() => ButtonOf(_page, "bidButton1x").interactable, 5f));
            ButtonOf(_page, "bidButton1x").onClick.Invoke();
            // Escape closes the computer mid-auction. The game then runs for ten seconds with the
            // page out of view.
            Tap(KeyCode.Escape);
            Assert.False(Scenes.ComputerCanvas.activeSelf);
            EngineLoop.RunSeconds(10f);
            Data.money = 300f; // spent elsewhere, below the quick-buy price

            OpenComputer();
            // 300 is below the $500 quick buy price, so after reopening the button is off, while
            // the auction itself carries on to a result.
            Assert.False(ButtonOf(_page, "quickBuyButton").interactable);
            BidUntilSettled(_page);
            Assert.True(Storage(1).BidDone);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Without the quick buy skill, the quick buy price reads "???" and its button is hidden.
        /// With index 5 set, the value drops from 500 to 333 and the start to 133, which is 40% of
        /// 333. With 150 money, below the 200 start, neither button can be used.
        /// </summary>
        [Theory]
        [InlineData(false, false, 750f, "$200", "???", true)]
        [InlineData(true, false, 750f, "$200", "$500", true)]
        [InlineData(true, true, 750f, "$133", "$333", true)]
        [InlineData(true, false, 150f, "$200", "$500", false)]
        public void TheStartPriceIsFortyPercentAndQuickBuyTheFullValueWhichTheTradeSkillsShowAndLower(bool quickBuySkill, bool valueSkill, float money, string start, string quickBuy, bool canStart)
        {
            LoadGameAndGenerate();
            Data.tradeSkills[(int)TradeSkillProperties.QuickBuy] = quickBuySkill;
            Data.tradeSkills[5] = valueSkill;
            Data.money = money;
            OpenRow(1, 0);

            Assert.Equal(start, Scenes.Field<TextMeshProUGUI>(_page, "startBidText").text);
            Assert.Equal("Quick Buy".Localize() + " : " + quickBuy, Scenes.Field<Text>(_page, "quickBuyText").text);
            Assert.Equal(quickBuySkill, ButtonOf(_page, "quickBuyButton").gameObject.activeSelf);
            Assert.Equal(canStart, ButtonOf(_page, "startBidButton").interactable);
            Assert.Equal(canStart, ButtonOf(_page, "quickBuyButton").interactable);
        }
    }

    /// <summary>
    /// Live auctions run at the unit itself. The auction canvas and its spawned NPCs are found on
    /// each access, because the canvas may be inactive between auctions.
    /// </summary>
    public class LiveAuctionTests : AuctionTest
    {
        static F2FBidController Auction => Object.FindObjectOfType<F2FBidController>(true);
        static GameObject BidCanvas => Auction.gameObject;
        static List<GameObject> SpawnedNpcs => Scenes.Field<List<GameObject>>(Auction, "spawnedNpcs");

        /// <summary>Stands the player two metres in front of the unit's bid starter, looking down at it.</summary>
        static void FaceTheBidStarter(int id)
        {
            // The player stands 2 m along +z from the starter and turns 180° to face −z, toward
            // it. A single frame of Mouse Y −20 tilts the view down onto it, and the axis is then
            // zeroed so the view stops there.
            var starter = Scenes.Field<GameObject>(Unit(id), "bidStarterObject").transform;
            PlayerController.instance.SetPosition(starter.position + new Vector3(0f, 0f, 2f));
            PlayerController.instance.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            Input.SetAxis("Mouse Y", -20f);
            EngineLoop.Run(1);
            Input.SetAxis("Mouse Y", 0f);
            EngineLoop.Run(1);
        }

        /// <summary>
        /// The key is released without stepping another frame, so the release takes effect on the
        /// caller's next run.
        /// </summary>
        static void PressE()
        {
            Input.Press(KeyCode.E);
            EngineLoop.Run(1);
            Input.Release(KeyCode.E);
        }

        static GameObject BidStarterObject(int id) => Scenes.Field<GameObject>(Unit(id), "bidStarterObject");

        /// <summary>Runs the clock into the unit's hours and opens its live auction the way E does.</summary>
        static void OpenAuction(int id)
        {
            RunClockToItsHours(id);
            Assert.True(BidStarterObject(id).activeInHierarchy);
            // Calls StartTheBid directly instead of aiming and pressing E, after checking that the
            // starter is showing.
            Scenes.Field<BidStarter>(Unit(id), "bidStarter").StartTheBid();
        }

        [Fact]
        public void PressingEAtABidStarterRunsTheLiveAuctionAndAWinPaysOpensTheDoorAndGivesXp()
        {
            LoadGameAndGenerate();
            // A car parked 8 m off the unit's corner must be moved out of the way while the
            // auction runs and put back exactly when it ends (see the assert after it ends).
            var car = Scenes.Field<List<GameObject>>(VehicleManager.Instance, "cars")[0];
            var parked = Unit(1).transform.position + new Vector3(8f, 0f, 8f);
            car.transform.position = parked;
            RunClockToItsHours(1);
            FaceTheBidStarter(1);

            PressE();
            Assert.True(BidCanvas.activeSelf);
            Assert.False(BidStarterObject(1).activeSelf);
            Assert.Equal("Storage1".Localize() + " : 1", Scenes.Field<TextMeshProUGUI>(Auction, "title").text);
            Assert.NotEqual(parked, car.transform.position);

            ButtonOf(Auction, "startBidButton").onClick.Invoke();
            var npcs = SpawnedNpcs.ToList();
            // Starting spawns five NPCs. Exactly one is the announcer, and each bidder's name tag
            // shows its localized name.
            Assert.Equal(5, npcs.Count);
            Assert.Single(npcs, n => n.GetComponent<Announcer>());
            Assert.All(npcs.Where(n => n.GetComponent<BidderNpcController>()),
                n => Assert.Equal(n.GetComponent<BidderNpcController>().currentName.Localize(), n.transform.Find("NameTag/Name").GetComponent<TextMeshProUGUI>().text));
            Assert.True(EngineLoop.RunUntil(() => ButtonOf(Auction, "bidButton1x").interactable, 5f));
            // After a second the timer has drained below 0.9. A player bid refills it to above
            // 0.99 in the next frame.
            EngineLoop.RunSeconds(1f);
            var slider = Scenes.Field<Slider>(Auction, "timerFillSlider");
            Assert.True(slider.value < 0.9f);
            ButtonOf(Auction, "bidButton1x").onClick.Invoke();
            EngineLoop.Run(1);
            Assert.True(slider.value > 0.99f);

            BidUntilSettled(Auction);
            Assert.True(Shown(Auction, "winPanel"));
            Assert.Equal(750f - CurrentValue(Auction), Money);
            Assert.True(Storage(1).Purchased);
            Assert.True(Door(1).IsOpen);

            EngineLoop.RunSeconds(6.5f);
            Assert.Equal(5f, Data.currentExp);
            Assert.False(BidCanvas.activeSelf);
            // When the auction ends, the canvas closes and the cursor is locked again for walking.
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.Equal(parked, car.transform.position);
            // Unity's == reports destroyed objects as null, so this checks that every spawned NPC
            // was destroyed.
            Assert.All(npcs, n => Assert.True(n == null));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ABidderAnswersWithItsAmountShownAndWhenItWinsTheDoorClosesAndTheAuctionEnds()
        {
            LoadGameAndGenerate();
            Data.tradeSkills[(int)TradeSkillProperties.QuickBuy] = true;
            OpenAuction(1);
            ButtonOf(Auction, "startBidButton").onClick.Invoke();
            var amounts = Scenes.Field<List<Text>>(Auction, "bidderMoneyText");
            // Waits for the first bidder to raise the price above the $200 start without the
            // player bidding.
            Assert.True(EngineLoop.RunUntil(() => CurrentValue(Auction) > 200f, 20f));

            var shown = Assert.Single(amounts, t => t.gameObject.activeSelf);
            // Exactly one bidder amount label shows, and it reads the rise over the start. For
            // example, a first answer of 200 → 225 reads "+$25".
            Assert.Equal(shown.text, "+$" + (CurrentValue(Auction) - 200f));
            // The leading bidder is the only one with its message box open. Its line must be one
            // of its profile's localized dialogues.
            var leader = SpawnedNpcs.Select(n => n.GetComponent<BidderNpcController>()).Single(n => n && n.transform.Find("NameTag/MessageBox").gameObject.activeSelf);
            Assert.Contains(leader.transform.Find("NameTag/MessageBox/Message").GetComponent<TextMeshProUGUI>().text, leader.profileData.dialogues.Select(d => d.Localize()));
            var price = Assert.Single(Object.FindObjectsOfType<BidPriceUi>());
            // A single price marker shows the current price as a whole number of dollars.
            Assert.Equal("$" + CurrentValue(Auction).ToString("F0"), Scenes.Field<Text>(price, "valueText").text);

            BidUntilSettled(Auction, bid: false);
            Assert.True(Shown(Auction, "losePanel"));
            Assert.False(ButtonOf(Auction, "quickBuyButton").interactable);
            Assert.Equal(750f, Money);
            Assert.True(Storage(1).BidDone);
            Assert.False(Storage(1).Purchased);
            // The bidder wins, and the unit's door animator is in its Close state.
            Assert.True(Scenes.Field<Animator>(Door(1), "animator").GetCurrentAnimatorStateInfo(0).IsName("Close"));
            EngineLoop.RunSeconds(6.5f);
            Assert.False(BidCanvas.activeSelf);
            Assert.Empty(SpawnedNpcs);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData(1, "WonStorage1", 5f)]
        [InlineData(3, "WonStorage2", 10f)]
        [InlineData(4, "WonStorage3", 10f)]
        [InlineData(5, "WonStorage4", 10f)]
        public void QuickBuyWinsTheUnitAtItsValueAndTheZoneGivesItsXp(int id, string text, float exp)
        {
            LoadGameAndGenerate();
            // Level 14 lets the later units' starters show. At the default level, unit 3's starter
            // stays hidden (see EOpensALiveAuctionOnlyInTheUnitsHoursAndAnOpenZone).
            Data.playerLevel = 14;
            Data.tradeSkills[(int)TradeSkillProperties.QuickBuy] = true;
            Data.money = 10000f;
            OpenAuction(id);
            ButtonOf(Auction, "quickBuyButton").onClick.Invoke();
            EngineLoop.RunSeconds(2f);

            // Quick buy charges exactly the unit's StorageValue. Units 1, 3, 4 and 5 give the XP
            // and label of their zone, 5 XP for the first zone and 10 for the others.
            Assert.Equal(10000f - Storage(id).StorageValue(), Money);
            Assert.True(Door(id).IsOpen);
            Assert.Equal(exp, Data.currentExp);
            Assert.Equal(text.Localize() + " +" + exp + "exp", Scenes.Field<Text>(LevelManager.instance, "earnedExpText").text);
            Assert.False(BidCanvas.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void QuickBuyDuringTheIntroEndsTheLiveAuctionForGood()
        {
            LoadGameAndGenerate();
            Data.tradeSkills[(int)TradeSkillProperties.QuickBuy] = true;
            OpenAuction(1);
            ButtonOf(Auction, "startBidButton").onClick.Invoke();
            EngineLoop.RunSeconds(1f);
            ButtonOf(Auction, "quickBuyButton").onClick.Invoke();
            // Quick buy during the intro: five seconds later the canvas must be closed, the sound
            // stopped, and no winner background left showing.
            EngineLoop.RunSeconds(5f);

            Assert.False(BidCanvas.activeSelf);
            Assert.False(Scenes.Field<AudioSource>(SoundManager.Instance, "audioSource").isPlaying);
            Assert.False(Shown(Auction, "winnerBg"));
            Assert.True(Storage(1).Purchased);
            Assert.Equal(250f, Money);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LeavingTheLiveAuctionThroughTheWarningLosesTheUnitAndSilencesIt(bool started)
        {
            LoadGameAndGenerate();
            OpenAuction(1);
            if (started) ButtonOf(Auction, "startBidButton").onClick.Invoke();
            // Leaving is tried both after starting and before starting.
            EngineLoop.RunSeconds(started ? 1f : 0.5f);
            BidCanvas.transform.Find("BackButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(Shown(Auction, "warningWindow"));
            BidCanvas.transform.Find("WarningWindow/LeaveButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunSeconds(5f);

            Assert.False(BidCanvas.activeSelf);
            Assert.True(Storage(1).BidDone);
            Assert.False(Storage(1).Purchased);
            Assert.True(Scenes.Field<Animator>(Door(1), "animator").GetCurrentAnimatorStateInfo(0).IsName("Close"));
            Assert.False(Scenes.Field<AudioSource>(SoundManager.Instance, "audioSource").isPlaying);
            Assert.Empty(SpawnedNpcs);
            Assert.Equal(750f, Money);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void EOpensALiveAuctionOnlyInTheUnitsHoursAndAnOpenZone()
        {
            LoadGameAndGenerate();
            OneWindowForAll();
            FaceTheBidStarter(1);
            // At the six o'clock start the unit is not yet in its hours, so pressing E opens
            // nothing.
            PressE();
            Assert.False(BidCanvas.activeSelf);

            RunClockToItsHours(3);
            // The clock is now inside the shared window. Unit 3's starter still stays hidden,
            // while unit 1's shows.
            Assert.False(BidStarterObject(3).activeInHierarchy);
            Assert.True(BidStarterObject(1).activeInHierarchy);
            PressE();
            Assert.True(BidCanvas.activeSelf);
        }

        [Fact]
        public void AUnitWonOnTheWebsiteOffersNoLiveAuctionAndItsDoorOpensWithE()
        {
            LoadGameAndGenerate();
            RunClockToItsHours(1);
            // Ending a fresh BidData with BidDone(true) marks unit 1 as won, the way a website win
            // does.
            new BidData(Storage(1), DataAssets.Load<BidIncreaseAmountHolder>("BidIncreaseAmountHolder")).BidDone(true);
            Data.money = 500f;

            FaceTheBidStarter(1);
            PressE();
            // Ten seconds after E, no auction has opened and the 500 money is unchanged, so the
            // won unit is not sold twice.
            EngineLoop.RunSeconds(10f);
            Assert.False(BidCanvas.activeSelf);
            Assert.True(Storage(1).Purchased);
            Assert.Equal(500f, Money);

            // Standing just off the door, the interaction hint must offer E for the won unit.
            PlayerController.instance.SetPosition(Door(1).transform.position + new Vector3(2f, -1.5f, 2f));
            EngineLoop.Run(2);
            Assert.Equal("E", Scenes.Field<Text>(MainCanvasManager.Instance, "keyText").text);
        }

        [Fact]
        public void AClickThroughAClosedFrontReachesNothingInsideAndEOpensTheWonUnitsDoor()
        {
            LoadGameAndGenerate();
            var carPrefab = DataAssets.Load<StorableObjectHolder>("StorableObjectHolder").GetCars()[0];
            var car = Object.Instantiate(carPrefab);
            // The first car is set 1 m lower and 1.5 m deeper than the door and turned 90°, inside
            // unit 2's closed front.
            car.transform.SetPositionAndRotation(Door(2).transform.position + new Vector3(0f, -1f, -1.5f), Quaternion.Euler(0f, 90f, 0f));
            // A second car lying lengthwise against the area's front edge (a 6 m deep floor, a 4.5 m Car1), raised into the ray as the first.
            var carAtFront = Object.Instantiate(carPrefab);
            carAtFront.transform.position = Unit(2).transform.position + new Vector3(0f, 0.5f, 3f - 2.25f);
            // The player stands 1 m along +z from the door, facing −z, so a click goes through the
            // closed front toward the cars.
            PlayerController.instance.SetPosition(Door(2).transform.position + Vector3.forward);
            PlayerController.instance.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            EngineLoop.RunSeconds(1.2f); // the cover takes clicks a second after the car comes

            ItemsTests.Tap(KeyCode.Mouse0);
            // After the click both cars are still covered and nothing is held, so the click picked
            // up nothing inside.
            Assert.True(car.GetComponentInChildren<CarMystBlankedController>().gameObject.activeSelf);
            Assert.True(carAtFront.GetComponentInChildren<CarMystBlankedController>(true).gameObject.activeSelf);
            Assert.Null(ItemsTests.Held);

            // Once unit 2 is won, E on the same view opens its door.
            new BidData(Storage(2), DataAssets.Load<BidIncreaseAmountHolder>("BidIncreaseAmountHolder")).BidDone(true);
            PressE();
            Assert.True(Door(2).IsOpen);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheDaysSecondLiveAuctionCanBeStarted()
        {
            LoadGameAndGenerate();
            OneWindowForAll();
            Data.tradeSkills[(int)TradeSkillProperties.QuickBuy] = true;
            Data.money = 10000f;
            OpenAuction(1);
            ButtonOf(Auction, "startBidButton").onClick.Invoke();
            // The first auction is quick bought four seconds into its run, after its rounds are
            // under way.
            EngineLoop.RunSeconds(4f);
            ButtonOf(Auction, "quickBuyButton").onClick.Invoke();
            EngineLoop.RunSeconds(2f);

            OpenAuction(2);
            Assert.True(ButtonOf(Auction, "startBidButton").gameObject.activeInHierarchy);
            ButtonOf(Auction, "startBidButton").onClick.Invoke();
            // The second unit's auction must start fully, showing both its timer and its bidder
            // panels.
            Assert.True(Shown(Auction, "timerParent") && Shown(Auction, "biddersUisParent"));
            BidUntilSettled(Auction);
            Assert.True(Storage(2).BidDone);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheCarInAWonUnitJoinsTheOwnedVehicles()
        {
            StorageController unit = null;
            // Tries seeds 1 to 12 in turn, reloading the scene each time, until some unit has a
            // _carName set. The assert after the loop fails if no seed gives one.
            for (int seed = 1; unit == null && seed <= 12; seed++)
            {
                LoadGameAndGenerate(seed);
                unit = Object.FindObjectsOfType<StorageController>().FirstOrDefault(c => Scenes.Field<string>(c, "_carName") != "");
            }
            Assert.NotNull(unit);
            var car = Scenes.Field<GameObject>(unit, "_car");
            // The car count is read before the purchase, so the win must add exactly one.
            int cars = VehicleManager.Instance.GetCarCount();
            Data.playerLevel = 14;
            Data.tradeSkills[(int)TradeSkillProperties.QuickBuy] = true;
            Data.money = 10000f;

            OpenAuction(unit.Id);
            ButtonOf(Auction, "quickBuyButton").onClick.Invoke();
            EngineLoop.Run(1);

            // Buying the unit registers its car as the one owned vehicle: purchased, with the same
            // item data object the car holds, no longer storable, and counted by VehicleManager.
            var owned = Assert.Single(Data.ownedVehicles);
            Assert.Equal(car.GetComponent<CarIdentifier>().carData.itemData.name, owned.name);
            Assert.True(owned.isPurchased);
            Assert.True(Data.vehicleWasOwned);
            Assert.Same(owned, car.GetComponent<CarIdentifier>().itemData);
            Assert.Null(car.GetComponent<StorableObject>());
            Assert.Equal(cars + 1, VehicleManager.Instance.GetCarCount());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    /// <summary>
    /// Rule tests on the bid data itself. Apart from the last, they need no scene.
    /// </summary>
    public class BidRuleTests : AuctionTest
    {
        /// <summary>
        /// IncreaseAmount returns the step of the highest threshold at or below the value. For
        /// example, 199 gives 10, 200 gives 25, 1000 gives 50 and 5000 gives 100.
        /// </summary>
        [Theory]
        [InlineData(0f, 10f)]
        [InlineData(199f, 10f)]
        [InlineData(200f, 25f)]
        [InlineData(999f, 25f)]
        [InlineData(1000f, 50f)]
        [InlineData(5000f, 100f)]
        public void TheBidStepIsTheAmountOfTheHighestThresholdReached(float value, float step)
        {
            Assert.Equal(step, DataAssets.Load<BidIncreaseAmountHolder>("BidIncreaseAmountHolder").IncreaseAmount(value));
        }

        [Theory]
        [InlineData(0f, true)]
        [InlineData(1f, false)]
        [InlineData(1.5f, false)]
        public void AFullyTenaciousBidderAlwaysBidsAtTheStartAndNeverAtOrPastTheValue(float ratio, bool bids)
        {
            // With a fixed seed and both constructor values at 1, each of the 200 calls must give
            // the same answer. It bids at ratio 0, and never at ratio 1 or above.
            Random.InitState(3);
            var bidder = new BidderData(1f, 1f);
            for (int i = 0; i < 200; i++) Assert.Equal(bids, bidder.IsBidding(ratio, 10f));
        }

        [Fact]
        public void NoBidderAnswersOnceThePriceReachesTheUnitsValue()
        {
            LoadGameAndGenerate();
            var bid = new BidData(Storage(1), DataAssets.Load<BidIncreaseAmountHolder>("BidIncreaseAmountHolder"));
            // Unit 1's start value is 200, which is 40% of its 500 value.
            Assert.Equal(200f, bid.StartValue);
            bid.Bid(300f);
            // After the bid, 100 tries of CheckBidders all return null, so no bidder answers.
            for (int i = 0; i < 100; i++) Assert.Null(bid.CheckBidders(null));
        }
    }
}
