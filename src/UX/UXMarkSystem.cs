/*
 * Shows one UI element per registered mark object, keyed by its Id, and moves each element to its
 * object's Position every frame. Register and UnRegister keep the object list and the
 * Id-to-element map in step. OnEnable registers this component as the IMarkSystem service and
 * reattaches existing elements.
 */
using System.Collections.Concurrent;
using ElvaTro.MarkSystem;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    [CustomType(typeof(IMarkSystem))]
    public class UXMarkSystem : MonoBehaviour, IMarkSystem
    {
        [SerializeField] private VisualTreeAsset template;
        [UXBindPath("mark-container")] private VisualElement _container;

        private readonly CacheList<IMarkObject> _markObjects = new();
        private readonly ConcurrentDictionary<int, VisualElement> _markElements = new();

        private void OnEnable()
        {
            DI.Register<IMarkSystem>(this);
            UXUtils.Inject(this);
            // Clears leftover elements from the template so only markers created by Register are
            // shown; those already registered are added back after a disable.
            _container.Clear();
            foreach (var e in _markElements.Values)
                _container.Add(e);
        }

        public void Register(IMarkObject markObject)
        {
            _markObjects.Add(markObject);
            // GetOrAdd calls Create only for an unseen Id, so a second object with the same Id
            // reuses the first element.
            _markElements.GetOrAdd(markObject.Id, Create);
        }

        public void UnRegister(IMarkObject markObject)
        {
            _markObjects.Remove(markObject);
            // Only an element still mapped to this Id is detached; unknown Ids are ignored.
            if (_markElements.TryRemove(markObject.Id, out var e))
                e.RemoveFromHierarchy();
        }

        /// <summary>
        /// LateUpdate runs after every Update, so positions changed during this frame's Update are
        /// shown in the same frame.
        /// </summary>
        private void LateUpdate()
        {
            foreach (var mark in _markObjects.ValueArray)
            {
                _markElements[mark.Id].SetPosition(mark.Position);
            }
        }

        private VisualElement Create(int id)
        {
            return _container.Create(template);
        }
    }
}
