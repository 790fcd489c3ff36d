/*
 * Two serializable providers for the Inspector: one forwards to a UXElement, the other searches a
 * UIDocument's tree.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
namespace ElvaTro.UX
{
    [Serializable]
    public class GetVisualElementFromUXElement : IVisualElementProvider
    {
        [SerializeField] private UXElement _uxElement;

        public VisualElement GetVisualElement()
        {
            return _uxElement.GetVisualElement();
        }

        public T GetVisualElement<T>() where T : VisualElement
        {
            // The cast gives null when the element is not a T.
            return GetVisualElement() as T;
        }
    }
    [Serializable]
    public class GetVisualElementFromUIDocument : IVisualElementProvider
    {
        [SerializeField] private UIDocument document;
        [SerializeField] private string path;
        public VisualElement GetVisualElement()
        {
            // Q returns the first element in the document tree whose name equals path, or null if
            // none matches.
            return document.rootVisualElement.Q(path);
        }
        public T GetVisualElement<T>() where T : VisualElement
        {
            return GetVisualElement() as T;
        }
    }
}
