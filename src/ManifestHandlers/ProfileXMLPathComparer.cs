/*
 * Looks up a handler by comparing only the last segment of each registered XML path with the last
 * segment of the key. The comparison ignores case under the current culture, and null comes back
 * when nothing matches.
 */
using System;
using System.Collections.Generic;
using ZwXML;

namespace WelroVex.ManifestHandlers {
    public class ProfileXMLPathComparer : IXMLPathComparer {
        public ProfileXMLPathComparer() { }
        #region IXMLPathComparer 成员

        public MigrateManifastReader.ManifastItemHandler FindHandler(Dictionary<XMLPath, MigrateManifastReader.ManifastItemHandler> dic, XMLPath key) {
            if (dic == null || key == null)
                return null;
            if (dic.Count <= 0)
                return null;
            // Keys of depth 0 or 1 never match anything.
            if (key.Depth <= 1)
                return null;
            string szkey = key.GetLast();
            // The first match in dictionary order wins: a key ending in "Menu" matches a
            // registered "A/Menu" no matter what the parent segments are.
            foreach (KeyValuePair<XMLPath, MigrateManifastReader.ManifastItemHandler> pair in dic) {
                string szpk = pair.Key.GetLast();
                if (szpk.Equals(szkey, StringComparison.CurrentCultureIgnoreCase))
                    return dic[pair.Key];
            }
            return null;
        }

        #endregion
    }
}
