using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.BLL.EditorDB;
using Editor.BLL.EditorLog;
using Editor.BLL.Factory;
using Editor.BLL.Online.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Upload;
using Editor.Domain.EditorDB;
using Editor.Domain.EditorLog;
using Pro.Launcher;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace Editor.Application.Online.Upload
{
    /// <summary>
    /// 上传窗口：打开即对所选数据做上传检查（<see cref="UploadCheck"/>），"上传"在后台把检查结果交 <see cref="UploadCheckWork.Upload"/>（标题显示进度）；
    /// "上一步"与"取消"关闭窗口，关闭时取消检查与上传
    /// </summary>
    public class UploadCheckWindow : Window
    {
        private readonly UploadCheck mCheck = new UploadCheck();

        private readonly StringReference mSameString = new StringReference();

        private readonly TaskCommand mUploadTask = new TaskCommand();

        public UploadCheckWindow(DBKey aKey, UploadSelectResult aSelect)
        {
            this.mUploadTask.Key = aKey;
            this.Title = "上传";
            this.Width = 640;
            this.Height = 480;
            this.Content = this.mCheck;
            this.mCheck.mOwner = this;
            this.mCheck.UploadCheck_Previous = this.Close;
            this.mCheck.Button_Cancel.Click += (a, e) => this.Close();
            this.mCheck.UploadCheck_Upload = this.Upload;
            this.mUploadTask.ReportValueEvent += (aTask, aCurrent, aMax, aData) => InvokeHelper.BeginInvoke(this, () => this.Title = "上传 " + aCurrent + "/" + aMax);
            this.Closed += (a, e) =>
            {
                this.mCheck.CancelTask();
                this.mUploadTask.Cancel();
            };
            this.Loaded += (a, e) => this.mCheck.StartTask(aKey, this.mSameString, aSelect);
        }

        private void Upload(UploadCheckResult aResult, List<string> aTags, string aRemarks)
        {
            this.mCheck.Button_Upload.IsEnabled = false;
            this.mCheck.Button_Previous.IsEnabled = false;
            Task.Run(() =>
            {
                bool _Result = UploadCheckWork.Upload(this.mUploadTask, aResult, this.mSameString, aTags, aRemarks);
                InvokeHelper.BeginInvoke(this, () =>
                {
                    if (!this.mUploadTask.IsCancel)
                    {
                        MessageBox.Show(this, _Result ? "上传完成" : "上传失败");
                        this.Close();
                    }
                });
            });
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

        /// <summary>
        /// 上传检查结果（UploadWorkHelper，改动写入操作记录的 CSV）；开启"记录操作日志"时记一条上传操作记录（所选标记与备注），完成后各页重新显示该账户
        /// </summary>
        public static bool Upload(TaskCommand aTask, UploadCheckResult aResult, StringReference aSameString, List<string> aTags, string aRemarks)
        {
            bool _Result = false;
            try
            {
                AppBidSettingItem _Setting = AppSystemConfig.GetAppSetting();
                DBKey _LogKey = new DBKey() { DBType = EDBType.EditorLog, Key = aTask.Key.Key };
                MAccount _Account = BAccount.GetByAccountID(aTask.Key);
                MOperationLog _Log = new MOperationLog() { UUID = GuidFactory.GetEditorLogGuid(_LogKey), LogData = string.Join(" ", aTags ?? new List<string>()) + " " + aRemarks, Function = EFunctionType.Upload, AccountName = _Account == null ? null : _Account.Name };
                CsvLogHelper _Csv = new CsvLogHelper(_LogKey, _Log.UUID.ToString(), _Setting.IsRecordOperationLog);
                _Result = new UploadWorkHelper(aTask, aTask.Key, aResult, aSameString, _Csv).Upload();
                _Csv.Closure();
                if (_Setting.IsRecordOperationLog)
                {
                    BOperationLog.Add(_LogKey, _Log);
                }
                MainManager.ToDisplayCenter(aTask.Key);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
            return _Result;
        }
    }
}
