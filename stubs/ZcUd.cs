// ZcUd: a plain stand-in for the CAD's ZcUd CUI (menu customization) database library, which cannot be had.
// It is no full CUI database: it is a generic XML tree over a .cuix file, with typed classes only where
// the callers test a type or read a typed member, and it does the real work on small files.
//
// A .cuix file is a zip. Database.read extracts it into a fresh temporary folder (CuixTempPath) and loads its
// one XML document: the first *.cui file at the root of that folder, else the first *.xml one (by name).
// Database.write saves the document back into that folder and zips the whole folder (images too) into the file.
//
// The XML layout this stand-in reads:
//
//   <CustSection>                                          Database.Header
//     <FileVersion MajorVersion="20" MinorVersion="0"/>    CustSection.FileVersion
//     <Header><CommonConfiguration/></Header>              CustSection.Header.CommonConfiguration
//     <PartialCuiFile>Partial.cuix</PartialCuiFile>        Database.PartialCuixs: one per partial menu file,
//                                                          relative to the main file's folder or absolute
//     <MenuGroup Name="ZALDELIX">                          Database.MenuGroup; MenuGroupName is its Name
//       <MacroGroup Name="ZALDELIX">
//         <MenuMacro UID="MM_Line">
//           <Macro UID="MMU_Line">
//             <ModifiedRev MajorVersion="20" MinorVersion="0" UserVersion="1"/>
//             <Name UID="XLS_Line">Line</Name>
//             <Command>^C^C_line</Command>
//           </Macro>
//         </MenuMacro>
//       </MacroGroup>
//       <RibbonRoot/> <ToolbarRoot/> <ToolboxRoot/> <AcceleratorRoot/>
//       <QuickAccessToolbarRoot/> <PopMenuRoot/> <ImageMenuRoot/>
//     </MenuGroup>
//     <WorkspaceRoot>
//       <WorkspaceConfigRoot>
//         <WorkspaceConfig myWorkspace="true"><WorkspaceName>Drafting</WorkspaceName></WorkspaceConfig>
//       </WorkspaceConfigRoot>
//       <Workspace UID="WS_Drafting">
//         <WorkspaceName>Drafting</WorkspaceName>
//         <WorkspaceToolbar MenuGroup="ZALDELIX" ToolbarId="TB_Draw"/>
//         <WSESW ClassName="{D5CF410D-3E11-4D0C-AE69-A75C9B788C47}"/>
//       </Workspace>
//     </WorkspaceRoot>
//   </CustSection>
//
// Rules of the tree:
// - The roots (CustSection, MenuGroup, RibbonRoot, ... WorkspaceRoot) are the first element of that name in
//   the document; null when absent.
// - An object's UID is its "UID" attribute. Its Name, and the other named values (Id, ClassName, myWorkspace),
//   are the attribute of that name, else the text of the child element of that name.
// - An object's child objects are its child elements except <ModifiedRev>; the WorkspaceRoot lists the
//   WorkspaceConfigs of its <WorkspaceConfigRoot> first, then its other children.
// - ModifiedRev is the object's <ModifiedRev> child (null when absent). Stamping writes the database's
//   MainVersion into its MajorVersion/MinorVersion; text-valued elements (like <Name>) are not stamped
//   by ChangeSubNodesModifiedRev.
// - Inserting an object that is already placed or belongs to another document inserts a copy, and the object
//   then stands for that copy. A MenuMacro added to a MenuGroup goes into its MacroGroup named like the menu
//   group, else its first one, else a new one.
// - Workspace items name their menu group in a "MenuGroup" attribute: unloading a partial menu removes them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;

namespace ZcUd
{
    /// <summary>
    /// Result of reading or writing a CUIX file.
    /// </summary>
    public enum FilerStatus
    {
        eOk,
        eInvalidFileHandle,
        eIsPartialCui,
        eObjFound
    }

    /// <summary>
    /// What to do with the menu commands of an inserted object; the stand-in knows only None.
    /// </summary>
    public enum CuiMenuCmdOp
    {
        None
    }

    /// <summary>
    /// The set of databases a database is loaded into (the callers keep it).
    /// </summary>
    public interface IDatabaseSet
    {
    }

    /// <summary>
    /// Options for merging a partial menu into the main one; the stand-in needs none.
    /// </summary>
    public class MergeContext
    {
    }

    /// <summary>
    /// A node of the CUI tree.
    /// </summary>
    public interface ICuiTreeNode
    {
        bool HasSubNode { get; }

        IList<ICuiTreeNode> SubNodeList { get; }
    }

