// Stand-in for the CAD maker's ZwXMLWin library, which cannot be had: only the members WelroVex calls.
// Turns a registry key tree into a ZwXML.Document, and writes/reads a Document as an XML file:
// <Element Name=".." Class=".." Value=".."><Attribute Name=".." Value=".."/> sub elements </Element>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using ZwXML;

namespace ZwXMLWin
{
    /// <summary>
    /// Keeps names as they are.
    /// </summary>
    public class ValidatorFactory : IValidatorFactory, IElementValidator
    {
        public IElementValidator CreateElementValidator()
        {
            return this;
        }

        public virtual string ValidName(string name)
        {
            return name;
        }
    }

    /// <summary>
    /// Replaces '>', '<' and '/' of registry names by tokens (MigrateRegistryUtility turns them back).
    /// </summary>
    public class SystemRegistryElementValidator : ValidatorFactory
    {
        public static readonly string sGt = "_x003E_";
        public static readonly string sLt = "_x003C_";
        public static readonly string sLeftSlash = "_x002F_";

        public override string ValidName(string name)
        {
            return name.Replace(">", sGt).Replace("<", sLt).Replace("/", sLeftSlash);
        }
    }

    public class SystemRegistryValidatorFactory : IValidatorFactory
    {
        public IElementValidator CreateElementValidator()
        {
            return new SystemRegistryElementValidator();
        }
    }

    /// <summary>
    /// Builds a Document of a registry key tree: keys are entries, values are items whose text
    /// is the value and whose attributes give its kind (and count, for Binary and MultiString).
    /// </summary>
    public class SystemRegisterDeserializer : IDeserializer, IDisposable
    {
        public static readonly string s_strEntry = "Entry";
        public static readonly string s_strItem = "Item";
        public static readonly string s_strAttType = "ValueType";
        public static readonly string s_strAttCount = "ValueCount";
        public static readonly string s_strBinarySpliter = ",";
        public static readonly string s_strMutiStringSpliter = "|";

        private RegistryKey m_key;
        private ZwWinBase.ZwEnvironmentVarHandle m_evHandle = null;

        public SystemRegisterDeserializer(RegistryKey key)
        {
            m_key = key;
        }

        public void AddEnviromentVarHandle(ZwWinBase.ZwEnvironmentVarHandle handle)
        {
            m_evHandle = handle;
        }

        public void Deserialize(Document doc)
        {
            if (m_key == null)
                throw new ZwBase.InvalidArgException(GetType().FullName, "Deserialize", "null registry key");
            string name = m_key.Name.Substring(m_key.Name.LastIndexOf('\\') + 1);
            AddKey(doc, m_key, doc.AddElement(name, null, s_strEntry, null, null));
        }

        private void AddKey(Document doc, RegistryKey key, Element entry)
        {
            foreach (string valueName in key.GetValueNames())
            {
                RegistryValueKind kind = key.GetValueKind(valueName);
                object value = key.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                string text;
                string count = null;
                switch (kind)
                {
                    case RegistryValueKind.Binary:
                        byte[] bytes = (byte[])value;
                        text = string.Join(s_strBinarySpliter, bytes.Select(b => b.ToString("X2")));
                        count = bytes.Length.ToString();
                        break;
                    case RegistryValueKind.MultiString:
                        string[] strs = ((string[])value).Where(s => !string.IsNullOrEmpty(s)).ToArray();
                        text = string.Join(s_strMutiStringSpliter, strs);
                        count = strs.Length.ToString();
                        break;
                    case RegistryValueKind.DWord:
                        text = unchecked((uint)Convert.ToInt32(value)).ToString();
                        break;
                    case RegistryValueKind.QWord:
                        text = unchecked((ulong)Convert.ToInt64(value)).ToString();
                        break;
                    case RegistryValueKind.ExpandString:
                        text = m_evHandle == null ? value as string : m_evHandle.Replace(value as string);
                        break;
                    default:
                        text = value == null ? null : value.ToString();
                        break;
                }
                Element item = doc.AddElement(valueName, null, s_strItem, text, entry);
                item.Attributs[s_strAttType] = kind.ToString();
                if (count != null)
                    item.Attributs[s_strAttCount] = count;
            }

            foreach (string subName in key.GetSubKeyNames())
            {
                using (RegistryKey sub = key.OpenSubKey(subName))
                {
                    if (sub != null)
                        AddKey(doc, sub, doc.AddElement(subName, null, s_strEntry, null, entry));
                }
            }
        }

        public void Dispose()
        {
            if (m_key != null)
            {
                m_key.Close();
                m_key = null;
            }
        }
    }

    /// <summary>
    /// Writes a Document into an XML file.
    /// </summary>
    public class XMLFileSerializer : ISerializer, IDisposable
    {
        private readonly string m_path;
        private readonly Encoding m_encoding;
        private XmlWriter m_writer = null;
        private int m_depth = 0;

        public XMLFileSerializer(string path)
            : this(new UTF8Encoding(false), path)
        {
        }

        public XMLFileSerializer(Encoding encoding, string path)
        {
            m_encoding = encoding;
            m_path = path;
        }

        public void BeginElement(Element elm)
        {
            if (m_writer == null)
            {
                string dir = Path.GetDirectoryName(m_path);
                if (!string.IsNullOrEmpty(dir))
                    Directory.CreateDirectory(dir);
                m_writer = XmlWriter.Create(m_path, new XmlWriterSettings { Encoding = m_encoding, Indent = true });
            }
            m_depth++;
            m_writer.WriteStartElement("Element");
            if (elm.Name != null)
                m_writer.WriteAttributeString("Name", elm.Name);
            if (elm.Class != null)
                m_writer.WriteAttributeString("Class", elm.Class);
            if (elm.Value != null)
                m_writer.WriteAttributeString("Value", elm.Value);
            foreach (KeyValuePair<string, string> pair in elm.Attributs)
            {
                m_writer.WriteStartElement("Attribute");
                m_writer.WriteAttributeString("Name", pair.Key);
                if (pair.Value != null)
                    m_writer.WriteAttributeString("Value", pair.Value);
                m_writer.WriteEndElement();
            }
        }

        public void EndElement(Element elm)
        {
            m_writer.WriteEndElement();
            if (--m_depth == 0)
                Dispose();
        }

        public void Dispose()
        {
            if (m_writer != null)
            {
                m_writer.Close();
                m_writer = null;
            }
        }
    }

    /// <summary>
    /// Reads an XML file written by XMLFileSerializer back into a Document.
    /// </summary>
    public class XMLFileDeserializer : IDeserializer, IDisposable
    {
        private readonly string m_path;

        public XMLFileDeserializer(string path)
        {
            m_path = path;
        }

        public void Deserialize(Document doc)
        {
            XmlDocument xml = new XmlDocument();
            xml.XmlResolver = null;
            xml.Load(m_path);
            if (xml.DocumentElement != null)
                Add(doc, xml.DocumentElement, null);
        }

        private static void Add(Document doc, XmlElement node, Element parent)
        {
            Element elm = doc.AddElement(Attribute(node, "Name"), null, Attribute(node, "Class"), Attribute(node, "Value"), parent);
            foreach (XmlElement child in node.ChildNodes.OfType<XmlElement>())
            {
                if (child.Name == "Attribute")
                    elm.Attributs[Attribute(child, "Name")] = Attribute(child, "Value");
                else
                    Add(doc, child, elm);
            }
        }

        private static string Attribute(XmlElement node, string name)
        {
            XmlAttribute att = node.Attributes[name];
            return att == null ? null : att.Value;
        }

        public void Dispose()
        {
        }
    }
}
