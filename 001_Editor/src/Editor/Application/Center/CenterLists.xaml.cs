/*
 * Code-behind for a WPF user control whose constructor does nothing beyond loading its
 * XAML-declared layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Editor.Domain;
using Privonex.Tracking;
using Editor.BLL;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Operate.ActionPanel;

namespace Editor.Application.Center
{
    /// <summary>
    /// Interaction logic for CenterLists.xaml
    /// </summary>
    public partial class CenterLists : UserControl
    {
        public CenterLists()
        {
            // Builds the elements declared in XAML, so any code using named elements must run
            // after this call.
            InitializeComponent();
           
        }

    }
}
