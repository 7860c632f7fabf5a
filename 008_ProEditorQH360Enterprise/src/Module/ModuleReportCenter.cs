using System;
using System.Windows;
using System.Windows.Controls;
using Pro.EditorQH360Enterprise.Manager;

namespace Pro.EditorQH360Enterprise.Module
{
    /// <summary>
    /// 报表中心模块：承载报表中心（part 005 的报表界面），登记为 MianManager.ReportCenterModule
    /// </summary>
    public class ModuleReportCenter : UserControl
    {
        public ModuleReportCenter()
        {
            try
            {
                MianManager.ReportCenterModule = this;
                Content = new TextBlock() { Text = "报表中心", Margin = new Thickness(16) };
            }
            catch (Exception ex)
            {
                Log.Print.Error(ex);
            }
        }
    }
}
