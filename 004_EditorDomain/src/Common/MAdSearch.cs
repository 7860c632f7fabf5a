namespace Editor.Domain.Common
{
    /// <summary>
    /// 用户保存的自定义筛选模板（按数据类型存为 json）
    /// </summary>
    public class MAdSearch
    {
        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }
    }
}
