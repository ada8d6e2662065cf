namespace WelroVex
{
    /// <summary>
    /// 静默调用通过 PostMessage 反馈给 CAD 的结果码
    /// </summary>
    public static class SilentCallResult
    {
        /// <summary>
        /// Codes are sent as raw integers and are always passed as the second argument, with
        /// sUnused first; renumbering changes what the receiver reads.
        /// </summary>
        public const int sUnused = 0;
        public const int sJobDone = 1;
        public const int sParamError = 2;
        public const int sException = 3;
        public const int sSwitchIsOff = 4;
        public const int sProcessRunning = 5;
        public const int sLocalIsNewer = 6;
        public const int sCloudIsNewer = 7;
        public const int sCloudFileBroken = 8;
        public const int sNotSure = 9;
        public const int sEqual = 10;
    }
}
