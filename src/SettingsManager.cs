/*
 * Drives the pause and settings UI: it switches between the resume buttons and the settings panel
 * and between the graphic and audio tabs, and shows warning dialogs before leaving or reloading.
 * Whether menu is assigned separates main-menu use from in-game use. With menu, the continue
 * button is toggled and exit quits at once; without it, exit and cancel go through the warning
 * panels. The language list is built once from the Languages enum and later mapped back to it by
 * dropdown index.
 */
using Assets.SimpleLocalization;
using Assets.SimpleLocalization.Scripts;
using Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    [SerializeField]
    private MainMenu menu;

    [Header("Panels")]
    [SerializeField]
    private GameObject settingsPangel;
    [SerializeField]
    private GameObject graphicSettingsPanel;
    [SerializeField]
    private GameObject audioSettingsPanel;
    [SerializeField]
    private GameObject loadLastSaveWarning;
    [SerializeField]
    private GameObject exitMainMenuWarning;
    [SerializeField]
    private GameObject exitWarning;

    [Header("Resume Panel Items")]
    [SerializeField]
    private List<GameObject> buttons;
    [SerializeField]
    private List<GameObject> carButtons;
    [SerializeField]
    private GameObject continueButton;

    [Header("Audio Settings Items")]
    [SerializeField]
    [Header("Grahic Settings Items")]
    private Slider audioSlider;
    [SerializeField]
    private TMP_Dropdown languageDropdown;

    [Header("UiItems")]
    [SerializeField]
    private GameObject graphicSign;
    [SerializeField]
    private GameObject audioSign;

    private List<string> languages;

    GameData gameData;

    private void Awake()
    {
        languages = Enum.GetValues(typeof(Languages)).Cast<Languages>().Select(v => v.ToString()).ToList();
    }

    // Start is called before the first frame update
    void Start()
    {
        gameData = Managers.SaveManager.Instance.GetGameData();
    }

    private void OnEnable()
    {
        // Each time the object is enabled, it reopens on the resume view with warnings hidden.
        BackResumePanel();
    }

    public void OpenSettingsPanel()
    {
        foreach(GameObject o in buttons)
        {
            o.SetActive(false);
        }

        if (menu)
        {
            menu.CloseContinueButton();
        }

        settingsPangel.SetActive(true);
        OpenGraphicSettings();
    }

    public void BackResumePanel()
    {
        if (carButtons.Count > 0)
        {
            // carButtons is indexed by gallery car position, so it needs an entry for every
            // gallery car; only purchased cars get a visible button.
            List<Item> cars = VehicleManager.Instance.GetGalleryCars();
            for (int i = 0; i < cars.Count; i++)
            {
                carButtons[i].SetActive(cars[i].isPurchased);
            }
        }
        if (menu)
        {
            menu.OpenContinueButton();
        }
        settingsPangel.SetActive(false);
        foreach(GameObject o in buttons)
        {
            o.SetActive(true);
        }
        CancelWarning();
    }

    public void OpenGraphicSettings()
    {
        graphicSettingsPanel.SetActive(true);
        graphicSign.SetActive(true);

        audioSettingsPanel.SetActive(false);
        audioSign.SetActive(false);
    }

    public void OpenAudioSettings()
    {
        audioSlider.value = AudioListener.volume;

        // Options are rebuilt on every open so their text follows the current localization.
        // gameData from Start must already be loaded here.
        languageDropdown.options.Clear();

        foreach(string v in languages)
        {
            languageDropdown.options.Add(new TMP_Dropdown.OptionData { text = LocalizationManager.Localize(v) });
            if (v == gameData.language)
            {
                languageDropdown.value = languages.IndexOf(v);
            }
        }

        graphicSettingsPanel.SetActive(false);
        graphicSign.SetActive(false);

        audioSettingsPanel.SetActive(true);
        audioSign.SetActive(true);
    }



    public void SaveAudioSettings()
    {
        AudioListener.volume = audioSlider.value;

        // The dropdown index is cast straight to Languages, so it lines up only while the enum's
        // values run 0, 1, 2 in the order Enum.GetValues lists them.
        Languages selectedLanguage = (Languages) languageDropdown.value;

        // This changes the shared GameData in memory and switches the active localization
        // language.
        gameData.language = selectedLanguage.ToString();
        LocalizationManager.Language = gameData.language;
    }

    public void SaveGame()
    {
        Managers.SaveManager.Instance.SavePosAndRotOfItems();
    }

    public void MainMenu()
    {
        exitMainMenuWarning.SetActive(true);
    }

    public void GoToMenu()
    {
        // Time.timeScale survives scene loads, so it is reset to 1 here in case the game was
        // paused.
        Time.timeScale = 1;
        SceneManager.LoadScene("MainMenuV2");
    }

    public void LoadLastSave()
    {
        loadLastSaveWarning.SetActive(true);
    }

    public void LoadSave()
    {
        Time.timeScale = 1;
        // Reloading the active scene throws away its current runtime state.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ExitButton()
    {
        if (!menu)
        {
            exitWarning.SetActive(true);
            return;
        }

        ExitApplication();
    }

    public void CancelWarning()
    {
        // In the main menu, the warning panels are left untouched.
        if (menu)
        {
            return;
        }
        exitMainMenuWarning.SetActive(false);
        loadLastSaveWarning.SetActive(false);
        exitWarning.SetActive(false);
    }

    public void ExitApplication()
    {
        Application.Quit();
    }
}
