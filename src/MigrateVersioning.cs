/*
 * Derives the year segment used in registry and folder paths. For a known version whose name
 * contains ZALDELIX_ (any case) and a "20", it returns the four characters starting at the first
 * "20": ZALDELIX_2019 and ZALDELIX_2019_SP1 both give 2019. Every other case gives an empty
 * string.
 */
using System;


namespace WelroVex
{
    public static class MigrateVersioning
    {
        public static String VersionRegNames(ZwCadVer ver)
        {
            if (ver.key() == ZwCadVer.Unkown.key())
                return String.Empty;
            else
            {
                String str = ver.value();
                if (str == null)
                    return String.Empty;
                int ioff = str.IndexOf("20");
                if (str.IndexOf("ZALDELIX_", StringComparison.CurrentCultureIgnoreCase) != -1
                    && ioff != -1)
                {
                    return str.Substring(ioff, 4);
                }
                return String.Empty;
            }
        }
    }
}
