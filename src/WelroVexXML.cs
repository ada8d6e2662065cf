/*
 * Loads and queries the XML that maps migration items to registry key paths and default locations.
 * A copy beside the running application is read once, when the class is first used, and the lookup
 * helpers scan its MigItem elements. Another install's copy can be read through the overload that
 * takes a version and a context. A missing file at startup shows an error and ends the process.
 */
using System;
using System.IO;
using System.Xml;

namespace WelroVex
{
    public static class WelroVexXML
    {
        #region Static and constants
        private static readonly string sWelroVexXML = "WelroVex.xml";
        private static readonly string sVersionNode = "Version";
        private static readonly string sMigItemNode = "MigItem";
        private static readonly string sModuleNode = "Module";
        private static readonly string sSrcRegKeyNode = "SrcRegKey";
        private static readonly string sDefaultLocationNode = "DefaultLocation";
        #endregion
        /// <summary>
        /// ApplicationBase normally ends with a separator, so the file name is appended directly.
        /// </summary>
        private static string parentDir = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        /// <summary>
        /// Filled when the class is first touched; because a missing file calls Environment.Exit,
        /// using any member can end the process.
        /// </summary>
        public static XmlDocument CurrentZwMigrateXML = MigrateXMLReader(parentDir + sWelroVexXML);
        /// <summary>
        /// An empty or missing path shows an error box and exits with code 0. Parse errors are
        /// rethrown as a plain Exception holding the original text, and a document with no nodes
        /// yields null.
        /// </summary>
        public static XmlDocument MigrateXMLReader(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            if (String.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                MessageBoxUtility.MsgBox(String.Format(MigResourceUtil.GetString("FindFileFailed"), filePath), MigResourceUtil.GetString("WelroVex"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                Environment.Exit(0);
            }

            try
            {
                doc.Load(filePath);

            }
            catch(Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            if (doc.HasChildNodes)
                return doc;
            return null;
        }
        /// <summary>
        /// Looks only in the install directory of targetVer for the context's current language, and
        /// returns null without any message when that directory or the file is missing.
        /// </summary>
        public static XmlDocument MigrateXMLReader(ZwCadVer targetVer, ZwCadMigrateContext ctx)
        {
            string strPllDir = string.Empty;
            string activatedProInstallPath = ctx.ZwCadProductInstallPath(targetVer, ctx.CurrentLanguage, true);
            if (!string.IsNullOrEmpty(activatedProInstallPath) && Directory.Exists(activatedProInstallPath))
                strPllDir = activatedProInstallPath + sWelroVexXML;

            if (File.Exists(strPllDir))
                return MigrateXMLReader(strPllDir);
            return null;
        }
        /// <summary>
        /// An empty or null document falls back to fixed module info. Otherwise it returns the
        /// SrcRegKey path of the first MigItem whose Module text equals moduleName ignoring case,
        /// or null when none matches.
        /// </summary>
        public static ZwXML.XMLPath AcquireTargetVerModuleRegPath(XmlDocument targetMigratorXML, string moduleName)
        {
            #region For Version of before 2018, welrovex.xml was not existence.
            if (null == targetMigratorXML || !targetMigratorXML.HasChildNodes)
            {
                return Zwcad20182019ProfilesMoudleInfo.GetFormerProfilesMoudel(moduleName);
            }
            #endregion

            XmlNodeList migItemNodes = targetMigratorXML.GetElementsByTagName(sMigItemNode);
            foreach (XmlNode node in migItemNodes)
            {
                XmlNode moduleNode = node.SelectSingleNode(sModuleNode);
                if (null == moduleNode)
                    continue;
                
                string srcModuleName = moduleNode.InnerText;
                if (!moduleName.Equals(srcModuleName, StringComparison.CurrentCultureIgnoreCase))
                    continue;

                // originate path from doc
                string srcPath = node.SelectSingleNode(sSrcRegKeyNode).InnerText;
                return new ZwXML.XMLPath(srcPath);
            }
            return null;
        }
        /// <summary>
        /// Matches the text after the last backslash of each SrcRegKey, so for a key A\B\Menus the
        /// name menus matches and A\B\Menus is returned.
        /// </summary>
        public static ZwXML.XMLPath GetFullModuleFormLastName(string lastName)
        {
            if (null == CurrentZwMigrateXML)
                return null;
            XmlNodeList migItemNodes = CurrentZwMigrateXML.GetElementsByTagName(sMigItemNode);
            foreach (XmlNode node in migItemNodes)
            {
                XmlNode srcRegKeyNode = node.SelectSingleNode(sSrcRegKeyNode);
                if (null == srcRegKeyNode)
                    continue;
                string fullModuleName = srcRegKeyNode.InnerText;
                // With no backslash, LastIndexOf gives -1 and the whole text becomes the child
                // name.
                int lastIndex = fullModuleName.LastIndexOf("\\");
                //Extracting Child Path
                string childModuleName = fullModuleName.Substring(lastIndex + 1, fullModuleName.Length - lastIndex - 1);
                if (!lastName.Equals(childModuleName, StringComparison.CurrentCultureIgnoreCase))
                    continue;

                // originate path from doc
                return new ZwXML.XMLPath(fullModuleName);
            }
            return null;
        }
        /// <summary>
        /// Parses only the first Version element as a System.Version, so text 2.1.0 gives major 2,
        /// minor 1 and build 0.
        /// </summary>
        public static Version AcquireVersion(XmlDocument targetXML)
        {
            if (null == targetXML || !targetXML.HasChildNodes)
                return null;

            XmlNodeList versionNodes = targetXML.GetElementsByTagName(sVersionNode);
            return new Version(versionNodes[0].InnerText);
        }
        /// <summary>
        /// Uses the same last-segment match as GetFullModuleFormLastName, but returns
        /// DefaultLocation and keeps searching when a matching item has none.
        /// </summary>
        public static string AcquireMoudelDefaultLocationFromElmName(string elmName)
        {
            if (!CurrentZwMigrateXML.HasChildNodes)
                return null;

            XmlNodeList migItemNodes = CurrentZwMigrateXML.GetElementsByTagName(sMigItemNode);
            foreach (XmlNode node in migItemNodes)
            {
                XmlNode srcRegKeyNode = node.SelectSingleNode(sSrcRegKeyNode);
                if (null == srcRegKeyNode)
                    continue;
                string fullModuleName = srcRegKeyNode.InnerText;
                int lastIndex = fullModuleName.LastIndexOf("\\");
                string childModuleName = fullModuleName.Substring(lastIndex + 1, fullModuleName.Length - lastIndex - 1);
                if (!elmName.Equals(childModuleName, StringComparison.CurrentCultureIgnoreCase))
                    continue;

                XmlNode tempNode = node.SelectSingleNode(sDefaultLocationNode);
                if (tempNode != null)
                    return tempNode.InnerText;
            }
            return null;
        }
        /// <summary>
        /// Gets static welrovex xmldocument.
        /// </summary>
        public static XmlDocument AcquireMigrateXML()
        {
            return CurrentZwMigrateXML;
        }
    }
}
