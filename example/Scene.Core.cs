// The game scene's managers, the main canvas and the computer's bank, tools and skills pages.
using System.Collections.Generic;
using Managers;
using Storage;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        public static GameData GameData { get; private set; }
        /// <summary>The computer's canvas: the games, website, bank, tools and skills pages live under it.</summary>
        public static GameObject ComputerCanvas { get; private set; }
        /// <summary>The object that holds the game's managers.</summary>
        public static Transform Managers { get; private set; }

        /// <summary>A manager of type T on its own object under Managers.</summary>
        public static T AddManager<T>() where T : Component => Make(typeof(T).Name, Managers).AddComponent<T>();

        static void BuildCore()
        {
            GameData = DataAssets.Load<GameData>("GameData");
            Managers = Make("Managers").transform;

            AddManager<SaveManager>().Set("gameData", GameData);
            AddManager<DailyReportManager>().Set("gameData", GameData).Set("randomData", DataAssets.Load<DailyRandomData>("DailyRandomData"));
            AddManager<MoneyManager>().Set("gameData", GameData);
            AddManager<NotificationController>();
            var tutorialItems = new List<TutorialItem>();
            for (int i = 0; i <= 22; i++) tutorialItems.Add(new TutorialItem { tutorialObject = Make("TutorialStep" + i) });
            var tutorial = AddManager<TutorialManagerScript>().Set("gameData", GameData).Set("tutorialItems", tutorialItems);
            // The steps the player reads and passes with a button: no script advances them.
            foreach (int step in new[] { 1, 2, 8, 10, 12, 15, 19, 21 })
                GameButton("NextButton", tutorialItems[step].tutorialObject.transform).onClick.AddPersistentListener(tutorial, "ChangeCurrentTutorialProgress");
            var skills = AddManager<SkillManager>().Set("gameData", GameData);
            skills.characterUpgradesData = DataAssets.Load<CharacterUpgradesData>("CharacterUpgradesData");
            skills.tradeUpgradesData = DataAssets.Load<TradeUpgradesData>("TradeUpgradesData");
            AddManager<StorageManager>();
            AddManager<PersonalStorage>();
            AddManager<VehicleManager>().Set("gameData", GameData);

            var canvas = Make("MainCanvas");
            ComputerCanvas = Make("ComputerCanvas", canvas.transform);
            canvas.AddComponent<MainCanvasManager>().Set("computerCanvas", ComputerCanvas);

            var bank = Make("BankPage", ComputerCanvas.transform).AddComponent<BankUiController>();
            // The loan form lives on the page that Refresh hides while a loan is active.
            var form = Make("BankForm", bank.transform);
            var amount = Make("InputText", form.transform, typeof(Image)).AddComponent<InputField>();
            amount.contentType = InputField.ContentType.DecimalNumber;
            bank.Set("bankPage", form).Set("inputText", amount).Set("getLoanButton", GameButton("GetLoanButton", form.transform))
                .Set("backGround", Make("BackGround", bank.transform));
            // The pay buttons live on the page that shows only while a loan is active.
            var loan = Make("LoanPage", bank.transform);
            bank.Set("loanPage", loan).Set("payButton", GameButton("PayButton", loan.transform))
                .Set("payAllButton", GameButton("PayAllButton", loan.transform));
            Placeholders.Fill(bank.gameObject);
            Click(bank, "getLoanButton", "GetLoan");
            Click(bank, "payButton", "PayWeeklyLoan");
            Click(bank, "payAllButton", "PayAllLoan");
            amount.onValueChanged.AddPersistentListener(bank, "BankInputChanges");
            GameButton("MinButton", form.transform).onClick.AddPersistentListener(bank, "GetMinLoan");
            GameButton("MaxButton", form.transform).onClick.AddPersistentListener(bank, "GetMaxLoan");
            GameButton("CloseButton", Field<GameObject>(bank, "backGround").transform).onClick.AddPersistentListener(bank, "Close");
            // The bank starts closed; the computer's bank button opens it with its limits.
            foreach (var page in new[] { "backGround", "loadingPage", "bankPage", "loanPage" }) Field<GameObject>(bank, page).SetActive(false);
            GameButton("BankButton", ComputerCanvas.transform).onClick.AddPersistentListener(bank, "Refresh");
            AddManager<BankManager>().Set("gameData", GameData).Set("bankUiController", bank);

            var tools = Make("ToolsPage", ComputerCanvas.transform).AddComponent<ToolsUpgradePageController>()
                .Set("toolsData", DataAssets.Load<ToolsData>("ToolsData")).Set("gameData", GameData);
            Placeholders.Fill(tools.gameObject);
            GameButton("CloseButton", tools.transform).onClick.AddPersistentListener(tools, "ClosePage");
            GameButton("ToolsButton", ComputerCanvas.transform).onClick.AddPersistentListener(tools.gameObject, "SetActive", true);
            Click(tools, "repairToolUpgradeButton", "UpgradeRepair");
            Click(tools, "scannerToolUpgradeButton", "UpgradeScanner");

            // The skills page: a button a skill, in the order of gameData's skill flags.
            var skillData = DataAssets.Load<SkillData>("SkillData");
            skills.Set("skillData", skillData);
            var skillsPage = Make("SkillsPage", ComputerCanvas.transform);
            for (int i = 0; i < skillData.characterSkills.Count; i++)
                GameButton(skillData.characterSkills[i].skillName, skillsPage.transform).onClick.AddPersistentListener(skills, "BuyCharacterSkill", i);
            for (int i = 0; i < skillData.tradeSkills.Count; i++)
                GameButton(skillData.tradeSkills[i].skillName, skillsPage.transform).onClick.AddPersistentListener(skills, "BuyTradeSkill", i);
        }

        /// <summary>The value of a serialized field.</summary>
        public static T Field<T>(object target, string field)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return (T)f.GetValue(target);
            }
            throw new System.MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Wires the button in the given field to a method of target, as the scene's OnClick list does.</summary>
        public static void Click(Component target, string buttonField, string method, object argument = null)
        {
            var button = Field<Button>(target, buttonField);
            if (argument == null) button.onClick.AddPersistentListener(target, method);
            else button.onClick.AddPersistentListener(target, method, argument);
        }
    }
}
