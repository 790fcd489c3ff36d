// Stand-in for Unity's UXML loading (UnityEngine.UIElements): VisualTreeAsset made from UXML
// text, and the factories and traits that make each element and read its attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public interface IUxmlAttributes
    {
        bool TryGetAttributeValue(string attributeName, out string value);
    }

    public struct CreationContext { }

    public abstract class UxmlAttributeDescription<T>
    {
        public string name { get; set; }
        public T defaultValue { get; set; }

        public T GetValueFromBag(IUxmlAttributes bag, CreationContext cc) =>
            bag.TryGetAttributeValue(name, out var text) ? Parse(text) : defaultValue;

        protected abstract T Parse(string text);
    }

    public class UxmlStringAttributeDescription : UxmlAttributeDescription<string>
    {
        protected override string Parse(string text) => text;
    }

    public class UxmlBoolAttributeDescription : UxmlAttributeDescription<bool>
    {
        protected override bool Parse(string text) => bool.Parse(text);
    }

    public class UxmlIntAttributeDescription : UxmlAttributeDescription<int>
    {
        protected override int Parse(string text) => int.Parse(text);
    }

    public interface IUxmlFactory
    {
        VisualElement Create(IUxmlAttributes bag, CreationContext cc);
    }

    public class UxmlFactory<TCreatedType, TTraits> : IUxmlFactory
        where TCreatedType : VisualElement, new()
        where TTraits : VisualElement.UxmlTraits, new()
    {
        public VisualElement Create(IUxmlAttributes bag, CreationContext cc)
        {
            var element = new TCreatedType();
            new TTraits().Init(element, bag, cc);
            return element;
        }
    }

    public partial class VisualElement
    {
        public class UxmlFactory : UxmlFactory<VisualElement, UxmlTraits> { }

        public class UxmlTraits
        {
            private readonly UxmlStringAttributeDescription m_Name = new() { name = "name" };
            private readonly UxmlStringAttributeDescription m_Tooltip = new() { name = "tooltip", defaultValue = "" };
            private readonly UxmlStringAttributeDescription m_Text = new() { name = "text" };

            /// <summary>
            /// Only name, tooltip and text are read; the class and style attributes that Unity
            /// applies from UXML are ignored here.
            /// </summary>
            public virtual void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                ve.name = m_Name.GetValueFromBag(bag, cc);
                ve.tooltip = m_Tooltip.GetValueFromBag(bag, cc);
                if (ve is TextElement textElement)
                    textElement.text = m_Text.GetValueFromBag(bag, cc);
            }
        }
    }

    public class VisualTreeAsset
    {
        private readonly XElement uxml;

        public VisualTreeAsset(string uxmlText) => uxml = XElement.Parse(uxmlText);

        /// <summary>A new container holding the UXML's top elements.</summary>
        public VisualElement CloneTree()
        {
            // This is a plain VisualElement here, whereas Unity's CloneTree returns a
            // TemplateContainer.
            var container = new VisualElement();
            foreach (var child in uxml.Elements()) container.Add(Make(child));
            return container;
        }

        private static VisualElement Make(XElement xml)
        {
            var local = xml.Name.LocalName;
            var typeName = local.Contains('.') ? local : (xml.Name.NamespaceName == "" ? "UnityEngine.UIElements" : xml.Name.NamespaceName) + "." + local;
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?? throw new ArgumentException("unknown UXML element " + typeName);
            var bag = new Attributes(xml);
            var factory = type.GetNestedType("UxmlFactory");
            VisualElement element;
            if (factory != null)
                element = ((IUxmlFactory)Activator.CreateInstance(factory)).Create(bag, default);
            else
            {
                element = (VisualElement)Activator.CreateInstance(type);
                new VisualElement.UxmlTraits().Init(element, bag, default);
            }
            foreach (var child in xml.Elements()) element.Add(Make(child));
            return element;
        }

        private sealed class Attributes : IUxmlAttributes
        {
            private readonly Dictionary<string, string> values;
            public Attributes(XElement xml) => values = xml.Attributes().ToDictionary(a => a.Name.LocalName, a => a.Value);
            public bool TryGetAttributeValue(string attributeName, out string value) => values.TryGetValue(attributeName, out value);
        }
    }
}
