using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Reflection;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The guide, short-guide and list edits of BGuides/BShortGuides/BLists as their screens call them, over an
    /// account database in a temp folder (online ids 26001–26199).
    /// </summary>
    [Collection("EditorDb")]
    public class GuidesListsEditTests : TempDatabaseTests
    {
        public GuidesListsEditTests()
            : base("guidesedit", Guid.NewGuid().ToString("N"))
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 26001, Name = "plan" } });
            BGroup.Insert(this._Conn, new List<MGroup>() { new MGroup() { UUID = 10, ID = 26002, PlanUUID = 1, PlanID = 26001, Name = "g10", Tag = ETagType.Default },
                new MGroup() { UUID = 11, ID = 26006, PlanUUID = 2, PlanID = 26007, Name = "g11", Tag = ETagType.Default } });
            MGuides _Guide = Guide("攻略一", "攻略二", "攻略三");
            _Guide.UUID = 100;
            _Guide.ID = 26003;
            _Guide.PlanUUID = 1;
            _Guide.GroupUUID = 10;
            BGuides.UpdateBak(_Guide);
            TestRows.Insert(DalFactory.EditorDB.Guides, this._Conn, _Guide);
        }

        private static MGuides Guide(string aTitle1, string aTitle2, string aTitle3)
        {
            return new MGuides() { Title1 = aTitle1, Text11 = "a1", Url11 = "http://a.example/1", Title2 = aTitle2, Text21 = "b1", Url21 = "http://a.example/2", Title3 = aTitle3, Text31 = "c1", Url31 = "http://a.example/3", Pause = EPause.enable };
        }

        /// <summary>
        /// A short guide (UUID 200) in group 10, written by the test's own SQL: the short guides' insert is hidden SQL text
        /// </summary>
        private void StoreShortGuide()
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "INSERT INTO JW_ShortGuides (UUID, ID, PlanUUID, PlanID, GroupUUID, GroupID, Tag, Title1, Text11, Url11, Title2, Text21, Url21) VALUES (200, 26004, 1, 26001, 10, 26002, 0, '短一', 's1', 'http://a.example/s', '短二', 's2', 'http://a.example/t')";
                _Comm.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ShortGuides_PasteCopiesUnderTheTargetGroupWithItsOnlineIds_DeleteReAddAddsANewCopy()
        {
            this.StoreShortGuide();
            Assert.True(BShortGuides.Paste(new TaskCommand(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 200 }, EditType = CopyCutPasteType.Copy }));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM JW_ShortGuides WHERE UUID <> 200 AND Title1 = '短一' AND GroupUUID = 11 AND GroupID = 26006 AND PlanUUID = 2 AND PlanID = 26007 AND Tag = 1"));

            Assert.True(BShortGuides.DeleteReAdd(new TaskCommand(), this._Key, new List<long>() { 200 }));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM JW_ShortGuides WHERE UUID <> 200 AND GroupUUID = 10 AND Tag = 1 AND ID = 0"));
        }

        [Fact]
        public void ShortGuides_PasteCutIntoAGroupHoldingTheSameEntryMarksBothRepeated()
        {
            this.StoreShortGuide();
            Scalar("UPDATE JW_ShortGuides SET Repeat = 'r' WHERE UUID = 200");
            Scalar("INSERT INTO JW_ShortGuides (UUID, ID, PlanUUID, PlanID, GroupUUID, GroupID, Tag, Title1, Repeat) VALUES (201, 26005, 2, 26007, 11, 26006, 0, '短一', 'r')");

            Assert.True(BShortGuides.Paste(new TaskCommand(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 200 }, EditType = CopyCutPasteType.Cut }));
            Assert.Equal(2L, Scalar("SELECT COUNT(*) FROM JW_ShortGuides WHERE GroupUUID = 11 AND RepeatStatus = 1"));
        }

        [Fact]
        public void EditDefaultAndPause_WriteTheColumnAndTagTheRowChanged()
        {
            Assert.True(BGuides.EditDefault(new TaskCommand(), this._Key, new List<long>() { 100 }, "改一", JW_Guides.Title1));
            Assert.Equal("改一", Scalar("SELECT Title1 FROM JW_Guides WHERE UUID = 100"));
            Assert.Equal(2L, Scalar("SELECT Tag FROM JW_Guides WHERE UUID = 100"));

            Assert.True(BGuides.EditPause(new TaskCommand(), this._Key, new List<long>() { 100 }, EPause.pause));
            Assert.Equal((long)EPause.pause, Scalar("SELECT Pause FROM JW_Guides WHERE UUID = 100"));
        }

        [Fact]
        public void DefaultEditWorker_ReplacesTheRowsValidationErrorOnEachEdit()
        {
            Type _ContextType = typeof(BGuides).GetNestedType("DefaultContext", BindingFlags.NonPublic);
            Type _StateType = typeof(BGuides).GetNestedType("DefaultTaskState", BindingFlags.NonPublic);
            foreach (string _Title in new[] { "改一", "改二" })
            {
                DBHelper _DBHelper = new DBHelper(this._Key);
                _DBHelper.BeginTransaction();
                try
                {
                    object _Context = Activator.CreateInstance(_ContextType, true);
                    _ContextType.GetField("aComm").SetValue(_Context, new TaskCommand());
                    _ContextType.GetField("_DBHelper").SetValue(_Context, _DBHelper);
                    _ContextType.GetField("aColumn").SetValue(_Context, JW_Guides.Title1);
                    _ContextType.GetField("aData").SetValue(_Context, _Title);
                    _ContextType.GetField("aKey").SetValue(_Context, this._Key);
                    _ContextType.GetField("_TreeStatus").SetValue(_Context, new TreeEditStatusFactory(this._Key));
                    object _State = Activator.CreateInstance(_StateType, true);
                    _StateType.GetField("_TaskResult").SetValue(_State, true);
                    _StateType.GetField("_UpdateColumns").SetValue(_State, new List<string>() { JW_Guides.Title1, JW_Guides.LocalStatus, JW_Guides.Tag, JW_Guides.LastUpdateTime });
                    _StateType.GetField("_TaskTotalCount").SetValue(_State, 1);
                    _StateType.GetField("Context").SetValue(_State, _Context);
                    _StateType.GetMethod("UpdateGuidesForTasks", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_State, new object[] { new List<long>() { 100 } });
                    Assert.True((bool)_StateType.GetField("_TaskResult").GetValue(_State));
                    _DBHelper.Commit();
                }
                finally
                {
                    _DBHelper.ReleaseWriter();
                }
            }

            // the other titles still fail the title rule: one error entry for the row, not one per edit
            Assert.Equal("改二", Scalar("SELECT Title1 FROM JW_Guides WHERE UUID = 100"));
            List<LocalStatusModel> _Errors = JsonHelper.Deserialize<List<LocalStatusModel>>((string)Scalar("SELECT LocalStatus FROM JW_Guides WHERE UUID = 100"));
            Assert.Equal(JW_Guides.TableName, Assert.Single(_Errors).ColumnName);
        }

        [Fact]
        public void URLEdit_RewritesTheChosenUrlColumnsOnly()
        {
            Assert.True(BGuides.URLEdit(new TaskCommand(), this._Key, new List<long>() { 100 }, new URLEditModel() { Coloums = new List<string>() { JW_Guides.Url11 }, URLOpt = EURLEditOpt.URL, URL = "http://b.example/x" }).Result);
            Assert.Equal("http://b.example/x", Scalar("SELECT Url11 FROM JW_Guides WHERE UUID = 100"));
            Assert.Equal("http://a.example/2", Scalar("SELECT Url21 FROM JW_Guides WHERE UUID = 100"));
            Assert.Equal(2L, Scalar("SELECT Tag FROM JW_Guides WHERE UUID = 100"));
        }

        [Fact]
        public void DeleteThenRestore_TagsTheRowDeletedAndBringsItBack_AndRemovesANewRow()
        {
            Assert.True(BGuides.Delete(new TaskCommand(), this._Key, new List<long>() { 100 }));
            Assert.Equal((long)ETagType.Delete, Scalar("SELECT Tag FROM JW_Guides WHERE UUID = 100"));

            Assert.True(BGuides.Restore(new TaskCommand(), this._Key, new List<long>() { 100 }));
            Assert.Equal((long)ETagType.Default, Scalar("SELECT Tag FROM JW_Guides WHERE UUID = 100"));

            // deleting a row added here removes it outright
            MGuides _New = Guide("新一", "新二", "新三");
            _New.UUID = 101;
            _New.GroupUUID = 10;
            _New.Tag = ETagType.Add;
            TestRows.Insert(DalFactory.EditorDB.Guides, this._Conn, _New);
            Assert.True(BGuides.Delete(new TaskCommand(), this._Key, new List<long>() { 101 }));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM JW_Guides"));
        }

        [Fact]
        public void PasteACut_MovesTheRowUnderTheTargetGroupsPlan()
        {
            Assert.True(BGuides.Paste(new TaskCommand(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 100 }, EditType = CopyCutPasteType.Cut }));
            Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM JW_Guides WHERE UUID = 100 AND GroupUUID = 11 AND PlanUUID = 2 AND Tag = 2"));
        }

        [Fact]
        public void ListsPause_PausesTheTaskRowsAndTagsThemChanged_LeavingTheConnectionOpen()
        {
            TestRows.Insert(DalFactory.EditorDB.Lists, this._Conn, new MLists() { UUID = 301, ID = 26008, GroupUUID = 10, Title1 = "列一", Tag = ETagType.Default, Pause = EPause.enable, PauseBak = EPause.enable });
            new BLists().Pause(new TaskCommand() { Key = this._Key, Tasks = new List<long>() { 301 } }, new DBHelper(this._Key), EPause.pause);

            Assert.Equal((long)EPause.pause, Scalar("SELECT Pause FROM JW_Lists WHERE UUID = 301"));
            Assert.Equal((long)ETagType.Update, Scalar("SELECT Tag FROM JW_Lists WHERE UUID = 301"));
        }

        [Fact]
        public void ConvertToAPIModel_BuildsThePlatformPayloadOfStoredRows()
        {
            List<Pro.QH360API.Model.Request.FengWuRequest.GuidesType> _Guides = BGuides.ConvertToAPIModel(BGuides.GetByIndex(this._Conn, 100));
            Assert.Equal(new[] { "攻略一", "攻略二", "攻略三" }, _Guides.ConvertAll(aBlock => aBlock.title));
            Assert.Equal("http://a.example/1", Assert.Single(_Guides[0].links).url);

            this.StoreShortGuide();
            List<Pro.QH360API.Model.Request.FengWuRequest.ShortGuidesType> _Short = BShortGuides.ConvertToAPIModel(BShortGuides.GetByIndex(this._Conn, 200));
            Assert.Equal(new[] { "短一", "短二" }, _Short.ConvertAll(aBlock => aBlock.title));

            TestRows.Insert(DalFactory.EditorDB.Lists, this._Conn, new MLists() { UUID = 300, ID = 26005, GroupUUID = 10, Title1 = "列一", Url1 = "http://a.example/l", Title2 = "列二" });
            List<Pro.QH360API.Model.Request.FengWuRequest.ListsType> _Lists = BLists.ConvertToAPIModel(BLists.GetByIndex(this._Conn, 300));
            Assert.Equal(new[] { "列一", "列二" }, _Lists.ConvertAll(aItem => aItem.title));
            Assert.Equal("http://a.example/l", _Lists[0].url);
        }

        private void Execute(string aSql)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = aSql;
                _Comm.ExecuteNonQuery();
            }
        }

        [Fact]
        public void ShortGuides_PauseAndEditDefaultWriteTheirColumns()
        {
            Execute("INSERT INTO JW_ShortGuides (UUID, ID, PlanUUID, PlanID, GroupUUID, GroupID, Tag, TagBak, Pause, Title1, DescriptionAppend) VALUES (210, 26100, 1, 26001, 10, 26002, 0, 0, 0, '短一', 'old')");

            Assert.True(BShortGuides.EditPause(new TaskCommand(), this._Key, new List<long>() { 210 }, EPause.pause));
            Assert.Equal((long)EPause.pause, Scalar("SELECT Pause FROM JW_ShortGuides WHERE UUID = 210"));
            Assert.Equal(10L, Scalar("SELECT GroupUUID FROM JW_ShortGuides WHERE UUID = 210"));

            Assert.True(BShortGuides.EditDefault(new TaskCommand(), this._Key, new List<long>() { 210 }, "追加", JW_ShortGuides.DescriptionAppend));
            Assert.Equal("追加", Scalar("SELECT DescriptionAppend FROM JW_ShortGuides WHERE UUID = 210"));
            Assert.Equal("短一", Scalar("SELECT Title1 FROM JW_ShortGuides WHERE UUID = 210"));
        }

        [Fact]
        public void ShortGuides_DeleteTagsTheRowDeletedAndRemovesANewOne_RestoreBringsItBack()
        {
            Execute("INSERT INTO JW_ShortGuides (UUID, ID, PlanUUID, PlanID, GroupUUID, GroupID, Tag, TagBak, Title1, Title1Bak) VALUES (211, 26101, 1, 26001, 10, 26002, 0, 0, '短一', '短一')");
            Execute("INSERT INTO JW_ShortGuides (UUID, ID, PlanUUID, PlanID, GroupUUID, GroupID, Tag, TagBak, Title1) VALUES (212, 0, 1, 26001, 10, 26002, 1, 1, '新短')");

            Assert.True(BShortGuides.Delete(new TaskCommand(), this._Key, new List<long>() { 211, 212 }));
            Assert.Equal((long)ETagType.Delete, Scalar("SELECT Tag FROM JW_ShortGuides WHERE UUID = 211"));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM JW_ShortGuides WHERE UUID = 212"));

            Execute("UPDATE JW_ShortGuides SET Title1 = '改过' WHERE UUID = 211");
            Assert.True(BShortGuides.Restore(new TaskCommand(), this._Key, new List<long>() { 211 }));
            Assert.Equal((long)ETagType.Default, Scalar("SELECT Tag FROM JW_ShortGuides WHERE UUID = 211"));
            Assert.Equal("短一", Scalar("SELECT Title1 FROM JW_ShortGuides WHERE UUID = 211"));
        }

        [Fact]
        public void Lists_EditDefaultWritesTheColumnTheUserAndTheChangedTag()
        {
            DBKey.UserIndex = "user26102";
            Execute("INSERT INTO JW_Lists (UUID, ID, PlanUUID, PlanID, GroupUUID, GroupID, Tag, TagBak, Title1) VALUES (310, 26102, 1, 26001, 10, 26002, 0, 0, '列一')");

            Assert.True(BLists.EditDefault(new TaskCommand(), this._Key, new List<long>() { 310 }, "类型", JW_Lists.ListTypeName));
            Assert.Equal("类型", Scalar("SELECT ListTypeName FROM JW_Lists WHERE UUID = 310"));
            Assert.Equal("user26102", Scalar("SELECT LastUpdateUser FROM JW_Lists WHERE UUID = 310"));
            Assert.Equal((long)ETagType.Update, Scalar("SELECT Tag FROM JW_Lists WHERE UUID = 310"));
        }

        [Fact]
        public void Lists_DeleteTagsTheRowDeletedAndRemovesANewOne_RestoreBringsItBack()
        {
            Execute("INSERT INTO JW_Lists (UUID, ID, PlanUUID, PlanID, GroupUUID, GroupID, Tag, TagBak, Title1, Title1Bak) VALUES (311, 26103, 1, 26001, 10, 26002, 0, 0, '列一', '列一')");
            Execute("INSERT INTO JW_Lists (UUID, ID, PlanUUID, PlanID, GroupUUID, GroupID, Tag, TagBak, Title1) VALUES (312, 0, 1, 26001, 10, 26002, 1, 1, '列新')");

            Assert.True(BLists.Delete(new TaskCommand(), this._Key, new List<long>() { 311, 312 }));
            Assert.Equal((long)ETagType.Delete, Scalar("SELECT Tag FROM JW_Lists WHERE UUID = 311"));
            Assert.Equal(0L, Scalar("SELECT COUNT(*) FROM JW_Lists WHERE UUID = 312"));

            Execute("UPDATE JW_Lists SET Title1 = '改过' WHERE UUID = 311");
            Assert.True(BLists.Restore(new TaskCommand(), this._Key, new List<long>() { 311 }));
            Assert.Equal((long)ETagType.Default, Scalar("SELECT Tag FROM JW_Lists WHERE UUID = 311"));
            Assert.Equal("列一", Scalar("SELECT Title1 FROM JW_Lists WHERE UUID = 311"));
        }

        [Fact]
        public void Validate_FindsTheFaultOfAFaultyRowOfEachFamily()
        {
            Assert.Equal(12001, GuidesValidate.Validate(this._Key, Guide("ab", "攻略二", "攻略三")).ErrorCode);
            Assert.Equal(16002, ShortGuidesValidate.Validate(this._Key, new MShortGuides() { Title1 = "ab", Text11 = "s", Url11 = "http://a.example/s", Title2 = "abcd" }).ErrorCode);
            Assert.Equal(13001, ListsValidate.Validate(this._Key, new MLists() { Title1 = "a", Title2 = "b", Title3 = "c", Title4 = "d" }).ErrorCode);
        }
    }
}
