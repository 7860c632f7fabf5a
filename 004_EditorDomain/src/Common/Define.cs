namespace Editor.Domain.Common
{
    /// <summary>
    /// 扩展广告的固定取值
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// 扩展广告下线时发送的状态（与短导航下线所发的 "0" 相同）
        /// </summary>
        public const string Offline = "0";
    }
}
