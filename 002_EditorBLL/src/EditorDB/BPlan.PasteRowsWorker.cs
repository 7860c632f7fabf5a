/*
 * Copies every plan whose UUID is in the given list, together with everything pasted under it, as
 * part of a paste task. It reads the requested plans in one query. For each row it creates a new
 * UUID, copies the database row under that UUID and registers the copy with the grid and tree
 * agents. It then pastes the plan's children under the new UUID through BGroup.ParentPaste and
 * reports progress. The task-wide _TaskResult flag, the progress counters and the DeleteContext
 * resources are shared with the rest of the task, and any failure is reported only by clearing
 * _TaskResult.
 */
namespace Editor.BLL.EditorDB
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using Bootstrap2;
    using Editor.BLL.Factory;
    using Editor.DalInterface.Basic;
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Enum;
    using Editor.Domain.SQL.Model;
    using Pro.Common;

    public partial class BPlan
    {
        private sealed partial class PasteCutTaskState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void PasteRows(List<long> taskUuid)
            {
                try
                {
                    // A failure in an earlier step of the same task leaves _TaskResult false, so
                    // nothing is copied here.
                    if (!_TaskResult)
                    {
                        return;
                    }
                    if (DeleteContext.aComm.IsCancel)
                    {
                        return;
                    }
                    List<SqlWhere> iWhereList = new List<SqlWhere>();
                    // A single contain condition on the UUID column lets one query return every
                    // requested plan instead of one query per UUID.
                    SqlWhere iWhere = BPlan.PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, taskUuid);
                    iWhereList.Add(iWhere);
                    DbCommand iCmd = BPlan.PlanDal.GetSelectCommand(DeleteContext._DBHelper.Conn, iWhereList, null, null, _SelectColumns);
                    using (DbDataReader iReader = BPlan.PlanDal.ExecuteReader(iCmd))
                    {
                        // A null reader copies nothing and leaves _TaskResult as it was.
                        if (iReader != null)
                        {
                            while (iReader.Read())
                            {
                                // These checks run again before each row, so a failed child paste
                                // on the previous row or a cancel stops the loop; rows already
                                // copied stay in the database.
                                if (!_TaskResult)
                                {
                                    return;
                                }
                                if (DeleteContext.aComm.IsCancel)
                                {
                                    return;
                                }
                                MPlan iPlan = new MPlan();
                                BPlan.ReaderToModel(iReader, iPlan, _SelectColumns);
                                // Each copied plan gets its own fresh UUID from the task's key,
                                // and its children are later pasted under that UUID.
                                long iNewUuid = GuidFactory.GetGuid(DeleteContext.aKey);
                                DbCommand iCopyCmd = BPlan.PlanDal.GetCopyCommand(DeleteContext._DBHelper.Conn, iPlan.UUID, iNewUuid);
                                BPlan.PlanDal.ExecuteNonQuery(iCopyCmd);
                                DeleteContext._GridAgent.Add(EDataType.Plan, -1L, iNewUuid);
                                DeleteContext._TreeAgent.Add(EDataType.Plan, -1L, iNewUuid, 0L, iPlan.Name, EPause.enable);
                                // A failed child paste marks the task failed, but this row still
                                // counts toward progress; the loop only stops at the next row's
                                // check.
                                if (!BGroup.ParentPaste(DeleteContext.aComm, DeleteContext._DBHelper.Conn, DeleteContext.aKey, DeleteContext._GridAgent, DeleteContext._TreeAgent, DeleteContext._TreeStatus, CopyCutPasteType.Copy, iPlan.UUID, iNewUuid, 0L))
                                {
                                    _TaskResult = false;
                                }
                                DeleteContext._TreeStatus.Add(EDataType.Plan, -1L);
                                // The shared counter is incremented by reference and then reported
                                // against the total, for example 3 of 10 after the third plan.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                DeleteContext.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        }
                    }
                }
                catch (Exception iex)
                {
                    // Any exception is logged and recorded in _TaskResult rather than rethrown, so
                    // callers must check the flag.
                    ServiceLocator.GetLogParent().Print.Error(iex);
                    _TaskResult = false;
                }
            }
        }
    }
}
