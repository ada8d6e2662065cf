/*
 * Runs an import or export of the application configuration without UI, reporting results only as
 * SilentFeedback codes for parameter error, exception or job done. DistributeSilently strips the
 * timestamp header from a stamped package into a temporary file and distributes that file.
 * PackSilently packs into a temporary file, then writes it to the package path behind a new
 * timestamp. Both then call UpdateTimeStamp, which dumps the product profile registry key to XML
 * and writes it to the evidence file under the same instant. SilentReporter forwards feedback and
 * turns break-level and system faults into aborts.
 */
using ZwBase;
using System;
using System.IO;
using Microsoft.Win32;
using ZwWinBase;
using ZwXML;
using ZwXMLWin;
using IOPath = System.IO.Path;

namespace WelroVex
{
    public class SilentOperation
    {
        /// <summary>
        /// Package path: DistributeSilently reads it and PackSilently writes it.
        /// </summary>
        private string m_sourcePath = string.Empty;
        /// <summary>
        /// Evidence XML path. Its folder is created on demand, and UpdateTimeStamp overwrites the
        /// file.
        /// </summary>
        private string m_localEvidenceXMLFilePath = string.Empty;

        public SilentOperation(string sourcePath,string localEvidenceXMLFilePath)
        {
            m_sourcePath = sourcePath;
            m_localEvidenceXMLFilePath = localEvidenceXMLFilePath;
        }

        /// <summary>
        /// Order matters: the package must exist and the evidence path must be given, then the
        /// stamp is stripped before distributing. The evidence file is written only after
        /// Distribute returns without throwing. Every failure path ends in a feedback call and a
        /// return.
        /// </summary>
        public void DistributeSilently()
        {
            try
            {
                if (string.IsNullOrEmpty(m_sourcePath) || !File.Exists(m_sourcePath))
                {
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sParamError);
                    return;
                }

                if (string.IsNullOrEmpty(m_localEvidenceXMLFilePath))
                {
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sParamError);
                    return;
                }

                // Only the folder is prepared here; UpdateTimeStamp creates the file itself later.
                if (!File.Exists(m_localEvidenceXMLFilePath))
                {
                    string directory = IOPath.GetDirectoryName(m_localEvidenceXMLFilePath);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }

                // GetTempFileName creates an empty file, so the existence check confirms there is
                // a usable scratch file.
                string strUnzippedFile = IOPath.GetTempFileName();
                if (string.IsNullOrEmpty(strUnzippedFile) || !File.Exists(strUnzippedFile))
                {
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                    return;
                }
                
