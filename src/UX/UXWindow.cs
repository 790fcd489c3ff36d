/*
 * Shows or hides a VisualElement through its display style, and passes the same flag to every
 * IWindowComponent found under this object, including inactive ones. Set depends on OnStart having
 * filled components. If setting the style fails, Set logs the game object and rethrows before any
 * component is called.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class UXWindow : UXElement<VisualElement>
    {
        private IWindowComponent[] components;
        public override void Set(bool active)
        {
            try
            {
                // DisplayStyle.None removes the element from layout entirely, while Flex puts it
                // back.
                visualElement.style.display = active ? DisplayStyle.Flex : DisplayStyle.None;
                
            }
            catch (Exception)
            {
                BIT4Log.Warning(gameObject);
                throw;
            }
            foreach (var component in components)
            {
                component.SetActive(active);
            }
        }

        public override void OnStart()
        {
            base.OnStart();
            // Passing true includes IWindowComponents on inactive child objects.
            components = GetComponentsInChildren<IWindowComponent>(true);
            if (visualElement == null)
                Debug.Log($"{transform.name} bind failure");
        }
    }
}
