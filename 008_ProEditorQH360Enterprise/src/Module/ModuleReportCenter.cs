using System;
using System.Windows.Controls;
using Privonex.MainSDK;
using Privonex.MainSDK.Models;
using Pro.EditorQH360Enterprise.Manager;
using Report.MainReport.Manage;
using Report.MainReport.View.AccountRportControls;
using Report.Model.Config;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// 报表中心模块：承载 part 005 的报表中心（报告管理与账户分析），账户取自主程序的用户账户，
    /// 权限为登录用户的报表权限（QH360Report）；登记为 MianManager.ReportCenterModule
    /// </summary>
    public class ModuleReportCenter : UserControl
    {
        public ReportListManage ReportList { get; private set; }

        public AccountReports AccountReport { get; private set; }

        public ModuleReportCenter()
        {
            try
            {
                MianManager.ReportCenterModule = this;
                Report.Bll.BLLManager.AccountManager.D_GetAccountList = MianManager.GetAccountList;
                Report.Bll.BLLManager.AccountManager.CheckClientLoginStatus = LoginManager.CheckLoginStatus;
                ReportListManage.GetPermission = GetReportPermission;
                AccountReports.GetPermission = GetReportPermission;
                this.ReportList = new ReportListManage();
                this.AccountReport = new AccountReports();
                this.AccountReport.loadAccount();
                TabControl _Tabs = new TabControl();
                _Tabs.Items.Add(new TabItem() { Header = "报告管理", Content = this.ReportList });
                _Tabs.Items.Add(new TabItem() { Header = "账户分析", Content = this.AccountReport });
                this.Content = _Tabs;
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }

        /// <summary>
        /// 登录用户的报表权限（没有或已过期时全部关闭）
        /// </summary>
        public static PermissionConfig GetReportPermission()
        {
            ResPermissions _Permission = null;
            if (UserManager.CurrrentPermission != null)
                UserManager.CurrrentPermission.TryGetValue(EProduct.QH360Report, out _Permission);
            return PermissionConfig.FromPermission(_Permission);
        }
    }
}
