// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 上报帐户资料（a 帐户，c 公司，i1/i2 行业，bu/mbu/ad/amd 预算，ba 余额，s 状态，e 邮箱，cn 联系人，r 资源）
    /// </summary>
    public class DJ_Info
    {
        public long a { get; set; }

        public string c { get; set; }

        public string cn { get; set; }

        public string i1 { get; set; }

        public string i2 { get; set; }

        public double bu { get; set; }

        public double mbu { get; set; }

        public double ad { get; set; }

        public double amd { get; set; }

        public double ba { get; set; }

        public int s { get; set; }

        public string e { get; set; }

        public string r { get; set; }
    }
}
