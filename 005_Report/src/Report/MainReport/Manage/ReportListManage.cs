using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Report.Bll.BLLManager;
using Report.Bll.BReportClient;
using Report.MainReport.Model;
using Report.MainReport.Windows;
using Report.Model.Common;
using Report.Model.CommonEnum;
using Report.Model.Config;
using Report.Model.Log;
using Report.Model.MReportClient;
using Report.Model.SQL.Model;

namespace Report.MainReport.Manage
{
    /// <summary>
    /// 报告管理：账户的报告文件列表，创建报告（CreateReportWindow），打开已生成的文件
    /// </summary>
    public class ReportListManage : UserControl
    {
        /// <summary>
        /// 报告权限（宿主给出）
        /// </summary>
        public static Func<PermissionConfig> GetPermission = null;

        /// <summary>
        /// 还没有报告时显示的推广区
        /// </summary>
        public Grid Grid_ImageADS = new Grid();

        private readonly DataGrid mFiles = new DataGrid() { AutoGenerateColumns = false, IsReadOnly = true, CanUserAddRows = false };
        private readonly ComboBox mFileType = new ComboBox() { ItemsSource = Enum.GetValues(typeof(FileExtension)), SelectedIndex = 0, Width = 80 };

        public ReportListManage()
        {
            Button _Create = new Button() { Content = "创建报告", Padding = new Thickness(10, 2, 10, 2), Margin = new Thickness(8, 0, 0, 0) };
            Button _Open = new Button() { Content = "打开报告", Padding = new Thickness(10, 2, 10, 2), Margin = new Thickness(8, 0, 0, 0) };
            _Create.Click += (s, e) => this.CreateReport();
            _Open.Click += (s, e) => this.OpenReport();
            foreach (var _Column in new[] { new { Header = "账户", Path = "AccountName" }, new { Header = "报告", Path = "FileName" }, new { Header = "开始", Path = "ReportStartDate" }, new { Header = "结束", Path = "ReportEndDate" }, new { Header = "状态", Path = "FileStatus" }, new { Header = "创建时间", Path = "FileCreateTime" } })
            {
                mFiles.Columns.Add(new DataGridTextColumn() { Header = _Column.Header, Binding = new System.Windows.Data.Binding(_Column.Path) });
            }
            StackPanel _Bar = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(10) };
            _Bar.Children.Add(new TextBlock() { Text = "文件类型：", VerticalAlignment = VerticalAlignment.Center });
            _Bar.Children.Add(mFileType);
            _Bar.Children.Add(_Create);
            _Bar.Children.Add(_Open);
            DockPanel _Panel = new DockPanel();
            DockPanel.SetDock(_Bar, Dock.Top);
            _Panel.Children.Add(_Bar);
            _Panel.Children.Add(new Grid() { Children = { mFiles, Grid_ImageADS } });
            this.Content = _Panel;
            this.Loaded += (s, e) => this.LoadFiles();
        }

        /// <summary>
        /// 列出宿主全部账户的报告文件（新的在前）
        /// </summary>
        public void LoadFiles()
        {
            try
            {
                List<MReportFile> _Files = new List<MReportFile>();
                foreach (var _Account in AccountManager.D_GetAccountList == null ? new List<Privonex.MainSDK.Models.ResGetAccList>() : AccountManager.D_GetAccountList())
                {
                    _Files.AddRange(BReportFile.GetList(new DBKey() { DBType = Report.Model.CommEnum.EDBType.ReportClientDB, Key = _Account.AccID.ToString() }, new List<SqlWhere>(), null, null) ?? new List<MReportFile>());
                }
                mFiles.ItemsSource = _Files.OrderByDescending(f => f.FileCreateTime).ToList();
                Grid_ImageADS.Visibility = _Files.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                MyLog.Log.Print.Error(ex);
            }
        }

        private void CreateReport()
        {
            var _Accounts = AccountManager.D_GetAccountList == null ? null : AccountManager.D_GetAccountList();
            if (_Accounts == null || _Accounts.Count == 0)
            {
                return;
            }
            MoudleAccountViewModel _First = new MoudleAccountViewModel() { VAccountID = _Accounts[0].AccID, VAccountName = _Accounts[0].AccName };
            CreateReportWindow _Window = new CreateReportWindow(_First, (FileExtension)mFileType.SelectedItem, GetPermission == null ? null : GetPermission());
            _Window.aMainControl = this;
            _Window.Owner = Window.GetWindow(this);
            _Window.ReportFinished += (aTask, aResult) => Dispatcher.BeginInvoke(new Action(this.LoadFiles));
            _Window.AddFileEvent += aFile => Dispatcher.BeginInvoke(new Action(this.LoadFiles));
            _Window.ShowDialog();
        }

        private void OpenReport()
        {
            MReportFile _File = mFiles.SelectedItem as MReportFile;
            if (_File != null && System.IO.File.Exists(_File.FilePath))
            {
                Process.Start(new ProcessStartInfo(_File.FilePath) { UseShellExecute = true });
            }
        }
    }
}
