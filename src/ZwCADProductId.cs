/*
 * Maps a version and a language to a product GUID string by looking up "<version name>_<language>"
 * in the ProductGUIDManager table. A name containing "_SP" first loses its last four characters,
 * so ZALDELIX_2019_SP1 shares the GUID of ZALDELIX_2019.
 */
using System;
using Microsoft.Win32;
using System.Collections.Generic;


namespace WelroVex
{
    //获取所有产品的GUID, 所有的GUID都从ProductGUID.xml获得
    public static class ZwCADProductId
    {
        public static string ProductID(ZwCadVer ver, AppLanguage lan)
        {
            ProductGUIDManager prodGUIDMgr = ProductGUIDManager.Instance();
            // 处理后补丁版本
            if (-1 != ver.value().IndexOf("_SP", StringComparison.CurrentCultureIgnoreCase))
                return prodGUIDMgr.GetString(ver.value().Remove(ver.value().Length - 4, 4) + "_" + lan.ToString());
            return prodGUIDMgr.GetString(ver.value() + "_" + lan.ToString());
        }
    }
}
