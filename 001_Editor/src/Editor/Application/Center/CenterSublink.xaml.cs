/*
 * Code-behind for a WPF user control that adds no logic; its constructor only loads the layout
 * declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Editor.Application.Operate.ActionPanel;
using System.Windows.Controls.Primitives;
using Editor.Application.Operate.EditPanel;
using Editor.BLL;
using Editor.Domain;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterSublink.xaml 的交互逻辑
    /// </summary>
    public partial class CenterSublink : UserControl
    {
        public CenterSublink()
        {
            // Builds the XAML-declared elements, so the control would show nothing without this
            // call.
            InitializeComponent();
        }
    }
}
