/*
 * An asset holding three gradients, for ambient, directional light and fog color, that are sampled
 * by a day fraction from 0 to 1.
 */
using UnityEngine;

[System.Serializable, CreateAssetMenu(fileName = "Lighting Preset", menuName = "Scriptables/Lighting Preset", order = 1)]
public class LightingPreset : ScriptableObject
{
    public Gradient AmbientColor;
    public Gradient DirectionalColor;
    public Gradient FogColor;
}
