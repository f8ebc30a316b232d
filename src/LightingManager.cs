/*
 * Runs the day clock in play mode and darkens the scene toward night. Time advances in real
 * seconds, with oneDayTime seconds mapped to 24 hours, and each frame writes a formatted clock
 * string and an hour value to Clock. At hour 20 it fades the post-processing gain, light intensity
 * and light rotation over 5 s and tells the main canvas, once per instance. From hour 23 the clock
 * stops and reads Midnight. ExecuteAlways makes Update run in the editor too, but time moves only
 * while playing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

[ExecuteAlways]
public class LightingManager : MonoBehaviour
{
    [SerializeField] Light DirectionalLight;
    [SerializeField] LightingPreset Preset;

    float currentTime;
    [SerializeField, Range(0, 24)] float TimeOfDay;
    /// <summary>
    /// Real seconds for a full 24-hour day.
    /// </summary>
    [SerializeField] float oneDayTime = 4f;

    [SerializeField] MeshRenderer skyRenderer;

    LiftGammaGain gain;

    [SerializeField] VolumeProfile profile;

    Material material;

    bool midnight;

    private void Start()
    {
        if (profile.TryGet<LiftGammaGain>(out gain))
        {
            gain.gain.overrideState = true;
            // The gain's w component starts at 0.24, and the night fade later moves it to -0.35.
            gain.gain.SetValue(new Vector4Parameter(new Vector4(1f, 1f, 1f, 0.24f)));
        }

        DirectionalLight.intensity = 1f;
        TimeOfDay = 6f;
        // Converts hour 6 to elapsed seconds: with oneDayTime 4, 6 / 24 * 4 = 1 s.
        currentTime = (TimeOfDay / 24) * oneDayTime;
    }

    private void Update()
    {
        if (Preset == null)
        {
            return;
        }


        if (Application.isPlaying)
        {
            // The hour is checked before time advances, so once it reaches 23 the time stops
            // moving and the clock stays on Midnight.
            int currentIntTime = Mathf.FloorToInt(Mathf.Lerp(0f, 24f, currentTime / oneDayTime));

            if (currentIntTime >= 23)
            {
                Clock.currentTime = "Midnight";
                return;
            }

            currentTime += Time.deltaTime;
            if (currentTime >= oneDayTime)
            {
                currentTime = 0;
            }
            TimeOfDay = Mathf.Lerp(0, 24, currentTime / oneDayTime);
            int hour = Mathf.FloorToInt(TimeOfDay);
            // The fraction is divided by 1.01 before scaling to minutes, so a fraction of 0.5
            // gives about 29.7, shown as 30. The largest shown value is 59.
            float minutes = ((TimeOfDay - hour) / 1.01f) * 60;

            // Pads a single digit: below 9.5 the F0 rounding gives 0 to 9, so 5.2 shows as 05.
            string zero = minutes < 9.5f ? "0" : "";

            Clock.currentTime = hour.ToString() + " : " + zero + minutes.ToString("F0");

            Clock.time = TimeOfDay;

            // Before hour 20 nothing else happens, and the midnight flag lets the darkening run
            // only once.
            if (TimeOfDay < 20)
            {
                return;
            }
            else
            {
                if (midnight)
                {
                    return;
                }
                else
                {
                    midnight = true;

                    if (profile.TryGet<LiftGammaGain>(out gain))
                    {
                        gain.gain.overrideState = true;

                        // A local copy is tweened from 0.24 to -0.35 over 5 s and written back
                        // into the gain on each update.
                        float gainValue = 0.24f;

                        DOTween.To(() => gainValue, x => gainValue = x, -0.35f, 5f).OnUpdate(() =>
                        {
                            gain.gain.SetValue(new Vector4Parameter(new Vector4(1f, 1f, 1f, gainValue)));
                        });
                    }


                    // Over the same 5 s the light fades to zero intensity and turns to a fixed low
                    // angle.
                    DOTween.To(() => DirectionalLight.intensity, x => DirectionalLight.intensity = x, 0, 5);
                    DirectionalLight.transform.DOLocalRotate(new Vector3(270, 170, 0), 5f);

                    MainCanvasManager.Instance.Midnigt();
                }
            }
        }
    }

    /// <summary>
    /// Maps a day fraction from 0 to 1 onto the preset gradients and the sun angle: 0.25 gives an x
    /// angle of 0, and 0.5 gives 90.
    /// </summary>
    private void UpdateLighting(float timePercent)
    {
        RenderSettings.ambientLight = Preset.AmbientColor.Evaluate(timePercent);
        RenderSettings.fogColor = Preset.FogColor.Evaluate(timePercent);

        if (DirectionalLight != null)
        {
            DirectionalLight.color = Preset.DirectionalColor.Evaluate(timePercent);
            DirectionalLight.transform.localRotation = Quaternion.Euler(new Vector3((timePercent * 360f) - 90f, 170f, 0));
        }

    }

    /// <summary>
    /// In the editor, an empty light reference is filled from the scene's sun, or else from the
    /// first directional light found. A reference that is already set is kept.
    /// </summary>
    private void OnValidate()
    {
        if (DirectionalLight != null)
        {
            return;
        }

        if (RenderSettings.sun != null)
        {
            DirectionalLight = RenderSettings.sun;
        }
        else
        {
            Light[] lights = FindObjectsOfType<Light>();
            foreach (Light light in lights)
            {
                if (light.type == LightType.Directional)
                {
                    DirectionalLight = light;
                    return;
                }
            }
        }
    }
}
