// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.

namespace Privonex.Tracking.model
{
    /// <summary>
    /// 模块（旧版统计）
    /// </summary>
    public enum EModuleCode
    {
        Account,
        AppMessages,
        EditorV4_0,
        EditorV4_1,
        GeneralReport,
        Invest,
        Plan,
        Ribao_5_0,
        TOOL,
        TOOL_CHEST,
        eBidder,
        直通车模拟器IMP,
        云盘_收藏,
        百度账户导入,
        点睛,
        更新,
        支付,
        会员设置
    }
}
