// Stand-in for Unity's UI Toolkit (UnityEngine.UIElements): the element tree, fields, inline
// style and the panel. Layouts are what the host sets, in panel coordinates; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UIElements
{
    public partial class VisualElement
    {
        private readonly List<VisualElement> children = new();
        private readonly HashSet<string> classes = new();
        internal IPanel ownPanel;

        public string name { get; set; }
        public string tooltip { get; set; } = "";
        public bool visible { get; set; } = true;
        public IStyle style { get; } = new InlineStyle();
        public Rect layout { get; set; }
        public ElementTransform transform { get; } = new();
        public VisualElement parent { get; private set; }
        public int childCount => children.Count;
        public VisualElement this[int index] => children[index];
        public bool enabledSelf { get; private set; } = true;
        public bool enabledInHierarchy => enabledSelf && (parent == null || parent.enabledInHierarchy);
        public IPanel panel => ownPanel ?? parent?.panel;
        public IEnumerable<string> GetClasses() => classes;

        public void Add(VisualElement child)
        {
            child.RemoveFromHierarchy();
            child.parent = this;
            children.Add(child);
        }

        public void Clear()
        {
            foreach (var child in children) child.parent = null;
            children.Clear();
        }

        public void RemoveFromHierarchy()
        {
            parent?.children.Remove(this);
            parent = null;
        }

        public void SetEnabled(bool value) => enabledSelf = value;

        public void EnableInClassList(string className, bool enable)
        {
            if (enable) classes.Add(className);
            else classes.Remove(className);
        }

        public bool ClassListContains(string className) => classes.Contains(className);

        /// <summary>This element and its descendants, depth first.</summary>
        internal IEnumerable<VisualElement> Descendants() => children.SelectMany(c => c.Descendants()).Prepend(this);

        public VisualElement Q(string name) => Q<VisualElement>(name);

        public T Q<T>(string name = null) where T : VisualElement =>
            Descendants().OfType<T>().FirstOrDefault(e => name == null || e.name == name);
    }

    public sealed class ElementTransform
    {
        public Vector3 position { get; set; }
    }

    public class TextElement : VisualElement
    {
        public virtual string text { get; set; }
    }

    public class Label : TextElement
    {
        public Label() { }
        public Label(string text) => this.text = text;
    }

    public class Button : TextElement
    {
        public event Action clicked;

        /// <summary>A click as the user makes it: nothing happens while the button is disabled.</summary>
        public void Click()
        {
            if (enabledInHierarchy) clicked?.Invoke();
        }
    }

    public class ChangeEvent<T>
    {
        public T newValue { get; init; }
    }

    public abstract class BaseField<T> : VisualElement
    {
        private T _value;
        private Action<ChangeEvent<T>> callbacks;

        public T value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                callbacks?.Invoke(new ChangeEvent<T> { newValue = value });
            }
        }

        public void SetValueWithoutNotify(T newValue) => _value = newValue;
        public void RegisterValueChangedCallback(Action<ChangeEvent<T>> callback) => callbacks += callback;
    }

    public class TextField : BaseField<string>
    {
        public TextField() => Add(new VisualElement { name = "unity-text-input" });
    }

    public class Toggle : BaseField<bool> { }

    public enum DisplayStyle { Flex, None }
    public enum FlexDirection { Column, Row }
    public enum Justify { FlexStart }
    public enum LengthUnit { Pixel, Percent }

    public struct Length
    {
        public float value;
        public LengthUnit unit;
        public static Length Percent(float value) => new() { value = value, unit = LengthUnit.Percent };
    }

    public struct StyleLength
    {
        public Length value;
        public StyleLength(Length value) => this.value = value;
    }

    /// <summary>The inline style, with only the properties the library sets.</summary>
    public interface IStyle
    {
        DisplayStyle display { get; set; }
        FlexDirection flexDirection { get; set; }
        Justify justifyContent { get; set; }
        float flexGrow { get; set; }
        float opacity { get; set; }
        float marginTop { get; set; }
        float marginLeft { get; set; }
        float marginRight { get; set; }
        float marginBottom { get; set; }
        float paddingTop { get; set; }
        float paddingLeft { get; set; }
        float paddingRight { get; set; }
        float paddingBottom { get; set; }
        StyleLength width { get; set; }
    }

    /// <summary>
    /// Plain values take the place of Unity's StyleEnum and StyleFloat, so an unset property reads
    /// as its default here (display Flex, opacity 1), where Unity reports it as unset through its
    /// keyword, and a comparison with DisplayStyle.Flex fails.
    /// </summary>
    internal sealed class InlineStyle : IStyle
    {
        public DisplayStyle display { get; set; }
        public FlexDirection flexDirection { get; set; }
        public Justify justifyContent { get; set; }
        public float flexGrow { get; set; }
        public float opacity { get; set; } = 1;
        public float marginTop { get; set; }
        public float marginLeft { get; set; }
        public float marginRight { get; set; }
        public float marginBottom { get; set; }
        public float paddingTop { get; set; }
        public float paddingLeft { get; set; }
        public float paddingRight { get; set; }
        public float paddingBottom { get; set; }
        public StyleLength width { get; set; }
    }

    public interface IPanel
    {
        VisualElement visualTree { get; }
        VisualElement Pick(Vector2 point);
    }

    internal sealed class Panel : IPanel
    {
        public VisualElement visualTree { get; init; }

        public VisualElement Pick(Vector2 point) => Pick(visualTree, point);

        private static VisualElement Pick(VisualElement e, Vector2 point)
        {
            if (!e.visible || e.style.display == DisplayStyle.None) return null;
            for (var i = e.childCount - 1; i >= 0; i--)
                if (Pick(e[i], point) is { } hit) return hit;
            return e.layout.Contains(point) ? e : null;
        }
    }

    /// <summary>
    /// Returns the position unchanged and ignores the panel, where Unity applies the scaling of the
    /// panel's settings.
    /// </summary>
    public static class RuntimePanelUtils
    {
        /// <summary>The panel is drawn at scale 1 from the screen's top left corner.</summary>
        public static Vector2 ScreenToPanel(IPanel panel, Vector2 screenPosition) => screenPosition;
    }

    public class UIDocument : MonoBehaviour
    {
        private VisualElement root;
        public VisualTreeAsset visualTreeAsset;

        public VisualElement rootVisualElement
        {
            get
            {
                if (root != null) return root;
                // The tree is cloned on first read and kept, so assigning visualTreeAsset
                // afterwards changes nothing in this stub, while Unity's setter rebuilds the tree.
                root = visualTreeAsset != null ? visualTreeAsset.CloneTree() : new VisualElement();
                root.ownPanel = new Panel { visualTree = root };
                return root;
            }
        }
    }
}
