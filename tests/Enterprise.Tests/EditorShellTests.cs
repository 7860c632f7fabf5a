using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Editor.Application.Center;
using Editor.Application.Center.Convert;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.MainWindow;
using Editor.Application.Operate.EditPanel;
using Editor.Application.Manager;
using Editor.BLL.EditorDB;
using Editor.BLL.EditorLog;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.EditorLog;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Privonex.MainSDK.Models;
using Pro.ExControls.UserControls.Filter;
using Pro.Launcher;
using Pro.QH360API.Common;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor shell's non-UI layer (part 001): the grid pager, filters and the screens' data sources, on real
    /// account and log databases under a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class EditorShellTests : TempDatabaseTests
    {
        private readonly string _OldSettingFile = AppSystemConfig.SettingFile;

        public EditorShellTests()
            : base("editorshell", null)
        {
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
        }

        public override void Dispose()
        {
            AppSystemConfig.SettingFile = this._OldSettingFile;
            foreach (EDataType _Type in Enum.GetValues(typeof(EDataType)))
            {
                FilterManager.CloseAll(_Type);
            }
            base.Dispose();
        }

        private DBKey BindAccount(long aID)
        {
            this._Keys.Add(new DBKey() { DBType = EDBType.EditorDB, Key = aID.ToString() });
            this._Keys.Add(new DBKey() { DBType = EDBType.EditorLog, Key = aID.ToString() });
            this.BindAccount(new AccountData() { uid = aID, accessToken = "tok", userName = "acc", budget = 300, status = 1 });
            return new DBKey() { DBType = EDBType.EditorDB, Key = aID.ToString() };
        }

        [Fact]
        public void OperationLog_BudgetEditsListedNewestFirst_FilteredAndPaged()
        {
            DBKey _Key = BindAccount(61101);
            AppSystemConfig.SettingFile = Path.Combine(this._Dir, "AppSetting.ini");
            AppSystemConfig.SetAppSetting(new AppBidSettingItem() { IsRecordOperationLog = true });
            BAccount.GetAccountInfo(61101);
            foreach (double _Budget in new double[] { 500, 600, 700 })
            {
                Assert.Equal(ResultStatus.Success, BAccount.EditBudgetOnline(_Key, _Budget).Status);
            }

            // As OperationLogHelper joins the grid: the log database of the account, its index command and rows.
            DBKey _LogKey = new DBKey() { DBType = EDBType.EditorLog, Key = _Key.Key };
            DataGridPager _Pager = new DataGridPager()
            {
                GridSelectIndexCommand = (aKey, aWheres, aSorts, aColumn) => BOperationLog.GridSelectIndexCommand(aKey, aWheres, aSorts, null, aColumn),
                GridLoadData = (aKey, aIndexes, aColumns) => BOperationLog.GridLoadData(aKey, aIndexes, DataGridConfig.Operation.DefaultSort, aColumns),
                ShowColumns = DataGridConfig.Operation.GridShowColumns.ToArray(),
                IndexColumn = DataGridConfig.Operation.IndexColumn,
                PageSize = 1,
            };
            Assert.Equal(3, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), DataGridConfig.Operation.DefaultSort));

            // The text search keeps rows matching any line; pages of one row come newest first.
            FilterManager.SetTextSearch(EDataType.EditorLog, new List<string>() { "600", "700" }, false);
            Assert.Equal(2, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), DataGridConfig.Operation.DefaultSort));
            MOperationLog _First = (MOperationLog)_Pager.LoadPage(0).Single();
            MOperationLog _Second = (MOperationLog)_Pager.LoadPage(1).Single();
            Assert.Contains("700", _First.LogData);
            Assert.Contains("600", _Second.LogData);
            Assert.Equal(EFunctionType.Platform, _First.Function);
            Assert.True(_First.UUID > _Second.UUID);

            // The "Function" header filter: an equal match on the chosen function.
            MHeaderSearchItem _Item = new MHeaderSearchItem()
            {
                TableName = JW_OperationLog.TableName,
                SearchName = JW_OperationLog.Function,
                SearchType = EDataType.EditorLog,
                SearchSign = HeaderSearchFilterConvert.HeaderSignToSearchSign(FilterSign.Equal),
                ValueList = new List<object>() { EFunctionType.Upload },
            };
            FilterManager.SetHeaderSearch(EDataType.EditorLog, new MHeaderSearch() { SearchItems = new List<MHeaderSearchItem>() { _Item } }, JW_OperationLog.Function, "");
            Assert.Equal(0, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), null));
            _Item.ValueList = new List<object>() { EFunctionType.Upload, EFunctionType.Platform };
            Assert.Equal(2, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), null));

            FilterManager.CloseAll(EDataType.EditorLog);
            Assert.Equal(3, _Pager.LoadIndex(_LogKey, FilterManager.GetFilterSql(EDataType.EditorLog), null));
        }

        /// <summary>
        /// An account database with two plans and five groups (names g1..g5, g2 and g4 paused).
        /// </summary>
        private DBKey NewAccount(long aID)
        {
            DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = aID.ToString() };
            this._Keys.Add(_Key);
            System.Data.Common.DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(_Key);
            BPlan.Insert(_Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 11, Name = "p1" }, new MPlan() { UUID = 2, ID = 12, Name = "p2", Pause = EPause.pause } });
            BGroup.Insert(_Conn, Enumerable.Range(1, 5).Select(i => new MGroup() { UUID = 10 + i, ID = 100 + i, PlanUUID = i <= 3 ? 1 : 2, Name = "g" + i, Pause = i % 2 == 0 ? EPause.pause : EPause.enable }).ToList());
            return _Key;
        }

        [Fact]
        public void GroupGrid_LoadsFiltersSearchesSortsAndPages()
        {
            DBKey _Key = this.NewAccount(61201);
            GridReportFilter _Report = new GridReportFilter() { IsShowReport = false };
            DataGridPager _Pager = new DataGridPager()
            {
                GridSelectIndexCommand = (aKey, aWheres, aSorts, aColumn) => BGroup.GridSelectIndexCommand(aKey, _Report, aWheres, aSorts, aColumn),
                GridLoadData = (aKey, aIndexes, aColumns) => BGroup.GridLoadData(aKey, aIndexes, _Report, aColumns),
                ShowColumns = DataGridConfig.Group.GridShowColumns.ToArray(),
                IndexColumn = DataGridConfig.Group.IndexColumn,
                DefaultSorts = DataGridConfig.Group.DefaultSort,
                PageSize = 2,
            };
            Assert.Equal(5, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.Group), null));
            List<MGroup> _Page = _Pager.LoadPage(2).Cast<MGroup>().ToList();
            Assert.Equal(new[] { "g3", "g4" }, _Page.Select(aGroup => aGroup.Name));
            Assert.Equal("p1", _Page[0].PName);
            Assert.Equal(new[] { "g4", "g5" }, _Pager.LoadPage(9).Cast<MGroup>().Select(aGroup => aGroup.Name));

            // A header filter on the pause column (a union column of the grid is named without table) and a name search.
            _Pager.SetSelect(15, true);
            FilterManager.SetHeaderSearch(EDataType.Group, new MHeaderSearch()
            {
                SearchItems = new List<MHeaderSearchItem>() { new MHeaderSearchItem() { TableName = JW_Group.TableName, SearchName = JW_Group.Pause, SearchSign = ESqlSearchSign.Equal, ValueList = new List<object>() { EPause.enable } } }
            }, JW_Group.Pause, "");
            FilterManager.SetTextSearch(EDataType.Group, new List<string>() { "g1", "g5", "g2" }, true);
            Assert.Equal(2, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.Group), null));
            Assert.Equal(new List<long>() { 15 }, _Pager.GetSelected());

            // Sorted by the parent plan's name (a union column), then the group's name, descending.
            FilterManager.CloseAll(EDataType.Group);
            List<SqlSort> _Sorts = new List<SqlSort>()
            {
                new SqlSort() { ColumnName = "PName", Order = ESqlOrder.Desc },
                new SqlSort() { TableName = JW_Group.TableName, ColumnName = JW_Group.Name, Order = ESqlOrder.Desc },
            };
            Assert.Equal(5, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.Group), _Sorts));
            Assert.Equal(new List<long>() { 15, 14, 13, 12, 11 }, _Pager.GetIndexAll());

            // Rows added and deleted by an edit; the deleted row leaves the selection.
            _Pager.AddDelete(new List<long>() { 16 }, new List<long>() { 15 });
            Assert.Equal(new List<long>() { 14, 13, 12, 11, 16 }, _Pager.GetIndexAll());
            Assert.Empty(_Pager.GetSelected());
        }

        [Fact]
        public void PlanGrid_LoadsHeaderFilteredAndSearchedPages()
        {
            DBKey _Key = this.NewAccount(61501);
            BPlan.Insert(DalFactory.DBManager.DBConn.GetConn(_Key), new List<MPlan>() { new MPlan() { UUID = 3, Name = "p3" }, new MPlan() { UUID = 4, Name = "q4", Pause = EPause.pause }, new MPlan() { UUID = 5, Name = "q5" } });
            GridReportFilter _Report = new GridReportFilter() { IsShowReport = false };
            DataGridPager _Pager = new DataGridPager()
            {
                GridSelectIndexCommand = (aKey, aWheres, aSorts, aColumn) => BPlan.GridSelectIndexCommand(aKey, _Report, aWheres, aSorts, aColumn),
                GridLoadData = (aKey, aIndexes, aColumns) => BPlan.GridLoadData(aKey, aIndexes, _Report, aColumns),
                ShowColumns = DataGridConfig.Plan.GridShowColumns.ToArray(),
                IndexColumn = DataGridConfig.Plan.IndexColumn,
                DefaultSorts = DataGridConfig.Plan.DefaultSort,
                PageSize = 2,
            };
            Assert.Equal(5, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.Plan), null));
            Assert.Equal(new[] { "p3", "q4" }, _Pager.LoadPage(2).Cast<MPlan>().Select(aPlan => aPlan.Name));

            // The pause column's header filter as CenterPlanHelper keys it (the column of PlanMainColumn[2]), then a search.
            GridColumnItem _Pause = CommonDataSource.PlanMainColumn[2];
            Assert.Equal(JW_Plan.Pause, _Pause.SqlColumn.ColumnName);
            FilterManager.SetHeaderSearch(EDataType.Plan, new MHeaderSearch()
            {
                SearchItems = new List<MHeaderSearchItem>() { new MHeaderSearchItem() { TableName = JW_Plan.TableName, SearchName = _Pause.SqlColumn.ColumnName, SearchType = EDataType.Plan, SearchSign = ESqlSearchSign.Equal, ValueList = new List<object>() { EPause.pause } } }
            }, _Pause.SqlColumn.ColumnName, "");
            Assert.Equal(2, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.Plan), null));
            FilterManager.SetTextSearch(EDataType.Plan, new List<string>() { "q" }, false);
            Assert.Equal(1, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.Plan), null));
            Assert.Equal(new[] { "q4" }, _Pager.LoadPage(0).Cast<MPlan>().Select(aPlan => aPlan.Name));
        }

        [Fact]
        public void PlanEditPanel_AppliesBudgetToChosenRowsOnly()
        {
            DBKey _Key = this.NewAccount(61601);
            PlanEditWork _Work = new PlanEditWork();
            Assert.False(_Work.EditNumber(new TaskCommand() { Key = _Key }, new List<long>() { 1 }, "abc"));
            Assert.True(_Work.EditNumber(new TaskCommand() { Key = _Key }, new List<long>() { 1 }, "350.5"));
            Assert.Equal(350.5, _Work.Load(_Key, 1).Number);
            Assert.Equal(0, _Work.Load(_Key, 2).Number);
            Assert.Equal(ETagType.Update, BPlan.GetByIndex(_Key, 1).Tag);
        }

        [Fact]
        public void GroupEditPanel_AppliesPriceToChosenRowsOnly()
        {
            DBKey _Key = this.NewAccount(61701);
            GroupEditWork _Work = new GroupEditWork();
            Assert.True(_Work.EditNumber(new TaskCommand() { Key = _Key }, new List<long>() { 11, 14 }, "1.5"));
            Assert.Equal(new[] { 1.5, 0.3, 0.3, 1.5, 0.3 }, BGroup.GetList(_Key, new List<long>() { 11, 12, 13, 14, 15 }).OrderBy(aGroup => aGroup.UUID).Select(aGroup => aGroup.Price));
            Assert.Equal("g4", _Work.Load(_Key, 14).Name);
            Assert.Equal(EPause.pause, _Work.Load(_Key, 14).Pause);
        }

        [Fact]
        public void OpenAccount_BuildsTreeAndShowsPlansGrid()
        {
            DBKey _Key = this.NewAccount(61301);
            MainManager.F_Editor_AddAccount(new List<ResGetAccList>() { new ResGetAccList() { AccID = 61301, AccName = "acc8301" } });
            DBKey _Shown = null;
            Action<DBKey> _Display = aKey => _Shown = aKey;
            MainManager.DisplayCenter += _Display;
            try
            {
                MainManager.OpenAccount(61301);
            }
            finally
            {
                MainManager.DisplayCenter -= _Display;
                MainManager.F_Editor_DeleteAccount(new List<long>() { 61301 });
            }
            Assert.Equal("61301", _Shown.Key);
            Assert.Equal(EDBType.EditorDB, _Shown.DBType);
            Assert.Equal("acc8301", MainManager.Tree.Root.Name);
            Assert.Equal(new[] { "p1", "p2" }, MainManager.Tree.Root.Children.Select(aNode => aNode.Name));
            Assert.Equal(new[] { "g4", "g5" }, MainManager.Tree.Find(2).Children.Select(aNode => aNode.Name));

            // Tree changes an edit commits through TreeNodeFactory; another account's are ignored.
            MainManager.Tree.Add(_Key, new TreeFactoryAddModel() { UUID = 16, ItemType = EDataType.Group, Name = "g6", ParentIndex = 2 });
            MainManager.Tree.Add(new DBKey() { DBType = EDBType.EditorDB, Key = "1" }, new TreeFactoryAddModel() { UUID = 17, ItemType = EDataType.Group, Name = "x", ParentIndex = 2 });
            MainManager.Tree.Remove(_Key, 1);
            MainManager.Tree.UpdateName(_Key, new TreeUpdateNameModel() { Index = 2, Name = "p2b" });
            Assert.Equal("p2b", MainManager.Tree.Root.Children.Single().Name);
            Assert.Equal(new[] { "g4", "g5", "g6" }, MainManager.Tree.Find(2).Children.Select(aNode => aNode.Name));
            Assert.Null(MainManager.Tree.Find(11));

            // The plans' grid as the plan screen binds it.
            GridReportFilter _Report = new GridReportFilter() { IsShowReport = false };
            DataGridPager _Pager = new DataGridPager()
            {
                GridSelectIndexCommand = (aKey, aWheres, aSorts, aColumn) => BPlan.GridSelectIndexCommand(aKey, _Report, aWheres, aSorts, aColumn),
                GridLoadData = (aKey, aIndexes, aColumns) => BPlan.GridLoadData(aKey, aIndexes, _Report, aColumns),
                IndexColumn = DataGridConfig.Plan.IndexColumn,
                DefaultSorts = DataGridConfig.Plan.DefaultSort,
            };
            Assert.Equal(2, _Pager.LoadIndex(_Shown, FilterManager.GetFilterSql(EDataType.Plan), null));
            Assert.Equal(new[] { "p1", "p2" }, _Pager.LoadPage(0).Cast<MPlan>().Select(aPlan => aPlan.Name));
        }

        [Fact]
        public void AccountTab_ReadsAccountRowAndDownloadedDailyReport()
        {
            DBKey _Key = this.BindAccount(61401);
            this._Keys.Add(new DBKey() { DBType = EDBType.EditorReport, Key = "61401" });
            AccountData _Data = AccountStore.Load(61401);
            DateTime _Day = DateTime.Today.AddDays(-3);
            _Data.objects["keyword"] = new List<Newtonsoft.Json.Linq.JObject>() { Newtonsoft.Json.Linq.JObject.FromObject(new { id = 13, word = "w" }) };
            _Data.figures = new List<FigureItem>()
            {
                new FigureItem() { date = _Day.ToString("yyyy-MM-dd"), device = "mobile", keywordId = 13, views = 100, clicks = 2, totalCost = 3 },
                new FigureItem() { date = _Day.ToString("yyyy-MM-dd"), device = "pc", keywordId = 13, views = 200, clicks = 5, totalCost = 10 },
            };
            AccountStore.Save(_Data);
            BAccount.GetAccountInfo(61401);
            Assert.Equal("acc", BAccount.GetByAccountID(_Key).Name);

            new Editor.BLL.Report.BAccountReport(new TaskCommand() { Key = _Key }).Download(_Day, _Day);
            List<Editor.Domain.EditorReport.MAccountDailyRpt> _Rows = Editor.BLL.Report.BAccountReport.GetDailyList(_Key);
            Assert.Equal(new[] { (EDeviceType.PC, 5L, 2d), (EDeviceType.Mobile, 2L, 1.5d) }, _Rows.Select(aRow => (aRow.DeviceType, aRow.Click, aRow.Cpc)));
            Assert.All(_Rows, aRow => Assert.Equal(_Day, aRow.ReportDate));
        }
    }
}
