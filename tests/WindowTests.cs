/*
 * Tests UXWindowManager, UXWindow, UXButton navigation and DebugUXElement. The document pairs five
 * buttons nav-a…nav-e with windows win-a…win-e, and each element gets its component as a child.
 * Manager builds a manager with one entry per letter, each holding a name, its navigation button
 * and its window, and the first letter starts. Windows d and e belong to no entry of the main
 * manager, so they stay shown unless a sub-manager controls them. The tests run six frames for
 * start-up and two or three after each switch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace ElvaTro.UX.Tests
{
    public class WindowTests : SceneTest
    {
        private readonly UIDocument document = Document(string.Concat("abcde".Select(c => $"<Button name='nav-{c}'/><VisualElement name='win-{c}'/>")));
        private readonly List<string> events = new();
        private readonly Dictionary<char, UXButton> navigation = new();
        private readonly Dictionary<char, UXWindow> windows = new();
        private readonly UXWindowManager manager;

        public WindowTests()
        {
            foreach (var c in "abcde")
            {
                navigation[c] = Child<UXButton>(document, $"nav-{c}");
                windows[c] = Child<UXWindow>(document, $"win-{c}");
            }
            manager = Manager("abc");
            manager.OnEntry.AddListener(n => events.Add("entry " + n));
            manager.OnExit.AddListener(n => events.Add("exit " + n));
        }

        private UXWindowManager Manager(string entries)
        {
            var windowManager = new GameObject("manager-" + entries).AddComponent<UXWindowManager>();
            foreach (var c in entries)
                windowManager.windows.Add(new UXWindowElement().SetField("name", c.ToString()).SetField("navigation", navigation[c]).SetField("window", windows[c]));
            windowManager.startElement = navigation[entries[0]];
            return windowManager;
        }

        /// <summary>
        /// Letters come out in insertion order a to e, with only the windows whose display is Flex.
        /// </summary>
        private string Shown() => string.Concat(windows.Where(w => w.Value.visualElement.style.display == DisplayStyle.Flex).Select(w => w.Key));

        [Fact]
        public void StartOpensTheStartWindowAndAClickSwitches()
        {
            Host.Step(6);
            // Window a opens, b and c are closed, and d and e are untouched. The active entry's
            // button is disabled.
            Assert.Equal("ade", Shown());
            Assert.False(navigation['a'].visualElement.enabledSelf);
            Assert.Equal(new[] { "entry a" }, events);

            navigation['b'].visualElement.Click();
            Host.Step(2);
            Assert.Equal("bde", Shown());
            Assert.True(navigation['a'].visualElement.enabledSelf);
            Assert.False(navigation['b'].visualElement.enabledSelf);
            // The old window's exit is raised before the new window's entry.
            Assert.Equal(new[] { "entry a", "exit a", "entry b" }, events);
        }

        [Fact]
        public void NextAndPreviousStepByIndexAndStopAtEitherEnd()
        {
            Host.Step(6);
            // Previous fails at the first entry and Next fails at the last one, c.
            Assert.False(manager.Previous());
            Assert.True(manager.Next());
            Host.Step(2);
            Assert.True(manager.Next());
            Host.Step(2);
            Assert.Equal("cde", Shown());
            Assert.False(manager.Next());
            Assert.True(manager.Previous());
            Host.Step(2);
            Assert.Equal("bde", Shown());
        }

        [Fact]
        public void SubManagerOfTheActiveEntryStepsFirst()
        {
            var sub = Manager("de");
            // With the d/e sub-manager on entry a, start-up shows d and hides e. Next first steps
            // the sub-manager from d to e, and only at its end moves the main manager from a to b.
            manager.windows[0].SetField("subWindowManager", sub);
            Host.Step(6);
            Assert.Equal("ad", Shown());

            Assert.True(manager.Next());
            Host.Step(2);
            Assert.Equal("ae", Shown());
            Assert.True(manager.Next());
            Host.Step(2);
            Assert.Equal("be", Shown());
        }

        [Fact]
        public void HiddenClosesTheActiveWindowAndRecoversIt()
        {
            Host.Step(6);
            manager.Hidden = true;
            // Hiding closes a and re-enables its button. Unhiding reopens a straight away, without
            // a frame step.
            Host.Step(2);
            Assert.Equal("de", Shown());
            Assert.True(navigation['a'].visualElement.enabledSelf);
            manager.Hidden = false;
            Assert.Equal("ade", Shown());
        }

        /// <summary>
        /// Records the last value the window passed to SetActive.
        /// </summary>
        private class Probe : MonoBehaviour, IWindowComponent
        {
            public bool active;
            public void SetActive(bool value) => active = value;
        }

        [Fact]
        public void WindowSwitchesItsComponentsAndDebugElementShowsAndHides()
        {
            var component = Child<Probe>(windows['b'], "component");
            var debug = new GameObject("debug").AddComponent<DebugUXElement>();
            debug.element = windows['a'];
            Host.Step(6);
            // Set on window b is forwarded to the IWindowComponent on its child.
            windows['b'].Set(true);
            Assert.True(component.active);
            windows['b'].Set(false);
            Assert.False(component.active);

            // DebugUXElement hides and shows window a directly, without going through the manager.
            debug.SetActive(false);
            Assert.DoesNotContain('a', Shown());
            debug.SetActive(true);
            Assert.Contains('a', Shown());
        }

        [Fact]
        public void SelectingAnElementOfNoEntryClosesTheActiveWindowAndGoesOn()
        {
            Host.Step(6);
            // e is no entry of this manager, so selecting it only closes a. A later selection of b
            // still works, and no exception is logged.
            manager.Select(navigation['e']);
            Host.Step(3);
            Assert.Equal("de", Shown());
            manager.Select(navigation['b']);
            Host.Step(3);
            Assert.Equal("bde", Shown());
            Assert.DoesNotContain("Exception", log.ToString());
        }
    }
}
