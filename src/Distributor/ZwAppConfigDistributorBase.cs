/*
 * Applies a packed configuration described by an XML directory document. Distribute either runs
 * SubDistribute inline or hands it to a ZwThreadWorker through a ThreadParam. SubDistribute calls
 * BeginConfig, then reads each child of the document root. It takes the child's source-type
 * attribute and dispatches to one of four abstract Config methods. It then calls EndConfig, fires
 * the finished callback and disposes the directory document. A failure on one element is passed to
 * HandleSysException, which either logs it and moves on to the next element or throws the abort
 * exception. Progress callbacks are stored in the ProgressService rather than in this object.
 */
using System;
using System.Collections.Generic;
using ZwBase;
using ZwWinBase;
using ZwWinBase.FileSystem;

namespace WelroVex.Distributor
{
    public abstract class ZwAppConfigDistributorBase : IZwAppConfigDistributor, IDisposable
    {
        public static readonly int sBufferSize = 0x10000;

        /// <summary>
        /// Carries the distributor into the worker thread; ThreadingDelegate writes the outcome and
        /// message back into it.
        /// </summary>
        public class ThreadParam
        {
            public MigResult migResult = MigResult.Unkown;
            public ZwAppConfigDistributorBase distributor = null;
            public string migMessage = null;

            public ThreadParam(ZwAppConfigDistributorBase distr)
            {
                distributor = distr;
            }
        }

        /// <summary>
        /// Defaults to true, so Distribute returns as soon as the worker starts unless a caller
        /// turns this off.
        /// </summary>
        private bool m_bUseMT = true;
        private ZwCadMigrateContext m_migCtx = null;
        /// <summary>
        /// Holds only the most recently started worker; IsThreadWorking checks it so a second run
        /// is refused while one is active.
        /// </summary>
        private ZwThreadWorker m_workThread = null;
        /// <summary>
        /// Subclasses must fill this before SubDistribute reads its Root. Dispose(bool) disposes it
        /// and sets it to null, so DirectoryInfo returns null after a run.
        /// </summary>
        protected ZwXML.Document m_dirInfo = null;
        private ZwProfiles m_MigProfiles = null;
        private Dictionary<string, string> m_curReplace = null;

        /// <summary>
        /// Source-machine paths and user name exposed through the Original* properties; this class
        /// only stores them for subclasses.
        /// </summary>
        private string m_sourceRoaming = null;
        private string m_sourceLocal = null;
        private string m_sourceTemp = null;
        private string m_sourceDesktop = null;
        private string m_sourceUserName = null;
        private string m_sourceMyDocuments = null;
        private string m_sourceInstallPath = null;


        /// <summary>
        /// May be null; in that case the two callback properties return null and ignore
        /// assignments.
        /// </summary>
        private ProgressService m_prService = null;

        public ZwAppConfigDistributorBase(ZwCadMigrateContext ctx, ProgressService prService)
        {
            m_migCtx = ctx;
            m_prService = prService;
        }

        public string OriginalRoaming
        {
            get { return m_sourceRoaming; }
            set { m_sourceRoaming = value; }
        }

        public string OriginalLocal
        {
            get { return m_sourceLocal; }
            set { m_sourceLocal = value; }
        }

        public string OriginalTemp
        {
            get { return m_sourceTemp; }
            set { m_sourceTemp = value; }
        }

        public string OriginalDesktop
        {
            get { return m_sourceDesktop; }
            set { m_sourceDesktop = value; }
        }

        public string OriginalMyDocuments
        {
            get { return m_sourceMyDocuments; }
            set { m_sourceMyDocuments = value; }
        }

        public string OriginalInstallPath
        {
            get { return m_sourceInstallPath; }
            set { m_sourceInstallPath = value; }
        }


        public string OriginalUserName
        {
            get { return m_sourceUserName; }
            set { m_sourceUserName = value; }
        }

        public abstract ZwCadVer Version { get; }

        public ZwCadMigrateContext MigrateContext
        {
            get { return m_migCtx; }
        }

        public AppLanguage Language
        {
            get { return MigrateContext.CurrentLanguage; }
        }

        protected ZwProfiles MigrateProfiles
        {
            get { return m_MigProfiles; }
            set { m_MigProfiles = value; }
        }

        public ZwXML.Document DirectoryInfo
        {
            get { return m_dirInfo; }
        }

        public DelegateCancelProcedure ProcedureInfoCallback
        {
            get { return (m_prService == null ? null : m_prService.ProcedureInfoCallback); }
            set { if (m_prService != null) m_prService.ProcedureInfoCallback = value; }
        }

        public DelegateMigrateDone ProcedureFinishedCallback
        {
            get { return (m_prService == null ? null : m_prService.ProcedureDoneCallback); }
            set { if (m_prService != null) m_prService.ProcedureDoneCallback = value; }
        }

