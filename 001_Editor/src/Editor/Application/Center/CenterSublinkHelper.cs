/*
 * Drives the sublink data grid in the center pane, wiring the grid helper, the action and edit
 * panels, filters, context menu, hotkeys and column settings to the CenterSublink control. Display
 * requests from ToDisplayCenter and the filter handlers become tasks on mDisplayTimer.
 * DisplayCenterTask then compares the requested key, report filter, sorts and filter SQL with what
 * it last applied, and chooses between a full index reload and a plain data update. Sort clicks
 * only stage mPendingSorts, which the next display pass copies into mCurrentSorts. mCurrentKey is
 * handed to the action and edit helpers through delegates and is written under lock(this). The
 * constructor runs InitHelper first, because that is where the timer and helpers are created.
 */
using Pro.Common;
using Editor.BLL;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.Common.TaskQueue;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Application.AppSystem;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Logging;
using Editor.Application.Manager;
using Editor.Application.Search;
using Pro.ExControls.AttachedProperty;
using Pro.ExControls.UserControls.Filter;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Center.Convert;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Threading;
using System.ComponentModel;
using System.Windows.Threading;
namespace Editor.Application.Center
{
	/// <summary>
	/// Glue between the CenterSublink view and the shared managers: it turns UI events into filter,
	/// sort and selection changes, then requests a redraw through its own display queue or through
	/// MainManager.
	/// </summary>
	public class CenterSublinkHelper
	{
		private DataGridHelper mGridHelper;
		private SublinkActionHelper mActionHelper;
		private SublinkEditHelper mEditHelper;
		private CenterSublink mControl;
		private TemplateSearchAdd mTemplateSearchAdd;
		/// <summary>
		/// One popup is reused for every column header. Each header click resets its sources and
		/// its Sure_Delegate before opening it.
		/// </summary>
		private PopupFilter mPopupFilter = new PopupFilter();
		/// <summary>
		/// Sort requested by the user but not yet applied. DisplayCenterTask compares it with
		/// mCurrentSorts and then copies it across.
		/// </summary>
		private List<SqlSort> mPendingSorts = DataGridConfig.Sublink.DefaultSort;
		private DBKey mCurrentKey;
		/// <summary>
		/// Sort last sent to the grid's index query. At start it holds the same DefaultSort value
		/// as mPendingSorts, so the first display pass sees no sort change.
		/// </summary>
		private List<SqlSort> mCurrentSorts = DataGridConfig.Sublink.DefaultSort;
		/// <summary>
		/// Filter SQL from the last display pass. It starts null and is replaced on every pass with
		/// the output of FilterManager.GetFilterSql.
		/// </summary>
		private List<SqlWhere> mCurrentWheres;
		/// <summary>
		/// Forces the next display pass to rebuild the index even when key, filters and sorts are
		/// unchanged. It is set by ClearBindingData and SetNeedReload, and cleared by
		/// DisplayCenterTask.
		/// </summary>
		private bool mNeedReload;
		/// <summary>
		/// True only while SetSelectAllCheck is writing IsChecked. It stops the Checked/Unchecked
		/// handlers from treating that write as a user click.
		/// </summary>
		private bool mIsSettingSelectAll;
		/// <summary>
		/// Static, so every instance shares it. DisplayCenterTask copies FilterManager.ReportFilter
		/// into it, and the grid load and index-command callbacks pass it to BSublink.
		/// </summary>
		public static GridReportFilter mRecordReportFilter = new GridReportFilter();
		/// <summary>
		/// Queue whose callback is DisplayCenterTask. Every redraw request, including clears, is
		/// added as a LIFOTaskState.
		/// </summary>
		private LIFOTaskTimer mDisplayTimer;
		/// <summary>
		/// Each command object is attached to a CommandBinding in InitHelper only when the matching
		/// hotkey is found.
		/// </summary>
		private RoutedCommand mDownloadCommand = new RoutedCommand();
		private RoutedCommand mCopyCommand = new RoutedCommand();
		private RoutedCommand mCutCommand = new RoutedCommand();
		private RoutedCommand mDeleteCommand = new RoutedCommand();
		private RoutedCommand mPasteCommand = new RoutedCommand();
		private RoutedCommand mRestoreCommand = new RoutedCommand();
		private RoutedCommand mSelectAllCommand = new RoutedCommand();
		public CenterSublinkHelper(CenterSublink aControl)
		{
			mControl = aControl;
			InitHelper();
		}

		private bool NeedReload
		{
			get
			{
				return mNeedReload;
			}
			set
			{
				mNeedReload = value;
			}
		}

		/// <summary>
		/// Hiding also strips report-column sorts and header filters, so no query keeps ordering or
		/// filtering on columns the user can no longer see. Each column is assigned only when its
		/// visibility actually differs.
		/// </summary>
		private void SetReportColumnVisibility(bool aShow)
		{
			Visibility v = Visibility.Collapsed;
			if (aShow)
			{
				v = Visibility.Visible;
			}
			else
			{
				v = Visibility.Collapsed;
				ClearReportSortAndHeader();
			}
			if (mControl.RCost.Visibility != v)
			{
				mControl.RCost.Visibility = v;
			}
			if (mControl.RClick.Visibility != v)
			{
				mControl.RClick.Visibility = v;
			}
			if (mControl.RImpression.Visibility != v)
			{
				mControl.RImpression.Visibility = v;
			}
			if (mControl.RCtr.Visibility != v)
			{
				mControl.RCtr.Visibility = v;
			}
			if (mControl.RCpc.Visibility != v)
			{
				mControl.RCpc.Visibility = v;
			}
		}

