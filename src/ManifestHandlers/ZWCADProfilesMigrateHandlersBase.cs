/*
 * Migrates profile path settings from an older CAD version to the current one. InitializeHandlers
 * registers a handler for each known manifest element. Each handler maps the element's path to the
 * matching location under the current version and copies or merges the files found there, as the
 * migration config flags allow. It then stores the new value in the element and writes it to the
 * current version's profile registry entry. Copy and registry errors go to
 * ExceptionHandlerUtility, so the remaining files and elements are still processed. Each file
 * passes through GetUnhandledFileName first, and RecordFileHandled after a successful copy.
 */
using System;
using System.IO;
using ZwWinBase;
using ZwXML;

namespace WelroVex.ManifestHandlers
{
    /// <summary>
    /// Shared handlers for profile path elements, with the registry target fixed to the product
    /// profile entry for the current version and language.
    /// </summary>
    public class ZWCADProfilesMigrateHandlersBase : ZWCADMigrateFuncManifestHandlerBase
    {
        /// <summary>
        /// Passes its two static handlers to the base as the default begin-element and per-element
        /// handlers.
        /// </summary>
        public ZWCADProfilesMigrateHandlersBase(ZwCadVer handlerVer, ZwCadMigrateContext ctx, ProgressService ProgressSvc)
            : base(handlerVer, ctx, ProgressSvc, DefaultBeginElmHandler, DefaultManifestHandler)
        {
        }

        protected static void DefaultBeginElmHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
        }

