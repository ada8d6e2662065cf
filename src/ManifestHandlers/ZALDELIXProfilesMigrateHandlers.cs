/*
 * Migrates user profile settings from an earlier version into the current one: tool palette
 * folders, CUIX menu customizations, the current workspace name, and a few paths that are skipped.
 * InitializeHandlers binds each profile XML path to a handler, so the base class can call that
 * handler with the matching element. CUIX migration is a two-phase merge. Either CUIXPathHandler
 * overload loads the source CUIX, stores its tree roots and images in m_srcCuiTreeNodeList, and
 * unloads it. CustomCUIXPathHandler then loads the destination file, fills m_destCuiTreeNodeList,
 * and walks both trees to copy, insert or remove nodes, using m_CurVer as the version threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using WelroVex.ManifestHandlers.ZaldelixMigrate;
using ZwXML;
using ZcUd;
using ZwRibbonBase;

namespace WelroVex.ManifestHandlers {
    /// <summary>
    /// Uses two pairs of tree-root snapshots as shared state. Each CUIX migration overwrites the
    /// source pair before the destination pair is read, so the handlers are meant to run one CUIX
    /// at a time.
    /// </summary>
    public class ZALDELIXProfilesMigrateHandlers : ZWCADProfilesMigrateHandlersBase {
        /// <summary>
        /// Holds the tree roots and menu-group images of the source CUIX. It is filled by a
        /// CUIXPathHandler overload and read later by the merge methods, after the source file has
        /// been unloaded.
        /// </summary>
        CuiTreeNodeList m_srcCuiTreeNodeList = new CuiTreeNodeList();
        /// <summary>
        /// Holds the tree roots of the destination CUIX. CustomCUIXPathHandler refills it each time
        /// it loads the destination file.
        /// </summary>
        CuiTreeNodeList m_destCuiTreeNodeList = new CuiTreeNodeList();
        public ZALDELIXProfilesMigrateHandlers(ZwCadVer handleVer, ZwCadMigrateContext ctx, ProgressService ProgressSvc)
            : base(handleVer, ctx, ProgressSvc) { }
        /// <summary>
        /// The base registrations run first. The calls below then add handlers for this product's
        /// extra paths, using the same XMLPath fields.
        /// </summary>
        public override void InitializeHandlers() {
            base.InitializeHandlers();
            AddElmLineHandler(m_ToolPalettePath, ToolPalettePathHandler);
            AddElmLineHandler(m_CUIXPath, CUIXPathHandler);
            // The standard main-CUIX path is built by text replacement on the main CUIX path. For
            // example, a path containing "MainCuiFile" becomes the same path with "STDMainCuiFile"
            // in that place.
            string strOldCUIXPath=m_CUIXPath.ToString();
            string strNewCUIXPath=strOldCUIXPath.Replace("MainCuiFile","STDMainCuiFile");
            // When the path text has no "MainCuiFile" part, the replacement changes nothing. In
            // that case no second handler is registered, so the same element is not handled twice.
            if(!strNewCUIXPath.Equals(strOldCUIXPath))
            {
                m_STDCUIXPath=new XMLPath(strNewCUIXPath);
                // The standard CUIX element goes through the same handler as the main one, so both
                // files are merged the same way.
                AddElmLineHandler(m_STDCUIXPath, CUIXPathHandler);
            }

            // Application add-on and custom resource paths are bound to IgnorePathHandler, so
            // these values are not carried over by this handler set.
            AddElmLineHandler(m_AppPlusFilePath, IgnorePathHandler);
            // The current-workspace value has to be renamed so that it matches the workspace names
            // that AnalyWorkSpaceNode gives to migrated workspaces.
            AddElmLineHandler(m_WSCURRENT, WSCURRENTPathHandler);
            AddElmLineHandler(m_CustomResFilePath, IgnorePathHandler);
        }

        /// <summary>
        /// Handles a semicolon-separated list of tool palette folders. It backs up the current
        /// version's folders, then copies each old folder into a current-version folder. It
        /// converts the copied .ztc files, copies the palette images, and writes the new folder
        /// path to the registry.
        /// </summary>
        protected void ToolPalettePathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath) {
            // An empty element value means there are no palette folders, so nothing is backed up
            // or written.
            if (ctx == null || elm == null || string.IsNullOrEmpty(elm.Value)) return;
            // The user can turn off tool palette migration in the migration configuration. When it
            // is off, the method leaves the profile untouched.
            if (!ctx.MigrationConfig.HasFlag(FileType.ToolPalette)) return;

            ProgressSvc.Notify(string.Format(MigResourceUtil.GetString("MigratingFiles"), MigResourceUtil.GetString("MDLGToolpalette")));

            // Passing false for the last argument gives the configuration root used to build the
            // Support folder. The default palette folder is strSupportPath + "ToolPalette".
            string strConfig = ctx.ZwCadConfigFilesRoot(ctx.CurrentVersion, ctx.CurrentLanguage, false);
            string strSupportPath = strConfig + "\\Support\\";

            // Works on a copy of the shared extension list, so adding "*.ztc" for the backup does
            // not change the list used later for the image copy.
            List<string> sToolPaletteSearchExts1 = sToolPaletteSearchExts.ToList();
            sToolPaletteSearchExts1.Add("*.ztc");

            //备份文件夹处理
            string strToolpalettePath = ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage) + "\\Default\\Config";
            // Reads the current version's registry value named after this element, under the
            // profile's Default\Config key. Each entry in the semicolon-separated list is backed
            // up on its own.
            string[] sToolPaletteBackupPaths = MigrateFileUtility.GetAbsolutePathFromRegister(ctx, strToolpalettePath, elm.Name).Split(new char[] { ';' });
            // The backup goes through all subdirectories of each current folder and includes .ztc
            // files, before any folder below is deleted or overwritten.
            for (int i = 0; i < sToolPaletteBackupPaths.Length; i++)
                MigrateFileUtility.SimpleFileBackup(ctx, sToolPaletteBackupPaths[i], sToolPaletteSearchExts1.ToArray(), SearchOption.AllDirectories, null, true);

            //文件夹处理
            //文件夹组合并备份处理
            string[] sToolPalettePaths = MigrateFileUtility.GetMigrateFileFullPath(ctx, elm.Value, FromVersion).Split(new char[] { ';' });
            // Counter for the numbered migration folders. It starts at 1 and grows only when a
            // non-default folder is used, so two non-default source folders become
            // ToolPalette_Migrate_1 and ToolPalette_Migrate_2.
            int i1 = 1;
            for (int i = 0; i < sToolPalettePaths.Length; i++) {
                string strToolpaletteValue = sToolPalettePaths[i];
                // An empty entry, such as one produced by a trailing ';', ends processing of the
                // whole list, not just this entry.
                if (string.IsNullOrEmpty(strToolpaletteValue)) return;
                // Backslashes are trimmed from both ends, so later "\\Palettes\\Images" appends do
                // not produce doubled separators.
                strToolpaletteValue = strToolpaletteValue.Trim(new char[] { '\\' });

                //获取当前版本记录的工具选项板路径
                string strDirectoryToToolPalette = MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(ctx, strToolpaletteValue, FromVersion, CurrentVersion);
                // If no current-version folder can be mapped for this entry, the method returns
                // and the remaining entries are not processed.
                if (string.IsNullOrEmpty(strDirectoryToToolPalette)) return;

                bool bNeedChange = false;

                // Trimming lets the case-insensitive comparison below match the default folder
                // whether or not the path ends in a backslash.
                strDirectoryToToolPalette = strDirectoryToToolPalette.Trim(new char[] { '\\' });

                // Only the current version's default Support\ToolPalette folder is reused as it
                // is. Any other mapped folder is replaced by a numbered folder under Support; for
                // example, a config root of D:\Cfg gives D:\Cfg\Support\ToolPalette_Migrate_1.
                if (!strDirectoryToToolPalette.Equals(strSupportPath + "ToolPalette", StringComparison.CurrentCultureIgnoreCase)) {
                    strDirectoryToToolPalette = string.Format("{0}ToolPalette_Migrate_{1}", strSupportPath, i1);
                    try {
                        // A numbered folder left by an earlier run is deleted first, so its old
                        // palettes are not mixed with this migration. A failure is only reported,
                        // and the method goes on.
                        if (Directory.Exists(strDirectoryToToolPalette))
                            Directory.Delete(strDirectoryToToolPalette, true);
                    } catch (Exception ex) {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                    // bNeedChange tells the combine step that the target is a new numbered folder
                    // rather than the default one.
                    bNeedChange = true;
                    i1++;
                }
                MigrateFileUtility.CreateDirectory(strDirectoryToToolPalette);

                // Copies and combines the .ztc palette files from all subfolders into the target.
                // If combining fails, the method stops and no registry value is written for this
                // or later entries.
                if (!ToolPalettesCombineMigrateHandler(ctx, strToolpaletteValue, FileType.ToolPalette, "*.ztc", SearchOption.AllDirectories, strDirectoryToToolPalette, true, bNeedChange)) return;

                // Rewrites the copied .ztc files in the target folder for the current version.
                // This has to come after the combine step, which puts the files there.
                ToolPaletteProfilesUpgradeHandler.ConvertZtcFilesToCurrentVersion(ctx, strDirectoryToToolPalette);

                // Palette images sit in the Palettes\Images subfolder of the source. Only files in
                // that folder itself, not its subfolders, are copied; the destination path
                // returned is not used afterwards.
                string strToolPaletteImages = strToolpaletteValue + "\\Palettes\\Images"; //需要备份和覆盖
                string strToolPaletteImageDestPath = null;
                SimpleSearchPathCopyFileHandler(ctx, strToolPaletteImages, FileType.ToolPalette, sToolPaletteSearchExts, SearchOption.TopDirectoryOnly, out strToolPaletteImageDestPath, true);

                // The element now holds the target folder, and WriteRegistry below writes this
                // value.
                elm.Value = strDirectoryToToolPalette;

                //写注册表路径： d:\Support\Config\Palettes  d:\Support\Config\Palettes_1\Palettes
                try {
                    // Passing true for the last argument gives the configuration root for the
                    // Profile.xml location. That file is deleted before each registry write.
                    string strPathName = ctx.ZwCadConfigFilesRoot(ctx.CurrentVersion, ctx.CurrentLanguage, true) + "Support\\Profiles\\Default\\Profile.xml";
                    if (File.Exists(strPathName))
                        ZwWinBase.FileSystem.File.DeleteFile(strPathName);
                    // The first folder writes the registry value with false and each later folder
                    // with true, so the value is written once per folder in list order.
                    if (i == 0)
                        MigrateRegistryUtility.WriteRegistry(ctx, elm, ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), false);
                    else
                        MigrateRegistryUtility.WriteRegistry(ctx, elm, ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), true);
                } catch (Exception ex) {
                    ExceptionHandlerUtility.HandleSysException(ctx, ex);
                }
            }
        }
        /// <summary>
        /// Handles the main or standard CUIX element. It captures the old CUIX's trees and images,
        /// writes the element's registry value, merges into the destination path held in elm.Value,
        /// and then copies bigfont.ini next to the result.
        /// </summary>
        protected void CUIXPathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath) {
            // If CUIX migration is turned off, neither the registry nor the destination file is
            // touched.
            if (!ctx.MigrationConfig.HasFlag(FileType.CUIX)) return;
            ProgressSvc.Notify(string.Format(MigResourceUtil.GetString("MigratingFiles"), MigResourceUtil.GetString("MDLGCUIX")));
            // GetUnhandledFileName returns null for this element's file, and the method then
            // returns without loading or merging it. RecordFileHandled below marks the source file
            // once the merge is done.
            var strSrcCuiPath = GetUnhandledFileName(elm.Value);
            if (strSrcCuiPath == null) return;
            // The same Manager object is used for the source load here and the destination load in
            // CustomCUIXPathHandler, which is why the source is unloaded before that call.
            Manager cuiManager = Manager.GetManager();

            // A missing module version falls back to 0.0, so the source CUIX is loaded with a
            // defined product version.
            if (m_ModVersion == null) {
                m_ModVersion = new Version(0, 0);
            }
            cuiManager.ProductVersion = m_ModVersion;
            // If the source cannot be loaded, nothing is captured and no registry value or
            // destination file is written.
            ZcUd.FilerStatus zcFilerSts = cuiManager.loadCuix(strSrcCuiPath);
            if (zcFilerSts != ZcUd.FilerStatus.eOk)
                return;

            //记住其它菜单组对应的cuix文件的路径
            Dictionary<string, string> srcInfos = new Dictionary<string, string>();
            // Records partial CUIX files: every named menu-group database whose file differs from
            // the main database's file. CustomCUIXPathHandler later loads any of these groups that
            // the destination does not already have.
            var pMenuGroups = cuiManager.InternalNamedDatabaseSet.NamedDicts;
            // If the named-set dictionary or the main database is missing, srcInfos stays empty
            // and no partial files are added to the destination.
            if (pMenuGroups != null && cuiManager.MainDatabase != null) {
                foreach (var pMenuGroup in pMenuGroups) {
                    if (pMenuGroup.Value == null) {
                        continue;
                    } else if (pMenuGroup.Value.CuixFilePathName != cuiManager.MainDatabase.CuixFilePathName)
                        srcInfos[pMenuGroup.Key] = pMenuGroup.Value.CuixFilePathName;
                }
            }

            //记录合并cuix文件需要的树形结构
            m_srcCuiTreeNodeList.cui_RibbonRoot = cuiManager.MainDatabase.RibbonRoot;
            // Only tree roots are stored, not copies. This overload does not set cui_Header, which
            // only the workspace-and-header merge path reads.
            m_srcCuiTreeNodeList.cui_ToolboxRoot = cuiManager.MainDatabase.ToolboxRoot;
            m_srcCuiTreeNodeList.cui_ToolbarRoot = cuiManager.MainDatabase.ToolbarRoot;
            m_srcCuiTreeNodeList.cui_AcceleratorRoot = cuiManager.MainDatabase.AcceleratorRoot;
            m_srcCuiTreeNodeList.cui_QuickAccessToolbarRoot = cuiManager.MainDatabase.QuickAccessToolbarRoot;
            m_srcCuiTreeNodeList.cui_PopMenuRoot = cuiManager.MainDatabase.PopMenuRoot;
            m_srcCuiTreeNodeList.cui_ImageMenuRoot = cuiManager.MainDatabase.ImageMenuRoot;
            m_srcCuiTreeNodeList.cui_WorkspaceRoot = cuiManager.MainDatabase.WorkspaceRoot;
            m_srcCuiTreeNodeList.cui_MenuGroup = cuiManager.MainDatabase.MenuGroup;

            // Images are read from the source's temporary folder into memory before unloadAllCuix,
            // so they can later be saved into the destination's temporary folder.
            getSrcCUIXImage(cuiManager, "*.bmp");
            getSrcCUIXImage(cuiManager, "*.png");
            // Unloading the source frees the Manager for the destination load in
            // CustomCUIXPathHandler.
            cuiManager.unloadAllCuix();

            //复制文件
            SimpleWriteRegistryHandler(ctx, elm, xPath);
            // false selects AnalyWorkSpaceNode, which adds renamed copies of the old workspaces
            // instead of overwriting the destination's workspace root and header. elm.Value, as it
            // stands after SimpleWriteRegistryHandler, is the destination CUIX path.
            CustomCUIXPathHandler(srcInfos, ctx, elm.Value, false);

            //bigfont.ini
            RecordFileHandled(strSrcCuiPath);
            // bigfont.ini is looked for in the source CUIX folder and, if it exists, is copied
            // over any file of the same name in the destination folder. The folder is created
            // first if it does not exist.
            string sBigFontPath=Path.GetDirectoryName(strSrcCuiPath)+"\\bigfont.ini";
            string sDstCuiPath=Path.GetDirectoryName(elm.Value);
            string sDstBigFontPath=sDstCuiPath+"\\bigfont.ini";
            if (File.Exists(sBigFontPath))
            {
                if (!Directory.Exists(sDstCuiPath))
                {
                    Directory.CreateDirectory(sDstCuiPath);
                }
                File.Copy(sBigFontPath, sDstBigFontPath,true);
            }
        }

        /// <summary>
        /// An overload taking explicit source and destination paths, with a CUIX file name for the
        /// cached default. Unlike the element handler, it writes no registry value, also captures
        /// the header, and merges workspaces and header into the destination.
        /// </summary>
        public void CUIXPathHandler(ZwCadMigrateContext ctx, string sSrcCUIXPath, string sDestCUIXPath,string sCuixName="ZALDELIX.CUIX") {
            // If CUIX migration is turned off in the migration configuration, the call has no
            // effect.
            if (!ctx.MigrationConfig.HasFlag(FileType.CUIX)) return;
            // If GetUnhandledFileName returns null for the source path, the method returns without
            // loading or merging anything.
            var strSrcCuiPath = GetUnhandledFileName(sSrcCUIXPath);
            if (strSrcCuiPath == null) return;
            //展开源cuix
            Manager cuiManager = Manager.GetManager();
            // A missing module version falls back to 0.0 here as well, before the source is
            // loaded.
            if (m_ModVersion == null) {
                m_ModVersion = new Version(0, 0);
            }
            cuiManager.ProductVersion = m_ModVersion;
            ZcUd.FilerStatus zcFilerSts = cuiManager.loadCuix(strSrcCuiPath);
            if (zcFilerSts != ZcUd.FilerStatus.eOk)
                return;
            // Collects the same partial-file list as the element handler: groups whose CUIX file
            // is not the main one.
            Dictionary<string, string> srcInfos = new Dictionary<string, string>();
            var pMenuGroups = cuiManager.InternalNamedDatabaseSet.NamedDicts;
            if (pMenuGroups != null && cuiManager.MainDatabase != null) {
                foreach (KeyValuePair<string, ZcUd.Database> pMenuGroup in pMenuGroups) {
                    if (pMenuGroup.Value == null) {
                        continue;
                    } else if (pMenuGroup.Value.CuixFilePathName != cuiManager.MainDatabase.CuixFilePathName)
                        srcInfos[pMenuGroup.Key] = pMenuGroup.Value.CuixFilePathName;
                }
            }
            // The header is captured here because the true flag passed below leads to
            // AnalyWorkSpaceAndHeaderNode, which copies the header's common configuration.
            m_srcCuiTreeNodeList.cui_Header = cuiManager.MainDatabase.Header;
            m_srcCuiTreeNodeList.cui_RibbonRoot = cuiManager.MainDatabase.RibbonRoot;
            m_srcCuiTreeNodeList.cui_ToolboxRoot = cuiManager.MainDatabase.ToolboxRoot;
            m_srcCuiTreeNodeList.cui_ToolbarRoot = cuiManager.MainDatabase.ToolbarRoot;
            m_srcCuiTreeNodeList.cui_AcceleratorRoot = cuiManager.MainDatabase.AcceleratorRoot;
            m_srcCuiTreeNodeList.cui_QuickAccessToolbarRoot = cuiManager.MainDatabase.QuickAccessToolbarRoot;
            m_srcCuiTreeNodeList.cui_PopMenuRoot = cuiManager.MainDatabase.PopMenuRoot;
            m_srcCuiTreeNodeList.cui_ImageMenuRoot = cuiManager.MainDatabase.ImageMenuRoot;
            m_srcCuiTreeNodeList.cui_WorkspaceRoot = cuiManager.MainDatabase.WorkspaceRoot;
            m_srcCuiTreeNodeList.cui_MenuGroup = cuiManager.MainDatabase.MenuGroup;

            // bmp and png images are buffered before the source is unloaded, and
            // AnalyMenuGroupNode writes them into the destination later.
            getSrcCUIXImage(cuiManager, "*.bmp");
            getSrcCUIXImage(cuiManager, "*.png");
            // The source must be unloaded before CustomCUIXPathHandler loads the destination with
            // the same Manager.
            cuiManager.unloadAllCuix();

            //复制文件
            CustomCUIXPathHandler(srcInfos, ctx, sDestCUIXPath, true,sCuixName);
        }

        /// <summary>
        /// Builds the destination CUIX and merges the stored source trees into it. The product's
        /// cached CUIX named sCuixName is copied to destCUIXPath and loaded. The destination trees
        /// are captured, each tree kind is merged in a fixed order, missing partial CUIX groups are
        /// loaded, and the result is saved.
        /// </summary>
        protected void CustomCUIXPathHandler(Dictionary<string, string> srcInfos, ZwCadMigrateContext ctx, string destCUIXPath,bool bIsMargeWorkspace,string sCuixName= "ZALDELIX.CUIX") {
            // An empty notification is sent here; the element handler already sent its progress
            // text before calling in.
            if (ProgressSvc != null) {
                ProgressSvc.Notify("");
            }
            //每产品的CUIX文件名是固定的"ZALDELIX.CUIX"
            string destSrcCUIXPath = ctx.ZwCadProductUserDataCacheSupportPath(ctx.CurrentVersion, ctx.CurrentLanguage, true) + sCuixName;

            // Returns the same Manager used to load the source. The source must already be
            // unloaded.
            Manager cuiManager = Manager.GetManager();

            // The destination folder is created first, so the cached CUIX can be copied into it.
            string strDestDirectory = Path.GetDirectoryName(destCUIXPath);
            //create new directory
            if (!Directory.Exists(strDestDirectory)) {
                Directory.CreateDirectory(strDestDirectory);
            }
            // If no cached CUIX exists, the load below works on whatever file is already at
            // destCUIXPath. If there is no file at all, the load fails and no merge happens.
            if (File.Exists(destSrcCUIXPath)) {
                File.Copy(destSrcCUIXPath, destCUIXPath, true);
            }

            // The destination is loaded with the current module version, while the source was
            // loaded with m_ModVersion or 0.0.
            cuiManager.ProductVersion = ctx.Profiles.ModVersion;
            // m_CurVer is the version threshold for every ModifiedRev comparison in the merge. It
            // is set once, one major version below the module version; for example, module version
            // 25.x gives 24.0. It must be set before AnalyCuiTreeNode, because isIgnoreNode reads
            // its Major value.
            if (m_CurVer == null)
                m_CurVer = new Version(ctx.Profiles.ModVersion.Major - 1, 0);//CAD低版本

          
            // If the destination cannot be loaded, no merge or save happens and the method ends
            // quietly.
            ZcUd.FilerStatus zcFilerSts = cuiManager.loadCuix(destCUIXPath);
            if (zcFilerSts == ZcUd.FilerStatus.eOk) {
                try {
                    //记录合并cuix文件需要的树形结构
                    m_destCuiTreeNodeList.cui_Header = cuiManager.MainDatabase.Header;
                    // These roots point into the loaded destination database, so the merge methods
                    // below change that database directly before it is saved.
                    m_destCuiTreeNodeList.cui_RibbonRoot = cuiManager.MainDatabase.RibbonRoot;
                    m_destCuiTreeNodeList.cui_ToolboxRoot = cuiManager.MainDatabase.ToolboxRoot;
                    m_destCuiTreeNodeList.cui_ToolbarRoot = cuiManager.MainDatabase.ToolbarRoot;
                    m_destCuiTreeNodeList.cui_AcceleratorRoot = cuiManager.MainDatabase.AcceleratorRoot;
                    m_destCuiTreeNodeList.cui_QuickAccessToolbarRoot = cuiManager.MainDatabase.QuickAccessToolbarRoot;
                    m_destCuiTreeNodeList.cui_PopMenuRoot = cuiManager.MainDatabase.PopMenuRoot;
                    m_destCuiTreeNodeList.cui_ImageMenuRoot = cuiManager.MainDatabase.ImageMenuRoot;
                    m_destCuiTreeNodeList.cui_WorkspaceRoot = cuiManager.MainDatabase.WorkspaceRoot;
                    m_destCuiTreeNodeList.cui_MenuGroup = cuiManager.MainDatabase.MenuGroup;

                    // One CuiTreeNodeInfo object is reused for each root pair. This is safe
                    // because AnalyCuiTreeNode does not keep it after the call returns.
                    CuiTreeNodeInfo nodeInfo = new CuiTreeNodeInfo();
                    // Root nodes are passed with null parents. Inserting or removing needs a
                    // parent object, so at root level only DealChangeNode can act, and real
                    // changes happen among the children.
                    nodeInfo.srcNode = m_srcCuiTreeNodeList.cui_RibbonRoot;
                    nodeInfo.destNode = m_destCuiTreeNodeList.cui_RibbonRoot;
                    AnalyCuiTreeNode(nodeInfo, null, null);

                    nodeInfo.srcNode = m_srcCuiTreeNodeList.cui_ToolboxRoot;
                    nodeInfo.destNode = m_destCuiTreeNodeList.cui_ToolboxRoot;
                    AnalyCuiTreeNode(nodeInfo, null, null);

                    nodeInfo.srcNode = m_srcCuiTreeNodeList.cui_ToolbarRoot;
                    nodeInfo.destNode = m_destCuiTreeNodeList.cui_ToolbarRoot;
                    AnalyCuiTreeNode(nodeInfo, null, null);

                    nodeInfo.srcNode = m_srcCuiTreeNodeList.cui_AcceleratorRoot;
                    nodeInfo.destNode = m_destCuiTreeNodeList.cui_AcceleratorRoot;
                    AnalyCuiTreeNode(nodeInfo, null, null);

                    nodeInfo.srcNode = m_srcCuiTreeNodeList.cui_QuickAccessToolbarRoot;
                    nodeInfo.destNode = m_destCuiTreeNodeList.cui_QuickAccessToolbarRoot;
                    AnalyCuiTreeNode(nodeInfo, null, null);

                    nodeInfo.srcNode = m_srcCuiTreeNodeList.cui_PopMenuRoot;
                    nodeInfo.destNode = m_destCuiTreeNodeList.cui_PopMenuRoot;
                    // The srcNode and destNode set on nodeInfo are not read by AnalyPopMenuNode,
                    // which reads the pop-menu roots straight from the two lists.
                    AnalyPopMenuNode();

                    // Macros are merged after the trees, and the saved source images are written
                    // into the destination's temporary folder.
                    AnalyMenuGroupNode();

                    // true replaces the destination's workspace root and header common
                    // configuration with the source's. false adds renamed copies of the source
                    // workspaces.
                    if (bIsMargeWorkspace) {
                        AnalyWorkSpaceAndHeaderNode();
                    } else {
                        AnalyWorkSpaceNode();
                    }

                    // Set when at least one partial CUIX group is loaded, so the named database
                    // set is saved only when it has changed.
                    bool bNeedSave = false;
                    foreach (var item in srcInfos) {
                        // An entry is skipped only when both key and path are empty. An entry with
                        // just one of them empty is still checked.
                        if (String.IsNullOrEmpty(item.Key)
                            && String.IsNullOrEmpty(item.Value))
                            continue;
                        // Partial groups that the destination already has are left as they are.
                        // Only missing group names are loaded from the recorded source path.
                        if (!cuiManager.InternalNamedDatabaseSet.NamedDicts.ContainsKey(item.Key)) {
                            string loadPartialErrMsg = null;
                            Manager.LoadPartialErrCodeEnum loadPartialErrCode = Manager.LoadPartialErrCodeEnum.eCuixInvalidCuixFileFormat;
                            // Defaults to the source path. If a file with the same name exists
                            // next to the destination main CUIX, that copy is loaded instead.
                            string partialCUIXPath = item.Value;
                            //有时候存在的文件 可directory.files查询不到
                            if (File.Exists(partialCUIXPath)) {
                                // The file name is looked up again with DirectoryInfo.GetFiles,
                                // and the path that lookup returns is the one used; the source
                                // path is kept only if the lookup finds nothing.
                                string partialFileName = Path.GetFileName(partialCUIXPath);
                                DirectoryInfo directoryInfo = new DirectoryInfo(Path.GetDirectoryName(cuiManager.MainDatabase.CuixFilePathName));
                                FileInfo[] arrFile = directoryInfo.GetFiles(partialFileName);
                                if (arrFile != null && arrFile.Length > 0) {
                                    partialCUIXPath = arrFile[0].FullName;
                                }
                            }

                            // The error message and code returned are not checked. bNeedSave is
                            // set even if loading fails.
                            Manager.loadPartialCuixFile(cuiManager.InternalNamedDatabaseSet, partialCUIXPath, out loadPartialErrMsg, out loadPartialErrCode);
                            bNeedSave = true;
                        }
                    }

                    // The named database set is saved only after partial files were loaded, before
                    // the main file is saved under its menu group name.
                    if (bNeedSave)
                        cuiManager.InternalNamedDatabaseSet.saveToCuix();

                    // true is passed as the last argument, and the file is written back to
                    // destCUIXPath.
                    cuiManager.saveToCuix(destCUIXPath, cuiManager.MainDatabase.MenuGroupName, true);

                } catch (Exception ex) {
                    ExceptionHandlerUtility.HandleSysException(ctx, ex);
                } finally {
                    // Unloading in finally releases the destination even when a merge step throws,
                    // so the shared Manager is free for the next migration.
                    cuiManager.unloadAllCuix();
                }
            }

        }

        /// <summary>
        /// Orders two modification revisions by major version, then minor version. Null counts as
        /// greater than any value. For example, 24.1 against 24.3 returns -2, and 25.0 against 24.9
        /// returns 1.
        /// </summary>
        private int CompareVersion(ZcUd.ModifiedRev ver1, ZcUd.ModifiedRev ver2) {
            // Two nulls are equal. A null ver1 returns 1 and a null ver2 returns -1, so a missing
            // revision never compares as older.
            if (ver1 == null && ver2 == null)
                return 0;
            else if (ver1 == null)
                return 1;
            else if (ver2 == null)
                return -1;
            else {
                // Differences are plain int subtraction, so callers read only the sign.
                int iDif = ver1.MajorVersion - ver2.MajorVersion;
                if (iDif == 0)
                    return ver1.MinorVersion - ver2.MinorVersion;
                else
                    return iDif;
            }
        }

        /// <summary>
        /// Same ordering as the revision overload, with the second side given as a System.Version.
        /// This is how revisions are checked against m_CurVer; for example, revision 23.5 against
        /// 24.0 returns -1, which counts as not newer.
        /// </summary>
        private int CompareVersion(ZcUd.ModifiedRev ver1, Version ver2) {
            if (ver1 == null && ver2 == null)
                return 0;
            else if (ver1 == null)
                return 1;
            else if (ver2 == null)
                return -1;
            else {
                // Only Major and Minor of the Version are used; Build and Revision have no effect.
                int iDif = ver1.MajorVersion - ver2.Major;
                if (iDif == 0)
                    return ver1.MinorVersion - ver2.Minor;
                else
                    return iDif;
            }
        }

        /*******************
         * 比较内容需要修改的ID
         * 临时
         * id会与文字重全
         * ************/
        SortedSet<string> IgnoreIDs_2018 = new SortedSet<string>();

        /// <summary>
        /// Merges one pair of matching source and destination nodes, then recurses into their
        /// children. Children are matched by key: the UID, else the Name, or a non-empty Id for
        /// quick-access standard items. Depending on which side exists, the pair goes to
        /// DealNoSrcNode, DealNoDestNode or DealChangeNode. destNextNode is the destination sibling
        /// before which a source-only node is inserted, so source order is kept.
        /// </summary>
        private void AnalyCuiTreeNode(CuiTreeNodeInfo node, ZcUd.ICuiTreeNode srcParentCuiTreeNode, ZcUd.ICuiTreeNode destParentCuiTreeNode, bool bIsMargeWorkspace=false) {
            // Recursion stops when neither side exists.
            if (node.srcNode == null && node.destNode == null)
                return;

            ZcUd.CuiObject destObject = node.destNode as ZcUd.CuiObject;
            ZcUd.CuiObject srcPObject = srcParentCuiTreeNode as ZcUd.CuiObject;
            ZcUd.CuiObject destPObject = destParentCuiTreeNode as ZcUd.CuiObject;


            //ZDS出现，但源没有的处理
            if (node.srcNode == null && destObject != null) {
                // The node exists only in the destination: it may be removed, depending on its
                // revision and m_CurVer.
                DealNoSrcNode(srcPObject, destObject, destPObject);
            }

            //ZDS出现，源有的处理
            ZcUd.CuiObject cuiSrcObject = node.srcNode as ZcUd.CuiObject;
            // The node exists only in the source: it may be inserted into the destination parent
            // before destNextNode.
            if (node.destNode == null && cuiSrcObject != null) {
                DealNoDestNode(cuiSrcObject, destPObject, node.destNextNode as ZcUd.CuiObject, bIsMargeWorkspace);
            }

            //两边都有的处理
            if (destObject != null && cuiSrcObject != null) {
                // Both sides exist: the destination may take the source's content.
                DealChangeNode(cuiSrcObject, destObject);
            }

            // Only in workspace-merge mode, the command-line-window element is forced into the
            // destination whether or not the rules above applied.
            if(bIsMargeWorkspace && cuiSrcObject!=null)
            {
                DealSpecialNode(cuiSrcObject,destObject,destPObject,node.destNextNode as ZcUd.CuiObject);
            }

            //弹出菜单则不需要找对应的Id
            if (node.srcNode is ZcUd.ToolbarFlyout || node.destNode is ZcUd.ToolbarFlyout)
                return;

            //子结点处理
            Dictionary<string, CuiTreeNodeInfo> cuiInfos = new Dictionary<string, CuiTreeNodeInfo>();

            // Source children are indexed by key, with srcIndex keeping their position. If two
            // children share a key, the first one is kept.
            if (node.srcNode != null && node.srcNode.HasSubNode) {
                for (int i = 0; i < node.srcNode.SubNodeList.Count; i++) {
                    ZcUd.ICuiTreeNode cuiNode = node.srcNode.SubNodeList[i];
                    if (cuiNode != null && cuiNode is ZcUd.CuiObject) { //集合的子项为数组
                        CuiTreeNodeInfo nodeInfo = new CuiTreeNodeInfo();
                        nodeInfo.srcIndex = i;
                        nodeInfo.srcNode = cuiNode;
                        ZcUd.CuiObject cuiObject = cuiNode as ZcUd.CuiObject;
                        // The key falls back from UID to Name. Children with neither are skipped,
                        // so they are never inserted or compared.
                        String str = cuiObject.UID;
                        if (str == null)
                            str = cuiObject.Name;
                        // For quick-access standard items, a non-empty Id overrides the UID or
                        // Name as the key.
                        if (cuiObject is ZcUd.QuickAccessToolbarStandardItem) {
                            ZcUd.QuickAccessToolbarStandardItem standItem = cuiObject as ZcUd.QuickAccessToolbarStandardItem;
                            if (!string.IsNullOrEmpty(standItem?.Id)) {
                                str = standItem.Id;
                            }
                        }

                        if (str == null)
                            continue;
                        // Ignored IDs are filtered only on the source side, so those destination
                        // nodes go through DealNoSrcNode as destination-only nodes.
                        if (isIgnoreNode(str))
                            continue;

                        if (!cuiInfos.ContainsKey(str))
                            cuiInfos.Add(str, nodeInfo);
                    }
                }
            }

            // Destination children either fill destNode of the source entry with the same key or
            // become destination-only entries. Destination-only entries also record their
            // following sibling.
            if (node.destNode != null && node.destNode.HasSubNode) {
                for (int i = 0; i < node.destNode.SubNodeList.Count; i++) {
                    ZcUd.ICuiTreeNode cuiNode = node.destNode.SubNodeList[i];
                    if (cuiNode != null && cuiNode is ZcUd.CuiObject) { //集合的子项为数组
                        // The following sibling is taken even if it is not a CuiObject. The last
                        // child gets null.
                        int iNextIndex = i + 1;
                        ZcUd.ICuiTreeNode cuiNextNode = null;
                        if (iNextIndex < node.destNode.SubNodeList.Count) {
                            cuiNextNode = node.destNode.SubNodeList[iNextIndex];
                        }
                        ZcUd.CuiObject cuiObject = cuiNode as ZcUd.CuiObject;
                        String str = cuiObject.UID;
                        if (str == null)
                            str = cuiObject.Name;
                        if (cuiObject is ZcUd.QuickAccessToolbarStandardItem) {
                            ZcUd.QuickAccessToolbarStandardItem standItem = cuiObject as ZcUd.QuickAccessToolbarStandardItem;
                            if (!string.IsNullOrEmpty(standItem?.Id)) {
                                str = standItem.Id;
                            }
                        }
                        if (str == null)
                            continue;

                        if (cuiInfos.ContainsKey(str)) {
                            cuiInfos[str].destNode = cuiNode;
                        } else {
                            CuiTreeNodeInfo nodeInfo = new CuiTreeNodeInfo();
                            nodeInfo.destNextNode = cuiNextNode;
                            nodeInfo.destNode = cuiNode;
                            cuiInfos.Add(str, nodeInfo);
                        }
                    }
                }
            }

            // Source-only entries get an insertion anchor: the destination node of the matched
            // entry with the smallest srcIndex greater than their own. For example, source [A,B,C]
            // and destination [A,C] give B the anchor C, so B is inserted before C. If nothing
            // follows, the anchor stays null.
            foreach (CuiTreeNodeInfo nodeInfo in cuiInfos.Values) {
                if (nodeInfo.destNode == null) {
                    int iMinIndex = -1;
                    ZcUd.ICuiTreeNode nextNode = null;
                    foreach (CuiTreeNodeInfo item in cuiInfos.Values) {
                        if (item.destNode != null && item.srcIndex > nodeInfo.srcIndex) {
                            if (iMinIndex == -1 || item.srcIndex < iMinIndex) {
                                iMinIndex = item.srcIndex;
                                nextNode = item.destNode;
                            }
                        }
                    }
                    nodeInfo.destNextNode = nextNode;
                }

                // Recurses with the current pair as parents, passing the workspace-merge flag down
                // to every level.
                AnalyCuiTreeNode(nodeInfo, node.srcNode, node.destNode, bIsMargeWorkspace);
            }
        }

        /// <summary>
        /// Removes a node found only in the destination when its revision is not newer than
        /// m_CurVer. A node with no revision is kept, and so is a node with revision 24.1 when
        /// m_CurVer is 24.0. The two branches differ only in whether a source parent exists; both
        /// need a destination parent to remove from.
        /// </summary>
        protected void DealNoSrcNode(ZcUd.CuiObject srcPObject, ZcUd.CuiObject destObject, ZcUd.CuiObject destPObject) {
            if (srcPObject != null) { //ZDS存在 修改 删除 
                //修改的时候比较
                if (destObject.ModifiedRev != null && destPObject != null) {
                    //源中没有对应菜单,又为通过ZDS希望修改的，但也可能修改属性，这是修改后的版本比Version小，是有可能是通过Ribbon处理出的新项目
                    if (CompareVersion(destObject.ModifiedRev, m_CurVer) <= 0) {
                        // Marking the parent's revision after removal records that its child list
                        // has changed.
                        destPObject.removeCuiObject(destObject);
                        destPObject.ChangeModifiedRev(true);
                    }
                }
            } else {
                //通过ZDS添加的
                if (destObject.ModifiedRev != null) {
                    // Same threshold test as above. A removal needs a destination parent, and the
                    // test also runs when the source has no parent at this level.
                    if (CompareVersion(destObject.ModifiedRev, m_CurVer) <= 0 && destPObject != null) {
                        //需要确保ZDS项里的值都需要记到源Manifest里，不然要出错，有些零件在UI里无法修改，但两边的值是不相同的，这些可以看做办方不同的源
                        destPObject.removeCuiObject(destObject);
                        destPObject.ChangeModifiedRev(true);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a node found only in the source into the destination parent, before
        /// destNextObject. Unmodified source nodes are always inserted if the parent accepts them.
        /// Nodes whose revision has UserVersion 1 are inserted only if no direct child also has
        /// UserVersion 1.
        /// </summary>
        protected void DealNoDestNode(ZcUd.CuiObject cuiSrcObject, ZcUd.CuiObject destPObject, ZcUd.CuiObject destNextObject, bool bIsMargeWorkspace=false) {
            // isNoneModifiedRev is true for nodes whose revision matches a default ModifiedRev, or
            // that have no revision while their database's main version matches it.
            if (isNoneModifiedRev(cuiSrcObject)) {
                if (destPObject != null) {
                    if (destPObject.canInsertCuiObject(cuiSrcObject, true)) {
                        if (!bIsMargeWorkspace) {
                            // Outside workspace-merge mode, the node is moved into the destination
                            // database before insertion. In workspace-merge mode it keeps its own
                            // database.
                            cuiSrcObject.Database = destPObject.Database;
                        }
                        destPObject.insertCuiObject(destNextObject, cuiSrcObject, false, true, CuiMenuCmdOp.None);
                        cuiSrcObject.ChangeModifiedRev(true);
                        cuiSrcObject.ChangeSubNodesModifiedRev(true);
                        destPObject.ChangeModifiedRev(true);
                    }
                }
            } else {
                //ZDS存在 修改 删除  ModifiedRev1 含名字 2 为部分值 && cuiSrcObject.ModifiedRev.MajorVersion>=7
                if (cuiSrcObject.ModifiedRev != null) {
                    // Nodes with any other UserVersion, or with a null revision that is not
                    // default, are not inserted.
                    if (cuiSrcObject.ModifiedRev.UserVersion == 1) {
                        // A direct child with UserVersion 1 clears this flag. Only direct children
                        // are checked, not deeper levels.
                        bool bJustContent = true; //如果只是2的开关类及无名字的如CmdBtn需要处理
                        // Children are checked only when there are any. A childless node with
                        // UserVersion 1 keeps the flag and can be inserted.
                        if (cuiSrcObject.hasChildren()) {
                            foreach (ZcUd.CuiObject item in cuiSrcObject.Children)
                                if (item.ModifiedRev != null) {
                                    if (item.ModifiedRev.UserVersion == 1) {
                                        bJustContent = false;
                                        break;
                                    }
                                }
                        }

                        // Insertion also needs a destination parent that accepts the node, so at
                        // root level nothing is inserted.
                        if (bJustContent && destPObject != null) {
                            if (destPObject.canInsertCuiObject(cuiSrcObject, true)) {
                                if (!bIsMargeWorkspace) {
                                    cuiSrcObject.Database = destPObject.Database;
                                }
                                destPObject.insertCuiObject(destNextObject, cuiSrcObject, false, true, CuiMenuCmdOp.None);
                                cuiSrcObject.ChangeModifiedRev(true);
                                cuiSrcObject.ChangeSubNodesModifiedRev(true);
                                destPObject.ChangeModifiedRev(true);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Copies the source node's content into the matching destination node. This happens either
        /// when the source is unmodified, differs from the destination, and the destination
        /// revision is not newer than m_CurVer, or when the source revision has UserVersion 1.
        /// </summary>
        protected void DealChangeNode(ZcUd.CuiObject cuiSrcObject, ZcUd.CuiObject destObject) {
            // Stays false unless one of the two cases above applies, so in all other cases the
            // destination is left as it is.
            bool bNeedDeal = false;
            // A destination node without a revision is never overwritten.
            if (destObject.ModifiedRev != null) {
                if (isNoneModifiedRev(cuiSrcObject)) {
                    // compare is used so that nodes that are already identical do not get a new
                    // revision.
                    if (!cuiSrcObject.compare(destObject)) { //只处理不同的部分
                        // The destination is overwritten only if its revision is not newer than
                        // m_CurVer; for example, 24.0 against m_CurVer 24.0 returns 0 and counts
                        // as not newer.
                        if (CompareVersion(destObject.ModifiedRev, m_CurVer) <= 0) { //判断是新项目
                            bNeedDeal = true;
                        }
                    }
                } else if (cuiSrcObject.ModifiedRev != null) {
                    // A source revision with UserVersion 1 overwrites the destination whatever the
                    // destination revision is.
                    if (1 == cuiSrcObject.ModifiedRev.UserVersion) { //ZDS方式修改的内容
                        bNeedDeal = true;
                    }
                }

                // Content is copied only between nodes of the same runtime type, so a key match
                // between different element kinds changes nothing.
                if (bNeedDeal && destObject.GetType() == cuiSrcObject.GetType()) {
                    destObject.copyFrom(cuiSrcObject, false);
                    destObject.ChangeModifiedRev(true);
                }
            }
        }

        /// <summary>
        /// Returns true for a fixed set of IDs that are left out of the merge, but only when
        /// m_CurVer.Major is 18. The set is filled on first use and kept in the IgnoreIDs_2018
        /// field. m_CurVer must already be set, or reading Major fails.
        /// </summary>
        protected bool isIgnoreNode(string id) {
            // For any other major version no ID is ignored, and the set is never filled.
            if (m_CurVer.Major == 18) {
                // The set is filled only while empty, so the four IDs are added once per handler
                // instance.
                if (IgnoreIDs_2018.Count == 0) {
                    IgnoreIDs_2018.Add("ID_RBPS_1B9CB");
                    IgnoreIDs_2018.Add("ID_RBTN_6213C");
                    IgnoreIDs_2018.Add("ID_RBPSREF_59325");
                    IgnoreIDs_2018.Add("ID_ET_Scalelistedit");
                }
                if (IgnoreIDs_2018.Contains(id))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Loads every file in the source CUIX temporary folder that matches the pattern into
        /// memory as an Image. Each is keyed by file name in the source menu-group image
        /// collection, which AnalyMenuGroupNode later writes into the destination's temporary
        /// folder.
        /// </summary>
        protected void getSrcCUIXImage(Manager srcCuiManager, string searchPattern) {
            // If the temporary folder does not exist, no images are collected and the merge goes
            // on without them.
            string sSrcTempDirectory = srcCuiManager.MainDatabase.CuixTempPath + "\\";
            if (Directory.Exists(sSrcTempDirectory)) {
                try {
                    string[] bitMapFiles = Directory.GetFiles(sSrcTempDirectory, searchPattern);
                    for (int i = 0; i < bitMapFiles.Count(); i++) {
                        try {
                            // The file is read into a byte array and closed before decoding, so
                            // the Image depends only on the MemoryStream and not on the temporary
                            // file.
                            FileStream fs = new FileStream(bitMapFiles[i], FileMode.Open, FileAccess.Read);
                            int count = (int)fs.Length;
                            var srcBuf = new byte[count];
                            fs.Read(srcBuf, 0, count);
                            fs.Close();
                            // Files that cannot be read or decoded are skipped by the inner catch,
                            // and the next file is still processed.
                            System.Drawing.Image img = System.Drawing.Image.FromStream(new MemoryStream(srcBuf));
                            // The key is the bare file name, and AnalyMenuGroupNode saves the
                            // image under that name in the destination temporary folder.
                            m_srcCuiTreeNodeList.cui_MenuGroup_image.Add(Path.GetFileName(bitMapFiles[i]), img);
                        } catch {
                        }
                    }
                } catch {
                }
            }
        }

        /// <summary>
        /// Returns true when the object counts as unchanged. That is, its revision equals a default
        /// ModifiedRev, or it has no revision and its database's main version equals that default.
        /// </summary>
        private bool isNoneModifiedRev(CuiObject obj) {
            // With no revision on the object, the database's main version is used in its place.
            if (obj.ModifiedRev == null) {
                // If MainVersion is null, the comparison returns -1 and the object does not count
                // as unchanged.
                if (CompareVersion(new ZcUd.ModifiedRev(null), obj.Database.MainVersion) == 0) {
                    return true;
                }
            } else {
                // Two revisions are equal only when both major and minor versions match.
                if (CompareVersion(obj.ModifiedRev, new ZcUd.ModifiedRev(null)) == 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断是否是命令行节点
        /// </summary>
        /// <param name="obj">节点</param>
        /// <returns></returns>
        private bool IsCommandLineNode(CuiObject obj) {
            // Only workspace elements with a class name can match. Other objects, or an empty
            // class name, return false.
            ZcUd.WSESW wsElement = obj as ZcUd.WSESW;
            if (wsElement == null || string.IsNullOrEmpty(wsElement.ClassName)) {
                return false;
            }
            // 判断是否为命令行窗口节点，如果ClassName包含{D5CF410D-3E11-4D0C-AE69-A75C9B788C47},则表示为命令行窗口节点。
            return wsElement.ClassName.Contains("D5CF410D-3E11-4D0C-AE69-A75C9B788C47");
        }
        /// <summary>
        /// 处理特殊节点
        /// </summary>
        /// <param name="cuiSrcObject">当前CUI节点</param>
        /// <param name="destObject">目标CUI节点</param>
        /// <param name="destPObject">当前CUI节点的父节点</param>
        /// <param name="destNextObject"> 当前CUI节点的下一个节点</param>
        private void DealSpecialNode(ZcUd.CuiObject cuiSrcObject, ZcUd.CuiObject destObject, ZcUd.CuiObject destPObject, ZcUd.CuiObject destNextObject) {
            // Nodes that are not the command-line-window element are left to the general rules in
            // AnalyCuiTreeNode.
            if (!IsCommandLineNode(cuiSrcObject)) { // 如果是特殊节点加入到工作空间中去
                return;
            }
            // If the destination has no matching node, it is inserted into the destination parent
            // before destNextObject, with no revision test. It keeps its own database, because
            // this only runs in workspace-merge mode.
            if (destObject == null) { // 如果前置节点不存在说明是中版，直接添加
                if (destPObject != null && destPObject.canInsertCuiObject(cuiSrcObject, true)) {
                    destPObject.insertCuiObject(destNextObject, cuiSrcObject, false, true, CuiMenuCmdOp.None);
                    cuiSrcObject.ChangeModifiedRev(true);
                    cuiSrcObject.ChangeSubNodesModifiedRev(true);
                    destPObject.ChangeModifiedRev(true);
                }
            } else {
                // If the node exists on both sides, the source content replaces the destination's,
                // with the same type check as DealChangeNode.
                if (destObject.GetType() == cuiSrcObject.GetType()) {
                    destObject.copyFrom(cuiSrcObject, false);
                    destObject.ChangeModifiedRev(true);
                }
            }
        }

        /// <summary>
        /// Merges macro groups. Source images are written into the destination first. Macro groups
        /// missing in the destination are added whole. In groups present on both sides, each
        /// qualifying macro either updates a destination macro with the same UID and MacroName UID,
        /// or is appended as a new macro.
        /// </summary>
        private void AnalyMenuGroupNode() {
            // Both menu groups must exist. Otherwise no images are written and no macros are
            // merged.
            if (m_srcCuiTreeNodeList.cui_MenuGroup != null && m_destCuiTreeNodeList.cui_MenuGroup != null) {
                //先保存当前的CUIX文件中需要带入的图片
                foreach (KeyValuePair<string, System.Drawing.Image> pair in m_srcCuiTreeNodeList.cui_MenuGroup_image) {
                    // Images are saved into the destination's temporary CUIX folder under their
                    // original file names, so macros that reference them find them when the file
                    // is saved.
                    pair.Value.Save(m_destCuiTreeNodeList.cui_MenuGroup.Database.CuixTempPath + "\\" + pair.Key);
                }
                // Destination macro groups are indexed by name. A null group is skipped.
                Dictionary<string, MacroGroup> destMenuGroups = new Dictionary<string, MacroGroup>();
                foreach (ZcUd.MacroGroup group in m_destCuiTreeNodeList.cui_MenuGroup.MacroGroups) {
                    if (group != null)
                        destMenuGroups.Add(group.MacroGroupName, group);
                }

                foreach (ZcUd.MacroGroup srcGroup in m_srcCuiTreeNodeList.cui_MenuGroup.MacroGroups) {
                    if (srcGroup == null || srcGroup.MacroGroupName == null) {
                        continue;
                    } else if (destMenuGroups.ContainsKey(srcGroup.MacroGroupName)) {
                        // LIST 含有节点UID 可对应上及cmd文本一样，但UID不同的情况
                        SortedList<string, List<ZcUd.MenuMacro>> menuMacros = new SortedList<string, List<ZcUd.MenuMacro>>();
                        // Destination macros are grouped by UID into lists, because several macros
                        // can share a UID. Macros with a null UID are left out and can never be
                        // matched.
                        foreach (ZcUd.MenuMacro macro in destMenuGroups[srcGroup.MacroGroupName].MenuMacros) {
                            if (macro != null && macro.UID != null) {
                                if (menuMacros.ContainsKey(macro.UID)) {
                                    menuMacros[macro.UID].Add(macro);
                                } else {
                                    List<ZcUd.MenuMacro> macroListNew = new List<ZcUd.MenuMacro>();
                                    macroListNew.Add(macro);
                                    menuMacros.Add(macro.UID, macroListNew);
                                }
                            }
                        }

                        // Source macros are matched by UID first, then by their MacroName UID
                        // within that UID's list.
                        foreach (ZcUd.MenuMacro macro in srcGroup.MenuMacros) {
                            // A macro entry with no Macro content has nothing to copy and is
                            // skipped.
                            if (macro == null || macro.Macro == null) {
                                continue;
                            } else if (macro.Macro.ModifiedRev != null && macro.Macro.ModifiedRev.UserVersion == 1
                                || isNoneModifiedRev(macro.Macro) && !isIgnoreNode(macro.UID)) {
                                // A macro qualifies when its revision has UserVersion 1, or when
                                // it is unchanged and its UID is not ignored. Because && binds
                                // tighter than ||, the ignore test applies only to the unchanged
                                // case.
                                if (menuMacros.ContainsKey(macro.UID)) { //需要对比
                                    List<ZcUd.MenuMacro> listDestMenuMacros = menuMacros[macro.UID];
                                    // Scans the destination macros with the same UID and stops at
                                    // the first one that is equal or gets updated. If none matches
                                    // by MacroName UID, nothing is added for this macro.
                                    for (int i = 0; i < listDestMenuMacros.Count; i++) {
                                        if (listDestMenuMacros[i].Macro.MacroName.UID == macro.Macro.MacroName.UID) {
                                            // An unchanged source macro that equals the
                                            // destination macro leaves it untouched.
                                            if (isNoneModifiedRev(macro.Macro) && macro.Macro.compare(listDestMenuMacros[i].Macro)) {
                                                break;
                                            } else {
                                                // A destination macro newer than m_CurVer is kept,
                                                // and the scan goes on to the next macro with the
                                                // same UID.
                                                if (CompareVersion(listDestMenuMacros[i].Macro.ModifiedRev, m_CurVer) <= 0) { //暂时除掉2018版本的临时处理
                                                    listDestMenuMacros[i].Macro.copyFrom(macro.Macro, false);
                                                    listDestMenuMacros[i].Macro.ChangeModifiedRev(true);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                } else {//新
                                    // A macro whose UID is missing in the destination is copied
                                    // into a new macro created in the destination database, marked
                                    // as modified, and appended to the destination menu group.
                                    ZcUd.MenuMacro newMacro = new ZcUd.MenuMacro(m_destCuiTreeNodeList.cui_MenuGroup.Database, null);
                                    newMacro.copyFrom(macro, true);
                                    newMacro.ChangeModifiedRev(true);
                                    newMacro.ChangeSubNodesModifiedRev(true);
                                    m_destCuiTreeNodeList.cui_MenuGroup.AddSubElement(newMacro, -1);
                                }
                            }
                        }
                    } else {
                        // A macro group missing in the destination is added whole, with its
                        // revision and all its children marked as modified.
                        srcGroup.ChangeModifiedRev(true);
                        srcGroup.ChangeSubNodesModifiedRev(true);
                        m_destCuiTreeNodeList.cui_MenuGroup.AddSubElement(srcGroup, -1);
                    }
                }
            }
        }

        /// <summary>
        /// Merges the top-level pop menus. It builds the same key-to-pair map as AnalyCuiTreeNode,
        /// but reads destination siblings from the PopMenus container. It then runs
        /// AnalyCuiTreeNode on each pair, with the two pop-menu roots as parents, so that
        /// insertions and removals have a parent to act on.
        /// </summary>
        private void AnalyPopMenuNode() {
            // Source pop menus are added with Add, keyed by UID or else Name.
            Dictionary<string, CuiTreeNodeInfo> srcPopMenuInfo = new Dictionary<string, CuiTreeNodeInfo>();
            if (m_srcCuiTreeNodeList.cui_PopMenuRoot != null && m_srcCuiTreeNodeList.cui_PopMenuRoot.PopMenus != null) {
                // srcIndex counts only CuiObject entries. Entries with a null key are skipped by
                // continue, but index has already been increased for them.
                int index = 0;
                // Only entries that are CuiObjects get a map entry and an index.
                foreach (ZcUd.ICuiTreeNode obj in m_srcCuiTreeNodeList.cui_PopMenuRoot.PopMenus) {
                    if (obj != null && obj is ZcUd.CuiObject) {
                        CuiTreeNodeInfo nodeInfo = new CuiTreeNodeInfo();
                        nodeInfo.srcIndex = index++;
                        nodeInfo.srcNode = obj;
                        ZcUd.CuiObject cuiObject = obj as ZcUd.CuiObject;
                        String str = cuiObject.UID;
                        if (str == null)
                            str = cuiObject.Name;
                        if (str == null) {
                            continue;
                        }

                        // The source entry is stored under its key, and destination entries with
                        // the same key fill its destNode.
                        srcPopMenuInfo.Add(str, nodeInfo);
                    }
                }
            }

            // Destination pop menus are read in container order, so each entry's following sibling
            // can be recorded.
            if (m_destCuiTreeNodeList.cui_PopMenuRoot != null && m_destCuiTreeNodeList.cui_PopMenuRoot.PopMenus != null) {
                // The PopMenus collection is read as a CuiObjectContainer to loop over the
                // destination's pop menus.
                ZcUd.CuiObjectContainer destPopMenus = m_destCuiTreeNodeList.cui_PopMenuRoot.PopMenus as ZcUd.CuiObjectContainer;
                // Remembers the last keyed entry, so the next destination object becomes its
                // destNextNode.
                CuiTreeNodeInfo preNodeInfo = null;
                foreach (ZcUd.ICuiTreeNode obj in destPopMenus) {
                    if (obj != null && obj is ZcUd.CuiObject) {
                        // The following sibling is assigned before the key check, so an entry can
                        // get an unkeyed object as its next node.
                        if (preNodeInfo != null)
                            preNodeInfo.destNextNode = obj;
                        ZcUd.CuiObject cuiObject = obj as ZcUd.CuiObject;
                        String str = cuiObject.UID;
                        if (str == null)
                            str = cuiObject.Name;
                        if (str == null) {
                            continue;
                        }
                        // A destination pop menu fills the source entry with the same key, or
                        // otherwise becomes a destination-only entry.
                        if (srcPopMenuInfo.ContainsKey(str)) {
                            srcPopMenuInfo[str].destNode = obj;

                        } else {
                            CuiTreeNodeInfo nodeInfo = new CuiTreeNodeInfo();
                            nodeInfo.destNode = obj;
                            srcPopMenuInfo.Add(str, nodeInfo);
                        }
                        // Only keyed entries become the previous entry, because unkeyed ones
                        // return through continue before this line.
                        preNodeInfo = srcPopMenuInfo[str];
                    }
                }
            }

            // Source-only pop menus get an insertion anchor: the destination node of the matched
            // entry with the smallest greater srcIndex. For example, source [P,Q,R] and
            // destination [P,R] give Q the anchor R.
            foreach (CuiTreeNodeInfo nodeInfo in srcPopMenuInfo.Values) {
                if (nodeInfo.destNode == null) {
                    int iMinIndex = -1;
                    ZcUd.ICuiTreeNode nextNode = null;
                    foreach (CuiTreeNodeInfo item in srcPopMenuInfo.Values) {
                        if (item.destNode != null && item.srcIndex > nodeInfo.srcIndex) {
                            if (iMinIndex == -1 || item.srcIndex < iMinIndex) {
                                iMinIndex = item.srcIndex;
                                nextNode = item.destNode;
                            }
                        }
                    }
                    nodeInfo.destNextNode = nextNode;
                }


                // Workspace merging is off here, so inserted pop menus are moved into the
                // destination database.
                AnalyCuiTreeNode(nodeInfo, m_srcCuiTreeNodeList.cui_PopMenuRoot, m_destCuiTreeNodeList.cui_PopMenuRoot, false);
            }
        }

        /// <summary>
        /// Adds renamed copies of every named source workspace and its configuration to the
        /// destination. The names get the localized "MigratedFrom" text and the source version
        /// appended, so they do not clash with existing workspaces.
        /// </summary>
        private void AnalyWorkSpaceNode() {
            // All four roots and collections must exist, or no workspace is migrated.
            if (m_srcCuiTreeNodeList.cui_WorkspaceRoot != null && m_srcCuiTreeNodeList.cui_WorkspaceRoot.Workspaces != null
                && m_destCuiTreeNodeList.cui_WorkspaceRoot != null && m_destCuiTreeNodeList.cui_WorkspaceRoot.Workspaces != null) {
                //Migrate   workspace节点名 需要带入工作空间 原始老版本的内容，但目前信息都不用于处理
                for (int i = 0; i < m_srcCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList.Count; i++) {
                    // Only WorkspaceConfig entries with a name are migrated. Other entries are
                    // skipped.
                    ZcUd.WorkspaceConfig workspaceConfig = m_srcCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList[i] as ZcUd.WorkspaceConfig;
                    if (workspaceConfig == null || workspaceConfig.WorkspaceName == null) {
                        continue;
                    } else {
                        // The original name is kept for building the migrated name, before the
                        // copy is renamed below.
                        string strWorkSpaceConfig = workspaceConfig.WorkspaceName.Value;

                        //config复制一份
                        ZcUd.WorkspaceConfig newConfig = new ZcUd.WorkspaceConfig(m_destCuiTreeNodeList.cui_WorkspaceRoot.Database);
                        // The configuration is copied into a new object in the destination
                        // database, so the source tree is not changed.
                        newConfig.copyFrom(workspaceConfig, true);

                        //2018的我的工作空间值为true的暂不考虑,只允许一个我的工作空间
                        if (newConfig.myWorkspace) {
                            // If the copied configuration is marked as the user's own workspace,
                            // that flag is cleared on every destination configuration, and each
                            // change is recorded in its revision. Only the newly copied
                            // configuration then keeps the flag.
                            ZcUd.WorkspaceConfig newLast = null;
                            // Goes through the whole destination workspace list and skips entries
                            // that are not configurations.
                            for (int j = 0; j < m_destCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList.Count; j++) {
                                newLast = m_destCuiTreeNodeList.cui_WorkspaceRoot.SubNodeList[j] as WorkspaceConfig;
                                if (newLast == null)
                                    continue;
                                // Only configurations that currently have the flag are changed and
                                // marked, so the others keep their revisions.
                                if (newLast.myWorkspace) {
                                    newLast.myWorkspace = false;
                                    newLast.ChangeModifiedRev(true);
                                }
                            }
                        }

                        //复制workspace项
                        ZcUd.Workspace destWorkSpace = workspaceConfig.Database.GetWorkspace(newConfig.WorkspaceName.AbcText);
                        // The workspace is looked up by name in the source configuration's
                        // database. If it is not found, neither the workspace nor its
                        // configuration is added.
                        if (destWorkSpace != null) {
                            //处理
                            ZcUd.Workspace newWorkSpace = new Workspace(m_destCuiTreeNodeList.cui_WorkspaceRoot.Database);
                            // The workspace content is copied into a new workspace in the
                            // destination database, so it can be renamed without changing the
                            // source.
                            newWorkSpace.copyFrom(destWorkSpace, true);

                            //更新
                            string strName = getWorkSpaceMigrateName(strWorkSpaceConfig);
                            // Both the workspace and its configuration get the same migrated name,
                            // so they keep referring to each other. WSCURRENTPathHandler renames
                            // the current-workspace value in the same way.
                            newWorkSpace.WorkspaceName.AbcText = strName;
                            newConfig.WorkspaceName.AbcText = strName;

                            //修改之处 导入至当前版本后新建二级内容，没有修改过的内容为空 不应当复制
                            newWorkSpace.ChangeModifiedRev(true);
                            // The new workspace and all its children are marked as modified, so
                            // they are written when the destination is saved.
                            newWorkSpace.ChangeSubNodesModifiedRev(true);
                            // The workspace goes into the root of the configuration's database,
                            // which is the destination database.
                            newConfig.Database.WorkspaceRoot.AddSubElement(newWorkSpace, -1);

                            //结尾
                            newConfig.ChangeModifiedRev(true);
                            // The configuration is marked as modified in the same way.
                            newConfig.ChangeSubNodesModifiedRev(true);
                            // The configuration is added to the destination's configuration root
                            // after its workspace, so the name it refers to already exists.
                            m_destCuiTreeNodeList.cui_WorkspaceRoot.WorkspaceConfigRoot.AddSubElement(newConfig, -1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used only by the explicit-path CUIX overload. It first runs AnalyCuiTreeNode over the
        /// two workspace roots in workspace-merge mode, with destination and source in swapped
        /// roles. It then overwrites the destination workspace root and the header's common
        /// configuration with the source's.
        /// </summary>
        private void AnalyWorkSpaceAndHeaderNode()//工作空间设置树差异比较暂时不处理，只做整体覆盖
        {
            // The destination root is passed as srcNode and the source root as destNode.
            CuiTreeNodeInfo nodeInfo = new CuiTreeNodeInfo();
            nodeInfo.srcNode = m_destCuiTreeNodeList.cui_WorkspaceRoot;
            nodeInfo.destNode = m_srcCuiTreeNodeList.cui_WorkspaceRoot;
            AnalyCuiTreeNode(nodeInfo, null, null, true);
            // The whole source workspace root is copied into the destination root after the tree
            // walk.
            m_destCuiTreeNodeList.cui_WorkspaceRoot.copyFrom(m_srcCuiTreeNodeList.cui_WorkspaceRoot, true);
            // This needs cui_Header on both sides, which only the explicit-path overload and
            // CustomCUIXPathHandler set.
            m_destCuiTreeNodeList.cui_Header.Header.CommonConfiguration.copyFrom(m_srcCuiTreeNodeList.cui_Header.Header.CommonConfiguration, true);
            // A file version is copied from the source only when the destination header has none.
            // An existing destination file version is kept.
            if (m_destCuiTreeNodeList.cui_Header.FileVersion == null) {
                m_destCuiTreeNodeList.cui_Header.FileVersion = new FileVersion(m_destCuiTreeNodeList.cui_Header.Database);
                m_destCuiTreeNodeList.cui_Header.FileVersion.copyFrom(m_srcCuiTreeNodeList.cui_Header.FileVersion, true);
            }
        }

        /// <summary>
        /// Renames the current-workspace profile value in the same way AnalyWorkSpaceNode renames
        /// migrated workspaces, so the current version starts in the migrated copy. It then writes
        /// the new value to the current profile's registry key.
        /// </summary>
        private void WSCURRENTPathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath) {
            // An empty value means there is nothing to rename.
            if (ctx == null || elm == null || string.IsNullOrEmpty(elm.Value)) return;
            if (!ctx.MigrationConfig.HasFlag(FileType.CUIX)) return;
            // For example, "Drafting" becomes "Drafting" plus the localized "MigratedFrom" text
            // plus the source version string.
            var newName = getWorkSpaceMigrateName(elm.Value);
            if (newName != null) {
                elm.Value = newName;
                MigrateRegistryUtility.WriteRegistry(ctx, elm, ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), false);
            }
        }

        /// <summary>
        /// Builds a migrated workspace name: the original name, the localized "MigratedFrom"
        /// resource, and FromVersion.value(). A null name returns null, and the caller then writes
        /// nothing.
        /// </summary>
        private string getWorkSpaceMigrateName(string strName) {
            // Only a null name returns null. An empty name still gets the suffix.
            if (strName != null) {
                return strName + MigResourceUtil.GetString("MigratedFrom") + FromVersion.value();
            } else
                return null;
        }
    }
}
