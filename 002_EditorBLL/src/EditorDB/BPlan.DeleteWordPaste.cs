/*
 * Applies bulk edits to plan rows: deleting or re-marking them, rewriting their Name through
 * replace, insert, clear or common-text edits, and sending paste requests on to a copy or a cut
 * handler. Every bulk method follows the same steps: open a DBHelper transaction, split the
 * selected UUIDs with TaskSplitHelper, load each chunk's rows with GetList on the shared
 * connection, and edit rows in nested Parallel.ForEach workers that write through UpdateByColumns
 * or Delete. Workers share a captured _TaskResult flag, which only ever moves from true to false,
 * and a progress counter. After the workers finish, the method may run RepeatValid, then either
 * rolls back or commits the database before the grid, tree and tree-status factories. The finally
 * block always releases the writer.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BPlan
    {
        /// <summary>
        /// Rows whose Tag is Add are deleted outright. All other selected rows get Tag set to
        /// Delete, passed through SetSettingEditStatus, and only the Tag column is written. The
        /// method returns true only when every selected UUID was loaded, no worker caught an
        /// exception and the command was not canceled. Otherwise every write made on the connection
        /// is rolled back.
        /// </summary>
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // The transaction starts before any read, and every later read and write uses
            // _DBHelper.Conn. This is why a single Rollback undoes everything that the parallel
            // workers wrote.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // These three factories share the key but are committed only after the database commit
            // has returned. A failed or canceled run leaves them uncommitted.
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeAgent = new TreeNodeFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // A cancel seen here returns before any rows are read. The finally block still
                // runs ReleaseWriter on this path.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only UUID and Tag are loaded, because matching and the Tag change are all this
                // method needs from each row.
                var _SelectColumns = new SqlColumn[] {
                new SqlColumn(){ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName} ,
                new SqlColumn(){ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName}};
                var _UpdateColumns = new string[] { JW_Plan.Tag };
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                // Captured by every worker lambda and only ever assigned false. One failing chunk
                // or UUID therefore decides the outcome for the whole selection at the end.
                bool _TaskResult = true;
                // The selection is split into chunks using EditorConfig.TaskCount, and the chunks
                // run in parallel. Each chunk issues its own GetList query.
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), list =>
                {
                    if (list.Count > 0)
                    {
                        var _DataModel = GetList(_DBHelper.Conn, list, _SelectColumns);
                        // If a non-empty chunk loads nothing, the whole operation is marked failed
                        // rather than that chunk being skipped.
                        if (_DataModel == null || _DataModel.Count == 0)
                        {
                            _TaskResult = false;
                        }
                        else
                        {
                            var _ResultList = new List<MPlan>();
                            // The inner chunk size is list.Count / TaskCount, floored at 1 by
                            // Math.Max. For example, 50 UUIDs with TaskCount 8 gives 6, while 5
                            // UUIDs would give 0 and is raised to 1.
                            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(list, Math.Max(1, list.Count / EditorConfig.TaskCount)), plansublist =>
                            {
                                try
                                {
                                    // Each UUID is looked up in the loaded rows. The first UUID
                                    // with no row stops this sub-list and fails the operation, and
                                    // no rows are written by this pass.
                                    foreach (var plan in plansublist)
                                    {
                                        if (aComm.IsCancel)
                                        {
                                            _TaskResult = false;
                                            break;
                                        }
                                        else
                                        {
                                            // Find scans _DataModel linearly for every UUID, so
                                            // the cost grows with chunk size times sub-list size.
                                            var _MPlan = _DataModel.Find(t => t.UUID == plan);
                                            if (_MPlan != null)
                                            {
                                                // Several inner workers append to the same
                                                // List<MPlan> at once. List<T> is not safe for
                                                // concurrent writes, so the lock serialises the Add
                                                // calls.
                                                lock (_ResultList)
                                                {
                                                    _ResultList.Add(_MPlan);
                                                }
                                            }
                                            else
                                            {
                                                _TaskResult = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // An exception is logged and turned into a failed result. This
                                    // keeps it from escaping Parallel.ForEach as an
                                    // AggregateException, and the rollback still happens through
                                    // _TaskResult.
                                    _TaskResult = false;
                                    ServiceLocator.GetLogParent().Print.Error(e);
                                }
                                _TaskCurrentCount += plansublist.Count;
                            });
                            // This pass starts only after the lookup Parallel.ForEach has
                            // returned, so _ResultList is complete. The collected rows are then
                            // re-split by TaskCount and written in parallel.
                            Parallel.ForEach(TaskSplitHelper<MPlan>.SplitCollectionsByPer(_ResultList, EditorConfig.TaskCount), list1 =>
                            {
                                try
                                {
                                    foreach (var _MPlan in list1)
                                    {
                                        if (aComm.IsCancel)
                                        {
                                            _TaskResult = false;
                                            break;
                                        }
                                        else
                                        {
                                            // A row still tagged Add is removed with a
                                            // UUID-equality where clause. Any other tag is kept as
                                            // a row and marked instead.
                                            if (_MPlan.Tag == ETagType.Add)
                                            {
                                                Delete(_DBHelper.Conn, new List<SqlWhere> { PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, _MPlan.UUID) });
                                            }
                                            else
                                            {
                                                // Tag is set to Delete first so that
                                                // SetSettingEditStatus receives Delete as its input.
                                                // Its return value replaces the Tag.
                                                _MPlan.Tag = ETagType.Delete;
                                                _MPlan.Tag = EditorStatusHelper.SetSettingEditStatus(_MPlan.Tag);
                                                // Only the Tag column is written, because
                                                // _UpdateColumns holds just JW_Plan.Tag.
                                                UpdateByColumns(_DBHelper.Conn, _MPlan, _UpdateColumns);
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    _TaskResult = false;
                                    ServiceLocator.GetLogParent().Print.Error(e);
                                }
                            });
                        }
                    }
                });

                // RepeatValid runs on the same connection before the commit-or-rollback decision,
                // so anything it writes belongs to this transaction. A non-zero IgnoreRepeatCheck
                // skips it.
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    RepeatValid(_DBHelper.Conn);
                }
                // Cancel is checked again here, so a cancel raised after the workers finished
                // still rolls back.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits first. If Commit throws, the catch rolls back, and the
                // grid, tree and tree-status factories are never committed.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                // This catch receives exceptions raised outside a worker's own try, such as
                // GetList failing in the outer lambda, which Parallel.ForEach rethrows as an
                // AggregateException. Any such exception rolls back, is logged and returns false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                // Runs on every path, including the early cancel return and the catch, so the
                // writer is released once per call.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Rows whose Tag, cast to int, is negative get Tag set to Delete and passed through
        /// SetSettingEditStatus, and only Tag is written. Unlike Delete, this never removes rows,
        /// never runs RepeatValid, and does not fail when a selected UUID has no loaded row. It
        /// fails only when a chunk loads nothing, a worker throws, or the command is canceled.
        /// </summary>
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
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
                var _SelectColumns = new SqlColumn[] {
                new SqlColumn(){ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName} ,
                new SqlColumn(){ColumnName = JW_Plan.Tag, TableName = JW_Plan.TableName}};
                var _UpdateColumns = new string[] { JW_Plan.Tag };
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), list =>
                {
                    if (list.Count > 0)
                    {
                        // Loads UUID and Tag for the chunk in one query, the same as in Delete.
                        var _DataModel = GetList(_DBHelper.Conn, list, _SelectColumns);
                        if (_DataModel == null || _DataModel.Count == 0)
                        {
                            _TaskResult = false;
                        }
                        else
                        {
                            // The inner size uses the same list.Count / TaskCount rule with a
                            // floor of 1.
                            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(list, Math.Max(1, list.Count / EditorConfig.TaskCount)), plansublist =>
                            {
                                try
                                {
                                    // Each worker walks every loaded row of the chunk and acts
                                    // only on rows whose UUID is in its own sub-list. Workers
                                    // therefore touch different rows, but each one scans the whole
                                    // chunk.
                                    foreach (var _MPlan in _DataModel)
                                    {
                                        if (aComm.IsCancel)
                                        {
                                            _TaskResult = false;
                                            break;
                                        }
                                        else
                                        {
                                            if (plansublist.Contains(_MPlan.UUID))
                                            {
                                                // Rows with a Tag value of zero or above are left as
                                                // they are, and no write is made for them.
                                                if ((int)_MPlan.Tag < 0)
                                                {

                                                    _MPlan.Tag = ETagType.Delete;
                                                    _MPlan.Tag = EditorStatusHelper.SetSettingEditStatus(_MPlan.Tag);
                                                    // Writes only the Tag column for the re-marked row.
                                                    UpdateByColumns(_DBHelper.Conn, _MPlan, _UpdateColumns);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    _TaskResult = false;
                                    ServiceLocator.GetLogParent().Print.Error(e);
                                }
                                _TaskCurrentCount += plansublist.Count;
                            });
                        }
                    }
                });

                // With no RepeatValid step, the outcome depends only on cancel and on the worker
                // flag.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 换词
        /// </summary>
        public static AdvEditResult WordReplace(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordReplaceEditModel aData)
        {
            // Runs a regex find-and-replace on the Name of the selected plans. A selected UUID
            // that has no loaded row, or whose Tag NeedDeal rejects, fails the whole call with a
            // rollback. The outcome is reported through AdvEditResult.Result, not through an
            // exception.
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
                // LastUpdateTime and Tag are always written. NameBak is added when NeedRepeat
                // flags the edited columns or a backup is requested, and the caller's own columns
                // follow. For example, with Coloums = [Name] and NeedBackup set, the list is
                // LastUpdateTime, Tag, NameBak, Name.
                var _UpdateColumns = new List<string> { JW_Plan.LastUpdateTime, JW_Plan.Tag };
                // The same flag decides later whether RepeatValid runs, so the column choice and
                // the duplicate check stay in step.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Plan.NameBak);
                }
                _UpdateColumns.AddRange(aData.Coloums);
                Regex _Regex = null;
                // Escaping makes the find text literal, so "a.b" becomes a\.b and matches only a
                // real dot.
                var _FindString = Regex.Escape(aData.FindString);
                // Case-insensitive is the starting point. Case and Both turn it off, and None or
                // any unlisted option keeps it.
                var _RegexOptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Case:
                        _RegexOptions = System.Text.RegularExpressions.RegexOptions.None;
                        break;
                    case EWordReplaceOpt.MatchWord:
                        // Whole-word matching wraps the escaped text in anchors.
                        _FindString = @"(^|\s)" + _FindString + @"(\s|$)";
                        break;
                    // Both combines the two options: case-sensitive matching and the whole-word
                    // wrapper.
                    case EWordReplaceOpt.Both:
                        _RegexOptions = System.Text.RegularExpressions.RegexOptions.None;
                        _FindString = @"(^|\s)" + _FindString + @"(\s|$)";
                        break;
                    case EWordReplaceOpt.None:
                        _RegexOptions = System.Text.RegularExpressions.RegexOptions.IgnoreCase;
                        break;
                    default:
                        break;
                }
                // One Regex is built once and shared by every worker. A .NET Regex instance can be
                // used for matching from many threads at once.
                _Regex = new Regex(_FindString, _RegexOptions);
                // A single timestamp is taken, so every row changed by this call gets the same
                // LastUpdateTime.
                var _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
                {
                    if (list.Count > 0)
                    {
                        // GetList is called without a column list, unlike in Delete, because the
                        // name edit needs more than UUID and Tag.
                        var _DataModel = GetList(_DBHelper.Conn, list);
                        // Here the inner split uses TaskCount directly, not list.Count /
                        // TaskCount.
                        Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(list, EditorConfig.TaskCount), sublist =>
                            {
                                foreach (var uuid in sublist)
                                {
                                    if (aComm.IsCancel)
                                    {
                                        _TaskResult = false;
                                        break;
                                    }
                                    else
                                    {
                                        // Progress adds 100 at positions 0, 100, 200 and so on in
                                        // the sub-list, then the sub-list size once the loop ends.
                                        // For a sub-list of 250 this adds 100 three times, then
                                        // 250.
                                        if (sublist.IndexOf(uuid) % 100 == 0)
                                        {
                                            Interlocked.Add(ref _TaskCurrentCount, 100);
                                        }
                                        var _MPlan = _DataModel.Find(t => t.UUID == uuid);
                                        // A missing row or a rejected Tag does not skip the row.
                                        // It stops this sub-list and marks the whole call as
                                        // failed.
                                        if (_MPlan != null && NeedDeal(_MPlan.Tag))
                                        {

                                            // ReplaceInName changes the loaded MPlan in memory.
                                            // The database is written only when it reports a
                                            // change, so rows with no match keep their Tag and
                                            // LastUpdateTime.
                                            bool _NeedUpdate = ReplaceInName(_MPlan, _Regex, aData);

                                            if (_NeedUpdate)
                                            {
                                                // The Tag goes through SetSettingEditStatus before
                                                // the write, so the stored edit status reflects this
                                                // change.
                                                _MPlan.Tag = EditorStatusHelper.SetSettingEditStatus(_MPlan.Tag);
                                                _MPlan.LastUpdateTime = _UpdateTime;
                                                UpdateByColumns(_DBHelper.Conn, _MPlan, _UpdateColumns.ToArray());
                                            }
                                        }
                                        else
                                        {
                                            _TaskResult = false;
                                            break;
                                        }
                                    }
                                }
                                Interlocked.Add(ref _TaskCurrentCount, sublist.Count);
                            });
                    }
                });
                // The duplicate check runs only when the same condition that added NameBak holds,
                // and only if the config does not disable it.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0)
                    {
                        RepeatValid(_DBHelper.Conn);
                    }
                }
                // Any worker failure or a late cancel discards every row already written by the
                // parallel workers.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 替换,返回值表示是否需要更新
        /// </summary>
        private static bool ReplaceInName(MPlan aData, Regex aRegex,WordReplaceEditModel aEdit)
        {
            // Among the listed columns, only JW_Plan.Name is edited, and WordEditReplace's Result
            // flag says whether the text changed. An exception is logged and not rethrown, and the
            // method returns whatever _Result held when it was thrown.
            bool _Result = false;
            string replace = aEdit.ReplaceString;
            try
            {

                foreach (var col in aEdit.Coloums)
                {
                    if (col == JW_Plan.Name)
                    {
                        var _OldResult = WordEditHelper.WordEditReplace(aData.Name, replace, aRegex);
                        if (_OldResult.Result)
                        {
                            // The name is overwritten only when WordEditReplace reported a change,
                            // which keeps unchanged rows out of the update.
                            aData.Name = _OldResult.NewValue;
                            _Result = true;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }

            return _Result;
        }
        /// <summary>
        ///加词
        /// </summary>
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordInsertEditModel aData)
        {
            // Inserts InsertString into the Name of the selected plans using
            // WordEditHelper.WordEditInsert, at the position given by Post. It follows the same
            // load, check, write and commit flow as the replace operation, and a missing row or a
            // Tag that NeedDeal rejects fails the whole call.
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
                // The column list is built as in the replace path. NameBak is written only when
                // NeedRepeat or NeedBackup is set.
                var _UpdateColumns = new List<string> { JW_Plan.LastUpdateTime, JW_Plan.Tag };
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Plan.NameBak);
                }
                _UpdateColumns.AddRange(aData.Coloums);
                var _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
                {
                    if (list.Count > 0)
                    {
                        var _DataModel = GetList(_DBHelper.Conn, list);
                        // The inner chunk size is list.Count / TaskCount with a floor of 1. For
                        // example, 3 UUIDs with TaskCount 4 gives 0, which is raised to 1.
                        Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(list, Math.Max(1, list.Count / EditorConfig.TaskCount)), sublist =>
                        {
                            foreach (var uuid in sublist)
                            {
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    break;
                                }
                                else
                                {
                                    if (sublist.IndexOf(uuid) % 100 == 0)
                                    {
                                        Interlocked.Add(ref _TaskCurrentCount, 100);
                                    }
                                    var _MPlan = _DataModel.Find(t => t.UUID == uuid);
                                    if (_MPlan != null && NeedDeal(_MPlan.Tag))
                                    {

                                        // InsertIntoName changes the row in memory and returns
                                        // whether a write is needed.
                                        bool _NeedUpdate = InsertIntoName(_MPlan, aData);

                                        if (_NeedUpdate)
                                        {
                                            _MPlan.Tag = EditorStatusHelper.SetSettingEditStatus(_MPlan.Tag);
                                            _MPlan.LastUpdateTime = _UpdateTime;
                                            UpdateByColumns(_DBHelper.Conn, _MPlan, _UpdateColumns.ToArray());
                                        }
                                    }
                                    else
                                    {
                                        _TaskResult = false;
                                        break;
                                    }
                                }
                            }
                            Interlocked.Add(ref _TaskCurrentCount, sublist.Count);
                        });
                    }
                });
                // RepeatValid is limited to runs that may change names or that asked for a backup.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0)
                    {
                        RepeatValid(_DBHelper.Conn);
                    }
                }
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // On success the database commits first, then the grid, tree and tree-status
                // factories.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 插入词，返回值表示是否需要更新
        /// </summary>
        private static bool InsertIntoName(MPlan aData, WordInsertEditModel aEdit)
        {
            // Edits Name only, and only through WordEditHelper.WordEditInsert. Exceptions are
            // logged and swallowed, so a failure here reads as "no change" unless Name was already
            // set before the throw.
            bool _Result = false;
            try
            {

                foreach (var col in aEdit.Coloums)
                {
                    if (col == JW_Plan.Name)
                    {
                        // With IsSkipNull true, a null or empty Name is left alone. For example,
                        // Name "" with IsSkipNull true means no insert and no write, while with
                        // IsSkipNull false the insert is attempted on the empty text.
                        if (aEdit.IsSkipNull == false || string.IsNullOrEmpty(aData.Name) == false)
                        {
                            var _OldResult = WordEditHelper.WordEditInsert(aData.Name, aEdit.InsertString, aEdit.Post);
                            if (_OldResult.Result)
                            {
                                aData.Name = _OldResult.NewValue;
                                _Result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            
            return _Result;
        }
        /// <summary>
        /// 删词
        /// </summary>
        public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
        {
            // Empties the Name of the selected plans, with no pattern involved. The flow and the
            // failure rules match the insert path, except that the tree-status commit depends on
            // configuration.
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
                var _UpdateColumns = new List<string> { JW_Plan.LastUpdateTime, JW_Plan.Tag };
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Plan.NameBak);
                }
                // The caller's columns are appended after LastUpdateTime, Tag and the optional
                // NameBak, so a cleared Name is written with them.
                _UpdateColumns.AddRange(aData.Coloums);
                var _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
                {
                    if (list.Count > 0)
                    {
                        var _DataModel = GetList(_DBHelper.Conn, list);
                        // The inner chunk size is list.Count / TaskCount with a floor of 1, as in
                        // the insert path.
                        System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(list, Math.Max(1, list.Count / EditorConfig.TaskCount)), sublist =>
                        {
                            foreach (var uuid in sublist)
                            {
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    break;
                                }
                                else
                                {
                                    if (sublist.IndexOf(uuid) % 100 == 0)
                                    {
                                        Interlocked.Add(ref _TaskCurrentCount, 100);
                                    }
                                    var _MPlan = _DataModel.Find(t => t.UUID == uuid);
                                    if (_MPlan != null && NeedDeal(_MPlan.Tag))
                                    {

                                        // ClearName reports a change only when there was a
                                        // non-empty name to clear.
                                        bool _NeedUpdate = ClearName(_MPlan, aData);

                                        if (_NeedUpdate)
                                        {
                                            _MPlan.Tag = EditorStatusHelper.SetSettingEditStatus(_MPlan.Tag);
                                            _MPlan.LastUpdateTime = _UpdateTime;
                                            UpdateByColumns(_DBHelper.Conn, _MPlan, _UpdateColumns.ToArray());
                                        }
                                    }
                                    else
                                    {
                                        _TaskResult = false;
                                        break;
                                    }
                                }
                            }
                            Interlocked.Add(ref _TaskCurrentCount, sublist.Count);
                        });
                    }
                });
                // Clearing names can make many of them equal, so the duplicate check is tied to
                // NeedRepeat or NeedBackup.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0)
                    {
                        RepeatValid(_DBHelper.Conn);
                    }
                }
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The database commits before the grid and tree factories. A throw here goes to
                // the catch, which rolls back.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                // The tree status commits only after the database commit, unless the config turns it off.
                if (EditorConfig.IgnoreTreeStatusUpdate == 0)
                {
                    _TreeStatus.Commit();
                }
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 清空名称，返回值表示是否需要更新
        /// </summary>
        private static bool ClearName(MPlan aData, WordDeleteEditModel aEdit)
        {
            // Sets Name to an empty string when it had text. A Name that is already null or empty
            // returns false, so that row is not rewritten and keeps its LastUpdateTime and Tag.
            bool _Result = false;
            try
            {

                foreach (var col in aEdit.Coloums)
                {
                    if (col == JW_Plan.Name)
                    {
                        if (string.IsNullOrEmpty(aData.Name) == false)
                        {

                            // An empty string is stored rather than null, so a cleared name reads
                            // back as "".
                            aData.Name = "";
                            _Result = true;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }

            return _Result;
        }

        /// <summary>
        /// 统一在前面或者后面加词
        /// </summary>
        public static AdvEditResult WordCommon(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordCommonEditModel aData)
        {
            // Applies WordEditHelper.WordEditCommon with CommonString to the Name of the selected
            // plans. The transaction, the parallel chunking, NeedDeal gating, the optional
            // RepeatValid and the commit order are the same as in the other name edits.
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
                // LastUpdateTime and Tag are always written, with NameBak added under the same
                // NeedRepeat or NeedBackup rule.
                var _UpdateColumns = new List<string> { JW_Plan.LastUpdateTime, JW_Plan.Tag };
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Plan.NameBak);
                }
                _UpdateColumns.AddRange(aData.Coloums);
                var _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
                {
                    if (list.Count > 0)
                    {
                        var _DataModel = GetList(_DBHelper.Conn, list);
                        // This inner split passes TaskCount directly, as the replace path does.
                        System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(list, EditorConfig.TaskCount), sublist =>
                        {
                            foreach (var uuid in sublist)
                            {
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    break;
                                }
                                else
                                {
                                    if (sublist.IndexOf(uuid) % 100 == 0)
                                    {
                                        Interlocked.Add(ref _TaskCurrentCount, 100);
                                    }
                                    var _MPlan = _DataModel.Find(t => t.UUID == uuid);
                                    // Rows that are missing or rejected by NeedDeal abort the run
                                    // instead of being skipped.
                                    if (_MPlan != null && NeedDeal(_MPlan.Tag))
                                    {
                                        // CommonEditName returns false when nothing changed, and
                                        // then the row is not written.
                                        bool _NeedUpdate = CommonEditName(_MPlan, aData);

                                        if (_NeedUpdate)
                                        {
                                            _MPlan.Tag = EditorStatusHelper.SetSettingEditStatus(_MPlan.Tag);
                                            _MPlan.LastUpdateTime = _UpdateTime;
                                            UpdateByColumns(_DBHelper.Conn, _MPlan, _UpdateColumns.ToArray());
                                        }
                                    }
                                    else
                                    {
                                        _TaskResult = false;
                                        break;
                                    }
                                }
                            }
                            Interlocked.Add(ref _TaskCurrentCount, sublist.Count);
                        });
                    }
                });
                // The duplicate check runs before the decision to commit or roll back, so its
                // result belongs to the same transaction.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0)
                    {
                        RepeatValid(_DBHelper.Conn);
                    }
                }
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The database commits first. The factories are committed only when that commit
                // returned normally.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeAgent.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 统一修改名称，返回值表示是否需要更新
        /// </summary>
        private static bool CommonEditName(MPlan aData, WordCommonEditModel aEdit)
        {
            // Only Name is edited. IsSkipNull true leaves null or empty names untouched, and a
            // change counts only when WordEditCommon's Result flag is set.
            bool _Result = false;
            try
            {

                foreach (var col in aEdit.Coloums)
                {
                    if (col == JW_Plan.Name)
                    {
                        // For example, with IsSkipNull false an empty name is still passed to
                        // WordEditCommon, which may then fill it.
                        if (aEdit.IsSkipNull == false || string.IsNullOrEmpty(aData.Name) == false)
                        {
                            var _OldResult = WordEditHelper.WordEditCommon(aData.Name, aEdit.CommonString);
                            if (_OldResult.Result)
                            {
                                aData.Name = _OldResult.NewValue;
                                _Result = true;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            
            return _Result;
        }
        /// <summary>
        /// 节点粘贴
        /// </summary>
        public static bool Paste(TaskCommand aComm, DBKey aKey, CopyCutPasteModel aData)
        {
            // Sends the request on by EditType. Copy and Cut return whatever their handler
            // returns, and any other EditType returns true without doing anything. No transaction
            // is opened here, and exceptions from either handler are logged and returned as false.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:
                        return PasteCopiedPlans(aComm, aKey, aData);
                    case CopyCutPasteType.Cut:
                        return PasteCutPlans(aComm, aKey,  aData);
                }
                // Reached only for an EditType that is neither Copy nor Cut, which counts as
                // success.
                return true;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }
    }
}
