/*
 * Code-behind for the group center control; it only builds its XAML content.
 */
using System.Windows.Controls;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterGroup
    /// </summary>
    public partial class CenterGroup : UserControl
    {
        public CenterGroup()
        {
            InitializeComponent();
        }
    }
}
