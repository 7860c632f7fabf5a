/*
 * A WPF panel that runs the upload pre-check as a background TaskCommand, shows its per-data-type
 * results, and then hands the check result, the chosen tags and the remark text to the host
 * through UploadCheck_Upload. StartTask resets state, disables navigation and starts the task. The
 * task thread sends per-item reports to CheckTaskReportValue, which adds them to
 * mUploadCheckProgressDic under a lock. Those totals reach the DataGrid through SetReportProgress
 * and SetReportData, either at once or through a one-shot timer that re-arms itself. On completion
 * the handlers are detached, a final refresh is forced and the Previous and Upload buttons are
 * enabled again.
 */
using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.BLL.Online.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.Setting;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using Pro.ExControls.Windows;
using Pro.Launcher;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Editor.Application.Online.Upload
{
    /// <summary>
    /// UploadCheck.xaml 的交互逻辑
    /// </summary>
    public partial class UploadCheck : UserControl
    {
        /// <summary>
        /// Owner window for the error-detail dialogs opened from this panel.
        /// </summary>
        public Window mOwner;

        /// <summary>
        /// Passed unchanged into UploadCheckData when the check runs.
        /// </summary>
        public StringReference mSameString;

        private DBKey mDBKey = null;
        private UploadSelectResult mSelectResult = null;

        private TaskCommand mCheckTaskCmd = null;
        /// <summary>
        /// Replaced by the object returned from UploadCheckData.Check once the task finishes, so
        /// the Upload button only sees real results after completion.
        /// </summary>
        public UploadCheckResult mCheckResult = new UploadCheckResult();

        private AppBidSettingItem mAppSettingItem = null;

        /// <summary>
        /// Maps each data type to its row object in mResultList. It is read and written only inside
        /// dispatcher delegates, so grid rows and this map change together.
        /// </summary>
        private ConcurrentDictionary<EUploadDataType, UploadCheckView> mTypeResultDic = new ConcurrentDictionary<EUploadDataType, UploadCheckView>();
        /// <summary>
        /// Bound to MyDataGrid in Init. SetReportData keeps it ordered by the data type's enum
        /// value.
        /// </summary>
        private ObservableCollection<UploadCheckView> mResultList = new ObservableCollection<UploadCheckView>();
        /// <summary>
        /// Tag names loaded from UploadCheck.txt. The same collection is passed to EditorTagWindow.
        /// </summary>
        private ObservableCollection<string> sTags = new ObservableCollection<string>();

        /// <summary>
        /// 上传操作 操作结果 操作类型(全部上传传空)
        /// </summary>
        public Action<UploadCheckResult, List<string>, string> UploadCheck_Upload = null;
        public Action UploadCheck_Previous = null;

        /// <summary>
        /// Finished and total item counts from the latest task report. They feed the percentage in
        /// SetReportProgress.
        /// </summary>
        private double mFinishCount = 0;
        private double mTotalCount = 0;

        /// <summary>
        /// Running per-type success, fail and ignore counts and error lists. CheckTaskReportValue
        /// writes them on the task side while holding a lock on this dictionary.
        /// </summary>
        private ConcurrentDictionary<EUploadDataType, UploadCheckProgressResult> mUploadCheckProgressDic = new ConcurrentDictionary<EUploadDataType, UploadCheckProgressResult>();
        /// <summary>
        /// Moves from NotStart to Start in StartTask and to End on completion or cancel. CancelTask
        /// acts only while it is Start.
        /// </summary>
        public ETaskStatus mTaskStatus = ETaskStatus.NotStart;

        /// <summary>
        /// A value of zero makes every report refresh the UI at once. Any other value is the delay
        /// in milliseconds between timer-driven refreshes.
        /// </summary>
        private int mReportDelayTime = EditorConfig.ProgressBarReportDelay;
        /// <summary>
        /// One-shot timer that ReportProgress re-arms. It is created lazily by the first report of
        /// a run and set back to null by ClearData.
        /// </summary>
        private Timer mReportProgressTimer = null;

        public UploadCheck()
        {
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Rebuilds the tag checkboxes from the JSON string list in UploadCheck.txt under the
        /// editor log folder. A missing file is created empty, and an empty file gives no tags.
        /// </summary>
        private void LoadTags()
        {
            try
            {
                WrapPanel_TagButton.Children.Clear();
                sTags.Clear();

                string tLogPath = EditorConfig.EditorLogDataPath;
                tLogPath = Path.Combine(tLogPath, "UploadCheck.txt");

                if (!File.Exists(tLogPath))
                {
                    File.Create(tLogPath).Dispose();
                }
                else
                {
                    string json = string.Empty;
                    using (StreamReader reader = new StreamReader(tLogPath))
                    {
                        json = reader.ReadToEnd();
                    }

                    if (json != string.Empty)
                    {
                        List<string> StList = JsonHelper.Deserialize<List<string>>(json);
                        if (StList != null)
                        {
                            foreach (string i in StList)
                            {
                                sTags.Add(i);

                                // Each tag becomes a checkbox whose Tag holds the tag text.
                                // Button_Upload_Click reads the Tag of every checked box.
                                CheckBox box = new CheckBox();
                                box.Tag = i;
                                box.Content = i;
                                WrapPanel_TagButton.Children.Add(box);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("LoadStateInfo", ex);
            }
        }

        /// <summary>
        /// Wires the buttons, binds the grid, loads tags and applies the operation-log setting.
        /// </summary>
        private void Init()
        {
            try
            {
                //到处按钮
                button_CsvFailMessage.Click += Button_CsvFailMessage_Click;
                Button_Previous.Click += Button_Previous_Click;
                Button_Upload.Click += Button_Upload_Click;
                Buttom_EditTag.Click += Buttom_EditTag_Click;
                Button_OpenLog.Click += Button_OpenLog_Click;

                MyDataGrid.ItemsSource = mResultList;
                LoadTags();

                mAppSettingItem = AppSystemConfig.GetAppSetting();
                // The log grid and the enable-log button are shown in opposite states. Exactly one
                // of them is visible, depending on IsRecordOperationLog.
                Grid_OperationLog.Visibility = mAppSettingItem.IsRecordOperationLog ? Visibility.Visible : Visibility.Collapsed;
                Button_OpenLog.Visibility = mAppSettingItem.IsRecordOperationLog ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置进度百分比
        /// </summary>
        /// <param name="aValue"></param>
        public void SetLableProgress(int aValue)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(textBlock_progress, delegate ()
                {
                    // Percentages use font size 25 and messages use 17. Each setter switches the
                    // size only when it differs, because both write to the same text block.
                    if (textBlock_progress.FontSize != 25)
                    {
                        textBlock_progress.FontSize = 25;
                    }
                    textBlock_progress.Text = aValue.ToString() + "%";
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        public void SetLableMessage(string aMessage)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(textBlock_progress, delegate ()
                {
                    if (textBlock_progress.FontSize != 17)
                    {
                        textBlock_progress.FontSize = 17;
                    }

                    textBlock_progress.Text = aMessage;
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Timer callback. It reads the task and timer into locals so that ClearData setting the
        /// field to null during a run does not affect this pass.
        /// </summary>
        private void ReportProgress(object state)
        {
            TaskCommand tTask = mCheckTaskCmd;
            Timer tTimer = mReportProgressTimer;
            try
            {
                // Once the task is cancelled or complete, the callback stops without refreshing or
                // re-arming. CheckTaskComplate does the final refresh itself.
                if (tTask.IsCancel || tTask.IsComplate)
                {
                    return;
                }

                SetReportProgress();
                SetReportData();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
            finally
            {
                // Re-arms as a single shot (period -1) after each pass, so callbacks never
                // overlap. The cycle ends as soon as the task is cancelled or complete.
                if (tTimer != null && !tTask.IsCancel && !tTask.IsComplate)
                {
                    tTimer.Change(mReportDelayTime, -1);
                }
            }
        }
        /// <summary>
        /// 报告进度（通知)
        /// </summary>
        public void SetReportProgress()
        {
            try
            {
                int tProgress = 0;
                // Both zero checks avoid dividing by zero before any report arrives.
                if (mTotalCount == 0 || mFinishCount == 0)
                {
                    tProgress = 0;
                }
                else
                {
                    // Truncates toward zero: for example, 37 finished of 120 gives 30.83, shown as
                    // 30%.
                    tProgress = (int)(mFinishCount / mTotalCount * 100);
                }
                // Added to 0.0 because ProgressBar.Value is a double dependency property and will
                // not accept a boxed int.
                pbBar.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<DependencyProperty, object>(pbBar.SetValue), ProgressBar.ValueProperty, tProgress + 0.0);
                SetLableProgress(tProgress);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Copies the aggregated progress into the grid rows on the UI thread, creating a row the
        /// first time a data type appears.
        /// </summary>
        public void SetReportData()
        {
            try
            {
                InvokeHelper.Invoke(textBlock_progress, new Action(delegate ()
                {
                    foreach (UploadCheckProgressResult progress in mUploadCheckProgressDic.Values)
                    {
                        if (!mTypeResultDic.ContainsKey(progress.DataType))
                        {
                            UploadCheckView all = new UploadCheckView();
                            all.DataType = progress.DataType;
                            all.DataTypeName = progress.DataType.GetAttachBinderData();
                            all.Errors = new List<UploadCheckErrorItem>();
                            all.FailCount = 0;
                            all.SuccessCount = 0;
                            mTypeResultDic[progress.DataType] = all;

                            // Finds the first row whose type is not less than the new one and
                            // inserts before it. With rows of enum values 1 and 3, a new type of
                            // value 2 goes to index 1.
                            int tIndex = 0;
                            foreach (var grid in mResultList)
                            {
                                if (grid.DataType >= all.DataType)
                                {
                                    break;
                                }
                                tIndex++;
                            }
                            mResultList.Insert(tIndex, all);

                        }

                        // The per-row error button is shown only for types that have failures.
                        // Each visibility is written only when it changes.
                        if (progress.FailCount != 0)
                        {
                            if (mTypeResultDic[progress.DataType].ButtonVisibility != Visibility.Visible)
                            {
                                mTypeResultDic[progress.DataType].ButtonVisibility = Visibility.Visible;
                            }
                        }
                        else
                        {
                            if (mTypeResultDic[progress.DataType].ButtonVisibility != Visibility.Collapsed)
                            {
                                mTypeResultDic[progress.DataType].ButtonVisibility = Visibility.Collapsed;
                            }
                        }

                        mTypeResultDic[progress.DataType].FailCount = progress.FailCount;
                        mTypeResultDic[progress.DataType].SuccessCount = progress.SuccessCount;
                        mTypeResultDic[progress.DataType].IgnoreCount = progress.IgnoreCount;
                        // The row shares the progress object's error list rather than taking a
                        // copy.
                        mTypeResultDic[progress.DataType].Errors = progress.Errors;
                    }
                }), System.Windows.Threading.DispatcherPriority.Inactive);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 检查开始
        /// </summary>
        public void SetCheckStart()
        {
            // Shows 0% and locks Previous and Upload, and hides the export-errors button, until
            // SetCheckComplate runs.
            try
            {
                SetLableProgress(0);

                InvokeHelper.Invoke(this, delegate ()
                {
                    button_CsvFailMessage.Visibility = Visibility.Collapsed;
                    Button_Previous.IsEnabled = false;
                    Button_Upload.IsEnabled = false;
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 检查完成
        /// </summary>
        public void SetCheckComplate()
        {
            // Replaces the percentage with a localized message and enables the buttons again.
            try
            {
                SetLableMessage(MultiLanguageManager.GetDataById(InterfaceDataLanguagePak.UploadCheck_Upload));

                InvokeHelper.Invoke(this, delegate ()
                {
                    button_CsvFailMessage.Visibility = Visibility.Visible;
                    Button_Previous.IsEnabled = true;
                    Button_Upload.IsEnabled = true;
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除显示数据
        /// </summary>
        public void ClearData()
        {
            // Resets counters, progress data and the check result's list, and drops the timer
            // reference so the next report creates a new one.
            try
            {
                mTaskStatus = ETaskStatus.NotStart;
                mFinishCount = 0;
                mTotalCount = 0;
                mUploadCheckProgressDic.Clear();
                mCheckResult.Result.Clear();
                mReportProgressTimer = null;

                // Row data is cleared on the UI thread because the grid is bound to mResultList.
                InvokeHelper.Invoke(this, delegate ()
                {
                    mTypeResultDic.Clear();
                    mResultList.Clear();
                }, System.Windows.Threading.DispatcherPriority.Normal);

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 开始
        /// </summary>
        /// <param name="aDBKey"></param>
        /// <param name="aSameString"></param>
        /// <param name="aSelectResult"></param>
        internal void StartTask(DBKey aDBKey, StringReference aSameString, UploadSelectResult aSelectResult)
        {
            try
            {
                // The inputs are stored before the task starts because CheckTaskExecute reads them
                // from fields on the task thread.
                mDBKey = aDBKey;
                mSameString = aSameString;
                mSelectResult = aSelectResult;

                ClearData();

                SetCheckStart();

                mTaskStatus = ETaskStatus.Start;
                // All three handlers are attached before AsynExcute, so no report or completion
                // event arrives before a handler is in place.
                mCheckTaskCmd = new TaskCommand(aDBKey, "上传离线记录任务", CheckTaskExecute, ETaskType.UploadOfflineRecord, true);
                mCheckTaskCmd.CancelEvent += CheckTaskCancel;
                mCheckTaskCmd.CompleteEvent += CheckTaskComplate;
                mCheckTaskCmd.ReportValueEvent += CheckTaskReportValue;
                mCheckTaskCmd.AsynExcute();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        internal void CancelTask()
        {
            try
            {
                // Cancel is sent only while a check is running. Calling this before a start or
                // after the end does nothing.
                if (mTaskStatus == ETaskStatus.Start)
                {
                    mCheckTaskCmd.Cancel();
                    mTaskStatus = ETaskStatus.End;
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Button_OpenLog_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Turns operation logging on, saves the setting, and swaps the log grid in for the
                // enable button.
                if (mAppSettingItem == null)
                {
                    return;
                }

                mAppSettingItem.IsRecordOperationLog = true;
                AppSystemConfig.SetAppSetting(mAppSettingItem);
                InvokeHelper.Invoke(this, delegate ()
                {
                    Grid_OperationLog.Visibility = Visibility.Visible;
                    Button_OpenLog.Visibility = Visibility.Collapsed;
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("Button_OpenLog_Click：", ex);
            }
        }

        private void Buttom_EditTag_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Records a tracking click before the tag editor opens.
                TrackingManager.ClickV2(EModuleCodeV2.KFXGText, 2011002, "标记操作备注", "", EDepth.CurrentModuleCode);

                EditorTagWindow win = new EditorTagWindow(sTags);
                win.Owner = System.Windows.Application.Current.MainWindow;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ShowDialog();
                // Tags are reloaded from the file after the dialog closes, so the panel shows what
                // the file holds at that point.
                LoadTags();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Button_Upload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shows a notice and stops when the check produced no results, including when no
                // check has completed yet.
                if (mCheckResult == null || mCheckResult.Result.Count == 0)
                {
                    MessageDialog.Show("没有可上传的数据", "提示", MessageBoxButton.OK);
                    return;
                }

                List<string> tButtonList = new List<string>();
                // Collects the Tag text of every checked checkbox in the tag panel. Other child
                // types are skipped.
                foreach (UIElement child in WrapPanel_TagButton.Children)
                {
                    if (child.GetType() == typeof(CheckBox))
                    {
                        CheckBox tBtu = child as CheckBox;

                        if (tBtu.IsChecked == true)
                        {
                            tButtonList.Add(tBtu.Tag.ToString());
                        }

                    }
                }
                string tTextBox = string.Empty;
                tTextBox = TextBox_Remarks.Text;

                // Tracking events are sent only when at least one tag is selected or the remark
                // text is not empty.
                if (tButtonList.Count > 0)
                {
                    TrackingManager.ClickV2(EModuleCodeV2.KFXGText, 2011003, "标记点击(多选)", "", EDepth.CurrentModuleCode);
                }
                if (tTextBox != string.Empty)
                {
                    TrackingManager.ClickV2(EModuleCodeV2.KFXGText, 2011004, "备注上传", "", EDepth.CurrentModuleCode);
                }

                // The host decides what happens with the result, tags and remark. If no handler is
                // assigned, nothing happens.
                if (UploadCheck_Upload != null)
                {
                    UploadCheck_Upload(mCheckResult, tButtonList, tTextBox);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("Button_Upload_Click上传出错：", ex);
            }
        }

        private void Button_Previous_Click(object sender, RoutedEventArgs e)
        {
            // Returns to the previous step only through the host-supplied callback.
            if (UploadCheck_Previous != null)
            {
                UploadCheck_Previous();
            }
        }

        private void Button_CsvFailMessage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Merges the error lists of every data type into one dialog. Types with no errors
                // add nothing, and the dialog opens only if at least one type has reported.
                if (mUploadCheckProgressDic.Count > 0)
                {
                    List<UploadCheckErrorItem> listError = new List<UploadCheckErrorItem>();
                    foreach (UploadCheckProgressResult progress in mUploadCheckProgressDic.Values)
                    {
                        if (progress.Errors != null && progress.Errors.Count > 0)
                        {
                            listError.AddRange(progress.Errors);
                        }
                    }

                    UploadCheckErrorWindow win = new UploadCheckErrorWindow(mDBKey, "上传检查错误信息", listError);
                    win.Owner = mOwner;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    win.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void BtnOpenCheckError_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Per-row button handler: the row's UploadCheckView arrives through the sender's
                // DataContext, and only that type's errors are shown.
                UploadCheckView item = (sender as FrameworkElement).DataContext as UploadCheckView;

                if (mUploadCheckProgressDic.ContainsKey(item.DataType))
                {
                    string tTitle = item.DataType.GetAttachBinderData() + "检查错误信息";

                    UploadCheckErrorWindow win = new UploadCheckErrorWindow(mDBKey, tTitle, mUploadCheckProgressDic[item.DataType].Errors);
                    win.Owner = mOwner;
                    win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    win.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Runs on the task thread. Check reports per-item progress through atask, and returns the
        /// final result that the Upload button later sends.
        /// </summary>
        private void CheckTaskExecute(TaskCommand atask, params object[] objs)
        {
            try
            {
                bool tAccount = EditorSettingManager.IsDownloadAllAccount();
                UploadCheckData check = new UploadCheckData(atask, mSameString, mSelectResult, tAccount);
                mCheckResult = check.Check();
                atask.Complate(true, null, "", 200);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);

                // On an exception the task is marked cancelled before completing with failure, so
                // later report callbacks and the timer see it as finished.
                atask.IsCancel = true;
                atask.Complate(false, null, "", 0);
            }
        }

        /// <summary>
        /// Only changes the label. The buttons are enabled again by the completion handler.
        /// </summary>
        private void CheckTaskCancel(TaskCommand atask)
        {
            // cancel
            SetLableMessage(MultiLanguageManager.GetDataById(InterfaceDataLanguagePak.UploadCheck_CancelUpload));
        }
        private void CheckTaskComplate(TaskCommand atask, bool? isComplate, string strCode, object Message)
        {
            try
            {
                // Detaches first so a finished command stops sending events into this control. A
                // later StartTask then attaches to a new command.
                mCheckTaskCmd.CancelEvent -= CheckTaskCancel;
                mCheckTaskCmd.CompleteEvent -= CheckTaskComplate;
                mCheckTaskCmd.ReportValueEvent -= CheckTaskReportValue;

                // Sets finished equal to total so the bar ends at 100%. If no report ever set a
                // total, it stays at 0.
                mFinishCount = mTotalCount;
                SetReportProgress();

                SetReportData();
                SetCheckComplate();

                // Marks the run as ended, so CancelTask does nothing afterwards.
                mTaskStatus = ETaskStatus.End;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        private void CheckTaskReportValue(TaskCommand atask, double value, double total, object Message)
        {
            try
            {
                // Reports that arrive after cancel or completion are dropped, so they cannot
                // change the final totals.
                if (atask.IsCancel || atask.IsComplate)
                {
                    return;
                }

                // The latest report's values replace the stored counts, so the percentage follows
                // whatever the task sends last.
                mFinishCount = value;
                mTotalCount = total;

                //数据量 ok
                if (Message != null)
                {
                    // The lock makes create-if-missing and the counter and list updates one step
                    // for concurrent reports on the same type.
                    lock (mUploadCheckProgressDic)
                    {
                        UploadCheckProgressItem data = Message as UploadCheckProgressItem;
                        if (!mUploadCheckProgressDic.ContainsKey(data.DataType))
                        {
                            mUploadCheckProgressDic[data.DataType] = new UploadCheckProgressResult();
                            mUploadCheckProgressDic[data.DataType].DataType = data.DataType;
                        }

                        // isError has three states: false counts a success, true counts a failure
                        // and stores its error, and null counts the item as ignored.
                        if (data.isError == false)
                        {
                            //成功
                            MyTools.CountIncrement(ref mUploadCheckProgressDic[data.DataType].SuccessCount);
                        }
                        else if (data.isError == true)
                        {
                            // 检查出错
                            MyTools.CountIncrement(ref mUploadCheckProgressDic[data.DataType].FailCount);
                            mUploadCheckProgressDic[data.DataType].Errors.Add(data.ErrorData);
                        }
                        else
                        {
                            //忽略
                            MyTools.CountIncrement(ref mUploadCheckProgressDic[data.DataType].IgnoreCount);
                        }
                    }
                }

                // With no delay configured, every report refreshes the bar and grid directly on
                // the reporting thread.
                if (mReportDelayTime == 0)
                {
                    SetReportProgress();
                    SetReportData();
                    return;
                }

                // Double-checked creation under a lock, so concurrent first reports start only one
                // timer per run.
                if (mReportProgressTimer == null)
                {
                    lock (this)
                    {
                        if (mReportProgressTimer == null)
                        {
                            // Created disabled (-1, -1) and then fired once at once.
                            // ReportProgress re-arms it after each pass.
                            mReportProgressTimer = new Timer(ReportProgress, null, -1, -1);
                            mReportProgressTimer.Change(0, -1);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }
}
