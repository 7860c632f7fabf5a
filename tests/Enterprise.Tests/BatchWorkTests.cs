using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.ImportExport.Batch;
using Editor.BLL.ImportExport.Export;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Batch;
using Editor.Domain.Common.StringCache;
using Editor.Domain.EditorDB;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The batch edit from a text document: BatchImportHelper reads the file, BatchCheckSelect sorts its lines under the
    /// chosen parents, BatchWorkData writes them in one transaction, over an account database in a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class BatchWorkTests : TempDatabaseTests
    {
        public BatchWorkTests()
            : base("batchwork", Guid.NewGuid().ToString("N"))
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 31001, Name = "plan" } });
            MGroup _Group = new MGroup() { UUID = 10, ID = 31010, PlanUUID = 1, PlanID = 31001, Name = "g10", Price = 1, Pause = EPause.enable, Tag = ETagType.Default };
            BGroup.UpdateRepeat(_Group);
            BGroup.UpdateBak(_Group);
            BGroup.Insert(this._Conn, new List<MGroup>() { _Group });
        }

        private BatchEditCheckResult Check(EDataType aDataType, long aParent, string aText, bool aReplace = false)
        {
            string _Path = Path.Combine(this._Dir, "batch.txt");
            File.WriteAllText(_Path, aText, Encoding.UTF8);
            StringBuilder _Text = new StringBuilder();
            TaskCommand _Comm = new TaskCommand() { Key = this._Key };
            Assert.True(new BatchImportHelper().Import(_Comm, _Path, ref _Text).Result);
            BatchEditSelectInfo _Info = new BatchEditSelectInfo()
            {
                DataType = aDataType,
                BatchType = EBatchEditSelectType.Select,
                SelectParent = new List<long>() { aParent },
                Replace = aReplace,
                Document = _Text.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries),
            };
            return new BatchCheckSelect(_Comm, new StringReference(), _Info).Check();
        }

        private object[] Row(string aSql)
        {
            using (DbCommand _Cmd = this._Conn.CreateCommand())
            {
                _Cmd.CommandText = aSql;
                using (DbDataReader _Reader = _Cmd.ExecuteReader())
                {
                    Assert.True(_Reader.Read());
                    object[] _Values = new object[_Reader.FieldCount];
                    _Reader.GetValues(_Values);
                    return _Values;
                }
            }
        }

        [Fact]
        public void ExportedGroupText_EditedAndReimported_UpdatesTheGroup()
        {
            string _Text;
            Assert.True(new GroupExportBatch(new TaskCommand() { Key = this._Key }, this._Key, new List<long>() { 10 }, EBatchEditSelectType.Select).ExportToBatch(out _Text));
            Assert.Equal("g10\t1.00\t启用" + Environment.NewLine, _Text);

            BatchEditCheckResult _Result = this.Check(EDataType.Group, 1, _Text.Replace("1.00", "2.50").Replace("启用", "暂停"));
            Assert.Equal(10, Assert.Single(_Result.DicCheckItem[EBatchDataType.GroupUpdate]).ItemIndex);
            Assert.True(new BatchWorkData(new TaskCommand() { Key = this._Key }, _Result).BatchWork());

            object[] _Row = this.Row("SELECT Price, Tag, (SELECT COUNT(*) FROM JW_Group), Pause FROM JW_Group WHERE UUID = 10");
            Assert.Equal(2.5, Convert.ToDouble(_Row[0]));
            Assert.Equal((long)ETagType.Update, Convert.ToInt64(_Row[1]));
            Assert.Equal(1L, Convert.ToInt64(_Row[2]));
            Assert.Equal((long)EPause.pause, Convert.ToInt64(_Row[3]));
        }

        [Fact]
        public void ExportedCreativeText_EditedAndReimported_UpdatesTheCreative()
        {
            MIdea _Idea = new MIdea() { UUID = 100, ID = 31100, PlanUUID = 1, GroupUUID = 10, Title = "t1", Desc1 = "d1", Desc2 = "d2", VisitUrl = "http://a.com", ShowUrl = "show.a.com", Pause = EPause.enable, Tag = ETagType.Default };
            BIdea.UpdateRepeat(_Idea);
            BIdea.UpdateBak(_Idea);
            BIdea.Insert(this._Conn, new List<MIdea>() { _Idea });
            string _Text;
            Assert.True(new IdeaExportBatch(new TaskCommand() { Key = this._Key }, this._Key, new List<long>() { 100 }, EBatchEditSelectType.Select).ExportToBatch(out _Text));

            BatchEditCheckResult _Result = this.Check(EDataType.Idea, 10, _Text.Replace("show.a.com", "show.b.com"));
            Assert.Single(_Result.DicCheckItem[EBatchDataType.IdeaUpdate]);
            Assert.True(new BatchWorkData(new TaskCommand() { Key = this._Key }, _Result).BatchWork());

            object[] _Row = this.Row("SELECT ShowUrl, Title, Desc1 FROM JW_Idea WHERE UUID = 100");
            Assert.Equal(new object[] { "show.b.com", "t1", "d1" }, _Row);
        }

        [Fact]
        public void LineWithoutName_IsRejectedAndSkippedWhileTheNewGroupIsAdded()
        {
            BatchEditCheckResult _Result = this.Check(EDataType.Group, 1, ",3\r\ng20,1.5\r\n");
            BatchEditCheckItem _Error = Assert.Single(_Result.DicCheckItem[EBatchDataType.Ignore]);
            Assert.Equal(0, _Error.Line);
            Assert.EndsWith("不能为空", _Error.Message);
            BatchEditCheckItem _Add = Assert.Single(_Result.DicCheckItem[EBatchDataType.GroupAdd]);
            Assert.Equal(1, _Add.Line);

            Assert.True(new BatchWorkData(new TaskCommand() { Key = this._Key }, _Result).BatchWork());

            object[] _Row = this.Row("SELECT COUNT(*), MAX(Name), MAX(Price), MAX(PlanID) FROM JW_Group WHERE UUID <> 10");
            Assert.Equal(1L, Convert.ToInt64(_Row[0]));
            Assert.Equal("g20", _Row[1]);
            Assert.Equal(1.5, Convert.ToDouble(_Row[2]));
            Assert.Equal(31001L, Convert.ToInt64(_Row[3]));
        }

        [Fact]
        public void ReplaceMode_RemovesThePlansNewGroupsAndTagsTheOthersDeletedBeforeAdding()
        {
            MGroup _New = new MGroup() { UUID = 11, PlanUUID = 1, PlanID = 31001, Name = "g11", Tag = ETagType.Add };
            BGroup.UpdateRepeat(_New);
            BGroup.Insert(this._Conn, new List<MGroup>() { _New });

            // Replace looks up no existing group: even g10's line is an add.
            BatchEditCheckResult _Result = this.Check(EDataType.Group, 1, "g10\t2\r\ng30\t3\r\n", true);
            Assert.Equal(2, _Result.DicCheckItem[EBatchDataType.GroupAdd].Count);
            Assert.True(new BatchWorkData(new TaskCommand() { Key = this._Key }, _Result).BatchWork());

            object[] _Row = this.Row("SELECT (SELECT COUNT(*) FROM JW_Group WHERE UUID = 11), (SELECT Tag FROM JW_Group WHERE UUID = 10), "
                + "(SELECT COUNT(*) FROM JW_Group WHERE UUID NOT IN (10, 11)), (SELECT MAX(Price) FROM JW_Group WHERE Name = 'g30')");
            Assert.Equal(0L, Convert.ToInt64(_Row[0]));
            Assert.Equal((long)ETagType.Delete, Convert.ToInt64(_Row[1]));
            Assert.Equal(2L, Convert.ToInt64(_Row[2]));
            Assert.Equal(3.0, Convert.ToDouble(_Row[3]));
        }

        [Fact]
        public void ContainCheck_NewGroupLine_RecordsTheGroupsNameAndID()
        {
            BatchEditSelectInfo _Info = new BatchEditSelectInfo() { DataType = EDataType.Group, BatchType = EBatchEditSelectType.Contain, Document = new[] { "plan\tg20\t1.5" } };
            BatchEditCheckResult _Result = new BatchCheckContain(new TaskCommand() { Key = this._Key }, new StringReference(), _Info).Check();
            long _Group = Assert.Single(_Result.DicCheckItem[EBatchDataType.GroupAdd]).ItemIndex;
            Assert.Equal("g20", _Result.DicGroupName[_Group]);
            Assert.Equal(0L, _Result.DicGroupUuid[_Group]);
        }

        [Fact]
        public void KeywordLines_BecomeKeywordsOfTheChosenGroup()
        {
            BatchEditCheckResult _Result = this.Check(EDataType.Keyword, 10, "shoes\t短语\t0.8\r\n");
            Assert.Single(_Result.DicCheckItem[EBatchDataType.KeywordAdd]);
            Assert.False(_Result.DicCheckItem.ContainsKey(EBatchDataType.IdeaAdd));

            Assert.True(new BatchWorkData(new TaskCommand() { Key = this._Key }, _Result).BatchWork());

            object[] _Row = this.Row("SELECT Word, MatchType, Price, GroupID FROM JW_Keyword WHERE GroupUUID = 10");
            Assert.Equal("shoes", _Row[0]);
            Assert.Equal((long)EMatchType.phrase, Convert.ToInt64(_Row[1]));
            Assert.Equal(0.8, Convert.ToDouble(_Row[2]));
            Assert.Equal(31010L, Convert.ToInt64(_Row[3]));
        }

        [Fact]
        public void CreativeLineWhoseTitleStartsWithAQuotedWord_KeepsTheWholeTitle()
        {
            BatchEditCheckResult _Result = this.Check(EDataType.Idea, 10, "\"Best\" shoes\td1\td2\thttp://a.com\tshow.a.com\r\n");
            Assert.Single(_Result.DicCheckItem[EBatchDataType.IdeaAdd]);

            Assert.True(new BatchWorkData(new TaskCommand() { Key = this._Key }, _Result).BatchWork());

            Assert.Equal("\"Best\" shoes", this.Row("SELECT Title FROM JW_Idea WHERE GroupUUID = 10")[0]);
        }
    }
}
