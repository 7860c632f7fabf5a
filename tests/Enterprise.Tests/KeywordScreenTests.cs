using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Editor.Application.Center;
using Editor.Application.CustomControls.CustomDataGrid;
using Editor.Application.Manager;
using Editor.Application.Operate.EditPanel;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The keyword screen (part 001) through the non-UI code it calls: its grid's pager over BKeyword's grid command
    /// and GridLoadData, the screen's text search, and its edit panel's work class on the chosen rows.
    /// </summary>
    [Collection("EditorDb")]
    public class KeywordScreenTests : TempDatabaseTests
    {
        private static readonly string[] Words = { "red rose", "white rose", "tulip", "rose garden", "lily" };

        /// <summary>
        /// One plan (38001 "p1"), groups 38011 "g1" and 38012 "g2", keywords 38201–38205 (the first three in g1)
        /// </summary>
        public KeywordScreenTests()
            : base("screensc", Guid.NewGuid().ToString("N"))
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 38001, ID = 38101, Name = "p1" } });
            BGroup.Insert(this._Conn, new List<MGroup>()
            {
                new MGroup() { UUID = 38011, ID = 38111, PlanUUID = 38001, PlanID = 38101, Name = "g1", Repeat = "g1" },
                new MGroup() { UUID = 38012, ID = 38112, PlanUUID = 38001, PlanID = 38101, Name = "g2", Repeat = "g2" },
            });
            BKeyword.Insert(this._Conn, Enumerable.Range(1, 5).Select(i => new MKeyword() { UUID = 38200 + i, ID = 38300 + i, PlanUUID = 38001, GroupUUID = i <= 3 ? 38011 : 38012, Word = Words[i - 1], Price = i, Pause = EPause.enable, Tag = ETagType.Default }).ToList());
        }

        public override void Dispose()
        {
            FilterManager.CloseAll(EDataType.Keyword);
            base.Dispose();
        }

        [Fact]
        public void KeywordGrid_LoadsPagesAndFiltersByTheTextSearch()
        {
            GridReportFilter _Report = new GridReportFilter() { IsShowReport = false };
            DataGridPager _Pager = new DataGridPager()
            {
                GridSelectIndexCommand = (aKey, aWheres, aSorts, aColumn) => BKeyword.GridSelectIndexCommand(aKey, _Report, aWheres, aSorts, aColumn),
                GridLoadData = (aKey, aIndexes, aColumns) => BKeyword.GridLoadData(aKey, aIndexes, _Report, aColumns),
                ShowColumns = DataGridConfig.Keyword.GridShowColumns.ToArray(),
                IndexColumn = DataGridConfig.Keyword.IndexColumn,
                DefaultSorts = DataGridConfig.Keyword.DefaultSort,
                PageSize = 2,
            };
            Assert.Equal(5, _Pager.LoadIndex(this._Key, FilterManager.GetFilterSql(EDataType.Keyword), null));
            // The last page; the rows carry their group's and plan's names (their own columns are read through
            // BKeyword.ReaderToModel, whose column names are hidden strings, and stay empty).
            List<MKeyword> _Last = _Pager.LoadPage(4).Cast<MKeyword>().ToList();
            Assert.Equal(3, _Pager.PageStart);
            Assert.Equal(new[] { "g2", "g2" }, _Last.Select(aRow => aRow.GName));
            Assert.Equal(new[] { "p1", "p1" }, _Last.Select(aRow => aRow.PName));

            FilterManager.SetTextSearch(EDataType.Keyword, new List<string>() { "rose", "lily" }, false);
            Assert.Equal(4, _Pager.LoadIndex(this._Key, FilterManager.GetFilterSql(EDataType.Keyword), null));
            Assert.Equal(new long[] { 38201, 38202, 38204, 38205 }, _Pager.GetIndexAll());
            FilterManager.SetTextSearch(EDataType.Keyword, new List<string>() { "tulip" }, true);
            Assert.Equal(1, _Pager.LoadIndex(this._Key, FilterManager.GetFilterSql(EDataType.Keyword), null));
            Assert.Equal(new[] { "g1" }, _Pager.LoadPage(0).Cast<MKeyword>().Select(aRow => aRow.GName));
        }

        [Fact]
        public void KeywordEditPanel_WritesWordAndBidToTheChosenRowsOnly()
        {
            KeywordEditWork _Work = new KeywordEditWork();
            TaskCommand _Comm = new TaskCommand() { Key = this._Key };
            Assert.True(_Work.EditName(_Comm, new List<long>() { 38201, 38204 }, "peony"));
            Assert.True(_Work.EditNumber(_Comm, new List<long>() { 38201 }, "3.5"));
            DbCommand _Read = this._Conn.CreateCommand();
            _Read.CommandText = "SELECT UUID, Word, Price, Tag FROM JW_Keyword ORDER BY UUID";
            List<string> _Rows = new List<string>();
            using (DbDataReader _Reader = _Read.ExecuteReader())
            {
                while (_Reader.Read())
                {
                    _Rows.Add(string.Join("|", _Reader.GetInt64(0), _Reader.GetString(1), _Reader.GetDouble(2), (ETagType)_Reader.GetInt32(3)));
                }
            }
            Assert.Equal(new[]
            {
                "38201|peony|3.5|" + ETagType.Update, "38202|white rose|2|" + ETagType.Default, "38203|tulip|3|" + ETagType.Default,
                "38204|peony|4|" + ETagType.Update, "38205|lily|5|" + ETagType.Default,
            }, _Rows);
        }
    }
}