    /// <summary>
    /// The revision an object was last changed in; read from a &lt;ModifiedRev&gt; element (null: revision 0.0).
    /// </summary>
    public class ModifiedRev
    {
        public ModifiedRev(XmlElement element)
        {
            if (element != null)
            {
                MajorVersion = ReadInt(element, "MajorVersion");
                MinorVersion = ReadInt(element, "MinorVersion");
                UserVersion = ReadInt(element, "UserVersion");
            }
        }

        public int MajorVersion { get; }

        public int MinorVersion { get; }

        public int UserVersion { get; }

        private static int ReadInt(XmlElement element, string name)
        {
            return int.TryParse(element.GetAttribute(name), out int value) ? value : 0;
        }
    }

    /// <summary>
    /// One CUIX file: its XML document, the folder it is extracted into and its list of partial menu files.
    /// </summary>
    public class Database
    {
        private const string PartialFileElement = "PartialCuiFile";
        private const string DefaultEntry = "Main.cui";
        private static readonly string[] ImageExtensions = { ".bmp", ".png", ".ico", ".jpg", ".gif" };

        private XmlDocument document;
        private string documentEntry;

        /// <summary>
        /// Creates an empty database. The stand-in keeps no link to the set; the flag is taken for the callers.
        /// </summary>
        public Database(IDatabaseSet databaseSet, bool isMenuDatabase)
        {
        }

        public Version MainVersion { get; set; }

        public bool Modified { get; set; }

        public string CuixFilePathName { get; private set; }

        public string CuixTempPath { get; private set; }

        /// <summary>
        /// Image file name -> its path in the extracted folder.
        /// </summary>
        public Dictionary<string, string> DictImagePathMap { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// True once this database has been merged into a main one as a partial menu.
        /// </summary>
        public bool PartialCuiMerged { get; private set; }

        internal XmlDocument Document
        {
            get { return document; }
        }

        public CustSection Header
        {
            get { return Find<CustSection>("CustSection"); }
        }

        public MenuGroup MenuGroup
        {
            get { return Find<MenuGroup>("MenuGroup"); }
        }

        public string MenuGroupName
        {
            get { return MenuGroup?.MenuGroupName; }
        }

        public RibbonRoot RibbonRoot
        {
            get { return Find<RibbonRoot>("RibbonRoot"); }
        }

        public ToolbarRoot ToolbarRoot
        {
            get { return Find<ToolbarRoot>("ToolbarRoot"); }
        }

        public ToolboxRoot ToolboxRoot
        {
            get { return Find<ToolboxRoot>("ToolboxRoot"); }
        }

        public AcceleratorRoot AcceleratorRoot
        {
            get { return Find<AcceleratorRoot>("AcceleratorRoot"); }
        }

        public QuickAccessToolbarRoot QuickAccessToolbarRoot
        {
            get { return Find<QuickAccessToolbarRoot>("QuickAccessToolbarRoot"); }
        }

        public PopMenuRoot PopMenuRoot
        {
            get { return Find<PopMenuRoot>("PopMenuRoot"); }
        }

        public ImageMenuRoot ImageMenuRoot
        {
            get { return Find<ImageMenuRoot>("ImageMenuRoot"); }
        }

        public WorkspaceRoot WorkspaceRoot
        {
            get { return Find<WorkspaceRoot>("WorkspaceRoot"); }
        }

        /// <summary>
        /// The partial menu files the main file lists, with Value as written.
        /// </summary>
        public IList<PartialMenuFile> PartialCuixs
        {
            get { return PartialElements().Select(e => new PartialMenuFile(e, this)).ToList(); }
        }

        public bool hasPartialCuix
        {
            get { return PartialCuixs.Any(p => !string.IsNullOrEmpty(p.Value)); }
        }

        /// <summary>
        /// Extracts the .cuix file into a fresh temporary folder and loads its XML document.
        /// The stand-in reads only its own layout, so bConvertFromAcad changes nothing.
        /// </summary>
        public FilerStatus read(string file, bool bConvertFromAcad)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return FilerStatus.eInvalidFileHandle;
            }
            string tempPath = NewTempFolder();
            try
            {
                new FastZip().ExtractZip(file, tempPath, null);
                string entry = FindDocumentEntry(tempPath);
                if (entry == null)
                {
                    throw new InvalidDataException("No .cui or .xml document at the root of " + file);
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(tempPath, entry));

                DeleteTempFolder();
                document = doc;
                documentEntry = entry;
                CuixTempPath = tempPath;
                CuixFilePathName = file;
                Modified = false;
                PartialCuiMerged = false;
                RefreshImages();
                return FilerStatus.eOk;
            }
            catch (Exception)
            {
                TryDeleteFolder(tempPath);
                return FilerStatus.eInvalidFileHandle;
            }
        }

