/*
 * Holds one process-wide DatabaseSet. Its first database serves as the main CUIX database, and the
 * other entries are partial CUIX files loaded alongside it. Loading reads a CUIX into a new
 * database registered under its menu group name. When the set then holds exactly one database, the
 * partial files that database lists are loaded as well, resolving relative entries against its
 * directory. Unloading the main group deletes every database's temporary directory and clears the
 * set; unloading another group detaches it from the set, the main database and the workspace. The
 * static overloads take an explicit DatabaseSet, so they also work on sets other than the
 * singleton's.
 */
using System;
using System.Collections.Generic;

namespace WelroVex.ManifestHandlers.ZaldelixMigrate {
    public class Manager {
        /// <summary>
        /// The first call creates the instance, and every later call returns the same one.
        /// </summary>
        public static Manager GetManager() {
            if (gManager == null) {
                gManager = new Manager();
            }
            return gManager;
        }
        protected static Manager gManager = null;
        internal DatabaseSet mNamedDatabases = null;   //以数据库名字为键，建立的数据库哈希表对象

        /// <summary>
        /// The protected constructor means instances come from GetManager or a subclass.
        /// </summary>
        protected Manager() {
        }
        /// <summary>
        /// This is null until a CUIX file has been loaded into the set.
        /// </summary>
        public ZcUd.Database MainDatabase { get { return this.InternalNamedDatabaseSet.FirstDatabase; } }

