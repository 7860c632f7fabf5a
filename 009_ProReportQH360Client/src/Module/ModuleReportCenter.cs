using System.Windows.Controls;

namespace Pro.ReportQH360Client.Module
{
    /// <summary>
    /// 报告中心
    /// </summary>
    public class ModuleReportCenter : UserControl
    {
    }
}
