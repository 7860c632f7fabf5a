/*
 * Sublink on/off switch: close is 0 and open is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EADSublink
    {
        [AttachBinderData("关闭")]
        close,
        [AttachBinderData("打开")]
        open
    }
}
