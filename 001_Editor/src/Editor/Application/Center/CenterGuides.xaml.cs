using Editor.Application.CenterModel;
using System.Windows.Controls;
using Editor.Domain.Guides;
using Editor.Domain.Keys;
using Editor.Domain.Side;
using Editor.Application.CustomControls.History;
using Editor.Application.BottomModel;
using Editor.BLL.Guides;
using Editor.BLL.ITag;
using Editor.BLL.Keys;
using Editor.BLL.Log;
using Editor.BLL.Project_Extend;
using Editor.BLL.Project_Side;
using Editor.BLL.Statistics;
using Editor.Application.Common;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.UploadPanel;

namespace Editor.Application.Center
{
    public partial class CenterGuides : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the guide grid, filters, context menu, key bindings and
        /// edit panel are all declared in CenterGuides.xaml.
        /// </summary>
        public CenterGuides()
        {
            // Must run first so the named elements exist before anything touches them.
            InitializeComponent();
        }
    }
}
