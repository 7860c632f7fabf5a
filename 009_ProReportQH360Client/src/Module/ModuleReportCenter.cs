using System.Windows.Controls;
using Pro.ReportQH360Client.Manager;
using Report.MainReport.Manage;
using Report.MainReport.View.AccountRportControls;

namespace Pro.ReportQH360Client.Module
{
    /// <summary>
    /// 报告中心：报告管理（报告文件、创建报告）与账户分析报告，权限来自登录用户的报告权限
    /// </summary>
    public class ModuleReportCenter : UserControl
    {
        public ReportListManage ReportList { get; private set; }

        public AccountReports AccountReport { get; private set; }

        public ModuleReportCenter()
        {
            ReportListManage.GetPermission = UserManager.GetReportPermission;
            AccountReports.GetPermission = UserManager.GetReportPermission;
            this.ReportList = new ReportListManage();
            this.AccountReport = new AccountReports();
            this.AccountReport.loadAccount();
            TabControl _Tabs = new TabControl();
            _Tabs.Items.Add(new TabItem() { Header = "报告管理", Content = this.ReportList });
            _Tabs.Items.Add(new TabItem() { Header = "账户分析", Content = this.AccountReport });
            this.Content = _Tabs;
        }
    }
}
