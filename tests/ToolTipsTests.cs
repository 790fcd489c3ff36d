/*
 * Tests UXToolTips on an 800×600 panel with a 60×20 label and two buttons whose tooltips and rects
 * are fixed. Screen.height is 600, and PointAt turns a panel y (counted from the top) into a
 * screen y (counted from the bottom) with 600 - y. It then runs a frame so the component can
 * follow the pointer.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace ElvaTro.UX.Tests
{
    public class ToolTipsTests : SceneTest
    {
        private readonly Label label;

        public ToolTipsTests()
        {
            var document = Document("<Label name='tip'/><Button name='save' tooltip='Save'/><Button name='edge' tooltip='Edge'/>");
            var root = document.rootVisualElement;
            root.layout = new Rect(0, 0, 800, 600);
            root.Q("save").layout = new Rect(100, 100, 50, 20);
            root.Q("edge").layout = new Rect(760, 100, 40, 20);
            label = root.Q<Label>("tip");
            label.layout = new Rect(0, 0, 60, 20);
            Screen.height = 600;
            document.gameObject.AddComponent<UXToolTips>();
        }

        private void PointAt(float x, float panelY, bool overUI = true, bool mouse = true)
        {
            Host.SetPointer(new Vector2(x, 600 - panelY), overUI, mouse);
            Host.Step();
        }

        [Fact]
        public void LabelShowsTheTooltipBesideThePointer()
        {
            PointAt(110, 105);
            Assert.True(label.visible);
            Assert.Equal("Save", label.text);
            // The pointer at (110, 105) is over 'save', so the label sits 24 to the right of it at
            // x 134, at the same y.
            Assert.Equal(new Vector3(134, 105, 0), label.transform.position);
        }

        [Fact]
        public void NearTheRightEdgeTheLabelFlipsLeft()
        {
            PointAt(770, 110);
            Assert.Equal("Edge", label.text);
            // Placed on the right, the label would start at 794 and end at 854, past the 800
            // width. It flips left to 770 + 24 - 60 - 48 = 686.
            Assert.Equal(new Vector3(770 + 24 - 60 - 48, 110, 0), label.transform.position);
        }

        [Fact]
        public void LabelHidesOffTooltipsAndOffTheUIAndStaysWithoutAMouse()
        {
            PointAt(110, 105);
            // Without a mouse, the label keeps its last tooltip even though the pointer is now
            // over 'edge'.
            PointAt(770, 110, mouse: false);
            Assert.True(label.visible);
            Assert.Equal("Save", label.text);
            // Over an element with no tooltip the label hides. It also hides when the pointer
            // leaves the UI.
            PointAt(500, 500);
            Assert.False(label.visible);
            PointAt(110, 105);
            PointAt(110, 105, overUI: false);
            Assert.False(label.visible);
        }
    }
}
