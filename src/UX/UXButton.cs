using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    /// <summary>
    /// Button wrapper raising onClick when its Button is clicked.
    /// </summary>
    public class UXButton : UXElement<Button>
    {
        [Header("Events")]
        public UnityEvent onClick = new();
        public override void OnStart()
        {
            base.OnStart();
            visualElement.clicked += onClick.Invoke;
        }
    }
}
