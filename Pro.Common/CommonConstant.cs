namespace Pro.Common
{
    /// <summary>
    /// 公用常量
    /// </summary>
    public static class CommonConstant
    {
        /// <summary>
        /// 跟踪统计出错时的日志文字
        /// </summary>
        public const string LogTrackingException = "Tracking exception";
    }
}
