using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The PC and mobile short-sublink edits of BPCShortSublinks/BMobileShortSublinks as their screens call them,
    /// over an account database in a temp folder (online ids 24001–24199).
    /// </summary>
    [Collection("EditorDb")]
    public class ShortSublinkEditTests : TempDatabaseTests
    {
        public ShortSublinkEditTests()
            : base("shortsublinkedit", Guid.NewGuid().ToString("N"))
        {
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 1, ID = 24001, PlanUUID = 5, PlanID = 24002, Name = "g" } });
        }

        /// <summary>
        /// One row of a short-sublink table read with the test's own SQL: Tag, Pause, Text1, GroupUUID, PlanID (null when gone)
        /// </summary>
        private object[] Row(string aTable, long aUUID)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT Tag, Pause, Text1, GroupUUID, PlanID FROM " + aTable + " WHERE UUID = " + aUUID;
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    if (!_Reader.Read()) { return null; }
                    object[] _Values = new object[5];
                    _Reader.GetValues(_Values);
                    return _Values;
                }
            }
        }

        private void InsertPC(long aUUID, ETagType aTag)
        {
            MPCShortSublinks _Row = new MPCShortSublinks() { UUID = aUUID, ID = aTag == ETagType.Add ? 0 : 24010 + aUUID, GroupUUID = 2, Tag = aTag, TagBak = ETagType.Default, Text1 = "old", Text1Bak = "old" };
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, this._Conn, _Row);
        }

        [Fact]
        public void PCEdits_SetTextAndPauseAndTagDownloadedRowsModified()
        {
            InsertPC(11, ETagType.Default);
            InsertPC(12, ETagType.Add);

            Assert.True(BPCShortSublinks.EditDefault(new TaskCommand(), this._Key, new List<long>() { 11, 12 }, "new", JW_PCShortSublinks.Text1));
            Assert.True(BPCShortSublinks.EditPause(new TaskCommand(), this._Key, new List<long>() { 11, 12 }, EPause.pause));

            Assert.Equal(new object[] { (long)ETagType.Update, (long)EPause.pause, "new" }, Row(JW_PCShortSublinks.TableName, 11)[..3]);
            Assert.Equal(new object[] { (long)ETagType.Add, (long)EPause.pause, "new" }, Row(JW_PCShortSublinks.TableName, 12)[..3]);
        }

        [Fact]
        public void PCDeleteAndRestore_RemoveNewRowsAndBringBackDownloadedOnes()
        {
            InsertPC(21, ETagType.Default);
            InsertPC(22, ETagType.Add);
            BPCShortSublinks.EditDefault(new TaskCommand(), this._Key, new List<long>() { 21 }, "changed", JW_PCShortSublinks.Text1);

            Assert.True(BPCShortSublinks.Delete(new TaskCommand(), this._Key, new List<long>() { 21, 22 }));
            Assert.Equal((long)ETagType.Delete, Convert.ToInt64(Row(JW_PCShortSublinks.TableName, 21)[0]));
            Assert.Null(Row(JW_PCShortSublinks.TableName, 22));

            Assert.True(BPCShortSublinks.Restore(new TaskCommand(), this._Key, new List<long>() { 21 }));
            object[] _Row = Row(JW_PCShortSublinks.TableName, 21);
            Assert.Equal((long)ETagType.Default, Convert.ToInt64(_Row[0]));
            Assert.Equal("old", _Row[2]);
        }

        private void InsertMobile(long aUUID, ETagType aTag)
        {
            MMobileShortSublinks _Row = new MMobileShortSublinks() { UUID = aUUID, ID = aTag == ETagType.Add ? 0 : 24050 + aUUID, GroupUUID = 2, Tag = aTag, TagBak = ETagType.Default, Text1 = "old", Text1Bak = "old" };
            TestRows.Insert(DalFactory.EditorDB.MobileShortSublinks, this._Conn, _Row);
        }

        [Fact]
        public void MobileWordEdits_InsertIntoAndClearTheChosenColumnsAndTagDownloadedRowsModified()
        {
            InsertMobile(43, ETagType.Default);
            InsertMobile(44, ETagType.Add);

            Assert.True(BMobileShortSublinks.WordInsert(new TaskCommand(), this._Key, new List<long>() { 43, 44 }, new WordInsertEditModel() { Coloums = new List<string>() { JW_MobileShortSublinks.Text1 }, InsertString = "x", Post = EWordInsertPost.End }).Result);
            Assert.Equal(new object[] { (long)ETagType.Update, "oldx" }, new[] { Row(JW_MobileShortSublinks.TableName, 43)[0], Row(JW_MobileShortSublinks.TableName, 43)[2] });
            Assert.Equal(new object[] { (long)ETagType.Add, "oldx" }, new[] { Row(JW_MobileShortSublinks.TableName, 44)[0], Row(JW_MobileShortSublinks.TableName, 44)[2] });

            Assert.True(BMobileShortSublinks.WordDelete(new TaskCommand(), this._Key, new List<long>() { 43 }, new WordDeleteEditModel() { Coloums = new List<string>() { JW_MobileShortSublinks.Text1 } }).Result);
            Assert.Equal("", Row(JW_MobileShortSublinks.TableName, 43)[2]);
        }

        [Fact]
        public void MobileDeleteAndRestore_RemoveNewRowsAndBringBackDownloadedOnes()
        {
            InsertMobile(41, ETagType.Default);
            InsertMobile(42, ETagType.Add);
            BMobileShortSublinks.Update(this._Conn, 41L, "changed", JW_MobileShortSublinks.Text1);

            Assert.True(BMobileShortSublinks.Delete(new TaskCommand(), this._Key, new List<long>() { 41, 42 }));
            Assert.Equal((long)ETagType.Delete, Convert.ToInt64(Row(JW_MobileShortSublinks.TableName, 41)[0]));
            Assert.Null(Row(JW_MobileShortSublinks.TableName, 42));

            Assert.True(BMobileShortSublinks.Restore(new TaskCommand(), this._Key, new List<long>() { 41 }));
            object[] _Row = Row(JW_MobileShortSublinks.TableName, 41);
            Assert.Equal((long)ETagType.Default, Convert.ToInt64(_Row[0]));
            Assert.Equal("old", _Row[2]);
        }

        [Fact]
        public void PCToValid_ReportsTooFewLinksAndAForeignDomain()
        {
            MPCShortSublinks _Row = new MPCShortSublinks() { UUID = 31, Text1 = "abcd1", Url1 = "http://a.com/1", Text2 = "abcd2", Url2 = "http://a.com/2", Text3 = "abcd3", Url3 = "http://a.com/3" };
            Assert.Equal(15001, Assert.Single(BPCShortSublinks.ToValid(this._Key, _Row)).ErrorCode);

            _Row.Text4 = "abcd4";
            _Row.Url4 = "http://b.com/4";
            AllowDomainFactory.SetAllowDomain(this._Key, new List<string>() { "a.com" }, null);
            try
            {
                Assert.Equal(11004, Assert.Single(BPCShortSublinks.ToValid(this._Key, _Row)).ErrorCode);
            }
            finally
            {
                AllowDomainFactory.SetAllowDomain(this._Key, null, null);
            }
        }

        [Fact]
        public void MobileToValid_ReportsTooFewLinks()
        {
            MMobileShortSublinks _Row = new MMobileShortSublinks() { UUID = 32, Text1 = "abcd", Url1 = "http://a.com" };
            Assert.Contains(BMobileShortSublinks.ToValid(this._Key, _Row), aResult => aResult.ErrorCode == 15001);
        }

        [Fact]
        public void MobilePaste_CopiesIntoTheGroupAsNewRows_AndACutRemovesOrDeletesTheSources()
        {
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 3, ID = 24101, PlanUUID = 6, PlanID = 24102, Name = "g3" } });
            TestRows.Insert(DalFactory.EditorDB.MobileShortSublinks, this._Conn,
                new MMobileShortSublinks() { UUID = 45, ID = 24110, GroupUUID = 2, Tag = ETagType.Default, Text1 = "down" },
                new MMobileShortSublinks() { UUID = 46, GroupUUID = 2, Tag = ETagType.Add, Text1 = "new" });

            Assert.True(BMobileShortSublinks.Paste(new TaskCommand(), this._Key, new List<long>() { 3 }, new CopyCutPasteModel() { EditType = CopyCutPasteType.Copy, Indexs = new List<long>() { 45 } }));
            Assert.Equal((long)ETagType.Default, Convert.ToInt64(Row(JW_MobileShortSublinks.TableName, 45)[0]));
            MMobileShortSublinks _Copy = Assert.Single(BMobileShortSublinks.GetList(this._Conn, new List<Editor.Domain.SQL.Model.SqlWhere>() { DalFactory.EditorDB.MobileShortSublinks.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_MobileShortSublinks.GroupUUID, 3L) }, null, null));
            Assert.Equal(("down", ETagType.Add, 6L, 24102L, 0L), (_Copy.Text1, _Copy.Tag, _Copy.PlanUUID, _Copy.PlanID, _Copy.ID));

            Assert.True(BMobileShortSublinks.Paste(new TaskCommand(), this._Key, new List<long>() { 3 }, new CopyCutPasteModel() { EditType = CopyCutPasteType.Cut, Indexs = new List<long>() { 45, 46 } }));
            Assert.Equal((long)ETagType.Delete, Convert.ToInt64(Row(JW_MobileShortSublinks.TableName, 45)[0]));
            Assert.Null(Row(JW_MobileShortSublinks.TableName, 46));
            Assert.Equal(3, BMobileShortSublinks.GetList(this._Conn, new List<Editor.Domain.SQL.Model.SqlWhere>() { DalFactory.EditorDB.MobileShortSublinks.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_MobileShortSublinks.GroupUUID, 3L) }, null, null).Count);
        }

        [Fact]
        public void MobileAdd_AtTheTopLevelReportsSuccessOnlyWithTheRowWritten()
        {
            MMobileShortSublinks _Top = new MMobileShortSublinks() { IsGenerateUUIDWhenNew = true, Text1 = "top" };
            MMobileShortSublinks _Data = new MMobileShortSublinks();
            _Data.NeeValidationList.Add(_Top);

            // here the mobile insert cannot run, so the add must fail; where it runs, the row must be there
            bool _Added = BMobileShortSublinks.Add(new TaskCommand(), this._Key, new List<long>() { 0 }, _Data);
            Assert.Equal(_Added, Row(JW_MobileShortSublinks.TableName, _Top.UUID) != null);
        }

        [Fact]
        public void MobileURLEdit_AppendsAPathAndBuildsTheWebLinksOnTheAccountDomains_WritingOnlyTheChosenColumns()
        {
            TestRows.Insert(DalFactory.EditorDB.MobileShortSublinks, this._Conn,
                new MMobileShortSublinks() { UUID = 49, ID = 24130, PlanID = 24002, GroupUUID = 1, Tag = ETagType.Default, Url1 = "/a", Url2 = "/m", Url3 = "x", Url4 = "y" });
            AllowDomainFactory.SetAllowDomain(this._Key, new List<string>() { "www.a.com" }, new List<string>() { "m.a.com" });
            try
            {
                URLEditModel _Data = new URLEditModel() { CoverType = 3, ShortSublink = "c", MSublink = "d", PlanID = 24002, Coloums = new List<string>() { JW_MobileShortSublinks.Url1, JW_MobileShortSublinks.Url2, JW_MobileShortSublinks.Url3 } };
                Assert.True(BMobileShortSublinks.URLEdit(new TaskCommand(), this._Key, new List<long>() { 49 }, _Data).Result);
            }
            finally
            {
                AllowDomainFactory.SetAllowDomain(this._Key, null, null);
            }
            MMobileShortSublinks _Row = BMobileShortSublinks.GetByIndex(this._Conn, 49);
            Assert.Equal(("/a/c", "/m/d", "www.a.com/a/c", "y", ETagType.Update), (_Row.Url1, _Row.Url2, _Row.Url3, _Row.Url4, _Row.Tag));
        }

        [Fact]
        public void PCWordEdits_InsertIntoAndClearTheChosenColumnsAndTagDownloadedRowsModified()
        {
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, this._Conn,
                new MPCShortSublinks() { UUID = 47, ID = 24120, GroupUUID = 2, Tag = ETagType.Default, Text1 = "old", Url1 = "http://a.com" },
                new MPCShortSublinks() { UUID = 48, GroupUUID = 2, Tag = ETagType.Add, Text1 = "old" });

            Assert.True(BPCShortSublinks.WordInsert(new TaskCommand(), this._Key, new List<long>() { 47, 48 }, new WordInsertEditModel() { Coloums = new List<string>() { JW_PCShortSublinks.Text1 }, InsertString = "x", Post = EWordInsertPost.End }).Result);
            Assert.Equal(new object[] { (long)ETagType.Update, "oldx" }, new[] { Row(JW_PCShortSublinks.TableName, 47)[0], Row(JW_PCShortSublinks.TableName, 47)[2] });
            Assert.Equal(new object[] { (long)ETagType.Add, "oldx" }, new[] { Row(JW_PCShortSublinks.TableName, 48)[0], Row(JW_PCShortSublinks.TableName, 48)[2] });

            Assert.True(BPCShortSublinks.WordDelete(new TaskCommand(), this._Key, new List<long>() { 47 }, new WordDeleteEditModel() { Coloums = new List<string>() { JW_PCShortSublinks.Url1 } }).Result);
            Assert.Equal("", BPCShortSublinks.GetList(this._Conn, new List<Editor.Domain.SQL.Model.SqlWhere>() { DalFactory.EditorDB.PCShortSublinks.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_PCShortSublinks.UUID, 47L) }, null, null)[0].Url1);
        }

        [Fact]
        public void PCWordInsert_ARowGoneFromTheSelectionFailsTheRunAndKeepsTheOthersUnchanged()
        {
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, this._Conn,
                new MPCShortSublinks() { UUID = 50, ID = 24140, GroupUUID = 2, Tag = ETagType.Default, Text1 = "old" },
                new MPCShortSublinks() { UUID = 52, ID = 24142, GroupUUID = 2, Tag = ETagType.Default, Text1 = "old" });

            Assert.False(BPCShortSublinks.WordInsert(new TaskCommand(), this._Key, new List<long>() { 50, 51, 52 }, new WordInsertEditModel() { Coloums = new List<string>() { JW_PCShortSublinks.Text1 }, InsertString = "x", Post = EWordInsertPost.End }).Result);
            Assert.Equal(new object[] { (long)ETagType.Default, "old" }, new[] { Row(JW_PCShortSublinks.TableName, 50)[0], Row(JW_PCShortSublinks.TableName, 50)[2] });
        }

        [Fact]
        public void PCReaderToModel_AReaderLackingAColumnFailsTheCopyInsteadOfReturningAPartModel()
        {
            InsertPC(53, ETagType.Default);
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT UUID, ID FROM JW_PCShortSublinks WHERE UUID = 53";
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    Assert.True(_Reader.Read());
                    Assert.ThrowsAny<Exception>(() => BPCShortSublinks.ReaderToModel(_Reader, new MPCShortSublinks()));
                }
            }
        }

        [Fact]
        public void PCWordReplace_ReplacesInTheChosenColumnsAndTagsDownloadedRowsModified()
        {
            TestRows.Insert(DalFactory.EditorDB.PCShortSublinks, this._Conn, new MPCShortSublinks() { UUID = 49, ID = 24130, GroupUUID = 2, Tag = ETagType.Default, Text1 = "Old text" });

            Assert.True(BPCShortSublinks.WordReplace(new TaskCommand(), this._Key, new List<long>() { 49 }, new WordReplaceEditModel() { Coloums = new List<string>() { JW_PCShortSublinks.Text1 }, FindString = "old", ReplaceString = "new", ROpt = EWordReplaceOpt.None }).Result);
            Assert.Equal(new object[] { (long)ETagType.Update, "new text" }, new[] { Row(JW_PCShortSublinks.TableName, 49)[0], Row(JW_PCShortSublinks.TableName, 49)[2] });
        }
    }
}
