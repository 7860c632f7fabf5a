using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using Editor.BLL.CheckRank;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Pro.Common;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The keyword edits of BKeyword as the keyword screens call them, over an account database in a temp folder.
    /// What an edit wrote is read back with the test's own SQL (BKeyword.ReaderToModel reads hidden column names).
    /// </summary>
    [Collection("EditorDb")]
    public class KeywordEditTests : TempDatabaseTests
    {
        private readonly ConcurrentBag<Tuple<EDataType, long>> _TreeStatus = new ConcurrentBag<Tuple<EDataType, long>>();

        public KeywordEditTests()
            : base("keywordedit", Guid.NewGuid().ToString("N"))
        {
            TreeEditStatusFactory.TreeEditStatusFun = (aKey, aType, aIndex) => { if (aKey == this._Key) this._TreeStatus.Add(Tuple.Create(aType, aIndex)); };
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 21001, Name = "p1", PriceRatio = 100 } });
            BGroup.Insert(this._Conn, new List<MGroup>()
            {
                new MGroup() { UUID = 10, ID = 21010, PlanUUID = 1, PlanID = 21001, Name = "g10", Price = 1 },
                new MGroup() { UUID = 11, ID = 21011, PlanUUID = 1, PlanID = 21001, Name = "g11", Price = 1 },
            });
            BKeyword.Insert(this._Conn, new List<MKeyword>()
            {
                Keyword(100, 21050, 10, "red roses", ETagType.Default, "http://www.example.com/roses"),
                Keyword(101, 21051, 10, "tulips", ETagType.Default),
                Keyword(102, 0, 10, "new word", ETagType.Add),
            });
        }

        private static MKeyword Keyword(long aUUID, long aID, long aGroup, string aWord, ETagType aTag, string aUrl = null)
        {
            MKeyword _Item = new MKeyword() { VisitUrl = aUrl, UUID = aUUID, ID = aID, PlanUUID = 1, PlanID = 21001, GroupUUID = aGroup, GroupID = 21000 + aGroup, Word = aWord, Price = 1, MatchType = EMatchType.exact, Tag = aTag, Pause = EPause.enable, LastUpdateTime = new DateTime(2020, 1, 1) };
            BKeyword.UpdateRepeat(_Item);
            return _Item;
        }

        public override void Dispose()
        {
            TreeEditStatusFactory.TreeEditStatusFun = null;
            base.Dispose();
        }

        private TaskCommand Task()
        {
            return new TaskCommand() { Key = this._Key };
        }

        /// <summary>
        /// One column of one keyword row, read with the test's own query
        /// </summary>
        private object Cell(long aUUID, string aColumn)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT " + aColumn + " FROM JW_Keyword WHERE UUID = @u";
                DbParameter _Param = _Comm.CreateParameter();
                _Param.ParameterName = "@u";
                _Param.Value = aUUID;
                _Comm.Parameters.Add(_Param);
                object _Value = _Comm.ExecuteScalar();
                return _Value is DBNull ? null : _Value;
            }
        }

        [Fact]
        public void EditPause_PausesAndEnablesTagsChangedRowsAndMarksTheGroup()
        {
            Assert.True(BKeyword.EditPause(this.Task(), this._Key, new List<long>() { 100, 102 }, EPause.pause));
            Assert.Equal((long)EPause.pause, Convert.ToInt64(this.Cell(100, "Pause")));
            Assert.Equal((long)ETagType.Update, Convert.ToInt64(this.Cell(100, "Tag")));
            // a keyword being added stays new; the untouched one keeps its values
            Assert.Equal((long)ETagType.Add, Convert.ToInt64(this.Cell(102, "Tag")));
            Assert.Equal((long)EPause.enable, Convert.ToInt64(this.Cell(101, "Pause")));
            Assert.Contains(Tuple.Create(EDataType.Keyword, 10L), this._TreeStatus);

            Assert.True(BKeyword.EditPause(this.Task(), this._Key, new List<long>() { 100 }, EPause.enable));
            Assert.Equal((long)EPause.enable, Convert.ToInt64(this.Cell(100, "Pause")));
        }

        [Fact]
        public void EditPriceMatchTypeUrls_WriteTheColumnAndTheErrorOfAFaultyValue()
        {
            Assert.True(BKeyword.EditPrice(this.Task(), this._Key, new List<long>() { 100, 101 }, 2.5));
            Assert.True(BKeyword.EditMatchType(this.Task(), this._Key, new List<long>() { 100 }, EMatchType.phrase));
            Assert.True(BKeyword.EditMobileVisitUrl(this.Task(), this._Key, new List<long>() { 101 }, "not a url"));

            Assert.Equal(2.5, Convert.ToDouble(this.Cell(101, "Price")));
            Assert.Equal((long)EMatchType.phrase, Convert.ToInt64(this.Cell(100, "MatchType")));
            Assert.Equal((long)ETagType.Update, Convert.ToInt64(this.Cell(100, "Tag")));
            Assert.Equal("not a url", this.Cell(101, "MobileVisitUrl"));
            // the faulty address is written and its error kept in the row's local status
            List<LocalStatusModel> _Status = JsonHelper.Deserialize<List<LocalStatusModel>>((string)this.Cell(101, "LocalStatus"));
            Assert.Equal(JW_Keyword.MobileVisitUrl, Assert.Single(_Status).ColumnName);
            Assert.Equal(1003, _Status[0].ErrorCode);
            // a valid price leaves no error
            Assert.True(string.IsNullOrEmpty((string)this.Cell(100, "LocalStatus")));
        }

        [Fact]
        public void WordInsertAndDelete_EditEachChosenRowAndRecountTheRepeat()
        {
            AdvEditResult _Insert = BKeyword.WordInsert(this.Task(), this._Key, new List<long>() { 100, 101 }, new WordInsertEditModel() { Coloums = new List<string>() { JW_Keyword.Word }, InsertString = "buy ", Post = EWordInsertPost.Start, NeedBackup = true });
            AdvEditResult _Delete = BKeyword.WordDelete(this.Task(), this._Key, new List<long>() { 100 }, new WordDeleteEditModel() { Coloums = new List<string>() { JW_Keyword.VisitUrl } });

            Assert.True(_Insert.Result && _Delete.Result);
            // each row keeps its own word
            Assert.Equal("buy red roses", this.Cell(100, "Word"));
            Assert.Equal("buy tulips", this.Cell(101, "Word"));
            Assert.Equal(MyTools.GetRepeatTag(new[] { "buy tulips" }), this.Cell(101, "Repeat"));
            Assert.Equal((long)ETagType.Update, Convert.ToInt64(this.Cell(101, "Tag")));
            Assert.Equal("", this.Cell(100, "VisitUrl"));
            Assert.Equal("new word", this.Cell(102, "Word"));
            Assert.Contains(Tuple.Create(EDataType.Keyword, 10L), this._TreeStatus);
        }

        [Fact]
        public void PasteCut_MovesTheKeywordIntoTheChosenGroup()
        {
            Assert.True(BKeyword.Paste(this.Task(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 100 }, EditType = CopyCutPasteType.Cut }));
            Assert.Equal(11L, Convert.ToInt64(this.Cell(100, "GroupUUID")));
            Assert.Equal(21011L, Convert.ToInt64(this.Cell(100, "GroupID")));
            // the keyword keeps its own platform id
            Assert.Equal(21050L, Convert.ToInt64(this.Cell(100, "ID")));
            Assert.Equal(10L, Convert.ToInt64(this.Cell(101, "GroupUUID")));
        }

        [Fact]
        public void CheckRank_WritesRankTextAndPricesIntoTheKeywordRowsByTheirId()
        {
            ConcurrentDictionary<long, QueryResult> _Results = new ConcurrentDictionary<long, QueryResult>();
            _Results[21050] = new QueryResult() { KeyWordid = 21050, ResultMobile = "左3", ResultPC = "右1", MoStatus = true, PCStatus = false, RankRegion = "北京", MQueryPrice = new MQueryPrice() { PCLeftPrice = 2.5, PCLeftThreePrice = 1.5, PCLowestPrice = 0.4 } };

            Assert.True(new BKeyword().CheckRank(this.Task(), EQueryType.QueryAll, new List<long>() { 21050 }, _Results, DateTime.Now));
            // the rank text stays text in the column the table declares a number
            Assert.Equal("左3", this.Cell(100, "CAST(RankMobile AS TEXT)"));
            // a failed PC query clears the PC rank
            Assert.Null(this.Cell(100, "RankPC"));
            Assert.Equal("北京", this.Cell(100, "RankRegion"));
            Assert.Equal(2.5, Convert.ToDouble(this.Cell(100, "PCLeftPrice")));
            Assert.Equal(0.4, Convert.ToDouble(this.Cell(100, "PCLowestPrice")));
            // the keyword's address is left as it was
            Assert.Equal("http://www.example.com/roses", this.Cell(100, "VisitUrl"));
            Assert.Null(this.Cell(101, "RankRegion"));
        }

        [Fact]
        public void Add_InsertsEachWordUnderEachChosenGroupAndMarksRepeats()
        {
            List<long> _GridAdded = new List<long>();
            GridIndexFactory.GridAddFun = (aKey, aItem) => { if (aKey == this._Key) _GridAdded.Add(aItem.ParentIndex); };
            try
            {
                Assert.True(BKeyword.Add(this.Task(), this._Key, new List<long>() { 10, 11 }, new List<string>() { "lilies", "Tulips" }, new MKeyword() { Price = 2, MatchType = EMatchType.exact, VisitUrl = "http://www.example.com/l" }));
            }
            finally
            {
                GridIndexFactory.GridAddFun = null;
            }
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT GroupUUID, GroupID, PlanUUID, ID, Tag, Price, VisitUrl FROM JW_Keyword WHERE Word = 'lilies' ORDER BY GroupUUID";
                List<string> _Rows = new List<string>();
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    while (_Reader.Read())
                    {
                        _Rows.Add(string.Join("|", Enumerable.Range(0, _Reader.FieldCount).Select(i => Convert.ToString(_Reader[i], System.Globalization.CultureInfo.InvariantCulture))));
                    }
                }
                // a new row each group, with the group's plan and ids, tagged new, with the given bid and address
                Assert.Equal(new[] { "10|21010|1|0|1|2|http://www.example.com/l", "11|21011|1|0|1|2|http://www.example.com/l" }, _Rows);
            }
            Assert.Equal(new[] { 10L, 10L, 11L, 11L }, _GridAdded.OrderBy(a => a));
            // the added word repeats an existing keyword of group 10 (case aside): both are marked
            Assert.Equal(1L, Convert.ToInt64(this.Cell(101, "RepeatStatus")));
            Assert.Equal(0L, Convert.ToInt64(this.Cell(100, "RepeatStatus") ?? 0L));
        }

        [Fact]
        public void ToValid_ReportsEachFaultyColumnOfARow()
        {
            MKeyword _Faulty = new MKeyword() { UUID = 5, Word = " ", Price = 1000, MatchType = EMatchType.exact, MobileVisitUrl = "http://www.example.com/" };
            List<ValidResult> _Results = BKeyword.ToValid(this._Key, _Faulty, null, true);
            Assert.Equal(new[] { JW_Keyword.Price, JW_Keyword.Word }, _Results.Select(aItem => aItem.ColumnName).OrderBy(aItem => aItem));
            Assert.All(_Results, aItem => Assert.Equal(5, aItem.UUID));
            Assert.Empty(BKeyword.ToValid(this._Key, new MKeyword() { Word = "roses", Price = 1, MatchType = EMatchType.exact }, null, true));
        }
    }
}
