using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    /// <summary>
    /// A component standing for one element of its UIDocument; Set shows or hides it.
    /// </summary>
    public abstract class UXElement : MonoBehaviour
    {
        protected CancellationToken cancellationToken => gameObject.GetCancellationTokenOnDestroy();

        public abstract VisualElement GetVisualElement();

        public virtual void Set(bool active)
        {
            GetVisualElement().style.display = active ? DisplayStyle.Flex : DisplayStyle.None;
        }

        public virtual bool Get()
        {
            return GetVisualElement().style.display == DisplayStyle.Flex;
        }

        public virtual void OnStart()
        {
        }
    }

    /// <summary>
    /// Binds the element of type T named as the GameObject under the UIDocument in its parents.
    /// </summary>
    public abstract class UXElement<T> : UXElement where T : VisualElement
    {
        public T visualElement { get; private set; }

        public override VisualElement GetVisualElement()
        {
            return visualElement;
        }

        void Start()
        {
            // Nothing found leaves visualElement null.
            visualElement = GetComponentInParent<UIDocument>()?.rootVisualElement.Q<T>(name);
            OnStart();
        }
    }
}
