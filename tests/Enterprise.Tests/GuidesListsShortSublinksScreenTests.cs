using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Editor.Application.Center;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Manager;
using Editor.Application.Online.Download;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Online.Download;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Download;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common.Tools;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Response.AccountResponse;
using Pro.QH360API.Services;
using Pro.QH360API.Store;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The editor's screens of part 001 (guides, lists, short sublinks): the non-UI code the screens call, on real
    /// account databases under a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class GuidesListsShortSublinksScreenTests : TempDatabaseTests
    {
        public GuidesListsShortSublinksScreenTests()
            : base("screensb", null)
        {
            APIConfig.StoreFolder = Path.Combine(this._Dir, "store");
        }

        public override void Dispose()
        {
            foreach (EDataType _Type in Enum.GetValues(typeof(EDataType)))
            {
                FilterManager.CloseAll(_Type);
            }
            base.Dispose();
        }

        private DBKey NewAccount(long aID)
        {
            DBKey _Key = new DBKey() { DBType = EDBType.EditorDB, Key = aID.ToString() };
            this._Keys.Add(_Key);
            this.BindAccount(new AccountData() { uid = aID, accessToken = "tok", userName = "acc", budget = 300, status = 1, allowDomain = "a.com" });
            return _Key;
        }

        /// <summary>
        /// A plan and a group (UUID 1 and 2) for the rows of the group's children.
        /// </summary>
        private static System.Data.Common.DbConnection Parents(DBKey aKey)
        {
            System.Data.Common.DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
            BPlan.Insert(_Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 36101, Name = "p1" } });
            BGroup.Insert(_Conn, new List<MGroup>() { new MGroup() { UUID = 2, ID = 36102, PlanUUID = 1, PlanID = 36101, Name = "g1" } });
            return _Conn;
        }

        private static DataGridPager Pager(Func<DBKey, GridReportFilter, List<Editor.Domain.SQL.Model.SqlWhere>, List<Editor.Domain.SQL.Model.SqlSort>, Editor.Domain.SQL.Model.SqlColumn, System.Data.Common.DbCommand> aIndex,
            Func<DBKey, List<long>, GridReportFilter, Editor.Domain.SQL.Model.SqlColumn[], List<object>> aLoad, Editor.Domain.SQL.Model.SqlColumn aIndexColumn, List<Editor.Domain.SQL.Model.SqlSort> aSorts)
        {
            GridReportFilter _Report = new GridReportFilter() { IsShowReport = false };
            return new DataGridPager()
            {
                GridSelectIndexCommand = (aKey, aWheres, aSorts2, aColumn) => aIndex(aKey, _Report, aWheres, aSorts2, aColumn),
                GridLoadData = (aKey, aIndexes, aColumns) => aLoad(aKey, aIndexes, _Report, aColumns),
                ShowColumns = new Editor.Domain.SQL.Model.SqlColumn[0],
                IndexColumn = aIndexColumn,
                DefaultSorts = aSorts,
                PageSize = 2,
            };
        }

        [Fact]
        public void MobileShortSublinksGrid_LoadsFiltersAndPagesWithParentNames()
        {
            DBKey _Key = this.NewAccount(36011);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            for (long _UUID = 11; _UUID <= 15; _UUID++)
            {
                TestRows.Insert(DalFactory.EditorDB.MobileShortSublinks, _Conn, new MMobileShortSublinks() { UUID = _UUID, GroupUUID = 2, PlanUUID = 1, Text1 = "m" + _UUID, Pause = _UUID == 12 ? EPause.pause : EPause.enable });
            }
            DataGridPager _Pager = Pager(BMobileShortSublinks.GridSelectIndexCommand, BMobileShortSublinks.GridLoadData, DataGridConfig.MobileShortSublinks.IndexColumn, DataGridConfig.MobileShortSublinks.DefaultSort);

            Assert.Equal(5, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.MobileShortSublinks), null));
            List<MMobileShortSublinks> _Page = _Pager.LoadPage(2).Cast<MMobileShortSublinks>().ToList();
            Assert.Equal(new[] { "m13", "m14" }, _Page.Select(aRow => aRow.Text1));
            Assert.Equal(new[] { "p1", "g1" }, new[] { _Page[0].PName, _Page[0].GName });

            FilterManager.SetHeaderSearch(EDataType.MobileShortSublinks, new MHeaderSearch()
            {
                SearchItems = new List<MHeaderSearchItem>() { new MHeaderSearchItem() { TableName = JW_MobileShortSublinks.TableName, SearchName = JW_MobileShortSublinks.Pause, SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.Equal, ValueList = new List<object>() { EPause.pause } } }
            }, JW_MobileShortSublinks.Pause, "");
            Assert.Equal(1, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.MobileShortSublinks), null));
            Assert.Equal(new List<long>() { 12 }, _Pager.GetIndexAll());
        }

        [Fact]
        public void MobileShortSublinksActionPanel_DeletesAndRestoresChosenRows()
        {
            DBKey _Key = this.NewAccount(36012);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            TestRows.Insert(DalFactory.EditorDB.MobileShortSublinks, _Conn,
                new MMobileShortSublinks() { UUID = 21, ID = 36121, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, TagBak = ETagType.Default, Text1 = "m" },
                new MMobileShortSublinks() { UUID = 22, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Add, Text1 = "n" });
            MobileShortSublinksActionWork _Work = new MobileShortSublinksActionWork();

            Assert.True(_Work.Delete(new TaskCommand() { Key = _Key }, new List<long>() { 21, 22 }));
            Assert.Equal(new[] { ETagType.Delete }, BMobileShortSublinks.GetList(_Key, new List<long>() { 21, 22 }).Select(aRow => aRow.Tag));
            Assert.True(_Work.Restore(new TaskCommand() { Key = _Key }, new List<long>() { 21 }));
            Assert.Equal(ETagType.Default, BMobileShortSublinks.GetList(_Key, new List<long>() { 21 })[0].Tag);
        }

        [Fact]
        public void PCShortSublinksGrid_IndexesAndFiltersRows()
        {
            DBKey _Key = this.NewAccount(36013);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            for (long _UUID = 31; _UUID <= 33; _UUID++)
            {
                TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, _Conn, new MPCShortSublinks() { UUID = _UUID, GroupUUID = 2, PlanUUID = 1, Text1 = "s" + _UUID, Pause = _UUID == 33 ? EPause.pause : EPause.enable });
            }
            DataGridPager _Pager = Pager(BPCShortSublinks.GridSelectIndexCommand, BPCShortSublinks.GridLoadData, DataGridConfig.PCShortSublinks.IndexColumn, DataGridConfig.PCShortSublinks.DefaultSort);

            Assert.Equal(3, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.PCShortSublinks), null));
            Assert.Equal(new List<long>() { 31, 32, 33 }, _Pager.GetIndexAll());
            FilterManager.SetTextSearch(EDataType.PCShortSublinks, new List<string>() { "s32" }, true);
            Assert.Equal(1, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.PCShortSublinks), null));
        }

        [Fact]
        public void PCShortSublinksEditPanel_WritesTheChosenColumnAndPause()
        {
            DBKey _Key = this.NewAccount(36014);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, _Conn,
                new MPCShortSublinks() { UUID = 41, ID = 36141, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, Text1 = "old", Text1Bak = "old" },
                new MPCShortSublinks() { UUID = 42, ID = 36142, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, Text1 = "old", Text1Bak = "old" });
            PCShortSublinksEditWork _Work = new PCShortSublinksEditWork();

            Assert.Equal("old", _Work.Load(_Key, 41).Texts[JW_PCShortSublinks.Text1]);
            Assert.True(_Work.EditText(new TaskCommand() { Key = _Key }, new List<long>() { 41 }, JW_PCShortSublinks.Text1, "new"));
            Assert.True(_Work.EditPause(new TaskCommand() { Key = _Key }, new List<long>() { 41 }, EPause.pause));
            List<MPCShortSublinks> _Rows = PCShortSublinksActionWork.Rows(_Key, new List<long>() { 41, 42 }).OrderBy(aRow => aRow.UUID).ToList();
            Assert.Equal(new object[] { "new", EPause.pause, ETagType.Update }, new object[] { _Rows[0].Text1, _Rows[0].Pause, _Rows[0].Tag });
            Assert.Equal(new object[] { "old", EPause.enable }, new object[] { _Rows[1].Text1, _Rows[1].Pause });
        }

        [Fact]
        public void ShortGuidesGrid_LoadsFiltersAndPagesInIndexOrder()
        {
            DBKey _Key = this.NewAccount(36021);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            for (long _UUID = 51; _UUID <= 54; _UUID++)
            {
                TestRows.Insert(DalFactory.EditorDB.ShortGuides, _Conn, new MShortGuides() { UUID = _UUID, GroupUUID = 2, PlanUUID = 1, Title1 = "t" + _UUID, Pause = _UUID == 53 ? EPause.pause : EPause.enable });
            }
            DataGridPager _Pager = Pager(BShortGuides.GridSelectIndexCommand, BShortGuides.GridLoadData, DataGridConfig.ShortGuides.IndexColumn, DataGridConfig.ShortGuides.DefaultSort);

            Assert.Equal(4, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.ShortGuides), new List<Editor.Domain.SQL.Model.SqlSort>() { new Editor.Domain.SQL.Model.SqlSort() { TableName = JW_ShortGuides.TableName, ColumnName = JW_ShortGuides.UUID, Order = Editor.Domain.SQL.Enum.ESqlOrder.Desc } }));
            Assert.Equal(new[] { "t52", "t51" }, _Pager.LoadPage(3).Cast<MShortGuides>().Select(aRow => aRow.Title1));
            FilterManager.SetHeaderSearch(EDataType.ShortGuides, new MHeaderSearch()
            {
                SearchItems = new List<MHeaderSearchItem>() { new MHeaderSearchItem() { TableName = JW_ShortGuides.TableName, SearchName = JW_ShortGuides.Pause, SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.Equal, ValueList = new List<object>() { EPause.pause } } }
            }, JW_ShortGuides.Pause, "");
            Assert.Equal(1, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.ShortGuides), null));
            Assert.Equal(new[] { "t53" }, _Pager.LoadPage(0).Cast<MShortGuides>().Select(aRow => aRow.Title1));
        }

        [Fact]
        public void ShortGuidesEditPanel_WritesAColumnThatUploadSendsAndRestoreUndoes()
        {
            DBKey _Key = this.NewAccount(36022);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            TestRows.Insert(DalFactory.EditorDB.ShortGuides, _Conn,
                new MShortGuides() { UUID = 61, ID = 36161, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, Title1 = "old", Title1Bak = "old" },
                new MShortGuides() { UUID = 62, ID = 36162, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, Title1 = "old", Title1Bak = "old" });
            ShortGuidesEditWork _Work = new ShortGuidesEditWork();

            Assert.True(_Work.EditText(new TaskCommand() { Key = _Key }, new List<long>() { 61 }, JW_ShortGuides.Title1, "new"));
            Assert.Equal("new", _Work.Load(_Key, 61).Texts[JW_ShortGuides.Title1]);
            Assert.Equal("old", _Work.Load(_Key, 62).Texts[JW_ShortGuides.Title1]);
            MShortGuides _Row = BShortGuides.GetByIndex(_Conn, 61);
            Assert.Equal(("new", ETagType.Update), (BShortGuides.ConvertToAPIModel(_Row)[0].title, _Row.Tag));

            Assert.True(BShortGuides.Restore(new TaskCommand(), _Key, new List<long>() { 61 }));
            Assert.Equal("old", _Work.Load(_Key, 61).Texts[JW_ShortGuides.Title1]);
        }

        [Fact]
        public void GuidesGrid_LoadsTheLastPageWithParentNames()
        {
            DBKey _Key = this.NewAccount(36031);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            for (long _UUID = 71; _UUID <= 73; _UUID++)
            {
                TestRows.Insert(DalFactory.EditorDB.Guides, _Conn, new MGuides() { UUID = _UUID, GroupUUID = 2, PlanUUID = 1, Title1 = "guide" + _UUID });
            }
            DataGridPager _Pager = Pager(BGuides.GridSelectIndexCommand, BGuides.GridLoadData, DataGridConfig.Guides.IndexColumn, DataGridConfig.Guides.DefaultSort);

            Assert.Equal(3, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.Guides), null));
            List<MGuides> _Page = _Pager.LoadPage(2).Cast<MGuides>().ToList();
            Assert.Equal(new[] { "guide72", "guide73" }, _Page.Select(aRow => aRow.Title1));
            Assert.Equal(new[] { "p1", "g1" }, new[] { _Page[0].PName, _Page[0].GName });
        }

        [Fact]
        public void GuidesEditPanel_WritesTheChosenColumnAndPause()
        {
            DBKey _Key = this.NewAccount(36032);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            TestRows.Insert(DalFactory.EditorDB.Guides, _Conn,
                new MGuides() { UUID = 81, ID = 36181, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, Title1 = "old", Url11 = "http://a.com/1" },
                new MGuides() { UUID = 82, ID = 36182, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, Title1 = "old" });
            GuidesEditWork _Work = new GuidesEditWork();

            Assert.True(_Work.EditText(new TaskCommand() { Key = _Key }, new List<long>() { 81 }, JW_Guides.Title1, "new"));
            Assert.True(_Work.EditPause(new TaskCommand() { Key = _Key }, new List<long>() { 81 }, EPause.pause));
            ChildEditValues _Row = _Work.Load(_Key, 81);
            Assert.Equal(new object[] { "new", "http://a.com/1", EPause.pause }, new object[] { _Row.Texts[JW_Guides.Title1], _Row.Texts[JW_Guides.Url11], _Row.Pause });
            Assert.Equal("old", _Work.Load(_Key, 82).Texts[JW_Guides.Title1]);
        }

        [Fact]
        public void ListsGrid_IndexesFiltersAndLoadsRows()
        {
            DBKey _Key = this.NewAccount(36041);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            TestRows.Insert(DalFactory.EditorDB.Lists, _Conn,
                new MLists() { UUID = 91, GroupUUID = 2, PlanUUID = 1, Title1 = "l91", Tag = ETagType.Add },
                new MLists() { UUID = 92, GroupUUID = 2, PlanUUID = 1, Title1 = "l92", Tag = ETagType.Default });
            DataGridPager _Pager = Pager(BLists.GridSelectIndexCommand, BLists.GridLoadData, DataGridConfig.Lists.IndexColumn, DataGridConfig.Lists.DefaultSort);

            FilterManager.SetHeaderSearch(EDataType.Lists, new MHeaderSearch()
            {
                SearchItems = new List<MHeaderSearchItem>() { new MHeaderSearchItem() { TableName = JW_Lists.TableName, SearchName = JW_Lists.Tag, SearchSign = Editor.Domain.SQL.Enum.ESqlSearchSign.Equal, ValueList = new List<object>() { ETagType.Add } } }
            }, JW_Lists.Tag, "");
            Assert.Equal(1, _Pager.LoadIndex(_Key, FilterManager.GetFilterSql(EDataType.Lists), null));
            Assert.Equal(new[] { "l91" }, _Pager.LoadPage(0).Cast<MLists>().Select(aRow => aRow.Title1));
        }

        [Fact]
        public void ListsEditPanel_WritesTheChosenColumnToChosenRows()
        {
            DBKey _Key = this.NewAccount(36042);
            System.Data.Common.DbConnection _Conn = Parents(_Key);
            TestRows.Insert(DalFactory.EditorDB.Lists, _Conn,
                new MLists() { UUID = 95, ID = 36195, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, Description1 = "old" },
                new MLists() { UUID = 96, ID = 36196, GroupUUID = 2, PlanUUID = 1, Tag = ETagType.Default, Description1 = "old" });
            ListsEditWork _Work = new ListsEditWork();

            Assert.False(_Work.HasPause);
            Assert.True(_Work.EditText(new TaskCommand() { Key = _Key }, new List<long>() { 96 }, JW_Lists.Description1, "new"));
            Assert.Equal(new[] { "old", "new" }, new[] { _Work.Load(_Key, 95).Texts[JW_Lists.Description1], _Work.Load(_Key, 96).Texts[JW_Lists.Description1] });
        }
    }
}
