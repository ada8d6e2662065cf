/*
 * Checks the CUIX menu manager end to end on real files: a main CUIX that names a partial CUIX is
 * loaded, saved into a new folder, unloaded and loaded again. Each CUIX is built as a zip holding
 * the menu XML, and everything lives in a fresh folder under the temp path that is deleted at the
 * end.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using WelroVex.ManifestHandlers.ZaldelixMigrate;
using Xunit;

namespace WelroVex.Tests
{
    public class CuixTests
    {
        /// <summary>
        /// Wraps the given XML, as UTF-8, in a zip with one entry named menu.cui. Disposing the
        /// ZipOutputStream finishes the archive and closes the file stream it was given.
        /// </summary>
        private static void WriteCuix(string file, string cui)
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(file)))
            {
                zip.PutNextEntry(new ZipEntry("menu.cui"));
                byte[] bytes = Encoding.UTF8.GetBytes(cui);
                zip.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void ManagerLoadsTheMainAndPartialMenusAndSavesTheMainOneBack()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            // The main menu names Custom.cuix by its bare name, and the partial file is written
            // into the same folder. After loading, the partial is keyed by its menu group name
            // CUSTOM, not by its file name.
            WriteCuix(Path.Combine(dir, "ZALDELIX.CUIX"),
                "<CustSection><PartialCuiFile>Custom.cuix</PartialCuiFile><MenuGroup Name=\"ZALDELIX\">" +
                "<MacroGroup Name=\"ZALDELIX\"><MenuMacro UID=\"MM_Line\"><Macro UID=\"MMU_Line\"><Name UID=\"XLS_Line\">Line</Name></Macro></MenuMacro></MacroGroup>" +
                "</MenuGroup></CustSection>");
            WriteCuix(Path.Combine(dir, "Custom.cuix"), "<CustSection><MenuGroup Name=\"CUSTOM\"/></CustSection>");
            Manager manager = Manager.GetManager();

            Assert.Equal(ZcUd.FilerStatus.eOk, manager.loadCuix(Path.Combine(dir, "ZALDELIX.CUIX")));
            Assert.Equal(2, manager.InternalNamedDatabaseSet.Count);
            Assert.Equal("ZALDELIX", manager.MainDatabase.MenuGroupName);
            Assert.EndsWith("Custom.cuix", manager.InternalNamedDatabaseSet["CUSTOM"].CuixFilePathName);

            // The saved folder does not exist yet. Loading the saved file back shows that
            // saveToCuix writes the main group, macro UID included, in a form loadCuixFile reads.
            string saved = Path.Combine(dir, "saved", "ZALDELIX.CUIX");
            Assert.Equal(eCuixSave.kComplete, manager.saveToCuix(saved, "ZALDELIX", true));
            manager.unloadAllCuix();
            Assert.Equal(0, manager.InternalNamedDatabaseSet.Count);

            Assert.Equal(ZcUd.FilerStatus.eOk, manager.loadCuixFile(saved, true));
            Assert.Equal("ZALDELIX", manager.MainDatabase.MenuGroupName);
            Assert.Equal("MM_Line", manager.MainDatabase.MenuGroup.MacroGroups[0].MenuMacros[0].UID);
            manager.unloadAllCuix();
            Directory.Delete(dir, true);
        }
    }
}