        /// <summary>
        /// Saves the tree into the temporary folder and zips that folder into the file (creating its folder).
        /// </summary>
        public FilerStatus write(string file)
        {
            if (document == null || string.IsNullOrEmpty(file))
            {
                return FilerStatus.eInvalidFileHandle;
            }
            if (string.IsNullOrEmpty(CuixTempPath) || !Directory.Exists(CuixTempPath))
            {
                CuixTempPath = NewTempFolder();
            }
            document.Save(Path.Combine(CuixTempPath, documentEntry ?? DefaultEntry));

            string folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            new FastZip().CreateZip(file, CuixTempPath, true, null);

            CuixFilePathName = file;
            Modified = false;
            RefreshImages();
            return FilerStatus.eOk;
        }

        /// <summary>
        /// Makes a fresh, empty main menu document with every root.
        /// </summary>
        public void buildDefaultData()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("CustSection");
            doc.AppendChild(root);
            AppendNew(root, "FileVersion");
            AppendNew(AppendNew(root, "Header"), "CommonConfiguration");
            XmlElement group = AppendNew(root, "MenuGroup");
            foreach (string name in new[] { "MacroGroup", "RibbonRoot", "ToolbarRoot", "ToolboxRoot", "AcceleratorRoot",
                "QuickAccessToolbarRoot", "PopMenuRoot", "ImageMenuRoot" })
            {
                AppendNew(group, name);
            }
            AppendNew(AppendNew(root, "WorkspaceRoot"), "WorkspaceConfigRoot");

