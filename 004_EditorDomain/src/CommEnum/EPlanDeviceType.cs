/*
 * Plan device coverage: All means computer plus mobile, and Mobile means mobile only.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EPlanDeviceType
    {
        [AttachBinderData("计算机+移动")]
        All,
        [AttachBinderData("仅移动")]
        Mobile
    }
}
