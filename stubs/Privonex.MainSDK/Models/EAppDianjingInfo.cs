// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 应用设置类别
    /// </summary>
    public enum EAppDianjingInfo
    {
        QH360,
        ReportQH360Client
    }
}
