/*
 * Shows a floating label with the tooltip of the UI element under the mouse, updated every frame.
 * CurrentToolTip picks the element at the pointer and returns an empty string when the pointer is
 * not over UI. Update then places the label 24 px to the right of the pointer, or flips it to the
 * left when it would cross the panel's right edge. Start must run first to find the root element
 * and its first Label.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class UXToolTips : MonoBehaviour
    {
        VisualElement root;
        Label label;

        void Start()
        {
            root = GetComponent<UIDocument>().rootVisualElement;
            label = root.Q<Label>();
        }

        void Update()
        {
            var toolTip = CurrentToolTip(root.panel);
            if (toolTip != "")
            {
                var mouse = Mouse.current;
                if (mouse == null)
                    return;
                var screenPosition = mouse.position.ReadValue();
                // Screen coordinates have y pointing up and panel coordinates have y pointing
                // down, so y is flipped before the conversion.
                screenPosition.y = Screen.height - screenPosition.y;
                var localMousePosition = RuntimePanelUtils.ScreenToPanel(label.panel, screenPosition);
                localMousePosition.x += 24;

                // With a panel 800 wide, a label 200 wide and the pointer at x 700: 724 + 200 >
                // 800, so x becomes 724 - 248 = 476, which puts the label's right edge 24 px left
                // of the pointer.
                if (localMousePosition.x + label.layout.width > label.panel.visualTree.layout.width)
                    localMousePosition.x -= label.layout.width + 48;

                label.visible = true;
                label.text = toolTip;
                label.transform.position = localMousePosition;
            }
            else
            {
                label.visible = false;
            }
        }

        private string CurrentToolTip(IPanel panel)
        {
            if (!EventSystem.current.IsPointerOverGameObject())
                return "";
            // The position here comes from the legacy Input class, while Update reads the Input
            // System mouse.
            var mousePosition = Input.mousePosition;
            mousePosition.y = Screen.height - mousePosition.y;
            var picked = panel.Pick(RuntimePanelUtils.ScreenToPanel(panel, mousePosition));
	
            return picked != null ? picked.tooltip : "";
        }
    }
}
