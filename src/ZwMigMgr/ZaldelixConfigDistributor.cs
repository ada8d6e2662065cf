/*
 * Restores a configuration package into the running product. BeginConfig extracts the zip into a
 * temporary folder and reads DirInfo.xml, which holds the packing machine's root paths, and
 * GetDirectoryInfo pairs each of those roots with the matching local root in ReplaceRecord. Each
 * Config* override then handles one DirInfo item: it either writes a registry XML tree back under
 * the current version's keys or copies an extracted file to a local path. Registry strings and
 * file locations pass through ReplaceRoots, so paths from the other machine point at this one.
 * EndConfig removes the temporary folder, and SubDistribute's finally removes it again, which does
 * nothing once the folder is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using WelroVex;
using WelroVex.Distributor;
using ZwWinBase;
using ZwXMLWin;

namespace EvviBex
{
    /// <summary>
    /// ZALDELIX 配置文件分发器：把 ZaldelixConfigPacker 打出的压缩包解压到临时目录，
    /// 再把其中的注册表配置、命令别名文件和其他文件写回当前版本
    /// </summary>
    public class ZaldelixConfigDistributor : ZwAppConfigZipFileDistributorBase
    {
        /// <summary>
        /// Extraction folder passed in by the caller. EntryFile builds every extracted path from
        /// it, and RemoveTempFolder deletes it recursively.
        /// </summary>
        private string m_tempFolder = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ctx">迁移上下文</param>
        /// <param name="zipFile">配置压缩包</param>
        /// <param name="tmpPath">解压用的临时目录，分发结束后删除</param>
        /// <param name="prService">进度服务</param>
        public ZaldelixConfigDistributor(ZwCadMigrateContext ctx, string zipFile, string tmpPath, ProgressService prService)
            : base(ctx, zipFile, tmpPath, prService)
        {
            m_tempFolder = tmpPath;
        }

        public override ZwCadVer Version
        {
            // Always the running version, so registry keys and folders are resolved for the
            // product doing the restore, whatever version made the package.
            get { return MigrateContext.CurrentVersion; }
        }

        protected override MigResult SubDistribute()
        {
            try
            {
                // The finally below runs whether the base steps return or throw, so extracted
                // files do not outlive this call.
                return base.SubDistribute();
            }
            finally
            {
                //中止时也不留下解压出的文件
                RemoveTempFolder();
            }
        }

        /// <summary>
        /// 解压配置包并读取目录信息
        /// </summary>
        protected override void BeginConfig()
        {
            // A failed extraction stops the run before any registry key or file is touched.
            if (!Decompress())
                throw new InvalidInputPackException(string.Format("unable to decompress \"{0}\"", ZipFileName));

            // Reading DirInfo here fills ReplaceRecord before any Config* step calls ReplaceRoots.
            GetDirectoryInfo();
        }

        /// <summary>
        /// 读取 DirInfo.xml：打包机器上的各个根路径，以及替换为本机根路径的对照表
        /// </summary>
        protected override ZwXML.Document GetDirectoryInfo()
        {
            // Depends on BeginConfig having already extracted the package into m_tempFolder.
            string dirInfoFile = EntryFile(MigrateConstant.sDirectoryInfoXMLEntry);
            if (!File.Exists(dirInfoFile))
                throw new InvalidInputPackException("missing directory information");

            ZwXML.Document doc = new ZwXML.Document(new ValidatorFactory());
            try
            {
                // Only XmlException is turned into a package error below; any other failure from
                // the deserializer propagates unchanged.
                using (XMLFileDeserializer deserializer = new XMLFileDeserializer(dirInfoFile))
                {
                    doc.Deserialize(deserializer);
                }
            }
            catch (System.Xml.XmlException)
            {
                throw new InvalidInputPackException("unreadable directory information");
            }

            ZwXML.Element root = doc.Root;
            if (root == null)
                throw new InvalidInputPackException("missing directory information");
            // Exact string match against the packer's format version. A package whose value is
            // missing or different is rejected before anything is applied.
            if (GetAttribute(root, MigrateConstant.sDirInfoVerName) != ZaldelixConfigPacker.sDirInfoVersion)
                throw new DirectoryInfoVersionException();

            // Each of these is null if its attribute is absent; AddReplace then skips that root.
            OriginalRoaming = GetAttribute(root, MigrateConstant.sPackerRoamingName);
            OriginalLocal = GetAttribute(root, MigrateConstant.sPackerLocalName);
            OriginalTemp = GetAttribute(root, MigrateConstant.sPackerTempName);
            OriginalDesktop = GetAttribute(root, MigrateConstant.sPackerDesktopName);
            OriginalMyDocuments = GetAttribute(root, MigrateConstant.sPackerMyDocuments);
            OriginalInstallPath = GetAttribute(root, MigrateConstant.sPackerZwCADInstallPath);
            OriginalUserName = GetAttribute(root, MigrateConstant.sPackerUserName);

            ZwCadMigrateContext ctx = MigrateContext;
            // Keys ignore case because Windows paths do.
            Dictionary<string, string> replace = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            AddReplace(replace, OriginalRoaming, ctx.ZwCadConfigFilesRoot(Version, Language, false));
            AddReplace(replace, OriginalLocal, ctx.ZwCadLocalConfigFilesRoot(Version, Language, false));
            // Trailing separators are trimmed here, as the packer trims its own temp path, so both
            // sides of the pair have the same shape.
            AddReplace(replace, OriginalTemp, Path.GetTempPath().TrimEnd('\\', '/'));
            AddReplace(replace, OriginalDesktop, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            AddReplace(replace, OriginalMyDocuments, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            AddReplace(replace, OriginalInstallPath, ctx.ZwCadProductInstallPath(Version, Language, false));
            // Example: an original roaming root "C:\Users\a\AppData\Roaming\P" and a local one
            // "D:\Prof\Roaming\P" become one pair; a root that is identical on both machines
            // produces no entry.
            ReplaceRecord = replace;

            m_dirInfo = doc;
            return doc;
        }

        /// <summary>
        /// 把包中的注册表 XML 写回当前版本的 Profiles 注册表（Registry.xml）或用户配置注册表（Setting.xml）
        /// </summary>
        protected override void ConfigProfileRegistryDir(ZwXML.Element elm)
        {
            string entryName = GetEntryNameFromDirInfo(elm);

            string regEntry = null;
            // Only the two registry entry names the packer writes are accepted, compared without
            // case; any other name aborts with InvalidInputPackException.
            if (entryName.Equals(MigrateConstant.sProfileEntry, StringComparison.OrdinalIgnoreCase))
                regEntry = MigrateContext.ZwCadProductProfileRegistryEntry(Version, Language);
            else if (entryName.Equals(MigrateConstant.sSettingEntry, StringComparison.OrdinalIgnoreCase))
                regEntry = MigrateContext.ZwCadProductSettingUserConfigRegistryEntry(Version, Language);
            else
                throw new InvalidInputPackException(string.Format("unrecognized registry entry \"{0}\"", entryName));

            string xmlFile = EntryFile(entryName);
            if (!File.Exists(xmlFile))
                throw new InvalidInputPackException(string.Format("missing entry \"{0}\"", entryName));

            // Progress is reported before parsing, so the message names this entry even if parsing
            // then fails.
            Step(entryName);
            using (ZwXML.Document doc = new ZwXML.Document(new SystemRegistryValidatorFactory()))
            {
                using (XMLFileDeserializer deserializer = new XMLFileDeserializer(xmlFile))
                {
                    doc.Deserialize(deserializer);
                }
                // An empty document writes nothing and is not treated as an error.
                if (doc.Root == null)
                    return;

                using (RegistryKey key = SystemRegistry.OpenRegistry(regEntry, false, true))
                {
                    // A key that cannot be opened is logged and this entry is skipped without an
                    // exception, so the caller can go on to the remaining DirInfo items.
                    if (key == null)
                    {
                        MigrateContext.LogMedia.RecordError(string.Format("unable to access registry entry: \"{0}\"", regEntry));
                        return;
                    }
                    // The recursion starts at the XML root and mirrors the key layout captured by
                    // the packer.
                    WriteRegistryEntry(key, doc.Root);
                }
            }
        }

        /// <summary>
        /// 恢复命令别名文件
        /// </summary>
        protected override void ConfigCmdAliasDir(ZwXML.Element elm)
        {
            string entryName = GetEntryNameFromDirInfo(elm);
            Step(entryName);
            // The target is this machine's command alias file name; the location recorded in the
            // package is not used here.
            MigrateFileUtility.CopyFile(EntryFile(entryName), MigrateContext.CommandAliasFileName(Version, Language), true);
        }

        /// <summary>
        /// 把其他文件复制到本机对应的位置
        /// </summary>
        protected override void ConfigAdditionalDir(ZwXML.Element elm)
        {
            // Additional files and loose files share DistributeFile, so both need a recorded
            // source location.
            DistributeFile(elm);
        }

        /// <summary>
        /// 把散乱的文件复制到本机对应的位置
        /// </summary>
        protected override void ConfigLooseFilesDistribute(ZwXML.Element elm)
        {
            DistributeFile(elm);
        }

        /// <summary>
        /// 删除临时目录
        /// </summary>
        protected override void EndConfig()
        {
            // Also called from SubDistribute's finally; the existence check in RemoveTempFolder
            // makes the second call do nothing.
            RemoveTempFolder();
        }

        #region helper
        /// <summary>
        /// 写入一个注册表项下的值和子项（与打包时的层次相同）
        /// </summary>
        private void WriteRegistryEntry(RegistryKey key, ZwXML.Element entry)
        {
            // Each child is handled inside its own try, so an error on one value or subkey goes to
            // HandleSysException before the loop moves on to the next sibling.
            foreach (ZwXML.Element sub in entry.SubElements.Values.ToList())
            {
                try
                {
                    // Values and subkeys are told apart by element class; an element of any other
                    // class is passed over.
                    if (sub.Class == SystemRegisterDeserializer.s_strItem)
                    {
                        WriteRegistryValue(key, sub);
                    }
                    else if (sub.Class == SystemRegisterDeserializer.s_strEntry)
                    {
                        // The subkey name is converted with
                        // MigrateRegistryUtility.EntityRefToPunctuaton before the key is opened.
                        using (RegistryKey subKey = SystemRegistry.OpenRegistry(key, MigrateRegistryUtility.EntityRefToPunctuaton(sub.Name), false, true))
                        {
                            if (subKey == null)
                            {
                                // A subkey that cannot be opened is logged, and its whole subtree
                                // is skipped.
                                MigrateContext.LogMedia.RecordError(string.Format("unable to access registry entry: \"{0}\\{1}\"", key.Name, sub.Name));
                                continue;
                            }
                            WriteRegistryEntry(subKey, sub);
                        }
                    }
                }
                catch (Exception e)
                {
                    HandleSysException(e);
                }
            }
        }

        /// <summary>
        /// 写入一个注册表值；字符串中打包机器的根路径替换为本机的根路径
        /// </summary>
        private void WriteRegistryValue(RegistryKey key, ZwXML.Element item)
        {
            // The type must parse as a RegistryValueKind, such as String or DWord. A missing or
            // unknown type throws, and the caller's per-child catch receives the exception.
            string strType = GetAttribute(item, SystemRegisterDeserializer.s_strAttType);
            RegistryValueKind kind = RegistryValueKind.None;
            if (string.IsNullOrEmpty(strType) || !Enum.TryParse<RegistryValueKind>(strType, out kind))
                throw new InvalidInputPackException(string.Format("unrecognized registry value type \"{0}\" of \"{1}\"", strType, item.Name));

            // -1 stands for an absent count attribute; a count that is present but not numeric is
            // rejected.
            int count = -1;
            string strCount = GetAttribute(item, SystemRegisterDeserializer.s_strAttCount);
            if (!string.IsNullOrEmpty(strCount) && !int.TryParse(strCount, out count))
                throw new InvalidInputPackException(string.Format("unrecognized registry value count \"{0}\" of \"{1}\"", strCount, item.Name));

            string value = item.Value;
            // Only text kinds can carry paths, so binary and numeric values are written unchanged.
            if (kind == RegistryValueKind.String || kind == RegistryValueKind.ExpandString || kind == RegistryValueKind.MultiString)
                value = ReplaceRoots(value);

            MigrateRegistryUtility.WriteRegistryItem(MigrateContext, key, item.Name, kind, count, value);
        }

        /// <summary>
        /// 把包中的文件复制到 SourceLocation 对应的本机位置
        /// </summary>
        private void DistributeFile(ZwXML.Element elm)
        {
            string entryName = GetEntryNameFromDirInfo(elm);
            string location = GetAttribute(elm, MigrateConstant.sSourceDataLocationName);
            // The location recorded at pack time is required; an item without it aborts with
            // InvalidInputPackException.
            if (string.IsNullOrEmpty(location))
                throw new InvalidInputPackException(string.Format("missing source location of \"{0}\"", entryName));

            Step(entryName);
            // The recorded location is rewritten for this machine; for example, a file recorded
            // under the packing machine's roaming root lands under the local roaming root.
            MigrateFileUtility.CopyFile(EntryFile(entryName), ReplaceRoots(location), true);
        }

        /// <summary>
        /// 把打包机器的根路径替换为本机的根路径（长的优先）
        /// </summary>
        private string ReplaceRoots(string value)
        {
            // A null or empty value, or the lack of a map, returns the input unchanged.
            if (string.IsNullOrEmpty(value) || ReplaceRecord == null)
                return value;

            // Longest originals go first, so when one original root contains another, the more
            // specific one is replaced whole before the shorter one can match part of it.
            foreach (KeyValuePair<string, string> pair in ReplaceRecord.OrderByDescending(p => p.Key.Length))
            {
                // Matching ignores case, so "c:\old" and "C:\OLD" both match the key "C:\Old".
                int pos = value.IndexOf(pair.Key, StringComparison.OrdinalIgnoreCase);
                while (pos >= 0)
                {
                    value = value.Substring(0, pos) + pair.Value + value.Substring(pos + pair.Key.Length);
                    // The search resumes after the inserted text, so a replacement that itself
                    // contains the key is not scanned again. Example: with "C:\Old" mapped to
                    // "D:\NewRoot", "c:\old\x;C:\OLD\y" becomes "D:\NewRoot\x;C:\OLD\y", the next
                    // search starts at 10 and finds index 13, and the result is
                    // "D:\NewRoot\x;D:\NewRoot\y".
                    pos = value.IndexOf(pair.Key, pos + pair.Value.Length, StringComparison.OrdinalIgnoreCase);
                }
            }
            return value;
        }

        private static void AddReplace(Dictionary<string, string> replace, string original, string current)
        {
            if (string.IsNullOrEmpty(original) || string.IsNullOrEmpty(current))
                return;
            // Trimming makes "C:\X\" and "C:\X" equal, and keeps a separator from being lost or
            // doubled when the root is replaced inside a longer path.
            original = original.TrimEnd('\\', '/');
            current = current.TrimEnd('\\', '/');
            // A root that is empty after trimming, or that already equals the local root, adds
            // nothing.
            if (original.Length == 0 || original.Equals(current, StringComparison.OrdinalIgnoreCase))
                return;
            // If the same original root is added again, the later local root overwrites the
            // earlier one.
            replace[original] = current;
        }

        /// <summary>
        /// Returns null when the element has no attribute table or lacks the name; callers treat
        /// null as absent.
        /// </summary>
        private static string GetAttribute(ZwXML.Element elm, string name)
        {
            string value = null;
            if (elm.Attributs != null)
                elm.Attributs.TryGetValue(name, out value);
            return value;
        }

        /// <summary>
        /// 包内条目解压后的文件
        /// </summary>
        private string EntryFile(string entryName)
        {
            // Entry names keep their backslash-separated subfolders, so entry "E\sub\a.txt" under
            // folder "T\" gives "T\E\sub\a.txt".
            return m_tempFolder.TrimEnd('\\', '/') + @"\" + entryName;
        }

        /// <summary>
        /// 报告进度
        /// </summary>
        private void Step(string msg)
        {
            // A null progress service means the run reports no progress.
            if (ProgressSvc != null)
                ProgressSvc.Notify(msg);
        }

        private void RemoveTempFolder()
        {
            try
            {
                // The existence check lets this run twice; the second call does nothing.
                if (!string.IsNullOrEmpty(m_tempFolder) && Directory.Exists(m_tempFolder))
                    Directory.Delete(m_tempFolder, true);
            }
            catch (Exception e)
            {
                // A failed delete is only logged as a warning, so cleanup does not replace the
                // distribution result or an exception already in flight.
                MigrateContext.LogMedia.RecordWarning(e.Message);
            }
        }
        #endregion
    }
}
