/*
 * Selection flag: Not is 0 and Select is 1.
 */
using Pro.Common;
namespace Editor.Domain.CommEnum
{
    public enum EUserSelectStatus
    {
        [AttachBinderData("未选择")]
        Not,
        [AttachBinderData("选择")]
        Select
    }
}
