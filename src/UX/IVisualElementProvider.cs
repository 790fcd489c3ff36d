/*
 * Declares a source that yields a UI Toolkit element, plain or cast.
 */
using UnityEngine.UIElements;
namespace ElvaTro.UX
{
    public interface IVisualElementProvider
    {
        VisualElement GetVisualElement();
        T GetVisualElement<T>() where T : VisualElement;
        public VisualElement VisualElement => GetVisualElement();
    }
}
