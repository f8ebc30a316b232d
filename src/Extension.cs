/*
 * Adds a clear extension for InputField that selects the field and then empties its text.
 */
using UnityEngine.UI;

public static class Extension
{
    public static void clear(this InputField inputfield)
    {
        inputfield.Select();
        inputfield.text = string.Empty;
    }
}
