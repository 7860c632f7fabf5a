/*
 * Code-behind for a WPF user control, adding no state or logic beyond loading its XAML layout.
 */
using Editor.Domain;
using Pro.Common;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterLinks.xaml 的交互逻辑
    /// </summary>
    public partial class CenterLinks : UserControl
    {
        /// <summary>
        /// 列表
        /// </summary>
        public CenterLinks()
        {
            // Builds the elements declared in the paired XAML; without it the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
