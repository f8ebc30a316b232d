/*
 * Drives the game scene through the engine loop to test pedestrians, stations, the yard sale,
 * sound, the pause and main menus, and a few standalone components. Each nested class gets a fresh
 * scene from SceneTest. A test loads the scene, advances frames or seconds, presses keys or
 * invokes buttons, then asserts on manager state read with Field by member name. Random.InitState
 * fixes the seed wherever spawning or pricing is random. Tests that change the language or volume
 * restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.SimpleLocalization.Scripts;
using Managers;
using ScriptableObjects;
using Storage;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using YardSale;
using static Example.Scenes;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Game.Tests
{
    /// <summary>The town and the menus: pedestrians, stations, the yard sale, sound, the pause and main menus, the small pieces.</summary>
    public class TownTests
    {
        /// <summary>Collects what the game logs while a test runs.</summary>
        sealed class LogCapture : IDisposable
        {
            /// <summary>
            /// Entries are kept in arrival order, so tests can index the first line logged after
            /// capture starts.
            /// </summary>
            public readonly List<(string text, LogType type)> Lines = new();

            public LogCapture() => Application.logMessageReceived += OnLog;
            void OnLog(string text, string stackTrace, LogType type) => Lines.Add((text, type));
            /// <summary>
            /// Detaching matters because logMessageReceived is a static event; a capture left
            /// attached would keep collecting lines from later tests. The tests hold it with using
            /// var so Dispose runs at the end.
            /// </summary>
            public void Dispose() => Application.logMessageReceived -= OnLog;
        }

        public class PedestrianTests : SceneTest
        {
            /// <summary>
            /// This is the manager's live list, not a copy. A test that needs the pedestrians after
            /// the list empties must copy it first.
            /// </summary>
            static List<GameObject> Walking => NpcManager.Instance.npcs;

            /// <summary>The game loaded and run until a pedestrian has walked long enough for its body to be on (2 s).</summary>
            static GameObject APedestrian()
            {
                // Seed 7 fixes which pedestrians spawn and where, so the first one and its route
                // are the same on every run.
                Random.InitState(7);
                LoadGame();
                Assert.True(EngineLoop.RunUntil(() => Walking.Count > 0, 5f));
                var npc = Walking[0];
                EngineLoop.RunSeconds(2.1f);
                return npc;
            }

            internal static void Hit(GameObject npc, bool byCar, float speed)
            {
                // The hitter starts one unit above the pedestrian so that its collider overlaps
                // the body on the next physics step.
                var hitter = new GameObject(byCar ? "Car" : "ThrownItem", typeof(BoxCollider), typeof(Rigidbody));
                hitter.transform.position = npc.transform.position + Vector3.up;
                if (byCar)
                {
                    // A car is recognised by its tag and the Speed on its car component. It is
                    // kinematic, so it stays where it was placed.
                    hitter.tag = "Car";
                    hitter.GetComponent<Rigidbody>().isKinematic = true;
                    hitter.AddComponent<car>().Speed = speed;
                }
                else
                {
                    // A thrown item is marked only by layer 6 and its velocity along x. The theory
                    // below passes 4 or 4.5 to straddle the speed needed for a knockdown.
                    hitter.layer = 6;
                    hitter.GetComponent<Rigidbody>().velocity = new Vector3(speed, 0f, 0f);
                }
                // One frame lets the contact register before the caller inspects the pedestrian.
                EngineLoop.Run(1);
            }

            /// <summary>
            /// Each pedestrian goes back to the queue keyed by its own _tag, so lookups must use
            /// the same tag.
            /// </summary>
            static Queue<GameObject> Pool(GameObject npc) => ObjectPooler.instance.poolDictionary[npc.GetComponent<NpcController>()._tag];

            [Fact]
            public void NpcManagerKeepsPedestriansWalkingFromCornerToCorner()
            {
                var npc = APedestrian();
                // Every transform tagged WayPoint counts as a corner, and the destination must
                // equal one of these positions exactly.
                var corners = Object.FindObjectsOfType<Transform>().Where(t => t.CompareTag("WayPoint")).Select(t => t.position).ToList();
                var from = npc.transform.position;
                EngineLoop.RunSeconds(3f);

                Assert.Contains(npc.GetComponent<NavMeshAgent>().destination, corners);
                // Covering more than 5 units in 3 s shows the agent is actually moving, not just
                // holding a destination.
                Assert.True(Vector3.Distance(from, npc.transform.position) > 5f);
                EngineLoop.RunSeconds(5f);
                // Eight seconds after the first pedestrian appears, the manager should have more
                // than three walking.
                Assert.True(Walking.Count > 3);
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Fact]
            public void APedestrianWithNoCornerAheadAndNoneBehindTurnsToAnotherCorner()
            {
                var npc = APedestrian();
                var controller = npc.GetComponent<NpcController>();
                var corner = Object.FindObjectsOfType<Transform>().Single(t => t.name == "WayPoint20");
                // Stopping the coroutines keeps the pedestrian's current walk from overriding the
                // corner it is put on next.
                controller.StopAllCoroutines();
                npc.transform.position = corner.position;
                controller.Init(corner, controller._tag);
                // Facing out of the town at its last corner: neither next corner lies ahead, and none lies behind the corner.
                npc.transform.rotation = Quaternion.LookRotation(new Vector3(1f, 0f, -0.2f));
                EngineLoop.RunSeconds(1f);

                // The pedestrian picks some other corner rather than staying put with its
                // destination on the corner it stands on.
                Assert.NotEqual(corner.position, npc.GetComponent<NavMeshAgent>().destination);
            }

            /// <summary>
            /// The rows bracket each threshold. A car at 10 leaves the pedestrian walking while
            /// 10.5 knocks it down, and a thrown item at 4 and 4.5 behaves the same way.
            /// </summary>
            [Theory]
            [InlineData(true, 10f, false)]
            [InlineData(true, 10.5f, true)]
            [InlineData(false, 4f, false)]
            [InlineData(false, 4.5f, true)]
            public void OnlyAFastCarOrAFastThrownItemMakesAPedestrianGoLimpAndReturnToThePool(bool byCar, float speed, bool limp)
            {
                var npc = APedestrian();

                Hit(npc, byCar, speed);

                // Going limp disables the Animator and removes the pedestrian from the walking
                // list at once.
                Assert.Equal(limp, !npc.GetComponent<Animator>().enabled);
                Assert.Equal(limp, !Walking.Contains(npc));
                // Only after several seconds is the limp body deactivated and queued back in its
                // pool.
                EngineLoop.RunSeconds(5f);
                Assert.Equal(limp, !npc.activeSelf);
                Assert.Equal(limp, Pool(npc).Contains(npc));
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Fact]
            public void ASecondHitDoesNotReturnThePedestrianToThePoolTwice()
            {
                var npc = APedestrian();

                // A fast car and then a fast thrown item hit the same body. Waiting 5.5 s lets any
                // return to the pool happen.
                Hit(npc, true, 20f);
                Hit(npc, false, 8f);
                EngineLoop.RunSeconds(5.5f);

                // The pool must hold the pedestrian exactly once, or the pooler could hand out the
                // same object twice.
                Assert.Equal(1, Pool(npc).Count(x => x == npc));

                // A fast car on layer 6 meets both hits in one touch.
                var next = APedestrian();
                var car = new GameObject("Car", typeof(BoxCollider), typeof(Rigidbody)) { tag = "Car", layer = 6 };
                car.AddComponent<car>().Speed = 20f;
                // Tagged Car with Speed 20, on layer 6 and moving at 8, this one collider meets
                // the car rule and the thrown-item rule in a single contact.
                car.GetComponent<Rigidbody>().velocity = Vector3.right * 8f;
                car.transform.position = next.transform.position + Vector3.up;
                EngineLoop.RunSeconds(5.5f);

                Assert.Equal(1, Pool(next).Count(x => x == next));
            }

            [Fact]
            public void PedestriansFarFromThePlayerArePooledAndNoneSpawnThere()
            {
                APedestrian();
                // Copied before the move, because the live list empties as pedestrians are pooled.
                var walking = Walking.ToList();

                // Moving the player to (500, 0, 500) puts every pedestrian and every spawn point
                // far from the player.
                PlayerController.instance.SetPosition(new Vector3(500f, 0f, 500f));
                EngineLoop.RunSeconds(2.5f);

                Assert.Empty(Walking);
                // Every pedestrian walking before the move must be deactivated, not just left out
                // of the list.
                Assert.All(walking, npc => Assert.False(npc.activeSelf));
                Assert.Empty(EngineLoop.Exceptions);
            }
        }

        public class StationTests : SceneTest
        {
            static StationManager Manager => StationManager.Instance;
            /// <summary>
            /// The search includes inactive stations. Single throws if the name is missing or
            /// appears twice.
            /// </summary>
            static StationController Station(string name) => Object.FindObjectsOfType<StationController>(true).Single(s => s.StationName == name);
            static GameObject Panel => Field<GameObject>(Manager, "panel");
            static GameObject Confirmation => Field<GameObject>(Manager, "confirmationPanel");
            static Button Confirm => Field<Button>(Manager, "confirmButton");

            /// <summary>
            /// The list buttons are read fresh on each call, so tests see the entries of the
            /// station list that was shown last.
            /// </summary>
            static Button[] ListButtons() => Field<Transform>(Manager, "buttonsParent").GetComponentsInChildren<Button>();

            static void PressEscape()
            {
                Input.Press(KeyCode.Escape);
                EngineLoop.Run(1);
                Input.Release(KeyCode.Escape);
                EngineLoop.Run(1);
            }

            [Fact]
            public void PickingAStationAndConfirmingTakesTheFeeAndMovesThePlayerToItsSpawnPoint()
            {
                LoadGame();
                EngineLoop.Run(2);
                float money = MoneyManager.Instance.GetMoney();

                Station("StationTown").ShowStations();
                var buttons = ListButtons();
                // From the town station, the list holds only the other two stations in this order,
                // so buttons[0] is the harbor.
                Assert.Equal(new[] { "Harbor Station", "Hills Station" }, buttons.Select(b => b.GetComponentInChildren<Text>().text));
                buttons[0].onClick.Invoke();
                Confirm.onClick.Invoke();

                var spawn = Station("StationHarbor").SpawnPoint;
                var player = PlayerController.instance.transform;
                // The fee is 50, so the 750 starting money becomes 700.
                Assert.Equal(money - 50f, MoneyManager.Instance.GetMoney());
                // Only x and z are compared to three decimals, and the yaw to one decimal.
                Assert.Equal(spawn.position.x, player.position.x, 3);
                Assert.Equal(spawn.position.z, player.position.z, 3);
                Assert.Equal(spawn.rotation.eulerAngles.y, player.rotation.eulerAngles.y, 1);
                Assert.False(Panel.activeSelf);
                EngineLoop.RunSeconds(0.3f);
                // After 0.3 s the town station's collider is enabled again.
                Assert.True(Station("StationTown").GetComponent<Collider>().enabled);
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Fact]
            public void CancelClosesTheConfirmationAndEscapeClosesItThenTheList()
            {
                LoadGame();
                EngineLoop.Run(2);
                Station("StationHarbor").ShowStations();
                ListButtons()[0].onClick.Invoke();

                // Cancel closes only the confirmation and leaves the station list open.
                Confirmation.transform.Find("CancelButton").GetComponent<Button>().onClick.Invoke();
                Assert.False(Confirmation.activeSelf);
                Assert.True(Panel.activeSelf);

                ListButtons()[1].onClick.Invoke();
                // The first Escape closes only the confirmation; the second one closes the list
                // and turns the map flag off.
                PressEscape();
                Assert.False(Confirmation.activeSelf);
                Assert.True(Panel.activeSelf);
                PressEscape();
                Assert.False(Panel.activeSelf);
                Assert.False(PlayerController.instance.mapIsActive);
                // Money is still the starting 750 because nothing was confirmed.
                Assert.Equal(750f, MoneyManager.Instance.GetMoney());
            }

            [Theory]
            [InlineData(49f, false)]
            [InlineData(50f, true)]
            public void ConfirmIsOnlyEnabledWithMoneyForTheFee(float money, bool enabled)
            {
                LoadGame();
                EngineLoop.Run(2);
                SaveManager.Instance.GetGameData().money = money;

                Station("StationTown").ShowStations();
                // From the town station, index 1 is the hills station.
                ListButtons()[1].onClick.Invoke();

                Assert.True(Confirmation.activeSelf);
                Assert.Equal(enabled, Confirm.interactable);
            }

            [Fact]
            public void ASecondStationManagerDestroysItselfAndTheFirstKeepsWorking()
            {
                LoadGame();
                EngineLoop.Run(2);
                var first = Manager;

                var second = Object.Instantiate(first.gameObject);
                // One frame lets the copy's startup run, and that startup destroys the copy.
                EngineLoop.Run(1);

                Assert.Same(first, StationManager.Instance);
                // Unity's bool conversion is false for a destroyed object, so these asserts check
                // that the first manager survives and the second does not.
                Assert.True(first);
                Assert.False(second);
            }
        }

        public class YardSaleTests : SceneTest
        {
            static YardSaleController YardSale => Find<YardSaleController>();
            static List<YardSaleSlot> Slots => Field<List<YardSaleSlot>>(YardSale, "yardSaleSlots");
            static StorableObject ItemOn(YardSaleSlot slot) => slot.GetComponentInChildren<StorableObject>(true);

            static bool Grab(StorableObject item)
            {
                // Grab returns whether the pickup succeeded. For a yard-sale item, that success is
                // the purchase.
                var grabPoint = Field<Transform>(Find<ItemPickupController>(), "objectGrabPointTransform");
                return item.GetComponent<ObjectGrabbable>().Grab(grabPoint, Find<ItemPickupController>());
            }

            /// <summary>A catalogue of flat items (footprint x by z) for the yard sale, set before its Init runs on the first frame.</summary>
            static void UseItems(params (string name, float x, float z, StoringPriority priority, Rarity rarity)[] items)
            {
                // The holder stays inactive, so these prefab templates do not run in the scene
                // themselves.
                var holderParent = new GameObject("TestItems");
                holderParent.SetActive(false);
                var prefabs = new List<GameObject>();
                var datas = new List<StorableObjectData>();
                foreach (var (name, x, z, priority, rarity) in items)
                {
                    // Every test item has base price 100, so a rarity's price scale, divided by
                    // 100 and multiplied by it, gives the scale itself.
                    var data = ScriptableObject.CreateInstance<StorableObjectData>().Set("storingPriority", priority);
                    data.itemData = new Item { name = name, rarity = rarity, basePrice = 100f };
                    // The four footprint corners are (0,0), (0,z), (x,0) and (x,z). The renderer
                    // bounds below give the same x-by-z size with a thickness of 0.05.
                    data.boundsData = new BoundsData(Vector3.zero, new Vector3(0f, 0f, z), new Vector3(x, 0f, 0f), new Vector3(x, 0f, z), 0.05f);
                    var go = new GameObject(name, typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer));
                    go.transform.SetParent(holderParent.transform);
                    go.GetComponent<MeshRenderer>().localBounds = new Bounds(Vector3.zero, new Vector3(x, 0.05f, z));
                    go.AddComponent<StorableObject>().Set("storableObjectData", data).Set("boundsMeshRenderer", go.GetComponent<MeshRenderer>());
                    go.AddComponent<ObjectGrabbable>();
                    prefabs.Add(go);
                    datas.Add(data);
                }
                var holder = ScriptableObject.CreateInstance<StorableObjectHolder>()
                    .Set("storableObjects", prefabs).Set("storableObjectDataContainer", datas);
                // This must run after LoadGame and before the first EngineLoop.Run, because the
                // yard sale reads its holder when it starts.
                YardSale.Set("storableObjectHolder", holder);
            }

            [Fact]
            public void TheSellerStandsByTheTablesAndABoughtItemIsPaidAndFreed()
            {
                // Seed 3 fixes which items land on which slots and at what prices.
                Random.InitState(3);
                LoadGame();
                EngineLoop.Run(2);

                Assert.True(YardSale.Npc.activeSelf);
                // The seller stands one unit above the SellerSpawnPoint.
                Assert.Equal(YardSale.transform.Find("SellerSpawnPoint").position + Vector3.up, YardSale.Npc.transform.position);
                Assert.All(Field<GameObject[]>(YardSale, "tables"), table => Assert.True(table.activeSelf));
                var slot = Slots.First(s => ItemOn(s) != null);
                var item = ItemOn(slot);
                float price = Field<float>(slot, "_price");
                var scale = Field<List<Vector2>>(YardSale, "priceChangeScale")[(int)item.ItemData.rarity];
                // The asking price lies within the item's base price scaled by the min and max of
                // its rarity's percentage pair.
                Assert.InRange(price, item.ItemData.basePrice * scale.x / 100f, item.ItemData.basePrice * scale.y / 100f);
                // Until it is bought, the item on display is locked.
                Assert.True(item.IsLocked());

                Assert.True(Grab(item));

                // Grabbing the item buys it: money drops by exactly the slot price and the lock is
                // released.
                Assert.Equal(750f - price, MoneyManager.Instance.GetMoney());
                Assert.False(item.IsLocked());
                item.GetComponent<ObjectGrabbable>().Drop();
                // Grabbing an item already bought does not charge again.
                Assert.True(Grab(item));
                Assert.Equal(750f - price, MoneyManager.Instance.GetMoney());
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Fact]
            public void WithoutTheMoneyTheItemStaysLockedAndNothingIsTaken()
            {
                LoadGame();
                UseItems(("Vase", 0.5f, 0.5f, StoringPriority.Second, Rarity.Common));
                EngineLoop.Run(2);
                // With the price at least 10, the money is set below it once the scene has
                // started.
                SaveManager.Instance.GetGameData().money = 10f;
                var item = ItemOn(Slots[0]);

                Assert.False(Grab(item));

                Assert.True(item.IsLocked());
                Assert.Equal(10f, MoneyManager.Instance.GetMoney());
                // The refusal shows this notification, and the item stays on the slot.
                Assert.Equal("Not enough money.", Field<Text>(NotificationController.instance, "notificationText").text);
            }

            [Fact]
            public void TheCardShowsASlotsAskingPriceAndAClickWithoutTheMoneyLeavesTheHandFree()
            {
                Random.InitState(3);
                LoadGame();
                EngineLoop.Run(2);
                SaveManager.Instance.GetGameData().money = 0f;
                var slot = Slots.First(s => ItemOn(s) != null);

                ItemsTests.InView(ItemOn(slot));
                EngineLoop.RunSeconds(0.6f);
                // F0 rounds to whole dollars, so a price of 87.6 shows as "$88". The "<" checks
                // that markup follows directly after the number.
                Assert.Contains("$" + Field<float>(slot, "_price").ToString("F0") + "<", ItemsTests.Card("basePriceText").text);

                ItemsTests.Tap(KeyCode.Mouse0);
                Assert.Equal("Not enough money.", Field<Text>(NotificationController.instance, "notificationText").text);
                // After the refused click, the player is holding nothing.
                Assert.Null(ItemsTests.Held);
            }

            /// <summary>
            /// Epic and Legendary both give 8 exp, so the award stops rising after Epic.
            /// </summary>
            [Theory]
            [InlineData(Rarity.Common, 2f)]
            [InlineData(Rarity.Rare, 5f)]
            [InlineData(Rarity.Epic, 8f)]
            [InlineData(Rarity.Legendary, 8f)]
            public void ABoughtItemGivesTheYardSaleExpOfItsRarity(Rarity rarity, float exp)
            {
                LoadGame();
                UseItems(("Vase", 0.5f, 0.5f, StoringPriority.Second, rarity));
                EngineLoop.Run(2);

                Assert.True(Grab(ItemOn(Slots[0])));
                // Two more frames let the purchase's exp reach the saved data.
                EngineLoop.Run(2);

                Assert.Equal(exp, SaveManager.Instance.GetGameData().currentExp);
            }

            [Fact]
            public void AHitSellerGoesBackToItsPool()
            {
                LoadGame();
                EngineLoop.Run(2);
                var seller = YardSale.Npc;

                // The seller is hit like a pedestrian by a car at 20, which is above the knockdown
                // speed.
                PedestrianTests.Hit(seller, true, 20f);
                EngineLoop.RunSeconds(5f);

                Assert.Empty(EngineLoop.Exceptions);
                Assert.False(seller.activeSelf);
                // The seller returns to one of the pedestrian pools, whichever its tag names.
                Assert.Contains(PedestrianTags, tag => ObjectPooler.instance.poolDictionary[tag].Contains(seller));
            }

            [Theory]
            [InlineData(Rarity.Common)]
            [InlineData(Rarity.Rare)]
            [InlineData(Rarity.Epic)]
            [InlineData(Rarity.Legendary)]
            public void AnItemIsPricedWithinItsRaritysShareOfTheBasePrice(Rarity rarity)
            {
                LoadGame();
                UseItems(("Vase", 0.5f, 0.5f, StoringPriority.Second, rarity));
                EngineLoop.Run(2);

                var scale = Field<List<Vector2>>(YardSale, "priceChangeScale")[(int)rarity];
                // With base price 100, the price must fall directly between scale.x and scale.y.
                Assert.InRange(Field<float>(Slots[0], "_price"), scale.x, scale.y);
            }

            [Fact]
            public void OnlyItemsWhoseBothSidesFitTheSlotArePutOnIt()
            {
                LoadGame();
                // The slot is 0.55 square: a side must lie between 0.46 and 0.55.
                UseItems(("Square", 0.5f, 0.5f, StoringPriority.Second, Rarity.Common),
                    ("Narrow", 0.2f, 0.5f, StoringPriority.Second, Rarity.Common),
                    ("Wide", 0.5f, 0.2f, StoringPriority.Second, Rarity.Common));
                EngineLoop.Run(2);

                // Empty slots are skipped, leaving the names of the items that were actually
                // placed.
                var placed = Slots.Select(ItemOn).Where(i => i != null).Select(i => i.ItemData.name).ToList();
                Assert.Equal(new[] { "Square" }, placed);
            }

            [Fact]
            public void EachSlotGetsItsOwnCopyOfTheSellersTradeMessages()
            {
                LoadGame();
                EngineLoop.Run(2);

                var source = Field<SellerData>(YardSale, "_seller").dialogueData.tradeMessages;
                var copy = Field<SellerData>(Slots[0], "_sellerData").dialogueData.tradeMessages;
                Assert.Equal(source.Count, copy.Count);
                for (int i = 0; i < source.Count; i++)
                {
                    // Distinct objects with equal messages show that each slot holds a deep copy,
                    // so changing one slot's messages cannot change the seller's.
                    Assert.NotSame(source[i], copy[i]);
                    Assert.Equal(source[i].messages, copy[i].messages);
                }
            }
        }

        public class SoundTests : SceneTest
        {
            static SoundManager Sound => SoundManager.Instance;
            /// <summary>
            /// This source plays every sound; the second source below carries the laugh.
            /// </summary>
            static AudioSource Source => Field<AudioSource>(Sound, "audioSource");
            static AudioSource LaughSource => Field<AudioSource>(Sound, "secondAudioSource");

            [Fact]
            public void EverySoundHasItsClipAndTheAnnouncerIsMutedForALaughAndResumes()
            {
                LoadGame();
                EngineLoop.Run(1);
                using var log = new LogCapture();

                // Every Sound value goes through both play paths. Each must end with a clip named
                // after the value playing, and must log no warning.
                foreach (Sound sound in Enum.GetValues(typeof(Sound)))
                {
                    Sound.PlaySound(sound);
                    Sound.PlaySoundWLoop(sound);
                    Assert.Equal(sound.ToString(), Source.clip.name);
                    Assert.True(Source.isPlaying);
                }
                Assert.DoesNotContain(log.Lines, l => l.type == LogType.Warning);

                Sound.StartAuctionSound();
                Sound.MuteAnnouncer();
                // During the auction, a laugh played after muting the announcer drops the main
                // source to 0.2 volume.
                Sound.PlayAuctionSound(global::Sound.Wlaugh);
                Assert.Equal(0.2f, Source.volume);
                Sound.ContinueAnnouncer();
                // ContinueAnnouncer brings the volume back to 1 with the announcer still playing,
                // and the laugh source stops.
                Assert.Equal(1f, Source.volume);
                Assert.True(Source.isPlaying);
                Assert.False(LaughSource.isPlaying);
                // The sound manager follows the main camera because it is parented to it.
                Assert.Equal(Camera.main.transform, Sound.transform.parent);
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Theory]
            [InlineData(global::Sound.Scan, false)]
            [InlineData(global::Sound.RepairEnd, true)]
            public void OnlyTheRepairEndLayersOverTheLoopThatPlays(Sound sound, bool loopGoesOn)
            {
                LoadGame();
                EngineLoop.Run(1);
                Sound.PlaySoundWLoop(global::Sound.ScanEnd);

                Sound.PlaySound(sound);

                Assert.Equal(loopGoesOn, Source.isPlaying);
            }

            [Fact]
            public void BidTicksVaryTheirPitchAndOtherSoundsPlayAtPitchOne()
            {
                LoadGame();
                EngineLoop.Run(1);
                // The seed is set after loading so that scene startup cannot consume the random
                // values the bid ticks use.
                Random.InitState(5);
                var pitches = new List<float>();
                for (int i = 0; i < 5; i++)
                {
                    Sound.PlaySound(global::Sound.BidTick);
                    pitches.Add(Source.pitch);
                }
                Sound.PlaySound(global::Sound.AuctionEnd);

                Assert.All(pitches, p => Assert.InRange(p, 0.9f, 1.1f));
                // Five ticks give at least two different pitches, so the pitch really is varied
                // rather than fixed.
                Assert.True(pitches.Distinct().Count() > 1);
                // The next non-tick sound resets the pitch to 1.
                Assert.Equal(1f, Source.pitch);
            }
        }

        public class PauseMenuTests : SceneTest
        {
            static string SavePath => Path.Combine(Application.persistentDataPath, "GameData.txt");
            static GameData Data => SaveManager.Instance.GetGameData();

            static GameObject Hud => Field<GameObject>(MainCanvasManager.Instance, "hudPanel");

            /// <summary>
            /// The key stays down for one frame and up for the next, so both the press and the
            /// release are seen.
            /// </summary>
            static void Tap(KeyCode key)
            {
                Input.Press(key);
                EngineLoop.Run(1);
                Input.Release(key);
                EngineLoop.Run(1);
            }

            static SettingsManager OpenPauseMenu()
            {
                Tap(KeyCode.Escape);
                // Find searches inactive objects too, so the menu is found whether or not Escape
                // opened it.
                return Find<SettingsManager>();
            }

            /// <summary>
            /// These are the four signs of normal play: pause menu hidden, HUD shown, time running
            /// at 1, and cursor locked.
            /// </summary>
            static void AssertRunning(SettingsManager pause)
            {
                Assert.False(pause.gameObject.activeSelf);
                Assert.True(Hud.activeSelf);
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            }

            [Fact]
            public void EscapeOverTheHudPausesAndEscapeOrResumeGoesOn()
            {
                LoadGame();
                EngineLoop.Run(2);
                var pause = OpenPauseMenu();
                Assert.True(pause.gameObject.activeSelf);
                Assert.False(Hud.activeSelf);
                // Pausing stops time and frees the cursor.
                Assert.Equal(0f, Time.timeScale);
                Assert.Equal(CursorLockMode.None, Cursor.lockState);

                Tap(KeyCode.Escape);
                AssertRunning(pause);
                OpenPauseMenu();
                Click(pause, "ResumeButton");
                AssertRunning(pause);
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Fact]
            public void EscapeOverTheTabletOrTheComputerOnlyClosesIt()
            {
                LoadGame();
                EngineLoop.Run(2);
                var player = PlayerController.instance;
                var pause = Find<SettingsManager>();

                Tap(KeyCode.Tab);
                Assert.True(player.mapIsActive);
                // With the map open, Escape closes only the map; the pause menu stays hidden.
                Tap(KeyCode.Escape);
                Assert.False(player.mapIsActive);
                AssertRunning(pause);

                // The player is moved onto the computer so that F reaches it on the next frame.
                player.SetPosition(Find<ComputerController>().transform.position);
                EngineLoop.Run(1);
                Tap(KeyCode.F);
                Assert.True(ComputerCanvas.activeSelf);
                Tap(KeyCode.Escape);
                Assert.False(ComputerCanvas.activeSelf);
                AssertRunning(pause);
            }

            static void Click(SettingsManager pause, string path) => pause.transform.Find(path).GetComponent<Button>().onClick.Invoke();

            [Fact]
            public void SaveGameSavesTheCarsWhereTheyStandAndShowsTheSaveIcon()
            {
                LoadGame();
                EngineLoop.Run(2);
                var pause = OpenPauseMenu();
                var car = Field<List<GameObject>>(VehicleManager.Instance, "cars")[0].GetComponent<CarIdentifier>();
                car.transform.position = new Vector3(12f, 0f, -7f);
                var catalogue = Field<StorableObjectHolder>(PersonalStorage.Instance, "storableObjectHolder");
                // Any stored catalogue object works; the second one for zone First is used, set up
                // with Init and registered with the storage so the save covers it.
                var item = catalogue.InstantiateObject(catalogue.GetObjectsForZone(StorageZone.First)[1]);
                item.Init();
                PersonalStorage.Instance.AddObject(item);
                item.transform.position = new Vector3(1f, 0.5f, 2f);
                Data.money = 321f;

                Click(pause, "SaveButton");

                var saveIcon = Field<GameObject>(MainCanvasManager.Instance, "saveAnimObject");
                Assert.True(saveIcon.activeSelf);
                // Saving copies the car's and the item's current world positions into their data
                // before writing.
                Assert.Equal(new Vector3(12f, 0f, -7f), car.itemData.pos);
                Assert.Equal(new Vector3(1f, 0.5f, 2f), item.ItemData.pos);
                Assert.True(File.Exists(SavePath));
                // The game is resumed before waiting, and the save icon is gone after 2.1 s.
                Click(pause, "ResumeButton");
                EngineLoop.RunSeconds(2.1f);
                Assert.False(saveIcon.activeSelf);
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Fact]
            public void LoadLastSaveWarnsThenReloadsTheSceneFromTheSaveFile()
            {
                LoadGame();
                EngineLoop.Run(2);
                var pause = OpenPauseMenu();
                Data.money = 321f;
                pause.SaveGame();
                // The money is changed after the save, so only a reload from the file can bring
                // back 321.
                Data.money = 5f;

                Click(pause, "LoadLastSaveButton");
                Assert.True(Field<GameObject>(pause, "loadLastSaveWarning").activeSelf);
                Click(pause, "LoadLastSaveWarning/YesButton");
                EngineLoop.Run(2);

                // The reload destroys the old pause menu, restores time scale 1, and leaves the
                // new menu hidden.
                Assert.False(pause);
                Assert.Equal(1f, Time.timeScale);
                Assert.Equal(321f, Data.money);
                Assert.False(Find<SettingsManager>().gameObject.activeSelf);
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Fact]
            public void TheGraphicsTabSetsBothSensitivitiesAndSavesVsync()
            {
                LoadGame();
                EngineLoop.Run(2);
                var pause = OpenPauseMenu();
                Click(pause, "SettingsButton");
                var graphics = Find<SettingsController>();

                Field<Slider>(graphics, "sensitivitySlider").value = 2.5f;
                Field<Slider>(graphics, "carCamSensitivitySlider").value = 3f;
                // Dropdown index 0 maps to vsync 0, which is applied to QualitySettings on save.
                Field<Dropdown>(graphics, "vsyncDropdown").value = 0;
                Click(pause, "SettingsPanel/GraphicSettings/SaveButton");

                Assert.Equal(2.5f, Data.mouseSensitivity);
                Assert.Equal(3f, Data.carCamSensitivity);
                // The label shows the slider value without trailing zeros, here "2.5".
                Assert.Equal("2.5", Field<Text>(graphics, "sensitivityText").text);
                Assert.Equal(0, Data.vsync);
                Assert.Equal(0, QualitySettings.vSyncCount);
                // The graphic sign appears when the graphics settings are saved.
                Assert.True(Field<GameObject>(pause, "graphicSign").activeSelf);
            }

            [Fact]
            public void SavedSensitivitiesSurviveOpeningTheGraphicsTabAfterALoad()
            {
                LoadGame();
                EngineLoop.Run(2);
                Data.mouseSensitivity = 2f;
                Data.carCamSensitivity = 3f;
                SaveManager.Instance.SaveData();
                // The data assets are cleared so the second scene loads the saved values from the
                // file.
                Example.DataAssets.Clear();
                LoadGame();
                EngineLoop.Run(2);

                OpenPauseMenu().OpenSettingsPanel();

                Assert.Equal(2f, Data.mouseSensitivity);
                Assert.Equal(3f, Data.carCamSensitivity);
                // Opening the settings panel must copy the loaded values into the sliders rather
                // than push slider defaults into the data. The car camera label reads "3".
                Assert.Equal("3", Field<Text>(Find<SettingsController>(), "carCamsensitivityText").text);
            }

            [Fact]
            public void TheAudioTabSavesVolumeAndLanguageAndTheTextsFollowTheLanguage()
            {
                LoadGame();
                EngineLoop.Run(2);
                var pause = OpenPauseMenu();
                pause.OpenSettingsPanel();
                Click(pause, "SettingsPanel/AudioTab");
                var languages = Field<TMP_Dropdown>(pause, "languageDropdown");
                // Before the change, the first option is labelled with the English text for
                // English.
                Assert.Equal("English", languages.options[0].text);

                try
                {
                    Field<Slider>(pause, "audioSlider").value = 0.4f;
                    // The Turkish entry sits at index 1, as the value asserted below shows.
                    languages.value = (int)Languages.Turkish;
                    Click(pause, "SettingsPanel/AudioSettings/SaveButton");

                    Assert.Equal(0.4f, AudioListener.volume);
                    Assert.Equal("Turkish", Data.language);
                    pause.OpenAudioSettings();
                    // Reopening the audio tab re-labels the options in the new language, so the
                    // "English" key now shows its Turkish text.
                    Assert.Equal("İngilizce", languages.options[0].text);
                    Assert.Equal(1, languages.value);
                    Assert.True(Field<GameObject>(pause, "audioSign").activeSelf);
                }
                finally
                {
                    AudioListener.volume = 1f;
                    LocalizationManager.Language = "English";
                }
            }

            [Fact]
            public void MainMenuWarnsThenLoadsTheMenuSceneWithItsContinueButton()
            {
                LoadGame();
                EngineLoop.Run(2);
                var pause = OpenPauseMenu();

                Click(pause, "MainMenuButton");
                Assert.True(Field<GameObject>(pause, "exitMainMenuWarning").activeSelf);
                // The warning alone does not leave the game scene; only Yes does.
                Assert.Equal(Example.Scenes.Game, SceneManager.GetActiveScene().name);
                Click(pause, "MainMenuWarning/YesButton");
                EngineLoop.Run(2);

                Assert.Equal(Example.Scenes.MainMenu, SceneManager.GetActiveScene().name);
                // The menu's continue button is shown when arriving from a game, and opening the
                // settings panel hides it.
                Assert.True(Field<GameObject>(Find<global::MainMenu>(), "continueButton").activeSelf);
                Find<SettingsManager>().OpenSettingsPanel();
                Assert.False(Field<GameObject>(Find<global::MainMenu>(), "continueButton").activeSelf);
                Assert.Empty(EngineLoop.Exceptions);
            }

            [Fact]
            public void ContinueInTheMenuLoadsTheGameWithTheMenusSettings()
            {
                SceneManager.LoadScene(Example.Scenes.MainMenu);
                EngineLoop.Run(1);
                // Time runs 100 times faster, so 3.1 s of loop time is 310 s of game time.
                Time.timeScale = 100f;
                EngineLoop.RunSeconds(3.1f); // past the 300 s autosave
                // Time is set back to 1 before the menu is used, so later timing is normal.
                Time.timeScale = 1f;
                var settings = Find<SettingsManager>();
                Click(settings, "SettingsButton");
                Field<Slider>(Find<SettingsController>(), "sensitivitySlider").value = 1.5f;
                Click(settings, "SettingsPanel/AudioTab");
                Field<TMP_Dropdown>(settings, "languageDropdown").value = (int)Languages.Turkish;
                Click(settings, "SettingsPanel/AudioSettings/SaveButton");
                // Back leaves the settings so the continue button can be clicked.
                Click(settings, "SettingsPanel/BackButton");

                try
                {
                    Find<global::MainMenu>().transform.Find("ContinueButton").GetComponent<Button>().onClick.Invoke();
                    EngineLoop.Run(2);

                    Assert.Equal(Example.Scenes.Game, SceneManager.GetActiveScene().name);
                    // The settings chosen in the menu carry into the game scene that Continue
                    // opens.
                    Assert.Equal(1.5f, Data.mouseSensitivity);
                    Assert.Equal("Turkish", Data.language);
                    Assert.Equal("Turkish", LocalizationManager.Language);
                    Assert.Empty(EngineLoop.Exceptions);
                }
                finally
                {
                    LocalizationManager.Language = "English";
                }
            }

            [Fact]
            public void ExitWarnsInTheGameAndQuitsAtOnceInTheMenu()
            {
                LoadGame();
                EngineLoop.Run(2);
                var pause = OpenPauseMenu();

                Click(pause, "ExitButton");
                Assert.True(Field<GameObject>(pause, "exitWarning").activeSelf);
                // In the game, Exit only shows a warning and does not quit; No then closes the
                // warning.
                Assert.False(Application.QuitRequested);
                Click(pause, "ExitWarning/NoButton");
                Assert.False(Field<GameObject>(pause, "exitWarning").activeSelf);

                SceneManager.LoadScene(Example.Scenes.MainMenu);
                EngineLoop.Run(1);
                Find<SettingsManager>().transform.Find("ExitButton").GetComponent<Button>().onClick.Invoke();
                // In the main menu, the same button quits at once without a warning.
                Assert.True(Application.QuitRequested);
            }
        }

        public class SmallPiecesTests : SceneTest
        {
            /// <summary>
            /// The state is told apart by the type name of the controller's current state object.
            /// </summary>
            static string StateOf(FPSController fps) => Field<object>(fps, "currentState").GetType().Name;

            [Fact]
            public void AIBuyerLogsANegotiationWhenSpaceIsPressed()
            {
                var buyer = new GameObject("Buyer").AddComponent<AIBuyer>();
                // Seed 2 fixes the opening offer, and the frame before the key press runs the
                // buyer's startup.
                Random.InitState(2);
                EngineLoop.Run(1);
                using var log = new LogCapture();

                Input.Press(KeyCode.Space);
                EngineLoop.Run(1);

                Assert.StartsWith("Teklif", log.Lines[0].text);
                // The offer number follows the log prefix and must be between 1000 and 2999. At
                // least one more line follows it.
                int offer = int.Parse(log.Lines[0].text.Substring("Teklif".Length));
                Assert.InRange(offer, 1000, 2999);
                Assert.True(log.Lines.Count >= 2);
                // The offer held afterwards stays between 1000 and 2000.
                Assert.InRange(Field<int>(buyer, "currentOffer"), 1000, 2000);
            }

            [Fact]
            public void FPSControllerWalksRunsIdlesAndLandsAfterAJump()
            {
                var fps = new GameObject("Fps", typeof(CharacterController)).AddComponent<FPSController>();
                var body = fps.GetComponent<CharacterController>();
                EngineLoop.Run(1);
                Assert.Equal("IdleState", StateOf(fps));

                Input.Press(KeyCode.W);
                EngineLoop.Run(1);
                Assert.Equal("WalkingState", StateOf(fps));
                Input.Press(KeyCode.LeftShift);
                EngineLoop.Run(1);
                Assert.Equal("RunningState", StateOf(fps));
                Input.Release(KeyCode.W);
                EngineLoop.Run(1);
                Assert.Equal("IdleState", StateOf(fps));
                Input.Press(KeyCode.Space);
                // Moving the body up takes it off the ground, and three frames later the
                // controller is in its jumping state.
                body.Move(Vector3.up);
                EngineLoop.Run(3);
                Assert.Equal("JumpingState", StateOf(fps));
                // Moving it back down lands it, and the controller returns to idle, not walking,
                // because W is already released.
                body.Move(Vector3.down);
                EngineLoop.Run(1);
                Assert.Equal("IdleState", StateOf(fps));
            }

            [Fact]
            public void PositionUpdaterSwingsItsOffsetAroundTheTurningPivot()
            {
                var pivot = new GameObject("Pivot");
                pivot.transform.position = new Vector3(1f, 0f, 1f);
                var follower = new GameObject("Follower").AddComponent<PositionUpdater>();
                follower.pivotPoint = pivot;
                follower.transform.position = new Vector3(1f, 1f, 3f);
                follower.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
                EngineLoop.Run(1);

                pivot.transform.position = new Vector3(5f, 0f, 5f);
                pivot.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                EngineLoop.Run(1);

                // A 90° yaw turns the offset (0, 1, 2) into (2, 1, 0), and adding the new pivot
                // (5, 0, 5) gives (7, 1, 5). The follower's own rotation stays at 30°.
                Assert.True(Vector3.Distance(new Vector3(7f, 1f, 5f), follower.transform.position) < 1e-4f);
                Assert.Equal(30f, follower.transform.eulerAngles.y, 3);

                // A pivot that starts turned and then turns about another axis swings the offset about that axis.
                var turned = new GameObject("Turned");
                turned.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
                var second = new GameObject("Second").AddComponent<PositionUpdater>();
                second.pivotPoint = turned;
                second.transform.position = new Vector3(0f, 0f, 2f);
                EngineLoop.Run(1);
                turned.transform.rotation = Quaternion.Euler(90f, 0f, 0f) * turned.transform.rotation;
                EngineLoop.Run(1);

                // Only the change in rotation, 90° about x, is applied. It turns the offset (0, 0,
                // 2) into (0, -2, 0), whatever the pivot's starting yaw.
                Assert.True(Vector3.Distance(new Vector3(0f, -2f, 0f), second.transform.position) < 1e-4f);
            }

            [Fact]
            public void PhoneNumberValidatorFormatsTenDigitsAndRefusesTheRest()
            {
                var validator = ScriptableObject.CreateInstance<TMP_PhoneNumberValidator>();
                string text = "";
                int pos = 0;

                // Each digit is accepted and echoed back. Punctuation is inserted around the
                // groups, so ten digits give the 14-character "(123) 456-7890" with the caret at
                // the end.
                foreach (char digit in "1234567890") Assert.Equal(digit, validator.Validate(ref text, ref pos, digit));
                Assert.Equal("(123) 456-7890", text);
                Assert.Equal(14, pos);

                // A letter is refused with the null character, and an eleventh digit leaves the
                // full number unchanged.
                Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'a'));
                validator.Validate(ref text, ref pos, '5');
                Assert.Equal("(123) 456-7890", text);
            }
        }
    }
}
