/*
 * Defines the exceptions raised while packing, and an abstract base that writes the selected
 * configuration data into an output stream. Packup either runs SubPackup on the calling thread or
 * hands it to a ZwThreadWorker. In the threaded case it returns Succeed at once, and the real
 * outcome reaches the caller only through ProcedureFinishedCallback. SubPackup places the derived
 * build steps between BeginPacking and EndPacking and picks the steps from flags in the migrate
 * context. Progress and finish callbacks live on a shared ProgressService, and the two Handle
 * helpers turn logged faults into an abort exception.
 */
using System;
using System.IO;
using System.Collections.Generic;
using ZwBase;

namespace WelroVex.Packers
{
    /// <summary>
    /// Base for the packer faults below. Each derived type supplies only a formatted description
    /// and a fault level, and the two leading base arguments are passed as empty strings.
    /// </summary>
    public class MigratorPackerException : ZwException
    {
        public MigratorPackerException(string desc, FaultLevel level) :base("", "", desc, level)
        {}
    }

    public class ZwSourceFileNotFoundException : MigratorPackerException
    {
        public ZwSourceFileNotFoundException(string fileName):
            base(string.Format("cannot find source file \"{0}\"", fileName), FaultLevel.Error)
        { }
    }

    public class ZwDirectoryNotExistsException : MigratorPackerException
    {
        public ZwDirectoryNotExistsException(string dir) :
            base(string.Format("directory: \"{0}\" does not exist",dir), FaultLevel.Error)
        { }
    }

    public class ZwDirectoryUnauthorizedAccessException : MigratorPackerException
    {
        public ZwDirectoryUnauthorizedAccessException(string dir) :
            base(string.Format("we are not authorized to access directory: \"{0}\"", dir), FaultLevel.Error)
        { }
    }

    /// <summary>
    /// The only exception here raised at FaultLevel.Break instead of Error. HandleZwException and
    /// HandleSysException throw it to stop a packing run.
    /// </summary>
    public class ZwMigrateAbortPackingException : MigratorPackerException
    {
        public ZwMigrateAbortPackingException() :
            base("packing was aborted!", FaultLevel.Break)
        { }
    }
    #region IZwAppConfigPacker
    public abstract class ZwAppConfigPackerBase : IZwAppConfigPacker, System.IDisposable
    {
        #region members
        public static readonly int sBufferSize = 65536;//64K per buffer
        /// <summary>
        /// Defaults to true, so Packup starts a background thread unless a caller turns this off
        /// first, as PackSilently does.
        /// </summary>
        private bool m_bUseMT = true;
        /// <summary>
        /// Holds the last started worker. Packup checks it to refuse a second run while the first
        /// is still alive.
        /// </summary>
        private ZwThreadWorker m_workThread = null;

        /// <summary>
        /// Carries the packer into the static thread entry, which stores the run's result and any
        /// exception message back into it. The result stays Error until SubPackup returns.
        /// </summary>
        protected class ThreadParam
        {
            public ZwAppConfigPackerBase m_packer = null;
            public MigResult m_result = MigResult.Error;
            public string m_threadMsg = "Fine";

            public ThreadParam(ZwAppConfigPackerBase packer)
            {
                m_packer = packer;
            }
        }

        /// <summary>
        /// Output stream the derived packers write to. It is replaced only through MediaStream.
        /// </summary>
        protected System.IO.Stream m_media = null;

        protected ZwXML.Document m_DirInfo = null;

        private ZwCadMigrateContext m_migCtx = null;

        private ProgressService m_prService = null;
        #endregion

        #region constructors
        public ZwAppConfigPackerBase(ZwCadMigrateContext ctx, ProgressService prService)
        {
            m_migCtx = ctx;
            m_prService = prService;
        }
        #endregion

        #region properties
        public AppLanguage Language
        { get { return MigrateContext.CurrentLanguage; } }

        //context object
        public ZwCadMigrateContext MigrateContext
        { get { return m_migCtx; } }

        public System.IO.Stream MediaStream
        {
            get { return m_media; }
            set
            {
                // Validation comes before release, so a rejected value leaves the current stream
                // open. An accepted value closes and disposes any previous stream before taking
                // its place, so the packer ends up owning the stream it is given.
                if(value == null || !value.CanWrite) throw new System.InvalidOperationException("output stream is null or can not be written");

                if (m_media != null)
                {
                    m_media.Close();
                    m_media.Dispose();
                    m_media = null;
                }
                m_media = value;
            }
        }
        public virtual ZwXML.Document DirectoryInfo
        {
            get 
            {
                // Created on first access and then reused. Dispose releases it, and a later read
                // creates a fresh document.
                if (m_DirInfo == null)
                    m_DirInfo = new ZwXML.Document(new ZwXMLWin.ValidatorFactory());
                return m_DirInfo;
            }
        }

        /// <summary>
        /// Both callback properties read and write through the progress service. With no service,
        /// reads give null and writes are dropped.
        /// </summary>
        public DelegateCancelProcedure ProcedureInfoCallback
        {
            get 
            { 
                return m_prService == null ? null : m_prService.ProcedureInfoCallback; 
            }
            set 
            { 
                if(m_prService != null) m_prService.ProcedureInfoCallback = value;
            }
        }

