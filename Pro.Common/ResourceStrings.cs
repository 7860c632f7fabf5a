// The product's hidden message table (ResourceStrings.Messages.GetString(n)). The table is not part of the code base
// and is not rebuilt: every lookup hands back the number as text, as StringTable does (README, "Left out or not working").

namespace ResourceStrings
{
    /// <summary>
    /// 消息字符串表
    /// </summary>
    public static class Messages
    {
        public static string GetString(int aId) { return aId.ToString(); }
    }
}
