/*
 * Migrates the user configuration settings. Its one registered handler copies the profile storage
 * file and writes the new path to the user config registry entry. The default handler passed to
 * the base also writes to that entry, instead of the profile entry used for profile paths.
 */
using ZwWinBase;
using ZwXML;

namespace WelroVex.ManifestHandlers
{
    public class ZWCADUserConfigMigrateHandlersBase : ZWCADMigrateFuncManifestHandlerBase
    {
        public ZWCADUserConfigMigrateHandlersBase(ZwCadVer handleVer, ZwCadMigrateContext ctx, ProgressService ProgressSvc)
            : base(handleVer, ctx, ProgressSvc, DefaultBeginElmHandler, DefaultManifestHandler)
        {
        }

        /// <summary>
        /// Returns early when the context or element is missing, then posts an empty progress
        /// message. It copies the file named by the element and writes the result to the user
        /// config registry entry.
        /// </summary>
        protected void ProfileStoragePathHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            if(ctx == null || elm == null)return;

            ProgressSvc.Notify("");
            MigrateFileUtility.SimpleDirectPathCopyFileAndWriteRegistry(ctx, FromVersion, CurrentVersion, elm, FileType.ProfileStorage, true, ctx.ZwCadProductSettingUserConfigRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage));
        }

        /// <summary>
        /// Writes the element's value unchanged to the current version's user config registry
        /// entry.
        /// </summary>
        protected static void DefaultManifestHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
            MigrateRegistryUtility.WriteRegistry(ctx, elm, ctx.ZwCadProductSettingUserConfigRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), false);
        }

        protected static void DefaultBeginElmHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath)
        {
        }

        public override void InitializeHandlers()
        {
            AddElmLineHandler(m_UserConfigProfileStoragePath, ProfileStoragePathHandler);
        }

        /// <summary>
        /// Both version properties are read from the application-wide migration object.
        /// </summary>
        public override ZwCadVer CurrentVersion
        {
            get
            {
                return WelroVexApp.GetMigApp().CurrentVersion;
            }
        }

        public override ZwCadVer FromVersion
        {
            get
            {
                return WelroVexApp.GetMigApp().FromVersion;
            }
        }
    }
}
