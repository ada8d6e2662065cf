/*
 * Holds the state for one settings migration: the host product's name, version and language, the
 * set of file types to migrate, the reporter, and cached application-data folders. Registry key
 * paths and per-user folders are built from the year segment given by MigrateVersioning and the
 * language name with underscores turned into hyphens. Installed products are found by pairing
 * every language with every version from ProductVerMgr and mapping each pair to a GUID through
 * ZwCADProductId. Each product's uninstall key is then read under HKLM, in the 32-bit view and, on
 * 64-bit Windows, also in the native view. A product is kept only if its per-user registry root
 * also exists. The scan result and the host product's info are cached in fields, and many builders
 * call CheckVersionSupported first, so out-of-range versions throw.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Security.Principal;
using WelroVex.Packers;
using ZwBase;
using ZwWinBase;

namespace WelroVex
{
    /// <summary>
    /// 表示迁移在执行过程需要参考的一些重要数据
    /// </summary>
    public class ZwCadMigrateContext
    {
        /// <summary>
        /// Company folder segment placed under the roaming and local application-data roots by
        /// ZwCadConfigFilesRoot and ZwCadLocalConfigFilesRoot.
        /// </summary>
        public readonly static String sZwCompanyName = "EvnoTec";
        /// <summary>
        /// The floor for MigrationConfig. It equals FileType.Default, which the constructor starts
        /// from and the setter ORs back in.
        /// </summary>
        private readonly static FileType sMinMigrateConfiguration = FileType.Default;
        /// <summary>
        /// The recommended set. DefaultMigrateItem ANDs it with what GetMigratableTypes allows,
        /// then the MigrationConfig setter restores Default, so the minimum survives even when
        /// nothing else is allowed.
        /// </summary>
        private readonly static FileType sRecommandMigrateItem2012 = sMinMigrateConfiguration | FileType.UserProfiles | 
            FileType.ToolPalette | FileType.Linetype | FileType.CmdAlias | FileType.DWGTemplate | FileType.FontReplaceMapping | 
            FileType.PlotConfig | FileType.Pmp | FileType.PrintStyle |  FileType.PlotStamp;

        /// <summary>
        /// CurrentProduct must contain this text, compared in upper case, for
        /// ZwCadProductRegistryRootEntry to build a path. It is also the product name until the
        /// constructor overwrites it.
        /// </summary>
        private readonly static String sRegistryProductName = "ZALDELIX";
        /// <summary>
        /// One installed product as read from its uninstall registry key by CreateProductInfo. The
        /// fields are public and are filled in after construction.
        /// </summary>
        public class BasicProductInfo
        {
            public ZwCadVer appVer = ZwCadVer.Unkown; // ZWCAD的版本
            public AppLanguage appLan = AppLanguage.unknow; // ZWCAD的语言ID
            public String installUser = null; //  操作系统安装ZWCAD中所使用的用户标识
            //安装路径
            public String installPath = null;
            public String displayName = String.Empty; // ZWCAD软件的显示名，如ZWCAD2012中文（自定义安装）
            public String displayVersion = null; // ZWCAD软件的显示的版本，如1.0.0
            /// <summary>
            /// CreateProductInfo always overwrites this default with the platform of the registry
            /// view the key was found in.
            /// </summary>
            public Platform platform = Platform.Platform64; // =0x20位的应用程序 = 0x40位的应用程序
            public Edition edition = Edition.Unknow; // 版本号如ZWCAD Standard、ZWCAD Mechanical

            public BasicProductInfo(ZwCadVer ver, AppLanguage lan)
            {
                appVer = ver;
                appLan = lan;
            }
        }
        /// <summary>
        /// Written after construction only through the MigrationConfig setter, so it always
        /// includes FileType.Default.
        /// </summary>
        private FileType m_config = FileType.Default;
        /// <summary>
        /// Cache for ScanAllInstalledProduct, where null means not scanned yet. ScanProduct creates
        /// the list on its first call and appends products that pass both registry checks.
        /// </summary>
        private List<BasicProductInfo> m_installedProducts = null;
        /// <summary>
        /// Filled lazily by CurBasicProductInfo. While no uninstall key is found it stays null, and
        /// every read tries the registry again.
        /// </summary>
        private BasicProductInfo m_curBasicProductInfo = null;

        private IZwMigrateReporter m_logMedia = null;
        private String m_curUserName = null;
        private ZwProfiles m_regProf = null;
        private ZwCadVer m_curVer = ZwCadVer.Unkown;
        private AppLanguage m_curLan = AppLanguage.unknow;
        private String m_curProduct = ZwCadMigrateContext.sRegistryProductName;
        /// <summary>
        /// The roaming and local application-data folders, cached after normalizing to backslashes
        /// with no trailing separator.
        /// </summary>
        private String m_appDataRoaming = null;
        private String m_appDataLocal = null;
        //是否静默导出
        private Boolean m_bExportSilently = false;

        /// <summary>
        /// 表示本机已安装的ZWCAD产品
        /// </summary>
        public BasicProductInfo[] InstalledProcucts
        {
            get
            {
                // Reads through the scan cache, so the registry is walked only on the first read
                // or after an explicit rescan. The result is null when no version and language
                // pair had a GUID.
                return ScanAllInstalledProduct(false);
            }
        }
        /// <summary>
        /// 当前的软件信息，依赖于当前运行的ZWCAD.exe文件
        /// </summary>
        public BasicProductInfo CurBasicProductInfo
        {
            get
            {
                if (m_curBasicProductInfo == null)
                {
                    // The 32-bit view is tried first: the Wow6432Node key on 64-bit Windows, or
                    // the only uninstall key on 32-bit Windows. The full key path is the uninstall
                    // root plus the host's product GUID.
                    String str = ZwCadProductInfoRegistry32Entry();
                    if (!String.IsNullOrEmpty(str))
                    {
                        // CreateProductInfo checks the version before its try block. A host
                        // version outside the supported range therefore throws
                        // FeaturesNotSupportedException here instead of leaving the info null.
                        m_curBasicProductInfo = CreateProductInfo(
                            m_curVer, m_curLan, str + ZwCADProductId.ProductID(m_curVer, m_curLan),
                            Platform.Platform32
                        );
                    }
                    // 可能用户将32位的ZWCAD安装到64位操作系统
                    if (m_curBasicProductInfo == null)
                    {
                        // This path is non-empty only on 64-bit Windows. On a 32-bit system a
                        // failed first lookup leaves the info null.
                        str = ZwCadProductInfoRegistry64Entry();
                        if (!String.IsNullOrEmpty(str))
                        {
                            m_curBasicProductInfo = CreateProductInfo(
                                m_curVer, m_curLan, str + ZwCADProductId.ProductID(m_curVer, m_curLan),
                                Platform.Platform64
                            );
                        }
                    }
                }
                // Null when neither view held the key. CurrentDisplayName turns that into an
                // InvalidOperationException.
                return m_curBasicProductInfo;
            }
        }
        /// <summary>
        /// 表示当前ZWCAD产品的名字
        /// </summary>
        public String CurrentProduct
        {
            get
            {
                return m_curProduct;
            }
        }
        /// <summary>
        /// 表示当前ZWCAD产品的版本
        /// </summary>
        public ZwCadVer CurrentVersion
        {
            get
            {
                return m_curVer;
            }
        }
        /// <summary>
        /// 表示当前ZWCAD产品的语言
        /// </summary>
        public AppLanguage CurrentLanguage
        {
            get
            {
                return m_curLan;
            }
        }
        /// <summary>
        /// 表示当前安装的ZWCAD产品的唯一性显示名
        /// </summary>
        public String CurrentDisplayName
        {
            get
            {
                // Goes through the lazy property, so the first call may read the registry.
                BasicProductInfo basicProduct = CurBasicProductInfo;
                if(basicProduct != null)
                {
                    return basicProduct.displayName;
                }
                else
                    throw new InvalidOperationException("unkown ZWCAD version");
            }
        }
        /// <summary>
        /// 迁移配置信息，表示需要迁移的文件类型
        /// </summary>
        public FileType MigrationConfig
        {
            get
            {
                return m_config;
            }
            set
            {
                // 规定总是包含最小的迁移
                value |= FileType.Default;
                m_config = value;
            }
        }
        /// <summary>
        /// 正在使用的日志装置
        /// </summary>
        public IZwMigrateReporter LogMedia
        {
            get
            {
                return m_logMedia;
            }
            set
            {
                if (value == null)
                    throw new InvalidOperationException("you must specify a none nulled log media");
                m_logMedia = value;
            }
        }
        /// <summary>
        /// 当前Windows会话中的使用户名字
        /// </summary>
        public String CurrentWindowUserName
        {
            // Read once from Environment.UserName and kept for the life of the context.
            get
            {
                if (m_curUserName == null)
                {
                    m_curUserName = Environment.UserName;
                }
                return m_curUserName;
            }
        }
        public ZwProfiles Profiles
        {
            get
            {
                return m_regProf;
            }
            set
            {
                m_regProf = value;
            }
        }

        /// <summary>
        /// 是否静默导出
        /// </summary>
        public Boolean ExportSilently
        {
            get
            {
                return m_bExportSilently;
            }
            set
            {
                m_bExportSilently = value;
            }
        }
        /// <summary>
        /// 指定当前ZWCAD产品的名字以及当前ZWCAD的版本
        /// </summary>
        /// <param name="logMedia">可以记录该次迁移中的结果的日志装置，不能为null</param>
        /// <param name="curVer">宿主ZWCAD的版本</param>
        /// <param name="curLan">宿主ZWCAD的语言</param>
        /// <param name="curProduct">ZWCAD产品，如"ZWCAD"</param>
        public ZwCadMigrateContext(IZwMigrateReporter logMedia, ZwCadVer curVer, AppLanguage curLan, String curProduct)
        {
            // Uses the property setter, so a null reporter makes the constructor throw
            // InvalidOperationException before version, language and product are stored.
            LogMedia = logMedia;
            m_curVer = curVer;
            m_curLan = curLan;
            m_curProduct = curProduct;
            // Starts from the minimum set. DefaultMigrateItem or the MigrationConfig setter widen
            // it.
            m_config = sMinMigrateConfiguration;
        }
        public void DefaultMigrateItem(ZwCadVer ver)
        {
            // For a supported version GetMigratableTypes returns FileType.All, so the config
            // becomes the recommended set. Otherwise only its overlap with FileType.Unkown
            // remains, plus Default from the setter. The language passed is always
            // CurrentLanguage.
            MigrationConfig = sRecommandMigrateItem2012 & GetMigratableTypes(ver, CurrentLanguage);
        }
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="logFile">日志文件</param>
        public void FlushLogFile(String logFile)
        {
            // Forwards to the reporter set in the constructor or through LogMedia.
            if (m_logMedia != null)
                m_logMedia.Flush(logFile);
        }
        /// <summary>
        /// 重新设置日志记录
        /// </summary>
        public void ResetLogRecord()
        {
            if (m_logMedia != null)
                m_logMedia.ResetRecord();
        }
        /// <summary>
        /// 获得ZWCAD产品支持哪些文件需要迁移
        /// </summary>
        /// <returns>给出文件类型表列</returns>
        public FileType GetMigratableTypes(ZwCadVer ver, AppLanguage lan)
        {
            // 暂时全部支持
            if (ver.key() > ZwCadVer.Earlier.key())
                return FileType.All;
            else
                return FileType.Unkown;
        }
        /// <summary>
        /// 获得软件信息
        /// </summary>
        /// <param name="ver">ZWCAD的版本</param>
        /// <param name="lan">ZWCAD的语言</param>
        /// <returns>如果找不到对应的注册表项，则返回null</returns>
        public ZwCadMigrateContext.BasicProductInfo GetProductInfo(ZwCadVer ver, AppLanguage lan)
        {
            // Uses the registry view the host product was found in. The view that ver itself might
            // use is not probed separately.
            String str = String.Empty;
            if (CurBasicProductInfo.platform == Platform.Platform32)
                str = ZwCadProductInfoRegistry32Entry();
            else
                str = ZwCadProductInfoRegistry64Entry();
            if (!String.IsNullOrEmpty(str))
            {
                // Returns null when the uninstall key for this version and language cannot be
                // opened.
                return CreateProductInfo(ver, lan, str + ZwCADProductId.ProductID(ver, lan),
                    CurBasicProductInfo.platform);
            }
            else
                return (null);
        }
        /// <summary>
        /// 获得操作系统中ZWCAD产品注册表项（64位操作系统）
        /// </summary>
        public String ZwCadProductInfoRegistry64Entry()
        {
            // Native 64-bit uninstall key, prefixed with HKEY_LOCAL_MACHINE and ending in a
            // backslash so a product GUID can be appended. Empty on 32-bit Windows, where this
            // view does not exist.
            if (Environment.Is64BitOperatingSystem)
                return Registry.LocalMachine.Name + "\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\";
            else
                return String.Empty;
        }
        /// <summary>
        /// 获得操作系统中ZWCAD产品注册表项（32位操作系统）
        /// </summary>
        public String ZwCadProductInfoRegistry32Entry()
        {
            // Where 32-bit programs register: under Wow6432Node on 64-bit Windows, and the plain
            // uninstall key on 32-bit Windows. It ends in a backslash for appending a GUID.
            if (Environment.Is64BitOperatingSystem)
                return (Registry.LocalMachine.Name + "\\SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\");
            else
                return (Registry.LocalMachine.Name + "\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\");
        }
        /// <summary>
        /// 获得当前用户下ZWCAD注册表的顶层项
        /// </summary>
        /// <param name="ver">指定产品的版本</param>
        public String ZwCadProductVerRegistryRootEntry(ZwCadVer ver)
        {
            CheckVersionSupported(ver);
            // Example: for version ZALDELIX_2019 and product ZALDELIX this gives
            // HKEY_CURRENT_USER\Software\EVNOTEC\ZALDELIX\2019. A name VersionRegNames cannot
            // parse leaves the last segment empty.
            return Registry.CurrentUser.Name + @"\Software\EVNOTEC\" + CurrentProduct + @"\" + MigrateVersioning.VersionRegNames(ver);
        }

        /// <summary>
        /// 获取当前ZWCAD版本对应的用户配置注册表根路径
        /// </summary>
        /// <returns></returns>
        public string GetUserRegistryRootKey()
        {
            // Unlike the other builders, this takes the year from the text after the underscore,
            // returns a path relative to HKCU, and does not call CheckVersionSupported.
            string[] verParts = CurrentVersion.value().Split(new char[] { '_' });
            // A name with no underscore or with more than one, such as ZALDELIX_2019_SP1, splits
            // into a different number of parts and gives an empty string.
            if (2 != verParts.Length)
            {
                return string.Empty;
            }
            // Example: ZALDELIX_2019 with a language named xx_YY gives
            // Software\EvnoTec\<product>\2019\xx-YY\, with a trailing backslash.
            return @"Software\EvnoTec\" + CurrentProduct + @"\" + verParts[1] + @"\" + RegistryNameOfAppLan(CurrentLanguage) + @"\";
        }

        /// <summary>
        /// 获得当前用户下ZWCAD注册表的顶层项（不确定类型），依赖于当前宿主ZWCAD的版本和当前宿主ZWCAD的语言
        /// </summary>
        public String ZwCadProductRegistryRootEntry(ZwCadVer ver, AppLanguage lan)
        {
            // The product check is case-insensitive through ToUpper. Any other product gets null,
            // and the Profiles and Settings builders below then concatenate onto it as if it were
            // empty.
            if (CurrentProduct.ToUpper().Contains(sRegistryProductName))
            {
                String regLanName = RegistryNameOfAppLan(lan);
                // Adds the language segment, e.g. ...\2019\xx-YY. RegistryNameOfAppLan throws for
                // the unknown language.
                return ZwCadProductVerRegistryRootEntry(ver) + @"\" + regLanName;
            }
            else
                return null;
        }
        /// <summary>
        /// 获得当前用户下ZWCAD的Profile信息注册表的顶层项，依赖于当前宿主ZWCAD的版本和当前宿主ZWCAD的语言
        /// </summary>
        public String ZwCadProductProfileRegistryEntry(ZwCadVer ver, AppLanguage lan)
        {
            return ZwCadProductRegistryRootEntry(ver, lan) + @"\Profiles";
        }
        /// <summary>
        /// 获得当前用户下ZWCAD设置信息注册表的顶层项，依赖于当前宿主ZWCAD的版本和当前宿主ZWCAD的语言
        /// </summary>
        public String ZwCadProductSettingRegistryEntry(ZwCadVer ver, AppLanguage lan)
        {
            return ZwCadProductRegistryRootEntry(ver, lan) + @"\Settings";
        }
        /// <summary>
        /// 获得当前用户下ZWCAD用户配置信息注册表的顶层项，依赖于当前宿主ZWCAD的版本和当前宿主ZWCAD的语言
        /// </summary>
        public String ZwCadProductSettingUserConfigRegistryEntry(ZwCadVer ver, AppLanguage lan)
        {
            // Chains through the Settings builder, giving <root>\Settings\UserConfig.
            return ZwCadProductSettingRegistryEntry(ver, lan) + @"\UserConfig";
        }
        /// <summary>
        /// 获得ZWCAD产品安装目录（包含仅限配置文件的路径）
        /// </summary>
        /// <param name="bWithEndSlash">是否包含着结尾的反斜杠符号</param>
        /// <returns>给出ZWCAD产品安装目录，如果没有安装，则返回null</returns>
        public String ZwCadProductInstallPath(ZwCadVer ver, AppLanguage lan, bool bWithEndSlash)
        {
            // For the host's own version and language, the folder of the running assembly is used.
            // Any other pair goes through its uninstall key.
            String path = null;
            // 如果是与当前运行的ZWCAD版本一致，则直接获取Location
            if (ver.key() == this.CurrentVersion.key() && lan == CurrentLanguage)
            {
                // 当前迁移向导位于安装目录下
                path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
            else
            {
                // 不一致的从其安装路径获取
                BasicProductInfo basicProduct = GetProductInfo(ver, lan);
                // GetProductInfo returns null when the uninstall key is missing. An empty
                // InstallLocation has already been replaced by this assembly's folder inside
                // CreateProductInfo.
                if (basicProduct == null || String.IsNullOrEmpty(basicProduct.installPath))
                    return null;
                path = basicProduct.installPath;
            }
            // Trailing backslashes are removed so the ending is added exactly once. For example,
            // C:\ becomes C: here and C:\ again with bWithEndSlash.
            path = path.TrimEnd('\\');
            // A path made only of backslashes trims to empty and is reported as not installed.
            if (String.IsNullOrEmpty(path))
                return null;
            return bWithEndSlash ? path + "\\" : path;
        }

        /// <summary>
        /// 获取当前用户应用程序数据目录下的配置文件路径
        /// </summary>
        /// <param name="ver"></param>
        /// <param name="lan"></param>
        /// <param name="bWithEndSlash"></param>
        /// <returns></returns>
        public String ZwCadConfigFilesRoot(ZwCadVer ver, AppLanguage lan, bool bWithEndSlash)
        {
            // Throws for unsupported versions before any folder lookup.
            CheckVersionSupported(ver);
            // The roaming folder is fetched once and cached. If the lookup fails, the method
            // returns null, and because the cache is empty the next call tries again.
            if (String.IsNullOrEmpty(m_appDataRoaming))
            {
                m_appDataRoaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (String.IsNullOrEmpty(m_appDataRoaming))
                    return null;

                // Normalizing to backslashes with no trailing separator lets each join below add
                // exactly one.
                m_appDataRoaming = m_appDataRoaming.Replace('/', '\\').TrimEnd('\\');
            }
            // Example: <roaming>\EvnoTec\<product>\2019\xx-YY for version ZALDELIX_2019 and a
            // language named xx_YY.
            String str = m_appDataRoaming + @"\" + ZwCadMigrateContext.sZwCompanyName + @"\" + CurrentProduct + @"\"
                + MigrateVersioning.VersionRegNames(ver) + @"\" + RegistryNameOfAppLan(lan);
            if (bWithEndSlash)
                return (str + "\\");
            else
                return str;
        }

        //获取本地应用程序数据目录下的配置文件路径
        public String ZwCadLocalConfigFilesRoot(ZwCadVer ver, AppLanguage lan, bool bWithEndSlash)
        {
            CheckVersionSupported(ver);
            if (null == m_appDataLocal)
            {
                m_appDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                if (String.IsNullOrEmpty(m_appDataLocal))
                    return null;

                m_appDataLocal = m_appDataLocal.Replace('/', '\\').TrimEnd('\\');
            }
            // Same layout as ZwCadConfigFilesRoot, but under the local rather than the roaming
            // application-data folder.
            String str = m_appDataLocal + @"\" + ZwCadMigrateContext.sZwCompanyName + @"\" + CurrentProduct + @"\"
                + MigrateVersioning.VersionRegNames(ver) + @"\" + RegistryNameOfAppLan(lan);
            if (bWithEndSlash)
                return (str + "\\");
            else
                return str;
        }

        /// <summary>
        /// 获得当前用户下ZWCAD产品support目录路径
        /// </summary>
        /// <param name="bWithEndSlash">目录是否包含结尾的反斜杠</param>
        /// <returns>给出当前用户下ZWCAD产品support目录路径</returns>
        public String SupportPath(ZwCadVer ver, AppLanguage lan, bool bWithEndSlash)
        {
            CheckVersionSupported(ver);
            // Builds on the roaming config root without its slash. If that root is null because no
            // application-data folder exists, the result is just \Support.
            return bWithEndSlash ? (ZwCadConfigFilesRoot(ver, lan, false) + @"\Support\") :
                (ZwCadConfigFilesRoot(ver, lan, false) + @"\Support");
        }
        /// <summary>
        /// 获得当前用户下ZWCAD产品plotters目录路径
        /// </summary>
        /// <param name="bWithEndSlash">目录是否包含结尾的反斜杠</param>
        /// <returns>给出当前用户下ZWCAD产品plotters目录路径</returns>
        public String PlottersPath(ZwCadVer ver, AppLanguage lan, bool bWithEndSlash)
        {
            CheckVersionSupported(ver);
            // Same pattern as SupportPath, with Plotters as the last segment.
            return bWithEndSlash ? (ZwCadConfigFilesRoot(ver, lan, false) + @"\Plotters\") :
                (ZwCadConfigFilesRoot(ver, lan, false) + @"\Plotters");
        }
        /// <summary>
        /// 获得当前用户下ZWCAD产品pmp files目录路径
        /// </summary>
        /// <param name="bWithEndSlash">目录是否包含结尾的反斜杠</param>
        /// <returns>给出当前用户下ZWCAD产品pmp files目录路径</returns>
        public String PmpPath(ZwCadVer ver, AppLanguage lan, bool bWithEndSlash)
        {
            // PMP files sit inside the Plotters folder: <root>\Plotters\PMP Files. The version
            // check happens inside PlottersPath.
            String str = PlottersPath(ver, lan, false) + @"\PMP Files";
            if (bWithEndSlash)
                str += @"\";
            return str;
        }
        /// <summary>
        /// 获得当前用户下ZWCAD产品printstyle目录路径
        /// </summary>
        /// <param name="bWithEndSlash">目录是否包含结尾的反斜杠</param>
        /// <returns>给出当前用户下ZWCAD产品printstyle目录路径</returns>
        public String PrintstylePath(ZwCadVer ver, AppLanguage lan, bool bWithEndSlash)
        {
            CheckVersionSupported(ver);
            return bWithEndSlash ? (ZwCadConfigFilesRoot(ver, lan, false) + @"\Printstyle\") :
                (ZwCadConfigFilesRoot(ver, lan, false) + @"\Printstyle");
        }
        /// <summary>
        /// 获得ZWCAD的命令别名文件的名字
        /// </summary>
        public String CommandAliasFileName(ZwCadVer ver, AppLanguage lan)
        {
            CheckVersionSupported(ver);
            // The command alias file lives in the roaming Support folder, e.g.
            // <root>\Support\zwcad.pgp.
            return SupportPath(ver, lan, false) + @"\zwcad.pgp";
        }

        /// <summary>
        /// 检查指定的ZWCAD版本是否被支持
        /// </summary>
        protected void CheckVersionSupported(ZwCadVer ver)
        {
            // Supported keys lie strictly between the Earlier and Later keys read from
            // ProductVerMgr, and both ends are rejected. For example, if Earlier were 1 and Later
            // 5, only keys 2 to 4 would pass.
            if (!(ver.key() > ZwCadVer.Earlier.key()))
            {
                throw new ZwBase.FeaturesNotSupportedException(this.GetType().FullName,
                    "CheckVersionSupported", "Support to migrate from version later then ZWCAD 2018");
            }
            if (!(ver.key() < ZwCadVer.Later.key()))
            {
                throw new ZwBase.FeaturesNotSupportedException(this.GetType().FullName,
                    "CheckVersionSupported", "version later than latest Support version");
            }
        }
        /// <summary>
        /// 构造ZWCAD的产品信息
        /// </summary>
        /// <param name="v">ZWCAD的版本</param>
        /// <param name="regPath">在注册表中的路径</param>
        /// <returns>给出一个与之匹配的产品信息，如果指定的注册表路径为空或者为一个无效的路径或者不是一个ZWCAD产品路径，则返回null</returns>
        protected BasicProductInfo CreateProductInfo(ZwCadVer v, AppLanguage lan, String regPath, Platform platform)
        {
            // Runs outside the try block, so an unsupported version throws to the caller instead
            // of yielding null.
            CheckVersionSupported(v);
            try
            {
                // A key that cannot be opened gives null. Any exception while opening or reading
                // is swallowed below and also gives null.
                using (RegistryKey regKey = SystemRegistry.GetProductRegistry(regPath, true, false))
                {
                    if (regKey == null)
                        return null;

                    BasicProductInfo basicInfo = new BasicProductInfo(v, lan);
                    // The product's own full-name value is preferred. The standard uninstall
                    // DisplayName is used when it is missing or empty.
                    basicInfo.displayName = regKey.GetValue("ZwcadFullName") as String;
                    if (String.IsNullOrEmpty(basicInfo.displayName))
                        basicInfo.displayName = regKey.GetValue(@"DisplayName") as String;
                    // The casts with as turn values that are not strings into null.
                    basicInfo.displayVersion = regKey.GetValue(@"DisplayVersion") as String;
                    basicInfo.installPath = regKey.GetValue(@"InstallLocation") as String;
                    // The edition is derived from the version alone, not read from the registry.
                    basicInfo.edition = MigrateFileUtility.AcquireEditionFromVer(v);
                    basicInfo.platform = platform;
                    // Without InstallLocation, falls back to the folder of the running assembly,
                    // as ZwCadProductInstallPath does for the host version.
                    if (String.IsNullOrEmpty(basicInfo.installPath))
                    {
                        Assembly assembly = Assembly.GetExecutingAssembly();
                        if (null != assembly)
                        {
                            string strPath = assembly.Location;
                            if (!String.IsNullOrEmpty(strPath))
                            {
                                basicInfo.installPath = Path.GetDirectoryName(strPath);
                                // Trim removes backslashes from both ends. A drive root such as
                                // C:\ becomes C:.
                                basicInfo.installPath = basicInfo.installPath.Trim('\\');
                            }
                        }
                    }
                    return basicInfo;
                }
            }
            catch(Exception)
            {
            }
            // Reached only after a swallowed exception.
            return null;
        }

        /// <summary>
        /// 获得当前用户下ZWCAD UserDataCache support产品目录路径
        /// </summary>
        /// <param name="bWithEndSlash">目录是否包含结尾的反斜杠</param>
        /// <returns>给出当前用户下ZWCAD产品support目录路径</returns>
        public String ZwCadProductUserDataCacheSupportPath(ZwCadVer ver, AppLanguage lan, bool bWithEndSlash)
        {
            CheckVersionSupported(ver);
            // Joins the install folder with UserDataCache\<language>\Support. When the product is
            // not installed the install path is null, and the result starts with \UserDataCache.
            return bWithEndSlash ? (ZwCadProductInstallPath(ver, lan, false) + @"\UserDataCache\" + 
                RegistryNameOfAppLan(lan) + @"\Support\") :
                (ZwCadProductInstallPath(ver, lan, false) + @"\UserDataCache\" + RegistryNameOfAppLan(lan) + @"\Support");
        }
        /// <summary>
        /// 扫描ZWCAD指定的产品
        /// </summary>
        /// <param name="v">一个ZWCAD版本</param>
        /// <param name="lan">一个ZWCAD语言</param>
        /// <param name="regPath">指定的产品的注册表位置</param>
        protected void ScanProduct(ZwCadVer v, AppLanguage lan, String regPath, Platform platform)
        {
            // The list is created even if nothing gets added. After any pair has been probed,
            // ScanAllInstalledProduct therefore returns an empty array rather than null.
            if (m_installedProducts == null)
                m_installedProducts = new List<BasicProductInfo>();
            BasicProductInfo bsc = CreateProductInfo(v, lan, regPath, platform);
            if (bsc != null)
            {
                // 必须验证在对应的注册路径是否包含APP信息
                String regAppPath = ZwCadProductRegistryRootEntry(bsc.appVer, bsc.appLan);
                // A product counts as installed only if its per-user root key also opens. The key
                // is closed at once, since only its existence matters.
                RegistryKey regKey = SystemRegistry.OpenRegistry(regAppPath, false, false);
                if (regKey != null)
                {
                    regKey.Close();
                    m_installedProducts.Add(bsc);
                }
            }
        }
        /// <summary>
        /// 扫描本地机器上安装的ZWCAD
        /// </summary>
        /// <param name="bRescan">是否重新扫描</param>
        /// <returns>返回一个数组</returns>
        public BasicProductInfo[] ScanAllInstalledProduct(bool bRescan)
        {
            // bRescan drops the cache. Otherwise an earlier result is returned as a new array
            // holding the same product objects.
            if (bRescan)
                m_installedProducts = null;
            else if (m_installedProducts != null)
                return m_installedProducts.ToArray();
            // 获取ZwCAD支持的所有语言
            Array languages = Enum.GetValues(typeof(AppLanguage));
            // Maps a bitness of 32 or 64 to the uninstall root for that registry view.
            Dictionary<int, String> regDecs = new Dictionary<int, string>();
            // 获得64 和32位操作系统下的根注册表项
            if (!Environment.Is64BitOperatingSystem)
                regDecs.Add(32, this.ZwCadProductInfoRegistry32Entry());
            else
            {
                // On 64-bit Windows both views are recorded, because 32-bit and 64-bit installs
                // register under different keys.
                regDecs.Add(32, this.ZwCadProductInfoRegistry32Entry());
                regDecs.Add(64, this.ZwCadProductInfoRegistry64Entry());
            }
            // 记录版本的注册表专用ID
            Dictionary<string, int> dic = new Dictionary<string, int>();
            // 依次一遍历每一个(版本,语言)对
            foreach (AppLanguage lan in languages)
            {
                // 不考虑不知语言
                if (lan == AppLanguage.unknow)
                    continue;
                // 获取ZwCAD支持的所有版本
                ResourceSet vers = ProductVerMgr.Instance().GetResourceSet();
                // 按照枚举顺序存储当前的版本号
                SortedDictionary<int, String> verKey = new SortedDictionary<int, string>();
                // ProductVerMgr resources map version names to numeric keys. Sorting by key visits
                // the versions in key order. Two names with the same key make Add throw.
                foreach (DictionaryEntry entry in vers)
                    verKey.Add(Convert.ToInt32(entry.Value), entry.Key.ToString());
                foreach (var itor in verKey)
                {
                    // Rebuilds a ZwCadVer from each resource pair, with the number as key and the
                    // resource name as value.
                    ZwCadVer zwVer = new ZwCadVer(itor.Key, itor.Value);
                    //获得版本对应注册表的专用ID
                    String id = ZwCADProductId.ProductID(zwVer, lan);
                    // Pairs with no GUID in the product table are skipped.
                    if (String.IsNullOrEmpty(id))
                        continue;
                    else
                    {
                        // Each GUID is probed only once. A later version or language that maps to
                        // the same GUID is skipped, so the first pair in scan order claims it. A
                        // service-pack name is an example, since ProductID trims it to its base
                        // name.
                        if (dic.ContainsKey(id))
                            continue;
                        dic.Add(id, 0);
                    }
                    // 构造需要查找的注册路径
                    if (!Environment.Is64BitOperatingSystem)
                        ScanProduct(zwVer, lan, regDecs[32] + id, Platform.Platform32);
                    else
                    {
                        // Each view is checked separately, and any product found is tagged with
                        // that view's platform.
                        ScanProduct(zwVer, lan, regDecs[32] + id, Platform.Platform32);
                        ScanProduct(zwVer, lan, regDecs[64] + id, Platform.Platform64);
                    }
                }// foreach (var itor in verKey)
            }// foreach
            dic.Clear();
            dic = null;
            // Null only when no pair had a GUID, because ScanProduct creates the list on its first
            // call. In that case the next call scans again.
            if (m_installedProducts != null)
                return m_installedProducts.ToArray();
            return null;
        }

        /// <summary>
        /// 搜索指定目录下的文件，包含对UnauthorizedAccessException的处理
        /// </summary>
        /// <param name="path">完整的文件路径</param>
        /// <param name="searchPattern">搜索标志 .dll .ma等等</param>
        /// <returns>给出搜索到的文件</returns>
        public String[] SearchFiles(String path, String searchPattern, SearchOption so)
        {
            try
            {
                // Access denial, a missing directory and an over-long path become project
                // exceptions that carry the path. Any other exception is wrapped together with
                // this class and method name.
                return Directory.GetFiles(path, searchPattern, so);
            }
            catch (UnauthorizedAccessException)
            {
                throw new ZwDirectoryUnauthorizedAccessException(path);
            }
            catch (DirectoryNotFoundException)
            {
                throw new ZwDirectoryNotExistsException(path);
            }
            catch (PathTooLongException)
            {
                // An over-long path is reported the same way as a missing directory.
                throw new ZwDirectoryNotExistsException(path);
            }
            catch (Exception e)
            {
                throw new ZwBase.SystemExceptionCarrier(this.GetType().FullName,
                    "SearchFiles", ZwBase.FaultLevel.ErrorOperateInvalid, e);
            }
        }
        /// <summary>
        /// Turns a language enum name into its registry and folder form by replacing underscores
        /// with hyphens, e.g. xx_YY becomes xx-YY. The unknown language throws LogicalException.
        /// </summary>
        protected String RegistryNameOfAppLan(AppLanguage lan)
        {
            if (lan == AppLanguage.unknow)
                throw new ZwBase.LogicalException(this.GetType().FullName, "RegistryNameOfAppLan", "unknown language");
            String str = lan.ToString();
            return str.Replace('_', '-');
        }

        /// <summary>
        /// 获取其它CUIX路径
        /// </summary>
        /// <param name="mainCuixFilePath">主CUIX路径</param>
        /// <returns>其它CUIX路径</returns>
        public string[] GetCustomCuixFile(string mainCuixFilePath)
        {
            // Loads the main CUIX through the shared Manager and collects the file paths of the
            // other databases that came with it, then unloads.
            List<String> strList = new List<String>();
            WelroVex.ManifestHandlers.ZaldelixMigrate.Manager curManager = WelroVex.ManifestHandlers.ZaldelixMigrate.Manager.GetManager();
            ZcUd.FilerStatus fileLoadind = curManager.loadCuix(mainCuixFilePath);
            // On any status other than eOk, an empty array is returned and no unload is done.
            if(ZcUd.FilerStatus.eOk == fileLoadind)
            {
                Dictionary<String, ZcUd.Database> curCuixDict = curManager.InternalNamedDatabaseSet.NamedDicts;
                foreach (ZcUd.Database database in curCuixDict.Values)
                {
                    // The main file is excluded by an exact comparison of path strings.
                    if(database.CuixFilePathName != curManager.MainDatabase.CuixFilePathName)
                    {
                        strList.Add(database.CuixFilePathName);
                    }
                }
                curManager.unloadAllCuix();
            }
            return strList.ToArray();
        }
    }
}
