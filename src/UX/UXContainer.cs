using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    /// <summary>
    /// Holds an element built by a UXBuilder.
    /// </summary>
    public class UXContainer
    {
        public VisualElement visualElement { get; }

        public UXContainer(VisualElement visualElement)
        {
            this.visualElement = visualElement;
        }
    }
}
