// Replacement for Unity Visual Scripting's XColor.ToHexString (Unity.VisualScripting), written from the game's calls: "RRGGBB" for rich-text color tags.
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class XColor
    {
        /// <summary>The colour as six upper-case hex digits, red, green, blue (no '#', no alpha).</summary>
        public static string ToHexString(this Color color)
            => Byte(color.r).ToString("X2") + Byte(color.g).ToString("X2") + Byte(color.b).ToString("X2");

        static byte Byte(float v) => (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f);
    }
}
