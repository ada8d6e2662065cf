/*
 * Picks a manifest item handler from a path-keyed map for a given path, so the matching rule lives
 * in the implementation.
 */
using System.Collections.Generic;

namespace WelroVex.ManifestHandlers
{
    public interface IXMLPathComparer
    {
        MigrateManifastReader.ManifastItemHandler FindHandler(Dictionary<ZwXML.XMLPath, MigrateManifastReader.ManifastItemHandler> dic, 
                                                                        ZwXML.XMLPath key);
    }
}
