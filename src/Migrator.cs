/*
 * Runs a ZWCAD settings migration on a background worker. Migrate starts the lazily created worker
 * unless it is already running. The worker reads two registry areas of the source version, the
 * profiles entry and the user config entry, and deserializes each into a Document with environment
 * tokens expanded. Each document is then serialized through a MigrateManifastReader built on the
 * matching manifest handler. Additional files are migrated last, and the profiles handler's
 * finished callback reports success or error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WelroVex;
using ZwWinBase;
using ZwBase;
using ZwXMLWin;
using ZwXML;

namespace WelroVex
{

    // 迁移
    public class Migrator
    {
        private ZwCadMigrateContext m_ctx = null;

        private IMigrateManifestHandler m_profilesHandler = null;
        private IMigrateManifestHandler m_userconfigHandler = null;

        private IAdditionalFilesMigrater m_additionalFilesMigrate = null;

        private ZwThreadWorker m_threadWorker = null;

        public Migrator( ZwCadMigrateContext ctx, 
                         IMigrateManifestHandler profilesHandler,
                         IMigrateManifestHandler userconfigHandler,
                         IAdditionalFilesMigrater additionalFilesMigrate )
        {
            // A null context falls back to the application's shared migration context.
            m_ctx = ctx == null ? WelroVexApp.GetMigApp().MigrateContext : ctx;

            m_profilesHandler = profilesHandler;
            m_userconfigHandler = userconfigHandler;

            m_additionalFilesMigrate = additionalFilesMigrate;
        }

        public ZwThreadWorker ThreadWorker
        {
            get
            {
                // The worker is created on first access and reused, so the IsWorking check in
                // Migrate can prevent a second concurrent run.
                if( m_threadWorker == null )
                {
                    m_threadWorker = new ZwThreadWorker( new ParameterizedThreadStart( ThreadingDelegate ) );
                }
                return m_threadWorker;
            }
        }

        public void Migrate()
        {
            if (!ThreadWorker.IsWorking())
            {
                // This instance is passed as the thread parameter because ThreadingDelegate is
                // static and reads all state from it.
                ThreadWorker.Start(this);
            }
        }


        /// <summary>
        /// 迁移线程的执行体
        /// </summary>
        /// <param name="obj"></param>
        private static void ThreadingDelegate(object obj)
        {
            if (obj == null)
            {
                return;
            }

            Migrator migrator = obj as Migrator;
            if (migrator == null)
            {
                return;
            }

            ZwCadMigrateContext ctx = migrator.m_ctx;
            if (ctx == null)
            {
                return;
            }

            // 加载迁移所需的ini配置文件
            IMigrateManifestHandler profilesHandler = migrator.m_profilesHandler;
            IMigrateManifestHandler userconfigHandler = migrator.m_userconfigHandler;
            if (profilesHandler == null ||
                userconfigHandler == null)
            {
                return;
            }

            // 从配置文件中提取 需要执行迁移动作的 ZWCAD 版本
            ZwCadVer fromVer = profilesHandler.FromVersion;
            // The source version must lie strictly between the Earlier and Later markers. This
            // check throws before the try block, so an unrecognized version raises no finished
            // callback.
            if ( fromVer.key() <= ZwCadVer.Earlier.key() ||
                 fromVer.key() >= ZwCadVer.Later.key() )
            {
                throw new ZwBase.LogicalException("", "", "unrecognized zwcad version");
            }

            try
            {
                string sKeyName = ctx.ZwCadProductProfileRegistryEntry(fromVer, ctx.CurrentLanguage );
                if (!string.IsNullOrEmpty(sKeyName))
                {
                    /* 遍历注册表迁移数据 */
                    Microsoft.Win32.RegistryKey regKey = SystemRegistry.OpenRegistry(sKeyName, true, false);
                    if (regKey != null)
                    {
                        Document doc = new Document(new SystemRegistryValidatorFactory());

                        // The deserializer is disposed after reading, while the Document keeps the
                        // tree that the steps below iterate and serialize.
                        using ( var regDes = new SystemRegisterDeserializer(regKey)
                              )
                        {
                            ZwEnvironmentVarHandle handle =
                                    new ZwEnvironmentVarHandle(
                                        MigrateFileUtility.GetZwEnvironmentVariablesFolders(ctx, ctx.CurrentVersion, ctx.CurrentLanguage));

                            regDes.AddEnviromentVarHandle(handle);

                            doc.Deserialize(regDes);
                        }

                        // When user profiles are selected, the names of top-level entry elements
                        // with a non-empty name are collected. They go, with the current profile
                        // name, to the pre-migration step before the manifest pass.
                        if (ctx.MigrationConfig.HasFlag(FileType.UserProfiles))
                        {
                            List<string> profilesNames = new List<string>();
                            foreach (var ee in doc.Root.SubElements)
                            {
                                if (ee.Value.Class != SystemRegisterDeserializer.s_strEntry)
                                {
                                    continue;
                                }

                                if (string.IsNullOrEmpty(ee.Value.Name))
                                {
                                    continue;
                                }

                                profilesNames.Add(ee.Value.Name);
                                
                            }

                            // This is the same key name already read into sKeyName above.
                            string sProfileKey = ctx.ZwCadProductProfileRegistryEntry(fromVer, ctx.CurrentLanguage);
                            string curProfileName = MigrateRegistryUtility.GetCurrentProfileName(ctx, sProfileKey);

                            MigrateRegistryUtility.ProfilesPreMigration(ctx, profilesNames, curProfileName);
                        }

                        MigrateManifastReader migMFReader = new MigrateManifastReader( ctx, profilesHandler);
                        doc.Serialize(migMFReader);
                    }
                }

                // The user config area follows the same deserialize-then-serialize path with its
                // own handler, but has no profile pre-migration step.
                sKeyName = ctx.ZwCadProductSettingUserConfigRegistryEntry(fromVer, ctx.CurrentLanguage);
                if (!string.IsNullOrEmpty(sKeyName))
                {
                    /* 遍历注册表迁移数据 */
                    Microsoft.Win32.RegistryKey categoryKey = SystemRegistry.OpenRegistry(sKeyName, true, false);
                    if (categoryKey != null)
                    {
                        Document doc = new Document(new SystemRegistryValidatorFactory());

                        using (var regDes = new SystemRegisterDeserializer(categoryKey)
                              )
                        {
                            ZwEnvironmentVarHandle handle =
                                    new ZwEnvironmentVarHandle(
                                        MigrateFileUtility.GetZwEnvironmentVariablesFolders(ctx, ctx.CurrentVersion, ctx.CurrentLanguage));

                            regDes.AddEnviromentVarHandle(handle);

                            doc.Deserialize(regDes);
                        }

                        MigrateManifastReader migMFReader = new MigrateManifastReader( ctx, userconfigHandler);
                        doc.Serialize(migMFReader);
                    }
                }

                // Optional, and runs only after both registry passes have completed.
                IAdditionalFilesMigrater additionalFilesMigrate = migrator.m_additionalFilesMigrate;
                if (additionalFilesMigrate != null)
                {
                    additionalFilesMigrate.Migrate();
                }
            }
            catch (Exception ex)
            {
                // Any failure stops the remaining steps. It is reported and then signalled as
                // Error through the profiles handler's callback, the only callback this method
                // uses.
                ExceptionHandlerUtility.HandleSysException(ctx, ex);

                if (profilesHandler.ProcedureFinishedCallback != null)
                {
                    profilesHandler.ProcedureFinishedCallback("Error", MigResult.Error);
                }

                return;
            }   

            if (profilesHandler.ProcedureFinishedCallback != null)
            {
                profilesHandler.ProcedureFinishedCallback("Successfully done", MigResult.Succeed);
            }
        }       
    }
}
