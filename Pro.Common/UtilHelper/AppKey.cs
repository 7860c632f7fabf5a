namespace Pro.UtilHelper.Logs
{
    /// <summary>
    /// 日志关键字
    /// </summary>
    public static class AppKey
    {
        /// <summary>
        /// 启动
        /// </summary>
        public const string Start_1 = "Start_1";
    }
}
