// Stand-in for the CAD maker's ZwRibbonBase library, which cannot be had: only the members WelroVex calls.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace ZwRibbonBase
{
    /// <summary>
    /// A library of resources looked up by id.
    /// </summary>
    public interface IResource
    {
        string getResourceString(string id);
        object getResourceIcon(string id, Size size);
        object getResourceBitmap(string id, Size size);
    }

    public static class ZwWpfHelp
    {
        /// <summary>
        /// The resource centre of the program.
        /// </summary>
        public static readonly ZwResourceCenter m_ResCenter = new ZwResourceCenter();
    }

    /// <summary>
    /// Loads resource libraries from a language folder beside the program: "&lt;exe folder&gt;\&lt;language&gt;".
    /// </summary>
    public class ZwResourceCenter
    {
        private const string sDefaultLanguage = "en-US";

        private string m_directory = null;

        /// <summary>
        /// Picks the folder of the language, or the en-US folder when that one does not exist.
        /// </summary>
        public void SetResourceFilesDirectory(string lang)
        {
            string folder = string.IsNullOrEmpty(lang) ? null : Path.Combine(ExeFolder(), lang);
            m_directory = folder != null && Directory.Exists(folder) ? folder : Path.Combine(ExeFolder(), sDefaultLanguage);
        }

        /// <summary>
        /// Loads the assembly dllName from the resource folder and gives a library over its
        /// "&lt;name&gt;.Properties.Resources" resources. The flag of the maker's library changes nothing here.
        /// </summary>
        public IResource CreateResourceLibrary(string dllName, bool flag, string name)
        {
            string folder = m_directory ?? Path.Combine(ExeFolder(), sDefaultLanguage);
            Assembly assembly = Assembly.LoadFrom(Path.Combine(folder, dllName));
            return new ResourceLibrary(new ResourceManager(name + ".Properties.Resources", assembly));
        }

        // The folder of the program: of the entry assembly, else the application's base folder.
        private static string ExeFolder()
        {
            Assembly entry = Assembly.GetEntryAssembly();
            if (entry != null && !string.IsNullOrEmpty(entry.Location))
                return Path.GetDirectoryName(entry.Location);
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        private class ResourceLibrary : IResource
        {
            private readonly ResourceManager m_resources;

            public ResourceLibrary(ResourceManager resources)
            {
                m_resources = resources;
            }

            // The string of the id; null when there is none.
            public string getResourceString(string id)
            {
                if (string.IsNullOrEmpty(id))
                    return null;
                try
                {
                    return m_resources.GetString(id);
                }
                catch (MissingManifestResourceException)
                {
                    return null;
                }
                catch (InvalidOperationException)
                {
                    return null;
                }
            }

            // No images are shipped.
            public object getResourceIcon(string id, Size size)
            {
                return null;
            }

            public object getResourceBitmap(string id, Size size)
            {
                return null;
            }
        }
    }
}
