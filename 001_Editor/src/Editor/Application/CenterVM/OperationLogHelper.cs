/*
 * Drives the operation-log grid by building a DataGridHelper whose delegates fetch row IDs and row
 * data through BOperationLog. Every reload is queued on a LIFOTaskTimer, whose handler HandlerTask
 * reads the current EditorLog filter conditions from FilterManager and the shared SortSqlFilter,
 * then asks the helper to reload its index. Column sorting, header filter popups and the filter
 * label's close events each change that shared state and then call SetFilterSqlIndex to queue a
 * new reload against Filter_DBKey. The same key also picks the subfolder when a CSV log file is
 * opened from the view.
 */
using Editor.Application.Center;
using Editor.Application.Center.Convert;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.BLL.EditorLog;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.EditorLog;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.ExControls.UserControls.Filter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Editor.Application.CenterVM
{
    /// <summary>
    /// 操作日志工具类
    /// </summary>
    internal class OperationLogHelper
    {
        /// <summary>
        /// 数据表格辅助
        /// </summary>
        private DataGridHelper DataGridHelper;

        /// <summary>
        /// EditorLogPage视图对象
        /// </summary>
        private CenterOperationLog MyControl;

        //加载数据的任务
        private LIFOTaskTimer LoadTask;

        //--------------------------筛选条件--------------------------//
        ////当前数据库
        private List<SqlWhere> Filte_OldCondition;//上一次的值
        /// <summary>
        /// Database the grid reloads against; every sort or filter change reloads this key, and
        /// OpenCsvPath uses its Key as a folder name.
        /// </summary>
        private DBKey Filter_DBKey;//当前库
        private PopupFilter Filter_PopupFilter = new PopupFilter();//滤漏组件
        /// <summary>
        /// Sort read on each call by both the row-data delegate and HandlerTask, so one change
        /// affects both the ID query and the row loads.
        /// </summary>
        private List<SqlSort> SortSqlFilter = DataGridConfig.Operation.DefaultSort;                                  //--------------------------筛选条件--------------------------//

        /// <summary>
        ///  构造函数
        /// </summary>
        public OperationLogHelper(CenterOperationLog pm, DBKey db)
        {
            // Assigned before DataGridEvent runs, because the initial load queued there reads this
            // field.
            this.Filter_DBKey = db;
            this.MyControl = pm;
            this.DataGridEvent();
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        private void DataGridEvent()
        {
            // LoadTask must exist before any AddTask call; its handler uses DataGridHelper, which
            // is assigned on the next line.
            this.LoadTask = new LIFOTaskTimer(this.HandlerTask);

            this.DataGridHelper = new DataGridHelper(MyControl, this.MyControl.DataGrid_Log, this.MyControl.MyScrollBar, this.MyControl.BusySign);

            //  复制一个赋值对象
            this.DataGridHelper.GridCopyItem = delegate (object base_Source, object base_Target)
            {
                // Both objects are cast to MOperationLog and Copy is called on the source with the
                // target as its argument.
                MOperationLog item = base_Source as MOperationLog;
                MOperationLog target = base_Target as MOperationLog;
                item.Copy(target);
            };

            //列表数据
            this.DataGridHelper.GridLoadData = delegate(DBKey dBKey, List<long> series, SqlColumn[] columns)
            {
                // The sorts come from the SortSqlFilter field at call time rather than from a
                // parameter, so row pages follow the latest header sort.
                return BOperationLog.GridLoadData(dBKey, series, SortSqlFilter, columns);
            };

            //ID集合
            this.DataGridHelper.GridSelectIndexCommand = delegate(DBKey dBKey, List<SqlWhere> wheres, List<SqlSort> sorts, SqlColumn columns)
            {
                // The fourth argument is always passed as null here.
                return BOperationLog.GridSelectIndexCommand(dBKey, wheres, sorts, null, columns);
            };

            //排序句柄
            this.DataGridHelper.GridSortBindingDataIndex = (sortName, direction) =>
                {
                    // An empty sort name or a null direction restores the default sort. Otherwise
                    // the list is replaced by a single entry, so only one column sorts at a time.
                    // Example: sorting "Time" descending yields one SqlSort with ColumnName
                    // "Time", Order Desc and the operation-log table name.
                    try
                    {
                        //排序列表
                        if (string.IsNullOrEmpty(sortName) || direction == null)
                        {
                            this.SortSqlFilter = DataGridConfig.Operation.DefaultSort;
                        }
                        else
                        {
                            this.SortSqlFilter = new List<SqlSort>();
                            // Asc stays in place for any direction the switch does not match.
                            ESqlOrder order = ESqlOrder.Asc;
                            switch (direction)
                            {
                                case ListSortDirection.Ascending: order = ESqlOrder.Asc; break;
                                case ListSortDirection.Descending: order = ESqlOrder.Desc; break;
                            }
                            SqlSort sqlSort = new SqlSort();
                            sqlSort.ColumnName = sortName;
                            sqlSort.Order = order;
                            sqlSort.TableName = JW_OperationLog.TableName;
                            this.SortSqlFilter.Add(sqlSort);
                        }

                        // Re-queues a load with the current database so that row IDs are fetched
                        // again in the new order.
                        this.SetFilterSqlIndex(this.Filter_DBKey);
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };

            // ShowColumns and IndexColumn are set before InitControl so the control is initialised
            // with them.
            this.DataGridHelper.ShowColumns = DataGridConfig.Operation.GridShowColumns.ToArray();
            this.DataGridHelper.IndexColumn = DataGridConfig.Operation.IndexColumn;
            this.DataGridHelper.InitControl();

            ////应用筛选框
            LIFOTaskState state = new LIFOTaskState(new object[] { this.Filter_DBKey });
            // Queues the first load using the database key given to the constructor.
            this.LoadTask.AddTask(state);

            ////绑定筛选事件
            this.MyControl.Filter_LabelControl.FilterClearEvent += this.Filter_FilterClear;
            this.MyControl.Filter_LabelControl.FilterHeaderCloseEvent += this.Filter_FilterHeaderClose;
            this.MyControl.Filter_LabelControl.FilterTextCloseEvent += this.Filter_FilterTextClose;

            // The handler receives Checked events bubbling from every ToggleButton inside the
            // grid. Button_Header_Cilck keeps only the header filter buttons.
            this.MyControl.DataGrid_Log.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(this.Button_Header_Cilck));

            //打开csv文件
            this.MyControl.OpenCsv = OpenCsvPath;
        }

        /// <summary>
        /// 清空日志
        /// </summary>
        public void ClearLog()
        {
            try
            {
                // Errors while clearing are logged and not rethrown to the caller.
                DataGridHelper.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("清空日志失败", ex);
            }
        }

        /// <summary>
        /// 设置当前库
        /// </summary>
        /// <param name="dBKey">DB路径</param>
        public void SetFilterSqlIndex(DBKey dBKey)
        {
            try
            {
                // The key is stored even when MyControl is null, so later reloads and CSV paths
                // use it.
                this.Filter_DBKey = dBKey;

                ////应用筛选框
                if (this.MyControl != null)
                {
                    if (dBKey == null)
                    {
                        // A null key gives a state whose TaskParam is null, and HandlerTask
                        // returns without loading when it sees that.
                        LIFOTaskState state = new LIFOTaskState(null);
                        this.LoadTask.AddTask(state);
                    }
                    else
                    {
                        LIFOTaskState state = new LIFOTaskState(new object[] { dBKey });
                        this.LoadTask.AddTask(state);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 分页任务
        /// </summary>
        private void HandlerTask(LIFOTaskState state)
        {
            try
            {
                // Returns without loading when the state or its parameter is missing, or when the
                // task has been cancelled.
                if (state == null || state.TaskParam == null) { return; }
                if (state.TaskCancel) { return; }
                // The database key is the first element of the object array built in
                // SetFilterSqlIndex or in DataGridEvent.
                DBKey dBKey = (state.TaskParam as object[])[0] as DBKey;

                SqlWhere sqlWhere = new SqlWhere();
                sqlWhere.ColumnName = "Del";
                sqlWhere.TableName = JW_OperationLog.TableName;
                sqlWhere.ConnectionSign = ESqlConnectionSign.And;

                List<SqlWhere> filterWheres = new List<SqlWhere>();
                // Filter conditions are read from FilterManager each time the task runs, so the
                // latest filters apply whichever event queued the reload.
                filterWheres = FilterManager.GetFilterSql(EDataType.EditorLog);
                DataGridCompare.CompareSqlWhere(Filte_OldCondition, filterWheres);

                // Reloads the ID index using the current filters and the current sort.
                this.DataGridHelper.ToLoadBindingDataIndex(dBKey, filterWheres, SortSqlFilter);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #region 筛选

        /// <summary>
        /// 清空筛选条件
        /// </summary>
        public void FilterClear()
        {
            // Removes every EditorLog filter, reloads, then hides all filter labels so the view
            // matches the empty filter state.
            FilterManager.CloseAll(EDataType.EditorLog);
            
            SetFilterSqlIndex(Filter_DBKey);
            MyControl.Filter_LabelControl.FilterHeaderVisibilityAll(Visibility.Collapsed);
        }

        /// <summary>
        /// 筛选关闭事件
        /// </summary>
        private void Filter_FilterHeaderClose(string arg)
        {
            // arg is the column key that FilterDelegateAction used when it registered the header
            // search.
            FilterManager.CloseHeaderSearch(EDataType.EditorLog, arg);
            SetFilterSqlIndex(Filter_DBKey);
        }

        private void Filter_FilterTextClose()
        {
            // Closes only the text search; header filters stay in place and still apply on the
            // reload.
            FilterManager.CloseTextSearch(EDataType.EditorLog);
            SetFilterSqlIndex(Filter_DBKey);
        }

        /// <summary>
        /// 清空全部筛选
        /// </summary>
        private void Filter_FilterClear(object sender, RoutedEventArgs e)
        {
            try
            {
                FilterClear();

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 筛选Header 关闭
        /// </summary>
        private void Filter_FilterHeaderClose(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender's string form is used as the column key of the header filter to
                // close.
                this.Filter_FilterHeaderClose(sender.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 搜索框关闭
        /// </summary>
        private void Filter_FilterTextClose(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Filter_FilterTextClose();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 筛选委托
        /// </summary>
        private void FilterDelegateAction(string arg1, FilterSign arg2, List<FilterItem> arg3, FilterEnum arg4, string arg5)
        {
            //应用搜索
            List<CommonControlItem> items = HeaderSearchFilterConvert.HeaderItemToControlItem(arg3);
            // arg1 is the column key, arg3 the chosen items, arg2 the comparison sign and arg5 the
            // display text used in the label.
            ESqlSearchSign searchSign = HeaderSearchFilterConvert.HeaderSignToSearchSign(arg2);

            //赋值数据
            MHeaderSearchItem search = new MHeaderSearchItem();
            // Columns listed in the Group union or report lists get an empty table name. All other
            // columns are qualified with the operation-log table.
            if (DataGridConfig.Group.UnionColumns.Contains(arg1) || DataGridConfig.Group.ReportColumns.Contains(arg1))
            {
                search.TableName = "";
            }
            else
            {
                search.TableName = JW_OperationLog.TableName;
            }
            search.SearchName = arg1;
            search.SearchType = EDataType.EditorLog;
            search.SearchSign = searchSign;
            search.ValueList = new List<object>();
            search.TextList = new List<string>();
            foreach (CommonControlItem item in items)
            {
                // Null items and null values are skipped, so ValueList and TextList stay the same
                // length with matching indexes.
                if (item != null && item.Value != null)
                {
                    search.ValueList.Add(item.Value);
                    search.TextList.Add(item.Text.ToString());
                }
            }
            // rName stays empty when too few values were chosen for the sign, for example
            // BetweenAnd with only one value.
            string rName = "";
            switch (searchSign)
            {
                case ESqlSearchSign.Greater:
                    if (search.ValueList.Count >= 1)
                    {
                        // Example: arg5 "Operator" and a first text of "5" give "Operator > 5".
                        rName = string.Format("{0} > {1}", arg5, search.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.Lesser:
                    if (search.ValueList.Count >= 1)
                    {
                        rName = string.Format("{0} < {1}", arg5, search.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.BetweenAnd:
                    if (search.ValueList.Count > 1)
                    {
                        // Needs two values: display text "Time" with texts "a" and "b" gives "Time
                        // a ~ b".
                        rName = string.Format("{0} {1} ~ {2}", arg5, search.TextList[0], search.TextList[1]);
                    }
                    break;
                default:
                    if (search.ValueList.Count > 0)
                    {
                        // Other signs join every text with commas, for example "x,y", and put the
                        // sign's attached text between the column and the values.
                        string value = string.Join(",", search.TextList.ToArray());
                        rName = string.Format("{0} {1} {2}", arg5, searchSign.GetAttachBinderData(), value);
                    }
                    break;
            }
            MHeaderSearch hSerch = new MHeaderSearch();//显示的筛选条件
            hSerch = new MHeaderSearch();
            hSerch.Name = rName;
            hSerch.SearchItems = new List<MHeaderSearchItem>() { search };
            // The column key serves as both SearchName and Uuid, which lets a later header close
            // with that key find this filter.
            hSerch.Uuid = arg1;
            // Updates the label shown for this column before the filter is stored.
            this.MyControl.Filter_LabelControl.FilterHeaderContext(arg1, rName);

            //当前是否存在
            FilterManager.SetHeaderSearch(EDataType.EditorLog, hSerch, arg1, rName);
            SetFilterSqlIndex(Filter_DBKey);
        }

        /// <summary>
        /// 筛选按钮点击
        /// </summary>
        private void Button_Header_Cilck(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton toggleButton = e.OriginalSource as ToggleButton;
                // Only the header check buttons named "PART_AerialViewCheckButton" open a filter;
                // their Tag holds the DataGridColumnHeader.
                if (toggleButton != null && toggleButton.Name == "PART_AerialViewCheckButton")//只有当它是表头按钮才使用
                {
                    DataGridColumnHeader headerOut = toggleButton.Tag as DataGridColumnHeader;
                    if (headerOut == null) { return; }

                    DataGridColumn item = headerOut.Column;
                    if (item == null) { return; }
                    // The column header text selects the popup type; a header not listed in the
                    // switch below opens no popup.
                    string headerName = item.Header.ToString();

                    //通过sender即点击的按鈕，可以来处理按鈕的弹出后显示层显示在哪个位置
                    Filter_PopupFilter.Sure_Delegate = new FilterDelegate(this.FilterDelegateAction);

                    switch (headerName)
                    {
                        case "OperationValue"://操作详情
                            {
                                // Text and date columns offer the common search signs;
                                // OperationValue and Time pass true as the last Popup argument,
                                // while the other columns pass false.
                                Filter_PopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                Filter_PopupFilter.Popup("OperationValue", headerName, toggleButton, FilterEnum.TextFilter, 2, true);
                            }
                            break;

                        case "Time"://日期
                            {
                                Filter_PopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                Filter_PopupFilter.Popup("Time", headerName, toggleButton, FilterEnum.DateFilter, 2, true);
                            }
                            break;

                        case "PlanningId"://案件
                            {
                                Filter_PopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                Filter_PopupFilter.Popup("PlanningId", headerName, toggleButton, FilterEnum.TextFilter, 2, false);
                            }
                            break;

                        case "Function"://操作方法
                            {
                                // Function filters choose from the fixed list in
                                // CommonDataSource.OperationFunction instead of offering a sign
                                // list.
                                Filter_PopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.OperationFunction);
                                Filter_PopupFilter.Popup("Function", headerName, toggleButton, FilterEnum.EnumFilter, 2, false);
                            }
                            break;

                        case "Operator":
                            {
                                Filter_PopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                Filter_PopupFilter.Popup("Operator", headerName, toggleButton, FilterEnum.TextFilter, 2, false);
                            }
                            break;

                        case "TableName":
                            {
                                Filter_PopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                Filter_PopupFilter.Popup("TableName", headerName, toggleButton, FilterEnum.TextFilter, 2, false);
                            }
                            break;

                        case "PrimaryKeyName":
                            {
                                Filter_PopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                Filter_PopupFilter.Popup("PrimaryKeyName", headerName, toggleButton, FilterEnum.TextFilter, 2, false);
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("筛选失败", ex);
            }
        }
        #endregion 筛选

        /// <summary>
        /// 打开CSV文件
        /// </summary>
        /// <param name="csvPath"></param>
        private void OpenCsvPath(string csvPath)
        {
            try
            {
                //  csv文件地址
                string StatisticsPath = EditorConfig.EditorLogDataPath;
                // Without a configured log data path, nothing opens and no message is shown.
                if (StatisticsPath == string.Empty) { return; }
                // Path is built as log path, then database key folder, then name plus ".csv"; for
                // example "log1" becomes the log path, the key folder and "log1.csv". A null
                // Filter_DBKey throws here, and the catch below logs it.
                StatisticsPath = Path.Combine(StatisticsPath, this.Filter_DBKey.Key);
                StatisticsPath = Path.Combine(StatisticsPath, csvPath + ".csv");

                if (File.Exists(StatisticsPath))
                {
                    // UseShellExecute lets the shell open the file with the program associated
                    // with ".csv".
                    Process.Start(new ProcessStartInfo(StatisticsPath) { UseShellExecute = true });
                }
                else
                {
                    // A missing file is reported to the user instead of being logged.
                    Pro.ExControls.Windows.MessageDialog.Show("CSV文件不存在", "提示");
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
    }
}
