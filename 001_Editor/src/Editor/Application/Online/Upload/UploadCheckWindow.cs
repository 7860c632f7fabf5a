using Editor.Application.Logging;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Upload;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Editor.Application.Online.Upload
{
    /// <summary>
    /// 上传窗口：打开即对所选数据做上传检查（<see cref="UploadCheck"/>）；"上一步"与"取消"关闭窗口，关闭时取消检查
    /// </summary>
    public class UploadCheckWindow : Window
    {
        private readonly UploadCheck mCheck = new UploadCheck();

        private readonly StringReference mSameString = new StringReference();

        public UploadCheckWindow(DBKey aKey, UploadSelectResult aSelect)
        {
            this.Title = "上传";
            this.Width = 640;
            this.Height = 480;
            this.Content = this.mCheck;
            this.mCheck.mOwner = this;
            this.mCheck.UploadCheck_Previous = this.Close;
            this.mCheck.Button_Cancel.Click += (a, e) => this.Close();
            this.Closed += (a, e) => this.mCheck.CancelTask();
            this.Loaded += (a, e) => this.mCheck.StartTask(aKey, this.mSameString, aSelect);
        }

        /// <summary>
        /// 在界面线程打开上传窗口（模态，属 aOwner）
        /// </summary>
        public static void ShowCheck(DBKey aKey, UploadSelectResult aSelect, Window aOwner)
        {
            InvokeHelper.InvokeOnCheck(System.Windows.Application.Current, () =>
            {
                try
                {
                    UploadCheckWindow _Window = new UploadCheckWindow(aKey, aSelect);
                    _Window.Owner = aOwner ?? System.Windows.Application.Current.MainWindow;
                    _Window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    _Window.ShowDialog();
                }
                catch (Exception ex)
                {
                    EditorLogger.Logger.Print.Error(ex);
                }
            });
        }
    }

    /// <summary>
    /// 上传窗口的非界面部分：各页上传所交的选择
    /// </summary>
    public static class UploadCheckWork
    {
        /// <summary>
        /// 一页的行（该页的数据类型与行 UUID）连同账户（检查先确认账户在其数据库中），不含下级数据
        /// </summary>
        public static UploadSelectResult ToSelectResult(EDataType aDataType, List<long> aUuids)
        {
            return new UploadSelectResult() { DataType = aDataType, UuidList = aUuids ?? new List<long>(), HasAccount = true, UploadSubset = false };
        }
    }
}
