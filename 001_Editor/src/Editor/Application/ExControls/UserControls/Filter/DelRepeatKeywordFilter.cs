using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Pro.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.ExControls.UserControls.Filter
{
    /// <summary>
    /// 删除重复关键词的弹出框：选一种保留规则（EDelRepeatKeywordType），删除或关闭
    /// </summary>
    public class DelRepeatKeywordFilter : UserControl
    {
        public ListBox ListBox_Type { get; } = new ListBox() { MinWidth = 180, MaxHeight = 320 };

        public Button Button_Delete { get; } = new Button() { Content = "删除", Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 4, 0) };

        public Button Button_Close { get; } = new Button() { Content = "关闭", Padding = new Thickness(8, 2, 8, 2) };

        public DelRepeatKeywordFilter()
        {
            StackPanel _Buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 4, 0, 0) };
            _Buttons.Children.Add(this.Button_Delete);
            _Buttons.Children.Add(this.Button_Close);
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(4) };
            _Panel.Children.Add(this.ListBox_Type);
            _Panel.Children.Add(_Buttons);
            this.Content = _Panel;
        }
    }

    /// <summary>
    /// 删除重复关键词弹出框的处理：列出规则（报表规则只在显示报表时），删除交给 DelFilter，关闭交给 CloseFilter
    /// </summary>
    public class DelReportKeywordFilterHelper
    {
        private readonly DelRepeatKeywordFilter mControl;

        /// <summary>
        /// 关闭弹出框
        /// </summary>
        public event Action CloseFilter;

        /// <summary>
        /// 按所选规则删除重复关键词
        /// </summary>
        public event Action<EDelRepeatKeywordType> DelFilter;

        public DelReportKeywordFilterHelper(DelRepeatKeywordFilter aControl)
        {
            this.mControl = aControl;
            this.ShowRpt(false);
            this.mControl.Button_Close.Click += (a, e) => this.CloseFilter?.Invoke();
            this.mControl.Button_Delete.Click += (a, e) =>
            {
                ListBoxItem _Item = this.mControl.ListBox_Type.SelectedItem as ListBoxItem;
                if (_Item != null)
                {
                    this.CloseFilter?.Invoke();
                    this.DelFilter?.Invoke((EDelRepeatKeywordType)_Item.Tag);
                }
            };
        }

        /// <summary>
        /// 列出规则；报表规则（Rpt 开头，按展现、点击、消耗……）只在 aShow 时列出
        /// </summary>
        public void ShowRpt(bool aShow)
        {
            InvokeHelper.Invoke(this.mControl, () =>
            {
                this.mControl.ListBox_Type.Items.Clear();
                foreach (EDelRepeatKeywordType _Type in Enum.GetValues(typeof(EDelRepeatKeywordType)).Cast<EDelRepeatKeywordType>()
                    .Where(t => aShow || !t.ToString().StartsWith("Rpt", StringComparison.Ordinal)))
                {
                    this.mControl.ListBox_Type.Items.Add(new ListBoxItem() { Content = _Type.GetAttachBinderData(), Tag = _Type });
                }
            });
        }
    }
}
