using System;
using System.IO;
using WelroVex;

namespace EvviBex
{
    /// <summary>
    /// ZALDELIX 的迁移工厂：WelroVexApp.LoadMigMgr 从 ZwMigMgr.dll 创建，给出配置包的打包器和分发器
    /// </summary>
    public class ZaldelixMigratorManagerFactory : IMigratorFactory
    {
        public ZaldelixMigratorManagerFactory()
        {
        }

        /// <summary>
        /// 创建打包器
        /// </summary>
        /// <param name="destination">输出的压缩包文件名</param>
        /// <param name="ctx">迁移上下文</param>
        /// <param name="comprQuality">压缩级别（0-9）</param>
        /// <param name="prService">进度服务</param>
        public IZwAppConfigPacker CreatePacker(string destination, ZwCadMigrateContext ctx, int comprQuality, ProgressService prService)
        {
            ZaldelixConfigPacker packer = new ZaldelixConfigPacker(ctx, destination, prService);
            packer.CompressLevel = comprQuality;
            return packer;
        }

        /// <summary>
        /// 创建分发器，解压到一个新的临时目录
        /// </summary>
        /// <param name="sourcePack">配置压缩包</param>
        /// <param name="ctx">迁移上下文</param>
        /// <param name="prService">进度服务</param>
        public IZwAppConfigDistributor CreateDistributor(string sourcePack, ZwCadMigrateContext ctx, ProgressService prService)
        {
            string tmpPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            return new ZaldelixConfigDistributor(ctx, sourcePack, tmpPath, prService);
        }
    }
}
