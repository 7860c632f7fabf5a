// Stand-in for the ad platform's API client: the extension-ad kinds (adType) the FengWu service
// stores and answers (lower case).

namespace Pro.QH360API
{
    /// <summary>
    /// 扩展广告类型
    /// </summary>
    public static class OnlineType
    {
        public const string Windows = "windows";

        public const string Guides = "guides";

        public const string Lists = "lists";

        public const string Links = "links";

        public const string PCShortSublinks = "sublinks";

        public const string ShortGuides = "short_guides";
    }
}
