/*
 * Function kinds with explicit values 1 to 3; no member is 0, so the default value matches none.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum EFunctionType
    {
        [AttachBinderData("上传")]
        Upload = 1,
        [AttachBinderData("下载")]
        Download = 2,
        [AttachBinderData("平台")]
        Platform = 3
    }
}
