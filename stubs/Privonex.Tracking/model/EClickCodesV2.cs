// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.

namespace Privonex.Tracking.model
{
    /// <summary>
    /// 点击编号（新版统计）
    /// </summary>
    public enum EClickCodesV2 : long
    {
        请求上传功能弹窗展示 = 1001000
    }
}
