/*
 * Drives the computer's games panel, the blackjack table and the candy slot through a loaded scene
 * by pressing their UI buttons and stepping the engine loop, then checks the money, the texts and
 * the private state the controllers keep. Each test starts with LoadGame and a couple of frames
 * and opens the computer. It then clears EngineLoop.Exceptions, so the final empty check covers
 * only what the game under test raised. Draws are pinned by writing straight into the data assets
 * before the button that consumes them is pressed: the card pool of CardHolder for blackjack, and
 * the candy pool of CandyRatios for the slot. Private fields are read by name through
 * Scenes.Field.
 */
using System.Collections.Generic;
using System.Linq;
using Computer.Games.BlackJack;
using Computer.Games.CandyGame;
using Computer.Games.ScriptableObjects;
using Example;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GamesPanelTests : SceneTest
    {
        [Theory]
        [InlineData("BlackJackButton", "BlackJackPanel")]
        [InlineData("CandyGameButton", "CandyGamePanel")]
        public void AGameOpensBehindTheLoadingPanelAndItsBackButtonClosesIt(string button, string panel)
        {
            LoadGame();
            EngineLoop.Run(2);
            MainCanvasManager.Instance.OpemComputer();
            // Errors raised while loading and opening the computer are dropped here, so the
            // Assert.Empty at the end only judges the game opened by this test.
            EngineLoop.Exceptions.Clear();
            var games = Find<GamesPanelController>();
            var loading = Scenes.Field<GameObject>(games, "loadingPanel");
            var game = games.transform.Find(panel).gameObject;

            // The game panel is active at once with the loading panel over it; half a second of
            // engine time later the loading panel must be gone.
            games.transform.Find(button).GetComponent<Button>().onClick.Invoke();
            Assert.True(game.activeInHierarchy);
            Assert.True(loading.activeSelf);
            EngineLoop.RunSeconds(0.5f);
            Assert.False(loading.activeSelf);

            // BackButton is looked up under the game panel itself, so each game panel has to carry
            // its own.
            game.transform.Find("BackButton").GetComponent<Button>().onClick.Invoke();
            Assert.False(game.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheComputersGamesButtonOpensThePanelAgainAfterItsCloseButton()
        {
            LoadGame();
            EngineLoop.Run(2);
            MainCanvasManager.Instance.OpemComputer();
            var games = Find<GamesPanelController>();
            // Closing hides the panel's own GameObject; the computer canvas's GamesButton must
            // then reactivate that same instance.
            games.transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
            Assert.False(games.gameObject.activeSelf);

            Scenes.ComputerCanvas.transform.Find("GamesButton").GetComponent<Button>().onClick.Invoke();
            Assert.True(games.gameObject.activeSelf);
        }
    }

    public class BlackJackTests : SceneTest
    {
        /// <summary>
        /// Set by OpenBlackJack; every helper below reads through it, so each test calls
        /// OpenBlackJack before touching them.
        /// </summary>
        BlackJackController _game;
        BlackJackPlayer Player => Scenes.Field<BlackJackPlayer>(_game, "player");
        ChipsPanel Chips => Scenes.Field<ChipsPanel>(_game, "chipsPanel");
        Button PlayerButton(string field) => Scenes.Field<Button>(Player, field);
        /// <summary>
        /// The live balance: chip buttons debit it at once and the payout credits it when the round
        /// ends.
        /// </summary>
        static float Money => MoneyManager.Instance.GetMoney();

        /// <summary>
        /// The money is written into the save data after two frames and before the computer opens,
        /// so the table is opened against this balance; the chip test relies on this with 750 and
        /// 10000.
        /// </summary>
        void OpenBlackJack(float money = 750f)
        {
            LoadGame();
            EngineLoop.Run(2);
            SaveManager.Instance.GetGameData().money = money;
            MainCanvasManager.Instance.OpemComputer();
            EngineLoop.Exceptions.Clear();
            Find<GamesPanelController>().OpenBlackJack();
            _game = Find<BlackJackController>();
        }

        /// <summary>
        /// Single throws unless the chips list holds exactly one entry of the asked type.
        /// </summary>
        Button ChipButton(ChipType type) => Scenes.Field<List<ChipData>>(Chips, "chips").Single(c => c.ChipType == type).ChipButton;

        /// <summary>The shoe from its front: dealer up, player, dealer down, player, then the hits and the dealer's draws.</summary>
        static void Shoe(params CardValue[] cards)
        {
            // Every card is built as a heart; only the values matter to the hands. Replacing the
            // asset's _cardPool makes the draws follow this list from its front.
            var holder = DataAssets.Load<CardHolder>("CardHolder");
            holder.Set("_cardPool", cards.Select(v => holder.GetSpecificCard(CardSuit.Hearts, v)).ToList());
        }

        /// <summary>
        /// Ready deals from the placed chips, so the shoe has to be set before it is pressed.
        /// </summary>
        void Ready() => Scenes.Field<Button>(Chips, "readyButton").onClick.Invoke();

        [Fact]
        public void ARoundIsDealtAskedPlayedAndPaidThenTheNextRoundStarts()
        {
            OpenBlackJack();
            var balance = Scenes.Field<TextMeshProUGUI>(_game, "balanceText");
            // 50 + 10 = 60 is placed and debited at once: 750 - 60 = 690, and the balance text
            // follows.
            ChipButton(ChipType.Fifty).onClick.Invoke();
            ChipButton(ChipType.Ten).onClick.Invoke();
            Assert.Equal(690f, Money);
            Assert.Equal("Balance: 690$", balance.text);

            // Dealer K and 6, player 5 and 4; the player hits a 7 and stands on 16; the dealer draws 8 and busts.
            Shoe(CardValue.King, CardValue.Five, CardValue.Six, CardValue.Four, CardValue.Seven, CardValue.Eight);
            // Dealing order gives dealer K up, player 5, dealer 6 down, player 4: the player holds
            // 9 and only the K, counted 10, shows for the dealer. The hit 7 makes 16, and the
            // dealer's 16 draws the 8 to 24.
            Ready();
            // The hit button only appears once the deal has played out, so frames run until it
            // shows; RunUntil returns false if it never does.
            Assert.True(EngineLoop.RunUntil(() => PlayerButton("hitButton").gameObject.activeSelf));
            Assert.Equal("9", Player.HandValueText.text);
            Assert.Equal("10", Scenes.Field<TextMeshProUGUI>(_game, "_dealerHandValueText").text);
            PlayerButton("hitButton").onClick.Invoke();
            Assert.Equal("16", Player.HandValueText.text);
            PlayerButton("standButton").onClick.Invoke();

            Assert.True(EngineLoop.RunUntil(() => Chips.gameObject.activeSelf));
            // The 60 comes back with an even win of 60: 690 + 120 = 810.
            Assert.Equal(810f, Money);
            Assert.Equal("Balance: 810$", balance.text);
            // After the payout the hand text is blank and the chip buttons are live again for the
            // next round.
            Assert.Equal("", Player.HandValueText.text);
            Assert.True(ChipButton(ChipType.Hundred).interactable);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Each shoe is in dealing order; actions holds one character per turn, H to hit and
        /// anything else to stand, and change is the net result on a 10 bet. For the natural, 10 ×
        /// 2.5 = 25 comes back, a net of +15.
        /// </summary>
        [Theory]
        [InlineData(new[] { 10, 10, 7, 6, 13 }, "H", -10)]      // the player busts on a hit
        [InlineData(new[] { 10, 5, 8, 6, 13 }, "H", 10)]        // a hit to 21 stands by itself; 21 beats 18
        [InlineData(new[] { 10, 10, 8, 8 }, "S", 0)]            // 18 against 18 is a push
        [InlineData(new[] { 10, 10, 9, 7 }, "S", -10)]          // 17 against 19 loses
        [InlineData(new[] { 10, 1, 7, 13 }, "", 15)]            // a natural pays 2.5 times
        [InlineData(new[] { 1, 1, 13, 13 }, "", 0)]             // a natural against a dealer's natural is a push
        public void TheHandIsPaidByTheRules(int[] shoe, string actions, int change)
        {
            OpenBlackJack();
            ChipButton(ChipType.Ten).onClick.Invoke();
            Shoe(shoe.Select(v => (CardValue)v).ToArray());
            Ready();
            foreach (char action in actions)
            {
                // Each action first waits for the hit button, so the case where a hit reaches 21
                // lists only that one H.
                Assert.True(EngineLoop.RunUntil(() => PlayerButton("hitButton").gameObject.activeSelf));
                PlayerButton(action == 'H' ? "hitButton" : "standButton").onClick.Invoke();
            }

            // The round is over when the chips panel returns; the balance must then be 750 +
            // change, e.g. 740 for a loss and 750 for a push.
            Assert.True(EngineLoop.RunUntil(() => Chips.gameObject.activeSelf));
            Assert.Equal(750f + change, Money);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// The values are cast to CardValue and drawn one at a time. {1, 1} gives 12 because both
        /// aces at 11 would make 22, so one drops to 1; {1, 1, 1, 1, 7} keeps one ace at 11: 11 + 3
        /// + 7 = 21.
        /// </summary>
        [Theory]
        [InlineData(new[] { 1, 9 }, 20)]
        [InlineData(new[] { 1, 1 }, 12)]
        [InlineData(new[] { 9, 1, 1 }, 21)]
        [InlineData(new[] { 1, 1, 1, 1, 7 }, 21)]
        [InlineData(new[] { 13, 6, 1, 9 }, 26)]
        public void AcesCountElevenWhileTheHandStaysAt21OrLess(int[] values, int expected)
        {
            OpenBlackJack();
            var deck = Scenes.Field<Deck>(_game, "deck");
            // A bare hand on the first hand position, writing to the player's value text, is built
            // outside any round, so only the counting is exercised.
            var hand = new Hand(Scenes.Field<List<Image>>(_game, "handPositions")[0], Player.HandValueText);
            hand.Init(Player, PlayerType.Player, deck);
            foreach (int value in values)
            {
                var card = deck.DrawCard(CardSuit.Spades, (CardValue)value);
                // Each card is turned face up before AddCard.
                card.SetCardFront();
                hand.AddCard(card);
            }

            // Both the computed value and the text the hand writes must match.
            Assert.Equal(expected, hand.GetHandValue());
            Assert.Equal(expected.ToString(), Player.HandValueText.text);
        }

        /// <summary>
        /// The allowance is half the balance, capped at 2000: 750 gives 375, and 10000 gives 5000,
        /// cut to 2000. Three hundreds leave 75 of it; four five-hundreds leave 0.
        /// </summary>
        [Theory]
        [InlineData(750f, ChipType.Hundred, 3, 375)]
        [InlineData(10000f, ChipType.FiveHundred, 4, 2000)]
        public void ChipsAreSoldUpToHalfTheBalanceCappedAt2000AndAPlacedChipIsRefunded(float money, ChipType type, int count, int allowance)
        {
            OpenBlackJack(money);
            Assert.Equal("Max Bet : $" + allowance, Scenes.Field<Text>(_game, "maxBetText").text);
            for (int i = 0; i < count; i++) ChipButton(type).onClick.Invoke();

            int value = BlackJackHelpers.GetChipValue(type);
            int left = allowance - count * value;
            Assert.Equal(money - count * value, Money);
            // A chip button stays interactable only while its value fits in the allowance left.
            // With 75 left, a 50 stays usable and a 100 is shut.
            Assert.All(Scenes.Field<List<ChipData>>(Chips, "chips"), c => Assert.Equal(BlackJackHelpers.GetChipValue(c.ChipType) <= left, c.ChipButton.interactable));

            // Clicking the placed stack gives one chip back.
            Player.transform.Find("PlayerChips/Placed" + type).GetComponent<Button>().onClick.Invoke();
            Assert.Equal(money - (count - 1) * value, Money);
            Assert.True(ChipButton(type).interactable);
        }

        [Fact]
        public void ComingBackToTheComputerRefundsChipsNotYetDealtButNotARoundInPlay()
        {
            OpenBlackJack();
            ChipButton(ChipType.Hundred).onClick.Invoke();
            // Before Ready, the placed 100 is refunded in full and the player holds no chips.
            EventManager.useComputer();
            Assert.Equal(750f, Money);
            Assert.Equal(0, Player.GetTotalChipValue());

            ChipButton(ChipType.Twenty).onClick.Invoke();
            Shoe(CardValue.Ten, CardValue.Ten, CardValue.Seven, CardValue.Nine);
            Ready();
            // Once the round is dealt, the 20 stays on the table: the balance stays at 730 and the
            // player still holds 20 in chips.
            EventManager.useComputer();
            Assert.Equal(730f, Money);
            Assert.Equal(20, Player.GetTotalChipValue());
            Assert.Empty(EngineLoop.Exceptions);
        }
    }

    public class CandyGameTests : SceneTest
    {
        /// <summary>
        /// The match sums below count only kinds ordered up to Purple in CandyType.
        /// </summary>
        const CandyType Purple = CandyType.candyPurple;
        CandyGameController _game;
        List<CandyRow> Rows => Scenes.Field<List<CandyRow>>(_game, "_candyRows");
        Button GameButton(string field) => Scenes.Field<Button>(_game, field);
        static float Money => MoneyManager.Instance.GetMoney();
        /// <summary>
        /// Loaded on each use; NextDraws writes its private _candyPool.
        /// </summary>
        static CandyRatios Ratios => DataAssets.Load<CandyRatios>("CandyRatios");

        /// <summary>
        /// The bet starts at 10 and each betUp adds 10, so the loop clicks (bet - 10) / 10 times:
        /// once for 20, nine times for 100. The five frames before it let the slot settle before
        /// its buttons are used.
        /// </summary>
        void OpenCandyGame(float bet)
        {
            LoadGame();
            EngineLoop.Run(2);
            MainCanvasManager.Instance.OpemComputer();
            EngineLoop.Exceptions.Clear();
            Find<GamesPanelController>().OpenCandyGame();
            _game = Find<CandyGameController>();
            EngineLoop.Run(5);
            for (float b = 10; b < bet; b += 10) GameButton("betUpButton").onClick.Invoke();
        }

        /// <summary>The given candies, then red to blue in turn up to size: what the next draws give, in any order.</summary>
        static List<CandyType> Candies(int size, IEnumerable<CandyType> first)
        {
            var candies = first.ToList();
            // Filler cycles through the first five kinds, so 30 candies with 20 given gains two of
            // each.
            for (int i = 0; candies.Count < size; i++) candies.Add((CandyType)(i % 5));
            return candies;
        }

        static IEnumerable<CandyType> Many(CandyType candy, int count) => Enumerable.Repeat(candy, count);

        /// <summary>
        /// The pool serves the next draws, so it is set before the spin or refill that uses it.
        /// </summary>
        static void NextDraws(List<CandyType> candies) => Ratios.Set("_candyPool", candies);

        /// <summary>
        /// A round counts as over once the spin button is interactable again.
        /// </summary>
        bool RoundOver() => EngineLoop.RunUntil(() => GameButton("spinButton").interactable);

        /// <summary>
        /// Bomb kinds map to their factor and every other kind maps to 0, so a grid's bomb total is
        /// a plain sum.
        /// </summary>
        static float Multiplier(CandyType candy) => candy switch
        {
            CandyType.candy5x => 5, CandyType.candy10x => 10, CandyType.candy20x => 20, CandyType.candy50x => 50, CandyType.candy100x => 100, _ => 0
        };

        [Fact]
        public void ASpinPaysEachTypeOfEightOrMoreByItsTierAndTheBetUntilNothingMatchesThenTheBombs()
        {
            // The 20 bet is charged at the spin: 750 - 20 = 730.
            OpenCandyGame(20);
            var tiers = DataAssets.Load<CandyDataHolder>("CandyDataHolder");
            // The first grid holds 11 reds, 12 greens and a bomb; the refills come from the real ratios.
            NextDraws(Candies(30, Many(CandyType.candyRed, 9).Concat(Many(CandyType.candyGreen, 10)).Append(CandyType.candy5x)));
            GameButton("spinButton").onClick.Invoke();
            Assert.Equal(730f, Money);

            float win = 0;
            int passes = 0;
            var grid = new List<CandyType>();
            // landed starts true, so the grid already standing before the drop is not counted; a
            // pass counts on each change from moving to all positioned.
            bool landed = true;
            Assert.True(EngineLoop.RunUntil(() =>
            {
                bool now = Rows.All(r => r.AllCandiesPositioned());
                if (now && !landed)
                {
                    passes++;
                    grid = Rows.SelectMany(r => r.GetCandyTypes()).ToList();
                    // Each pass adds, for every counted kind with 8 or more in the grid, its tier
                    // value for that count times the bet of 20.
                    win += grid.Where(c => c <= Purple).GroupBy(c => c).Where(g => g.Count() >= 8).Sum(g => tiers.GetDefaultValue(g.Key, g.Count()) * 20);
                }
                landed = now;
                return GameButton("spinButton").interactable;
            }, 120));

            // At least the first drop and one refill must have landed.
            Assert.True(passes >= 2);
            // Bombs are read from the last grid only, and they multiply the summed win only when
            // there are any; a win of 0 stays 0.
            float bombs = grid.Sum(Multiplier);
            if (bombs > 0) win *= bombs;
            // Precision 3 absorbs float rounding in the summed and multiplied win; the winning
            // text shows the same value with one decimal.
            Assert.Equal(730f + win, Money, 3);
            Assert.Equal(win.ToString("F1"), Scenes.Field<TextMeshProUGUI>(_game, "winningText").text);
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// A bet of 100 leaves 650, and the expected win is the tier value for the purple count
        /// times 100, multiplied by the bombs' total. For example, 8 purples pay 2, and 5x plus 10x
        /// make 15 × 2 = 30; 7 purples reach no tier, so the 20x has nothing to multiply.
        /// </summary>
        [Theory]
        [InlineData(7, new CandyType[0], 0f)]
        [InlineData(8, new CandyType[0], 2f)]
        [InlineData(11, new CandyType[0], 5f)]
        [InlineData(12, new CandyType[0], 10f)]
        [InlineData(8, new[] { CandyType.candy5x, CandyType.candy10x }, 30f)]   // bombs add up: 2 × 15
        [InlineData(7, new[] { CandyType.candy20x }, 0f)]                       // bombs without a win pay nothing
        public void PurplesPayTheirTierTimesTheBetAndBombsMultiplyTheWin(int purples, CandyType[] bombs, float win)
        {
            OpenCandyGame(100);
            NextDraws(Candies(30, Many(Purple, purples).Concat(bombs)));
            GameButton("spinButton").onClick.Invoke();
            // The spin first clears the old grid, then lands the new one drawn from the pool set
            // above.
            Assert.True(EngineLoop.RunUntil(() => Rows.All(r => r.AllCandiesCleared())));
            Assert.True(EngineLoop.RunUntil(() => Rows.All(r => r.AllCandiesPositioned())));
            // The refill after the purples pop matches nothing.
            NextDraws(Candies(purples, Many(Purple, System.Math.Min(purples, 7))));
            Assert.True(RoundOver());

            Assert.Equal(650f + win, Money, 3);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void TheBetStepsByTenBetween10And100AndASpinNeedsTheCredit()
        {
            // The bet starts at 10. Twelve ups stop at 100 and twelve downs stop at 10, so the bet
            // is clamped at both ends.
            OpenCandyGame(10);
            var betText = Scenes.Field<TextMeshProUGUI>(_game, "betAmountText");
            for (int i = 0; i < 12; i++) GameButton("betUpButton").onClick.Invoke();
            Assert.Equal("$100.0", betText.text);
            for (int i = 0; i < 12; i++) GameButton("betDownButton").onClick.Invoke();
            Assert.Equal("$10.0", betText.text);

            // With 5 left, a 10 spin is refused: nothing is charged and the spin button stays
            // usable.
            SaveManager.Instance.GetGameData().money = 5f;
            GameButton("spinButton").onClick.Invoke();
            Assert.Equal(5f, Money);
            Assert.True(GameButton("spinButton").interactable);
        }

        /// <summary>Back while the old grid is cleared (the first 2 s) gives the bet back, back after the deal pays what the
        /// round has won so far; either way the slot spins again when reopened, also while the old candies would still pop.</summary>
        [Theory]
        [InlineData(0.5f, 750f, 10f)]
        [InlineData(4.7f, 741f, 0.5f)]
        public void ASpinLeftMidwayIsCalledOffAndTheSlotPlaysOn(float leftAfter, float money, float away)
        {
            // Left at 0.5 s, the 10 bet comes back and the balance is 750. Left at 4.7 s, the pop
            // at 4.5 s has already paid 1, so the balance is 750 - 10 + 1 = 741.
            OpenCandyGame(10);
            // 12 purples win 1 when they pop, 4.5 s into the spin.
            NextDraws(Candies(30, Many(Purple, 12)));
            GameButton("spinButton").onClick.Invoke();
            EngineLoop.RunSeconds(leftAfter);
            var games = Find<GamesPanelController>();
            var errors = new List<string>();
            // Error logs are collected only while the panel is away, and the handler is removed
            // before the asserts.
            Application.LogCallback onError = (text, _, type) => { if (type == LogType.Error) errors.Add(text); };
            Application.logMessageReceived += onError;
            _game.transform.Find("BackButton").GetComponent<Button>().onClick.Invoke();
            EngineLoop.RunSeconds(away);
            Application.logMessageReceived -= onError;
            Assert.Equal(money, Money);
            Assert.Empty(errors);

            // Reopened through the panel instance found before closing.
            games.OpenCandyGame();
            EngineLoop.RunSeconds(1f);
            NextDraws(Candies(30, Many(Purple, 12)));
            GameButton("spinButton").onClick.Invoke();
            Assert.True(EngineLoop.RunUntil(() => Rows.All(r => r.AllCandiesCleared())));
            Assert.True(EngineLoop.RunUntil(() => Rows.All(r => r.AllCandiesPositioned())));
            // The 12-cell refill holds at most 7 purples, so nothing more matches; the round costs
            // 10 and wins 1, leaving money - 9.
            NextDraws(Candies(12, Many(Purple, 7)));
            Assert.True(RoundOver());
            Assert.Equal(money - 9f, Money);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void AutoSpinRepeatsRoundsUntilItIsSwitchedOff()
        {
            OpenCandyGame(10);
            // Two rounds of draws with no type reaching 8.
            NextDraws(Candies(60, Many(Purple, 7).Concat(Many(CandyType.candy5x, 18))));
            // Auto spin charges each round as it starts: 740 at once, then 730 for the second
            // round. The 60-candy pool covers both rounds with no kind reaching 8.
            GameButton("autoSpinButton").onClick.Invoke();
            Assert.Equal(740f, Money);
            Assert.True(EngineLoop.RunUntil(() => Money == 730f));
            // Switched off during the second round, the round in play finishes; three more seconds
            // must start no third round, so the balance stays 730.
            GameButton("autoSpinButton").onClick.Invoke();
            Assert.True(RoundOver());
            EngineLoop.RunSeconds(3);
            Assert.Equal(730f, Money);
            Assert.True(GameButton("spinButton").interactable);

            // Switched on in the pause after a round ends, it charges the round it starts once and keeps the bet shut.
            NextDraws(Candies(30, Many(Purple, 7)));
            GameButton("spinButton").onClick.Invoke();
            // _isPlaying drops in the pause after a round, before the spin button is usable again.
            Assert.True(EngineLoop.RunUntil(() => !Scenes.Field<bool>(_game, "_isPlaying")));
            NextDraws(Candies(30, Many(Purple, 7)));
            GameButton("autoSpinButton").onClick.Invoke();
            EngineLoop.RunSeconds(1);
            // 730 - 10 for the spin - 10 for the auto round it starts = 710, and the spin button
            // stays shut while auto spin runs.
            Assert.Equal(710f, Money);
            Assert.False(GameButton("spinButton").interactable);
            Assert.Empty(EngineLoop.Exceptions);
        }
    }
}
