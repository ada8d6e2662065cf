/*
 * Loads the product's profile registry key into an XML document and registers itself as the
 * context's Profiles. Before loading, it attaches to the deserializer an environment-variable
 * handle built from the migrate folders. The constructor throws ZwCADMustHaveBeenRunAtLeastOnce
 * when the key cannot be opened. ProfilesName lists the entry-class children of the root, computed
 * once and then cached.
 */
using ZwBase;
using ZwWinBase;
using ZwXML;
using ZwXMLWin;
using Microsoft.Win32;

namespace WelroVex
{
    public class ZwProfiles : System.IDisposable
    {
        ZwXML.Document m_profile = null;
        private string[] m_profilesName = null;

        public ZwProfiles( ZwCadMigrateContext ctx )
        {
            RegistryKey rootKey = SystemRegistry.OpenRegistry(ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage), true, false);
            if (rootKey == null) throw new ZwCADMustHaveBeenRunAtLeastOnce(ctx.CurrentDisplayName);
            initialize(rootKey,ctx);
            // Registered only after loading succeeds, so a failed constructor leaves ctx.Profiles
            // untouched.
            ctx.Profiles = this;
        }

        protected void initialize(RegistryKey rootKey,ZwCadMigrateContext ctx)
        {
            if (rootKey == null) throw new ZwBase.InvalidArgException(GetType().FullName, "initialize", "rootKey");
            SystemRegisterDeserializer deserializer = new SystemRegisterDeserializer(rootKey);
            ZwEnvironmentVarHandle evHandle = new ZwEnvironmentVarHandle(MigrateFileUtility.GetZwEnvironmentVariablesFolders(ctx, ctx.CurrentVersion, ctx.CurrentLanguage));
            deserializer.AddEnviromentVarHandle(evHandle);
            if (m_profile == null) m_profile = new ZwXML.Document(new SystemRegistryValidatorFactory());
            m_profile.Deserialize(deserializer);

            // During export, an empty profile tree is only logged as an event; the load itself
            // still counts as done.
            if (WelroVexApp.GetMigApp().Operation == AppOperation.Export)
            {
                if (m_profile.Root == null || m_profile.Root.SubElements.Count == 0)
                    ctx.LogMedia.RecordEvent(string.Format("Profiles in the registry is null, some files can not be exported, please restart {0} and retry", ctx.CurrentDisplayName));
            }
            // The key is closed after deserializing, so the caller must not use it afterwards.
            rootKey.Close();
        }

        /// <summary>
        /// Static: read once when the type is first used and shared by every instance through
        /// ModVersion.
        /// </summary>
        static protected System.Version m_ModVersion = WelroVexXML.AcquireVersion(WelroVexXML.CurrentZwMigrateXML);

        public string[] ProfilesName
        {
            get
            {
                // Built on first read and cached. A root with entries A and B plus one child of
                // another class gives {A, B}. An empty or missing root gives an empty array, not
                // null.
                if (m_profilesName == null)
                {
                    System.Collections.Generic.List<string> listProfilesName = new System.Collections.Generic.List<string>();
                    if (m_profile.Root != null)
                    {
                        foreach (System.Collections.Generic.KeyValuePair<string, ZwXML.Element> pair in m_profile.Root.SubElements)
                        {
                            if (pair.Value.Class == SystemRegisterDeserializer.s_strEntry && !string.IsNullOrEmpty(pair.Value.Name))
                            {
                                listProfilesName.Add(pair.Value.Name);
                            }
                        }
                    }
                    m_profilesName = listProfilesName.ToArray();
                }
                return m_profilesName;
            }
        }

		public ZwXML.Document Profile
		{
			get { return m_profile;}
		}
        public System.Version ModVersion
        {
            get { return m_ModVersion; }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_profile != null)
                {
                    m_profile.Dispose();
                    m_profile = null;
                }
            }
        }

        #endregion
    }
}
