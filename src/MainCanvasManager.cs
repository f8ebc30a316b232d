using Assets.SimpleLocalization.Scripts;
using DG.Tweening;
using Managers;
using Storage;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main canvas: the HUD with its key prompts, hold fill, car card and notices, and the
/// computer, tablet, live auction and pause screens that replace it.
/// </summary>
public class MainCanvasManager : MonoBehaviour
{
    public static MainCanvasManager Instance;

    [Header("Player Profile")]
    public string profileName = "You";
    public Sprite profileImage;

    [Header("Hud")]
    [SerializeField] private GameObject hudPanel;
    [SerializeField] private GameObject saveAnimObject;
    [SerializeField] private GameObject midnightPanel;
    [SerializeField] private Image fillImage;

    [Header("Key Info")]
    [SerializeField] private GameObject keyInfoPanel;
    [SerializeField] private Text keyText;
    [SerializeField] private Text infoText;
    [SerializeField] private GameObject secondKeyInfoPanel;
    [SerializeField] private Text secondKeyText;
    [SerializeField] private Text secondInfoText;

    [Header("Car Info")]
    [SerializeField] private GameObject carInfoPanel;
    [SerializeField] private Text carNameText;
    [SerializeField] private Text carPriceText;
    [SerializeField] private Text carDescriptionText;
    [SerializeField] private GameObject carOwnedObject;

    [Header("Screens")]
    [SerializeField] private GameObject computerCanvas;
    [SerializeField] private GameObject bidCanvas;
    [SerializeField] private F2FBidController f2FBidController;
    [SerializeField] private GameObject pauseMenu;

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

        saveAnimObject.SetActive(false);
        midnightPanel.SetActive(false);
        keyInfoPanel.SetActive(false);
        secondKeyInfoPanel.SetActive(false);
        carInfoPanel.SetActive(false);
        computerCanvas.SetActive(false);
        bidCanvas.SetActive(false);
        fillImage.fillAmount = 0;
        fillImage.gameObject.SetActive(false);
    }

    private void Start()
    {
        InputManager.Instance.AssignInputAction(KeyCode.Escape, PauseMenu);
    }

    /// <summary>
    /// Escape pauses only over the HUD (no computer, tablet, sign or auction screen open), and
    /// resumes while the pause menu shows.
    /// </summary>
    private void PauseMenu()
    {
        if (pauseMenu.activeSelf)
        {
            ClosePauseMenu();
        }
        else if (hudPanel.activeSelf)
        {
            HideHud();
            pauseMenu.SetActive(true);
            Time.timeScale = 0;
            UnlockCursor();
        }
    }

    public void ClosePauseMenu()
    {
        pauseMenu.SetActive(false);
        hudPanel.SetActive(true);
        Time.timeScale = 1;
        LockCursor();
    }

    public bool HudIsActive()
    {
        return hudPanel.activeSelf;
    }

    /// <summary>
    /// A screen that ends play, such as the demo's end screen, replaces the HUD for good.
    /// </summary>
    public void HideHud()
    {
        HideKeyInfo();
        hudPanel.SetActive(false);
    }

    public void ShowSaveAnim()
    {
        CancelInvoke(nameof(HideSaveAnim));
        saveAnimObject.SetActive(true);
        Invoke(nameof(HideSaveAnim), 2f);
    }

    private void HideSaveAnim()
    {
        saveAnimObject.SetActive(false);
    }

    /// <summary>
    /// The second key line shows only for boxes, which can be both picked up and used.
    /// </summary>
    public void ShowKeyInfo(KeyCode key, bool isBox, KeyCode secondKey, string info, string secondInfo)
    {
        keyText.text = key.ToString();
        infoText.text = LocalizationManager.Localize(info);
        keyInfoPanel.SetActive(true);

        if (isBox)
        {
            secondKeyText.text = secondKey.ToString();
            secondInfoText.text = LocalizationManager.Localize(secondInfo);
        }
        secondKeyInfoPanel.SetActive(isBox);
    }

    public void HideKeyInfo()
    {
        keyInfoPanel.SetActive(false);
        secondKeyInfoPanel.SetActive(false);
    }

    public void Midnigt()
    {
        midnightPanel.SetActive(true);
        Invoke(nameof(HideMidnight), 5f);
    }

    private void HideMidnight()
    {
        midnightPanel.SetActive(false);
    }

    public void OpemComputer()
    {
        HideKeyInfo();
        hudPanel.SetActive(false);
        computerCanvas.SetActive(true);
        UnlockCursor();
    }

    public void CloseComputer()
    {
        computerCanvas.SetActive(false);
        hudPanel.SetActive(true);
        LockCursor();
    }

    /// <summary>
    /// The tablet shows the computer's pages.
    /// </summary>
    public void OpenTablet()
    {
        HideKeyInfo();
        hudPanel.SetActive(false);
        computerCanvas.SetActive(true);
        UnlockCursor();
    }

    public void CloseTablet()
    {
        computerCanvas.SetActive(false);
        hudPanel.SetActive(true);
        LockCursor();
    }

    /// <summary>
    /// The player is held still with a free cursor while the auction runs.
    /// </summary>
    public void OpenBid(BidData bidData, Transform storageTransform, StorageData storageData)
    {
        HideKeyInfo();
        hudPanel.SetActive(false);
        bidCanvas.SetActive(true);
        PlayerController.instance.Trading();
        f2FBidController.SelectBid(bidData, storageTransform, storageData);
    }

    public void CloseBid()
    {
        bidCanvas.SetActive(false);
        hudPanel.SetActive(true);
        PlayerController.instance.FinishTrade();
    }

    /// <summary>
    /// Fills the hold bar from empty to full over duration seconds.
    /// </summary>
    public void UseFill(float duration)
    {
        fillImage.DOKill();
        fillImage.fillAmount = 0;
        fillImage.gameObject.SetActive(true);
        fillImage.DOFillAmount(1f, duration);
    }

    public void UnUse()
    {
        fillImage.DOKill();
        fillImage.fillAmount = 0;
        fillImage.gameObject.SetActive(false);
    }

    public void ChangeDay(int bedId)
    {
        HideKeyInfo();
        hudPanel.SetActive(false);
        DailyReportUiController.instance.ShowDailyReport(bedId);
    }

    /// <summary>
    /// owned is true for the player's own cars and false for the gallery's cars on sale.
    /// </summary>
    public void OpenCarInfoPanel(string carName, float price, string description, bool owned)
    {
        carNameText.text = LocalizationManager.Localize(carName);
        carPriceText.text = "$" + price.ToString("F0");
        carDescriptionText.text = LocalizationManager.Localize(description);
        carOwnedObject.SetActive(owned);
        carInfoPanel.SetActive(true);
    }

    public void HideCarInfoPanel()
    {
        carInfoPanel.SetActive(false);
    }

    public void OpenEditSign()
    {
        HideKeyInfo();
        hudPanel.SetActive(false);
        UnlockCursor();
    }

    public void EditSignClosed()
    {
        hudPanel.SetActive(true);
        LockCursor();
    }

    private void UnlockCursor()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }

    private void LockCursor()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }
}
