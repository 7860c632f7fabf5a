/*
 * Ad positions in steps of ten: Left 10, Right 20, None 30, Looking 40, Unknow 50; zero matches no
 * member.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EPostionType
    {
        [AttachBinderData("左")]
        Left = 10,
        [AttachBinderData("右")]
        Right=20,
        [AttachBinderData("无")]
        None = 30,
        [AttachBinderData("查看中")]
        Looking = 40,
        [AttachBinderData("--")]
        Unknow=50
    }
}
