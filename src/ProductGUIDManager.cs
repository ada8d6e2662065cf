/*
 * Lazily creates one shared instance that reads strings from the assembly's ProductGUID resources
 * for the UI culture captured when the type initializes. Instance returns null until LoadResource
 * has been called. Construction throws when the resource manager or resource set cannot be
 * obtained.
 */
using System;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Globalization;


namespace WelroVex
{
    public class ProductGUIDManager
    {
        private ResourceManager m_resMgr = null;
        private ResourceSet m_curResSet = null;
        private static readonly CultureInfo sDefaultCulture = CultureInfo.CurrentUICulture;
        static ProductGUIDManager sResManager = null;

        public static ProductGUIDManager Instance()
        {
            return sResManager;
        }
        /// <summary>
        /// 加载资源
        /// </summary>
        public static ProductGUIDManager LoadResource()
        {
            if (sResManager == null) sResManager = new ProductGUIDManager();

            return sResManager;
        }

        protected ProductGUIDManager()
        {
            Assembly ascmbl = Assembly.GetAssembly(this.GetType());
            if (null == ascmbl) throw new System.Exception("Assembly error!");
            try
            {
                m_resMgr = new ResourceManager("WelroVex.Properties.ProductGUID", ascmbl);

            }
            catch
            {
                throw new System.Exception("Fail to construct resource manager");
            }
            // Passing true for createIfNotExists and tryParents loads the set on demand and falls
            // back through parent cultures to the neutral resources.
            m_curResSet = m_resMgr.GetResourceSet(sDefaultCulture, true, true);
            if (m_curResSet == null) throw new System.Exception("Has no Resource");
        }
        /// <summary>
        /// 获取到指定资源事物的字符串
        /// </summary>
        /// <param name="resId">资源的名称</param>
        /// <returns>string</returns>
        public string GetString(string resName)
        {
            // A null or empty name returns an empty string, while an unknown name returns null
            // from ResourceSet.GetString.
            if (string.IsNullOrEmpty(resName) || m_curResSet == null)
                return string.Empty;

            return m_curResSet.GetString(resName);
        }

    }
}
