/*
 * Contract for migrating extra files from one version to another in one language.
 */
namespace WelroVex
{
    public interface IAdditionalFilesMigrater
    {
        ZwCadVer FromVersion { get; }
        ZwCadVer ToVersion { get; }
        AppLanguage CurrentLanguage { get; }

        void Migrate();
    }
}
