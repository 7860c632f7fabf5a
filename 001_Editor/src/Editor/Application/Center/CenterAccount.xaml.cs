/*
 * Drives the account view's center area by splitting the work among three helpers: an action
 * panel, an edit panel and a report panel. Requests to show or clear an account are not run at
 * once. They are wrapped in task states and added to a LIFO task timer, which calls back into
 * OnTaskRun. That callback updates the shared CurrentKey under a lock, then loads the edit and
 * report panels, or clears them. ToClearCenter skips the timer and clears straight away.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Operate.Report;
using System.Windows.Input;
using Editor.Domain.Common;
using Editor.Application.Logging;

namespace Editor.Application.Center
{
    /// <summary>
    /// CenterAccount
    /// </summary>
    public partial class CenterAccount : UserControl
    {
        public CenterAccount()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Owns one CenterAccount control and routes display, clear, load and status requests to its
    /// edit and report panel helpers.
    /// </summary>
    public class CenterAccountHelper
    {
        #region 界面属性
        private AccountActionHelper ActionPanel;
        private AccountEditHelper EditPanel;
        private AccountReportHelper ReportPanel;
        //CenterAccount
        private CenterAccount CenterControl;

        #endregion 界面属性

        public CenterAccountHelper(CenterAccount aControl)
        {
            CenterControl = aControl;

            // Panel helpers are built from the control's named child elements, so the control must
            // be passed in already initialized.
            InitControl();
        }

        private void InitControl()
        {
            try
            {
                // The timer is created before the panels and is given OnTaskRun as its callback.
                // If a panel constructor throws, the error is logged and later panel fields stay
                // null.
                TaskTimer = new Domain.Common.TaskQueue.LIFOTaskTimer(OnTaskRun);

                //初始化界面插件
                ActionPanel = new AccountActionHelper(CenterControl.ActionPanel_Account);
                EditPanel = new AccountEditHelper(CenterControl.Edit_Account);
                ReportPanel = new AccountReportHelper(CenterControl.Report_Account);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #region 公开方法
        public void ToClearDisplayCenter()
        {
            try
            {
                if (CenterControl != null)
                {
                    // A task state whose parameter is null is the signal OnTaskRun reads as a
                    // clear request.
                    var clearState = new Domain.Common.TaskQueue.LIFOTaskState(null);
                    TaskTimer.AddTask(clearState);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private Domain.Common.DBKey CurrentKey;
        /// <summary>
        /// Queues a display task that carries the key as the first element of an object array,
        /// which is the layout OnTaskRun expects.
        /// </summary>
        public void ToDisplayCenter(Domain.Common.DBKey akey)
        {
            try
            {
                if (CenterControl != null)
                {
                    // A null key is handled as a clear request, the same one ToClearDisplayCenter
                    // queues.
                    if (akey == null)
                    {
                        var clearState = new Domain.Common.TaskQueue.LIFOTaskState(null);
                        TaskTimer.AddTask(clearState);
                    }
                    else
                    {
                        var displayState = new Domain.Common.TaskQueue.LIFOTaskState(new object[] { akey });
                        TaskTimer.AddTask(displayState);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Clears at once on the caller's thread, unlike the queued clear requests.
        /// </summary>
        public void ToClearCenter()
        {
            try
            {
                ClearCenter();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        private void ClearCenter()
        {
            try
            {
                // The lock guards CurrentKey, which OnTaskRun also reads and writes under the same
                // lock.
                lock (this)
                {
                    CurrentKey = null;
                }

                EditPanel.ToClear();

                ReportPanel.ToClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #region
        /// <summary>
        /// 重新加载数据(汇报页面)
        /// </summary>
        /// <param name="aReload">false，如果数据有编辑过则不会重新加载数据，true，如果数据有编辑过也重新加载数据</param>
        public void ToLoadReportData(bool aReload = false)
        {
            ReportPanel.LoadReportData(aReload);
        }

        /// <summary>
        /// 重新加载数据(编辑界面)
        /// </summary>
        /// <param name="aKey"></param>
        public void ToLoadEditData(Domain.Common.DBKey aKey)
        {
            EditPanel.ToLoadData(aKey);
        }
        #endregion
        #region

        public void ToSetStatus(Domain.Common.DBKey aKey,Domain.CommEnum.EOnlineStatus aStatus)
        {
            EditPanel.ToSetStatus(aKey, aStatus);
        }
        #endregion



        #endregion 公开方法

        #region 操作

        private Domain.Common.TaskQueue.LIFOTaskTimer TaskTimer;
        /// <summary>
        /// [Editor.Domain.Common.TaskQueue.LIFOTaskState]
        /// </summary>
        /// <param name="taskState"></param>
        void OnTaskRun(Domain.Common.TaskQueue.LIFOTaskState taskState)
        {
            try
            {
                if (taskState != null && taskState.TaskParam != null)
                {
                    if (taskState.TaskCancel)
                    {
                        return;
                    }

                    // Reads the key back from the array. If the element is not a DBKey, tempKey is
                    // null and CurrentKey keeps its previous values.
                    var tempKey = ((object[])taskState.TaskParam)[0] as Domain.Common.DBKey;

                    lock (this)
                    {
                        // CurrentKey is created only once and then changed in place, so the edit
                        // panel gets the same object on every load.
                        if (CurrentKey == null)
                        {
                            CurrentKey = new Domain.Common.DBKey();
                        }

                        if (tempKey != null)
                        {
                            // Only the type and key value are copied from the requested key, not
                            // the caller's instance.
                            CurrentKey.DBType = tempKey.GetDBType();
                            CurrentKey.Key = tempKey.Key;
                        }
                    }
                    ToLoadEditData(CurrentKey);

                    // Uses the default argument, so report data that has been edited is not
                    // reloaded.
                    ToLoadReportData();
                }
                else
                {
                    // A cancelled clear task is skipped, and the panels keep what they show.
                    if (taskState.TaskCancel)
                    {
                        return;
                    }
                    ClearCenter();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion 操作

        public void ToBindingDataAddDelete(Domain.Common.DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {


        }
    }
}
