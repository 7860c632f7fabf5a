/*
 * Device scope: PC is 0, Mobile is 1 and All is 2.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EDeviceType
    {
        [AttachBinderData("计算机")]
        PC,
        [AttachBinderData("移动设备")]
        Mobile,
        [AttachBinderData("全部设备")]
        All
    }
}
