namespace Editor.Domain.Common.Import
{
    /// <summary>
    /// 导入结果
    /// </summary>
    public class ImportResult
    {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// 失败原因
        /// </summary>
        public string Message { get; set; }
    }
}
