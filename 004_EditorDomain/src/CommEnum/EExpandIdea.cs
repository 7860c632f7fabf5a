/*
 * Expanded idea kinds: sublink is 0 and direct phone call is 1.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EExpandIdea
    {
        [AttachBinderData("比翼子链")]
        Sublink,
        [AttachBinderData("电话直呼")]
        Phone
    }
}
