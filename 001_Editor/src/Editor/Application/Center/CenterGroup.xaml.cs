using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Editor.Application.Commands;
using Editor.Application.Operate.ActionPanel;
using Editor.Domain.CustomControlModel.CustomDataGrid;
using Editor.Domain.Business.CenterModel;
using System.Windows.Controls.Primitives;
using Editor.Domain.CustomControlModel.CustomDataGrid.Layout;
using Editor.Domain.ControlModel;
using Pro.ExControls.UserControls.Filter;
using Pro.ExControls.Enums;
using Pro.ExControls.EventArgs;
using Editor.Domain.Business.LabelModel;
using Editor.Application.Operate.EditPanel;
using Editor.BLL;
using log4net;
using Editor.Application.CustomControls.CustomDataGrid.Models;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterGroup
    /// </summary>
    public partial class CenterGroup : UserControl
    {
        /// <summary>
        /// Layout only; the search, filter and column controls, the context-menu commands and the
        /// key bindings are named in markup and get no handlers in this constructor.
        /// </summary>
        public CenterGroup()
        {
            InitializeComponent();
        }
    }
}
