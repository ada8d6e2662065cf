using System;
using System.IO;

namespace WelroVex
{
    /// <summary>
    /// 迁移注册表之外的附加文件：命令别名文件
    /// </summary>
    public class AdditionalFilesMigrater : IAdditionalFilesMigrater
    {
        private ZwCadMigrateContext m_ctx = null;

        public AdditionalFilesMigrater(ZwCadMigrateContext ctx, ZwCadVer fromVer, ZwCadVer toVer)
        {
            m_ctx = ctx;
            FromVersion = fromVer;
            ToVersion = toVer;
        }

        public ZwCadVer FromVersion { get; private set; }
        public ZwCadVer ToVersion { get; private set; }

        public AppLanguage CurrentLanguage
        {
            get { return m_ctx.CurrentLanguage; }
        }

        /// <summary>
        /// Only the command alias file is migrated here, and only when the CmdAlias flag is set in
        /// the context.
        /// </summary>
        public void Migrate()
        {
            if (!m_ctx.MigrationConfig.HasFlag(FileType.CmdAlias))
                return;

            try
            {
                string fromFile = m_ctx.CommandAliasFileName(FromVersion, CurrentLanguage);
                // A missing source file is not an error, and then nothing is copied.
                if (File.Exists(fromFile))
                    MigrateFileUtility.SimpleCombineMigrate(m_ctx, fromFile, m_ctx.CommandAliasFileName(ToVersion, CurrentLanguage), true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged through the context and not rethrown, so a failed copy
                // never stops the caller.
                ExceptionHandlerUtility.HandleSysException(m_ctx, ex);
            }
        }
    }
}
