/*
 * Checks uploaded list, link and short-sublink records for stored error states, and runs batched,
 * parallel follow-up checks over ID lists and the plans and groups above them. The Read*UploadData
 * methods stream rows from a query, run the matching Validate*Record method on each row, and pass
 * each failed row's error item to ReportErrorItem. The Validate*Record methods pick one error per
 * record: conflict status wins over repeat status, and repeat status wins over the first entry of
 * the LocalStatus JSON. The Process*IdsWithParents methods first call a Collect*ParentIds method,
 * which gathers the distinct plan and group IDs and checks plans before groups. Only after that do
 * they fan the original IDs out to per-batch send methods. Every method catches and logs its own
 * exceptions, so a failure ends that method's work without reaching its caller.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text;
using Editor.Domain.Common.Upload;
using Editor.Domain.EditorDB;
using System.Threading.Tasks;
using Editor.Domain.Config;

using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.BLL.EditorDB;

using Editor.Domain.Common.StringCache;
using System.Linq;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Model;
using System.Data;
using Editor.Domain.SQL;
using Pro.Common;
using Editor.Domain;
using Bootstrap2;
namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 检查上传数据是否符合要求的业务实现类。
    /// 
    /// 功能：检查上传数据是否符合要求，如不符合需后续进行本地化处理
    /// </summary>
    public partial class UploadCheckData
    {
        #region 验证创意
        /// <summary>
        /// 多线程方法，分批处理待验证的数据
        /// </summary>
        /// <param name="sublistIds"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessIdBatches(List<long> sublistIds)
        {
            // Parallel.ForEach rethrows a failure from any batch as an AggregateException once the
            // running batches finish, and batches not yet started are skipped. This catch logs
            // that exception, so some batches may have been sent and others not.
            try
            {
                // SplitCollectionsByPer cuts the ID list into sublists according to
                // EditorConfig.TaskCount. Each sublist becomes one parallel iteration, so
                // _SendData_ShortSublink2 can run on several threads at once and must tolerate
                // that.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(sublistIds,
                    EditorConfig.TaskCount), __sublistIds =>
                    {
                        _SendData_ShortSublink2(__sublistIds);
                    });
            }
            catch (Exception ex)
            {
                // Logging here instead of rethrowing means the caller cannot tell whether every
                // batch was processed.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 多线程方法，分批处理待验证的数据
        /// </summary>
        /// <param name="adgroupIds"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessCheckBatches(List<long> adgroupIds)
        {
            // Same batching pattern as ProcessIdBatches. Only the per-batch handler differs: here
            // it is _SendData_ShortSublink3.
            try
            {
                // Each sublist produced from EditorConfig.TaskCount is handed to
                // _SendData_ShortSublink3 on a worker thread. All of them run concurrently with
                // one another.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(adgroupIds,
                    EditorConfig.TaskCount), __adgroupIds =>
                    {
                        _SendData_ShortSublink3(__adgroupIds);
                    });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 读取明细数据，保存验证结果
        /// </summary>
        /// <param name="whereList">查询条件</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadListUploadData(List<SqlWhere> whereList)
        {
            // Rows are checked and reported one at a time while the reader is open, so nothing is
            // collected in memory first. Errors are reported as they are found, not in one batch
            // at the end.
            try
            {
                /** 读取明细是否允许提交 */
                bool _HasPermission = Permission_AdvancedCreative();
                // The same type value goes both to ValidateListRecord and to ReportErrorItem, so
                // the error item and the report carry the same upload type.
                EUploadDataType _DataType = EUploadDataType.Lists;
                // The same column array is passed to GetDataReader and to ReaderToModel below. Any
                // column the validation reads has to be added to this one array.
                SqlColumn[] _SqlColumn = new SqlColumn[] { 				new SqlColumn{ColumnName=StringTable.StringTable.GetString(19130)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19108)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(12488)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19150)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19160)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19186)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19214)}			};
                // The query runs under taskCommand.Key with the caller's conditions. The two null
                // arguments are passed through unchanged, and the callback receives the open
                // reader.
                BLists.GetDataReader(taskCommand.Key,
                    whereList, null, null, _Reader =>
                    {
                        // Read returns false once the result set is exhausted, so an empty result
                        // calls neither the validator nor ReportErrorItem.
                        while (_Reader.Read())
                        {
                            // A new model is built for each row, so no values from the previous
                            // row can leak into the next validation.
                            MLists m = new MLists();
                            BLists.ReaderToModel(_Reader, m, _SqlColumn);
                            /** 设置验证结果 */
                            UploadCheckErrorItem _UploadError;
                            // A false result means the row carries an error, and _UploadError then
                            // holds its code and description. A true result, including when
                            // validation is switched off, reports nothing.
                            if (!ValidateListRecord(_DataType, m,
                                out _UploadError))
                            {
                                // An exception inside ValidateListRecord also returns false, so
                                // that row is still reported, with whatever _UploadError held when
                                // the exception occurred.
                                ReportErrorItem(_DataType, _UploadError);
                            }

                        }
                    }, _SqlColumn);
            }
            catch (Exception ex)
            {
                // An exception while reading stops the loop, so rows after the failing one are
                // neither validated nor reported.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 检查是否存在错误信息
        /// </summary>
        /// <param name="_DataType"></param>
        /// <param name="m"></param>
        /// <param name="_ErrorTip"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateListRecord(Domain.CommEnum.EUploadDataType _DataType, Domain.EditorDB.MLists m, out Domain.Common.Upload.UploadCheckErrorItem _ErrorTip)
        {
            // The out parameter is assigned before anything else, so the early return below leaves
            // it null rather than unassigned.
            _ErrorTip = null;
            try
            {
                // When EditorConfig.IgnoreValidate is 1, every record passes and _ErrorTip stays
                // null. Any other value, including 0, runs the checks.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }

                // _CanSet records that an error has already been chosen. Each later check tests
                // it, so only the first matching status fills the error item.
                bool _CanSet = false;
                // The error item is allocated before any check. A record with no error therefore
                // returns true with a non-null but empty item, which the caller ignores.
                _ErrorTip = new Domain.Common.Upload.UploadCheckErrorItem();
                // DataType comes from the value the caller passed in. Name is always taken from
                // EUploadDataType.Lists, whatever _DataType was.
                _ErrorTip.DataType = stringReference.GetReference(_DataType.GetAttachBinderData());
                _ErrorTip.Name = stringReference.GetReference(Domain.CommEnum.EUploadDataType.Lists.GetAttachBinderData());

                // Conflict status is checked first. For example, a record with a non-Default
                // ConflictsStatus and RepeatStatus 5 reports the conflict code, and the repeat
                // status is never looked at.
                if (!_CanSet && m.ConflictsStatus != EConflictsStatus.Default)
                {
                    _ErrorTip.Code = (long)m.ConflictsStatus;
                    _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult((long)m.ConflictsStatus).Message);
                    _CanSet = true;
                }
                // Repeat status is used only when there is no conflict. A RepeatStatus of 0 means
                // no repeat error and falls through to the LocalStatus check.
                if (!_CanSet && m.RepeatStatus != 0)
                {
                    _ErrorTip.Code = m.RepeatStatus;
                    _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult(m.RepeatStatus).Message);
                    _CanSet = true;
                }
                // LocalStatus is consulted last, and only when it is neither null nor empty. A
                // record whose conflict and repeat statuses are clean and whose LocalStatus is
                // empty passes.
                if (!_CanSet && !string.IsNullOrEmpty(m.LocalStatus))
                {
                    // LocalStatus holds a JSON array of LocalStatusModel entries. A malformed
                    // string throws, which the catch below turns into a false result.
                    List<LocalStatusModel> _LocalStatusModelSub = Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(m.LocalStatus);
                    // Only the first entry's ErrorCode is used. For example, entries with codes 3
                    // and 7 yield Code 3. A null result or an empty array ("[]") leaves the record
                    // passing.
                    if (_LocalStatusModelSub != null && _LocalStatusModelSub.Count > 0)
                    {
                        _ErrorTip.Code = _LocalStatusModelSub[0].ErrorCode;
                        _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult(_LocalStatusModelSub[0].ErrorCode).Message);
                        _CanSet = true;
                    }
                }
                // A false result here means exactly one of the three checks above filled Code and
                // Desc.
                if (_CanSet)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                // An exception counts as a failed check, so the caller reports the record instead
                // of letting it pass silently.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 线程方法，遍历数据，进行级联验证
        /// </summary>
        /// <param name="checkList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessListIdsWithParents(List<long> checkList)
        {
            // The order matters: the parent plans and groups are collected and checked before the
            // item batches below are started.
            try
            {
                // This call returns only after its own parallel loop and its plan and group checks
                // have finished, because Parallel.ForEach blocks until all iterations are done.
                CollectListParentIds(checkList);
                // The same checkList is split again here. Each sublist is passed to
                // _SendData_SiteLink concurrently.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(checkList,
                    EditorConfig.TaskCount), __sublistIds =>
                    {
                        _SendData_SiteLink(__sublistIds);
                    });
            }
            catch (Exception ex)
            {
                // A failure in CollectListParentIds is logged inside that method, so the batches
                // below still run. Only exceptions from this method's own loop reach this catch.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 线程方法，遍历所有存在冲突的数据，查询存在冲突的层级关系
        /// </summary>
        /// <param name="checkList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectListParentIds(List<long> checkList)
        {
            try
            {
                // Concurrent dictionaries are needed because several batches add entries at once.
                // Only the keys are used afterwards, so each key acts as one distinct group ID or
                // plan ID.
                ConcurrentDictionary<long, long> _DicParentGroup = new ConcurrentDictionary<long, long>();
                ConcurrentDictionary<long, long> _DicParentPlan = new ConcurrentDictionary<long, long>();
                // The batches are built once and shared by the parallel loop. Each batch becomes
                // one query, which keeps the size of each query's ID list bounded.
                var dus = TaskSplitHelper<long>.SplitCollectionsByPer(checkList,
                    EditorConfig.TaskCount);
                // Three columns are read here, which is fewer than in ReadListUploadData. The same
                // array goes to the query and to ReaderToModel, so the model is filled only from
                // these columns.
                SqlColumn[] _SqlColumn = new SqlColumn[] { 				new SqlColumn{ColumnName=StringTable.StringTable.GetString(19108)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19130)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19150)}			};
                // Each batch runs its own query and reader on a worker thread. The loop finishes
                // only after every batch's rows have been read.
                Parallel.ForEach(dus, __sublinkIds =>
                {
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    // The condition restricts the query to the batch's IDs, matched against
                    // JW_Links.UUID.
                    whereList.Add(Factory.DalFactory.EditorDB.Links.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Links.UUID, __sublinkIds));

                    BLinks.GetDataReader(taskCommand.Key,
                       whereList, null, null, _Reader =>
                       {
                           while (_Reader.Read())
                           {
                               MLinks m = new MLinks();
                               BLinks.ReaderToModel(_Reader, m, _SqlColumn);
                               // Only the first row seen for a group is recorded, so duplicates
                               // collapse to one key. For example, rows (UUID 11, group 5, plan
                               // 2), (UUID 12, group 5, plan 2) and (UUID 13, group 6, plan 2)
                               // give group keys 5 and 6 and plan key 2.
                               if (!_DicParentGroup.ContainsKey(m.GroupUUID))
                               {
                                   _DicParentGroup[m.GroupUUID] = m.UUID;
                               }
                               // The stored value is the group of the first row seen for that
                               // plan, but only the plan keys are passed on below.
                               if (!_DicParentPlan.ContainsKey(m.PlanUUID))
                               {
                                   _DicParentPlan[m.PlanUUID] = m.GroupUUID;
                               }
                           }
                       }, _SqlColumn);
                });
                // Plans are checked before groups. An empty input list, or one with no matching
                // rows, skips both calls.
                if (_DicParentPlan != null && _DicParentPlan.Count > 0)
                {
                    // Keys.ToList takes a snapshot after all batches have finished, so the list is
                    // not changed while CheckGroupsInParallel runs.
                    CheckGroupsInParallel(_DicParentPlan.Keys.ToList());
                }
                if (_DicParentGroup != null && _DicParentGroup.Count > 0)
                {
                    // Distinct group IDs go to ScanGroupBatches only after CheckGroupsInParallel
                    // has returned.
                    ScanGroupBatches(_DicParentGroup.Keys.ToList());
                }
            }
            catch (Exception ex)
            {
                // If CheckGroupsInParallel throws, ScanGroupBatches is skipped, because both calls
                // sit inside this single try.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 多线程方法，分批处理待验证的数据
        /// </summary>
        /// <param name="sublinkIds"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessTaskBatches(List<long> sublinkIds)
        {
            try
            {
                // Same batching pattern as the methods above. Each sublist is handed to
                // _SendData_SiteLink2 on a parallel worker.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(sublinkIds,
                    EditorConfig.TaskCount), __sublinkIds =>
                    {
                        _SendData_SiteLink2(__sublinkIds);
                    });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 多线程方法，分批处理待验证的数据
        /// </summary>
        /// <param name="sublinkIds"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessSubtaskBatches(List<long> sublinkIds)
        {
            try
            {
                // Each sublist is handed to _SendData_SiteLink3. Batches run concurrently, and a
                // failure is logged once for the whole loop.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(sublinkIds,
                    EditorConfig.TaskCount), __sublinkIds =>
                    {
                        _SendData_SiteLink3(__sublinkIds);
                    });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 读取链接数据，保存验证结果
        /// </summary>
        /// <param name="whereList">查询条件</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadLinkUploadData(List<SqlWhere> whereList)
        {
            // Same read-and-report flow as ReadListUploadData, applied to link rows through BLinks
            // and ValidateLinkRecord.
            try
            {
                /** 读取创意是否允许提交 */
                bool _HasPermission = Permission_AdvancedCreative();
                // EUploadDataType.Links is passed both to ValidateLinkRecord and to
                // ReportErrorItem, so the two agree on the type.
                EUploadDataType _DataType = EUploadDataType.Links;
                SqlColumn[] _SqlColumn = new SqlColumn[] { 				new SqlColumn{ColumnName=StringTable.StringTable.GetString(19130)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19108)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(12488)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19150)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19160)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19186)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19214)}			};
                // The query runs under taskCommand.Key, and each row is turned into a fresh MLinks
                // before validation.
                BLinks.GetDataReader(taskCommand.Key,
                      whereList, null, null, _Reader =>
                      {
                          while (_Reader.Read())
                          {
                              MLinks m = new MLinks();
                              BLinks.ReaderToModel(_Reader, m, _SqlColumn);
                              /** 设置验证结果 */
                              UploadCheckErrorItem _UploadError;
                              // A false result reports the row through ReportErrorItem. This
                              // includes the case where ValidateLinkRecord threw and logged an
                              // exception.
                              if (!ValidateLinkRecord(_DataType, m,
                                  out _UploadError))
                              {
                                  ReportErrorItem(_DataType, _UploadError);
                              }
                          }
                      }, _SqlColumn);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 检查是否存在错误信息
        /// </summary>
        /// <param name="_DataType">上传数据类型</param>
        /// <param name="m">数据</param>
        /// <param name="_ErrorTip">错误提示信息</param>
        /// <returns>无错误返回:True,有错误返回:False</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateLinkRecord(Domain.CommEnum.EUploadDataType _DataType, Domain.EditorDB.MLinks m, out Domain.Common.Upload.UploadCheckErrorItem _ErrorTip)
        {
            // Same precedence as ValidateListRecord: conflict first, then repeat, then the first
            // LocalStatus entry. Name is fixed to EUploadDataType.Links.
            _ErrorTip = null;
            try
            {
                // When EditorConfig.IgnoreValidate is 1, the method returns true and leaves
                // _ErrorTip null.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }

                bool _CanSet = false;
                _ErrorTip = new Domain.Common.Upload.UploadCheckErrorItem();
                _ErrorTip.DataType = stringReference.GetReference(_DataType.GetAttachBinderData());
                _ErrorTip.Name = stringReference.GetReference(Domain.CommEnum.EUploadDataType.Links.GetAttachBinderData());

                // A non-Default ConflictsStatus is used as the error code directly, and the two
                // checks below are then skipped.
                if (!_CanSet && m.ConflictsStatus != EConflictsStatus.Default)
                {
                    _ErrorTip.Code = (long)m.ConflictsStatus;
                    _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult((long)m.ConflictsStatus).Message);
                    _CanSet = true;
                }
                if (!_CanSet && m.RepeatStatus != 0)
                {
                    _ErrorTip.Code = m.RepeatStatus;
                    _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult(m.RepeatStatus).Message);
                    _CanSet = true;
                }
                // If the LocalStatus JSON fails to deserialize, the exception is caught below and
                // the link is reported as failed.
                if (!_CanSet && !string.IsNullOrEmpty(m.LocalStatus))
                {
                    List<LocalStatusModel> _LocalStatusModelAd = Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(m.LocalStatus);
                    if (_LocalStatusModelAd != null && _LocalStatusModelAd.Count > 0)
                    {
                        _ErrorTip.Code = _LocalStatusModelAd[0].ErrorCode;
                        _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult(_LocalStatusModelAd[0].ErrorCode).Message);
                        _CanSet = true;
                    }
                }
                if (_CanSet)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 遍历数据，进行级联验证
        /// </summary>
        /// <param name="checkList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessLinkIdsWithParents(List<long> checkList)
        {
            // Parents are collected and checked through PCShortSublinks rows first. Only after
            // that are the IDs sent in batches to _SendData_PCShortSublink.
            try
            {
                // This call blocks until its parallel reads and its plan and group checks are
                // done, because it has no asynchronous return.
                CollectLinkParentIds(checkList);
                // The original checkList, not the parent IDs, is what gets split and passed to
                // _SendData_PCShortSublink.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(checkList,
                    EditorConfig.TaskCount), __sublistIds =>
                    {
                        _SendData_PCShortSublink(__sublistIds);
                    });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 线程方法，遍历所有存在冲突的数据，查询存在冲突的层级关系
        /// </summary>
        /// <param name="checkList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectLinkParentIds(List<long> checkList)
        {
            try
            {
                ConcurrentDictionary<long, long> _DicParentGroup = new ConcurrentDictionary<long, long>();
                ConcurrentDictionary<long, long> _DicParentPlan = new ConcurrentDictionary<long, long>();
                var dus = TaskSplitHelper<long>.SplitCollectionsByPer(checkList,
                    EditorConfig.TaskCount);
                // Three columns are read, and the same array goes to the query and to
                // ReaderToModel for each MPCShortSublinks row.
                SqlColumn[] _SqlColumn = new SqlColumn[] { 				new SqlColumn{ColumnName=StringTable.StringTable.GetString(19108)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19130)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19150)}			};
                Parallel.ForEach(dus, __sublinkIds =>
                {
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    // Each batch's IDs are matched against JW_PCShortSublinks.UUID.
                    whereList.Add(Factory.DalFactory.EditorDB.PCShortSublinks.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_PCShortSublinks.UUID, __sublinkIds));
                    BPCShortSublinks.GetDataReader(taskCommand.Key,
                       whereList, null, null, _Reader =>
                       {
                           while (_Reader.Read())
                           {
                               MPCShortSublinks m = new MPCShortSublinks();
                               BPCShortSublinks.ReaderToModel(_Reader, m, _SqlColumn);
                               // The first row seen per group and per plan fixes each key, so
                               // repeated parents are collected only once across all batches.
                               if (!_DicParentGroup.ContainsKey(m.GroupUUID))
                               {
                                   _DicParentGroup[m.GroupUUID] = m.UUID;
                               }
                               if (!_DicParentPlan.ContainsKey(m.PlanUUID))
                               {
                                   _DicParentPlan[m.PlanUUID] = m.GroupUUID;
                               }
                           }
                       }, _SqlColumn);
                });
                // Distinct plan IDs are checked before distinct group IDs, and empty dictionaries
                // skip the calls.
                if (_DicParentPlan != null && _DicParentPlan.Count > 0)
                {
                    CheckGroupsInParallel(_DicParentPlan.Keys.ToList());
                }
                if (_DicParentGroup != null && _DicParentGroup.Count > 0)
                {
                    ScanGroupBatches(_DicParentGroup.Keys.ToList());
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 进行多线程处理，分批进行处理
        /// </summary>
        /// <param name="sublinkIds">待处理的ID列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessPlanBatches2(List<long> sublinkIds)
        {
            try
            {
                // Each sublist is processed by _SendData_PCShortSublink2 in parallel. Nothing is
                // returned to the caller, and failures are only logged.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(sublinkIds,
                    EditorConfig.TaskCount), __sublistIds =>
                    {
                        _SendData_PCShortSublink2(__sublistIds);
                    });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 进行多线程处理，分批进行处理
        /// </summary>
        /// <param name="sublinkIds">待处理的ID列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessGroupBatches2(List<long> sublinkIds)
        {
            try
            {
                // Each sublist is processed by _SendData_PCShortSublink3 in parallel, with the
                // same error handling as the batch methods above.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(sublinkIds,
                    EditorConfig.TaskCount), __sublistIds =>
                    {
                        _SendData_PCShortSublink3(__sublistIds);
                    });

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 读取子链接数据，保存验证结果
        /// </summary>
        /// <param name="whereList">查询条件</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadShortSublinkUploadData(List<SqlWhere> whereList)
        {
            // Same read-and-report flow as the list and link readers, applied to BPCShortSublinks
            // rows.
            try
            {
                /** 读取明细是否允许提交 */
                bool _HasPermission = Permission_AdvancedCreative();
                // EUploadDataType.PCShortSublinks tags both the validation result and the report
                // for these rows.
                EUploadDataType _DataType = EUploadDataType.PCShortSublinks;
                SqlColumn[] _SqlColumn = new SqlColumn[] { 				new SqlColumn{ColumnName=StringTable.StringTable.GetString(19130)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19108)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(12488)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19150)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19160)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19186)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19214)}			};
                BPCShortSublinks.GetDataReader(taskCommand.Key,
                    whereList, null, null, _Reader =>
                    {
                        while (_Reader.Read())
                        {
                            MPCShortSublinks m = new MPCShortSublinks();
                            BPCShortSublinks.ReaderToModel(_Reader, m, _SqlColumn);
                            /** 设置验证结果 */
                            UploadCheckErrorItem _UploadError;
                            // Only rows for which ValidateShortSublinkRecord returns false reach
                            // ReportErrorItem.
                            if (!ValidateShortSublinkRecord(_DataType, m,
                                out _UploadError))
                            {
                                ReportErrorItem(_DataType, _UploadError);
                            }
                        }
                    }, _SqlColumn);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 检查是否存在错误信息
        /// </summary>
        /// <param name="_DataType">上传数据类型</param>
        /// <param name="m">数据</param>
        /// <param name="_ErrorTip">错误提示信息</param>
        /// <returns>无错误返回:True,有错误返回:False</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateShortSublinkRecord(Domain.CommEnum.EUploadDataType _DataType, Domain.EditorDB.MPCShortSublinks m, out Domain.Common.Upload.UploadCheckErrorItem _ErrorTip)
        {
            // Same precedence as the other validators, with Name fixed to
            // EUploadDataType.PCShortSublinks.
            _ErrorTip = null;
            try
            {
                // When EditorConfig.IgnoreValidate is 1, every row passes and no error item is
                // built.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return true;
                }

                bool _CanSet = false;
                _ErrorTip = new Domain.Common.Upload.UploadCheckErrorItem();
                _ErrorTip.DataType = stringReference.GetReference(_DataType.GetAttachBinderData());
                _ErrorTip.Name = stringReference.GetReference(Domain.CommEnum.EUploadDataType.PCShortSublinks.GetAttachBinderData());

                // A conflict, when present, decides the code and description by itself.
                if (!_CanSet && m.ConflictsStatus != EConflictsStatus.Default)
                {
                    _ErrorTip.Code = (long)m.ConflictsStatus;
                    _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult((long)m.ConflictsStatus).Message);
                    _CanSet = true;
                }
                if (!_CanSet && m.RepeatStatus != 0)
                {
                    _ErrorTip.Code = m.RepeatStatus;
                    _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult(m.RepeatStatus).Message);
                    _CanSet = true;
                }
                // LocalStatus is deserialized only when conflict and repeat status are both clean.
                // Only the first entry decides the result.
                if (!_CanSet && !string.IsNullOrEmpty(m.LocalStatus))
                {
                    List<LocalStatusModel> _LocalStatusModelSub = Domain.Common.JsonHelper.Deserialize<List<LocalStatusModel>>(m.LocalStatus);
                    if (_LocalStatusModelSub != null && _LocalStatusModelSub.Count > 0)
                    {
                        _ErrorTip.Code = _LocalStatusModelSub[0].ErrorCode;
                        _ErrorTip.Desc = stringReference.GetReference(Domain.Error.ErrorManager.GetValidationResult(_LocalStatusModelSub[0].ErrorCode).Message);
                        _CanSet = true;
                    }
                }
                if (_CanSet)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 遍历数据，进行级联验证
        /// </summary>
        /// <param name="checkList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessShortSublinkIdsWithParents(List<long> checkList)
        {
            // MobileShortSublinks rows supply the parents. Plans and groups are checked before the
            // IDs go to _SendData_MobileShortSublink.
            try
            {
                // This call must finish before the batch loop below starts, which makes parent
                // checks run first for these rows too.
                CollectShortSublinkParentIds(checkList);
                // Each sublist of checkList is handed to _SendData_MobileShortSublink on a
                // parallel worker.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(checkList,
                    EditorConfig.TaskCount), __sublistIds =>
                    {
                        _SendData_MobileShortSublink(__sublistIds);
                    });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 线程方法，遍历所有存在冲突的数据，查询存在冲突的层级关系
        /// </summary>
        /// <param name="checkList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectShortSublinkParentIds(List<long> checkList)
        {
            try
            {
                ConcurrentDictionary<long, long> _DicParentGroup = new ConcurrentDictionary<long, long>();
                ConcurrentDictionary<long, long> _DicParentPlan = new ConcurrentDictionary<long, long>();
                var dus = TaskSplitHelper<long>.SplitCollectionsByPer(checkList,
                    EditorConfig.TaskCount);
                // Three columns are read, and the same array goes to the query and to
                // ReaderToModel for each MMobileShortSublinks row.
                SqlColumn[] _SqlColumn = new SqlColumn[] { 				new SqlColumn{ColumnName=StringTable.StringTable.GetString(19108)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19130)}				, new SqlColumn{ColumnName=StringTable.StringTable.GetString(19150)}			};
                Parallel.ForEach(dus, __sublinkIds =>
                {
                    List<SqlWhere> whereList = new List<SqlWhere>();
                    // Each batch's IDs are matched against JW_MobileShortSublinks.UUID.
                    whereList.Add(Factory.DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, __sublinkIds));
                    BMobileShortSublinks.GetDataReader(taskCommand.Key,
                       whereList, null, null, _Reader =>
                       {
                           while (_Reader.Read())
                           {
                               MMobileShortSublinks m = new MMobileShortSublinks();
                               BMobileShortSublinks.ReaderToModel(_Reader, m, _SqlColumn);
                               // Duplicate group and plan IDs from different rows or batches
                               // collapse into a single key each.
                               if (!_DicParentGroup.ContainsKey(m.GroupUUID))
                               {
                                   _DicParentGroup[m.GroupUUID] = m.UUID;
                               }
                               if (!_DicParentPlan.ContainsKey(m.PlanUUID))
                               {
                                   _DicParentPlan[m.PlanUUID] = m.GroupUUID;
                               }
                           }
                       }, _SqlColumn);
                });
                // Plans are checked before groups, and a dictionary with no entries skips its
                // call.
                if (_DicParentPlan != null && _DicParentPlan.Count > 0)
                {
                    CheckGroupsInParallel(_DicParentPlan.Keys.ToList());
                }
                if (_DicParentGroup != null && _DicParentGroup.Count > 0)
                {
                    ScanGroupBatches(_DicParentGroup.Keys.ToList());
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 进行多线程处理，分批进行处理
        /// </summary>
        /// <param name="checkList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessSublinkBatches(List<long> checkList)
        {
            try
            {
                // Each sublist is handed to _SendData_MobileShortSublink2, and batches run
                // concurrently.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(checkList,
                    EditorConfig.TaskCount), __sublistIds =>
                    {
                        _SendData_MobileShortSublink2(__sublistIds);
                    });
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 进行多线程处理，分批进行处理
        /// </summary>
        /// <param name="checkList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ProcessShortBatches(List<long> checkList)
        {
            try
            {
                // Each sublist is handed to _SendData_MobileShortSublink3. Any batch failure
                // surfaces once, as the AggregateException logged below.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(checkList,
                    EditorConfig.TaskCount), __sublistIds =>
                    {
                        _SendData_MobileShortSublink3(__sublistIds);
                    });
            }
            catch (Exception ex)
            {
                // Logging without rethrowing means the caller cannot tell whether every batch was
                // processed.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion 验证创意
    }
}
