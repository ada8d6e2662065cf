namespace WelroVex
{
    /// <summary>
    /// 进度服务：记录当前进度，并通过回调通知界面
    /// </summary>
    public class ProgressService
    {
        private int m_min = 0;
        private int m_max = 100;
        private int m_step = 1;
        private int m_cur = 0;

        public ProgressService(int min, int max, int step)
        {
            m_min = min;
            // A max not above min becomes min + 1 so the divisor in Notify is never zero; (5, 5,
            // 1) gives max 6.
            m_max = max > min ? max : min + 1;
            m_step = step;
            m_cur = min;
        }

        /// <summary>
        /// 进度条动作
        /// </summary>
        public DelegateCancelProcedure ProcedureInfoCallback { get; set; }

        /// <summary>
        /// 进度完成的动作
        /// </summary>
        public DelegateMigrateDone ProcedureDoneCallback { get; set; }

        /// <summary>
        /// 前进一步并通知界面
        /// </summary>
        /// <param name="msg">显示的文字信息</param>
        /// <returns>true 继续，false 中止操作</returns>
        public bool Notify(string msg)
        {
            // A step that would overshoot max is not taken; with (0, 100, 3) progress stops at 99.
            if (m_cur + m_step <= m_max)
                m_cur += m_step;

            if (ProcedureInfoCallback == null)
                return true;
            // Reports progress relative to min as 0–100.
            return ProcedureInfoCallback(msg, (m_cur - m_min) * 100 / (m_max - m_min), true);
        }
    }
}
