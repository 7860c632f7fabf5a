/*
 * Schedule slot value: pause is 0 and enable is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EScheduleValue
    {
        [AttachBinderData("暂停投放")]
        pause = 0,
        [AttachBinderData("投放")]
        enable
    }
}
