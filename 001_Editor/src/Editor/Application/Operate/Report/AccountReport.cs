using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.BLL.Report;
using Editor.Domain.Common;
using Editor.Domain.EditorReport;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Operate.Report
{
    /// <summary>
    /// 账户页的报告：账户每日报告（报告库），可从平台重新下载最近七天
    /// </summary>
    public class AccountReport : UserControl
    {
        public Button Button_Download { get; } = new Button() { Content = "下载最近七天报告", HorizontalAlignment = HorizontalAlignment.Left, Padding = new Thickness(8, 2, 8, 2), Margin = new Thickness(0, 0, 0, 4) };

        public DataGrid Grid_Report { get; } = new DataGrid() { AutoGenerateColumns = false, IsReadOnly = true };

        public AccountReport()
        {
            foreach (string _Column in new[] { nameof(MAccountDailyRpt.ReportDate), nameof(MAccountDailyRpt.DeviceType), nameof(MAccountDailyRpt.Impression), nameof(MAccountDailyRpt.Click), nameof(MAccountDailyRpt.Cost), nameof(MAccountDailyRpt.Cpc), nameof(MAccountDailyRpt.Ctr) })
            {
                this.Grid_Report.Columns.Add(new DataGridTextColumn() { Header = _Column, Binding = new System.Windows.Data.Binding(_Column) });
            }
            DockPanel _Panel = new DockPanel();
            DockPanel.SetDock(this.Button_Download, Dock.Top);
            _Panel.Children.Add(this.Button_Download);
            _Panel.Children.Add(this.Grid_Report);
            this.Content = _Panel;
        }
    }

    /// <summary>
    /// 账户报告的处理：读报告库，重新载入时先经 BAccountReport 下载
    /// </summary>
    public class AccountReportHelper
    {
        private readonly AccountReport mControl;

        public AccountReportHelper(AccountReport aControl)
        {
            this.mControl = aControl;
            this.mControl.Button_Download.Click += (aSender, aArgs) =>
            {
                this.mControl.IsEnabled = false;
                System.Threading.Tasks.Task.Run(() =>
                {
                    this.LoadReportData(true);
                    InvokeHelper.Invoke(this.mControl, () => this.mControl.IsEnabled = true);
                });
            };
        }

        public void ToClear()
        {
            InvokeHelper.Invoke(this.mControl, () => this.mControl.Grid_Report.ItemsSource = null);
        }

        /// <summary>
        /// 显示打开的账户的每日报告；aReload 时先下载最近七天
        /// </summary>
        public void LoadReportData(bool aReload)
        {
            try
            {
                DBKey _Key = MainManager.CurrentKey;
                if (_Key == null)
                {
                    this.ToClear();
                    return;
                }
                if (aReload)
                {
                    new BAccountReport(new TaskCommand() { Key = _Key }).Download(DateTime.Today.AddDays(-7), DateTime.Today.AddDays(-1));
                }
                List<MAccountDailyRpt> _Rows = BAccountReport.GetDailyList(_Key);
                InvokeHelper.Invoke(this.mControl, () => this.mControl.Grid_Report.ItemsSource = _Rows);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }
}
