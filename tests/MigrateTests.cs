/*
 * Exercises the migration context and its utilities against a test environment set up by TestEnv.
 * The tests cover listing installed earlier versions, copying and merging user files, mapping
 * paths, writing registry values from their text forms, and sending a registry-built document
 * through the manifest reader to handlers. They also cover running a full Migrator, resetting the
 * reporter and choosing default items. Registry tests write under the current user hive, and paths
 * that pass through registry key names are compared case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Microsoft.Win32;
using WelroVex.ManifestHandlers;
using Xunit;
using ZwBase;
using ZwXML;
using ZwXMLWin;

namespace WelroVex.Tests
{
    public class MigrateTests
    {
        /// <summary>
        /// Only the 2019 product installed with a last argument of true is expected in the list.
        /// The current ZALDELIX_2020 must appear without any Install call. Its displayVersion
        /// 20.0.1 and ZWCAD edition are not among the Install arguments.
        /// </summary>
        [Fact]
        public void InstalledProductsListsEarlierVersionsWithTheirUserKey()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            TestEnv.Install(ctx, TestEnv.Ver("ZALDELIX_2019"), "ZALDELIX 2019", true);
            TestEnv.Install(ctx, TestEnv.Ver("ZALDELIX_Mech_2018"), "ZALDELIX Mechanical 2018", false);

            ZwCadMigrateContext.BasicProductInfo[] products = ctx.InstalledProcucts;

            ZwCadMigrateContext.BasicProductInfo earlier = products.Single(p => p.appVer.value() == "ZALDELIX_2019");
            Assert.Equal("ZALDELIX 2019", earlier.displayName);
            Assert.Equal("20.0.1", earlier.displayVersion);
            Assert.Equal(Edition.ZWCAD, earlier.edition);
            Assert.Contains(products, p => p.appVer.value() == "ZALDELIX_2020");
            Assert.DoesNotContain(products, p => p.appVer.value() == "ZALDELIX_Mech_2018");
        }

        [Fact]
        public void MigratingFilesAddsOnlyLackingAliasesAndMergesPalettes()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            ZwCadVer from = TestEnv.Ver("ZALDELIX_2019");
            string oldAlias = ctx.CommandAliasFileName(from, ctx.CurrentLanguage);
            string curAlias = ctx.CommandAliasFileName(ctx.CurrentVersion, ctx.CurrentLanguage);
            Directory.CreateDirectory(Path.GetDirectoryName(oldAlias));
            Directory.CreateDirectory(Path.GetDirectoryName(curAlias));
            // The old alias file pads entries with extra spaces and starts with a comment line.
            // The expected result keeps the current two lines exactly and appends only MYC,
            // copying neither the comment nor the padded A and L lines. So aliases are matched by
            // name, not by whole line.
            File.WriteAllLines(oldAlias, new[] { "; old aliases", "A,   *ARC", "L,   *LINE", "MYC, *CIRCLE" });
            File.WriteAllLines(curAlias, new[] { "A, *ARC", "L, *LINE" });
            // Sets command aliases as the only migration item before the migrater runs.
            ctx.MigrationConfig = FileType.CmdAlias;

            new AdditionalFilesMigrater(ctx, from, ctx.CurrentVersion).Migrate();

            Assert.Equal(new[] { "A, *ARC", "L, *LINE", "MYC, *CIRCLE" }, File.ReadAllLines(curAlias));

            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string oldZtc = Path.Combine(dir, "old.ztc");
            string curZtc = Path.Combine(dir, "ZwTpCatalog.ztc");
            // Palette {2} is in both catalogs and {1} only in the old one. The merged current
            // catalog must list {1}, {2}, {3} in that order, each once.
            File.WriteAllText(oldZtc, "<Catalog><Palettes><Palette><ItemID idValue=\"{1}\"/></Palette><Palette><ItemID idValue=\"{2}\"/></Palette></Palettes></Catalog>");
            File.WriteAllText(curZtc, "<Catalog><Palettes><Palette><ItemID idValue=\"{2}\"/></Palette><Palette><ItemID idValue=\"{3}\"/></Palette></Palettes></Catalog>");

            MigrateFileUtility.ToolPaletteFileCombineMigrate(ctx, oldZtc, curZtc, true);

            XmlDocument merged = new XmlDocument();
            merged.Load(curZtc);
            Assert.Equal(new[] { "{1}", "{2}", "{3}" },
                merged.SelectNodes("//Palette/ItemID").Cast<XmlElement>().Select(e => e.GetAttribute("idValue")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RoamableRootFileIsCopiedToTheCurrentVersion()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            ZwCadVer from = TestEnv.Ver("ZALDELIX_2019");
            // The old file sits in the earlier version's roamable support folder, and the copy
            // below is expected to find it through the sRoamableRoot marker in the item's value.
            string oldFile = ctx.SupportPath(from, ctx.CurrentLanguage, true) + "zwcad.fmp";
            Directory.CreateDirectory(Path.GetDirectoryName(oldFile));
            File.WriteAllText(oldFile, "old map");
            ctx.MigrationConfig = FileType.FontReplaceMapping;
            // The registry item is built in a throwaway document. The registry validator leaves
            // the name FontMappingFile as it is, since it holds no angle bracket or slash.
            Element elm = new Document(new SystemRegistryValidatorFactory()).AddElement("FontMappingFile", null,
                SystemRegisterDeserializer.s_strItem, MigrateFileUtility.sRoamableRoot + @"\Support\zwcad.fmp", null);

            MigrateFileUtility.SimpleDirectPathCopyFileAndWriteRegistry(ctx, from, ctx.CurrentVersion, elm, FileType.FontReplaceMapping, true,
                ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage));

            // The copy rewrites the element's value to the absolute path under the current
            // version's support folder and carries the file content over.
            string newFile = ctx.SupportPath(ctx.CurrentVersion, ctx.CurrentLanguage, true) + "zwcad.fmp";
            Assert.Equal(newFile, elm.Value);
            Assert.Equal("old map", File.ReadAllText(newFile));
        }

        [Fact]
        public void EarlierVersionInstallPathAndPathsOutsideItsRoots()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            ZwCadVer from = TestEnv.Ver("ZALDELIX_2019");

            // not installed: a path under none of its folders stays as it is
            Assert.Equal("/elsewhere/my.lin", MigrateFileUtility.GetCorrespondingFilePathOfCurrentVer(ctx, "/elsewhere/my.lin", from, ctx.CurrentVersion));

            // installed, its InstallLocation without a trailing separator
            TestEnv.Install(ctx, from, "ZALDELIX 2019", true);
            Assert.Equal(Path.Combine(Path.GetTempPath(), "ZALDELIX 2019"), ctx.ZwCadProductInstallPath(from, ctx.CurrentLanguage, false));
        }

        [Fact]
        public void WriteRegistryItemParsesTheTextFormsAndRefusesAWrongCount()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\EVNOTEC\WriteItemTest"))
            {
                // Binary text is comma-separated hex read in either case, so 0A,ff,00 gives the
                // bytes 0x0A, 0xFF, 0x00. The count 3 matches the number of parts.
                MigrateRegistryUtility.WriteRegistryItem(ctx, key, "Bin", RegistryValueKind.Binary, 3, "0A,ff,00");
                // MultiString text is split at '|'. The _x003E_ token that
                // SystemRegistryElementValidator writes for '>' turns back into '>', so b_x003E_c
                // becomes b>c.
                MigrateRegistryUtility.WriteRegistryItem(ctx, key, "Multi", RegistryValueKind.MultiString, 2, "C:\\a|b_x003E_c");
                // DWord text is the unsigned decimal form: 4294967295 is stored with the same 32
                // bits as -1, which GetValue returns as an int. The count -1 is given for a kind
                // the deserializer writes no count for.
                MigrateRegistryUtility.WriteRegistryItem(ctx, key, "Dw", RegistryValueKind.DWord, -1, "4294967295");

                Assert.Equal(new byte[] { 0x0A, 0xFF, 0x00 }, key.GetValue("Bin"));
                Assert.Equal(new[] { "C:\\a", "b>c" }, key.GetValue("Multi"));
                Assert.Equal(-1, key.GetValue("Dw"));
                // Two bytes against a count of 3, or two strings against a count of 1, throw
                // LogicalException. The null check afterwards shows that neither call left a value
                // named Bad behind.
                Assert.Throws<LogicalException>(() =>
                    MigrateRegistryUtility.WriteRegistryItem(ctx, key, "Bad", RegistryValueKind.Binary, 3, "01,02"));
                Assert.Throws<LogicalException>(() =>
                    MigrateRegistryUtility.WriteRegistryItem(ctx, key, "Bad", RegistryValueKind.MultiString, 1, "a|b"));
                Assert.Null(key.GetValue("Bad"));
            }
        }

        /// <summary>
        /// The handler table of the program's manifest handlers, without their WelroVex.xml (WPF) part.
        /// </summary>
        private class ProfileHandlers : ZALDELIXMigrateManifestHandlerBase
        {
            /// <summary>
            /// Values seen by the registered ZWCADSEARCHPATH handler, each stored as path=value.
            /// </summary>
            public readonly List<string> Lines = new List<string>();
            /// <summary>
            /// Paths that found no handler in the base table, prefixed with entry for keys and item
            /// for values.
            /// </summary>
            public readonly List<string> Defaults = new List<string>();

            public ProfileHandlers()
                : base(new ProfileXMLPathComparer(), new ProgressService(0, 100, 1), null, null)
            {
            }

            /// <summary>
            /// Uses the recording fallback only when the base table has no handler for the path, so
            /// handlers from the table still win.
            /// </summary>
            public override MigrateManifastReader.ManifastItemHandler BeginElementHandler(XMLPath xPath)
            {
                return base.BeginElementHandler(xPath) ?? ((ctx, elm, p) => Defaults.Add("entry " + p));
            }

            public override MigrateManifastReader.ManifastItemHandler ElementLineHandler(XMLPath xPath)
            {
                return base.ElementLineHandler(xPath) ?? ((ctx, elm, p) => Defaults.Add("item " + p));
            }

            /// <summary>
            /// Does not call the base set-up, so the table holds just this one line handler. Its
            /// two-segment path has to match the end of the full profile path.
            /// </summary>
            public override void InitializeHandlers()
            {
                AddElmLineHandler(new XMLPath(@"Config\ZWCADSEARCHPATH"), (ctx, elm, p) => Lines.Add(p + "=" + elm.Value));
            }

            public override ZwCadVer CurrentVersion { get { return TestEnv.Ver("ZALDELIX_2020"); } }
            public override ZwCadVer FromVersion { get { return TestEnv.Ver("ZALDELIX_2019"); } }
        }

        [Fact]
        public void ManifestReaderSendsAnItemToTheHandlerOfItsLastSegment()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            // The values are written and the key closed before the deserializer opens the Profiles
            // key. Profiles becomes the document root, Default and Config become entries, and the
            // two values become items of Config.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\EVNOTEC\ReaderTest\Profiles\Default\Config"))
            {
                key.SetValue("ZWCADSEARCHPATH", @"C:\Support");
                key.SetValue("GRIPS", 1, RegistryValueKind.DWord);
            }
            ProfileHandlers handlers = new ProfileHandlers();
            handlers.InitializeHandlers();
            Document doc = new Document(new SystemRegistryValidatorFactory());
            using (SystemRegisterDeserializer des = new SystemRegisterDeserializer(Registry.CurrentUser.OpenSubKey(@"Software\EVNOTEC\ReaderTest\Profiles")))
                doc.Deserialize(des);

            // The walk visits each entry before its items and sub keys. That gives the expected
            // defaults order: the three entries, then GRIPS. ZWCADSEARCHPATH goes to the
            // registered handler instead.
            doc.Serialize(new MigrateManifastReader(ctx, handlers));

            // Compared case-insensitively because registry key names can come back lower-cased.
            // The path handed to a handler starts at the root key's name.
            Assert.Equal(new[] { @"profiles\default\config\ZWCADSEARCHPATH=C:\Support" }, handlers.Lines, StringComparer.OrdinalIgnoreCase);
            Assert.Equal(new[] { "entry profiles", @"entry profiles\default", @"entry profiles\default\config", @"item profiles\default\config\GRIPS" },
                handlers.Defaults, StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void MigratorReportsSuccessWithoutAdditionalFiles()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();
            ZwCadVer from = TestEnv.Ver("ZALDELIX_2019");
            // Writes a value into the earlier version's profile. The (false, true) form of
            // OpenRegistry is used across these tests to create a key for writing.
            using (RegistryKey key = ZwWinBase.SystemRegistry.OpenRegistry(ctx.ZwCadProductProfileRegistryEntry(from, ctx.CurrentLanguage) + @"\Default\Config", false, true))
            {
                key.SetValue("ZWCADSEARCHPATH", @"C:\Support");
            }
            ProfileHandlers handlers = new ProfileHandlers();
            handlers.InitializeHandlers();
            // Busy is only a starting value, and the callback must overwrite it. If the callback
            // never runs, the Succeed assertion fails.
            MigResult result = MigResult.Busy;
            handlers.ProcedureFinishedCallback = (msg, res) => result = res;

            // The work is waited on through ThreadWorker, for up to twenty seconds, before the
            // callback's result and the recorded lines are checked.
            Migrator migrator = new Migrator(ctx, handlers, new ProfileHandlers(), null);
            migrator.Migrate();

            Assert.True(migrator.ThreadWorker.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal(MigResult.Succeed, result);
            // The line comes from the earlier version's profile, which shows the first handler set
            // received its Config values.
            Assert.Equal(new[] { @"profiles\default\config\ZWCADSEARCHPATH=C:\Support" }, handlers.Lines, StringComparer.OrdinalIgnoreCase);
        }

        [Fact]
        public void ReporterStartsAFreshLogAfterReset()
        {
            // Called only for the environment it prepares; the returned context is not used.
            TestEnv.Context();
            string log = Path.GetTempFileName();
            using (ZwMigrateReporter reporter = new ZwMigrateReporter())
            {
                reporter.RecordError("old error");
                reporter.RecordEvent("old event");
                // ResetRecord is expected to drop both the error and the event recorded before it,
                // so the flushed log holds no text containing old.
                reporter.ResetRecord();
                reporter.RecordEvent("new event");
                reporter.Flush(log);
            }
            string text = File.ReadAllText(log);
            File.Delete(log);

            Assert.Contains("new event", text);
            Assert.DoesNotContain("old", text);
        }

        [Fact]
        public void DefaultMigrateItemChoosesTheRecommendedItemsTheVersionAllows()
        {
            ZwCadMigrateContext ctx = TestEnv.Context();

            // For ZALDELIX_2019 the expected set is Default plus the listed file kinds. The second
            // call on the same context must leave exactly Default, so MigrationConfig is replaced
            // rather than added to.
            ctx.DefaultMigrateItem(TestEnv.Ver("ZALDELIX_2019"));
            Assert.Equal(FileType.Default | FileType.UserProfiles | FileType.ToolPalette | FileType.Linetype | FileType.CmdAlias |
                FileType.DWGTemplate | FileType.FontReplaceMapping | FileType.PlotConfig | FileType.Pmp | FileType.PrintStyle |
                FileType.PlotStamp, ctx.MigrationConfig);

            ctx.DefaultMigrateItem(ZwCadVer.Earlier);
            Assert.Equal(FileType.Default, ctx.MigrationConfig);
        }
    }
}
