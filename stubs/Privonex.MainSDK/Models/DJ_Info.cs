// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 上报的帐户资料（a 代理，ad/amd PC/移动允许的域名，ba 余额，bu/mbu PC/移动预算，c 类别，cn 公司，e 邮箱，i1/i2 行业，r 资源，s 状态）
    /// </summary>
    public class DJ_Info
    {
        public string a { get; set; }

        public string ad { get; set; }

        public string amd { get; set; }

        public double ba { get; set; }

        public double bu { get; set; }

        public string c { get; set; }

        public string cn { get; set; }

        public string e { get; set; }

        public string i1 { get; set; }

        public string i2 { get; set; }

        public double mbu { get; set; }

        public string r { get; set; }

        public int s { get; set; }
    }
}
