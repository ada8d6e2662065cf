/*
 * Extends the distributor with a zip archive as its source. The constructor validates the archive
 * path and creates a ZwFileDecompresser that extracts into a temporary directory. Subclasses call
 * Decompress to extract. Dispose releases the decompresser before the base class releases the
 * directory document.
 */
using System;
using ZwBase;
using ZwWinBase;

namespace WelroVex.Distributor
{
    public abstract class ZwAppConfigZipFileDistributorBase : ZwAppConfigDistributorBase
    {
        private string m_zipFileName = null;
        private ZwFileDecompresser m_decompresser = null;
        /// <summary>
        /// Receives the same context that is passed to the base constructor, exposed separately as
        /// ZwMigrateContext.
        /// </summary>
        private ZwCadMigrateContext m_ctx = null;

        public ZwAppConfigZipFileDistributorBase(ZwCadMigrateContext ctx, string zipFile, string tmpPath, ProgressService prService)
            : base(ctx, prService)
        {
            // The ZipFileName setter throws on an invalid or missing file, so construction fails
            // before the decompresser is created.
            ZwMigrateContext = ctx;
            ZipFileName = zipFile;

            m_decompresser = new ZwFileDecompresser(zipFile, tmpPath);
        }

        public string ZipFileName
        {
            get { return m_zipFileName; }
            // Path syntax is validated before the existence check, and both failures leave the
            // previous value in place.
            set
            {
                ZwWinBase.FileSystem.Path.ValidateFilePath(value);

                if (!System.IO.File.Exists(value))
                    throw new InvalidOperationException(
                        String.Format("file :\n\"{0}\"\ndoes not exist.", value)); 

                m_zipFileName = value;
            }
        }

        public ZwCadMigrateContext ZwMigrateContext
        {
            get { return m_ctx; }
            set { m_ctx = value; }
        }

        public string TempPath
        {
            get { return m_decompresser.DestinationDirectory; }
            set { m_decompresser.DestinationDirectory = value; }
        }

        /// <summary>
        /// The null check on the decompresser comes before TempPath, which reads from it. A
        /// ZwException from extraction is logged and turned into false; other exceptions propagate.
        /// </summary>
        protected bool Decompress()
        {
            if (String.IsNullOrEmpty(ZipFileName)
             || m_decompresser == null
             || String.IsNullOrEmpty(TempPath))
                throw new LogicalException(GetType().FullName, "Decompress",
                        "please specify the source zip file name and destination directory first");

            bool bResult = false;

            try
            {
                bResult = m_decompresser.Decompress();
            }
            catch (ZwException expt)
            {
                expt.Log(MigrateContext.LogMedia);
                return false;
            }

            return bResult;
        }


        /// <summary>
        /// Releases the decompresser first, then the base class disposes the directory document.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_decompresser != null)
                {
                    m_decompresser.Dispose();
                    m_decompresser = null;
                }
            }

            base.Dispose(disposing);
        }

    }
}
