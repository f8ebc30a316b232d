using Managers;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Counts the days played in the demo and shows the end screen once playableDayCount is reached.
/// </summary>
public class DemoManager : MonoBehaviour
{
    public static DemoManager Instance;

    [SerializeField] GameObject canvas;

    GameData gameData;

    [SerializeField] int playableDayCount;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        canvas.SetActive(false);
    }

    private void Start()
    {
        gameData = SaveManager.Instance.GetGameData();

        // A save that has already reached the limit shows the end screen straight away on load.
        if (gameData.demoDayCount >= playableDayCount)
        {
            DemoDone();
        }
    }

    /// <summary>
    /// Adds a day and returns true once the limit is reached; it does not show the screen itself.
    /// </summary>
    public bool ChangeCountOfDay()
    {
        gameData.demoDayCount += 1;

        if (gameData.demoDayCount >= playableDayCount)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Holds the player behind the end screen, after the last sleep and on a load at the limit.
    /// </summary>
    public void DemoDone()
    {
        canvas.SetActive(true);
        // With the HUD hidden neither the tablet nor the pause menu opens over the end screen.
        MainCanvasManager.Instance.HideHud();
        PlayerController.instance.Sleep();
        // Frees the cursor so the end-screen buttons can be clicked.
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = true;
    }

    public void MainMenu()
    {
        SceneManager.LoadScene(0);
    }

    public void Exit()
    {
        Application.Quit();
    }

    public void Discord()
    {
        Application.OpenURL("https://discord.gg/YOUR_INVITE_CODE");
    }

    public void SteamWhislist()
    {
        Application.OpenURL("steam://openurl/https://store.steampowered.com/app/YOUR_APP_ID/Storage_Hustle/");
    }
}
