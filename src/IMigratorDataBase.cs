using System;
using System.IO;
using ZwWinBase;

namespace WelroVex
{
    /// <summary>
    /// Packs up the configuration of one application version and language. IZwAppConfigDistributor
    /// is the reverse side, which distributes a configuration.
    /// </summary>
    public interface IZwAppConfigPacker
    {
        /* The version information of the application, might be a full 
         * version string such as "1.0.0.0".
         */
        ZwCadVer Version { get; }

        /* The language id of the either application, might be a combination 
         * of Primary language and Sub language, such as the MS UiLanguage. 
         */      
        AppLanguage Language { get; }

        ZwXML.Document DirectoryInfo { get; }

        Stream MediaStream { get; set; }

        DelegateCancelProcedure ProcedureInfoCallback { get; set; }

        DelegateMigrateDone ProcedureFinishedCallback { get; set; }

        bool UseMultithread { get; set; }

        /// <summary>
        /// A number indicates how to compress the files,
        /// zero means just storage, otherwise, 
        /// number uses to specify the ratio quality 
        /// </summary>
        int CompressLevel { get; set; }

        MigResult Packup();
    }

    /// <summary>
    /// Version and Language identify which installed configuration Distribute works on, matching
    /// the packer's pair.
    /// </summary>
    public interface IZwAppConfigDistributor
    {
        ZwCadVer Version { get; }
        AppLanguage Language { get; }

        DelegateCancelProcedure ProcedureInfoCallback { get; set; }
        DelegateMigrateDone ProcedureFinishedCallback { get; set; }

        // 是否使用多线程方式运作
        bool UseMultithread { get; set; }

        MigResult Distribute();
    }
}
