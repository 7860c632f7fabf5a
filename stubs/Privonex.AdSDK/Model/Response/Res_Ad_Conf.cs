// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.

namespace Privonex.AdSDK.Model.Response
{
    /// <summary>
    /// 广告位配置
    /// </summary>
    public class Res_Ad_Conf
    {
    }
}
