using System.Windows.Controls;

namespace Editor.Application.CustomControls.CustomDataGrid
{
    /// <summary>
    /// 编辑器的数据表格：行由 DataGridHelper 按页装入，表格自身不滚动、不排序
    /// </summary>
    public class CustomDataGrid : DataGrid
    {
        public CustomDataGrid()
        {
            this.CanUserAddRows = false;
            this.CanUserDeleteRows = false;
            this.EnableRowVirtualization = false;
        }
    }
}
