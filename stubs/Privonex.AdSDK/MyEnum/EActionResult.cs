// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.

namespace Privonex.AdSDK.MyEnum
{
    /// <summary>
    /// 广告回调的结果
    /// </summary>
    public enum EActionResult
    {
        OK,
        Failed
    }
}
