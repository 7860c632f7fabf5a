/*
 * WPF user control whose content is defined entirely by its paired XAML markup.
 */
namespace Editor.Application.Center
{
    using System.Windows.Controls;

    public partial class CenterMobileShortSublinks : UserControl
    {
        public CenterMobileShortSublinks()
        {
            // Builds the XAML-declared elements; without this call the control shows nothing.
            this.InitializeComponent();
        }
    }
}
