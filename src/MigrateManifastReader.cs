using ZwXML;
using ZwXMLWin;

namespace WelroVex
{
    /// <summary>
    /// 配置清单读取器：遍历注册表文档，把每个项交给清单句柄登记的处理例程
    /// </summary>
    public class MigrateManifastReader : ISerializer
    {
        public delegate void ManifastItemHandler(ZwCadMigrateContext ctx, Element elm, XMLPath xPath);

        private ZwCadMigrateContext m_ctx = null;
        private IMigrateManifestHandler m_handler = null;

        public MigrateManifastReader(ZwCadMigrateContext ctx, IMigrateManifestHandler handler)
        {
            m_ctx = ctx;
            m_handler = handler;
        }

        /// <summary>
        /// Entry elements go to the handler's begin routine and item elements to its line routine.
        /// Any other class, or a null routine from the handler, is skipped without error.
        /// </summary>
        public void BeginElement(Element elm)
        {
            XMLPath xPath = elm.Path;
            ManifastItemHandler handler = null;
            if (elm.Class == SystemRegisterDeserializer.s_strEntry)
                handler = m_handler.BeginElementHandler(xPath);
            else if (elm.Class == SystemRegisterDeserializer.s_strItem)
                handler = m_handler.ElementLineHandler(xPath);

            if (handler != null)
                handler(m_ctx, elm, xPath);
        }

        public void EndElement(Element elm)
        {
        }
    }
}
