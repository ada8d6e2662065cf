/*
 * Declares the operation modes and result codes shared by packers and distributors. It also
 * declares the factory contract that builds a packer for a destination or a distributor for a
 * source pack.
 */
using WelroVex.Distributor;
using WelroVex.Packers;
using ZwRibbonBase;

namespace WelroVex
{
	/// <summary>
	/// 定义了迁移动作执行的调用方式。<c>AppOperation</c>
	/// </summary>
	public enum AppOperation
	{
		Export = 0,
		Import = 1,
		Migrate = 2,
		SilentExport = 3,
		SilentImport = 4,
		SilentMigrate = 5,
		Compare = 6,
		Reset = 7,
		Invalid = 8
	}

	/// <summary>
	/// 迁移动作执行后返回的结果。<c>MigResult</c>
	/// </summary>
	public enum MigResult
	{
		/// <summary>
		/// From a threaded Distribute call, Succeed only means the worker was started.
		/// </summary>
		Succeed = 0,
		Error = 1,
		Cancel = 2,
		/// <summary>
		/// Returned by Distribute while an earlier worker thread is still running.
		/// </summary>
		Busy = 3,
		NotSupport = 4,
		Unkown = 5
	}

	public interface IMigratorFactory
	{
		IZwAppConfigPacker CreatePacker(string destination,
			ZwCadMigrateContext ctx, int comprQuality, ProgressService prService);

		IZwAppConfigDistributor CreateDistributor(string sourcePack,
			 ZwCadMigrateContext ctx, ProgressService prService);
	}

	internal interface IMigratorGUI
	{
		AppOperation Purpose { get; set; }
	}
}
