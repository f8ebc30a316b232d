/*
 * Exercises the player's hand and tools against real prefabs in a loaded scene. Items are spawned
 * the way the game spawns them, set in front of the main camera, and driven with simulated keys
 * and mouse buttons while the engine loop runs by frames or by seconds. Assertions read the held
 * grab, the notice, hover and prompt texts, the save data in GameData, and the personal storage
 * list. Save tests call SavePosAndRotOfItems, clear DataAssets and spawn again, so what comes back
 * is rebuilt from the saved data. InView, Tap, Held and Card are internal, so other classes in the
 * test assembly can use them too.
 */
using System.Collections.Generic;
using System.Linq;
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
    public class ItemsTests : SceneTest
    {
        /// <summary>
        /// Loads the scene and runs one frame, after which PlayerController.instance is read and
        /// returned.
        /// </summary>
        static PlayerController Spawn()
        {
            LoadGame();
            EngineLoop.Run(1);
            return PlayerController.instance;
        }

        /// <summary>
        /// The live save data; writing to it, such as tool levels, quick sells or skills, acts at
        /// once on the running game.
        /// </summary>
        static GameData Data => SaveManager.Instance.GetGameData();

        /// <summary>An item made as the game's spawners make one (StorageController, PersonalStorage): a copy of its prefab, initialised.</summary>
        static StorableObject NewItem(string prefab)
        {
            var holder = DataAssets.Load<StorableObjectHolder>("StorableObjectHolder");
            var item = Object.Instantiate(holder.GetSpecificStorableObject(prefab)).GetComponent<StorableObject>();
            item.Init();
            // Items with storage get their storages set up; the rest have kinematic turned off, so
            // physics moves them.
            if (item.HasStorage()) item.InitStorages();
            else item.DisableKinematic();
            return item;
        }

        /// <summary>Turns the object's front (+z) to the view and moves it so that the view's ray meets the collider's centre (the object's own by default).</summary>
        internal static void InView(Component target, Collider aimAt = null, float distance = 1.5f)
        {
            var eye = Camera.main.transform;
            // LookRotation(-eye.forward) turns the object's +z back toward the camera.
            target.transform.rotation = Quaternion.LookRotation(-eye.forward);
            // Shifts the object by the gap between the wanted point and the chosen collider's
            // bounds centre, so that centre lands distance units along the view ray, 1.5 by
            // default.
            target.transform.position += eye.position + eye.forward * distance - (aimAt ?? target.GetComponent<Collider>()).bounds.center;
        }

        internal static void Tap(KeyCode key, float hold = 0f)
        {
            // The key is down for one frame, plus hold seconds if given; Tap(Mouse0, 2.1f) keeps
            // it down past the tools' use times. The release also gets a frame of its own, so the
            // key-up is seen.
            Input.Press(key);
            EngineLoop.Run(1);
            if (hold > 0f) EngineLoop.RunSeconds(hold);
            Input.Release(key);
            EngineLoop.Run(1);
        }

        /// <summary>
        /// The object the pickup controller carries; null when the hand is empty.
        /// </summary>
        internal static ObjectGrabbable Held => Scenes.Field<ObjectGrabbable>(Find<ItemPickupController>(), "objectGrabbable");
        static string Notice => Scenes.Field<Text>(NotificationController.instance, "notificationText").text;
        internal static Text Card(string field) => Scenes.Field<Text>(HoverInfoController.instance, field);
        static GameObject CardPanel => Scenes.Field<GameObject>(HoverInfoController.instance, "panel");
        static string ScannerText => Scenes.Field<TextMeshProUGUI>(Find<PriceScannerController>(), "scannerText").text;
        /// <summary>
        /// The expected price is worked out the way the game prices the item, from base price and
        /// condition, so the asserts follow the rates in play.
        /// </summary>
        static string Price(StorableObject item) => CustomerRateController.Instance.GetPrice(item.ItemData.basePrice, item.ItemData.situationType).ToString();
        /// <summary>
        /// The first interactable of a furniture item; the tests open its drawer or door through
        /// it.
        /// </summary>
        static InteractableBase Opener(StorableObject item) => Scenes.Field<List<InteractableBase>>(item, "interactables")[0];
        /// <summary>
        /// Positions must match within 0.01.
        /// </summary>
        static void AssertNear(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-2f, $"expected {expected}, got {actual}");

        [Fact]
        public void TheMouseGrabsAnItemCarriesItDropsItOnAShortClickAndThrowsItOnALongHold()
        {
            var player = Spawn();
            var radio = NewItem("Radio");
            InView(radio);
            // A short click grabs the item in view.
            Tap(KeyCode.Mouse0);
            Assert.Same(radio.GetComponent<ObjectGrabbable>(), Held);

            // The player moves 3 units along x; after a second the carried radio must sit at the
            // grab point.
            player.SetPosition(player.transform.position + new Vector3(3f, 0f, 0f));
            EngineLoop.RunSeconds(1f);
            var grabPoint = Scenes.Field<Transform>(Find<ItemPickupController>(), "objectGrabPointTransform");
            AssertNear(grabPoint.position, radio.transform.position);

            // A second short click drops it, and a second later the radio must still be where it
            // was let go.
            Tap(KeyCode.Mouse0);
            Assert.Null(Held);
            var dropped = radio.transform.position;
            EngineLoop.RunSeconds(1f);
            AssertNear(dropped, radio.transform.position);

            InView(radio);
            Tap(KeyCode.Mouse0);
            // A held button shows the fill image after 1.5 s; on release the radio is thrown more
            // than 2 units along z and the fill image hides.
            Input.Press(KeyCode.Mouse0);
            EngineLoop.RunSeconds(1.5f);
            Assert.True(Scenes.Field<Image>(MainCanvasManager.Instance, "fillImage").gameObject.activeSelf);
            var thrownFrom = radio.transform.position;
            Input.Release(KeyCode.Mouse0);
            EngineLoop.RunSeconds(1f);
            Assert.Null(Held);
            Assert.False(Scenes.Field<Image>(MainCanvasManager.Instance, "fillImage").gameObject.activeSelf);
            Assert.True(radio.transform.position.z - thrownFrom.z > 2f, radio.transform.position.ToString());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData("Vase", false)]
        [InlineData("CardboardBox", true)]
        public void AnItemOnSaleIsRefusedWithANoticeButABoxIsNot(string prefab, bool grabbed)
        {
            Spawn();
            var item = NewItem(prefab);
            // Stored marks an item listed for sale: the vase is refused with a notice, while the
            // box is picked up anyway.
            item.ItemData.state = ItemState.Stored;
            InView(item);
            Tap(KeyCode.Mouse0);
            Assert.Equal(grabbed, Held != null);
            Assert.Equal(!grabbed, Scenes.Field<GameObject>(NotificationController.instance, "panel").activeSelf);
            if (!grabbed) Assert.Equal("This item is on sale.", Notice);
        }

        [Theory]
        [InlineData("Dresser")]
        [InlineData("Wardrobe")]
        [InlineData("Cupboard")]
        public void EOpensADrawerOrDoorAndFreesWhatIsInsideAndEShutsItAgain(string prefab)
        {
            Spawn();
            var furniture = NewItem(prefab);
            var book = NewItem("Book");
            // The book goes into storage slot 0 of the furniture and starts hidden.
            furniture.PutInStorage(book, 0);
            var opener = Opener(furniture);
            // The view aims at the opener's collider rather than the furniture's, so E reaches the
            // drawer or door.
            InView(furniture, opener.GetComponent<Collider>());
            // Records each child's position plus its forward vector, which captures both the place
            // and the turn of the opener's parts.
            Vector3[] Pose() => opener.GetComponentsInChildren<Transform>().Select(t => t.position + t.forward).ToArray();
            var shut = Pose();
            Assert.True(book.isHide());

            // Opening frees the book: it is visible, unlocked and no longer kinematic.
            Tap(KeyCode.E);
            Assert.True(opener.IsOpen);
            Assert.False(book.isHide());
            Assert.False(book.IsLocked());
            Assert.False(book.GetComponent<Rigidbody>().isKinematic);
            EngineLoop.RunSeconds(0.6f);

            // Shutting hides and locks the book again and sets its state to InContainer.
            Tap(KeyCode.E);
            EngineLoop.RunSeconds(0.6f);
            Assert.False(opener.IsOpen);
            Assert.True(book.isHide());
            Assert.True(book.IsLocked());
            Assert.Equal(ItemState.InContainer, book.ItemData.state);

            // Shut at once while it opens: it stays shut.
            Tap(KeyCode.E);
            opener.ShutInstantly();
            EngineLoop.RunSeconds(0.6f);
            Assert.False(opener.IsOpen);
            Assert.All(shut.Zip(Pose()), p => AssertNear(p.First, p.Second));
            Assert.True(book.isHide());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AFurnitureShutInAWardrobeHasItsDrawerShutWithItAndTheWardrobeOpensAndShutsAgain()
        {
            Spawn();
            var dresser = NewItem("Dresser");
            InView(dresser, Opener(dresser).GetComponent<Collider>());
            Tap(KeyCode.E);
            EngineLoop.RunSeconds(0.6f);
            Assert.True(Opener(dresser).IsOpen);
            // The dresser is moved aside still open, so the later asserts show the wardrobe
            // shutting it.
            dresser.transform.position += Vector3.right * 10f;

            var wardrobe = NewItem("Wardrobe");
            // The wardrobe is aimed at from 2.5 units instead of the default 1.5.
            InView(wardrobe, Opener(wardrobe).GetComponent<Collider>(), 2.5f);
            Tap(KeyCode.E);
            EngineLoop.RunSeconds(0.6f);
            dresser.transform.rotation = wardrobe.transform.rotation;
            // The dresser takes the wardrobe's rotation and sits 0.1 above its origin; two frames
            // later the wardrobe must report containing it.
            dresser.transform.position = wardrobe.transform.position + Vector3.up * 0.1f;
            EngineLoop.Run(2);
            Assert.True(wardrobe.DoesContainObject(dresser));

            // Shutting the wardrobe hides the dresser and also shuts its open drawer.
            Tap(KeyCode.E);
            EngineLoop.RunSeconds(0.6f);
            Assert.True(dresser.isHide());
            Assert.False(Opener(dresser).IsOpen);
            // The wardrobe opens and shuts once more; the dresser stays hidden, and the wardrobe
            // never ends up inside it.
            for (int i = 0; i < 2; i++)
            {
                Tap(KeyCode.E);
                EngineLoop.RunSeconds(0.6f);
            }
            Assert.True(dresser.isHide());
            Assert.False(dresser.DoesContainObject(wardrobe));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AStorageRefusesAnObjectThatHoldsItsCarrierTwoLevelsOut()
        {
            Spawn();
            var dresser = NewItem("Dresser");
            var wardrobe = NewItem("Wardrobe");
            var cupboard = NewItem("Cupboard");
            wardrobe.PutInStorage(dresser, 0);
            cupboard.PutInStorage(wardrobe, 0);
            // The nesting is dresser in wardrobe in cupboard, so adding the cupboard to the
            // dresser's first storage would close a loop; AddObject returns false.
            Assert.False(Scenes.Field<List<BasicStorage>>(dresser, "basicStorages")[0].AddObject(cupboard));
        }

        [Fact]
        public void ABoxsItemsLieFreeInItAndEStoresAnItemDroppedIntoIt()
        {
            // Seed 4 fixes the random filling of the storage units. The wait, up to 30 s, lasts
            // until each unit has a storage data entry.
            Random.InitState(4);
            LoadGame();
            Assert.True(EngineLoop.RunUntil(() => StorageManager.Instance.GetStorageDatas().Count == Scenes.StorageUnits.Length, 30f));
            // Gathers the stored objects of every dynamic container whose item is a box.
            var packed = Object.FindObjectsOfType<DynamicContainer>()
                .Where(c => c.GetComponentInParent<StorableObject>().ItemData.itemType == ItemType.Box)
                .SelectMany(c => Scenes.Field<List<StorableObject>>(c, "_storedObjects")).ToList();
            Assert.NotEmpty(packed);
            // Box contents are neither hidden nor locked, so the first can be grabbed straight
            // away.
            Assert.All(packed, item => Assert.False(item.isHide() || item.IsLocked()));
            InView(packed[0]);
            Tap(KeyCode.Mouse0);
            Assert.Same(packed[0].GetComponent<ObjectGrabbable>(), Held);

            var box = NewItem("CardboardBox");
            var radio = NewItem("Radio");
            // The radio is set 0.1 above a new box, and two frames run before E stores it: it
            // becomes hidden and the box is no longer empty.
            radio.transform.position = box.transform.position + Vector3.up * 0.1f;
            EngineLoop.Run(2);
            Tap(KeyCode.E);
            Assert.True(radio.isHide());
            Assert.False(box.IsEmpty());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AUnitCanHoldTheCupboard()
        {
            Random.InitState(4);
            LoadGame();
            Assert.True(EngineLoop.RunUntil(() => StorageManager.Instance.GetStorageDatas().Count == Scenes.StorageUnits.Length, 30f));
            // Under this seed, at least one unit's save text must list a Cupboard load entry.
            Assert.Contains(Object.FindObjectsOfType<StorageController>(), unit => Helpers.GetLoadDatas(unit.GetSaveText()).Any(l => l.prefabName == "Cupboard"));
        }

        [Fact]
        public void EOnJunkSellsItForItsValueAndExperience()
        {
            Spawn();
            float money = Data.money, exp = Data.currentExp;
            var tire = NewItem("OldTire");
            InView(tire);
            Tap(KeyCode.E);
            EngineLoop.RunSeconds(3f);
            // A destroyed object compares equal to null through the engine's overloaded ==.
            // Selling the tire pays 5 money and 1 experience.
            Assert.True(tire == null);
            Assert.Equal(money + 5f, Data.money);
            Assert.Equal(exp + 1f, Data.currentExp);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AnItemCarriedIntoThePersonalStorageIsSavedComesBackAfterALoadAndLeavesWhenCarriedOut()
        {
            var player = Spawn();
            var radio = NewItem("Radio");
            InView(radio);
            Tap(KeyCode.Mouse0);
            // The player stands 1.5 units short of the personal storage area's centre along z,
            // carrying the radio; dropping it there puts it in storage as InStorage.
            player.SetPosition(Scenes.PersonalStorageArea.center - new Vector3(0f, 0f, 1.5f));
            EngineLoop.RunSeconds(1f);
            Tap(KeyCode.Mouse0);
            Assert.Contains(radio, PersonalStorage.Instance._storableObjects);
            Assert.Equal(ItemState.InStorage, radio.ItemData.state);
            var (id, at) = (radio.Id, radio.transform.position);
            // Saving stores item positions, so the reload can be checked against the recorded
            // place.
            SaveManager.Instance.SavePosAndRotOfItems();

            // The second Spawn rebuilds from the saved data; Single asserts that only the radio
            // came back, with the same name, id, state and place.
            DataAssets.Clear();
            player = Spawn();
            var loaded = Assert.Single(PersonalStorage.Instance._storableObjects);
            Assert.Equal(("Radio", id, ItemState.InStorage), (loaded.ItemData.name, loaded.Id, loaded.ItemData.state));
            AssertNear(at, loaded.transform.position);

            player.SetPosition(Scenes.PersonalStorageArea.center - new Vector3(0f, 0f, 1.5f));
            EngineLoop.Run(1);
            InView(loaded);
            Tap(KeyCode.Mouse0);
            // Carried to the outside area, it leaves the list, becomes FarFromGarrage, and is
            // absent from the personal storage save after saving.
            player.SetPosition(Scenes.OutSideArea.center - new Vector3(0f, 0f, 1.5f));
            EngineLoop.RunSeconds(1f);
            Assert.Empty(PersonalStorage.Instance._storableObjects);
            Assert.Equal(ItemState.FarFromGarrage, loaded.ItemData.state);
            SaveManager.Instance.SavePosAndRotOfItems();
            Assert.Empty(Helpers.GetLoadDatas(Data.PersonalStorageSave));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void FurnitureKeptAtHomeComesBackWithWhatItHoldsInTheSameDrawer()
        {
            Spawn();
            var dresser = NewItem("Dresser");
            var jewelry = NewItem("Jewelry");
            // The jewelry goes into storage slot 1 of the dresser.
            dresser.PutInStorage(jewelry, 1);
            // Placed 1 unit below the area's centre, inside the personal storage; two frames later
            // the save items show the dresser InStorage and the jewelry InContainer.
            dresser.transform.position = Scenes.PersonalStorageArea.center - new Vector3(0f, 1f, 0f);
            EngineLoop.Run(2);
            Assert.Equal(new[] { ItemState.InStorage, ItemState.InContainer }, new[] { dresser, jewelry }.Select(s => Data.items.Single(i => i.id == s.Id).state));
            SaveManager.Instance.SavePosAndRotOfItems();

            DataAssets.Clear();
            var player = Spawn();
            Assert.Equal(2, PersonalStorage.Instance._storableObjects.Count);
            var loaded = PersonalStorage.Instance._storableObjects.Single(s => s.ItemData.name == "Dresser");
            var inside = PersonalStorage.Instance._storableObjects.Single(s => s.ItemData.name == "Jewelry");
            Assert.True(inside.isHide());
            player.SetPosition(Scenes.PersonalStorageArea.center - new Vector3(0f, 0f, 2f));
            EngineLoop.Run(1);
            // Aims at the dresser's second interactable, and E there must reveal the jewelry.
            InView(loaded, Scenes.Field<List<InteractableBase>>(loaded, "interactables")[1].GetComponent<Collider>());
            Tap(KeyCode.E);
            Assert.False(inside.isHide());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AnItemOnSaleStaysOnSaleWhenTheGameLoads()
        {
            Spawn();
            var tv = NewItem("Television");
            tv.transform.position = Scenes.PersonalStorageArea.center - new Vector3(0f, 1f, 0f);
            EngineLoop.Run(2);
            tv.ItemData.state = ItemState.Stored; // listed on the web shop
            // After the reload, both the single object in storage and the single save item must
            // still read Stored.
            SaveManager.Instance.SavePosAndRotOfItems();

            DataAssets.Clear();
            Spawn();
            EngineLoop.Run(2);
            Assert.Equal(ItemState.Stored, Assert.Single(PersonalStorage.Instance._storableObjects).ItemData.state);
            Assert.Equal(ItemState.Stored, Assert.Single(Data.items).state);
        }

        [Fact]
        public void TheScannerShowsThePriceAfterTheScanTimeAndMarksTheItemOnce()
        {
            Spawn();
            // Alpha2 takes out the scanner.
            Tap(KeyCode.Alpha2);
            Assert.True(Scenes.Field<Transform>(Find<PriceScannerController>(), "toolObject").gameObject.activeSelf);
            var chair = NewItem("Chair");
            InView(chair);

            // Held for 1.5 s, nothing is scanned yet; 0.6 s more, 2.1 s in all, passes the scan
            // time.
            Input.Press(KeyCode.Mouse0);
            EngineLoop.RunSeconds(1.5f);
            Assert.False(chair.ItemData.isScanned);
            EngineLoop.RunSeconds(0.6f);
            Input.Release(KeyCode.Mouse0);
            EngineLoop.Run(1);
            Assert.True(chair.ItemData.isScanned);
            // The price shows on the scanner and on the hover card, and the name is added to
            // scannedItemsList.
            Assert.Equal("$" + Price(chair), ScannerText);
            Assert.Contains("$" + Price(chair), Card("basePriceText").text);
            Assert.Contains("Chair", Data.scannedItemsList);

            // A second scan only raises a notice; the price stays and the list keeps a single
            // entry.
            Tap(KeyCode.Mouse0);
            Assert.Equal("This item is already scanned.", Notice);
            Assert.Equal("$" + Price(chair), ScannerText);
            Assert.Single(Data.scannedItemsList, "Chair");
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void TheScannerReadsOnlyRaritiesUpToItsLevel(int level, bool scanned)
        {
            Spawn();
            // The radio is rare: level 0 refuses it with a notice and $???, while level 1 scans
            // it.
            Data.scannerToolLevel = level;
            Tap(KeyCode.Alpha2);
            var item = NewItem("Radio"); // rare
            InView(item);
            Tap(KeyCode.Mouse0, 2.1f);
            Assert.Equal(scanned, item.ItemData.isScanned);
            if (!scanned)
            {
                Assert.Equal("Your tool needs an upgrade for this item.", Notice);
                Assert.Equal("$???", ScannerText);
            }
        }

        [Fact]
        public void LettingGoBeforeTheScanTimeCancelsTheScan()
        {
            Spawn();
            Tap(KeyCode.Alpha2);
            var chair = NewItem("Chair");
            InView(chair);
            // Let go after 1 s, nothing is scanned or recorded, even 2 s later.
            Tap(KeyCode.Mouse0, 1f);
            EngineLoop.RunSeconds(2f);
            Assert.False(chair.ItemData.isScanned);
            Assert.Equal("$???", ScannerText);
            Assert.Empty(Data.scannedItemsList);
        }

        [Fact]
        public void TheRepairToolRaisesTheConditionToItsLevelAfterTheUseTime()
        {
            Spawn();
            // Alpha3 takes out the repair tool; at the default level a broken chair becomes Bad
            // only after the use time, and the hover card follows.
            Tap(KeyCode.Alpha3);
            var chair = NewItem("Chair");
            chair.ItemData.situationType = SituationType.Broken;
            InView(chair);
            EngineLoop.Run(1);

            Input.Press(KeyCode.Mouse0);
            EngineLoop.RunSeconds(1.5f);
            Assert.Equal(SituationType.Broken, chair.ItemData.situationType);
            EngineLoop.RunSeconds(0.6f);
            Input.Release(KeyCode.Mouse0);
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal(SituationType.Bad, chair.ItemData.situationType);
            Assert.Contains("Bad", Card("conditionText").text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Level 3 takes Bad to Perfect, level 1 cannot mend a Normal item, and a Perfect item is
        /// refused with its own notice; 2.1 s covers the use time.
        /// </summary>
        [Theory]
        [InlineData(3, SituationType.Bad, SituationType.Perfect, null)]
        [InlineData(1, SituationType.Normal, SituationType.Normal, "Your tool needs an upgrade for this item.")]
        [InlineData(3, SituationType.Perfect, SituationType.Perfect, "This item is already in perfect condition.")]
        public void TheRepairToolMendsOnlyConditionsUpToItsLevelAndNotAPerfectItem(int level, SituationType from, SituationType to, string notice)
        {
            Spawn();
            Data.repairToolLevel = level;
            Tap(KeyCode.Alpha3);
            var item = NewItem("Chair");
            item.ItemData.situationType = from;
            InView(item);
            Tap(KeyCode.Mouse0, 2.1f);
            Assert.Equal(to, item.ItemData.situationType);
            if (notice != null) Assert.Equal(notice, Notice);
        }

        [Fact]
        public void KeysSwitchBetweenTheToolsAndTheHandAndATaskTakesTheHandBack()
        {
            Spawn();
            var pickup = Find<ItemPickupController>();
            // True when that tool's model is shown.
            bool Shown<T>() where T : Component => Scenes.Field<Transform>(Find<T>(), "toolObject").gameObject.activeSelf;

            // Alpha3 after Alpha2 leaves only the repair tool out, and a click with a tool out
            // grabs nothing.
            Tap(KeyCode.Alpha2);
            Tap(KeyCode.Alpha3);
            Assert.False(Shown<PriceScannerController>());
            Assert.True(Shown<RepairToolController>());
            var radio = NewItem("Radio");
            InView(radio);
            Tap(KeyCode.Mouse0);
            Assert.Null(Held);

            // Alpha1 puts the tool away, so the next click grabs the radio.
            Tap(KeyCode.Alpha1);
            Assert.False(Shown<RepairToolController>());
            Tap(KeyCode.Mouse0);
            Assert.NotNull(Held);

            // Taking out a tool drops the held item; UseHand then hides the tool and clears
            // toolEquiped.
            Tap(KeyCode.Alpha2);
            Assert.Null(Held);
            UserToolManager.Instance.UseHand();
            Assert.False(Shown<PriceScannerController>());
            Assert.False(Scenes.Field<bool>(pickup, "toolEquiped"));
        }

        [Fact]
        public void AnItemThatFallsOutOfTheWorldIsQuickSoldAndQSellsTheItemInViewWhileTheDaysQuickSellsLast()
        {
            Spawn();
            // Two quick sells for the day. A radio below -30 is sold within two frames for 60.
            Data.quickSellCount = 2;
            float money = Data.money;
            var fallen = NewItem("Radio");
            fallen.transform.position = new Vector3(0f, -30f, 0f);
            EngineLoop.Run(2);
            Assert.True(fallen == null);
            Assert.Equal(money + 60f, Data.money);

            // SaveObject adds the watch to the save items so its removal can be checked; Q sells
            // it for 180 (240 - 60) and uses the last sell.
            var watch = NewItem("Watch");
            Data.SaveObject(watch.ItemData);
            InView(watch);
            Tap(KeyCode.Q);
            Assert.True(watch == null);
            Assert.Equal(money + 240f, Data.money);
            Assert.DoesNotContain(Data.items, i => i.name == "Watch");
            Assert.Equal(0, Data.quickSellCount);

            // With no sells left, Q leaves the vase alone; it is still destroyed when it falls out
            // of the world, but no money is paid.
            var vase = NewItem("Vase");
            InView(vase);
            Tap(KeyCode.Q);
            Assert.False(vase == null);
            vase.transform.position = new Vector3(0f, -30f, 0f);
            EngineLoop.Run(2);
            Assert.True(vase == null);
            Assert.Equal(money + 240f, Data.money);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void QWithANonItemInViewLeavesTheHeldItemInHand()
        {
            Spawn();
            Data.quickSellCount = 1;
            float money = Data.money;
            var radio = NewItem("Radio");
            InView(radio);
            Tap(KeyCode.Mouse0);
            // With the radio held, the bed is put in view 1 unit away; Q sells nothing and uses no
            // sell.
            InView(Find<Bed>(), null, 1f);
            Tap(KeyCode.Q);
            Assert.Same(radio.GetComponent<ObjectGrabbable>(), Held);
            Assert.Equal((money, 1), (Data.money, Data.quickSellCount));

            Tap(KeyCode.Mouse0);
            Assert.Null(Held);
            // Dropping clears the grabbable's grab point.
            Assert.Null(Scenes.Field<Transform>(radio.GetComponent<ObjectGrabbable>(), "_objectGrabPointTransform"));
        }

        [Theory]
        [InlineData(false, 60f)]
        [InlineData(true, 63f)] // the valuable person skill adds its 5%
        public void AQuickSellPaysTheBaseValuePlusTheValuablePersonSkill(bool skill, float paid)
        {
            Spawn();
            Data.quickSellCount = 1;
            // Skill index 9 adds 5%: 60 × 1.05 = 63, compared to 3 decimals.
            Data.charackterSkills[9] = skill;
            float money = Data.money;
            NewItem("Radio").transform.position = new Vector3(0f, -30f, 0f);
            EngineLoop.Run(2);
            Assert.Equal(money + paid, Data.money, 3);
        }

        [Fact]
        public void TheHoverCardAndTheKeyPromptShowForTheItemInViewAndGoWhenTheViewLeavesIt()
        {
            Spawn();
            var radio = NewItem("Radio");
            // A broken, unscanned radio: after 0.6 s the card shows the condition and $??? in red,
            // and the prompt reads "to pick up".
            radio.ItemData.situationType = SituationType.Broken;
            InView(radio);
            EngineLoop.RunSeconds(0.6f);
            Assert.True(CardPanel.activeSelf);
            Assert.Equal("Radio", Card("nameText").text);
            Assert.Equal("Electronics", Card("typeText").text);
            Assert.Equal("<color=#FF0000>Broken</color>", Card("conditionText").text);
            Assert.Equal("<color=#FF0000>$???</color>", Card("basePriceText").text);
            Assert.True(Scenes.Field<GameObject>(MainCanvasManager.Instance, "keyInfoPanel").activeSelf);
            Assert.Equal("to pick up", Scenes.Field<Text>(MainCanvasManager.Instance, "infoText").text);

            // Raised 5 units out of view, the card and the prompt hide within 0.6 s.
            radio.transform.position += Vector3.up * 5f;
            EngineLoop.RunSeconds(0.6f);
            Assert.False(CardPanel.activeSelf);
            Assert.False(Scenes.Field<GameObject>(MainCanvasManager.Instance, "keyInfoPanel").activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Junk and the cupboard prompt E with one line, while the box prompts the mouse button
        /// with a second line shown.
        /// </summary>
        [Theory]
        [InlineData("OldTire", "E", "to sell", false)]
        [InlineData("CardboardBox", "Mouse0", "to pick up", true)]
        [InlineData("Cupboard", "E", "to open", false)]
        public void EachThingInViewPromptsItsOwnKeys(string prefab, string key, string info, bool secondLine)
        {
            Spawn();
            var item = NewItem(prefab);
            // The cupboard is aimed at through its opener, so its open prompt is the one shown.
            InView(item, prefab == "Cupboard" ? Opener(item).GetComponent<Collider>() : null);
            EngineLoop.Run(2);
            Assert.Equal(key, Scenes.Field<Text>(MainCanvasManager.Instance, "keyText").text);
            Assert.Equal(info, Scenes.Field<Text>(MainCanvasManager.Instance, "infoText").text);
            Assert.Equal(secondLine, Scenes.Field<GameObject>(MainCanvasManager.Instance, "secondKeyInfoPanel").activeSelf);
        }
    }
}
