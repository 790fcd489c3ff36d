/*
 * Relays a Toggle's value changes to three UnityEvents: onToggle with the new value, then
 * onChecked or onDecheck. These three events fire for user changes and other notifying changes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class UXToggle : UXElement<Toggle>
    {
        [Header("Events")]
        public UnityEvent<bool> onToggle = new();
        public UnityEvent onChecked = new();
        public UnityEvent onDecheck = new();
        public override void OnStart()
        {
            base.OnStart();
            
            visualElement.RegisterValueChangedCallback(x =>
            {
                onToggle.Invoke(x.newValue);
                if(x.newValue)
                    onChecked.Invoke();
                else
                    onDecheck.Invoke();
            });
        }
        public override bool Get()
        {
            return visualElement.value;
        }

        public override void Set(bool active)
        {
            // onToggle fires before the value is written, even when the value does not change.
            // Because the write below does not notify, onChecked and onDecheck do not fire from
            // Set.
            onToggle.Invoke(active);
            visualElement.SetValueWithoutNotify(active);
        }
    }
}
