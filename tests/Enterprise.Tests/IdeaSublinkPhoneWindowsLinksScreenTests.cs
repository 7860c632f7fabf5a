using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Editor.Application.Center;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Manager;
using Editor.Application.Operate.ActionPanel;
using Editor.Application.Operate.EditPanel;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Filter;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The creative, sublink, phone, windows and links screens (part 001) through the non-UI code they call: each grid's
    /// pager over its B-class grid command, and each panel's work class on the chosen rows of an account database.
    /// </summary>
    [Collection("EditorDb")]
    public class IdeaSublinkPhoneWindowsLinksScreenTests : TempDatabaseTests
    {
        private readonly GridReportFilter _Report = new GridReportFilter() { IsShowReport = false };

        /// <summary>
        /// One plan (35001) with two groups: 35011 "g1" and 35012 "g2".
        /// </summary>
        public IdeaSublinkPhoneWindowsLinksScreenTests()
            : base("screensa", Guid.NewGuid().ToString("N"))
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 35001, ID = 35101, Name = "p1" } });
            BGroup.Insert(this._Conn, new List<MGroup>()
            {
                new MGroup() { UUID = 35011, ID = 35111, PlanUUID = 35001, PlanID = 35101, Name = "g1", Repeat = "g1" },
                new MGroup() { UUID = 35012, ID = 35112, PlanUUID = 35001, PlanID = 35101, Name = "g2", Repeat = "g2" },
            });
        }

        public override void Dispose()
        {
            foreach (EDataType _Type in new[] { EDataType.Idea, EDataType.Sublink, EDataType.Phone, EDataType.Windows, EDataType.Links })
            {
                FilterManager.CloseAll(_Type);
            }
            base.Dispose();
        }

        private static long GroupOf(int i)
        {
            return i <= 3 ? 35011 : 35012;
        }

        /// <summary>
        /// The pager a screen's DataGridHelper runs, pages of two rows
        /// </summary>
        private DataGridPager Pager(Func<DBKey, GridReportFilter, List<SqlWhere>, List<SqlSort>, SqlColumn, DbCommand> aIndex, Func<DBKey, List<long>, GridReportFilter, SqlColumn[], List<object>> aLoad, List<SqlColumn> aShow, SqlColumn aIndexColumn, List<SqlSort> aSorts)
        {
            return new DataGridPager()
            {
                GridSelectIndexCommand = (aKey, aWheres, aSort, aColumn) => aIndex(aKey, this._Report, aWheres, aSort, aColumn),
                GridLoadData = (aKey, aIndexes, aColumns) => aLoad(aKey, aIndexes, this._Report, aColumns),
                ShowColumns = aShow.ToArray(),
                IndexColumn = aIndexColumn,
                DefaultSorts = aSorts,
                PageSize = 2,
            };
        }

        /// <summary>
        /// Loads all five rows, pages them, then filters the paused ones (rows 2 and 4) as the header filter does
        /// </summary>
        private List<T> LoadFilterPage<T>(DataGridPager aPager, EDataType aType, string aTable, string aPauseColumn)
        {
            Assert.Equal(5, aPager.LoadIndex(this._Key, FilterManager.GetFilterSql(aType), null));
            Assert.Equal(2, aPager.LoadPage(2).Count);
            FilterManager.SetHeaderSearch(aType, new MHeaderSearch()
            {
                SearchItems = new List<MHeaderSearchItem>() { new MHeaderSearchItem() { TableName = aTable, SearchName = aPauseColumn, SearchType = aType, SearchSign = ESqlSearchSign.Equal, ValueList = new List<object>() { EPause.pause } } }
            }, aPauseColumn, "");
            Assert.Equal(2, aPager.LoadIndex(this._Key, FilterManager.GetFilterSql(aType), null));
            return aPager.LoadPage(0).Cast<T>().ToList();
        }

        private static EPause PauseOf(int i)
        {
            return i % 2 == 0 ? EPause.pause : EPause.enable;
        }

        private void InsertPhones()
        {
            BPhone.Insert(this._Conn, Enumerable.Range(1, 5).Select(i => new MPhone() { UUID = 35200 + i, ID = 35300 + i, PlanUUID = 35001, GroupUUID = GroupOf(i), Num = "0101234567" + i, Pause = PauseOf(i), Tag = ETagType.Default }).ToList());
        }

        [Fact]
        public void PhoneGrid_LoadsPagesAndFiltersByPause()
        {
            this.InsertPhones();
            DataGridPager _Pager = this.Pager(BPhone.GridSelectIndexCommand, BPhone.GridLoadData, DataGridConfig.Phone.GridShowColumns, DataGridConfig.Phone.IndexColumn, DataGridConfig.Phone.DefaultSort);
            List<MPhone> _Paused = this.LoadFilterPage<MPhone>(_Pager, EDataType.Phone, JW_Phone.TableName, JW_Phone.Pause);
            Assert.Equal(new long[] { 35202, 35204 }, _Paused.Select(aRow => aRow.UUID));
            Assert.Equal(new[] { "g1", "g2" }, _Paused.Select(aRow => aRow.GName));
        }

        [Fact]
        public void IdeaGrid_LoadsPagesAndFiltersByPause()
        {
            BIdea.Insert(this._Conn, Enumerable.Range(1, 5).Select(i => new MIdea() { UUID = 35400 + i, ID = 35500 + i, PlanUUID = 35001, GroupUUID = GroupOf(i), Title = "title" + i, Pause = PauseOf(i), Tag = ETagType.Default }).ToList());
            DataGridPager _Pager = this.Pager(BIdea.GridSelectIndexCommand, BIdea.GridLoadData, DataGridConfig.Idea.GridShowColumns, DataGridConfig.Idea.IndexColumn, DataGridConfig.Idea.DefaultSort);
            Assert.Equal(new[] { "title2", "title4" }, this.LoadFilterPage<MIdea>(_Pager, EDataType.Idea, JW_Idea.TableName, JW_Idea.Pause).Select(aRow => aRow.Title));
        }

        [Fact]
        public void SublinkGrid_LoadsPagesAndFiltersByPause()
        {
            BSublink.Insert(this._Conn, Enumerable.Range(1, 5).Select(i => new MSublink() { UUID = 35600 + i, ID = 35700 + i, PlanUUID = 35001, GroupUUID = GroupOf(i), Desc = "desc" + i, Pause = PauseOf(i), Tag = ETagType.Default }).ToList());
            DataGridPager _Pager = this.Pager(BSublink.GridSelectIndexCommand, BSublink.GridLoadData, DataGridConfig.Sublink.GridShowColumns, DataGridConfig.Sublink.IndexColumn, DataGridConfig.Sublink.DefaultSort);
            Assert.Equal(new[] { "desc2", "desc4" }, this.LoadFilterPage<MSublink>(_Pager, EDataType.Sublink, JW_Sublink.TableName, JW_Sublink.Pause).Select(aRow => aRow.Desc));
        }

        [Fact]
        public void WindowsGrid_LoadsPagesAndFiltersByPause()
        {
            BWindows.Insert(this._Conn, Enumerable.Range(1, 5).Select(i => new MWindows() { UUID = 35800 + i, ID = 35900 + i, PlanUUID = 35001, GroupUUID = GroupOf(i), Title1 = "w" + i, Pause = PauseOf(i), Tag = ETagType.Default }).ToList());
            DataGridPager _Pager = this.Pager(BWindows.GridSelectIndexCommand, BWindows.GridLoadData, DataGridConfig.Windows.GridShowColumns, DataGridConfig.Windows.IndexColumn, DataGridConfig.Windows.DefaultSort);
            Assert.Equal(new[] { "w2", "w4" }, this.LoadFilterPage<MWindows>(_Pager, EDataType.Windows, JW_Windows.TableName, JW_Windows.Pause).Select(aRow => aRow.Title1));
        }

        [Fact]
        public void LinksGrid_IndexesAndFiltersByPause()
        {
            TestRows.Insert(DalFactory.EditorDB.Links, this._Conn, Enumerable.Range(1, 5).Select(i => (object)new MLinks() { UUID = 35060 + i, ID = 35160 + i, PlanUUID = 35001, GroupUUID = GroupOf(i), Dece1 = "l" + i, Pause = PauseOf(i), Tag = ETagType.Default }).ToArray());
            DataGridPager _Pager = this.Pager(BLinks.GridSelectIndexCommand, BLinks.GridLoadData, DataGridConfig.Links.GridShowColumns, DataGridConfig.Links.IndexColumn, DataGridConfig.Links.DefaultSort);
            Assert.Equal(5, _Pager.LoadIndex(this._Key, FilterManager.GetFilterSql(EDataType.Links), null));
            FilterManager.SetHeaderSearch(EDataType.Links, new MHeaderSearch()
            {
                SearchItems = new List<MHeaderSearchItem>() { new MHeaderSearchItem() { TableName = JW_Links.TableName, SearchName = JW_Links.Pause, SearchType = EDataType.Links, SearchSign = ESqlSearchSign.Equal, ValueList = new List<object>() { EPause.pause } } }
            }, JW_Links.Pause, "");
            Assert.Equal(2, _Pager.LoadIndex(this._Key, FilterManager.GetFilterSql(EDataType.Links), null));
            // The rows themselves are read through hidden column names (BLinks.GetListUnion): only the index is checked
            Assert.Equal(new long[] { 35062, 35064 }, _Pager.GetIndexAll());
        }

        [Fact]
        public void PhoneEditPanel_WritesNumberAndPauseToChosenRowsOnly()
        {
            this.InsertPhones();
            PhoneEditWork _Work = new PhoneEditWork();
            TaskCommand _Comm = new TaskCommand() { Key = this._Key };
            Assert.True(_Work.EditName(_Comm, new List<long>() { 35201, 35203 }, "01087654321"));
            Assert.True(_Work.EditPause(_Comm, new List<long>() { 35201 }, EPause.pause));
            Assert.Equal("01087654321", _Work.Load(this._Key, 35203).Name);
            Assert.Equal(EPause.pause, _Work.Load(this._Key, 35201).Pause);
            Assert.Equal(EPause.enable, _Work.Load(this._Key, 35203).Pause);
            Assert.Equal("01012345675", _Work.Load(this._Key, 35205).Name);
            Assert.Equal(ETagType.Update, BPhone.GetList(this._Key, new List<long>() { 35203 }).Single().Tag);
        }

        /// <summary>
        /// A template with a system item clickid and the group name as typed, transcoding off
        /// </summary>
        private static MConditionTemplate TrackTemplate(EURLEditOpt aOpt, string aTargetURL, string aColumn)
        {
            MConditionTemplate _Template = new MConditionTemplate();
            _Template.URLModel.URLOpt = aOpt;
            _Template.URLModel.Coloums = new List<string>() { aColumn };
            _Template.TargetURL.Append(aTargetURL);
            _Template.Conditionitems.Add(new MConditionItem() { ParameterName = "clickid", ParameterValue = "clickid", ParameterType = new MConditionType() { SpellType = ETrackSpellType.System } });
            _Template.Conditionitems.Add(new MConditionItem() { ParameterName = "g", ParameterType = new MConditionType() { SpellType = ETrackSpellType.OriginalValue, ColumnName = "@GroupName" } });
            return _Template;
        }

        [Fact]
        public void IdeaActionPanel_TrackUrlGivesEachChosenRowTheLinkBuiltFromItsGroupInBothModes()
        {
            BGroup.Insert(this._Conn, new List<MGroup>()
            {
                new MGroup() { UUID = 35013, ID = 35113, PlanUUID = 35001, PlanID = 35101, Name = "boots all", Repeat = "boots all" },
                new MGroup() { UUID = 35014, ID = 35114, PlanUUID = 35001, PlanID = 35101, Name = "shoes mesh", Repeat = "shoes mesh" },
            });
            BIdea.Insert(this._Conn, Enumerable.Range(1, 5).Select(i => new MIdea() { UUID = 35400 + i, ID = 35500 + i, PlanUUID = 35001, GroupUUID = i % 2 == 1 ? 35013 : 35014, VisitUrl = "http://shop-b.com/boots?ref=a", MobileVisitUrl = "http://m.shop-b.com/boots", Tag = ETagType.Default }).ToList());
            TaskCommand _Comm = new TaskCommand() { Key = this._Key };
            Func<int, string> _Visit = i => BIdea.GetByIndex(this._Conn, 35400 + i).VisitUrl;

            Assert.True(new IdeaActionWork().RunTrackURL(_Comm, new List<long>() { 35401, 35402 }, TrackTemplate(EURLEditOpt.URL, "http://shop-b.com/landing", JW_Idea.VisitUrl)));
            Assert.Equal(new[] { "http://shop-b.com/landing?clickid=clickid&g=boots all", "http://shop-b.com/landing?clickid=clickid&g=shoes mesh" }, new[] { _Visit(1), _Visit(2) });
            Assert.True(new IdeaActionWork().RunTrackURL(_Comm, new List<long>() { 35403, 35404 }, TrackTemplate(EURLEditOpt.Append, "", JW_Idea.VisitUrl)));
            Assert.Equal(new[] { "http://shop-b.com/boots?ref=a&clickid=clickid&g=boots all", "http://shop-b.com/boots?ref=a&clickid=clickid&g=shoes mesh" }, new[] { _Visit(3), _Visit(4) });
            MIdea _Row = BIdea.GetByIndex(this._Conn, 35401);
            Assert.Equal(("http://m.shop-b.com/boots", ETagType.Update), (_Row.MobileVisitUrl, _Row.Tag));
            Assert.Equal("http://shop-b.com/boots?ref=a", _Visit(5));
        }

        [Fact]
        public void SublinkActionPanel_TrackUrlGivesEachChosenRowTheLinkBuiltFromItsGroup()
        {
            BSublink.Insert(this._Conn, Enumerable.Range(1, 3).Select(i => new MSublink() { UUID = 35600 + i, ID = 35700 + i, PlanUUID = 35001, GroupUUID = i == 2 ? 35012 : 35011, DescUrl = "http://a.com/s", Tag = ETagType.Default }).ToList());

            Assert.True(new SublinkActionWork().RunTrackURL(new TaskCommand() { Key = this._Key }, new List<long>() { 35601, 35602 }, TrackTemplate(EURLEditOpt.URL, "http://a.com/landing", JW_Sublink.DescUrl)));
            Assert.Equal(new[] { "http://a.com/landing?clickid=clickid&g=g1", "http://a.com/landing?clickid=clickid&g=g2", "http://a.com/s" },
                Enumerable.Range(1, 3).Select(i => BSublink.GetByIndex(this._Conn, 35600 + i).DescUrl));
            Assert.Equal(ETagType.Update, BSublink.GetByIndex(this._Conn, 35601).Tag);
        }

        [Fact]
        public void IdeaSublinkWindowsLinksEditPanels_WriteTheirTextToChosenRows()
        {
            BIdea.Insert(this._Conn, new List<MIdea>() { new MIdea() { UUID = 35401, ID = 35501, PlanUUID = 35001, GroupUUID = 35011, Title = "old title", Tag = ETagType.Default } });
            BSublink.Insert(this._Conn, new List<MSublink>() { new MSublink() { UUID = 35601, ID = 35701, PlanUUID = 35001, GroupUUID = 35011, Desc = "old", Tag = ETagType.Default } });
            BWindows.Insert(this._Conn, new List<MWindows>() { new MWindows() { UUID = 35801, ID = 35901, PlanUUID = 35001, GroupUUID = 35011, Title1 = "old", Tag = ETagType.Default } });
            TestRows.Insert(DalFactory.EditorDB.Links, this._Conn, new MLinks() { UUID = 35051, ID = 35151, PlanUUID = 35001, GroupUUID = 35011, Dece1 = "old", Tag = ETagType.Default });
            TaskCommand _Comm = new TaskCommand() { Key = this._Key };

            Assert.True(new IdeaEditWork().EditName(_Comm, new List<long>() { 35401 }, "new title"));
            Assert.Equal("new title", new IdeaEditWork().Load(this._Key, 35401).Name);
            Assert.True(new SublinkEditWork().EditName(_Comm, new List<long>() { 35601 }, "新子链"));
            Assert.Equal("新子链", new SublinkEditWork().Load(this._Key, 35601).Name);
            Assert.True(new WindowsEditWork().EditName(_Comm, new List<long>() { 35801 }, "新标题"));
            Assert.Equal("新标题", new WindowsEditWork().Load(this._Key, 35801).Name);
            Assert.True(new LinksEditWork().EditName(_Comm, new List<long>() { 35051 }, "新描述"));
            // The links panel cannot show the row: BLinks.GetList by UUID names its column by a hidden string.
            DbCommand _Read = this._Conn.CreateCommand();
            _Read.CommandText = "SELECT Dece1 FROM JW_Links WHERE UUID = 35051";
            Assert.Equal("新描述", _Read.ExecuteScalar());
        }

        [Fact]
        public void PhoneActionPanel_PastesCopiedRowsIntoTheChosenRowsGroup()
        {
            this.InsertPhones();
            PhoneActionWork _Work = new PhoneActionWork();
            TaskCommand _Comm = new TaskCommand() { Key = this._Key };
            Assert.False(_Work.Paste(_Comm, new List<long>() { 35205 }));
            _Work.Copy(new List<long>() { 35201 }, CopyCutPasteType.Copy);
            Assert.True(_Work.Paste(_Comm, new List<long>() { 35205 }));
            List<MPhone> _InG2 = BPhone.GetList(this._Key, new List<SqlWhere>() { new SqlWhere() { TableName = JW_Phone.TableName, ColumnName = JW_Phone.GroupUUID, SearchSign = ESqlSearchSign.Equal, Value = 35012L } }, null, null);
            Assert.Equal(3, _InG2.Count);
            Assert.Contains(_InG2, aRow => aRow.Num == "01012345671" && aRow.Tag == ETagType.Add);
        }
    }
}
