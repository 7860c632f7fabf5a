using Editor.Application.CustomControls.CommonControls;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.CustomControls.JwComboBox;
using Editor.Application.CustomControls.JwInputDialog;
using Editor.Application.CustomControls.JwMessageBox;
using Editor.Application.CustomControls.JwMultiSelect;
using Editor.Application.CustomControls.JwPassWordBox;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.AddPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Operate.FilterPanel;
using Editor.Application.Operate.FindPanel;
using Editor.Application.Operate.HistoryPanel;
using Editor.Application.Operate.ImportRule;
using Editor.Application.Operate.OtherPanel;
using Editor.Application.Operate.ReplacePanel;
using Editor.BLL.ColumnConfigBLL;
using Editor.Domain;
using Editor.Domain.CommonClass;
using Editor.Domain.Constants;
using Editor.Domain.DefinedClass.EditorPublic;
using Editor.Domain.DefinedClass.ImportRule;
using Editor.Domain.DefinedClass.ModelClass;
using Editor.Domain.DefinedClass.OtherPanel;
using Editor.Domain.DefinedClass.OtherPanel.Rectangles;
using Editor.Domain.DefinedClass.WindowClass;
using Editor.Domain.Enums;
using Editor.Domain.Events;
using Editor.Domain.ICommand;
using Editor.Domain.UIEntity.EditorEntity;
using Editor.Domain.UIEntity.EditorImage;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Editor.Application.CustomControls.CommonControls.AdContentEdit;
using Pro.ExControls.UserControls.Filter;
using Editor.Domain.UIEntity;
using Editor.Domain.DefinedClass.EditorQH.eAd;
using Editor.Domain.UIEntity.EditorQHEntity;
using Editor.Domain.DefinedClass.AD;
using Editor.BLL.CommonClassBLL;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterWindows.xaml 的交互逻辑
    /// </summary>
    public partial class CenterWindows : UserControl
    {
        /// <summary>
        /// Code-behind for the grid panel laid out in CenterWindows.xaml: toolbar, search row,
        /// record grid with scrollbar and busy sign, edit panel, and log/search row.
        /// </summary>
        public CenterWindows()
        {
            // Must run before any named element is touched; fields such as CenterWindowsGrid,
            // Edit_Windows and RowDefinition_Edit stay null until this call builds the tree.
            InitializeComponent();
        }
    }
}
