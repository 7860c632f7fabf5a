using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
    /// The plan edits of BPlan as the plan screens call them, over an account database in a temp folder.
    /// </summary>
    [Collection("EditorDb")]
    public class PlanEditTests : TempDatabaseTests
    {
        private readonly ConcurrentBag<Tuple<EDataType, long>> _TreeStatus = new ConcurrentBag<Tuple<EDataType, long>>();

        public PlanEditTests()
            : base("planedit", Guid.NewGuid().ToString("N"))
        {
            TreeEditStatusFactory.TreeEditStatusFun = (aKey, aType, aIndex) => { if (aKey == this._Key) this._TreeStatus.Add(Tuple.Create(aType, aIndex)); };
            BPlan.Insert(this._Conn, new List<MPlan>()
            {
                new MPlan() { UUID = 1, Name = "p1", Tag = ETagType.Default, Pause = EPause.enable, PriceRatio = 100 },
                new MPlan() { UUID = 2, Name = "p2", Tag = ETagType.Add, Pause = EPause.enable, PriceRatio = 100 },
            });
        }

        public override void Dispose()
        {
            TreeEditStatusFactory.TreeEditStatusFun = null;
            base.Dispose();
        }

        private MPlan Row(long aUUID)
        {
            return BPlan.GetByIndex(this._Conn, aUUID);
        }

        [Fact]
        public void EditPause_SetsPauseTagsChangedRowsAndMarksTreeNodes()
        {
            List<TreeUpdatePauseModel> _Paused = new List<TreeUpdatePauseModel>();
            TreeNodeFactory.TreeUpdatePauseFun = (aKey, aModel) => { if (aKey == this._Key) lock (_Paused) _Paused.Add(aModel); };
            try
            {
                Assert.True(BPlan.EditPause(new TaskCommand(), this._Key, new List<long>() { 1, 2 }, EPause.pause));
            }
            finally
            {
                TreeNodeFactory.TreeUpdatePauseFun = null;
            }

            Assert.Equal(EPause.pause, Row(1).Pause);
            Assert.Equal(EPause.pause, Row(2).Pause);
            Assert.Equal(ETagType.Update, Row(1).Tag);
            Assert.Equal(ETagType.Add, Row(2).Tag);
            Assert.Contains(Tuple.Create(EDataType.Plan, 1L), this._TreeStatus);
            Assert.Contains(Tuple.Create(EDataType.Plan, 2L), this._TreeStatus);
            Assert.Equal(2, _Paused.FindAll(aModel => aModel.Pause == EPause.pause).Count);
        }

        [Fact]
        public void FieldEdits_WritePriceRatioRegionsPreciseAndSearchIntention()
        {
            TaskCommand _Comm = new TaskCommand();
            List<long> _Plans = new List<long>() { 1 };

            Assert.True(BPlan.EditPriceRatio(_Comm, this._Key, _Plans, 150));
            Assert.True(BPlan.EditRegions(_Comm, this._Key, _Plans, new PlanRegionEditModel() { EditType = PlanEditType.Replace, ReplaceRegion = "[1,2]" }));
            Assert.True(BPlan.EditPrecise(_Comm, this._Key, _Plans, EPrecise.open));
            Assert.True(BPlan.EditSearchIntention(_Comm, this._Key, _Plans, ESearchIntention.open));
            Assert.True(BPlan.EditName(_Comm, this._Key, _Plans, "renamed"));

            MPlan _Row = Row(1);
            Assert.Equal(150, _Row.PriceRatio);
            Assert.Equal("[1,2]", _Row.Regions);
            Assert.Equal(EPrecise.open, _Row.Precise);
            Assert.Equal(ESearchIntention.open, _Row.SearchIntention);
            Assert.Equal("renamed", _Row.Name);
            Assert.Equal(ETagType.Update, _Row.Tag);
            Assert.Equal(100, Row(2).PriceRatio);

            // append: every large area, as the JSON list the other region edits write
            Assert.True(BPlan.EditRegions(_Comm, this._Key, new List<long>() { 2 }, new PlanRegionEditModel() { EditType = PlanEditType.Append }));
            Assert.Equal("[-1,-2,-3,-4,-5,-6,-7,-8]", Row(2).Regions);
        }

        [Fact]
        public void Add_InsertsPlanAnnouncesGridAndTreeRows_AndRepeatValidFlagsSameNames()
        {
            List<GridIndexItem> _Grid = new List<GridIndexItem>();
            List<TreeFactoryAddModel> _Tree = new List<TreeFactoryAddModel>();
            GridIndexFactory.GridAddFun = (aKey, aItem) => { if (aKey == this._Key) _Grid.Add(aItem); };
            TreeNodeFactory.TreeAddFun = (aKey, aItem) => { if (aKey == this._Key) _Tree.Add(aItem); };
            try
            {
                BPlan.Update(this._Conn, 1, "dup", JW_Plan.Repeat);
                Assert.True(BPlan.Add(new TaskCommand(), this._Key, new MPlan() { UUID = 3, Name = "P1", Repeat = "dup", Tag = ETagType.Add }));
            }
            finally
            {
                GridIndexFactory.GridAddFun = null;
                TreeNodeFactory.TreeAddFun = null;
            }

            Assert.Equal("P1", Row(3).Name);
            Assert.Equal(3, Assert.Single(_Grid).Index);
            Assert.Equal(EDataType.Plan, _Grid[0].DataType);
            Assert.Equal("P1", Assert.Single(_Tree).Name);
            Assert.Contains(Tuple.Create(EDataType.Plan, 3L), this._TreeStatus);
            Assert.Equal(1, Row(1).RepeatStatus);
            Assert.Equal(1, Row(3).RepeatStatus);
            Assert.Equal(0, Row(2).RepeatStatus);

            // a deleted plan no longer counts as a repeat
            BPlan.Update(this._Conn, 3, ETagType.Delete, JW_Plan.Tag);
            BPlan.RepeatValid(this._Conn);
            Assert.Equal(0, Row(1).RepeatStatus);
        }

        [Fact]
        public void CancelDuringEdit_RollsBackRowsAlreadyWritten()
        {
            TaskCommand _Comm = new TaskCommand();
            _Comm.ReportValueEvent += (aComm, aCurrent, aMax, aData) => aComm.IsCancel = true;

            Assert.False(BPlan.EditPriceRatio(_Comm, this._Key, new List<long>() { 1, 2 }, 200));

            Assert.Equal(100, Row(1).PriceRatio);
            Assert.Equal(ETagType.Default, Row(1).Tag);
            Assert.Empty(this._TreeStatus);
        }

        [Fact]
        public void BudgetAndScheduleEdits_WriteChangedPlansOnly()
        {
            TaskCommand _Comm = new TaskCommand();
            BPlan.Update(this._Conn, new List<long>() { 1, 2 }, DafaultValueConfig.ScheduleAll, JW_Plan.Schedule);

            Assert.True(BPlan.EditBudget(_Comm, this._Key, new List<long>() { 1, 2 }, 500));
            Assert.True(BPlan.EditSchedule(_Comm, this._Key, new List<long>() { 1 }, new ScheduleEditModel()
            {
                EditType = PlanEditType.All,
                ReplaceSchedule = new List<PlanScheduleModel>() { new PlanScheduleModel() { week = 6, hour = new int[24] }, new PlanScheduleModel() { week = 1, hour = new int[] { 1 } } }
            }));

            Assert.Equal(500, Row(1).Budget);
            Assert.Equal(ETagType.Update, Row(1).Tag);
            // as written, a plan being added keeps its budget and schedule
            Assert.Equal(0, Row(2).Budget);
            List<PlanScheduleModel> _Days = JsonHelper.Deserialize<List<PlanScheduleModel>>(Row(1).Schedule);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 7 }, _Days.ConvertAll(aDay => aDay.week));
            Assert.Contains(Tuple.Create(EDataType.Plan, 1L), this._TreeStatus);

            Assert.True(BPlan.EditSchedule(_Comm, this._Key, new List<long>() { 1 }, new ScheduleEditModel() { EditType = PlanEditType.Clear }));
            Assert.Equal("", Row(1).Schedule);
        }

        [Fact]
        public void ToValid_ReportsEachFaultyColumnWithItsRule()
        {
            MPlan _Plan = new MPlan() { UUID = 1, Name = " ", Schedule = "", StartDate = DateTime.Today, EndDate = DateTime.Today, Tag = ETagType.Update };

            List<ValidResult> _Results = BPlan.ToValid(this._Key, _Plan, null, true);

            Assert.Equal(2, _Results.Count);
            Assert.Equal(1010, _Results.Find(aResult => aResult.ColumnName == JW_Plan.Name).ErrorCode);
            Assert.Equal(30603, _Results.Find(aResult => aResult.ColumnName == JW_Plan.Schedule).ErrorCode);

            _Plan.Name = "plan";
            _Plan.Schedule = DafaultValueConfig.ScheduleAll;
            Assert.Empty(BPlan.ToValid(this._Key, _Plan, null, true));
        }

        [Fact]
        public void Delete_RemovesNewPlansAndTagsOthersDeleted()
        {
            Assert.True(BPlan.Delete(new TaskCommand(), this._Key, new List<long>() { 1, 2 }));

            Assert.Equal(ETagType.Delete, Row(1).Tag);
            Assert.Null(Row(2));
        }

        /// <summary>Runs one batch of a nested BPlan worker (none is started by a public edit) in a transaction it commits.</summary>
        private void RunWorker(string aContextType, object aData, string aWorkerType, string aOwnerField, string aMethod, string[] aSelectColumns, string[] aUpdateColumns, params long[] aUUIDs)
        {
            Type _ContextType = typeof(BPlan).GetNestedType(aContextType, BindingFlags.NonPublic);
            Type _WorkerType = typeof(BPlan).GetNestedType(aWorkerType, BindingFlags.NonPublic);
            DBHelper _DBHelper = new DBHelper(this._Key);
            _DBHelper.BeginTransaction();
            try
            {
                object _Context = Activator.CreateInstance(_ContextType, true);
                _ContextType.GetField("aComm").SetValue(_Context, new TaskCommand());
                _ContextType.GetField("_DBHelper").SetValue(_Context, _DBHelper);
                _ContextType.GetField("aData").SetValue(_Context, aData);
                _ContextType.GetField("_TreeStatus").SetValue(_Context, new TreeEditStatusFactory(this._Key));
                object _Worker = Activator.CreateInstance(_WorkerType, true);
                _WorkerType.GetField("_TaskResult").SetValue(_Worker, true);
                _WorkerType.GetField("_SelectColumns").SetValue(_Worker, aSelectColumns.Select(aColumn => new SqlColumn() { ColumnName = aColumn, TableName = JW_Plan.TableName }).ToArray());
                _WorkerType.GetField("_UpdateColumns").SetValue(_Worker, aUpdateColumns);
                _WorkerType.GetField("_TaskTotalCount").SetValue(_Worker, aUUIDs.Length);
                _WorkerType.GetField("_UpdateTime").SetValue(_Worker, DateTime.Now);
                _WorkerType.GetField(aOwnerField).SetValue(_Worker, _Context);
                _WorkerType.GetMethod(aMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_Worker, new object[] { aUUIDs.ToList() });
                Assert.True((bool)_WorkerType.GetField("_TaskResult").GetValue(_Worker));
                _DBHelper.Commit();
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        [Fact]
        public void DeviceTypeWorker_WritesLivePlansAndSkipsDeletedOnes()
        {
            BPlan.Insert(this._Conn, new List<MPlan>() { new MPlan() { UUID = 3, Name = "p3", Tag = ETagType.Delete, Pause = EPause.enable, PriceRatio = 100 } });
            RunWorker("DeviceTypeContext", EPlanDeviceType.Mobile, "TagUpdateWorker", "Owner", "ApplyTagUpdates", new[] { JW_Plan.UUID, JW_Plan.Tag, JW_Plan.DeviceType }, new[] { JW_Plan.DeviceType, JW_Plan.Tag, JW_Plan.LastUpdateTime }, 1, 2, 3);
            Assert.Equal((EPlanDeviceType.Mobile, ETagType.Update), (Row(1).DeviceType, Row(1).Tag));
            Assert.Equal((EPlanDeviceType.Mobile, ETagType.Add), (Row(2).DeviceType, Row(2).Tag));
            Assert.Equal(EPlanDeviceType.All, Row(3).DeviceType);
        }

        [Fact]
        public void EndDateWorker_KeepsAStartDateErrorWhenTheEndDatePasses()
        {
            BPlan.Update(this._Conn, 1, JsonHelper.SerializeObject(new List<LocalStatusModel>() { new LocalStatusModel() { ColumnName = JW_Plan.StartDate, ErrorCode = 1010 } }), JW_Plan.LocalStatus);
            RunWorker("PlanTaskOwner", new DateTime(2030, 1, 1), "TimeUpdateTask", "Context", "UpdateValidatedPlans", new[] { JW_Plan.UUID, JW_Plan.Tag, JW_Plan.LocalStatus }, new[] { JW_Plan.EndDate, JW_Plan.Tag, JW_Plan.LocalStatus, JW_Plan.LastUpdateTime }, 1);
            Assert.Equal(new DateTime(2030, 1, 1), Row(1).EndDate);
            Assert.Equal(JW_Plan.StartDate, Assert.Single(JsonHelper.Deserialize<List<LocalStatusModel>>(Row(1).LocalStatus)).ColumnName);
        }

        [Fact]
        public void WordReplace_ReplacesInNames_WholeWordOptionsKeepTheirCase()
        {
            BPlan.Update(this._Conn, 1, "Plan a", JW_Plan.Name);
            BPlan.Update(this._Conn, 2, "plan b", JW_Plan.Name);
            List<long> _Plans = new List<long>() { 1, 2 };
            WordReplaceEditModel _Edit = new WordReplaceEditModel() { Coloums = new List<string>() { JW_Plan.Name }, FindString = "plan", ReplaceString = "x", ROpt = EWordReplaceOpt.Both };

            Assert.True(BPlan.WordReplace(new TaskCommand(), this._Key, _Plans, _Edit).Result);
            Assert.Equal("Plan a", Row(1).Name);
            Assert.Equal("xb", Row(2).Name);
            Assert.Equal(ETagType.Default, Row(1).Tag);

            _Edit.ROpt = EWordReplaceOpt.MatchWord;
            Assert.True(BPlan.WordReplace(new TaskCommand(), this._Key, _Plans, _Edit).Result);
            Assert.Equal("xa", Row(1).Name);
            Assert.Equal(ETagType.Update, Row(1).Tag);
        }

        [Fact]
        public void PasteCopy_RechecksNameAndRegions_AndTagsPlans()
        {
            BPlan.Update(this._Conn, 1, " ", JW_Plan.Name);
            BPlan.Update(this._Conn, 1, "[-1,5]", JW_Plan.Regions);

            Assert.True(BPlan.Paste(new TaskCommand(), this._Key, new CopyCutPasteModel() { Indexs = new List<long>() { 1 }, EditType = CopyCutPasteType.Copy }));

            MPlan _Row = Row(1);
            Assert.Equal("[5,-1]", _Row.Regions);
            Assert.Equal(ETagType.Update, _Row.Tag);
            LocalStatusModel _Status = Assert.Single(JsonHelper.Deserialize<List<LocalStatusModel>>(_Row.LocalStatus));
            Assert.Equal(JW_Plan.Name, _Status.ColumnName);
            Assert.Equal(1010, _Status.ErrorCode);
        }
    
        [Fact]
        public void PlanActionPanel_PasteOfACopiedPlanAddsItWithItsGroupsAsNew()
        {
            this.InsertGroupWithPhones(1, 10);
            Editor.Application.Operate.ActionPanel.PlanActionWork _Work = new Editor.Application.Operate.ActionPanel.PlanActionWork();
            _Work.Copy(new List<long>() { 1 }, CopyCutPasteType.Copy);

            Assert.True(_Work.Paste(new TaskCommand() { Key = this._Key }, new List<long>()));

            MPlan _Copy = Assert.Single(BPlan.GetList(this._Conn, (List<SqlWhere>)null, null, null), aPlan => aPlan.UUID > 2);
            Assert.Equal(("p1", ETagType.Add), (_Copy.Name, _Copy.Tag));
            Assert.Equal(ETagType.Add, BGroup.GetList(this._Conn, null, null, null).Single(aGroup => aGroup.PlanUUID == _Copy.UUID).Tag);
            Assert.Equal(ETagType.Default, BGroup.GetByIndex(this._Conn, 10).Tag);
        }

        private void InsertGroupWithPhones(long aPlanUUID, long aGroupUUID, params MPhone[] aPhones)
        {
            MGroup _Group = new MGroup() { UUID = aGroupUUID, PlanUUID = aPlanUUID, Name = "g", Repeat = "g", Tag = ETagType.Default };
            BGroup.UpdateBak(_Group);
            BGroup.Insert(this._Conn, new List<MGroup>() { _Group });
            BPhone.Insert(this._Conn, aPhones.ToList());
        }

        [Fact]
        public void LocalPaste_CopiesPlansWithGroupsAndChildrenAsNew_AndCutsTheSources()
        {
            this.InsertGroupWithPhones(1, 10, new MPhone() { UUID = 20, PlanUUID = 1, GroupUUID = 10, Num = "400", Tag = ETagType.Default });
            List<long> _GridAdded = new List<long>();
            GridIndexFactory.GridAddFun = (aKey, aItem) => { if (aKey == this._Key) lock (_GridAdded) _GridAdded.Add(aItem.Index); };
            DBHelper _DBHelper = new DBHelper(this._Key);
            _DBHelper.BeginTransaction();
            try
            {
                GridIndexFactory _Grid = new GridIndexFactory(this._Key);
                Assert.True(BPlan.LocalPasteDataRequest(new TaskCommand(), _DBHelper, this._Key, new List<long>() { 1, 2 }, _Grid, new TreeNodeFactory(this._Key), new TreeEditStatusFactory(this._Key)));
                _DBHelper.Commit();
                _Grid.Commit();
            }
            finally
            {
                _DBHelper.ReleaseWriter();
                GridIndexFactory.GridAddFun = null;
            }

            Assert.Equal(ETagType.Delete, Row(1).Tag);
            Assert.Null(Row(2));
            List<MPlan> _Copies = BPlan.GetList(this._Conn, new List<SqlWhere>() { DalFactory.EditorDB.Plan.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.Tag, ETagType.Add) }, null, null);
            Assert.Equal(new[] { "p1", "p2" }, _Copies.Select(aPlan => aPlan.Name).OrderBy(aName => aName));
            long _Copy1 = _Copies.Single(aPlan => aPlan.Name == "p1").UUID;
            MGroup _Group = BGroup.GetList(this._Conn, null, null, null).Single(aGroup => aGroup.PlanUUID == _Copy1);
            Assert.Equal((ETagType.Add, ETagType.Delete), (_Group.Tag, BGroup.GetByIndex(this._Conn, 10).Tag));
            MPhone _Phone = BPhone.GetList(this._Conn, null, null, null).Single(aPhone => aPhone.UUID != 20);
            Assert.Equal((_Group.UUID, "400", ETagType.Add), (_Phone.GroupUUID, _Phone.Num, _Phone.Tag));
            Assert.Contains(_Copy1, _GridAdded);
        }
    }
}
