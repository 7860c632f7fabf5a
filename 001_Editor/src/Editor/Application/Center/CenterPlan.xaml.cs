/*
 * User control that creates its own CenterPlanViewModel, so each instance binds to separate state.
 */
namespace Editor.Application.Center
{
    public partial class CenterPlan : System.Windows.Controls.UserControl
    {
        public CenterPlan()
        {
            InitializeComponent();
            this.DataContext = new ViewModels.CenterPlanViewModel();
        }
    }
}
