/*
 * Drives the guides grid view by wiring a DataGridHelper, a GuidesActionHelper and a
 * GuidesEditHelper to the CenterGuides control, and routing menu clicks, hotkeys, header filter
 * popups and search box input into FilterManager and the action helper. Display requests are
 * queued on a LIFOTaskTimer. Its callback compares the requested key, report filter, sort and
 * where clauses with the values it used last time. It does a full reload through
 * ToLoadBindingDataIndex when any of them differ, and an in-place update otherwise. CurTargetKey,
 * mSort, mLastSort, mLastWheres and IsNeedReload are the state shared by that callback, the sort
 * delegate and the clear methods.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Editor.Application.AppSystem;
using Editor.Application.Logging;
using Editor.Application.Center.Convert;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Manager;
using Editor.Application.Operate;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.ExControls;
using Pro.ExControls.AttachedProperty;
using Pro.ExControls.UserControls.Filter;

namespace Editor.Application.Center
{
    /// <summary>
    /// Constructing an instance performs all event, delegate and hotkey wiring with +=. Creating a
    /// second instance for the same control would therefore subscribe every handler a second time.
    /// </summary>
    public class CenterGuidesHelper
    {
        #region ***** 控件定义 *****

        /// <summary>
        /// Owns paging, selection and binding for the grid. Every data request, selection change
        /// and sort request comes back into this class through the delegates assigned in Init.
        /// </summary>
        private DataGridHelper GridHelper;

        ///<summary>
        ///指南针操作类
        ///</summary>
        private GuidesActionHelper ActionHelper;

        ///<summary>
        ///指南针编辑操作类
        ///</summary>
        private GuidesEditHelper EditHelper;

        ///<summary>
        ///指南针
        ///</summary>
        private CenterGuides CenterControl;

        /// <summary>
        /// Handed to AdvancedSearchTool.SetAdvancedSearch together with the search combo box
        /// selection.
        /// </summary>
        private TemplateSearchAdd CenterAdvancedSearch;
        ///<summary>
        ///Edit框
        ///</summary>
        private PopupFilter EditFilter = new PopupFilter();
        #endregion ***** 控件定义 *****

        #region ***** 全局参数 *****

        ///<summary>
        ///当前类型
        ///</summary>
        private const EDataType CommType = EDataType.Guides;

        ///<sumary>
        ///排序条件
        ///</sumary>
        private List<SqlSort> mSort = DataGridConfig.Guides.DefaultSort;

        ///<summary>
        ///当前查找的target
        ///</summary>
        private DBKey CurTargetKey = null;

        /// <summary>
        /// Static, so it is shared by every CenterGuidesHelper instance. The timer callback copies
        /// four fields from FilterManager.ReportFilter into it after comparing them. GridLoadData
        /// and GridSelectIndexCommand then pass it to BGuides, so queries use the report settings
        /// that were last compared.
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();

        /// <summary>
        /// Sort used for the previous load, compared with mSort in the timer callback to decide on
        /// a rebind. It is also handed to GridHelper.DefaultSorts, which receives the reference
        /// itself.
        /// </summary>
        private List<SqlSort> mLastSort = DataGridConfig.Guides.DefaultSort;
        /// <summary>
        /// Where clauses used for the previous load. They are refreshed from
        /// FilterManager.GetFilterSql on every keyed callback, whether or not a rebind happens.
        /// </summary>
        private List<SqlWhere> mLastWheres = null;

        /// <summary>
        /// Set by SetNeedReload, and so also by ToClearDisplay, to force the next keyed callback
        /// onto the full reload path. The callback resets the flag as soon as it reads it, so one
        /// flag covers one reload.
        /// </summary>
        private bool IsNeedReload = false;

        /// <summary>
        /// ToDisplayCenter and ToClearDisplayCenter only add tasks to this timer. The actual
        /// loading and clearing happen in the callback built in Init.
        /// </summary>
        private LIFOTaskTimer LIFOTimer;
        #endregion ***** 全局参数 *****

        #region ***** 初始化 *****

        /// <summary>
        /// Each command is only a distinct identity for one CommandBinding/KeyBinding pair set up
        /// in Init. The Executed handler attached there decides what runs, not the command's name.
        /// </summary>
        private RoutedCommand DisconnectCommand = new RoutedCommand();
        private RoutedCommand PauseCommand = new RoutedCommand();
        private RoutedCommand QuickStartCommand = new RoutedCommand();
        private RoutedCommand DeleteCommand = new RoutedCommand();
        private RoutedCommand CopyCommand = new RoutedCommand();
        private RoutedCommand CutCommand = new RoutedCommand();
        private RoutedCommand PasteComamnd = new RoutedCommand();

        ///<summary>
        ///正在设置全选框状态
        ///</summary>
        private bool IsSettingSelectAll = false;


        ///<summary>
        ///构造
        ///</summary>
        public CenterGuidesHelper(CenterGuides aControl)
        {
            // The control has to be stored before Init runs, because Init reaches every child
            // element through it.
            CenterControl = aControl;
            Init();
        }

        ///<summary>
        ///启动主页面
        ///</summary>
        private void Init()
        {
            // An exception anywhere in the wiring is logged and skips the rest of Init, so later
            // helpers, handlers and hotkeys stay unassigned.
            try
            {
                //初始化
                CenterControl.CenterGuidesGrid.FrozenColumnCount = 5;
                // Keeps the first five columns in place while scrolling horizontally and caps each
                // of them at 600 units of width.
                for (int i = 0; i < CenterControl.CenterGuidesGrid.FrozenColumnCount; i++)
                {
                    CenterControl.CenterGuidesGrid.Columns[i].MaxWidth = 600;
                }

                // Runs for each dequeued display request. A request with a parameter carries an
                // object array whose first element is the target DBKey, as built by
                // ToDisplayCenter. A request without a parameter clears the view.
                LIFOTimer = new LIFOTaskTimer(
                    delegate(LIFOTaskState aState)
                    {
                        try
                        {
                            if (aState != null && aState.TaskParam != null)
                            {
                                // A cancelled task returns before touching any shared state. A
                                // superseded request therefore leaves CurTargetKey and the last
                                // sort, where and report values as they were.
                                if (aState.TaskCancel)
                                {
                                    return;
                                }

                                // The as-cast gives null when the first element is not a DBKey. In
                                // that case the key copy below is skipped, but CurTargetKey is
                                // still created if it was null.
                                DBKey key = ((object[])aState.TaskParam)[0] as DBKey;

                                // rebind is decided in order by the reload flag, a key change, a
                                // report filter change, a sort change and a where change. Each
                                // comparison runs only while rebind is still false. The state
                                // updates that follow each check always run, so all of the
                                // remembered values end up reflecting this request.
                                bool rebind = false;
                                if (IsNeedReload)
                                {
                                    // Consuming the flag here means a later request with the same
                                    // key, filter and sort goes back to an in-place update.
                                    IsNeedReload = false;
                                    rebind = true;
                                }

                                //检查目前看到的
                                if (!rebind && !DataGridCompare.CompareDBKey(key, CurTargetKey))
                                {
                                    // The requested target differs from the one currently
                                    // remembered, so the rows must be reloaded for it.
                                    rebind = true;
                                }

                                //复制目标
                                lock (this)
                                {
                                    // The key is updated field by field under lock(this), the same
                                    // lock ToClearDisplay takes when it nulls it. Any reference
                                    // handed out earlier by GetContextKey therefore sees the new
                                    // target as well.
                                    if (CurTargetKey == null)
                                    {
                                        CurTargetKey = new DBKey();
                                    }
                                    // With a null key the fields are not copied. CurTargetKey
                                    // keeps its previous DBType and Key, or stays a default DBKey
                                    // if it was just created.
                                    if (key != null)
                                    {
                                        CurTargetKey.DBType = key.GetDBType();
                                        CurTargetKey.Key = key.Key;
                                    }
                                }

                                // The comparison happens before the copy below. It measures the
                                // report settings used for the previous request against the
                                // current global FilterManager.ReportFilter.
                                if (!rebind && !DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
                                {
                                    rebind = true;
                                }
                                // Only IsShowReport, DeviceType, StartDate and EndDate are carried
                                // over into the shared report filter.
                                mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                                mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                                mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                                mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;

                                // The sort delegate replaces mSort with a new list, so a sort
                                // change shows up here as a comparison between the old list and
                                // the new one.
                                if (!rebind && !DataGridCompare.CompareSqlSort(mLastSort, mSort))
                                {
                                    rebind = true;
                                }
                                // From here until the next sort change, mLastSort and mSort refer
                                // to the same list object.
                                mLastSort = mSort;

                                // Filter SQL is recomputed on every request. Filters set through
                                // FilterManager since the last display are therefore picked up
                                // without a separate notification.
                                var tempWhere = FilterManager.GetFilterSql(CommType);
                                if (!rebind && !DataGridCompare.CompareSqlWhere(mLastWheres, tempWhere))
                                {
                                    rebind = true;
                                }
                                mLastWheres = tempWhere;


                                // A rebind reloads the index for the target using the current
                                // where and sort lists. Otherwise ToBindingDataUpdate is asked to
                                // refresh the existing binding for the same target.
                                if (rebind)
                                {
                                    GridHelper.ToLoadBindingDataIndex(CurTargetKey, mLastWheres, mLastSort);
                                }
                                else
                                {
                                    GridHelper.ToBindingDataUpdate(CurTargetKey);
                                }
                                // The edit panel is reloaded after either path, using the shared
                                // CurTargetKey.
                                EditHelper.ToLoadData(CurTargetKey);
                            }
                            else
                            {
                                // A cancelled clear request is dropped as well.
                                if (aState.TaskCancel)
                                {
                                    return;
                                }

                                // ToClearDisplay nulls CurTargetKey and sets IsNeedReload, so the
                                // next keyed request always takes the rebind path.
                                ToClearDisplay();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors inside the callback are logged here and not rethrown to the
                            // timer.
                            EditorLogger.Logger.Print.Error(ex);
                        }
                    }
                    );




                // The timer callback uses GridHelper and EditHelper, and both only exist from this
                // point on.
                ActionHelper = new GuidesActionHelper(CenterControl.ActionPanel_Guides);
                EditHelper = new GuidesEditHelper(CenterControl.Edit_Guides);
                // The grid helper receives the grid together with its separate scrollbar and busy
                // indicator. The delegates assigned below are how it asks this class for data and
                // reports back.
                GridHelper = new DataGridHelper(CenterControl,
                        CenterControl.CenterGuidesGrid,
                        CenterControl.MyScrollBar, CenterControl.BusySign);

                // Both handlers go through MCheckAll and MUnCheckAll. These return early while
                // SetSelectAllState is assigning IsChecked, so programmatic updates of the box do
                // not loop back into selection changes.
                CenterControl.SelectAllCheck.Checked += SelectAllCheck_Checked;
                CenterControl.SelectAllCheck.Unchecked += SelectAllCheck_Unchecked;

                ////grid
                GridHelper.GridCopyItem = delegate(object from, object to)
                {
                    // Copies values from one MGuides into another through MGuides.Copy. If from is
                    // not an MGuides, the cast gives null and the resulting exception is logged
                    // rather than propagated.
                    try
                    {
                        ///object to转换-如果to为IModel,这里替换为实体
                        MGuides fromItem = from as MGuides;
                        MGuides toItem = to as MGuides;

                        fromItem.Copy(toItem);
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };
                //转换也根据项目不同修改
                GridHelper.GridDoubleClick = delegate(object aObject)
                {
                    // Double-clicking a row selects that row's group in the main tree through its
                    // GroupUUID. Items that are not MGuides are ignored.
                    try
                    {
                        //object to转换-如果to为IModel,这里替换为实体
                        MGuides model = aObject as MGuides;
                        if (model != null)
                        {
                            MainManager.ToSelectTreeItem(model.GroupUUID);
                        }
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };
                // Called by the grid whenever the edit panel should be refreshed, and loads the
                // panel for the current target.
                GridHelper.GridEditorLoad = delegate()
                {
                    LoadGridEditor();
                };
                // Row data for the requested uuids is fetched through BGuides with the shared
                // report filter. Report columns therefore match the settings last compared by the
                // timer callback.
                GridHelper.GridLoadData = delegate(DBKey key, List<long> unium
                        , SqlColumn[] columns)
                {
                    //根据项目是否需要连接来定 传入key总是最新的
                    return BGuides.GridLoadData(key, unium
                        , mRecordReportFilter, columns);
                };
                GridHelper.GridSelectCountChanged = delegate(int selectcount, int datacount)
                {
                    try
                    {
                        // The counter shows the selected count next to the total count.
                        SetRecordState(selectcount, datacount);
                        // Maps the counts to the header checkbox's three states. For example, 0 of
                        // 10 or 0 of 0 gives false, 10 of 10 gives true, and 3 of 10 gives the
                        // indeterminate null.
                        if (datacount == 0 || selectcount == 0)
                        {
                            SetSelectAllState(false);
                        }
                        else if (selectcount == datacount)
                        {
                            SetSelectAllState(true);
                        }
                        else
                        {
                            SetSelectAllState(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };

                // Builds the index query for the target from the given where and sort lists, again
                // passing the shared report filter.
                GridHelper.GridSelectIndexCommand = delegate(DBKey key,
                        List<SqlWhere> aWheres, List<SqlSort> aSorts
                        , SqlColumn column)
                {
                    return BGuides.GridSelectIndexCommand(key
                        , mRecordReportFilter, aWheres, aSorts, column);
                };
                // Writes the grid's selection state onto the row model's ProSelected. If the item
                // is not an MGuides, the null dereference is logged.
                GridHelper.GridSetSelectValue = delegate(object item, bool value)
                {
                    try
                    {
                        MGuides model = item as MGuides;
                        model.ProSelected = value;
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };
                // Turns a column header sort request into mSort. A missing property name or a
                // missing direction restores the default sort.
                GridHelper.GridSortBindingDataIndex = delegate(string propertyName,
                        ListSortDirection? direction)
                {
                    try
                    {
                        if (string.IsNullOrEmpty(propertyName) || direction == null)
                        {
                            mSort = DataGridConfig.Guides.DefaultSort;
                        }
                        else
                        {
                            // A new list is created instead of clearing the old one. The timer
                            // callback still holds the old list in mLastSort and can only detect
                            // the change if they are different objects.
                            mSort = new List<SqlSort>();

                            // Any direction other than Descending maps to ascending order.
                            ESqlOrder tempOrder = ESqlOrder.Asc;
                            switch (direction)
                            {
                                case ListSortDirection.Ascending:
                                    tempOrder = ESqlOrder.Asc;
                                    break;
                                case ListSortDirection.Descending:
                                    tempOrder = ESqlOrder.Desc;
                                    break;
                                default:
                                    tempOrder = ESqlOrder.Asc;
                                    break;
                            }

                            //名称排序特殊处理
                            if (propertyName == "名称")
                            {
                                // Sorting the 名称 column sorts by XLTitle and then CLTitle on the
                                // guides table, both in the requested direction. For example, a
                                // descending request adds XLTitle Desc followed by CLTitle Desc.
                                SqlSort sqlSort = new SqlSort();
                                sqlSort.ColumnName = "XLTitle";
                                sqlSort.Order = tempOrder;
                                sqlSort.TableName = JW_Guides.TableName;
                                mSort.Add(sqlSort);

                                SqlSort sqlSort2 = new SqlSort();
                                sqlSort2.ColumnName = "CLTitle";
                                sqlSort2.Order = tempOrder;
                                sqlSort2.TableName = JW_Guides.TableName;
                                mSort.Add(sqlSort2);
                            }
                            else
                            {
                                // Every other column sorts by its property name.
                                SqlSort sqlSort = new SqlSort();
                                sqlSort.ColumnName = propertyName;
                                sqlSort.Order = tempOrder;

                                // Union and report columns get an empty table name, so their sort
                                // is not qualified with the guides table. All other columns are
                                // qualified with JW_Guides.TableName.
                                if (DataGridConfig.Guides.UnionColumns.Contains(propertyName)
                                    || DataGridConfig.Guides.ReportColumns.Contains(propertyName))
                                {
                                    sqlSort.TableName = "";
                                }
                                else
                                {
                                    sqlSort.TableName = JW_Guides.TableName;
                                }
                                mSort.Add(sqlSort);
                            }
                        }

                        // Queues a display of the current target so the callback sees the new
                        // mSort and rebinds. When no target is shown, CurTargetKey is null and a
                        // clear request is queued instead.
                        ToDisplayCenter(CurTargetKey);
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };
                //编辑框更新
                GridHelper.GridUpdateEditData = delegate()
                {
                    try
                    {
                        // The edit panel is emptied only when the selection becomes empty. While
                        // something is selected, the panel is left as it is.
                        if (GridHelper.ToGetSelectCount() == 0)
                        {
                            EditHelper.ToLoadData(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };

                GridHelper.GridUpdateRecordCount = delegate()
                {
                    try
                    {
                        // Refreshes both counters from the grid helper's current selection and
                        // index sizes.
                        SetRecordState(GridHelper.ToGetSelectCount(), GridHelper.ToGetIndexCount());
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };

                GridHelper.GridClearMateInfo = delegate()
                {
                    // Runs when the grid drops its data, and resets the edit panel, both counters
                    // and the header checkbox together.
                    try
                    {
                        EditHelper.ToLoadData(null);
                        SetRecordState(0, 0);
                        SetSelectAllState(false);
                    }
                    catch (Exception ex)
                    {
                        EditorLogger.Logger.Print.Error(ex);
                    }
                };

                // The default sort, visible columns and index column are handed to the grid helper
                // before InitControl is called.
                GridHelper.DefaultSorts = mLastSort;
                GridHelper.ShowColumns = DataGridConfig.Guides.GridShowColumns.ToArray();
                GridHelper.IndexColumn = DataGridConfig.Guides.IndexColumn;

                GridHelper.InitControl();

                // Closing a filter tag, or clearing all tags, goes to the Filter* methods below.
                // Each of those removes filters through FilterManager and then asks MainManager
                // for a redisplay.
                CenterControl.Filter_LabelControl.FilterClearEvent += Filter_LabelControl_FilterClearEvent;
                CenterControl.Filter_LabelControl.FilterHeaderCloseEvent += Filter_LabelControl_FilterHeaderCloseEvent;
                CenterControl.Filter_LabelControl.FilterTextCloseEvent += Filter_LabelControl_FilterTextCloseEvent;
                CenterControl.Filter_LabelControl.FilterTemplateCloseEvent += Filter_LabelControl_FilterTemplateCloseEvent;
                // One Checked handler on the grid catches every ToggleButton checked event that
                // bubbles out of it. Filter_Header_Checked reacts only to the ones named
                // Button_Search.
                CenterControl.CenterGuidesGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(Filter_Header_Checked));

                // The search box, the template combo box and the column configuration button are
                // wired here.
                CenterControl.TextBox_Search.Search += TextBox_Search_Search;
                CenterControl.comboBox_Search.InitControl(CommonDataSource.GuidesSearchSource);
                CenterControl.comboBox_Search.SelectionChanged = comboBox_Search_SelectionChanged;
                // The column button and the h_Column_Config header entry both open the same column
                // dialog.
                CenterControl.Button_Column.Click += Column_Click;

                // Each context menu entry goes through a wrapper method that calls one
                // ActionHelper operation or MCheckAll.
                CenterControl.Menu_Copy.Click += Menu_Copy_Click;
                CenterControl.Menu_Cut.Click += Menu_Cut_Click;
                CenterControl.Menu_Paste.Click += Menu_Paste_Click;
                CenterControl.Menu_Delete.Click += Menu_Delete_Click;
                CenterControl.Menu_DeleteReAdd.Click += Menu_DeleteReAdd_Click;
                CenterControl.Menu_Restore.Click += Menu_Restore_Click;
                CenterControl.Menu_Upload.Click += Menu_Upload_Click;
                CenterControl.Menu_SelectAll.Click += Menu_SelectAll_Click;
                CenterControl.Menu_Export.Click += Menu_Export_Click;
                CenterControl.h_Column_Config.Click += Column_Click;

                //列配置
                LoadColumnSet();

                //快捷键
                HotkeyModel hotkey = null;


                //全选
                hotkey = HotkeyManager.GetHotkey(MenuKeyConfigDefine.Guides_Stop);
                // Each block below binds one configured hotkey to a command and an Executed
                // handler. An unconfigured hotkey leaves its binding pair unset. Executed expects
                // ExecutedRoutedEventArgs, so the overloads of Menu_Copy_Click and the others with
                // that parameter are the ones bound. Here Guides_Stop runs Menu_Duplicate_Click,
                // which selects all rows.
                if (hotkey != null)
                {
                    CenterControl.CommandBinding1.Command = QuickStartCommand;
                    CenterControl.CommandBinding1.Executed += Menu_Duplicate_Click;
                    CenterControl.KeyBinding1.Key = hotkey.Key;
                    CenterControl.KeyBinding1.Modifiers = hotkey.Modifier;
                    CenterControl.KeyBinding1.Command = CenterControl.CommandBinding1.Command;
                }

                //停止操作
                hotkey = HotkeyManager.GetHotkey(MenuKeyConfigDefine.Guides_Start);
                // Guides_Start runs Menu_Enter_Click, which calls ActionHelper.StopOperate.
                if (hotkey != null)
                {
                    CenterControl.CommandBinding2.Command = DisconnectCommand;
                    CenterControl.CommandBinding2.Executed += Menu_Enter_Click;
                    CenterControl.KeyBinding2.Key = hotkey.Key;
                    CenterControl.KeyBinding2.Modifiers = hotkey.Modifier;
                    CenterControl.KeyBinding2.Command = CenterControl.CommandBinding2.Command;
                }
                //删除
                hotkey = HotkeyManager.GetHotkey(MenuKeyConfigDefine.Guides_Pause);
                // Guides_Pause runs Menu_Del_Click, which calls ActionHelper.DirectDelete.
                if (hotkey != null)
                {
                    CenterControl.CommandBinding3.Command = PauseCommand;
                    CenterControl.CommandBinding3.Executed += Menu_Del_Click;
                    CenterControl.KeyBinding3.Key = hotkey.Key;
                    CenterControl.KeyBinding3.Modifiers = hotkey.Modifier;
                    CenterControl.KeyBinding3.Command = CenterControl.CommandBinding3.Command;
                }
                //恢复
                hotkey = HotkeyManager.GetHotkey(MenuKeyConfigDefine.Guides_Delete);
                // Guides_Delete runs the ExecutedRoutedEventArgs overload of Menu_Restore_Click,
                // which calls ActionHelper.Restore.
                if (hotkey != null)
                {
                    CenterControl.CommandBinding4.Command = DeleteCommand;
                    CenterControl.CommandBinding4.Executed += Menu_Restore_Click;
                    CenterControl.KeyBinding4.Key = hotkey.Key;
                    CenterControl.KeyBinding4.Modifiers = hotkey.Modifier;
                    CenterControl.KeyBinding4.Command = CenterControl.CommandBinding4.Command;
                }
                //复制
                hotkey = HotkeyManager.GetHotkey(MenuKeyConfigDefine.Guides_Copy);
                // Guides_Copy runs the ExecutedRoutedEventArgs overload of Menu_Copy_Click, which
                // calls ActionHelper.DirectCopy.
                if (hotkey != null)
                {
                    CenterControl.CommandBinding5.Command = CopyCommand;
                    CenterControl.CommandBinding5.Executed += Menu_Copy_Click;
                    CenterControl.KeyBinding5.Key = hotkey.Key;
                    CenterControl.KeyBinding5.Modifiers = hotkey.Modifier;
                    CenterControl.KeyBinding5.Command = CenterControl.CommandBinding5.Command;
                }
                //粘贴
                hotkey = HotkeyManager.GetHotkey(MenuKeyConfigDefine.Guides_PasteTo);
                // Guides_PasteTo runs the ExecutedRoutedEventArgs overload of Menu_Paste_Click,
                // which calls ActionHelper.DirectPaste.
                if (hotkey != null)
                {
                    CenterControl.CommandBinding6.Command = CutCommand;
                    CenterControl.CommandBinding6.Executed += Menu_Paste_Click;
                    CenterControl.KeyBinding6.Key = hotkey.Key;
                    CenterControl.KeyBinding6.Modifiers = hotkey.Modifier;
                    CenterControl.KeyBinding6.Command = CenterControl.CommandBinding6.Command;
                }
                //剪切
                hotkey = HotkeyManager.GetHotkey(MenuKeyConfigDefine.Guides_Paste);
                // Guides_Paste runs the ExecutedRoutedEventArgs overload of Menu_Cut_Click, which
                // calls ActionHelper.DirectCut.
                if (hotkey != null)
                {
                    CenterControl.CommandBinding7.Command = PasteComamnd;
                    CenterControl.CommandBinding7.Executed += Menu_Cut_Click;
                    CenterControl.KeyBinding7.Key = hotkey.Key;
                    CenterControl.KeyBinding7.Modifiers = hotkey.Modifier;
                    CenterControl.KeyBinding7.Command = CenterControl.CommandBinding7.Command;
                }

                // The action and edit helpers get the selection, the full index and the current
                // target on demand through these callbacks instead of holding copies.
                ActionHelper.GetSelectedUuid = GetSelectedUuids;
                EditHelper.GetSelectedUuid = GetSelectedUuids;

                ActionHelper.GetAllUuid = GetAllUuids;

                ActionHelper.GetKey = GetContextKey;

                // Toggling this button opens or collapses the edit row above the grid.
                CenterControl.Button_BindLog.Unchecked += Button_BindLog_Unchecked;
                CenterControl.Button_BindLog.Checked += Button_BindLog_Checked;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        /// <summary>
        /// Opens the edit row at a height of 270 with a minimum of 32.
        /// </summary>
        private void Button_BindLog_Checked(object sender, RoutedEventArgs e)
        {
            //开启上部
            CenterControl.RowDefinition_Edit.Height = new GridLength(270);
            CenterControl.RowDefinition_Edit.MinHeight = 32;
        }

        /// <summary>
        /// Collapses the edit row to auto height and removes its minimum.
        /// </summary>
        private void Button_BindLog_Unchecked(object sender, RoutedEventArgs e)
        {
            //关闭上部
            CenterControl.RowDefinition_Edit.Height = GridLength.Auto;
            CenterControl.RowDefinition_Edit.MinHeight = 0;
        }

        /// <summary>
        /// Uuids of the selected rows, as tracked by the grid helper.
        /// </summary>
        private List<long> GetSelectedUuids()
        {
            return GridHelper.ToGetSelected();
        }

        /// <summary>
        /// Every uuid in the grid helper's current index, whether selected or not.
        /// </summary>
        private List<long> GetAllUuids()
        {
            return GridHelper.ToGetIndexAll();
        }

        /// <summary>
        /// Returns the live CurTargetKey reference. Later callbacks change that object's fields in
        /// place, and after a clear this method returns null.
        /// </summary>
        private DBKey GetContextKey()
        {
            return CurTargetKey;
        }

        /// <summary>
        /// Context menu copy, which reaches ActionHelper.DirectCopy through InventorGuides, the
        /// same call the Guides_Copy hotkey makes.
        /// </summary>
        private void Menu_Copy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                InventorGuides();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }

        }

        /// <summary>
        /// Context menu cut, which reaches ActionHelper.DirectCut through DeliverGuides.
        /// </summary>
        private void Menu_Cut_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeliverGuides();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Context menu delete, which reaches ActionHelper.DirectDelete through DeleteGuides.
        /// </summary>
        private void Menu_Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteGuides();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Context menu delete-and-re-add, which reaches ActionHelper.DirectDeleteReAdd.
        /// </summary>
        private void Menu_DeleteReAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DeleteReAddGuides();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Context menu paste, which reaches ActionHelper.DirectPaste through PastGuides.
        /// </summary>
        private void Menu_Paste_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                PastGuides();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Context menu restore, which reaches ActionHelper.Restore through RestoreGuides.
        /// </summary>
        private void Menu_Restore_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RestoreGuides();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Context menu select-all, with the same effect as checking the header box.
        /// </summary>
        private void Menu_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SelectAllGuides();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Context menu export, which reaches ActionHelper.DirectExport.
        /// </summary>
        private void Menu_Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ExportCsv();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Context menu upload, which calls ActionHelper.DirectUpload with false.
        /// </summary>
        private void Menu_Upload_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UploadGuides();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #region ***** 过滤器显示处理 *****
        /// <summary>
        /// 清除全部fliter
        /// </summary>
        private void Filter_LabelControl_FilterClearEvent(object sender, RoutedEventArgs e)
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
        /// 清除每一个tag里面的单个筛选
        /// </summary>
        private void Filter_LabelControl_FilterHeaderCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // The sender's string form is used as the key of the header filter to close. A
                // null sender throws, and the exception is logged.
                FilterClearBykey(sender.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清除搜索框搜索的关键字过滤器
        /// </summary>
        private void Filter_LabelControl_FilterTextCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes only the search box text filter. Header and template filters stay.
                FilterTextClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清除关闭高级筛选
        /// </summary>
        private void Filter_LabelControl_FilterTemplateCloseEvent(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes only the template filter. Header and text filters stay.
                FilterTemplateClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Filter_Header_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Other kinds of checked events from inside the grid are ignored.
                ToggleButton toggle = e.OriginalSource as ToggleButton;
                if (toggle != null)
                {
                    if (toggle.Name == "Button_Search")   //筛选按钮
                    {
                        // The filter button inside a column header carries that header in its Tag.
                        // A button without a header, or a header without a column, opens nothing.
                        DataGridColumnHeader header = toggle.Tag as DataGridColumnHeader;
                        if (header == null)
                        {
                            return;
                        }

                        DataGridColumn column = header.Column;
                        if (column == null)
                        {
                            return;
                        }

                        string searchName = column.SortMemberPath.ToLower();
                        string displayName = column.Header.ToString();

                        //重复筛选
                        ConcurrentDictionary<string, MHeaderSearch> headerSearches = new ConcurrentDictionary<string, MHeaderSearch>();
                        // Once guides already has four or more header filters, only a tip popup is
                        // shown and no filter editor opens. For example, with four filters active,
                        // clicking a fifth header's filter button just shows the tip.
                        if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Guides, out headerSearches) && headerSearches != null && headerSearches.Count >= 4)
                        {
                            EditFilter.Popup("", displayName, toggle, FilterEnum.TipFilter, 2, false);
                            return;
                        }

                        // Sure_Delegate is set before any Popup below, so confirming any of these
                        // popups goes to IfSureDelegate.
                        EditFilter.Sure_Delegate = IfSureDelegate;
                        // The header's display text picks the popup kind. 名称, 上线 and 标签 get lists
                        // of choices, the URL, keyword and title or description columns get text
                        // filters with comparison signs, 搜索引擎ID gets DateFilter, and 代码 and 备注 get
                        // DigitFilter. A header not listed here opens nothing.
                        switch (displayName)
                        {
                            case "名称":
                                {
                                    //设置指定模板数据源
                                    EditFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.FengWuOnlineStatus);
                                    // The 名称 column is filtered on JW_Guides.OnlineStatus using
                                    // the online status choices, not on the title text.
                                    EditFilter.Popup(JW_Guides.OnlineStatus, displayName, toggle, FilterEnum.EnumFilter, 2, false);
                                    break;
                                }
                            case "上线":
                                {
                                    //设置指定模板数据源
                                    EditFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                                    // The 上线 column is filtered on JW_Guides.Pause using the pause
                                    // choices.
                                    EditFilter.Popup(JW_Guides.Pause, displayName, toggle, FilterEnum.EnumFilter, 2, false);
                                    break;
                                }
                            case "URL":
                                {
                                    // Text filters first load the list of comparison signs the
                                    // user can pick from.
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("URL:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                }
                            case "关键词":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("关键词:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;
                                }
                            case "搜索引擎ID":
                                {
                                    EditFilter.Popup("搜索引擎ID:", displayName, toggle, FilterEnum.DateFilter, 2, false);
                                    break;
                                }
                            case "代码":
                                {
                                    EditFilter.Popup("代码:", displayName, toggle, FilterEnum.DigitFilter, 2, false);
                                    break;
                                }
                            case "备注":
                                {
                                    // 备注 passes 0 as the fifth Popup argument, where the other
                                    // digit and text cases pass 2.
                                    EditFilter.Popup("备注:", displayName, toggle, FilterEnum.DigitFilter, 0, false);
                                    break;
                                }
                            case "预留扩展":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("预留扩展:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "cl标题扩展":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("cl标题扩:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "cl描述扩展":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("cl描述扩展:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "cl跳转URL":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("cl跳转URL:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "cl显示URL":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("cl显示URL:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "cl标题":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("cl标题:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "cl描述":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("cl描述", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "xl标题扩展":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("xl标题扩展:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "xl描述扩展":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("xl描述扩展:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "xl跳转URL":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("xl跳转URL:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "xl显示URL":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("xl显示URL:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "xl标题":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("xl标题:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "xl描述":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("xl描述:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            // This case matches only a header text that includes the trailing
                            // colon.
                            case "提示:":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("提示:", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "类型":
                                {
                                    EditFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);

                                    EditFilter.Popup("类型", displayName, toggle, FilterEnum.TextFilter, 2, false);
                                    break;

                                }
                            case "标签":
                                {
                                    // 标签 uses an edit-state popup over the tag choices for
                                    // JW_Guides.Tag. It passes 0 and true as the last two
                                    // arguments, unlike the other cases.
                                    EditFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                                    string strData = JW_Guides.Tag;
                                    EditFilter.Popup(strData.ToString(), displayName, toggle, FilterEnum.EditStateFilter, 0, true);
                                    break;
                                }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// Turns a confirmed header popup into one MHeaderSearch registered with FilterManager
        /// under uuid. It then asks MainManager to redisplay the current target, so the timer
        /// callback picks up the new where clauses.
        /// </summary>
        private void IfSureDelegate(string uuid, FilterSign filterString, List<FilterItem> displayName, FilterEnum commEnum, string fildName)
        {
            // Converts the popup's chosen items and sign into the control item list and the SQL
            // search sign used by the filter model.
            List<CommonControlItem> list = HeaderSearchFilterConvert.HeaderItemToControlItem(displayName);

            ESqlSearchSign searchSign = HeaderSearchFilterConvert.HeaderSignToSearchSign(filterString);
            MHeaderSearchItem mheaderSearchItem = new MHeaderSearchItem();
            // Uses the same table rule as sorting: union and report columns are left unqualified,
            // and everything else belongs to the guides table.
            if (DataGridConfig.Guides.UnionColumns.Contains(uuid)
                || DataGridConfig.Guides.ReportColumns.Contains(uuid))
            {
                mheaderSearchItem.TableName = "";
            }
            else
            {
                mheaderSearchItem.TableName = JW_Guides.TableName;
            }
            mheaderSearchItem.SearchName = uuid;
            mheaderSearchItem.SearchType = EDataType.Guides;
            mheaderSearchItem.SearchSign = searchSign;
            mheaderSearchItem.ValueList = new List<object>();
            mheaderSearchItem.TextList = new List<string>();
            // Items with a null Value are skipped, which keeps ValueList and TextList
            // index-aligned. A kept item's Text must not be null, since ToString on it would throw
            // out of this method.
            foreach (CommonControlItem controlItem in list)
            {
                if (controlItem != null && controlItem.Value != null)
                {
                    mheaderSearchItem.ValueList.Add(controlItem.Value);
                    mheaderSearchItem.TextList.Add(controlItem.Text.ToString());
                }
            }
            // The display text stays empty when too few values were chosen for the sign, for
            // example BetweenAnd with a single value.
            string filterDisplay = "";
            switch (searchSign)
            {
                case ESqlSearchSign.Contain:
                    // Contain and NotContain show only the first chosen text, using
                    // FilterDisplay_2 and FilterDisplay_3 respectively.
                    if (mheaderSearchItem.ValueList.Count >= 1)
                    {
                        filterDisplay = string.Format(StringKeyConfig.FilterDisplay_2, fildName, mheaderSearchItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.NotContain:
                    if (mheaderSearchItem.ValueList.Count >= 1)
                    {
                        filterDisplay = string.Format(StringKeyConfig.FilterDisplay_3, fildName, mheaderSearchItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.BetweenAnd:
                    // BetweenAnd needs at least two values and shows the first two as the range.
                    // For example, values 5 and 10 fill FilterDisplay_5 with the field name, 5 and
                    // 10.
                    if (mheaderSearchItem.ValueList.Count > 1)
                    {
                        filterDisplay = string.Format(StringKeyConfig.FilterDisplay_5, fildName, mheaderSearchItem.TextList[0], mheaderSearchItem.TextList[1]);
                    }
                    break;
                default:
                    // Every other sign joins all chosen texts with StringConfig.Space and places
                    // the sign's attached display data between the field name and the values.
                    if (mheaderSearchItem.ValueList.Count > 0)
                    {
                        string tempText = string.Join(StringConfig.Space, mheaderSearchItem.TextList.ToArray());
                        filterDisplay = string.Format(StringKeyConfig.FilterDisplay_1, fildName, searchSign.GetAttachBinderData(), tempText);
                    }
                    break;
            }

            MHeaderSearch search = new MHeaderSearch();
            search = new MHeaderSearch();
            // The tag shows filterDisplay, and the search holds exactly one item.
            search.Name = filterDisplay;
            search.SearchItems = new List<MHeaderSearchItem>() { mheaderSearchItem };
            search.Uuid = uuid;




            //刷新界面的筛选器，tag显示内容
            FilterManager.SetHeaderSearch(EDataType.Guides, search, uuid, filterDisplay);

            // The redisplay goes through MainManager and not through this class's ToDisplayCenter.
            MainManager.ToDisplayCenter(CurTargetKey);

        }

        /// <summary>
        /// 搜索框搜索
        /// </summary>
        private void TextBox_Search_Search(object sender, RoutedEventArgs e)
        {
            try
            {
                bool isExact = false;
                // The search box's exact-match setting is passed on with the terms.
                if (CenterControl.TextBox_Search.IsExact)
                {
                    isExact = true;
                }
                else
                {
                    isExact = false;
                }

                // GetLines gives the search terms. A non-empty list replaces the guides text
                // search, and an empty or null list closes it instead of setting an empty search.
                List<string> list = CenterControl.TextBox_Search.GetLines();
                if (list != null && list.Count > 0)
                {
                    ///设置新过滤器
                    FilterManager.SetTextSearch(EDataType.Guides, list, isExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Guides);
                }

                // Unlike the filter-clear methods, this asks for a redisplay only when a target is
                // currently shown.
                DBKey key = GetContextKey();
                if (key != null)
                {
                    MainManager.ToDisplayCenter(key);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        private void comboBox_Search_SelectionChanged(CommonControlItem results)
        {
            try
            {
                //下拉刷新按钮样式
                AdvancedSearchTool.SetAdvancedSearch(CurTargetKey, CenterAdvancedSearch, results, EDataType.Guides);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("左侧展开框treeListView.Initialized 发生异常", ex);
            }
        }

        /// <summary>
        /// Hotkey handler for Guides_Stop, which selects every row through MCheckAll.
        /// </summary>
        private void Menu_Duplicate_Click(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                MCheckAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// Hotkey handler for Guides_Start, which calls ActionHelper.StopOperate.
        /// </summary>
        private void Menu_Enter_Click(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ActionHelper.StopOperate();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// The ExecutedRoutedEventArgs overloads from here on serve the hotkeys and call
        /// ActionHelper directly, not through the wrapper methods.
        /// </summary>
        private void Menu_Copy_Click(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ActionHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Menu_Cut_Click(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ActionHelper.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        private void Menu_Paste_Click(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ActionHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Hotkey handler for Guides_Pause, which deletes through ActionHelper.DirectDelete.
        /// </summary>
        private void Menu_Del_Click(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ActionHelper.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }

        }

        /// <summary>
        /// Hotkey handler for Guides_Delete, which calls ActionHelper.Restore.
        /// </summary>
        private void Menu_Restore_Click(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ActionHelper.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion ***** 过滤器显示处理 *****

        #region ***** 功能具体实现 *****



        /// <summary>
        /// When the user checks the header box, every row in the index is selected.
        /// </summary>
        private void SelectAllCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                MCheckAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// When the user unchecks the header box, the selection is cleared.
        /// </summary>
        private void SelectAllCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                MUnCheckAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 需要重新加载数据
        /// </summary>
        public void SetNeedReload()
        {
            try
            {
                // Only sets the flag. The reload happens in the next keyed timer callback, which
                // also clears the flag.
                IsNeedReload = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清空显示
        /// </summary>
        public void ToClearDisplayCenter()
        {
            try
            {
                // Queues a clear request instead of clearing at once, so it is ordered with other
                // display requests on the timer. Nothing is queued while the control is null.
                if (CenterControl != null)
                {
                    LIFOTaskState state = new LIFOTaskState(null);
                    LIFOTimer.AddTask(state);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (CenterControl != null)
                {
                    // A null key becomes a clear request. Any other key is wrapped in an object
                    // array, because the timer callback reads the key from element 0.
                    if (akey == null)
                    {
                        LIFOTaskState state = new LIFOTaskState(null);
                        LIFOTimer.AddTask(state);
                    }
                    else
                    {
                        LIFOTaskState state = new LIFOTaskState(new object[] { akey });
                        LIFOTimer.AddTask(state);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        public void ToClearCenter()
        {
            try
            {
                // Clears at once on the calling thread, then blocks, polling every 10 ms, until
                // the grid helper reports that binding is complete. The call does not return
                // before that.
                ToClearDisplay();

                while (!GridHelper.BindingComplate)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToClearDisplay()
        {
            try
            {
                // Nulls the target under the same lock the callback uses for its key copy. It then
                // marks the next display for a full reload and clears the grid binding.
                lock (this)
                {
                    CurTargetKey = null;
                }

                SetNeedReload();

                GridHelper.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // Passes incremental additions and deletions for a target straight to the grid helper,
            // with no reload decision made here.
            GridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }

        /// <summary>
        /// 设置全选框状态
        /// </summary>
        private void SetSelectAllState(bool? value)
        {
            if (CenterControl != null)
            {
                // Runs on the control's thread through InvokeHelper. IsSettingSelectAll brackets
                // the assignment, so the Checked or Unchecked handler it triggers returns early
                // instead of changing the selection.
                InvokeHelper.Invoke(CenterControl, delegate
                {
                    IsSettingSelectAll = true;
                    CenterControl.SelectAllCheck.IsChecked = value;
                    IsSettingSelectAll = false;
                });
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void MCheckAll()
        {
            try
            {
                // Skips the call when the Checked event was raised by SetSelectAllState rather
                // than by the user.
                if (IsSettingSelectAll)
                {
                    return;
                }

                // Binding completeness is read before selecting. If binding was still in progress,
                // the box ends indeterminate rather than checked.
                bool complete = GridHelper.BindingComplate;
                // The old selection is cleared first, so the result is exactly the index as it
                // stands now.
                GridHelper.ToClearSelect();
                List<long> allUuids = GridHelper.ToGetIndexAll();
                if (allUuids != null && allUuids.Count > 0)
                {
                    foreach (long uuid in allUuids)
                    {
                        GridHelper.ToSetSelect(uuid);
                    }
                }
                // The grid rows and the edit panel are both refreshed for the new selection.
                GridHelper.ToBindingDataUpdate(CurTargetKey);
                EditHelper.ToLoadData(CurTargetKey);

                if (complete)
                {
                    SetSelectAllState(true);
                }
                else
                {
                    SetSelectAllState(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 取消全选
        /// </summary>
        private void MUnCheckAll()
        {
            try
            {
                if (IsSettingSelectAll)
                {
                    return;
                }

                // Does nothing when nothing is selected. Otherwise it clears the selection,
                // refreshes the grid and the edit panel, and forces the box to unchecked.
                if (GridHelper.ToGetSelectCount() != 0)
                {
                    GridHelper.ToClearSelect();
                    GridHelper.ToBindingDataUpdate(CurTargetKey);
                    EditHelper.ToLoadData(CurTargetKey);
                    SetSelectAllState(false);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除全部
        /// </summary>
        private void FilterClear()
        {
            // Closes every guides filter and redisplays the current target. The callback then sees
            // the changed where clauses and rebinds.
            FilterManager.CloseAll(CommType);
            MainManager.ToDisplayCenter(CurTargetKey);
        }
        /// <summary>
        /// FilterClearBykey
        /// </summary>
        /// <param name="key"></param>
        private void FilterClearBykey(string key)
        {
            // Closes one header filter by its key, then redisplays so the where clauses are
            // recomputed.
            FilterManager.CloseHeaderSearch(CommType, key);
            MainManager.ToDisplayCenter(CurTargetKey);

        }

        private void FilterTextClear()
        {
            FilterManager.CloseTextSearch(CommType);
            MainManager.ToDisplayCenter(CurTargetKey);
        }

        private void FilterTemplateClear()
        {
            FilterManager.CloseTemplateSearch(CommType);
            MainManager.ToDisplayCenter(CurTargetKey);
        }

        /// <summary>
        /// 加载编辑框数据
        /// </summary>
        private void LoadGridEditor()
        {
            try
            {
                // Used by the grid's GridEditorLoad delegate and loads the edit panel for the
                // current target.
                EditHelper.ToLoadData(CurTargetKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// InventorGuides, DeliverGuides, DeleteGuides, DeleteReAddGuides, PastGuides and
        /// RestoreGuides each forward to one ActionHelper operation under their own try/catch.
        /// </summary>
        private void InventorGuides()
        {
            try
            {
                ActionHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DeliverGuides()
        {
            try
            {
                ActionHelper.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DeleteGuides()
        {
            try
            {
                ActionHelper.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DeleteReAddGuides()
        {
            try
            {
                ActionHelper.DirectDeleteReAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void PastGuides()
        {
            try
            {
                ActionHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void RestoreGuides()
        {
            try
            {
                ActionHelper.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void SelectAllGuides()
        {
            try
            {
                // Same path as checking the header box, including the IsSettingSelectAll guard.
                MCheckAll();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ExportCsv()
        {
            try
            {
                ActionHelper.DirectExport();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void UploadGuides()
        {
            try
            {
                // Uploads with false as the only argument to DirectUpload.
                ActionHelper.DirectUpload(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        #endregion ***** 功能具体实现 *****

        #region ***** 数据统计 *****

        /// <summary>
        /// a is the selected count and b is the total count. Both are written as text on the
        /// control's thread.
        /// </summary>
        internal void SetRecordState(int a, int b)
        {
            try
            {
                InvokeHelper.Invoke(CenterControl, delegate
                {
                    CenterControl.RecordCount.SelectedCountTextStr = a.ToString();
                    CenterControl.RecordCount.RecordCountTextStr = b.ToString();
                });
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region ***** 报表查询 *****

        /// <summary>
        /// 显示报表数据
        /// </summary>
        public void ShowReportColumn(bool aShow)
        {
            try
            {
                // Shows or hides the five report columns RCost, RClick, RImpression, RCtr and RCpc
                // together. Hiding them first removes report sorts and report header filters. Each
                // visibility is assigned only when it differs from the target value.
                InvokeHelper.InvokeOnCheck(CenterControl, delegate
                {
                    Visibility tVisibility = Visibility.Collapsed;
                    if (aShow)
                    {
                        tVisibility = Visibility.Visible;
                    }
                    else
                    {
                        tVisibility = Visibility.Collapsed;

                        ClearReportSortAndHeader();
                    }

                    if (CenterControl.RCost.Visibility != tVisibility)
                    {
                        CenterControl.RCost.Visibility = tVisibility;
                    }
                    if (CenterControl.RClick.Visibility != tVisibility)
                    {
                        CenterControl.RClick.Visibility = tVisibility;
                    }
                    if (CenterControl.RImpression.Visibility != tVisibility)
                    {
                        CenterControl.RImpression.Visibility = tVisibility;
                    }
                    if (CenterControl.RCtr.Visibility != tVisibility)
                    {
                        CenterControl.RCtr.Visibility = tVisibility;
                    }

                    if (CenterControl.RCpc.Visibility != tVisibility)
                    {
                        CenterControl.RCpc.Visibility = tVisibility;
                    }
                });
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清理报表列统计
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                //清除排序
                if (mLastSort != null)
                {
                    // RemoveAll edits mLastSort in place. After a callback, mSort is the same
                    // list, so both lose their report-column sorts at once.
                    mLastSort.RemoveAll(s => DataGridConfig.Guides.ReportColumns.Contains(s.ColumnName));
                }

                // When no sort is left, both fields fall back to the default sort.
                if (mLastSort == null || mLastSort.Count == 0)
                {
                    mLastSort = DataGridConfig.Guides.DefaultSort;
                    mSort = mLastSort;
                }

                //清除统计
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(CommType) && FilterManager.MainFilter.HeaderSearch[CommType] != null)
                {
                    // Only header filters on report columns are closed. Other guides header
                    // filters stay in place.
                    foreach (string key in DataGridConfig.Guides.ReportColumns)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[CommType].ContainsKey(key))
                        {
                            FilterManager.CloseHeaderSearch(CommType, key);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion 报表查询

        #region 列配置

        private void Column_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collects the columns with a non-empty string header, ordered by DisplayIndex,
                // and lets the user edit the editable ones in SystemColumnOption. After OK it
                // applies the result to the grid and optionally saves it.
                int maxIndex = 0; //列表中DataGridColumn的最大显示排序index

                List<ColumnItem> visibleColumns = new List<ColumnItem>();

                foreach (var col in CenterControl.CenterGuidesGrid.Columns)
                {
                    maxIndex++;
                    // Columns whose header is not a string, or whose trimmed header is empty, are
                    // left out of the dialog.
                    if (col.Header.GetType() != typeof(string)) continue;

                    string header = col.Header.ToString().Trim();
                    if (String.IsNullOrEmpty(header)) continue;

                    visibleColumns.Add(new ColumnItem
                    {
                        IsShow = (col.Visibility == Visibility.Visible),
                        CanEdit = ExColumn.GetVisible(col),
                        ColumnName = col.SortMemberPath,
                        DisplayName = header,
                        ColumnWidth = col.ActualWidth,
                        Column = col,
                        Index = col.DisplayIndex
                    });
                }

                //需要排序一下，才能保证与界面显示内容一致。
                var tmp = visibleColumns.OrderBy(it => it.Index).ToList();

                //需要显示的列处理下
                ObservableCollection<ColumnItem> tobeColumn = new ObservableCollection<ColumnItem>();

                // Only columns that ExColumn marks visible-editable reach the dialog. The others
                // keep their place and visibility.
                foreach (ColumnItem column in tmp)
                {
                    if (column.CanEdit)
                    {
                        tobeColumn.Add(column);
                    }
                }


                // The dialog works on the ColumnItem objects in tobeColumn. After OK, each item's
                // Column is updated from the values the dialog left in it.
                SystemColumnOption aOption = new SystemColumnOption(ref tobeColumn);

                aOption.Owner = System.Windows.Application.Current.MainWindow;
                aOption.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (aOption.ShowDialog().Value)
                {
                    List<ColumnItemParameter> aresult = new List<ColumnItemParameter>();

                    foreach (ColumnItem column in tobeColumn)
                    {
                        ColumnItemParameter temp = new ColumnItemParameter();

                        column.Column.Visibility = column.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        // The Index from the dialog is offset by 2 to become DisplayIndex. For
                        // example, an item with Index 3 lands at DisplayIndex 5, and the saved
                        // entry uses the same offset value.
                        column.Column.DisplayIndex = column.Index + 2;
                        column.Column.Width = column.ColumnWidth;
                        column.Column.Header = column.DisplayName;


                        temp.IsShow = column.IsShow;
                        temp.DisplayIndex = column.Index + 2;
                        temp.ColumnWidth = column.ColumnWidth;
                        temp.DisplayName = column.DisplayName;
                        aresult.Add(temp);
                    }

                    // The settings are written only when the dialog's IsSaveLine is set. Otherwise
                    // the change is applied to the grid but not stored.
                    if (aOption.IsSaveLine)
                    {
                        //保存设置
                        SaveColumnSet(aresult);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("恢复显示列发生异常！", ex);
            }
        }

        private void SaveColumnSet(List<ColumnItemParameter> aData)
        {
            try
            {
                // Stored as JSON through a GridHeaderManager for the guides data type.
                // LoadColumnSet reads the same store during Init.
                string data = JsonHelper.SerializeObject(aData);

                GridHeaderManager manager = new GridHeaderManager(CommType);

                manager.Write(data);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("恢复显示列发生异常！", ex);
            }
        }

        private void LoadColumnSet()
        {
            try
            {
                // Applies the stored settings to the grid during Init. Nothing changes when
                // nothing is stored.
                GridHeaderManager manager = new GridHeaderManager(CommType);
                if (manager != null)
                {
                    List<ColumnItemParameter> tempResult = manager.Read();
                    if (tempResult != null && tempResult.Count > 0)
                    {
                        List<DataGridColumn> allColumns = CenterControl.CenterGuidesGrid.Columns.ToList();
                        foreach (ColumnItemParameter item in tempResult)
                        {
                            // Entries are matched to columns by header text. A column whose header
                            // is not among the saved DisplayNames keeps its designed settings.
                            // DisplayIndex is applied exactly as saved, which already includes the
                            // offset of 2 from Column_Click.
                            DataGridColumn tempColumn = allColumns.Find(p => p.Header.ToString().Equals(item.DisplayName));

                            if (tempColumn != null)
                            {
                                tempColumn.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                                tempColumn.DisplayIndex = item.DisplayIndex;
                                tempColumn.Width = item.ColumnWidth;
                                tempColumn.Header = item.DisplayName;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion


        /// <summary>
        /// 设置表头未选择全选框大小
        /// </summary>
        /// <param name="aWidth"></param>
        public void SetGridSpaceWidth(double aWidth)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(CenterControl, delegate
                {
                });
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion ***** 初始化 *****
    }
}
