// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 短信类型（ET6 修改密码）
    /// </summary>
    public enum ESmsType
    {
        ET6
    }
}
