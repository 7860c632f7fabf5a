using System.Windows.Controls;

namespace Report.MainReport.CustomControls.CenterGrid
{
    /// <summary>
    /// 报告表格（行由 MemoryGridHelper 交给它）
    /// </summary>
    public class CustomDataGrid : DataGrid
    {
    }
}
