/*
 * Holds the fixed strings a migration package uses: XML file entries, element and attribute names,
 * and relative folder entries for each kind of migrated resource. Every member is a public static
 * readonly string rather than a const, so values are read at run time instead of being copied into
 * calling assemblies, and callers see a changed value without being rebuilt. Most resource kinds
 * follow the same four-string pattern of name, item tag, entry folder and item name.
 */
using System.Text;

namespace WelroVex
{
    /// <summary>
    /// Only fields are declared, and the class is static, so it cannot be instantiated and serves
    /// only as a shared table of names.
    /// </summary>
    public static class MigrateConstant
    {
        /// <summary>
        /// Root-level file entry; unlike the folder entries further down, it ends in a file name
        /// rather than a backslash.
        /// </summary>
        public static readonly string sDirectoryInfoXMLEntry = @"DirInfo.xml";
        /// <summary>
        /// These strings are names for the DirInfo document's elements and values; if one is
        /// edited, any stored data carrying the old name no longer matches it.
        /// </summary>
        public static readonly string sDirInfoTag = "DirInfo";
        public static readonly string sDirInfoRootName = "DirInfoRoot";
        public static readonly string sDirItemTag = "DirItem";
        public static readonly string sDirInfoVerName = "DirInfoVer";
        public static readonly string sAppVerName = "AppVer";
        public static readonly string sAppLangName = "AppLang";
        public static readonly string sMigrateBetweenName = "MigBetween";
        /// <summary>
        /// Keys for folder paths, grouped under the Packer prefix in their field names; their
        /// values carry no shared prefix, so the prefix cannot be used to find them in data.
        /// </summary>
        public static readonly string sPackerRoamingName = "RoamingPath";
        public static readonly string sPackerLocalName = "LocalPath";
        public static readonly string sPackerTempName = "TempPath";
        public static readonly string sPackerDesktopName = "DesktopPath";
        public static readonly string sPackerMyDocuments = "MyDocumentsPath";
        /// <summary>
        /// The stored key differs from this field's identifier; renaming the field leaves data
        /// untouched, but changing the string does not.
        /// </summary>
        public static readonly string sPackerZwCADInstallPath = "ProductInstallPath";
        public static readonly string sPackerUserName = "Packer";

        /// <summary>
        /// Keys describing how an item is migrated: the method, the assembly, the serializer and
        /// deserializer names, then the source data's location, type and encoding.
        /// </summary>
        public static readonly string sMigrateMethodName = "MigMethod";
        public static readonly string sAssemblyName = "Assembly";
        public static readonly string sSerializerName = "SeriName";
        public static readonly string sDeserializerName = "DeseriName";
        public static readonly string sEntryName = "EntryName";
        public static readonly string sSourceDataLocationName = "SourceLocation";
        public static readonly string sSourceDataTypeName = "SourceType";
        /// <summary>
        /// Encoding and EncodingName are two separate keys; keep them distinct, since making them
        /// equal would let two lookups collide on one key.
        /// </summary>
        public static readonly string sSourceDataEncodingName = "Encoding";
        public static readonly string sSourceDataEncodingNameName = "EncodingName";

        public static readonly string sProfileName = "Profiles";
        /// <summary>
        /// Both profile entries sit under a folder named like sProfileName; the @ keeps the
        /// backslash literal, so each value is the folder, one backslash, then the file name.
        /// </summary>
        public static readonly string sProfileEntry = @"Profiles\Registry.xml";
        public static readonly string sSettingEntry = @"Profiles\Setting.xml";

        /// <summary>
        /// The pairing of ProfileRegistry with sProfileEntry and SettingRegistry with sSettingEntry
        /// rests on their names only; nothing in this class links them.
        /// </summary>
        public static readonly string sProfileItemTag = "Registry";
        public static readonly string sProfileItemName = "ProfileRegistry";
        public static readonly string sSettingItemName = "SettingRegistry";
        public static readonly string sProfileXMLItemTag = "ProfileXMLItem";

        /// <summary>
        /// Loose files use one root-level XML entry with a LooseFiles element holding LooseFile
        /// items, not a folder entry.
        /// </summary>
        public static readonly string sLooseFileXMLEntry = @"LooseFile.xml";
        public static readonly string sLooseFilesTag = "LooseFiles";
        public static readonly string sLooseFileTag = "LooseFile";

        /// <summary>
        /// Folder entries end in a backslash, so appending a file name yields a path inside that
        /// folder. The entry does not always equal the name string, for example MENU\ against Menu
        /// and CommandAlias\ against CmdAlias, so each must be edited on its own.
        /// </summary>
        public static readonly string sMnufileEntry = @"MENU\";
        public static readonly string sMnuName = "Menu";
        public static readonly string sMnufileItemTag = "MenuItem";
        public static readonly string sMnufileItemName = "MenuFile";

