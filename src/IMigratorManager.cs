using System;

using ZwBase;
using ZwWinBase;
using WelroVex.Packers;
using WelroVex.Distributor;

namespace WelroVex
{
    /// <summary>
    /// 迁移管理器接口
    /// </summary>
    public interface IMigratorManager
    {
        /// <summary>
        /// 当前程序的版本
        /// </summary>
        ZwCadVer CurrentVersion { get; }

        /// <summary>
        /// 说明要向哪个程序迁移
        /// </summary>
        ZwCadVer SourceVersion { get; set; }

        /// <summary>
        /// Holds the settings that the manifest handlers read through their ctx argument, such as
        /// the MigrationConfig flags, the current version and language, and the per-version path
        /// helpers. A handler that is given no context returns without doing anything.
        /// </summary>
        ZwCadMigrateContext MigrateContext { get; set; }

        /// <summary>
        /// 判断是否支持由from向to迁移
        /// </summary>
        bool CanMigrate(ZwCadVer from, ZwCadVer to);

        /// <summary>
        /// 从一个客户端环境迁移至另一个客户端。
        /// </summary>
        /// <remarks>用户在执行迁移动作时，最多只有一个迁移操作。
        /// 该进程不支持重入、多线程、异步回调，该函数阻塞直到迁移过程执行完毕。
        /// 当处于迁移/配置过程时，程序启动时如果向图形界面传递了AEscript，
        /// 用户不能执行该段的AEscript。</remarks>
        MigResult Migrate();

        /// <summary>
        /// 异步执行迁移动作。
        /// </summary>
        /// <param name="procedureCallback">监控执行过程回调函数的接口。回调函数执行过程中可以指定动作取消。</param>
        /// <param name="finishedCallback">迁移动作完成后返回结果且在界面上进行通知。</param>
        void AsyncMigrate(DelegateCancelProcedure procedureCallback,
                            DelegateMigrateDone finishedCallback);

        /// <summary>
        /// 中断执行中的迁移动作
        /// </summary>
        void AbortMigration();

         /// <summary>
        /// 等待迁移工作完成，并输出处理结果
        /// </summary>
        /// <param name="timeOut">等待的超时时间间隔</param>
        /// <returns>返回迁移动作本次的操作结果。</returns>
        MigResult GetMigrateResult(TimeSpan timeOut);
    }
}