		/// <summary>
		/// Removes sorts on report columns from the current list in place. After a display pass
		/// mCurrentSorts and mPendingSorts refer to the same list, so the pending sort loses those
		/// entries too.
		/// </summary>
		public void ClearReportSortAndHeader()
		{
			try
			{
				if (mCurrentSorts != null)
				{
					mCurrentSorts.RemoveAll(s => DataGridConfig.Sublink.ReportColumns.Contains(s.ColumnName));
				}
				// When nothing remains, the default sort is restored and pending is pointed at the
				// same list, so the next display pass finds no sort difference.
				if (mCurrentSorts == null || mCurrentSorts.Count == 0)
				{
					mCurrentSorts = DataGridConfig.Sublink.DefaultSort;
					mPendingSorts = mCurrentSorts;
				}
				// Header filters are kept per data type. Each open filter on a report column is
				// closed through FilterManager, so the filter label and the SQL stay in step.
				if (FilterManager.MainFilter.HeaderSearch.ContainsKey(EDataType.Sublink) && FilterManager.MainFilter.HeaderSearch[EDataType.Sublink] != null)
				{
					foreach (string columnName in DataGridConfig.Sublink.ReportColumns)
					{
						if (FilterManager.MainFilter.HeaderSearch[EDataType.Sublink].ContainsKey(columnName))
						{
							FilterManager.CloseHeaderSearch(EDataType.Sublink, columnName);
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
				InvokeHelper.InvokeOnCheck(mControl, delegate
				{
				}, DispatcherPriority.Normal);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Order matters here: any exception is caught and logged once, and the rest of the wiring
		/// is skipped. If the grid has fewer than five columns, for example, no helpers, handlers
		/// or hotkeys are set up.
		/// </summary>
		private void InitHelper()
		{
			try
			{
				// The first five columns stay fixed while scrolling. Each is capped at 600 pixels
				// so a wide frozen block cannot push the scrolling part off screen.
				mControl.CenterSublinkGrid.FrozenColumnCount = 5;
				for (int i = 0; i < mControl.CenterSublinkGrid.FrozenColumnCount; i++)
				{
					mControl.CenterSublinkGrid.Columns[i].MaxWidth = 600.0;
				}
				// The timer is created before anything that may request a display, since
				// ToDisplayCenter adds tasks to it directly.
				mDisplayTimer = new LIFOTaskTimer(DisplayCenterTask);
				mActionHelper = new SublinkActionHelper(mControl.ActionPanel_Sublink);
				mEditHelper = new SublinkEditHelper(mControl.Edit_Sublink);
				mGridHelper = new DataGridHelper(mControl, mControl.CenterSublinkGrid, mControl.MyScrollBar, mControl.BusySign);
				mControl.SelectAllCheck.Checked += OnSelectAllChecked;
				mControl.SelectAllCheck.Unchecked += OnSelectAllUnchecked;
				// Grid callbacks: the grid helper calls back into this class to load rows, build
				// the index query, mark selection and report counts.
				mGridHelper.GridCopyItem = OnGridCopyItem;
				mGridHelper.GridDoubleClick = OnGridDoubleClick;
				mGridHelper.GridEditorLoad = OnGridEditorLoad;
				mGridHelper.GridLoadData = OnGridLoadData;
				mGridHelper.GridSelectCountChanged = OnGridSelectCountChanged;
				mGridHelper.GridSelectIndexCommand = OnGridSelectIndexCommand;
				mGridHelper.GridSetSelectValue = OnGridSetSelectValue;
				mGridHelper.GridSortBindingDataIndex = OnGridSortBindingDataIndex;
				mGridHelper.GridUpdateEditData = OnGridUpdateEditData;
				mGridHelper.GridUpdateRecordCount = OnGridUpdateRecordCount;
				mGridHelper.GridClearMateInfo = OnGridClearMateInfo;
				// DefaultSorts, ShowColumns and IndexColumn must be set before InitControl, which
				// presumably reads them.
				mGridHelper.DefaultSorts = mCurrentSorts;
				mGridHelper.ShowColumns = DataGridConfig.Sublink.GridShowColumns.ToArray();
				mGridHelper.IndexColumn = DataGridConfig.Sublink.IndexColumn;
				mGridHelper.InitControl();
				mControl.Filter_LabelControl.FilterClearEvent += OnFilterClear;
				mControl.Filter_LabelControl.FilterHeaderCloseEvent += OnFilterHeaderClose;
				mControl.Filter_LabelControl.FilterTextCloseEvent += OnFilterTextClose;
				mControl.Filter_LabelControl.FilterTemplateCloseEvent += OnFilterTemplateClose;
				// One handler on the grid catches Checked from any ToggleButton inside it.
				// OnColumnFilterButtonChecked then keeps only the header filter buttons.
				mControl.CenterSublinkGrid.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnColumnFilterButtonChecked));
				mControl.TextBox_Search.Search += OnTextSearch;
				mControl.comboBox_Search.InitControl(CommonDataSource.SublinkSearchSource);
				mControl.comboBox_Search.SelectionChanged = OnAdvancedSearchChanged;
				mControl.Button_Column.Click += h_Button_Column_OnClick;
				mControl.Menu_Copy.Click += OnMenuCopyClick;
				mControl.Menu_Cut.Click += OnMenuCutClick;
				mControl.Menu_Paste.Click += OnMenuPasteClick;
				mControl.Menu_Delete.Click += OnMenuDeleteClick;
				mControl.Menu_DeleteReAdd.Click += OnMenuDeleteReAddClick;
				mControl.Menu_Restore.Click += OnMenuRestoreClick;
				mControl.Menu_Upload.Click += OnMenuUploadClick;
				mControl.Menu_Export.Click += OnMenuExportClick;
				mControl.Menu_SelectAll.Click += OnMenuSelectAllClick;
				mControl.h_Column_Config.Click += h_Button_Column_OnClick;
				// Saved column layout is applied after the grid helper is initialised, so it
				// overrides the XAML defaults.
				LoadColumnConfig();
				// For each hotkey found, a command binding and a key binding are wired to the same
				// RoutedCommand with that hotkey's key and modifiers. A missing hotkey leaves that
				// binding unset.
				HotkeyModel mHotkey = HotkeyManager.GetHotkey(CenterKeyBindings.CreateSublink);
				if (mHotkey != null)
				{
					mControl.CommandBinding_SelectAll.Command = mSelectAllCommand;
					mControl.CommandBinding_SelectAll.Executed += OnSelectAllExecuted;
					mControl.KeyBinding_SelectAll.Key = mHotkey.Key;
					mControl.KeyBinding_SelectAll.Modifiers = mHotkey.Modifier;
					mControl.KeyBinding_SelectAll.Command = mControl.CommandBinding_SelectAll.Command;
				}
				mHotkey = HotkeyManager.GetHotkey(CenterKeyBindings.DownLoadSublink);
				if (mHotkey != null)
				{
					mControl.CommandBinding_Download.Command = mDownloadCommand;
					mControl.CommandBinding_Download.Executed += OnDownloadExecuted;
					mControl.KeyBinding_Download.Key = mHotkey.Key;
					mControl.KeyBinding_Download.Modifiers = mHotkey.Modifier;
					mControl.KeyBinding_Download.Command = mControl.CommandBinding_Download.Command;
				}
				mHotkey = HotkeyManager.GetHotkey(CenterKeyBindings.UploadSublink);
				if (mHotkey != null)
				{
					mControl.CommandBinding_Delete.Command = mDeleteCommand;
					mControl.CommandBinding_Delete.Executed += OnDeleteExecuted;
					mControl.KeyBinding_Delete.Key = mHotkey.Key;
					mControl.KeyBinding_Delete.Modifiers = mHotkey.Modifier;
					mControl.KeyBinding_Delete.Command = mControl.CommandBinding_Delete.Command;
				}
				mHotkey = HotkeyManager.GetHotkey(CenterKeyBindings.ExportSublink);
				if (mHotkey != null)
				{
					mControl.CommandBinding_Restore.Command = mRestoreCommand;
					mControl.CommandBinding_Restore.Executed += OnRestoreExecuted;
					mControl.KeyBinding_Restore.Key = mHotkey.Key;
					mControl.KeyBinding_Restore.Modifiers = mHotkey.Modifier;
					mControl.KeyBinding_Restore.Command = mControl.CommandBinding_Restore.Command;
				}
				mHotkey = HotkeyManager.GetHotkey(CenterKeyBindings.DeleteSublink);
				if (mHotkey != null)
				{
					mControl.CommandBinding_Copy.Command = mCopyCommand;
					mControl.CommandBinding_Copy.Executed += OnCopyExecuted;
					mControl.KeyBinding_Copy.Key = mHotkey.Key;
					mControl.KeyBinding_Copy.Modifiers = mHotkey.Modifier;
					mControl.KeyBinding_Copy.Command = mControl.CommandBinding_Copy.Command;
				}
				mHotkey = HotkeyManager.GetHotkey(CenterKeyBindings.DeleteDownSublink);
				if (mHotkey != null)
				{
					mControl.CommandBinding_Paste.Command = mPasteCommand;
					mControl.CommandBinding_Paste.Executed += OnPasteExecuted;
					mControl.KeyBinding_Paste.Key = mHotkey.Key;
					mControl.KeyBinding_Paste.Modifiers = mHotkey.Modifier;
					mControl.KeyBinding_Paste.Command = mControl.CommandBinding_Paste.Command;
				}
				mHotkey = HotkeyManager.GetHotkey(CenterKeyBindings.CopySublink);
				if (mHotkey != null)
				{
					mControl.CommandBinding_Cut.Command = mCutCommand;
					mControl.CommandBinding_Cut.Executed += OnCutExecuted;
					mControl.KeyBinding_Cut.Key = mHotkey.Key;
					mControl.KeyBinding_Cut.Modifiers = mHotkey.Modifier;
					mControl.KeyBinding_Cut.Command = mControl.CommandBinding_Cut.Command;
				}
				// The edit and action panels fetch the selection, every indexed uuid and the
				// current key through these delegates at the moment they act, so they always see
				// the grid's live state.
				mEditHelper.GetSelectedUuid = GetSelectedUuids;
				mActionHelper.GetSelectedUuid = GetSelectedUuids;
				mActionHelper.GetAllUuid = GetAllUuids;
				mActionHelper.GetKey = GetCurrentKey;
				// Unchecking lets the edit row collapse to zero height. Checking keeps it at least
				// 32 pixels high.
				mControl.Button_BindLog.Unchecked += delegate
				{
					mControl.RowDefinition_Edit.Height = GridLength.Auto;
					mControl.RowDefinition_Edit.MinHeight = 0.0;
				};
				mControl.Button_BindLog.Checked += delegate
				{
					mControl.RowDefinition_Edit.Height = GridLength.Auto;
					mControl.RowDefinition_Edit.MinHeight = 32.0;
				};
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Called by the popup when the user confirms a header filter. a is the column name, b the
		/// chosen sign, c the chosen items, e the caption used in the label text; d is not read.
		/// </summary>
		private void OnHeaderFilterSure(string a, FilterSign b, List<FilterItem> c, FilterEnum d, string e)
		{
			List<CommonControlItem> source = HeaderSearchFilterConvert.HeaderItemToControlItem(c);
			ESqlSearchSign signSearch = HeaderSearchFilterConvert.HeaderSignToSearchSign(b);
			MHeaderSearchItem mHeaderSearchItem = new MHeaderSearchItem();
			// Union and report columns are not qualified with the sublink table, so their
			// TableName stays empty. The same rule is applied to sorts in
			// OnGridSortBindingDataIndex.
			if (DataGridConfig.Sublink.UnionColumns.Contains(a) || DataGridConfig.Sublink.ReportColumns.Contains(a))
			{
				mHeaderSearchItem.TableName = "";
			}
			else
			{
				mHeaderSearchItem.TableName = JW_Sublink.TableName;
			}
			mHeaderSearchItem.SearchName = a;
			mHeaderSearchItem.SearchType = EDataType.Sublink;
			mHeaderSearchItem.SearchSign = signSearch;
			mHeaderSearchItem.ValueList = new List<object>();
			mHeaderSearchItem.TextList = new List<string>();
			
			// Items with a null value are skipped, so ValueList and TextList stay aligned index
			// for index.
			foreach (CommonControlItem commonControlItem in source)
			{
				if (commonControlItem != null && commonControlItem.Value != null)
				{
					mHeaderSearchItem.ValueList.Add(commonControlItem.Value);
					mHeaderSearchItem.TextList.Add(commonControlItem.Text.ToString());
				}
			}
			// The label stays empty when too few values were chosen. BetweenAnd needs two values;
			// every other sign needs one.
			string textStr = "";
			switch (signSearch)
			{
			case ESqlSearchSign.IsNull:
				if (mHeaderSearchItem.ValueList.Count >= 1)
				{
					textStr = string.Format("{0},是{1}", e, mHeaderSearchItem.TextList[0]);
				}
				break;
			case ESqlSearchSign.NotNull:
				if (mHeaderSearchItem.ValueList.Count >= 1)
				{
					textStr = string.Format("{0},不是{1}", e, mHeaderSearchItem.TextList[0]);
				}
				break;
			// Example: caption "distance" with texts "1" and "5" gives the label "distance,1-5".
			case ESqlSearchSign.BetweenAnd:
				if (mHeaderSearchItem.ValueList.Count > 1)
				{
					textStr = string.Format("{0},{1}-{2}", e, mHeaderSearchItem.TextList[0], mHeaderSearchItem.TextList[1]);
				}
				break;
			default:
				if (mHeaderSearchItem.ValueList.Count > 0)
				{
					// Default case example: texts "a" and "b" are joined into "a,b" and placed
					// after the sign's attached binder text.
					string stringOne = string.Join(",", mHeaderSearchItem.TextList.ToArray());
					textStr = string.Format("{0},{1}{2}", e, signSearch.GetAttachBinderData(), stringOne);
				}
				break;
			}
			MHeaderSearch mHeaderSearch = new MHeaderSearch();
			mHeaderSearch.Name = textStr;
			mHeaderSearch.SearchItems = new List<MHeaderSearchItem>
			{
				mHeaderSearchItem
			};
			// The column name serves both as the search's Uuid and as the key passed to
			// SetHeaderSearch. CloseHeaderFilter later closes the filter under the name the filter
			// label sends as sender.
			mHeaderSearch.Uuid = a;
			FilterManager.SetHeaderSearch(EDataType.Sublink, mHeaderSearch, a, textStr);
			// Refresh goes through MainManager rather than the local queue, so any other views it
			// coordinates can react as well.
			MainManager.ToDisplayCenter(mCurrentKey);
		}

		/// <summary>
		/// Delegate target for the edit and action helpers. It returns the uuids the grid helper
		/// currently has selected.
		/// </summary>
		private List<long> GetSelectedUuids()
		{
			return mGridHelper.ToGetSelected();
		}

		/// <summary>
		/// Returns every uuid in the grid's loaded index, not only the visible rows.
		/// </summary>
		private List<long> GetAllUuids()
		{
			return mGridHelper.ToGetIndexAll();
		}

		/// <summary>
		/// Read without the lock used for writes. Callers receive whatever reference is current at
		/// that moment.
		/// </summary>
		private DBKey GetCurrentKey()
		{
			return mCurrentKey;
		}

		/// <summary>
		/// Only stages the new sort in mPendingSorts. The query changes when the queued display
		/// pass finds it differs from mCurrentSorts and rebuilds the index.
		/// </summary>
		private void OnGridSortBindingDataIndex(string aField, ListSortDirection? aSortDirection)
		{
			try
			{
				// An empty field or a null direction, as when a sort is cleared, falls back to the
				// default sort.
				if (!string.IsNullOrEmpty(aField) && aSortDirection.HasValue)
				{
					mPendingSorts = new List<SqlSort>();
					ESqlOrder aOrder = ESqlOrder.Asc;
					switch (aSortDirection.Value)
					{
					case ListSortDirection.Ascending:
						aOrder = ESqlOrder.Asc;
						break;
					case ListSortDirection.Descending:
						aOrder = ESqlOrder.Desc;
						break;
					}
					// The combined contact column has no single database field. It is sorted as
					// Contact then Phoneorcode, both in the chosen direction.
					if (aField == "ContactAndPhone")
					{
						SqlSort mSqlSort = new SqlSort();
						mSqlSort.ColumnName = "Contact";
						mSqlSort.Order = aOrder;
						mSqlSort.TableName = JW_Sublink.TableName;
						mPendingSorts.Add(mSqlSort);
						SqlSort mSqlSort2 = new SqlSort();
						mSqlSort2.ColumnName = "Phoneorcode";
						mSqlSort2.Order = aOrder;
						mSqlSort2.TableName = JW_Sublink.TableName;
						mPendingSorts.Add(mSqlSort2);
					}
					else
					{
						SqlSort mSqlSort3 = new SqlSort();
						mSqlSort3.ColumnName = aField;
						mSqlSort3.Order = aOrder;
						if (DataGridConfig.Sublink.UnionColumns.Contains(aField) || DataGridConfig.Sublink.ReportColumns.Contains(aField))
						{
							mSqlSort3.TableName = "";
						}
						else
						{
							mSqlSort3.TableName = JW_Sublink.TableName;
						}
						mPendingSorts.Add(mSqlSort3);
					}
				}
				else
				{
					mPendingSorts = DataGridConfig.Sublink.DefaultSort;
				}
				// Uses this instance's queue directly, unlike the filter handlers, which go
				// through MainManager.
				ToDisplayCenter(mCurrentKey);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnFilterClear(object sender, RoutedEventArgs e)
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

		private void OnFilterHeaderClose(object sender, RoutedEventArgs e)
		{
			try
			{
				// The filter label sends the closed header's name as sender. Its string form is
				// used as the column key.
				CloseHeaderFilter(sender.ToString());
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnFilterTextClose(object sender, RoutedEventArgs e)
		{
			try
			{
				CloseTextFilter();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnFilterTemplateClose(object sender, RoutedEventArgs e)
		{
			try
			{
				CloseTemplateFilter();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Handles every ToggleButton Checked event that bubbles out of the grid. It acts only for
		/// the header filter button, whose Tag holds the DataGridColumnHeader.
		/// </summary>
		private void OnColumnFilterButtonChecked(object sender, RoutedEventArgs e)
		{
			try
			{
				if (e.OriginalSource is ToggleButton)
				{
					ToggleButton toggleButton = e.OriginalSource as ToggleButton;
					if (toggleButton != null && toggleButton.Name == "FilterMenuButton_DataGridColumnHeader")
					{
					    DataGridColumnHeader dataGridColumn_Filter_Button = toggleButton.Tag as DataGridColumnHeader;
					    if (dataGridColumn_Filter_Button == null)
					    {
					        return;
					    }
					    DataGridColumn column = dataGridColumn_Filter_Button.Column;
					    if (column == null)
					    {
					        return;
					    }
					    // The header text is the key for the switch below and the column name
					    // stored with the filter.
					    string headerText = column.Header.ToString();
					    ConcurrentDictionary<string, MHeaderSearch> source;
					    // With four or more header filters already on sublinks, the popup opens in
					    // TipFilter mode instead of an editable filter.
					    if (FilterManager.MainFilter.HeaderSearch.TryGetValue(EDataType.Sublink, out source) && source != null && source.Count >= 4)
					    {
					        mPopupFilter.Popup("", headerText, toggleButton, FilterEnum.TipFilter, 2, false);
					    }
					    else
					    {
					        // The confirm callback is set on every editable popup. A header that
					        // matches no case below opens nothing.
					        mPopupFilter.Sure_Delegate = OnHeaderFilterSure;
					        switch (headerText)
					        {
					        case "serviceid":
					            // Text columns get a list of search signs. Enum columns get a
					            // fixed item list instead. Date and digit columns set neither and
					            // rely on the filter type alone.
					            mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
					            mPopupFilter.Popup(SublinkColumnText.ServiceId.ToString(), headerText, toggleButton, FilterEnum.TextFilter, 2, false);
					            break;

					        case "username":
					            mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
					            mPopupFilter.Popup(SublinkColumnText.Clientname.ToString(), headerText, toggleButton, FilterEnum.TextFilter, 2, false);
					            break;

					        case "cost":
					            mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.SublinkOnlineStatus);
					            mPopupFilter.Popup(SublinkColumnText.OnlineStatus.ToString(), headerText, toggleButton, FilterEnum.EnumFilter, 2, false);
					            break;

					        case "devicetype":
					            mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.DeviceTypeSource);
					            mPopupFilter.Popup(SublinkColumnText.DeviceType.ToString(), headerText, toggleButton, FilterEnum.EnumFilter, 2, false);
					            break;

					        case "pausecode":
					            mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.PauseSource);
					            mPopupFilter.Popup(SublinkColumnText.PauseReason.ToString(), headerText, toggleButton, FilterEnum.EnumFilter, 2, false);
					            break;

					        case "unit":
					            mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
					            mPopupFilter.Popup(SublinkColumnText.Unit.ToString(), headerText, toggleButton, FilterEnum.TextFilter, 2, false);
					            break;

					        case "zipcode":
					            mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
					            mPopupFilter.Popup(SublinkColumnText.Zipcode.ToString(), headerText, toggleButton, FilterEnum.TextFilter, 2, false);
					            break;

					        case "classification":
					            mPopupFilter.Popup(SublinkColumnText.Classification.ToString(), headerText, toggleButton, FilterEnum.DateFilter, 2, false);
					            break;

					        case "distance":
					            mPopupFilter.Popup(SublinkColumnText.Distance.ToString(), headerText, toggleButton, FilterEnum.DigitFilter, 2, false);
					            break;

					        case "Latitude":
					            mPopupFilter.Popup(SublinkColumnText.Latitude.ToString(), headerText, toggleButton, FilterEnum.DigitFilter, 0, false);
					            break;

					        case "longitude":
					            mPopupFilter.Popup(SublinkColumnText.Longitude.ToString(), headerText, toggleButton, FilterEnum.DigitFilter, 0, false);
					            break;

					        case "citycode":
					            mPopupFilter.Popup(SublinkColumnText.CityCode.ToString(), headerText, toggleButton, FilterEnum.DigitFilter, 0, false);
					            break;

					        case "pausecolor":
					            mPopupFilter.Popup(SublinkColumnText.PauseColor.ToString(), headerText, toggleButton, FilterEnum.DigitFilter, 0, false);
					            break;

					        case "address":
					            mPopupFilter.FilterSignSource = HeaderSearchFilterConvert.SearchSignToHeaderSign(CommonDataSource.HeaderSearchSign);
					            mPopupFilter.Popup(SublinkColumnText.Address.ToString(), headerText, toggleButton, FilterEnum.TextFilter, 2, false);
					            break;

					        case "tagstr":
					            mPopupFilter.FilterItemSource = HeaderSearchFilterConvert.ControlItemToHeaderItem(CommonDataSource.TagSource);
					            string type = JW_Sublink.Tag;
					            mPopupFilter.Popup(type.ToString(), headerText, toggleButton, FilterEnum.EditStateFilter, 0, true);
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
		/// Fires both for user clicks and for programmatic changes. SelectAll ignores the latter
		/// through mIsSettingSelectAll.
		/// </summary>
		private void OnSelectAllChecked(object sender, RoutedEventArgs e)
		{
			try
			{
				SelectAll();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnSelectAllUnchecked(object sender, RoutedEventArgs e)
		{
			try
			{
				UnselectAll();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Makes the next display pass rebuild the grid index, even if the key, sorts and filters
		/// are unchanged.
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

		private void OnTextSearch(object sender, RoutedEventArgs e)
		{
			try
			{
				bool isExact;
				// Exact matching follows the search box's own setting.
				if (mControl.TextBox_Search.IsExact)
				{
					isExact = true;
				}
				else
				{
					isExact = false;
				}
				List<string> lines = mControl.TextBox_Search.GetLines();
				// An empty box or no lines removes the text search instead of setting an empty
				// one.
				if (lines != null && lines.Count > 0)
				{
					FilterManager.SetTextSearch(EDataType.Sublink, lines, isExact);
				}
				else
				{
					FilterManager.CloseTextSearch(EDataType.Sublink);
				}
				DBKey dBKey = GetCurrentKey();
				// Without a current key there is nothing to redraw, so only the filter state
				// changes.
				if (dBKey != null)
				{
					MainManager.ToDisplayCenter(dBKey);
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnAdvancedSearchChanged(CommonControlItem aItem)
		{
			try
			{
				// Hands the chosen item, current key and template control to AdvancedSearchTool,
				// which applies the search for sublinks.
				AdvancedSearchTool.SetAdvancedSearch(mCurrentKey, mTemplateSearchAdd, aItem, EDataType.Sublink);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error("设置高级搜索失败控件集合", ex);
			}
		}

		/// <summary>
		/// Grid callback that fills one row object from another by calling Copy on the first with
		/// the second as argument.
		/// </summary>
		private void OnGridCopyItem(object past, object from)
		{
			try
			{
				MSublink mSublink = past as MSublink;
				MSublink mSublink2 = from as MSublink;
				mSublink.Copy(mSublink2);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Double-clicking a row jumps the tree to the row's group.
		/// </summary>
		private void OnGridDoubleClick(object aRow)
		{
			try
			{
				MSublink mSublink = aRow as MSublink;
				if (mSublink != null)
				{
					MainManager.ToSelectTreeItem(mSublink.GroupUUID);
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnGridEditorLoad()
		{
			LoadEditData();
		}

		/// <summary>
		/// Row data is loaded with the shared report filter, so report columns match the date range
		/// and device type of the last display pass.
		/// </summary>
		private List<object> OnGridLoadData(DBKey aKey, List<long> aIndexUuidList, SqlColumn[] aColumnArray)
		{
			return BSublink.GridLoadData(aKey, aIndexUuidList, mRecordReportFilter, aColumnArray);
		}

		/// <summary>
		/// Keeps the header check box tri-state. Example: 10 rows with 0 selected gives unchecked,
		/// 10 of 10 gives checked, and 3 of 10 gives the indeterminate (null) state.
		/// </summary>
		private void OnGridSelectCountChanged(int aSelectCount, int aRecordCount)
		{
			try
			{
				UpdateRecordCount(aSelectCount, aRecordCount);
				if (aRecordCount == 0 || aSelectCount == 0)
				{
					SetSelectAllCheck(false);
				}
				else if (aSelectCount == aRecordCount)
				{
					SetSelectAllCheck(true);
				}
				else
				{
					SetSelectAllCheck(null);
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Builds the index query from the given key, filters and sort, together with the shared
		/// report filter.
		/// </summary>
		private DbCommand OnGridSelectIndexCommand(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aColumn)
		{
			return BSublink.GridSelectIndexCommand(aKey, mRecordReportFilter, aWheres, aSorts, aColumn);
		}

		private void OnGridSetSelectValue(object aRecord, bool aSelect)
		{
			try
			{
				(aRecord as MSublink).ProSelected = aSelect;
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// With nothing selected the edit panel is cleared. Otherwise it is left as it is.
		/// </summary>
		private void OnGridUpdateEditData()
		{
			try
			{
				if (mGridHelper.ToGetSelectCount() == 0)
				{
					mEditHelper.ToLoadData(null);
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnGridUpdateRecordCount()
		{
			try
			{
				UpdateRecordCount(mGridHelper.ToGetSelectCount(), mGridHelper.ToGetIndexCount());
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Grid callback after its data is dropped: edit panel, counters and check box are all
		/// reset together.
		/// </summary>
		private void OnGridClearMateInfo()
		{
			try
			{
				mEditHelper.ToLoadData(null);
				UpdateRecordCount(0, 0);
				SetSelectAllCheck(false);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void LoadEditData()
		{
			try
			{
				mEditHelper.ToLoadData(mCurrentKey);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Hotkey command handlers: each forwards to the action helper, which acts on the selection
		/// it reads through GetSelectedUuid.
		/// </summary>
		private void OnDownloadExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				mActionHelper.Download();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnCopyExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				mActionHelper.DirectCopy();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnCutExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				mActionHelper.DirectCut();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				mActionHelper.DirectDelete();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnPasteExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				mActionHelper.DirectPaste();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnRestoreExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				mActionHelper.Restore();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnSelectAllExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				SelectAll();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Menu actions go through these wrappers to the same action helper calls the hotkeys use,
		/// so menu and keyboard behave alike.
		/// </summary>
		private void CopySelected()
		{
			try
			{
				mActionHelper.DirectCopy();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void CutSelected()
		{
			try
			{
				mActionHelper.DirectCut();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void DeleteSelected()
		{
			try
			{
				mActionHelper.DirectDelete();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void DeleteReAddSelected()
		{
			try
			{
				mActionHelper.DirectDeleteReAdd();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void ExportSelected()
		{
			try
			{
				mActionHelper.DirectExport();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void PasteItems()
		{
			try
			{
				mActionHelper.DirectPaste();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void RestoreSelected()
		{
			try
			{
				mActionHelper.Restore();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void SelectAllItems()
		{
			try
			{
				SelectAll();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void UploadSelected()
		{
			try
			{
				// Upload passes false to DirectUpload.
				mActionHelper.DirectUpload(false);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuCopyClick(object sender, RoutedEventArgs e)
		{
			try
			{
				CopySelected();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuCutClick(object sender, RoutedEventArgs e)
		{
			try
			{
				CutSelected();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuDeleteClick(object sender, RoutedEventArgs e)
		{
			try
			{
				DeleteSelected();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuDeleteReAddClick(object sender, RoutedEventArgs e)
		{
			try
			{
				DeleteReAddSelected();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuExportClick(object sender, RoutedEventArgs e)
		{
			try
			{
				ExportSelected();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuPasteClick(object sender, RoutedEventArgs e)
		{
			try
			{
				PasteItems();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuRestoreClick(object sender, RoutedEventArgs e)
		{
			try
			{
				RestoreSelected();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuSelectAllClick(object sender, RoutedEventArgs e)
		{
			try
			{
				SelectAllItems();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void OnMenuUploadClick(object sender, RoutedEventArgs e)
		{
			try
			{
				UploadSelected();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Clears the selection, marks every uuid in the index as selected, then refreshes the grid
		/// and the edit panel for the current key.
		/// </summary>
		private void SelectAll()
		{
			try
			{
				// Skipped while SetSelectAllCheck is writing the check box, which would otherwise
				// re-enter here through the Checked event.
				if (!mIsSettingSelectAll)
				{
					// Read before selecting. If the index was still loading, the box is set to
					// indeterminate rather than checked, because the loaded index may not yet be
					// complete.
					bool bindingComplate = mGridHelper.BindingComplate;
					mGridHelper.ToClearSelect();
					List<long> indexUuidList = mGridHelper.ToGetIndexAll();
					if (indexUuidList != null && indexUuidList.Count > 0)
					{
						foreach (long uuid in indexUuidList)
						{
							mGridHelper.ToSetSelect(uuid);
						}
					}
					mGridHelper.ToBindingDataUpdate(mCurrentKey);
					mEditHelper.ToLoadData(mCurrentKey);
					if (bindingComplate)
					{
						SetSelectAllCheck(true);
					}
					else
					{
						SetSelectAllCheck(null);
					}
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		private void UnselectAll()
		{
			try
			{
				// Does nothing when nothing is selected, so unchecking an already empty grid does
				// not trigger a refresh.
				if (!mIsSettingSelectAll && mGridHelper.ToGetSelectCount() != 0)
				{
					mGridHelper.ToClearSelect();
					mGridHelper.ToBindingDataUpdate(mCurrentKey);
					mEditHelper.ToLoadData(mCurrentKey);
					SetSelectAllCheck(false);
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Each close method changes the shared filter state first, then asks MainManager to redraw
		/// with the current key.
		/// </summary>
		private void FilterClear()
		{
			FilterManager.CloseAll(EDataType.Sublink);
			MainManager.ToDisplayCenter(mCurrentKey);
		}

		private void CloseHeaderFilter(string aHeaderName)
		{
			FilterManager.CloseHeaderSearch(EDataType.Sublink, aHeaderName);
			MainManager.ToDisplayCenter(mCurrentKey);
		}

		private void CloseTextFilter()
		{
			FilterManager.CloseTextSearch(EDataType.Sublink);
			MainManager.ToDisplayCenter(mCurrentKey);
		}

		private void CloseTemplateFilter()
		{
			FilterManager.CloseTemplateSearch(EDataType.Sublink);
			MainManager.ToDisplayCenter(mCurrentKey);
		}

		/// <summary>
		/// Queues a task with no parameter, which DisplayCenterTask treats as a request to clear
		/// the grid.
		/// </summary>
		public void ToClearDisplayCenter()
		{
			try
			{
				if (mControl != null)
				{
					LIFOTaskState obj = new LIFOTaskState(null);
					mDisplayTimer.AddTask(obj);
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// A null key also queues a clear. A non-null key is wrapped in a one-element array, which
		/// DisplayCenterTask reads at index 0.
		/// </summary>
		public void ToDisplayCenter(DBKey akey)
		{
			try
			{
				if (mControl != null)
				{
					if (akey == null)
					{
						LIFOTaskState obj = new LIFOTaskState(null);
						mDisplayTimer.AddTask(obj);
					}
					else
					{
						LIFOTaskState obj2 = new LIFOTaskState(new object[] { akey });
						mDisplayTimer.AddTask(obj2);
					}
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Pass null for the indeterminate state. The flag is raised around the write, so the
		/// Checked/Unchecked handlers fired by it return without acting.
		/// </summary>
		private void SetSelectAllCheck(bool? value)
		{
			if (mControl == null)
			{
				return;
			}
			InvokeHelper.Invoke(mControl, delegate
			{
				mIsSettingSelectAll = true;
				mControl.SelectAllCheck.IsChecked = value;
				mIsSettingSelectAll = false;
			}, DispatcherPriority.Normal);
		}

		/// <summary>
		/// Blocks the calling thread, polling every 10 ms until the grid helper reports its binding
		/// complete.
		/// </summary>
		public void ToClearCenter()
		{
			try
			{
				ClearBindingData();
				while (!mGridHelper.BindingComplate)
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
		/// The key is cleared under the same lock DisplayCenterTask uses to write it. NeedReload
		/// ensures the next display rebuilds the index even for the same key.
		/// </summary>
		private void ClearBindingData()
		{
			try
			{
				lock (this)
				{
					mCurrentKey = null;
				}
				NeedReload = true;
				mGridHelper.ToBindingDataClear();
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Runs for each queued display task. It decides whether the grid index must be rebuilt or
		/// only refreshed, then reloads the edit panel.
		/// </summary>
		private void DisplayCenterTask(LIFOTaskState aParam)
		{
			try
			{
				if (aParam != null && (object[])aParam.TaskParam != null)
				{
					// A cancelled task returns before touching any state.
					if (aParam.TaskCancel)
					{
						return;
					}
					DBKey dbKey = ((object[])aParam.TaskParam)[0] as DBKey;
					bool flag = false;
					// Once flag is true the later comparisons are skipped, but every state copy
					// below still runs, so the recorded state always matches this pass.
					if (NeedReload)
					{
						NeedReload = false;
						flag = true;
					}
					if (!flag && !DataGridCompare.CompareDBKey(dbKey, mCurrentKey))
					{
						flag = true;
					}
					// The key object is reused and its fields are overwritten, so helpers holding
					// it through GetCurrentKey see the new values.
					lock (this)
					{
						if (mCurrentKey == null)
						{
							mCurrentKey = new DBKey();
						}
						if (dbKey != null)
						{
							mCurrentKey.DBType = dbKey.GetDBType();
							mCurrentKey.Key = dbKey.Key;
						}
					}
					// Example: if the user changes the report end date, the shared filter differs
					// from FilterManager.ReportFilter, so the index is rebuilt and the four fields
					// are copied across.
					if (!flag && !DataGridCompare.CompareReportFilter(mRecordReportFilter, FilterManager.ReportFilter))
					{
						flag = true;
					}
					mRecordReportFilter.IsShowReport = FilterManager.ReportFilter.IsShowReport;
					mRecordReportFilter.DeviceType = FilterManager.ReportFilter.DeviceType;
					mRecordReportFilter.StartDate = FilterManager.ReportFilter.StartDate;
					mRecordReportFilter.EndDate = FilterManager.ReportFilter.EndDate;
					// A sort staged by a header click differs from mCurrentSorts here, which
					// forces a full reload. Afterwards both fields refer to the same list.
					if (!flag && !DataGridCompare.CompareSqlSort(mCurrentSorts, mPendingSorts))
					{
						flag = true;
					}
					mCurrentSorts = mPendingSorts;
					List<SqlWhere> filterSql = FilterManager.GetFilterSql(EDataType.Sublink);
					if (!flag && !DataGridCompare.CompareSqlWhere(mCurrentWheres, filterSql))
					{
						flag = true;
					}
					mCurrentWheres = filterSql;
					// A rebuild queries a new uuid index with the current filters and sorts.
					// Otherwise only the bound rows are refreshed for the same key.
					if (flag)
					{
						mGridHelper.ToLoadBindingDataIndex(mCurrentKey, mCurrentWheres, mCurrentSorts);
					}
					else
					{
						mGridHelper.ToBindingDataUpdate(mCurrentKey);
					}
					mEditHelper.ToLoadData(mCurrentKey);
				}
				else
				{
					// A task with no key clears the grid unless it has been cancelled.
					if (aParam.TaskCancel)
					{
						return;
					}
					ClearBindingData();
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Pass-through to the grid helper. It lets callers add and remove uuids without a full
		/// display pass.
		/// </summary>
		public void ToBindingDataAddDelete(DBKey aKey, List<long> aAddDatas, List<long> aDeleteUuids)
		{
			mGridHelper.ToBindingDataAddDelete(aKey, aAddDatas, aDeleteUuids);
		}

		/// <summary>
		/// Marshals to the control's dispatcher before changing visibility, since callers may be on
		/// another thread.
		/// </summary>
		public void ShowReportColumn(bool aShow)
		{
			try
			{
				InvokeHelper.InvokeOnCheck(mControl, delegate
				{
					SetReportColumnVisibility(aShow);
				}, DispatcherPriority.Normal);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// Both counters are written on the UI thread. Callers pass the selected count and the
		/// total index count.
		/// </summary>
		internal void UpdateRecordCount(int aSelectCount, int aRecordCount)
		{
			try
			{
				InvokeHelper.Invoke(mControl, delegate
				{
					mControl.RecordCount.SelectedCountTextStr = aSelectCount.ToString();
					mControl.RecordCount.RecordCountTextStr = aRecordCount.ToString();
				}, DispatcherPriority.Normal);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error(ex);
			}
		}

		/// <summary>
		/// The column list is stored as JSON through GridHeaderManager for the sublink type.
		/// LoadColumnConfig reads it back by display name.
		/// </summary>
		private void SaveColumnConfig(List<ColumnItemParameter> aItems)
		{
			try
			{
				string value = JsonHelper.SerializeObject(aItems);
				new GridHeaderManager(EDataType.Sublink).Write(value);
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error("单链接保存列表失败", ex);
			}
		}

		/// <summary>
		/// Collects non-empty string-header columns in display order and shows only the ones marked
		/// editable. If the dialog is confirmed, the choices are applied to the columns.
		/// </summary>
		private void h_Button_Column_OnClick(object sender, RoutedEventArgs e)
		{
			try
			{
				List<ColumnItem> list = new List<ColumnItem>();
				foreach (DataGridColumn column in mControl.CenterSublinkGrid.Columns)
				{
					if (column.Header.GetType() == typeof(string))
					{
						string str = column.Header.ToString().Trim();
						if (!string.IsNullOrEmpty(str))
						{
							ColumnItem item = new ColumnItem();
							item.IsShow = column.Visibility == Visibility.Visible;
							// Whether a column may appear in the dialog comes from the ExColumn
							// attached property, not from its current visibility.
							item.CanEdit = ExColumn.GetVisible(column);
							item.ColumnName = column.SortMemberPath;
							item.DisplayName = str;
							item.ColumnWidth = column.ActualWidth;
							item.Column = column;
							item.Index = column.DisplayIndex;
							list.Add(item);
						}
					}
				}
				List<ColumnItem> orderedList = list.OrderBy(c => c.Index).ToList();
				ObservableCollection<ColumnItem> observableCollection = new ObservableCollection<ColumnItem>();
				foreach (ColumnItem aItem in orderedList)
				{
					if (aItem.CanEdit)
					{
						observableCollection.Add(aItem);
					}
				}
				SystemColumnOption columnOption = new SystemColumnOption(ref observableCollection);
				columnOption.Owner = System.Windows.Application.Current.MainWindow;
				columnOption.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				if (columnOption.ShowDialog().Value)
				{
					List<ColumnItemParameter> list2 = new List<ColumnItemParameter>();
					foreach (ColumnItem aItem2 in observableCollection)
					{
						ColumnItemParameter item = new ColumnItemParameter();
						aItem2.Column.Visibility = aItem2.IsShow ? Visibility.Visible : Visibility.Collapsed;
						// The index is shifted by two for both the column and the saved entry.
						// Example: Index 3 becomes DisplayIndex 5 on the column and in the saved
						// file, so a later load restores the same position.
						aItem2.Column.DisplayIndex = aItem2.Index + 2;
						aItem2.Column.Width = aItem2.ColumnWidth;
						aItem2.Column.Header = aItem2.DisplayName;
						item.IsShow = aItem2.IsShow;
						item.DisplayIndex = aItem2.Index + 2;
						item.ColumnWidth = aItem2.ColumnWidth;
						item.DisplayName = aItem2.DisplayName;
						list2.Add(item);
					}
					// The layout is always applied to the open grid, but it is written to disk
					// only when the dialog's save option is set.
					if (columnOption.IsSaveLine)
					{
						SaveColumnConfig(list2);
					}
				}
			}
			catch (Exception ex)
			{
				EditorLogger.Logger.Print.Error("显示单链接列", ex);
			}
		}

		/// <summary>
		/// Restores saved visibility, order and width by matching each saved entry to a column
		/// whose header text equals its display name. Entries with no matching column are skipped.
		/// </summary>
		private void LoadColumnConfig()
		{
			try
			{
				GridHeaderManager gridHeaderManager = new GridHeaderManager(EDataType.Sublink);
				if (gridHeaderManager != null)
				{
					List<ColumnItemParameter> content = gridHeaderManager.Read();
					if (content != null && content.Count > 0)
					{
						List<DataGridColumn> list = mControl.CenterSublinkGrid.Columns.ToList();
						foreach (ColumnItemParameter item in content)
						{
							DataGridColumn column = list.Find(p => p.Header.ToString().Equals(item.DisplayName));
							if (column != null)
							{
								column.Visibility = (item.IsShow ? Visibility.Visible : Visibility.Collapsed);
								column.DisplayIndex = item.DisplayIndex;
								column.Width = item.ColumnWidth;
								column.Header = item.DisplayName;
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
	}
}
