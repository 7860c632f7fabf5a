using System;
using System.Windows;
using System.Windows.Controls;
using Pro.EditorQH360Enterprise.Controls.Account.Model;

namespace Pro.EditorQH360Enterprise.Controls.Account.Report
{
    /// <summary>
    /// 选择报告的扫描期与对比期：确定后 ReturnResult 为 true，ReturnData 为两个期间（对比期可不选）；
    /// 窗口只有一个，再次打开时保留上次的选择
    /// </summary>
    public class SelectReportDate : Window
    {
        private static SelectReportDate mInstance;

        public bool ReturnResult { get; private set; }

        public ReportDateRangeModel ReturnData { get; private set; }

        private readonly DatePicker mStart = new DatePicker() { SelectedDate = DateTime.Today.AddDays(-7) };
        private readonly DatePicker mEnd = new DatePicker() { SelectedDate = DateTime.Today.AddDays(-1) };
        private readonly CheckBox mCompared = new CheckBox() { Content = "对比期", Margin = new Thickness(0, 8, 0, 0) };
        private readonly DatePicker mComparedStart = new DatePicker() { SelectedDate = DateTime.Today.AddDays(-14) };
        private readonly DatePicker mComparedEnd = new DatePicker() { SelectedDate = DateTime.Today.AddDays(-8) };
        private readonly TextBlock mMessage = new TextBlock() { Foreground = System.Windows.Media.Brushes.Red };

        public static SelectReportDate GetInstance()
        {
            if (mInstance == null)
                mInstance = new SelectReportDate();
            return mInstance;
        }

        private SelectReportDate()
        {
            Title = "选择报告日期";
            Width = 320;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            Button _OK = new Button() { Content = "确定", IsDefault = true, Padding = new Thickness(16, 4, 16, 4), HorizontalAlignment = HorizontalAlignment.Right };
            _OK.Click += Button_OK_Click;
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(16) };
            _Panel.Children.Add(new TextBlock() { Text = "扫描期" });
            _Panel.Children.Add(mStart);
            _Panel.Children.Add(mEnd);
            _Panel.Children.Add(mCompared);
            _Panel.Children.Add(mComparedStart);
            _Panel.Children.Add(mComparedEnd);
            _Panel.Children.Add(mMessage);
            _Panel.Children.Add(_OK);
            Content = _Panel;
            Closing += (s, e) => { e.Cancel = true; Hide(); };
        }

        /// <summary>
        /// 显示为对话框（属主为主窗口）
        /// </summary>
        public void ToShowDialog()
        {
            ReturnResult = false;
            mMessage.Text = "";
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow != this && Application.Current.MainWindow.IsVisible)
            {
                Owner = Application.Current.MainWindow;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            ShowDialog();
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            DateRange _Select = ToRange(mStart, mEnd);
            DateRange _Compared = mCompared.IsChecked == true ? ToRange(mComparedStart, mComparedEnd) : null;
            if (_Select == null || (mCompared.IsChecked == true && _Compared == null))
            {
                mMessage.Text = "请选择开始和结束日期（开始不晚于结束）";
                return;
            }
            ReturnData = new ReportDateRangeModel() { SelectRange = _Select, ComparedRange = _Compared };
            ReturnResult = true;
            Hide();
        }

        private static DateRange ToRange(DatePicker aStart, DatePicker aEnd)
        {
            if (!aStart.SelectedDate.HasValue || !aEnd.SelectedDate.HasValue || aStart.SelectedDate.Value > aEnd.SelectedDate.Value)
                return null;
            return new DateRange() { StartDte = aStart.SelectedDate.Value.Date, EndDte = aEnd.SelectedDate.Value.Date };
        }
    }
}
