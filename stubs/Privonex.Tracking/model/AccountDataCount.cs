// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.
using Privonex.MainSDK;

namespace Privonex.Tracking.model
{
    /// <summary>
    /// 帐户数据量统计（P 关键词，G 创意，K 否定词，I 计划，F_* 各类封禁）
    /// </summary>
    public class AccountDataCount
    {
        public long AccID { get; set; }

        public EPlatform Platform { get; set; }

        public string ProName { get; set; }

        public int P { get; set; }

        public int G { get; set; }

        public int K { get; set; }

        public int I { get; set; }

        public int F_W { get; set; }

        public int F_G { get; set; }

        public int F_Lis { get; set; }

        public int F_Lin { get; set; }

        public int F_PCSS { get; set; }

        public int F_MSS { get; set; }

        public int F_SG { get; set; }
    }
}
