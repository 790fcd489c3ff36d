/*
 * Binds a TextField to a UnityEvent and to IProvider<string>. OnStart forwards changes to
 * onValueChanged. A CustomTextField forwards through its regex-checked OnValueChanged event, so
 * rejected input is not forwarded; any other field forwards through the plain change callback. Set
 * runs the text through translateSO when one is assigned and then writes it on the main thread.
 * Writing the value this way raises the usual change path.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class UXTextField : UXElement<TextField>,IProvider<string>
    {
        [Header("Settings")]
        public TranslateSO translateSO;
        
        [Header("Events")]
        public UnityEvent<string> onValueChanged = new();
        public override void OnStart()
        {
            base.OnStart();
            
            if(visualElement is CustomTextField customTextField)
            {
                customTextField.OnValueChanged += OnValueChanged;
            }
            else
            {
                visualElement.RegisterValueChangedCallback(OnValueChanged);
            }
        }
        public async void Set(string t)
        {
            // The translation runs before the switch to the main thread, on whatever thread called
            // Set.
            if (translateSO)
                t = translateSO.GetAt(t, true);
            await UniTask.SwitchToMainThread(cancellationToken);
            // Assigning value, rather than using SetValueWithoutNotify, sends a change event,
            // which then reaches onValueChanged.
            visualElement.value = t;
        }
        /// <summary>
        /// The explicit implementation makes Get reachable only through an IProvider&lt;string&gt;
        /// reference.
        /// </summary>
        string IProvider<string>.Get()
        {
            return visualElement.value;
        }
        void OnValueChanged(string value)
        {
            onValueChanged.Invoke(value);
        }
        void OnValueChanged(ChangeEvent<string> changeEvent)
        {
            OnValueChanged(changeEvent.newValue);
        }
    }
}
