/*
 * Writes migrated settings into the Windows registry and prepares the profile keys of the target
 * product version. WriteRegistry turns an XML element's path into a key path under a given root
 * and opens that key. For an item element it hands the typed value to WriteRegistryItem, which
 * converts the text and writes it. For an entry element it only opens a subkey. DeleteRegistry
 * removes the current language's subtree. ProfilesPreMigration copies existing profile keys so
 * that every source profile name exists, and SetRegisterFromConfig fills in values that are still
 * unset from a config document. Most registry failures go to
 * ExceptionHandlerUtility.HandleSysException, but validation errors in WriteRegistry and the
 * missing-key case of GetCurrentProfileName propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZwBase;
using ZwWinBase;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace WelroVex
{
    public static class MigrateRegistryUtility
    {
        /// <summary>
        /// Replaces the validator's own tokens first, then the standard XML entity references, with
        /// "&amp;amp;" last so that decoding is a single pass: "&amp;amp;lt;" becomes "&amp;lt;"
        /// and not "&lt;". Null or empty input is returned unchanged.
        /// </summary>
        public static string EntityRefToPunctuaton(string buf)
        {
            if (string.IsNullOrEmpty(buf))
                return buf;
            return buf.Replace(ZwXMLWin.SystemRegistryElementValidator.sGt, ">").Replace(ZwXMLWin.SystemRegistryElementValidator.sLt, "<")
                .Replace(ZwXMLWin.SystemRegistryElementValidator.sLeftSlash, "/")
                .Replace("&quot;", "\"")
                .Replace("&apos;", "'")
                .Replace("&gt;", ">")
                .Replace("&lt;", "<")
                .Replace("&amp;", "&");
        }

        public static void WriteRegistry(ZwCadMigrateContext ctx, ZwXML.Element elm, string registryroot, bool isAppend = false)
        {
            // Returns silently, logging nothing, when user profiles are not part of this migration
            // or when there is no element; only a missing root is logged.
            if (!ctx.MigrationConfig.HasFlag(FileType.UserProfiles))
                return;

            if (elm == null)
                return;

            if (string.IsNullOrEmpty(registryroot))
            {
                ctx.LogMedia.RecordError("unable to find profile path in system registry");
                return;
            }

            ZwXML.XMLPath rel_path = elm.Path;

            // When the element's name maps to a full module path, the relative path is cut to its
            // first two levels and the module path is appended. For example, a relative path
            // A\B\C\D of depth 4 becomes A\B\ followed by the module path. full_path itself is
            // changed by SetPath.
            ZwXML.XMLPath full_path = WelroVexXML.GetFullModuleFormLastName(elm.Name);
            if (full_path != null)
            {
                if (rel_path != null && rel_path.Depth > 2)
                {
                    ZwXML.XMLPath tpl = rel_path;
                    while (tpl.Depth > 2)
                        tpl = tpl.RemoveLast();

                    string tpl_s = tpl.ToString() + @"\" + full_path.ToString();

                    full_path.SetPath(tpl_s);

                    rel_path = full_path;
                }
            }

            // The first segment is dropped. For a named element the last segment is also removed,
            // so the opened key is the one above it and elm.Name becomes the value name. A named
            // element whose path has only one segment writes nothing.
            if (rel_path != null && rel_path.Depth > 0)
            {
                rel_path = rel_path.RemoveFirst();

                if (!string.IsNullOrEmpty(elm.Name))
                {
                    if (rel_path.Depth > 0)
                        rel_path = rel_path.RemoveLast();
                    else
                        return;
                }

                // Trimming backslashes from the root keeps the joined path from getting doubled or
                // leading separators.
                registryroot = registryroot.Trim('\\') + @"\" + rel_path.ToString();
            }

            RegistryKey curRegKey = null;
            try
            {
                curRegKey = SystemRegistry.OpenRegistry(registryroot, false, true);
                // A null key means the path could not be opened; this is logged and nothing is
                // written.
                if (curRegKey == null)
                {
                    ctx.LogMedia.RecordError(string.Format("unable to access registry entry: \"{0}\"", registryroot));
                    return;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
                return;
            }

            // The finally block closes curRegKey. Validation exceptions thrown in this block are
            // not caught here, so they reach the caller after the key is closed.
            try
            {
                Dictionary<string, string> att = elm.Attributs;
                if (elm.Class == ZwXMLWin.SystemRegisterDeserializer.s_strItem)
                {
                    // A null attribute map yields a null type, which throws on the next line. This
                    // is why att can be used without a null check further down.
                    string strValueType = att == null ? null : (att.ContainsKey(ZwXMLWin.SystemRegisterDeserializer.s_strAttType) ? att[ZwXMLWin.SystemRegisterDeserializer.s_strAttType] : null);
                    if (string.IsNullOrEmpty(strValueType))
                        throw new LogicalException("ZWCADHandlers", "WriteRegistry", string.Format("registry item without a \"{0}\" attribute", ZwXMLWin.SystemRegisterDeserializer.s_strAttType));

                    RegistryValueKind valueType = RegistryValueKind.None;
                    // TryParse also accepts numeric text, e.g. "4" parses as DWord. IsDefined then
                    // rejects numbers that match no member, e.g. "99".
                    if (!Enum.TryParse<RegistryValueKind>(strValueType, out valueType) || !Enum.IsDefined(typeof(RegistryValueKind), valueType))
                        throw new LogicalException("ZWCADHandlers", "WriteRegistry", string.Format("unrecognized registry value type \"{0}\"", strValueType));

                    string strvalueCount = att.ContainsKey(ZwXMLWin.SystemRegisterDeserializer.s_strAttCount) ? att[ZwXMLWin.SystemRegisterDeserializer.s_strAttCount] : null;
                    // -1 marks an absent count; WriteRegistryItem requires a count of zero or more
                    // only for Binary and MultiString.
                    int iValueCount = -1;
                    if (!string.IsNullOrEmpty(strvalueCount))
                    {
                        if (!int.TryParse(strvalueCount, out iValueCount))
                            throw new LogicalException("ZWCADHandlers", "WriteRegistry", string.Format("unrecognized registry value count \"{0}\"", strvalueCount));
                    }

                    // Conversion or write failures for a single item are handed to the handler
                    // instead of aborting the caller.
                    try
                    {
                        WriteRegistryItem(ctx, curRegKey, elm.Name, valueType, iValueCount, elm.Value, isAppend);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
                else if (elm.Class == ZwXMLWin.SystemRegisterDeserializer.s_strEntry)
                {
                    try
                    {
                        // The subkey is opened under curRegKey with the same flags as the root and
                        // closed at once; no value is written for an entry.
                        string itemName = elm.Name;
                        if (!string.IsNullOrEmpty(itemName))
                            itemName = EntityRefToPunctuaton(itemName);
                        RegistryKey subKey = SystemRegistry.OpenRegistry(curRegKey, itemName, false, true);
                        if (subKey != null)
                            subKey.Close();
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandlerUtility.HandleSysException(ctx, ex);
                    }
                }
                else
                    throw new LogicalException("ZWCADHandlers", "WriteRegistry", string.Format("unexpected class name \"{0}\"", elm.Class));
            }
            finally
            {
                // curRegKey cannot be null here, because every path that leaves it null returns
                // before this try.
                curRegKey.Close();
            }
        }

        /// <summary>
        /// Converts the element text to the object type the registry expects for valueType and
        /// writes it under parentKey. Conversion errors throw a LogicalException to the caller;
        /// only the final write is caught here. A null result (None or Unknown) skips the write.
        /// </summary>
        public static void WriteRegistryItem(ZwCadMigrateContext ctx, RegistryKey parentKey, string itemName, RegistryValueKind valueType, int iValueCount, string value, bool isAppend = false)
        {
            object finalValue = null;
            // Append applies only to String, not ExpandString. The existing value is read first
            // and merged by AppendFolder; when nothing is stored, the new value is written as
            // given.
            if (isAppend && valueType == RegistryValueKind.String)
            {
                string orgVlaue = MigrateFileUtility.GetAbsolutePathFromRegister(ctx, parentKey.Name, itemName);
                if (orgVlaue != null)
                    value = MigrateFileUtility.AppendFolder(orgVlaue, value);
            }

            ZwCadVer fver = WelroVexApp.GetMigApp().FromVersion;
            // Substring(3, 1) is the single character at index 3. It is evaluated on every call
            // and throws when displayVersion is shorter than four characters.
            string displayMinorVersion = ctx.CurBasicProductInfo.displayVersion.Substring(3, 1);//显示当前版本
            // Each reg_key row whose column 0 equals the raw item name and whose column 2 equals
            // the current value replaces the value with column 3. This happens only when the
            // source version key is at most column 1, and the current key is either above it or
            // equal to it with a display digit of 1 or more. Rows are applied in order, so a later
            // row sees the value an earlier row produced.
            for (int i = 0; i < reg_key.ncnt; i++)  //GRIPS原版只能一个版本一个版本升级
            {
                // int.Parse of the display digit runs only after the name and source-version tests
                // pass; a non-digit character then throws.
                if (reg_key.reg_keys[i, 0] == itemName && fver.key() <= int.Parse(reg_key.reg_keys[i, 1]) && ((int.Parse(displayMinorVersion) >= 1 && ctx.CurrentVersion.key() == int.Parse(reg_key.reg_keys[i, 1])) || ctx.CurrentVersion.key() > int.Parse(reg_key.reg_keys[i, 1])) && reg_key.reg_keys[i, 2] == value)
                {
                    value = reg_key.reg_keys[i, 3];
                }
            }
            switch (valueType)
            {
                case RegistryValueKind.Binary:
                    // Binary data must carry a count, which is checked against the number of
                    // non-empty pieces.
                    if (iValueCount < 0)
                        throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", "binary type has no ValueCount attribute");

                    if (string.IsNullOrEmpty(value))
                    {
                        if (iValueCount != 0)
                            throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", @"value count that indicated by ""ValueCount"" attribute does not equal with actual value count");
                        finalValue = new byte[0];
                    }
                    else
                    {
                        // Only the first character of the splitter is used. Empty pieces from
                        // repeated or trailing separators are dropped before counting.
                        string[] splitItems = value.Split(ZwXMLWin.SystemRegisterDeserializer.s_strBinarySpliter[0]);
                        List<string> preConvert = new List<string>();
                        for (int i = 0; i < splitItems.Length; i++)
                        {
                            if (splitItems[i] == string.Empty)
                                continue;
                            preConvert.Add(splitItems[i]);
                        }
                        if (preConvert.Count != iValueCount)
                            throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", @"value count that indicated by ""ValueCount"" attribute does not equal with actual value count");
                        byte[] byteValues = new byte[preConvert.Count];
                        for (int i = 0; i < iValueCount; i++)
                        {
                            // Each piece is parsed as hexadecimal, e.g. "0A" gives 10 and "ff"
                            // gives 255. A piece above FF or with non-hex characters throws.
                            if (!byte.TryParse(preConvert[i], System.Globalization.NumberStyles.HexNumber, null, out byteValues[i]))
                                throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", string.Format("unable to convert value \"{0}\" to a byte", preConvert[i]));
                        }
                        preConvert.Clear();
                        finalValue = byteValues;
                    }
                    break;
                case RegistryValueKind.MultiString:
                    if (iValueCount < 0)
                        throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", "MultiString type has no ValueCount attribute");

                    if (string.IsNullOrEmpty(value))
                    {
                        if (iValueCount != 0)
                            throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", @"value count that indicated by ""ValueCount"" attribute does not equal with actual value count");
                        finalValue = new string[0];
                    }
                    else
                    {
                        string[] strs = value.Split(ZwXMLWin.SystemRegisterDeserializer.s_strMutiStringSpliter[0]);
                        List<string> preConvert = new List<string>();
                        for (int i = 0; i < strs.Length; i++)
                        {
                            if (strs[i] == string.Empty)
                                continue;
                            // The decoded text is also stored back into strs, so when no piece was
                            // empty, strs already holds the final values and is reused without
                            // copying.
                            preConvert.Add(strs[i] = EntityRefToPunctuaton(strs[i]));
                        }
                        if (preConvert.Count != iValueCount)
                            throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", @"value count that indicated by ""ValueCount"" attribute does not equal with actual value count");
                        if (preConvert.Count == strs.Length)
                        {
                            finalValue = strs;
                        }
                        else
                        {
                            // When empty pieces were skipped, the decoded strings are copied into
                            // a new array of exactly the counted length.
                            finalValue = new string[preConvert.Count];
                            strs = finalValue as string[];
                            preConvert.CopyTo(strs, 0);
                        }
                        preConvert.Clear();
                    }
                    break;
                case RegistryValueKind.DWord:
                    if (string.IsNullOrEmpty(value))
                        throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", "DWORD type has a null or empty value");

                    uint uiValue = 0;
                    // Parsing as unsigned rejects negative text such as "-1". The cast to int
                    // keeps the 32-bit pattern, so 4294967295 is stored as -1, which the registry
                    // reads back as the same DWORD.
                    if (!uint.TryParse(value, System.Globalization.NumberStyles.Integer, null, out uiValue))
                        throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", string.Format("value \"{0}\" isn't a DWORD", value));
                    finalValue = (int)uiValue;
                    break;
                case RegistryValueKind.QWord:
                    if (string.IsNullOrEmpty(value))
                        throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", "QWord type has a null or empty value");

                    ulong ulValue = 0UL;
                    // Same scheme as DWord at 64 bits: 18446744073709551615 becomes -1L with the
                    // bit pattern unchanged.
                    if (!ulong.TryParse(value, System.Globalization.NumberStyles.Integer, null, out ulValue))
                        throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", string.Format("value \"{0}\" isn't a QWord", value));
                    finalValue = (long)ulValue;
                    break;
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    // An empty or null string value is still written, as an empty string, unlike
                    // None or Unknown.
                    finalValue = string.IsNullOrEmpty(value) ? string.Empty : EntityRefToPunctuaton(value);
                    break;
                case RegistryValueKind.None:
                case RegistryValueKind.Unknown:
                    finalValue = null;      // will be ignored
                    break;
                default:
                    throw new LogicalException("ZWCADHandlers", "WriteRegistryItem", string.Format("unrecognized registry value type \"{0}\"", valueType));
            }

            try
            {
                if (finalValue == null)
                    return;
                // The item name is decoded only here, so the reg_key lookup above compares against
                // the undecoded name.
                if (!string.IsNullOrEmpty(itemName))
                    itemName = EntityRefToPunctuaton(itemName);
                SystemRegistry.SetValue(parentKey, itemName, finalValue, valueType);
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }

        /// <summary>
        /// Deletes the whole subtree for the current language under the current version's root key.
        /// A missing language key is left alone, and failures go to the handler.
        /// </summary>
        public static void DeleteRegistry(ZwCadMigrateContext ctx)
        {
            string regEntryPath = ctx.ZwCadProductVerRegistryRootEntry(ctx.CurrentVersion);
            if (string.IsNullOrEmpty(regEntryPath))
            {
                ctx.LogMedia.RecordError("unable to find Root Entry path in system registry");
                return;
            }
            regEntryPath = regEntryPath.Trim('\\');
            RegistryKey parentRegKey = null;
            try
            {
                regEntryPath = EntityRefToPunctuaton(regEntryPath);
                parentRegKey = SystemRegistry.OpenRegistry(regEntryPath, false, true);
                if (parentRegKey == null)
                {
                    ctx.LogMedia.RecordError(string.Format("unable to access registry entry: \"{0}\"", regEntryPath));
                    return;
                }
                string lanEntrypath = ctx.CurrentLanguage.ToString();
                // The language subkey name is the enum text with underscores turned into hyphens,
                // e.g. "xx_YY" becomes "xx-YY".
                lanEntrypath = lanEntrypath.Replace('_', '-');
                string childRegEntryPath = regEntryPath + @"\" + lanEntrypath;
                RegistryKey childRegKey = SystemRegistry.OpenRegistry(childRegEntryPath, false, true);
                // The child is opened only to test that it exists; it is closed before its parent
                // deletes the tree.
                if (childRegKey != null)
                {
                    childRegKey.Close();
                    parentRegKey.DeleteSubKeyTree(lanEntrypath, true);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
            finally
            {
                if (parentRegKey != null)
                    parentRegKey.Close();
            }
        }

        /// <summary>
        /// Returns the unnamed default value of the key at path. The result is null when that value
        /// is missing or not a string. An empty path gives an empty string, and a key that cannot
        /// be opened throws ZwCADMustHaveBeenRunAtLeastOnce.
        /// </summary>
        public static string GetCurrentProfileName(ZwCadMigrateContext ctx, string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            RegistryKey curRegKey = SystemRegistry.OpenRegistry(path, true, false);
            if (curRegKey == null)
                throw new ZwCADMustHaveBeenRunAtLeastOnce(ctx.CurrentDisplayName);
            string currentName = curRegKey.GetValue("") as string;
            curRegKey.Close();
            return currentName;
        }

        /// <summary>
        /// Makes sure each name in fromProfiles exists as a profile key of the current version,
        /// then sets the active profile name. With no existing profiles it does nothing.
        /// ExistingProfilesName is read once up front, so keys created here are not included in
        /// later membership checks.
        /// </summary>
        public static void ProfilesPreMigration(ZwCadMigrateContext ctx, List<string> fromProfiles, string CurrentProfileName)
        {
            string[] ExistingProfilesName = ctx.Profiles.ProfilesName;
            if (ExistingProfilesName.Length == 0)
                return;
            List<string> missedProfiles = new List<string>();        // profiles that missed in existing profiles
            foreach (string fromName in fromProfiles)
            {
                if (!ExistingProfilesName.Contains(fromName))
                    missedProfiles.Add(fromName);
            }
            string copyAndActiveName = string.Empty;
            // With a display name "P", the copy of "Default" is named "P-Default".
            string curAriPrefix = ctx.CurrentDisplayName + "-";     // product prefix
            if (ExistingProfilesName.Contains("Default"))
                copyAndActiveName = curAriPrefix + "Default";

            string profilesRegEntryPath = ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage);
            RegistryKey profileRegEntry = null;
            try
            {
                profileRegEntry = SystemRegistry.OpenRegistry(profilesRegEntryPath, false, false);
                if (profileRegEntry == null)
                    throw new ZwCADMustHaveBeenRunAtLeastOnce(ctx.CurrentDisplayName);

                bool success = true;

                // copy and active "Default" profile
                if (!string.IsNullOrEmpty(copyAndActiveName))
                {
                    success = SystemRegistry.CopyAndRenameKey(profileRegEntry, "Default", copyAndActiveName);
                    if (!success)
                        throw new System.Exception("Failed to add new profiles to the new version!");
                }

                // The template for missing profiles is the currently active profile if it exists,
                // else "Default", else the first existing profile.
                string defaultProfile = GetCurrentProfileName(ctx, profilesRegEntryPath);
                if (!ExistingProfilesName.Contains(defaultProfile))
                {
                    if (ExistingProfilesName.Contains("Default"))
                        defaultProfile = "Default";
                    else
                        defaultProfile = ExistingProfilesName[0];
                }
                for (int i = 0; i < missedProfiles.Count; i++)
                {
                    // Each missing name gets a copy of the template key. A duplicate name in
                    // fromProfiles is copied again. A failed copy throws to the catch below,
                    // leaving earlier copies in place and the active name unchanged.
                    success = SystemRegistry.CopyAndRenameKey(profileRegEntry, defaultProfile, missedProfiles[i]);
                    if (!success)
                        throw new System.Exception("Failed to add new profiles to the new version!");
                }
                // The unnamed default value of the profiles key holds the active profile name.
                profileRegEntry.SetValue("", CurrentProfileName);
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
            finally
            {
                if (profileRegEntry != null)
                    profileRegEntry.Close();
            }
        }

        // set registry info
        public static void SetRegisterFromConfig(ZwCadMigrateContext ctx, XmlDocument configDoc)
        {
            if (configDoc == null)
                return;
            try
            {
                // The trailing backslash lets each SrcRegKey's key part be appended directly.
                string regEntryPath = ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage) + @"\Default\";
                ZwEnvironmentVarHandle envVarHandle = new ZwEnvironmentVarHandle(MigrateFileUtility.GetZwEnvironmentVariablesFolders(ctx, ctx.CurrentVersion, ctx.CurrentLanguage));
                XmlNodeList items = configDoc.GetElementsByTagName("MigItem");
                foreach (XmlNode item in items)
                {
                    // Items without a Module child are skipped. Every remaining item must have a
                    // SrcRegKey; an exception raised for one item ends the whole loop in the outer
                    // catch.
                    XmlNode nodeModule = item.SelectSingleNode("Module");
                    if (nodeModule == null)
                        continue;
                    string repPath = item.SelectSingleNode("SrcRegKey").InnerText;
                    // Splits at the last backslash, e.g. "A\B\Name" gives key path "A\B" and value
                    // name "Name". pos below 1 means no backslash, or one only at the start, and
                    // the item is skipped.
                    int pos = repPath.LastIndexOf('\\');
                    if (pos < 1)
                        continue;
                    string itemName = repPath.Substring(pos + 1);
                    string regPath = regEntryPath + repPath.Substring(0, pos);

                    RegistryKey regKey = SystemRegistry.OpenRegistry(regPath, false, true);
                    try
                    {
                        string value = regKey.GetValue(itemName) as string;
                        // A value that is missing or not a string counts as unset and is written
                        // from the config; the finally below still closes the key when the loop
                        // continues.
                        if (value == null)
                        {
                            XmlNode nodeLocation = item.SelectSingleNode("DefaultLocation");
                            if (nodeLocation == null)
                                continue;
                            // Environment placeholders are expanded first, then "_CURLAN_" is
                            // replaced by the language name with underscores turned into hyphens.
                            string path = envVarHandle.Replace(nodeLocation.InnerText);
                            if (path != null && (-1 != path.IndexOf("_CURLAN_", StringComparison.CurrentCultureIgnoreCase)))
                                path = path.Replace("_CURLAN_", ctx.CurrentLanguage.ToString().Replace('_', '-'));
                            regKey.SetValue(itemName, path, RegistryValueKind.String);
                        }
                    }
                    finally
                    {
                        regKey.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlerUtility.HandleSysException(ctx, ex);
            }
        }
        #region grips相关
        /// <summary>
        /// Lookup table for WriteRegistryItem. Each row holds an item name, a version key, a value
        /// to match and its replacement, and ncnt is the number of rows the loop reads.
        /// </summary>
        public class reg_key
        {
            public const int ncnt = 1;
            public static string[,] reg_keys = new string[,]{
            { "GRIPS","34","1","2"},
            };
        }
        #endregion
    }
}
