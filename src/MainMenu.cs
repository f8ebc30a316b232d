using UnityEngine;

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
}
