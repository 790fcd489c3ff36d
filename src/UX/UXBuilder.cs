/*
 * Appends UI Toolkit elements to a target element that a serialized provider resolves, and records
 * each one so it can be removed later. Build creates the element from the template, as a new T, or
 * from a factory; BuildAsContainer wraps that result in a UXContainer. Clear removes only the
 * recorded elements unless asked to empty the whole target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MackySoft.SerializeReferenceExtensions;
using UnityEngine;
using UnityEngine.UIElements;
namespace ElvaTro.UX
{
    public class UXBuilder : MonoBehaviour
    {
        [SerializeReference, SubclassSelector] private IVisualElementProvider visualElementProvider;
        [SerializeField] private VisualTreeAsset visualTreeAsset;
        [SerializeField] private bool clearOnStart;
        private IList _itemSource;
        /// <summary>
        /// Resolved through the provider on every access and not cached, so changing the provider
        /// retargets later builds.
        /// </summary>
        public VisualElement VisualElement => visualElementProvider.GetVisualElement();
        
        private IList ItemSource
        {
            get => _itemSource;
            set => OnBindItemSource(value);
        }
        private readonly List<VisualElement> instances=new();
        public T Build<T>() where T : VisualElement,new()
        {
            // An assigned template takes precedence over T, and only the first child of the cloned
            // root is kept.
            var element=visualTreeAsset!=null?visualTreeAsset.CloneTree()[0]:new T();
            VisualElement.Add(element);
            instances.Add(element);
            return element as T;
        }
        public T Build<T>(Func<VisualElement> createFactory) where T : VisualElement
        {
            var element=createFactory.Invoke();
            VisualElement.Add(element);
            instances.Add(element);
            return element as T;
        }
        public UXContainer BuildAsContainer(Func<VisualElement> createFactory)
        {
            return new(Build<VisualElement>(createFactory));
        }
        public UXContainer BuildAsContainer()
        {
            return new(Build<VisualElement>());
        }

        public void Clear(bool all=false)
        {
            // Removes every child of the target, including ones not added here.
            if (all)
            {
                VisualElement.Clear();
                return;
            }
            foreach (var instance in instances)
            {
                instance.RemoveFromHierarchy();
            }
            instances.Clear();
        }

        private void OnBindItemSource(IList source)
        {
            _itemSource = source;
        }

        public void Rebuild()
        {
            
        }

        // Start is called before the first frame update
        void Start()
        {
            if (clearOnStart)
                VisualElement.Clear();
        }
    }
}
