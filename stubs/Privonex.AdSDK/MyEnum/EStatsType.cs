// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.

namespace Privonex.AdSDK.MyEnum
{
    /// <summary>
    /// 广告统计类型
    /// </summary>
    public enum EStatsType
    {
        CLICK
    }
}
