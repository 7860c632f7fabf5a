// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK
{
    /// <summary>
    /// 产品的用户类型
    /// </summary>
    public enum EProductUserType
    {
        EditorNormal,
        VAS,
        System,
        InsideUser,
        GoodIds,
        EnterpriseUser,
        AgencyUser
    }
}
