namespace Editor.Domain.Common
{
    /// <summary>
    /// 追踪 URL 模板中系统参数的取值：当前行的组名、计划名与关键词
    /// </summary>
    public class ParameterValue
    {
        /// <summary>
        /// 组名
        /// </summary>
        public string GName { get; set; }

        /// <summary>
        /// 计划名
        /// </summary>
        public string PName { get; set; }

        /// <summary>
        /// 关键词
        /// </summary>
        public string Word { get; set; }
    }
}