        public DatabaseSet InternalNamedDatabaseSet {
            get {
                if (this.mNamedDatabases == null) {
                    mNamedDatabases = new DatabaseSet();
                }
                return this.mNamedDatabases;
            }
        }
        public System.Version ProductVersion { get; set; }
        #region 装载CUIX文件
        /// <summary>
        /// The partial files are loaded only when the set holds exactly one database after the
        /// read, for example after a first load into an empty set. Their outcome is ignored, and
        /// the main file's status is returned. For "C:\\m\\main.cuix", partial files are resolved
        /// against "C:\\m\\".
        /// </summary>
        public ZcUd.FilerStatus loadCuix(string cuixFile) {
            ZcUd.FilerStatus res = this.loadCuixFile(cuixFile, true);
            if (res != ZcUd.FilerStatus.eOk) {
                return res;
            }
            if (this.InternalNamedDatabaseSet.Count == 1) {
                string szfiledir = System.IO.Path.GetDirectoryName(cuixFile) + "\\";
                this.loadRelatedPartialCuix(szfiledir, true, null);
            }
            return res;
        }
        protected ZcUd.FilerStatus loadRelatedPartialCuix(string fileDir, bool bConvertFromAcad, ZcUd.MergeContext mctx) {
            return loadRelatedPartialCuix(fileDir, bConvertFromAcad, mctx, this.InternalNamedDatabaseSet, this.ProductVersion);
        }
        public ZcUd.FilerStatus loadCuixFile(string cuixFile, bool bConvertFromAcad) {
            return loadCuixFile(cuixFile, bConvertFromAcad, this.InternalNamedDatabaseSet, this.ProductVersion);
        }
        /// <summary>
        /// Returns eInvalidFileHandle when there is no main database. It returns eIsPartialCui when
        /// the main database lists no partial files or has already merged them. Otherwise it
        /// returns eOk, even if some entries were skipped or failed to load.
        /// </summary>
        internal static ZcUd.FilerStatus loadRelatedPartialCuix(string fileDir, bool bConvertFromAcad, ZcUd.MergeContext mctx, DatabaseSet dbSet, Version version) {
            ZcUd.FilerStatus res = ZcUd.FilerStatus.eOk;
            if (dbSet.FirstDatabase == null) {
                return ZcUd.FilerStatus.eInvalidFileHandle;
            }
            if (!dbSet.FirstDatabase.hasPartialCuix || dbSet.FirstDatabase.PartialCuiMerged) {
                return ZcUd.FilerStatus.eIsPartialCui;
            }
            foreach (ZcUd.PartialMenuFile file in dbSet.FirstDatabase.PartialCuixs) {
                if (file == null)
                    continue;
                string szfile = file.Value;
                if (string.IsNullOrEmpty(szfile)) {
                    continue;
                }
                string szfilepath;
                // A relative entry loses its leading backslashes and is appended to fileDir, so
                // "\\sub\\p.cuix" under "C:\\m\\" becomes "C:\\m\\sub\\p.cuix". A rooted entry is
                // used unchanged.
                if (!System.IO.Path.IsPathRooted(szfile)) {
                    szfile = szfile.TrimStart('\\');
                    szfilepath = fileDir + szfile;
                } else {
                    szfilepath = szfile;
                }
                // The file name without extension is used only to skip entries that have no file
                // name, such as one ending in a separator.
                szfile = System.IO.Path.GetFileNameWithoutExtension(szfile);
                if (string.IsNullOrEmpty(szfile)) {
                    continue;
                }
                if (!System.IO.File.Exists(szfilepath)) {
                    continue;
                }
                if (loadCuixFile(szfilepath, bConvertFromAcad, dbSet, version) != ZcUd.FilerStatus.eOk) {
                    continue;
                }

            }
            return res;
        }
        /// <summary>
        /// MainVersion is set even when the read fails. A database is registered only after a
        /// successful read with a menu group. A duplicate group name gives eObjFound and leaves the
        /// database out, while a missing menu group gives eOk without registering anything.
        /// </summary>
        internal static ZcUd.FilerStatus loadCuixFile(string cuixFile, bool bConvertFromAcad, DatabaseSet dbSet, System.Version version) {
            if (dbSet == null || string.IsNullOrEmpty(cuixFile)) {
                return ZcUd.FilerStatus.eInvalidFileHandle;
            }
            ZcUd.Database db = new ZcUd.Database(dbSet, true);
            ZcUd.FilerStatus res = db.read(cuixFile, bConvertFromAcad);
            db.MainVersion = version;

            if (res == ZcUd.FilerStatus.eOk && db.MenuGroup != null) {
                string szGroup = db.MenuGroup.MenuGroupName;
                bool bOk = dbSet.addDatabase(szGroup, db);
                if (!bOk)
                    return res = ZcUd.FilerStatus.eObjFound;
            }
            return res;
        }
        #endregion
        #region 卸载CUIX文件
        /// <summary>
        /// Unloading the first group clears the whole set, so this removes every database. On an
        /// empty set the name is "", the lookup gives null, and unloadCuix returns true.
        /// </summary>
        public void unloadAllCuix() {
            unloadCuix(this.InternalNamedDatabaseSet.FirstDatabaseName);
        }
        /// <summary>
        /// Returns true when the group is not loaded, since there is nothing left to unload.
        /// </summary>
        public bool unloadCuix(string groupName) {
            ZcUd.Database db = this.InternalNamedDatabaseSet[groupName];
            if (db == null) {
                return true;
            }
            if (unloadPartialCuixGroup(this.InternalNamedDatabaseSet, groupName)) {
                return true;
            }
            return false;
        }
        public static bool unloadPartialCuixGroup(DatabaseSet dbSet, string groupName) {
            if (dbSet == null || !(dbSet.Count > 0))
                return false;
            if (string.IsNullOrEmpty(groupName)) return false;
            ZcUd.Database db = dbSet[groupName];
            if (db == null) {
                return false;
            }
            // Matching the first name ignoring case means the main group can be named in any case.
            if (dbSet.FirstDatabaseName.Equals(groupName, StringComparison.CurrentCultureIgnoreCase)) {
                deleteCuixUnCompressDirectory(dbSet);
                dbSet.clear();
            } else {
                // groupName is not the first entry here, so FirstDatabase still refers to the main
                // database after removal. The main database then drops the partial's file
                // reference and its workspace entries.
                dbSet.removeDatabase(groupName);
                dbSet.FirstDatabase.removePartialCuix(db.CuixFilePathName);
                dbSet.FirstDatabase.unloadPartialCuixFromWorkspaceRoot(groupName);

                if (db.DictImagePathMap != null) db.DictImagePathMap.Clear();
                string sztemp = db.CuixTempPath;
                if (!string.IsNullOrEmpty(sztemp)) {
                    try {
                        System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(sztemp);
                        if (info.Exists) {
                            info.Delete(true);
                        }
                    }
                    catch { }
                }
            }
            return true;
        }
        /// <summary>
        /// For each database this clears the image path map and recursively deletes its temporary
        /// directory if it exists. An error on one database does not stop the others.
        /// </summary>
        public static void deleteCuixUnCompressDirectory(DatabaseSet dbSet) {
            if (dbSet == null) return;
            if (dbSet.NamedDicts == null) return;
            foreach (KeyValuePair<string, ZcUd.Database> pair in dbSet.NamedDicts) {
                if (pair.Key == null || pair.Value == null)
                    continue;
                ZcUd.Database db = pair.Value;
                if (db == null) {
                    continue;
                }
                if (db.DictImagePathMap != null) db.DictImagePathMap.Clear();
                string sztemp = db.CuixTempPath;
                if (string.IsNullOrEmpty(sztemp)) {
                    continue;
                }
                try{
                    System.IO.DirectoryInfo info = new System.IO.DirectoryInfo(sztemp);
                    if (info.Exists) {
                        info.Delete(true);
                    }
                }
                catch { }
            }
        }
        #endregion
        #region 装载局部菜单文件 <2009-6-5>
        /// <summary>
        /// errCode stays eCuixInvalidCuixFileFormat when there is no set, no main database or the
        /// read fails. When the read succeeds but registration fails, szGroupName still reports the
        /// file's group name if one exists.
        /// </summary>
        public static bool loadPartialCuixFile(DatabaseSet dbSet, string cuixFile, out string szGroupName, out LoadPartialErrCodeEnum errCode) {
            errCode = LoadPartialErrCodeEnum.eCuixInvalidCuixFileFormat;
            szGroupName = string.Empty;
            if (dbSet == null)
                return false;
            ZcUd.Database mainDb = dbSet.FirstDatabase;
            if (mainDb == null)
                return false;
            ZcUd.Database db = new ZcUd.Database(dbSet, true);
            ZcUd.FilerStatus res = db.read(cuixFile, true);
            if (res != ZcUd.FilerStatus.eOk) {
                return false;
            }
            if (loadPartialCuixDatabase(dbSet, cuixFile, db, out errCode)) {
                szGroupName = db.MenuGroup.MenuGroupName;
                errCode = LoadPartialErrCodeEnum.eCuixOk;
                return true;
            }
            ZcUd.MenuGroup mnuGrp = db.MenuGroup;
            if (mnuGrp != null)
                szGroupName = mnuGrp.MenuGroupName;
            return false;
        }
        /// <summary>
        /// The checks run in order: main database, menu group, non-empty group name, then no
        /// database already registered under that name. Each failure sets its own errCode. After
        /// that the file is referenced from the main database, registered in the set and merged
        /// into the workspace, and the merge result is returned.
        /// </summary>
        public static bool loadPartialCuixDatabase(DatabaseSet dbSet, string cuixFile, ZcUd.Database dbPartial, out LoadPartialErrCodeEnum errCode) {
            errCode = LoadPartialErrCodeEnum.eCuixInvalidCuixFileFormat;
            ZcUd.Database mainDb = dbSet.FirstDatabase;
            if (mainDb == null)
                return false;
            ZcUd.MenuGroup mnuGrp = dbPartial.MenuGroup;
            if (mnuGrp == null) {
                errCode = LoadPartialErrCodeEnum.eCuixNoMenuGroup;
                return false;
            }
            string szMnuGrpName = mnuGrp.MenuGroupName;
            if (string.IsNullOrEmpty(szMnuGrpName)) {
                errCode = LoadPartialErrCodeEnum.eCuixInvalidMenuGroupName;
                return false;
            }
            ZcUd.Database db = dbSet.getDatabaseByName(szMnuGrpName);
            if (db != null) {
                errCode = LoadPartialErrCodeEnum.eCuixDuplicateMenuGroupName;
                return false;
            }
            // A partial database with no file path of its own is first written to cuixFile, so
            // that the path added to the main database names an existing file. A failed write
            // returns false.
            if(string.IsNullOrEmpty(dbPartial.CuixFilePathName)){
                if(dbPartial.write(cuixFile)!= ZcUd.FilerStatus.eOk)
                    return false;
            }
            if (!mainDb.addPartialCuix(cuixFile, false))
                return false;
            if (!dbSet.addDatabase(szMnuGrpName, dbPartial))
                return false;
            errCode = LoadPartialErrCodeEnum.eCuixOk;
            bool bok = mainDb.mergePartialCuixToWorkspaceRoot(dbPartial, null);    //合并部分菜单到工作空间目录
            return bok;
        }

