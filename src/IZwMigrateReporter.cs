/*
 * Exception media with extra calls to flush records to a named log file and reset them.
 */
namespace WelroVex
{
    public interface IZwMigrateReporter : ZwBase.IExceptionMedia
    {
        void Flush(string logFileName);
        void ResetRecord();
    }
}
