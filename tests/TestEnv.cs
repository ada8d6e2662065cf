using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;
using Xunit;
using ZwBase;

// the program's singletons, the registry and the AppData folders are shared by all tests
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelroVex.Tests
{
    /// <summary>
    /// Log media of the tests: keeps what it is told and lets the job go on.
    /// </summary>
    public class RecordingReporter : IZwMigrateReporter
    {
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Events = new List<string>();

        public ExceptionResult Noise(IException e) { RecordSilently(e); return ExceptionResult.En_SingleStep; }
        public ExceptionResult SystemNoise(Exception se) { RecordError(se.Message); return ExceptionResult.En_SingleStep; }
        public void RecordSilently(IException e) { Errors.Add(e.Description); }
        public void RecordEvent(string message) { Events.Add(message); }
        public void RecordWarning(string message) { Errors.Add(message); }
        public void RecordError(string message) { Errors.Add(message); }
        public void Flush(string logFileName) { }
        public void ResetRecord() { Errors.Clear(); Events.Clear(); }
    }

    /// <summary>
    /// ZALDELIX products written into the (Mono) registry the way an installer leaves them.
    /// tests/run.sh points HOME (HKCU, AppData) and MONO_REGISTRY_PATH (HKLM) at fresh folders.
    /// </summary>
    public static class TestEnv
    {
        static TestEnv()
        {
            new MigResourceUtil("en-US");
            ProductGUIDManager.LoadResource();
            ProductVerMgr.LoadResource();
        }

        public static ZwCadVer Ver(string name)
        {
            return new ZwCadVer(Convert.ToInt32(ProductVerMgr.Instance().GetObject(name)), name);
        }

        /// <summary>
        /// A context of the current ZALDELIX_2020 en_US, installed, with an empty registry and config root.
        /// </summary>
        public static ZwCadMigrateContext Context(RecordingReporter reporter = null)
        {
            Reset();
            ZwCadMigrateContext ctx = new ZwCadMigrateContext(reporter ?? new RecordingReporter(), Ver("ZALDELIX_2020"), AppLanguage.en_US, "ZALDELIX");
            Install(ctx, ctx.CurrentVersion, "ZALDELIX 2020", true);
            WelroVexApp app = WelroVexApp.GetMigApp();
            app.CurrentVersion = ctx.CurrentVersion;
            app.CurrentLanguage = ctx.CurrentLanguage;
            app.FromVersion = Ver("ZALDELIX_2019");
            return ctx;
        }

        /// <summary>
        /// Writes the uninstall key (named by ProductGUID) and, if asked, the HKCU key of the version.
        /// </summary>
        public static void Install(ZwCadMigrateContext ctx, ZwCadVer ver, string displayName, bool withUserKey)
        {
            string uninstall = ctx.ZwCadProductInfoRegistry64Entry() + ZwCADProductId.ProductID(ver, ctx.CurrentLanguage);
            using (RegistryKey key = ZwWinBase.SystemRegistry.OpenRegistry(uninstall, false, true))
            {
                key.SetValue("DisplayName", displayName);
                key.SetValue("DisplayVersion", "20.0.1");
                key.SetValue("InstallLocation", Path.Combine(Path.GetTempPath(), displayName));
            }
            if (withUserKey)
                ZwWinBase.SystemRegistry.OpenRegistry(ctx.ZwCadProductRegistryRootEntry(ver, ctx.CurrentLanguage), false, true).Close();
        }

        /// <summary>
        /// Removes every product key and the ZALDELIX config folders.
        /// </summary>
        public static void Reset()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\EVNOTEC", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall", false);
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EvnoTec");
            if (Directory.Exists(root))
                Directory.Delete(root, true);
        }
    }
}
