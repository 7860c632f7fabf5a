// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK
{
    /// <summary>
    /// 帐户所属平台
    /// </summary>
    public enum EPlatform
    {
        QH360,
        Enterprise,
        Office,
        百度
    }
}
