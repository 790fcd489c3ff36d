/*
 * Tests UXBuilder, the two element providers and UXMarkSystem on documents made from UXML.
 * Components get their settings through SetField, using the private field names, before the first
 * Host.Step() lets them start. Each check then counts or names the children of the target element.
 * The shared document has a 'box' that already holds its own Label 'own', so the tests can tell
 * built elements apart from ones the builder must leave alone.
 */
using ElvaTro.MarkSystem;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace ElvaTro.UX.Tests
{
    public class BuilderTests : SceneTest
    {
        /// <summary>
        /// The box starts with exactly one child, 'own', which Clear() without an argument has to
        /// keep.
        /// </summary>
        private readonly UIDocument document = Document("<VisualElement name='box'><Label name='own'/></VisualElement>");
        private VisualElement Box => document.rootVisualElement.Q("box");

        /// <summary>
        /// Sets the provider's 'document' and 'path' fields; the path is the name of the element to
        /// look up in that document.
        /// </summary>
        private GetVisualElementFromUIDocument Provider(string path) =>
            new GetVisualElementFromUIDocument().SetField("document", document).SetField("path", path);

        /// <summary>
        /// Every builder targets 'box' through a provider. clearOnStart decides whether the box is
        /// emptied when the component starts, as the second test shows.
        /// </summary>
        private UXBuilder Builder(VisualTreeAsset template, bool clearOnStart = false) =>
            new GameObject("builder").AddComponent<UXBuilder>().SetField("visualElementProvider", Provider("box"))
                .SetField("visualTreeAsset", template).SetField("clearOnStart", clearOnStart);

        [Fact]
        public void BuildAddsTheTemplatesFirstElementAndClearRemovesOnlyWhatItBuilt()
        {
            // The template has two top elements, but only the first, the Button 'item', is
            // expected to be built.
            var builder = Builder(Asset("<Button name='item'/><Label/>"));
            // One frame has to run so the builder starts before Build is called.
            Host.Step();
            var built = builder.Build<VisualElement>();
            Assert.Equal("item", built.name);
            Assert.Same(Box, built.parent);
            var container = builder.BuildAsContainer(() => new Toggle());
            Assert.IsType<Toggle>(container.visualElement);
            // Three children are 'own', the built 'item' and the Toggle made by the factory passed
            // to BuildAsContainer.
            Assert.Equal(3, Box.childCount);

            // Clear() removes both built elements and keeps 'own' at index 0. Clear(true) then
            // empties the box completely.
            builder.Clear();
            Assert.Equal("own", Box[0].name);
            Assert.Equal(1, Box.childCount);
            builder.Clear(true);
            Assert.Equal(0, Box.childCount);
        }

        [Fact]
        public void WithoutTemplateBuildMakesATAndClearOnStartEmptiesTheTarget()
        {
            // With no template and clearOnStart set, the first frame removes 'own'. Build<Label>
            // must then make a bare Label itself.
            var builder = Builder(null, true);
            Host.Step();
            Assert.Equal(0, Box.childCount);
            Assert.IsType<Label>(builder.Build<Label>());
        }

        [Fact]
        public void ProvidersFindTheirElementOrGiveNull()
        {
            // "missing" matches nothing. "box" exists but is not a Label, so the typed lookup also
            // gives null. Only "own" satisfies the Label request.
            Assert.Null(Provider("missing").GetVisualElement());
            Assert.Null(Provider("box").GetVisualElement<Label>());
            Assert.IsType<Label>(Provider("own").GetVisualElement<Label>());

            // A UXWindow placed under the document as 'box' resolves to the box element once a
            // frame has run.
            var window = Child<UXWindow>(document, "box");
            Host.Step();
            Assert.Same(Box, new GetVisualElementFromUXElement().SetField("_uxElement", window).GetVisualElement());
        }

        /// <summary>
        /// The smallest IMarkObject: an id to key the marker on, and a position the marker follows.
        /// </summary>
        private class Marked : IMarkObject
        {
            public int Id { get; init; }
            public Vector3 Position { get; set; }
        }

        [Fact]
        public void MarkSystemKeepsOneMarkerAnIdAndMovesItEachFrame()
        {
            var gameObject = new GameObject("marks");
            // The container starts with a Label, so the count of 0 below shows that the system
            // empties its container.
            gameObject.AddComponent<UIDocument>().visualTreeAsset = Asset("<VisualElement name='mark-container'><Label/></VisualElement>");
            var marks = gameObject.AddComponent<UXMarkSystem>().SetField("template", Asset("<Label name='marker'/>"));
            var container = gameObject.GetComponent<UIDocument>().rootVisualElement.Q("mark-container");
            // Adding the component is enough for DI to hand it out as the IMarkSystem.
            Assert.Same(marks, DI.Get<IMarkSystem>());
            Assert.Equal(0, container.childCount);

            var a = new Marked { Id = 1 };
            var b = new Marked { Id = 2 };
            marks.Register(a);
            marks.Register(b);
            // Registering 'a' a second time must not add a second marker, so the count stays at 2.
            marks.Register(a);
            Assert.Equal(2, container.childCount);
            // Each marker is a wrapper element holding a clone of the template, so the 'marker'
            // name sits one level down.
            Assert.Equal("marker", container[0][0].name);
            a.Position = new Vector3(5, 6, 0);
            // Positions are copied on the frame step, not when Position is set.
            Host.Step();
            Assert.Equal(new Vector3(5, 6, 0), container[0].transform.position);
            marks.UnRegister(b);
            Assert.Equal(1, container.childCount);
            marks.enabled = false;
            // Turning the system off and on again keeps the single remaining marker, with none
            // lost and none duplicated.
            marks.enabled = true;
            Assert.Equal(1, container.childCount);
        }
    }
}
