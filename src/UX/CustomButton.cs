/*
 * Exposes a Button subclass to UXML through its own factory and traits, and adds nothing else.
 */
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class CustomButton : Button
    {
        public new class UxmlFactory : UxmlFactory<CustomButton, UxmlTraits> { }

        public new class UxmlTraits : Button.UxmlTraits
        {

        }
    }
}
