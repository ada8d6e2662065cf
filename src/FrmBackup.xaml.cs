using System;
using System.Windows;

namespace WelroVex
{
    /// <summary>
    /// Interaction logic for frmBackup.xaml
    /// 重置界面：先把当前配置备份成配置包，再重置当前版本的配置
    /// </summary>
    public partial class frmBackup : Window, IMigratorGUI
    {
        private ZwCadMigrateContext m_migCtx = null;

        /// <summary>
        /// 重置界面
        /// </summary>
        /// <param name="ctx"></param>
        public frmBackup(ZwCadMigrateContext ctx)
        {
            InitializeComponent();

            m_migCtx = ctx;
            LoadDialogResources();

            //窗口在屏幕中间显示
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// 加载资源
        /// </summary>
        private void LoadDialogResources()
        {
            Icon                = MigResourceUtil.GetWpfIco("MigrateIco");

            Title               = MigResourceUtil.GetString("WelroVex");
            labTitle.Text       = MigResourceUtil.GetString("RSDLGResetTitle");
            labResetPrompt.Text = string.Format(MigResourceUtil.GetString("RSDLGResetPrompt"), WelroVexApp.GetMigApp().ProductFullDisplayName);

            btnOk               .Content = MigResourceUtil.GetString("OKButton");
            btnCancel           .Content = MigResourceUtil.GetString("CancelButton");
        }

        /// <summary>
        /// 功能类型
        /// </summary>
        public AppOperation Purpose
        {
            get { return AppOperation.Reset; }
            // Purpose is fixed; the setter ignores the value.
            set { ; }
        }

        /// <summary>
        /// 备份当前配置，成功后重置
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            WelroVexApp app = WelroVexApp.GetMigApp();

            // 没有选择备份文件
            string path = app.PackPath;
            // Without a pack path nothing is backed up or reset.
            if (string.IsNullOrEmpty(path))
            {
                DialogResult = false;
                return;
            }

            try
            {
                // This sets the shared context to back up every file type, and the value stays
                // changed after this dialog.
                m_migCtx.MigrationConfig = FileType.All;
                IZwAppConfigPacker packer = app.Factory.CreatePacker(path, m_migCtx, 9, new ProgressService(0, 100, 1));
                packer.UseMultithread = false;
                // The registry is deleted only after Packup returns Succeed; a failed or thrown
                // backup leaves the configuration as it is.
                if (MigResult.Succeed != packer.Packup())
                {
                    DialogResult = false;
                    return;
                }

                MigrateRegistryUtility.DeleteRegistry(m_migCtx);
            }
            catch (Exception ex)
            {
                // 备份失败则不重置
                ExceptionHandlerUtility.HandleSysException(m_migCtx, ex);
                // The user sees the failure message, and the dialog closes with false.
                MessageBoxUtility.MsgBox(string.Format(MigResourceUtil.GetString("LogFailResult"), MigResourceUtil.GetString("RSDLGResetTitle")) + "\n" + ex.Message,
                    MigResourceUtil.GetString("WelroVex"), MessageBoxButton.OK, MessageBoxImage.Error);
                DialogResult = false;
                return;
            }

            // Setting DialogResult closes the dialog.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
