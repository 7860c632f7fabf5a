/*
 * Applies bulk edits to group rows: clearing or rewriting the Name column, setting a price, and
 * pasting groups under other plans by moving or copying them. Each public edit opens one DBHelper
 * transaction, splits the selected UUIDs into chunks sized by EditorConfig.TaskCount and runs the
 * chunks with Parallel.ForEach. Within a chunk, each row is read, changed in memory and written
 * back through UpdateByColumns or a copy command. A shared _TaskResult flag and the TaskCommand's
 * IsCancel stop further rows; the transaction is then rolled back or committed, and the grid
 * index, tree node and tree status factories commit only after the database commit. ParentPaste
 * instead works on a connection and factories supplied by its caller.
 */
using System;
using Bootstrap2;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.Data.Common;
using System.Runtime.CompilerServices;

using Editor.Domain.SQL.Model;
using Editor.Domain.EditorDB;

using Editor.Domain.Common;
using System.Threading.Tasks;
using System.Collections.Concurrent;

using Editor.BLL.Factory;

using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Pro.Common;


namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 任务组表 逻辑实现层
    /// </summary>
    public partial class BGroup
    {
        #region 组文字删除2015.01.28
        /// <summary>
        /// 组文字删除2015.01.28
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
        {
            // One DBHelper serves every parallel chunk below, so all row reads and updates belong
            // to the single transaction begun here and are committed or rolled back as a whole.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // The grid, tree and tree status factories have Commit called only on the success
            // path, after the database commit.
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            var _EditResult = new AdvEditResult();

            try
            {
                // A cancel raised before any work returns false at once with nothing written; the
                // finally block still releases the writer.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Tag and LastUpdateTime are always written because every edited row gets a new
                // tag and timestamp; the caller's chosen columns are appended after them. Example:
                // Coloums = [Name] with NeedRepeat true gives [Tag, LastUpdateTime, Repeat, Name].
                var _UpdateColumns = new List<string>()
                    { JW_Group.Tag, JW_Group.LastUpdateTime };
                // NeedRepeat decides from the chosen columns whether the repeat marker must be
                // rewritten, and NeedBackup forces the same; Repeat is added so the value
                // UpdateRepeat sets on each row is saved.
                var _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Group.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);

                // Holds each distinct parent PlanUUID touched, used later as the list for the
                // repeat check; TryAdd from parallel chunks ignores duplicates, so three groups
                // under one plan leave one key.
                var _ParentDic = new ConcurrentDictionary<long, long>();
                // One timestamp is taken up front so every row edited in this call gets the same
                // LastUpdateTime.
                var _UpdateTime = DateTime.Now;

                // Progress counters: the current count is raised with Interlocked because several
                // chunks finish rows at the same time.
                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                // Shared by all chunks; once any chunk sets it to false, the others stop at their
                // next row check.
                var _TaskResult = true;

                // Each chunk of UUIDs runs on its own Parallel.ForEach worker, and rows inside one
                // chunk are handled in order.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount),
                    (currentIndexs) =>
                    {
                        foreach (long _CurrentUUID in currentIndexs)
                        {
                            // This return ends only the current chunk's lambda; the other chunks
                            // see the same flags before their next row.
                            if (aComm.IsCancel || !_TaskResult) { return; }

                            // Only the columns to be written plus UUID and PlanUUID are read; UUID
                            // keys the tree name update and PlanUUID feeds the tree status and
                            // repeat check. A missing row is skipped without failing the batch.
                            var _EditGroup = BGroup.GetByIndex(_DBHelper.Conn, _CurrentUUID, GroupColumns(_UpdateColumns.Concat(new[] { JW_Group.UUID, JW_Group.PlanUUID }).ToArray()));
                            if (null == _EditGroup) { continue; }

                            // Rows with nothing to clear are skipped and not counted, so their Tag
                            // and LastUpdateTime stay as they were.
                            var _IsEdit = ClearNameColumn(_EditGroup, aData);

                            if (!_IsEdit) { continue; }

                            _EditGroup.LastUpdateTime = _UpdateTime;
                            // UpdateRepeat runs on every changed row, but its result reaches the
                            // database only when Repeat was added to _UpdateColumns above.
                            UpdateRepeat(_EditGroup);
                            _EditGroup.Tag = EditedTag(_EditGroup.Tag);

                            // The parent plan is queued in tree status before the update result is
                            // known; it takes effect only if the final commit path is reached.
                            _TreeStatus.Add(EDataType.Group, _EditGroup.PlanUUID);
                            _ParentDic.TryAdd(_EditGroup.PlanUUID, _EditGroup.PlanUUID);
                            // Only the listed columns are written; a count of zero or less counts
                            // as failure, which stops all chunks and leads to the rollback below.
                            var _EditedGroup = UpdateByColumns(_DBHelper.Conn, _EditGroup, _UpdateColumns.ToArray());
                            if (_EditedGroup <= 0)
                            {
                                _TaskResult = false;
                                return;
                            }

                            // When tree status updates are not ignored, the tree node's name is
                            // refreshed to the group's new, now empty, name.
                            if (EditorConfig.IgnoreTreeStatusUpdate == 0)
                            {
                                _TreeAgent.UpdateName(_EditGroup.UUID, _EditGroup.Name);
                            }

                            Interlocked.Increment(ref _TaskCurrentCount);
                        }
                    });

                // The repeat check runs over every touched plan on the same connection, only when
                // Repeat was rewritten and the config does not disable it, and before the commit
                // decision.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // This runs after every chunk has finished. Any failed row or a cancel at any time
                // undoes all rows, and the grid, tree and tree status changes are never committed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The database commits first. The grid and tree indexes and the tree status
                // commit only after it succeeds.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                if (EditorConfig.IgnoreTreeStatusUpdate == 0)
                {
                    _TreeStatus.Commit();
                }
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown inside a chunk and surfaced by
                // Parallel.ForEach as an AggregateException, rolls back the whole batch and is
                // logged.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every exit path, including the early cancel return that comes before any
                // write.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Only a Name entry in Coloums is acted on: a non-empty Name becomes "" and the result is
        /// true, e.g. "A1" gives "" and true, while "" or null gives false. A repeated Name entry
        /// finds the name already empty and leaves the result as it was. An exception is logged and
        /// the value reached so far is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool ClearNameColumn(MGroup aEditGroup, WordDeleteEditModel aData)
        {
            var _IsEdit = false;

            try
            {
                foreach (var _Column in aData.Coloums)
                {
                    if (_Column == JW_Group.Name && !string.IsNullOrEmpty(aEditGroup.Name))
                    {
                        aEditGroup.Name = ""; _IsEdit = true;
                    }
                }
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }

            return _IsEdit;
        }


        #endregion 组文字删除2015.01.28

        #region 组文字编辑2015.01.28
        /// <summary>
        /// 组文字编辑2015.01.28
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordCommon(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordCommonEditModel aData)
        {
            // Same transaction, chunking, flag and commit structure as WordDelete; only the
            // per-row edit differs.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            var _EditResult = new AdvEditResult();

            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                var _UpdateColumns = new List<string>()
                    { JW_Group.Tag, JW_Group.LastUpdateTime };
                var _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Group.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);

                var _ParentDic = new ConcurrentDictionary<long, long>();
                var _UpdateTime = DateTime.Now;

                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount),
                    (currentIndexs) =>
                    {
                        foreach (long _CurrentUUID in currentIndexs)
                        {
                            if (aComm.IsCancel || !_TaskResult) { return; }

                            var _EditGroup = BGroup.GetByIndex(_DBHelper.Conn, _CurrentUUID, GroupColumns(_UpdateColumns.Concat(new[] { JW_Group.UUID, JW_Group.PlanUUID }).ToArray()));
                            if (null == _EditGroup) { continue; }

                            // A row counts as edited only when the helper below changed its Name;
                            // unchanged rows are neither written nor counted.
                            var _IsEdit = ApplyCommonWordEdit(_EditGroup, aData);

                            if (!_IsEdit) { continue; }

                            _EditGroup.LastUpdateTime = _UpdateTime;
                            UpdateRepeat(_EditGroup);
                            _EditGroup.Tag = EditedTag(_EditGroup.Tag);

                            _TreeStatus.Add(EDataType.Group, _EditGroup.PlanUUID);
                            _ParentDic.TryAdd(_EditGroup.PlanUUID, _EditGroup.PlanUUID);
                            var _EditedGroup = UpdateByColumns(_DBHelper.Conn, _EditGroup, _UpdateColumns.ToArray());
                            if (_EditedGroup <= 0)
                            {
                                _TaskResult = false;
                                return;
                            }

                            if (EditorConfig.IgnoreTreeStatusUpdate == 0)
                            {
                                // The tree node name is set to the rewritten Name so the tree
                                // matches the database after commit.
                                _TreeAgent.UpdateName(_EditGroup.UUID, _EditGroup.Name);
                            }

                            Interlocked.Increment(ref _TaskCurrentCount);
                        }
                    });

                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        // Runs before the cancel and failure check, on the same connection, for
                        // every plan whose groups were changed.
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // As in WordDelete, tree status commits here only after the database commit
                // succeeds.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                // Exceptions from any chunk land here, undo every row of the batch and are logged.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// For a Name column, the name is passed with CommonString to
        /// WordEditHelper.WordEditCommon, and the new value is kept only when the helper reports
        /// Result true. With IsSkipNull true an empty or null name is left alone, e.g. Name ""
        /// gives false; with IsSkipNull false even an empty name goes to the helper. Exceptions are
        /// logged and the value reached so far is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool ApplyCommonWordEdit(MGroup aEditGroup, WordCommonEditModel aData)
        {
            var _IsEdit = false;

            try
            {
                foreach (var _Column in aData.Coloums)
                {
                    if (_Column == JW_Group.Name)
                    {
                        // Skip only when both IsSkipNull is set and the name is empty.
                        if (!aData.IsSkipNull || !string.IsNullOrEmpty(aEditGroup.Name))
                        {
                            var _Result = WordEditHelper.WordEditCommon(aEditGroup.Name, aData.CommonString);
                            if (_Result.Result)
                            {
                                aEditGroup.Name = _Result.NewValue; _IsEdit = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }

            return _IsEdit;
        }


        #endregion 组文字编辑2015.01.28

        #region 任务组价格编辑2015.06.29
        /// <summary>
        /// 任务组价格编辑2015.06.29
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult PriceEdit(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, PriceEditModel aData)
        {
            // Only tree status is tracked here; no grid or tree node factory is created, because a
            // price change does not alter names or parentage.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            var _EditResult = new AdvEditResult();

            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Reads just what the edit needs: UUID and PlanUUID for keying and tree status,
                // Tag to derive the new tag, and Price to compare.
                var _SelectColumns = new SqlColumn[]
                    { 
                        new SqlColumn{ ColumnName = JW_Group.UUID
                            , TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.PlanUUID
                            , TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.Tag, TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.Price
                            , TableName = JW_Group.TableName},
                   };
                // The price is saved together with the tag and the edit time.
                var _UpdateColumns = new string[]
                    { 
                        JW_Group.Price, JW_Group.Tag, JW_Group.LastUpdateTime
                    };

                // One timestamp shared by every row updated in this call.
                var _UpdateTime = DateTime.Now;

                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount),
                    (currentIndexs) =>
                    {
                        foreach (long _CurrentUUID in currentIndexs)
                        {
                            if (aComm.IsCancel || !_TaskResult) { return; }

                            var _EditGroup = BGroup.GetByIndex(_DBHelper.Conn, _CurrentUUID, _SelectColumns.ToArray());
                            if (null == _EditGroup) { continue; }
                            // Rows already at the target price count as done but are not written,
                            // so their Tag and LastUpdateTime stay unchanged. Example: requesting
                            // 10 skips a row at 10 and rewrites a row at 12 to 10.
                            if (_EditGroup.Price == aData.Price) { Interlocked.Increment(ref _TaskCurrentCount); continue; }
                           
                            _EditGroup.Price = aData.Price;
                            _EditGroup.LastUpdateTime = _UpdateTime;
                            _EditGroup.Tag = EditedTag(_EditGroup.Tag);
                            // Queues the parent plan in tree status; this is committed only if no
                            // row fails and no cancel occurs.
                            _TreeStatus.Add(EDataType.Group, _EditGroup.PlanUUID);

                            var _EditedGroup = UpdateByColumns(_DBHelper.Conn, _EditGroup, _UpdateColumns.ToArray());
                            // Zero or fewer updated rows stops every chunk and leads to rollback.
                            if (_EditedGroup <= 0)
                            {
                                _TaskResult = false;
                                return;
                            }

                            Interlocked.Increment(ref _TaskCurrentCount);
                        }
                    });

                // Checked after all chunks end, so a cancel seen mid-batch still undoes rows
                // already written.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Only the database and tree status commit; no repeat check runs because the Name
                // column is not touched.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion 任务组价格编辑2015.06.29

        #region 详细页面组粘贴2014.0716
        /// <summary>
        /// 详细页面组粘贴2014.0716
        /// </summary> 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewPlanUUIDList, CopyCutPasteModel aData)
        {
            // Dispatches by edit type; each helper opens and finishes its own transaction, so this
            // method only chooses and logs.
            try
            {
                if (aComm.IsCancel) { return false; }

                // Copy goes to PasteCopyPlans and Cut to PasteCutPlans; any other EditType returns
                // true with nothing done.
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:
                        {
                            return PasteCopyPlans(aComm, aKey, aNewPlanUUIDList, aData);
                        }
                    case CopyCutPasteType.Cut:
                        {
                            return PasteCutPlans(aComm, aKey, aNewPlanUUIDList, aData);
                        }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logs exceptions that escape the helpers and reports failure.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool PasteCutPlans(TaskCommand aComm, DBKey aKey, List<long> aNewPlanUUIDList, CopyCutPasteModel aData)
        {
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                var _SelectColumns = new SqlColumn[]
                    { 
                        new SqlColumn{ ColumnName = JW_Group.UUID
                            , TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.PlanUUID
                            , TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.ID, TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.Name
                            , TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.Tag, TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.Pause, TableName = JW_Group.TableName},
                   };

                // Only parentage, tag and time are written back; Name, ID and Pause are read for
                // the tree node and not saved.
                var _UpdateColumns = new string[]
                    { JW_Group.PlanUUID, JW_Group.PlanID, JW_Group.Tag, JW_Group.LastUpdateTime };

                var _ParentDic = new ConcurrentDictionary<long, long>();

                // Total work is groups times target plans, e.g. 3 groups and 2 plans give 6.
                var _TaskTotalCount = aData.Indexs.Count * aNewPlanUUIDList.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;

                // Target plans are handled one after another, and each plan's groups are processed
                // in parallel chunks.
                foreach (var _OldPlanUUID in aNewPlanUUIDList)
                {
                    // The plan row gives the target ID and UUID assigned to each group below.
                    var _ParentPlan = BPlan.GetByIndex(_DBHelper.Conn, _OldPlanUUID, new SqlColumn[0]);

                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount),
                        (currentIndexs) =>
                        {
                            foreach (long _CurrentUUID in currentIndexs)
                            {
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                // Name, ID and Pause are read so the tree node can be built
                                // without another query.
                                var _InsertGroup = BGroup.GetByIndex(_DBHelper.Conn, _CurrentUUID, _SelectColumns.ToArray());
                                if (null == _InsertGroup) { continue; }
                                var _Old_UUID = _InsertGroup.UUID;

                                // The group takes the target plan's UUID and ID.
                                _InsertGroup.PlanID = _ParentPlan.ID;

                                _InsertGroup.PlanUUID = _ParentPlan.UUID;
                                // A moved group is marked modified (a new one stays new).
                                _InsertGroup.Tag = EditedTag(_InsertGroup.Tag);
                                _InsertGroup.LastUpdateTime = DateTime.Now;

                                var _EditedNum = UpdateByColumns(_DBHelper.Conn, _InsertGroup, _UpdateColumns.ToArray());
                                if (_EditedNum <= 0)
                                {
                                    _TaskResult = false;
                                    return;
                                }
                                else
                                {
                                    // Grid, tree and tree status entries are recorded only after
                                    // the row update succeeds.
                                    _GridAgent.Add(EDataType.Group, _ParentPlan.UUID, _InsertGroup.UUID);
                                    _TreeAgent.Add(EDataType.Group, _ParentPlan.UUID, _InsertGroup.UUID, _InsertGroup.ID, _InsertGroup.Name, _InsertGroup.Pause);
                                    _TreeStatus.Add(EDataType.Group, _ParentPlan.UUID);
                                    // PlanUUID now holds the target plan, so the repeat check
                                    // below covers the plans that received groups.
                                    _ParentDic.TryAdd(_InsertGroup.PlanUUID, _InsertGroup.PlanUUID);

                                }

                                Interlocked.Increment(ref _TaskCurrentCount);
                            }
                        });
                }

                // Cancel or failure rolls back before the repeat check, so that check runs only on
                // a batch that will commit.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                //重复性检查
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                return true;

            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool PasteCopyPlans(TaskCommand aComm, DBKey aKey, List<long> aNewPlanUUIDList, CopyCutPasteModel aData)
        {
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                var _SelectColumns = new SqlColumn[]
                    { 
                        new SqlColumn{ ColumnName = JW_Group.UUID
                            , TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.PlanUUID
                            , TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.ID, TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.Name
                            , TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.Tag, TableName = JW_Group.TableName},
                        new SqlColumn{ ColumnName = JW_Group.Pause, TableName = JW_Group.TableName},
                   };

                var _ParentDic = new ConcurrentDictionary<long, long>();

                var _TaskTotalCount = aData.Indexs.Count * aNewPlanUUIDList.Count;
                var _TaskCurrentCount = 0;
                var _TaskResult = true;

                foreach (var _OldPlanUUID in aNewPlanUUIDList)
                {
                    // Checked between target plans so a failure or cancel skips the plans not yet
                    // started.
                    if (!_TaskResult || aComm.IsCancel) { break; }

                    // The target plan's UUID and ID are passed to the copy command and the index
                    // entries.
                    var _ParentPlan = BPlan.GetByIndex(_DBHelper.Conn, _OldPlanUUID, new SqlColumn[0]);

                    #region 组
                    Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount),
                        (currentIndexs) =>
                        {
                            foreach (long _CurrentUUID in currentIndexs)
                            {
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                var _InsertGroup = BGroup.GetByIndex(_DBHelper.Conn, _CurrentUUID, _SelectColumns.ToArray());
                                if (null == _InsertGroup) { continue; }
                                var _Old_UUID = _InsertGroup.UUID;

                                _InsertGroup.PlanID = _ParentPlan.ID;

                                _InsertGroup.PlanUUID = _ParentPlan.UUID;
                                // The new UUID is set in memory so the grid and tree entries name
                                // the copy, not the source.
                                _InsertGroup.UUID = GuidFactory.GetGuid(aKey);
                                // The insert runs through groupDal on this transaction's
                                // connection; a count of zero or less is failure and stops every
                                // chunk.
                                var _InsertedNum = groupDal.ExecuteNonQuery(groupDal.GetCopyCommand(_DBHelper.Conn, _Old_UUID, _ParentPlan.UUID, _ParentPlan.ID, _InsertGroup.UUID));
                                if (_InsertedNum <= 0)
                                {
                                    _TaskResult = false;
                                    return;
                                }
                                else
                                {
                                    _GridAgent.Add(EDataType.Group, _ParentPlan.UUID, _InsertGroup.UUID);
                                    // The tree node takes the source group's ID, Name and Pause
                                    // with the new UUID under the target plan.
                                    _TreeAgent.Add(EDataType.Group, _ParentPlan.UUID, _InsertGroup.UUID, _InsertGroup.ID, _InsertGroup.Name, _InsertGroup.Pause);
                                    _TreeStatus.Add(EDataType.Group, _ParentPlan.UUID);

                                    _ParentDic.TryAdd(_InsertGroup.PlanUUID, _InsertGroup.PlanUUID);
                                }

                                Interlocked.Increment(ref _TaskCurrentCount);
                            }
                        });
                    #endregion
                }

                // Any failure or cancel undoes every copy from every target plan already
                // processed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                //重复性检查
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                return true;

            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region 组粘贴（粘贴到不同父级）(2014.09.23)

        /// <summary>
        /// Uses the caller's connection and factories and neither commits nor rolls back, so the
        /// caller owns the transaction. Copy goes to CopyGroupRowsBatch and Cut to CopyGroupRows,
        /// while other types return true. Exceptions are logged and reported as false, and the
        /// caller decides what to undo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldPlanUUID, long aNewPlanUUID, long aNewPlanID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                switch (aEditType)
                {
                    case CopyCutPasteType.Copy:
                        {
                            return CopyGroupRowsBatch(aComm, aConn, aKey, aGridAgent, aTreeAgent, aTreeStatus, aOldPlanUUID, aNewPlanUUID, aNewPlanID);
                        }
                    case CopyCutPasteType.Cut:
                        {
                            return CopyGroupRows(aComm, aConn, aKey, aGridAgent, aTreeAgent, aTreeStatus, aOldPlanUUID, aNewPlanUUID, aNewPlanID);
                        }
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion 组粘贴（粘贴到不同父级）
    }
}