        public enum LoadPartialErrCodeEnum {
            eCuixOk,
            eCuixNoMenuGroup,
            eCuixInvalidMenuGroupName,
            eCuixDuplicateMenuGroupName,
            eCuixInvalidCuixFileFormat,
        }
        #endregion
        #region 保存菜单文件
        /// <summary>
        /// Applies the same checks, order and result mapping as DatabaseSet.saveToCuix(string,
        /// string, bool) to the singleton's set.
        /// </summary>
        public eCuixSave saveToCuix(string cuixFile, string dbName, bool bOverwriteIfExist) {
            ZcUd.Database db = this.getDatabaseByName(dbName); //根据名字获取相应的属性
            if (db == null) {
                return eCuixSave.kNoDatabase;
            }
            if (string.IsNullOrEmpty(cuixFile)) {
                return eCuixSave.kInvalidPath;
            }
            if (System.IO.File.Exists(cuixFile) && !bOverwriteIfExist) {
                return eCuixSave.kFileAlreadyExist;
            }
            ZcUd.FilerStatus res;
            try {
                res = db.write(cuixFile);//写入
                if (res != ZcUd.FilerStatus.eOk) {
                    return eCuixSave.kUnkownError;
                }
            }
            catch (System.IO.IOException ioe) {
                return eCuixSave.kAccessDenied;
            }
            catch (Exception e) {
                return eCuixSave.kAccessDenied;
            }
            return eCuixSave.kComplete;
        }
        #endregion

        /// <summary>
        /// The lookup ignores case because the set's dictionary compares names that way.
        /// </summary>
        public ZcUd.Database getDatabaseByName(string name) {
            return this.InternalNamedDatabaseSet.getDatabaseByName(name);
        }
    }
}
