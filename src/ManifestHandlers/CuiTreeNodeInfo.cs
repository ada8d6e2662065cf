using ZcUd;

namespace WelroVex.ManifestHandlers
{
    /// <summary>
    /// Plain field holder: srcIndex starts at -1, outside any valid sibling index, and the node
    /// fields start null.
    /// </summary>
    public class CuiTreeNodeInfo
    {
        public CuiTreeNodeInfo()
        {
        }

        /// <summary>
        /// 目标删除节点的兄弟序号。
        /// </summary>
        public int srcIndex = -1;

        /// <summary>
        /// 能够删除的兄弟节点（在collection中）。
        /// </summary>
        public ICuiTreeNode srcNode = null;

        /// <summary>
        /// 能够插入的父亲节点（在destNode collection中）。
        /// </summary>
        public ICuiTreeNode destNode = null;

        /// <summary>
        /// collection 中下一个序号的节点。
        /// </summary>
        public ICuiTreeNode destNextNode = null;
    }
}
