// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.

namespace Privonex.AdSDK
{
    /// <summary>
    /// 广告的用户与版本
    /// </summary>
    public static class AdConfig
    {
        internal static long UserId { get; private set; }

        internal static string Version { get; private set; }

        public static void Initialize(long aUserId, string aVersion)
        {
            UserId = aUserId;
            Version = aVersion;
            AdLog.Write(string.Format("Initialize uid={0} version={1}", aUserId, aVersion));
        }
    }
}
