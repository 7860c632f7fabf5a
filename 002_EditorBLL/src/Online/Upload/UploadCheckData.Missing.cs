using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Upload;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传检查中各部分调用而未声明的成员：读取上下文、按类型转发与十一步检查（写自调用方与 .11 的同名步骤）
    /// </summary>
    public partial class UploadCheckData
    {
        #region 进度
        /// <summary>
        /// 执行一步检查，完成后进度加一并报告
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RunStep(Action aStep)
        {
            aStep();
            MyTools.CountIncrement(ref processedCount);
            taskCommand.ReportValue(processedCount, totalCount, null);
        }

        /// <summary>
        /// 计划下的子链：按计划分批读取并检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ProcessSublinkPlanBatches(List<long> aPlanUuids)
        {
            try
            {
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aPlanUuids, Editor.Domain.Config.EditorConfig.TaskCount), _SendData_Sublink3);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 计划下的创意：按计划分批读取并检查
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ProcessIdeaPlanBatches(List<long> aPlanUuids)
        {
            try
            {
                System.Threading.Tasks.Parallel.ForEach(Editor.Domain.Common.TaskSplitHelper<long>.SplitCollectionsByPer(aPlanUuids, Editor.Domain.Config.EditorConfig.TaskCount), idl =>
                {
                    LoadIdeas(new List<SqlWhere> { DalFactory.EditorDB.Idea.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.OR, Editor.Domain.EditorDB.JW_Idea.PlanUUID, idl) });
                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        #region 读取上下文
        private sealed class GroupDataContext
        {
            public UploadCheckData Owner;
            public EUploadDataType _DataType;
            public SqlColumn[] _SqlColumn;

            internal void ProcessGroupRows(DbDataReader _Reader)
            {
                Owner.ProcessGroupRows(_SqlColumn, _DataType)(_Reader);
            }
        }

        private sealed class PlanDataContext
        {
            public UploadCheckData Owner;
            public EUploadDataType _DataType;
            public SqlColumn[] _SqlColumn;

            internal void ProcessPlanRows(DbDataReader _Reader)
            {
                Owner.ProcessPlanRows(_SqlColumn, _DataType)(_Reader);
            }
        }

        private sealed class UploadTagCriteria
        {
            public EDataType aType;
        }

        private sealed partial class TagUuidLoader
        {
            public UploadTagCriteria Criteria;
            public ConcurrentDictionary<long, long> _PlanUUID;
            public ConcurrentDictionary<long, long> _GroupUUID;
            public SqlColumn[] _SqlColumn;
            public DBHelper _Helper;
            public IDbDataReaderCallBack ReaderCallback;
        }
        #endregion

        #region 按类型转发（每批）
        private sealed class GroupCheckForwarder
        {
            public UploadCheckData Owner;
            public EDataType aType;

            internal void ForwardGroupCheck(List<long> aBatch)
            {
                Owner.UploadingPre(aType)(aBatch);
            }
        }

        private sealed class DataSyncForwarder
        {
            public UploadCheckData Owner;
            public EDataType aType;

            internal void ForwardDataSync(List<long> aBatch)
            {
                Owner.UploadingPre_Reflush(aType)(aBatch);
            }
        }

        private sealed class DataBatchContext
        {
            public UploadCheckData Owner;
            public EDataType aType;

            internal void ForwardPlanCheck(List<long> aBatch)
            {
                Owner.UploadingPre_Line(aType)(aBatch);
            }
        }
        #endregion

        #region 十一步检查（各步同 .11 的 UploadingCheck / UploadingError / UploadingError_Group）
        private sealed class PlanTaskContext
        {
            public UploadCheckData Owner;
            public List<long> aPlanUuids;

            void Check(EDataType aType) { Owner.RunStep(() => Owner.ProcessPlanBatches(aPlanUuids, aType)); }
            internal void CheckPlanTypeOne() { Check(EDataType.Idea); }
            internal void CheckPlanTypeTwo() { Check(EDataType.Keyword); }
            internal void CheckPlanTypeThree() { Check(EDataType.Sublink); }
            internal void CheckPlanTypeFour() { Check(EDataType.Links); }
            internal void CheckPlanTypeFive() { Check(EDataType.Phone); }
            internal void CheckPlanTypeSix() { Check(EDataType.Lists); }
            internal void CheckPlanTypeSeven() { Check(EDataType.Windows); }
            internal void CheckPlanTypeEight() { Check(EDataType.MobileShortSublinks); }
            internal void CheckPlanTypeNine() { Check(EDataType.PCShortSublinks); }
            internal void CheckPlanTypeTen() { Check(EDataType.Guides); }
            internal void CheckPlanTypeEleven() { Check(EDataType.Image); }
        }

        private sealed class GroupTaskContext
        {
            public UploadCheckData Owner;
            public List<long> aGroupUuid;

            void Check(EDataType aType) { Owner.RunStep(() => Owner.ProcessGroupBatches(aGroupUuid, aType)); }
            internal void CheckGroupTypeOne() { Check(EDataType.Idea); }
            internal void CheckGroupTypeTwo() { Check(EDataType.Keyword); }
            internal void CheckGroupTypeThree() { Check(EDataType.Sublink); }
            internal void CheckGroupTypeFour() { Check(EDataType.Links); }
            internal void CheckGroupTypeFive() { Check(EDataType.Phone); }
            internal void CheckGroupTypeSix() { Check(EDataType.Lists); }
            internal void CheckGroupTypeSeven() { Check(EDataType.Windows); }
            internal void CheckGroupTypeEight() { Check(EDataType.MobileShortSublinks); }
            internal void CheckGroupTypeNine() { Check(EDataType.PCShortSublinks); }
            internal void CheckGroupTypeTen() { Check(EDataType.Guides); }
            internal void CheckGroupTypeEleven() { Check(EDataType.Image); }
        }

        private sealed partial class PlanUploadRunner
        {
            internal void CheckPlanStepOne() { Owner.RunStep(() => Owner.ProcessChunksParallel(aPlanUuids)); }
            internal void CheckPlanStepTwo() { Owner.RunStep(() => Owner.ProcessCheckBatches(aPlanUuids)); }
            internal void CheckPlanStepThree() { Owner.RunStep(() => Owner.ProcessSubtaskBatches(aPlanUuids)); }
            internal void CheckPlanStepFour() { Owner.RunStep(() => Owner.ProcessGroupBatches2(aPlanUuids)); }
            internal void CheckPlanStepFive() { Owner.RunStep(() => Owner.ProcessShortBatches(aPlanUuids)); }
            internal void CheckPlanStepSix() { Owner.RunStep(() => Owner.ProcessGroupBatches(aPlanUuids)); }
        }

        private sealed class GroupCheckRunner
        {
            public UploadCheckData Owner;
            public List<long> aGroupUuids;

            internal void CheckGroupStepOne() { Owner.RunStep(() => Owner.ScanIdeaBatches(aGroupUuids)); }
            internal void CheckGroupStepTwo() { Owner.RunStep(() => Owner.ValidateSublinkBatches(aGroupUuids)); }
            internal void CheckGroupStepThree() { Owner.RunStep(() => Owner.ProcessPhoneBatches(aGroupUuids)); }
            internal void CheckGroupStepFour() { Owner.RunStep(() => Owner.ProcessGuideLinkBatches(aGroupUuids)); }
            internal void CheckGroupStepFive() { Owner.RunStep(() => Owner.ProcessChunks(aGroupUuids)); }
            internal void CheckGroupStepSix() { Owner.RunStep(() => Owner.ProcessChunksBatch(aGroupUuids)); }
            internal void CheckGroupStepSeven() { Owner.RunStep(() => Owner.ProcessIdBatches(aGroupUuids)); }
            internal void CheckGroupStepEight() { Owner.RunStep(() => Owner.ProcessTaskBatches(aGroupUuids)); }
            internal void CheckGroupStepNine() { Owner.RunStep(() => Owner.ProcessPlanBatches2(aGroupUuids)); }
            internal void CheckGroupStepTen() { Owner.RunStep(() => Owner.ProcessSublinkBatches(aGroupUuids)); }
            internal void CheckGroupStepEleven() { Owner.RunStep(() => Owner.ProcessPlanBatches(aGroupUuids)); }
        }
        #endregion
    }
}
