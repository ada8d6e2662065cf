/*
 * Writes the current version's settings into a zip that ZaldelixConfigDistributor can restore.
 * BeginPacking stores this machine's root paths on the DirectoryInfo root element.
 * BuildProfileRegistryDir and BuildCmdAliasDir add zip entries, and AddDirItem records one DirInfo
 * item for each entry. EndPacking then adds the files from the roaming folder and, last,
 * serializes DirectoryInfo as DirInfo.xml, so that file lists every item added before it; only
 * after that does base.EndPacking run. m_bEnded makes EndPacking do its work once, and m_bAborted,
 * set when SubPackup fails, limits it to calling base.EndPacking.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using WelroVex;
using WelroVex.Packers;
using ZwWinBase;
using ZwXMLWin;

namespace EvviBex
{
    /// <summary>
    /// ZALDELIX 配置文件打包器：把当前版本的注册表配置、命令别名文件和配置根目录下的文件打成压缩包。
    /// 包的布局见 MigrateConstant：DirInfo.xml、Profiles\Registry.xml、Profiles\Setting.xml、CommandAlias\、OtherRes\
    /// </summary>
    public class ZaldelixConfigPacker : ZwAppConfigZipFilePackerBase
    {
        /// <summary>
        /// 目录信息（DirInfo.xml）的格式版本
        /// </summary>
        public static readonly string sDirInfoVersion = "1.0";

        /// <summary>
        /// Set on the first EndPacking call, so a second call, such as the one in SubPackup's
        /// catch, returns at once.
        /// </summary>
        private bool m_bEnded = false;
        /// <summary>
        /// Set only by SubPackup's catch; it tells EndPacking to skip the other files and
        /// DirInfo.xml.
        /// </summary>
        private bool m_bAborted = false;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ctx">迁移上下文</param>
        /// <param name="zipFileName">输出的压缩包文件名</param>
        /// <param name="prService">进度服务</param>
        public ZaldelixConfigPacker(ZwCadMigrateContext ctx, string zipFileName, ProgressService prService)
            : base(ctx, zipFileName, prService)
        {
        }

        public override ZwCadVer Version
        {
            // The running version; the distributor resolves its version the same way, so both
            // sides use the product that is running.
            get { return MigrateContext.CurrentVersion; }
        }

        /// <summary>
        /// 打包机器上的配置文件根目录（当前版本的 Roaming 配置目录）
        /// </summary>
        public string RoamingPath
        {
            // Recorded as the packing machine's roaming root and used as the base folder for
            // BuildAdditionalDir, so files collected here map onto the restoring machine's roaming
            // root.
            get { return MigrateContext.ZwCadConfigFilesRoot(Version, Language, false); }
        }

        public override MigResult SubPackup()
        {
            try
            {
                return base.SubPackup();
            }
            catch (Exception)
            {
                //中止时只关闭压缩包，不再写入目录信息
                m_bAborted = true;
                // m_bAborted is set first, so this call only reaches base.EndPacking. The
                // resulting package has no DirInfo.xml, which the distributor rejects as missing
                // directory information.
                EndPacking();
                // A bare throw keeps the original exception and its stack trace.
                throw;
            }
        }

        /// <summary>
        /// 创建目录信息的根元素，记录打包机器上的各个根路径
        /// </summary>
        protected override void BeginPacking()
        {
            ZwCadMigrateContext ctx = MigrateContext;

            ZwXML.Element root = DirectoryInfo.AddElement(MigrateConstant.sDirInfoTag, null, MigrateConstant.sDirInfoRootName, null, null);
            // The distributor accepts only this exact string.
            root.Attributs[MigrateConstant.sDirInfoVerName] = sDirInfoVersion;
            root.Attributs[MigrateConstant.sAppVerName] = Version.value();
            root.Attributs[MigrateConstant.sAppLangName] = Language.ToString();
            root.Attributs[MigrateConstant.sPackerRoamingName] = RoamingPath;
            root.Attributs[MigrateConstant.sPackerLocalName] = ctx.ZwCadLocalConfigFilesRoot(Version, Language, false);
            // Trimmed in the same way the distributor trims its local temp path, so the two can be
            // paired.
            root.Attributs[MigrateConstant.sPackerTempName] = Path.GetTempPath().TrimEnd('\\', '/');
            root.Attributs[MigrateConstant.sPackerDesktopName] = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            root.Attributs[MigrateConstant.sPackerMyDocuments] = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            root.Attributs[MigrateConstant.sPackerZwCADInstallPath] = ctx.ZwCadProductInstallPath(Version, Language, false);
            // Stored in the package; the distributor reads it back but does not add it to its path
            // map.
            root.Attributs[MigrateConstant.sPackerUserName] = ctx.CurrentWindowUserName;
        }

        /// <summary>
        /// 打包 Profiles 注册表（Profiles\Registry.xml）和用户配置注册表（Profiles\Setting.xml）
        /// </summary>
        /// <returns>包内条目名 -> 注册表项</returns>
        protected override Dictionary<string, string> BuildProfileRegistryDir()
        {
            // Maps each entry name to its registry key path; a key that is missing or fails to
            // pack is left out.
            Dictionary<string, string> entries = new Dictionary<string, string>();

            PackRegistry(MigrateContext.ZwCadProductProfileRegistryEntry(Version, Language), MigrateConstant.sProfileEntry, entries);
            // Runs even if the first key failed, because PackRegistry handles its own exceptions.
            PackRegistry(MigrateContext.ZwCadProductSettingUserConfigRegistryEntry(Version, Language), MigrateConstant.sSettingEntry, entries);

            return entries;
        }

        /// <summary>
        /// 打包命令别名文件（CommandAlias\）
        /// </summary>
        /// <returns>包内条目名 -> 文件</returns>
        protected override Dictionary<string, string> BuildCmdAliasDir()
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();

            string fileName = MigrateContext.CommandAliasFileName(Version, Language);
            if (!File.Exists(fileName))
            {
                // A missing alias file is recorded as an event, not an error, and the package
                // simply has no alias entry.
                MigrateContext.LogMedia.RecordEvent(string.Format("command alias file \"{0}\" does not exist", fileName));
                return entries;
            }

            try
            {
                // The entry name is the alias prefix plus the bare file name; the file's folder is
                // not part of the name.
                string entryName = MigrateConstant.sCommandAliasEntry + Path.GetFileName(fileName);
                Step(entryName);
                AddZipEntry(fileName, entryName);
                // The original path is recorded as the location, although the distributor works
                // out its own alias file path for this type.
                AddDirItem(FileType.CmdAlias, entryName, MigrateMethod.Cover, fileName);
                entries[entryName] = fileName;
            }
            catch (Exception e)
            {
                HandleSysException(e);
            }

            return entries;
        }

        /// <summary>
        /// 把目录信息写入压缩包（DirInfo.xml）
        /// </summary>
        protected override void BuildDirectoryInfoDir()
        {
            string tmpFile = null;
            try
            {
                // AddZipEntry copies from a file, so DirectoryInfo is serialized to a temp file
                // first.
                tmpFile = Path.GetTempFileName();
                using (XMLFileSerializer serializer = new XMLFileSerializer(tmpFile))
                {
                    DirectoryInfo.Serialize(serializer);
                }
                AddZipEntry(tmpFile, MigrateConstant.sDirectoryInfoXMLEntry);
            }
            catch (Exception e)
            {
                HandleSysException(e);
            }
            finally
            {
                // The temp file is removed whether or not adding the entry succeeded.
                DeleteTempFile(tmpFile);
            }
        }

        /// <summary>
        /// 打包配置文件根目录下的其他文件（OtherRes\，含子目录），命令别名文件除外
        /// </summary>
        protected override void BuildAdditionalDir()
        {
            // Other files are packed only when MigrationConfig includes the FileType.Other flag.
            if ((MigrateContext.MigrationConfig & FileType.Other) != FileType.Other)
                return;

            string root = RoamingPath;
            // A missing roaming folder adds nothing and is not reported.
            if (string.IsNullOrEmpty(root) || !Directory.Exists(root))
                return;

            string cmdAliasFile = MigrateContext.CommandAliasFileName(Version, Language);

            List<string> files = new List<string>();
            CollectFiles(root, string.Empty, files);
            foreach (string relPath in files)
            {
                // Example: root "R" with relative path "sub\a.txt" gives the file "R\sub\a.txt"
                // and the entry named from sOtherResName plus "\sub\a.txt".
                string fileName = root + @"\" + relPath;
                // The alias file is already packed by BuildCmdAliasDir, so it is skipped here to
                // avoid a second entry; the comparison is on the full path and ignores case.
                if (fileName.Equals(cmdAliasFile, StringComparison.OrdinalIgnoreCase))
                    continue;

                try
                {
                    string entryName = MigrateConstant.sOtherResName + @"\" + relPath;
                    Step(entryName);
                    AddZipEntry(fileName, entryName);
                    AddDirItem(FileType.Other, entryName, MigrateMethod.Cover, fileName);
                }
                catch (Exception e)
                {
                    HandleSysException(e);
                }
            }
        }

        /// <summary>
        /// 压缩包关闭之前写入其他文件和目录信息
        /// </summary>
        protected override void EndPacking()
        {
            if (m_bEnded)
                return;
            // The flag is set before any work, so even an exception below will not let a later
            // call repeat it.
            m_bEnded = true;

            try
            {
                if (!m_bAborted)
                {
                    BuildAdditionalDir();
                    // DirInfo.xml is built last so it includes the items registered by
                    // BuildAdditionalDir.
                    BuildDirectoryInfoDir();
                }
            }
            finally
            {
                // base.EndPacking runs even if adding the other files or DirInfo.xml throws.
                base.EndPacking();
            }
        }

        #region helper
        /// <summary>
        /// 把一个注册表项及其子项写成 XML，放入压缩包
        /// </summary>
        private void PackRegistry(string regEntry, string entryName, Dictionary<string, string> entries)
        {
            string tmpFile = null;
            try
            {
                RegistryKey key = SystemRegistry.OpenRegistry(regEntry, true, false);
                if (key == null)
                {
                    // A missing key is only recorded as an event, and no entry or DirInfo item is
                    // added.
                    MigrateContext.LogMedia.RecordEvent(string.Format("registry entry \"{0}\" does not exist", regEntry));
                    return;
                }

                Step(entryName);
                tmpFile = Path.GetTempFileName();
                using (ZwXML.Document doc = new ZwXML.Document(new SystemRegistryValidatorFactory()))
                {
                    using (SystemRegisterDeserializer deserializer = new SystemRegisterDeserializer(key))
                    {
                        // Reads the whole key tree into the XML document, which is then written to
                        // the temp file and added to the zip.
                        doc.Deserialize(deserializer);
                    }
                    using (XMLFileSerializer serializer = new XMLFileSerializer(tmpFile))
                    {
                        doc.Serialize(serializer);
                    }
                }
                AddZipEntry(tmpFile, entryName);
                // No location is stored for registry items; the distributor picks the target key
                // from the entry name.
                AddDirItem(FileType.ProfileRegistry, entryName, MigrateMethod.Registry, null);
                // Only reached when the entry was added, so a failure leaves this name out of the
                // returned map.
                entries[entryName] = regEntry;
            }
            catch (Exception e)
            {
                HandleSysException(e);
            }
            finally
            {
                DeleteTempFile(tmpFile);
            }
        }

        /// <summary>
        /// 把文件写入压缩包的一个条目
        /// </summary>
        private void AddZipEntry(string fileName, string entryName)
        {
            // A missing source file throws; each caller catches this and passes it to
            // HandleSysException.
            if (!File.Exists(fileName))
                throw new ZwSourceFileNotFoundException(fileName);

            // SharpZipLib's CleanName turns backslashes into forward slashes and drops any drive
            // or leading slash.
            ZipEntry entry = new ZipEntry(ZipEntry.CleanName(entryName));
            // Keeps the source file's last-write time on the entry.
            entry.DateTime = File.GetLastWriteTime(fileName);
            ZipStream.PutNextEntry(entry);
            // FileShare.ReadWrite lets a file that another process still has open for writing be
            // read.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.CopyTo(ZipStream, sBufferSize);
            }
            // The entry must be closed before the next PutNextEntry starts a new one.
            ZipStream.CloseEntry();
        }

        /// <summary>
        /// 在目录信息中登记一个条目
        /// </summary>
        private void AddDirItem(FileType sourceType, string entryName, MigrateMethod migMethod, string sourceLocation)
        {
            // Every item is added directly under the root element, and the distributor reads each
            // one as a DirInfo item.
            ZwXML.Element item = DirectoryInfo.AddElement(MigrateConstant.sDirItemTag, null, MigrateConstant.sDirItemTag, null, DirectoryInfo.Root);
            item.Attributs[MigrateConstant.sSourceDataTypeName] = sourceType.ToString();
            item.Attributs[MigrateConstant.sEntryName] = entryName;
            item.Attributs[MigrateConstant.sMigrateMethodName] = migMethod.ToString();
            // Registry items pass null, so they carry no location attribute.
            if (sourceLocation != null)
                item.Attributs[MigrateConstant.sSourceDataLocationName] = sourceLocation;
        }

        /// <summary>
        /// 收集目录下的所有文件（递归），给出以反斜杠分隔的相对路径
        /// </summary>
        private void CollectFiles(string dir, string relDir, List<string> files)
        {
            string[] dirFiles = null;
            string[] subDirs = null;
            try
            {
                dirFiles = Directory.GetFiles(dir);
                subDirs = Directory.GetDirectories(dir);
            }
            catch (UnauthorizedAccessException)
            {
                // A folder that cannot be listed is reported, and its files and subfolders are
                // skipped; other exceptions propagate.
                HandleZwException(new ZwDirectoryUnauthorizedAccessException(dir));
                return;
            }

            foreach (string file in dirFiles)
                files.Add(relDir + Path.GetFileName(file));

            foreach (string subDir in subDirs)
                CollectFiles(subDir, relDir + Path.GetFileName(subDir) + @"\", files);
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

        private static void DeleteTempFile(string fileName)
        {
            try
            {
                // Only an IOException from the delete is swallowed; a leftover temp file is not
                // reported.
                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch (IOException)
            {
            }
        }
        #endregion
    }
}