        protected ProgressService ProgressSvc
        {
            get { return m_prService; }
        }

        public bool UseMultithread
        {
            get { return m_bUseMT; }
            set { m_bUseMT = value; }
        }

        public Dictionary<string, string> ReplaceRecord
        {
            get { return m_curReplace; }
            set { m_curReplace = value; }
        }

        private bool IsThreadWorking()
        {
            return m_workThread != null && m_workThread.IsWorking();
        }

        /// <summary>
        /// In threaded mode, Succeed only means the worker started, and the real outcome arrives
        /// through ProcedureFinishedCallback. It returns Busy while the previous worker is still
        /// working. Inline mode returns SubDistribute's result, and an abort exception reaches the
        /// caller.
        /// </summary>
        public MigResult Distribute()
        {
            if (UseMultithread)
            {
                if (IsThreadWorking())
                    return MigResult.Busy;

                m_workThread = ZwThreadWorker.Start(
                    ThreadingDelegate,
                    new ThreadParam(this));

                return MigResult.Succeed;
            }
            else
            {
                return SubDistribute();
            }
        }

        /// <summary>
        /// The argument checks below throw on the worker thread outside the try block, so those
        /// failures never reach the finished callback.
        /// </summary>
        private static void ThreadingDelegate(object obj)
        {
            if (obj == null)
                throw new ZwBase.InvalidArgException(
                    nameof(ZwAppConfigDistributorBase),
                    "ThreadingDelegate",
                    "null thread param");

            ThreadParam param = obj as ThreadParam;
            if (param == null)
                throw new ZwBase.InvalidArgException(
                    nameof(ZwAppConfigDistributorBase),
                    "ThreadingDelegate",
                    "wrong type of param");

            ZwAppConfigDistributorBase distr = param.distributor;
            if (distr == null)
                throw new ZwBase.LogicalException(
                    nameof(ZwAppConfigDistributorBase),
                    "ThreadingDelegate",
                    "null distributor");

            try
            {
                // On success SubDistribute has already fired the finished callback, so only the
                // two catch paths below call it.
                param.migResult = distr.SubDistribute();
                param.migMessage = "Finished";
            }
            catch (MigratorDistributorException mdEx)
            {
                // Emerge reports the distributor exception through the context's log media before
                // its description becomes the result message.
                mdEx.Emerge(distr.MigrateContext.LogMedia);
                param.migMessage = mdEx.Description;
                param.migResult = MigResult.Error;
                if (param.distributor.ProcedureFinishedCallback != null)
                    param.distributor.ProcedureFinishedCallback(param.migMessage,
                                                                param.migResult);
            }
            catch (System.Exception e)
            {
                // Any other exception is logged by its message only, and the run is reported as
                // Error.
                distr.MigrateContext.LogMedia.RecordError(e.Message);
                param.migMessage = e.Message;
                param.migResult = MigResult.Error;
                if (param.distributor.ProcedureFinishedCallback != null)
                    param.distributor.ProcedureFinishedCallback(param.migMessage,
                                                                param.migResult);
            }
        }

        protected virtual MigResult SubDistribute()
        {
            // BeginConfig runs first, and DirectoryInfo must not be null after it, because Root is
            // read without a check.
            BeginConfig();

            ZwXML.Element rootElm = DirectoryInfo.Root;

            Dictionary<string, ZwXML.Element> dicSubElm = rootElm.SubElements;

            // A root with no children is treated as empty, so BeginConfig and EndConfig still run
            // and Succeed is reported.
            if (dicSubElm == null)
                dicSubElm = new Dictionary<string, ZwXML.Element>();

            foreach (KeyValuePair<string, ZwXML.Element> pairItem in dicSubElm)
            {
                ZwXML.Element subElm = pairItem.Value;

                if (subElm == null)
                    continue;

                FileType fType = FileType.Unkown;

                try
                {
                    // Throws InvalidInputPackException when the type attribute is missing or does
                    // not parse; the catch below handles it like any other element failure.
                    fType = GetFileTypeFromDirInfo(subElm);

                    switch (fType)
                    {
                        case FileType.ProfileRegistry:
                            ConfigProfileRegistryDir(subElm);
                            break;
                        case FileType.CmdAlias:
                            ConfigCmdAliasDir(subElm);
                            break;
                        case FileType.LooseFiles:
                            ConfigLooseFilesDistribute(subElm);
                            break;
                        case FileType.Other:
                            ConfigAdditionalDir(subElm);
                            break;
                        // Any other value is skipped silently. Because FileType is a flags enum,
                        // the text "ProfileRegistry, CmdAlias" parses to 0x05, matches no case and
                        // lands here.
                        default:
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    // A ZwException whose Notify result is not kAbort is swallowed, and the loop
                    // continues with the next element. Any non-ZwException always aborts.
                    try
                    {
                        HandleSysException(e);
                    }
                    catch (ZwMigrateAbortDistributingException)
                    {
                        // EndConfig and Dispose run before the rethrow so the subclass is closed
                        // and the document released even on abort. The finished callback is not
                        // fired here; in threaded mode ThreadingDelegate reports Error instead.
                        EndConfig();
                        this.Dispose();
                        throw;
                    }
                }

            }

            EndConfig();

            // Fires before Dispose, while DirectoryInfo is still loaded.
            if (this.ProcedureFinishedCallback != null)
                this.ProcedureFinishedCallback("Finished", MigResult.Succeed);

            this.Dispose();

            return MigResult.Succeed;
        }

        protected abstract void BeginConfig();
        protected abstract ZwXML.Document GetDirectoryInfo();
        protected abstract void ConfigProfileRegistryDir(ZwXML.Element elm);
        protected abstract void ConfigCmdAliasDir(ZwXML.Element elm);
        protected abstract void ConfigAdditionalDir(ZwXML.Element elm);
        protected abstract void ConfigLooseFilesDistribute(ZwXML.Element elm);
        protected abstract void EndConfig();


        /// <summary>
        /// Standard dispose pattern; derived classes extend Dispose(bool) and chain to this base.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_dirInfo != null)
                {
                    m_dirInfo.Dispose();
                    m_dirInfo = null;
                }
            }
        }


