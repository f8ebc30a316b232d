// The main menu scene (MainMenuV2): the save manager, the menu with its continue button and the settings; and the settings panel both scenes share.
using System.Collections.Generic;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the main menu. The save manager and the settings share one GameData asset.
        /// Passing a non-null MainMenu to BuildSettings leaves out the pause-only buttons.
        /// </summary>
        static partial void BuildMenu()
        {
            // This is the same GameData instance the graphics SettingsController later receives,
            // so both objects hold the same asset.
            var gameData = DataAssets.Load<GameData>("GameData");
            var managers = Make("Managers");
            Make("SaveManager", managers.transform).AddComponent<SaveManager>().Set("gameData", gameData);

            var canvas = Make("MainMenuCanvas");
            var continueButton = Make("ContinueButton", canvas.transform, typeof(Image), typeof(Button));
            var menu = canvas.AddComponent<MainMenu>().Set("continueButton", continueButton);
            // The listener is stored on the button and names MainMenu's Continue method as a
            // string, so it must match that method's name.
            continueButton.GetComponent<Button>().onClick.AddPersistentListener(menu, "Continue");
            // With a menu, the resume panel gets only the settings and exit buttons, two in all.
            BuildSettings("Settings", canvas.transform, gameData, menu);
        }

        /// <summary>
        /// The settings: the resume buttons (the menu's, or the pause menu's with resume, save, load and main menu, under
        /// the main canvas, which opens and closes it), the graphics tab (SettingsController), the audio tab and the
        /// warnings. The car buttons the resume panel can show have no handler in the scripts: none are built.
        /// </summary>
        static SettingsManager BuildSettings(string name, Transform parent, GameData gameData, MainMenu menu)
        {
            var root = Make(name, parent);
            var settings = root.AddComponent<SettingsManager>();

            // This local helper makes a button with an Image and a Button whose click calls the
            // named method on the target.
            GameObject MakeButton(string buttonName, Transform at, Object target, string method)
            {
                var button = Make(buttonName, at, typeof(Image), typeof(Button));
                button.GetComponent<Button>().onClick.AddPersistentListener(target, method);
                return button;
            }

            // This collects the resume panel's buttons in creation order for SettingsManager's
            // buttons list. For the pause menu that is six: resume, save, load, settings, main
            // menu, exit.
            var buttons = new List<GameObject>();
            // A null menu means the pause menu. The parent must carry a MainCanvasManager, whose
            // ClosePauseMenu the resume button calls.
            if (menu == null)
            {
                var resume = Make("ResumeButton", root.transform, typeof(Image), typeof(Button));
                resume.GetComponent<Button>().onClick.AddPersistentListener(parent.GetComponent<MainCanvasManager>(), "ClosePauseMenu");
                // The resume button is both the continueButton and the first entry of buttons.
                settings.Set("continueButton", resume);
                buttons.Add(resume);
                buttons.Add(MakeButton("SaveButton", root.transform, settings, "SaveGame"));
                buttons.Add(MakeButton("LoadLastSaveButton", root.transform, settings, "LoadLastSave"));
            }
            buttons.Add(MakeButton("SettingsButton", root.transform, settings, "OpenSettingsPanel"));
            if (menu == null) buttons.Add(MakeButton("MainMenuButton", root.transform, settings, "MainMenu"));
            buttons.Add(MakeButton("ExitButton", root.transform, settings, "ExitButton"));

            // The tabs, back button and both settings pages live under this panel, which is hidden
            // at the end until OpenSettingsPanel shows it.
            var panel = Make("SettingsPanel", root.transform);
            MakeButton("GraphicsTab", panel.transform, settings, "OpenGraphicSettings");
            MakeButton("AudioTab", panel.transform, settings, "OpenAudioSettings");
            MakeButton("BackButton", panel.transform, settings, "BackResumePanel");

            var graphics = Make("GraphicSettings", panel.transform).AddComponent<SettingsController>();
            graphics.gameData = gameData;
            // Both sensitivity sliders share the 0.1 to 5 range and report every change to the
            // same OnValueChanged on the SettingsController.
            Slider SensitivitySlider(string sliderName)
            {
                var slider = Make(sliderName, graphics.transform, typeof(Image), typeof(Slider)).GetComponent<Slider>();
                slider.minValue = 0.1f;
                slider.maxValue = 5f;
                slider.onValueChanged.AddPersistentListener(graphics, "OnValueChanged");
                return slider;
            }
            var vsync = Make("VsyncDropdown", graphics.transform, typeof(Image), typeof(Dropdown)).GetComponent<Dropdown>();
            // Option index 0 is Off and index 1 is On.
            vsync.AddOptions(new List<string> { "Off", "On" });
            graphics.Set("sensitivitySlider", SensitivitySlider("SensitivitySlider"))
                .Set("carCamSensitivitySlider", SensitivitySlider("CarCamSensitivitySlider")).Set("vsyncDropdown", vsync);
            // This Save goes to the SettingsController, while the audio page's Save goes to
            // SettingsManager's SaveAudioSettings.
            MakeButton("SaveButton", graphics.transform, graphics, "Save");

            var audio = Make("AudioSettings", panel.transform);
            // The volume slider keeps its default range and has no listener of its own;
            // SettingsManager receives it as audioSlider.
            var volume = Make("VolumeSlider", audio.transform, typeof(Image), typeof(Slider)).GetComponent<Slider>();
            var language = Make("LanguageDropdown", audio.transform, typeof(Image), typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
            MakeButton("SaveButton", audio.transform, settings, "SaveAudioSettings");

            // This builds a confirmation dialog: Yes calls the given SettingsManager method and No
            // calls CancelWarning. Each dialog starts inactive.
            GameObject Warning(string warningName, string yesMethod)
            {
                var warning = Make(warningName, root.transform);
                MakeButton("YesButton", warning.transform, settings, yesMethod);
                MakeButton("NoButton", warning.transform, settings, "CancelWarning");
                warning.SetActive(false);
                return warning;
            }

            // This hands SettingsManager its references by field name. Each Warning call builds
            // its dialog here, and carButtons gets an empty list.
            settings.Set("menu", menu).Set("settingsPangel", panel).Set("graphicSettingsPanel", graphics.gameObject)
                .Set("audioSettingsPanel", audio).Set("loadLastSaveWarning", Warning("LoadLastSaveWarning", "LoadSave"))
                .Set("exitMainMenuWarning", Warning("MainMenuWarning", "GoToMenu")).Set("exitWarning", Warning("ExitWarning", "ExitApplication"))
                .Set("buttons", buttons).Set("carButtons", new List<GameObject>()).Set("audioSlider", volume).Set("languageDropdown", language)
                .Set("graphicSign", Make("GraphicSign", panel.transform)).Set("audioSign", Make("AudioSign", panel.transform));
            // The panel is hidden only after every reference is set, so the settings start closed
            // while SettingsManager still holds the panel and its pages.
            panel.SetActive(false);
            return settings;
        }
    }
}
