using ZwBase;

namespace WelroVex
{
    /// <summary>
    /// Only LocalWin is pinned to 0. The rest take 1 to 4 by declaration order, so reordering
    /// changes their values.
    /// </summary>
    public enum eLCCResult
    {
        LocalWin = 0,
        CloudWin,
        CloudBroken,
        DrawGame,
        NotSure
    }

    /// <summary>
    /// LCCs file path migrate policy
    /// </summary>
    public interface ILCCPolicy
    {
        /// <summary>
        /// Judge which path policy to do.
        /// Policy 1, remain local file path record
        /// Policy 2, migrate path as cloud file path
        /// Policy 3, remain original path, can't load
        /// Policy 4, using common lcc model file
        /// </summary>
        /// <returns> The policy</returns>
        eLCCResult Adjudge();
    }
}
