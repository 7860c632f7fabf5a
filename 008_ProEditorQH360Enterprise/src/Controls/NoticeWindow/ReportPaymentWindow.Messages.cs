namespace Pro.EditorQH360Enterprise.Controls.NoticeWindow
{
    /// <summary>
    /// 报表付款窗口的状态文字（ShowUserStatus 按 VIPLoading 显示加载动画）
    /// </summary>
    public partial class ReportPaymentWindow
    {
        private const string VIPLoading = "正在加载...";

        private const string PayWeiShiBai = "支付状态查询失败,请刷新重试！";

        private const string LoadOrderFail = "商品加载失败,请稍后重试！";
    }
}
