/*
 * Drives the phone list in the center area. It connects a DataGridHelper to the CenterPhone
 * control, feeds it rows and index queries from BLL.EditorDB.BPhone, and reacts to its selection,
 * sort and copy callbacks. Display requests from ToDisplayCenter or ToClearDisplayCenter are
 * queued on an LIFOTaskTimer. The queued task, CenterDisplayTaskCore, compares the requested key,
 * report filter, sort and FilterManager filter with the values used last time. It then either
 * rebuilds the grid index or only refreshes the bound rows, and reloads the edit panel. Header
 * filter popups, text search, filter-tag closing and column setup change FilterManager or column
 * state and then ask MainManager to redisplay the current key, while menu items and hotkey
 * commands forward to PhoneActionHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Common.Report;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.TaskQueue;
using Pro.Common;
using Editor.BLL;
using Pro.ExControls.UserControls.Filter;
using Editor.Application.CustomControls.CustomDataGrid;
using System.Collections.Concurrent;
using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.Application.AppSystem;
using Editor.BLL.Factory;
using Editor.Application.Search;
namespace Editor.Application.Center
{
    /// <summary>
    /// Owns one CenterPhone control for its whole life. The constructor does all the wiring, so
    /// every callback below works on the control passed in and on this instance's key, sort and
    /// filter fields.
    /// </summary>
    public class CenterPhoneHelper
    {
        #region 控件定义

        /// <summary>
        /// Grid engine for CenterPhoneGrid. It calls back into the delegates set in ViewInitialize
        /// to load rows, query the index, report counts and apply sorting.
        /// </summary>
        DataGridHelper GridHelper;
        /// <summary>
        /// Runs add, copy, paste, delete, restore, upload and export. It reads the selection, the
        /// full index and the current key through delegates set at the end of ViewInitialize.
        /// </summary>
        Editor.Application.Operate.ActionPanel.PhoneActionHelper PhoneActionHelper;

        /// <summary>
        /// Edit panel under the grid: ToLoadData(RecordMDBKey) fills it for the current key and
        /// ToLoadData(null) empties it.
        /// </summary>
        Editor.Application.Operate.EditPanel.PhoneEditHelper PhoneEditHelper;

        CenterPhone CenterPhoneControl;
        TemplateSearchAdd searchAdd;
        /// <summary>
        /// One header-filter popup reused for every column; its Sure_Delegate and item or sign
        /// sources are reassigned on each header click before Popup is called.
        /// </summary>
        PopupFilter filter = new PopupFilter();
        #endregion
        #region 变量定义
        /// <summary>
        /// 排序
        /// </summary>
        List<SqlSort> _sort = DataGridConfig.Phone.DefaultSort;
        /// <summary>
        /// Sort last handed to the grid, while _sort holds the sort most recently requested by a
        /// header click. CenterDisplayTaskCore rebuilds the index when the two differ and then
        /// copies _sort into this field.
        /// </summary>
        List<SqlSort> _sortCenter = DataGridConfig.Phone.DefaultSort;
        /// <summary>
        /// 记录最近加载数据key
        /// </summary>
        DBKey RecordMDBKey = null;
        /// <summary>
        /// 记录最近使用的报表筛选条件
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();
        /// <summary>
        /// 数据过滤条件
        /// </summary>
        List<SqlWhere> _whereRecord;
        /// <summary>
        /// Forces the next CenterDisplayTaskCore run to rebuild the index even when key, report
        /// filter, sort and filter all match; that run sets it back to false.
        /// </summary>
        bool NeedReload = false;

        /// <summary> 中心区显示任务队列 </summary>
        LIFOTaskTimer centerDisplayTaskTimer;

        /// <summary>
        /// Routed commands for the control's CommandBindings and KeyBindings. Each one is attached
        /// in the hotkey section only when HotkeyManager returns a hotkey for it.
        /// </summary>
        RoutedCommand AddItemCommand = new RoutedCommand();
        RoutedCommand CopyItemCommand = new RoutedCommand();
        RoutedCommand CutItemCommand = new RoutedCommand();
        RoutedCommand DeleteItemCommand = new RoutedCommand();
        RoutedCommand PasteItemCommand = new RoutedCommand();
        RoutedCommand RestoreItemCommand = new RoutedCommand();
        RoutedCommand SelectAllCommand = new RoutedCommand();

        /// <summary> 正在设置全选框状态 </summary>
        bool isSetSelectAll = false;

        #endregion
        #region 构造

        /// <summary>
        /// The control is stored before ViewInitialize because every callback created there
        /// dereferences CenterPhoneControl.
        /// </summary>
        public CenterPhoneHelper(CenterPhone aControl)
        {
            CenterPhoneControl = aControl;
            ViewInitialize();
        }

        /// <summary>
        /// Wires the grid, panels, filters, menus and hotkeys inside one try block. An exception
        /// part way through is logged, and every handler after that point stays unattached.
        /// </summary>
        private void ViewInitialize()
        {
            try
            {
                #region 表格初始化

                // The first five columns stay fixed while scrolling and are capped at 600 wide.
                // The loop indexes Columns[0] to Columns[4], so the grid must define at least five
                // columns.
                CenterPhoneControl.CenterPhoneGrid.FrozenColumnCount = 5;
                for (int i = 0; i < CenterPhoneControl.CenterPhoneGrid.FrozenColumnCount; i++)
                {
                    CenterPhoneControl.CenterPhoneGrid.Columns[i].MaxWidth = 600;
                }

                #endregion
                #region 其他控件初始化

                // Every display or clear request is queued on this timer, which hands each task to
                // CenterDisplayTaskCore.
                centerDisplayTaskTimer = new LIFOTaskTimer(CenterDisplayTaskCore);

                HotkeyModel hotkeyItem = null;

                PhoneActionHelper = new Operate.ActionPanel.PhoneActionHelper(CenterPhoneControl.ActionPanel_Phone);

                PhoneEditHelper = new Operate.EditPanel.PhoneEditHelper(CenterPhoneControl.Edit_Phone);

                // GridHelper has to exist before the callbacks below are assigned, and its
                // InitControl runs only after all of them are set.
                GridHelper = new DataGridHelper(CenterPhoneControl, CenterPhoneControl.CenterPhoneGrid, CenterPhoneControl.MyScrollBar, CenterPhoneControl.BusySign);

                // Both handlers return at once while isSetSelectAll is true, so SelectAllCheckShow
                // can change the box without selecting or clearing rows.
                CenterPhoneControl.SelectAllCheck.Checked += (aa, bb) => { SelectAllCheckChecked(); };
                CenterPhoneControl.SelectAllCheck.Unchecked += (aa, bb) => { SelectAllCheckUnchecked(); };

                // 表格复制
                GridHelper.GridCopyItem = (s_copy_mobj, s_copy_cobj) =>
                {
                    try
                    {
                        // Copies the second phone model into the first. A first argument that is
                        // not an MPhone becomes null, and the resulting exception is logged
                        // instead of reaching the grid.
                        MPhone s_copy_m = s_copy_mobj as Domain.EditorDB.MPhone;
                        MPhone s_copy_c = s_copy_cobj as Domain.EditorDB.MPhone;
                        s_copy_m.Copy(s_copy_c);
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // 表格双击 组选择
                GridHelper.GridDoubleClick = (s_select_obj) =>
                {
                    try
                    {
                        var s_select_m = s_select_obj as MPhone;
                        if (s_select_m != null)
                        {
                            // Double-clicking a phone row selects that phone's group in the tree;
                            // a row object that is not an MPhone is ignored.
                            MainManager.ToSelectTreeItem(s_select_m.GroupUUID);
                        }
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // 表格加载完成，检索代码
                GridHelper.GridEditorLoad = () =>
                {
                    try
                    {
                        PhoneEditPage();
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // 加载数据
                GridHelper.GridLoadData = (sql_key, sql_uuids, sql_fields) =>
                {
                    // Row loading always passes the static mRecordReportFilter, so rows carry the
                    // report settings that CenterDisplayTaskCore copied in last.
                    return BLL.EditorDB.BPhone.GridLoadData(sql_key, sql_uuids, mRecordReportFilter, sql_fields);
                };

                // 绑定索引变化
                GridHelper.GridSelectCountChanged = (show, record) =>
                {
                    try
                    {
                        // show is the selected count and record the total. For example, 10 of 10
                        // ticks the box, 3 of 10 makes it indeterminate (null), and a zero in
                        // either clears it.
                        ChangeReCount(show, record);

                        if (record == 0 || show == 0)
                        {
                            SelectAllCheckShow(false);
                        }
                        else if (show == record)
                        {
                            SelectAllCheckShow(true);
                        }
                        else
                        {
                            SelectAllCheckShow(null);
                        }
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // 加载索引
                GridHelper.GridSelectIndexCommand = (sql_key, sql_where, sql_sorts, sql_field) =>
                {
                    // Index query that combines the where and sort given by GridHelper with the
                    // same static report filter used for row loading.
                    return BLL.EditorDB.BPhone.GridSelectIndexCommand(sql_key, mRecordReportFilter, sql_where, sql_sorts, sql_field);
                };

                // 选择设置
                GridHelper.GridSetSelectValue = (obj_value, new_select) =>
                {
                    try
                    {
                        var model = obj_value as MPhone;
                        // The grid's selection flag is stored on the model itself through
                        // ProSelected.
                        model.ProSelected = new_select;
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // 表格排序
                GridHelper.GridSortBindingDataIndex = (sortName, sortDirection) =>
                {
                    try
                    {
                        // A cleared sort, with no column name or no direction, falls back to the
                        // configured default sort.
                        if (string.IsNullOrEmpty(sortName) || !sortDirection.HasValue)
                        {
                            // 排序为空时，加载默认排序
                            _sort = DataGridConfig.Phone.DefaultSort;
                        }

                        else
                        {
                            _sort = new List<SqlSort>();
                            // Direction starts as ascending, and only ListSortDirection.Descending
                            // turns it into Desc.
                            ESqlOrder sqlSortD = ESqlOrder.Asc;
                            if (sortDirection.HasValue)
                            {
                                switch (sortDirection.Value)
                                {
                                    case ListSortDirection.Ascending:
                                        sqlSortD = ESqlOrder.Asc;
                                        break;
                                    case ListSortDirection.Descending:
                                        sqlSortD = ESqlOrder.Desc;
                                        break;
                                    default:
                                        sqlSortD = ESqlOrder.Asc;
                                        break;
                                }
                            }
                            // Sorting by group name becomes two keys on the phone table, IsTop and
                            // then TreeOrder, both in the clicked direction. For example,
                            // Descending gives IsTop Desc followed by TreeOrder Desc.
                            if (sortName == DataGridConfig.Phone.GroupNameColumns)
                            {
                                var v1 = new SqlSort();
                                v1.ColumnName = "IsTop";
                                v1.Order = sqlSortD;
                                v1.TableName = JW_Phone.TableName;
                                _sort.Add(v1);
                                var v2 = new SqlSort();
                                v2.ColumnName = "TreeOrder";
                                v2.Order = sqlSortD;
                                v2.TableName = JW_Phone.TableName;
                                _sort.Add(v2);
                            }
                            else
                            {
                                var sort = new SqlSort();
                                sort.ColumnName = sortName;
                                sort.Order = sqlSortD;
                                // Union and report columns get an empty table name, the same rule
                                // SetMemoryColumnFilter uses; every other column is qualified with
                                // the phone table.
                                if (DataGridConfig.Phone.UnionColumns.Contains(sortName) || DataGridConfig.Phone.ReportColumns.Contains(sortName))
                                {
                                    sort.TableName = "";
                                }
                                else
                                {
                                    sort.TableName = JW_Phone.TableName;
                                }
                                _sort.Add(sort);
                            }
                        }

                        // Only _sort has changed at this point. The queued task compares it with
                        // _sortCenter and rebuilds the index when they differ.
                        ToDisplayCenter(RecordMDBKey);
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // 中心区数据更新
                GridHelper.GridUpdateEditData = () =>
                {
                    try
                    {
                        // The edit panel is emptied only when nothing is selected; with a
                        // selection it is left unchanged.
                        if (GridHelper.ToGetSelectCount() == 0)
                        {
                            PhoneEditHelper.ToLoadData(null);
                        }
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // 表格更新数据页面
                GridHelper.GridUpdateRecordCount = () =>
                {
                    try
                    {
                        // Recomputes both counters from the grid, with the selected count first
                        // and the index count second.
                        ChangeReCount(GridHelper.ToGetSelectCount(), GridHelper.ToGetIndexCount());
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // 清除表格数据
                GridHelper.GridClearMateInfo = () =>
                {
                    try
                    {
                        // When the grid is emptied, the edit panel, both counters (0 and 0) and
                        // the select-all box are reset together.
                        PhoneEditHelper.ToLoadData(null);
                        ChangeReCount(0, 0);
                        SelectAllCheckShow(false);
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };

                // DefaultSorts refers to the same list object that _sortCenter holds now;
                // assigning a new list to _sortCenter later does not change it.
                GridHelper.DefaultSorts = _sortCenter;

                // 显示的列索引名称
                GridHelper.ShowColumns = DataGridConfig.Phone.GridShowColumns.ToArray();
                // 索引列名称
                GridHelper.IndexColumn = DataGridConfig.Phone.IndexColumn;

                // Called last so the grid starts with every callback, the default sort, the shown
                // columns and the index column already in place.
                GridHelper.InitControl();

                #endregion

                #region 控件事件绑定

                // 筛选清空
                CenterPhoneControl.Filter_LabelControl.FilterClearEvent += (se, arge) =>
                {
                    try
                    {
                        FilterClear();
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };
                // 关闭筛选Tag
                CenterPhoneControl.Filter_LabelControl.FilterHeaderCloseEvent += (s, e) =>
                {
                    try
                    {
                        // The sender's ToString value is used as the id of the header filter to
                        // close.
                        FilterHeaderClose(s.ToString());
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };
                // 关闭筛选文本
                CenterPhoneControl.Filter_LabelControl.FilterTextCloseEvent += (sender, e) =>
                {
                    try
                    {
                        FilterTextClose();
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };
                //关闭筛选模板
                CenterPhoneControl.Filter_LabelControl.FilterTemplateCloseEvent += (sender, e) =>
                {
                    try
                    {
                        FilterTemplateClose();
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error(ex); }
                };
                //添加筛选
                CenterPhoneControl.CenterPhoneGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(DataGridHeader_Click));

                //搜索事件
                CenterPhoneControl.TextBox_Search.Search += (sender, e) => { PhoneSearch(); };
                CenterPhoneControl.comboBox_Search.InitControl(CommonDataSource.PhoneSearchSource);
                // Each combo selection is passed to AdvancedSearchTool together with the current
                // key; any error here is logged with its own message.
                CenterPhoneControl.comboBox_Search.SelectionChanged = (sender) =>
                {
                    try
                    {
                        AdvancedSearchTool.SetAdvancedSearch(RecordMDBKey, searchAdd, sender, EDataType.Phone);
                    }
                    catch (Exception ex)
                    { EditorLogger.Logger.Print.Error("高级搜索报错", ex); }
                };

                // 选择表头
                CenterPhoneControl.Button_Column.Click += ButtonColumn_Click;
                // 复制
                CenterPhoneControl.Menu_Copy.Click += (s_sender, s_e) => { PhoneCopyItem(); };
                // 剪切
                CenterPhoneControl.Menu_Cut.Click += (s_sender, s_e) => { PhoneCutItem(); };
                // 粘贴
                CenterPhoneControl.Menu_Paste.Click += (s_sender, s_e) => { PhonePasteItem(); };
                // 删除
                CenterPhoneControl.Menu_Delete.Click += (s_sender, s_e) => { PhoneDeleteItem(); };
                // 删除并保留
                CenterPhoneControl.Menu_DeleteReAdd.Click += (s_sender, s_e) => { PhoneDeleteReAddItem(); };
                // 还原
                CenterPhoneControl.Menu_Restore.Click += (s_sender, s_e) => { PhoneRestoreItem(); };
                // 上传数据
                CenterPhoneControl.Menu_Upload.Click += (s_sender, s_e) => { PhoneUploadItem(); };
                //导出
                CenterPhoneControl.Menu_Export.Click += (s_sender, s_e) => { PhoneExportItem(); };
                // 选择当前显示
                CenterPhoneControl.Menu_SelectAll.Click += (s_sender, s_e) => { PhoneSelectAllItem(); };

                // 配置表头
                CenterPhoneControl.h_Column_Config.Click += ButtonColumn_Click;

                // 读取本地表头
                tReadGridHeader();

                #endregion

                #region 快捷方式

                // Each hotkey block follows the same pattern. When HotkeyManager has a hotkey for
                // the ID, the routed command goes on the control's CommandBinding with its
                // Executed handler, and the KeyBinding gets the configured key, modifiers and that
                // same command. Without a hotkey, neither the command nor the handler is attached.
                hotkeyItem = HotkeyManager.GetHotkey(EHotkeyID.EditMenu_SelectAll);
                if (hotkeyItem != null)
                {
                    CenterPhoneControl.CommandBinding_SelectAll.Command = SelectAllCommand;
                    CenterPhoneControl.CommandBinding_SelectAll.Executed += SelectAllCommand_Executed;

                    CenterPhoneControl.KeyBinding_SelectAll.Key = hotkeyItem.Key;
                    CenterPhoneControl.KeyBinding_SelectAll.Modifiers = hotkeyItem.Modifier;
                    CenterPhoneControl.KeyBinding_SelectAll.Command = CenterPhoneControl.CommandBinding_SelectAll.Command;
                }

                hotkeyItem = HotkeyManager.GetHotkey(EHotkeyID.EditMenu_Add);
                if (hotkeyItem != null)
                {
                    CenterPhoneControl.CommandBinding_Add.Command = AddItemCommand;
                    CenterPhoneControl.CommandBinding_Add.Executed += AddItemCommand_Executed;

                    CenterPhoneControl.KeyBinding_Add.Key = hotkeyItem.Key;
                    CenterPhoneControl.KeyBinding_Add.Modifiers = hotkeyItem.Modifier;
                    CenterPhoneControl.KeyBinding_Add.Command = CenterPhoneControl.CommandBinding_Add.Command;
                }

                hotkeyItem = HotkeyManager.GetHotkey(EHotkeyID.EditMenu_Delete);
                if (hotkeyItem != null)
                {
                    CenterPhoneControl.CommandBinding_Delete.Command = DeleteItemCommand;
                    CenterPhoneControl.CommandBinding_Delete.Executed += DeleteItemCommand_Executed;

                    CenterPhoneControl.KeyBinding_Delete.Key = hotkeyItem.Key;
                    CenterPhoneControl.KeyBinding_Delete.Modifiers = hotkeyItem.Modifier;
                    CenterPhoneControl.KeyBinding_Delete.Command = CenterPhoneControl.CommandBinding_Delete.Command;
                }

                hotkeyItem = HotkeyManager.GetHotkey(EHotkeyID.EditMenu_Restore);
                if (hotkeyItem != null)
                {
                    CenterPhoneControl.CommandBinding_Restore.Command = RestoreItemCommand;
                    CenterPhoneControl.CommandBinding_Restore.Executed += RestoreItemCommand_Executed;

                    CenterPhoneControl.KeyBinding_Restore.Key = hotkeyItem.Key;
                    CenterPhoneControl.KeyBinding_Restore.Modifiers = hotkeyItem.Modifier;
                    CenterPhoneControl.KeyBinding_Restore.Command = CenterPhoneControl.CommandBinding_Restore.Command;
                }

                hotkeyItem = HotkeyManager.GetHotkey(EHotkeyID.EditMenu_Copy);
                if (hotkeyItem != null)
                {
                    CenterPhoneControl.CommandBinding_Copy.Command = CopyItemCommand;
                    CenterPhoneControl.CommandBinding_Copy.Executed += CopyItemCommand_Executed;

                    CenterPhoneControl.KeyBinding_Copy.Key = hotkeyItem.Key;
                    CenterPhoneControl.KeyBinding_Copy.Modifiers = hotkeyItem.Modifier;
                    CenterPhoneControl.KeyBinding_Copy.Command = CenterPhoneControl.CommandBinding_Copy.Command;
                }

                hotkeyItem = HotkeyManager.GetHotkey(EHotkeyID.EditMenu_Paste);
                if (hotkeyItem != null)
                {
                    CenterPhoneControl.CommandBinding_Paste.Command = PasteItemCommand;
                    CenterPhoneControl.CommandBinding_Paste.Executed += PasteItemCommand_Executed;

                    CenterPhoneControl.KeyBinding_Paste.Key = hotkeyItem.Key;
                    CenterPhoneControl.KeyBinding_Paste.Modifiers = hotkeyItem.Modifier;
                    CenterPhoneControl.KeyBinding_Paste.Command = CenterPhoneControl.CommandBinding_Paste.Command;
                }

                hotkeyItem = HotkeyManager.GetHotkey(EHotkeyID.EditMenu_Cut);
                if (hotkeyItem != null)
                {
                    CenterPhoneControl.CommandBinding_Cut.Command = CutItemCommand;
                    CenterPhoneControl.CommandBinding_Cut.Executed += CutItemCommand_Executed;

                    CenterPhoneControl.KeyBinding_Cut.Key = hotkeyItem.Key;
                    CenterPhoneControl.KeyBinding_Cut.Modifiers = hotkeyItem.Modifier;
                    CenterPhoneControl.KeyBinding_Cut.Command = CenterPhoneControl.CommandBinding_Cut.Command;
                }

                #endregion

                #region 其他定义

                // The edit panel and action panel ask GridHelper for the selection and index on
                // each call, and the action panel reads RecordMDBKey the same way, so each call
                // sees the values of that moment.
                PhoneEditHelper.GetSelectedUuid = () => { return GridHelper.ToGetSelected(); };

                // 操作区初始化
                PhoneActionHelper.GetSelectedUuid = () => { return GridHelper.ToGetSelected(); };
                PhoneActionHelper.GetAllUuid = () => { return GridHelper.ToGetIndexAll(); };
                PhoneActionHelper.GetKey = () => { return RecordMDBKey; };

                // The log toggle only changes the edit row's minimum height, 32 when checked and 0
                // when unchecked; the height itself stays Auto in both cases.
                CenterPhoneControl.Button_BindLog.Unchecked += (aa, bb) =>
                {
                    CenterPhoneControl.RowDefinition_Edit.Height = GridLength.Auto;
                    CenterPhoneControl.RowDefinition_Edit.MinHeight = 0;
                };
                CenterPhoneControl.Button_BindLog.Checked += (aa, bb) =>
                {
                    CenterPhoneControl.RowDefinition_Edit.Height = GridLength.Auto;
                    CenterPhoneControl.RowDefinition_Edit.MinHeight = 32;
                };
                #endregion
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        #endregion

        #region 内存加载 UI

        /// <summary>
        /// Runs when the grid finishes loading and fills the edit panel for the current key.
        /// </summary>
        private void PhoneEditPage()
        {
            try
            {
                PhoneEditHelper.ToLoadData(RecordMDBKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region   界面 数据 更新

        /// <summary>
        /// Marks the next display task to rebuild the index; it does not queue a task itself.
        /// </summary>
        public void SetNeedReload()
        {
            try
            {
                NeedReload = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除右侧列表
        /// </summary>
        public void ToClearDisplayCenter()
        {
            try
            {
                // A task with null parameters makes CenterDisplayTaskCore clear the grid instead
                // of loading it.
                if (CenterPhoneControl != null)
                {
                    LIFOTaskState obj = new LIFOTaskState(null);
                    centerDisplayTaskTimer.AddTask(obj);
                }
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        /// <summary>
        /// 显示右侧列表
        /// </summary>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (CenterPhoneControl != null)
                {
                    // A null key queues the same clearing task as ToClearDisplayCenter. A non-null
                    // key is wrapped in an object array because CenterDisplayTaskCore reads
                    // element 0.
                    if (akey == null)
                    {
                        LIFOTaskState obj = new LIFOTaskState(null);
                        centerDisplayTaskTimer.AddTask(obj);
                    }
                    else
                    {
                        LIFOTaskState obj = new LIFOTaskState(new object[] { akey });
                        centerDisplayTaskTimer.AddTask(obj);
                    }
                }
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        /// <summary>
        /// 清除中心区
        /// </summary>
        public void ToClearCenter()
        {
            try
            {
                // Clears at once rather than through the queue, then blocks the calling thread,
                // polling every 10 ms until GridHelper reports that binding is complete.
                CenterDisplayTaskClearCenter();
                while (!GridHelper.BindingComplate)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }
        /// <summary>
        /// 清除中心区数据
        /// </summary>
        void CenterDisplayTaskClearCenter()
        {
            try
            {
                // The key reset takes the same lock as the key write in CenterDisplayTaskCore.
                // Setting NeedReload makes the next display rebuild the index, even if it receives
                // the key that was shown before.
                lock (this) { RecordMDBKey = null; }
                NeedReload = true;

                GridHelper.ToBindingDataClear();


            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        /// <summary>
        /// Body of each queued display task. It chooses between a full index rebuild and a light
        /// row update by checking, in order, NeedReload, the key, the report filter, the sort and
        /// the FilterManager filter. Once one check calls for a rebuild, the later comparisons are
        /// skipped, but each new value is still stored for the next run.
        /// </summary>
        void CenterDisplayTaskCore(LIFOTaskState TaskParm)
        {
            try
            {
                if (TaskParm != null && TaskParm.TaskParam != null)
                {
                    // A cancelled task returns at once and leaves the grid and all stored state as
                    // they were.
                    if (TaskParm.TaskCancel)
                    {
                        return;
                    }

                    //获取数据key
                    DBKey dbkey = ((object[])TaskParm.TaskParam)[0] as DBKey;
                    //数据刷新添加
                    var TLoadData = false;
                    //重新加载逻辑
                    if (NeedReload)
                    {
                        NeedReload = false;
                        TLoadData = true;
                    }
                    //检查传入数据和缓存
                    if (!TLoadData && !DataGridCompare.CompareDBKey(dbkey, RecordMDBKey))
                    {
                        TLoadData = true;
                    }
                    //计算key
                    lock (this)
                    {
                        // RecordMDBKey is updated in place rather than replaced, so the object
                        // returned earlier by PhoneActionHelper.GetKey reflects the new type and
                        // key. A null dbkey leaves the values unchanged, or leaves a fresh empty
                        // key when none existed before.
                        if (RecordMDBKey == null)
                        {
                            RecordMDBKey = new DBKey();
                        }

                        if (dbkey != null)
                        {
                            RecordMDBKey.DBType = dbkey.GetDBType();
                            RecordMDBKey.Key = dbkey.Key;
                        }
                    }

                    //检查报表
                    if (!TLoadData && !DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
                    {
                        TLoadData = true;
                    }
                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;
                    //计算排序
                    if (!TLoadData && !DataGridCompare.CompareSqlSort(_sortCenter, _sort))
                    {
                        TLoadData = true;
                    }
                    // After this assignment _sortCenter and _sort refer to the same list.
                    _sortCenter = _sort;

                    //计算过滤
                    var swhere = FilterManager.GetFilterSql(EDataType.Phone);
                    if (!TLoadData && !DataGridCompare.CompareSqlWhere(_whereRecord, swhere))
                    {
                        TLoadData = true;
                    }
                    _whereRecord = swhere;


                    // A rebuild queries the index again with the stored key, filter and sort;
                    // otherwise only the rows already bound are refreshed for the key. The edit
                    // panel is reloaded in both cases.
                    if (TLoadData)
                    {
                        GridHelper.ToLoadBindingDataIndex(RecordMDBKey, _whereRecord, _sortCenter);
                    }
                    else
                    {
                        GridHelper.ToBindingDataUpdate(RecordMDBKey);
                    }

                    PhoneEditHelper.ToLoadData(RecordMDBKey);
                }
                else
                {
                    // A task with null parameters clears the center area unless it has been
                    // cancelled.
                    if (TaskParm.TaskCancel)
                    {
                        return;
                    }
                    CenterDisplayTaskClearCenter();
                }
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        /// <summary>
        /// 添加删除项
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aAddDatas"></param>
        /// <param name="aDeleteUuids"></param>
        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // Forwards incremental adds and deletes straight to the grid. There is no try block
            // here, so exceptions reach the caller.
            GridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }

        /// <summary>
        /// 显示或隐藏报表指标列
        /// </summary>
        /// <param name="aShow"></param>
        public void ShowReportColumn(bool aShow)
        {
            try
            {
                // Runs on the control's dispatcher. Hiding the report columns also removes report
                // sorts and report header filters, so hidden columns no longer sort or filter the
                // list. Each of the five columns has its Visibility written only when it changes.
                InvokeHelper.InvokeOnCheck(CenterPhoneControl, delegate
               {
                   Visibility DisplayVisibility = Visibility.Collapsed;
                   if (aShow)
                   {
                       DisplayVisibility = Visibility.Visible;
                   }
                   else
                   {
                       DisplayVisibility = Visibility.Collapsed;
                       ClearReportSortAndHeader();
                   }
                   if (CenterPhoneControl.RCost.Visibility != DisplayVisibility) CenterPhoneControl.RCost.Visibility = DisplayVisibility;
                   if (CenterPhoneControl.RClick.Visibility != DisplayVisibility) CenterPhoneControl.RClick.Visibility = DisplayVisibility;
                   if (CenterPhoneControl.RImpression.Visibility != DisplayVisibility) CenterPhoneControl.RImpression.Visibility = DisplayVisibility;
                   if (CenterPhoneControl.RCtr.Visibility != DisplayVisibility) CenterPhoneControl.RCtr.Visibility = DisplayVisibility;
                   if (CenterPhoneControl.RCpc.Visibility != DisplayVisibility) CenterPhoneControl.RCpc.Visibility = DisplayVisibility;
               }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        /// <summary>
        /// 清除报表的排序和筛选条件
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                if (_sortCenter != null)
                {
                    // Removes sort entries on report columns. When nothing is left, both
                    // _sortCenter and _sort go back to the default sort.
                    _sortCenter.RemoveAll(s => DataGridConfig.Phone.ReportColumns.Contains(s.ColumnName));
                }
                if (_sortCenter == null || _sortCenter.Count == 0)
                {
                    _sortCenter = DataGridConfig.Phone.DefaultSort;
                    _sort = _sortCenter;
                }
                // Closes every phone header filter keyed by a report column name. No redisplay is
                // queued here, so the caller decides when to refresh.
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.Phone) && FilterManager.MainFilter.HeaderSearch[EDataType.Phone] != null)
                {
                    var list = DataGridConfig.Phone.ReportColumns;
                    foreach (var str in list)
                    {
                        if (FilterManager.MainFilter.HeaderSearch[EDataType.Phone].ContainsKey(str))
                        {
                            FilterManager.CloseHeaderSearch(EDataType.Phone, str);
                        }
                    }
                }
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        public void SetGridSpaceWidth(double aWidth)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(CenterPhoneControl, () =>
                {
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        /// <summary>
        /// 更新记录数
        /// </summary>
        internal void ChangeReCount(int aSelectCount, int aRecordCount)
        {
            try
            {
                // Both counters are written as plain integer text on the control's dispatcher.
                InvokeHelper.Invoke(CenterPhoneControl, delegate
                {
                    CenterPhoneControl.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
                    CenterPhoneControl.RecordCount.RecordCountTextStr = aRecordCount.ToString();
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        #endregion

        #region 命令

        #region 添加
        /// <summary>
        /// The add, copy, paste and cut hotkeys call the same PhoneActionHelper methods as the
        /// matching context-menu items.
        /// </summary>
        private void AddItemCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                PhoneActionHelper.DirectAdd();
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }
        #endregion

        #region 复制
        private void CopyItemCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                PhoneActionHelper.DirectCopy();
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }
        #endregion

        #region 粘贴
        private void PasteItemCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                PhoneActionHelper.DirectPaste();
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }
        #endregion

        #region 剪切
        private void CutItemCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                PhoneActionHelper.DirectCut();
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }
        #endregion

        #region 选择全部
        /// <summary>
        /// The select-all hotkey runs the same path as ticking the checkbox.
        /// </summary>
        private void SelectAllCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SelectAllCheckChecked();
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }
        #endregion

        #region 还原
        private void RestoreItemCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                PhoneActionHelper.Restore();
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }
        #endregion


        #endregion

        #region  全选、反选操作

        /// <summary>
        /// 设置全选框状态
        /// </summary>
        private void SelectAllCheckShow(bool? value)
        {
            // Setting IsChecked can raise Checked or Unchecked straight away. The flag makes those
            // handlers skip, so a count update never re-selects or clears rows. A null value shows
            // the box as indeterminate.
            if (CenterPhoneControl != null)
            {
                InvokeHelper.Invoke(CenterPhoneControl, delegate
                {
                    isSetSelectAll = true;
                    CenterPhoneControl.SelectAllCheck.IsChecked = value;
                    isSetSelectAll = false;
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAllCheckChecked()
        {
            try
            {
                // Returns when the change came from SelectAllCheckShow instead of the user.
                if (isSetSelectAll) return;
                // Binding state is captured before the selection changes. If binding was still in
                // progress then, the box ends up indeterminate instead of ticked.
                var BindingComplate = GridHelper.BindingComplate;
                // The selection is cleared first and then every uuid in the current index is
                // selected, so the result matches the index exactly, with nothing left over from
                // an earlier selection.
                GridHelper.ToClearSelect();
                var list = GridHelper.ToGetIndexAll();
                if (list != null && list.Count>0)
                {
                    foreach (var uuid in list)
                    {
                        GridHelper.ToSetSelect(uuid);
                    }
                }
                // Bound rows and the edit panel are refreshed after the loop so that they show the
                // new selection.
                GridHelper.ToBindingDataUpdate(RecordMDBKey);
                PhoneEditHelper.ToLoadData(RecordMDBKey);

                if (BindingComplate)
                {
                    SelectAllCheckShow(true);
                }
                else
                {
                    SelectAllCheckShow(null);
                }
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        /// <summary>
        /// 反选
        /// </summary>
        private void SelectAllCheckUnchecked()
        {
            try
            {
                if (isSetSelectAll) return;

                // Acts only when something is selected; unticking with nothing selected changes
                // nothing, not even the box.
                if (GridHelper.ToGetSelectCount() != 0)
                {
                    GridHelper.ToClearSelect();

                    GridHelper.ToBindingDataUpdate(RecordMDBKey);

                    PhoneEditHelper.ToLoadData(RecordMDBKey);

                    SelectAllCheckShow(false);
                }

            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        #endregion

        #region 筛选



        /// <summary>
        /// Each filter-close handler changes the phone filters in FilterManager and then asks
        /// MainManager, not this helper, to redisplay the current key.
        /// </summary>
        private void FilterClear()
        {

            FilterManager.CloseAll(EDataType.Phone);
            MainManager.ToDisplayCenter(RecordMDBKey);
        }


        private void FilterHeaderClose(string aHeaderUuid)
        {
            FilterManager.CloseHeaderSearch(EDataType.Phone, aHeaderUuid);

            MainManager.ToDisplayCenter(RecordMDBKey);
        }


        private void FilterTextClose()
        {
            FilterManager.CloseTextSearch(EDataType.Phone);
            MainManager.ToDisplayCenter(RecordMDBKey);
        }


        private void FilterTemplateClose()
        {
            FilterManager.CloseTemplateSearch(EDataType.Phone);
            MainManager.ToDisplayCenter(RecordMDBKey);
        }

        /// <summary>
        /// 筛选按钮事件
        /// </summary>
        private void DataGridHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Attached as a Checked handler on the whole grid, so it reacts only to the toggle
                // named HeaderFilter whose Tag holds the column header; other toggle buttons in
                // the grid are ignored.
                var button = e.OriginalSource as System.Windows.Controls.Primitives.ToggleButton;
                if (button != null && button.Name == "HeaderFilter")
                {
                    var header = button.Tag as System.Windows.Controls.Primitives.DataGridColumnHeader;
                    if (header != null)
                    {
                        var column = header.Column;
                        if (column != null)
                        {
                            string filter_id = column.SortMemberPath.ToLower();
                            string headerText = column.Header.ToString();
                            ConcurrentDictionary<string, MHeaderSearch> headers = new ConcurrentDictionary<string, MHeaderSearch>();
                            // When four or more header filters are already set for phones, only a
                            // tip popup is shown and no new filter is opened.
                            if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Phone, out headers) && headers != null && headers.Count >= 4)
                            {
                                filter.Popup("", headerText, button, FilterEnum.TipFilter, 2, false);
                                return;
                            }
                            // The popup's confirm goes to SetMemoryColumnFilter. The column is
                            // chosen by header text: text columns get the search-sign list,
                            // status, pause and tag columns get fixed item lists, and date or
                            // numeric columns need neither. Headers not listed in the switch open
                            // no popup.
                            filter.Sure_Delegate = SetMemoryColumnFilter;
                            switch (headerText)
                            {
                                case DataGridConfig.Phone.CodeColumn:
                                    filter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    // The code column filters on the JW_Phone.Num field rather
                                    // than on a DataGridConfig column name.
                                    filter.Popup(JW_Phone.Num, headerText, button, FilterEnum.TextFilter, 2, false);
                                    break;
                                case DataGridConfig.Phone.OnlineStatusColumn:
                                    filter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(Domain.Common.CommonDataSource.PhoneOnlineStatus);
                                    filter.Popup(DataGridConfig.Phone.OnlineStatusColumn, headerText, button, FilterEnum.EnumFilter, 2, false);
                                    break;
                                case DataGridConfig.Phone.PauseColumn:
                                    filter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                                    filter.Popup(DataGridConfig.Phone.PauseColumn, headerText, button, FilterEnum.EnumFilter, 2, false);
                                    break;
                                case DataGridConfig.Phone.sMDColumn:
                                    filter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    filter.Popup(DataGridConfig.Phone.sMDColumn, headerText, button, FilterEnum.TextFilter, 2, false);
                                    break;
                                case DataGridConfig.Phone.AliasColumn:
                                    filter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    filter.Popup(DataGridConfig.Phone.AliasColumn, headerText, button, FilterEnum.TextFilter, 2, false);
                                    break;
                                case DataGridConfig.Phone.AddTimeColumn:
                                    filter.Popup(DataGridConfig.Phone.AddTimeColumn, headerText, button, FilterEnum.DateFilter, 2, false);
                                    break;
                                case DataGridConfig.Phone.BalanceColumn:
                                    filter.Popup(DataGridConfig.Phone.BalanceColumn, headerText, button, FilterEnum.DigitFilter, 2, false);
                                    break;
                                case DataGridConfig.Phone.UsePCountColumn:
                                    filter.Popup(DataGridConfig.Phone.UsePCountColumn, headerText, button, FilterEnum.DigitFilter, 0, false);
                                    break;
                                case DataGridConfig.Phone.UsePActiveColumn:
                                    filter.Popup(DataGridConfig.Phone.UsePActiveColumn, headerText, button, FilterEnum.DigitFilter, 0, false);
                                    break;
                                case DataGridConfig.Phone.UsePFailureColumn:
                                    filter.Popup(DataGridConfig.Phone.UsePFailureColumn, headerText, button, FilterEnum.DigitFilter, 0, false);
                                    break;
                                case DataGridConfig.Phone.UsePWaitColumn:
                                    filter.Popup(DataGridConfig.Phone.UsePWaitColumn, headerText, button, FilterEnum.DigitFilter, 0, false);
                                    break;
                                case DataGridConfig.Phone.ErrorLogColumn:
                                    filter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                    filter.Popup(DataGridConfig.Phone.ErrorLogColumn, headerText, button, FilterEnum.TextFilter, 2, false);
                                    break;
                                case DataGridConfig.Phone.TagColumn:
                                    filter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(Domain.Common.CommonDataSource.TagSource);
                                    // The tag column opens an EditStateFilter keyed on
                                    // DataGridConfig.Phone.EditState, and it is the only case here
                                    // that passes true as the last argument.
                                    filter.Popup(DataGridConfig.Phone.EditState, headerText, button, FilterEnum.EditStateFilter, 0, true);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        /// <summary>
        /// 设置随机筛选规则
        /// </summary>
        private void SetMemoryColumnFilter(string aHeaderUuid, Pro.ExControls.UserControls.Filter.FilterSign aHeaderSign, List<FilterItem> aHeaderItems, Pro.ExControls.UserControls.Filter.FilterEnum aFilterEnum, string aHeaderText)
        {
            // Converts the popup's items and sign into the FilterManager types used to build the
            // header search.
            var headerItems = Convert.HeaderSearchFilterConvert.HeaderItemToControlItem(aHeaderItems);
            var sqlSign = Convert.HeaderSearchFilterConvert.HeaderSignToSearchSign(aHeaderSign);
            MHeaderSearchItem headerItem = new MHeaderSearchItem();
            // Same table rule as in sorting: union and report columns are left without a table
            // name.
            if (DataGridConfig.Phone.UnionColumns.Contains(aHeaderUuid) || DataGridConfig.Phone.ReportColumns.Contains(aHeaderUuid))
            {
                headerItem.TableName = "";
            }
            else
            {
                headerItem.TableName = JW_Phone.TableName;
            }
            headerItem.SearchName = aHeaderUuid;
            headerItem.SearchType = EDataType.Phone;
            headerItem.SearchSign = sqlSign;
            headerItem.ValueList = new List<object>();
            headerItem.TextList = new List<string>();

            // Only items with a non-null Value are kept. Each one adds to both lists at once, so
            // ValueList[i] and TextList[i] stay paired for the label below.
            foreach (var headerIt in headerItems)
            {
                if (headerIt != null && headerIt.Value != null)
                {
                    headerItem.ValueList.Add(headerIt.Value);
                    headerItem.TextList.Add(headerIt.Text.ToString());
                }
            }

            string selectName = "";

            // Builds the filter tag label. Equal gives "Balance 5". Like gives "Alias
            // ab..." (two spaces). BetweenAnd needs two values, giving "Balance 1 - 5". Any other
            // sign gives the header, the sign's attached text and all texts joined by 、. If there
            // are too few values the label stays empty.
            switch (sqlSign)
            {
                case ESqlSearchSign.Equal:
                    if (headerItem.ValueList.Count >= 1)
                    {
                        selectName = String.Format("{0} {1}", aHeaderText, headerItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.Like:
                    if (headerItem.ValueList.Count >= 1)
                    {
                        selectName = String.Format("{0}  {1}...", aHeaderText, headerItem.TextList[0]);
                    }
                    break;
                case ESqlSearchSign.BetweenAnd:
                    if (headerItem.ValueList.Count > 1)
                    {
                        selectName = String.Format("{0} {1} - {2}", aHeaderText, headerItem.TextList[0], headerItem.TextList[1]);
                    }
                    break;
                default:
                    if (headerItem.ValueList.Count > 0)
                    {
                        String str1Now = String.Join("、", headerItem.TextList.ToArray());
                        selectName = String.Format("{0} {1} {2}", aHeaderText, sqlSign.GetAttachBinderData(), str1Now);
                    }
                    break;
            }

            // The header id is used as the search's Uuid and is also passed as the key to
            // SetHeaderSearch, along with the label built above.
            MHeaderSearch headerSearch = new MHeaderSearch();
            headerSearch = new MHeaderSearch();
            headerSearch.Name = selectName;
            headerSearch.SearchItems = new List<MHeaderSearchItem>() { headerItem };
            headerSearch.Uuid = aHeaderUuid;

            FilterManager.SetHeaderSearch(EDataType.Phone, headerSearch, aHeaderUuid, selectName);
            MainManager.ToDisplayCenter(RecordMDBKey);
        }

        #endregion

        #region 搜索

        private void PhoneSearch()
        {
            try
            {
                // Exact matching is taken from the search box's IsExact flag.
                bool isExact = false;
                if (CenterPhoneControl.TextBox_Search.IsExact)
                {
                    isExact = true;
                }
                List<string> lines = CenterPhoneControl.TextBox_Search.GetLines();
                // Non-empty lines set the text search, while empty or null lines remove it. The
                // list is redisplayed only when a key has been loaded; with no key, the filter
                // change waits for the next display request.
                if (lines != null && lines.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.Phone, lines, isExact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.Phone);
                }
                DBKey key = RecordMDBKey;
                if (key != null)
                {
                    MainManager.ToDisplayCenter(key);
                }
            }
            catch (Exception ex)
            { EditorLogger.Logger.Print.Error(ex); }
        }

        #endregion

        #region 选择表头

        /// <summary>
        /// 选择表头事件
        /// </summary>
        private void ButtonColumn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // 显示表头信息
                int index = 0;
                // Collects only columns whose header is a non-blank string. ExColumn's visible
                // flag marks which of them the dialog may edit.
                List<ColumnItem> lst = new List<ColumnItem>();
                foreach (DataGridColumn column in CenterPhoneControl.CenterPhoneGrid.Columns)
                {
                    index++;
                    if (column.Header.GetType() == typeof(System.String))
                    {
                        string headerText = column.Header.ToString().Trim();
                        if (!string.IsNullOrEmpty(headerText))
                        {
                            ColumnItem item = new ColumnItem();
                            item.IsShow = (column.Visibility == Visibility.Visible);
                            item.CanEdit = Pro.ExControls.AttachedProperty.ExColumn.GetVisible(column);
                            item.ColumnName = column.SortMemberPath;
                            item.DisplayName = headerText;
                            item.ColumnWidth = column.ActualWidth;
                            item.Column = column;
                            item.Index = column.DisplayIndex;
                            lst.Add(item);
                        }
                    }
                }


                // Items are ordered by their current DisplayIndex so the dialog lists the columns
                // in on-screen order.
                var columnItems = lst.OrderBy(a => a.Index).ToList();

                ObservableCollection<ColumnItem> Option_Right = new ObservableCollection<ColumnItem>();

                foreach (var citem in columnItems)
                {
                    if (citem.CanEdit)
                    {
                        Option_Right.Add(citem);
                    }
                }

                // Option_Right is passed by ref and read back after the dialog closes, so the
                // dialog's edits to its items become the new column settings.
                SystemColumnOption sysColumn = new SystemColumnOption(ref Option_Right);
                /*添加弹出窗口的父窗体*/
                sysColumn.Owner = System.Windows.Application.Current.MainWindow;
                /*设置窗体弹出在父窗体中央*/
                sysColumn.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // On confirm, each edited column gets its visibility, width and header, plus a
                // display index of Index + 2; for example, an item at index 3 moves to display
                // index 5. The same values go into the list that is saved only when the dialog's
                // IsSaveLine is set.
                if (sysColumn.ShowDialog().Value)
                {
                    List<ColumnItemParameter> cip = new List<ColumnItemParameter>();
                    foreach (ColumnItem item in Option_Right)
                    {
                        ColumnItemParameter columnitem = new ColumnItemParameter();
                        item.Column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        item.Column.DisplayIndex = item.Index+ 2;
                        item.Column.Width = item.ColumnWidth;
                        item.Column.Header = item.DisplayName;
                        columnitem.IsShow = item.IsShow;
                        columnitem.DisplayIndex = item.Index+ 2;
                        columnitem.ColumnWidth = item.ColumnWidth;
                        columnitem.DisplayName = item.DisplayName;
                        cip.Add(columnitem);
                    }
                    if (sysColumn.IsSaveLine)
                    {
                        SaveGridHeader(cip);
                    }
                }

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("配置表头报错", ex);
            }
        }

        // 保存至本地
        private void SaveGridHeader(List<ColumnItemParameter> gridParam)
        {
            try
            {
                // Settings are serialized to JSON and written through GridHeaderManager for the
                // phone type, and tReadGridHeader reads them back when the helper starts.
                string msg = JsonHelper.SerializeObject(gridParam);

                GridHeaderManager gridHeaderManager = new GridHeaderManager(EDataType.Phone);

                gridHeaderManager.Write(msg);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("SaveGridHeader报错", ex);
            }
        }

        // 获取本地存储的表头
        private void tReadGridHeader()
        {
            try
            {
                var gridHeader = new GridHeaderManager(EDataType.Phone);
                if (gridHeader != null)
                {
                    List<ColumnItemParameter> vListgrid = gridHeader.Read();
                    if (vListgrid != null)
                    {
                        if (vListgrid.Count > 0)
                        {
                            // Saved entries are matched to columns by header text. An entry whose
                            // header no longer appears is skipped, and columns without an entry
                            // keep their layout. DisplayIndex is applied as saved, which already
                            // includes the offset added in ButtonColumn_Click.
                            var columnList = CenterPhoneControl.CenterPhoneGrid.Columns.ToList();

                            foreach (ColumnItemParameter item in vListgrid)
                            {
                                var column = columnList.Find(p => p.Header.ToString().Equals(item.DisplayName));
                                if (column != null)
                                {
                                    column.Visibility = item.IsShow ? Visibility.Visible : Visibility.Collapsed;
                                    column.DisplayIndex = item.DisplayIndex;
                                    column.Width = item.ColumnWidth;
                                    column.Header = item.DisplayName;
                                }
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

        #region 上传

        // 上传
        private void PhoneUploadItem()
        {
            try
            {
                // The upload menu item calls DirectUpload with false.
                PhoneActionHelper.DirectUpload(false);

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }


        #endregion

        #region 导出

        // 导出
        private void PhoneExportItem()
        {
            try
            {
                PhoneActionHelper.DirectExport();

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion
        #region 删除

        // 删除
        private void DeleteItemCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The delete hotkey and the Delete menu item both end in DirectDelete.
                PhoneActionHelper.DirectDelete();

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        // 删除
        private void PhoneDeleteItem()
        {
            try
            {
                PhoneActionHelper.DirectDelete();

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        // 删除并保留
        private void PhoneDeleteReAddItem()
        {
            try
            {
                // Delete-and-keep uses its own action-helper method, separate from the plain
                // delete.
                PhoneActionHelper.DirectDeleteReAdd();

            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 还原
        // 还原
        private void PhoneRestoreItem()
        {
            try
            {
                // The restore menu item and the restore hotkey both call
                // PhoneActionHelper.Restore.
                PhoneActionHelper.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 选择当前显示
        // 选择显示电话
        private void PhoneSelectAllItem()
        {
            try
            {
                // Selecting the current display works exactly like ticking select-all, including
                // the refresh of the rows and the edit panel.
                SelectAllCheckChecked();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 粘贴
        // 粘贴
        private void PhonePasteItem()
        {
            try
            {
                // The menu paste, cut and copy items below call the same action-helper methods as
                // their hotkeys.
                PhoneActionHelper.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        #endregion

        #region 剪切
        // 剪切
        private void PhoneCutItem()
        {
            try
            {
                PhoneActionHelper.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        #region 复制
        // 复制
        private void PhoneCopyItem()
        {
            try
            {
                PhoneActionHelper.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

    }
}