                DateTime? utc = null;
                using (FileStream stream = File.Open(m_sourcePath,FileMode.Open,FileAccess.Read))
                {
                    using (FileStream unZipStream = File.Open(strUnzippedFile, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        // Copies the package without its timestamp header into the scratch file
                        // and returns the stamp, or null when no stamp could be read. The stamp is
                        // kept for the evidence file.
                        utc = ZCSTimeStampHelper.RemoveTimeStampAndWriteTo(stream, unZipStream);
                        if (utc == null || !utc.HasValue)
                        {
                            if (File.Exists(strUnzippedFile))
                            {
                                File.Delete(strUnzippedFile);
                            }
                            WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                            return;
                        }
                    }
                }


                try
                {
                    // The distributor works on the stripped scratch file, not on the original
                    // package.
                    IZwAppConfigDistributor distributor = WelroVexApp.GetMigApp().Factory.CreateDistributor(strUnzippedFile, WelroVexApp.GetMigApp().MigrateContext,
                        new ProgressService(0, 100, 1));

                    if (distributor == null)
                    {
                        if (File.Exists(strUnzippedFile))
                        {
                            File.Delete(strUnzippedFile);
                        }
                        WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                        return;
                    }
                    // Set the same way as for the packer, where this makes the call return only
                    // after the work is done.
                    distributor.UseMultithread = false;
                    try
                    {
                        distributor.Distribute();
                    }
                    catch (Exception)
                    {
                        // A distribution failure reports an exception and returns before
                        // UpdateTimeStamp, so the evidence file keeps its previous stamp.
                        WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                        return;

                    }
                    finally
                    {
                        // The scratch file is removed before the evidence update. The outer
                        // finally repeats the check and then finds nothing.
                        if (File.Exists(strUnzippedFile))
                        {
                            File.Delete(strUnzippedFile);
                        }
                    }
                    // The evidence records the package's own stamp, not the time of import.
                    UpdateTimeStamp(utc.Value);
                }
                catch (Exception)
                {
                    // A failed distributor creation and any UpdateTimeStamp error are reported the
                    // same way.
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                    return;
                }
                finally
                {
                    if (File.Exists(strUnzippedFile))
                    {
                        File.Delete(strUnzippedFile);
                    }
                }
                WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sJobDone);
            }
            catch (Exception)//unexpected exception
            {
                WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                return;
            }
        }

        /// <summary>
        /// Unlike distribution, the package path need not exist yet. Its folder is created, if
        /// missing, just before writing.
        /// </summary>
        public void PackSilently()
        {
            string strZippedFile = null;
            try
            {
                if (string.IsNullOrEmpty(m_sourcePath))
                {
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sParamError);
                    return;
                }

                if (string.IsNullOrEmpty(m_localEvidenceXMLFilePath))
                {
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sParamError);
                    return;
                }

                if (!File.Exists(m_localEvidenceXMLFilePath))
                {
                    string directory = IOPath.GetDirectoryName(m_localEvidenceXMLFilePath);
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }
                }

                strZippedFile = IOPath.GetTempFileName();
                if (string.IsNullOrEmpty(strZippedFile) || !File.Exists(strZippedFile))
                {
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                    return;
                }

                // The packer writes to the scratch file; the package path is touched only after
                // packing succeeds.
                IZwAppConfigPacker packer = WelroVexApp.GetMigApp().Factory.CreatePacker(strZippedFile, WelroVexApp.GetMigApp().MigrateContext, 9,
                    new ProgressService(0, 100, 1));
                if (packer == null)
                {
                    if (File.Exists(strZippedFile))
                    {
                        File.Delete(strZippedFile);
                    }
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                    return;
                }
                // Without this, Packup would return Succeed as soon as its thread started, and the
                // scratch file would be copied before it was written.
                packer.UseMultithread = false;
                if (packer.Packup()==MigResult.Succeed)
                {
                    // One UTC instant stamps both the package and the evidence file, so the two
                    // carry the same time.
                    DateTime local = DateTime.UtcNow;
                    using (FileStream zippedStream = File.Open(strZippedFile, FileMode.Open, FileAccess.Read))
                    {
                        if (!Directory.Exists(IOPath.GetDirectoryName(m_sourcePath)))
                        {
                            Directory.CreateDirectory(IOPath.GetDirectoryName(m_sourcePath));
                        }
                        // FileMode.Create replaces any existing package at this path.
                        using (FileStream destZippedStream = File.Open(m_sourcePath, FileMode.Create, FileAccess.ReadWrite))
                        {
                            // A null result means the stamped copy failed. The return skips the
                            // evidence update, and the finally still deletes the scratch file.
                            if (ZCSTimeStampHelper.AddTimeStampAndWriteTo(zippedStream, local, destZippedStream) == null)
                            {
                                WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                                return;
                            }
                        }
                       
                    }
                    if (File.Exists(strZippedFile))
                    {
                        File.Delete(strZippedFile);
                    }
                    UpdateTimeStamp(local);
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sJobDone);
                }
                else
                {
                    WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                    return;
                }
            }
            catch (Exception)
            {
                WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                return;
            }
            finally
            {
                // Runs on every exit once a scratch name exists, including the early returns.
                if (!string.IsNullOrEmpty(strZippedFile) && File.Exists(strZippedFile))
                {
                    File.Delete(strZippedFile);
                }
            }
        }

        /// <summary>
        /// Captures the current product profile registry key as XML and writes it to the evidence
        /// path behind the given stamp. Apart from a missing temp name, failures propagate to the
        /// caller, whose catch reports them.
        /// </summary>
        protected void UpdateTimeStamp(DateTime datetime)
        {
            ZwCadMigrateContext ctx = WelroVexApp.GetMigApp().MigrateContext;
            //Get tmp xml file
            string strTmpXMLEvidenceFile = IOPath.GetTempFileName();
            if (string.IsNullOrEmpty(strTmpXMLEvidenceFile))
            {
                WelroVexApp.GetMigApp().SilentFeedback(SilentCallResult.sUnused, SilentCallResult.sException);
                return;
            }

            try
            {
                using (ZwXML.Document xmlDoc = new ZwXML.Document(new SystemRegistryValidatorFactory()))
                {
                    // The key path is chosen from the context's current version and language.
                    string path = ctx.ZwCadProductProfileRegistryEntry(ctx.CurrentVersion, ctx.CurrentLanguage);
                    RegistryKey rk = SystemRegistry.OpenRegistry(path, true, false);
                    using (SystemRegisterDeserializer deserialize = new SystemRegisterDeserializer(rk))
                    {
                        xmlDoc.Deserialize(deserialize);
                    }
                    using (XMLFileSerializer serializer = new XMLFileSerializer(strTmpXMLEvidenceFile))
                    {
                        xmlDoc.Serialize(serializer);
                    }
                }
                using (FileStream unZippedStream = File.Open(strTmpXMLEvidenceFile, FileMode.Open, FileAccess.Read))
                {
                    using (FileStream zippedStream = File.Open(m_localEvidenceXMLFilePath, FileMode.Create, FileAccess.ReadWrite))
                    {
                        // A failed stamped write becomes a plain exception so the caller's handler
                        // reports it.
                        if (ZCSTimeStampHelper.AddTimeStampAndWriteTo(unZippedStream, datetime, zippedStream) == null)
                            throw new System.Exception();
                    }
                }
            }
            finally
            {
                // The temporary XML is removed whether or not the stamped copy succeeded.
                if (File.Exists(strTmpXMLEvidenceFile))
                {
                    File.Delete(strTmpXMLEvidenceFile);
                }
            }
        }

    }

    /// <summary>
    /// Silent reporter and exception media. Its logging calls do nothing, feedback goes straight to
    /// the app, and faults are judged only by their level.
    /// </summary>
    class SilentReporter : IZwMigrateReporter, IExceptionMedia
    {
        private WelroVexApp m_app;

        public SilentReporter(WelroVexApp app)
        { m_app = app; }
        public void Feedback(int wResult, int lResult)
        {
            if (m_app != null)
                m_app.SilentFeedback(wResult, lResult);
        }
        public void Flush(string logFileName)
        {
        }
        public ExceptionResult Noise(IException e)
        {
            if (e == null) return ExceptionResult.unused;
            // Only FaultLevel.Break faults, such as ZwMigrateAbortPackingException, report an
            // exception and answer abort. Null and every other level answer unused.
            if (FaultLevel.Break != e.Level) return ExceptionResult.unused;

            Feedback(SilentCallResult.sUnused, SilentCallResult.sException);
            return ExceptionResult.abort;
        }

        public void RecordError(string message)
        {
        }

        public void RecordEvent(string message)
        {
        }

        public void RecordSilently(IException e)
        {
        }

        public void RecordWarning(string message)
        {
        }

        public void ResetRecord()
        {
        }

        /// <summary>
        /// Any system exception reports an exception and aborts, with no level check.
        /// </summary>
        public ExceptionResult SystemNoise(System.Exception se)
        {
            Feedback(SilentCallResult.sUnused, SilentCallResult.sException);
            return ExceptionResult.abort;
        }
    }
}