        /// <summary>
        /// Writes the element's value unchanged to the current version's profile registry entry;
        /// elements with no handler of their own in InitializeHandlers are given this handler
        /// through the base constructor.
        /// </summary>
        protected static void DefaultManifestHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            MigrateRegistryUtility.WriteRegistry(ctx, elm, ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), false);
        }

        protected void WriteRegistry(ZwCadMigrateContext ctx, Element elm)
        {
            // Same registry write as DefaultManifestHandler, available to instance handlers once
            // they have rewritten elm.Value.
            MigrateRegistryUtility.WriteRegistry(ctx, elm, ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), false);
        }

        protected void SimpleWriteRegistryHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            // A missing context or element, an empty value, or a path with no current-version
            // counterpart leaves the registry untouched.
            if(ctx == null || elm == null)return;

            if (string.IsNullOrEmpty(elm.Value)) return;

            string toPath = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(ctx, elm.Value, FromVersion, CurrentVersion);
            if (string.IsNullOrEmpty(toPath)) return;

            // The element is changed in place, so the registry receives the mapped path rather
            // than the old one.
            elm.Value = toPath;
            try
            {
                WriteRegistry(ctx, elm);
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }

        /// <summary>
        /// Single-extension overload. It returns false when inputs are missing, the file type is
        /// disabled, or either path cannot be resolved. It returns true once both folders are
        /// resolved, even if no file matches, and toPath then holds the target folder.
        /// </summary>
        protected bool SimpleSearchPathCopyFileHandler(ZwCadMigrateContext ctx, string searchPath, FileType ft, string searchExt, SearchOption so, out string toPath, bool bOverWrite)
        {
            toPath = string.Empty;
            if (ctx == null || string.IsNullOrEmpty(searchPath) || string.IsNullOrEmpty(searchExt)) return false;

            if (!ctx.MigrationConfig.HasFlag(ft)) return false;

            string graphCacPath = MigrateFileUtility.GetMigrateFileFullPath(ctx, searchPath, FromVersion);
            if (string.IsNullOrEmpty(graphCacPath)) return false;

            // Backslashes are trimmed from both ends so that the Substring below keeps the leading
            // separator of each relative path.
            graphCacPath = graphCacPath.Trim('\\');

            toPath = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(ctx, graphCacPath, FromVersion, CurrentVersion);
            if (string.IsNullOrEmpty(toPath)) return false;

            toPath = toPath.Trim('\\');

            string[] graphCacFile = MigrateFileUtility.SearchFileByExtName(graphCacPath, searchExt, so);

            if (graphCacFile == null) return true;

            foreach (string file in graphCacFile)
            {
                if (string.IsNullOrEmpty(file)) continue;

                string fromFile = GetUnhandledFileName(file);
                if (fromFile == null) continue;

                // Keeps the subfolder layout. For example, source folder C:\Old\Tpl and file
                // C:\Old\Tpl\Sub\a.dwt give \Sub\a.dwt, which is appended to toPath. This relies
                // on every search result starting with graphCacPath.
                string partFile = fromFile.Substring(graphCacPath.Length);
                string destFile = toPath + partFile;

                try
                {
                    // Only a copy that does not throw is recorded as handled. A failure is
                    // reported, and the loop moves on to the next file.
                    MigrateFileUtility.SimpleFileCopyMigrate(fromFile, destFile, bOverWrite);
                    RecordFileHandled(fromFile);
                }
                catch (Exception ex)
                {
                    ExceptionHandlerUtility.HandleSysException(ctx, ex);
                }
            }

            return true;
        }

        /// <summary>
        /// Multi-extension overload. Unlike the single-extension one, it does not trim the source
        /// path, and it places each file directly in toPath by file name alone. Any subfolder
        /// layout under fromPath is therefore not reproduced.
        /// </summary>
        protected bool SimpleSearchPathCopyFileHandler(ZwCadMigrateContext ctx, string searchPath, FileType ft, string[] searchExt, SearchOption so, out string toPath, bool bOverWrite)
        {
            toPath = string.Empty;
            if (ctx == null || string.IsNullOrEmpty(searchPath) || searchExt == null) return false;

            if (!ctx.MigrationConfig.HasFlag(ft)) return false;

            string fromPath = MigrateFileUtility.GetMigrateFileFullPath(ctx, searchPath, FromVersion);
            if (string.IsNullOrEmpty(fromPath)) return false;

            toPath = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(ctx, fromPath, FromVersion, CurrentVersion);
            if (string.IsNullOrEmpty(toPath)) return false;

            toPath = toPath.Trim('\\');

            foreach (string ext in searchExt)
            {
                if (string.IsNullOrEmpty(ext)) continue;

                string[] srchedFile = MigrateFileUtility.SearchFileByExtName(fromPath, ext, so);

                // A null search result for one extension skips that extension only; the method
                // still returns true.
                if (srchedFile == null) continue;

                foreach (string srchFile in srchedFile)
                {
                    if (string.IsNullOrEmpty(srchFile)) continue;

                    string fromFile = GetUnhandledFileName(srchFile);
                    if (fromFile == null) continue;

                    string partFile = System.IO.Path.GetFileName(fromFile);

                    // The separator is added here because toPath had its trailing backslash
                    // trimmed.
                    string destFile = toPath + "\\" + partFile;
                    try
                    {
                        MigrateFileUtility.SimpleFileCopyMigrate(fromFile, destFile, bOverWrite);
                        RecordFileHandled(fromFile);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Element-based wrapper: the search folder comes from elm.Value. When the copy step
        /// resolves its paths, the element is set to the target folder and written to the registry.
        /// When it returns false, the element and registry are left as they were.
        /// </summary>
        protected void SimpleSearchPathCopyFileHandler(ZwCadMigrateContext ctx, Element elm, FileType ft, string searchExt, SearchOption so, bool bOverWrite)
        {
            if (ctx == null || elm == null || string.IsNullOrEmpty(searchExt)) return;

            string toPath = null;

            if (SimpleSearchPathCopyFileHandler(ctx, elm.Value, ft, searchExt, so, out toPath, bOverWrite))
            {
                elm.Value = toPath;
                try
                {
                    WriteRegistry(ctx, elm);
                }
                catch (Exception ex)
                {
                    ExceptionHandlerUtility.HandleSysException(ctx, ex);
                }
            }
        }

        /// <summary>
        /// Same as the single-extension element wrapper, but for a list of extensions; a null list
        /// is rejected inside the copy overload rather than here.
        /// </summary>
        protected void SimpleSearchPathCopyFileHandler(ZwCadMigrateContext ctx, Element elm, FileType ft, string[] searchExt, SearchOption so, bool bOverWrite)
        {
            if (ctx == null || elm == null) return;

            string toPath = null;

            if (SimpleSearchPathCopyFileHandler(ctx, elm.Value, ft, searchExt, so, out toPath, bOverWrite))
            {
                elm.Value = toPath;
                try
                {
                    WriteRegistry(ctx, elm);
                }
                catch (Exception ex)
                {
                    ExceptionHandlerUtility.HandleSysException(ctx, ex);
                }
            }
        }

        /// <summary>
        /// Migrates tool palette files from searchPath into a caller-supplied toPath; toPath is not
        /// remapped here. Both branches keep paths relative to searchPath. An empty search entry
        /// aborts the whole call with false, and files processed before it stay migrated.
        /// </summary>
        protected bool ToolPalettesCombineMigrateHandler(ZwCadMigrateContext ctx, string searchPath, FileType ft, string searchExt, SearchOption so, string toPath, bool bOverWrite, bool isCustom)
        {
            if (ctx == null || string.IsNullOrEmpty(searchPath) || string.IsNullOrEmpty(searchExt)) return false;

            if (!ctx.MigrationConfig.HasFlag(ft)) return false;

            string[] searchedFile = MigrateFileUtility.SearchFileByExtName(searchPath, searchExt, so);
            if (searchedFile == null) return true;

            // Non-custom palettes are merged into any existing destination file by
            // ToolPaletteFileCombineMigrate and recorded as handled.
            if (isCustom != true)
            {
                foreach (string file in searchedFile)
                {
                    if (string.IsNullOrEmpty(file))
                        return false;

                    string fileName = GetUnhandledFileName(file);
                    if (fileName == null) continue;

                    string destFile = toPath + fileName.Substring(searchPath.Length);

                    try
                    {
                        MigrateFileUtility.ToolPaletteFileCombineMigrate(ctx, fileName, destFile, bOverWrite);
                        RecordFileHandled(fileName);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
            }
            else
            {
                foreach (string file in searchedFile)
                {
                    if (string.IsNullOrEmpty(file))
                        return false;

                    // The custom branch rebuilds the full path from searchPath and skips the
                    // handled-file check. It always overwrites, whatever bOverWrite says, and
                    // records nothing as handled.
                    string fileName = file.Substring(searchPath.Length);

                    string destFile = toPath + fileName;
                    fileName = searchPath + fileName;

                    try
                    {
                        if (File.Exists(fileName) == false)//当前版本未按个人版方式自定义工具选项板时
                        {
                            continue;
                        }

                        MigrateFileUtility.CopyFile(fileName, destFile, true);

                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Migrates the custom dictionary file, if that file type is enabled.
        /// </summary>
        protected void DCTCUSTPathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (ctx == null || elm == null)
            {
                return;
            }

            if (!ctx.MigrationConfig.HasFlag(FileType.CustomDictionary))
            {
                return;
            }

            // A value that is empty or a bare file name is replaced by the element's default
            // location, with the roaming root of the source version substituted.
            if (string.IsNullOrEmpty(elm.Value) || string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(elm.Value)))
            {
                string searchPath = WelroVexXML.AcquireMoudelDefaultLocationFromElmName(elm.Name);
                searchPath = MigrateFileUtility.ReplaceRoamalerRootFolder(ctx, searchPath, WelroVexApp.GetMigApp().FromVersion);
                elm.Value = searchPath;
            }

            ProgressSvc.Notify(string.Format(MigResourceUtil.GetString("MigratingFiles"), MigResourceUtil.GetString("MDLGCustomDictionary")));

            // Despite its name, fromFile holds the target path in the current version; elm.Value
            // still holds the source path.
            string fromFile = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(ctx, elm.Value, FromVersion, CurrentVersion);
            if (string.IsNullOrEmpty(fromFile))
                return;
            try
            {
                string destFile = GetUnhandledFileName(fromFile);
                if (destFile != null)
                {
                    // Copies from the source path in elm.Value to the target and always
                    // overwrites.
                    MigrateFileUtility.SimpleFileCopyMigrate(elm.Value, destFile, true);
                    RecordFileHandled(destFile);
                }

                elm.Value = destFile;
                WriteRegistry(ctx, elm);
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }

        /// <summary>
        /// Shared by handlers whose element has a default location. Environment variables of the
        /// source version are expanded in that location first.
        /// </summary>
        protected void SpecifiedPathMoudleCommonHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath, string searchExt, FileType ft, SearchOption so)
        {
            string originalPath = WelroVexXML.AcquireMoudelDefaultLocationFromElmName(elm.Name);
            var ZwEnvironmentVar = new ZwEnvironmentVarHandle(MigrateFileUtility.GetZwEnvironmentVariablesFolders(ctx, WelroVexApp.GetMigApp().FromVersion, ctx.CurrentLanguage));
            originalPath = ZwEnvironmentVar.Replace(originalPath);

            // With user profiles disabled, the element is pointed at the default folder, and files
            // are copied from there whatever the element held before.
            if (!ctx.MigrationConfig.HasFlag(FileType.UserProfiles))
            {
                elm.Value = originalPath;
                SimpleSearchPathCopyFileHandler(ctx, elm, ft, searchExt, so, true);
            }
            else
            {
                // With user profiles enabled, files are copied only when the current value
                // contains the default location, compared without regard to case. For example,
                // C:\Old\Plotters\Sub contains C:\Old\Plotters. The registry is then written if
                // the value, possibly already rewritten by the copy, has a directory part.
                if (-1 != elm.Value.IndexOf(originalPath, StringComparison.CurrentCultureIgnoreCase))
                    SimpleSearchPathCopyFileHandler(ctx, elm, ft, searchExt, so, true);
                if (!string.IsNullOrEmpty(elm.Value) && !string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(elm.Value)))
                    SimpleWriteRegistryHandler(ctx, elm, xPath);
            }
        }

        /// <summary>
        /// Copies .pc5 files from the top folder only, then converts the files in whatever folder
        /// elm.Value names after the copy step.
        /// </summary>
        protected void PlotConfigPathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (!ctx.MigrationConfig.HasFlag(FileType.PlotConfig))
            {
                return;
            }

            ProgressSvc.Notify(string.Format(MigResourceUtil.GetString("MigratingFiles"), MigResourceUtil.GetString("MDLGPlotSetting")));

            SpecifiedPathMoudleCommonHandler(ctx, elm, xPath, "*.pc5", FileType.PlotConfig, SearchOption.TopDirectoryOnly);
            // This runs after SpecifiedPathMoudleCommonHandler because the conversion needs the
            // rewritten value.
            PlotConfigUpgradeHandler.ConvertPlotConfigFilesToCurrentVersion(ctx, elm.Value);
        }

        /// <summary>
        /// Same flow as plot configs, for .pmp files, without a progress message or conversion
        /// step.
        /// </summary>
        protected void PMPPathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (!ctx.MigrationConfig.HasFlag(FileType.Pmp))
            {
                return;
            }
            SpecifiedPathMoudleCommonHandler(ctx, elm, xPath, "*.pmp", FileType.Pmp, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Follows the same logic as SpecifiedPathMoudleCommonHandler, with two differences: the
        /// default location gets the roaming root substituted instead of environment variables
        /// expanded, and several print style extensions are searched.
        /// </summary>
        protected void PrintStylePathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (!ctx.MigrationConfig.HasFlag(FileType.PrintStyle))
            {
                return;
            }

            ProgressSvc.Notify(string.Format(MigResourceUtil.GetString("MigratingFiles"), MigResourceUtil.GetString("MDLGPrintStyle")));

            string originalPath = WelroVexXML.AcquireMoudelDefaultLocationFromElmName(elm.Name);
            originalPath = MigrateFileUtility.ReplaceRoamalerRootFolder(ctx, originalPath, WelroVexApp.GetMigApp().FromVersion);
            if (!ctx.MigrationConfig.HasFlag(FileType.UserProfiles))
            {
                elm.Value = originalPath;
                SimpleSearchPathCopyFileHandler(ctx, elm, FileType.PrintStyle, sPrintStyleSearchExts, SearchOption.TopDirectoryOnly, true);
            }
            else
            {
                if (-1 != elm.Value.IndexOf(originalPath, StringComparison.CurrentCultureIgnoreCase))
                    SimpleSearchPathCopyFileHandler(ctx, elm, FileType.PrintStyle, sPrintStyleSearchExts, SearchOption.TopDirectoryOnly, true);
                if (!string.IsNullOrEmpty(elm.Value) && !string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(elm.Value)))
                    SimpleWriteRegistryHandler(ctx, elm, xPath);
            }
        }

        /// <summary>
        /// Copies the file the element points at, writes the result to the profile registry entry,
        /// and posts an empty progress message.
        /// </summary>
        protected void ProfileStoragePathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (!ctx.MigrationConfig.HasFlag(FileType.ProfileStorage))
            {
                return;
            }
            ProgressSvc.Notify("");

            MigrateFileUtility.SimpleDirectPathCopyFileAndWriteRegistry(ctx, FromVersion, CurrentVersion, elm, FileType.ProfileStorage, true, ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage));
        }

        /// <summary>
        /// Copies .dwt templates, including subfolders; the single-extension overload keeps their
        /// relative layout.
        /// </summary>
        protected void TemplatePathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (!ctx.MigrationConfig.HasFlag(FileType.DWGTemplate))
            {
                return;
            }

            ProgressSvc.Notify(string.Format(MigResourceUtil.GetString("MigratingFiles"), MigResourceUtil.GetString("MDLGDWGTemplate")));

            SpecifiedPathMoudleCommonHandler(ctx, elm, xPath, "*.dwt", FileType.DWGTemplate, SearchOption.AllDirectories);
        }

        /// <summary>
        /// Copies files of each listed extension from fromPath into toPath by file name alone; both
        /// folders are used as given, without remapping.
        /// </summary>
        protected void SearchAndCopyFiles(ZwCadMigrateContext ctx, string fromPath, string toPath, string[] fileType, SearchOption so, bool bOverWrite)
        {
            if (string.IsNullOrEmpty(fromPath) || string.IsNullOrEmpty(toPath) || fileType == null) return;

            foreach (string ext in fileType)
            {
                // Null or empty extensions are skipped; the others are still searched.
                if (string.IsNullOrEmpty(ext)) continue;

                string[] fileNames = MigrateFileUtility.SearchFileByExtName(fromPath, ext, so);

                if (fileNames == null) continue;

                foreach (string file in fileNames)
                {
                    if (string.IsNullOrEmpty(file)) continue;

                    string fileName = GetUnhandledFileName(file);
                    if (fileName == null) continue;

                    string partFile = System.IO.Path.GetFileName(fileName);

                    string destFile = toPath + "\\" + partFile;
                    try
                    {
                        MigrateFileUtility.SimpleFileCopyMigrate(fileName, destFile, bOverWrite);
                        RecordFileHandled(fileName);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as SearchAndCopyFiles, but each file is merged into its destination by
        /// SimpleCombineMigrate instead of being copied.
        /// </summary>
        protected void SimpleCombineMigrateToNewVersion(ZwCadMigrateContext ctx, string fromPath, string toPath, string[] fileType, SearchOption so, bool bOverWrite)
        {
            if (string.IsNullOrEmpty(fromPath) || string.IsNullOrEmpty(toPath) || fileType == null) return;

            foreach (string ext in fileType)
            {
                if (string.IsNullOrEmpty(ext)) continue;

                string[] fileNames = MigrateFileUtility.SearchFileByExtName(fromPath, ext, so);

                if (fileNames == null) continue;

                foreach (string file in fileNames)
                {
                    if (string.IsNullOrEmpty(file)) continue;

                    string fileName = GetUnhandledFileName(file);
                    if (fileName == null) continue;

                    // The name returned by GetUnhandledFileName only decides whether to skip a
                    // file. The merge and the record both use the search result as found.
                    string partFile = System.IO.Path.GetFileName(file);
                    string destFile = toPath + "\\" + partFile;

                    try
                    {
                        MigrateFileUtility.SimpleCombineMigrate(ctx, file, destFile, bOverWrite);
                        RecordFileHandled(file);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
            }
        }

        //处理支持文件搜索路径的例程
        protected void SearchPathPathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            // Walks each folder of the support search path, migrates the enabled file categories
            // found in it, and then writes the remapped path list back.
            if (ctx == null || elm == null || string.IsNullOrEmpty(elm.Value)) return;

            ProgressSvc.Notify(MigResourceUtil.GetString("MigratingSeachPathFiles"));

            string toPath;
            string fromPath;

            // Splits the list on semicolons. For example, C:\a;;D:\b gives three entries; the
            // empty middle one is not resolved, and its destination stays null.
            string[] fromPathAry = elm.Value.Split(';');
            string[] destPathAry = new string[fromPathAry.Length];
            for (int i = 0; i < fromPathAry.Length; i++)
            {
                if (!string.IsNullOrEmpty(fromPathAry[i]))
                {
                    fromPathAry[i] = MigrateFileUtility.GetMigrateFileFullPath(ctx, fromPathAry[i], FromVersion);
                    destPathAry[i] = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(ctx, fromPathAry[i], FromVersion, CurrentVersion);
                }
            }

            toPath = null;

            System.Text.StringBuilder destBuilder = new System.Text.StringBuilder();
            for (int i = 0; i < fromPathAry.Length; i++)
            {
                if (string.IsNullOrEmpty(fromPathAry[i]))
                    continue;

                // An entry whose source or target cannot be resolved is left out of the new list
                // and has no files migrated.
                if (string.IsNullOrEmpty(destPathAry[i]))
                    continue;

                fromPath = fromPathAry[i];
                // Every kept entry gets a trailing semicolon, and Trim(';') removes the last one.
                // If no entry survives, the empty string is still written.
                destBuilder.Append(destPathAry[i] + ";");

                // Each file category is checked on its own flag. Fonts, multiline styles and ini
                // files are copied with overwrite, while pattern and linetype files are merged.
                if (ctx.MigrationConfig.HasFlag(FileType.FontAndShape))
                    SearchAndCopyFiles(ctx, fromPath, destPathAry[i], sFontShapeSearchExts, SearchOption.TopDirectoryOnly, true);

                if (ctx.MigrationConfig.HasFlag(FileType.PatternType))
                    SimpleCombineMigrateToNewVersion(ctx, fromPath, destPathAry[i], sPatternSearchExts, SearchOption.TopDirectoryOnly, true);

                if (ctx.MigrationConfig.HasFlag(FileType.Linetype))
                    SimpleCombineMigrateToNewVersion(ctx, fromPath, destPathAry[i], sLinetypeSearchExts, SearchOption.TopDirectoryOnly, true);
                if (ctx.MigrationConfig.HasFlag(FileType.MlineStyle))
                    SearchAndCopyFiles(ctx, fromPath, destPathAry[i], sMLinetypeSearchExts, SearchOption.TopDirectoryOnly, true);
                if (ctx.MigrationConfig.HasFlag(FileType.IniTypeSet))
                    SearchAndCopyFiles(ctx, fromPath, destPathAry[i], sIniTypeSetExts, SearchOption.TopDirectoryOnly, true);
            }

            toPath = destBuilder.ToString();
            toPath = toPath.Trim(';');
            elm.Value = toPath;
            try
            {
                WriteRegistry(ctx, elm);
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }

        /// <summary>
        /// Migrates the font mapping file, if that file type is enabled.
        /// </summary>
        protected void FontMapPathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (!ctx.MigrationConfig.HasFlag(FileType.FontReplaceMapping))
            {
                return;
            }

            // An empty value or a bare file name is replaced by the default location with the
            // roaming root substituted, plus \zwcad.fmp.
            if (string.IsNullOrEmpty(elm.Value) || string.IsNullOrEmpty(System.IO.Path.GetDirectoryName(elm.Value)))
            {
                string searchPath = WelroVexXML.AcquireMoudelDefaultLocationFromElmName(elm.Name);
                searchPath = MigrateFileUtility.ReplaceRoamalerRootFolder(ctx, searchPath, FromVersion) + @"\zwcad.fmp";
                elm.Value = searchPath;
            }

            string filePath = elm.Value;
            string dir = System.IO.Path.GetDirectoryName(filePath);
            // If the path still has no directory, it is placed under the Support folder of the
            // source version's config root. That root is joined without a separator: C:\Cfg\ and
            // x.fmp give C:\Cfg\Support\x.fmp.
            if (string.IsNullOrEmpty(dir))
            {
                string dir1 = ctx.ZwCadConfigFilesRoot(FromVersion, ctx.CurrentLanguage, true);
                if (!string.IsNullOrEmpty(dir1))
                {
                    filePath = dir1 + "Support\\" + filePath;
                }
            }

            elm.Value = filePath;

            ProgressSvc.Notify(string.Format(MigResourceUtil.GetString("MigratingFiles"), MigResourceUtil.GetString("MDLGFontReplaceMapping")));
            // Copies the resolved file and writes the new path to the profile registry entry.
            MigrateFileUtility.SimpleDirectPathCopyFileAndWriteRegistry(ctx, FromVersion, CurrentVersion, elm, FileType.FontReplaceMapping, true, ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage));
        }

        /// <summary>
        /// Migrates the plot stamp file named by the element and updates the profile registry
        /// entry.
        /// </summary>
        protected void PlogStampPathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if (!ctx.MigrationConfig.HasFlag(FileType.PlotStamp))
            {
                return;
            }

            ProgressSvc.Notify(string.Format(MigResourceUtil.GetString("MigratingFiles"), MigResourceUtil.GetString("MDLGPlotStamp")));

            MigrateFileUtility.SimpleDirectPathCopyFileAndWriteRegistry(ctx, FromVersion, CurrentVersion, elm, FileType.PlotStamp, true, ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage));
        }

        /// <summary>
        /// Registered for elements that are left as they are: no file copy and no registry write
        /// take place here.
        /// </summary>
        protected void IgnorePathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
        }

        /// <summary>
        /// Maps element identifiers to handlers. The path elements listed after the custom handlers
        /// only have their values remapped and written to the registry, while the remaining ones
        /// are registered with the empty handler.
        /// </summary>
        public override void InitializeHandlers()
        {
            AddElmLineHandler(m_TemplatePath, TemplatePathHandler);
            AddElmLineHandler(m_SearchPathPath, SearchPathPathHandler);
            AddElmLineHandler(m_FontMapPath, FontMapPathHandler);
            AddElmLineHandler(m_PlogStampPath, PlogStampPathHandler);
            AddElmLineHandler(m_DCTCUSTPath, DCTCUSTPathHandler);

            //打印设置
            AddElmLineHandler(m_PlotConfigPath, PlotConfigPathHandler);
            //************************打印样式表**********************************
            AddElmLineHandler(m_PMPPath, PMPPathHandler);
            AddElmLineHandler(m_PrintStylePath, PrintStylePathHandler);

            AddElmLineHandler(m_ProfileStoragePath, SimpleWriteRegistryHandler);
            AddElmLineHandler(m_ColorBookPath, SimpleWriteRegistryHandler);
            AddElmLineHandler(m_LogFilePath, SimpleWriteRegistryHandler);
            AddElmLineHandler(m_AutoSavePath, SimpleWriteRegistryHandler);
            AddElmLineHandler(m_XrefPath, SimpleWriteRegistryHandler);

            AddElmLineHandler(m_ZwCADLogFilePath, SimpleWriteRegistryHandler);
            AddElmLineHandler(m_PlotLogPath, SimpleWriteRegistryHandler);
            AddElmLineHandler(m_PlotToFilePath, SimpleWriteRegistryHandler);

            MigrateManifastReader.ManifastItemHandler IgnorePathHandlerItemHandler = new MigrateManifastReader.ManifastItemHandler(IgnorePathHandler);
            AddElmLineHandler(m_HelpPath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_ApploadHistoryPath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_PlotSpoolerPath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_TempPrefixPath, IgnorePathHandlerItemHandler);

            AddElmLineHandler(m_AppLoadMainDlgPath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_MlnStyleInitPath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_DwgFileDlgInitPath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_SelectFileInitPath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_LoadFileDlgInitPath, IgnorePathHandlerItemHandler);

            AddElmLineHandler(m_RibbonUIFilePath, IgnorePathHandlerItemHandler);

            AddElmLineHandler(m_ImageCacheSearchPath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_ImageCachePath, IgnorePathHandlerItemHandler);

            AddElmLineHandler(m_MenuFilePath, IgnorePathHandlerItemHandler);
            AddElmLineHandler(m_RegisteredToolsPath, IgnorePathHandlerItemHandler);

            // These two are registered as begin-element handlers rather than line handlers.
            AddElmBeginHandler(m_MenuLoadPath, IgnorePathHandlerItemHandler);
            AddElmBeginHandler(m_StartupPath, IgnorePathHandlerItemHandler);
        }

        /// <summary>
        /// Both versions are read from the application-wide migration object, not from the version
        /// given to the constructor.
        /// </summary>
        public override ZwCadVer CurrentVersion
        {
            get
            {
                return WelroVexApp.GetMigApp().CurrentVersion;
            }
        }

        public override ZwCadVer FromVersion
        {
            get
            {
                return WelroVexApp.GetMigApp().FromVersion;
            }
        }

        /// <summary>
        /// Any exception from the base lookup is reported and turned into null, which every caller
        /// here treats as "skip this file".
        /// </summary>
        protected override string GetUnhandledFileName(string file)
        {
            string fileName;
            try
            {
                fileName = base.GetUnhandledFileName(file);
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(m_migctx, ex);
                return null;
            }

            return fileName;
        }

        /// <summary>
        /// A failure to record a handled file is reported without being raised again, so a copy
        /// loop moves on to its next file.
        /// </summary>
        protected override void RecordFileHandled(string file)
        {
            try
            {
                base.RecordFileHandled(file);
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(m_migctx, ex);
            }
        }
    }
}