        public DelegateMigrateDone ProcedureFinishedCallback
        {
            get 
            { 
                return m_prService == null ? null : m_prService.ProcedureDoneCallback; 
            }
            set 
            { 
                if(m_prService != null) m_prService.ProcedureDoneCallback = value;
            }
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

        #endregion

        #region methods for IZwAppConfigPacker
        private bool IsThreadWorking()
        {
            return m_workThread != null && m_workThread.IsWorking();
        }

        /// <summary>
        /// Returns Busy while the previous worker is still alive. In threaded mode, Succeed means
        /// only that the thread was started; errors then arrive through ProcedureFinishedCallback
        /// with MigResult.Error.
        /// </summary>
        public MigResult Packup()
        {
            if (UseMultithread)
            {
                if (IsThreadWorking()) return MigResult.Busy;
                m_workThread = ZwThreadWorker.Start(ThreadingDelegate, new ThreadParam(this));
                return MigResult.Succeed;
            }
            else
            {
                return SubPackup();
            }
        }

        /// <summary>
        /// Thread entry. It ignores a null or foreign parameter. On any exception from SubPackup it
        /// calls EndPacking to close the bracket that SubPackup opened, then reports the message
        /// through the finish callback.
        /// </summary>
        private static void ThreadingDelegate(object obj)
        {
            if (obj == null) return;
            ThreadParam param = obj as ThreadParam;
            if (param == null) return;
            if (param.m_packer == null) 
            {
                param.m_threadMsg = "null packer object";
                return;
            }
            try
            {
                param.m_result = param.m_packer.SubPackup();
            }
            catch (ZwBase.ZwException ee)
            {
                param.m_packer.EndPacking();
                param.m_threadMsg = ee.Message;
                param.m_result = MigResult.Error;
                if (param.m_packer.ProcedureFinishedCallback != null)
                    param.m_packer.ProcedureFinishedCallback(param.m_threadMsg, MigResult.Error);
            }
            catch (System.Exception e)
            {
                param.m_packer.EndPacking();
                param.m_threadMsg = e.Message;
                param.m_result = MigResult.Error;
                if (param.m_packer.ProcedureFinishedCallback != null)
                    param.m_packer.ProcedureFinishedCallback(param.m_threadMsg, MigResult.Error);
            }
        }

        /// <summary>
        /// Steps run in a fixed order: BeginPacking, profile registry data, command aliases,
        /// EndPacking, then the finish callback. Each build step runs only when every bit of its
        /// flag is set in MigrationConfig; a config holding only CmdAlias, for example, skips
        /// BuildProfileRegistryDir. An exception skips EndPacking and the callback here, and
        /// ThreadingDelegate supplies both on the threaded path.
        /// </summary>
        public virtual MigResult SubPackup()
        {
            FileType t = MigrateContext.MigrationConfig;

            // backup registry data
            BeginPacking();
            {//User Preferences in the registry
                if((t & FileType.ProfileRegistry) == FileType.ProfileRegistry)
                    BuildProfileRegistryDir();
            }

            {//command alias in the registry
                if((t & FileType.CmdAlias) == FileType.CmdAlias)
                    BuildCmdAliasDir();
            }

            EndPacking();

            if (ProcedureFinishedCallback != null) ProcedureFinishedCallback("Finished!", MigResult.Succeed);

            return MigResult.Succeed;
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the directory-info document when called from Dispose. With disposing false,
        /// nothing is released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_DirInfo != null)
                {
                    m_DirInfo.Dispose();
                    m_DirInfo = null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Derived packers supply these steps. SubPackup calls BeginPacking before any build step
        /// and EndPacking after the last one.
        /// </summary>
        protected abstract void BeginPacking();

        protected abstract System.Collections.Generic.Dictionary<string,string> BuildProfileRegistryDir();
        
        protected abstract System.Collections.Generic.Dictionary<string, string> BuildCmdAliasDir();
        
        protected abstract void BuildDirectoryInfoDir();

        protected abstract void BuildAdditionalDir();

        protected abstract void EndPacking();

        public abstract ZwCadVer Version
        { get; }

        public abstract int CompressLevel
        { get; set; }
        #region helper
        /// <summary>
        /// Lets the exception notify the context's log media. Only an abort answer becomes
        /// ZwMigrateAbortPackingException; any other answer lets packing continue.
        /// </summary>
        public void HandleZwException(ZwException e)
        {
            if (e == null) return;

            if (ExceptionResult.abort == e.Notify(this.MigrateContext.LogMedia))
                throw new ZwMigrateAbortPackingException();
        }

        /// <summary>
        /// Packer faults are routed through HandleZwException. Any other exception is logged as an
        /// error and always aborts packing.
        /// </summary>
        public void HandleSysException(System.Exception e)
        {
            if (e == null) return;

            ZwException ze = e as ZwException;
            if (ze != null)
            {
                HandleZwException(ze);
                return;
            }
            MigrateContext.LogMedia.RecordError(e.Message);
            throw new ZwMigrateAbortPackingException();//unexpected exception, abort at once
        }

        #endregion
    }
    #endregion
}
