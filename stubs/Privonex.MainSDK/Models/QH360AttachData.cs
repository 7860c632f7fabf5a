// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 帐户的附加信息（本地填写，不随帐户列表保存）
    /// </summary>
    public class QH360AttachData
    {
        public int IsCloud { get; set; }

        public int OnlineStatus { get; set; }

        public string CompanyName { get; set; }

        public string Industry1 { get; set; }

        public string Industry2 { get; set; }

        public double Budget { get; set; }

        public double MvBudget { get; set; }

        public double AppBudget { get; set; }

        public double Balance { get; set; }

        public long Quota { get; set; }

        public int IsMedical { get; set; }

        public object ReportData { get; set; }
    }
}
