// Stand-in for the CAD maker's ZwXML library, which cannot be had: only the members WelroVex calls.
// A Document is a tree of Elements (name, class, value, attributes); serializers walk it, deserializers fill it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZwXML
{
    /// <summary>
    /// Backslash-separated path of an element, e.g. "Profiles\Default\Config\GRIPS".
    /// </summary>
    public class XMLPath
    {
        private List<string> m_parts = new List<string>();

        public XMLPath()
        {
        }

        public XMLPath(string path)
        {
            SetPath(path);
        }

        public int Depth
        {
            get { return m_parts.Count; }
        }

        public void SetPath(string path)
        {
            m_parts = string.IsNullOrEmpty(path)
                ? new List<string>()
                : path.Split('\\').Where(p => p.Length > 0).ToList();
        }

        public string GetLast()
        {
            return Depth == 0 ? string.Empty : m_parts[Depth - 1];
        }

        public XMLPath RemoveFirst()
        {
            return new XMLPath { m_parts = m_parts.Skip(1).ToList() };
        }

        public XMLPath RemoveLast()
        {
            return new XMLPath { m_parts = m_parts.Take(Math.Max(0, Depth - 1)).ToList() };
        }

        public XMLPath Append(string name)
        {
            XMLPath path = new XMLPath { m_parts = new List<string>(m_parts) };
            if (!string.IsNullOrEmpty(name))
                path.m_parts.Add(name);
            return path;
        }

        public override string ToString()
        {
            return string.Join("\\", m_parts);
        }
    }

    public class Element
    {
        private readonly Dictionary<string, string> m_attributs = new Dictionary<string, string>();
        private readonly Dictionary<string, Element> m_subElements = new Dictionary<string, Element>();

        internal Element(string name, string id, string cls, string value, Element parent)
        {
            Name = name;
            Id = id;
            Class = cls;
            Value = value;
            Parent = parent;
        }

        public string Name { get; set; }
        public string Id { get; private set; }
        public string Class { get; set; }
        public string Value { get; set; }
        public Element Parent { get; private set; }

        public Dictionary<string, string> Attributs
        {
            get { return m_attributs; }
        }

        /// <summary>
        /// Sub elements keyed by their id, in the order they were added.
        /// </summary>
        public Dictionary<string, Element> SubElements
        {
            get { return m_subElements; }
        }

        /// <summary>
        /// Starts with the root's name and ends with this element's name; a nameless element has its parent's path.
        /// </summary>
        public XMLPath Path
        {
            get { return Parent == null ? new XMLPath().Append(Name) : Parent.Path.Append(Name); }
        }
    }

    /// <summary>
    /// Visited by Document.Serialize: BeginElement before an element's sub elements, EndElement after them.
    /// </summary>
    public interface ISerializer
    {
        void BeginElement(Element elm);
        void EndElement(Element elm);
    }

    public interface IDeserializer
    {
        void Deserialize(Document doc);
    }

    public interface IElementValidator
    {
        /// <summary>gives the name under which an element is kept in the document</summary>
        string ValidName(string name);
    }

    public interface IValidatorFactory
    {
        IElementValidator CreateElementValidator();
    }

    public class Document : IDisposable
    {
        private readonly IElementValidator m_validator;
        private Element m_root = null;
        private int m_lastId = 0;

        public Document(IValidatorFactory factory)
        {
            m_validator = factory == null ? null : factory.CreateElementValidator();
        }

        public Element Root
        {
            get { return m_root; }
        }

        public string GenerateReasonableId()
        {
            return "E" + (++m_lastId).ToString();
        }

        /// <summary>
        /// Adds an element under parent; with a null parent it becomes the root.
        /// </summary>
        public Element AddElement(string name, string id, string cls, string value, Element parent)
        {
            if (string.IsNullOrEmpty(id))
                id = GenerateReasonableId();
            if (name != null && m_validator != null)
                name = m_validator.ValidName(name);

            Element elm = new Element(name, id, cls, value, parent);
            if (parent == null)
                m_root = elm;
            else
                parent.SubElements.Add(id, elm);
            return elm;
        }

        public Element AddElement(string name, string id, string cls, string attName, string attValue,
            Dictionary<string, string> attributs, string value, Element parent)
        {
            Element elm = AddElement(name, id, cls, value, parent);
            if (!string.IsNullOrEmpty(attName))
                elm.Attributs[attName] = attValue;
            if (attributs != null)
                foreach (KeyValuePair<string, string> pair in attributs)
                    elm.Attributs[pair.Key] = pair.Value;
            return elm;
        }

        public void Deserialize(IDeserializer deserializer)
        {
            deserializer.Deserialize(this);
        }

        public void Serialize(ISerializer serializer)
        {
            if (m_root != null)
                Serialize(serializer, m_root);
        }

        private static void Serialize(ISerializer serializer, Element elm)
        {
            serializer.BeginElement(elm);
            foreach (Element sub in elm.SubElements.Values.ToList())
                Serialize(serializer, sub);
            serializer.EndElement(elm);
        }

        public void Dispose()
        {
            m_root = null;
        }
    }
}
