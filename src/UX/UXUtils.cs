/*
 * Extension helpers for UI Toolkit code: binding fields marked with UXBindPath to elements found
 * by name, creating or cloning elements appended to a parent, moving an element through its
 * transform, and repeating an action a given number of times.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public static class UXUtils
    {
        /// <summary>
        /// Sets each [UXBindPath] field of the component to the element of that name under the
        /// UIDocument on its GameObject.
        /// </summary>
        public static void Inject(this object component)
        {
            // The UIDocument must sit on the component's own GameObject, not a parent; an argument
            // that is not a Component throws InvalidCastException.
            var root = ((Component)component).GetComponent<UIDocument>().rootVisualElement;
            // Private fields declared in base classes are not returned here, so their attributes
            // are never seen.
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // A name with no matching element sets the field to null.
                if (field.GetCustomAttribute<UXBindPathAttribute>() is { } bindPath)
                    field.SetValue(component, root.Q(bindPath.Path));
            }
        }

        public static T Create<T>(this VisualElement parent) where T : VisualElement, new()
        {
            var element = new T();
            parent.Add(element);
            return element;
        }

        public static VisualElement Create(this VisualElement parent, VisualTreeAsset template)
        {
            // The clone, not the template's own elements, is what gets added.
            var element = template.CloneTree();
            parent.Add(element);
            return element;
        }

        public static void SetPosition(this VisualElement element, Vector3 position)
        {
            element.transform.position = position;
        }

        public static void ForEach(this int count, Action<int> action)
        {
            // A count of zero or less runs the action no times.
            for (var i = 0; i < count; i++)
                action(i);
        }
    }
}
