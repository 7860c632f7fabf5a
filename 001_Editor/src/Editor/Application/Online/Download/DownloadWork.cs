using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.BLL.Online.Download.DownloadData;
using Editor.BLL.Online.Download.DownloadQuality;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Pro.Common;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Online.Download
{
    /// <summary>
    /// 下载窗口：打开即在后台下载（<see cref="DownloadWorkRunner"/>），显示进度与每步消息，可取消
    /// </summary>
    public class DownloadWork : Window
    {
        private readonly ProgressBar mProgress = new ProgressBar() { Height = 16, Margin = new Thickness(0, 0, 0, 4) };

        private readonly ListBox mMessages = new ListBox() { Height = 240 };

        private readonly Button mClose = new Button() { Content = "取消", Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 4, 0, 0) };

        private readonly TaskCommand mTask;

        private readonly DownloadSelectInfo mSelectInfo;

        private bool mDone;

        public DownloadWork(DBKey aKey, DownloadSelectInfo aSelectInfo)
        {
            this.Title = "下载";
            this.Width = 480;
            this.SizeToContent = SizeToContent.Height;
            this.mSelectInfo = aSelectInfo;
            this.mTask = new TaskCommand() { Key = aKey };
            StackPanel _Panel = new StackPanel() { Margin = new Thickness(8) };
            _Panel.Children.Add(this.mProgress);
            _Panel.Children.Add(this.mMessages);
            _Panel.Children.Add(this.mClose);
            this.Content = _Panel;
            this.mTask.ReportValueEvent += (aTask, aCurrent, aMax, aData) => InvokeHelper.BeginInvoke(this, () =>
            {
                this.mProgress.Maximum = aMax;
                this.mProgress.Value = aCurrent;
            });
            this.mTask.ReportMessageEvent += (aTask, aMessage) => InvokeHelper.BeginInvoke(this, () => this.mMessages.Items.Add(DownloadWorkRunner.MessageText(aMessage)));
            this.mClose.Click += (a, e) =>
            {
                if (this.mDone)
                {
                    this.Close();
                }
                else
                {
                    this.mTask.IsCancel = true;
                }
            };
            this.Loaded += (a, e) => Task.Run(() =>
            {
                EDownloadResult _Result = DownloadWorkRunner.Run(this.mTask, this.mSelectInfo);
                InvokeHelper.BeginInvoke(this, () =>
                {
                    this.mDone = true;
                    this.mMessages.Items.Add(_Result == EDownloadResult.Success ? "下载完成" : "下载失败");
                    this.mClose.Content = "关闭";
                });
            });
        }
    }

    /// <summary>
    /// 下载窗口的非界面部分：运行账户下载（<see cref="DownloadData"/>，选质量度时 <see cref="DownloadQuality"/>），成功后重新打开该账户（树与各表格）
    /// </summary>
    public static class DownloadWorkRunner
    {
        public static EDownloadResult Run(TaskCommand aTask, DownloadSelectInfo aSelectInfo)
        {
            EDownloadResult _Result = EDownloadResult.Fail;
            try
            {
                _Result = aSelectInfo.Type == DownloadType.Quality ? new DownloadQuality(aTask, aSelectInfo).Download() : new DownloadData(aTask, aSelectInfo).Download();
                aTask.IsComplate = true;
                if (_Result == EDownloadResult.Success && MainManager.CurrentKey != null && MainManager.CurrentKey.Key == aTask.Key.Key)
                {
                    MainManager.OpenAccount(MyConvert.ToLong(aTask.Key.Key));
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
            return _Result;
        }

        /// <summary>
        /// 一条下载消息的文字
        /// </summary>
        public static string MessageText(object aMessage)
        {
            DownloadReportDetailItemModel _Item = aMessage as DownloadReportDetailItemModel;
            return _Item == null ? Convert.ToString(aMessage) : _Item.Title + " " + _Item.Content + " " + _Item.Desc;
        }
    }
}
