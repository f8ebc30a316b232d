using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Managers;
using ScriptableObjects;
using Storage;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StorageTests : SceneTest
    {
        /// <summary>
        /// First throws when no unit has that id.
        /// </summary>
        static StorageController Unit(int id) => Object.FindObjectsOfType<StorageController>().First(c => c.Id == id);

        static StorageData Data(int id) => StorageManager.Instance.GetStorageDatas().First(d => d.Id == id);

        static AuctionSignController Sign(int id) => Scenes.Field<AuctionSignController>(Unit(id), "auctionSignController");

        static bool Active(object target, string field) => Scenes.Field<GameObject>(target, field).activeSelf;

        static string SnapshotPath(int id) => Path.Combine(Application.persistentDataPath, "Snapshots", $"storage{id}_snap.png");

        /// <summary>What a save text holds: each object's prefab, the prefab it lies in and that one's storage index.</summary>
        static List<string> Contents(string saveText) =>
            Helpers.GetLoadDatas(saveText).Select(l => $"{l.prefabName}@{l.parentPrefabName}{l.parentStorageIndex}").OrderBy(s => s).ToList();

        /// <summary>Loads the game scene and runs it until every unit is generated, and each one up for auction is shot and shows its bid starter.</summary>
        static void LoadGameAndGenerate()
        {
            LoadGame();
            // A unit counts as ready once its bid is done or its bid starter shows. RunUntil gives
            // up after 30 s, so a stuck generation fails instead of hanging.
            Assert.True(EngineLoop.RunUntil(() => StorageManager.Instance.GetStorageDatas().Count == Scenes.StorageUnits.Length
                && StorageManager.Instance.GetStorageDatas().All(d => d.BidDone || Active(d.StorageController, "bidStarterObject")), 30f));
        }

        [Fact]
        public void OnAFreshStartEachUnitIsFilledValuedShotSignedAndOpenForBids()
        {
            LoadGameAndGenerate();

            var holder = DataAssets.Load<StorableObjectHolder>("StorableObjectHolder");
            // Only the id and the zone of each unit are used here.
            foreach (var (id, zone, _, _, _) in Scenes.StorageUnits)
            {
                var data = Data(id);
                // Boxes may go into any zone, so they join the allowed names.
                var zoneNames = holder.GetObjectsForZone(zone).Concat(holder.GetAllBoxes()).Select(p => p.name).ToList();
                var contents = Helpers.GetLoadDatas(Unit(id).GetSaveText());
                Assert.NotEmpty(contents);
                Assert.All(contents, l => Assert.Contains(l.prefabName, zoneNames));
                Assert.True(data.StorageItemValue > 0f);
                Assert.True(File.Exists(SnapshotPath(id)));
                Assert.True(Scenes.Field<Storage.Interactables.DoorWithAnimation>(Unit(id), "doorWithAnimation").GetComponentInChildren<MeshRenderer>().enabled);
                // At a fresh start only first-zone units are open. Every other zone shows the
                // level lock.
                Assert.Equal(zone != StorageZone.First, Active(Sign(id), "levelLockPanel"));
                var bidStarter = Scenes.Field<BidStarter>(Unit(id), "bidStarter");
                // The opening bid is 40% of the storage value with no decimals: a value of 500
                // shows "$200".
                Assert.Equal("$" + (data.StorageValue() * 0.4f).ToString("F0"), Scenes.Field<Text>(bidStarter, "priceText").text);
            }
            // The fixed unit is worth its set value, its items the base values of what was stored (boxes are worth nothing).
            var values = holder.GetObjectsForZone(StorageZone.First).ToDictionary(p => p.name, p => p.GetComponent<StorableObject>().StorableObjectData.baseValue);
            Assert.Equal(500f, Data(1).StorageValue());
            // GetValueOrDefault gives 0 for names missing from the first zone's list, which is how
            // boxes add nothing.
            Assert.Equal(Helpers.GetLoadDatas(Unit(1).GetSaveText()).Sum(l => values.GetValueOrDefault(l.prefabName)), Data(1).StorageItemValue);
            // EngineLoop.Exceptions gathers what the frames threw, which catches errors that no
            // assert would see.
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheDayClockOpensAndClosesAUnitsAuctionByItsPlanAndTellsTheCanvasAt20()
        {
            LoadGameAndGenerate();
            Assert.StartsWith("6 : ", Clock.currentTime);
            var plan = StorageAuctionPlanner.Instance.GetPlans().First(p => p._storageId == 1)._time;
            var sign = Sign(1);
            // Only a start hour below 10 gets a leading zero. A plan of (8, 12) shows "08:00 -
            // 12:00".
            Assert.Equal((plan.x < 10 ? "0" : "") + plan.x + ":00 - " + plan.y + ":00", Scenes.Field<Text>(sign, "timeText").text);
            Assert.False(Active(sign, "activeObject"));
            Assert.False(Active(MainCanvasManager.Instance, "midnightPanel"));

            Time.timeScale = 60f; // a game minute a frame
            // 0.05 h is three game minutes past the hour, enough for the clock's change to have
            // been handled.
            Assert.True(EngineLoop.RunUntil(() => Clock.time >= plan.x + 0.05f, 20f));
            Assert.True(Active(sign, "activeObject"));
            Assert.Equal(plan.y + ":00", Scenes.Field<Text>(sign, "endTimeText").text);

            Assert.True(EngineLoop.RunUntil(() => Clock.time >= plan.y + 0.05f, 20f));
            Assert.False(Active(sign, "activeObject"));
            Assert.True(Active(sign, "lockedObject"));

            // At 20 o'clock the clock raises the midnight panel.
            Assert.True(EngineLoop.RunUntil(() => Clock.time >= 20.05f, 20f));
            Assert.True(Active(MainCanvasManager.Instance, "midnightPanel"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheWebsiteListsAZonesOpenUnitsAndARowsRouteIsClearedOnArrival()
        {
            LoadGameAndGenerate();
            // Before any route is set, the pointer dot is hidden.
            Assert.False(Scenes.Field<Image>(MapPointerManager.Instance, "dotImg").gameObject.activeSelf);
            MainCanvasManager.Instance.OpemComputer();
            Object.FindObjectsOfType<Button>().First(b => b.name == "Zone1Button").onClick.Invoke();
            EngineLoop.RunSeconds(1f);

            var rows = Find<BidListPageController>().GetComponentsInChildren<BidRowController>();
            // Sorted, so the order in which the page lists the rows does not matter.
            Assert.Equal(new[] { "No : 1", "No : 2" }, rows.Select(r => Scenes.Field<Text>(r, "nameText").text).OrderBy(s => s));
            var row = rows.First(r => Scenes.Field<Text>(r, "nameText").text == "No : 1");
            var plan = StorageAuctionPlanner.Instance.GetPlans().First(p => p._storageId == 1)._time;
            Assert.Equal("$200", Scenes.Field<Text>(row, "startBidText").text);
            Assert.Equal((plan.x < 10 ? "0" : "") + plan.x + ":00 - " + plan.y + ":00", Scenes.Field<Text>(row, "timeText").text);
            Assert.Equal("First Zone", Scenes.Field<TMPro.TextMeshProUGUI>(row, "zoneText").text);

            row.GetComponentsInChildren<Button>().First(b => b.name == "RouteButton").onClick.Invoke();
            var icon = Scenes.Field<Transform>(Minimap.Instance, "destinationIcon");
            var dot = Scenes.Field<Image>(MapPointerManager.Instance, "dotImg");
            Assert.True(icon.gameObject.activeSelf && dot.gameObject.activeSelf);
            // Only x and z are compared, because the icon's height is its own.
            Assert.Equal(Unit(1).transform.position.x, icon.position.x);
            Assert.Equal(Unit(1).transform.position.z, icon.position.z);

            // This spot is four units in front of the unit and one above it, close enough to count
            // as arriving.
            PlayerController.instance.transform.position = Unit(1).transform.position + new Vector3(0f, 1f, 4f);
            Assert.True(EngineLoop.RunUntil(() => !icon.gameObject.activeSelf, 1f));
            Assert.False(dot.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ExpEarnedLevelsUpWithTheExcessAndASkillPointAndOpensTheZoneOfTheNewLevel()
        {
            LoadGameAndGenerate();
            var gameData = SaveManager.Instance.GetGameData();
            gameData.playerLevel = 3;
            gameData.currentExp = 150f; // of 160
            Assert.True(Active(Sign(3), "levelLockPanel"));

            // 150 + 30 = 180 against a threshold of 160. That gives level 4 with 20 left over and
            // one skill point.
            LevelManager.instance.ExpEarned("JunkSold", 30f);
            EngineLoop.Run(2);

            Assert.Equal(4, gameData.playerLevel);
            Assert.Equal(20f, gameData.currentExp);
            Assert.Equal(1f, gameData.skillPoints);
            Assert.Equal("You have a new skill point!", Scenes.Field<Text>(NotificationController.instance, "notificationText").text);
            // Level 4 opens the zone of unit 3. Unit 4 stays locked until level 9.
            Assert.False(Active(Sign(3), "levelLockPanel"));
            Assert.True(Active(Sign(4), "levelLockPanel"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AWonUnitIsRebuiltFromItsSaveTextAfterARestart()
        {
            LoadGameAndGenerate();
            var before = Contents(Unit(1).GetSaveText());
            // An entry not ending in "@-1" lies inside another object, so nesting is part of the
            // round trip.
            Assert.Contains(before, c => !c.EndsWith("@-1"));

            // Winning the bid marks the unit as purchased before the save.
            new BidData(Data(1), DataAssets.Load<BidIncreaseAmountHolder>("BidIncreaseAmountHolder")).BidDone(true);
            SaveManager.Instance.SaveData();
            DataAssets.Clear();
            LoadGameAndGenerate();

            Assert.True(Data(1).Purchased);
            Assert.Equal(before, Contents(Unit(1).GetSaveText()));
            // A purchased unit has its front collider off, so the player can walk in.
            Assert.False(Active(Scenes.Field<Storage.Interactables.DoorWithAnimation>(Unit(1), "doorWithAnimation"), "frontStorageCollider"));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ASnapshotAndTheSaveBothSurviveARestart()
        {
            LoadGameAndGenerate();
            SaveManager.Instance.GetGameData().money = 4321f;
            SaveManager.Instance.SaveData();

            DataAssets.Clear();
            LoadGameAndGenerate();

            Assert.Equal(4321f, SaveManager.Instance.GetGameData().money);
            // Snapshots taken in the first run are still on disk after the restart.
            Assert.All(Scenes.StorageUnits, u => Assert.True(File.Exists(SnapshotPath(u.id))));
        }

        [Fact]
        public void AClickOnACoveredCarFoundInAUnitUncoversIt()
        {
            LoadGame();
            EngineLoop.Run(2);
            var car = Object.Instantiate(DataAssets.Load<StorableObjectHolder>("StorableObjectHolder").GetCars()[0]);
            car.transform.position = Unit(1).transform.position;
            EngineLoop.RunSeconds(1.2f);
            var cover = car.GetComponentInChildren<CarMystBlankedController>();
            // The player stands 1.5 units beyond half the car's collider depth, on its -z side.
            PlayerController.instance.SetPosition(car.transform.position + new Vector3(0f, 0f, -car.GetComponent<BoxCollider>().size.z / 2f - 1.5f));
            // A one-frame mouse move aims the view at the car before the click.
            Input.SetAxis("Mouse Y", -10f);
            EngineLoop.Run(1);
            Input.SetAxis("Mouse Y", 0f);

            // Press, frame, release, frame: the click is read on the press frame.
            Input.Press(KeyCode.Mouse0);
            EngineLoop.Run(1);
            Input.Release(KeyCode.Mouse0);
            EngineLoop.Run(1);

            Assert.False(cover.gameObject.activeSelf);
            Assert.True(car.GetComponent<BoxCollider>().enabled);
        }

        [Fact]
        public void AUnitTooLowForItsBigItemsFillsItsRatiosWithItemsThatFit()
        {
            LoadGame();
            // Unit 1 (fixed: three common items and a rare one) loses its height: the dresser and the chair no longer fit.
            var area = Scenes.Field<MeshRenderer>(Unit(1), "areaCube").transform;
            // The area is 0.8 tall and centred at 0.4, so its floor stays at 0.
            area.localScale = new Vector3(5f, 0.8f, 6f);
            area.localPosition = new Vector3(0f, 0.4f, 0f);
            Assert.True(EngineLoop.RunUntil(() => StorageManager.Instance.GetStorageDatas().Count == Scenes.StorageUnits.Length, 30f));

            var names = Helpers.GetLoadDatas(Unit(1).GetSaveText()).Select(l => l.prefabName).ToList();
            Assert.DoesNotContain("Dresser", names);
            Assert.Equal(3, names.Count(n => n == "Book"));
            Assert.Equal(1, names.Count(n => n == "Radio"));
            // Three books at 5 and a radio at 60 make 75.
            Assert.Equal(3 * 5f + 60f, Data(1).StorageItemValue);
        }

        [Fact]
        public void AnEmptiedUnitTakesABlockAsBigAsItsWholeFloor()
        {
            LoadGame();
            Assert.True(EngineLoop.RunUntil(() => StorageManager.Instance.GetStorageDatas().Count == Scenes.StorageUnits.Length, 30f));
            var grid = Unit(1).GetComponent<GridController>();
            grid.ClearGrid();
            // After ClearGrid, a block the size of the whole area must fit.
            Assert.True(grid.CanStore(Helpers.GetBoundsData(Scenes.Field<MeshRenderer>(Unit(1), "areaCube"))));
        }

        [Fact]
        public void AnItemInTheSecondDrawerIsReloadedIntoTheSecondDrawer()
        {
            LoadGame();
            var holder = DataAssets.Load<StorableObjectHolder>("StorableObjectHolder");
            var dresser = Object.Instantiate(holder.GetSpecificStorableObject("Dresser")).GetComponent<StorableObject>();
            dresser.Init();
            dresser.InitStorages();
            var jewelry = Object.Instantiate(holder.GetSpecificStorableObject("Jewelry")).GetComponent<StorableObject>();
            jewelry.Init();
            // Storage index 1 is the dresser's second drawer.
            dresser.PutInStorage(jewelry, 1);
            var saveText = Helpers.GetStorageSaveData(1, new List<StorableObjectSaveData> { dresser.GetSaveData(), jewelry.GetSaveData() });

            Unit(1).Load(saveText);

            // The dresser lies at top level (-1), and the jewelry lies in the dresser's storage 1.
            Assert.Equal(new[] { "Dresser@-1", "Jewelry@Dresser1" }, Contents(Unit(1).GetSaveText()));
        }

        [Fact]
        public void ABoxTakesItemsUntilItsGridIsFullWithoutOverlap()
        {
            LoadGame();
            var holder = DataAssets.Load<StorableObjectHolder>("StorableObjectHolder");
            var box = Object.Instantiate(holder.GetCardBoardBox()).GetComponent<StorableObject>();
            box.Init();
            box.InitStorages();
            var stored = new List<Bounds>();
            var grid = box.GetComponentInChildren<GridController>();
            // Ten books are more than the box holds, so the loop ends at the first refusal.
            for (int i = 0; i < 10; i++)
            {
                var book = Object.Instantiate(holder.GetSpecificStorableObject("Book")).GetComponent<StorableObject>();
                book.Init();
                if (!box.StoreInside(book))
                {
                    // A refused book is not held, nor after a search in place that finds no room.
                    Assert.False(grid.HasObject(book));
                    grid.AddObject(book, box.GetComponentInChildren<DynamicContainer>(), true);
                    Assert.False(grid.HasObject(book));
                    break;
                }
                Assert.True(book.isHide());
                stored.Add(book.GetComponentInChildren<MeshRenderer>().bounds);
            }

            // At least two books are needed to test overlap. Fewer than ten shows a refusal came.
            Assert.InRange(stored.Count, 2, 9);
            var inside = box.GetComponentInChildren<DynamicContainer>().GetComponentInChildren<MeshRenderer>().bounds;
            foreach (var b in stored)
            {
                // Each book lies within the inside's x and z, with 1e-4 of slack for float
                // rounding.
                Assert.True(b.min.x >= inside.min.x - 1e-4f && b.max.x <= inside.max.x + 1e-4f && b.min.z >= inside.min.z - 1e-4f && b.max.z <= inside.max.z + 1e-4f);
                // Each book overlaps only itself.
                Assert.Equal(1, stored.Count(o => o.min.x < b.max.x - 1e-4f && b.min.x < o.max.x - 1e-4f && o.min.z < b.max.z - 1e-4f && b.min.z < o.max.z - 1e-4f));
            }
        }

        [Fact]
        public void AStackingBoxTakesBackABookTakenOutOfItAtTheSamePlace()
        {
            LoadGame();
            var holder = DataAssets.Load<StorableObjectHolder>("StorableObjectHolder");
            var box = Object.Instantiate(holder.GetCardBoardBox()).GetComponent<StorableObject>();
            // Stacking is turned on for this box's grid only.
            box.GetComponentInChildren<GridController>().Set("objectsCanBeStacked", true);
            box.transform.position = new Vector3(0f, 2f, 0f);
            box.Init();
            box.InitStorages();
            var book = Object.Instantiate(holder.GetSpecificStorableObject("Book")).GetComponent<StorableObject>();
            book.Init();
            Assert.True(box.StoreInside(book));
            var at = book.transform.position;

            book.CallRemoveObject();
            Assert.True(box.StoreInside(book));
            // Taking the book out and storing it again puts it back at the same spot.
            Assert.Equal(at, book.transform.position);
        }

        /// <summary>
        /// Level 0 at 80 + 50 = 130 becomes level 1 with 30 left over, while 99 stays below that
        /// level's threshold. At level 25, 500 − 480 = 20.
        /// </summary>
        [Theory]
        [InlineData(0, 80f, 50f, 1, 30f, 1f)]
        [InlineData(0, 0f, 99f, 0, 99f, 0f)]
        [InlineData(25, 0f, 500f, 26, 20f, 1f)] // past the table the last level's 480 holds
        public void ExpFillsTheLevelsThreshold(int level, float exp, float earned, int newLevel, float newExp, float skillPoints)
        {
            LoadGame();
            EngineLoop.Run(2);
            var gameData = SaveManager.Instance.GetGameData();
            gameData.playerLevel = level;
            gameData.currentExp = exp;

            LevelManager.instance.ExpEarned("JunkSold", earned);
            EngineLoop.Run(2);

            Assert.Equal(newLevel, gameData.playerLevel);
            Assert.Equal(newExp, gameData.currentExp);
            Assert.Equal(skillPoints, gameData.skillPoints);
        }

        [Theory]
        [InlineData(3, true, true, true)]
        [InlineData(4, false, true, true)]
        [InlineData(8, false, true, true)]
        [InlineData(9, false, false, true)]
        [InlineData(13, false, false, true)]
        [InlineData(14, false, false, false)]
        public void ZonesOpenAtLevels4And9And14(int level, bool secondLocked, bool thirdLocked, bool fourthLocked)
        {
            LoadGameAndGenerate();
            SaveManager.Instance.GetGameData().playerLevel = level;

            // LevelPlanCheck applies the new level at once, without waiting for a frame.
            StorageAuctionPlanner.Instance.LevelPlanCheck();

            // Unit 1 lies in the first zone and is never locked.
            Assert.False(Active(Sign(1), "levelLockPanel"));
            Assert.Equal(secondLocked, Active(Sign(3), "levelLockPanel"));
            Assert.Equal(thirdLocked, Active(Sign(4), "levelLockPanel"));
            Assert.Equal(fourthLocked, Active(Sign(5), "levelLockPanel"));
        }
    }
}
