using System.Windows.Controls;

namespace Editor.Application.Center
{
    /// <summary>
    /// 短蹊径的表格页（界面元素见 CenterShortGuides.xaml，逻辑在 <see cref="CenterShortGuidesHelper"/>）
    /// </summary>
    public partial class CenterShortGuides : UserControl
    {
        public CenterShortGuides()
        {
            InitializeComponent();
        }
    }
}
