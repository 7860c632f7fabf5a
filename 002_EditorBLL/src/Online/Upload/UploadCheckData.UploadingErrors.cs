/*
 * Queues upload error checks as jobs on taskCommand.Pool and builds reader callbacks that validate
 * plan and group rows. Each queued job runs one batch check over the given UUID list, then
 * advances the shared processedCount and reports it against totalCount. ProcessPlanRows and
 * ProcessGroupRows return callbacks that turn each row into a model and act on its Tag. Add and
 * Update rows are validated, with failures sent to ReportErrorItem and passing rows to
 * SetCorrectRow. Delete rows go straight to SetCorrectRow, and a failed new plan's UUID in
 * idNameMap makes the group reader skip that plan's groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Editor.BLL.Factory;
using Editor.Domain.SQL.Enum;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.BLL.EditorDB;
using Pro.Common;
using Editor.Domain.Common.Upload;
using System.Collections.Concurrent;
using Editor.Domain.SQL.Model;
using System.Data.Common;
using CsvHelper;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadCheckData
    {
        #region 上传中报错
        /// <summary>
        /// Queues six jobs, each running a different batch check over the same plan UUID list; the
        /// method adds the jobs and does not itself wait on any of them.
        /// </summary>
        private void UploadingCheck( List<long> aPlanUuids)
        {
            taskCommand.Pool.Add(() =>
            {
                // The counter is bumped only after the batch returns, so the progress step marks a
                // finished check rather than a started one.
                ProcessChunksParallel(aPlanUuids);
                MyTools.CountIncrement(ref processedCount);
                // Reporting after the increment makes the value include this job; for example,
                // with processedCount at 4 and totalCount at 20, the report is 5 of 20.
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessCheckBatches(aPlanUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessSubtaskBatches(aPlanUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches2(aPlanUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessShortBatches(aPlanUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aPlanUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
        }
        /// <summary>
        /// Queues eleven jobs that call ProcessPlanBatches on the same plan UUID list, one job per
        /// EDataType from Idea through Image.
        /// </summary>
        private void UploadingError( List<long> aPlanUuids)
        {
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.Idea);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.Keyword);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.Sublink);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.Links);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.Phone);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.Lists);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                // Each job captures the same list instance, so the batch checks share it rather
                // than receiving separate lists.
                ProcessPlanBatches(aPlanUuids, EDataType.Windows);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.MobileShortSublinks);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.PCShortSublinks);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.Guides);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches(aPlanUuids, EDataType.Image);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
        }
        /// <summary>
        /// 上传错误检查-方案组
        /// </summary>
        private void UploadingError_Group( List<long> aGroupUuids)
        {
            // Queues eleven jobs, each running a different batch check over the group UUID list,
            // with the same increment-then-report step after each.
            taskCommand.Pool.Add(() =>
            {
                ScanIdeaBatches(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ValidateSublinkBatches(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPhoneBatches(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGuideLinkBatches(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessChunks(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessChunksBatch(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessIdBatches(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessTaskBatches(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessPlanBatches2(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessSublinkBatches(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                // This call passes only the group UUIDs, so it uses a different ProcessPlanBatches
                // overload from the typed calls in the plan-level method.
                ProcessPlanBatches(aGroupUuids);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
        }
        /// <summary>
        /// 按数据类型的错误核查-方案组
        /// </summary>
        private void UploadingError( List<long> aGroupUuid, bool aLable)
        {
            // Queues eleven jobs, one per EDataType from Idea through Image, each calling the
            // typed ProcessGroupBatches over the group UUID list; the bool only selects this
            // overload and is not read in the body.
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Idea);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Keyword);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Sublink);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Links);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Phone);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Lists);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Windows);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.MobileShortSublinks);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.PCShortSublinks);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Guides);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
            taskCommand.Pool.Add(() =>
            {
                ProcessGroupBatches(aGroupUuid, EDataType.Image);
                MyTools.CountIncrement(ref processedCount);
                taskCommand.ReportValue(processedCount, totalCount, null);
            });
        }
        #endregion

        #region 读取核查
        /// <summary>
        /// 核查读取的方案组
        /// </summary>
        private Action<DbDataReader> ProcessGroupRows(SqlColumn[] _SqlColumn, EUploadDataType _DataType)
        {
            // The returned callback does nothing until it is handed a reader; the column array and
            // the upload data type are captured for every row it reads.
            return (_Reader) =>
            {
                // Reads until the reader is exhausted, so an empty result set produces no
                // progress, errors or correct rows.
                while (_Reader.Read())
                {
                    // Rows advance the shared counter only when the whole selection is groups, so
                    // progress counts both finished jobs and read rows in that case.
                    if (selectResult.DataType == EDataType.Group)
                    {
                        MyTools.CountIncrement(ref processedCount);
                    }
                    // A fresh model per row keeps values from a previous row from carrying into
                    // this one.
                    MGroup _Group = new MGroup();
                    BGroup.ReaderToModel(_Reader, _Group, _SqlColumn);
                    // A group whose PlanUUID is in idNameMap belongs to a plan that failed
                    // validation as a new plan, so it is only reported as progress and never
                    // validated or marked correct; this depends on the plan rows being read before
                    // these group rows.
                    if (idNameMap.ContainsKey(_Group.PlanUUID))
                    {
                        ReportEmptyProgress(_DataType);
                        continue;
                    }
                    // Tags other than Add, Update and Delete match no case, so such rows are read
                    // and ignored.
                    switch (_Group.Tag)
                    {
                        case ETagType.Add:
                            {
                                UploadCheckErrorItem _Error;
                                if (!ValidateGroup(_DataType, _Group, out _Error))
                                {
                                    // A failed new group is recorded under its own UUID, with a
                                    // display string built from the type's binder data, string 790
                                    // and the group name.
                                    idNameMap[_Group.UUID] = string.Concat(_DataType.GetAttachBinderData(), StringTable.StringTable.GetString(790), _Group.Name);
                                    ReportErrorItem(_DataType, _Error);
                                    // This break leaves the switch, so a failed row never reaches
                                    // SetCorrectRow below.
                                    break;
                                }
                                // A passing new group is marked correct with its own UUID, 0L in
                                // the fourth position and its owning plan's UUID in the fifth.
                                SetCorrectRow(_DataType, ETagType.Add, _Group.UUID, 0L, _Group.PlanUUID);
                            }
                            break;
                        // A failed update is reported but not added to idNameMap, so other rows
                        // are not skipped because of it.
                        case ETagType.Update:
                            {
                                UploadCheckErrorItem _Error;
                                if (!ValidateGroup(_DataType, _Group, out _Error))
                                {
                                    ReportErrorItem(_DataType, _Error);
                                    break;
                                }
                                SetCorrectRow(_DataType, ETagType.Update, _Group.UUID, 0L, _Group.PlanUUID);
                            }
                            break;
                        // Deletions are marked correct without validation, since no content of a
                        // deleted group is checked here.
                        case ETagType.Delete:
                            SetCorrectRow(_DataType, ETagType.Delete, _Group.UUID, 0L, _Group.PlanUUID);
                            break;
                    }
                }
            };
        }
        /// <summary>
        /// 核查读取的方案
        /// </summary>
        private Action<DbDataReader> ProcessPlanRows(SqlColumn[] _SqlColumn, EUploadDataType _DataType)
        {
            // Works like the group callback, but without the idNameMap skip, since plans are the
            // parents checked against.
            return (_Reader) =>
            {
                while (_Reader.Read())
                {
                    // The counter advances per row only when the selection is plans, mirroring the
                    // group case.
                    if (selectResult.DataType == EDataType.Plan)
                    {
                        MyTools.CountIncrement(ref processedCount);
                    }
                    MPlan _Plan = new MPlan();
                    BPlan.ReaderToModel(_Reader, _Plan, _SqlColumn);
                    switch (_Plan.Tag)
                    {
                        case ETagType.Add:
                            {
                                UploadCheckErrorItem _Error;
                                // For new plans, ReportErrorItem runs before the idNameMap write,
                                // and that write is what makes the group callback skip this plan's
                                // groups.
                                if (!ValidatePlan(_DataType, _Plan, out _Error))
                                {
                                    ReportErrorItem(_DataType, _Error);
                                    // The key is the plan's own UUID, which is the value the group
                                    // callback compares against each group's PlanUUID.
                                    idNameMap[_Plan.UUID] = string.Concat(_DataType.GetAttachBinderData(), StringTable.StringTable.GetString(790), _Plan.Name);
                                }
                                else
                                {
                                    // Plans are marked correct with 0L in both id positions after
                                    // the UUID, unlike groups, which pass their plan's UUID in the
                                    // fifth position.
                                    SetCorrectRow(_DataType, ETagType.Add, _Plan.UUID, 0L, 0L);
                                }
                            }
                            break;
                        case ETagType.Update:
                            {
                                UploadCheckErrorItem _Error;
                                if (!ValidatePlan(_DataType, _Plan, out _Error))
                                {
                                    // An updated plan that fails is only reported, so its existing
                                    // groups are still validated normally.
                                    ReportErrorItem(_DataType, _Error);
                                }
                                else
                                {
                                    SetCorrectRow(_DataType, ETagType.Update, _Plan.UUID, 0L, 0L);
                                }
                            }
                            break;
                        case ETagType.Delete:
                            // Deletions are marked correct without validation.
                            SetCorrectRow(_DataType, ETagType.Delete, _Plan.UUID, 0L, 0L);
                            break;
                    }
                }
            };
        }
        #endregion

        #region 上传时的预处理
        /// <summary>
        /// Returns a callback that captures the data type and runs CheckUploadTags only when it is
        /// later called with a task UUID list.
        /// </summary>
        private Action<List<long>> UploadingPre(EDataType aType)
        {
            return (taskUuid) =>
            {
                CheckUploadTags(taskUuid, aType);
            };
        }
        /// <summary>
        /// Same deferred shape as UploadingPre, but calls CheckUploadTagsExceptGroup with the
        /// captured type and the list passed in.
        /// </summary>
        private Action<List<long>> UploadingPre_Reflush(EDataType aType)
        {
            return (taskUuid) =>
            {
                CheckUploadTagsExceptGroup(taskUuid, aType);
            };
        }
        /// <summary>
        /// Same deferred shape again, calling CheckUploadTagsFromType with the captured type and
        /// the supplied task UUID list.
        /// </summary>
        private Action<List<long>> UploadingPre_Line(EDataType aType)
        {
            return (taskUuid) =>
            {
                CheckUploadTagsFromType(taskUuid, aType);
            };
        }
        #endregion
    }
}
