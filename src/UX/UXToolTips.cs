using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    /// <summary>
    /// Shows the tooltip of the UI element under the mouse in a label that follows the pointer.
    /// </summary>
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
            var tt = CurrentToolTip(root.panel);
            if (tt != "")
            {
                var mouse = Mouse.current;
                if (mouse == null)
                    return;
                var p = mouse.position.ReadValue();
                // Screen coordinates have y up, panel coordinates have y down, so y is flipped
                // before conversion.
                p.y = Screen.height - p.y;
                var localMousePosition = RuntimePanelUtils.ScreenToPanel(label.panel, p);
                // Offsets 24 px right; if that overflows the panel, the label flips to the left
                // side by its width plus 48.
                localMousePosition.x += 24;

                if (localMousePosition.x + label.layout.width > label.panel.visualTree.layout.width)
                    localMousePosition.x -= label.layout.width + 48;

                label.visible = true;
                label.text = tt;
                label.transform.position = localMousePosition;
            }
            else
            {
                label.visible = false;
            }
        }

        private string CurrentToolTip(IPanel panel)
        {
            // An empty string means no tooltip and hides the label.
            if (!EventSystem.current.IsPointerOverGameObject())
                return "";
            var mp = Input.mousePosition;
            mp.y = Screen.height - mp.y;
            var ve = panel.Pick(RuntimePanelUtils.ScreenToPanel(panel, mp));
	
            return ve != null ? ve.tooltip : "";
        }
    }
}
