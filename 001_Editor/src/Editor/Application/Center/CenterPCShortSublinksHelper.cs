/*
 * Runs the grid view of PCShortSublinks records. It gives a DataGridHelper callbacks that load,
 * sort, select and copy rows through BPCShortSublinks, and it connects the grid to the edit panel,
 * action panel, context menu, hotkeys, header filter popups and quick search. Each filter or sort
 * change is stored in FilterManager or mSearchSorts and then ends in a display request.
 * ToDisplayCenter adds a LIFOTaskState to mLIFOTaskTimer, and ToDisplayCenterEventHandle compares
 * the key, report filter, sorts and filter conditions with the last ones used, then picks either a
 * full index reload or a lighter binding update. The select-all checkbox follows the grid's
 * selection counts, and noCheckedChange keeps its own updates from feeding back into selection.
 */
using System;
using Editor.Application.Logging;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Editor.Application.AppSystem;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Manager;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Search;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.ExControls.AttachedProperty;
using Pro.ExControls.UserControls.Filter;

namespace Editor.Application.Center
{
    /// <summary>
    /// Built once for each CenterPCShortSublinks control. Every field below belongs to the instance
    /// except mRecordReportFilter, which is static, so all instances of this helper share it.
    /// </summary>
    public class CenterPCShortSublinksHelper
    {
        #region 声明

        /// <summary>
        /// Holds the grid's row index, selection and loaded rows. The constructor assigns all of
        /// its callbacks before calling InitControl, and most of the selection and display methods
        /// here act through it.
        /// </summary>
        private DataGridHelper gridHelper;

        /// <summary>
        /// Runs copy, cut, paste, delete, delete-and-re-add, restore, export and upload for both
        /// menu clicks and hotkeys. It reads the selected ids, all ids and the current key through
        /// delegates assigned at the end of the constructor.
        /// </summary>
        private PCShortSublinksActionHelper helper_ActionPanel;

        /// <summary>
        /// Reloaded with mDBKey after selection or display changes. It is given null when no row is
        /// selected or when the grid is cleared.
        /// </summary>
        private PCShortSublinksEditHelper helper_EditPanel;

        private CenterPCShortSublinks mControl;

        /// <summary>
        /// Passed to AdvancedSearchTool.SetAdvancedSearch whenever a search template is chosen in
        /// the combo box.
        /// </summary>
        private TemplateSearchAdd searchAdd;

        /// <summary>
        /// A single popup shared by every header filter button. Sure_Delegate is reassigned before
        /// each popup opens. Sign and item sources are set only for the columns that use them, so a
        /// source set by one column can still be there when another column opens the popup.
        /// </summary>
        private PopupFilter _PopupFilter = new PopupFilter();

        /// <summary>
        /// Forces the next display task to rebuild the index even when the key, report filter,
        /// sorts and filter conditions are unchanged. ToDisplayCenterEventHandle reads it and
        /// resets it to false in the same step.
        /// </summary>
        private bool mNeedReload;

        /// <summary>
        /// Sort requested by the latest header click or by ClearReportSortAndHeader. It has no
        /// effect until a display task compares it with searchSortsOld and then copies it there.
        /// </summary>
        private List<SqlSort> mSearchSorts = DataGridConfig.PCShortSublinks.DefaultSort;

        /// <summary>
        /// Copy of FilterManager.ReportFilter taken by the last display task. Both the index query
        /// and the row loads receive this copy, not the live filter, so rows loaded later still
        /// match the report period the index was built with.
        /// </summary>
        public static GridReportFilter mRecordReportFilter = new GridReportFilter();

        /// <summary>
        /// Scope currently shown. A display task assigns it inside lock(this), and the two clear
        /// paths set it to null. The edit and action panels read it through GetMainManagerKey or
        /// receive it directly.
        /// </summary>
        private DBKey mDBKey;

        /// <summary>
        /// Sort used for the last index load. It is also handed to gridHelper as DefaultSorts, and
        /// ClearReportSortAndHeader removes report-column entries from it.
        /// </summary>
        private List<SqlSort> searchSortsOld = DataGridConfig.PCShortSublinks.DefaultSort;

        /// <summary>
        /// Filter conditions used for the last index load. It is null until the first display task
        /// with a parameter stores FilterManager's current conditions.
        /// </summary>
        private List<SqlWhere> searchWheresOld = null;

        /// <summary>
        /// True only while SetNewSelectAll assigns IsChecked. The Checked and Unchecked handlers
        /// that this assignment raises then return at once instead of reselecting or clearing every
        /// row.
        /// </summary>
        private bool noCheckedChange = false;
        /// <summary>
        /// Task queue whose handler is ToDisplayCenterEventHandle. ToDisplayCenter and
        /// ToClearDisplayCenter only add tasks to it; all grid reloading and clearing for display
        /// requests happens in the handler.
        /// </summary>
        private LIFOTaskTimer mLIFOTaskTimer;

        #endregion

        #region 快捷键

        /// <summary>
        /// 数据全选消息
        /// </summary>
        private RoutedCommand selectAllCmd = new RoutedCommand();

        /// <summary>
        /// 复制消息
        /// </summary>
        private RoutedCommand copyCmd = new RoutedCommand();

        /// <summary>
        /// 粘贴消息
        /// </summary>
        private RoutedCommand pasteCmd = new RoutedCommand();

        /// <summary>
        /// 删除消息
        /// </summary>
        private RoutedCommand deleteCmd = new RoutedCommand();

        /// <summary>
        /// 剪切消息
        /// </summary>
        private RoutedCommand cutCmd = new RoutedCommand();

        /// <summary>
        /// 还原消息
        /// </summary>
        private RoutedCommand restoreCmd = new RoutedCommand();

        /// <summary>
        /// 生成链接消息
        /// </summary>
        private RoutedCommand generatePlansCmd = new RoutedCommand();

