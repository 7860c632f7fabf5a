/*
 * Task lifecycle states: NotStart, Start, End and Cancel, numbered 0 to 3.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum ETaskStatus
    {
        [AttachBinderData("未开始")]
        NotStart,
        [AttachBinderData("已开始")]
        Start,
        [AttachBinderData("已结束")]
        End,
        [AttachBinderData("已取消")]
        Cancel
    }
}
