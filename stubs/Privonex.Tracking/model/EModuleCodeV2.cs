// Stand-in for the Privonex usage-tracking SDK (an outside service that can't be had here): only the members the callers use; it only logs.

namespace Privonex.Tracking.model
{
    /// <summary>
    /// 模块（新版统计）
    /// </summary>
    public enum EModuleCodeV2
    {
        QH360,
        QH_Account,
        qh360enterprise_Bid,
        account_info,
        AppStoreModule,
        CenterTab,
        KFXGText,
        Legal,
        LegalServiceTabSelectionChange,
        Online,
        PaymentCP,
        Tool,
        资源编辑器,
        付款页面,
        支付提示,
        支付登录,
        后台,
        通用,
        账户下载
    }
}
