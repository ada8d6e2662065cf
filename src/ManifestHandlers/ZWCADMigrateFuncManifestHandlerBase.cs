/*
 * Gives migration manifest handlers a shared set of XML paths. Each path locates one per-version
 * setting in the target version's migrate file, such as the menu file, search paths, plot and
 * print style folders or dialog layouts, and the class also records the version being migrated to.
 * Construction hands a ProfileXMLPathComparer, the progress service and the two item handlers to
 * the base class, then loads the migrate file for the handled version and resolves most paths from
 * it by key. These paths, the loaded document and both versions are static, so every derived
 * handler shares them and each new instance overwrites what the previous one set. Fixed lists of
 * file extensions for searches are kept beside them.
 */
using System;
using ZwXML;
using ZwBase;
using System.Xml;
using System.Windows;
using ZcUd;
using System.Windows.Media.TextFormatting;

namespace WelroVex.ManifestHandlers
{
    /// <summary>
    /// Abstract, so only derived handlers are created; it declares no abstract members of its own
    /// here, only the shared state and the constructor that fills it.
    /// </summary>
    public abstract class ZWCADMigrateFuncManifestHandlerBase :ZALDELIXMigrateManifestHandlerBase
    {
        /// <summary>
        /// 系统变量当前版本所注册的系统文件名，若无法取得，则按照强制赋值！
        /// 第二目标：设置系统变量的版本。
        /// </summary>
        protected void SetMoudleRegisteName(ZwCadVer handleVer, ZwCadMigrateContext ctx)
        {
            // Loads the migrate document first because every AcquireTargetVerModuleRegPath call
            // below reads targetMigrateFile; since the document is static, handlers built earlier
            // now also see this version's file.
            targetMigrateFile = WelroVexXML.MigrateXMLReader(handleVer, ctx);

            // Each key names one entry in the migrate document; the returned XMLPath replaces the
            // empty XMLPath the static field started with, and also anything an earlier handler
            // stored there.
            m_MenuFilePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "MenuFile");
            m_LogFilePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "LogFile");
            m_AutoSavePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "AutoSave");
            m_XrefPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "Xref");
            m_DCTCUSTPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "DCTCUST");
            m_ZwCADLogFilePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "ZwCADLogFile");
            m_ColorBookPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "ColorBook");
            m_PlotConfigPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "PlotConfig");
            m_PMPPath = WelroVexXML.AcquireTargetVerModuleRegPath(targetMigrateFile, "PMP");
            m_PlotLogPath = WelroVexXML.AcquireTargetVerModuleRegPath(targetMigrateFile, "PlotLog");
            m_PrintStylePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "PrintStyle");
            m_PlotToFilePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "PlotToFile");
            m_ProfileStoragePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "ProfileStorage");
            m_RegisteredToolsPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "RegisteredTools");
            m_TemplatePath = WelroVexXML.AcquireTargetVerModuleRegPath(targetMigrateFile, "Template");
            m_ToolPalettePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "ToolPalette");
            m_SearchPathPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "SearchPath");
            m_MenuLoadPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "MenuLoad");
            m_FontMapPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "FontMap");
            m_StartupPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "Startup");
            m_PlogStampPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "PlogStamp");
            m_CUIXPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "CUIX");
            // Unlike its neighbours this path is not looked up in the migrate file; it is always
            // the fixed relative path CommonSettings\CustomResFile, whatever version is handled.
            m_CustomResFilePath = new XMLPath("CommonSettings\\CustomResFile");
            m_HelpPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "Help");
            m_ApploadHistoryPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "ApploadHistory");
            m_PlotSpoolerPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "PlotSpooler");
            m_TempPrefixPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "TempPrefix");
            m_AppLoadMainDlgPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "AppLoadMainDlg");
            m_MlnStyleInitPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "MlnStyleInit");
            m_DwgFileDlgInitPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "DwgFileDlgInit");
            m_SelectFileInitPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "SelectFileInit");
            m_LoadFileDlgInitPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "LoadFileDlgInit");
            m_RibbonUIFilePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "RibbonUIFile");
            m_ImageCacheSearchPath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "ImageCacheSearch");
            m_ImageCachePath = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "ImageCache");
            m_AppPlusFilePath= WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "AppPlusFile");
            m_WSCURRENT = WelroVexXML.AcquireTargetVerModuleRegPath(
                targetMigrateFile, "WSCURRENT");

            // The version recorded in the migrate file is read after the paths; m_ModVersion keeps
            // it exactly as read, possibly null, while m_CurVer may receive a fallback below.
            m_ModVersion = WelroVexXML.AcquireVersion(targetMigrateFile);
            m_CurVer = m_ModVersion;
            // Fallback only when the file gives no version, matched on the exact string from
            // handleVer.value(): ZALDELIX_2018 gives 18.0 and ZALDELIX_2019 gives 19.0, and any
            // other value leaves m_CurVer null. For example, handleVer ZALDELIX_2019 with no
            // version in the file ends with m_CurVer = 19.0 while m_ModVersion stays null.
            if (m_CurVer == null)
            {
                if(handleVer.value() == "ZALDELIX_2018")
                {
                    m_CurVer = new Version("18.0");
                }
                else if (handleVer.value() == "ZALDELIX_2019")
                {
                    m_CurVer = new Version("19.0");
                }
            }
        }
        /// <summary>
        /// Version this handler was built for; it holds Unkown only until the constructor assigns
        /// it, and unlike the paths it belongs to each instance.
        /// </summary>
        ZwCadVer m_handleVer = ZwCadVer.Unkown;
        /// <summary>
        /// Context given at construction, kept per instance for derived handlers; the same context
        /// also selects the migrate file in SetMoudleRegisteName.
        /// </summary>
        protected ZwCadMigrateContext m_migctx = null;

        #region 构造函数
        /// <summary>
        /// The base constructor runs first with a ProfileXMLPathComparer, the progress service and
        /// the begin and line handlers. Only then are version and context stored and the shared
        /// paths rebuilt, so a derived constructor body already sees the static fields for this
        /// version.
        /// </summary>
        public ZWCADMigrateFuncManifestHandlerBase(ZwCadVer handleVer, ZwCadMigrateContext ctx,
            ProgressService ProgressSvc, MigrateManifastReader.ManifastItemHandler hBegin,
            MigrateManifastReader.ManifastItemHandler hLine)
            : base(new ProfileXMLPathComparer(), ProgressSvc, hBegin, hLine)
        {
            // Stored per instance before the shared lookup, so a handler still knows its own
            // version after a later handler has overwritten the static fields.
            m_handleVer = handleVer;
            m_migctx = ctx;
            // Called last, after the instance fields are set; the values it receives are the same
            // ones just stored.
            SetMoudleRegisteName(m_handleVer, ctx);
        }
        #endregion 构造函数

        #region 静态变量
        /// <summary>
        /// 当前菜单文件的路径
        /// </summary>
        protected static XMLPath m_MenuFilePath = new XMLPath();

        /// <summary>
        /// 记录文件路径
        /// </summary>
        protected static XMLPath m_LogFilePath = new XMLPath();

        /// <summary>
        /// 自动存储文件路径
        /// </summary>
        protected static XMLPath m_AutoSavePath = new XMLPath();

        /// <summary>
        /// 外部参照文件验证文件搜索路径
        /// </summary>
        protected static XMLPath m_XrefPath = new XMLPath();

        /// <summary>
        /// 自定义词典文件搜索路径
        /// </summary>
        protected static XMLPath m_DCTCUSTPath = new XMLPath();

        /// <summary>
        /// 程序跟踪日志默认文件名
        /// </summary>
        protected static XMLPath m_ZwCADLogFilePath = new XMLPath();

        /// <summary>
        /// 所有打印色表文件的搜索路径
        /// </summary>
        protected static XMLPath m_ColorBookPath = new XMLPath();

        /// <summary>
        /// 所有打印配置文件搜索路径
        /// </summary>
        protected static XMLPath m_PlotConfigPath = new XMLPath();

        /// <summary>
        /// 所有打印默认配置文件搜索路径
        /// </summary>
        protected static XMLPath m_PMPPath = new XMLPath();

        /// <summary>
        /// 打印日志文件的默认文件名。
        /// </summary>
        protected static XMLPath m_PlotLogPath = new XMLPath();

        /// <summary>
        /// 所有打印样式表文件的搜索路径，逗号分隔。
        /// </summary>
        protected static XMLPath m_PrintStylePath = new XMLPath();

        /// <summary>
        /// 打印到文件的存储路径。
        /// </summary>
        protected static XMLPath m_PlotToFilePath = new XMLPath();

        /// <summary>
        /// 所有配置文件搜索路径。
        /// </summary>
        protected static XMLPath m_ProfileStoragePath = new XMLPath();

        /// <summary>
        /// 自定义工程文件存储路径。
        /// </summary>
        protected static XMLPath m_RegisteredToolsPath = new XMLPath();

        /// <summary>
        /// 所有样本文件搜索路径。
        /// </summary>
        protected static XMLPath m_TemplatePath = new XMLPath();

        /// <summary>
        /// 用于找到图块（工具面板）的文件夹路径。
        /// </summary>
        protected static XMLPath m_ToolPalettePath = new XMLPath();

        /// <summary>
        /// 所有其他文件搜索路径,如字库shx，pat等文件 逗号分隔。
        /// </summary>
        protected static XMLPath m_SearchPathPath = new XMLPath();

        /// <summary>
        /// 存取菜单文件的搜索路径。
        /// </summary>
        protected static XMLPath m_MenuLoadPath = new XMLPath();

        /// <summary>
        /// 字体配置文件（FontMap.fmp）的路径。
        /// </summary>
        protected static XMLPath m_FontMapPath = new XMLPath();

        /// <summary>
        /// 指向UserConfig内Startup文件夹，每次启动加载所有的dwg dxf。
        /// </summary>
        protected static XMLPath m_StartupPath = new XMLPath();

        /// <summary>
        /// 为打印的图纸添加时间戳的功能。
        /// </summary>
        protected static XMLPath m_PlogStampPath = new XMLPath();

        /// <summary>
        /// 指向UserConfig内CUIX文件夹，存储cuix主文件及快捷特性选项板，快捷键配置。
        /// </summary>
        protected static XMLPath m_CUIXPath = new XMLPath();

        /// <summary>
        /// 存取菜单文件的搜索路径。
        /// </summary>
        protected static XMLPath m_STDCUIXPath = null;

        /// <summary>
        /// 菜单定制文件的搜索路径
        /// </summary>
        protected static XMLPath m_CustomResFilePath = new XMLPath();

        /// <summary>
        /// 用于存储帮助文档的文件夹路径。
        /// </summary>
        protected static XMLPath m_HelpPath = new XMLPath();

        /// <summary>
        /// 用于存储图块（工具面板）的位置，帮助文件的位置。
        /// </summary>
        protected static XMLPath m_ApploadHistoryPath = new XMLPath();

        /// <summary>
        /// 后台处理文件夹路径。
        /// </summary>
        protected static XMLPath m_PlotSpoolerPath = new XMLPath();

        /// <summary>
        /// 后台处理文件临时存储文件夹路径。
        /// </summary>
        protected static XMLPath m_TempPrefixPath = new XMLPath();

        /// <summary>
        /// 选择文件的对话框界面风格。
        /// </summary>
        protected static XMLPath m_AppLoadMainDlgPath = new XMLPath();

        /// <summary>
        /// ZRX文件的对话框界面风格。
        /// </summary>
        protected static XMLPath m_MlnStyleInitPath = new XMLPath();

        /// <summary>
        /// 选择或建立新图形文件的对话框界面风格。
        /// </summary>
        protected static XMLPath m_DwgFileDlgInitPath = new XMLPath();

        /// <summary>
        /// 选择菜单文件的对话框界面风格。
        /// </summary>
        protected static XMLPath m_SelectFileInitPath = new XMLPath();

        /// <summary>
        /// 菜单选择对话框界面风格。
        /// </summary>
        protected static XMLPath m_LoadFileDlgInitPath = new XMLPath();

        /// <summary>
        /// Ribbon功能区文件
        /// </summary>
        protected static XMLPath m_RibbonUIFilePath = new XMLPath();

        /// <summary>
        /// 图像搜索路径
        /// </summary>
        protected static XMLPath m_ImageCacheSearchPath = new XMLPath();


        /// <summary>
        /// 图像缓存目录
        /// </summary>
        protected static XMLPath m_ImageCachePath = new XMLPath();

        /// <summary>
        /// Starts as an empty XMLPath like the documented paths above, and SetMoudleRegisteName
        /// replaces it with the path found under the AppPlusFile key.
        /// </summary>
        protected static XMLPath m_AppPlusFilePath = new XMLPath();
        /// <summary>
        /// Filled from the WSCURRENT key in the same way and shared by all handlers like the other
        /// static paths, even though its name lacks the Path suffix.
        /// </summary>
        protected static XMLPath m_WSCURRENT = new XMLPath();

        /// <summary>
        /// 升级文件过程中注册表的版本。
        /// </summary>
        protected static Version m_ModVersion = null;

        /// <summary>
        /// 菜单新建会话对象的UserConfig内的路径
        /// </summary>
        protected static XMLPath m_UserConfigProfileStoragePath =
        new XMLPath("UserConfig\\Config\\ProfileStorage");

        /// <summary>
        /// 目标迁移文件
        /// </summary>
        protected static System.Xml.XmlDocument targetMigrateFile = new System.Xml.XmlDocument();

        /// <summary>
        /// Search patterns with a leading wildcard, grouped by kind of file: print style tables
        /// here, then tool palette images, font shapes, menu resources, hatch patterns, linetypes
        /// and multiline styles. Readonly fixes only the array reference; an element changed at run
        /// time would be seen by every handler.
        /// </summary>
        protected static readonly string[] sPrintStyleSearchExts = new string[] { "*.ctb", "*.stb" };
        protected static readonly string[] sToolPaletteSearchExts = new string[] {
            "*.png", "*.jpg", "*.bmp", "*.gif", "*.tif", "*.tiff"};
        protected static readonly string[] sFontShapeSearchExts = new string[] { "*.shx", "*.shp" };
        protected static readonly string[] sMenuResSearchExts = new string[] { "*.ico", "*.bmp" };
        protected static readonly string[] sPatternSearchExts = new string[] { "*.pat" };
        protected static readonly string[] sLinetypeSearchExts = new string[] { "*.lin" };
        protected static readonly string[] sMLinetypeSearchExts = new string[] { "*.mln" };

        /// <summary>
        /// Unlike the pattern arrays, these are bare extensions with a leading dot and no wildcard,
        /// the same form that Path.GetExtension returns.
        /// </summary>
        protected static readonly string[] sMenuLoadExts = new string[] {
            ".mnu", ".mns", ".dll", ".mnl"};

        /// <summary>
        /// A single pattern, kept as an array so it has the same shape as the other search lists.
        /// </summary>
        protected static readonly string[] sIniTypeSetExts = new string[] {"*.ini" };

        /// <summary>
        /// 当前升级的版本
        /// </summary>
        protected static Version m_CurVer = null;
        #endregion 静态变量
    }
}
