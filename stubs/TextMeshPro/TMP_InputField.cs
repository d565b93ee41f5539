// Stand-in for TextMeshPro (TMPro input controls): TMP_InputField with its events and validation of typed
// characters, TMP_InputValidator, TMP_InputField_Custom and TMP_Dropdown; they hold state, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    [Serializable]
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable, ISubmitHandler
    {
        public enum CharacterValidation { None, Digit, Integer, Decimal, Alphanumeric, Name, EmailAddress, CustomValidator }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SelectionEvent : UnityEvent<string> { }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public TMP_Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public CharacterValidation characterValidation = CharacterValidation.None;
        public TMP_InputValidator inputValidator;
        public OnValidateInput onValidateInput;
        public TouchScreenKeyboardType keyboardType;

        public SubmitEvent onEndEdit = new SubmitEvent();
        public SubmitEvent onSubmit = new SubmitEvent();
        public SelectionEvent onSelect = new SelectionEvent();
        public SelectionEvent onDeselect = new SelectionEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        [SerializeField] protected string m_Text = string.Empty;
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (m_Text == v) return;
                m_Text = v;
                if (caretPosition > v.Length) caretPosition = v.Length;
                if (textComponent != null) textComponent.text = m_Text;
                if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
                onValueChanged.Invoke(m_Text);
            }
        }

        public bool isFocused { get; private set; }
        public int caretPosition { get; set; }

        public void ActivateInputField()
        {
            if (isFocused) return;
            isFocused = true;
            caretPosition = m_Text.Length;
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            ActivateInputField();
            onSelect.Invoke(m_Text);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            onDeselect.Invoke(m_Text);
        }

        // Enter on the field: submits the text and ends the edit.
        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            onSubmit.Invoke(m_Text);
            DeactivateInputField();
        }

        /// <summary>Types the characters one by one as a user would: each goes through the character limit,
        /// the validation (a custom validator edits the text itself) and onValidateInput.</summary>
        public void SimulateTyping(string input)
        {
            if (!IsInteractable()) return;
            ActivateInputField();
            foreach (char c in input) ProcessChar(c);
        }

        public void ProcessChar(char c)
        {
            if (characterLimit > 0 && m_Text.Length >= characterLimit) return;
            if (characterValidation == CharacterValidation.CustomValidator && inputValidator != null)
            {
                string edited = m_Text;
                int pos = caretPosition;
                inputValidator.Validate(ref edited, ref pos, c);
                text = edited;
                caretPosition = Mathf.Clamp(pos, 0, m_Text.Length);
                return;
            }
            char ch = Validate(m_Text, caretPosition, c);
            if (onValidateInput != null) ch = onValidateInput(m_Text, caretPosition, ch);
            if (ch == '\0') return;
            int at = Mathf.Clamp(caretPosition, 0, m_Text.Length);
            text = m_Text.Insert(at, ch.ToString());
            caretPosition = at + 1;
        }

        protected char Validate(string text, int pos, char ch)
        {
            switch (characterValidation)
            {
                case CharacterValidation.Digit: return char.IsDigit(ch) ? ch : '\0';
                case CharacterValidation.Integer: return char.IsDigit(ch) || (ch == '-' && pos == 0 && !text.Contains("-")) ? ch : '\0';
                case CharacterValidation.Decimal: return char.IsDigit(ch) || (ch == '.' && !text.Contains(".")) || (ch == '-' && pos == 0 && !text.Contains("-")) ? ch : '\0';
                case CharacterValidation.Alphanumeric: return char.IsLetterOrDigit(ch) ? ch : '\0';
                case CharacterValidation.Name: return char.IsLetter(ch) || (ch == ' ' && pos > 0 && text[pos - 1] != ' ') ? ch : '\0';
                case CharacterValidation.EmailAddress: return char.IsLetterOrDigit(ch) || "@.!#$%&'*+-/=?^_`{|}~".IndexOf(ch) >= 0 ? ch : '\0';
                default: return ch;
            }
        }
    }

    public class TMP_InputField_Custom : TMP_InputField { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();

        // The option list is never opened headless.
        public bool IsExpanded { get { return false; } }

        [SerializeField] private int m_Value;
        public int value
        {
            get { return m_Value; }
            set
            {
                int newValue = Math.Max(0, Math.Min(value, options.Count - 1));
                if (m_Value == newValue) return;
                m_Value = newValue;
                onValueChanged.Invoke(m_Value);
            }
        }
    }
}
