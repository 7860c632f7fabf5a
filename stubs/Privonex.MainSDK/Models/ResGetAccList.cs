// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 绑定的帐户
    /// </summary>
    public class ResGetAccList
    {
        public long AccID { get; set; }

        public string AccName { get; set; }

        public string LName { get; set; }

        public string AccessToken { get; set; }

        public EPlatform Platform { get; set; }

        public int PA_ID { get; set; }

        public string PA_Name { get; set; }

        public QH360AttachData QH360Data { get; set; }
    }
}
