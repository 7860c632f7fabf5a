using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Editor.Application.CustomControls.JwBusySign
{
    /// <summary>
    /// 表格加载中的遮罩：半透明底与“加载中”字样
    /// </summary>
    public class EditorBusySign : UserControl
    {
        private readonly TextBlock mText;

        /// <summary>
        /// 是否加载中（绑定时由视图模型显示或隐藏遮罩）
        /// </summary>
        public static readonly DependencyProperty IsLoaddingProperty = DependencyProperty.Register("IsLoadding", typeof(bool), typeof(EditorBusySign),
            new PropertyMetadata(false, (d, e) => ((EditorBusySign)d).ToShow((bool)e.NewValue)));

        public bool IsLoadding
        {
            get { return (bool)this.GetValue(IsLoaddingProperty); }
            set { this.SetValue(IsLoaddingProperty, value); }
        }

        /// <summary>
        /// 遮罩上的提示（空时为“加载中...”）
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message", typeof(string), typeof(EditorBusySign),
            new PropertyMetadata(null, (d, e) => ((EditorBusySign)d).mText.Text = string.IsNullOrEmpty((string)e.NewValue) ? "加载中..." : (string)e.NewValue));

        public string Message
        {
            get { return (string)this.GetValue(MessageProperty); }
            set { this.SetValue(MessageProperty, value); }
        }

        /// <summary>
        /// 任务已完成、遮罩显示结果
        /// </summary>
        public static readonly DependencyProperty IsSucDetailProperty = DependencyProperty.Register("IsSucDetail", typeof(bool), typeof(EditorBusySign));

        public bool IsSucDetail
        {
            get { return (bool)this.GetValue(IsSucDetailProperty); }
            set { this.SetValue(IsSucDetailProperty, value); }
        }

        public static readonly DependencyProperty CloseWindowCommandProperty = DependencyProperty.Register("CloseWindowCommand", typeof(ICommand), typeof(EditorBusySign));

        public ICommand CloseWindowCommand
        {
            get { return (ICommand)this.GetValue(CloseWindowCommandProperty); }
            set { this.SetValue(CloseWindowCommandProperty, value); }
        }

        public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register("CancelCommand", typeof(ICommand), typeof(EditorBusySign));

        public ICommand CancelCommand
        {
            get { return (ICommand)this.GetValue(CancelCommandProperty); }
            set { this.SetValue(CancelCommandProperty, value); }
        }

        public EditorBusySign()
        {
            this.Background = new SolidColorBrush(Color.FromArgb(0x40, 0xFF, 0xFF, 0xFF));
            this.mText = new TextBlock() { Text = "加载中...", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            this.Content = this.mText;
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