        public static readonly string sCommandAliasName = "CmdAlias";
        public static readonly string sCommandAliasEntry = @"CommandAlias\";

        public static readonly string sToolPaletteName = "ToolPalette";
        public static readonly string sToolPaletteItemTag = "ToolPaletteItem";
        public static readonly string sToolPaletteEntry = @"ToolPalette\";
        public static readonly string sToolPaletteItemName = "ToolPaletteFile";
        //datafiles
        public static readonly string sLinetypeName = "Linetype";
        public static readonly string sLinetypeItemTag = "LinetypeItem";
        public static readonly string sLinetypeEntry = @"Linetype\";
        public static readonly string sLinetypeItemName = "LinetypeFile";
        public static readonly string sHatchPatternName = "HatchPattern";
        public static readonly string sHatchPatternItemTag = "HatchPatternItem";
        public static readonly string sHatchPatternEntry = @"HatchPattern\";
        public static readonly string sHatchPatternItemName = "HatchPatternFile";
        //deviceDependent
        public static readonly string sPC5Name = "PC5";
        public static readonly string sPC5ItemTag = "PC5Item";
        /// <summary>
        /// PC5 and PMP are nested under the same PlotConfig folder, so their two entries differ
        /// only in the last segment.
        /// </summary>
        public static readonly string sPC5Entry = @"PlotConfig\PC5\";
        public static readonly string sPC5ItemName = "PC5File";

        public static readonly string sPMPName = "PMP";
        public static readonly string sPMPItemTag = "PMPItem";
        public static readonly string sPMPEntry = @"PlotConfig\PMP\";
        public static readonly string sPMPItemName = "PMPFile";

        public static readonly string sPrintStyleName = "PrintStyle";
        public static readonly string sPrintStyleItemTag = "PrintStyleItem";
        public static readonly string sPrintStyleEntry = @"PrintStyle\";
        public static readonly string sPrintStyleItemName = "PrintStyleFile";

        public static readonly string sFontAndShapeName = "FontAndShape";
        public static readonly string sFontAndShapeItemTag = "FontAndShapeItem";
        public static readonly string sFontAndShapeEntry = @"FontAndShape\"; // Font\ Shape\
        public static readonly string sFontAndShapeItemName = "FontAndShapeFile";

        public static readonly string sPlotStampName = "PlotStamp";
        public static readonly string sPlotStampItemTag = "PlotStampItem";
        public static readonly string sPlotStampEntry = @"PlotStamp\";
        public static readonly string sPlotStampItemName = "PlotStampFile";

        public static readonly string sFontReplaceMappingName = "FontMapping";
        public static readonly string sFontReplaceMappingItemTag = "FontMappingItem";
        public static readonly string sFontReplaceMappingEntry = @"FontMapping\";
        public static readonly string sFontReplaceMappingItemName = "FontMappingFile";

        public static readonly string sMlineStyleName = "MlineStyle";
        public static readonly string sMlineStyleItemTag = "MlineStyleItem";
        public static readonly string sMlineStyleEntry = @"MlineStyle\";
        public static readonly string sMlineStyleItemName = "MlineStyleFile";

        public static readonly string sUnitName = "Unit";
        public static readonly string sUnitItemTag = "UnitItem";
        public static readonly string sUnitEntry = @"Unit\";
        public static readonly string sUnitItemName = "UnitFile";

        public static readonly string sLispName = "Lisp";
        public static readonly string sLispItemTag = "LispItem";
        public static readonly string sLispEntry = @"Lisp\";
        public static readonly string sLispItemName = "LispFile";

        /// <summary>
        /// StarupSuite is spelled the same way in all four strings of this group; any data that
        /// refers to this group must use that exact spelling.
        /// </summary>
        public static readonly string sStarupSuiteName = "StarupSuite";
        public static readonly string sStarupSuiteItemTag = "StarupSuiteItem";
        public static readonly string sStarupSuiteEntry = @"StarupSuite\";
        public static readonly string sStarupSuiteItemName = "StarupSuiteFile";

        /// <summary>
        /// For this kind and for OtherRes below, only a name and an item tag are defined, unlike
        /// the four-string groups above.
        /// </summary>
        public static readonly string sDWGTemplateName = "DWGTemplate";     
        public static readonly string sDWGTemplateItemTag = "DWGTemplateItem"; 

        public static readonly string sOtherResName = "OtherRes";
        public static readonly string sOtherResItemTag = "OtherResItem";
    }
}
