/*
 * Scene tests for the computer web shop: listing stored items, editing listings, buyer arrival
 * times, auto-sell, and the haggle chat's accept, raise, insult and walk-away rules. Tests add
 * Items straight into GameData.items through AddItem, and some back them with a StorableObject in
 * personal storage. They then open the site through the main canvas and drive rows, the edit page
 * and the chat through private fields. Buyer timing is measured on EngineLoop's simulated clock.
 * Haggles are repeatable because Random is seeded from SeedForRounds and the buyer's possibilities
 * list is overwritten.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using Managers;
using ScriptableObjects;
using Storage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;

namespace Game.Tests
{
    public class WebShopTests : SceneTest
    {
        static GameData Data => SaveManager.Instance.GetGameData();

        /// <summary>
        /// The exact lines the buyer may say when insulted and when walking away; LastCustomerLine
        /// is compared against these.
        /// </summary>
        static readonly string[] HateLines = { "That's way too expensive!", "Are you kidding me? No way." };
        static readonly string[] RefuseLines = { "Forget it, I'm not buying.", "Sorry, this isn't working for me. Goodbye." };

        /// <summary>
        /// Every item is a scanned Decoration named Lamp, with price 0 and Common rarity unless
        /// given. It is added to GameData.items with no world object.
        /// </summary>
        static Item AddItem(int id, float basePrice, SituationType condition, ItemState state, float price = 0f, Rarity rarity = Rarity.Common)
        {
            var item = new Item { id = id, name = "Lamp", itemType = ItemType.Decoration, situationType = condition, rarity = rarity,
                basePrice = basePrice, price = price, state = state, isScanned = true };
            Data.items.Add(item);
            return item;
        }

        /// <summary>The item's object in the player's storage, made through StorableObject.Init.</summary>
        static StorableObject AddWorldObject(Item item)
        {
            var data = ScriptableObject.CreateInstance<StorableObjectData>();
            // The data asset's itemData copies only the name and base price from the item.
            data.itemData = new Item { name = item.name, basePrice = item.basePrice };
            var go = new GameObject(item.name, typeof(BoxCollider), typeof(Rigidbody), typeof(MeshRenderer));
            // Placed far from the scene, at 5000 on each axis.
            go.transform.position = new Vector3(5000f, 5000f, 5000f);
            // Set fills the private storableObjectData and boundsMeshRenderer fields before
            // Init(item) is called.
            var storable = go.AddComponent<StorableObject>().Set("storableObjectData", data).Set("boundsMeshRenderer", go.GetComponent<MeshRenderer>());
            storable.Init(item);
            // Registered with personal storage; the edit test checks Grab on this object while the
            // item is listed and after it is taken off.
            PersonalStorage.Instance.AddObject(storable);
            return storable;
        }

        static WebSiteController OpenWebSite()
        {
            // Opens the computer and clicks ItemsButton, then steps one frame before the caller
            // reads the rows.
            MainCanvasManager.Instance.OpemComputer();
            var site = Find<WebSiteController>();
            site.transform.Find("ItemsButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.Run(1);
            return site;
        }

        /// <summary>
        /// Inactive rows are included, so a hidden row still counts in Rows().Length.
        /// </summary>
        static ItemRowControlller[] Rows() => Field<Transform>(Find<ItemPageController>(), "itemParent").GetComponentsInChildren<ItemRowControlller>(true);

        static string Notice => Field<Text>(NotificationController.instance, "notificationText").text;

        /// <summary>The website's chat (the car chat is a MessagePageController too).</summary>
        static MessagePageController Chat => Field<MessagePageController>(Find<WebSiteController>(), "messagePageController");

        static Button ChatButton(string name) => Field<GameObject>(Chat, "haggleButtons").transform.Find(name).GetComponent<Button>();

        static void Counter(float price)
        {
            Field<TMP_InputField>(Chat, "offerInput").text = price.ToString();
            ChatButton("OfferButton").onClick.Invoke();
        }

        static string LastCustomerLine()
        {
            // Customer lines are children of parentOfMassageBoxes whose name starts with
            // CustomerMessageBox. The text is in the first child of the last such box.
            var messages = Field<Transform>(Field<DialogueController>(Chat, "dialogueController"), "parentOfMassageBoxes");
            return Enumerable.Range(0, messages.childCount).Select(messages.GetChild)
                .Last(m => m.name.StartsWith("CustomerMessageBox")).GetChild(0).GetComponent<Text>().text;
        }

        /// <summary>The buyer's offer in his last line, "... $1302".</summary>
        static float LastOffer()
        {
            string line = LastCustomerLine();
            // Reads everything after the first dollar sign up to the first '<', e.g. "...
            // $1302<...>" gives 1302. Without '<' it reads to the end, and without '$' IndexOf
            // gives -1, so the whole line is parsed.
            return float.Parse(line.Substring(line.IndexOf('$') + 1).Split('<')[0]);
        }

        /// <summary>A seed whose first draw gives the buyer this many haggle rounds.</summary>
        static int SeedForRounds(int rounds)
        {
            // Tries seeds 0, 1, 2 and so on. Random.Range(2, 5) excludes 5, so rounds must be 2, 3
            // or 4 for the loop to end. The search consumes a draw, so callers seed again with the
            // returned value.
            for (int seed = 0; ; seed++)
            {
                Random.InitState(seed);
                if (Random.Range(2, 5) == rounds) return seed;
            }
        }

        [Fact]
        public void ItemPageListsTheItemsAtHomeAndRefreshesWhileOpen()
        {
            LoadGame();
            EngineLoop.Run(1);
            AddItem(1, 1000f, SituationType.Good, ItemState.InStorage);
            // Stored with price 420 shows as on sale at $420; InStorage rows show In Storage as
            // their price text.
            AddItem(2, 500f, SituationType.Broken, ItemState.Stored, 420f).title = "Old radio";
            // Item 3, with a base price of 2, gets no row: only two rows appear.
            AddItem(3, 2f, SituationType.Normal, ItemState.InStorage);

            OpenWebSite();
            var rows = Rows();
            Assert.Equal(2, rows.Length);
            Assert.Equal(new[] { "Lamp", "Decoration", "Good", "In Storage" },
                new[] { "titleText", "typeText", "situationText", "priceText" }.Select(f => Field<Text>(rows[0], f).text));
            Assert.False(Field<GameObject>(rows[0], "onSaleText").activeSelf);
            Assert.Equal("Old radio", Field<Text>(rows[1], "titleText").text);
            Assert.Equal("$420", Field<Text>(rows[1], "priceText").text);
            Assert.True(Field<GameObject>(rows[1], "onSaleText").activeSelf);

            AddItem(4, 300f, SituationType.Perfect, ItemState.InStorage);
            // Within 2.6 s the open page picks up item 4 without being reopened.
            EngineLoop.RunSeconds(2.6f);
            Assert.Equal(3, Rows().Length);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void EditingAListingPutsItOnSaleAndTakesItOff()
        {
            LoadGame();
            EngineLoop.Run(1); // within the first 2 s, before the listed items are scheduled
            // With tradeSkills[7] on, the edit page is expected to show the price meter.
            Data.tradeSkills[7] = true;
            var item = AddItem(1, 1000f, SituationType.Good, ItemState.InStorage);
            var world = AddWorldObject(item);
            OpenWebSite();

            Rows()[0].Edit();
            var edit = Find<EditePageController>();
            Assert.True(edit.gameObject.activeSelf);
            // Good condition at base 1000 suggests 800, the fair price also checked in
            // FairPriceFollowsTheCondition.
            Assert.Equal("800", Field<TMP_InputField>(edit, "price").text);
            Assert.True(Field<GameObject>(edit, "priceMeter").activeSelf);
            Field<TMP_InputField>(edit, "titleText").text = "Desk lamp";
            Field<TMP_InputField>(edit, "description").text = "Barely used.";
            Field<TMP_InputField>(edit, "price").text = "1000";
            EngineLoop.RunSeconds(0.3f);
            // A price of 1000 sets the slider to 0.375 within 0.3 s.
            Assert.Equal(0.375f, Field<Slider>(edit, "priceSlider").value, 3);

            Field<Button>(edit, "saleButton").onClick.Invoke();
            EngineLoop.Run(1);
            Assert.Equal((ItemState.Stored, "Desk lamp", "Barely used.", 1000f), (item.state, item.title, item.description, item.price));
            // While listed, the world object cannot be grabbed; taking it off sale makes it
            // grabbable again.
            Assert.False(world.Grab(false));
            Assert.Equal("$1000", Field<Text>(Rows()[0], "priceText").text);

            Rows()[0].Edit();
            Field<Button>(edit, "inStorageButton").onClick.Invoke();
            Assert.Equal(ItemState.InStorage, item.state);
            Assert.True(world.Grab(false));
            // 21 s without the buyer notice shows that the cancelled listing draws no buyer.
            EngineLoop.RunSeconds(21f);
            Assert.NotEqual("A customer is interested in your item!", Notice);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void LettersTypedInThePriceAndTheCounterOfferAreRefused()
        {
            LoadGame();
            EngineLoop.RunSeconds(2.1f);
            Data.tradeSkills[7] = true;
            var item = AddItem(1, 1000f, SituationType.Good, ItemState.Stored, 1500f);
            OpenWebSite();
            Rows()[0].Edit();
            var edit = Find<EditePageController>();
            var price = Field<TMP_InputField>(edit, "price");
            price.text = "";
            // Type enters the characters one by one; the letter is dropped, so the price saves as
            // 12.
            price.Type("12x");
            Field<Button>(edit, "saleButton").onClick.Invoke();
            Assert.Equal(12f, item.price);

            Assert.True(EngineLoop.RunUntil(() => Field<GameObject>(Rows()[0], "customerButton").activeSelf, 30f));
            Field<GameObject>(Rows()[0], "customerButton").GetComponent<Button>().onClick.Invoke();
            // Letters typed into the counter field are refused, leaving it empty after the offer
            // press.
            Field<TMP_InputField>(Chat, "offerInput").Type("abc");
            ChatButton("OfferButton").onClick.Invoke();
            Assert.Equal("", Field<TMP_InputField>(Chat, "offerInput").text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void SavingAListingWhoseItemIsGoneEditsNoOtherItem()
        {
            LoadGame();
            EngineLoop.RunSeconds(2.1f);
            var other = AddItem(1, 400f, SituationType.Bad, ItemState.InStorage);
            var sold = AddItem(2, 1000f, SituationType.Good, ItemState.InStorage);
            OpenWebSite();
            Rows()[1].Edit();
            // The item is removed from the save data while its edit page is open.
            SaveManager.Instance.RemoveObject(sold);

            var edit = Find<EditePageController>();
            Field<TMP_InputField>(edit, "titleText").text = "Desk lamp";
            Field<Button>(edit, "saleButton").onClick.Invoke();

            // Saving then leaves item 1 untouched, still InStorage with no title and price 0, and
            // the item page stays open.
            Assert.Equal((ItemState.InStorage, (string)null, 0f), (other.state, other.title, other.price));
            Assert.True(Find<ItemPageController>().gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void BuyerArrivesForAnItemOnSaleAndTheRowShowsHim()
        {
            LoadGame();
            EngineLoop.Run(1);
            // Listed at 1000 on a Good item with base 1000, whose fair price is 800.
            AddItem(1, 1000f, SituationType.Good, ItemState.Stored, 1000f);
            OpenWebSite();
            Assert.False(Field<GameObject>(Rows()[0], "customerButton").activeSelf);

            // The notice appears within 25 s; the row's customer button is checked only after a
            // further 2.1 s.
            Assert.True(EngineLoop.RunUntil(() => Notice == "A customer is interested in your item!", 25f));
            EngineLoop.RunSeconds(2.1f);
            Assert.True(Field<GameObject>(Rows()[0], "customerButton").activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void HaggleFromTheRowSellsTheItemForTheCounteroffer()
        {
            LoadGame();
            EngineLoop.Run(1);
            var item = AddItem(1, 1000f, SituationType.Perfect, ItemState.Stored, 1500f);
            var world = AddWorldObject(item);
            float money = Data.money;
            OpenWebSite();
            Assert.True(EngineLoop.RunUntil(() => Field<GameObject>(Rows()[0], "customerButton").activeSelf, 30f));

            Field<GameObject>(Rows()[0], "customerButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(Chat.gameObject.activeSelf);
            float offer = LastOffer();
            // The opening offer lies between the fair 1000 and one below the ask.
            Assert.InRange(offer, 1000f, 1499f);
            // The buyer raises by 66 a round here ((1500 - 1000) / 1.5 / 5), so a counter within that is taken.
            Counter(offer + 50f);

            EngineLoop.RunSeconds(1f);
            Assert.Equal(money + offer + 50f, Data.money);
            Assert.DoesNotContain(item, Data.items);
            Assert.True(world == null);
            // Experience equals onlineCommonSellExp, so a Common sale is expected to add exactly
            // that to a starting value of zero.
            Assert.Equal(Object.FindObjectOfType<LevelManager>(true).expData.onlineCommonSellExp, Data.currentExp);
            Assert.False(Field<GameObject>(Chat, "haggleButtons").activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AutoSellPaysTheRarityScaledPriceWhenTheBuyerArrives()
        {
            LoadGame();
            EngineLoop.RunSeconds(2.1f);
            // With tradeSkills[8] on, the auto-sell button is shown.
            Data.tradeSkills[8] = true;
            var item = AddItem(1, 1000f, SituationType.Good, ItemState.InStorage, 0f, Rarity.Rare);
            var page = Find<ItemPageController>();
            OpenWebSite();
            Assert.True(Field<Button>(page, "autoSellBtn").gameObject.activeSelf);
            Field<Button>(page, "autoSellBtn").onClick.Invoke();
            Assert.True(Data.autoSell);
            Assert.Equal("Close Auto Sell", Field<Text>(page, "autoSellText").text);

            Rows()[0].Edit();
            Field<Button>(Find<EditePageController>(), "saleButton").onClick.Invoke();
            float money = Data.money;

            // A Rare item in Good condition is paid 800 × 2 = 1600 once the buyer arrives, with no
            // haggle.
            Assert.True(EngineLoop.RunUntil(() => !Data.items.Contains(item), 25f));
            Assert.Equal(money + 800f * 2f, Data.money);
            // One frame after the sale, the item's row is gone.
            EngineLoop.Run(1);
            Assert.Empty(Rows());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Theory]
        [InlineData(SituationType.Broken, "$300")]
        [InlineData(SituationType.Bad, "$500")]
        [InlineData(SituationType.Normal, "$650")]
        [InlineData(SituationType.Good, "$800")]
        [InlineData(SituationType.Perfect, "$1000")]
        public void FairPriceFollowsTheCondition(SituationType condition, string fairPrice)
        {
            LoadGame();
            EngineLoop.RunSeconds(2.1f);
            // Base 1000 makes each expected fair price read as a share of the base, from 30% for
            // Broken to 100% for Perfect.
            AddItem(1, 1000f, condition, ItemState.InStorage);
            OpenWebSite();
            Rows()[0].Edit();
            Assert.Equal(fairPrice, Field<TextMeshProUGUI>(Find<EditePageController>(), "basePriceText").text);
        }

        /// <summary>Fair price 800: a markup below 400 waits 5-15 s, from 400 to 5 times the fair price 15-20 s, 5 s more for
        /// a price from 500 up, each trade skill 1 s less; a higher markup gets no buyer.</summary>
        [Theory]
        [InlineData(400f, false, 5f, 15f)]
        [InlineData(1000f, false, 10f, 20f)]
        [InlineData(1300f, false, 20f, 25f)]
        [InlineData(1000f, true, 7f, 17f)]
        [InlineData(4900f, false, 30f, 0f)]
        public void BuyerWaitDependsOnMarkupAndTradeSkills(float price, bool skills, float minWait, float maxWait)
        {
            LoadGame();
            EngineLoop.Run(1);
            // Indices 0, 1 and 6 are toggled together; with all three on, the 10 to 20 s window
            // becomes 7 to 17 s.
            foreach (int i in new[] { 0, 1, 6 }) Data.tradeSkills[i] = skills;
            AddItem(1, 1000f, SituationType.Good, ItemState.Stored, price);
            bool Arrived() => Notice == "A customer is interested in your item!";

            // Traced: at an ask of 1300, the markup 500 is at least 400, giving 15 to 20 s, plus 5
            // because the price is at least 500, so 20 to 25 s. Nothing may arrive 0.1 s before
            // the minimum, counted after a 2 s offset.
            EngineLoop.RunSeconds(2f + minWait - 0.1f);
            Assert.False(Arrived());
            // maxWait 0 marks the no-buyer case: an ask of 4900 has a markup of 4100, above 5 ×
            // 800 = 4000, and only the first check applies.
            if (maxWait > 0f) Assert.True(EngineLoop.RunUntil(Arrived, maxWait - minWait + 0.2f));
        }

        /// <summary>Ask 1500, fair 1000: the buyer opens (rounds + 1) x 66 below the ask and takes a counter up to 66 above his
        /// offer; a counter at or above opening + 3/5 of his room insults him; in between he buys on a chance, else raises by 66,
        /// loses patience or, on his last round, walks away.</summary>
        [Theory]
        [InlineData(2, 50f, new[] { 1350f }, "sold 1350")]
        [InlineData(2, 50f, new[] { 1450f }, "hate")]
        [InlineData(2, 0.5f, new[] { 1400f }, "offer 1368")]
        [InlineData(2, 100f, new[] { 1400f }, "sold 1400")]
        [InlineData(2, 50f, new[] { 1450f, 1400f }, "walked away")]
        [InlineData(4, 0.5f, new[] { 1360f, 1359f }, "walked away")]
        [InlineData(2, 100f, new[] { 5000f, 5000f, 5000f }, "walked away")]
        public void HaggleAcceptsRaisesOrWalksAway(int rounds, float buyChance, float[] counters, string outcome)
        {
            LoadGame();
            EngineLoop.RunSeconds(2.1f);
            var item = AddItem(1, 1000f, SituationType.Perfect, ItemState.Stored, 1500f);
            float money = Data.money;
            var site = OpenWebSite();
            // All three tiers share one chance, so which tier a counter reaches only matters in
            // the next test.
            Field<CustomerController>(Chat, "customerController").Set("possibilities", new List<float> { buyChance, buyChance, buyChance });

            Random.InitState(SeedForRounds(rounds));
            // CustomerData1 is used for two rounds and CustomerData2 otherwise.
            site.StartHaggle("Lamp", 1500f, 1000f, item, DataAssets.Load<CustomerData>(rounds == 2 ? "CustomerData1" : "CustomerData2"));
            // Two rounds open at 1500 - 66 × 3 = 1302 and four at 1170. For two rounds the buyer
            // takes up to 1368 and is insulted from 1302 + 198 × 3/5 = 1420.8 up, so 1400 at
            // chance 0.5 raises him to 1368.
            Assert.Equal(1500f - 66f * (rounds + 1), LastOffer());
            foreach (float counter in counters) Counter(counter);

            if (outcome.StartsWith("sold"))
            {
                Assert.Equal(money + float.Parse(outcome.Substring(5)), Data.money);
                Assert.DoesNotContain(item, Data.items);
                return;
            }
            Assert.Equal(money, Data.money);
            Assert.Contains(item, Data.items);
            if (outcome == "hate") Assert.Contains(LastCustomerLine(), HateLines);
            if (outcome == "walked away") Assert.Contains(LastCustomerLine(), RefuseLines);
            if (outcome.StartsWith("offer")) Assert.Equal(float.Parse(outcome.Substring(6)), LastOffer());
            // The haggle buttons stay up unless the buyer walked away.
            Assert.Equal(outcome != "walked away", Field<GameObject>(Chat, "haggleButtons").activeSelf);
        }

        /// <summary>Thresholds 1341.6, 1381.2 and 1420.8: a counter of 1400 is weighed with the second tier's chance.</summary>
        [Theory]
        [InlineData(100f, 0f, "offer 1368")]
        [InlineData(0f, 100f, "sold")]
        public void BuyersChanceIsThatOfTheTierTheCounterReaches(float firstChance, float secondChance, string outcome)
        {
            LoadGame();
            EngineLoop.RunSeconds(2.1f);
            var item = AddItem(1, 1000f, SituationType.Perfect, ItemState.Stored, 1500f);
            var site = OpenWebSite();
            // Only the first two tiers get a chance. With an opening of 1302, a counter of 1400
            // falls in the second tier, so secondChance alone decides it.
            Field<CustomerController>(Chat, "customerController").Set("possibilities", new List<float> { firstChance, secondChance, 0f });

            Random.InitState(SeedForRounds(2));
            site.StartHaggle("Lamp", 1500f, 1000f, item, DataAssets.Load<CustomerData>("CustomerData1"));
            Counter(1400f);

            Assert.Equal(outcome == "sold", !Data.items.Contains(item));
            if (outcome != "sold") Assert.Equal(1368f, LastOffer());
        }

        [Fact]
        public void BuyerTakesAnAskNearTheFairPriceAtOnce()
        {
            LoadGame();
            EngineLoop.RunSeconds(2.1f);
            var item = AddItem(1, 1000f, SituationType.Perfect, ItemState.Stored, 1050f);
            float money = Data.money;
            var site = OpenWebSite();

            // An ask of 1050 on a fair 1000 locks the offer input, leaving only acceptance, which
            // pays the full ask.
            site.StartHaggle("Lamp", 1050f, 1000f, item, DataAssets.Load<CustomerData>("CustomerData1"));
            Assert.False(Field<TMP_InputField>(Chat, "offerInput").interactable);
            ChatButton("AcceptButton").onClick.Invoke();

            Assert.Equal(money + 1050f, Data.money);
            Assert.DoesNotContain(item, Data.items);
        }

        [Fact]
        public void LongHaggleReusesTheBuyersLines()
        {
            LoadGame();
            EngineLoop.RunSeconds(2.1f);
            var item = AddItem(1, 1000f, SituationType.Perfect, ItemState.Stored, 1500f);
            var site = OpenWebSite();
            Field<CustomerController>(Chat, "customerController").Set("possibilities", new List<float> { 0.5f, 0.5f, 0.5f });
            var customer = DataAssets.Load<CustomerData>("CustomerData3");
            // Each trade message group is cut to its first line, so a longer haggle has to reuse
            // lines.
            foreach (var group in customer.dialogueData.tradeMessages) group.messages.RemoveRange(1, group.messages.Count - 1);

            Random.InitState(SeedForRounds(4));
            site.StartHaggle("Lamp", 1500f, 1000f, item, customer);
            Counter(1340f);
            Counter(1330f);

            // Four rounds open at 1500 - 66 × 5 = 1170. Both counters fall between tiers at chance
            // 0.5 and each brings a raise, 1236 then 1302.
            Assert.Equal(1302f, LastOffer());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
