/*
 * A text field that checks each new value against an optional regular expression, which comes from
 * the UXML Regex attribute. When the value does not match, the field adds the error class to its
 * inner text input and does not raise OnValueChanged. When it matches, the field removes the class
 * and raises the event with the new value.
 */
using System;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class CustomTextField : TextField
    {
        public new class UxmlFactory : UxmlFactory<CustomTextField, UxmlTraits> { }

        public new class UxmlTraits : TextField.UxmlTraits
        {
            readonly UxmlStringAttributeDescription m_RegexAttribute
                = new() { name = "Regex" };
            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                (ve as CustomTextField).Regex = m_RegexAttribute.GetValueFromBag(bag, cc);
            }
        }

        public CustomTextField()
        {
            // Because the callback is registered in the constructor, it also runs for values set
            // from code, not only for typing.
            RegisterValueChangedCallback(OnValueChangedInternal);
        }

        private void OnValueChangedInternal(ChangeEvent<string> evt)
        {
            // A null or empty Regex accepts every value. IsMatch looks for a match anywhere in the
            // text, so a pattern without ^ and $ also accepts input that merely contains a match.
            var isValid = string.IsNullOrEmpty(Regex) || System.Text.RegularExpressions.Regex.IsMatch(evt.newValue, Regex);
            this.Q("unity-text-input").EnableInClassList(errorUssName, !isValid);
            if (!isValid)
                return;
            OnValueChanged?.Invoke(evt.newValue);
        }

        public event Action<string> OnValueChanged;
        public const string errorUssName = "error";

        public string Regex { get; set; }
    }
}
