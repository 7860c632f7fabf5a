/*
 * Local change tag: Default (unchanged), Add, Update and Delete, numbered 0 to 3.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum ETagType
    {
        [AttachBinderData("无修改")]
        Default,
        [AttachBinderData("新增")]
        Add,
        [AttachBinderData("修改")]
        Update,
        [AttachBinderData("删除")]
        Delete
    }
}
