// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 令牌类型
    /// </summary>
    public enum ETokenTypeDJ
    {
        Account,
        QH360,
        Invalid
    }
}
