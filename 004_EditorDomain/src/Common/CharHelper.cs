namespace Editor.Domain.Common
{
    /// <summary>
    /// 导入用的分隔符与网址前缀
    /// </summary>
    public static class CharHelper
    {
        public const string Comma = ",";

        public const string Tab = "\t";

        public const string QQ_1 = "http://";

        public const string QQ_2 = "https://";
    }
}
