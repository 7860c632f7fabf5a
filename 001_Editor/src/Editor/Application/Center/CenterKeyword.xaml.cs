namespace Editor.Application.Center {
    
    
    /// <summary>
    /// CenterKeyword
    /// </summary>
    public partial class CenterKeyword : System.Windows.Controls.UserControl {
        
        public CenterKeyword() {
            InitializeComponent();
        }
    }
}
