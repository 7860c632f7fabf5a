// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models.Soft
{
    /// <summary>
    /// 软件中心的一项（tn 名称，pt 产品，ds 说明，iu 图标地址）
    /// </summary>
    public class SoftCenterItem
    {
        public string tn { get; set; }

        public EProduct pt { get; set; }

        public string ds { get; set; }

        public string iu { get; set; }
    }
}
