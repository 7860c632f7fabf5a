// The product's hidden-string lookups (StringTable.*.Get/GetString/GetText(n)). The table behind them is not part of
// the code base and is not rebuilt: every lookup hands back the number as text (README, "Left out or not working").

namespace StringTable
{
    /// <summary>
    /// 字符串表
    /// </summary>
    public static class StringTable
    {
        public static string Get(int aId) { return aId.ToString(); }

        public static string GetString(int aId) { return aId.ToString(); }
    }

    /// <summary>
    /// SQL 文本表
    /// </summary>
    public static class SqlTextLookup
    {
        public static string Get(int aId) { return aId.ToString(); }

        public static string GetString(int aId) { return aId.ToString(); }

        public static string GetText(int aId) { return aId.ToString(); }
    }

    /// <summary>
    /// 编码字符串表
    /// </summary>
    public static class EncodedStrings
    {
        public static string Get(int aId) { return aId.ToString(); }
    }
}
