using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Editor.Application.CustomControls.JwBusySign
{
    /// <summary>
    /// 表格加载中的遮罩：半透明底与“加载中”字样
    /// </summary>
    public class EditorBusySign : UserControl
    {
        public EditorBusySign()
        {
            this.Background = new SolidColorBrush(Color.FromArgb(0x40, 0xFF, 0xFF, 0xFF));
            this.Content = new TextBlock() { Text = "加载中...", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            this.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示或隐藏遮罩（可在任意线程调用）
        /// </summary>
        public void ToShow(bool aIsBusy)
        {
            Editor.Domain.Common.InvokeHelper.BeginInvoke(this, () =>
            {
                this.Visibility = aIsBusy ? Visibility.Visible : Visibility.Collapsed;
            });
        }
    }
}
