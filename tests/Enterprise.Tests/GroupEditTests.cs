using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// The group edits of BGroup as the editor's screens call them, over an account database in a temp folder.
    /// Shares the static database paths and factory callbacks with EditorDbTests, so it runs in the same collection.
    /// </summary>
    [Collection("EditorDb")]
    public class GroupEditTests : TempDatabaseTests
    {
        private readonly List<Tuple<EDataType, long>> _TreeStatus = new List<Tuple<EDataType, long>>();

        public GroupEditTests()
            : base("groupedit", Guid.NewGuid().ToString("N"))
        {
            TreeEditStatusFactory.TreeEditStatusFun = (aKey, aType, aParent) => { lock (this._TreeStatus) { this._TreeStatus.Add(Tuple.Create(aType, aParent)); } };
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 1, ID = 101, Name = "plan" }, new MPlan() { UUID = 2, ID = 102, Name = "plan2" } });
            List<MGroup> _Groups = new List<MGroup>()
            {
                new MGroup() { UUID = 10, ID = 1010, PlanUUID = 1, PlanID = 101, Name = "g10", Repeat = "g10", Tag = ETagType.Default },
                new MGroup() { UUID = 11, ID = 1011, PlanUUID = 1, PlanID = 101, Name = "g11", Repeat = "g11", Tag = ETagType.Default },
                new MGroup() { UUID = 12, PlanUUID = 1, Name = "g12", Repeat = "g12", Tag = ETagType.Add },
            };
            _Groups.ForEach(BGroup.UpdateBak);
            BGroup.Insert(this._Conn, _Groups);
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

        private MGroup Row(long aUUID)
        {
            return BGroup.GetByIndex(this._Conn, aUUID);
        }

        [Fact]
        public void EditNamePriceNegative_WriteRowsMarkThemModifiedAndTellTheTree()
        {
            Assert.True(BGroup.EditName(this.Task(), this._Key, new List<long>() { 10, 12 }, "Same"));
            Assert.True(BGroup.EditPrice(this.Task(), this._Key, new List<long>() { 10 }, 1.5));
            Assert.True(BGroup.EditNegativeWord(this.Task(), this._Key, new List<long>() { 11 }, new NegativeWordModel() { ReplaceNegative = new List<long>() { 7, 8 }, ReplaceExactNegative = new List<long>() { 9 } }));

            MGroup _G10 = this.Row(10), _G11 = this.Row(11), _G12 = this.Row(12);
            Assert.Equal("Same", _G10.Name);
            Assert.Equal(1.5, _G10.Price);
            Assert.Equal(ETagType.Update, _G10.Tag);
            Assert.Equal(ETagType.Add, _G12.Tag);
            Assert.Equal("[7,8]", _G11.Negative);
            Assert.Equal(2, _G11.NegativeCount);
            Assert.Equal(1, _G11.ExactNegativeCount);
            Assert.Equal(ETagType.Update, _G11.Tag);
            // Both renamed groups now share a name in plan 1: the repeat check marks them, the untouched one not.
            Assert.Equal(1, _G10.RepeatStatus);
            Assert.Equal(1, _G12.RepeatStatus);
            Assert.Equal(0, _G11.RepeatStatus);
            Assert.Contains(Tuple.Create(EDataType.Group, 1L), this._TreeStatus);
        }
            [Fact]
        public void PauseAndAdd_SetTagsAndTellGridAndTree()
        {
            List<long> _GridAdded = new List<long>();
            GridIndexFactory.GridAddFun = (aKey, aItem) => _GridAdded.Add(aItem.Index);
            try
            {
                Assert.True(BGroup.EditPause(this.Task(), this._Key, new List<long>() { 10, 12 }, EPause.pause));
                Assert.Equal(EPause.pause, this.Row(10).Pause);
                Assert.Equal(ETagType.Update, this.Row(10).Tag);
                Assert.Equal(ETagType.Add, this.Row(12).Tag);
                Assert.True(BGroup.EditPause(this.Task(), this._Key, new List<long>() { 10 }, EPause.enable));
                Assert.Equal(EPause.enable, this.Row(10).Pause);

                List<long> _Added;
                Assert.True(BGroup.Add(this.Task(), this._Key, new List<long>() { 1, 2 }, new MGroup() { Name = "new", Price = 2 }, out _Added));
                Assert.Equal(2, _Added.Distinct().Count());
                MGroup _New = this.Row(_Added[1]);
                Assert.Equal(ETagType.Add, _New.Tag);
                Assert.Equal("new", _New.Name);
                Assert.Equal(new[] { 1L, 2L }, _Added.Select(aUuid => this.Row(aUuid).PlanUUID).OrderBy(aPlan => aPlan));
                Assert.Equal(_Added, _GridAdded);
            }
            finally
            {
                GridIndexFactory.GridAddFun = null;
            }
        }
            [Fact]
        public void PasteIntoAnotherPlan_CopiesOrMovesTheGroups()
        {
            Assert.True(BGroup.Paste(this.Task(), this._Key, new List<long>() { 2 }, new CopyCutPasteModel() { EditType = CopyCutPasteType.Copy, Indexs = new List<long>() { 10 } }));
            List<MGroup> _InPlan2 = BGroup.GetList(this._Conn, new List<SqlWhere>() { DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, 2L) }, null, null);
            MGroup _Copy = Assert.Single(_InPlan2);
            Assert.NotEqual(10, _Copy.UUID);
            Assert.Equal(("g10", 102L, ETagType.Add), (_Copy.Name, _Copy.PlanID, _Copy.Tag));
            Assert.Equal(1L, this.Row(10).PlanUUID);

            Assert.True(BGroup.Paste(this.Task(), this._Key, new List<long>() { 2 }, new CopyCutPasteModel() { EditType = CopyCutPasteType.Cut, Indexs = new List<long>() { 11 } }));
            MGroup _Moved = this.Row(11);
            Assert.Equal((2L, 102L, ETagType.Update), (_Moved.PlanUUID, _Moved.PlanID, _Moved.Tag));
            Assert.Contains(Tuple.Create(EDataType.Group, 2L), this._TreeStatus);
        }

            [Fact]
        public void ToValid_ReportsTheFaultyRowsRule_AndANameRepeatedInThePlan()
        {
            Assert.Equal(new long[] { 1020, 40501 }, BGroup.ToValid(this._Key, new MGroup() { UUID = 30, PlanUUID = 1, Name = " ", Price = 0.1 }, null, true).Select(aResult => aResult.ErrorCode).OrderBy(aCode => aCode));
            Assert.Equal(40401, Assert.Single(BGroup.ToValid(this._Key, new MGroup() { UUID = 30, PlanUUID = 1, Name = "ok", Price = 1000 }, new List<string>() { JW_Group.Price }, true)).ErrorCode);
            Assert.Empty(BGroup.ToValid(this._Key, new MGroup() { UUID = 30, PlanUUID = 1, Name = "ok", Price = 1 }, null, true));

            // Another group of plan 1 already holds the name (case aside); the row itself does not count.
            WordRepeatValidate _Repeat = Assert.IsType<WordRepeatValidate>(Assert.Single(BGroup.ToValid(this._Key, new MGroup() { UUID = 30, PlanUUID = 1, Name = "G11", Price = 1 }, null, true)));
            Assert.Equal(new List<long>() { 11 }, _Repeat.RepeatUUIDs);
            Assert.Empty(BGroup.ToValid(this._Key, new MGroup() { UUID = 11, PlanUUID = 1, Name = "G11", Price = 1 }, null, true));
        }

        [Fact]
        public void SearchWheres_OnlineStatusWithoutValue_AddsNoConditionAndKeepsTheOthers()
        {
            TreeViewSearchTask _Search = new TreeViewSearchTask();
            _Search.Search[TreeViewSearchType.OnlineStatus] = null;
            _Search.Search[TreeViewSearchType.Text] = "g1";
            Assert.Equal(JW_Group.Name, Assert.Single(BGroup.GetGroupSearchWheres(_Search)).ColumnName);
        }

        [Fact]
        public void BatchNegative_ReplaceOnOneSideAppendOnTheOther_KeepsTheAppendedWordsAndNewRowsTag()
        {
            BGroup.Update(this._Conn, 10, "[1]", JW_Group.ExactNegative);
            DBHelper _DBHelper = new DBHelper(this._Key);
            _DBHelper.BeginTransaction();
            NegativeWordModel _Data = new NegativeWordModel() { EditType = PlanEditType.Replace, ReplaceNegative = new List<long>() { 5 }, ExactEditType = PlanEditType.Append, CommonExactNegativeAdd = new List<long>() { 3 }, TaskList = new List<long>() { 10, 12 } };
            BGroup.BatchNegativeGroup(this.Task(), _DBHelper, _Data, this._Key, new TreeEditStatusFactory(this._Key));
            _DBHelper.Commit();
            _DBHelper.ReleaseWriter();

            Assert.Equal(("[5]", "[1,3]"), (this.Row(10).Negative, this.Row(10).ExactNegative));
            Assert.Equal(("[5]", "[3]", ETagType.Add), (this.Row(12).Negative, this.Row(12).ExactNegative, this.Row(12).Tag));
        }

        [Fact]
        public void WordDelete_TellsTheTreeOnlyOfAnEditThatIsCommitted()
        {
            TaskCommand _Task = this.Task();
            // the user cancels as the tree hears of the edit: if that is before the commit, the row rolls back
            TreeEditStatusFactory.TreeEditStatusFun = (aKey, aType, aParent) => { _Task.IsCancel = true; this._TreeStatus.Add(Tuple.Create(aType, aParent)); };
            BGroup.WordDelete(_Task, this._Key, new List<long>() { 10 }, new WordDeleteEditModel() { Coloums = new List<string>() { JW_Group.Name } });
            Assert.Equal(this.Row(10).Name == "", this._TreeStatus.Count > 0);
        }

        [Fact]
        public void CancelMidTask_RollsTheWholeEditBack()
        {
            int _TaskCount = EditorConfig.TaskCount;
            EditorConfig.TaskCount = 1;
            try
            {
                TaskCommand _Task = this.Task();
                _Task.ReportValueEvent += (aTask, aCurrent, aMax, aData) => aTask.IsCancel = true;
                Assert.False(BGroup.EditPrice(_Task, this._Key, new List<long>() { 10, 11, 12 }, 5));
                Assert.All(new long[] { 10, 11, 12 }, aUuid => Assert.Equal(0.3, this.Row(aUuid).Price));
            }
            finally
            {
                EditorConfig.TaskCount = _TaskCount;
            }
        }
    }
}
