/*
 * Phone matching switch: close is 0 and open is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    /// <summary>
    /// 匹配电话状态
    /// </summary>
    public enum EPrecise
    {
        [AttachBinderData("关闭")]
        close,
        [AttachBinderData("打开")]
        open
    }
}
