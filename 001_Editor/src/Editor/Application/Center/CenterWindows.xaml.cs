/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterWindows.xaml 的交互逻辑
    /// </summary>
    public partial class CenterWindows : UserControl
    {
        public CenterWindows()
        {
            // Builds the controls declared in the XAML markup; without it the control renders
            // empty.
            InitializeComponent();
        }
    }
}
