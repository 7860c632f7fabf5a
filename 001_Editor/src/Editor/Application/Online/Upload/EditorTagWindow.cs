using Editor.Application.Logging;
using Editor.Domain.Common;
using Editor.Domain.Config;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Online.Upload
{
    /// <summary>
    /// 操作记录标记的编辑窗口：添加、删除标记，确定后写入上传检查读取的标记文件（<see cref="EditorTagWork.Save"/>）
    /// </summary>
    public class EditorTagWindow : Window
    {
        private readonly ObservableCollection<string> mTags;

        private readonly ListBox mList = new ListBox() { Height = 200, Margin = new Thickness(0, 0, 0, 4) };

        private readonly TextBox mText = new TextBox() { Width = 220, Margin = new Thickness(0, 0, 4, 0) };

        public EditorTagWindow(ObservableCollection<string> aTags)
        {
            this.mTags = new ObservableCollection<string>(aTags ?? new ObservableCollection<string>());
            this.Title = "编辑标记";
            this.Width = 360;
            this.SizeToContent = SizeToContent.Height;
            this.mList.ItemsSource = this.mTags;
            Button _Add = new Button() { Content = "添加", Padding = new Thickness(12, 2, 12, 2) };
            Button _Delete = new Button() { Content = "删除", Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 4) };
            Button _Ok = new Button() { Content = "确定", Padding = new Thickness(12, 2, 12, 2), Margin = new Thickness(0, 0, 4, 0), IsDefault = true };
            Button _Cancel = new Button() { Content = "取消", Padding = new Thickness(12, 2, 12, 2), IsCancel = true };
            StackPanel _Input = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
            _Input.Children.Add(this.mText);
            _Input.Children.Add(_Add);
            StackPanel _Buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            _Buttons.Children.Add(_Ok);
            _Buttons.Children.Add(_Cancel);
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(8) };
            foreach (UIElement _Item in new UIElement[] { _Input, this.mList, _Delete, _Buttons })
            {
                _Panel.Children.Add(_Item);
            }
            this.Content = _Panel;
            _Add.Click += (a, e) =>
            {
                string _Tag = this.mText.Text.Trim();
                if (_Tag != string.Empty && !this.mTags.Contains(_Tag))
                {
                    this.mTags.Add(_Tag);
                }
                this.mText.Text = string.Empty;
            };
            _Delete.Click += (a, e) => this.mTags.Remove(this.mList.SelectedItem as string);
            _Ok.Click += this.Ok_Click;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                EditorTagWork.Save(this.mTags);
                this.Close();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }

    /// <summary>
    /// 标记窗口的非界面部分：标记写成 JSON 列表，存于上传检查读取的 EditorLogDataPath\UploadCheck.txt
    /// </summary>
    public static class EditorTagWork
    {
        public static void Save(IEnumerable<string> aTags)
        {
            string _Path = Path.Combine(EditorConfig.EditorLogDataPath, "UploadCheck.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(_Path));
            File.WriteAllText(_Path, JsonHelper.SerializeObject(new List<string>(aTags)));
        }
    }
}
