/*
 * Applies one plan-setting change to every selected plan row in a single database transaction. The
 * settings covered are start date, regions (append or replace), price ratio, precise targeting,
 * pause, search intention and schedule; negative words are handed to ReplaceAllNegativeWords. Each
 * method that does the work opens a DBHelper transaction, fixes its select and update column
 * lists, then processes the selected ids in chunks with Parallel.ForEach. For each id it reads the
 * row, writes the new value with a recomputed Tag and a shared timestamp, and queues the id in a
 * TreeEditStatusFactory, reporting progress per chunk through TaskCommand. Afterwards a cancel
 * rolls back; otherwise the database commits before the tree factories, and any exception rolls
 * back, is logged and yields false.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Editor.Domain.Error;
using Editor.Domain.CommEnum;

using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.SQL.Model;
using Editor.BLL.Validate;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 计划修改的业务逻辑类
    /// </summary>
    public partial class BPlan
    {
        #region  修改推广计划使用日期
        /// <summary>
        /// 修改推广计划使用日期
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        public static bool EditStartDate(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, DateTime aData)
        {
            // The transaction is opened before the try, so the finally block's ReleaseWriter runs
            // on every exit path, including the early cancel return just below.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Collects the ids of edited plans; its Commit runs only after the database commit, so
            // edit markers are published only for changes that were saved.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // A cancel raised before the work starts returns false without reading or updating
                // any row.
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Only the columns the loop needs are read: Tag feeds the new status and
                // LocalStatus is written back, with StartDate read alongside.
                SqlColumn[] _SelectColumns = { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.StartDate, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.LocalStatus, TableName = JW_Plan.TableName } };

                // Column order must match the per-row value array built below: new date,
                // recomputed Tag, LocalStatus, timestamp.
                string[] _UpdateColumns = { JW_Plan.StartDate, JW_Plan.Tag, JW_Plan.LocalStatus, JW_Plan.LastUpdateTime };

                // Taken once, outside the loop, so every row updated by this call gets the same
                // LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                // Total used for progress reports; with an empty list no row is updated and,
                // unless cancelled, the method still commits and returns true.
                Int32 _TaskTotalCount = aSelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;
                // Shared flag read by every chunk's loop and again before commit; while it is
                // false, chunks stop and the batch is rolled back.
                Boolean _TaskResult = true;

                /// 多线程 批量处理
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _GUuidPageSplit =>
                {
                    // Each chunk runs on its own worker thread; ids inside a chunk are handled in
                    // order, and all chunks share _DBHelper.Conn and _TreeStatus.
                    foreach (var _Uuid in _GUuidPageSplit)
                    {
                        #region 检查点
                        // Checked before each id so a cancel stops every chunk at its next row;
                        // break leaves only this chunk's loop, and the progress report below still
                        // runs.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        #endregion

                        #region 验证

                        // Reads the current row for this uuid with the chosen columns; its Tag is
                        // the input to the new edit status.
                        MPlan _Detail = GetByIndex(_DBHelper.Conn, _Uuid, _SelectColumns);

                        #endregion

                        #region 构造修改内容
                        SqlUpdateGroup _UpdateGroup = new SqlUpdateGroup();
                        _UpdateGroup.Column = _UpdateColumns;
                        // SetSettingEditStatus derives the new Tag from the row's current Tag,
                        // while LocalStatus is written back exactly as read, so that column keeps
                        // its value.
                        _UpdateGroup.Value = new object[] { aData,
                                                            EditorStatusHelper.SetSettingEditStatus(_Detail.Tag),
                                                            _Detail.LocalStatus,
                                                           _UpdateTime};
                        #endregion

                        #region 更新记录
                        // Writes the four columns for this uuid on the transaction's connection;
                        // nothing becomes permanent until Commit.
                        Update(_DBHelper.Conn, _Uuid, _UpdateGroup);
                        #endregion

                        #region 更新标记
                        // Queues the plan id for edit-status marking; the marks are applied only
                        // when _TreeStatus.Commit runs.
                        _TreeStatus.Add(EDataType.Plan, _Uuid);
                        #endregion
                    }
                    #region 任务进度报告
                    // Interlocked.Add returns the new running total, so concurrent chunks never
                    // lose counts; e.g. 25 ids in chunks of 10, 10 and 5 report 10, 20 and 25 in
                    // whatever order chunks finish. The full chunk size is added even if the loop
                    // broke early.
                    Int32 _FinishCount = Interlocked.Add(ref _TaskCurrentCount, _GUuidPageSplit.Count);
                    // Progress is reported once per chunk, not once per row.
                    aComm.ReportValue(_FinishCount, _TaskTotalCount);
                    #endregion
                });

                #region 操作回滚
                // Re-checked after all chunks have finished, because a cancel during the loop only
                // stopped the chunks; the rollback here discards the rows already written.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                #endregion

                #region 数据库提交
                // Database first, then the edit-status marks, so marks are only committed for rows
                // whose update was saved.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Parallel.ForEach rethrows worker failures wrapped in an AggregateException,
                // which lands here; the whole batch is rolled back, not only the row that failed.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early cancel return and the catch path.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region  修改推广计划投放地域
        /// <summary>
        /// 修改推广计划投放地域
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        public static bool EditRegions(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, PlanRegionEditModel aData )
        {
            // Chooses the region edit by EditType; each branch opens and closes its own
            // transaction.
            switch (aData.EditType)
            {
                case PlanEditType.Append: //增加区域
                    // Append writes the full list of top-level region codes to every selected
                    // plan.
                    return EditRegionsAppend(aComm, aKey, aSelectedUuid, aData);
                case PlanEditType.Replace://替换区域
                    // Replace writes the text in aData.ReplaceRegion to every selected plan.
                    return EditReplaceRegion(aComm, aKey, aSelectedUuid, aData);
                default:
                    // Any other edit type reports failure without opening a transaction or
                    // touching the database.
                    return false;
            }
        }

        /// <summary>
        /// 修改推广计划投放地域
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        private static bool EditRegionsAppend(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, PlanRegionEditModel aData)
        {
            // Same transaction, tree-status and cleanup sequence as EditStartDate: rollback on
            // cancel or exception, writer released in finally.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Cancel before the work starts returns false with no row read or written.
                if (aComm.IsCancel)
                {
                    return false;
                }

                SqlColumn[] _SelectColumns = { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.LocalStatus, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Regions, TableName = JW_Plan.TableName }};

                // Order matches the value array: region JSON, recomputed Tag, LocalStatus,
                // timestamp.
                string[] _UpdateColumns = { JW_Plan.Regions, JW_Plan.Tag, JW_Plan.LocalStatus, JW_Plan.LastUpdateTime };

                // One timestamp shared by every row of this batch.
                DateTime _UpdateTime = DateTime.Now;

                #region 区域处理

                //有效地区集合
                List<Int64> _AllRegion = new List<Int64>();

                #region 赋值有效地区集合

                // The list is built once before the parallel loop, so every chunk sees the same
                // content and no worker thread writes to it.
                foreach (RegionItem _Item in RegionFactory.GetAllRegion())
                {
                    // Keeps items whose arealevel is 0 and whose areacode is non-zero; e.g. items
                    // (level 0, code 0), (level 0, code 5), (level 1, code 7) give the list [5].
                    if (_Item.arealevel == 0 && _Item.areacode != 0)
                    {
                        _AllRegion.Add(_Item.areacode);
                    }
                }

                #endregion

                #endregion

                // Total for progress reporting, counted in selected ids.
                Int32 _TaskTotalCount = aSelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;

                /// 多线程 批量处理
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _GUuidPageSplit =>
                {
                    foreach (var _Uuid in _GUuidPageSplit)
                    {
                        #region 检查点
                        // Stops this chunk at its next id once a cancel arrives; other chunks stop
                        // at their own next check.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        #endregion

                        #region 验证

                        // Reads Tag and LocalStatus for this uuid; both feed the update values
                        // below.
                        MPlan _Detail = GetByIndex(_DBHelper.Conn, _Uuid, _SelectColumns);

                        #endregion

                        #region 构造修改内容
                        // A fresh update group per row, since the Tag and LocalStatus values
                        // differ from row to row.
                        SqlUpdateGroup _UpdateGroup = new SqlUpdateGroup();
                        _UpdateGroup.Column = _UpdateColumns;
                        // The shared list, only read inside the loop, is written as its JSON text,
                        // the form the other region edits store.
                        _UpdateGroup.Value = new object[] {  JsonHelper.SerializeObject(_AllRegion),
                                                             EditorStatusHelper.SetSettingEditStatus(_Detail.Tag),
                                                             _Detail.LocalStatus,
                                                            _UpdateTime};
                        #endregion

                        #region 更新记录
                        // Update runs on the shared transaction connection, so it is undone by the
                        // rollback paths below.
                        Update(_DBHelper.Conn, _Uuid, _UpdateGroup);
                        #endregion

                        #region 更新标记
                        // Queues the id for edit marking; applied only by the commit after the
                        // database commit.
                        _TreeStatus.Add(EDataType.Plan, _Uuid);
                        #endregion
                    }
                    #region 任务进度报告
                    // Running total across chunks via Interlocked, reported once per finished
                    // chunk.
                    Int32 _FinishCount = Interlocked.Add(ref _TaskCurrentCount, _GUuidPageSplit.Count);
                    aComm.ReportValue(_FinishCount, _TaskTotalCount);
                    #endregion
                });

                #region 操作回滚
                // A cancel during the loop leaves some rows written; rolling back here undoes
                // them.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                #endregion

                #region 数据库提交
                // Database commit comes before the edit-status commit.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including one wrapped by Parallel.ForEach, rolls back the whole
                // batch and is logged.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Releases the writer on every exit path.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 修改推广计划投放地域
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        private static bool EditReplaceRegion(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, PlanRegionEditModel aData)
        {
            // Same transaction and cleanup pattern as the other edits in this class.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Early cancel returns false before the validation and the loop.
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Only UUID, Tag and LocalStatus are read, since the replacement text is the same
                // for every row and does not depend on the current Regions value.
                SqlColumn[] _SelectColumns = { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.LocalStatus, TableName = JW_Plan.TableName }};

                // Order matches the value array: replacement text, recomputed Tag, LocalStatus,
                // timestamp.
                string[] _UpdateColumns = { JW_Plan.Regions, JW_Plan.Tag, JW_Plan.LocalStatus, JW_Plan.LastUpdateTime };

                #region 区域处理

                // A null ReplaceRegion becomes an empty string, and that empty string is what gets
                // written to Regions.
                string strReplaceContent = "";
                if (aData.ReplaceRegion != null)
                {
                    strReplaceContent = aData.ReplaceRegion;
                }

                //增加数据有效性校验
                string ReplaceContent = "";
                // The same null-to-empty rule applies to the text passed to validation, so the
                // validator never receives null.
                if (aData.ReplaceRegion != null)
                {
                    ReplaceContent = aData.ReplaceRegion;
                }
                String ValidColumn = JW_Plan.Regions;
                // Validated once for the whole batch, because every row receives the same text.
                ValidResult _ValidResult = PlanRegionValidate.Validate(ReplaceContent); //计划投放地域合法性校验

                LocalStatusModel _ErrorModel = null;
                // On failure an error record is built naming the Regions column and carrying the
                // validator's error code.
                if (_ValidResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ValidResult.ErrorCode;
                }

                #endregion

                // One timestamp for all rows of this batch.
                DateTime _UpdateTime = DateTime.Now;

                // Progress total; an empty selection still commits an empty transaction unless
                // cancelled.
                Int32 _TaskTotalCount = aSelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;

                /// 多线程 批量处理
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _GUuidPageSplit =>
                {
                    foreach (var _Uuid in _GUuidPageSplit)
                    {
                        #region 检查点
                        // Per-id checkpoint so a cancel stops each chunk at its next row.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        #endregion

                        #region 验证

                        // Reads the row to obtain the current Tag and LocalStatus.
                        MPlan _Detail = GetByIndex(_DBHelper.Conn, _Uuid, _SelectColumns);

                        #endregion

                        #region 构造修改内容
                        SqlUpdateGroup _UpdateGroup = new SqlUpdateGroup();
                        _UpdateGroup.Column = _UpdateColumns;
                        // The same replacement text goes to every row; LocalStatus is written back
                        // unchanged.
                        _UpdateGroup.Value = new object[] { strReplaceContent,
                                                             EditorStatusHelper.SetSettingEditStatus(_Detail.Tag),
                                                             _Detail.LocalStatus,
                                                            _UpdateTime};
                        #endregion

                        #region 更新记录
                        // Written inside the transaction; undone if the batch is cancelled or
                        // fails.
                        Update(_DBHelper.Conn, _Uuid, _UpdateGroup);
                        #endregion

                        #region 更新标记
                        // Queued edit mark, published only after the database commit.
                        _TreeStatus.Add(EDataType.Plan, _Uuid);
                        #endregion
                    }
                    #region 任务进度报告
                    // Thread-safe running total; the whole chunk size is counted when the chunk
                    // ends.
                    Int32 _FinishCount = Interlocked.Add(ref _TaskCurrentCount, _GUuidPageSplit.Count);
                    aComm.ReportValue(_FinishCount, _TaskTotalCount);
                    #endregion
                });

                #region 操作回滚
                // Cancel seen after the loop rolls back every row written by any chunk.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                #endregion

                #region 数据库提交
                // Order: database commit, then edit marks.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // The failure is logged and the batch is rolled back as a unit.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Writer released regardless of outcome.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region  修改推广计划溢价比
        /// <summary>
        /// 修改推广计划溢价比
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        public static bool EditPriceRatio(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, Double aData)
        {
            // Same transaction, tree-status and cleanup pattern as the other edits.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Cancel before the start returns false with nothing written.
                if (aComm.IsCancel)
                {
                    return false;
                }

                SqlColumn[] _SelectColumns = { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.LocalStatus, TableName = JW_Plan.TableName }};

                // Order matches the value array: ratio, recomputed Tag, LocalStatus, timestamp.
                string[] _UpdateColumns = { JW_Plan.PriceRatio, JW_Plan.Tag, JW_Plan.LocalStatus, JW_Plan.LastUpdateTime };

                #region 增加数据有效性校验
                String ValidColumn = JW_Plan.PriceRatio;
                // The single ratio is checked once before the loop, as every row receives the same
                // value.
                ValidResult _ValidResult = PlanPriceRatioValidate.Validate(aData); //溢价系数合法性校验

                LocalStatusModel _ErrorModel = null;
                // A failed check yields an error record naming the PriceRatio column with the
                // validator's code.
                if (_ValidResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ValidResult.ErrorCode;
                }
                #endregion

                // Shared LastUpdateTime for the batch.
                DateTime _UpdateTime = DateTime.Now;

                // Progress total in selected ids.
                Int32 _TaskTotalCount = aSelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;

                /// 多线程 批量处理
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _GUuidPageSplit =>
                {
                    foreach (var _Uuid in _GUuidPageSplit)
                    {
                        #region 检查点
                        // Per-id checkpoint for cancel.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        #endregion

                        #region 验证

                        // Reads Tag and LocalStatus for the value array.
                        MPlan _Detail = GetByIndex(_DBHelper.Conn, _Uuid, _SelectColumns);

                        #endregion

                        #region 构造修改内容
                        SqlUpdateGroup _UpdateGroup = new SqlUpdateGroup();
                        _UpdateGroup.Column = _UpdateColumns;
                        // The double is stored as given, and LocalStatus is written back as read.
                        _UpdateGroup.Value = new object[] { aData,
                                                            EditorStatusHelper.SetSettingEditStatus(_Detail.Tag),
                                                            _Detail.LocalStatus,
                                                            _UpdateTime};
                        #endregion

                        #region 更新记录
                        // Written inside the transaction on the shared connection.
                        Update(_DBHelper.Conn, _Uuid, _UpdateGroup);
                        #endregion

                        #region 更新标记
                        // Edit mark queued for the post-commit step.
                        _TreeStatus.Add(EDataType.Plan, _Uuid);
                        #endregion
                    }
                    #region 任务进度报告
                    // Interlocked running total, reported per chunk.
                    Int32 _FinishCount = Interlocked.Add(ref _TaskCurrentCount, _GUuidPageSplit.Count);
                    aComm.ReportValue(_FinishCount, _TaskTotalCount);
                    #endregion
                });

                #region 操作回滚
                // Cancel during the loop undoes partial writes.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                #endregion

                #region 数据库提交
                // Database first, then edit marks.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Rolls back the whole batch and logs the exception.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Always releases the writer.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region  修改推广计划计划设置 定向
        /// <summary>
        /// 修改推广计划计划设置 定向
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        public static bool EditPrecise(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPrecise aData)
        {
            // Same transaction pattern as the other edits.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Early cancel returns false before any row is read.
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Only UUID and Tag are read because this update does not include LocalStatus.
                SqlColumn[] _SelectColumns = { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName }};

                // Three columns, so the value array below has three entries in this order:
                // Precise, Tag, LastUpdateTime.
                string[] _UpdateColumns = { JW_Plan.Precise, JW_Plan.Tag, JW_Plan.LastUpdateTime };

                // One timestamp for all rows.
                DateTime _UpdateTime = DateTime.Now;

                Int32 _TaskTotalCount = aSelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;

                /// 多线程 批量处理
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _GUuidPageSplit =>
                {
                    foreach (var _Uuid in _GUuidPageSplit)
                    {
                        #region 检查点
                        // Per-id cancel checkpoint.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        #endregion

                        #region 验证

                        // Reads the current Tag used to compute the new one.
                        MPlan _Detail = GetByIndex(_DBHelper.Conn, _Uuid, _SelectColumns);

                        #endregion

                        #region 构造修改内容
                        SqlUpdateGroup _UpdateGroup = new SqlUpdateGroup();
                        _UpdateGroup.Column = _UpdateColumns;
                        // The EPrecise value is passed to Update as given for every row; only the
                        // Tag differs per row.
                        _UpdateGroup.Value = new object[] { aData,
                                                            EditorStatusHelper.SetSettingEditStatus(_Detail.Tag),
                                                            _UpdateTime};
                        #endregion

                        #region 更新记录
                        // Written on the transaction connection.
                        Update(_DBHelper.Conn, _Uuid, _UpdateGroup);
                        #endregion

                        #region 更新标记
                        // Queued edit mark.
                        _TreeStatus.Add(EDataType.Plan, _Uuid);
                        #endregion
                    }
                    #region 任务进度报告
                    // Per-chunk progress through an atomic running total.
                    Int32 _FinishCount = Interlocked.Add(ref _TaskCurrentCount, _GUuidPageSplit.Count);
                    aComm.ReportValue(_FinishCount, _TaskTotalCount);
                    #endregion
                });

                #region 操作回滚
                // Cancel rolls back all rows written so far.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                #endregion

                #region 数据库提交
                // Database commit, then edit marks.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Logs and rolls back on any failure.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Writer released on every path.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region  修改推广计划计划设置 推广时段
        /// <summary>
        /// 修改推广计划计划设置 推广时段
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            // Same transaction pattern, plus a second tree factory for pause state.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Keeps the tree nodes' pause state in line with the Pause column; it is committed
            // only on the success path, after the database.
            TreeNodeFactory _TreeAgent = new TreeNodeFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    // Early cancel returns false; neither tree factory is committed.
                    return false;
                }

                // Only UUID and Tag are read; LocalStatus is not part of this update.
                SqlColumn[] _SelectColumns = { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName }};

                // Order matches the three-entry value array: Pause, Tag, LastUpdateTime.
                string[] _UpdateColumns = { JW_Plan.Pause, JW_Plan.Tag, JW_Plan.LastUpdateTime };

                DateTime _UpdateTime = DateTime.Now;

                // Progress total for the batch.
                Int32 _TaskTotalCount = aSelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;

                /// 多线程 批量处理
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _GUuidPageSplit =>
                {
                    foreach (var _Uuid in _GUuidPageSplit)
                    {
                        #region 检查点
                        // Per-id cancel checkpoint.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        #endregion

                        #region 验证

                        // Reads the current Tag for the status calculation.
                        MPlan _Detail = GetByIndex(_DBHelper.Conn, _Uuid, _SelectColumns);

                        #endregion

                        #region 构造修改内容
                        SqlUpdateGroup _UpdateGroup = new SqlUpdateGroup();
                        _UpdateGroup.Column = _UpdateColumns;
                        // Same pause value for every row; only the Tag is computed per row.
                        _UpdateGroup.Value = new object[] { aData,
                                                            EditorStatusHelper.SetSettingEditStatus(_Detail.Tag),
                                                            _UpdateTime};
                        #endregion

                        #region 更新记录
                        // Written inside the transaction.
                        Update(_DBHelper.Conn, _Uuid, _UpdateGroup);
                        #endregion

                        #region 更新标记
                        // Queued edit mark for this plan.
                        _TreeStatus.Add(EDataType.Plan, _Uuid);
                        #endregion

                        #region 树节点暂停状态
                        // Queues the tree node's pause change for this plan; it is committed by
                        // _TreeAgent.Commit only when the database commit has already run.
                        _TreeAgent.UpdatePause(_Uuid, aData);
                        #endregion
                    }
                    #region 任务进度报告
                    // Atomic running total, reported per chunk.
                    Int32 _FinishCount = Interlocked.Add(ref _TaskCurrentCount, _GUuidPageSplit.Count);
                    aComm.ReportValue(_FinishCount, _TaskTotalCount);
                    #endregion
                });

                #region 操作回滚
                // Cancel rolls back, and neither tree factory is committed on this path.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                #endregion

                #region 数据库提交
                // Order: database, tree node pause state, edit marks.
                _DBHelper.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Failure rolls back the batch; the tree factories are not committed.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Writer released on every exit.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region  修改推广计划计划设置 搜索意图
        /// <summary>
        /// 修改推广计划计划设置 搜索意图
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        public static bool EditSearchIntention(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ESearchIntention aData)
        {
            // Same transaction pattern as the other edits.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Early cancel returns false before any row is touched.
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Only UUID and Tag are read, as LocalStatus is not updated here.
                SqlColumn[] _SelectColumns = { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName }};

                // Order matches the value array: SearchIntention, Tag, LastUpdateTime.
                string[] _UpdateColumns = { JW_Plan.SearchIntention, JW_Plan.Tag, JW_Plan.LastUpdateTime };

                DateTime _UpdateTime = DateTime.Now;

                Int32 _TaskTotalCount = aSelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;
                // Shared stop flag checked by all chunks and before commit.
                Boolean _TaskResult = true;

                /// 多线程 批量处理
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _GUuidPageSplit =>
                {
                    foreach (var _Uuid in _GUuidPageSplit)
                    {
                        #region 检查点
                        // Per-id cancel checkpoint.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        #endregion

                        #region 验证

                        // Reads the Tag used to compute the new edit status.
                        MPlan _Detail = GetByIndex(_DBHelper.Conn, _Uuid, _SelectColumns);

                        #endregion

                        #region 构造修改内容
                        SqlUpdateGroup _UpdateGroup = new SqlUpdateGroup();
                        _UpdateGroup.Column = _UpdateColumns;
                        // The same ESearchIntention value goes to every row.
                        _UpdateGroup.Value = new object[] { aData,
                                                            EditorStatusHelper.SetSettingEditStatus(_Detail.Tag),
                                                            _UpdateTime};
                        #endregion

                        #region 更新记录
                        // Written on the shared transaction connection.
                        Update(_DBHelper.Conn, _Uuid, _UpdateGroup);
                        #endregion

                        #region 更新标记
                        // Queued edit mark.
                        _TreeStatus.Add(EDataType.Plan, _Uuid);
                        #endregion
                    }
                    #region 任务进度报告
                    // Running total via Interlocked, reported per chunk.
                    Int32 _FinishCount = Interlocked.Add(ref _TaskCurrentCount, _GUuidPageSplit.Count);
                    aComm.ReportValue(_FinishCount, _TaskTotalCount);
                    #endregion
                });

                #region 操作回滚
                // Cancel during the loop rolls back the rows already written.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                #endregion

                #region 数据库提交
                // Database first, edit marks second.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Logs and rolls back on any failure.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Writer released on every path.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region  修改推广计划-否定关键词
        /// <summary>
        /// 修改推广计划-否定关键词
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        public static bool EditNegativeWord(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, NegativeWordModel aData)
        {
            // Transaction, progress and writing are all done by ReplaceAllNegativeWords; its
            // result is returned as is.
            return ReplaceAllNegativeWords(aComm, aKey, aSelectedUuid, aData);
        }
        #endregion

        #region  修改推广计划计划设置 投放排期
        /// <summary>
        /// 修改推广计划计划设置 投放排期
        /// </summary>
        /// <param name="aComm">异步任务控制类</param>
        /// <param name="aKey">数据库连接Key</param>
        /// <param name="aSelectedUuid">选中项UUID列表</param>
        /// <param name="aData">修改数据</param>
        /// <returns></returns>
        private static bool EditReplaceSchedule(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ScheduleEditModel aData)
        {
            // Same transaction pattern as the other edits.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Early cancel returns false before serialization and validation.
                if (aComm.IsCancel)
                {
                    return false;
                }

                // Tag and LocalStatus are read for the value array; the schedule itself is not
                // read.
                SqlColumn[] _SelectColumns = { new SqlColumn { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName },
                                               new SqlColumn { ColumnName = JW_Plan.LocalStatus, TableName = JW_Plan.TableName }};

                // Order matches the value array: schedule JSON, recomputed Tag, LocalStatus,
                // timestamp.
                string[] _UpdateColumns = { JW_Plan.Schedule, JW_Plan.Tag, JW_Plan.LocalStatus, JW_Plan.LastUpdateTime };

                #region 序列化排期信息
                // Stays empty when the list is null or has no entries, and that empty text is what
                // gets validated and stored.
                String strReplaceSchedule = "";
                if (aData.ReplaceSchedule != null && aData.ReplaceSchedule.Count > 0)
                {
                    // Sorts the caller's list in place by week ascending, e.g. weeks 3, 1, 2
                    // become 1, 2, 3; entries with equal week keep no fixed order because
                    // List.Sort is not stable.
                    aData.ReplaceSchedule.Sort((t, y) =>
                    {
                        // The difference gives the sign of the comparison; the else branch returns
                        // the same 0 that n already holds.
                        int n = t.week - y.week;
                        if (n != 0) return n;
                        else return 0;
                    });
                    // The sorted list is serialized once, and this single JSON text goes to every
                    // selected row.
                    strReplaceSchedule = JsonHelper.SerializeObject(aData.ReplaceSchedule);
                }
                #endregion

                #region 增加数据有效性校验
                String ValidColumn = JW_Plan.Schedule;
                // Validates the serialized text, so an empty schedule is checked as an empty
                // string.
                ValidResult _ValidResult = PlanScheduleValidate.Validate(strReplaceSchedule);

                LocalStatusModel _ErrorModel = null;
                // A failed check yields an error record naming the Schedule column with the
                // validator's code.
                if (_ValidResult.IsError)
                {
                    _ErrorModel = new LocalStatusModel();
                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ValidResult.ErrorCode;
                }
                #endregion

                // One timestamp shared by the batch.
                DateTime _UpdateTime = DateTime.Now;

                // Progress total in selected ids.
                Int32 _TaskTotalCount = aSelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;
                Boolean _TaskResult = true;

                /// 多线程 批量处理
                Parallel.ForEach(TaskSplitHelper<Int64>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _GUuidPageSplit =>
                {
                    foreach (var _Uuid in _GUuidPageSplit)
                    {
                        #region 检查点
                        // Per-id cancel checkpoint.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        #endregion

                        #region 验证

                        // Reads the current Tag and LocalStatus for this row.
                        MPlan _Detail = GetByIndex(_DBHelper.Conn, _Uuid, _SelectColumns);

                        #endregion

                        #region 构造修改内容
                        SqlUpdateGroup _UpdateGroup = new SqlUpdateGroup();
                        _UpdateGroup.Column = _UpdateColumns;
                        // LocalStatus is written back as read; only the Tag is recomputed per row.
                        _UpdateGroup.Value = new object[] { strReplaceSchedule,
                                                            EditorStatusHelper.SetSettingEditStatus(_Detail.Tag),
                                                            _Detail.LocalStatus,
                                                            _UpdateTime};
                        #endregion

                        #region 更新记录
                        // Written inside the transaction.
                        Update(_DBHelper.Conn, _Uuid, _UpdateGroup);
                        #endregion

                        #region 更新标记
                        // Queued edit mark, published only after the database commit.
                        _TreeStatus.Add(EDataType.Plan, _Uuid);
                        #endregion
                    }
                    #region 任务进度报告
                    // Atomic running total, reported once per chunk.
                    Int32 _FinishCount = Interlocked.Add(ref _TaskCurrentCount, _GUuidPageSplit.Count);
                    aComm.ReportValue(_FinishCount, _TaskTotalCount);
                    #endregion
                });

                #region 操作回滚
                // Cancel after the loop rolls back all rows written by any chunk.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                #endregion

                #region 数据库提交
                // Database commit, then edit marks.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                // Rolls back the whole batch and logs the failure.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Writer released regardless of outcome.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion
    }
}
