/*
 * Search intention switch: close is 0 and open is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 需求 关闭
    /// </summary>
    public enum ESearchIntention
    {
        [AttachBinderData("关闭")]
        close,
        [AttachBinderData("打开")]
        open
    }
}
