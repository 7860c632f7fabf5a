using Editor.Application.Logging;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Editor.Application.Online.Upload
{
    /// <summary>
    /// 上传检查的错误信息窗口：出错数据的类型、名称、错误码与说明；可导出为 CSV（<see cref="UploadCheckErrorWork.WriteCsv"/>）
    /// </summary>
    public class UploadCheckErrorWindow : Window
    {
        private readonly DBKey mKey;

        private readonly List<UploadCheckErrorItem> mErrors;

        public UploadCheckErrorWindow(DBKey aKey, string aTitle, List<UploadCheckErrorItem> aErrors)
        {
            this.mKey = aKey;
            this.mErrors = aErrors ?? new List<UploadCheckErrorItem>();
            this.Title = aTitle;
            this.Width = 640;
            this.Height = 420;
            DataGrid _Grid = new DataGrid() { AutoGenerateColumns = false, IsReadOnly = true, CanUserAddRows = false, ItemsSource = this.mErrors };
            _Grid.Columns.Add(new DataGridTextColumn() { Header = "数据类型", Binding = new Binding(nameof(UploadCheckErrorItem.DataType)) });
            _Grid.Columns.Add(new DataGridTextColumn() { Header = "名称", Binding = new Binding(nameof(UploadCheckErrorItem.Name)) });
            _Grid.Columns.Add(new DataGridTextColumn() { Header = "错误码", Binding = new Binding(nameof(UploadCheckErrorItem.Code)) });
            _Grid.Columns.Add(new DataGridTextColumn() { Header = "错误说明", Binding = new Binding(nameof(UploadCheckErrorItem.Desc)), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
            Button _Export = new Button() { Content = "导出", Padding = new Thickness(12, 2, 12, 2), Margin = new Thickness(0, 0, 4, 0) };
            Button _Close = new Button() { Content = "关闭", Padding = new Thickness(12, 2, 12, 2), IsCancel = true };
            StackPanel _Buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 4, 0, 0) };
            _Buttons.Children.Add(_Export);
            _Buttons.Children.Add(_Close);
            DockPanel.SetDock(_Buttons, Dock.Bottom);
            DockPanel _Panel = new DockPanel() { Margin = new Thickness(8) };
            _Panel.Children.Add(_Buttons);
            _Panel.Children.Add(_Grid);
            this.Content = _Panel;
            _Export.Click += this.Export_Click;
            _Close.Click += (a, e) => this.Close();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveFileDialog _Dialog = new SaveFileDialog() { Filter = "CSV|*.csv", FileName = (this.mKey == null ? "" : this.mKey.Key + "_") + this.Title + ".csv" };
                if (_Dialog.ShowDialog(this) == true)
                {
                    UploadCheckErrorWork.WriteCsv(_Dialog.FileName, this.mErrors);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }

    /// <summary>
    /// 错误信息窗口的非界面部分：把出错项写成 CSV（列为 UploadCheckErrorItem 的属性）
    /// </summary>
    public static class UploadCheckErrorWork
    {
        public static void WriteCsv(string aPath, List<UploadCheckErrorItem> aErrors)
        {
            using (System.IO.StreamWriter _Writer = new System.IO.StreamWriter(aPath, false, new System.Text.UTF8Encoding(true)))
            using (CsvHelper.CsvWriter _Csv = new CsvHelper.CsvWriter(_Writer))
            {
                _Csv.WriteRecords(aErrors);
            }
        }
    }
}
