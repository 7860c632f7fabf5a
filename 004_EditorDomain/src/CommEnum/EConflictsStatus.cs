using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 冲突状态
    /// </summary>
    public enum EConflictsStatus
    {
        /// <summary>
        /// 默认
        /// </summary>
        [AttachBinderData("默认")]
        Default,
        /// <summary>
        /// PC子链冲突
        /// </summary>
        [AttachBinderData("PC冲突")]
        PCConflict,
        /// <summary>
        /// 移动子链冲突
        /// </summary>
        [AttachBinderData("Mobile冲突")]
        MobileConflict,
    }
}
