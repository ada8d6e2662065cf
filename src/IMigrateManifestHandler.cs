
/*
 * Lets manifest-reading code register and look up item handlers keyed by XML path. Element-begin
 * and element-line events are handled separately, and each has its own default handler. It also
 * exposes the version pair and progress callbacks.
 */
namespace WelroVex
{
    /// <summary>
    /// 配置清单文件句柄接口  
    /// 该类型的目的是支持AutoCAD从某个特定版本（如 2004 ）迁移需要做特殊处理时的配置问题。
    /// </summary>
    public interface IMigrateManifestHandler
    {
        void InitializeHandlers();
        void AddElmBeginHandler(ZwXML.XMLPath xpath,
                                MigrateManifastReader.ManifastItemHandler handler);
        void AddElmLineHandler(ZwXML.XMLPath xpath,
                                MigrateManifastReader.ManifastItemHandler handler);

        /// <summary>
        /// Each lookup matches its Add method: the begin map pairs with AddElmBeginHandler, and the
        /// line map pairs with AddElmLineHandler.
        /// </summary>
        MigrateManifastReader.ManifastItemHandler BeginElementHandler(ZwXML.XMLPath xPath);
        MigrateManifastReader.ManifastItemHandler ElementLineHandler(ZwXML.XMLPath xPath);

        MigrateManifastReader.ManifastItemHandler DefaultBeginElementHandler { get;  }
        MigrateManifastReader.ManifastItemHandler DefaultElementLineHandler { get; }

        ZwCadVer CurrentVersion { get; }
        ZwCadVer FromVersion { get; }

        DelegateCancelProcedure ProcedureInfoCallback { get; set; }
        DelegateMigrateDone ProcedureFinishedCallback { get; set; }
    }
}
