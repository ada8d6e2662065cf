/*
 * Rewrites tool palette .ztc XML files in place so they refer to the newer resource DLL and to
 * replacement stock tool identifiers. ConvertZtcFilesToCurrentVersion finds every .ztc file under
 * a folder. Only when the context's current version key is at least 34 does it pass each file to
 * the private converter, which edits and saves that one file.
 */
using ZwBase;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace WelroVex
{
    public class ToolPaletteProfilesUpgradeHandler
    {
        /// <summary>
        /// Maps each old identifier to its new identifier; lookups against it ignore case, and
        /// identifiers not listed are left as they are.
        /// </summary>
        static Dictionary<string, string> ToolPaletteGuid2018To2021Map =
            new Dictionary<string, string>()
            {
                {"{EC922FCE-5A17-11E7-B72E-BC5FF42AC839}",
                    "{EC922FCE-5A21-11E7-B72E-BC5FF42AC839}" },
                {"{EC9231ED-5A17-11E7-B72E-BC5FF42AC839}",
                    "{EC9231ED-5A21-11E7-B72E-BC5FF42AC839}" },
                {"{EC923196-5A17-11E7-B72E-BC5FF42AC839}",
                    "{EC923196-5A21-11E7-B72E-BC5FF42AC839}" },
                {"{EC92306C-5A17-11E7-B72E-BC5FF42AC839}",
                    "{EC92306C-5A21-11E7-B72E-BC5FF42AC839}" },
                {"{EC92319D-5A17-11E7-B72E-BC5FF42AC839}",
                    "{EC92319D-5A21-11E7-B72E-BC5FF42AC839}" },
                {"{EC923164-5A17-11E7-B72E-BC5FF42AC839}",
                    "{EC923164-5A21-11E7-B72E-BC5FF42AC839}" },
                {"{EC923061-5A17-11E7-B72E-BC5FF42AC839}",
                    "{EC923061-5A21-11E7-B72E-BC5FF42AC839}" },
            };

        public ToolPaletteProfilesUpgradeHandler()
        {
        }

        /// <summary>
        /// 更新ztc文件中工具选项板的资源及GUID引用, 
        /// <see cref="ConvertZtcFilesToCurrentVersion"/> 的内部方法。
        /// </summary>
        /// <param name="ztcFilePath"></param>
        private static void ConvertZtcFileTo2021Version(
            string ztcFilePath)
        {
            if (!File.Exists(ztcFilePath)) return;

            XmlDocument doc = new XmlDocument();
            // With a null resolver, external references in the file, such as DTDs, are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.Load(ztcFilePath);
            // One union XPath selects every ItemName, Description and Image element anywhere in
            // the file whose src is exactly the old DLL name; only that attribute is rewritten.
            XmlNodeList xnlList = doc.SelectNodes(
                "//ItemName[@src='ZrxToolPaletteRes.dll']|//Description[@src='ZrxToolPaletteRes.dll']|//Image[@src='ZrxToolPaletteRes.dll']");
            foreach (XmlElement itemElem in xnlList)
            {
                if (itemElem != null)
                {
                    itemElem.SetAttribute("src", "ZwToolPaletteRes.dll");
                }
            }

            XmlNodeList stockRefList = doc.SelectNodes("//StockToolRef");
            foreach (XmlElement stockRefElem in stockRefList)
            {
                if(stockRefElem != null)
                {
                    string idValueStr = stockRefElem.GetAttribute("idValue");
                    foreach(var item in ToolPaletteGuid2018To2021Map)
                    {
                        // The case-insensitive match lets a lowercase stored id still map. The
                        // scan keeps going over the remaining entries but compares the unchanged
                        // local string, and the keys are distinct, so at most one replacement
                        // applies.
                        if(string.Compare(item.Key, idValueStr, true) == 0)
                        {
                            stockRefElem.SetAttribute("idValue", item.Value);
                        }
                    }
                }
            }
            // Saved back over the source file even when nothing matched.
            doc.Save(ztcFilePath);
        }

        public static void ConvertZtcFilesToCurrentVersion(
            ZwCadMigrateContext ctx, string path)
        {
            if (!Directory.Exists(path)) return;
            // Below key 34 the folder is left untouched; the search covers all subdirectories.
            if (ctx.CurrentVersion.key() >= 34)
            {
                string[] ztcFileList = MigrateFileUtility.SearchFileByExtName(
                    path, "*.ztc", SearchOption.AllDirectories);
                foreach(var item in ztcFileList)
                {
                    ConvertZtcFileTo2021Version(item);
                }
            }
        }
    }
}
