// Stand-in for the Privonex ad SDK (an outside service that can't be had here): only the members the callers use; it shows no ads.
using Privonex.AdSDK.Model.Response;
using Privonex.AdSDK.MyEnum;

namespace Privonex.AdSDK
{
    /// <summary>
    /// 广告统计：只记日志
    /// </summary>
    public static class AdOperate
    {
        public static void Stats(Res_Ad_Conf aConf, Res_Ad_Get aData, EStatsType aType)
        {
            AdLog.Write(string.Format("Stats action={0} type={1}", aData == null ? 0 : aData.action, aType));
        }
    }
}
