/*
 * Bulk-edits one column, Desc2, VisitUrl, ShowUrl or Pause, on many idea rows chosen by UUID,
 * writing the same value into each row. Each method checks that the keys exist, splits them into
 * chunks and starts one task per chunk. Each task selects its rows, changes each one in memory and
 * saves it with a per-row update, holding a lock on the shared connection while it reads and
 * writes. All tasks share a success flag, a progress counter and the caller's TaskCommand, which
 * gets progress through ReportValue and the outcome through Complate once every task has ended.
 * For the three text columns, a value that looks like a path but names no existing file is
 * recorded as an error entry in the row's LocalStatus JSON.
 */
using Bootstrap2;
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using System.Threading.Tasks;
using Pro.QH360API;
using System.Collections.Concurrent;

namespace Editor.BLL.EditorDB
{
    public static partial class BIdea
    {
        #region 批量修改

        #region 根据外键修改

        /// <summary>
        /// 根据外键修改描述2
        /// </summary>
        public static void UpdateDesc2(TaskCommand aComm, DBHelper _DBHelper, TreeEditStatusFactory _TreeStatus, string aData, List<long> aKey)
        {
            // When IdeaExists finds nothing for these keys, progress is reported as count of count
            // and the method returns at once. No task is started, and the Complate call at the end
            // is not reached.
            if (!IdeaExists(_DBHelper.Conn, aKey))
            {
                aComm.ReportValue(aKey.Count, aKey.Count, null);
                return;
            }

            // It stays false until the tasks are about to start. A failing task sets it back to
            // false, and its last value is what Complate reports.
            bool _TaskResult = false;
            // Only these columns are read into each model. Apart from LastUpdateTime, which is
            // assigned below, the update list must stay within this list so that no unread field
            // is written back.
            SqlColumn[] _SelectColumns = IdeaColumns("UUID", "GroupUUID", "Tag", "Desc2", "LocalStatus");
            string[] _UpdateColumns = new string[] { "Desc2", "LocalStatus", "Tag", "LastUpdateTime" };
            // The time is taken once, before any task starts. Every row in the call therefore gets
            // the same LastUpdateTime; for example, 2,500 rows in three chunks all share one
            // timestamp.
            DateTime _UpdateTime = DateTime.Now;

            // This runs once for the whole batch, because every row receives the same aData. Null
            // means the value either is not a path or names a file that exists.
            LocalStatusModel _ErrorModel = null;
            string ValidColumn = "Desc2";
            // The file check applies only when IsUriPath accepts aData. Any other text is written
            // with no check.
            if (IsUriPath(aData))
            {
                if (!File.Exists(aData))
                {
                    // The entry names its column, so a row can drop or replace exactly this
                    // column's entry without touching errors recorded for other columns. One
                    // instance serves every row and is only read from here on.
                    _ErrorModel = new LocalStatusModel() { ColumnName = ValidColumn, ErrorCode = 1003 };
                }
            }

            // The chunk tasks all write to it, so it is concurrent. Key and value are both the
            // group UUID, so each group appears once however many of its ideas change.
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            try
            {
                // The counter is shared by all chunk tasks and advanced only through
                // MyTools.CountIncrement, so it counts the rows actually updated in the whole
                // call. Keys that match no row add nothing, so the final count can be lower than
                // _TaskTotalCount.
                int _TaskCurrentCount = 0;
                int _TaskTotalCount = aKey.Count;
                // Progress is shown as zero of the total before the first chunk starts.
                aComm.ReportValue(0, _TaskTotalCount, null);
                // The flag is set to true before any task is created, so the first check inside
                // each task lets it run.
                _TaskResult = true;
                List<Task> tasks = new List<Task>();
                // Keys are split into chunks of at most EditorConfig.TaskCount so each chunk
                // fits one IN clause; each chunk gets its own task. For example, 2,500 keys with a
                // limit of 1,000 give three tasks of 1,000, 1,000 and 500 rows.
                foreach (var taskUuid in TaskSplitHelper<long>.SplitCollectionsByPer(aKey, EditorConfig.TaskCount))
                {
                    // All chunk tasks share _DBHelper.Conn, _TaskResult, _TaskCurrentCount and
                    // _ParentDic; they read and write on the connection in turn. A failure in any
                    // task clears _TaskResult, and the other tasks then stop at their next check.
                    var t = Task.Factory.StartNew(() => {
                        try
                        {
                            // A chunk that starts after another chunk has failed, or after a
                            // cancel, ends here without querying.
                            if (!_TaskResult) { return; }
                            if (aComm.IsCancel) { return; }
                            List<SqlWhere> where = new List<SqlWhere>();
                            #region Where

                            // The select is limited to rows whose UUID is in this chunk's own key
                            // list. When aKey holds no duplicates, no two tasks read the same row.
                            var uuidWhere = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                            where.Add(uuidWhere);

                            #endregion

                            // All three commands are built on the shared connection before the
                            // lock is taken. The update and default-tag commands are then reused
                            // for every row, and their parameters are set again before each run.
                            DbCommand selectComm = ideaDal.GetSelectCommand(_DBHelper.Conn, where, null, null, _SelectColumns);
                            DbCommand updateComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            DbCommand delComm = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            // Only one chunk at a time can run its read-and-write loop on the
                            // connection. Other tasks wait here, so the chunks are processed one
                            // after another even though each has its own task.
                            lock (_DBHelper.Conn)
                            using (DbDataReader reader = ideaDal.ExecuteReader(selectComm))
                            {
                                // A null reader ends this chunk with no rows processed and leaves
                                // _TaskResult unchanged.
                                if (reader == null) { return; }
                                while (reader.Read())
                                {
                                    // These checks run on every row, so a failure in another chunk
                                    // or a cancel stops this loop partway through. Rows saved in
                                    // earlier iterations are not undone here.
                                    if (!_TaskResult) { return; }
                                    if (aComm.IsCancel) { return; }
                                    MIdea model = new MIdea();
                                    ReaderToModel(reader, model, _SelectColumns);
                                    // LocalStatus holds a JSON list of per-column error entries.
                                    // The code below treats a null result as having no entries.
                                    List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                    // At most one entry is kept for this column: the old one is
                                    // removed, and a new one is added only when the file check
                                    // failed. For example, entries for Desc2 and VisitUrl with a
                                    // missing file become VisitUrl plus a fresh Desc2 entry; with
                                    // a valid value they become just the VisitUrl entry.
                                    if (_ErrorModel != null)
                                    {
                                        if (localStatus == null) { localStatus = new List<LocalStatusModel>(); }
                                        else { localStatus.RemoveAll(e => e.ColumnName == ValidColumn); }
                                        localStatus.Add(_ErrorModel);
                                    }
                                    else
                                    {
                                        if (localStatus != null) { localStatus.RemoveAll(e => e.ColumnName == ValidColumn); }
                                    }
                                    // An absent or empty list is stored as an empty string rather
                                    // than as a serialized empty list.
                                    if (localStatus == null || localStatus.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                    }
                                    // Only a Default tag is moved to Update; any other tag value
                                    // is written back as it was.
                                    if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }

                                    model.Desc2 = aData;
                                    // UpdateRepeat is called after the new Desc2 is on the model
                                    // and before LastUpdateTime is set, so it sees the new value.
                                    // Of the four methods, only this one calls it.
                                    UpdateRepeat(model);
                                    // Assigning rather than adding means that a group seen again
                                    // just overwrites its own entry.
                                    _ParentDic[model.GroupUUID] = model.GroupUUID;
                                    model.LastUpdateTime = _UpdateTime;

                                    // The UUID is bound on its own because it picks the row and is
                                    // not in _UpdateColumns. The next call binds the four changed
                                    // columns from the model.
                                    ideaDal.SetParameter(updateComm, JW_Idea.UUID, model.UUID);
                                    ideaDal.SetParameter(updateComm, model, _UpdateColumns);
                                    ideaDal.ExecuteNonQuery(updateComm);

                                    // When EditorConfig.IgnoreTagCheck is 0, the command from
                                    // GetDefaultTagCommand also runs for this UUID right after its
                                    // update. Any other value skips it.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        ideaDal.SetParameter(delComm, JW_Idea.UUID, model.UUID);
                                        ideaDal.ExecuteNonQuery(delComm);
                                    }
                                    // Groups are added once per row, so one group is passed
                                    // several times when several of its ideas are in the batch.
                                    _TreeStatus.Add(EDataType.Idea, model.GroupUUID);

                                    // The shared counter is passed by reference so that every task
                                    // advances the same total. The new value is then reported
                                    // against the full key count.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // The error is logged and the shared flag is cleared, so other tasks
                            // stop at their next check. The task itself ends normally, so WaitAll
                            // does not throw for it.
                            ServiceLocator.GetLogParent().Print.Error(e);
                            _TaskResult = false;
                        }
                    });
                    tasks.Add(t);
                }
                // Waits for every chunk, so the reported outcome covers all finished rows.
                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception e)
            {
                // This catches failures outside the tasks, such as while splitting keys or
                // waiting. It only logs them.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            // Complate is called once, after all tasks have ended. It gets false if any task
            // failed and true otherwise, including when a cancel stopped the tasks early.
            aComm.Complate(null, _TaskResult);
        }

        /// <summary>
        /// 根据外键修改访问地址
        /// </summary>
        public static void UpdateVisitUrl(TaskCommand aComm, DBHelper _DBHelper, TreeEditStatusFactory _TreeStatus, string aData, List<long> aKey)
        {
            // This is the same early exit as in UpdateDesc2: progress is shown as full and nothing
            // is started or completed.
            if (!IdeaExists(_DBHelper.Conn, aKey))
            {
                aComm.ReportValue(aKey.Count, aKey.Count, null);
                return;
            }

            bool _TaskResult = false;
            // VisitUrl replaces Desc2 in both lists. As before, the update writes only columns
            // that were read, plus the new timestamp.
            SqlColumn[] _SelectColumns = IdeaColumns("UUID", "GroupUUID", "Tag", "VisitUrl", "LocalStatus");
            string[] _UpdateColumns = new string[] { "VisitUrl", "LocalStatus", "Tag", "LastUpdateTime" };
            DateTime _UpdateTime = DateTime.Now;

            LocalStatusModel _ErrorModel = null;
            string ValidColumn = "VisitUrl";
            // This is the same single file check as for Desc2, but the error entry is keyed by
            // VisitUrl.
            if (IsUriPath(aData))
            {
                if (!File.Exists(aData))
                {
                    _ErrorModel = new LocalStatusModel() { ColumnName = ValidColumn, ErrorCode = 1003 };
                }
            }

            try
            {
                int _TaskCurrentCount = 0;
                int _TaskTotalCount = aKey.Count;
                aComm.ReportValue(0, _TaskTotalCount, null);
                _TaskResult = true;
                List<Task> tasks = new List<Task>();
                // The chunking and shared state match UpdateDesc2, except that no group dictionary
                // is kept and UpdateRepeat is not called.
                foreach (var taskUuid in TaskSplitHelper<long>.SplitCollectionsByPer(aKey, EditorConfig.TaskCount))
                {
                    var t = Task.Factory.StartNew(() => {
                        try
                        {
                            if (!_TaskResult) { return; }
                            if (aComm.IsCancel) { return; }
                            List<SqlWhere> where = new List<SqlWhere>();
                            #region Where

                            var uuidWhere = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                            where.Add(uuidWhere);

                            #endregion

                            DbCommand selectComm = ideaDal.GetSelectCommand(_DBHelper.Conn, where, null, null, _SelectColumns);
                            DbCommand updateComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            DbCommand delComm = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            // Chunks take turns on the shared connection here, exactly as in
                            // UpdateDesc2.
                            lock (_DBHelper.Conn)
                            using (DbDataReader reader = ideaDal.ExecuteReader(selectComm))
                            {
                                if (reader == null) { return; }
                                while (reader.Read())
                                {
                                    // A failure in another chunk or a cancel ends this loop at the
                                    // next row.
                                    if (!_TaskResult) { return; }
                                    if (aComm.IsCancel) { return; }
                                    MIdea model = new MIdea();
                                    ReaderToModel(reader, model, _SelectColumns);
                                    List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                    // Only the VisitUrl entry is replaced or removed; entries for
                                    // other columns pass through unchanged.
                                    if (_ErrorModel != null)
                                    {
                                        if (localStatus == null) { localStatus = new List<LocalStatusModel>(); }
                                        else { localStatus.RemoveAll(e => e.ColumnName == ValidColumn); }
                                        localStatus.Add(_ErrorModel);
                                    }
                                    else
                                    {
                                        if (localStatus != null) { localStatus.RemoveAll(e => e.ColumnName == ValidColumn); }
                                    }
                                    // With no entries left, the column is cleared to an empty
                                    // string.
                                    if (localStatus == null || localStatus.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                    }
                                    // A Default tag becomes Update; other tags are kept.
                                    if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }

                                    model.VisitUrl = aData;
                                    model.LastUpdateTime = _UpdateTime;

                                    ideaDal.SetParameter(updateComm, JW_Idea.UUID, model.UUID);
                                    ideaDal.SetParameter(updateComm, model, _UpdateColumns);
                                    // The UUID parameter selects the row, and the model supplies
                                    // VisitUrl, LocalStatus, Tag and the shared timestamp.
                                    ideaDal.ExecuteNonQuery(updateComm);

                                    // The default-tag command runs only when IgnoreTagCheck is 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        ideaDal.SetParameter(delComm, JW_Idea.UUID, model.UUID);
                                        ideaDal.ExecuteNonQuery(delComm);
                                    }
                                    _TreeStatus.Add(EDataType.Idea, model.GroupUUID);

                                    // Each updated row advances the shared counter once and
                                    // reports it.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            ServiceLocator.GetLogParent().Print.Error(e);
                            // Clearing the flag makes the remaining chunks stop at their next
                            // check, and Complate then reports failure.
                            _TaskResult = false;
                        }
                    });
                    tasks.Add(t);
                }
                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            // Complate runs after WaitAll, so the result covers every chunk.
            aComm.Complate(null, _TaskResult);
        }

        /// <summary>
        /// 根据外键修改公开地址
        /// </summary>
        public static void UpdateShowUrl(TaskCommand aComm, DBHelper _DBHelper, TreeEditStatusFactory _TreeStatus, string aData, List<long> aKey)
        {
            // With no matching ideas, full progress is reported and the method returns before any
            // task starts.
            if (!IdeaExists(_DBHelper.Conn, aKey))
            {
                aComm.ReportValue(aKey.Count, aKey.Count, null);
                return;
            }

            bool _TaskResult = false;
            SqlColumn[] _SelectColumns = IdeaColumns("UUID", "GroupUUID", "Tag", "ShowUrl", "LocalStatus");
            // ShowUrl, LocalStatus, Tag and LastUpdateTime are written; UUID only identifies the
            // row.
            string[] _UpdateColumns = new string[] { "ShowUrl", "LocalStatus", "Tag", "LastUpdateTime" };
            DateTime _UpdateTime = DateTime.Now;

            LocalStatusModel _ErrorModel = null;
            string ValidColumn = "ShowUrl";
            // A missing file named by a path-like value marks every row's ShowUrl with the same
            // error entry.
            if (IsUriPath(aData))
            {
                if (!File.Exists(aData))
                {
                    _ErrorModel = new LocalStatusModel() { ColumnName = ValidColumn, ErrorCode = 1003 };
                }
            }

            try
            {
                int _TaskCurrentCount = 0;
                int _TaskTotalCount = aKey.Count;
                aComm.ReportValue(0, _TaskTotalCount, null);
                _TaskResult = true;
                List<Task> tasks = new List<Task>();
                // The rows are split and run in one task per chunk, with the same shared flag and
                // counter as the other methods.
                foreach (var taskUuid in TaskSplitHelper<long>.SplitCollectionsByPer(aKey, EditorConfig.TaskCount))
                {
                    var t = Task.Factory.StartNew(() => {
                        try
                        {
                            if (!_TaskResult) { return; }
                            if (aComm.IsCancel) { return; }
                            List<SqlWhere> where = new List<SqlWhere>();
                            #region Where

                            var uuidWhere = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                            where.Add(uuidWhere);

                            #endregion

                            DbCommand selectComm = ideaDal.GetSelectCommand(_DBHelper.Conn, where, null, null, _SelectColumns);
                            DbCommand updateComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            DbCommand delComm = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            // The lock lets only one chunk use the connection at a time.
                            lock (_DBHelper.Conn)
                            using (DbDataReader reader = ideaDal.ExecuteReader(selectComm))
                            {
                                if (reader == null) { return; }
                                while (reader.Read())
                                {
                                    if (!_TaskResult) { return; }
                                    if (aComm.IsCancel) { return; }
                                    MIdea model = new MIdea();
                                    ReaderToModel(reader, model, _SelectColumns);
                                    List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                                    if (_ErrorModel != null)
                                    {
                                        if (localStatus == null) { localStatus = new List<LocalStatusModel>(); }
                                        else { localStatus.RemoveAll(e => e.ColumnName == ValidColumn); }
                                        localStatus.Add(_ErrorModel);
                                    }
                                    else
                                    {
                                        // When the file check passed or did not apply, only a
                                        // stale ShowUrl entry is dropped.
                                        if (localStatus != null) { localStatus.RemoveAll(e => e.ColumnName == ValidColumn); }
                                    }
                                    if (localStatus == null || localStatus.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(localStatus);
                                    }
                                    // Only a Default tag is moved to Update.
                                    if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }

                                    model.ShowUrl = aData;
                                    model.LastUpdateTime = _UpdateTime;

                                    ideaDal.SetParameter(updateComm, JW_Idea.UUID, model.UUID);
                                    ideaDal.SetParameter(updateComm, model, _UpdateColumns);
                                    ideaDal.ExecuteNonQuery(updateComm);

                                    // The extra per-row command depends on IgnoreTagCheck being 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        ideaDal.SetParameter(delComm, JW_Idea.UUID, model.UUID);
                                        ideaDal.ExecuteNonQuery(delComm);
                                    }
                                    // The row's group is reported on every row, so repeats are
                                    // possible.
                                    _TreeStatus.Add(EDataType.Idea, model.GroupUUID);

                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            ServiceLocator.GetLogParent().Print.Error(e);
                            // A failure is logged, and the cleared flag both stops the other
                            // chunks and becomes the reported result.
                            _TaskResult = false;
                        }
                    });
                    tasks.Add(t);
                }
                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            // Complate reports true unless a task failed, even when a cancel cut the work short.
            aComm.Complate(null, _TaskResult);
        }

        /// <summary>
        /// 根据外键修改暂停状态
        /// </summary>
        public static void UpdatePause(TaskCommand aComm, DBHelper _DBHelper, TreeEditStatusFactory _TreeStatus, EPause aData, List<long> aKey)
        {
            // As in the other methods, missing keys give full progress and an immediate return.
            if (!IdeaExists(_DBHelper.Conn, aKey))
            {
                aComm.ReportValue(aKey.Count, aKey.Count, null);
                return;
            }

            bool _TaskResult = false;
            // Pause has no file check, so LocalStatus is neither read nor written and keeps its
            // stored value.
            SqlColumn[] _SelectColumns = IdeaColumns("UUID", "GroupUUID", "Tag", "Pause");
            string[] _UpdateColumns = new string[] { "Pause", "Tag", "LastUpdateTime" };
            DateTime _UpdateTime = DateTime.Now;

            try
            {
                int _TaskCurrentCount = 0;
                int _TaskTotalCount = aKey.Count;
                aComm.ReportValue(0, _TaskTotalCount, null);
                _TaskResult = true;
                List<Task> tasks = new List<Task>();
                // The chunking, locking and shared flag are the same as in the text-column
                // methods.
                foreach (var taskUuid in TaskSplitHelper<long>.SplitCollectionsByPer(aKey, EditorConfig.TaskCount))
                {
                    var t = Task.Factory.StartNew(() => {
                        try
                        {
                            if (!_TaskResult) { return; }
                            if (aComm.IsCancel) { return; }
                            List<SqlWhere> where = new List<SqlWhere>();
                            #region Where

                            var uuidWhere = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, taskUuid);
                            where.Add(uuidWhere);

                            #endregion

                            DbCommand selectComm = ideaDal.GetSelectCommand(_DBHelper.Conn, where, null, null, _SelectColumns);
                            DbCommand updateComm = ideaDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                            DbCommand delComm = ideaDal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                            lock (_DBHelper.Conn)
                            using (DbDataReader reader = ideaDal.ExecuteReader(selectComm))
                            {
                                if (reader == null) { return; }
                                while (reader.Read())
                                {
                                    // A failure elsewhere or a cancel stops the loop before the
                                    // next row is changed.
                                    if (!_TaskResult) { return; }
                                    if (aComm.IsCancel) { return; }
                                    MIdea model = new MIdea();
                                    ReaderToModel(reader, model, _SelectColumns);

                                    // Only a Default tag becomes Update; other tags stay as they
                                    // are.
                                    if (model.Tag == ETagType.Default) { model.Tag = ETagType.Update; }

                                    // The same EPause value and timestamp go to every row in the
                                    // batch.
                                    model.Pause = aData;
                                    model.LastUpdateTime = _UpdateTime;

                                    ideaDal.SetParameter(updateComm, JW_Idea.UUID, model.UUID);
                                    ideaDal.SetParameter(updateComm, model, _UpdateColumns);
                                    ideaDal.ExecuteNonQuery(updateComm);

                                    // The default-tag command runs for this UUID only when
                                    // IgnoreTagCheck is 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        ideaDal.SetParameter(delComm, JW_Idea.UUID, model.UUID);
                                        ideaDal.ExecuteNonQuery(delComm);
                                    }
                                    _TreeStatus.Add(EDataType.Idea, model.GroupUUID);

                                    // The shared counter is advanced and reported against the
                                    // total key count.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            ServiceLocator.GetLogParent().Print.Error(e);
                            // Clearing the flag stops the remaining chunks and makes the final
                            // result false.
                            _TaskResult = false;
                        }
                    });
                    tasks.Add(t);
                }
                // All chunks are waited on before the result is reported.
                Task.WaitAll(tasks.ToArray());
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            // Complate runs once, with the shared flag as the result.
            aComm.Complate(null, _TaskResult);
        }

        #endregion

        #endregion
    }
}
