/*
 * A WPF user control whose content is defined in its paired XAML markup.
 */
using System.Windows.Controls;

namespace Editor.Application.Center
{
    public partial class CenterGuides : UserControl
    {
        public CenterGuides()
        {
            // Builds the XAML-declared elements, so this must run before anything uses them.
            InitializeComponent();
        }
    }
}
