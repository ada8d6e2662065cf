/*
 * Runs the migration dialog, where the user picks an earlier installed product and the categories
 * of files to bring over from it. The constructor fills in localized texts and icons, stores a
 * FileType flag in each category checkbox's Tag, and then builds the product list, enables the
 * checkboxes the chosen version supports and applies default selections. The context's
 * MigrationConfig flag set is the shared state: RefreshMigrateSelection copies it onto the
 * checkboxes or rebuilds it from them. OK records the source version, writes the checkboxes back
 * into the context and opens the import/export dialog for the migration.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ZwBase;

namespace WelroVex
{
    /// <summary>
    /// Interaction logic for frmMigrate.xaml
    /// </summary>
    public partial class frmMigrate : Window, IMigratorGUI
    {
        /// <summary>
        /// Migration context shared by every handler. Its MigrationConfig holds the selected
        /// categories between events, and all refreshes read or write it.
        /// </summary>
        private ZwCadMigrateContext m_migCtx   = null;
        /// <summary>
        /// While false, chbSelectAll_Click returns at once. RefreshMigrateSelection clears it
        /// around its own assignment to chbSelectAll.IsChecked, so that setting the box in code
        /// does not rewrite MigrationConfig.
        /// </summary>
        private bool                m_bUserCheckSelAll = true;
        /// <summary>
        /// 迁移界面
        /// </summary>
        /// <param name="ctx"></param>
        public frmMigrate(ZwCadMigrateContext ctx)
        {
            // Must come first, because the named controls used below are created here.
            InitializeComponent();
            LoadDialogResources();

            // The context is stored before the two calls below, which both read it and throw a
            // LogicalException if it is missing.
            m_migCtx = ctx;
            // Must run before InitializeUIState: EnableCheckboxes casts each checkbox's Tag to
            // FileType, and unboxing a null Tag would throw.
            InitCheckButtonEventHandler();
            // Can throw NoEarlierVersionFound or end the process when no matching earlier product
            // exists, so the window may never be shown.
            InitializeUIState();

            //窗口在屏幕中间显示
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }
        /// <summary>
        /// 加载资源
        /// </summary>
        private void LoadDialogResources()
        {
            // Every caption, tooltip and image is looked up by resource key, so changing the shown
            // text means changing the resources, not this method.
            Icon            = MigResourceUtil.GetWpfIco("MigrateIco");

            labTitle.Text   = MigResourceUtil.GetString("MDLGWindowName");
            Title           = MigResourceUtil.GetString("MDLGTitle");

            labInstalledProducts.Content = MigResourceUtil.GetString("MDLGMigrateFrom");
            // string.Format puts the running application's full display name into the prompt's
            // format placeholder.
            labMigratePrompt .Text = string.Format(MigResourceUtil.GetString("MDLGMigratePrompt"), WelroVexApp.GetMigApp().ProductFullDisplayName);
            labCancelMigratePrompt.Text = MigResourceUtil.GetString("MDLGCancelMigratePrompt");

            // 复选框
            grpMigFlags         .Content = MigResourceUtil.GetString("MDLGMigrateSettings");
            grpGUISettings      .Content = MigResourceUtil.GetString("MDLGUISettings");
            grpGraphicDefFiles  .Content = MigResourceUtil.GetString("MDLGGraphicDefinition");
            grpOtherSettngs     .Content = MigResourceUtil.GetString("MDLGOtherSettings");
            grpUsage            .Content = MigResourceUtil.GetString("MDLGUsage");
            grpPlotSettings     .Content = MigResourceUtil.GetString("MDLGPlotSettings");

            // The category checkboxes show only an image, so their names are carried by tooltips.
            // Select all is the one that gets text Content.
            chbUserProfiles     .ToolTip = MigResourceUtil.GetString("MDLGUserProfiles");
            chbToolpalette      .ToolTip = MigResourceUtil.GetString("MDLGToolpalette");
            chbFontAndShape     .ToolTip = MigResourceUtil.GetString("MDLGFontAndShapes");
            chbLinetype         .ToolTip = MigResourceUtil.GetString("MDLGLinetype");
            chbPatternType      .ToolTip = MigResourceUtil.GetString("MDLGHatchPatterns");
            chbMLineStyle       .ToolTip = MigResourceUtil.GetString("MDLGMlinestyle");
            chbScaleDef         .ToolTip = MigResourceUtil.GetString("MDLGIniTypeSet");
            chbCmdAlias         .ToolTip = MigResourceUtil.GetString("MDLGCommandAlias");
            chbDWGTemplate      .ToolTip = MigResourceUtil.GetString("MDLGDWGTemplate");
            chbFontReplaceMapping.ToolTip = MigResourceUtil.GetString("MDLGFontReplaceMapping");
            chbPlotConfig       .ToolTip = MigResourceUtil.GetString("MDLGPlotSetting");
            chbPrintStyle       .ToolTip = MigResourceUtil.GetString("MDLGPrintStyle");
            chbPlotstamp        .ToolTip = MigResourceUtil.GetString("MDLGPlotStamp");
            chbSelectAll        .Content = MigResourceUtil.GetString("MDLGSelAll");
            chbCUIX             .ToolTip = MigResourceUtil.GetString("MDLGCUIX");
            chbCustomDic        .ToolTip = MigResourceUtil.GetString("MDLGCustomDictionary");

            btnOk               .Content = MigResourceUtil.GetString("OKButton");
            btnCancel           .Content = MigResourceUtil.GetString("CancelButton");

            // checkbox 图片
            chbUserProfilesImg      .Source = MigResourceUtil.GetBitmapSource("User_Profiles", new System.Drawing.Size(16, 16));
            // All checkbox images are requested at the same 16x16 size as the user profiles image
            // above, so they line up in the list.
            chbCUIXImg              .Source = MigResourceUtil.GetBitmapSource("CUIX", new System.Drawing.Size(16, 16));
            chbToolpaletteImg       .Source = MigResourceUtil.GetBitmapSource("Toolpalette_settings", new System.Drawing.Size(16, 16));
            chbCmdAliasImg          .Source = MigResourceUtil.GetBitmapSource("Command_alias", new System.Drawing.Size(16, 16));
            chbDWGTemplateImg       .Source = MigResourceUtil.GetBitmapSource("Template", new System.Drawing.Size(16, 16));
            chbFontReplaceMappingImg.Source = MigResourceUtil.GetBitmapSource("Font_replace_mapping", new System.Drawing.Size(16, 16));
            chbFontAndShapeImg      .Source = MigResourceUtil.GetBitmapSource("Font_and_shapes", new System.Drawing.Size(16, 16));
            chbLinetypeImg          .Source = MigResourceUtil.GetBitmapSource("Linetype", new System.Drawing.Size(16, 16));
            chbPatternTypeImg       .Source = MigResourceUtil.GetBitmapSource("Hatch_patterns", new System.Drawing.Size(16, 16));
            chbMLineStyleImg        .Source = MigResourceUtil.GetBitmapSource("Mlinestyle", new System.Drawing.Size(16, 16));
            chbPrintStyleImg        .Source = MigResourceUtil.GetBitmapSource("Print_style", new System.Drawing.Size(16, 16));
            chbPlotstampImg         .Source = MigResourceUtil.GetBitmapSource("Plot_stamp", new System.Drawing.Size(16, 16));
            chbPlotConfigImg        .Source = MigResourceUtil.GetBitmapSource("Plot_setting", new System.Drawing.Size(16, 16));
            chbScaleDefImg          .Source = MigResourceUtil.GetBitmapSource("IniTypeSet", new System.Drawing.Size(16, 16));
            chbCustomDicImg         .Source = MigResourceUtil.GetBitmapSource("Custom_dictionary", new System.Drawing.Size(16, 16));
        }

        /// <summary>
        /// 指定控件到迁移的文件类型对应关系
        /// </summary>
        protected void InitCheckButtonEventHandler()
        {
            // 控件 相应的文件类型绑定
            chbUserProfiles     .Tag = FileType.UserProfiles;
            // Each Tag holds the FileType bits its checkbox stands for. MigConfigChanged sets or
            // clears exactly these bits, and EnableCheckboxes tests them against the migratable
            // set.
            chbToolpalette      .Tag = FileType.ToolPalette;
            chbFontAndShape     .Tag = FileType.FontAndShape;
            chbLinetype         .Tag = FileType.Linetype;
            chbPatternType      .Tag = FileType.PatternType;
            chbMLineStyle       .Tag = FileType.MlineStyle;
            chbScaleDef         .Tag = FileType.IniTypeSet;
            chbCmdAlias         .Tag = FileType.CmdAlias;
            chbDWGTemplate      .Tag = FileType.DWGTemplate;
            chbFontReplaceMapping.Tag = FileType.FontReplaceMapping;
            // The plot setting box carries two flags, so one click sets or clears both PlotConfig
            // and Pmp. HasFlag on this combined value is true only when both bits are present, so
            // the box is enabled only if both can be migrated.
            chbPlotConfig       .Tag = FileType.PlotConfig | FileType.Pmp;
            chbPrintStyle       .Tag = FileType.PrintStyle;
            chbPlotstamp        .Tag = FileType.PlotStamp;
            chbCUIX             .Tag = FileType.CUIX;
            chbCustomDic        .Tag = FileType.CustomDictionary;

            // All fifteen category boxes share one handler that works from the Tag alone, so a new
            // category needs a Tag and this wiring, plus lines in RefreshMigrateSelection and
            // EnableCheckboxes.
            chbUserProfiles     .Click += MigConfigChanged;
            chbToolpalette      .Click += MigConfigChanged;
            chbFontAndShape     .Click += MigConfigChanged;
            chbLinetype         .Click += MigConfigChanged;
            chbPatternType      .Click += MigConfigChanged;
            chbMLineStyle       .Click += MigConfigChanged;
            chbScaleDef         .Click += MigConfigChanged;
            chbCmdAlias         .Click += MigConfigChanged;
            chbDWGTemplate      .Click += MigConfigChanged;
            chbFontReplaceMapping.Click += MigConfigChanged;
            chbPlotConfig       .Click += MigConfigChanged;
            chbPrintStyle       .Click += MigConfigChanged;
            chbPlotstamp        .Click += MigConfigChanged;
            chbCUIX             .Click += MigConfigChanged;
            chbCustomDic        .Click += MigConfigChanged;
        }

        /// <summary>
        /// 迁移类型设置
        /// </summary>
        protected void MigConfigChanged(object sender, EventArgs e)
        {
            // Ignores senders that are not a CheckBox or have no Tag.
            if (sender == null) return ;

            CheckBox  ckb = sender as CheckBox;
            if (ckb == null || ckb.Tag == null) return ;

            // Worked example: with MigrationConfig = Linetype|CmdAlias, unchecking the linetype
            // box runs &= ~Linetype and leaves CmdAlias. A null (indeterminate) IsChecked falls to
            // the clearing branch.
            FileType fm = (FileType)(ckb.Tag);
            if (ckb.IsChecked == true)
            {
                m_migCtx.MigrationConfig |= fm;
            }
            else
            {
                m_migCtx.MigrationConfig &= ~fm;
            }
            
            // The controls are read back from the context, so the user profiles rule and the
            // select-all state are applied right after the click.
            RefreshMigrateSelection(true);
        }

        /// <summary>
        /// 功能类型
        /// </summary>
        public AppOperation Purpose
        {
            // Always reports Migrate. The setter exists only to satisfy the interface and discards
            // the assigned value.
            get { return AppOperation.Migrate; }
            set{ ; }
        }

        #region Privates
        /// <summary>
        /// 刷新产品显示列表
        /// </summary>
        protected void RefreshInstalledProducts()
        {
            // Precondition: the context must be set. The "Initialize" text names the calling
            // stage, not this method.
            if (m_migCtx == null) throw new LogicalException(this.GetType().FullName, "Initialize", "missing migrate context");
            
            ZwCadMigrateContext.BasicProductInfo[] list = m_migCtx.InstalledProcucts;
            if (list == null) throw new LogicalException(this.GetType().FullName, "Initialize", "no product was installed");

            // Forces a layout pass on the combo box before its items are rebuilt.
            cbInstalledProducts.UpdateLayout();

            // [BUG #269]：迁移功能产品版本列表不能包含与当前运行CAD版本平台不符（32未位和64位）的
            cbInstalledProducts.Items.Clear();
            // Set when at least one otherwise matching product was skipped only because its
            // platform (bitness) differs from the running one.
            bool bTypeTips = false;
            foreach (ZwCadMigrateContext.BasicProductInfo pi in list)
            {
                // Keeps only products with the current language, the current edition and a version
                // key lower than the current version's. Null entries and everything else are
                // skipped silently. Kept items are added in list order, and the last one becomes
                // the default selection.
                if (pi == null || (pi.appLan == m_migCtx.CurrentLanguage && pi.appVer.key() < m_migCtx.CurrentVersion.key() && pi.edition == m_migCtx.CurBasicProductInfo.edition) == false) continue;
                // Example: the current build is 64-bit and an older, same-language, same-edition
                // 32-bit install is found. It is not listed, but bTypeTips is set so the user can
                // be told why.
                if (pi.platform != m_migCtx.CurBasicProductInfo.platform) { bTypeTips = true; continue;}

                cbInstalledProducts.Items.Add(new InstalledProductObject(pi.appVer, pi.appLan, pi.displayName));
            }

            // With nothing listed there are three outcomes: a platform mismatch shows a warning
            // and ends the process, a launch not from kZwcad throws, and a launch from kZwcad ends
            // the process silently.
            if (cbInstalledProducts.Items.Count <= 0)
            {
                if (bTypeTips)
                {
                    MessageBoxUtility.MsgBox(MigResourceUtil.GetString("VersionTypeInconsistent"), MigResourceUtil.GetString("WelroVex"),
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    // Environment.Exit ends the whole process, so no code after it runs.
                    Environment.Exit(0);
                }

                if  (WhoStartup.kZwcad !=  WelroVexApp.GetMigApp().StartupFrom)
                { 
                    throw new NoEarlierVersionFound(); 
                } 
                else  
                { 
                    Environment.Exit(0);
                }
            }

            // 把最后一项作为默认选项
            cbInstalledProducts.SelectedIndex = cbInstalledProducts.Items.Count - 1;

        }

        /// <summary>
        /// 改变CKb选择情况
        /// </summary>
        protected void RefreshMigrateSelection(bool bCtxToCtrl)
        {
            // bCtxToCtrl true copies MigrationConfig onto the checkboxes; false rebuilds
            // MigrationConfig from them.
            if (m_migCtx == null) throw new LogicalException(this.GetType().FullName, "Initialize", "missing migrate context");

            if (bCtxToCtrl)
            {
                // 上下文到控件对应关系
                chbUserProfiles     .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.UserProfiles);
                chbFontAndShape     .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.FontAndShape);
                chbLinetype         .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.Linetype);
                chbPatternType      .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.PatternType);
                chbMLineStyle       .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.MlineStyle);
                chbScaleDef         .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.IniTypeSet);
                chbCmdAlias         .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.CmdAlias);
                chbDWGTemplate      .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.DWGTemplate);
                chbFontReplaceMapping.IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.FontReplaceMapping);
                // The checked state follows the PlotConfig bit alone, although the box's Tag also
                // includes Pmp.
                chbPlotConfig       .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.PlotConfig);
                chbPrintStyle       .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.PrintStyle);
                chbPlotstamp        .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.PlotStamp);
                chbCustomDic        .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.CustomDictionary);

                chbCUIX             .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.CUIX);
                chbToolpalette      .IsChecked = m_migCtx.MigrationConfig.HasFlag(FileType.ToolPalette);

                // Checking CUIX or tool palette also shows user profiles as checked, even if the
                // context lacks that bit. The bit is added to the context the next time the copy
                // runs in the other direction, as in Migrate.
                if (chbCUIX.IsChecked == true || chbToolpalette.IsChecked == true)
                {
                    chbUserProfiles.IsChecked = true;
                }

                m_bUserCheckSelAll = false;
                // Select all appears checked only when the config equals the migratable set
                // exactly. An extra bit or a missing one leaves it clear. With no product selected
                // the comparison is against FileType.Unkown.
                chbSelectAll        .IsChecked = GetMigratableTypes() == m_migCtx.MigrationConfig;
                m_bUserCheckSelAll = true;
            }
            else
            {
                // 控件到上下文对应关系
                FileType fileMigration = FileType.Unkown;
                // Builds the config from scratch starting with FileType.Unkown, so any bit that no
                // checkbox stands for is dropped when it is written back.
                if (chbUserProfiles     .IsChecked == true) fileMigration |= FileType.UserProfiles;
                if (chbToolpalette      .IsChecked == true) fileMigration |= FileType.ToolPalette;
                if (chbFontAndShape     .IsChecked == true) fileMigration |= FileType.FontAndShape;
                if (chbLinetype         .IsChecked == true) fileMigration |= FileType.Linetype;
                if (chbPatternType      .IsChecked == true) fileMigration |= FileType.PatternType;
                if (chbMLineStyle       .IsChecked == true) fileMigration |= FileType.MlineStyle;
                if (chbScaleDef         .IsChecked == true) fileMigration |= FileType.IniTypeSet;
                if (chbCmdAlias         .IsChecked == true) fileMigration |= FileType.CmdAlias;
                if (chbDWGTemplate      .IsChecked == true) fileMigration |= FileType.DWGTemplate;
                if (chbFontReplaceMapping.IsChecked == true) fileMigration |= FileType.FontReplaceMapping;
                // Adds both PlotConfig and Pmp, the same bits as this box's Tag.
                if (chbPlotConfig       .IsChecked == true) fileMigration |= FileType.PlotConfig | FileType.Pmp;
                if (chbPrintStyle       .IsChecked == true) fileMigration |= FileType.PrintStyle;
                if (chbPlotstamp        .IsChecked == true) fileMigration |= FileType.PlotStamp;
                if (chbCUIX             .IsChecked == true) fileMigration |= FileType.CUIX;
                if (chbCustomDic        .IsChecked == true) fileMigration |= FileType.CustomDictionary;

                // Replaces the whole MigrationConfig, not just the changed bits.
                m_migCtx.MigrationConfig = fileMigration;
            }
        }

        /// <summary>
        /// 取得可设置迁移类型
        /// </summary>
        protected FileType GetMigratableTypes()
        {
            // Without a selected product nothing can be migrated, so FileType.Unkown comes back.
            // Otherwise the context works out the set from the selected version and language.
            InstalledProductObject obj = cbInstalledProducts.SelectedItem as InstalledProductObject;
            if (obj == null) return FileType.Unkown;

            ZwCadVer    ver = obj.Version  ;
            AppLanguage lan = obj.Language ;

            return m_migCtx.GetMigratableTypes(ver, lan);
        }

        /// <summary>
        /// 设置复选框状态
        /// </summary>
        protected void EnableCheckboxes()
        {
            //设置复选框状态（可用或不可用）
            FileType type = GetMigratableTypes();
            // A box is enabled only if the migratable set holds every bit of its Tag.
            chbUserProfiles     .IsEnabled = type.HasFlag((FileType)chbUserProfiles     .Tag);
            chbToolpalette      .IsEnabled = type.HasFlag((FileType)chbToolpalette      .Tag);
            chbFontAndShape     .IsEnabled = type.HasFlag((FileType)chbFontAndShape     .Tag);
            chbLinetype         .IsEnabled = type.HasFlag((FileType)chbLinetype         .Tag);
            chbPatternType      .IsEnabled = type.HasFlag((FileType)chbPatternType      .Tag);
            chbMLineStyle       .IsEnabled = type.HasFlag((FileType)chbMLineStyle       .Tag);
            chbScaleDef         .IsEnabled = type.HasFlag((FileType)chbScaleDef         .Tag);
            chbCmdAlias         .IsEnabled = type.HasFlag((FileType)chbCmdAlias         .Tag);
            chbDWGTemplate      .IsEnabled = type.HasFlag((FileType)chbDWGTemplate      .Tag);
            chbFontReplaceMapping.IsEnabled = type.HasFlag((FileType)chbFontReplaceMapping.Tag);
            chbPlotConfig       .IsEnabled = type.HasFlag((FileType)chbPlotConfig       .Tag);
            chbPrintStyle       .IsEnabled = type.HasFlag((FileType)chbPrintStyle       .Tag);
            chbPlotstamp        .IsEnabled = type.HasFlag((FileType)chbPlotstamp        .Tag);
            chbCUIX             .IsEnabled = type.HasFlag((FileType)chbCUIX             .Tag);
            chbCustomDic        .IsEnabled = type.HasFlag((FileType)chbCustomDic        .Tag);

            // A disabled box is forced unchecked, and an enabled one keeps its state. Only the
            // controls change here; MigrationConfig is not touched, and callers mask it
            // themselves.
            chbUserProfiles     .IsChecked = chbUserProfiles     .IsEnabled ? chbUserProfiles     .IsChecked : false;
            chbToolpalette      .IsChecked = chbToolpalette      .IsEnabled ? chbToolpalette      .IsChecked : false;
            chbFontAndShape     .IsChecked = chbFontAndShape     .IsEnabled ? chbFontAndShape     .IsChecked : false;
            chbLinetype         .IsChecked = chbLinetype         .IsEnabled ? chbLinetype         .IsChecked : false;
            chbPatternType      .IsChecked = chbPatternType      .IsEnabled ? chbPatternType      .IsChecked : false;
            chbMLineStyle       .IsChecked = chbMLineStyle       .IsEnabled ? chbMLineStyle       .IsChecked : false;
            chbScaleDef         .IsChecked = chbScaleDef         .IsEnabled ? chbScaleDef         .IsChecked : false;
            chbCmdAlias         .IsChecked = chbCmdAlias         .IsEnabled ? chbCmdAlias         .IsChecked : false;
            chbDWGTemplate      .IsChecked = chbDWGTemplate      .IsEnabled ? chbDWGTemplate      .IsChecked : false;
            chbFontReplaceMapping.IsChecked = chbFontReplaceMapping.IsEnabled ? chbFontReplaceMapping.IsChecked : false;
            chbPlotConfig       .IsChecked = chbPlotConfig       .IsEnabled ? chbPlotConfig       .IsChecked : false;
            chbPrintStyle       .IsChecked = chbPrintStyle       .IsEnabled ? chbPrintStyle       .IsChecked : false;
            chbPlotstamp        .IsChecked = chbPlotstamp        .IsEnabled ? chbPlotstamp        .IsChecked : false;
            chbCUIX             .IsChecked = chbCUIX             .IsEnabled ? chbCUIX             .IsChecked : false;
            chbCustomDic        .IsChecked = chbCustomDic        .IsEnabled ? chbCustomDic        .IsChecked : false;
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        protected void InitializeUIState()
        {
            // Order matters: the product list must exist and have a selection before enabling and
            // defaults can be worked out from it.
            RefreshInstalledProducts();
            EnableCheckboxes();
            InitializeDefaultMigrateItem();
            // Copies the context onto the checkboxes again after EnableCheckboxes may have
            // unchecked some, so the controls end up showing MigrationConfig.
            RefreshMigrateSelection(true);
        }
        
        /// <summary>
        /// 默认文件类型
        /// </summary>
        protected void InitializeDefaultMigrateItem()
        {
            InstalledProductObject obj = cbInstalledProducts.SelectedItem as InstalledProductObject;
            // With no product selected, the context's current config is kept as it is.
            if (obj == null) return;
            // The context sets its default selection for the chosen source version. The two calls
            // after it show that selection and then apply the enabled state.
            m_migCtx.DefaultMigrateItem(obj.Version);

            RefreshMigrateSelection(true);
            EnableCheckboxes();
           
        }

        /// <summary>
        /// 迁移过程操作
        /// </summary>
        protected void Migrate()
        {
            // Precondition: the context must be set.
            if (m_migCtx == null) throw new LogicalException(this.GetType().FullName, "Migrate", "missing migrate context");

            object o = cbInstalledProducts.SelectedItem;
            // With no selection it returns without migrating; btnOk_Click still sets DialogResult
            // to true afterwards.
            if (o == null) return;
            InstalledProductObject obj = o as InstalledProductObject;
            // Any selected item other than an InstalledProductObject is treated as an internal
            // error.
            if (obj == null) throw new LogicalException(this.GetType().FullName, "Migrate", "internal error!");

            // The source version is stored on the application object before the next dialog opens.
            WelroVexApp.GetMigApp().FromVersion = obj.Version;

            // The checkboxes are written into the context so that bits shown but not yet stored,
            // such as forced user profiles and Pmp, are included.
            RefreshMigrateSelection(false);

            // The import/export dialog is shown modally with the Migrate purpose, and this method
            // returns only after it closes.
            frmIEDialog frmIE = new frmIEDialog();
            frmIE.Purpose = AppOperation.Migrate;
            frmIE.ShowDialog();
        }
        #endregion

        #region Event Handlers    
        /// <summary>
        /// Thirteen of the fifteen category boxes are tested; chbCUIX and chbToolpalette are not.
        /// An indeterminate (null) state is not false, so it counts as selected. If nothing is
        /// selected the dialog closes with false and no migration runs.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // 是否选择迁移内容
            if (   this.chbUserProfiles     .IsChecked == false
                && this.chbFontAndShape     .IsChecked == false            
                && this.chbLinetype         .IsChecked == false            
                && this.chbPatternType      .IsChecked == false         
                && this.chbMLineStyle       .IsChecked == false        
                && this.chbScaleDef         .IsChecked == false  
                && this.chbCmdAlias         .IsChecked == false         
                && this.chbDWGTemplate      .IsChecked == false      
                && this.chbFontReplaceMapping.IsChecked == false 
                && this.chbPlotConfig       .IsChecked == false   
                && this.chbPrintStyle       .IsChecked == false     
                && this.chbPlotstamp        .IsChecked == false    
                && this.chbCustomDic        .IsChecked == false
                ) { this.DialogResult = false; return; }

            Migrate();
            // Set only after Migrate returns, which is after the modal import/export dialog has
            // closed.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        { 
            // Cancel leaves the context as it is and returns false to the caller.
            DialogResult = false;
            Close();
        }

        private void chbSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Skips assignments made by RefreshMigrateSelection itself (see m_bUserCheckSelAll).
            if (m_bUserCheckSelAll == false) return ;

            if (chbSelectAll.IsChecked == true) 
            { 
                m_migCtx.MigrationConfig = FileType.All; 
                m_migCtx.MigrationConfig &= GetMigratableTypes();
            }
            else                                
            { 
                // Clearing select all restores FileType.Default instead of emptying the selection.
                m_migCtx.MigrationConfig = FileType.Default; 
            }

            RefreshMigrateSelection(true);
        }

        /// <summary>
        /// On a product change the enabled boxes are reset for the new version, the config is
        /// masked to its migratable set, and the checkboxes are resynced. Example: a config of
        /// Linetype|CUIX becomes Linetype if the new version cannot migrate CUIX.
        /// </summary>
        private void cbInstalledProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EnableCheckboxes();
            m_migCtx.MigrationConfig &= GetMigratableTypes();
            RefreshMigrateSelection(true);
        }
        #endregion
    }
}
