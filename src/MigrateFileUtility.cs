/*
 * Static helpers for carrying ZWCAD configuration files from an older product version to the
 * current one. Paths are first expanded, so a leading %roamablerootfolder% token becomes the
 * version's config root. They are then re-rooted: a path under the old version's roamable, local
 * or install folder is rewritten under the new version's matching folder. Files are copied through
 * SimpleFileCopyMigrate and CopyFile, which translate IO exceptions into the program's own
 * exception types, and a registry entry is written after the copy. Line-based files are merged by
 * grouping lines into blocks headed by a line containing '*'. Tool palette XML files are merged by
 * ItemID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using ZwWinBase;
using ZwXML;
using WelroVex;


namespace WelroVex
{
    public static class MigrateFileUtility
    {
        /// <summary>
        /// 如果路径是根目录下的，则替换成当前的根目录。如%roamablerootfolder%\Xxx = C:\ProgramData\Autodesk\ApplicationPlugins
        /// 替换成 C:\Documents and Settings\All Users\Application Data\...\Xxx
        /// </summary>
        /// <param name="path"></param>
        /// <param name="ver">要对比的zwcad的版本</param>
        public static string ReplaceRoamalerRootFolder( ZwCadMigrateContext ctx, string path, ZwCadVer ver )
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            // Only a path that begins with the token, ignoring case, is rewritten. Example:
            // "%roamablerootfolder%\Support\a.lin" with a root of "D:\Cfg" becomes
            // "D:\Cfg\Support\a.lin", because the remainder keeps its leading backslash.
            if (path.IndexOf(sRoamableRoot, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                string sRoamableRootFolder = ctx.ZwCadConfigFilesRoot(ver, ctx.CurrentLanguage, false);
                // If the version has no configured root, the token stays unexpanded and the
                // original path is returned.
                if (string.IsNullOrEmpty(sRoamableRootFolder))
                {
                    return path;
                }
                path = path.Remove(0, sRoamableRoot.Length);
                path = sRoamableRootFolder + path;
            }

            return path;
        }

        /// <summary>
        /// Delegates entirely to ReplaceRoamalerRootFolder, so the roamable root token is the only
        /// expansion applied.
        /// </summary>
        public static string GetMigrateFileFullPath(ZwCadMigrateContext ctx, string path, ZwCadVer ver)
        {
            return ReplaceRoamalerRootFolder(ctx, path, ver);
        }


        public static string GetCorrespondingFilePathOfCurrentVer( ZwCadMigrateContext ctx, string path, ZwCadVer fromVer, ZwCadVer toVer)
        {
            // A null context or empty path yields null. This differs from the unchanged path
            // returned when no root matches.
            if (ctx == null || string.IsNullOrEmpty(path))
            {
                return null;
            }

            string sPreRoamableRootFolder = ctx.ZwCadConfigFilesRoot(fromVer, ctx.CurrentLanguage, false);
            string sCurRoamableRootFolder = ctx.ZwCadConfigFilesRoot(toVer, ctx.CurrentLanguage, false);

            string sPreLocalRootFolder = ctx.ZwCadLocalConfigFilesRoot(fromVer, ctx.CurrentLanguage, false);
            string sCurLocalRootFolder = ctx.ZwCadLocalConfigFilesRoot(toVer, ctx.CurrentLanguage, false);

            string sPreInstallFolder = ctx.ZwCadProductInstallPath(fromVer, ctx.CurrentLanguage, false);
            string sCurInstallFolder = ctx.ZwCadProductInstallPath(toVer, ctx.CurrentLanguage, false);

            // 有Configfile根目录的文件
            if (!string.IsNullOrEmpty(sPreRoamableRootFolder) && path.Length > sPreRoamableRootFolder.Length &&
                path.IndexOf(sPreRoamableRootFolder, 0, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                return sCurRoamableRootFolder.TrimEnd(new char[] { '\\' }) + Constan.s_strPathSpliter + path.Substring(sPreRoamableRootFolder.Length).Trim(new char[] { '\\' });
            }
            else if( !string.IsNullOrEmpty(sPreLocalRootFolder) && path.Length > sPreLocalRootFolder.Length &&
                     path.IndexOf(sPreLocalRootFolder, 0, StringComparison.CurrentCultureIgnoreCase) == 0 )
            {
                return sCurLocalRootFolder.TrimEnd(new char[] { '\\' }) + Constan.s_strPathSpliter + path.Substring(sPreLocalRootFolder.Length).Trim(new char[] { '\\' });
            }
            else if( !string.IsNullOrEmpty(sPreInstallFolder) && path.Length > sPreInstallFolder.Length &&
                     path.IndexOf(sPreInstallFolder, 0, StringComparison.CurrentCultureIgnoreCase) == 0 )
            {
                return sCurInstallFolder.TrimEnd(new char[] { '\\' }) + Constan.s_strPathSpliter + path.Substring(sPreInstallFolder.Length).Trim(new char[] { '\\' });
            }

            // A path outside all three roots is returned as is. The copy target then equals the
            // source, and CopyFile skips such a pair.
            return path;
        }

        /// <summary>
        /// 某些不需要特别处理的文件，比如 1.0 中的 cuif，只需要直接复制到 2.0 中的 cui 目录下就行了
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="bOverWrite"></param>
        public static void SimpleDirectPathCopyFileAndWriteRegistry(ZwCadMigrateContext ctx, 
                                                             ZwCadVer fromVer, 
                                                             ZwCadVer curVer,
                                                             ZwXML.Element elm, 
                                                             FileType ft,
                                                             bool bOverWrite,
                                                             string regEntry = null)
        {
            // Every precondition returns silently: a missing context, element or registry entry
            // name, an empty element value, or a file type not enabled in the migration config.
            if( !(ctx != null && elm != null) ||
                string.IsNullOrEmpty(regEntry) )
            {
                // 没指定 写入注册表的 项，就不执行任何操作
                return;
            }

            if( string.IsNullOrEmpty(elm.Value) )
            {
                return;
            }

            if( !ctx.MigrationConfig.HasFlag(ft) )
            {
                return;
            }

            // 检查路径的合法性
            string valuePath = GetMigrateFileFullPath(ctx, elm.Value, fromVer);
            // Source paths come from the element value after token expansion against the source
            // version. The destination is that path re-rooted to curVer.
            if(string.IsNullOrEmpty(valuePath))
            {
                return;
            }

            string desFile = GetCorrespondingFilePathOfCurrentVer(ctx, valuePath, fromVer, curVer);
            if (string.IsNullOrEmpty(desFile))
            {
                return;
            }

            try
            {
                // 做文件拷贝
                MigrateFileUtility.SimpleFileCopyMigrate(valuePath, desFile, bOverWrite);

                // The element value is replaced with the destination path before the registry
                // write, so the registry receives the new location. This also happens when
                // SimpleFileCopyMigrate skipped the copy because the source did not exist.
                elm.Value = desFile;

                // 包括对配置文件的路径的替换
                MigrateRegistryUtility.WriteRegistry(ctx, elm, regEntry, false);
            }
            catch (Exception ex)
            {
                // Any failure in the copy or the registry write is reported through the context's
                // handler and not propagated.
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }

        /// <summary>
        /// ZWCAD迁移文件预定义部分，操作系统文件的移动
        /// </summary>
        public static void SimpleFileCopyMigrate( string fileFrom, string fileTo, bool bOverWrite )
        {
            // A missing source is ignored. A destination with no directory part, such as a bare
            // file name, is skipped too.
            if (!File.Exists(fileFrom))
            {
                return;
            }

            string sDir = Path.GetDirectoryName(fileTo);
            if (string.IsNullOrEmpty(sDir))
            {
                return;
            }

            CopyFile(fileFrom, fileTo, bOverWrite);            
        }


        public static string[] SearchFileByExtName(string searchPath, string searchExt, SearchOption so)
        {
            // Returns null, not an empty array, when the directory does not exist, and callers
            // check for that. searchExt is a search pattern such as "*.ztc".
            if (Directory.Exists(searchPath))
            {	
		  return Directory.GetFiles(searchPath, searchExt, so);
            }
            else
            {
                return null;
            }
        }

        public static void CreateDirectory(string path)
        {
            try
            {
                // A validation failure of any kind is reported as IligelDirectoryNameException.
                ZwWinBase.FileSystem.Path.ValidatePath(path);
            }
            catch (System.Exception)
            {
                throw new Distributor.IligelDirectoryNameException(path);
            }

            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }
            // The caller does not have the required permission.
            catch (System.UnauthorizedAccessException)
            {
                throw new Distributor.UnauthorizedAccessDirectoryException(path);
            }

            // The specified path is invalid, such as being on an unmapped drive.
            catch (System.IO.PathTooLongException)
            {
                throw new Distributor.IligelDirectoryNameException(path);
            }

            // The specified path is invalid (for example, 它在 unmapped 驱动器上).
            catch (System.IO.DirectoryNotFoundException)
            {
                // Reports the first three characters of the path as the device. For example,
                // "E:\data\x" gives "E:\".
                throw new Distributor.StorageDeviceHasBeenRemovedException( path.Substring(0, 3) );
            }

            // 指定的路径指的是非文件设备，例如文件名在 Windows NT、Windows 98 或 Windows Me 上的 con:、com1:、lpt1: 等。
            catch (System.NotSupportedException)
            {
                throw new Distributor.IligelDirectoryNameException(path);
            }

            // 网络驱动器是只读的。
            catch (System.IO.IOException)
            {
                // This handler is placed after those for its subclasses PathTooLongException and
                // DirectoryNotFoundException, so only other IO errors reach it.
                throw new Distributor.AccessReadonlyDirectoryException(path);
            }
        }

        public static void CopyFile(string source, string dest, bool bOverwrite)
        {
            // Each catch maps a framework exception to a program-specific one.
            // PathTooLongException, DirectoryNotFoundException and FileNotFoundException derive
            // from IOException, and ArgumentNullException derives from ArgumentException. The
            // specific handlers must therefore precede their base types or they would never run.
            try
            {
                // Empty arguments, identical source and destination (compared ignoring case), or a
                // destination with no directory part all make the call a no-op.
                if( string.IsNullOrEmpty( source ) || 
                    string.IsNullOrEmpty( dest ) )
                {
                    return;
                }

                if (source.Equals(dest, StringComparison.CurrentCultureIgnoreCase))
                {
                    return;
                }

                string sDir = Path.GetDirectoryName(dest);
                if (string.IsNullOrEmpty(sDir))
                {
                    return;
                }

                // An existing destination with bOverwrite false raises FileNotOverwirteException
                // explicitly, instead of leaving File.Copy to fail.
                if (File.Exists(dest))
                {
                    if (!bOverwrite)
                    {
                        throw new Distributor.FileNotOverwirteException(dest);
                    }
                }
                else
                {
                    // The parent directory is created only when the destination file is absent,
                    // because an existing file implies its directory exists.
                    if (!Directory.Exists(sDir))
                    {
                        Directory.CreateDirectory(sDir);
                    }
                }

                File.Copy(source, dest, bOverwrite);
            }
            // 访问要复制的文件的权限不够，或不能成功创建目标文件。
            catch (System.UnauthorizedAccessException ex)
            {
                throw new ZwBase.SystemExceptionCarrier("", "", ZwBase.FaultLevel.Critical, ex);
            }

            // sourceFileName或desFileName为null。
            catch (System.ArgumentNullException)
            {
                throw new ZwBase.InvalidArgException("", "", "source file name or target file name is null");
            }

            // 指定的路径、文件名或同时指定两者的长度超出了系统定义的最大长度。例如，对于基于Win32的文件系统
            // ，路径长度不能超过  MaxPath 个字符（定义为 260 个字符），每个文件名不能超过 MaxPath 个
            // 字符。 
            catch (System.IO.PathTooLongException)
            {
                // Names are escaped to XML entity references before going into the exception. For
                // example, "a&b.cui" becomes "a&amp;b.cui".
                source = PunctuatonToEntityRef(source);
                throw new WelroVex.Distributor.InvalidFileNameException(source);
            }
            // path 中指定的路径无效（如位于未映射的驱动器上）。
            // -或-指定的文件名无效，（例如它是零长度的字符串）。使用有效的路径和文件名，然后重试该操作。
            catch (System.IO.DirectoryNotFoundException)
            {
                dest = PunctuatonToEntityRef(dest);
                // The directory part is taken after escaping, so any entity references also appear
                // in the reported directory.
                throw new WelroVex.Distributor.DirectoryAccessFailException(System.IO.Path.GetDirectoryName(dest));
            }

            // The file cannot be found.
            catch (System.IO.FileNotFoundException)
            {
                source = PunctuatonToEntityRef(source);
                throw new ZwBase.FileNotExistsException("", "", source);
            }

            // 进行文件拷贝时发生 I/O 错误，或当进行许多文件拷贝时，ERROR_SHARED_POLICY。
            // -或-复制到的驱动器上的文件越来越多以至于无法创建目标文件（如果文件不存在），或不能打开文件（如果文件已经存在的话）。
            catch (System.IO.IOException ex)
            {
                throw new ZwBase.SystemExceptionCarrier("", "", ZwBase.FaultLevel.Critical, ex);
            }

            catch (System.NotSupportedException ex)
            {
                throw new ZwBase.SystemExceptionCarrier("", "", ZwBase.FaultLevel.Critical, ex);
            }

            catch(System.ArgumentException ex )
            {
                throw new ZwBase.SystemExceptionCarrier("", "", ZwBase.FaultLevel.Critical, ex);
            }
        }

        public static string EntityRefToPunctuaton(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }

            string sRes = s;
            // &amp; is decoded last. This way "&amp;lt;" becomes "&lt;" and not "<", so one
            // escaping level is undone per call.
            sRes = sRes.Replace("&quot;", "\"");
            sRes = sRes.Replace("&apos;", "'");
            sRes = sRes.Replace("&gt;", ">");
            sRes = sRes.Replace("&lt;", "<");
            sRes = sRes.Replace("&amp;", "&");

            return sRes;
        }


        public static string PunctuatonToEntityRef(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return s;
            }

            string sRes = s;
            // & is escaped first, so the & inside the entities inserted by the following
            // replacements is not escaped again into "&amp;lt;".
            sRes = sRes.Replace("&", "&amp;");
            sRes = sRes.Replace("<", "&lt;");
            sRes = sRes.Replace(">", "&gt;");
            sRes = sRes.Replace("'", "&apos;");
            sRes = sRes.Replace("\"", "&quot;");

            return sRes;
        }

        public static Edition AcquireEditionFromVer( ZwCadVer ver )
        {
            // Matching uses the upper-cased version text. Text containing MECH maps to ZWCADM;
            // otherwise text containing ARC maps to ZWARCH; any other non-empty text maps to
            // ZWCAD. MECH is tested first, so text containing both maps to ZWCADM. Empty text
            // gives Unknow.
            string verStr = ver.value().ToUpper();
            if (verStr != string.Empty)
            {
                if ( verStr.Contains("MECH") )
                {
                    return Edition.ZWCADM;
                }
                else if( verStr.Contains("ARC") )
                {
                    return Edition.ZWARCH;
                }
                else
                {
                    return Edition.ZWCAD;
                }
            }
            else
            {
                return Edition.Unknow;
            }
        }

        /// <summary>
        /// Merges semicolon-separated folder lists without adding folders already present. Example:
        /// srcFloder "A;B\" and addFolder "b;C" give "A;B\;C". "b" matches "B\" once backslashes
        /// are trimmed and case is ignored, while "C" is appended. A null source returns addFolder
        /// untouched.
        /// </summary>
        public static string AppendFolder(string srcFloder, string addFolder)
        {
            if( srcFloder == null )
            {
                return addFolder;
            }

            string sFolder = srcFloder.Trim(new char[] { ';' });
            string[] sPaths = sFolder.Split(new char[] { ';' });

            string[] sAddFolders = addFolder.Split(new char[] { ';' });

            for (int i = 0; i < sAddFolders.Length; ++i)
            {
                string sCurAddFolder = sAddFolders[i];
                // Added entries lose leading and trailing backslashes before comparing and
                // appending. Each is checked only against the original list, not against entries
                // appended earlier in this loop.
                sCurAddFolder = sCurAddFolder.Trim(new char[] { '\\' });

                bool bFind = false;
                for (int j = 0; j < sPaths.Length; ++j)
                {
                    if (sPaths[j].Trim(new char[] { '\\' }).Equals(sCurAddFolder, StringComparison.CurrentCultureIgnoreCase))
                    {
                        bFind = true;
                        break;
                    }
                }

                if (!bFind)
                {
                    sFolder += ";";
                    sFolder += sCurAddFolder;
                }
            }

            return sFolder;
        }

        public static Dictionary<string, string> GetZwEnvironmentVariablesFolders(ZwCadMigrateContext ctx, ZwCadVer ver, AppLanguage lan)
        {
            // Keys are the lowercase variable names without percent signs. The map feeds
            // ZwEnvironmentVarHandle to expand such tokens in stored paths. Temp and UserProfile
            // come from the process environment; the other three come from the context for the
            // given version and language.
            Dictionary<string, string> folders = new Dictionary<string, string>();

            string installFolder = ctx.ZwCadProductInstallPath(ver, lan, false);
            string tempFolder = Environment.GetEnvironmentVariable("Temp");
            string roamableRootFolder = ctx.ZwCadConfigFilesRoot(ver, lan, false);
            string localRootFolder = ctx.ZwCadLocalConfigFilesRoot(ver, lan, false);
            string userProfilesFolder = Environment.GetEnvironmentVariable("UserProfile");

            folders["installfolder"] = installFolder;
            folders["tempfolder"] = tempFolder;
            folders["roamablerootfolder"] = roamableRootFolder;
            folders["localrootfolder"] = localRootFolder;
            folders["userprofilefolder"] = userProfilesFolder;

            return folders;
        }

        /// <summary>
        /// Recover the absolute path from register.
        /// </summary>
        /// <param name="curRootRegKey">current root register key</param>
        /// <param name="moudle"></param>
        /// <returns>Return the absolute path, if failed, return null</returns>
        public static string GetAbsolutePathFromRegister( ZwCadMigrateContext ctx, string curKey, string moudle)
        {
            try
            {
                RegistryKey curRootRegKey = SystemRegistry.OpenRegistry(curKey, false, false);

                if (curRootRegKey == null)
                {
                    return null;
                }

                string fileName;
                try
                {
                    // The second argument is the default returned for a missing name. It is not a
                    // string, so the as cast turns both a missing value and a non-string value
                    // into null.
                    fileName = curRootRegKey.GetValue(moudle, RegistryValueKind.String) as string;
                }
                finally
                {
                    // The key is closed even when reading the value throws.
                    curRootRegKey.Close();
                }
                if (fileName == null)
                {
                    return null;
                }

                // Tokens are expanded with the current version's folders, whichever key was read.
                ZwWinBase.ZwEnvironmentVarHandle evm =
                        new ZwWinBase.ZwEnvironmentVarHandle(
                            MigrateFileUtility.GetZwEnvironmentVariablesFolders(ctx, ctx.CurrentVersion, ctx.CurrentLanguage));

                return evm.Replace(fileName);
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException( ctx, ex );

                // Any failure is reported to the context and ends in null, the same result as a
                // missing key or value.
                return null;
            }
        }

        /// <summary>
        /// One parsed block: a header line containing '*' and the lines that follow it up to the
        /// next header.
        /// </summary>
        public struct Cmd
        {
            public string CmdNameLine;
            public List<string> CmdParameter;
            public void initial()
            {
                CmdNameLine = "";
                // A fresh list is allocated instead of clearing the old one. A copy of this struct
                // already added to cmdList still holds the old list reference, and clearing would
                // empty that stored block too.
                CmdParameter = new List<string>();
            }
        }

        /// <summary>
        /// 创建指令组

        /// </summary>
        /// <param name="str"></param>
        /// <param name="cmdList"></param>
        /// <returns></returns>
        public static List<Cmd> CreateCmdGroup(string[] str)
        {
            List<Cmd> cmdList = new List<Cmd>();
            Cmd cmd = new Cmd();

            cmd.initial();
            int j = 0;
            // Lines containing ';' and empty lines are dropped. A line containing '*' starts a new
            // block and pushes the previous one; any other line becomes a parameter of the current
            // block. Example: ["*A","x",";c","*B","y"] yields A{x} and B{y}. Lines before the
            // first header are kept as parameters of the block named by that first header.
            for (int i = 0; i < str.Length; )
            {
                string g = str[i];
                if (g.Contains(";") || g.Equals("")) { i++; continue; }


                if (g.Contains("*"))
                {
                    if (j == 0) { cmd.CmdNameLine = g; j++; }
                    else
                    {
                        cmdList.Add(cmd);
                        cmd.initial();
                        j++;
                        cmd.CmdNameLine = g;
                    }
                }
                else
                {
                    cmd.CmdParameter.Add(g);
                }
                i++;
            }

            // The last block is added only if it has a header, so input without any '*' line
            // returns an empty list.
            if (cmd.CmdNameLine != "") cmdList.Add(cmd);
            return cmdList;

        }
        /// <summary>
        /// 去除字符串中间空格
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string StrRemoveSpace(string str)
        {
            // Every whitespace character is removed, not only inner spaces. For example, " *A B
            // \t" becomes "*AB". Merging compares lines in this form.
            return System.Text.RegularExpressions.Regex.Replace(str, @"\s", "");
        }

        /// <summary>
        /// ReplaceRoamalerRootFolder compares this token case-insensitively against the start of a
        /// path.
        /// </summary>
        public static readonly string sRoamableRoot = "%roamablerootfolder%";

        /// <summary>
        /// 合并路径文件到另一个路径下，如果没有直接复制到另一个路径下
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="oldPath"></param>
        /// <param name="prePath"></param>
        /// <param name="bOverWrite"></param>
        public static void SimpleCombineMigrate(ZwCadMigrateContext ctx,
                                                  string oldPath,
                                                  string destPath,
                                                  bool bOverWrite)
        {
            if (string.IsNullOrEmpty(oldPath))
            {
                return;
            }

            // When the destination does not exist, the old file is copied over whole and no merge
            // happens.
            if (!File.Exists(destPath))
            {
                SimpleFileCopyMigrate(oldPath, destPath, true);
                return;
            }

            // Both files are read with Encoding.Default and written back with it, so the
            // destination keeps that encoding.
            string[] oldstr = File.ReadAllLines(oldPath, System.Text.Encoding.Default);
            string[] destStr = File.ReadAllLines(destPath, System.Text.Encoding.Default);



            List<Cmd> oldCmdList = CreateCmdGroup(oldstr);
            List<Cmd> destCmdList = CreateCmdGroup(destStr);
            List<Cmd> newCmdList = new List<Cmd>();



            // An old block is kept only if no destination block has the same header, ignoring
            // whitespace, with a parameter list of equal length that matches line by line.
            // Example: old *A{x} against destination *A{x,y} differs in count, so *A{x} is
            // appended even though a block *A exists.
            for (int i = 0; i < oldCmdList.Count; i++)
            {

                bool bContain = false;
                string oldCmdName = StrRemoveSpace(oldCmdList[i].CmdNameLine);
                for (int j = 0; j < destCmdList.Count; j++)
                {
                    if (StrRemoveSpace(destCmdList[j].CmdNameLine).Equals(oldCmdName))
                    {
                        if (destCmdList[j].CmdParameter.Count == oldCmdList[i].CmdParameter.Count)
                        {
                            int count = 0;
                            for (int k = 0; k < oldCmdList[i].CmdParameter.Count; k++)
                            {
                                if (StrRemoveSpace(oldCmdList[i].CmdParameter[k]) == StrRemoveSpace(destCmdList[j].CmdParameter[k])) count++;
                            }
                            if (count == oldCmdList[i].CmdParameter.Count) bContain = true;

                        }
                        if (bContain) { break; }
                    }

                }
                if (!bContain)
                {
                    newCmdList.Add(oldCmdList[i]);
                }
            }
            if (newCmdList.Count != 0)
            {
                List<string> data = new List<string>();
                // Removes repeated headers among the blocks to append and keeps the last
                // occurrence. A block is dropped when a later block has the same header, and i is
                // decremented so the element shifted into its slot is still examined.
                for (int i = 0; i < newCmdList.Count; i++)
                {
                    bool del = false;
                    for (int j = i + 1; j < newCmdList.Count; j++)
                    {
                        if (StrRemoveSpace(newCmdList[i].CmdNameLine) == StrRemoveSpace(newCmdList[j].CmdNameLine))
                        {
                            del = true; break;
                        }
                    }
                    if (del) { newCmdList.RemoveAt(i); i--; }
                }


                for (int i = 0; i < newCmdList.Count; i++)
                {
                    data.Add(newCmdList[i].CmdNameLine);
                    for (int j = 0; j < newCmdList[i].CmdParameter.Count; j++) data.Add(newCmdList[i].CmdParameter[j]);



                }
                // New blocks go after the unchanged destination lines, with headers and parameters
                // in their original spacing.
                string[] result = destStr.Concat(data).ToArray();
                File.WriteAllLines(destPath, result, System.Text.Encoding.Default);

            }


        }


        public static bool SimpleFileBackup(ZwCadMigrateContext ctx,
                                            string fromPath,
                                            string[] fileExt,
                                            SearchOption so,
                                            string toPath,
                                            bool bOverWrite)
        {
            // A missing context, source or extension list returns false. Every other path returns
            // true, even when individual copies fail.
            if( ctx == null ||
                string.IsNullOrEmpty(fromPath) ||
                fileExt == null )
            {
                return false;
            }

            if (string.IsNullOrEmpty(toPath))
            {
                toPath = fromPath + "_Backup";
            }

            try
            {
                if (!Directory.Exists(fromPath))
                {
                    // A missing source directory counts as success when started from ZWCAD.
                    // Otherwise the thrown exception goes to the handler, and the loop below still
                    // runs; SearchFileByExtName then returns null for every pattern.
                    WelroVexApp app = WelroVexApp.GetMigApp();

                    if (app.StartupFrom == WhoStartup.kZwcad)
                    {// ZWCAD不能跳出，会退出程序
                        return true;
                    }
                    else
                    {
                        throw new Exception(string.Format("\"{0}\" was not found!", fromPath));
                    }                    
                }

                if (Directory.Exists(toPath))
                {
                    // An existing backup directory is deleted with its contents first, so the copy
                    // starts from an empty target.
                    Directory.Delete(toPath, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }

            for (int i = 0; i < fileExt.Length; i++)
            {
                if (string.IsNullOrEmpty(fileExt[i]))
                {
                    continue;
                }

                string[] files = SearchFileByExtName(fromPath, fileExt[i], so);
                if (files == null)
                {
                    continue;
                }

                foreach (string s in files)
                {
                    if (string.IsNullOrEmpty(s))
                    {
                        continue;
                    }

                    // 是文件
                    string rightpath = s.Substring(fromPath.Length);
                    // The destination is rebuilt by swapping the fromPath prefix for toPath.
                    // Example: "D:\A\sub\f.x" with fromPath "D:\A" and toPath "D:\A_Backup" gives
                    // "D:\A_Backup\sub\f.x".
                    rightpath = toPath + rightpath;

                    try
                    {
                        SimpleFileCopyMigrate(s, rightpath, bOverWrite);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one file is reported, and the loop continues with the next
                        // file.
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
            }

            return true;
        }

        public static void ToolPaletteFileCombineMigrate(ZwCadMigrateContext ctx,
                                                  string oldPath,
                                                  string destPath,
                                                  bool bOverWrite)
        {
            if (string.IsNullOrEmpty(oldPath))
            {
                return;
            }

            if (!File.Exists(destPath))
            {
                SimpleFileCopyMigrate(oldPath, destPath, true);
                return;
            }

            // Looks in the current version's user data cache ToolPalette folder for a .ztc file
            // whose full path contains the destination's file name. The first such file found is
            // used.
            string pathDir = ctx.ZwCadProductUserDataCacheSupportPath(ctx.CurrentVersion, ctx.CurrentLanguage, true) + "ToolPalette";

            string sourceFilePath = string.Empty;
            if (Directory.Exists(pathDir))
            {
                string[] FilePaths = MigrateFileUtility.SearchFileByExtName(pathDir, "*.ztc", SearchOption.AllDirectories);
                FileInfo fileInfo = new FileInfo(destPath);
                foreach (string file in FilePaths)
                {
                    if (file.IndexOf(fileInfo.Name, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        sourceFilePath = file;
                        break;
                    }
                }
                // When a cached file is found and overwriting is allowed, it first replaces the
                // destination, so the merge below loads the cached copy.
                if (bOverWrite && sourceFilePath != string.Empty)
                {
                    SimpleFileCopyMigrate(sourceFilePath, destPath, bOverWrite);
                }
            }
            //cuif繁琐，只对配置文件进行合并

            XmlDocument oldXml = new XmlDocument();
            XmlDocument destXml = new XmlDocument();
            // With XmlResolver set to null, external DTDs and entities are not fetched while
            // loading.
            oldXml.XmlResolver = null;
            destXml.XmlResolver = null;
            oldXml.Load(oldPath);
            destXml.Load(destPath);
            bool bIfCombine = false;

            //判断是ztc文件还是zmc
            string prePath = System.IO.Path.GetDirectoryName(destPath);
            // Only the file name decides the element pair. ZwTpCatalog.ztc merges Palette elements
            // under Palettes; any other file merges Tool elements under Tools.
            string toolPathName = destPath.Substring(prePath.Length + 1);
            if (String.Equals(toolPathName, "ZwTpCatalog.ztc", StringComparison.CurrentCultureIgnoreCase))
            {
                bIfCombine = BeginCompareMainNodes(oldXml, destXml, "Palettes", "Palette");
            }
            else
            {
                bIfCombine = BeginCompareMainNodes(oldXml, destXml, "Tools", "Tool");

            }


            // The destination is saved only when CombineNode rebuilt its tree.
            if (bIfCombine) destXml.Save(destPath);

        }

        public static bool BeginCompareMainNodes(XmlDocument oldXml, XmlDocument destXml, string parentNode, string childNode)
        {
            XmlNodeList oldXmlNode = oldXml.GetElementsByTagName(childNode);
            XmlNodeList destXmlNode = destXml.GetElementsByTagName(childNode);
            if (oldXmlNode != null && destXmlNode != null)
            {
                XmlNode root = destXml.SelectSingleNode("//" + parentNode);//执行操作的节点.

                if (root == null)
                {
                    return false;
                }

                //old
                List<XmlNode> olsChildNodeList = new List<XmlNode>();
                // Element lists from GetElementsByTagName are live. They are copied into Lists
                // here because CombineNode later clears the destination's nodes, which would
                // change a live list while it is in use.
                foreach (XmlNode xmlnode in oldXmlNode)
                {
                    olsChildNodeList.Add(xmlnode);
                }

                //new

                List<XmlNode> destChildNodeList = new List<XmlNode>();
                foreach (XmlNode xmlnode in destXmlNode)
                {
                    destChildNodeList.Add(xmlnode);
                }
                //比较oldnode和destnode的值
                List<XmlNode> newToolList = new List<XmlNode>();
                //向oldaddin添加和destaddin中存在的nodelist
                CompareElement(olsChildNodeList, destChildNodeList, newToolList);

                //遍历oldXmlNode和destXmlNode合并
                List<XmlNode> CombineList = olsChildNodeList.Concat(newToolList).ToList();
                // Merged order puts every old element first, then the destination elements whose
                // ItemID matches no old element. On an ItemID clash the old element is kept.
                return CombineNode(root, CombineList, destXml);
            }
            else  return false; 
        }

        public static void CompareElement(List<XmlNode> oldNodeList, List<XmlNode> destNodeList, List<XmlNode> destNewTool)
        {
            // A destination element is queued for adding only when NodeMatch finds no old element
            // with the same ItemID.
            foreach (XmlElement destNode in destNodeList)
            {

                //匹配每一个节点
                int indexOfItem = NodeMatch(destNode, oldNodeList);



                if (indexOfItem == -1)
                {
                    //没有则添加
                    destNewTool.Add(destNode);
                }

            }
        }

        /// <summary>
        /// 遍历匹配对应的table
        /// </summary>
        /// <param name="ArxElement"></param>
        /// <param name="xmlnodeList"></param>
        /// <returns></returns>
        public static int NodeMatch(XmlElement node, List<XmlNode> nodeList)
        {
            // Two elements match when both have ItemID as their first child and the first
            // attribute values of those children are equal, ignoring case. A destination element
            // whose first child is not ItemID matches nothing and so is always kept.
            if (!String.Equals(node.FirstChild.Name, "ItemID", StringComparison.CurrentCultureIgnoreCase))
                return -1;

            for (int i = 0; i < nodeList.Count; i++)
            {
                if (String.Equals(nodeList[i].FirstChild.Name, "ItemID", StringComparison.CurrentCultureIgnoreCase) && String.Equals(nodeList[i].FirstChild.Attributes[0].Value, node.FirstChild.Attributes[0].Value, StringComparison.CurrentCultureIgnoreCase))
                {
                    return i;
                }
            }
            return -1;

        }
        /// <summary>
        ///合并属性，并在原有的xmldoc中添加ele
        /// </summary>
        /// <param name="root"></param>
        /// <param name="childNodeList"></param>
        /// <param name="destXml"></param>
        /// <returns></returns>
        public static bool CombineNode(XmlNode root, List<XmlNode> childNodeList, XmlDocument destXml)
        {
            // A root without children is left untouched and reported as unchanged, as is an empty
            // merge list.
            if (root == null || !root.HasChildNodes)
            {
                return false;
            }

            if (childNodeList == null || childNodeList.Count == 0)
            {
                return false;
            }

            //先清除，再首次添加，避免重复
            root.RemoveAll();
            //在原有的xmldoc中添加节点
            foreach (XmlNode node in childNodeList)
            {
                // root.RemoveAll has cleared both the children and the attributes of root.
                // ImportNode makes deep copies owned by destXml, which AppendChild requires for
                // nodes that came from the old document.
                XmlNode impNode = destXml.ImportNode(node, true);
                root.AppendChild(impNode);
            }
            return true;
        }



	
    }
}
