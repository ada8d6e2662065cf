/*
 * Runs one session that moves user customization between installed versions, either through
 * dialogs or silently with result codes posted back to a caller window. A caller sets version,
 * language, product, operation and startup source through the properties. It then calls
 * AppInitialize or AppInitializeSilently, which build the shared migrate context and registry
 * profiles, and then Run or RunSilently, which dispatch on Operation. AppFinalize releases the
 * profiles at the end. Export and import, both dialog and silent, and the reset dialog load a
 * migrator factory by reflection from a DLL beside the executable. Registry values under the
 * product's user Config key gate silent sync, and an AutoMigrate value records migration state
 * between runs.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows;
using System.Runtime.InteropServices;
using System.Reflection;

using Microsoft.Win32;

using ZwBase;

using WelroVex.ManifestHandlers;

namespace WelroVex
{
    /// <summary>
    /// Used as a process-wide single instance obtained through GetMigApp; the constructor is
    /// protected, so outside code cannot create another one.
    /// </summary>
    public class WelroVexApp: IDisposable
    {
        /// <summary>
        /// Passed only as the file-name argument to CUIXPathHandler in SilentMigrate; the paths
        /// themselves are built from separate literals, so changing this does not change which file
        /// is read.
        /// </summary>
        private const string CUIX_STD = "ZWCADSTD.CUIX";
        private const string CUIX_365 = "ZALDELIX365.CUIX";
        #region Static and constants

        /// <summary>
        /// Created on the first GetMigApp call and returned by every later call.
        /// </summary>
        private static WelroVexApp sMigApp = null;

        /// <summary>
        /// The {0} placeholder receives the product display name in GetPackFileName, so a display
        /// name of Foo suggests Foo_Custom_Config_Package.zip.
        /// </summary>
        public static readonly string sDefaultExportFileName = "{0}_Custom_Config_Package.zip";
        public static readonly string sDefaultBackupFileName = "{0}_Custom_Settings.zip";
        /// <summary>
        /// Appended directly to the support path in LocalEvidenceXMLFilePath, so that path must
        /// already end with a separator.
        /// </summary>
        private static readonly string sLocalEvidenceXMLName = "zcsstatexml.evd";

        /// <summary>
        /// SilentFeedback uses this to send result codes to the caller's window; PostMessage queues
        /// the message and returns without waiting for it to be handled.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "PostMessage")]
        private static extern IntPtr PostMessage(int hWnd, int msg, IntPtr wParam, IntPtr lParam);
        #endregion | Static and constants |

        #region Members and Properties
        #region Mgr
        IMigratorManager m_migMgr = null;
        /// <summary>
        /// Set by LoadMigMgr from an instance created by reflection; it stays null for the Migrate,
        /// Compare and SilentMigrate operations, which never load the DLL.
        /// </summary>
        IMigratorFactory m_migFactory = null;
        Assembly m_migMgrAssembly = null;
        /// <summary>
        /// Created by either initialize method; most members dereference it without a null check,
        /// so one of them must run before Run, RunSilently or the path helpers.
        /// </summary>
        ZwCadMigrateContext m_migCtx = null;
        #endregion | Mgr |

        #region Current Context Info
        /// <summary>
        /// Read only by SilentMigrate, which passes it to each CUIX handler as the version the
        /// settings come from.
        /// </summary>
        private ZwCadVer m_fromVer = ZwCadVer.Unkown;
        private ZwCadVer m_curVer = ZwCadVer.Unkown;
        private AppLanguage m_curLan = AppLanguage.unknow;
        /// <summary>
        /// When set to kZwcad, AppInitialize writes a migration state at once and skips the
        /// running-process check.
        /// </summary>
        private WhoStartup m_startupFrom = WhoStartup.kClickNativeExe;
        private string m_curProduct = "ZALDELIX";

        public ZwCadMigrateContext MigrateContext
        {
            get
            {
                return m_migCtx;
            }
        }

        /// <summary>
        /// 配置文件的来源版本
        /// </summary>
        public ZwCadVer FromVersion
        {
            get { return m_fromVer; }
            set { m_fromVer = value; }
        }
        public ZwCadVer CurrentVersion
        {
            get { return m_curVer; }
            set { m_curVer = value; }
        }
        public AppLanguage CurrentLanguage
        {
            get { return m_curLan; }
            set { m_curLan = value; }
        }
        public WhoStartup StartupFrom
        {
            get { return m_startupFrom; }
            set { m_startupFrom = value; }
        }
        public string CurrentProduct
        {
            get { return m_curProduct; }
            set { m_curProduct = value; }
        }
        #endregion | Current Context Info |

        ZwProfiles m_regProfiles = null;
        
        public IMigratorFactory Factory
        {
            get { return m_migFactory; }
        }

        private IMigratorGUI m_userInterface = null;

        private string m_packPath = null;

        /// <summary>
        /// Starts as Invalid so both initialize methods reject a run whose operation was never set.
        /// </summary>
        private AppOperation m_appOpr = AppOperation.Invalid;
        public AppOperation Operation
        {
            get { return m_appOpr; }
            set { m_appOpr = value; }
        }

        public string ProductFullDisplayName
        {
            get
            {
                if(MigrateContext != null)
                    return MigrateContext.CurrentDisplayName;
                return string.Empty;
            }
        }

        /// <summary>
        /// Window handle held as an int; zero turns SilentFeedback into a no-op.
        /// </summary>
        private int m_feedbackHandle = 0;
        public int FeedbackHandle
        {
            get { return m_feedbackHandle; }
            set { m_feedbackHandle = value; }
        }

        public bool IsSilentMode
        {
            get
            {
                // Relies on the declared order of AppOperation: every value from SilentExport
                // through SilentMigrate, inclusive, counts as silent.
                if (AppOperation.SilentExport <= Operation && Operation <= AppOperation.SilentMigrate)
                    return true;
                return false;
            }
        }
        protected string LocalEvidenceXMLFilePath
        {
            get
            {
                // Builds the evidence file path from the current version and language; an empty
                // support path yields an empty result rather than the bare file name.
                string path = MigrateContext.SupportPath(MigrateContext.CurrentVersion, MigrateContext.CurrentLanguage, true);
                if(string.IsNullOrEmpty(path))
                {
                    return string.Empty;
                }
                return path + sLocalEvidenceXMLName;
            }
        }
        #endregion | Members and Properties |

        #region Singleton
        public static WelroVexApp GetMigApp()
        {
            if (null == sMigApp)
                sMigApp = new WelroVexApp();

            return sMigApp;
        }
        protected WelroVexApp()
        {

        }
        #endregion | Singleton |
        
        /// <summary>
        /// Returns false when a required property is unset, resources fail to load, or a Migrate
        /// run is declined in CheckFinshedMigrated; a missing product or a running instance is
        /// reported by throwing instead. Resources load before the context so localized messages
        /// exist for the exceptions below.
        /// </summary>
        public bool AppInitialize()
        {
            if (string.IsNullOrEmpty(CurrentProduct) ||
                ZwCadVer.Unkown.value() == CurrentVersion.value() ||
                AppLanguage.unknow == CurrentLanguage || 
                AppOperation.Invalid == Operation)
                return false;
 
            if (!InitialResource(CurrentLanguage))
                return false;
            
            // The interactive reporter is used here; the silent path uses SilentReporter instead.
            m_migCtx = new ZwCadMigrateContext(new ZwMigrateReporter(), CurrentVersion, CurrentLanguage, CurrentProduct);

            // WirteRegForMigrate keeps an already stored kMigrated, so this only replaces other
            // states with kNoNeedMigrated.
            if (WhoStartup.kZwcad == m_startupFrom)
                WirteRegForMigrate(MigrateState.kNoNeedMigrated);

            ZwCadMigrateContext.BasicProductInfo bpi = m_migCtx.CurBasicProductInfo;
            // Unlike the silent path, a missing install throws here for any product name, not only
            // the default one.
            if (null == bpi)
                throw new ApplicationConfigException(string.Format(MigResourceUtil.GetString("ProductNotInstalled"), CurrentVersion.value(), CurrentLanguage.ToString()));

            m_regProfiles = new ZwProfiles(m_migCtx);

            // Only other startup sources are checked for a running instance; a kZwcad start skips
            // this.
            if (WhoStartup.kZwcad != m_startupFrom)
                CheckIfProcessIsRunning(bpi);

            // For Migrate, CheckFinshedMigrated may ask the user to confirm overwriting settings
            // already migrated; declining ends initialization with false.
            if (AppOperation.Migrate == Operation && !CheckFinshedMigrated())
                return false;

            return true;
        }

        /// <summary>
        /// Reports each failure through SilentFeedback and returns false instead of throwing. The
        /// three try blocks let a disabled switch and a running process post their own codes, while
        /// anything unexpected posts sException.
        /// </summary>
        public bool AppInitializeSilently()
        {
            ZwCadMigrateContext.BasicProductInfo bpi = null;
            try
            {
                if (ZwCadVer.Unkown.value() == CurrentVersion.value() ||
                    AppLanguage.unknow == CurrentLanguage ||
                    string.IsNullOrEmpty(CurrentProduct))
                {
                    SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sParamError);
                    return false;
                }
     
                // The return value is ignored here, unlike in AppInitialize, so a language whose
                // resources fail to load still continues.
                InitialResource(CurrentLanguage);

                if (AppOperation.Invalid == Operation)
                {
                    SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sParamError);
                    return false;
                }

                m_migCtx = new ZwCadMigrateContext(new SilentReporter(this), CurrentVersion, CurrentLanguage, CurrentProduct);
                                 
                m_regProfiles = new ZwProfiles(m_migCtx);
                // Unlike AppInitialize, the profiles are also attached to the context.
                m_migCtx.Profiles = m_regProfiles; 

                bpi = m_migCtx.CurBasicProductInfo;
                // A missing install fails only for the default product name; other products
                // continue with a null bpi, which CheckIfProcessIsRunning then ignores.
                if (null == bpi && CurrentProduct.Equals("ZALDELIX", StringComparison.CurrentCultureIgnoreCase))
                {
                    SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                    return false;
                }
            }
            catch(Exception)
            {
                SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                return false;
            }

            // check CAD Sync Custom Setting Swichs
            try
            {
                // SilentMigrate skips both the registry switch check and the running-process check
                // below.
                if (AppOperation.SilentMigrate != Operation)
                {
                    CheckRegistrySwitch();
                }
            }
            catch(ZCSSyncSwitchIsOffException)
            {
                // This catch must stay before the general one, or the switch-off code would be
                // posted as sException.
                SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sSwitchIsOff);
                return false;
            }
            catch(Exception)
            {
                SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                return false;
            }

            // check if ZALDELIX is running
            try
            {
                if (AppOperation.SilentMigrate != Operation)
                {
                    CheckIfProcessIsRunning(bpi);
                }
            }
            catch (ApplicationIsRunningException)
            {
                SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sProcessRunning);
                return false;
            }
            catch (Exception)
            {
                SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                return false;
            }
            return true;
        }

        public void AppFinalize()
        {
            Dispose();
        }


        /// <summary>
        /// Throws ApplicationIsRunningException for the first process whose name matches the
        /// default product name or CurrentProduct, ignoring case. Returns normally when bpi or its
        /// install path is missing or no process matches.
        /// </summary>
        protected void CheckIfProcessIsRunning(ZwCadMigrateContext.BasicProductInfo bpi)
        {
            if (null == bpi)
                return;
            if (string.IsNullOrEmpty(bpi.installPath))
                return;

            Process[] processes = Process.GetProcesses();
            if (null == processes)
                return;

            // The fallback text has two placeholders, and both throw sites fill them with the same
            // name.
            string strMsg = MigResourceUtil.GetString("CloseZaldeLix");
            if (string.IsNullOrEmpty(strMsg))
                strMsg = "{0} is running, please close {1} and try again.";

            foreach (Process pro in processes)
            {
                if (null == pro)
                {
                    continue;
                }
                if(string.IsNullOrEmpty(pro.ProcessName))
                {
                    continue;
                }
                
                if (pro.ProcessName.Equals("ZALDELIX", StringComparison.CurrentCultureIgnoreCase)
                    || pro.ProcessName.Equals(CurrentProduct, StringComparison.CurrentCultureIgnoreCase))
                {
                    ProcessModule runProcM = null;
                    try
                    {
                        // Reading MainModule can throw for processes the caller cannot inspect,
                        // and such processes are skipped. A null module stops the scan without any
                        // exception.
                        runProcM = pro.MainModule;
                        if(null == runProcM)
                        {
                            break;
                        }
                    }
                    catch(Exception)
                    {
                        continue;
                    }
                    // An empty module file name or directory ends the whole check without
                    // throwing, even if later processes would match.
                    if (string.IsNullOrEmpty(runProcM.FileName))
                        return;

                    string dir = Path.GetDirectoryName(runProcM.FileName);
                    if (string.IsNullOrEmpty(dir))
                        return;

                    // Trim removes backslashes at both ends, so an install path of C:\Prog\
                    // matches the directory C:\Prog that GetDirectoryName returns.
                    string bpiDir = bpi.installPath.Trim(new char[] { '\\' });

                    // A match in the install directory names the installed product's display name;
                    // a matching process anywhere else still throws, but under the default product
                    // name.
                    if (dir.Equals(bpiDir, StringComparison.CurrentCultureIgnoreCase))
                        throw new ApplicationIsRunningException(bpi.displayName, string.Format(strMsg, bpi.displayName, bpi.displayName));

                    throw new ApplicationIsRunningException("ZALDELIX", string.Format(strMsg, "ZALDELIX", "ZALDELIX"));
                }
            }
        }

        /// <summary>
        /// Both SybleEnabled and CustomSettingSyncEnabled under the user Config key must exist and
        /// be nonzero, and otherwise ZCSSyncSwitchIsOffException is thrown, also when the key is
        /// missing. A missing context or user root throws a plain Exception, which
        /// AppInitializeSilently posts as sException.
        /// </summary>
        protected void CheckRegistrySwitch()
        {
            if(null == m_migCtx)
            {
                throw new Exception("error");
            }

            string strUserRoot = m_migCtx.ZwCadProductSettingUserConfigRegistryEntry(CurrentVersion, CurrentLanguage);
            if(string.IsNullOrEmpty(strUserRoot))
            {
                throw new Exception("error");
            }
            string strUserConfigRoot = strUserRoot + @"\Config";
            // The using block closes the key on every exit, including each throw below.
            using (Microsoft.Win32.RegistryKey hkCuConfig = ZwWinBase.SystemRegistry.OpenRegistry(strUserConfigRoot, true, false))
            {
                if (null == hkCuConfig)
                    throw new ZCSSyncSwitchIsOffException();

                object oSyncOwnSwitch = hkCuConfig.GetValue("SybleEnabled");
                if (null == oSyncOwnSwitch)
                    throw new ZCSSyncSwitchIsOffException();

                // The unboxing cast needs a DWORD value; a string or QWORD throws
                // InvalidCastException, which the caller reports as a general exception.
                if ((int)oSyncOwnSwitch == 0)
                    throw new ZCSSyncSwitchIsOffException();

                oSyncOwnSwitch = hkCuConfig.GetValue("CustomSettingSyncEnabled");

                if (null == oSyncOwnSwitch)
                    throw new ZCSSyncSwitchIsOffException();

                if ((int)oSyncOwnSwitch == 0)
                    throw new ZCSSyncSwitchIsOffException();
            }

        }
        /// <summary>
        /// Turns the enum name into a culture name by replacing underscores with hyphens, so a name
        /// like en_US becomes en-US. The CultureInfo constructor throws for unknown names, so it
        /// works here only as a validity check.
        /// </summary>
        protected bool InitialResource(AppLanguage lan)
        {
            string strLan = lan.ToString();
            strLan = strLan.Replace('_', '-');
            if (string.IsNullOrEmpty(strLan))
                return false;
            
            System.Globalization.CultureInfo zwLocale = null;
            try
            {
                zwLocale = new System.Globalization.CultureInfo(strLan);
            }
            catch(Exception)
            {
                return false;
            }

            try
            {
                // The constructor call is kept for what it does when built; a failure here or in
                // either resource load makes the method return false.
                new MigResourceUtil(strLan);
                ProductGUIDManager.LoadResource();
                ProductVerMgr.LoadResource();
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Posts the two values as the message parameters to FeedbackHandle under a fixed message
        /// number. Exceptions from posting are swallowed so that feedback never interrupts the
        /// operation.
        /// </summary>
        public void SilentFeedback(int wResult, int lResult)
        {
            if(0 != FeedbackHandle)
            {
                try
                {
                    PostMessage(FeedbackHandle, 4097, (IntPtr)wResult, (IntPtr)lResult);
                }
                catch(Exception)
                {
                }
            }
        }

        protected void SilentExport()
        {
            FileType migType = MigrateContext.MigrationConfig;
            // MigrationConfig is widened to every file type only for packing, then restored; the
            // restore is not in a finally block, so an exception from PackSilently leaves it set
            // to All.
            MigrateContext.MigrationConfig = FileType.All;

            MigrateContext.ExportSilently = true;

            // PackPath must already be set by the caller: for silent operations
            // GetPackFilePathFromUser returns null instead of showing a dialog.
            SilentOperation silentOpr = new SilentOperation(PackPath, LocalEvidenceXMLFilePath);
            silentOpr.PackSilently();

            MigrateContext.MigrationConfig = migType;
        }

        protected void SilentImport()
        {
            SilentOperation silentOpr = new SilentOperation(PackPath, LocalEvidenceXMLFilePath);
            silentOpr.DistributeSilently();
        }

        /// <summary>
        /// Gives both policies to Justice and maps its verdict to a result code posted through
        /// SilentFeedback; any verdict besides the four listed posts sEqual, and any exception
        /// posts sException.
        /// </summary>
        protected void SilentCompare()
        {
            try
            {
                List<ILCCPolicy> policys = new List<ILCCPolicy>()
                {
                    new ZCSFileExistsPolicy(PackPath),
                    new LocalEvidencePolicy(LocalEvidenceXMLFilePath, PackPath, MigrateContext.ZwCadProductProfileRegistryEntry(CurrentVersion, CurrentLanguage), MigrateContext.MigrationConfig)
                };

                eLCCResult lccRet = new Justice(policys).Adjudge();

                int cmpResult = SilentCallResult.sUnused;
                switch(lccRet)
                {
                    case eLCCResult.LocalWin:
                        cmpResult = SilentCallResult.sLocalIsNewer;
                        break;

                    case eLCCResult.CloudWin:
                        cmpResult = SilentCallResult.sCloudIsNewer;
                        break;
                    case eLCCResult.CloudBroken:
                        cmpResult = SilentCallResult.sCloudFileBroken;
                        break;
                    case eLCCResult.NotSure:
                        cmpResult = SilentCallResult.sNotSure;
                        break;
                    default:
                        cmpResult = SilentCallResult.sEqual;
                        break;
                }
                SilentFeedback(SilentCallResult.sUnused, cmpResult);
            }
            catch(Exception)
            {
                SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
            }
        }
        /// <summary>
        /// Converts up to three CUIX files in the user's config Support folder, in fixed order.
        /// Each existing file is processed by a handler into a temp copy under
        /// &lt;temp&gt;\V_L\Support\, where V is the version value and L the language name, and
        /// that copy is then written back over the original. Files already written back stay
        /// replaced if a later step throws.
        /// </summary>
        protected void SilentMigrate()
        {
            string tempCuiPath = Path.GetTempPath() + MigrateContext.CurrentVersion.value() +
                                 "_" + MigrateContext.CurrentLanguage.ToString() + "\\Support\\ZALDELIX.CUIX";

            string tempCuiStdPath = Path.GetTempPath() + MigrateContext.CurrentVersion.value() +
                                    "_" + MigrateContext.CurrentLanguage.ToString() + "\\Support\\ZWCADSTD.CUIX";

            string tempCui365Path = Path.GetTempPath() + MigrateContext.CurrentVersion.value() +
                                   "_" + MigrateContext.CurrentLanguage.ToString() + "\\Support\\ZALDELIX365.CUIX";

            try
            {
                #region ZALDELIX.CUIX
                // The config root is joined directly with Support\, so it must end with a
                // separator.
                string cuiPath = MigrateContext.ZwCadConfigFilesRoot(MigrateContext.CurrentVersion,
                                                                       MigrateContext.CurrentLanguage, true) + @"Support\ZALDELIX.CUIX";

                if(File.Exists(cuiPath))
                {
                    // Each file gets a fresh handler built from FromVersion and the shared
                    // context.
                    ZALDELIXProfilesMigrateHandlers cuiHandler = new ZALDELIXProfilesMigrateHandlers(this.FromVersion, MigrateContext, null);
                    cuiHandler.CUIXPathHandler(MigrateContext,
                                               cuiPath,
                                               tempCuiPath,
                                               "ZALDELIX.CUIX");

                    // Overwrites the original only when the handler produced the temp file.
                    CopyTempCuixToAppdata(tempCuiPath, cuiPath);
                }

                #endregion
                #region ZWCADSTD.CUIX
                string cuiStdPath = MigrateContext.ZwCadConfigFilesRoot(MigrateContext.CurrentVersion,
                                                                       MigrateContext.CurrentLanguage, true) + @"Support\ZWCADSTD.CUIX";

                if(File.Exists(cuiStdPath))
                {
                    ZALDELIXProfilesMigrateHandlers cuiStdHandler = new ZALDELIXProfilesMigrateHandlers(this.FromVersion, MigrateContext, null);
                    cuiStdHandler.CUIXPathHandler(MigrateContext,
                                                  cuiStdPath,
                                                  tempCuiStdPath,
                                                  CUIX_STD);

                    CopyTempCuixToAppdata(tempCuiStdPath, cuiStdPath);
                }
                #endregion
                #region ZALDELIX365.CUIX
                string cui365Path = MigrateContext.ZwCadConfigFilesRoot(MigrateContext.CurrentVersion,
                                                                       MigrateContext.CurrentLanguage, true) + @"Support\ZALDELIX365.CUIX";

                // A missing third file returns early, but the finally block still removes every
                // temp file.
                if(!File.Exists(cui365Path))
                {
                    return;
                }

                ZALDELIXProfilesMigrateHandlers cui365Handler = new ZALDELIXProfilesMigrateHandlers(this.FromVersion, MigrateContext, null);
                cui365Handler.CUIXPathHandler(MigrateContext,
                                              cui365Path,
                                              tempCui365Path,
                                              CUIX_365);

                CopyTempCuixToAppdata(tempCui365Path, cui365Path);

                #endregion
            }
            catch(Exception)
            {
                // The exception is only posted as a code and is not rethrown, so RunSilently sees
                // a normal return.
                SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
            }
            finally
            {
                // Cleanup runs on success, failure and early return alike, and deletes only the
                // temp files that exist.
                if(File.Exists(tempCuiPath))
                {
                    File.Delete(tempCuiPath);
                }

                if (File.Exists(tempCuiStdPath))
                {
                    File.Delete(tempCuiStdPath);
                }

                if (File.Exists(tempCui365Path))
                {
                    File.Delete(tempCui365Path);
                }
            }
        }

        /// <summary>
        /// Add registry value that switch on or off
        /// </summary>
        /// <param name="sTempCuiFilePath"></param>
        /// <param name="sCuiFilePath"></param>
        public void CopyTempCuixToAppdata(string sTempCuiFilePath, string sCuiFilePath)
        {
            // Does nothing at all, not even the copy, when the UpdateUserFile subkey cannot be
            // opened for writing. Otherwise it copies the temp file over the original when the
            // temp file exists, and sets ZwCuixMerge to 1 either way.
            string valueName = "ZwCuixMerge";
            // The user root key is joined directly with the subkey name, so it must end with a
            // backslash.
            string subKey = MigrateContext.GetUserRegistryRootKey() + "UpdateUserFile";

            RegistryKey key = Registry.CurrentUser?.OpenSubKey(subKey, true);
            if(key == null)
            {
            }
            else
            {
                try
                {
                    if(File.Exists(sTempCuiFilePath))
                    {
                        File.Copy(sTempCuiFilePath, sCuiFilePath, true);
                    }

                    // An int passed to SetValue without a kind is stored as a DWORD.
                    key.SetValue(valueName, 1);
                }
                finally
                {
                    // The key is closed even when File.Copy throws; the exception then reaches
                    // SilentMigrate's catch.
                    key.Close();
                }
            }
        }

        #region Implements
        /// <summary>
        /// Shows the window that matches Operation and blocks until it closes; once m_userInterface
        /// is set, later calls skip the switch.
        /// </summary>
        public void Run()
        {
            // Sets SharpZipLib's process-wide default code page to UTF-8, so zip entry names in
            // packs this run writes or reads use that encoding.
            ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = System.Text.Encoding.GetEncoding("utf-8").CodePage;
            if (null == m_userInterface)
            {
                switch (Operation)
                {
                    case AppOperation.Import:
                    case AppOperation.Export:
                        {
                            LoadMigMgr();
                            // This dialog is a Windows Forms form run with its own message loop;
                            // the migrate and reset windows are shown modally with ShowDialog.
                            m_userInterface = new frmIEDialog();
                            m_userInterface.Purpose = Operation;

                            System.Windows.Forms.Form form = m_userInterface as System.Windows.Forms.Form;
                            if (null == form)
                                throw new ApplicationRuntimeError("unexpected GUI object");
                            System.Windows.Forms.Application.Run(form);
                        }
                        break;

                    case AppOperation.Migrate:
                        {
                            // Migrate works from the context alone and does not load the migrator
                            // DLL.
                            m_userInterface = new frmMigrate(m_migCtx);
                            frmMigrate frm = m_userInterface as frmMigrate;
                            if (null == frm)
                                throw new ApplicationRuntimeError("unexpected GUI object");
                            frm.ShowDialog();
                            // Accepting records kMigrated; otherwise kNoNeedMigrated is written,
                            // which WirteRegForMigrate turns back into kMigrated when that is
                            // already stored.
                            if (frm.DialogResult.Value)
                                WirteRegForMigrate(MigrateState.kMigrated);
                            else
                                WirteRegForMigrate(MigrateState.kNoNeedMigrated);
                        }
                        break;

                    case AppOperation.Reset:
                        {
                            LoadMigMgr();
                            m_userInterface = new frmBackup(m_migCtx);
                            frmBackup frm = m_userInterface as frmBackup;
                            if (null == frm)
                                throw new ApplicationRuntimeError("unexpected GUI object");
                            frm.ShowDialog();
                            // After an accepted reset, kNeedMigrated is requested, but a stored
                            // kMigrated is kept by WirteRegForMigrate, so only other states
                            // change.
                            if (frm.DialogResult.Value)
                                WirteRegForMigrate(MigrateState.kNeedMigrated);
                        }
                        break;
                    default:
                        // An operation with no dialog, such as any silent one, throws here.
                        throw new InvalidOperationException("unrecognized operation");
                }
            }
            if (null == m_userInterface)
                throw new ApplicationRuntimeError("please run WelroVex.exe with \"/operation \"Migrate\"\", \"/operation \"Export\"\" or \"/operation \"Import\"\" parameter.");
        }

        /// <summary>
        /// Loads the sync item flags from the registry into MigrationConfig, then dispatches.
        /// Unknown operations do nothing, and any exception is posted as sException instead of
        /// propagating.
        /// </summary>
        public void RunSilently()
        {
			try
            {
                MigrateContext.MigrationConfig = GetSyncCustomSttingItemsFlag();
                switch (Operation)
                {
                    case AppOperation.SilentExport:
                        {
                            LoadMigMgr();
                            SilentExport();
                        }
                        break;
					
                    case AppOperation.SilentImport:
                        {
                            LoadMigMgr();
                            SilentImport();
                        }
                        break;

                    case AppOperation.Compare:
                        {
                            SilentCompare();
                        }
                        break;

                    case AppOperation.SilentMigrate:
                        {
                            // Overrides the registry flags so that only CUIX files take part.
                            MigrateContext.MigrationConfig = FileType.CUIX;
                            SilentMigrate();
                        }
                        break;
						

                    default:
                        break;
                }
			}
            catch(Exception)
            {
                SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
            }
        }
        #endregion | Implements |

        protected string GetMigratorMgrFactoryNameOfCurrentVersion()
        {
            // Accepts only versions whose key lies strictly between the Earlier and Later markers;
            // both markers themselves, and anything outside that range, throw
            // ApplicationConfigException.
            if ((m_curVer.key() > ZwCadVer.Earlier.key()) && (m_curVer.key() < ZwCadVer.Later.key()))
            {
                return "EvviBex.ZaldelixMigratorManagerFactory";
            }
            else
                throw new ApplicationConfigException("unsupported version");
        }

        /// <summary>
        /// Loads ZwMigMgr.dll from the directory of the executing assembly and creates the factory
        /// type named for the current version. Each failure throws with a message naming the DLL;
        /// after success, Factory returns the instance.
        /// </summary>
        public void LoadMigMgr()
        {
            if (null != m_migMgr)
                return;

            string strAsbMigMgrFile = Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(strAsbMigMgrFile))
                throw new FileNotExistsException(this.GetType().FullName, "LoadMigMgr", string.Format(MigResourceUtil.GetString("MissingFileX"), "ZwMigMgr.dll"));

            string strAsbPath = Path.GetDirectoryName(strAsbMigMgrFile);
            if (string.IsNullOrEmpty(strAsbPath))
                throw new FileNotExistsException(this.GetType().FullName, "LoadMigMgr", string.Format(MigResourceUtil.GetString("MissingFileX"), "ZwMigMgr.dll"));

            // TrimEnd keeps the path to a single separator before the DLL name, whether or not the
            // directory ends with one.
            string strMigMgrPath = strAsbPath.TrimEnd('\\') + @"\ZwMigMgr.dll";
            if (!File.Exists(strMigMgrPath))
                throw new FileNotExistsException(this.GetType().FullName, "LoadMigMgr", string.Format(MigResourceUtil.GetString("MissingFileX"), "ZwMigMgr.dll"));

            // Load failures usually appear as exceptions from LoadFile itself rather than as a
            // null result.
            m_migMgrAssembly = Assembly.LoadFile(strMigMgrPath);
            if (null == m_migMgrAssembly)
                throw new AssemblyException(this.GetType().FullName, "LoadMigMgr", string.Format(MigResourceUtil.GetString("FailToLoadFileX"), "ZwMigMgr.dll"));

            string strFactoryName = GetMigratorMgrFactoryNameOfCurrentVersion();
            // CreateInstance returns null when the assembly has no type with that full name.
            object tmpObject = m_migMgrAssembly.CreateInstance(strFactoryName);
            if (null == tmpObject)
                throw new AssemblyException(this.GetType().FullName, "LoadMigMgr", string.Format(MigResourceUtil.GetString("FailToLoadFileX"), "ZwMigMgr.dll"));

             // The created object must implement IMigratorFactory, or loading is treated as
             // failed.
             m_migFactory = tmpObject as IMigratorFactory;
             if (null == m_migFactory)
                throw new AssemblyException(this.GetType().FullName, "LoadMigMgr", string.Format(MigResourceUtil.GetString("FailToLoadFileX"), "ZwMigMgr.dll"));
        }

        public string PackPath
        {
            get
            {
                // On first read with no value, asks the user for a file; a cancelled dialog leaves
                // it null, so the next read asks again.
                if(string.IsNullOrEmpty(m_packPath))
                    m_packPath = GetPackFilePathFromUser();
                return m_packPath;
            }
            set
            {
                m_packPath = value;
            }
        }

        public string GetPackFilePathFromUser()
        {
            // Import picks an existing file, while Export and Reset pick a save target; any other
            // operation returns null without a dialog.
            switch(Operation)
            {
                case AppOperation.Import:
                    return GetSourcePackFileName();
                case AppOperation.Export:
                case AppOperation.Reset:
                    return GetPackFileName();
            }
            return null;
        }

        #region Private helpers

        private string GetPackFileName()
        {
            // Throws only when the default product is not installed; for other products the
            // suggested file name falls back to CurrentProduct.
            ZwCadMigrateContext.BasicProductInfo bpi = m_migCtx.CurBasicProductInfo;
            if (null == bpi && CurrentProduct.Equals("ZALDELIX", StringComparison.CurrentCultureIgnoreCase))
                throw new ApplicationConfigException(string.Format(MigResourceUtil.GetString("ProductNotInstalled"), m_curVer.value(), m_curLan.ToString()));

            string strProductName = (null == bpi) ? CurrentProduct : bpi.displayName;

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "";
            // Asks before replacing an existing zip, and returns null when the user cancels.
            dlg.OverwritePrompt = true;
            dlg.RestoreDirectory = true;
            dlg.DefaultExt = ".zip";
            dlg.Filter = "ZIP files (.zip)|*.zip";
            if(Operation == AppOperation.Export)
            {
                dlg.Title = MigResourceUtil.GetString("WelroVex") + " - " + MigResourceUtil.GetString("Exporting");
                dlg.FileName = string.Format(sDefaultExportFileName, strProductName);
            }
            else if(Operation == AppOperation.Reset)
            {
                dlg.Title = MigResourceUtil.GetString("WelroVex") + " - " + MigResourceUtil.GetString("RSDLGResetTitle");
                dlg.FileName = string.Format(sDefaultBackupFileName, strProductName);
            }
            if(dlg.ShowDialog().Value)
                return dlg.FileName;
            return null;
        }

        private string GetSourcePackFileName()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.FileName = "";
            dlg.RestoreDirectory = true;
            dlg.Title = MigResourceUtil.GetString("WelroVex") + " - " + MigResourceUtil.GetString("Importing");
            dlg.DefaultExt = ".zip";
            dlg.Filter = "ZIP files (.zip)|*.zip";
            dlg.Multiselect = false;
            if(dlg.ShowDialog().Value)
                return dlg.FileName;
            return null;
        }

        /// <summary>
        /// Reads SyncCustomSettingItems under the user Config key and uses the number directly as a
        /// FileType, so a stored 3 becomes (FileType)3 even when no member has that value. A
        /// missing key, a missing value, a non-DWORD value or any registry error yields
        /// FileType.Unkown.
        /// </summary>
        protected FileType GetSyncCustomSttingItemsFlag()
        {
            string regEntryUser = MigrateContext.ZwCadProductSettingUserConfigRegistryEntry(CurrentVersion, CurrentLanguage);
            if (!string.IsNullOrEmpty(regEntryUser))
            {
                string regRoot = regEntryUser + @"\Config";

               try
                {
                    using (Microsoft.Win32.RegistryKey regRootKey = ZwWinBase.SystemRegistry.OpenRegistry(regRoot, true, false))
                    {
                        if (null == regRootKey)
                            return FileType.Unkown;

                        object valObj = regRootKey.GetValue("SyncCustomSettingItems");
                        if (null == valObj)
                            return FileType.Unkown;

                        return (FileType)(int)valObj;
                    }
                }
                catch(Exception)
                {

                }
            }

            return FileType.Unkown;
        }

        #endregion | Private helpers |

        #region Disposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the registry profiles are released; the context and the loaded assembly stay as
        /// they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if(disposing)
            {
                if(null != m_regProfiles)
                {
                    m_regProfiles.Dispose();
                    m_regProfiles = null;
                }
            }
        }
        #endregion | Disposable |
        #region Migate state on ZALDELIX Starting up
        /*
         * Write Migrate State to Registry
         */
        protected void WirteRegForMigrate(MigrateState state)
        {
            // Never lowers a stored kMigrated: if AutoMigrate already holds it, that value is
            // written back whatever state was passed. Failures go to HandleSysException instead of
            // propagating to the caller.
            try
            {
                string regRootKey = m_migCtx.ZwCadProductRegistryRootEntry(CurrentVersion, CurrentLanguage);

                Microsoft.Win32.RegistryKey migStateRootKey = ZwWinBase.SystemRegistry.OpenRegistry(regRootKey, false, true);
                if (null != migStateRootKey)
                {
                    try
                    {
                        object val = migStateRootKey.GetValue("AutoMigrate");
                        if (null != val)
                        {
                            // The unboxing cast needs a DWORD; any other value kind throws and is
                            // handled in the catch below.
                            MigrateState savedState = (MigrateState)val;
                            if (MigrateState.kMigrated == savedState)
                                state = MigrateState.kMigrated;
                        }

                        migStateRootKey.SetValue("AutoMigrate", (int)state, RegistryValueKind.DWord);
                    }
                    finally
                    {
                        migStateRootKey.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(m_migCtx, ex);
            }

        }

        /*
         * Check Has Finshed Migrated on ZALDELIX Startup.
         */
        protected bool CheckFinshedMigrated()
        {
            // Returns true when migration may go ahead. A missing AutoMigrate value is first set
            // to kNeedMigrated; a stored kMigrated asks the user to confirm overwriting, and
            // Cancel gives false. A missing root key or any exception also gives false.
            try
            {
                string regRootKey = m_migCtx.ZwCadProductRegistryRootEntry(CurrentVersion, CurrentLanguage);

                Microsoft.Win32.RegistryKey regRoot = ZwWinBase.SystemRegistry.OpenRegistry(regRootKey, false, false);
                if (null == regRoot)
                    return false;

                object val = regRoot.GetValue("AutoMigrate");
                if (null == val)
                {
                    // An int passed without a value kind is stored as a DWORD, the same kind
                    // WirteRegForMigrate writes.
                    regRoot.SetValue("AutoMigrate", (int)MigrateState.kNeedMigrated);
                    regRoot.Close();
                    return true;
                }
                regRoot.Close();

                // bpi is not checked here because AppInitialize has already thrown for a missing
                // product before calling this.
                ZwCadMigrateContext.BasicProductInfo bpi = m_migCtx.CurBasicProductInfo;
                MigrateState state = (MigrateState)val;
                if (MigrateState.kMigrated == state)
                {
                    MessageBoxResult result = MessageBoxUtility.MsgBox(string.Format(MigResourceUtil.GetString("OverrideSettingsWranning"), bpi.displayName),
                        MigResourceUtil.GetString("MigrateCustomSettings"), MessageBoxButton.OKCancel, MessageBoxImage.Question);
                    if (MessageBoxResult.OK != result)
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(m_migCtx, ex);
                return false;
            }
        }

        #endregion
    }

}
