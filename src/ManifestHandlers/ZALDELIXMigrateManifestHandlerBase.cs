/*
 * Abstract base for migration manifest handlers. It holds two tables of handlers keyed by XML
 * path, one consulted when an element begins and one per element line, plus a default handler for
 * each table. The handler-lookup methods pass their table and the path to the injected
 * IXMLPathComparer and fall back to the matching default when it returns null. Subclasses fill the
 * tables through AddElmBeginHandler and AddElmLineHandler, for example from InitializeHandlers.
 * Progress callbacks pass through to the optional ProgressService, and a lowercased set of file
 * names records which files are done.
 */
using System;
using System.Collections.Generic;
using WelroVex;
using ZwXML;
using ZwWinBase.FileSystem;

namespace WelroVex.ManifestHandlers {
    public abstract class ZALDELIXMigrateManifestHandlerBase : IMigrateManifestHandler {
        #region Ctors
        /// <summary>
        /// The comparer is called without a null check whenever a non-null path is looked up, so it
        /// must be supplied. The default handlers may be null, and then a failed lookup yields
        /// null. Both tables use ZwRegProfilePathComparer for key equality.
        /// </summary>
        public ZALDELIXMigrateManifestHandlerBase(IXMLPathComparer comparer,ProgressService ProgressSvc, MigrateManifastReader.ManifastItemHandler hBegin, MigrateManifastReader.ManifastItemHandler hLine) {
            m_prService = ProgressSvc;
            m_beginHandlers = new Dictionary<XMLPath, MigrateManifastReader.ManifastItemHandler>(new ZwRegProfilePathComparer());
            m_elmHandlers = new Dictionary<XMLPath, MigrateManifastReader.ManifastItemHandler>(new ZwRegProfilePathComparer());
            m_xpathComparer = comparer;
            m_defaultBeginHandler = hBegin;
            m_defaultElmHandler = hLine;
        }
        #endregion
        #region IMigrateManifestHandler 成员

        public void AddElmBeginHandler(XMLPath xpath, MigrateManifastReader.ManifastItemHandler handler) {
            if (xpath == null || handler == null)
                return;
            // The first handler registered for a path stays in place. Later registrations for an
            // equal path, and calls with a null argument, are dropped without notice.
            if (m_beginHandlers.ContainsKey(xpath))
                return;
            m_beginHandlers.Add(xpath, handler);
        }

        public void AddElmLineHandler(XMLPath xpath, MigrateManifastReader.ManifastItemHandler handler) {
            if (xpath == null || handler == null)
                return;
            if (m_elmHandlers.ContainsKey(xpath))
                return;
            m_elmHandlers.Add(xpath, handler);
        }

        public virtual MigrateManifastReader.ManifastItemHandler BeginElementHandler(XMLPath xPath) {
            if (xPath == null || m_beginHandlers==null)
                return this.DefaultBeginElementHandler;
            // The comparer decides what counts as a match, so it can return a handler registered
            // under a different path than xPath.
            MigrateManifastReader.ManifastItemHandler reshandler = m_xpathComparer.FindHandler(m_beginHandlers, xPath);
            return reshandler == null ? this.DefaultBeginElementHandler : reshandler;
        }

        public virtual MigrateManifastReader.ManifastItemHandler ElementLineHandler(XMLPath xPath) {
            if (xPath == null || m_elmHandlers == null)
                return this.DefaultElementLineHandler;
            MigrateManifastReader.ManifastItemHandler reshandler = m_xpathComparer.FindHandler(m_elmHandlers,xPath);
            return reshandler == null ? this.DefaultElementLineHandler : reshandler;
        }
        public MigrateManifastReader.ManifastItemHandler DefaultBeginElementHandler {
            get { return m_defaultBeginHandler; }
        }

        public MigrateManifastReader.ManifastItemHandler DefaultElementLineHandler {
            get { return m_defaultElmHandler; }
        }
        #endregion
        public abstract void InitializeHandlers();
        public abstract ZwCadVer CurrentVersion { get; }
        public abstract ZwCadVer FromVersion { get; }
        #region Reg Profile XMLPath Handler
        Dictionary<XMLPath, MigrateManifastReader.ManifastItemHandler> m_beginHandlers = null;
        Dictionary<XMLPath, MigrateManifastReader.ManifastItemHandler> m_elmHandlers = null;
        IXMLPathComparer m_xpathComparer = null;
        #endregion
        #region Default Handlers
        MigrateManifastReader.ManifastItemHandler m_defaultBeginHandler = null;
        MigrateManifastReader.ManifastItemHandler m_defaultElmHandler = null;
        #endregion
        #region Progress Service
        ProgressService m_prService = null;
        protected ProgressService ProgressSvc { get { return m_prService; } }
        /// <summary>
        /// With no progress service, the setter discards the value and the getter returns null. The
        /// same holds for ProcedureFinishedCallback.
        /// </summary>
        public DelegateCancelProcedure ProcedureInfoCallback { get { return this.ProgressSvc == null ? null : this.ProgressSvc.ProcedureInfoCallback; } set { if (this.ProgressSvc != null) this.ProgressSvc.ProcedureInfoCallback = value; } }
        public DelegateMigrateDone ProcedureFinishedCallback { get { return this.ProgressSvc == null ? null : this.ProgressSvc.ProcedureDoneCallback; } set { if (this.ProgressSvc != null) this.ProgressSvc.ProcedureDoneCallback = value; } }
        #endregion
        #region File Path Handled
        /// <summary>
        /// Keys are lowercased file paths and values are always null, so the dictionary works only
        /// as a set. It is created on first access through FileHandled.
        /// </summary>
        Dictionary<string, string> m_fileHandled = null;
        protected Dictionary<string, string> FileHandled {
            get {
                if (m_fileHandled == null)
                    m_fileHandled = new Dictionary<string, string>();
                return m_fileHandled;
            }
        }
        /// <summary>
        /// Returns null for an empty name or one already recorded, and otherwise returns the
        /// argument unchanged. Matching ignores case: after RecordFileHandled("C:\\A.cuix"), a call
        /// with "c:\\a.CUIX" returns null.
        /// </summary>
        protected virtual string GetUnhandledFileName(string file) {
            if (string.IsNullOrEmpty(file)) return null;
            Path.ValidateFilePath(file);
            if (this.FileHandled.ContainsKey(file.ToLower()))
                return null;
            return file;
        }
        /// <summary>
        /// Empty names and names already recorded are ignored, so the method can be called again
        /// for the same file.
        /// </summary>
        protected virtual void RecordFileHandled(string file) {
            if (string.IsNullOrEmpty(file))
                return;
            if (this.FileHandled.ContainsKey(file.ToLower())) return;
            this.FileHandled.Add(file.ToLower(), null);
        }
        #endregion
    }
}
