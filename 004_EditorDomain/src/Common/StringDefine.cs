namespace Editor.Domain.Common
{
    /// <summary>
    /// 常用格式字符串
    /// </summary>
    public static class StringDefine
    {
        /// <summary>
        /// 接口请求的日期格式
        /// </summary>
        public const string DateConvertFormat = "yyyy-MM-dd";
    }
}
