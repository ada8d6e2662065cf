using System.Windows;

namespace WelroVex
{
    public static class MessageBoxUtility
    {
        /// <summary>
        /// 以 ZwWPFMessageBox 显示消息，返回用户的选择
        /// </summary>
        public static MessageBoxResult MsgBox(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            ZwWPFMessageBox msgBox = new ZwWPFMessageBox(message, caption, button, image);
            // ShowDialog blocks until the box closes, so Result holds the user's choice.
            msgBox.ShowDialog();
            return msgBox.Result;
        }
    }
}
