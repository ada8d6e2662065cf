using System;
using System.Collections.Generic;
using ZwXML;

namespace WelroVex.ManifestHandlers {
    /// <summary>
    /// 注册表路径比较：不区分大小写
    /// </summary>
    public class ZwRegProfilePathComparer : IEqualityComparer<XMLPath> {
        public bool Equals(XMLPath x, XMLPath y) {
            if (x == null || y == null)
                return x == y;
            return string.Equals(x.ToString(), y.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uses the same ordinal ignore-case rule as Equals, so paths that match always share a
        /// hash.
        /// </summary>
        public int GetHashCode(XMLPath obj) {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.ToString());
        }
    }
}
