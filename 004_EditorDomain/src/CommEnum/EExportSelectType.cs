using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// How much structure an export includes, from Small (account structure only) up to All.
    /// </summary>
    public enum EExportSelectType
    {
        /// <summary>
        /// 账户结构
        /// </summary>
        [AttachBinderData("账户结构")]
        Small,
        /// <summary>
        /// 基础结构
        /// </summary>
        [AttachBinderData("基本结构")]
        Basic,
        /// <summary>
        /// 全部结构
        /// </summary>
        [AttachBinderData("全部结构")]
        All
    }
}
