namespace Editor.Domain.Common
{
    /// <summary>
    /// 追踪URL条件模板填值所用的一行数据：推广组名、计划名、关键词
    /// </summary>
    public class ParameterValue
    {
        /// <summary>
        /// 推广组名称（@GroupName）
        /// </summary>
        public string GName { get; set; }

        /// <summary>
        /// 推广计划名称（@ParentName）
        /// </summary>
        public string PName { get; set; }

        /// <summary>
        /// 关键词（@DictionaryName）
        /// </summary>
        public string Word { get; set; }
    }
}
