/*
 * Pairs an integer key with a version name. Comparisons elsewhere use only the key, and the name
 * feeds registry, folder and GUID lookups. The Earlier, Later and Unkown sentinels read their keys
 * from the ProductVerMgr resources on every access. A default-constructed value has key 0 and a
 * null name.
 */
using System;

namespace WelroVex
{
    /// <summary>
    /// 该类型用与表示ZwCad 和 ZwCAD被支持的版本
    /// </summary>
    public struct ZwCadVer
    {
        private int m_key;
        private string m_value;

        public ZwCadVer(int key, String value)
        {
            m_key = key;
            m_value = value;
        }

        public int key()
        {
            return m_key;
        }
        public string value()
        {
            return m_value;
        }

        /// <summary>
        /// Supported versions have keys strictly between Earlier and Later, as
        /// CheckVersionSupported enforces.
        /// </summary>
        public static ZwCadVer Earlier
        {
            get
            {
                return new ZwCadVer(Convert.ToInt32(ProductVerMgr.Instance().GetObject("Earlier")), "Earlier");
            }
        }

        public static ZwCadVer Later
        {
            get
            {
                return new ZwCadVer(Convert.ToInt32(ProductVerMgr.Instance().GetObject("Later")), "Later");
            }
        }

        public static ZwCadVer Unkown
        {
            get
            {
                return new ZwCadVer(Convert.ToInt32(ProductVerMgr.Instance().GetObject("Unknow")), "Unknow");
            }
        }
    }
}
