/*
 * Scene tests for selling owned cars at sale areas, haggling with walking buyers, buying at the
 * dealership, revealing covered cars, moving doors, and saving and loading cars. Every test loads
 * the game and advances simulated time through EngineLoop. Private fields are reached through
 * Field and Set, so the tests can press buttons and fill inputs as the UI would. The selling tests
 * share one setup path: ListCarZero loads, shortens the buyer wait, parks Car0 in area 0 and lists
 * it. WaitForBuyer and the chat helpers then drive a haggle. Several tests seed Random so buyer
 * behaviour repeats, and most end by asserting that EngineLoop recorded no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Managers;
using ScriptableObjects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;

namespace Game.Tests
{
    public class VehiclesTests : SceneTest
    {
        /// <summary>
        /// Not cached: each access asks SaveManager again, so tests that reload the game read
        /// whatever GameData it holds after the reload.
        /// </summary>
        static GameData Data => SaveManager.Instance.GetGameData();

        /// <summary>
        /// First throws when no active CarIdentifier carries an item of this name, so a missing,
        /// sold or hidden car fails the test at that point.
        /// </summary>
        static GameObject OwnedCar(string name) =>
            Object.FindObjectsOfType<CarIdentifier>().First(x => x.itemData.name == name).gameObject;

        /// <summary>
        /// Areas are matched by their Id; like OwnedCar, this throws when none matches.
        /// </summary>
        static CarSaleAreaController Area(int id) => Object.FindObjectsOfType<CarSaleAreaController>().First(x => x.Id == id);

        /// <summary>
        /// Returns the area's private sign reference even while the sign's GameObject is inactive,
        /// which the first test relies on to assert it starts hidden.
        /// </summary>
        static CarSaleSignController Sign(CarSaleAreaController area) => Field<CarSaleSignController>(area, "sign");

        /// <summary>
        /// Invoking onClick calls the listeners directly, bypassing the button's interactable state
        /// and any raycast.
        /// </summary>
        static void Press(Component target, string buttonField) => Field<Button>(target, buttonField).onClick.Invoke();

        /// <summary>
        /// FindObjectsOfType skips inactive objects by default, so destroyed or disabled buyers
        /// drop out of this array.
        /// </summary>
        static CarSaleNpcController[] Buyers => Object.FindObjectsOfType<CarSaleNpcController>();

        /// <summary>
        /// A buyer counts as waiting once his InteractInfo component is enabled; WaitForBuyer and
        /// the three-buyer tests poll this.
        /// </summary>
        static bool Waiting(CarSaleNpcController buyer) => Field<InteractInfo>(buyer, "interactInfo").enabled;

        /// <summary>Drives the car into the area's trigger, sideways as the frame wants it, and lets the sign drop.</summary>
        static void Park(GameObject car, CarSaleAreaController area)
        {
            // Teleports rather than drives: the whole pose is replaced, at the area's pivot and
            // turned 90 degrees about y, whatever the car's previous heading.
            car.transform.SetPositionAndRotation(area.transform.position, Quaternion.Euler(0f, 90f, 0f));
            // One simulated second lets physics register the car in the trigger and lets the sign
            // finish moving before callers read IsBusy or open the sign.
            EngineLoop.RunSeconds(1f);
        }

        /// <summary>Opens the sign, types the price and lists; the last car's warning is accepted.</summary>
        static void List(CarSaleAreaController area, string price)
        {
            var sign = Sign(area);
            sign.EditSign();
            Field<InputField>(sign, "signText").text = price;
            // With a single owned car the first press only raises warningUi (see the first test);
            // the branch below accepts it so that callers get a listed car in both cases.
            Press(sign, "onSaleButton");
            if (Field<GameObject>(sign, "warningUi").activeSelf)
                Field<GameObject>(sign, "warningUi").transform.Find("AcceptButton").GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>The buyers' base wait, shortened so that a test need not wait the scene's 10 to 20 seconds.</summary>
        static void BuyerWait(float seconds) => Find<CarSaleManager>().Set("minNpcSpawnTime", seconds).Set("maxNpcSpawnTime", seconds);

        /// <summary>
        /// Shared setup for the selling tests. buyerWait defaults to 1 s; the three-buyer helper
        /// passes 0.3 s and the wait-scaling test 4 s. The wait is set before the first frames are
        /// stepped.
        /// </summary>
        static void ListCarZero(string price, float buyerWait = 1f)
        {
            LoadGame();
            BuyerWait(buyerWait);
            // Two frames let the scene start up before OwnedCar and Area search it for the car and
            // the sale area.
            EngineLoop.Run(2);
            Park(OwnedCar("Car0"), Area(0));
            List(Area(0), price);
        }

        static CarSaleNpcController WaitForBuyer()
        {
            // RunUntil returns false after 120 simulated seconds, and the assert turns that into a
            // failure instead of a later null buyer.
            Assert.True(EngineLoop.RunUntil(() => Buyers.Any(Waiting), 120f));
            // When several buyers wait, the first in FindObjectsOfType order is taken; Unity does
            // not define that order.
            return Buyers.First(Waiting);
        }

        /// <summary>
        /// Passing true finds the message page while inactive and includes inactive Text children,
        /// so lines from a closed chat are still read.
        /// </summary>
        static List<string> ChatLines() => Object.FindObjectOfType<CarSaleMessagePageController>(true).transform.Find("Messages")
            .GetComponentsInChildren<Text>(true).Select(x => x.text).ToList();

        /// <summary>The buyer's offer in his last line ("... $1280").</summary>
        static float LastOffer() => float.Parse(Regex.Matches(string.Join("\n", ChatLines()), @"\$(\d+(\.\d+)?)").Last().Groups[1].Value);

        /// <summary>
        /// Types the counter-offer into the chat and clicks OfferButton under HaggleButtons, with
        /// no frame stepped in between.
        /// </summary>
        static void Offer(float offer)
        {
            var chat = Object.FindObjectOfType<CarSaleMessagePageController>(true);
            // float.ToString and float.Parse in LastOffer both use the current culture, so a value
            // written here reads back the same way.
            Field<TMP_InputField>(chat, "offerInput").text = offer.ToString();
            chat.transform.Find("HaggleButtons/OfferButton").GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Takes the buyer's current offer as it stands instead of countering.
        /// </summary>
        static void AcceptBuyersOffer() =>
            Object.FindObjectOfType<CarSaleMessagePageController>(true).transform.Find("HaggleButtons/AcceptButton").GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void ParkingTheLastCarDropsTheSignListsItAfterTheWarningAndUnlistsIt()
        {
            LoadGame();
            EngineLoop.Run(2);
            var car = OwnedCar("Car0");
            var area = Area(0);
            var sign = Sign(area);
            Assert.False(sign.gameObject.activeSelf);

            Park(car, area);
            Assert.True(area.IsBusy);
            Assert.True(sign.gameObject.activeSelf);
            // Parking marks the area busy and drops the sign to ground level, checked to three
            // decimal places.
            Assert.Equal(0f, sign.transform.position.y, 3);

            sign.EditSign();
            Field<InputField>(sign, "nameText").text = "Red Rocket";
            Field<InputField>(sign, "descriptionText").text = "Runs fine.";
            Field<InputField>(sign, "signText").text = "1200";
            Press(sign, "onSaleButton");
            var item = car.GetComponent<CarIdentifier>().itemData;
            // With Car0 as the only owned car, the first press only raises the warning; the item
            // is not yet for sale.
            Assert.True(Field<GameObject>(sign, "warningUi").activeSelf);
            Assert.NotEqual(ItemState.FOR_SALE, item.state);

            // Accepting the warning commits the listing. Title, description and price move onto
            // the same Item object held in GameData.cars[0], driving is disabled, and the sign
            // shows the price with a dollar sign.
            Field<GameObject>(sign, "warningUi").transform.Find("AcceptButton").GetComponent<Button>().onClick.Invoke();
            Assert.Same(Data.cars[0], item);
            Assert.Equal(ItemState.FOR_SALE, item.state);
            Assert.Equal(1200f, item.price);
            Assert.Equal("Red Rocket", item.title);
            Assert.Equal("Runs fine.", item.description);
            Assert.False(car.GetComponent<car>().enabled);
            Assert.Equal("$1200", Field<InputField>(sign, "signText").text);

            // After a short wait the sign is reopened, and removing the car from sale is expected
            // to restore USED and re-enable the car component.
            EngineLoop.RunSeconds(0.3f);
            sign.EditSign();
            Press(sign, "removeFromSaleButton");
            Assert.Equal(ItemState.USED, item.state);
            Assert.True(car.GetComponent<car>().enabled);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void WithASecondCarTheFirstIsListedWithoutTheWarning()
        {
            LoadGame();
            // Marking Car1 as purchased and placing it away from area 0 gives the player a second
            // car. The test expects that car to suppress the last-car warning.
            Data.cars[1].isPurchased = true;
            Data.cars[1].pos = new Vector3(250f, 0f, -24f);
            EngineLoop.Run(2);
            var area = Area(0);
            Park(OwnedCar("Car0"), area);

            var sign = Sign(area);
            sign.EditSign();
            Press(sign, "onSaleButton");

            Assert.False(Field<GameObject>(sign, "warningUi").activeSelf);
            Assert.Equal(ItemState.FOR_SALE, Data.cars[0].state);
            // No price was typed, so the listing takes 800, the price this test expects for Car0
            // when the sign is left as it is.
            Assert.Equal(800f, Data.cars[0].price);
        }

        [Fact]
        public void ABuyerWalksToTheListedCarAndAcceptingHisOfferSellsIt()
        {
            // Seed 11 fixes the random draws this sale scenario depends on.
            Random.InitState(11);
            ListCarZero("800");
            var car = OwnedCar("Car0");
            float money = Data.money;

            var buyer = WaitForBuyer();
            // The buyer who waits stands within 4 units of the area's pivot.
            Assert.True(Vector3.Distance(buyer.transform.position, Area(0).transform.position) < 4f);
            // Haggle opens the chat directly, instead of walking the player up to the buyer.
            buyer.Haggle();
            Assert.True(Object.FindObjectOfType<CarSaleMessagePageController>(true).gameObject.activeInHierarchy);
            AcceptBuyersOffer();
            // Half a second lets the sale's aftermath play out before the asserts: the car is
            // removed, the buyer leaves and the area is cleared.
            EngineLoop.RunSeconds(0.5f);

            // Selling at the listed 800 pays exactly 800, un-purchases Car0 and leaves zero cars.
            // It also hides the car, the sign and the area's private area object, and no buyer
            // remains.
            Assert.Equal(money + 800f, Data.money);
            Assert.False(Data.cars[0].isPurchased);
            Assert.Equal(0, VehicleManager.Instance.GetCarCount());
            Assert.False(car.activeSelf);
            Assert.Empty(Buyers);
            Assert.False(Sign(Area(0)).gameObject.activeSelf);
            Assert.False(Field<GameObject>(Area(0), "area").activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ABuyerWhoLosesPatienceWalksAwayAndTheCarStaysListed()
        {
            Random.InitState(5);
            ListCarZero("1600");
            float money = Data.money;
            var buyer = WaitForBuyer();
            buyer.Haggle();

            // Countering at the full ask of 1600 draws a refusal line beginning with Forget it or
            // Sorry.
            Offer(1600f);
            Assert.Contains(ChatLines(), x => x.StartsWith("Forget it") || x.StartsWith("Sorry"));
            // The haggle canvas is captured before the chat closes, so the next assert can check
            // that a second Haggle does not reopen it.
            var chat = Field<GameObject>(Find<CarSaleTradeManager>(), "haggleCanvas");
            Object.FindObjectOfType<CarSaleMessagePageController>(true).transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            buyer.Haggle();
            Assert.False(chat.activeSelf);
            // !buyer uses Unity's overloaded null check, which is true once the buyer object is
            // destroyed; he has 30 s to leave.
            Assert.True(EngineLoop.RunUntil(() => !buyer, 30f));

            // The car stays purchased and FOR_SALE, and no money changed hands.
            Assert.Equal(money, Data.money);
            Assert.True(Data.cars[0].isPurchased);
            Assert.Equal(ItemState.FOR_SALE, Data.cars[0].state);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AtThreeTimesTheBasePriceTheFirstBuyerWaitsThreeTimesTheBaseWait()
        {
            // The ask of 2400 is three times Car0's 800, with a 4 s base wait. No buyer is present
            // 11.5 s after listing and one is present at 12.5 s, bracketing 3 × 4 = 12 s.
            ListCarZero("2400", 4f);
            EngineLoop.RunSeconds(11.5f);
            Assert.Empty(Buyers);
            EngineLoop.RunSeconds(1f);
            Assert.Single(Buyers);
        }

        [Theory]
        [InlineData(100f, true)]
        [InlineData(0f, false)]
        public void AnOfferBetweenTheBuyersStepsIsLeftToChance(float chance, bool sold)
        {
            Random.InitState(3);
            ListCarZero("1600");
            // All three tiers share one chance, so whichever tier the counter reaches, the buyer
            // always buys at 100 and never at 0.
            Find<CarCustomerController>().Set("possibilities", new List<float> { chance, chance, chance });
            float money = Data.money;
            var buyer = WaitForBuyer();
            buyer.Haggle();
            // counter is the buyer's opening offer read from the chat.
            float counter = LastOffer();

            // 100 above his offer lies past his next step, which the refusal branch below shows is
            // 80. Per the test name it is still short of insulting him, so the outcome rests on
            // the chance.
            Offer(counter + 100f);
            EngineLoop.RunSeconds(0.5f);

            Assert.Equal(sold ? money + counter + 100f : money, Data.money);
            Assert.Equal(!sold, Data.cars[0].isPurchased);
            // A buyer who bought is destroyed, so !buyer is true; a buyer who refused is still
            // present.
            Assert.Equal(sold, !buyer);
            // On a refusal he raises by one step, e.g. an opening of 1200 becomes 1280.
            if (!sold) Assert.Equal(counter + 80f, LastOffer());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AnOfferWithinTheBuyersNextStepSellsAtThatOffer()
        {
            Random.InitState(8);
            ListCarZero("1600");
            float money = Data.money;
            WaitForBuyer().Haggle();
            float counter = LastOffer();

            // 50 above his offer lies within his next step of 80, so the sale completes at that
            // counter with no frame stepped before the money check.
            Offer(counter + 50f);

            Assert.Equal(money + counter + 50f, Data.money);
            Assert.False(Data.cars[0].isPurchased);
        }

        [Fact]
        public void ABuyerOutOfRoundsWalksAwayInsteadOfPayingAnyPrice()
        {
            Random.InitState(5);
            ListCarZero("1000");
            Find<CarCustomerController>().Set("possibilities", new List<float> { 100f, 100f, 100f });
            float money = Data.money;
            WaitForBuyer().Haggle();
            // The haggle buttons hide once the buyer walks off, which ends the loop; six tries
            // only caps it.
            var buttons = Object.FindObjectOfType<CarSaleMessagePageController>(true).transform.Find("HaggleButtons").gameObject;
            // 970 is above the buyer's top step, so each counter only spends a round.
            for (int i = 0; i < 6 && buttons.activeSelf; i++) Offer(970f);

            // Even with every chance at 100, no round ends in a sale: money and ownership are
            // unchanged.
            Assert.False(buttons.activeSelf);
            Assert.Equal(money, Data.money);
            Assert.True(Data.cars[0].isPurchased);
        }

        /// <summary>
        /// The area's private list of standing points; the three-buyer tests use only its first
        /// entry.
        /// </summary>
        static Transform FirstPoint => Field<List<Transform>>(Area(0), "npcPoints")[0];

        /// <summary>
        /// Buyers stand one unit above their point, so the position is compared with point plus up,
        /// within 0.1.
        /// </summary>
        static bool AtFirstPoint(CarSaleNpcController buyer) => Vector3.Distance(buyer.transform.position, FirstPoint.position + Vector3.up) < 0.1f;

        /// <summary>Three buyers wait at the three points; the one at the first point is asked too much and walks off.</summary>
        static CarSaleNpcController ThreeBuyersThenTheFirstLeaves()
        {
            Random.InitState(2);
            // A 0.3 s base wait fills all three points quickly.
            ListCarZero("1600", 0.3f);
            Assert.True(EngineLoop.RunUntil(() => Buyers.Count(Waiting) == 3, 60f));

            var first = Buyers.First(AtFirstPoint);
            first.Haggle();
            // Countering at the full ask makes him refuse; closing the chat then lets him walk
            // off.
            Offer(1600f);
            Object.FindObjectOfType<CarSaleMessagePageController>(true).transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            // After 1.5 s he has left the first point. He is returned so that the hit test can run
            // a car into him.
            EngineLoop.RunSeconds(1.5f);
            Assert.False(AtFirstPoint(first));
            return first;
        }

        [Fact]
        public void ANewBuyerTakesThePointALeavingBuyerFreed()
        {
            ThreeBuyersThenTheFirstLeaves();

            // The freed point is taken again: three buyers wait and one of them stands on the
            // first point.
            Assert.True(EngineLoop.RunUntil(() => Buyers.Count(Waiting) == 3, 60f));
            Assert.Contains(Buyers, x => Waiting(x) && AtFirstPoint(x));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ABuyerHitByACarAfterLeavingCountsOnce()
        {
            var first = ThreeBuyersThenTheFirstLeaves();
            EngineLoop.RunSeconds(2.5f);
            // The second prefab in VehicleManager's private carPrefabs list is spawned on the
            // leaving buyer and driven at speed 20, so that it hits him.
            var fastCar = Object.Instantiate(Field<List<GameObject>>(VehicleManager.Instance, "carPrefabs")[1], first.transform.position, Quaternion.identity);
            fastCar.GetComponent<car>().Speed = 20f;
            EngineLoop.Run(2);
            // Two frames after the hit, his collider is already off.
            Assert.False(first.GetComponent<Collider>().enabled);
            // The car is deactivated so that it hits nothing else.
            fastCar.SetActive(false);

            // Fifteen seconds later exactly three buyers wait, the count the test name ties to the
            // hit being counted once.
            EngineLoop.RunSeconds(15f);
            Assert.Equal(3, Buyers.Count(Waiting));
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SellingACarFromAUnitDropsItsOwnRecordAndKeepsTheDealershipCarOfItsModel()
        {
            Random.InitState(11);
            LoadGame();
            BuyerWait(1f);
            // Car1 in GameData.cars is owned as well, so after the sale a dealership Car1 remains.
            Data.cars[1].isPurchased = true;
            Data.cars[1].pos = new Vector3(250f, 0f, -24f);
            EngineLoop.Run(2);
            // As StorageController.OpenStorage brings a won unit's car in, uncovered.
            var car = Object.Instantiate(Example.DataAssets.Load<StorableObjectHolder>("StorableObjectHolder").GetCars()[0]);
            // Init runs while the StorableObject is still attached; that component is destroyed
            // only afterwards.
            car.GetComponent<CarIdentifier>().Init();
            Object.Destroy(car.GetComponent<StorableObject>());
            // A separate ownedVehicles record also named Car1, apart from GameData.cars[1], which
            // is what the sale is expected to drop.
            Data.ownedVehicles.Add(new Item { name = "Car1", isPurchased = true });
            Data.vehicleWasOwned = true;
            VehicleManager.Instance.AddCarToOwnedVehicles(car);
            car.GetComponentInChildren<CarMystBlankedController>().ShowCar();

            Park(car, Area(0));
            List(Area(0), "1500");
            WaitForBuyer().Haggle();
            AcceptBuyersOffer();
            EngineLoop.RunSeconds(0.5f);

            // car == null uses Unity's destroyed-object equality, so it holds once the sold car is
            // destroyed.
            Assert.True(car == null);
            // Only the unit's record goes: ownedVehicles empties, while the dealership Car1 stays
            // purchased and active.
            Assert.Empty(Data.ownedVehicles);
            Assert.True(Data.cars[1].isPurchased);
            Assert.True(OwnedCar("Car1").activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ACarBoughtAtTheDealershipJoinsTheOwnedCars()
        {
            LoadGame();
            EngineLoop.Run(2);
            // Starting at 5000 and ending at 3400 means Car1 costs 1600.
            Data.money = 5000f;
            var galleryCar = Object.FindObjectsOfType<AutoGalleryCar>(true).First(x => x.data.itemData.name == "Car1");

            galleryCar.Trade();

            Assert.Equal(3400f, Data.money);
            Assert.True(Data.cars[1].isPurchased);
            Assert.Equal(2, VehicleManager.Instance.GetCarCount());
            var car = OwnedCar("Car1");
            // The spawned car carries the same Item as GameData.cars[1] and appears where the
            // gallery car stood, and the gallery car is hidden.
            Assert.Same(Data.cars[1], car.GetComponent<CarIdentifier>().itemData);
            Assert.Equal(galleryCar.transform.position, car.transform.position);
            Assert.False(galleryCar.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheDealershipSellsNothingToAPlayerShortOfMoney()
        {
            LoadGame();
            EngineLoop.Run(2);
            // 1000 is not enough for Car2: money, ownership and the gallery car all stay
            // unchanged, and the notification says so.
            Data.money = 1000f;
            var galleryCar = Object.FindObjectsOfType<AutoGalleryCar>(true).First(x => x.data.itemData.name == "Car2");

            galleryCar.Trade();

            Assert.Equal(1000f, Data.money);
            Assert.False(Data.cars[2].isPurchased);
            Assert.True(galleryCar.gameObject.activeSelf);
            Assert.Equal("Not enough money.", Field<Text>(NotificationController.instance, "notificationText").text);
        }

        [Fact]
        public void ACoveredCarFoundInAUnitIsRevealedWithItsMapIcon()
        {
            LoadGame();
            EngineLoop.Run(2);
            // As StorageController brings a real car into a unit.
            var car = Object.Instantiate(Example.DataAssets.Load<StorableObjectHolder>("StorableObjectHolder").GetCars()[0]);
            // The map icon is closed first, so the later assert shows that ShowCar turns it back
            // on.
            car.GetComponent<VehicleUseController>().CloseMapIcon();
            car.GetComponent<CarIdentifier>().Init();
            // While covered, after 1.2 s, the car's BoxCollider is off.
            EngineLoop.RunSeconds(1.2f);
            var cover = car.GetComponentInChildren<CarMystBlankedController>();
            Assert.False(car.GetComponent<BoxCollider>().enabled);

            cover.ShowCar();

            Assert.False(cover.gameObject.activeSelf);
            Assert.True(car.GetComponent<BoxCollider>().enabled);
            Assert.True(Field<GameObject>(car.GetComponent<VehicleUseController>(), "mapIcon").activeSelf);
            var identifier = car.GetComponent<CarIdentifier>();
            // Changing the identifier's price leaves carData.itemData at 0, so the identifier
            // holds its own Item, separate from the data asset's.
            identifier.itemData.price = 999f;
            Assert.Equal(0f, identifier.carData.itemData.price);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData("DoorLeft", 0f, 90f, 0f)]
        [InlineData("DoorRight", 0f, -90f, 0f)]
        [InlineData("Trunk", -90f, 0f, 0f)]
        public void ACarDoorOpensAndShuts(string name, float x, float y, float z)
        {
            LoadGame();
            EngineLoop.Run(2);
            var door = OwnedCar("Car0").transform.Find(name).GetComponent<CarDoor>();

            // Open toggles: the first call swings the part to the angle given for it, the second
            // swings it back to identity. Each swing is given 1.6 s and checked within half a
            // degree.
            door.Open();
            EngineLoop.RunSeconds(1.6f);
            Assert.True(Quaternion.Angle(Quaternion.Euler(x, y, z), door.transform.localRotation) < 0.5f);

            door.Open();
            EngineLoop.RunSeconds(1.6f);
            Assert.True(Quaternion.Angle(Quaternion.identity, door.transform.localRotation) < 0.5f);
        }

        [Fact]
        public void OwnedCarsComeBackWhereTheyWereSaved()
        {
            LoadGame();
            EngineLoop.Run(2);
            OwnedCar("Car0").transform.SetPositionAndRotation(new Vector3(100f, 0f, 50f), Quaternion.Euler(0f, 45f, 0f));
            // The new pose is written into the save data before the reload.
            SaveManager.Instance.SavePosAndRotOfItems();

            // DataAssets is cleared before the second LoadGame, as the on-sale save test does too.
            Example.DataAssets.Clear();
            LoadGame();
            EngineLoop.Run(2);

            var car = OwnedCar("Car0");
            Assert.Equal(new Vector3(100f, 0f, 50f), car.transform.position);
            Assert.Equal(45f, car.transform.eulerAngles.y, 2);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ACarSavedOnSaleComesBackOnSale()
        {
            // Listed at 1200, saved, then reloaded. The area holds the same car and is busy,
            // driving stays disabled, and the item is FOR_SALE at 1200 with onSaleText shown.
            ListCarZero("1200");
            SaveManager.Instance.SavePosAndRotOfItems();

            Example.DataAssets.Clear();
            LoadGame();
            BuyerWait(1f);
            EngineLoop.Run(2);

            var car = OwnedCar("Car0");
            var area = Area(0);
            Assert.Same(car, area._car);
            Assert.True(area.IsBusy);
            Assert.False(car.GetComponent<car>().enabled);
            Assert.Equal(ItemState.FOR_SALE, Data.cars[0].state);
            Assert.Equal(1200f, Data.cars[0].price);
            Assert.True(Field<GameObject>(Sign(area), "onSaleText").activeSelf);
            // A buyer still arrives for the restored listing.
            WaitForBuyer();
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
