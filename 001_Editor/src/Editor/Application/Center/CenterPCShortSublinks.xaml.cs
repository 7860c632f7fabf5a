/*
 * WPF user control that only loads its XAML layout, adding no behavior of its own.
 */
using System.Windows.Controls;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterPCShortSublinks.xaml 的交互逻辑
    /// </summary>
    public partial class CenterPCShortSublinks : UserControl
    {
        public CenterPCShortSublinks()
        {
            // Builds the controls declared in the XAML; named elements are null before this call.
            InitializeComponent();
        }
    }
}
