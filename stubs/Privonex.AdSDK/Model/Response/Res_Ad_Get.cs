// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.

namespace Privonex.AdSDK.Model.Response
{
    /// <summary>
    /// 一条广告（action 点击后的动作）
    /// </summary>
    public class Res_Ad_Get
    {
        public int action { get; set; }
    }
}
