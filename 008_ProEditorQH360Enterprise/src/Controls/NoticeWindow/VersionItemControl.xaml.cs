/*
 * Code-behind for a user control that only loads its XAML layout and has no logic of its own.
 */
using System.Windows.Controls;
namespace Pro.EditorQH360Enterprise.Controls.NoticeWindow
{
    /// <summary>
    /// VersionItemControl.xaml  的交互逻辑
    /// </summary>
    public partial class VersionItemControl : UserControl
    {
        public VersionItemControl()
        {
            InitializeComponent();
        }
    }
}
