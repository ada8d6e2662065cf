/*
 * Rewrites the driver path lines inside .pc5 plot configuration files so that they name the
 * drivers listed in a fixed replacement table. ConvertPlotConfigFilesToCurrentVersion does this
 * only when the context's current version key is at least 34. It then hands each .pc5 file found
 * in the top level of the folder to ConvertPc5File. That method reads the whole text, applies
 * every table entry and writes the result back in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelroVex.ManifestHandlers
{
    public class PlotConfigUpgradeHandler
    {
        /// <summary>
        /// pc5文件CAD2018至CAD2021的程序替换表
        /// </summary>
        private static Dictionary<string, string> pc5File2018To2021Map = new Dictionary<string, string>()
        {
            { "DriverPath=PDFDriver.dll", "DriverPath=ZwPDFDriver.dll" },
            { "DriverPath=RasterDriver.dll", "DriverPath=ZwRasterDriver.dll" }
        };


        /// <summary>
        /// 打印配置文件进行转换-CAD2018to2021
        /// </summary>
        private static void ConvertPc5File(string pc5File, Dictionary<string, string> map)
        {
            // A path that does not exist is skipped silently rather than raising an error.
            if (!File.Exists(pc5File)) return;
            var content = File.ReadAllText(pc5File);
            foreach (var kv in map)
            {
                if (content.Contains(kv.Key))
                {
                    // Replace swaps every occurrence of the key, so a file that repeats a driver
                    // line has all of its copies rewritten.
                    content = content.Replace(kv.Key, kv.Value);
                }
            }
            // The file is written back even when no key matched.
            File.WriteAllText(pc5File, content);
        }



        public static void ConvertPlotConfigFilesToCurrentVersion(ZwCadMigrateContext ctx, string plotConfigPath)
        {
            if (!Directory.Exists(plotConfigPath)) return;

            // Below key 34 no file is touched.
            if (ctx.CurrentVersion.key() >= 34)
            {
                // Only the top level is searched, so .pc5 files in subfolders are not converted.
                string[] fileNames = MigrateFileUtility.SearchFileByExtName(plotConfigPath, "*.pc5",
                    System.IO.SearchOption.TopDirectoryOnly);
                foreach (var file in fileNames)
                {
                    ConvertPc5File(file, pc5File2018To2021Map);
                }
            }
        }
    }
}
