// The product's language lookup (resource name to text), whose texts the code base does not hold: as in
// Pro.Language, each text is its own resource name. Only the member the editor's account export calls.
namespace Pro.Common
{
    /// <summary>
    /// 语言资源（文字为资源名）
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// 取资源名对应的文字
        /// </summary>
        public static string GetContent(string aKey)
        {
            return aKey;
        }
    }
}
