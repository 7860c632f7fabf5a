namespace Pro.Common
{
    /// <summary>
    /// 公共取值：实时排名查询的设备类型（请求的 type）
    /// </summary>
    public static class PublicEnum
    {
        /// <summary>
        /// 计算机
        /// </summary>
        public const string PC = "computer";

        /// <summary>
        /// 移动
        /// </summary>
        public const string MOBILE = "mobile";
    }
}
