// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Enums
{
    /// <summary>
    /// 登录方式
    /// </summary>
    public enum ELogonWayType
    {
        Logon_None,
        UserPassword,
        WebClient
    }
}
