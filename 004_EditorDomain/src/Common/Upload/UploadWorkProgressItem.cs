using Editor.Domain.CommEnum;

namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 上传进度的一次报告：数据类型，是否出错（null 为普通进度），出错时的错误项
    /// </summary>
    public class UploadWorkProgressItem
    {
        public EUploadDataType DataType { get; set; }
        public bool? isError { get; set; }
        public UploadWorkErrorItem ErrorData { get; set; }
    }
}
