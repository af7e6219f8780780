// Stand-in for Unity's UI Toolkit: a tree of elements, built from a UXML file, with only the members
// that the game's scripts call.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace UnityEngine.UIElements
{
    public enum DisplayStyle
    {
        Flex,
        None
    }

    // The element's inline style.
    public class Style
    {
        public DisplayStyle display;
        public Color color;
    }

    public class VisualElement
    {
        private readonly List<VisualElement> children = new List<VisualElement>();

        public string name;
        public Style style { get; } = new Style();
        public Transform transform { get; } = new Transform();
        public bool enabledSelf { get; private set; } = true;
        public int childCount { get { return children.Count; } }

        public IEnumerable<VisualElement> Children()
        {
            return children;
        }

        public void Add(VisualElement child)
        {
            children.Add(child);
        }

        public void SetEnabled(bool value)
        {
            enabledSelf = value;
        }

        /// <summary>
        /// The first element of type T with this name, this one or below it, depth first.
        /// </summary>
        public T Q<T>(string name) where T : VisualElement
        {
            if (this is T && this.name == name)
                return (T)this;
            foreach (VisualElement child in children)
            {
                T found = child.Q<T>(name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class TextElement : VisualElement
    {
        public string text;
    }

    public class Label : TextElement
    {
        public Label(string text)
        {
            this.text = text;
        }
    }

    public class Button : TextElement
    {
        public event Action clicked;

        internal void Click()
        {
            clicked?.Invoke();
        }
    }

    public class ScrollView : VisualElement
    {
    }

    public class UIDocument : Component
    {
        public VisualElement rootVisualElement { get; private set; }

        /// <summary>
        /// Stands for the source asset that Unity's inspector sets: builds the tree from a UXML file.
        /// </summary>
        public void Load(string uxmlPath)
        {
            rootVisualElement = Build(XElement.Load(uxmlPath));
        }

        // Element types by tag; the root and unknown tags become plain elements.
        private static VisualElement Build(XElement xml)
        {
            Type type = typeof(VisualElement).Assembly.GetType("UnityEngine.UIElements." + xml.Name.LocalName);
            VisualElement element = (VisualElement)Activator.CreateInstance(type ?? typeof(VisualElement));
            element.name = (string)xml.Attribute("name");
            if (element is TextElement)
                ((TextElement)element).text = (string)xml.Attribute("text");
            if (((string)xml.Attribute("style") ?? "").Replace(" ", "").Contains("display:none"))
                element.style.display = DisplayStyle.None;
            foreach (XElement child in xml.Elements())
                element.Add(Build(child));
            return element;
        }
    }
}
