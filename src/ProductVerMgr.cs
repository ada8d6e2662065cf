/*
 * Keeps one lazily created instance over the assembly's SupportProductVersion resources for the UI
 * culture captured when the type initializes. Both Instance and LoadResource create it on first
 * use. GetObject returns single resource objects, and GetResourceSet exposes the whole set so
 * callers can enumerate it. Construction throws when the resource manager or resource set cannot
 * be obtained.
 */
using System;
using System.Reflection;
using System.Resources;
using System.Globalization;


namespace WelroVex
{
    public class ProductVerMgr
    {
        private ResourceManager m_resMgr = null;
        private ResourceSet m_curResSet = null;
        static ProductVerMgr sResManager = null;

        private static readonly CultureInfo sDefaultCulture = CultureInfo.CurrentUICulture;
        public static ProductVerMgr Instance()
        {
            // Unlike ProductGUIDManager.Instance, this loads the resources on first use instead of
            // returning null.
            if (sResManager == null) return LoadResource();

            return sResManager;
        }
        
        /// <summary>
        /// 加载资源
        /// </summary>
        public static ProductVerMgr LoadResource()
        {
            if (sResManager == null) sResManager = new ProductVerMgr();

            return sResManager;
        }

        protected ProductVerMgr()
        {
            Assembly ascmbl = Assembly.GetAssembly(this.GetType());
            if (null == ascmbl) throw new System.Exception("Assembly error!");
            try
            {
                m_resMgr = new ResourceManager("WelroVex.Properties.SupportProductVersion", ascmbl);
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
        /// 获取到指定资源事物的对象
        /// </summary>
        /// <param name="resId">资源的名称</param>
        /// <returns>object</returns>
        public object GetObject(string resName)
        {
            // A null or empty name returns an empty string rather than null, while an unknown name
            // returns null from ResourceSet.GetObject.
            if (string.IsNullOrEmpty(resName) || m_curResSet == null)
                return string.Empty;

            return m_curResSet.GetObject(resName);
        }

        public ResourceSet GetResourceSet()
        {
            return m_curResSet;
        }    
    }
}
