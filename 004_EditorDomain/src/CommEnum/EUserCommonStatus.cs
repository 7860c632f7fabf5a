/*
 * User marking: Default is 0, and Common, labelled frequently used, is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EUserCommonStatus
    {
        [AttachBinderData("默认")]
        Default,
        [AttachBinderData("常用")]
        Common
    }
}
