using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The main menu; its continue button hides while the settings panel is open.
/// </summary>
public class MainMenu : MonoBehaviour
{
    [SerializeField] private GameObject continueButton;

    public void CloseContinueButton()
    {
        continueButton.SetActive(false);
    }

    public void OpenContinueButton()
    {
        continueButton.SetActive(true);
    }

    /// <summary>
    /// The settings changed in the menu are saved first, as the game scene reads the save file.
    /// </summary>
    public void Continue()
    {
        Managers.SaveManager.Instance.WriteData();
        SceneManager.LoadScene(1);
    }
}
