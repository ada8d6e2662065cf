using System;
using ZwBase;

namespace WelroVex
{
    public static class ExceptionHandlerUtility
    {
        /// <summary>
        /// ZwException 通知日志装置，其他异常作为系统异常交给日志装置
        /// </summary>
        public static void HandleSysException(ZwCadMigrateContext ctx, Exception ex)
        {
            // A null context or exception is ignored. Unlike the distributor handler, this never
            // throws, and the Notify result is not used.
            if (ctx == null || ex == null)
                return;

            ZwException zwEx = ex as ZwException;
            if (zwEx != null)
                zwEx.Notify(ctx.LogMedia);
            else
                ctx.LogMedia.SystemNoise(ex);
        }
    }
}
