// Stand-in for TextMesh Pro (TMPro): only what the game's scripts use; nothing is drawn, the components keep their values and raise their events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] bool m_isRichText = true;

        public virtual string text { get => m_text; set => m_text = value ?? ""; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>A custom character filter for TMP_InputField (an asset).</summary>
    [Serializable]
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_CharacterLimit;
        [SerializeField] ContentType m_ContentType;
        [SerializeField] bool m_ReadOnly;
        [SerializeField] TMP_InputValidator m_InputValidator;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] SubmitEvent m_OnSubmit = new SubmitEvent();

        /// <summary>Setting it (as a script does) applies the character limit and raises onValueChanged if the text changed;
        /// as in TextMesh Pro, the validator filters what the player types, not what a script sets.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
        public ContentType contentType { get => m_ContentType; set => m_ContentType = value; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Host (the player's keys; not TextMesh Pro's API): types the characters at the end of the text, one key at a time;
        /// as TextMesh Pro does, a character the number content types do not allow is refused.</summary>
        public void Type(string typed)
        {
            foreach (char ch in typed)
                if (Allows(m_Text, ch)) text = m_Text + ch;
        }

        // TextMesh Pro's filter for the number content types: digits, a leading minus, and for DecimalNumber one decimal point.
        bool Allows(string current, char ch)
        {
            if (m_ContentType != ContentType.IntegerNumber && m_ContentType != ContentType.DecimalNumber) return true;
            if (ch >= '0' && ch <= '9') return true;
            if (ch == '-') return current.Length == 0;
            return m_ContentType == ContentType.DecimalNumber && (ch == '.' || ch == ',') && current.IndexOfAny(new[] { '.', ',' }) < 0;
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            [SerializeField] Sprite m_Image;
            public OptionData() { }
            public string text { get => m_Text; set => m_Text = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set => m_Options = value ?? new List<OptionData>(); }
        /// <summary>As in TextMesh Pro: ignored while there are no options, else clamped to them; onValueChanged is raised when it changes.</summary>
        public int value { get => m_Value; set => Set(value, true); }

        void Set(int input, bool sendCallback)
        {
            if (input == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, m_Options.Count - 1);
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }
    }
}
