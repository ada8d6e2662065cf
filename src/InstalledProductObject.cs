namespace WelroVex
{
    /// <summary>
    /// 迁移界面中已安装产品列表的一项
    /// </summary>
    public class InstalledProductObject
    {
        private string m_displayName = null;

        public InstalledProductObject(ZwCadVer ver, AppLanguage lan, string displayName)
        {
            Version = ver;
            Language = lan;
            m_displayName = displayName;
        }

        public ZwCadVer Version { get; private set; }

        public AppLanguage Language { get; private set; }

        /// <summary>
        /// Returns the display name so the item shows as that text in a list. The value is null if
        /// none was given.
        /// </summary>
        public override string ToString()
        {
            return m_displayName;
        }
    }
}
