using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Editor.Application.Controls.DataGridExt
{
    /// <summary>
    /// 表格中可输入的单元格（计划的开始、截止时间）：Text 双向绑定到行的字段
    /// </summary>
    public class InputTextCell : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(InputTextCell),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        [TypeConverter(typeof(LengthConverter))]
        public double PropWidth
        {
            get { return this.Width; }
            set { this.Width = value; }
        }

        /// <summary>
        /// 小数位数（0 即整数）
        /// </summary>
        public int DecimalDigits { get; set; }

        /// <summary>
        /// 最大值（0 即不限）
        /// </summary>
        public double MaxNumber { get; set; }

        public InputTextCell()
        {
            TextBox _Box = new TextBox() { BorderThickness = new Thickness(0), VerticalContentAlignment = VerticalAlignment.Center };
            _Box.SetBinding(TextBox.TextProperty, new Binding("Text") { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            this.Content = _Box;
        }
    }

    /// <summary>
    /// 计划行的详细行（表格的 RowDetailsTemplate）；表格不打开详细行，它不显示内容
    /// </summary>
    public class AccountStatisfy : UserControl
    {
    }
}
