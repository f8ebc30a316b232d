using Assets.SimpleLocalization.Scripts;
using Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Example.Scenes;

namespace Game.Tests
{
    public class MoneyTests : SceneTest
    {
        static GameData Data => SaveManager.Instance.GetGameData();

        static void TypeLoan(BankUiController bank, string amount) => Field<InputField>(bank, "inputText").text = amount;

        static Button ComputerButton(string path) => ComputerCanvas.transform.Find(path).GetComponent<Button>();

        [Fact]
        public void BankLoanIsTakenPaidWeeklyAndPaidOff()
        {
            LoadGame();
            EngineLoop.Run(1);
            MainCanvasManager.Instance.OpemComputer();
            var bank = Find<BankUiController>();
            Assert.False(Field<GameObject>(bank, "bankPage").activeSelf);
            ComputerButton("BankButton").onClick.Invoke();
            // The bank page is checked only after 0.6 seconds, so the switch to it has finished
            // when it is read.
            EngineLoop.RunSeconds(0.6f);
            Assert.True(Field<GameObject>(bank, "bankPage").activeSelf);
            Assert.False(Field<Button>(bank, "payAllButton").gameObject.activeInHierarchy);

            TypeLoan(bank, "1000");
            Assert.True(Field<Button>(bank, "getLoanButton").interactable);
            Field<Button>(bank, "getLoanButton").onClick.Invoke();
            EngineLoop.RunSeconds(0.6f);
            // The starting money is 750, so a 1000 loan leaves 1750; the pay-all step later
            // returns to the same 750.
            Assert.Equal(1750f, Data.money);
            Assert.True(Field<GameObject>(bank, "loanPage").activeSelf);
            // No second loan while one is active: the amount and its button are hidden with the form.
            Assert.False(Field<InputField>(bank, "inputText").gameObject.activeInHierarchy);
            Assert.False(Field<Button>(bank, "getLoanButton").gameObject.activeInHierarchy);
            // The weekly payment is a quarter of the loan: 1000 / 4 = 250.
            Assert.Equal("-$250", Field<Text>(bank, "payLoanBtnText").text);

            // One weekly payment: money 1750 - 250 = 1500, and the loan 1000 - 250 = 750.
            Field<Button>(bank, "payButton").onClick.Invoke();
            Assert.Equal(1500f, Data.money);
            Assert.Equal(750f, Data.currentLoan);

            // A day change counts up the days of the running loan.
            BankManager.Instance.DayChanged();
            Assert.Equal(1, Data.loanDay);

            // Paying all clears the remaining 750, so money falls from 1500 to 750 and the loan
            // ends.
            Field<Button>(bank, "payAllButton").onClick.Invoke();
            Assert.Equal(750f, Data.money);
            Assert.False(BankManager.Instance.IsLoanActive());
            Assert.Empty(EngineLoop.Exceptions);
        }

        /// <summary>
        /// Only amounts from 500 to 5000 inclusive enable the button. A trailing non-digit after a
        /// valid number still counts, while a lone sign or point does not.
        /// </summary>
        [Theory]
        [InlineData("", false)]
        [InlineData("499", false)]
        [InlineData("500", true)]
        [InlineData("5000", true)]
        [InlineData("5001", false)]
        [InlineData("1000x", true)]
        [InlineData("-", false)]
        [InlineData(".", false)]
        public void LoanButtonOnlyBetweenTheLimits(string amount, bool enabled)
        {
            LoadGame();
            EngineLoop.Run(1);
            var bank = Find<BankUiController>();
            // The page is refreshed here without opening the computer, so typing lands in a form
            // that has been set up.
            bank.Refresh();
            EngineLoop.RunSeconds(0.6f);
            TypeLoan(bank, amount);
            Assert.Equal(enabled, Field<Button>(bank, "getLoanButton").interactable);
        }

        [Fact]
        public void TheBanksButtonsFillTheLimitsAndCloseIt()
        {
            LoadGame();
            EngineLoop.Run(1);
            MainCanvasManager.Instance.OpemComputer();
            var bank = Find<BankUiController>();
            ComputerButton("BankButton").onClick.Invoke();
            EngineLoop.RunSeconds(0.6f);
            ComputerButton("BankPage/BankForm/MinButton").onClick.Invoke();
            Assert.Equal("500", Field<InputField>(bank, "inputText").text);
            Assert.True(Field<Button>(bank, "getLoanButton").interactable);
            ComputerButton("BankPage/BankForm/MaxButton").onClick.Invoke();
            Assert.Equal("5000", Field<InputField>(bank, "inputText").text);

            ComputerButton("BankPage/BackGround/CloseButton").onClick.Invoke();
            Assert.False(Field<GameObject>(bank, "bankPage").activeSelf);
            Assert.False(Field<GameObject>(bank, "backGround").activeSelf);
        }

        [Fact]
        public void PaymentsNeedTheMoney()
        {
            LoadGame();
            EngineLoop.Run(1);
            // A 4000 loan makes the weekly payment 1000. At exactly 1000 money the payment is
            // allowed, but paying all 4000 is not. At 999 the weekly payment is refused as well.
            BankManager.Instance.SetLoan(4000);
            Data.money = 1000f;
            Assert.True(BankManager.Instance.CanPayWeeklyLoan());
            Assert.False(BankManager.Instance.CanPayAllLoan());
            Data.money = 999f;
            Assert.False(BankManager.Instance.CanPayWeeklyLoan());
        }

