// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.
using Privonex.Tracking.model;

namespace Privonex.Tracking
{
    /// <summary>
    /// 数据量统计：只记日志
    /// </summary>
    public class StatService
    {
        public void AccData(AccountDataCount aData)
        {
            if (aData == null)
            {
                return;
            }
            TrackingLog.Write("AccData", string.Format("acc={0} platform={1} product={2} P={3} G={4} K={5} I={6} F_W={7} F_G={8} F_Lis={9} F_Lin={10} F_PCSS={11} F_MSS={12} F_SG={13}",
                aData.AccID, aData.Platform, aData.ProName, aData.P, aData.G, aData.K, aData.I, aData.F_W, aData.F_G, aData.F_Lis, aData.F_Lin, aData.F_PCSS, aData.F_MSS, aData.F_SG));
        }
    }
}
