using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 计划、组、关键词页的编辑栏：名称、数值（计划的预算、组与关键词的出价）与暂停，改到选中的各行；组下对象的编辑栏只有一段文字与暂停
    /// </summary>
    public class ObjectEdit : UserControl
    {
        public TextBox TextBox_Name { get; } = new TextBox() { Width = 320 };

        public Button Button_Name { get; } = new Button() { Margin = new Thickness(4, 0, 0, 0) };

        public TextBox TextBox_Number { get; } = new TextBox() { Width = 120 };

        public Button Button_Number { get; } = new Button() { Margin = new Thickness(4, 0, 0, 0) };

        public CheckBox CheckBox_Pause { get; } = new CheckBox() { VerticalAlignment = VerticalAlignment.Center };

        /// <param name="aNumberText">没有数值一行的对象（创意、子链、电话、橱窗、长子链：一段文字与暂停）为 null</param>
        public ObjectEdit(string aNameText, string aNumberText, string aPauseText)
        {
            this.Button_Name.Content = "修改" + aNameText;
            this.Button_Number.Content = "修改" + aNumberText;
            this.CheckBox_Pause.Content = aPauseText;
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(0, 4, 0, 4) };
            _Panel.Children.Add(Row(aNameText, this.TextBox_Name, this.Button_Name));
            if (aNumberText != null)
            {
                _Panel.Children.Add(Row(aNumberText, this.TextBox_Number, this.Button_Number));
            }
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
    public class ObjectEditHelper : EditPanelHelper<ObjectEditValues>
    {
        private readonly ObjectEdit mControl;

        private readonly ObjectEditWork mWork;

        public ObjectEditHelper(ObjectEdit aControl, ObjectEditWork aWork)
            : base(aControl, aControl.CheckBox_Pause, aWork.EditPause)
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
        }

        protected override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            return this.mWork.Load(aKey, aUUID);
        }

        protected override void Show(ObjectEditValues aValues)
        {
            this.mControl.TextBox_Name.Text = aValues == null ? string.Empty : aValues.Name;
            this.mControl.TextBox_Number.Text = aValues == null ? string.Empty : aValues.Number.ToString(CultureInfo.InvariantCulture);
            this.mControl.CheckBox_Pause.IsChecked = aValues != null && aValues.Pause == EPause.pause;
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
