namespace Editor.Domain.Common.Upload
{
    /// <summary>
    /// 上传前检查出错的一条数据：类型、名称、错误码与说明
    /// </summary>
    public class UploadCheckErrorItem
    {
        public string DataType { get; set; }

        public string Name { get; set; }

        public long Code { get; set; }

        public string Desc { get; set; }
    }
}