        #endregion

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="aControl">控件</param>
        public CenterPCShortSublinksHelper(CenterPCShortSublinks aControl)
        {
            // Any exception during setup is logged and swallowed, so a failure partway through
            // leaves the later events, hotkeys and panel delegates unassigned, while the helper
            // object is still created.
            try
            {
                this.mControl = aControl;

                // The first five columns stay fixed while the grid scrolls horizontally. The loop
                // then caps each of them at 600 units wide, so the grid must define at least five
                // columns before this runs.
                this.mControl.CenterPCShortSublinksGrid.FrozenColumnCount = 5; //设置默认冻结列数

                for (int loop = 0; loop < this.mControl.CenterPCShortSublinksGrid.FrozenColumnCount; loop++)
                {
                    this.mControl.CenterPCShortSublinksGrid.Columns[loop].MaxWidth = 600;
                }
                // The timer is created before gridHelper, so the sort callback, which calls
                // ToDisplayCenter and queues on this timer, always finds it in place.
                this.mLIFOTaskTimer = new LIFOTaskTimer(this.ToDisplayCenterEventHandle);
                this.helper_ActionPanel = new PCShortSublinksActionHelper(this.mControl.ActionPanel_PCShortSublinks);
                this.helper_EditPanel = new PCShortSublinksEditHelper(this.mControl.Edit_PCShortSublinks);
                // The grid helper also gets the control's own scrollbar and busy indicator, which
                // it drives while loading.
                this.gridHelper = new DataGridHelper(this.mControl, this.mControl.CenterPCShortSublinksGrid, this.mControl.MyScrollBar, this.mControl.BusySign);
                this.mControl.SelectAllCheck.Checked += new RoutedEventHandler(this.Grid_SelectAll_Checked);
                this.mControl.SelectAllCheck.Unchecked += new RoutedEventHandler(this.Grid_SelectAll_Unchecked);

                //grid 数据加载
                this.gridHelper.GridCopyItem = (_entityBase, _entityBaseCopy) =>
                                               {
                                                   try
                                                   {
                                                       MPCShortSublinks entityBase = _entityBase as MPCShortSublinks;
                                                       MPCShortSublinks entityBaseCopy = _entityBaseCopy as MPCShortSublinks;

                                                       entityBase.Copy(entityBaseCopy);
                                                   }
                                                   catch (Exception ex)
                                                   {
                                                       EditorLogger.Logger.Print.Error(ex);
                                                   }
                                               };
                // Double-clicking a row selects the tree node whose id is the row's GroupUUID.
                // Rows that are not MPCShortSublinks are ignored.
                this.gridHelper.GridDoubleClick = (_entity) =>
                                                  {
                                                      try
                                                      {
                                                          MPCShortSublinks entity = _entity as MPCShortSublinks;
                                                          if (entity != null)
                                                          {
                                                              MainManager.ToSelectTreeItem(entity.GroupUUID);
                                                          }
                                                      }
                                                      catch (Exception ex)
                                                      {
                                                          EditorLogger.Logger.Print.Error(ex);
                                                      }
                                                  };
                // Called when the grid wants the editor refreshed; it reloads the edit panel for
                // the current mDBKey.
                this.gridHelper.GridEditorLoad = () =>
                                                 {
                                                     this.UpdateEditData();
                                                 };
                // Row loading passes the static report filter copy, so the values in each row come
                // from the report period of the last display task.
                this.gridHelper.GridLoadData = (_key, _uuid, _columns) => { return BPCShortSublinks.GridLoadData(_key, _uuid, mRecordReportFilter, _columns); };
                // Keeps the select-all checkbox in step with the counts. For example, 0 of 50
                // selected gives false, 50 of 50 gives true, and 12 of 50 gives null (partial). A
                // record count of 0 always gives false.
                this.gridHelper.GridSelectCountChanged = (_selectCount, _recordCount) =>
                                                         {
                                                             try
                                                             {
                                                                 this.UpdateTotal(_selectCount, _recordCount);
                                                                 if (_recordCount == 0 || _selectCount == 0)
                                                                 {
                                                                     this.SetNewSelectAll(false);
                                                                 }
                                                                 else if (_selectCount == _recordCount)
                                                                 {
                                                                     this.SetNewSelectAll(true);
                                                                 }
                                                                 else
                                                                 {
                                                                     this.SetNewSelectAll(null);
                                                                 }
                                                             }
                                                             catch (Exception ex)
                                                             {
                                                                 EditorLogger.Logger.Print.Error(ex);
                                                             }
                                                         };
                // Builds the id index for the given key, conditions and sort order. The static
                // report filter copy is passed as well, so report columns can take part in
                // filtering and sorting.
                this.gridHelper.GridSelectIndexCommand = (_key, _wheres, _orders, _index) =>
                                                         {
                                                             return BPCShortSublinks.GridSelectIndexCommand(_key, mRecordReportFilter, _wheres, _orders, _index);
                                                         };
                // Writes the selection flag onto the row itself. The cast is direct, so a
                // non-MPCShortSublinks item throws, and the exception is logged instead of passed
                // on.
                this.gridHelper.GridSetSelectValue = (_entity, _selectValue) =>
                                                     {
                                                         try
                                                         {
                                                             ((MPCShortSublinks) _entity).ProSelected = _selectValue;
                                                         }
                                                         catch (Exception ex)
                                                         {
                                                             EditorLogger.Logger.Print.Error(ex);
                                                         }
                                                     };
                // Turns a header sort click into mSearchSorts and then requests a display. An
                // empty bind path or a missing direction restores DefaultSort.
                this.gridHelper.GridSortBindingDataIndex = (_bindPath, _direction) =>
                                                           {
                                                               try
                                                               {
                                                                   if (string.IsNullOrEmpty(_bindPath) || !_direction.HasValue)
                                                                   {
                                                                       mSearchSorts = DataGridConfig.PCShortSublinks.DefaultSort;
                                                                   }
                                                                   else
                                                                   {
                                                                       mSearchSorts = new List<SqlSort>();
                                                                       // Starts at Asc. The switch only overwrites it for
                                                                       // the two ListSortDirection values.
                                                                       ESqlOrder eSqlOrder = ESqlOrder.Asc;
                                                                       switch (_direction)
                                                                       {
                                                                           case ListSortDirection.Ascending:
                                                                               eSqlOrder = ESqlOrder.Asc;
                                                                               break;
                                                                           case ListSortDirection.Descending:
                                                                               eSqlOrder = ESqlOrder.Desc;
                                                                               break;
                                                                       }
                                                                       // "Period" is not one sort column. It becomes two
                                                                       // sorts in the same direction, Year then Month, so a
                                                                       // descending click on Period gives Year Desc
                                                                       // followed by Month Desc.
                                                                       if (_bindPath == "Period")
                                                                       {
                                                                           SqlSort sqlSort1 = new SqlSort();
                                                                           sqlSort1.ColumnName = "Year";
                                                                           sqlSort1.Order = eSqlOrder;
                                                                           sqlSort1.TableName = JW_PCShortSublinks.TableName;
                                                                           mSearchSorts.Add(sqlSort1);
                                                                           SqlSort sqlSort2 = new SqlSort();
                                                                           sqlSort2.ColumnName = "Month";
                                                                           sqlSort2.Order = eSqlOrder;
                                                                           sqlSort2.TableName = JW_PCShortSublinks.TableName;
                                                                           mSearchSorts.Add(sqlSort2);
                                                                       }
                                                                       else
                                                                       {
                                                                           SqlSort sqlSort = new SqlSort();
                                                                           sqlSort.ColumnName = _bindPath;
                                                                           sqlSort.Order = eSqlOrder;
                                                                           // Union and report columns get an empty table name,
                                                                           // so the sort names the column without a table. This
                                                                           // follows the same rule SureCall uses for header
                                                                           // filters.
                                                                           if (DataGridConfig.PCShortSublinks.UnionColumns.Contains(_bindPath)
                                                                               || DataGridConfig.PCShortSublinks.ReportColumns.Contains(_bindPath))
                                                                           {
                                                                               sqlSort.TableName = "";
                                                                           }
                                                                           else
                                                                           {
                                                                               sqlSort.TableName = JW_PCShortSublinks.TableName;
                                                                           }
                                                                           mSearchSorts.Add(sqlSort);
                                                                       }
                                                                   }
                                                                   // Called on this helper directly, not through
                                                                   // MainManager. The display task then finds
                                                                   // mSearchSorts different from searchSortsOld and
                                                                   // rebuilds the index in the new order.
                                                                   this.ToDisplayCenter(this.mDBKey);
                                                               }
                                                               catch (Exception ex)
                                                               {
                                                                   EditorLogger.Logger.Print.Error(ex);
                                                               }
                                                           };
                // Clears the edit panel only when no row is selected. When there is a selection,
                // the panel is left as it is.
                this.gridHelper.GridUpdateEditData = () =>
                                                     {
                                                         try
                                                         {
                                                             if (this.gridHelper.ToGetSelectCount() == 0)
                                                             {
                                                                 this.helper_EditPanel.ToLoadData(null);
                                                             }
                                                         }
                                                         catch (Exception ex)
                                                         {
                                                             EditorLogger.Logger.Print.Error(ex);
                                                         }
                                                     };
                // Refreshes the counters from the grid's own selection count and index count.
                this.gridHelper.GridUpdateRecordCount = () =>
                                                        {
                                                            try
                                                            {
                                                                this.UpdateTotal(gridHelper.ToGetSelectCount(), gridHelper.ToGetIndexCount());
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                EditorLogger.Logger.Print.Error(ex);
                                                            }
                                                        };
                // Resets everything that describes the old data: the edit panel goes empty, the
                // counters go to 0 and 0, and select-all is unchecked.
                this.gridHelper.GridClearMateInfo = () =>
                                                    {
                                                        try
                                                        {
                                                            this.helper_EditPanel.ToLoadData(null);
                                                            this.UpdateTotal(0, 0);
                                                            this.SetNewSelectAll(false);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            EditorLogger.Logger.Print.Error(ex);
                                                        }
                                                    };
                // Every callback and the column settings are assigned before InitControl is called
                // below.
                this.gridHelper.DefaultSorts = this.searchSortsOld;
                this.gridHelper.ShowColumns = DataGridConfig.PCShortSublinks.GridShowColumns.ToArray();
                this.gridHelper.IndexColumn = DataGridConfig.PCShortSublinks.IndexColumn;
                this.gridHelper.InitControl();

                #region 筛选事件

                // Each close event on the filter label bar removes one kind of filter and triggers
                // a redisplay.
                this.mControl.Filter_LabelControl.FilterClearEvent += this.Filter_ClearEventHandler;

                this.mControl.Filter_LabelControl.FilterHeaderCloseEvent += this.Filter_HeaderCloseEventHandler;

                this.mControl.Filter_LabelControl.FilterTextCloseEvent += this.Filter_TextCloseEventHandler;

                this.mControl.Filter_LabelControl.FilterTemplateCloseEvent += this.Filter_TextTemplateCloseEventHandler;

                #endregion

                //设置表头筛选按钮
                this.mControl.CenterPCShortSublinksGrid.AddHandler(ToggleButton.CheckedEvent, (RoutedEventHandler) this.Grid_DataGridHeaderButton_Checked);

                #region 快捷搜索事件

                // Quick search: the text box runs a text filter, and the combo box applies a saved
                // search template.
                this.mControl.TextBox_Search.Search += this.TextBox_Search_CommandHandler;
                this.mControl.comboBox_Search.InitControl(CommonDataSource.PCShortSublinksSearchSource);
                this.mControl.comboBox_Search.SelectionChanged = _value => { this.comboBox_Search_CommandHandler(_value); };

                #endregion

                #region 快捷键

                // The toolbar button and the first item of the column header context menu both
                // open the same column settings dialog.
                this.mControl.Button_Column.Click += this.Grid_Column_Click;

                this.mControl.Menu_Copy.Click += this.CenterPCShortSublinkCopyCommandHandler;
                this.mControl.Menu_Cut.Click += this.CenterPCShortSublinkCutCommandHandler;
                this.mControl.Menu_Paste.Click += this.CenterPCShortSublinkPasteCommandHandler;
                this.mControl.Menu_Delete.Click += this.CenterPCShortSublinkDeleteCommandHandler;
                this.mControl.Menu_DeleteReAdd.Click += this.CenterPCShortSublinkDeleteReAddCommandHandler;
                this.mControl.Menu_Restore.Click += this.CenterPCShortSublinkRestoreCommandHandler;
                this.mControl.Menu_Upload.Click += this.CenterPCShortSublinkUploadCommandHandler;
                this.mControl.Menu_SelectAll.Click += this.CenterPCShortSublinkSelectAllCommandHandler;
                this.mControl.Menu_Export.Click += this.CenterPCShortSublinkExportCommandHandler;

                ((MenuItem)((ContextMenu)this.mControl.CenterPCShortSublinksGrid.Resources["ColumnHeaderMenu"]).Items[0]).Click += this.Grid_Column_Click;

                // Applies the saved column layout from GridHeaderManager after the columns exist
                // and before any data is loaded.
                this.LoadGridHeader();

                // Each of the seven named hotkeys is bound only when HotkeyManager returns a model
                // for it. The CommandBinding gets this helper's RoutedCommand and handler, and the
                // KeyBinding gets the stored key and modifiers and points at the same command.
                HotkeyModel model = null;
                model = HotkeyManager.GetHotkey("全选");
                if (model != null)
                {
                    this.mControl.CommandBinding1.Command = this.selectAllCmd;
                    this.mControl.CommandBinding1.Executed += this.SelectAll_Executed;

                    this.mControl.KeyBinding1.Key = model.Key;
                    this.mControl.KeyBinding1.Modifiers = model.Modifier;
                    this.mControl.KeyBinding1.Command = this.mControl.CommandBinding1.Command;
                }

                model = HotkeyManager.GetHotkey("生成链接");
                if (model != null)
                {
                    this.mControl.CommandBinding2.Command = this.generatePlansCmd;
                    this.mControl.CommandBinding2.Executed += this.GeneratePlansCmd_Executed;

                    this.mControl.KeyBinding2.Key = model.Key;
                    this.mControl.KeyBinding2.Modifiers = model.Modifier;
                    this.mControl.KeyBinding2.Command = this.mControl.CommandBinding2.Command;
                }

                model = HotkeyManager.GetHotkey("删除");
                if (model != null)
                {
                    this.mControl.CommandBinding3.Command = this.deleteCmd;
                    this.mControl.CommandBinding3.Executed += this.DeleteCmd_Executed;

                    this.mControl.KeyBinding3.Key = model.Key;
                    this.mControl.KeyBinding3.Modifiers = model.Modifier;
                    this.mControl.KeyBinding3.Command = this.mControl.CommandBinding3.Command;
                }

                model = HotkeyManager.GetHotkey("还原");
                if (model != null)
                {
                    this.mControl.CommandBinding4.Command = this.restoreCmd;
                    this.mControl.CommandBinding4.Executed += this.RestoreCmd_Executed;

                    this.mControl.KeyBinding4.Key = model.Key;
                    this.mControl.KeyBinding4.Modifiers = model.Modifier;
                    this.mControl.KeyBinding4.Command = this.mControl.CommandBinding4.Command;
                }

                model = HotkeyManager.GetHotkey("复制");
                if (model != null)
                {
                    this.mControl.CommandBinding5.Command = this.copyCmd;
                    this.mControl.CommandBinding5.Executed += this.CopyCmd_Executed;

                    this.mControl.KeyBinding5.Key = model.Key;
                    this.mControl.KeyBinding5.Modifiers = model.Modifier;
                    this.mControl.KeyBinding5.Command = this.mControl.CommandBinding5.Command;
                }

                model = HotkeyManager.GetHotkey("粘贴");
                if (model != null)
                {
                    this.mControl.CommandBinding6.Command = this.pasteCmd;
                    this.mControl.CommandBinding6.Executed += this.PasteCmd_Executed;

                    this.mControl.KeyBinding6.Key = model.Key;
                    this.mControl.KeyBinding6.Modifiers = model.Modifier;
                    this.mControl.KeyBinding6.Command = this.mControl.CommandBinding6.Command;
                }

                model = HotkeyManager.GetHotkey("剪切");
                if (model != null)
                {
                    this.mControl.CommandBinding7.Command = this.cutCmd;
                    this.mControl.CommandBinding7.Executed += this.CutCmd_Executed;

                    this.mControl.KeyBinding7.Key = model.Key;
                    this.mControl.KeyBinding7.Modifiers = model.Modifier;
                    this.mControl.KeyBinding7.Command = this.mControl.CommandBinding7.Command;
                }

                // The panels call these delegates when they act, so they always see the current
                // selection, the full current index and the current key, not copies taken at
                // setup.
                helper_EditPanel.GetSelectedUuid = this.GetSelectUuid;
                helper_ActionPanel.GetSelectedUuid = this.GetSelectUuid;
                helper_ActionPanel.GetAllUuid = this.GetAllUuid;

                helper_ActionPanel.GetKey = this.GetMainManagerKey;

                // The log toggle resizes the edit row. Checked gives a fixed 270-unit row with a
                // minimum of 32, and Unchecked returns it to auto size with no minimum.
                this.mControl.Button_BindLog.Unchecked += this.Button_BindLog_Unchecked;
                this.mControl.Button_BindLog.Checked += this.Button_BindLog_Checked;

                #endregion
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Button_BindLog_Checked(object sender, RoutedEventArgs e)
        {
            this.mControl.RowDefinition_Edit.Height = new GridLength(270);
            this.mControl.RowDefinition_Edit.MinHeight = 32;
        }

        private void Button_BindLog_Unchecked(object sender, RoutedEventArgs e)
        {
            this.mControl.RowDefinition_Edit.Height = GridLength.Auto;
            this.mControl.RowDefinition_Edit.MinHeight = 0;
        }

        #endregion

        #region Helper
        /// <summary>
        /// Ids of the currently selected rows, taken from the grid helper.
        /// </summary>
        private List<long> GetSelectUuid()
        {
            return this.gridHelper.ToGetSelected();
        }
        /// <summary>
        /// Every id in the grid helper's current index, which depends on the filters and sort of
        /// the last index load.
        /// </summary>
        private List<long> GetAllUuid()
        {
            return this.gridHelper.ToGetIndexAll();

        }
        /// <summary>
        /// May return null before the first display task runs and after either clear path.
        /// </summary>
        private DBKey GetMainManagerKey()
        {
            return this.mDBKey;
        }

        /// <summary>
        /// Each menu handler here forwards to a To...Handler method that has its own try/catch, so
        /// the outer catch only sees failures outside that call.
        /// </summary>
        private void CenterPCShortSublinkCopyCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToCopyCommandHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void CenterPCShortSublinkCutCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToCutCommandHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void CenterPCShortSublinkDeleteCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToDeleteCommandHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// The delete-and-re-add menu item goes to DirectDeleteReAdd on the action panel.
        /// </summary>
        private void CenterPCShortSublinkDeleteReAddCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToDeagteAddCommandHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void CenterPCShortSublinkPasteCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToPasteCommandHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void CenterPCShortSublinkRestoreCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToRestoreCommandHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void CenterPCShortSublinkSelectAllCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToSelectAllCommandHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Upload is reached only from the menu, and it always passes false to DirectUpload.
        /// </summary>
        private void CenterPCShortSublinkUploadCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToUploadHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void CenterPCShortSublinkExportCommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.ToExportHandler();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 清除筛选
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Filter_ClearEventHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.FilterClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// The sender's string form is used as the filter key. The label control must therefore
        /// raise this event with a sender whose ToString equals the key SureCall stored, which is
        /// the lower-cased SortMemberPath.
        /// </summary>
        private void Filter_HeaderCloseEventHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CloseHeaderFilter(sender.ToString());
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Filter_TextCloseEventHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CloseTextFilter();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void Filter_TextTemplateCloseEventHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                this.CloseTemplateFilter();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Grid表头筛选按钮选中事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Grid_DataGridHeaderButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only toggle buttons named "HeaderFilter" whose Tag holds their
                // DataGridColumnHeader open a popup. Other toggle buttons in the grid pass through
                // untouched.
                ToggleButton filterBtn = e.OriginalSource as ToggleButton;
                if (filterBtn != null && filterBtn.Name == "HeaderFilter")
                {
                    DataGridColumnHeader currentHeader = filterBtn.Tag as DataGridColumnHeader;
                    if (currentHeader == null) return;
                    DataGridColumn dataColumn = currentHeader.Column;
                    if (dataColumn == null) return;

                    // The lower-cased SortMemberPath becomes the binding key that SureCall
                    // receives. That key then picks the table name and serves as the stored
                    // filter's Uuid.
                    string bindingKey = dataColumn.SortMemberPath.ToLower();
                    // The header text, not the binding key, decides which kind of filter popup
                    // appears below.
                    string columnHeader = dataColumn.Header.ToString();

                    ConcurrentDictionary<string, MHeaderSearch> val = new ConcurrentDictionary<string, MHeaderSearch>();
                    if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.PCShortSublinks, out val))
                    {
                        if (val != null)
                        {
                            // Once four or more header filters exist for this data type, a new one
                            // is refused: for example, with four active a tip popup appears, no
                            // binding key is passed, and the method stops.
                            if (val.Count >= 4)
                            {
                                _PopupFilter.Popup("", columnHeader, filterBtn, FilterEnum.TipFilter, 2, false);
                                return;
                            }
                        }
                    }
                    // Reassigned on every open, so confirming any popup always reaches SureCall.
                    _PopupFilter.Sure_Delegate = new FilterDelegate(SureCall);
                    // Each case label must match the column header text exactly, trailing spaces
                    // included, because the header is compared as it is. A header that matches no
                    // case opens no popup.
                    switch (columnHeader)
                    {
                        // Text filters use the header sign set converted from
                        // CommonDataSource.HeaderSearchSign.
                        case "编号":
                            {
                                _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                                break;
                            }
                        // Enum filters list fixed choices, converted from a CommonDataSource item
                        // list.
                        case "风屋在线状态":
                            {
                                _PopupFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.FengWuOnlineStatus);
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.EnumFilter, 2, false);
                                break;
                            }
                        case "Google暂停推广 ":
                            {
                                _PopupFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.EnumFilter, 2, false);
                                break;
                            }
                        case "计划编号 ":
                            {
                                _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                                break;
                            }
                        case "计划名称 ":
                            {
                                _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                                break;
                            }
                        // Date and numeric filters set no sign or item source before opening.
                        case "创建日期/时间 ":
                            {
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.DateFilter, 2, false);
                                break;
                            }
                        case "花费 ":
                            {
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.DigitFilter, 2, false);
                                break;
                            }
                        case "点击 ":
                            {
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.DigitFilter, 0, false);
                                break;
                            }
                        case "展示 ":
                            {
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.DigitFilter, 0, false);
                                break;
                            }
                        case "CTR ":
                            {
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.DigitFilter, 0, false);
                                break;
                            }
                        case "CPC ":
                            {
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.DigitFilter, 0, false);
                                break;
                            }
                        case "创建人":
                            {
                                _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                                break;
                            }
                        case "最后修改人":
                            {
                                _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                                break;
                            }
                        case "时间周期 ":
                            {
                                _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                                _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                                break;
                            }
                        case "推广URL主域名 ":
                        {
                            _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                            break;
                        }
                        case "短域名URL主域名 ":
                        {
                            _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                            break;
                        }
                        case "推广URL ":
                        {
                            _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                            break;
                        }
                        case "短域名URL ":
                        {
                            _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                            break;
                        }
                        case "历史URL ":
                        {
                            _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                            break;
                        }
                        case "历史最高URL ":
                        {
                            _PopupFilter.FilterSignSource = Convert.HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
                            _PopupFilter.Popup(bindingKey, columnHeader, filterBtn, FilterEnum.TextFilter, 2, false);
                            break;
                        }
                        case "用途":
                            {
                                _PopupFilter.FilterItemSource = Convert.HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
                                // The only case where the key given to the popup is not the
                                // column's binding key: it is the text of the third TagSource
                                // item. It is also the only case that passes true as the last
                                // argument.
                                _PopupFilter.Popup(CommonDataSource.TagSource[2].Text.ToString(), columnHeader, filterBtn, FilterEnum.EditStateFilter, 0, true);
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #region 筛选委托

        /// <summary>
        /// Turns a confirmed popup into one header search item, stores it in FilterManager under
        /// the binding key, and requests a redisplay.
        /// </summary>
        private void SureCall(string _bindingKey, FilterSign _sign, List<FilterItem> _values, FilterEnum _filterType, string _columnHeader)
        {
            List<CommonControlItem> value = Convert.HeaderSearchFilterConvert.HeaderItemToControlItem(_values);
            ESqlSearchSign searchSign = Convert.HeaderSearchFilterConvert.HeaderSignToSearchSign(_sign);

            MHeaderSearchItem itemHeaderSearch = new MHeaderSearchItem();
            // Union and report columns are stored without a table name, the same rule the sort
            // callback applies.
            if (DataGridConfig.PCShortSublinks.UnionColumns.Contains(_bindingKey) || DataGridConfig.PCShortSublinks.ReportColumns.Contains(_bindingKey))
            {
                //特殊会有伪列需要将表名清空
                itemHeaderSearch.TableName = "";
            }
            else
            {
                itemHeaderSearch.TableName = JW_PCShortSublinks.TableName;
            }

            itemHeaderSearch.SearchName = _bindingKey;
            itemHeaderSearch.SearchType = EDataType.PCShortSublinks;
            itemHeaderSearch.SearchSign = searchSign;
            itemHeaderSearch.ValueList = new List<object>();
            itemHeaderSearch.TextList = new List<string>();

            // Items that are null or have a null Value are dropped, and every kept item adds to
            // ValueList and TextList together. Index i of both lists therefore describes the same
            // item.
            foreach (CommonControlItem item in value)
            {
                if (item != null)
                {
                    if (item.Value != null)
                    {
                        itemHeaderSearch.ValueList.Add(item.Value);
                        itemHeaderSearch.TextList.Add(item.Text.ToString());
                    }
                }
            }

            // Builds the text shown for this filter on the label bar. It stays empty when the sign
            // needs more values than were kept.
            string displayText = "";
            switch (searchSign)
            {
                case ESqlSearchSign.Like:
                    {
                        if (itemHeaderSearch.ValueList.Count >= 1)
                        {
                            displayText = string.Format("{0} 为{1}", _columnHeader, itemHeaderSearch.TextList[0]);//包含
                        }
                        break;
                    }
                case ESqlSearchSign.NotLike:
                    {
                        if (itemHeaderSearch.ValueList.Count >= 1)
                        {
                            displayText = string.Format("{0} 非{1}", _columnHeader, itemHeaderSearch.TextList[0]);//不包含
                        }
                        break;
                    }
                case ESqlSearchSign.BetweenAnd:
                    {
                        // A range needs two values. For example, 10 and 20 on the cost column give
                        // the cost header followed by "在10及20之间", and with a single value the text
                        // stays empty.
                        if (itemHeaderSearch.ValueList.Count > 1)
                        {
                            displayText = string.Format("{0} 在{1}及{2}之间", _columnHeader, itemHeaderSearch.TextList[0], itemHeaderSearch.TextList[1]);//之间
                        }
                        break;
                    }
                default:
                    {
                        // Other signs list every value text after the sign's attached text. For
                        // example, values A and B give the header, the sign text, then "A,B".
                        if (itemHeaderSearch.ValueList.Count > 0)
                        {
                            string columnValues = string.Join(",", itemHeaderSearch.TextList.ToArray());
                            displayText = string.Format("{0} {1} {2}", _columnHeader, searchSign.GetAttachBinderData(), columnValues);//等于
                        }
                        break;
                    }
            }

            MHeaderSearch item1 = new MHeaderSearch();
            item1 = new MHeaderSearch();
            item1.Name = displayText;
            item1.SearchItems = new List<MHeaderSearchItem> { itemHeaderSearch };
            // The binding key is the Uuid as well as the key given to SetHeaderSearch.
            // ClearReportSortAndHeader checks for this same key with ContainsKey.
            item1.Uuid = _bindingKey;

            FilterManager.SetHeaderSearch(EDataType.PCShortSublinks, item1, _bindingKey, displayText);
            // Requests the redisplay through MainManager with the current key, even when that key
            // is null.
            MainManager.ToDisplayCenter(this.mDBKey);
        }

        #endregion 筛选委托

        /// <summary>
        /// 文本搜索事件
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void TextBox_Search_CommandHandler(object sender, RoutedEventArgs e)
        {
            try
            {
                bool exact = false;
                // Exact matching follows the text box's IsExact flag.
                if (this.mControl.TextBox_Search.IsExact)
                {
                    exact = true;
                }
                List<string> lstName = this.mControl.TextBox_Search.GetLines();
                // A null or empty list of lines closes the text search instead of storing an empty
                // one.
                if (lstName != null && lstName.Count > 0)
                {
                    FilterManager.SetTextSearch(EDataType.PCShortSublinks, lstName, exact);
                }
                else
                {
                    FilterManager.CloseTextSearch(EDataType.PCShortSublinks);
                }
                // Unlike the other filter paths, the redisplay is skipped when there is no current
                // key.
                DBKey key = GetMainManagerKey();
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

        /// <summary>
        /// 模版搜索事件
        /// </summary>
        /// <param name="item">选中的模版</param>
        private void comboBox_Search_CommandHandler(CommonControlItem item)
        {
            try
            {
                // The current key, the searchAdd field, the chosen template and the data type go
                // to AdvancedSearchTool, which applies the template.
                AdvancedSearchTool.SetAdvancedSearch(this.mDBKey, this.searchAdd, item, EDataType.PCShortSublinks);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("模版搜索事件", ex);
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void UpdateEditData()
        {
            try
            {
                // Reloads the edit panel for the current scope. Together with
                // ToDisplayCenterEventHandle and the selection methods, this is one of the places
                // that keeps the panel in line with the grid.
                this.helper_EditPanel.ToLoadData(this.mDBKey);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Each of the four close methods below removes one kind of filter from FilterManager for
        /// this data type and then asks MainManager to redisplay the current key. FilterClear
        /// removes all of them at once.
        /// </summary>
        private void FilterClear()
        {
            FilterManager.CloseAll(EDataType.PCShortSublinks);
            MainManager.ToDisplayCenter(this.mDBKey);
        }

        private void CloseHeaderFilter(string bindingKey)
        {
            FilterManager.CloseHeaderSearch(EDataType.PCShortSublinks, bindingKey);
            MainManager.ToDisplayCenter(this.mDBKey);
        }

        private void CloseTextFilter()
        {
            FilterManager.CloseTextSearch(EDataType.PCShortSublinks);
            MainManager.ToDisplayCenter(this.mDBKey);
        }

        private void CloseTemplateFilter()
        {
            FilterManager.CloseTemplateSearch(EDataType.PCShortSublinks);
            MainManager.ToDisplayCenter(this.mDBKey);
        }

        /// <summary>
        /// Grid 全选
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Grid_SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Skipped inside SelectAllGrid while noCheckedChange is set, so programmatic
                // checkbox updates do not reselect rows.
                SelectAllGrid();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Grid 取消全选
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Grid_SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Skipped inside UnSelectAllGrid while noCheckedChange is set, for the same
                // reason.
                UnSelectAllGrid();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// These To...Handler methods wrap action panel calls for the menu path. The hotkey path
        /// calls the same action panel methods through the *_Executed handlers.
        /// </summary>
        private void ToCopyCommandHandler()
        {
            try
            {
                this.helper_ActionPanel.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToCutCommandHandler()
        {
            try
            {
                this.helper_ActionPanel.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToDeleteCommandHandler()
        {
            try
            {
                this.helper_ActionPanel.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToDeagteAddCommandHandler()
        {
            try
            {
                this.helper_ActionPanel.DirectDeleteReAdd();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToPasteCommandHandler()
        {
            try
            {
                this.helper_ActionPanel.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToRestoreCommandHandler()
        {
            try
            {
                this.helper_ActionPanel.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToSelectAllCommandHandler()
        {
            try
            {
                this.SelectAllGrid();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToExportHandler()
        {
            try
            {
                this.helper_ActionPanel.DirectExport();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void ToUploadHandler()
        {
            try
            {
                this.helper_ActionPanel.DirectUpload(false);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 列设置
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Grid_Column_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Gathers every column whose header is a plain string with non-blank trimmed text.
                // Columns with any other header object never appear in the dialog.
                List<ColumnItem> columnItems = new List<ColumnItem>();
                foreach (DataGridColumn column in this.mControl.CenterPCShortSublinksGrid.Columns)
                {
                    if (column.Header.GetType() == typeof(string))
                    {
                        string header = column.Header.ToString().Trim();
                        if (!string.IsNullOrEmpty(header))
                        {
                            ColumnItem columnItem = new ColumnItem();
                            columnItem.IsShow = column.Visibility == Visibility.Visible;
                            // CanEdit comes from the ExColumn visible attached property. Only
                            // columns where it is true are shown in the dialog, and only those are
                            // changed and saved.
                            columnItem.CanEdit = ExColumn.GetVisible(column);
                            columnItem.ColumnName = column.SortMemberPath;
                            columnItem.DisplayName = header;
                            columnItem.ColumnWidth = column.ActualWidth;
                            columnItem.Column = column;
                            columnItem.Index = column.DisplayIndex;
                            columnItems.Add(columnItem);
                        }
                    }
                }

                // Ordered by DisplayIndex, so the dialog lists columns in their on-screen order,
                // not their declaration order.
                List<ColumnItem> sortedItems = columnItems.OrderBy(_item => _item.Index).ToList();
                ObservableCollection<ColumnItem> editItems = new ObservableCollection<ColumnItem>();
                foreach (ColumnItem columnItem in sortedItems)
                {
                    if (columnItem.CanEdit)
                    {
                        editItems.Add(columnItem);
                    }
                }

                // editItems is passed by ref to the dialog. The loop below applies whatever the
                // list holds once the dialog returns true.
                SystemColumnOption columnOption = new SystemColumnOption(ref editItems);
                columnOption.Owner = System.Windows.Application.Current.MainWindow;
                columnOption.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (columnOption.ShowDialog().Value)
                {
                    List<ColumnItemParameter> parameters = new List<ColumnItemParameter>();
                    foreach (ColumnItem columnItem in editItems)
                    {
                        ColumnItemParameter parameter = new ColumnItemParameter();
                        columnItem.Column.Visibility = columnItem.IsShow ? Visibility.Visible : Visibility.Collapsed;
                        // Index is shifted by 2 before it becomes DisplayIndex, and the saved
                        // value carries the same shift, so LoadGridHeader can apply it unchanged.
                        // For example, dialog index 0 becomes DisplayIndex 2.
                        columnItem.Column.DisplayIndex = columnItem.Index + 2;
                        columnItem.Column.Width = columnItem.ColumnWidth;
                        columnItem.Column.Header = columnItem.DisplayName;
                        parameter.IsShow = columnItem.IsShow;
                        parameter.DisplayIndex = columnItem.Index + 2;
                        parameter.ColumnWidth = columnItem.ColumnWidth;
                        parameter.DisplayName = columnItem.DisplayName;
                        parameters.Add(parameter);
                    }
                    // Without IsSaveLine the new layout applies to the columns for now but is not
                    // written, so the next construction restores the last saved layout.
                    if (columnOption.IsSaveLine)
                    {
                        this.SaveGridHeader(parameters);
                    }
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("列设置", ex);
            }
        }

        /// <summary>
        /// 保存表头设置
        /// </summary>
        /// <param name="parameters">列设置</param>
        private void SaveGridHeader(List<ColumnItemParameter> parameters)
        {
            try
            {
                // The layout is stored as JSON through a GridHeaderManager for this data type.
                // LoadGridHeader reads it back.
                string json = JsonHelper.SerializeObject(parameters);
                new GridHeaderManager(EDataType.PCShortSublinks).Write(json);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error("保存表头设置", ex);
            }
        }

        /// <summary>
        /// 加载表头设置
        /// </summary>
        private void LoadGridHeader()
        {
            try
            {
                GridHeaderManager headerManager = new GridHeaderManager(EDataType.PCShortSublinks);
                List<ColumnItemParameter> parameters = headerManager.Read();
                // With no saved layout, the grid keeps the column order and widths it was defined
                // with.
                if (parameters != null && parameters.Count > 0)
                {
                    List<DataGridColumn> columns = this.mControl.CenterPCShortSublinksGrid.Columns.ToList();
                    foreach (ColumnItemParameter parameter in parameters)
                    {
                        ColumnItemParameter current = parameter;
                        // Saved entries are matched to columns by exact header text. An entry
                        // whose name matches no column is ignored, and columns without an entry
                        // keep their defaults.
                        DataGridColumn column = columns.Find(p => p.Header.ToString().Equals(current.DisplayName));
                        if (column != null)
                        {
                            column.Visibility = current.IsShow ? Visibility.Visible : Visibility.Collapsed;
                            column.DisplayIndex = current.DisplayIndex;
                            column.Width = current.ColumnWidth;
                            column.Header = current.DisplayName;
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

        #region 公开方法

        private void SelectAll_Executed(object _sender, ExecutedRoutedEventArgs _e)
        {
            try
            {
                // The select-all hotkey goes through the same SelectAllGrid as the checkbox and
                // the menu item.
                this.SelectAllGrid();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void GeneratePlansCmd_Executed(object _sender, ExecutedRoutedEventArgs _e)
        {
        }

        private void CopyCmd_Executed(object _sender, ExecutedRoutedEventArgs _e)
        {
            try
            {
                // The hotkey handlers below call the action panel directly, the same methods the
                // menu path reaches through its To...Handler wrappers.
                this.helper_ActionPanel.DirectCopy();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void CutCmd_Executed(object _sender, ExecutedRoutedEventArgs _e)
        {
            try
            {
                this.helper_ActionPanel.DirectCut();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void DeleteCmd_Executed(object _sender, ExecutedRoutedEventArgs _e)
        {
            try
            {
                this.helper_ActionPanel.DirectDelete();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void PasteCmd_Executed(object _sender, ExecutedRoutedEventArgs _e)
        {
            try
            {
                this.helper_ActionPanel.DirectPaste();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void RestoreCmd_Executed(object _sender, ExecutedRoutedEventArgs _e)
        {
            try
            {
                this.helper_ActionPanel.Restore();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置当前页面重新加载数据
        /// </summary>
        public void SetNeedReload()
        {
            try
            {
                // Only sets the flag. The reload happens when the next display task runs, and that
                // task then clears the flag.
                mNeedReload = true;
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        public void ShowReportColumn(bool aShow)
        {
            try
            {
                // Runs through InvokeHelper on the control's dispatcher, so it can be called from
                // any thread.
                InvokeHelper.InvokeOnCheck(this.mControl, () =>
                {
                    Visibility show = Visibility.Collapsed;

                    if (aShow)
                    {
                        show = Visibility.Visible;
                    }
                    else
                    {
                        // Hiding the report columns also drops any sort or header filter on them,
                        // so the next query no longer depends on columns that are hidden.
                        show = Visibility.Collapsed;
                        //排序控制
                        ClearReportSortAndHeader();
                    }
                    // Each of the five report columns is assigned only when its Visibility
                    // actually differs from the target.
                    if (this.mControl.RCost.Visibility != show)
                    {
                        this.mControl.RCost.Visibility = show;
                    }
                    if (this.mControl.RClick.Visibility != show)
                    {
                        this.mControl.RClick.Visibility = show;
                    }
                    if (this.mControl.RImpression.Visibility != show)
                    {
                        this.mControl.RImpression.Visibility = show;
                    }
                    if (this.mControl.RCtr.Visibility != show)
                    {
                        this.mControl.RCtr.Visibility = show;
                    }
                    if (this.mControl.RCpc.Visibility != show)
                    {
                        this.mControl.RCpc.Visibility = show;
                    }
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// Removes report columns from the stored sort and header filters without requesting a
        /// redisplay. The caller decides when the grid reloads.
        /// </summary>
        public void ClearReportSortAndHeader()
        {
            try
            {
                //清除报表列排序
                if (searchSortsOld != null)
                {
                    // For example, [Cost Desc] loses its only entry and becomes empty, which sends
                    // it to the default branch below. When other sorts remain, mSearchSorts is
                    // left as it is.
                    searchSortsOld.RemoveAll(s => DataGridConfig.PCShortSublinks.ReportColumns.Contains(s.ColumnName));
                }
                //修正为空则赋予默认值
                if (searchSortsOld == null || searchSortsOld.Count == 0)
                {
                    // Both sort fields then point at the same DefaultSort list.
                    searchSortsOld = DataGridConfig.PCShortSublinks.DefaultSort;
                    mSearchSorts = searchSortsOld;
                }

                //清除表头搜索
                if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.PCShortSublinks))
                {
                    if (FilterManager.MainFilter.HeaderSearch[EDataType.PCShortSublinks] != null)
                    {
                        // Only header filters on report columns that actually exist are closed.
                        // Filters on other columns remain.
                        foreach (string item in DataGridConfig.PCShortSublinks.ReportColumns)
                        {
                            if (FilterManager.MainFilter.HeaderSearch[EDataType.PCShortSublinks].ContainsKey(item))
                            {
                                FilterManager.CloseHeaderSearch(EDataType.PCShortSublinks, item);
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

        public void SetGridSpaceWidth(double aWidth)
        {
            try
            {
                InvokeHelper.InvokeOnCheck(this.mControl, () => { }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 设置全选框状态(全选、半选或者取消全选)
        /// </summary>
        /// <param name="value"></param>
        private void SetNewSelectAll(bool? value)
        {
            // IsChecked is set on the dispatcher with noCheckedChange raised around the
            // assignment. A null value sets the partial state, which raises neither Checked nor
            // Unchecked.
            if (this.mControl != null)
            {
                InvokeHelper.Invoke(this.mControl, () =>
                {
                    this.noCheckedChange = true;
                    this.mControl.SelectAllCheck.IsChecked = value;
                    this.noCheckedChange = false;
                }, DispatcherPriority.Normal);
            }
        }

        private void SelectAllGrid()
        {
            try
            {
                if (noCheckedChange)
                {
                    return;
                }
                // BindingComplate is read before the selection is rebuilt, and it decides the
                // checkbox state at the end.
                bool bindingComplate = this.gridHelper.BindingComplate;//是否绑定完成

                // Clears first, then marks every id in the current index. The selection therefore
                // covers the whole filtered set, not only the rows already loaded.
                gridHelper.ToClearSelect();

                List<long> temp = gridHelper.ToGetIndexAll();
                if (temp != null && temp.Count > 0)
                {
                    foreach (long item in temp)
                    {
                        gridHelper.ToSetSelect(item);
                    }
                }

                // Pushes the new selection flags to the bound rows, then reloads the edit panel
                // for the current key.
                gridHelper.ToBindingDataUpdate(mDBKey);

                helper_EditPanel.ToLoadData(mDBKey);
                // A finished binding gives a checked box. An unfinished one gives the partial
                // state.
                if (bindingComplate)
                {
                    this.SetNewSelectAll(true);
                }
                else
                {
                    this.SetNewSelectAll(null);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        private void UnSelectAllGrid()
        {
            try
            {
                if (noCheckedChange)
                {
                    return;
                }
                // When nothing is selected, this does nothing at all: no rebinding, no edit panel
                // reload and no checkbox update.
                if (this.gridHelper.ToGetSelectCount() != 0)
                {
                    this.gridHelper.ToClearSelect();
                    this.gridHelper.ToBindingDataUpdate(this.mDBKey);
                    this.helper_EditPanel.ToLoadData(this.mDBKey);
                    this.SetNewSelectAll(false);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新选中数与记录数
        /// </summary>
        /// <param name="_pageCount">选中数</param>
        /// <param name="_totalDataCount">记录数</param>
        internal void UpdateTotal(int _pageCount, int _totalDataCount)
        {
            try
            {
                // Runs on the dispatcher through InvokeHelper. Despite its name, _pageCount is the
                // selected count shown in the counter.
                InvokeHelper.Invoke(this.mControl, () =>
                {
                    this.mControl.RecordCount.SelectedCountTextStr = _pageCount.ToString();
                    this.mControl.RecordCount.RecordCountTextStr = _totalDataCount.ToString();
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// 清空屏幕
        /// </summary>
        public void ToClearDisplayCenter()
        {
            try
            {
                if (this.mControl != null)
                {
                    // A task with a null parameter makes the handler empty the grid through
                    // ToDisplayCenterClear.
                    LIFOTaskState lifoTaskState = new LIFOTaskState(null);
                    this.mLIFOTaskTimer.AddTask(lifoTaskState);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <param name="akey">父标记--为了队列调度</param>
        public void ToDisplayCenter(DBKey akey)
        {
            try
            {
                if (this.mControl != null)
                {
                    // A null key is queued with no parameter, which makes this the same as
                    // ToClearDisplayCenter. A real key is wrapped as the first element of an
                    // object array.
                    if (akey == null)
                    {

                        LIFOTaskState lifoTaskState = new LIFOTaskState(null);
                        this.mLIFOTaskTimer.AddTask(lifoTaskState);
                    }
                    else
                    {
                        LIFOTaskState lifoTaskState = new LIFOTaskState(new object[] { akey });
                        this.mLIFOTaskTimer.AddTask(lifoTaskState);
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
                // Unlike ToDisplayCenterClear, this runs at once instead of through the timer, and
                // it blocks the caller until the grid helper reports binding complete.
                lock (this)
                {
                    this.mDBKey = null;
                }
                this.SetNeedReload();
                this.gridHelper.ToBindingDataClear();
                // Polls every 10 ms. The loop ends only when BindingComplate becomes true.
                while (!this.gridHelper.BindingComplate)
                {
                    Thread.Sleep(10);
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 清空中间区域
        /// </summary>
        private void ToDisplayCenterClear()
        {
            try
            {
                // mDBKey is set to null under the same lock the display handler uses when it
                // rebuilds the key. A reload is then flagged so the next real key always rebuilds
                // the index.
                lock (this)
                {
                    this.mDBKey = null;
                }
                this.SetNeedReload();
                this.gridHelper.ToBindingDataClear();
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }
        /// <summary>
        /// 显示中间区域
        /// </summary>
        private void ToDisplayCenterEventHandle(LIFOTaskState lt)
        {
            try
            {
                if (lt != null && lt.TaskParam != null)
                {
                    // A cancelled task returns before any state changes, so mNeedReload and the
                    // stored comparisons stay as they were for the next task.
                    if (lt.TaskCancel == true)//取消后续任务
                    {
                        return;
                    }
                    // TaskParam is the object array built by ToDisplayCenter, and its first
                    // element is the requested key.
                    DBKey akey = ((object[])lt.TaskParam)[0] as DBKey;

                    bool reload = false;
                    // The reload flag is read and cleared first, so one SetNeedReload forces
                    // exactly one reload.
                    if (this.mNeedReload)//是否需要重新加载
                    {
                        this.mNeedReload = false;
                        reload = true;
                    }

                    // The requested key is compared with mDBKey before mDBKey is updated below.
                    // This order is what lets a change of scope be detected.
                    if (reload == false && DataGridCompare.CompareDBKey(akey, this.mDBKey) == false)//有没有更换范围
                    {
                        reload = true;
                    }

                    lock (this)
                    {
                        // mDBKey is created once and then updated field by field, so a DBKey
                        // reference obtained earlier through GetMainManagerKey also sees the new
                        // scope.
                        if (this.mDBKey == null)
                            this.mDBKey = new DBKey();
                        if (akey != null)
                        {
                            this.mDBKey.DBType = akey.GetDBType();
                            this.mDBKey.Key = akey.Key;
                        }
                    }

                    // Compared before the copy below. Copying first would always make the two
                    // filters look equal.
                    if (reload == false && DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter) == false)//报表生成查询是否修改
                    {
                        reload = true;
                    }
                    mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
                    mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
                    mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
                    mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;

                    // Same pattern for sorts: compare mSearchSorts with the last used sort, then
                    // store it as the last used.
                    if (reload == false && DataGridCompare.CompareSqlSort(this.searchSortsOld, this.mSearchSorts) == false)
                    {
                        reload = true;
                    }
                    searchSortsOld = mSearchSorts;
                    // The current conditions from FilterManager are compared with those of the
                    // last load and then kept. For example, a new header filter changes the list,
                    // which forces a rebuild.
                    List<SqlWhere> searchWheres = FilterManager.GetFilterSql(EDataType.PCShortSublinks);

                    if (reload == false && DataGridCompare.CompareSqlWhere(searchWheresOld, searchWheres) == false)
                    {
                        reload = true;
                    }

                    searchWheresOld = searchWheres;
                    // Any difference, or a pending reload flag, rebuilds the id index with the
                    // stored conditions and sort. Otherwise only the bound rows are refreshed for
                    // the current key.
                    if (reload)
                    {
                        this.gridHelper.ToLoadBindingDataIndex(mDBKey, searchWheresOld, searchSortsOld);
                    }
                    else
                    {
                        this.gridHelper.ToBindingDataUpdate(mDBKey);
                    }

                    // The edit panel is reloaded after both kinds of refresh.
                    this.helper_EditPanel.ToLoadData(mDBKey);
                }
                else
                {
                    // A task without parameters empties the grid unless it was cancelled.
                    if (lt.TaskCancel == true)//取消后续任务
                    {
                        return;
                    }
                    this.ToDisplayCenterClear();
                }
            }
            catch (Exception ex)
            {
                EditorLogger.Logger.Print.Error(ex);
            }
        }

        /// <param name="aKey"></param>
        /// <param name="aAddDatas"></param>
        /// <param name="aDeleteUuids"></param>
        public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
        {
            // Passes added and deleted ids straight to the grid helper for the given key. No index
            // reload is requested, and the stored comparisons are left unchanged.
            this.gridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
        }
    }
}
