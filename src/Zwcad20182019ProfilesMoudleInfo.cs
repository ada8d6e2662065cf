/*
 * Maps short module names to the XMLPath locations of profile settings, so a caller can ask for
 * "PlotConfig" and get the path built from Config\PLOTCONFIGPATH. Most locations fall under
 * Config, CommonSettings or UserInterfaceSettings. Menus stands alone, and one location is nested
 * under UserConfig\Config. Static field initializers all run before the first static method call,
 * so the paths and the table exist when either method reads them. The table starts empty, is
 * filled once on the first lookup or by an explicit build, and is shared process-wide with no
 * reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelroVex
{
    /// <summary>
    /// 适用于ZWCAD2018/2019的文件移转的一些信息.
    /// </summary>
    internal static class Zwcad20182019ProfilesMoudleInfo
    {
        /// <summary>
        /// Fills the shared table with every module name and its path. It must run only while the
        /// table is empty: Dictionary.Add throws ArgumentException on a key already present, so a
        /// second call fails at MenuFile. Keys must be used exactly as spelled here, including
        /// PlogStamp and UserConfigProfileStoragePath.
        /// </summary>
        public static Dictionary<String, ZwXML.XMLPath> BulidZWcadFormerMoudelDic()
        {
            //菜单文件
            ZWcadFormerVerMoudeDic.Add("MenuFile", m_DefaultMenuFilePath);
            //日志文件
            ZWcadFormerVerMoudeDic.Add("LogFile", m_DefaultLogFilePath);
            //自动保存
            ZWcadFormerVerMoudeDic.Add("AutoSave", m_DefaultAutoSavePath);
            //外部参照
            ZWcadFormerVerMoudeDic.Add("Xref", m_DefaultXrefPath);
            //自定义词典
            ZWcadFormerVerMoudeDic.Add("DCTCUST", m_DefaultDCTCUSTPath);
            //ZwCAD自动备份日志文件
            ZWcadFormerVerMoudeDic.Add("ZwCADLogFile", m_DefaultZwCADLogFilePath);
            //颜色库文件
            ZWcadFormerVerMoudeDic.Add("ColorBook", m_DefaultColorBookPath);
            //打印设置模型
            ZWcadFormerVerMoudeDic.Add("PlotConfig", m_DefaultPlotConfigPath);
            //打印描述文件
            ZWcadFormerVerMoudeDic.Add("PMP", m_DefaultPMPPath);
            //打印日志文件
            ZWcadFormerVerMoudeDic.Add("PlotLog", m_DefaultPlotLogPath);
            //打印样式表
            ZWcadFormerVerMoudeDic.Add("PrintStyle", m_DefaultPrintStylePath);
            //打印到文件location
            ZWcadFormerVerMoudeDic.Add("PlotToFile", m_DefaultPlotToFilePath);
            //ProfileStorage
            ZWcadFormerVerMoudeDic.Add("ProfileStorage", m_DefaultProfileStoragePath);
            //RegisteredTools
            ZWcadFormerVerMoudeDic.Add("RegisteredTools", m_DefaultRegisteredToolsPath);
            //Template
            ZWcadFormerVerMoudeDic.Add("Template", m_DefaultTemplatePath);
            //工具选项板
            ZWcadFormerVerMoudeDic.Add("ToolPalette", m_DefaultToolPalettePath);
            //搜索路径
            ZWcadFormerVerMoudeDic.Add("SearchPath", m_DefaultSearchPathPath);
            //载入要加载的菜单文件
            ZWcadFormerVerMoudeDic.Add("MenuLoad", m_DefaultMenuLoadPath);
            //字体文件映射
            ZWcadFormerVerMoudeDic.Add("FontMap", m_DefaultFontMapPath);
            //自动加载应用程序
            ZWcadFormerVerMoudeDic.Add("Startup", m_DefaultStartupPath);
            //打印戳记文件
            ZWcadFormerVerMoudeDic.Add("PlogStamp", m_DefaultPlogStampPath);
            //ZwCad所有自定义文件
            ZWcadFormerVerMoudeDic.Add("CUIX", m_DefaultCUIXPath);
            //帮助文件
            ZWcadFormerVerMoudeDic.Add("Help", m_DefaultHelpPath);
            //解载应用程序
            ZWcadFormerVerMoudeDic.Add("ApploadHistory", m_DefaultApploadHistoryPath);
            //后台打印
            ZWcadFormerVerMoudeDic.Add("PlotSpooler", m_DefaultPlotSpoolerPath);
            //临时文件
            ZWcadFormerVerMoudeDic.Add("TempPrefix", m_DefaultTempPrefixPath);
            //加载应用程序文件
            ZWcadFormerVerMoudeDic.Add("AppLoadMainDlg", m_DefaultAppLoadMainDlgPath);
            //保存多线样式文件
            ZWcadFormerVerMoudeDic.Add("MlnStyleInit", m_DefaultMlnStyleInitPath);
            //图形切割路径
            ZWcadFormerVerMoudeDic.Add("DwgFileDlgInit", m_DefaultDwgFileDlgInitPath);
            //选择/添加文件路径
            ZWcadFormerVerMoudeDic.Add("SelectFileInit", m_DefaultSelectFileInitPath);
            //加载/重载线型库文件
            ZWcadFormerVerMoudeDic.Add("LoadFileDlgInit", m_DefaultLoadFileDlgInitPath);
            //工具皮肤索引文件
            ZWcadFormerVerMoudeDic.Add("RibbonUIFile", m_DefaultRibbonUIFilePath);
            //图片缓存搜索路径
            ZWcadFormerVerMoudeDic.Add("ImageCacheSearch", m_DefaultImageCacheSearchPath);
            //图片缓存路径
            ZWcadFormerVerMoudeDic.Add("ImageCache", m_DefaultImageCachePath);
            //AppPlus文件配置
            ZWcadFormerVerMoudeDic.Add("AppPlusFile", m_DefaultAppPlusFilePath);
            //工作空间配置
            ZWcadFormerVerMoudeDic.Add("WSCURRENT", m_DefaultWSCURRENTPath);
            //配置文件路径
            ZWcadFormerVerMoudeDic.Add("UserConfigProfileStoragePath", m_DefaultUserConfigProfileStoragePath);
            // Returns the live static table, not a copy, so changes made by a caller are seen by
            // later lookups.
            return ZWcadFormerVerMoudeDic;
        }
        /// <summary>
        /// Looks up one module's path and builds the table first if needed. Returns null for names
        /// not in the table.
        /// </summary>
        public static ZwXML.XMLPath GetFormerProfilesMoudel(String moudleName)
        {
            // A count of zero is the only sign that the table has not been built. Once it holds
            // any entry the build never runs again.
            if (ZWcadFormerVerMoudeDic.Count == 0)
                BulidZWcadFormerMoudelDic();
            // Matching uses the dictionary's default comparer, so it is case-sensitive: "pmp"
            // misses the "PMP" entry and gives null. Keys.Contains goes through the key
            // collection's own lookup rather than scanning.
            if (ZWcadFormerVerMoudeDic.Keys.Contains(moudleName))
                return ZWcadFormerVerMoudeDic[moudleName];
            else
                return null;
        }
        //菜单文件
        static ZwXML.XMLPath m_DefaultMenuFilePath = new ZwXML.XMLPath(@"CommonSettings\MenuFile");
        //日志文件
        static ZwXML.XMLPath m_DefaultLogFilePath = new ZwXML.XMLPath(@"Config\LOGFILEPATH");
        //自动保存
        static ZwXML.XMLPath m_DefaultAutoSavePath = new ZwXML.XMLPath(@"Config\SAVEFILEPATH");
        //外部参照
        static ZwXML.XMLPath m_DefaultXrefPath = new ZwXML.XMLPath(@"Config\XLOADPATH");
        //自定义词典
        static ZwXML.XMLPath m_DefaultDCTCUSTPath = new ZwXML.XMLPath(@"Config\DCTCUST");
        //ZwCAD自动备份日志文件
        static ZwXML.XMLPath m_DefaultZwCADLogFilePath = new ZwXML.XMLPath(@"Config\ZWCADLOGFILE");
        //颜色库文件
        static ZwXML.XMLPath m_DefaultColorBookPath = new ZwXML.XMLPath(@"Config\ColorBookLocation");
        //打印设置模型
        static ZwXML.XMLPath m_DefaultPlotConfigPath = new ZwXML.XMLPath(@"Config\PLOTCONFIGPATH");
        //打印描述文件
        static ZwXML.XMLPath m_DefaultPMPPath = new ZwXML.XMLPath(@"Config\PLOTDESCRIPTIONPATH");
        //打印日志文件
        static ZwXML.XMLPath m_DefaultPlotLogPath = new ZwXML.XMLPath(@"Config\PlotLogPath");
        //打印样式表
        static ZwXML.XMLPath m_DefaultPrintStylePath = new ZwXML.XMLPath(@"Config\PLOTSTYLEPATH");
        //打印到文件location
        static ZwXML.XMLPath m_DefaultPlotToFilePath = new ZwXML.XMLPath(@"Config\PlotToFile Location");
        //ProfileStorage
        static ZwXML.XMLPath m_DefaultProfileStoragePath = new ZwXML.XMLPath(@"Config\ProfileStorage");
        //RegisteredTools
        static ZwXML.XMLPath m_DefaultRegisteredToolsPath = new ZwXML.XMLPath(@"Config\RegisteredToolsPath");
        //Template
        static ZwXML.XMLPath m_DefaultTemplatePath = new ZwXML.XMLPath(@"Config\ZWCADTEMPLATEPATH");
        //工具选项板
        static ZwXML.XMLPath m_DefaultToolPalettePath = new ZwXML.XMLPath(@"Config\TOOLPALETTEPATH");
        //搜索路径
        static ZwXML.XMLPath m_DefaultSearchPathPath = new ZwXML.XMLPath(@"Config\ZWCADSEARCHPATH");
        //载入要加载的菜单文件
        static ZwXML.XMLPath m_DefaultMenuLoadPath = new ZwXML.XMLPath(@"Menus");
        //字体文件映射
        static ZwXML.XMLPath m_DefaultFontMapPath = new ZwXML.XMLPath(@"Config\FONTMAP");
        //自动加载应用程序
        static ZwXML.XMLPath m_DefaultStartupPath = new ZwXML.XMLPath(@"UserInterfaceSettings\Appload\Startup");
        //打印戳记文件
        static ZwXML.XMLPath m_DefaultPlogStampPath = new ZwXML.XMLPath(@"Config\PLOTSTAMPFILENAME");
        //ZwCad所有自定义文件
        static ZwXML.XMLPath m_DefaultCUIXPath = new ZwXML.XMLPath(@"CommonSettings\MainCuiFile");
        //帮助文件
        static ZwXML.XMLPath m_DefaultHelpPath = new ZwXML.XMLPath(@"Config\ZWCADHELPPATH");
        //解载应用程序
        static ZwXML.XMLPath m_DefaultApploadHistoryPath = new ZwXML.XMLPath(@"UserInterfaceSettings\Appload\History");
        //后台打印
        static ZwXML.XMLPath m_DefaultPlotSpoolerPath = new ZwXML.XMLPath(@"CommonSettings\PlotSpoolerDirectory");
        //临时文件
        static ZwXML.XMLPath m_DefaultTempPrefixPath = new ZwXML.XMLPath(@"CommonSettings\TEMPPREFIX");
        //加载应用程序文件
        static ZwXML.XMLPath m_DefaultAppLoadMainDlgPath = new ZwXML.XMLPath(@"UserInterfaceSettings\Appload\MainDialog");
        //保存多线样式文件
        static ZwXML.XMLPath m_DefaultMlnStyleInitPath = new ZwXML.XMLPath(@"UserInterfaceSettings\SaveMultiLineStyle\InitialDirectory");
        //图形切割路径
        static ZwXML.XMLPath m_DefaultDwgFileDlgInitPath = new ZwXML.XMLPath(@"UserInterfaceSettings\DrawingPathDlg\InitialDirectory");
        //选择/添加文件路径
        static ZwXML.XMLPath m_DefaultSelectFileInitPath = new ZwXML.XMLPath(@"UserInterfaceSettings\Select File\InitialDirectory");
        //加载/重载线型库文件
        static ZwXML.XMLPath m_DefaultLoadFileDlgInitPath = new ZwXML.XMLPath(@"UserInterfaceSettings\LoadLtypeFileDialog\InitialDirectory");
        //工具皮肤索引文件
        static ZwXML.XMLPath m_DefaultRibbonUIFilePath = new ZwXML.XMLPath(@"CommonSettings\RibbonUIFile");
        //图片缓存搜索路径
        static ZwXML.XMLPath m_DefaultImageCacheSearchPath = new ZwXML.XMLPath(@"Config\RICACHESEARCHPATH");
        //图片缓存路径
        static ZwXML.XMLPath m_DefaultImageCachePath = new ZwXML.XMLPath(@"Config\RICachePath");
        //AppPlus文件配置
        static ZwXML.XMLPath m_DefaultAppPlusFilePath = new ZwXML.XMLPath(@"CommonSettings\AppPlusFile");
        //工作空间配置
        static ZwXML.XMLPath m_DefaultWSCURRENTPath = new ZwXML.XMLPath(@"Config\WSCURRENT");
        //配置文件路径
        static ZwXML.XMLPath m_DefaultUserConfigProfileStoragePath = new ZwXML.XMLPath(@"UserConfig\Config\ProfileStorage");
        //由ZWCAD版本对应的Profiles模块表
        static Dictionary<String, ZwXML.XMLPath> ZWcadFormerVerMoudeDic = new Dictionary<string, ZwXML.XMLPath>();
    }
}
