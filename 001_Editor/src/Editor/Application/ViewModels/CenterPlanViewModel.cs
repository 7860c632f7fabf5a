using Editor.Domain.CommEnum;
using System.Windows.Input;

namespace Editor.Application.ViewModels
{
    /// <summary>
    /// 计划页（CenterPlan.xaml）绑定的属性。页面的工作都在 CenterPlanHelper 中（它直接设置表格、计数、遮罩与全选框），
    /// 这里只给绑定一个来源：筛选面板收起，列设置按钮与底部的搜索栏显示，其余为默认值。
    /// </summary>
    public class CenterPlanViewModel
    {
        public bool IsFilterPanelVisible { get; set; }

        /// <summary>
        /// 列设置按钮在它不为空时显示
        /// </summary>
        public object PlanCampParam { get; set; } = EDataType.Plan;

        public bool? IsAllSelect { get; set; }

        public bool BusyGridIsLoadding { get; set; }

        public string BusyMessage { get; set; }

        public bool BusyGridIsSucDetail { get; set; }

        public ICommand CancelBusyCommand { get; set; }

        public ICommand CancelOperationCommand { get; set; }

        public bool EditPlanVisibility { get; set; } = true;

        public ICommand ToggleBindLogCommand { get; set; }

        public bool IsBindToggleEnable { get; set; } = true;

        public bool IsBindPlan { get; set; }

        /// <summary>
        /// 底部搜索框的文字（Editor._systemProperty.SearchContent）
        /// </summary>
        public CenterPlanEditorState Editor { get; } = new CenterPlanEditorState();
    }

    public class CenterPlanEditorState
    {
        public CenterPlanSearchState _systemProperty { get; } = new CenterPlanSearchState();
    }

    public class CenterPlanSearchState
    {
        public string SearchContent { get; set; }
    }
}
