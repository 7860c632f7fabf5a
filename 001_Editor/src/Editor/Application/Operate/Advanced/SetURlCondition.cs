using Editor.Domain.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.Advanced
{
    /// <summary>
    /// 追踪条件行：参数名、参数类型、自定义值、删除
    /// </summary>
    public class SetURlCondition : UserControl
    {
        public TextBox Text_ParameterName = new TextBox() { Width = 120, Margin = new Thickness(0, 0, 6, 0) };
        public ComboBox ComboBox_Describe = new ComboBox() { Width = 120, Margin = new Thickness(0, 0, 6, 0), DisplayMemberPath = "Text", SelectedValuePath = "Value" };
        public TextBox Text_Custom = new TextBox() { Width = 160, Visibility = Visibility.Hidden };

        /// <summary>
        /// 删除本行（参数为本行）
        /// </summary>
        public Action<object> ReCondition;

        /// <summary>
        /// 参数名或值改变
        /// </summary>
        public Action Text_PN_Changed;

        /// <summary>
        /// 参数类型改变（参数为本行）
        /// </summary>
        public Action<object> ComboBox_Describe_Changed;

        public SetURlCondition()
        {
            Button _delete = new Button() { Content = "×", Width = 24, Margin = new Thickness(6, 0, 0, 0) };
            DockPanel.SetDock(_delete, Dock.Right);
            DockPanel _panel = new DockPanel() { Margin = new Thickness(0, 2, 0, 2), LastChildFill = false };
            _panel.Children.Add(_delete);
            _panel.Children.Add(Text_ParameterName);
            _panel.Children.Add(ComboBox_Describe);
            _panel.Children.Add(Text_Custom);
            this.Content = _panel;

            _delete.Click += (s, e) => ReCondition?.Invoke(this);
            Text_ParameterName.TextChanged += (s, e) => Text_PN_Changed?.Invoke();
            Text_Custom.TextChanged += (s, e) => Text_PN_Changed?.Invoke();
            ComboBox_Describe.SelectionChanged += (s, e) =>
            {
                ComboBox_Describe_Changed?.Invoke(this);
                Text_PN_Changed?.Invoke();
            };
        }

        /// <summary>
        /// 参数类型的选项
        /// </summary>
        public void ConditionSource(ObservableCollection<CommonControlItem> aSource)
        {
            ComboBox_Describe.ItemsSource = aSource;
        }

        /// <summary>
        /// 按已存的条件填写本行
        /// </summary>
        public void SetConditionValue(MConditionItem aItem)
        {
            Text_ParameterName.Text = aItem.ParameterName;
            if (aItem.ParameterType != null && ComboBox_Describe.ItemsSource != null)
            {
                ComboBox_Describe.SelectedItem = ComboBox_Describe.ItemsSource.OfType<CommonControlItem>()
                    .FirstOrDefault(c => c.Value is MConditionType && ((MConditionType)c.Value).SpellType == aItem.ParameterType.SpellType && ((MConditionType)c.Value).ColumnName == aItem.ParameterType.ColumnName);
            }
            Text_Custom.Text = aItem.ParameterValue;
        }
    }
}
