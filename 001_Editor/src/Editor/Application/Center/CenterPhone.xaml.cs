/*
 * WPF user control code-behind whose only logic is loading its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Editor.Application.CustomControls.CustomDataGrid;

namespace Editor.Application.Center {
    /// <summary>
    /// Interaction logic for CenterPhone.xaml
    /// </summary>
    public partial class CenterPhone : UserControl {

        public CenterPhone() {
            // Named elements from the markup stay null until this runs.
            InitializeComponent();
        }
    }
}
