using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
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
    /// The creative edits of BIdea as the editor's screens call them, over an account database in a temp folder;
    /// each test reads what an edit wrote with its own SQL. Shares the static database paths with EditorDbTests.
    /// </summary>
    [Collection("EditorDb")]
    public class IdeaEditTests : TempDatabaseTests
    {
        public IdeaEditTests()
            : base("ideaedit", Guid.NewGuid().ToString("N"))
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 22001, Name = "plan" } });
            List<MGroup> _Groups = new List<MGroup>()
            {
                new MGroup() { UUID = 10, ID = 22010, PlanUUID = 1, PlanID = 22001, Name = "g10", Repeat = "g10" },
                new MGroup() { UUID = 11, ID = 22011, PlanUUID = 1, PlanID = 22001, Name = "g11", Repeat = "g11" },
            };
            _Groups.ForEach(BGroup.UpdateBak);
            BGroup.Insert(this._Conn, _Groups);
            List<MIdea> _Ideas = new List<MIdea>()
            {
                new MIdea() { UUID = 100, ID = 22020, PlanUUID = 1, PlanID = 22001, GroupUUID = 10, GroupID = 22010, Title = "Red {shoes}", Desc1 = "Cheap shoes", Desc2 = "Fast", VisitUrl = "http://a.com/x", ShowUrl = "a.com", Tag = ETagType.Default },
                new MIdea() { UUID = 101, ID = 22021, PlanUUID = 1, PlanID = 22001, GroupUUID = 10, GroupID = 22010, Title = "Blue shoes", Desc1 = "Good shoes", Desc2 = "Fast", VisitUrl = "http://a.com/y", ShowUrl = "a.com", Tag = ETagType.Default },
                new MIdea() { UUID = 102, PlanUUID = 1, PlanID = 22001, GroupUUID = 10, GroupID = 22010, Title = "New shoes", Desc1 = "New", Desc2 = "New", VisitUrl = "http://a.com/z", ShowUrl = "a.com", Tag = ETagType.Add },
            };
            _Ideas.ForEach(BIdea.UpdateRepeat);
            _Ideas.ForEach(BIdea.UpdateBak);
            BIdea.Insert(this._Conn, _Ideas);
        }

        private TaskCommand Task()
        {
            return new TaskCommand() { Key = this._Key };
        }

        /// <summary>
        /// The test's own read of one column of a creative (null when there is no such row)
        /// </summary>
        private object Value(long aUUID, string aColumn)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT \"" + aColumn + "\" FROM \"JW_Idea\" WHERE \"UUID\" = @UUID";
                DbParameter _Param = _Comm.CreateParameter();
                _Param.ParameterName = "@UUID";
                _Param.Value = aUUID;
                _Comm.Parameters.Add(_Param);
                object _Value = _Comm.ExecuteScalar();
                return _Value == DBNull.Value ? null : _Value;
            }
        }

        private List<long> UUIDsOfGroup(long aGroupUUID)
        {
            using (DbCommand _Comm = this._Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT \"UUID\" FROM \"JW_Idea\" WHERE \"GroupUUID\" = " + aGroupUUID + " ORDER BY \"UUID\"";
                List<long> _List = new List<long>();
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    while (_Reader.Read())
                    {
                        _List.Add(_Reader.GetInt64(0));
                    }
                }
                return _List;
            }
        }

        [Fact]
        public void PauseAndTextEdits_WriteTheColumnTagTheRowAndRecordItsError()
        {
            Assert.True(BIdea.EditPause(this.Task(), this._Key, new List<long>() { 100, 102 }, EPause.pause));
            Assert.True(BIdea.EditTitle(this.Task(), this._Key, new List<long>() { 100, 102 }, "Green {shoes}"));
            Assert.True(BIdea.EditDesc1(this.Task(), this._Key, new List<long>() { 101 }, "Best shoes"));
            Assert.True(BIdea.EditVisitUrl(this.Task(), this._Key, new List<long>() { 101 }, "not a url"));

            Assert.Equal((long)EPause.pause, this.Value(100, JW_Idea.Pause));
            Assert.Equal((long)EPause.enable, this.Value(101, JW_Idea.Pause));
            Assert.Equal("Green {shoes}", this.Value(100, JW_Idea.Title));
            Assert.Equal("Best shoes", this.Value(101, JW_Idea.Desc1));
            Assert.Equal("not a url", this.Value(101, JW_Idea.VisitUrl));
            // A downloaded row is tagged modified, a new one stays new.
            Assert.Equal((long)ETagType.Update, this.Value(100, JW_Idea.Tag));
            Assert.Equal((long)ETagType.Add, this.Value(102, JW_Idea.Tag));
            Assert.Equal(MyTools.GetRepeatTag("Green {shoes}", "Cheap shoes", "Fast"), this.Value(100, JW_Idea.Repeat));
            // The faulty URL's error stands in the row's local status under its column.
            List<LocalStatusModel> _Status = JsonHelper.Deserialize<List<LocalStatusModel>>((string)this.Value(101, JW_Idea.LocalStatus));
            Assert.Contains(_Status, aItem => aItem.ColumnName == JW_Idea.VisitUrl && aItem.ErrorCode == 1003);
        }

        [Fact]
        public void URLEditAndTrackingTemplate_RewriteTheChosenURLsOnly()
        {
            AdvEditResult _Edit = BIdea.URLEdit(this.Task(), this._Key, new List<long>() { 100 }, new URLEditModel() { Coloums = new List<string>() { JW_Idea.VisitUrl }, URLOpt = EURLEditOpt.Append, URL = "?from=ed" });
            Assert.True(_Edit.Result);
            Assert.Equal("http://a.com/x?from=ed", this.Value(100, JW_Idea.VisitUrl));
            Assert.Equal("a.com", this.Value(100, JW_Idea.ShowUrl));
            Assert.Equal(100L, this.Value(100, JW_Idea.SrcUUID));

            MConditionTemplate _Template = new MConditionTemplate();
            _Template.URLModel.Coloums = new List<string>() { JW_Idea.VisitUrl };
            _Template.URLModel.URLOpt = EURLEditOpt.Parameter;
            _Template.URLModel.URLString = "src=360";
            Assert.True(BIdea.TrackURL(this.Task(), this._Key, new List<long>() { 101 }, _Template).Result);
            Assert.Equal("http://a.com/y?src=360", this.Value(101, JW_Idea.VisitUrl));
            Assert.Equal((long)ETagType.Update, this.Value(101, JW_Idea.Tag));
            // The tracked creative stays in its group.
            Assert.Equal(10L, this.Value(101, JW_Idea.GroupUUID));
        }

        [Fact]
        public void AddDeleteRestore_NewRowsGoOutrightOthersComeBackFromTheirBackups()
        {
            Assert.True(BIdea.Add(this.Task(), this._Key, new List<long>() { 11 }, new MIdea() { Title = "Added", Desc1 = "d1", Desc2 = "d2", VisitUrl = "http://a.com/n" }));
            long _Added = this.UUIDsOfGroup(11).Single();
            Assert.Equal((long)ETagType.Add, this.Value(_Added, JW_Idea.Tag));
            Assert.Equal(22011L, this.Value(_Added, JW_Idea.GroupID));
            Assert.Equal(22001L, this.Value(_Added, JW_Idea.PlanID));

            Assert.True(BIdea.EditTitle(this.Task(), this._Key, new List<long>() { 100 }, "Changed"));
            Assert.True(BIdea.Delete(this.Task(), this._Key, new List<long>() { 100, _Added }));
            Assert.Null(this.Value(_Added, JW_Idea.UUID));
            Assert.Equal((long)ETagType.Delete, this.Value(100, JW_Idea.Tag));

            Assert.True(BIdea.Restore(this.Task(), this._Key, new List<long>() { 100, 102 }));
            Assert.Equal((long)ETagType.Default, this.Value(100, JW_Idea.Tag));
            Assert.Equal("Red {shoes}", this.Value(100, JW_Idea.Title));
            // Restoring a new creative removes it.
            Assert.Null(this.Value(102, JW_Idea.UUID));
        }

        [Fact]
        public void Paste_CopiesUnderTheTargetGroupAsNewAndCutMovesTheRow()
        {
            Assert.True(BIdea.Paste(this.Task(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 100 }, EditType = CopyCutPasteType.Copy }));
            long _Copy = this.UUIDsOfGroup(11).Single();
            Assert.NotEqual(100L, _Copy);
            Assert.Equal("Red {shoes}", this.Value(_Copy, JW_Idea.Title));
            Assert.Equal((long)ETagType.Add, this.Value(_Copy, JW_Idea.Tag));
            Assert.Equal(0L, this.Value(_Copy, JW_Idea.ID));
            Assert.Equal(22011L, this.Value(_Copy, JW_Idea.GroupID));

            Assert.True(BIdea.Paste(this.Task(), this._Key, new List<long>() { 11 }, new CopyCutPasteModel() { Indexs = new List<long>() { 101 }, EditType = CopyCutPasteType.Cut }));
            Assert.Equal(11L, this.Value(101, JW_Idea.GroupUUID));
            Assert.Equal(22011L, this.Value(101, JW_Idea.GroupID));
            Assert.Equal(new List<long>() { 100, 102 }, this.UUIDsOfGroup(10));
        }

        [Fact]
        public void SetMove_CopiesIntoTheTargetGroupAndMarksBothGroupsInTheTree()
        {
            List<Tuple<EDataType, long>> _Marked = new List<Tuple<EDataType, long>>();
            TreeEditStatusFactory.TreeEditStatusFun = (aKey, aType, aIndex) => { if (aKey == this._Key) lock (_Marked) _Marked.Add(Tuple.Create(aType, aIndex)); };
            try
            {
                BIdea.SetMove(this._Key, new TableCopy() { TaskItems = new List<TaskItem>() { new TaskItem() { TaskUuid = new List<long>() { 100 } } }, ParentGroup = BGroup.GetByIndex(this._Conn, 11) }, this.Task());
            }
            finally
            {
                TreeEditStatusFactory.TreeEditStatusFun = null;
            }

            Assert.Equal("Red {shoes}", this.Value(this.UUIDsOfGroup(11).Single(), JW_Idea.Title));
            Assert.Equal((long)ETagType.Delete, this.Value(100, JW_Idea.Tag));
            Assert.Contains(Tuple.Create(EDataType.Idea, 10L), _Marked);
            Assert.Contains(Tuple.Create(EDataType.Idea, 11L), _Marked);
        }

        [Fact]
        public void WordEdits_ReplaceInsertClearAndSetTheChosenColumns()
        {
            Assert.True(BIdea.WordReplace(this.Task(), this._Key, new List<long>() { 100, 101 }, new WordReplaceEditModel() { Coloums = new List<string>() { JW_Idea.Desc1 }, FindString = "shoes", ReplaceString = "boots", ROpt = EWordReplaceOpt.None }).Result);
            Assert.True(BIdea.WordInsert(this.Task(), this._Key, new List<long>() { 100 }, new WordInsertEditModel() { Coloums = new List<string>() { JW_Idea.Title }, InsertString = "New ", Post = EWordInsertPost.Start }).Result);
            Assert.True(BIdea.WordDelete(this.Task(), this._Key, new List<long>() { 101 }, new WordDeleteEditModel() { Coloums = new List<string>() { JW_Idea.Desc2 } }).Result);
            Assert.True(BIdea.WordCommon(this.Task(), this._Key, new List<long>() { 100 }, new WordCommonEditModel() { Coloums = new List<string>() { JW_Idea.ShowUrl }, CommonString = "b.com" }).Result);

            Assert.Equal("Cheap boots", this.Value(100, JW_Idea.Desc1));
            Assert.Equal("Good boots", this.Value(101, JW_Idea.Desc1));
            Assert.Equal("New Red {shoes}", this.Value(100, JW_Idea.Title));
            Assert.Equal("", this.Value(101, JW_Idea.Desc2));
            Assert.Equal("Fast", this.Value(100, JW_Idea.Desc2));
            Assert.Equal("b.com", this.Value(100, JW_Idea.ShowUrl));
            Assert.Equal((long)ETagType.Update, this.Value(100, JW_Idea.Tag));
            Assert.Equal(MyTools.GetRepeatTag("New Red {shoes}", "Cheap boots", "Fast"), this.Value(100, JW_Idea.Repeat));
        }

        [Fact]
        public void WordReplace_FindTextIsMatchedAsWritten()
        {
            // a dot is the text sought, not a pattern: a description without one stays as it is
            BIdea.WordReplace(this.Task(), this._Key, new List<long>() { 100 }, new WordReplaceEditModel() { Coloums = new List<string>() { JW_Idea.Desc2 }, FindString = ".", ReplaceString = "!", ROpt = EWordReplaceOpt.None });
            Assert.Equal("Fast", this.Value(100, JW_Idea.Desc2));
        }

        [Fact]
        public void ImageSetting_ByKeyDescription2WithAMissingLocalFileRecordsItsError()
        {
            string _Missing = Path.Combine(this._Dir, "no-such-image.jpg");
            BIdea.UpdateDesc2(this.Task(), new DBHelper(this._Key), new TreeEditStatusFactory(this._Key), _Missing, new List<long>() { 100 });
            string _Image = Path.Combine(this._Dir, "image.jpg");
            File.WriteAllText(_Image, "jpg");
            BIdea.UpdateDesc2(this.Task(), new DBHelper(this._Key), new TreeEditStatusFactory(this._Key), _Image, new List<long>() { 101 });

            Assert.Equal(_Missing, this.Value(100, JW_Idea.Desc2));
            Assert.Equal((long)ETagType.Update, this.Value(100, JW_Idea.Tag));
            Assert.Contains(JsonHelper.Deserialize<List<LocalStatusModel>>((string)this.Value(100, JW_Idea.LocalStatus)), aItem => aItem.ColumnName == JW_Idea.Desc2);
            Assert.Equal(_Image, this.Value(101, JW_Idea.Desc2));
            Assert.Equal("", this.Value(101, JW_Idea.LocalStatus));
        }

        [Fact]
        public void ToValid_ReportsEachFaultyColumnOfOneCreative()
        {
            MIdea _Faulty = new MIdea() { Title = " ", Desc1 = "fine", Desc2 = "ok", VisitUrl = "not a url", ShowUrl = "a.com", Tag = ETagType.Update };
            List<ValidResult> _Results = BIdea.ToValid(this._Key, _Faulty, new List<string>() { JW_Idea.Title, JW_Idea.Desc1, JW_Idea.Desc2, JW_Idea.VisitUrl }, true);
            Assert.Equal(new List<long>() { 1003, 1020 }, _Results.Select(aItem => aItem.ErrorCode).OrderBy(aCode => aCode).ToList());
        }
    }
}
