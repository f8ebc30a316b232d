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
        float sliderValue = sensitivitySlider.value;
        sensitivityText.text = sliderValue.ToString("0.#");

        carCamSensitivitySlider.value = carCamSensitivity;
        sliderValue = carCamSensitivitySlider.value;
        // sliderValue minus its absolute value is never positive, so this always turns it into
        // Mathf.Abs(sliderValue). A negative slider value shows without its sign.
        if (sliderValue - Mathf.Abs(sliderValue) < 0.1f) sliderValue = Mathf.Abs(sliderValue);
        carCamsensitivityText.text = sliderValue.ToString("0.#");


        // The dropdown reads the live quality setting, not gameData.vsync.
        vsyncDropdown.value = QualitySettings.vSyncCount;

    }

    public void OnValueChanged()
    {
        float sliderValue = sensitivitySlider.value;
        sensitivityText.text = sliderValue.ToString("0.#");
        gameData.mouseSensitivity = sensitivitySlider.value;

        sliderValue = carCamSensitivitySlider.value;
        carCamsensitivityText.text = sliderValue.ToString("0.#");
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
