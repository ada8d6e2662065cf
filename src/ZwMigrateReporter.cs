/*
 * Collects migration messages into an in-memory XML log and reports exceptions to the user through
 * message boxes. Record calls add one element per message under one of three group elements,
 * Events, Failures or Errors. Each group is created under the document root on first use and
 * cached in a field. Flush then appends a Result element and writes the whole document to a
 * Unicode XML file. The two Noise methods show a dialog, log the exception, and turn the button
 * pressed into an ExceptionResult. ResetRecord starts a fresh document and Dispose frees it, so
 * record and flush calls belong before Dispose.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using ZwBase;
using ZwXML;
using ZwXMLWin;

namespace WelroVex
{
    /// <summary>
    /// One instance owns one log document at a time; the three cached group fields are cleared
    /// whenever ReinitLogDoc replaces that document.
    /// </summary>
    public class ZwMigrateReporter : IZwMigrateReporter, ZwBase.IExceptionMedia, IDisposable
    {
        /// <summary>
        /// Current log document, set by the constructor and by ResetRecord; it is null only after
        /// Dispose(true).
        /// </summary>
        private Document m_logDoc = null;
        /// <summary>
        /// Group elements created lazily by the record methods; a non-null field means at least one
        /// message of that kind was logged since the last reset, which is what Flush tests.
        /// </summary>
        private Element m_logEvent = null;
        private Element m_logFailure = null;
        private Element m_logError = null;

        public ZwMigrateReporter()
        {
            // Builds the document at once, so record methods can run right after construction.
            ReinitLogDoc();
        }

        #region ZwBase.IExceptionMedia 接口函数

        /// <summary>
        /// Exceptions implementing IException are handed to Noise; any other exception gets a plain
        /// warning box and is logged as an error.
        /// </summary>
        public ZwBase.ExceptionResult SystemNoise(System.Exception se)
        {
            if (se == null)
                throw new ZwBase.InvalidArgException(this.GetType().FullName, "Noise", "null exception 'e'");

            ZwBase.IException ze = se as ZwBase.IException;
            if (ze != null)
                return Noise(ze);

            // System Exception
            MessageBoxImage mbImage = MessageBoxImage.Warning;
            // The box has only an OK button, so Escape is returned only if MsgBox yields something
            // other than OK or Yes.
            MessageBoxButton mbButton = MessageBoxButton.OK;
            string szCaption =MigResourceUtil.GetString("WelroVex");

            string szNoise = string.Format("An system exception has occured.\nDiscription:\n{0}\n",se.Message);
            MessageBoxResult mbResult = MessageBoxUtility.MsgBox(szNoise, szCaption, mbButton, mbImage);
            // Logged after the box closes; an exception with an empty Message leaves no log entry,
            // because RecordError drops empty text.
            RecordError(se.Message);

            switch (mbResult)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    return ZwBase.ExceptionResult.En_SingleStep;

                case MessageBoxResult.No:
                default:
                    break;
            }

            return ZwBase.ExceptionResult.En_Escape;
        }

        // Reminde the exception. Noise the exception to UI or store the exception to caller; 
        // In this method, Media judge noise or store to caller, For User, Is also no matter. It is not notice outside.
        // Maybe Has Notice inside
        public ZwBase.ExceptionResult Noise(ZwBase.IException e)
        {
            if (e == null)
                throw new ZwBase.InvalidArgException(this.GetType().FullName, "Noise", "null exception 'e'");

            MessageBoxImage mbImage = MessageBoxImage.Hand;
            MessageBoxButton mbButton = MessageBoxButton.OKCancel;
            string szCaption = MigResourceUtil.GetString("WelroVex");
            // ExceptionPrompt is filled with four arguments: {0} is a newline, {1} is the
            // description wrapped in newlines, {2} and {3} are the localized OK and Cancel labels.
            string szNoise = string.Format(MigResourceUtil.GetString("ExceptionPrompt"), "\n", "\n" + e.Description + "\n", MigResourceUtil.GetString("OKButton"), MigResourceUtil.GetString("CancelButton"));
 
            MessageBoxResult mbResult = MessageBoxUtility.MsgBox(szNoise, szCaption, mbButton, mbImage);
            // The exception is logged by its level whatever button the user picks.
            RecordSilently(e);

            // With OKCancel, OK gives En_SingleStep and Cancel falls through the default case to
            // En_Escape.
            switch (mbResult)
            {
                case MessageBoxResult.OK:
                case MessageBoxResult.Yes:
                    return ZwBase.ExceptionResult.En_SingleStep;

                case MessageBoxResult.No:
                default:
                    break;
            }

            return ZwBase.ExceptionResult.En_Escape;
        }

        #endregion

        #region IZwMigrateReporter 接口函数

        /// <summary>
        /// Routes by fault level: 0 to Events, 1 to Failures, 2 to Errors. Other levels add an
        /// Unkown element straight under the root; that sets no group field, so Flush still picks
        /// the success text if only such entries exist. e must be non-null, which Noise checks
        /// before calling here.
        /// </summary>
        public void RecordSilently(ZwBase.IException e)
        {
            string szTag = null;
            switch (e.Level)
            {
                case ZwBase.FaultLevel.En_FrameLevel0:// 框架级0   事件
                    RecordEvent(e.Description);
                    break;
                case ZwBase.FaultLevel.En_FrameLevel1:// 框架级1	
                    RecordWarning(e.Description);
                    break;
                case ZwBase.FaultLevel.En_FrameLevel2:// 框架级2	
                    RecordError(e.Description);
                    break;
                default:
                    szTag = "Unkown";
                    m_logDoc.AddElement(szTag, m_logDoc.GenerateReasonableId(), null, e.Description, m_logDoc.Root);
                    break;
            }
        }

        public void RecordEvent(string message)
        {
            // Null or empty messages are dropped, so they never cause a group element to be
            // created.
            if (string.IsNullOrEmpty(message))
                return;

            if (m_logEvent == null)// 当已有该类别的信息时使用已经创建的
                m_logEvent = m_logDoc.AddElement("Events", m_logDoc.GenerateReasonableId(), null,"Proerties","Events", null, null, m_logDoc.Root);
            m_logDoc.AddElement("Event", m_logDoc.GenerateReasonableId(), null, message, m_logEvent);
        }

        public void RecordWarning(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            // Level-1 messages are filed as Failures; only this method creates that group.
            if (m_logFailure == null)
                m_logFailure = m_logDoc.AddElement("Failures", m_logDoc.GenerateReasonableId(),null, "Proerties", "Failures", null,null, m_logDoc.Root);

            m_logDoc.AddElement("Failure", m_logDoc.GenerateReasonableId(), null, message, m_logFailure);
        }

        public void RecordError(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            if (m_logError == null)
                m_logError = m_logDoc.AddElement("Errors", m_logDoc.GenerateReasonableId(), null,"Proerties", "Errors", null,null, m_logDoc.Root);

            m_logDoc.AddElement("Error", m_logDoc.GenerateReasonableId(), null, message, m_logError);
        }

        /// <summary>
        /// Any group, Events included, selects the LogFailResult text; for example, a single
        /// RecordEvent call and nothing else still reports failure. Operation2String returns null
        /// for an unlisted operation, and string.Format prints a null argument as empty.
        /// </summary>
        public void Flush(string logFileName)
        {
            try
            {
                if (m_logEvent != null || m_logFailure != null || m_logError != null)
                {
                    m_logDoc.AddElement("Result", m_logDoc.GenerateReasonableId(), "", string.Format(MigResourceUtil.GetString("LogFailResult"), Operation2String(WelroVexApp.GetMigApp().Operation)), m_logDoc.Root);
                }
                else
                {
                    m_logDoc.AddElement("Result", m_logDoc.GenerateReasonableId(), "", string.Format(MigResourceUtil.GetString("LogSuccessResult"), Operation2String(WelroVexApp.GetMigApp().Operation)), m_logDoc.Root);
                }

                // Flush neither clears nor resets the document, so a second call appends another
                // Result element and writes a file holding both.
                XMLFileSerializer ser = new XMLFileSerializer(Encoding.Unicode, logFileName);
                m_logDoc.Serialize(ser);
            }
            catch (ZwException e)
            {
                // Only ZwException is caught here; Noise shows it and logs it into the document,
                // which stays unsaved unless Flush runs again. Other exception types reach the
                // caller.
                Noise(e);
                // swallow the possible exception.
            }
        }

        public void ResetRecord()
        {
            // Drops everything recorded so far, including any Result added by an earlier Flush.
            ReinitLogDoc();
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the log document is freed, and only on the disposing path; a subclass overriding
        /// this should call the base method.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_logDoc != null)
                {
                    m_logDoc.Dispose();
                    m_logDoc = null;
                }
            }
        }
        #endregion

        protected void ReinitLogDoc()
        {
            // The old document is disposed before it is replaced, and the cached groups are
            // cleared because they belong to the old document; new messages must go into new
            // groups.
            if (m_logDoc != null)
                m_logDoc.Dispose();
            m_logEvent = m_logFailure = m_logError = null;

            m_logDoc = new Document(new ZwXMLWin.ValidatorFactory());
            // The MigLog element is added before any record call can attach groups or a Result.
            m_logDoc.AddElement("MigLog", m_logDoc.GenerateReasonableId(), null, null, null);
        }

        /// <summary>
        /// Maps the operation to a localized word for the Result text; Export, Import and Migrate
        /// have texts, and any other value returns null.
        /// </summary>
        protected string Operation2String(AppOperation operation)
        {
            switch (operation)
            {
                case AppOperation.Export:
                    return MigResourceUtil.GetString("Exporting");
                case AppOperation.Import:
                    return MigResourceUtil.GetString("Importing");
                case AppOperation.Migrate:
                    return MigResourceUtil.GetString("Migrating");
                default:
                    return null;
            }
        }
    }
}
