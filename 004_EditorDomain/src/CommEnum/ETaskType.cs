/*
 * Task kinds with explicit values 0 to 6, where None is 0. Upload (1) and Download (2) have the
 * same values as in EFunctionType.
 */
using Pro.Common;

namespace Editor.Domain.CommEnum
{
    public enum ETaskType
    {
        [AttachBinderData("无")]
        None = 0,

        [AttachBinderData("上传")]
        Upload = 1,

        [AttachBinderData("下载")]
        Download = 2,

        [AttachBinderData("导入")]
        Import = 3,

        [AttachBinderData("导出")]
        Export = 4,

        [AttachBinderData("编辑")]
        Edit = 5,

        [AttachBinderData("上传离线记录")]
        UploadOfflineRecord = 6
    }
}
