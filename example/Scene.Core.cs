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
            AddManager<TutorialManagerScript>().Set("gameData", GameData).Set("tutorialItems", tutorialItems);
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
            Placeholders.Fill(bank.gameObject);
            Click(bank, "getLoanButton", "GetLoan");
            Click(bank, "payButton", "PayWeeklyLoan");
            Click(bank, "payAllButton", "PayAllLoan");
            Field<InputField>(bank, "inputText").onValueChanged.AddPersistentListener(bank, "BankInputChanges");
            AddManager<BankManager>().Set("gameData", GameData).Set("bankUiController", bank);

            var tools = Make("ToolsPage", ComputerCanvas.transform).AddComponent<ToolsUpgradePageController>()
                .Set("toolsData", DataAssets.Load<ToolsData>("ToolsData")).Set("gameData", GameData);
            Placeholders.Fill(tools.gameObject);
            Click(tools, "repairToolUpgradeButton", "UpgradeRepair");
            Click(tools, "scannerToolUpgradeButton", "UpgradeScanner");

            // The skills page: a button a skill, in the order of gameData's skill flags.
            var skillData = DataAssets.Load<SkillData>("SkillData");
            skills.Set("skillData", skillData);
            var skillsPage = Make("SkillsPage", ComputerCanvas.transform);
            for (int i = 0; i < skillData.characterSkills.Count; i++)
                Make(skillData.characterSkills[i].skillName, skillsPage.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(skills, "BuyCharacterSkill", i);
            for (int i = 0; i < skillData.tradeSkills.Count; i++)
                Make(skillData.tradeSkills[i].skillName, skillsPage.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddPersistentListener(skills, "BuyTradeSkill", i);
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
