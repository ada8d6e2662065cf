using System;

namespace WelroVex
{
    /// <summary>
    /// 定义支持的操作系统。
    /// </summary>
    public enum Platform
    {
        Platform32 = 0x01,
        Platform64 = 0x02
    }

    /// <summary>
    /// 定义支持的CAD产品版本。
    /// </summary>
    public enum Edition
    {
        /// <summary>
        /// Unknow is 0, so an Edition that is never assigned reads as Unknow.
        /// </summary>
        Unknow = 0x00,
        ZWCAD = 0x01,
        ZWCADM = 0x02,
        ZWARCH = 0x03
    }

    /// <summary>
    /// 定义了执行迁移动作的应用程序的启信息。
    /// </summary>
    public enum WhoStartup : int
    {
        /// <summary>
        /// Program accepts only these defined numbers (0–2) from /startup; anything else leaves the
        /// startup source unset.
        /// </summary>
        kClickNativeExe = 0x00,
        kShortcut = 0x01,
        kZwcad = 0x02
    }

    /// <summary>
    /// 定义迁移的文件类型
    /// </summary>
    [Flags]
    public enum FileType : int
    {
        /// <summary>
        /// Every value is a single distinct bit so types can be OR-ed together; Unkown (0) means no
        /// type selected.
        /// </summary>
        Unkown = 0x00,
        ProfileRegistry = 0x01,         // 配置文件关系，xml
        UserProfiles = 0x02,            // 用户配置文件，xml
        CmdAlias = 0x04,                // 命令别名，pgp
        ToolPalette = 0x08,             // 工具选项板，atc
        PropertiesBar = 0x10,           // 属性栏配置，dat
        Linetype = 0x20,                // 线型， lin
        PatternType = 0x40,             // 填充， pat
        PlotConfig = 0x80,              // 绘图配置， pc5
        Pmp = 0x100,                     // PMP
        PrintStyle = 0x200,              // 打印样式，ctb，stb
        FontAndShape = 0x400,            // 字体桩，shx
        SystemVar = 0x800,               // 系统系统变量
        PlotStamp = 0x1000,             // 绘图戳记
        FontReplaceMapping = 0x2000,    // 字体替换文件
        MlineStyle = 0x4000,            // 多线样式文件
        Unit = 0x8000,                  // 单位
        Lisp = 0x10000,                  // lisp代码文件
        StarupSuite = 0x20000,           // 启动脚本列表
        DirectoryInfo = 0x40000,         // 目录信息
        DWGTemplate = 0x80000,           // 图形样板文件
        ProfileStorage = 0x100000,       // 用userconfig写入配置文件中的数据信息
        RegisteredTools = 0x200000,      // 已注册的外部工具信息
        IniTypeSet = 0x400000,           // 配置项集合
        CustomDictionary = 0x800000,     // 自定义词典
        CUIX = 0x1000000,                // CUIX
        Other = 0x2000000,               // 定制其他文件
        SystemColor = 0x4000000,         // 系统颜色配置
        LooseFiles = 0x8000000,          // 散乱的文件

        /// <summary>
        /// Default is the ten types taken when no explicit selection is made; it leaves out CUIX,
        /// print, plot and font types.
        /// </summary>
        Default = FileType.ProfileRegistry | FileType.PropertiesBar |
                  FileType.SystemVar | FileType.Unit |
                  FileType.Lisp | FileType.DirectoryInfo |
                  FileType.ProfileStorage | FileType.RegisteredTools |
                  FileType.Other | FileType.LooseFiles,

        /// <summary>
        /// All is 28 set bits, covering every flag up to LooseFiles (0x8000000 is bit 27); a new
        /// flag above that bit would fall outside All.
        /// </summary>
        All=0xfffffff
    }

    /// <summary>
    /// 进度条动作
    /// </summary>
    ///<param name="msg">显示在进度条上方的文字信息</param>
    ///<param name="precentage">当前处理的进度(1-100)</param>
    ///<param name="bInterrupted">指示当前进度是否可中断</param>
    /// <return>true 继续，false 中止操作</return>
    public delegate bool DelegateCancelProcedure(string msg, int precentage, bool bInterrupted);

    /// <summary>
    /// 进度完成的动作
    /// </summary>
    /// <param name="msg">说明是否能完成</param>
    /// <param name="mResult">动作结果</param>
    public delegate void DelegateMigrateDone(string msg, MigResult mResult);

    /// <summary>
    /// 文件的迁移方式
    /// </summary>
    public enum MigrateMethod
    {
        Cover = 0x00,       // 覆盖原来的文件
        DirectXML = 0x01,   // 配置到xml
        Registry = 0x02,    // 写入注册表
        Formatter = 0x03,   // 自定义格式
        Discard = 0x04,   // 卸载
    }

    /// <summary>
    /// Specify the migrate state
    /// </summary>
    public enum MigrateState
    {
        /// <summary>
        /// Only the first value is fixed; the next two are 1 and 2 by order, so inserting a member
        /// shifts them.
        /// </summary>
        kMigrated = 0,      // Already migrated
        kNeedMigrated,      // Need to be migrated
        kNoNeedMigrated     // No migration work needed.
    }

    /// <summary>
    /// AutoLisp支持的语言定义。
    /// </summary>
    public enum AppLanguage : int
    {
        /// <summary>
        /// Values follow Windows locale identifiers, e.g. 0x0409 for en_US and 0x0804 for zh_CN.
        /// </summary>
        en_US = 0x0409,
        zh_CN = 0x0804,
        zh_TW = 0x0404,
        cs_CZ = 0x0405,
        de_DE = 0x0407,
        es_ES = 0x0c0a,
        fr_FR = 0x040c,
        hu_HU = 0x040e,
        it_IT = 0x0410,
        ja_JP = 0x0411,
        ko_KR = 0x0412,
        pl_PL = 0x0415,
        pt_PT = 0x0416,
        ru_RU = 0x0419,
        tr_TR = 0x041f,
        unknow = 0x0420
    }
}