        [Fact]
        public void ToolUpgradeTakesTheMoneyUntilMaxLevel()
        {
            LoadGame();
            EngineLoop.Run(1);
            var tools = Find<ToolsUpgradePageController>();
            tools.OnOpen();
            // Level 0 costs 250. Three upgrades from 2600 cost 2500 in total and leave 100.
            Assert.Equal("$250", Field<TMPro.TextMeshProUGUI>(tools, "repairToolPriceText").text);

            Data.money = 2600f;
            for (int i = 0; i < 3; i++) Field<Button>(tools, "repairToolUpgradeButton").onClick.Invoke();
            Assert.Equal(3, Data.repairToolLevel);
            Assert.Equal(100f, Data.money);
            Assert.Equal("Max", Field<TMPro.TextMeshProUGUI>(tools, "repairToolPriceText").text);
            Assert.False(Field<Button>(tools, "repairToolUpgradeButton").interactable);
            // The 100 left is below the scanner's price, so its button is off too, even though the
            // scanner is still level 0.
            Assert.False(Field<Button>(tools, "scannerToolUpgradeButton").interactable);
            Assert.Equal(0, Data.scannerToolLevel);
        }

        static void ClickSkill(string name) => ComputerCanvas.transform.Find("SkillsPage/" + name).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void ALevelUpsSkillPointBuysQuickSellOnTheComputer()
        {
            LoadGame();
            EngineLoop.Run(1);
            // 90 + 20 passes the 100 needed for a level, which grants one skill point. The two
            // frames let the level-up be handled.
            Data.currentExp = 90f; // of 100
            LevelManager.instance.ExpEarned("JunkSold", 20f);
            EngineLoop.Run(2);
            Assert.Equal(1f, Data.skillPoints);
            Assert.Equal(0, SkillManager.Instance.GetQuickSellCount());

            ClickSkill("Quick Sell I");
            Assert.True(Data.charackterSkills[4]);
            Assert.Equal(0f, Data.skillPoints);
            Assert.Equal(5, SkillManager.Instance.GetQuickSellCount());
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void ASkillTakesItsCostIsRefusedWithTooFewPointsAndIsNotBoughtTwice()
        {
            LoadGame();
            EngineLoop.Run(1);
            // Half a point is kept on purpose: Quick Buy costs 1 and leaves 0.5, which is too few
            // for Auto Sell.
            Data.skillPoints = 1.5f;

            ClickSkill("Quick Buy");
            Assert.True(Data.tradeSkills[(int)TradeSkillProperties.QuickBuy]);
            Assert.Equal(0.5f, Data.skillPoints);

            ClickSkill("Auto Sell");
            Assert.False(Data.tradeSkills[8]);
            Assert.Equal(0.5f, Data.skillPoints);
            Assert.Equal("Not enough skill points.", Field<Text>(NotificationController.instance, "notificationText").text);

            // Quick Buy is already owned, so a second click spends nothing even with enough
            // points.
            Data.skillPoints = 1f;
            ClickSkill("Quick Buy");
            Assert.Equal(1f, Data.skillPoints);
        }

        [Fact]
        public void TheToolsPageClosesAndTheComputersToolsButtonOpensItAgain()
        {
            LoadGame();
            EngineLoop.Run(1);
            MainCanvasManager.Instance.OpemComputer();
            var tools = Find<ToolsUpgradePageController>();
            ComputerButton("ToolsPage/CloseButton").onClick.Invoke();
            Assert.False(tools.gameObject.activeSelf);

            // 100 is below the 250 repair price, so the reopened page shows the button disabled.
            Data.money = 100f;
            ComputerButton("ToolsButton").onClick.Invoke();
            Assert.True(tools.gameObject.activeSelf);
            Assert.False(Field<Button>(tools, "repairToolUpgradeButton").interactable);
        }

        [Fact]
        public void TheDaysMoneyShowsInTheReport()
        {
            LoadGame();
            EngineLoop.Run(1);
            MoneyManager.Instance.MoneyIncrease(300f);
            MoneyManager.Instance.MoneyDiscount(120f);
            var report = DailyReportManager.instance.GetDailyReport();
            Assert.Equal(300f, report.earning);
            Assert.Equal(120f, report.spending);
            // 750 + 300 - 120 = 930. Income and spending are also summed separately into the day's
            // report.
            Assert.Equal(930f, MoneyManager.Instance.GetMoney());
        }

        [Fact]
        public void NoticeShowsLocalizedTextAndTutorialAdvances()
        {
            // The language is set before loading, so the notice key resolves to English text.
            LocalizationManager.Language = "English";
            LoadGame();
            EngineLoop.Run(1);
            NotificationController.instance.SetNotification("NoMoney");
            Assert.Equal("Not enough money.", Field<Text>(NotificationController.instance, "notificationText").text);
            // The notice hides itself after about three seconds; 3.1 leaves a margin.
            EngineLoop.RunSeconds(3.1f);
            Assert.False(Field<GameObject>(NotificationController.instance, "panel").activeSelf);

            TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
            Assert.Equal(1, Data.tutorialIndex);
        }

        [Fact]
        public void TheStepsThePlayerReadsPassWithTheirButton()
        {
            LoadGame();
            EngineLoop.Run(1);
            var steps = Field<System.Collections.Generic.List<TutorialItem>>(TutorialManagerScript.Instance, "tutorialItems");
            // These are the steps that carry a NextButton. The index is set one below each, so
            // advancing shows that step.
            foreach (int step in new[] { 1, 2, 8, 10, 12, 15, 19, 21 })
            {
                Data.tutorialIndex = step - 1;
                TutorialManagerScript.Instance.ChangeCurrentTutorialProgress();
                var shown = steps[step].tutorialObject;
                Assert.True(shown.activeSelf);
                shown.transform.Find("NextButton").GetComponent<Button>().onClick.Invoke();
                Assert.Equal(step + 1, Data.tutorialIndex);
                Assert.False(shown.activeSelf);
            }
        }
    }
}
