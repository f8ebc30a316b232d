using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Binds the settings UI to GameData. Sensitivity changes apply at once, while vsync only applies
/// on Save.
/// </summary>
public class SettingsController : MonoBehaviour
{
    public GameData gameData;

    [Header("Sensitivity Items")]
    [SerializeField] Slider sensitivitySlider;
    [SerializeField] Text sensitivityText;

    [SerializeField] Slider carCamSensitivitySlider;
    [SerializeField] Text carCamsensitivityText;

    [Header("Vsync Items")]
    [SerializeField] Dropdown vsyncDropdown;
    
    private void OnEnable()
    {
        // Read first: setting a slider runs OnValueChanged, which stores both sliders' values.
        float carCamSensitivity = gameData.carCamSensitivity;
        sensitivitySlider.value = gameData.mouseSensitivity;
        float num = sensitivitySlider.value;
        sensitivityText.text = num.ToString("0.#");

        carCamSensitivitySlider.value = carCamSensitivity;
        num = carCamSensitivitySlider.value;
        // num minus its absolute value is never positive, so this always turns num into
        // Mathf.Abs(num). A negative slider value shows without its sign.
        if (num - Mathf.Abs(num) < 0.1f) num = Mathf.Abs(num);
        carCamsensitivityText.text = num.ToString("0.#");


        // The dropdown reads the live quality setting, not gameData.vsync.
        vsyncDropdown.value = QualitySettings.vSyncCount;

    }

    public void OnValueChanged()
    {
        float num = sensitivitySlider.value;
        sensitivityText.text = num.ToString("0.#");
        gameData.mouseSensitivity = sensitivitySlider.value;

        num = carCamSensitivitySlider.value;
        carCamsensitivityText.text = num.ToString("0.#");
        gameData.carCamSensitivity = carCamSensitivitySlider.value;
    }

    public void Save()
    {
        // The dropdown index is used directly as vSyncCount, so the options must be listed in
        // order 0, 1, 2 and so on.
        QualitySettings.vSyncCount = vsyncDropdown.value;
        gameData.vsync = vsyncDropdown.value;
    }
}
