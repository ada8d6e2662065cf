// Stand-in for the CAD maker's ZwWinBase library, which cannot be had: only the members WelroVex calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using ZwBase;

namespace ZwWinBase
{
    public static class Constan
    {
        /// <summary>
        /// The separator of the Windows paths the program builds.
        /// </summary>
        public static readonly string s_strPathSpliter = "\\";
    }

    /// <summary>
    /// Opens and writes registry keys named by full paths such as "HKEY_CURRENT_USER\Software\...".
    /// </summary>
    public static class SystemRegistry
    {
        private static readonly RegistryKey[] s_hives =
        {
            Registry.CurrentUser, Registry.LocalMachine, Registry.ClassesRoot, Registry.Users, Registry.CurrentConfig
        };

        /// <summary>
        /// Opens the key at a full path; a path that does not begin with a hive name is taken as under
        /// HKEY_CURRENT_USER. Gives null when the key is missing and may not be created.
        /// </summary>
        public static RegistryKey OpenRegistry(string fullPath, bool readOnly, bool createIfMissing)
        {
            string[] parts = SplitKeyPath(fullPath);
            if (parts.Length == 0)
                throw new InvalidArgException(typeof(SystemRegistry).FullName, "OpenRegistry", "empty registry path");

            RegistryKey hive = Registry.CurrentUser;
            int first = 0;
            foreach (RegistryKey candidate in s_hives)
            {
                if (string.Equals(candidate.Name, parts[0], StringComparison.OrdinalIgnoreCase))
                {
                    hive = candidate;
                    first = 1;
                    break;
                }
            }
            return OpenRegistry(hive, string.Join("\\", parts, first, parts.Length - first), readOnly, createIfMissing);
        }

        /// <summary>
        /// Opens the sub key of a key; null when it is missing and may not be created.
        /// </summary>
        public static RegistryKey OpenRegistry(RegistryKey parentKey, string subKey, bool readOnly, bool createIfMissing)
        {
            if (parentKey == null)
                throw new InvalidArgException(typeof(SystemRegistry).FullName, "OpenRegistry", "null parent key");

            string path = string.Join("\\", SplitKeyPath(subKey));
            RegistryKey key = parentKey.OpenSubKey(path, !readOnly);
            if (key == null && createIfMissing)
            {
                key = parentKey.CreateSubKey(path);
                if (key != null && readOnly)
                {
                    key.Close();
                    key = parentKey.OpenSubKey(path, false);
                }
            }
            return key;
        }

        /// <summary>
        /// Opens a product's uninstall key.
        /// </summary>
        public static RegistryKey GetProductRegistry(string fullPath, bool readOnly, bool createIfMissing)
        {
            return OpenRegistry(fullPath, readOnly, createIfMissing);
        }

        public static void SetValue(RegistryKey key, string name, object value, RegistryValueKind kind)
        {
            if (key == null)
                throw new InvalidArgException(typeof(SystemRegistry).FullName, "SetValue", "null registry key");

            key.SetValue(name ?? string.Empty, value, kind);
        }

