// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Enums
{
    /// <summary>
    /// 产品目录类型
    /// </summary>
    public enum EProductPathType
    {
        Setup,
        Product
    }
}
