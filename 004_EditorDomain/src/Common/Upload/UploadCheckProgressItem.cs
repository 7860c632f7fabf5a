using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 上传前检查的进度项：isError 为 false 通过、true 出错（带 ErrorData）、null 忽略
    /// </summary>
    public class UploadCheckProgressItem
    {
        public EUploadDataType DataType { get; set; }

        public bool? isError { get; set; }

        public UploadCheckErrorItem ErrorData { get; set; }
    }
}