        /// <summary>
        /// Copies the sub key "from" of a key, with its values and all its sub keys, to the sub key "to".
        /// False when "from" is missing.
        /// </summary>
        public static bool CopyAndRenameKey(RegistryKey parent, string from, string to)
        {
            if (parent == null || string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
                throw new InvalidArgException(typeof(SystemRegistry).FullName, "CopyAndRenameKey", "null key or empty key name");

            using (RegistryKey source = parent.OpenSubKey(from, false))
            {
                if (source == null)
                    return false;
                if (string.Equals(from, to, StringComparison.OrdinalIgnoreCase))
                    return true;

                using (RegistryKey target = parent.CreateSubKey(to))
                {
                    CopyKey(source, target);
                }
            }
            return true;
        }

        private static void CopyKey(RegistryKey source, RegistryKey target)
        {
            foreach (string name in source.GetValueNames())
            {
                object value = source.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                if (value != null)
                    target.SetValue(name, value, source.GetValueKind(name));
            }
            foreach (string name in source.GetSubKeyNames())
            {
                using (RegistryKey sourceChild = source.OpenSubKey(name, false))
                using (RegistryKey targetChild = target.CreateSubKey(name))
                {
                    if (sourceChild != null)
                        CopyKey(sourceChild, targetChild);
                }
            }
        }

        // The names of a key path, without empty ones (so a trailing or doubled backslash does no harm).
        private static string[] SplitKeyPath(string path)
        {
            return (path ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }

    /// <summary>
    /// Expands the %name% tokens of the program's folder table in a text.
    /// </summary>
    public class ZwEnvironmentVarHandle
    {
        private readonly Dictionary<string, string> m_folders =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public ZwEnvironmentVarHandle(Dictionary<string, string> folders)
        {
            if (folders == null)
                return;
            foreach (KeyValuePair<string, string> folder in folders)
            {
                if (!string.IsNullOrEmpty(folder.Key) && folder.Value != null)
                    m_folders[folder.Key] = folder.Value;
            }
        }

        /// <summary>
        /// Replaces each known %name% (in any case) by its folder; unknown tokens stay as they are.
        /// </summary>
        public string Replace(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            foreach (KeyValuePair<string, string> folder in m_folders)
            {
                string value = folder.Value;
                text = Regex.Replace(text, Regex.Escape("%" + folder.Key + "%"), m => value, RegexOptions.IgnoreCase);
            }
            return text;
        }
    }

    /// <summary>
    /// Extracts a zip file into a folder, and removes what it extracted when disposed.
    /// </summary>
    public class ZwFileDecompresser : IDisposable
    {
        private readonly string m_zipFile;
        // Where the last extraction went, whether it made that folder, and the top items it made there.
        private string m_extractedTo = null;
        private bool m_madeFolder = false;
        private readonly List<string> m_madeItems = new List<string>();

        public ZwFileDecompresser(string zipFile, string destinationFolder)
        {
            m_zipFile = zipFile;
            DestinationDirectory = destinationFolder;
        }

        public string DestinationDirectory { get; set; }

        /// <summary>
        /// Extracts the zip file into DestinationDirectory; false when the zip is missing or broken.
        /// </summary>
        public bool Decompress()
        {
            string destination = DestinationDirectory;
            if (string.IsNullOrEmpty(m_zipFile) || string.IsNullOrEmpty(destination) || !System.IO.File.Exists(m_zipFile))
                return false;

            RemoveExtracted();
            try
            {
                using (ZipFile zip = new ZipFile(m_zipFile))
                {
                    destination = System.IO.Path.GetFullPath(destination);
                    m_extractedTo = destination;
                    m_madeFolder = !Directory.Exists(destination);
                    Directory.CreateDirectory(destination);

                    foreach (ZipEntry entry in zip)
                    {
                        // Entry names may use either separator.
                        string[] names = entry.Name.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        if (names.Length == 0)
                            continue;
                        // An entry must not lead out of the destination folder.
                        if (Array.Exists(names, n => n == ".." || n.IndexOf(':') >= 0))
                            return false;

                        string top = System.IO.Path.Combine(destination, names[0]);
                        if (!m_madeItems.Contains(top) && !Directory.Exists(top) && !System.IO.File.Exists(top))
                            m_madeItems.Add(top);

                        string target = System.IO.Path.Combine(destination, string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), names));
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        if (!entry.IsFile)
                            continue;

                        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                        using (Stream input = zip.GetInputStream(entry))
                        using (FileStream output = System.IO.File.Create(target))
                        {
                            input.CopyTo(output);
                        }
                    }
                }
                return true;
            }
            catch (SharpZipBaseException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            RemoveExtracted();
        }

        // Removes the extracted folder when the extraction made it, else the items it made in it.
        private void RemoveExtracted()
        {
            if (m_extractedTo == null)
                return;
            try
            {
                List<string> items = m_madeFolder ? new List<string> { m_extractedTo } : m_madeItems;
                foreach (string item in items)
                {
                    if (Directory.Exists(item))
                        Directory.Delete(item, true);
                    else if (System.IO.File.Exists(item))
                        System.IO.File.Delete(item);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            m_extractedTo = null;
            m_madeItems.Clear();
        }
    }
}

namespace ZwWinBase.FileSystem
{
    public static class Path
    {
        // Characters no Windows path may hold, whatever the platform says.
        private static readonly char[] s_badChars = "\"<>|*?".ToCharArray();

        /// <summary>
        /// Throws when the path is empty or holds characters no path may hold.
        /// </summary>
        public static void ValidatePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new InvalidArgException(typeof(Path).FullName, "ValidatePath", "empty path");

            int colon = path.IndexOf(':');
            bool badColon = colon >= 0 && (colon != 1 || !char.IsLetter(path[0]) || path.IndexOf(':', 2) >= 0);
            if (badColon || path.IndexOfAny(s_badChars) >= 0 || path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0)
                throw new InvalidArgException(typeof(Path).FullName, "ValidatePath", string.Format("invalid path \"{0}\"", path));
        }

        /// <summary>
        /// Throws when the path is not a valid path that ends with a file name.
        /// </summary>
        public static void ValidateFilePath(string path)
        {
            ValidatePath(path);

            string fileName = path.Substring(Math.Max(LastSeparator(path), path.LastIndexOf(':')) + 1).Trim();
            if (fileName.Length == 0 || fileName == "." || fileName == "..")
                throw new InvalidArgException(typeof(Path).FullName, "ValidateFilePath", string.Format("no file name in path \"{0}\"", path));
        }

        /// <summary>
        /// True when the path starts neither at a drive nor at a root.
        /// </summary>
        public static bool IsRelativePath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            bool fromRoot = path[0] == '\\' || path[0] == '/';
            bool fromDrive = path.Length > 2 && path[1] == ':' && char.IsLetter(path[0]) && (path[2] == '\\' || path[2] == '/');
            return !fromRoot && !fromDrive;
        }

        /// <summary>
        /// The path taken from the current folder.
        /// </summary>
        public static string GetAbsolutePath(string path)
        {
            return System.IO.Path.GetFullPath(path);
        }

        // Index of the last separator, either kind; -1 when there is none.
        internal static int LastSeparator(string path)
        {
            return path.LastIndexOfAny(new[] { '\\', '/' });
        }
    }

    public static class File
    {
        /// <summary>
        /// Creates the file's folder and the file (overwriting it), and gives a writable stream on it.
        /// </summary>
        public static FileStream CreateFile(string path)
        {
            Path.ValidateFilePath(path);

            int separator = Path.LastSeparator(path);
            if (separator > 0)
                Directory.CreateDirectory(path.Substring(0, separator));
            if (System.IO.File.Exists(path))
                System.IO.File.SetAttributes(path, FileAttributes.Normal);
            return new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
        }

        public static void DeleteFile(string path)
        {
            if (!System.IO.File.Exists(path))
                return;
            System.IO.File.SetAttributes(path, FileAttributes.Normal);
            System.IO.File.Delete(path);
        }
    }
}
