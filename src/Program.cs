using System;
using System.Windows;

using ZwBase;

namespace WelroVex
{
    public static class Program
    {
        /// <summary>
        /// WelroVex.exe /operation Migrate|Export|Import|Reset|SilentExport|SilentImport|SilentMigrate|Compare
        ///     /version ZALDELIX_2020 /language en_US [/product ZALDELIX] [/startup 0|1|2] [/path package.zip] [/handle hwnd]
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            WelroVexApp app = WelroVexApp.GetMigApp();
            ReadArguments(app, args);
            // 静默迁移 CUIX 时，配置文件的来源即当前版本
            if (AppOperation.SilentMigrate == app.Operation)
                app.FromVersion = app.CurrentVersion;

            // Compare takes the silent path even when silent mode is off.
            bool silent = app.IsSilentMode || AppOperation.Compare == app.Operation;
            try
            {
                if (silent)
                {
                    if (app.AppInitializeSilently())
                        app.RunSilently();
                }
                else if (app.AppInitialize())
                {
                    app.Run();
                }
            }
            catch (Exception ex)
            {
                // Exit code 1 marks failure to the caller in both silent and interactive runs.
                Environment.ExitCode = 1;
                if (silent)
                    app.SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                else
                {
                    ZwException zwEx = ex as ZwException;
                    MessageBoxUtility.MsgBox(zwEx != null ? zwEx.Description : ex.Message, MigResourceUtil.GetString("WelroVex"),
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            finally
            {
                // Finalization runs whether initialization failed, ran or threw.
                app.AppFinalize();
            }
        }

        /// <summary>
        /// 读取命令行参数；错误或缺少的参数保持未设置，由初始化拒绝
        /// </summary>
        private static void ReadArguments(WelroVexApp app, string[] args)
        {
            // Arguments are read in switch/value pairs; a trailing switch with no value is
            // ignored, an unknown switch skips its value too, and a repeated switch overwrites the
            // earlier one.
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i].ToLowerInvariant())
                {
                    case "/operation":
                        AppOperation opr;
                        // TryParse also accepts numeric text such as "99", which yields an
                        // undefined value; IsDefined rejects it.
                        if (Enum.TryParse(value, true, out opr) && Enum.IsDefined(typeof(AppOperation), opr))
                            app.Operation = opr;
                        break;
                    case "/version":
                        int key;
                        // The version name must map through ProductVerMgr to an integer key;
                        // otherwise CurrentVersion stays unset.
                        object verKey = ProductVerMgr.Instance().GetObject(value);
                        if (verKey != null && int.TryParse(verKey.ToString(), out key))
                            app.CurrentVersion = new ZwCadVer(key, value);
                        break;
                    case "/language":
                        AppLanguage lan;
                        if (Enum.TryParse(value, true, out lan) && Enum.IsDefined(typeof(AppLanguage), lan))
                            app.CurrentLanguage = lan;
                        break;
                    case "/product":
                        app.CurrentProduct = value;
                        break;
                    case "/startup":
                        int startup;
                        if (int.TryParse(value, out startup) && Enum.IsDefined(typeof(WhoStartup), startup))
                            app.StartupFrom = (WhoStartup)startup;
                        break;
                    case "/path":
                        app.PackPath = value;
                        break;
                    case "/handle":
                        int handle;
                        if (int.TryParse(value, out handle))
                            app.FeedbackHandle = handle;
                        break;
                }
            }
        }
    }
}
