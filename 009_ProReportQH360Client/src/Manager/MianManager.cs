using System;
using Privonex.AdSDK;
using Report.Model.Log;

namespace Pro.ReportQH360Client.Manager
{
    /// <summary>
    /// 报告客户端的主窗口与宿主回调
    /// </summary>
    public class MianManager
    {
        /// <summary>
        /// 主窗口
        /// </summary>
        public static MainWindow Main;

        /// <summary>
        /// 账户授权更新后的通知（账户ID，新授权）；报告客户端里只有 LoginManager 已更新的账户列表持有授权，默认不做什么
        /// </summary>
        public static Action<long, string> D_RefreshToken = (aID, aToken) => { };

        /// <summary>
        /// 没有（或已过期的）报告权限时显示广告窗口
        /// </summary>
        public static void ShowReportRightADCheck()
        {
            try
            {
                if (!UserManager.GetReportPermission().IsShowAccountReport)
                {
                    AdWindow _Ad = new AdWindow() { Owner = Main };
                    _Ad.ToShowAdWindow();
                }
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }
    }
}
