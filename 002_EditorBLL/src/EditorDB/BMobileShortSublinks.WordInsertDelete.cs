/*
 * Applies a bulk insertion or deletion of text to the chosen text and URL columns of the selected
 * MobileShortSublinks rows, all inside one database transaction. WordInsert and WordDelete follow
 * the same flow. Each row is loaded by its key, edited in memory, tagged and timestamped, then
 * written back with the base columns plus the chosen ones, while TaskCommand supplies progress,
 * pause and cancel. The groups of changed rows are gathered for a duplicate check after the loop,
 * and the transaction is then committed or rolled back as a whole. The grid index and tree status
 * factories collect entries during the loop and are committed only after the database commit;
 * ApplyWordInsertEdits does the per-column work for insertion.
 */
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// 插入文本
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordInsertEditModel aData)
        {
            // The writer is opened and its transaction begun before the try, so every path out of
            // the try, including the early cancel return, goes through the finally that releases
            // it.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Both factories are filled during the loop, but their Commit is called only after the
            // database commit, so the rollback and exception paths never reach it.
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            var _EditResult = new AdvEditResult();
            try
            {
                // A cancel raised before the work starts returns false before any row is read or
                // written.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Every write carries the key, the tag and the edit time, and the chosen columns
                // are appended below, so UpdateModel writes only these. For Coloums Text1 and
                // Url2, with no repeat check and no backup, the list is UUID, Tag, LastUpdateTime,
                // Text1, Url2.
                var _UpdateColumns = new List<string>() { JW_MobileShortSublinks.UUID, JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.LastUpdateTime };
                #region 修改重复验证字段

                // This result, together with NeedBackup, decides two things: whether GroupUUID is
                // added to the written columns, and whether RepeatValid runs after the loop.
                var _NeedRepeat = NeedRepeat(aData.Coloums);

                if (_NeedRepeat || aData.NeedBackup)
                    _UpdateColumns.Add(JW_MobileShortSublinks.GroupUUID);

                #endregion
                _UpdateColumns.AddRange(aData.Coloums);

                // Holds the distinct group ids of changed rows as a set; the stored value is
                // always 0 and is never read.
                var _ParentDic = new ConcurrentDictionary<long, long>();
                // The timestamp is taken once, so every row changed by this call gets the same
                // LastUpdateTime.
                var _UpdateTime = DateTime.Now;
                // Progress counts every selected id, whether it is changed, left alone or fails to
                // update. With 5 ids, of which 2 are unchanged and 3 are written, ReportValue is
                // called 5 times and ends at 5 of 5.
                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                // Cleared when a row update affects no rows. Once false, later rows stop at the
                // first check in the loop, and the transaction is rolled back after the loop.
                var _TaskResult = true;

                // Chunks run one at a time, and the rows inside one chunk run in order. All
                // workers share one connection and one transaction.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), new ParallelOptions() { MaxDegreeOfParallelism = 1 }, (items) =>
                {
                    // Chunks never run at the same time, so the counters and the result flag are
                    // plain locals updated without locking.
                    foreach (var item in items)
                    {
                        // This return leaves only the current chunk. Later chunks are still handed
                        // to the lambda, but each stops on its first row because this same check
                        // runs again.
                        if (!_TaskResult || aComm.IsCancel) return;
                        // Pausing polls every 10 ms. A cancel raised during the wait is not
                        // checked here; it is seen at the next row's check and still leads to the
                        // rollback after the loop.
                        if (aComm.IsPause) { while (aComm.IsPause) { System.Threading.Thread.Sleep(10); } }

                        // Each row is read through the shared connection, inside the same
                        // transaction that the writes use.
                        var _Model = GetByIndex(_DBHelper.Conn, item);

                        // The edits change the loaded model in memory. The result is true when at
                        // least one chosen column changed.
                        var _IsEdit = ApplyWordInsertEdits(_Model, aData);
                        // A row with no change counts toward progress but is not tagged, written,
                        // grouped or registered.
                        if (!_IsEdit)
                        {
                            aComm.ReportValue(++_TaskCurrentCount, _TaskTotalCount);
                            continue;
                        }

                        // A group is recorded only for rows that really changed, so the later
                        // duplicate check covers just the groups that were touched.
                        if (_NeedRepeat || aData.NeedBackup)
                        {
                            if (!_ParentDic.ContainsKey(_Model.GroupUUID))
                                _ParentDic.TryAdd(_Model.GroupUUID, 0);
                        }

                        // 新增的行仍为新增，其余标为修改
                        if (_Model.Tag != ETagType.Add)
                            _Model.Tag = ETagType.Update;
                        _Model.LastUpdateTime = _UpdateTime;

                        // Writes only the columns in the update list built above, through the
                        // shared connection and transaction.
                        var _UpdateResult = UpdateModel(_DBHelper.Conn, _Model, _UpdateColumns);
                        // An update affecting zero or fewer rows marks the whole run as failed.
                        // The row is still counted so progress keeps moving, and the next row ends
                        // the chunk.
                        if (_UpdateResult <= 0)
                        {
                            _TaskResult = false;
                            aComm.ReportValue(++_TaskCurrentCount, _TaskTotalCount);
                            continue;
                        }

                        // GroupUUID is always in the update list when this branch runs, because
                        // NeedBackup also added it there.
                        if (aData.NeedBackup)
                        {
                            // The edited row is registered with the grid under its group.
                            _GridAgent.Add(EDataType.MobileShortSublinks, _Model.GroupUUID, _Model.UUID);
                        }

                        // The condition is constant, so this runs for every row written, whatever
                        // the backup and repeat settings. A group with many written rows is added
                        // once for each of them.
                        if (true)
                        {
                            // Marks the row's group as having edited children.
                            _TreeStatus.Add(EDataType.MobileShortSublinks, _Model.GroupUUID);
                        }

                        aComm.ReportValue(++_TaskCurrentCount, _TaskTotalCount);
                    }
                });

                // Runs after all rows have been handled but before the commit-or-rollback
                // decision, on the same connection and inside the same transaction. It also runs
                // when the run is about to be rolled back.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Skipped when the configuration flag is non-zero or no row changed; each
                    // group id is passed once.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // A cancel or a failed update discards every row written in this call, so no
                // partial result is kept.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // The row changes become permanent only here. If Commit throws, the catch rolls
                // back and neither factory is committed.
                _DBHelper.Commit();

                // Grid entries are added only when backup is on, so their commit is conditional in
                // the same way.
                if (aData.NeedBackup)
                    _GridAgent.Commit();

                // Tree status is committed whatever the settings, matching the constant condition
                // under which its entries are added.
                _TreeStatus.Commit();

                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                // Exceptions from the loop, the duplicate check or the commit land here.
                // Parallel.ForEach wraps exceptions from its workers in an AggregateException, and
                // that is logged as it is.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every exit from the try, including the early cancel return and the
                // return in the catch.
                _DBHelper.ReleaseWriter();
            }
        }
        /// <summary>
        /// 插入
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool ApplyWordInsertEdits(MMobileShortSublinks c, WordInsertEditModel d)
        {
            // Set to true once any column changes and never reset, so one changed column is enough
            // for the caller to write the row.
            var _IsEdit = false;
            try
            {
                // Columns are applied in the order given. A name that matches no case leaves the
                // model untouched, although the caller still puts that name in its update list.
                foreach (var __Coloum in d.Coloums)
                {
                    switch (__Coloum)
                    {
                        // Inside this switch, continue moves on to the next column rather than
                        // leaving the switch, so a skipped or rejected column keeps its value.
                        case "Text1":
                            {
                                // With IsSkipNull set, a null or empty value is left as it is;
                                // otherwise the value goes to the helper like any other.
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text1))
                                    continue;
                                // The helper's Result flag decides whether its NewValue is taken.
                                // A false result leaves both the field and the edit flag as they
                                // were.
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text1, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text1 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        // Text2 to Text10 repeat the Text1 case exactly, each on its own field.
                        case "Text2":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text2))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text2, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text2 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Text3":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text3))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text3, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text3 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Text4":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text4))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text4, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text4 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Text5":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text5))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text5, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text5 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Text6":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text6))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text6, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text6 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Text7":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text7))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text7, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text7 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Text8":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text8))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text8, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text8 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Text9":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text9))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text9, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text9 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Text10":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Text10))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsert(c.Text10, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Text10 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        // The Url columns follow the same pattern, but they call
                        // WordEditInsertHttp instead of WordEditInsert, with the same insert
                        // string and Post value.
                        case "Url1":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url1))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url1, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url1 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Url2":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url2))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url2, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url2 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Url3":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url3))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url3, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url3 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Url4":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url4))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url4, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url4 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Url5":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url5))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url5, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url5 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Url6":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url6))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url6, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url6 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Url7":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url7))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url7, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url7 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Url8":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url8))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url8, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url8 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        case "Url9":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url9))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url9, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url9 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                        // Url10 is the last column handled. Any column name beyond the listed
                        // cases falls through the switch without an edit.
                        case "Url10":
                            {
                                if (d.IsSkipNull && string.IsNullOrEmpty(c.Url10))
                                    continue;
                                var _WordEditResult = WordEditHelper.WordEditInsertHttp(c.Url10, d.InsertString, d.Post);
                                if (!_WordEditResult.Result)
                                    continue;
                                c.Url10 = _WordEditResult.NewValue;
                                _IsEdit = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Columns changed before it keep their new
                // values on the model, and true is still returned if any changed, so the caller
                // writes them.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _IsEdit;
        }
        /// <summary>
        /// 清除文本
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
        {
            // Same setup as WordInsert: the writer and its transaction are opened first and
            // released in the finally.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            var _EditResult = new AdvEditResult();
            try
            {
                // A cancel raised before the start returns false without touching any row.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Built exactly as in WordInsert: key, tag and edit time, then GroupUUID when a
                // duplicate check or backup needs it, then the chosen columns.
                var _UpdateColumns = new List<string>() { JW_MobileShortSublinks.UUID, JW_MobileShortSublinks.Tag, JW_MobileShortSublinks.LastUpdateTime };
                #region 修改重复验证字段

                var _NeedRepeat = NeedRepeat(aData.Coloums);

                if (_NeedRepeat || aData.NeedBackup)
                    _UpdateColumns.Add(JW_MobileShortSublinks.GroupUUID);

                #endregion
                _UpdateColumns.AddRange(aData.Coloums);

                // Holds the distinct group ids of changed rows as a set; the values are never
                // read.
                var _ParentDic = new ConcurrentDictionary<long, long>();
                // One timestamp is shared by every row this call changes.
                var _UpdateTime = DateTime.Now;
                var _TaskTotalCount = aSelectedUuid.Count;
                var _TaskCurrentCount = 0;
                // Cleared by a failed row update, which then stops the remaining rows and forces a
                // rollback.
                var _TaskResult = true;

                // Same chunked loop as WordInsert, one chunk at a time. Only the per-row edit differs.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), new ParallelOptions() { MaxDegreeOfParallelism = 1 }, (items) =>
                {
                    foreach (var item in items)
                    {
                        // As in WordInsert, this ends only the current chunk. The repeated check
                        // stops each later chunk at its first row.
                        if (!_TaskResult || aComm.IsCancel) return;
                        // Polls every 10 ms while paused; a cancel raised meanwhile is acted on at
                        // the next row's check.
                        if (aComm.IsPause) { while (aComm.IsPause) { System.Threading.Thread.Sleep(10); } }

                        var _Model = GetByIndex(_DBHelper.Conn, item);

                        // The result is used the same way as ApplyWordInsertEdits' result: false
                        // means the row is counted but not written.
                        var _IsEdit = ApplyWordDeleteEdits(_Model, aData);
                        if (!_IsEdit)
                        {
                            aComm.ReportValue(++_TaskCurrentCount, _TaskTotalCount);
                            continue;
                        }

                        // Only groups of rows that really changed are gathered for the duplicate
                        // check.
                        if (_NeedRepeat || aData.NeedBackup)
                        {
                            if (!_ParentDic.ContainsKey(_Model.GroupUUID))
                                _ParentDic.TryAdd(_Model.GroupUUID, 0);
                        }

                        // 新增的行仍为新增，其余标为修改
                        if (_Model.Tag != ETagType.Add)
                            _Model.Tag = ETagType.Update;
                        _Model.LastUpdateTime = _UpdateTime;

                        // Writes the update list's columns through the shared connection and
                        // transaction.
                        var _UpdateResult = UpdateModel(_DBHelper.Conn, _Model, _UpdateColumns);
                        // An update affecting zero or fewer rows fails the whole run; the row is
                        // still counted for progress.
                        if (_UpdateResult <= 0)
                        {
                            _TaskResult = false;
                            aComm.ReportValue(++_TaskCurrentCount, _TaskTotalCount);
                            continue;
                        }

                        if (aData.NeedBackup)
                        {
                            // The edited row is registered with the grid under its group.
                            _GridAgent.Add(EDataType.MobileShortSublinks, _Model.GroupUUID, _Model.UUID);
                        }

                        // The condition is constant, so tree status gets an entry for every row
                        // written, whatever the settings.
                        if (true)
                        {
                            _TreeStatus.Add(EDataType.MobileShortSublinks, _Model.GroupUUID);
                        }

                        aComm.ReportValue(++_TaskCurrentCount, _TaskTotalCount);
                    }
                });

                // The duplicate check runs before the commit-or-rollback decision, inside the same
                // transaction.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // A cancel or any failed update rolls back every row written in this call.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // If this commit throws, the catch rolls back and neither factory is committed.
                _DBHelper.Commit();

                if (aData.NeedBackup)
                    _GridAgent.Commit();

                // The tree status commit runs after the grid commit and only on the success path.
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                // Logs the exception, rolls back the transaction, and leaves both factories
                // uncommitted.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Releases the writer on every exit from the try, including the early cancel
                // return.
                _DBHelper.ReleaseWriter();
            }
        }

    }
}