        /// <summary>
        /// Null element, null attributes, an absent key or an empty value all give the same
        /// message. A value of "CmdAlias" returns FileType.CmdAlias, and a numeric string such as
        /// "4" also parses to CmdAlias through Enum.TryParse.
        /// </summary>
        protected FileType GetFileTypeFromDirInfo(ZwXML.Element elm)
        {
            if (elm == null)
                throw new InvalidInputPackException("missing source type information");

            if (elm.Attributs == null)
                throw new InvalidInputPackException("missing source type information");

            if (!elm.Attributs.ContainsKey(MigrateConstant.sSourceDataTypeName))
                throw new InvalidInputPackException("missing source type information");

            string sType = elm.Attributs[MigrateConstant.sSourceDataTypeName];

            if (String.IsNullOrEmpty(sType))
                throw new InvalidInputPackException("missing source type information");

            FileType fileType = FileType.Unkown;

            if (Enum.TryParse<FileType>(sType, out fileType) == false)
                throw new InvalidInputPackException("unrecognized source type information");

            return fileType;
        }

        /// <summary>
        /// Requires a non-empty entry-name attribute; an empty string is rejected the same way as a
        /// missing key.
        /// </summary>
        public string GetEntryNameFromDirInfo(ZwXML.Element elm)
        {
            if (elm.Attributs == null)
                throw new InvalidInputPackException("missing entry name information");

            string sEntry = elm.Attributs.ContainsKey(MigrateConstant.sEntryName) ? elm.Attributs[MigrateConstant.sEntryName] : null;

            if (String.IsNullOrEmpty(sEntry))
                throw new InvalidInputPackException("missing entry name information");

            return sEntry;
        }

        /// <summary>
        /// The Discard initial value is never returned on failure, because a failed parse throws. A
        /// value of "0" parses to MigrateMethod.Cover.
        /// </summary>
        public MigrateMethod GetMigMethodFromDirInfo(ZwXML.Element elm)
        {
            if (elm.Attributs == null)
                throw new InvalidInputPackException("missing migrate method information");

            string sMigMethod = elm.Attributs.ContainsKey(MigrateConstant.sMigrateMethodName) ? elm.Attributs[MigrateConstant.sMigrateMethodName] : null;

            if (String.IsNullOrEmpty(sMigMethod))
                throw new InvalidInputPackException("missing migrate method information");

            MigrateMethod migMethod = MigrateMethod.Discard;

            if (Enum.TryParse<MigrateMethod>(sMigMethod, out migMethod) == false)
                throw new InvalidInputPackException("unrecognized migrate method information");

            return migMethod;
        }

        /// <summary>
        /// Notify reports through the log media and returns the handling choice; only kAbort is
        /// turned into an abort exception, and any other result returns normally.
        /// </summary>
        public void HandleZwException(ZwBase.ZwException e)
        {
            if (e == null)
                return;

            ExceptionResult eReuslt = e.Notify(MigrateContext.LogMedia);

            if (ExceptionResult.kAbort == eReuslt)
                throw new ZwMigrateAbortDistributingException();
        }

        /// <summary>
        /// ZwExceptions go to HandleZwException for a decision, while every other exception is
        /// logged and always aborts.
        /// </summary>
        public void HandleSysException(Exception e)
        {
            if (e == null)
                return;

            ZwBase.ZwException zwEx = e as ZwBase.ZwException;

            if (zwEx != null)
            {
                HandleZwException(zwEx);
            }
            else
            {
                MigrateContext.LogMedia.RecordError(e.Message);
                throw new ZwMigrateAbortDistributingException();
            }

        }

    }
}
