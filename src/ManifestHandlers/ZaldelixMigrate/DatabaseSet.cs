/*
 * Keeps ZcUd.Database objects in a dictionary keyed by name, with names compared by ordinal rules
 * ignoring case. Manager registers each database under its menu group name and treats the first
 * entry as the main database. Databases can be created, added, looked up and detached, and a set
 * can write one of them to a given CUIX path or write every modified one to its own path.
 * Enumerating the set yields the dictionary's KeyValuePair entries. The dictionary is created
 * lazily, so members reach it through NamedDicts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelroVex.ManifestHandlers.ZaldelixMigrate {
    public class DatabaseSet : ZcUd.IDatabaseSet, System.Collections.IEnumerable {
        /// <summary>
        /// This field can still be null. Read it through NamedDicts, which creates it on first
        /// access.
        /// </summary>
        protected Dictionary<string, ZcUd.Database> mNamedDatabases = null;
        public DatabaseSet() {
        }

        public System.Collections.IEnumerator GetEnumerator() {
            return this.NamedDicts.GetEnumerator();
        }
        #region operations
        /// <summary>
        /// Returns the existing database and sets bDbExist when the name is already present, so
        /// "Main" and "MAIN" give the same object. Otherwise it creates a database owned by this
        /// set, builds its default data and registers it. An empty name returns null with bDbExist
        /// false.
        /// </summary>
        public ZcUd.Database createDatabase(string dbName, out bool bDbExist) {
            bDbExist = false;
            if (string.IsNullOrEmpty(dbName)) {
                return null;
            }
            ZcUd.Database db = this.getDatabaseByName(dbName);
            if (db != null) {
                bDbExist = true;
                return db;
            }
            db = new ZcUd.Database(this, true);
            db.buildDefaultData();
            this.NamedDicts.Add(dbName, db);
            return db;
        }
        /// <summary>
        /// Returns false for an empty name, a null database or a name already present. An existing
        /// entry is never replaced.
        /// </summary>
        public bool addDatabase(string dbName, ZcUd.Database db) {
            if (string.IsNullOrEmpty(dbName) || db == null)
                return false;
            if (this.NamedDicts.ContainsKey(dbName))
                return false;
            this.NamedDicts.Add(dbName, db);
            return true;
        }
        /// <summary>
        /// 删去指定名称的Database对象
        /// </summary>
        /// <remarks>
        /// 不会删除数据库对象，只会脱离集合联动
        /// </remarks>
        public ZcUd.Database removeDatabase(string dbName) {
            if (string.IsNullOrEmpty(dbName)) return null;
            ZcUd.Database db = null;
            if (this.NamedDicts.TryGetValue(dbName, out db)) {
                this.NamedDicts.Remove(dbName);
                return db;
            } else
                return null;
        }
        /// <summary>
        /// 删去指定的Database对象
        /// </summary>
        /// <remarks>
        ///  不会删除数据库对象，只会脱离集合联动
        /// </remarks>
        public ZcUd.Database removeDatabase(ZcUd.Database db) {
            if (db == null) return null;
            // ContainsValue scans by reference, and the loop then removes the first key holding
            // that object. Returning right after Remove keeps the foreach from moving on over a
            // changed dictionary, which would throw.
            if (this.NamedDicts.ContainsValue(db)) {
                foreach (KeyValuePair<string,ZcUd.Database> pair in this.NamedDicts) {
                    if (pair.Value == db) {
                        if (this.NamedDicts.Remove(pair.Key))
                            return db;
                        return null;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// 通过Database名称索引Database对象
        /// </summary>
        /// <remarks>
        /// 获取不到时，默认返回null
        /// </remarks>
        public ZcUd.Database this[string dbName] {
            get { return this.getDatabaseByName(dbName); }
            // Unlike addDatabase, this setter uses Dictionary.Add, so an existing name throws
            // ArgumentException. An empty name or a null value is silently ignored.
            internal set {
                if(!string.IsNullOrEmpty(dbName) && value != null)
                    this.NamedDicts.Add(dbName, value);
            }
        }
        /// <summary>
        /// The checks run in order: database, then path, then overwrite. An unknown name with an
        /// empty path therefore gives kNoDatabase. A non-eOk write status maps to kUnkownError, and
        /// any exception, IOException or not, maps to kAccessDenied.
        /// </summary>
        public eCuixSave saveToCuix(string cuixFile, string dbName, bool bOverwriteIfExist) {
            ZcUd.Database db = this.getDatabaseByName(dbName);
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
                res= db.write(cuixFile);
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
        /// <summary>
        /// 将Database对象按照文件路径名保存到CUIX文件。
        /// </summary>
        public eCuixSave saveToCuix() {
            // Only databases flagged Modified are written, each to its own CuixFilePathName. The
            // first failure ends the loop, so earlier databases stay written and later ones are
            // not tried.
            try {
                foreach (KeyValuePair<string, ZcUd.Database> pair in this.NamedDicts) {
                    ZcUd.Database db = pair.Value;
                    if (db.Modified) {
                        ZcUd.FilerStatus res= db.write(db.CuixFilePathName);
                        if (res != ZcUd.FilerStatus.eOk)
                            return eCuixSave.kUnkownError;
                    }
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

        public ZcUd.Database getDatabaseByName(string name) {
            // An empty set or empty name returns null at once, and a missing name also gives null.
            if (!string.IsNullOrEmpty(name) && this.NamedDicts.Count > 0) {
                ZcUd.Database db = null;
                if (this.NamedDicts.TryGetValue(name, out db))
                    return db;
                else
                    return null;
            }
            return null;
        }
        #endregion
        #region members
        public Dictionary<string, ZcUd.Database> NamedDicts {
            get {
                if (mNamedDatabases == null) {
                    mNamedDatabases = new Dictionary<string, ZcUd.Database>(StringComparer.OrdinalIgnoreCase);
                }
                return this.mNamedDatabases;
            }
        }
        /// <summary>
        /// 从这个集合里面的所有数据库里读取菜单组名称，然后将这些名称返回出来
        /// </summary>
        public List<string> getMenuGroupNames() {
            List<string> names = new List<string>();
            foreach (KeyValuePair<string, ZcUd.Database> pair in this.NamedDicts) {
                if (pair.Key == null || pair.Value == null)
                    continue;
                ZcUd.Database db = pair.Value;
                if (db == null) {
                    continue;
                }
                // Databases without a menu group or group name are skipped, so the list can be
                // shorter than Count.
                if (db.MenuGroup != null && db.MenuGroup.MenuGroupName != null) {
                    names.Add(db.MenuGroup.MenuGroupName);
                }
            }
            return names;
        }

        public int Count { get { return this.NamedDicts.Count; } }
        /// <summary>
        /// Manager uses this as its main database, so which entry is "first" follows Dictionary
        /// enumeration order.
        /// </summary>
        public ZcUd.Database FirstDatabase {
            get {
                if (Count > 0)
                    return this.NamedDicts.First().Value;
                else
                    return null;
            }
        }
        /// <summary>
        /// Gives string.Empty rather than null when the set is empty, so callers can pass the
        /// result on without a null check. Looking up "" then yields null.
        /// </summary>
        public string FirstDatabaseName {
            get {
                if (Count > 0)
                    return this.NamedDicts.First().Key;
                else
                    return string.Empty;
            }
        }
        public ZcUd.Database LastDatabase {
            get {
                if (Count > 0)
                    return this.NamedDicts.Last().Value;
                else return null;
            }
        }
        #endregion
        /// <summary>
        /// This only drops the entries. Temporary directories are removed separately by
        /// Manager.deleteCuixUnCompressDirectory, which runs before clear during unloading.
        /// </summary>
        public void clear() {
            this.NamedDicts.Clear();
        }
    }
}
