/*
 * Runs a settings package through ZaldelixMigratorManagerFactory. Export puts registry values, a
 * command alias file and a support file in place for the current version and packs them into a
 * zip. The tests read the zip's DirInfo.xml index and registry XML entries back, distribute the
 * package into a context, and delete the current language's registry root. They also check that an
 * index without source types aborts before anything is written, and that LoadMigMgr builds the
 * factory from ZwMigMgr.dll. Each package test makes its own temp folder and removes it in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using EvviBex;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using WelroVex.Distributor;
using Xunit;
using ZwBase;
using ZwWinBase;
using ZwXMLWin;

namespace WelroVex.Tests
{
    /// <summary>
    /// Export, Import and Reset through the factory of ZwMigMgr.dll, as the program joins them.
    /// </summary>
    public class PackageTests
    {
        /// <summary>
        /// Log media that stops the running job at the first fault reported to it.
        /// </summary>
        private class AbortingReporter : RecordingReporter, IZwMigrateReporter
        {
            /// <summary>
            /// Because the class lists IZwMigrateReporter again, calls through the interface reach
            /// this new Noise rather than the hidden base one. It keeps the fault through
            /// RecordSilently, which the later Errors check relies on, and answers abort.
            /// </summary>
            public new ExceptionResult Noise(IException e)
            {
                RecordSilently(e);
                return ExceptionResult.abort;
            }
        }

        [Fact]
        public void ExportWritesDirInfoAndRegistryValues()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            string folder = TempFolder();
            try
            {
                string zip = Export(ctx, folder);
                string roaming = Roaming(ctx);

                using (ZipFile zf = new ZipFile(zip))
                {
                    ZwXML.Document dirInfo = ReadXml(zf, "DirInfo.xml");
                    Assert.Equal(roaming, dirInfo.Root.Attributs["RoamingPath"]);
                    ZwXML.Element[] items = dirInfo.Root.SubElements.Values.ToArray();
                    // Every zip entry except the index itself must have one DirInfo item. The
                    // item's EntryName uses backslashes where the zip name has forward slashes,
                    // and both lists are sorted before comparing.
                    Assert.Equal(zf.Cast<ZipEntry>().Select(e => e.Name).Where(n => n != "DirInfo.xml").OrderBy(n => n),
                        items.Select(i => i.Attributs["EntryName"].Replace('\\', '/')).OrderBy(n => n));
                    Assert.Contains(items, i => i.Attributs["EntryName"] == @"Profiles\Registry.xml" && i.Attributs["SourceType"] == "ProfileRegistry");
                    Assert.Contains(items, i => i.Attributs["EntryName"] == @"Profiles\Setting.xml" && i.Attributs["SourceType"] == "ProfileRegistry");
                    Assert.Contains(items, i => i.Attributs["EntryName"] == @"CommandAlias\zwcad.pgp" && i.Attributs["SourceType"] == "CmdAlias");
                    // The line type file under Support is indexed as Other, with its absolute path
                    // under the roaming folder as SourceLocation.
                    Assert.Contains(items, i => i.Attributs["SourceType"] == "Other" && i.Attributs["SourceLocation"] == roaming + @"\Support\my.lin");

                    ZwXML.Element config = Find(ReadXml(zf, "Profiles/Registry.xml").Root, "Config");
                    // Values keep their text forms: the prefix path stays absolute under the
                    // roaming folder, and GRIPSIZE is the decimal text 7 of the DWord. Binary and
                    // MultiString values carry their kind in the ValueType attribute.
                    Assert.Equal(roaming + @"\Support", Find(config, "ACADPREFIX").Value);
                    Assert.Equal("7", Find(config, "GRIPSIZE").Value);
                    Assert.Equal("Binary", Find(config, "Colors").Attributs[SystemRegisterDeserializer.s_strAttType]);
                    Assert.Equal("MultiString", Find(config, "Paths").Attributs[SystemRegisterDeserializer.s_strAttType]);
                    // Values of the user config key go to Setting.xml, apart from the profile tree
                    // in Registry.xml.
                    Assert.Equal("On", Find(ReadXml(zf, "Profiles/Setting.xml").Root, "Ribbon").Value);
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ImportBringsValuesAndCommandAliasBack()
        {
            string folder = TempFolder();
            try
            {
                // The package is built from one context and distributed through a second one that
                // carries a RecordingReporter, whose Errors must stay empty.
                string zip = Export(TestEnv.Context(), folder);
                RecordingReporter reporter = new RecordingReporter();
                ZwCadMigrateContext ctx = TestEnv.Context(reporter);
                string roaming = Roaming(ctx);

                Assert.Equal(MigResult.Succeed, Distributor(zip, ctx).Distribute());

                Assert.Empty(reporter.Errors);
                using (RegistryKey key = SystemRegistry.OpenRegistry(Profile(ctx) + @"\Default\Config", true, false))
                {
                    Assert.Equal(roaming + @"\Support", key.GetValue("ACADPREFIX"));
                    // Text forms read back as their kinds: 7 as an int, 01,AB as two bytes and a|b
                    // as two strings.
                    Assert.Equal(7, key.GetValue("GRIPSIZE"));
                    Assert.Equal(new byte[] { 0x01, 0xAB }, key.GetValue("Colors"));
                    Assert.Equal(new[] { "a", "b" }, key.GetValue("Paths"));
                }
                using (RegistryKey key = SystemRegistry.OpenRegistry(UserConfig(ctx), true, false))
                {
                    Assert.Equal("On", key.GetValue("Ribbon"));
                }
                Assert.Equal("*L, *LINE", File.ReadAllText(CmdAlias(ctx)));
                Assert.Equal("*DASH", File.ReadAllText(roaming + @"\Support\my.lin"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ResetRemovesOnlyTheLanguageKey()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            // A zh-CN key is made under the same version root as the current language's profile.
            // Its value must survive the delete.
            string verRoot = ctx.ZwCadProductVerRegistryRootEntry(ctx.CurrentVersion);
            // Creates the profile path so there is a current language root to delete, and closes
            // the key at once.
            SystemRegistry.OpenRegistry(Profile(ctx) + @"\Default\Config", false, true).Close();
            using (RegistryKey key = SystemRegistry.OpenRegistry(verRoot + @"\zh-CN", false, true))
            {
                key.SetValue("Kept", "1");
            }

            MigrateRegistryUtility.DeleteRegistry(ctx);

            // The (true, false) form of OpenRegistry gives null for a missing key, so this shows
            // the whole language root of the current version is gone.
            Assert.Null(SystemRegistry.OpenRegistry(ctx.ZwCadProductRegistryRootEntry(ctx.CurrentVersion, ctx.CurrentLanguage), true, false));
            using (RegistryKey key = SystemRegistry.OpenRegistry(verRoot + @"\zh-CN", true, false))
            {
                Assert.Equal("1", key.GetValue("Kept"));
            }
        }

        [Fact]
        public void PackageItemWithoutSourceTypeAbortsTheDistribution()
        {
            string folder = TempFolder();
            try
            {
                string zip = Export(TestEnv.Context(), folder);
                using (ZipFile zf = new ZipFile(zip))
                {
                    ZwXML.Document dirInfo = ReadXml(zf, "DirInfo.xml");
                    // SourceType is removed from every index item. The index is then written into
                    // the package folder and added to the archive under the same entry name,
                    // replacing the exported one when the update is committed.
                    foreach (ZwXML.Element item in dirInfo.Root.SubElements.Values)
                        item.Attributs.Remove("SourceType");
                    string dirInfoFile = Path.Combine(folder, "DirInfo.xml");
                    // The serializer closes its writer when the root's EndElement brings its depth
                    // back to zero, so the file is complete before it is added.
                    using (XMLFileSerializer serializer = new XMLFileSerializer(dirInfoFile))
                    {
                        dirInfo.Serialize(serializer);
                    }
                    zf.BeginUpdate();
                    zf.Add(dirInfoFile, "DirInfo.xml");
                    zf.CommitUpdate();
                }
                AbortingReporter reporter = new AbortingReporter();
                ZwCadMigrateContext ctx = TestEnv.Context(reporter);

                // AbortingReporter answers abort to the first fault, and this surfaces as
                // ZwMigrateAbortDistributingException. The missing profile key and alias file show
                // nothing was distributed before the abort.
                Assert.Throws<ZwMigrateAbortDistributingException>(() => Distributor(zip, ctx).Distribute());

                Assert.Contains("missing source type information", reporter.Errors);
                Assert.Null(SystemRegistry.OpenRegistry(Profile(ctx), true, false));
                Assert.False(File.Exists(CmdAlias(ctx)));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void LoadMigMgrCreatesTheFactoryOfZwMigMgrDll()
        {
            TestEnv.Context();
            WelroVexApp app = WelroVexApp.GetMigApp();

            app.LoadMigMgr();

            // LoadFile loads its own copy of the assembly: compare by name
            Assert.Equal(typeof(ZaldelixMigratorManagerFactory).FullName, app.Factory.GetType().FullName);
            // The assembly location shows the factory's code was loaded from a file named
            // ZwMigMgr.dll.
            Assert.Equal("ZwMigMgr.dll", Path.GetFileName(app.Factory.GetType().Assembly.Location));
        }

        #region helpers
        /// <summary>
        /// Puts a few values, a command alias file and a support file in place, and exports them as the program does.
        /// </summary>
        private static string Export(ZwCadMigrateContext ctx, string folder)
        {
            // Writes one String, DWord, Binary and MultiString value under the profile's
            // Default\Config and one value under the user config key. It also writes a command
            // alias file and a line type file under Support, so every SourceType the tests look
            // for appears in the package.
            string roaming = Roaming(ctx);
            using (RegistryKey key = SystemRegistry.OpenRegistry(Profile(ctx) + @"\Default\Config", false, true))
            {
                key.SetValue("ACADPREFIX", roaming + @"\Support", RegistryValueKind.String);
                key.SetValue("GRIPSIZE", 7, RegistryValueKind.DWord);
                key.SetValue("Colors", new byte[] { 0x01, 0xAB }, RegistryValueKind.Binary);
                key.SetValue("Paths", new[] { "a", "b" }, RegistryValueKind.MultiString);
            }
            using (RegistryKey key = SystemRegistry.OpenRegistry(UserConfig(ctx), false, true))
            {
                key.SetValue("Ribbon", "On", RegistryValueKind.String);
            }
            WriteFile(CmdAlias(ctx), "*L, *LINE");
            WriteFile(roaming + @"\Support\my.lin", "*DASH");

            string zip = Path.Combine(folder, "settings.zip");
            // Multithreading is turned off and FileType.All chosen, and Packup must report Succeed
            // before the zip path is returned for reading.
            IZwAppConfigPacker packer = new ZaldelixMigratorManagerFactory().CreatePacker(zip, ctx, 9, new ProgressService(0, 100, 1));
            packer.UseMultithread = false;
            ctx.MigrationConfig = FileType.All;
            Assert.Equal(MigResult.Succeed, packer.Packup());
            return zip;
        }

        private static IZwAppConfigDistributor Distributor(string zip, ZwCadMigrateContext ctx)
        {
            // Set up like the packer, single-threaded and with every file type selected; calling
            // Distribute is left to the caller.
            IZwAppConfigDistributor distributor = new ZaldelixMigratorManagerFactory().CreateDistributor(zip, ctx, new ProgressService(0, 100, 1));
            distributor.UseMultithread = false;
            ctx.MigrationConfig = FileType.All;
            return distributor;
        }

        private static ZwXML.Document ReadXml(ZipFile zf, string entryName)
        {
            // XMLFileDeserializer reads from a path, so the entry is copied to a temp file first.
            // XmlDocument.Load reads the whole file inside Deserialize, so the finally block can
            // delete it before the document is used. ValidatorFactory keeps element names exactly
            // as written in the file.
            string tmpFile = Path.GetTempFileName();
            try
            {
                using (Stream input = zf.GetInputStream(zf.GetEntry(entryName)))
                using (FileStream output = File.Create(tmpFile))
                {
                    input.CopyTo(output);
                }
                ZwXML.Document doc = new ZwXML.Document(new ValidatorFactory());
                doc.Deserialize(new XMLFileDeserializer(tmpFile));
                return doc;
            }
            finally
            {
                File.Delete(tmpFile);
            }
        }

        // Mono gives registry key names lower-cased.
        private static ZwXML.Element Find(ZwXML.Element elm, string name)
        {
            // Depth-first search in insertion order that returns the first element with the name,
            // compared case-insensitively, or null when nothing under elm matches.
            if (string.Equals(elm.Name, name, StringComparison.OrdinalIgnoreCase))
                return elm;
            return elm.SubElements.Values.Select(sub => Find(sub, name)).FirstOrDefault(found => found != null);
        }

        private static void WriteFile(string fileName, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, text);
        }

        private static string TempFolder()
        {
            // The N format gives 32 hex digits without hyphens, so each call yields a new folder.
            string folder = Path.Combine(Path.GetTempPath(), "WelroVexTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static string Roaming(ZwCadMigrateContext ctx)
        {
            // This helper and the three below it all use the current version and language,
            // matching where Export writes and where the import and reset tests look.
            return ctx.ZwCadConfigFilesRoot(ctx.CurrentVersion, ctx.CurrentLanguage, false);
        }

        private static string Profile(ZwCadMigrateContext ctx)
        {
            return ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage);
        }

        private static string UserConfig(ZwCadMigrateContext ctx)
        {
            return ctx.ZwCadProductSettingUserConfigRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage);
        }

        private static string CmdAlias(ZwCadMigrateContext ctx)
        {
            return ctx.CommandAliasFileName(ctx.CurrentVersion, ctx.CurrentLanguage);
        }
        #endregion
    }
}
