using Assets.SimpleLocalization.Scripts;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows one notice at a time; a new notice replaces the old one and restarts the timer.
/// </summary>
public class NotificationController : MonoBehaviour
{
    public static NotificationController instance;

    [SerializeField] private GameObject panel;
    [SerializeField] private Text notificationText;
    [SerializeField] private float showTime = 3f;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        panel.SetActive(false);
    }

    /// <summary>
    /// Takes a localization key or text that is already localized; a text that is not a key
    /// comes back unchanged.
    /// </summary>
    public void SetNotification(string key)
    {
        CancelInvoke(nameof(HideNotification));
        notificationText.text = LocalizationManager.Localize(key);
        panel.SetActive(true);
        Invoke(nameof(HideNotification), showTime);
    }

    private void HideNotification()
    {
        panel.SetActive(false);
    }
}
