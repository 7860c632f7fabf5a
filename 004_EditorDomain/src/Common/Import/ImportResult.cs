namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入结果：是否成功及失败原因
    /// </summary>
    public class ImportResult
    {
        public bool Result { get; set; }

        public string Message { get; set; }
    }
}
