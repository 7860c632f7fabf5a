namespace Editor.Domain.Common
{
    /// <summary>
    /// 固定取值与界面文字表（按键名取文字）。文字表不在代码库中：取值答键名本身
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// 扩展广告下线时发送的状态（与短导航下线所发的 "0" 相同）
        /// </summary>
        public const string Offline = "0";

        public static readonly TextTable DIC = new TextTable();

        public class TextTable
        {
            public string this[string aKey] { get { return aKey; } }
        }
    }
}