            document = doc;
            documentEntry = DefaultEntry;
            Modified = true;
        }

        /// <summary>
        /// Lists a partial menu file in the main file (once). With relative set, a file in the main file's
        /// folder is listed by its name only.
        /// </summary>
        public bool addPartialCuix(string file, bool relative)
        {
            XmlElement root = document?.DocumentElement;
            if (root == null || string.IsNullOrEmpty(file))
            {
                return false;
            }
            if (FindPartial(file) != null)
            {
                return true;
            }
            string value = file;
            string mainFolder = MainFolder();
            if (relative && mainFolder != null
                && string.Equals(Path.GetDirectoryName(Normalize(file)), mainFolder, StringComparison.OrdinalIgnoreCase))
            {
                value = Path.GetFileName(Normalize(file));
            }
            XmlElement element = document.CreateElement(PartialFileElement);
            element.InnerText = value;
            XmlElement last = PartialElements().LastOrDefault();
            if (last != null)
            {
                root.InsertAfter(element, last);
            }
            else
            {
                root.AppendChild(element);
            }
            Modified = true;
            return true;
        }

        /// <summary>
        /// Removes a partial menu file from the main file's list (matched by full path, else by file name).
        /// </summary>
        public bool removePartialCuix(string file)
        {
            XmlElement element = FindPartial(file);
            if (element == null)
            {
                return false;
            }
            element.ParentNode.RemoveChild(element);
            Modified = true;
            return true;
        }

        /// <summary>
        /// Merges a partial menu into this main one. Its workspace items already name their menu group,
        /// so the stand-in only marks the partial database as merged.
        /// </summary>
        public bool mergePartialCuixToWorkspaceRoot(Database partial, MergeContext context)
        {
            if (partial == null)
            {
                return false;
            }
            partial.PartialCuiMerged = true;
            return true;
        }

        /// <summary>
        /// Removes from the workspaces every item of the given menu group (its "MenuGroup" attribute).
        /// </summary>
        public bool unloadPartialCuixFromWorkspaceRoot(string groupName)
        {
            if (string.IsNullOrEmpty(groupName))
            {
                return false;
            }
            WorkspaceRoot root = WorkspaceRoot;
            if (root == null)
            {
                return true;
            }
            List<XmlElement> items = root.Element.GetElementsByTagName("*").OfType<XmlElement>()
                .Where(e => string.Equals(e.GetAttribute("MenuGroup"), groupName, StringComparison.OrdinalIgnoreCase))
                .ToList();
            foreach (XmlElement item in items)
            {
                item.ParentNode?.RemoveChild(item);
            }
            if (items.Count > 0)
            {
                Modified = true;
            }
            return true;
        }

        /// <summary>
        /// The workspace of that name (its WorkspaceName text), or null.
        /// </summary>
        public Workspace GetWorkspace(string name)
        {
            WorkspaceRoot root = WorkspaceRoot;
            if (root == null || name == null)
            {
                return null;
            }
            return root.Workspaces.FirstOrDefault(w => w.WorkspaceName != null
                && string.Equals(w.WorkspaceName.AbcText, name, StringComparison.OrdinalIgnoreCase));
        }

        private T Find<T>(string name) where T : CuiObject
        {
            XmlElement element = document?.GetElementsByTagName(name).OfType<XmlElement>().FirstOrDefault();
            return element == null ? null : CuiObject.Wrap(element, this) as T;
        }

        private IEnumerable<XmlElement> PartialElements()
        {
            XmlElement root = document?.DocumentElement;
            if (root == null)
            {
                return Enumerable.Empty<XmlElement>();
            }
            return root.ChildNodes.OfType<XmlElement>().Where(e => e.Name == PartialFileElement).ToList();
        }

        private XmlElement FindPartial(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return null;
            }
            string fullPath = Normalize(file);
            string fileName = Path.GetFileName(fullPath);
            XmlElement byName = null;
            foreach (XmlElement element in PartialElements())
            {
                string listed = ResolvePartial(element.InnerText.Trim());
                if (listed == null)
                {
                    continue;
                }
                if (string.Equals(listed, fullPath, StringComparison.OrdinalIgnoreCase))
                {
                    return element;
                }
                if (byName == null && string.Equals(Path.GetFileName(listed), fileName, StringComparison.OrdinalIgnoreCase))
                {
                    byName = element;
                }
            }
            return byName;
        }

        private string ResolvePartial(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            string path = value.Replace('\\', Path.DirectorySeparatorChar);
            string mainFolder = MainFolder();
            if (!Path.IsPathRooted(path) && mainFolder != null)
            {
                path = Path.Combine(mainFolder, path.TrimStart(Path.DirectorySeparatorChar));
            }
            return Normalize(path);
        }

        private string MainFolder()
        {
            return string.IsNullOrEmpty(CuixFilePathName) ? null : Path.GetDirectoryName(Normalize(CuixFilePathName));
        }

        // Reads a Windows-style path (the callers build some with "\\") as a full path of this system.
        private static string Normalize(string path)
        {
            string local = path.Replace('\\', Path.DirectorySeparatorChar);
            try
            {
                return Path.GetFullPath(local);
            }
            catch (Exception)
            {
                return local;
            }
        }

        private static string FindDocumentEntry(string folder)
        {
            List<string> names = Directory.GetFiles(folder).Select(Path.GetFileName)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
            return names.FirstOrDefault(n => n.EndsWith(".cui", StringComparison.OrdinalIgnoreCase))
                ?? names.FirstOrDefault(n => n.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
        }

        private void RefreshImages()
        {
            DictImagePathMap.Clear();
            if (string.IsNullOrEmpty(CuixTempPath) || !Directory.Exists(CuixTempPath))
            {
                return;
            }
            foreach (string path in Directory.GetFiles(CuixTempPath, "*", SearchOption.AllDirectories))
            {
                string name = Path.GetFileName(path);
                if (ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()) && !DictImagePathMap.ContainsKey(name))
                {
                    DictImagePathMap.Add(name, path);
                }
            }
        }

        private static string NewTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ZcUd_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private void DeleteTempFolder()
        {
            if (!string.IsNullOrEmpty(CuixTempPath))
            {
                TryDeleteFolder(CuixTempPath);
            }
        }

        private static void TryDeleteFolder(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            catch (Exception)
            {
                // A folder left behind in the temporary folder does no harm.
            }
        }

        private static XmlElement AppendNew(XmlElement parent, string name)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(element);
            return element;
        }
    }

    /// <summary>
    /// One object of the CUI tree: a wrapper over one XML element.
    /// </summary>
    public class CuiObject : ICuiTreeNode
    {
        private const string RevisionElement = "ModifiedRev";

        internal CuiObject(XmlElement element, Database database)
        {
            Element = element;
            Database = database;
        }

        /// <summary>
        /// Creates a new, not yet placed element of that name in the database's document.
        /// </summary>
        protected CuiObject(Database database, string elementName)
            : this((database?.Document ?? new XmlDocument()).CreateElement(elementName), database)
        {
        }

        internal XmlElement Element { get; private set; }

        public Database Database { get; set; }

        public string UID
        {
            get { return Element.HasAttribute("UID") ? Element.GetAttribute("UID") : null; }
        }

        public string Name
        {
            get { return ReadValue("Name"); }
        }

        public ModifiedRev ModifiedRev
        {
            get
            {
                XmlElement revision = ChildElement(Element, RevisionElement);
                return revision == null ? null : new ModifiedRev(revision);
            }
        }

        public bool HasSubNode
        {
            get { return hasChildren(); }
        }

        public IList<ICuiTreeNode> SubNodeList
        {
            get { return new List<ICuiTreeNode>(Children); }
        }

        public IList<CuiObject> Children
        {
            get { return ChildObjectElements().Select(e => Wrap(e, Database)).ToList(); }
        }

        public bool hasChildren()
        {
            return ChildObjectElements().Any();
        }

        /// <summary>
        /// True when both objects have the same content.
        /// </summary>
        public bool compare(CuiObject other)
        {
            return other != null && Element.OuterXml == other.Element.OuterXml;
        }

        /// <summary>
        /// Replaces this object's attributes and content with a copy of the other's. Without copyIdentity
        /// this object keeps its own UID.
        /// </summary>
        public void copyFrom(CuiObject other, bool copyIdentity)
        {
            if (other == null || other.Element == Element)
            {
                return;
            }
            XmlElement source = (XmlElement)Element.OwnerDocument.ImportNode(other.Element, true);
            string ownUid = UID;
            Element.RemoveAll();
            foreach (XmlAttribute attribute in source.Attributes)
            {
                Element.Attributes.Append((XmlAttribute)attribute.CloneNode(true));
            }
            while (source.FirstChild != null)
            {
                Element.AppendChild(source.FirstChild);
            }
            if (!copyIdentity)
            {
                if (ownUid != null)
                {
                    Element.SetAttribute("UID", ownUid);
                }
                else
                {
                    Element.RemoveAttribute("UID");
                }
            }
            MarkModified();
        }

        /// <summary>
        /// False for no object, for this object or one of its ancestors, and (when asked) for an object whose
        /// UID a child already has.
        /// </summary>
        public bool canInsertCuiObject(CuiObject obj, bool rejectDuplicateUID)
        {
            if (obj == null || obj.Element == null || IsSelfOrAncestor(obj.Element, Element))
            {
                return false;
            }
            if (rejectDuplicateUID && obj.UID != null)
            {
                foreach (XmlElement child in ContainerFor(obj).ChildNodes.OfType<XmlElement>())
                {
                    if (child != obj.Element && child.GetAttribute("UID") == obj.UID)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts the object before next (or at the end when next is not a child). A duplicate UID is
        /// refused unless allowDuplicateUID; markModified flags the database; op is always None here.
        /// </summary>
        public bool insertCuiObject(CuiObject next, CuiObject obj, bool allowDuplicateUID, bool markModified, CuiMenuCmdOp op)
        {
            if (!canInsertCuiObject(obj, !allowDuplicateUID))
            {
                return false;
            }
            XmlElement container = ContainerFor(obj);
            XmlElement before = next != null && next.Element != obj.Element && next.Element.ParentNode == container ? next.Element : null;
            container.InsertBefore(Adopt(obj, container), before);
            if (markModified)
            {
                MarkModified();
            }
            return true;
        }

        /// <summary>
        /// Inserts the object at that index among the children (-1: at the end).
        /// </summary>
        public bool AddSubElement(CuiObject obj, int index)
        {
            if (!canInsertCuiObject(obj, false))
            {
                return false;
            }
            XmlElement container = ContainerFor(obj);
            List<XmlElement> children = ObjectElements(container).ToList();
            XmlElement before = index >= 0 && index < children.Count ? children[index] : null;
            container.InsertBefore(Adopt(obj, container), before);
            MarkModified();
            return true;
        }

        /// <summary>
        /// Removes the object when it lies under this one.
        /// </summary>
        public bool removeCuiObject(CuiObject obj)
        {
            XmlNode parent = obj?.Element?.ParentNode;
            if (parent == null || !IsSelfOrAncestor(Element, parent))
            {
                return false;
            }
            parent.RemoveChild(obj.Element);
            MarkModified();
            return true;
        }

        /// <summary>
        /// Stamps the database's MainVersion into this object's ModifiedRev.
        /// </summary>
        public void ChangeModifiedRev(bool markModified)
        {
            Stamp(Element);
            if (markModified)
            {
                MarkModified();
            }
        }

        /// <summary>
        /// Stamps the database's MainVersion into the ModifiedRev of every descendant object (not text values).
        /// </summary>
        public void ChangeSubNodesModifiedRev(bool markModified)
        {
            List<XmlElement> descendants = Element.GetElementsByTagName("*").OfType<XmlElement>()
                .Where(e => e.Name != RevisionElement && !HasText(e)).ToList();
            foreach (XmlElement element in descendants)
            {
                Stamp(element);
            }
            if (markModified)
            {
                MarkModified();
            }
        }

        /// <summary>
        /// The wrapper of an element: the typed class of its name, else a plain CuiObject.
        /// </summary>
        internal static CuiObject Wrap(XmlElement element, Database database)
        {
            switch (element.Name)
            {
                case "CustSection": return new CustSection(element, database);
                case "Header": return new Header(element, database);
                case "FileVersion": return new FileVersion(element, database);
                case "PartialCuiFile": return new PartialMenuFile(element, database);
                case "MenuGroup": return new MenuGroup(element, database);
                case "MacroGroup": return new MacroGroup(element, database);
                case "MenuMacro": return new MenuMacro(element, database);
                case "Macro": return new Macro(element, database);
                case "RibbonRoot": return new RibbonRoot(element, database);
                case "ToolbarRoot": return new ToolbarRoot(element, database);
                case "ToolboxRoot": return new ToolboxRoot(element, database);
                case "AcceleratorRoot": return new AcceleratorRoot(element, database);
                case "QuickAccessToolbarRoot": return new QuickAccessToolbarRoot(element, database);
                case "PopMenuRoot": return new PopMenuRoot(element, database);
                case "ImageMenuRoot": return new ImageMenuRoot(element, database);
                case "WorkspaceRoot": return new WorkspaceRoot(element, database);
                case "Workspace": return new Workspace(element, database);
                case "WorkspaceConfig": return new WorkspaceConfig(element, database);
                case "WorkspaceName": return new WorkspaceName(element, database);
                case "ToolbarFlyout": return new ToolbarFlyout(element, database);
                case "QuickAccessToolbarStandardItem": return new QuickAccessToolbarStandardItem(element, database);
                case "WSESW": return new WSESW(element, database);
                default: return new CuiObject(element, database);
            }
        }

        /// <summary>
        /// The element the object goes into when inserted under this one.
        /// </summary>
        protected virtual XmlElement ContainerFor(CuiObject obj)
        {
            return Element;
        }

        protected virtual IEnumerable<XmlElement> ChildObjectElements()
        {
            return ObjectElements(Element);
        }

        protected static IEnumerable<XmlElement> ObjectElements(XmlElement parent)
        {
            return parent.ChildNodes.OfType<XmlElement>().Where(e => e.Name != RevisionElement);
        }

        protected static XmlElement ChildElement(XmlElement parent, string name)
        {
            return parent.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == name);
        }

        /// <summary>
        /// The attribute of that name, else the text of the child element of that name, else null.
        /// </summary>
        protected string ReadValue(string name)
        {
            if (Element.HasAttribute(name))
            {
                return Element.GetAttribute(name);
            }
            return ChildElement(Element, name)?.InnerText;
        }

        /// <summary>
        /// The object of the first child element of that name; created when absent and asked to.
        /// </summary>
        protected CuiObject ChildObject(string name, bool create)
        {
            XmlElement child = ChildElement(Element, name);
            if (child == null)
            {
                if (!create)
                {
                    return null;
                }
                child = Element.OwnerDocument.CreateElement(name);
                Element.AppendChild(child);
            }
            return Wrap(child, Database);
        }

        protected List<T> ChildObjects<T>(string name) where T : CuiObject
        {
            return Element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == name)
                .Select(e => (T)Wrap(e, Database)).ToList();
        }

        /// <summary>
        /// Replaces the first child element of that name with the object (removes it for null).
        /// </summary>
        protected void SetChildObject(string name, CuiObject value)
        {
            XmlElement old = ChildElement(Element, name);
            if (value == null)
            {
                if (old != null)
                {
                    Element.RemoveChild(old);
                }
            }
            else
            {
                XmlElement placed = Adopt(value, Element);
                if (old != null)
                {
                    Element.ReplaceChild(placed, old);
                }
                else
                {
                    Element.PrependChild(placed);
                }
            }
            MarkModified();
        }

        protected void MarkModified()
        {
            if (Database != null)
            {
                Database.Modified = true;
            }
        }

        // The element to place under container for obj: its own when it is a free element of that document,
        // else a copy, which obj then stands for.
        private static XmlElement Adopt(CuiObject obj, XmlElement container)
        {
            if (obj.Element.OwnerDocument == container.OwnerDocument && obj.Element.ParentNode == null)
            {
                return obj.Element;
            }
            obj.Element = (XmlElement)container.OwnerDocument.ImportNode(obj.Element, true);
            return obj.Element;
        }

        private void Stamp(XmlElement element)
        {
            Version version = Database?.MainVersion;
            if (version == null)
            {
                return;
            }
            XmlElement revision = ChildElement(element, RevisionElement);
            if (revision == null)
            {
                revision = element.OwnerDocument.CreateElement(RevisionElement);
                element.PrependChild(revision);
            }
            revision.SetAttribute("MajorVersion", version.Major.ToString());
            revision.SetAttribute("MinorVersion", version.Minor.ToString());
        }

        private static bool HasText(XmlElement element)
        {
            return element.ChildNodes.Cast<XmlNode>().Any(n => (n.NodeType == XmlNodeType.Text || n.NodeType == XmlNodeType.CDATA)
                && !string.IsNullOrWhiteSpace(n.Value));
        }

        private static bool IsSelfOrAncestor(XmlNode candidate, XmlNode node)
        {
            for (XmlNode current = node; current != null; current = current.ParentNode)
            {
                if (current == candidate)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// A list of objects (PopMenuRoot.PopMenus).
    /// </summary>
    public class CuiObjectContainer : List<CuiObject>
    {
        public CuiObjectContainer(IEnumerable<CuiObject> objects)
            : base(objects)
        {
        }
    }

    /// <summary>
    /// The document root &lt;CustSection&gt;.
    /// </summary>
    public class CustSection : CuiObject
    {
        internal CustSection(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public Header Header
        {
            get { return (Header)ChildObject("Header", true); }
        }

        public FileVersion FileVersion
        {
            get { return (FileVersion)ChildObject("FileVersion", false); }
            set { SetChildObject("FileVersion", value); }
        }
    }

    /// <summary>
    /// &lt;Header&gt; of the CustSection.
    /// </summary>
    public class Header : CuiObject
    {
        internal Header(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public CuiObject CommonConfiguration
        {
            get { return ChildObject("CommonConfiguration", true); }
        }
    }

    public class FileVersion : CuiObject
    {
        public FileVersion(Database database)
            : base(database, "FileVersion")
        {
        }

        internal FileVersion(XmlElement element, Database database)
            : base(element, database)
        {
        }
    }

    /// <summary>
    /// One &lt;PartialCuiFile&gt; entry; Value is the file path as written.
    /// </summary>
    public class PartialMenuFile : CuiObject
    {
        internal PartialMenuFile(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public string Value
        {
            get { return Element.InnerText.Trim(); }
        }
    }

    public class MenuGroup : CuiObject
    {
        internal MenuGroup(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public string MenuGroupName
        {
            get { return Name; }
        }

        public IList<MacroGroup> MacroGroups
        {
            get { return ChildObjects<MacroGroup>("MacroGroup"); }
        }

        /// <summary>
        /// A MenuMacro goes into the MacroGroup named like the menu group, else the first, else a new one.
        /// </summary>
        protected override XmlElement ContainerFor(CuiObject obj)
        {
            if (!(obj is MenuMacro))
            {
                return Element;
            }
            List<MacroGroup> groups = ChildObjects<MacroGroup>("MacroGroup");
            MacroGroup target = groups.FirstOrDefault(g => string.Equals(g.MacroGroupName, MenuGroupName, StringComparison.OrdinalIgnoreCase))
                ?? groups.FirstOrDefault();
            if (target != null)
            {
                return target.Element;
            }
            XmlElement created = Element.OwnerDocument.CreateElement("MacroGroup");
            if (MenuGroupName != null)
            {
                created.SetAttribute("Name", MenuGroupName);
            }
            Element.AppendChild(created);
            return created;
        }
    }

    public class MacroGroup : CuiObject
    {
        internal MacroGroup(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public string MacroGroupName
        {
            get { return Name; }
        }

        public IList<MenuMacro> MenuMacros
        {
            get { return ChildObjects<MenuMacro>("MenuMacro"); }
        }
    }

    public class MenuMacro : CuiObject
    {
        /// <summary>
        /// Creates a new menu macro in the database's document, appended to group when one is given.
        /// </summary>
        public MenuMacro(Database database, MacroGroup group)
            : base(database, "MenuMacro")
        {
            group?.AddSubElement(this, -1);
        }

        internal MenuMacro(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public Macro Macro
        {
            get { return (Macro)ChildObject("Macro", false); }
        }
    }

    public class Macro : CuiObject
    {
        internal Macro(XmlElement element, Database database)
            : base(element, database)
        {
        }

        /// <summary>
        /// The macro's &lt;Name&gt; element (its UID names the string).
        /// </summary>
        public CuiObject MacroName
        {
            get { return ChildObject("Name", false); }
        }
    }

    public class RibbonRoot : CuiObject
    {
        internal RibbonRoot(XmlElement element, Database database)
            : base(element, database)
        {
        }
    }

    public class ToolbarRoot : CuiObject
    {
        internal ToolbarRoot(XmlElement element, Database database)
            : base(element, database)
        {
        }
    }

    public class ToolboxRoot : CuiObject
    {
        internal ToolboxRoot(XmlElement element, Database database)
            : base(element, database)
        {
        }
    }

    public class AcceleratorRoot : CuiObject
    {
        internal AcceleratorRoot(XmlElement element, Database database)
            : base(element, database)
        {
        }
    }

    public class QuickAccessToolbarRoot : CuiObject
    {
        internal QuickAccessToolbarRoot(XmlElement element, Database database)
            : base(element, database)
        {
        }
    }

    public class ImageMenuRoot : CuiObject
    {
        internal ImageMenuRoot(XmlElement element, Database database)
            : base(element, database)
        {
        }
    }

    public class PopMenuRoot : CuiObject
    {
        internal PopMenuRoot(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public CuiObjectContainer PopMenus
        {
            get { return new CuiObjectContainer(Children); }
        }
    }

    /// <summary>
    /// &lt;WorkspaceRoot&gt;: the WorkspaceConfigs (under &lt;WorkspaceConfigRoot&gt;) and the Workspaces.
    /// </summary>
    public class WorkspaceRoot : CuiObject
    {
        private const string ConfigRootElement = "WorkspaceConfigRoot";

        internal WorkspaceRoot(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public IList<Workspace> Workspaces
        {
            get { return ChildObjects<Workspace>("Workspace"); }
        }

        public CuiObject WorkspaceConfigRoot
        {
            get { return ChildObject(ConfigRootElement, true); }
        }

        protected override IEnumerable<XmlElement> ChildObjectElements()
        {
            XmlElement configRoot = ChildElement(Element, ConfigRootElement);
            IEnumerable<XmlElement> configs = configRoot == null ? Enumerable.Empty<XmlElement>() : ObjectElements(configRoot);
            return configs.Concat(ObjectElements(Element).Where(e => e.Name != ConfigRootElement));
        }

        protected override XmlElement ContainerFor(CuiObject obj)
        {
            return obj is WorkspaceConfig ? WorkspaceConfigRoot.Element : Element;
        }
    }

    public class Workspace : CuiObject
    {
        public Workspace(Database database)
            : base(database, "Workspace")
        {
        }

        internal Workspace(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public WorkspaceName WorkspaceName
        {
            get { return (WorkspaceName)ChildObject("WorkspaceName", false); }
        }
    }

    public class WorkspaceConfig : CuiObject
    {
        public WorkspaceConfig(Database database)
            : base(database, "WorkspaceConfig")
        {
        }

        internal WorkspaceConfig(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public WorkspaceName WorkspaceName
        {
            get { return (WorkspaceName)ChildObject("WorkspaceName", false); }
        }

        /// <summary>
        /// True for the user's own workspace ("myWorkspace").
        /// </summary>
        public bool myWorkspace
        {
            get { return string.Equals(ReadValue("myWorkspace"), "true", StringComparison.OrdinalIgnoreCase); }
            set
            {
                Element.SetAttribute("myWorkspace", value ? "true" : "false");
                MarkModified();
            }
        }
    }

    /// <summary>
    /// &lt;WorkspaceName&gt;: the name is its text (Value and AbcText alike).
    /// </summary>
    public class WorkspaceName : CuiObject
    {
        internal WorkspaceName(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public string Value
        {
            get { return AbcText; }
        }

        public string AbcText
        {
            get { return Element.InnerText; }
            set
            {
                Element.InnerText = value ?? string.Empty;
                MarkModified();
            }
        }
    }

    public class ToolbarFlyout : CuiObject
    {
        internal ToolbarFlyout(XmlElement element, Database database)
            : base(element, database)
        {
        }
    }

    public class QuickAccessToolbarStandardItem : CuiObject
    {
        internal QuickAccessToolbarStandardItem(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public string Id
        {
            get { return ReadValue("Id"); }
        }
    }

    /// <summary>
    /// A workspace element naming a window class (ClassName).
    /// </summary>
    public class WSESW : CuiObject
    {
        internal WSESW(XmlElement element, Database database)
            : base(element, database)
        {
        }

        public string ClassName
        {
            get { return ReadValue("ClassName"); }
        }
    }
}
