using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 计划、组页的编辑栏：名称、数值（计划的预算、组的出价）与暂停，改到选中的各行
    /// </summary>
    public class ObjectEdit : UserControl
    {
        public TextBox TextBox_Name { get; } = new TextBox() { Width = 320 };

        public Button Button_Name { get; } = new Button() { Margin = new Thickness(4, 0, 0, 0) };

        public TextBox TextBox_Number { get; } = new TextBox() { Width = 120 };

        public Button Button_Number { get; } = new Button() { Margin = new Thickness(4, 0, 0, 0) };

        public CheckBox CheckBox_Pause { get; } = new CheckBox() { VerticalAlignment = VerticalAlignment.Center };

        public ObjectEdit(string aNameText, string aNumberText, string aPauseText)
        {
            this.Button_Name.Content = "修改" + aNameText;
            this.Button_Number.Content = "修改" + aNumberText;
            this.CheckBox_Pause.Content = aPauseText;
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(0, 4, 0, 4) };
            _Panel.Children.Add(Row(aNameText, this.TextBox_Name, this.Button_Name));
            _Panel.Children.Add(Row(aNumberText, this.TextBox_Number, this.Button_Number));
            _Panel.Children.Add(this.CheckBox_Pause);
            this.Content = _Panel;
        }

        private static StackPanel Row(string aText, UIElement aInput, UIElement aButton)
        {
            StackPanel _Row = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            _Row.Children.Add(new TextBlock() { Text = aText, Width = 80, VerticalAlignment = VerticalAlignment.Center });
            _Row.Children.Add(aInput);
            _Row.Children.Add(aButton);
            return _Row;
        }
    }

    /// <summary>
    /// 编辑栏的处理：显示第一个选中行，修改在后台交给 <see cref="ObjectEditWork"/>，完成后各页重新显示
    /// </summary>
    public class ObjectEditHelper
    {
        private readonly ObjectEdit mControl;

        private readonly ObjectEditWork mWork;

        private DBKey mKey;

        /// <summary>
        /// 选中行（编辑的对象）
        /// </summary>
        public Func<List<long>> GetSelectedUuid { get; set; }

        /// <summary>
        /// 显示行时不把暂停框的变化当作修改
        /// </summary>
        private bool mLoading;

        public ObjectEditHelper(ObjectEdit aControl, ObjectEditWork aWork)
        {
            this.mControl = aControl;
            this.mWork = aWork;
            this.mControl.Button_Name.Click += (a, e) =>
            {
                string _Text = this.mControl.TextBox_Name.Text;
                this.Submit((aComm, aSelected) => this.mWork.EditName(aComm, aSelected, _Text));
            };
            this.mControl.Button_Number.Click += (a, e) =>
            {
                string _Text = this.mControl.TextBox_Number.Text;
                this.Submit((aComm, aSelected) => this.mWork.EditNumber(aComm, aSelected, _Text));
            };
            RoutedEventHandler _Pause = (a, e) =>
            {
                if (!this.mLoading)
                {
                    EPause _Value = this.mControl.CheckBox_Pause.IsChecked == true ? EPause.pause : EPause.enable;
                    this.Submit((aComm, aSelected) => this.mWork.EditPause(aComm, aSelected, _Value));
                }
            };
            this.mControl.CheckBox_Pause.Checked += _Pause;
            this.mControl.CheckBox_Pause.Unchecked += _Pause;
        }

        /// <summary>
        /// 显示账户中第一个选中行；没有账户或选中行时清空
        /// </summary>
        public void ToLoadData(DBKey aKey)
        {
            this.mKey = aKey;
            List<long> _Selected = aKey == null || this.GetSelectedUuid == null ? null : this.GetSelectedUuid();
            ObjectEditValues _Values = _Selected == null || _Selected.Count == 0 ? null : this.mWork.Load(aKey, _Selected[0]);
            InvokeHelper.Invoke(this.mControl, () =>
            {
                this.mLoading = true;
                this.mControl.IsEnabled = _Values != null;
                this.mControl.TextBox_Name.Text = _Values == null ? string.Empty : _Values.Name;
                this.mControl.TextBox_Number.Text = _Values == null ? string.Empty : _Values.Number.ToString(CultureInfo.InvariantCulture);
                this.mControl.CheckBox_Pause.IsChecked = _Values != null && _Values.Pause == EPause.pause;
                this.mLoading = false;
            });
        }

        private void Submit(Func<TaskCommand, List<long>, bool> aEdit)
        {
            DBKey _Key = this.mKey;
            List<long> _Selected = this.GetSelectedUuid == null ? null : this.GetSelectedUuid();
            if (_Key == null || _Selected == null || _Selected.Count == 0)
            {
                return;
            }
            ActionPanel.ObjectActionHelper.RunAndRedisplay(this.mControl, _Key, _Selected, aEdit);
        }
    }

    /// <summary>
    /// 编辑栏显示的一行
    /// </summary>
    public class ObjectEditValues
    {
        public string Name { get; set; }

        public double Number { get; set; }

        public EPause Pause { get; set; }
    }

    /// <summary>
    /// 编辑栏的非界面部分：读一行，把名称、数值、暂停改到选中的各行（各交给对象的 B 类）
    /// </summary>
    public abstract class ObjectEditWork
    {
        public abstract ObjectEditValues Load(DBKey aKey, long aUUID);

        public abstract bool EditName(TaskCommand aComm, List<long> aSelected, string aName);

        /// <summary>
        /// 数值不是数字时不改
        /// </summary>
        public bool EditNumber(TaskCommand aComm, List<long> aSelected, string aText)
        {
            double _Value;
            return double.TryParse(aText, NumberStyles.Float, CultureInfo.InvariantCulture, out _Value) && this.EditNumber(aComm, aSelected, _Value);
        }

        protected abstract bool EditNumber(TaskCommand aComm, List<long> aSelected, double aValue);

        public abstract bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause);
    }
}
