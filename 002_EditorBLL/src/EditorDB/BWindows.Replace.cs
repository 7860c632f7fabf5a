/*
 * Applies batch text edits (regex replace, insert and delete) to the text and URL columns of
 * selected MWindows records. WordInsert and WordDelete share the same pipeline: open one DB
 * transaction, split the selected ids into chunks and process the chunks with Parallel.ForEach.
 * Each chunk fetches each record, edits it in memory through ApplyWordInsert or ApplyWordReplace,
 * and writes back only the affected columns. The chunk then backs up its rows and syncs tree
 * status. Chunk results fold into one shared flag that decides between rollback and commit. On
 * commit, the grid-index and tree-status factories are committed after the DB transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using StringTable;
using Editor.Domain.EditorDB;
using Editor.Domain.Config;
using Editor.Domain.Common;
using Editor.BLL.Factory;
using Bootstrap2;
using System.Text.RegularExpressions;

namespace Editor.BLL.EditorDB
{
    public partial class BWindows
    {
        #region 批量替换

        /// <summary>
        /// Edits the requested columns of one record in place, routing each column name to the
        /// matching property. Returns true if at least one column was changed by WordEditHelper.
        /// WordDelete calls it with an empty ReplaceString, so it serves both replace and delete.
        /// </summary>
        private static bool ApplyWordReplace(MWindows data, Regex regex, WordReplaceEditModel args)
        {
            var isChange = false;
            var regexString = regex.ToString();
            // The same replacement text is used for every selected column; for WordDelete it is
            // string.Empty.
            var targetString = args.ReplaceString;

            try
            {
                // Column names come from the request. A name with no case below is silently
                // ignored. The continue inside each case jumps to the next column rather than
                // leaving the switch.
                foreach (var col in args.Coloums)
                {
                    switch (col)
                    {
                        case JW_Windows.Title1:
                            {
                                // Title and Description columns go through WordEditReplace. The
                                // property is overwritten only when the helper reports a change,
                                // so isChange stays false for columns the regex did not affect.
                                var result = WordEditHelper.WordEditReplace(data.Title1, targetString, regex);
                                if (result.Result)
                                {
                                    data.Title1 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Title2:
                            {
                                var result = WordEditHelper.WordEditReplace(data.Title2, targetString, regex);
                                if (result.Result)
                                {
                                    data.Title2 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Title3:
                            {
                                var result = WordEditHelper.WordEditReplace(data.Title3, targetString, regex);
                                if (result.Result)
                                {
                                    data.Title3 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Title4:
                            {
                                var result = WordEditHelper.WordEditReplace(data.Title4, targetString, regex);
                                if (result.Result)
                                {
                                    data.Title4 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Url1:
                            {
                                // URL columns use the Http variant of the helper instead of the
                                // plain one; the write-back rule is the same as for the text
                                // columns.
                                var result = WordEditHelper.WordEditReplaceHttp(data.Url1, targetString, regex);
                                if (result.Result)
                                {
                                    data.Url1 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Url2:
                            {
                                var result = WordEditHelper.WordEditReplaceHttp(data.Url2, targetString, regex);
                                if (result.Result)
                                {
                                    data.Url2 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Url3:
                            {
                                var result = WordEditHelper.WordEditReplaceHttp(data.Url3, targetString, regex);
                                if (result.Result)
                                {
                                    data.Url3 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Url4:
                            {
                                var result = WordEditHelper.WordEditReplaceHttp(data.Url4, targetString, regex);
                                if (result.Result)
                                {
                                    data.Url4 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Description1:
                            {
                                // Description columns follow the same pattern as the Title
                                // columns, using the plain WordEditReplace helper.
                                var result = WordEditHelper.WordEditReplace(data.Description1, targetString, regex);
                                if (result.Result)
                                {
                                    data.Description1 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Description2:
                            {
                                var result = WordEditHelper.WordEditReplace(data.Description2, targetString, regex);
                                if (result.Result)
                                {
                                    data.Description2 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Description3:
                            {
                                var result = WordEditHelper.WordEditReplace(data.Description3, targetString, regex);
                                if (result.Result)
                                {
                                    data.Description3 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Description4:
                            {
                                var result = WordEditHelper.WordEditReplace(data.Description4, targetString, regex);
                                if (result.Result)
                                {
                                    data.Description4 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Columns already changed before the
                // failure keep their new values on data, and the return value reflects those
                // changes.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            // The caller uses this flag to decide whether the record is written back at all.
            return isChange;
        }

        #endregion

        #region 批量插入

        /// <summary>
        /// 批量插入
        /// 返回更新结果
        /// </summary>
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordInsertEditModel aData)
        {
            // The transaction is opened before the try block, and every chunk in the parallel loop
            // works through this same helper. All row updates therefore commit or roll back
            // together at the end.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            // These two factories accumulate side effects during the run. They are committed only
            // after the DB transaction commits successfully.
            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            var _EditResult = new AdvEditResult();

            try
            {
                //检查是否需要取消
                if (aComm.IsCancel)
                {
                    // Early exit when the task was cancelled before any work; the finally block
                    // still releases the writer.
                    _EditResult.Result = false;
                    return _EditResult;
                }

                //更新字段列表
                List<string> _UpdateColumns = new List<string>() { JW_Windows.LastUpdateTime, JW_Windows.Tag };
                // The GroupUUID column is written back whenever repeat checking or backup is
                // active. For example, Coloums = [Title1, Url2] with backup on yields
                // LastUpdateTime, Tag, GroupUUID, Title1, Url2.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Windows.GroupUUID);
                }
                // The requested column names are also the keys that ApplyWordInsert switches on,
                // so only those properties plus the bookkeeping columns reach the database.
                _UpdateColumns.AddRange(aData.Coloums);

                //重复检查列表
                var _ParentDic = new ConcurrentDictionary<long, long>();

                //更新时间
                var _UpdateTime = DateTime.Now;

                //多线程时的其它用到的参数
                int _TaskTotalCount = aSelectedUuid.Count;  //总数
                // Progress counter shared by all chunks; it is incremented with Interlocked
                // because chunks run on different threads.
                int _TaskCurrentCount = 0;                  //当前进度
                // Starts true; any chunk that fails sets it to false, and the final branch then
                // rolls the whole batch back.
                bool _TaskResult = true;                    //结果
                
                //分割任务
                List<List<long>> _TaskSplitList = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                // The selected ids are divided by TaskSplitHelper according to
                // EditorConfig.TaskCount, and each resulting list is processed as one parallel
                // unit.
                Parallel.ForEach(_TaskSplitList, (currentList) =>
                {
                    int _TempCount = 0;
                    // Chunk-local success flag; it decides whether this chunk backs up rows and
                    // syncs tree status, and is finally folded into _TaskResult.
                    bool _TempResult = true;
                    // These locals alias the shared instances created above, so every chunk uses
                    // the same connection and the same factories.
                    DBHelper _TempDBHelper = _DBHelper;
                    GridIndexFactory _TempGridAgent = _GridAgent;
                    TreeEditStatusFactory _TempTreeStatus = _TreeStatus;
                    try
                    {
                        //变量
                        List<long> _GridList = new List<long>();
                        List<long> _GridParentList = new List<long>();
                        StringBuilder _ExecSqlstr = new StringBuilder();
                        StringBuilder _WhereSqlStr = new StringBuilder();
                        Regex _Regex = new Regex("(?<=^|>|])([^<>[]+)(?=<|\\[|$)");

                        foreach (var item in currentList)
                        {
                            //检查是否需要取消
                            if (aComm.IsCancel)
                            {
                                // A cancel mid-chunk stops this chunk and marks it failed, which
                                // forces a rollback of the entire batch.
                                _TempResult = false;
                                break;
                            }

                            //获取当前数据
                            var _IsSuccess = false;
                            // Loads the current record by id. A missing record leaves _IsSuccess
                            // false and so fails the chunk.
                            var _OldData = GetOne(_TempDBHelper.Conn, item);

                            if (_OldData != null)
                            {
                                //备份
                                if (aData.NeedBackup)
                                {
                                    // The id is queued for backup when the record is fetched.
                                    // BackupRows runs only after the whole chunk has been
                                    // processed.
                                    _GridList.Add(_OldData.UUID);
                                }

                                bool _UpdateFileTag = false;
                                // _ValueData is the same object as _OldData, so the in-place edits
                                // below change the fetched instance directly.
                                var _ValueData = _OldData;
                                
                                // Returns false when no column changed. That includes the case
                                // where IsSkipNull skipped every selected column.
                                _UpdateFileTag = BWindows.ApplyWordInsert(_ValueData, aData);

                                //需要保存
                                if (_UpdateFileTag)
                                {
                                    //变量
                                    StringBuilder _TempExecSqlStr = new StringBuilder();
                                    string _WhereSql = null;

                                    //更新
                                    _ValueData.UUID = _OldData.UUID;
                                    // The tag is passed through BGroup.EditedTag before the write,
                                    // and Tag is always among the update columns.
                                    _ValueData.Tag = BGroup.EditedTag(_ValueData.Tag);
                                    // Every row in the batch receives the same timestamp, captured
                                    // once before the parallel loop.
                                    _ValueData.LastUpdateTime = _UpdateTime;

                                    // Writes only the columns collected in _UpdateColumns. Success
                                    // requires at least one affected row.
                                    _IsSuccess = UpdateByColumns(_TempDBHelper.Conn, _ValueData, _UpdateColumns.ToArray()) > 0;

                                    //执行结果
                                    if (_IsSuccess)
                                    {
                                        //重复检查
                                        if (_NeedRepeat)
                                        {
                                            // TryAdd keeps each GroupUUID once even when many
                                            // updated rows share it, so RepeatValid later gets a
                                            // distinct list.
                                            _ParentDic.TryAdd(_OldData.GroupUUID, 1);
                                        }

                                        //保存需要执行的SQL
                                        _ExecSqlstr.AppendLine(_TempExecSqlStr.ToString());
                                        _WhereSqlStr.AppendLine(_WhereSql);
                                    }
                                }
                            }

                            // A missing record, an edit that changed nothing, or an update that
                            // affected zero rows all end the chunk here. _TaskResult is then
                            // cleared, so one such id rolls back the whole batch.
                            if (!_IsSuccess)
                            {
                                _TempResult = false;
                                break;
                            }
                            else
                            {
                                Interlocked.Increment(ref _TempCount);
                            }

                            //进度报告
                            Interlocked.Increment(ref _TaskCurrentCount);
                            // The counter spans all chunks, so the message shows overall progress,
                            // e.g. "(3/10)" after any three ids finish across the threads.
                            aComm.ReportMessage(string.Format("批处理更新(插入)({0}/{1})", _TaskCurrentCount, _TaskTotalCount));
                            // The same overall count is also reported as a numeric value, with the
                            // total taken from the full selection.
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                        }

                        //更新DB

                        //清空变量
                        _ExecSqlstr.Clear();
                        _WhereSqlStr.Clear();

                        //备份
                        if (_TempResult && aData.NeedBackup)
                        {
                            // Backup runs once per chunk, over all rows fetched in that chunk, and
                            // only if every item in the chunk succeeded. A backup failure fails
                            // the chunk.
                            _TempResult = BackupRows(_TempDBHelper.Conn, _GridList);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception inside the chunk marks it failed and is logged; it does
                        // not propagate out of Parallel.ForEach.
                        _TempResult = false;
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }

                    //同步状态
                    if (_TempResult && _NeedRepeat)
                    {
                        // The lock on the shared connection lets only one chunk at a time run
                        // TreeStatusOf. It is called with the chunk's full id list.
                        lock (_TempDBHelper.Conn)
                        {
                            _TempResult = TreeStatusOf(_TempDBHelper.Conn, _TempTreeStatus, currentList);
                        }
                    }

                    //结果
                    if (!_TempResult)
                    {
                        // Only false is ever written here, so one failing chunk is enough to make
                        // the final result a rollback.
                        _TaskResult = false;
                    }
                    else
                    {

                        //绑定任务
                        if (_NeedRepeat)
                        {
                        }
                        if (aData.NeedBackup)
                        {
                        }
                    }
                });

                //检查重复
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Repeat validation runs only when it is not disabled in EditorConfig and at
                    // least one row with a group was updated. It is applied to the distinct
                    // GroupUUIDs collected by the chunks.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        BWindows.RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                //最终结果
                if (aComm.IsCancel || !_TaskResult)
                {
                    // A cancel that arrived after the parallel loop also rolls back, even when
                    // every chunk succeeded.
                    _DBHelper.Rollback();
                    _EditResult.Result = false;

                    return _EditResult;
                }
                else
                {
                    //同步Status
                    _DBHelper.Commit();

                    // The grid index is committed only when backups were taken, and only after the
                    // DB transaction has committed.
                    if (aData.NeedBackup)
                    {
                        _GridAgent.Commit();
                    }

                    // Tree status is committed last, after the data it describes is durable.
                    _TreeStatus.Commit();

                    _EditResult.Result = true;
                    return _EditResult;
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the chunks, such as from RepeatValid or a commit, rolls
                // back the transaction and is reported as a failed result rather than thrown.
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every exit path, including the early cancel return, so the writer held
                // by this DBHelper is always released.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion

        #region 批量插入 - 逐个

        /// <summary>
        /// Inserts args.InsertString into each requested column of one record, passing args.Post
        /// through to the helper. It mutates data in place and returns true if any column changed.
        /// Unknown column names are ignored.
        /// </summary>
        private static bool ApplyWordInsert(MWindows data, WordInsertEditModel args)
        {
            var isChange = false;

            try
            {
                foreach (var col in args.Coloums)
                {
                    switch (col)
                    {
                        case JW_Windows.Title1:
                            {
                                // With IsSkipNull set, null or empty fields are left untouched and
                                // do not count as a change.
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Title1))
                                { 
                                    continue;
                                }
                                // The property is overwritten only when the helper reports a
                                // change, which sets isChange.
                                var result = WordEditHelper.WordEditInsert(data.Title1, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Title1 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Title2:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Title2))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsert(data.Title2, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Title2 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Title3:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Title3))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsert(data.Title3, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Title3 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Title4:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Title4))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsert(data.Title4, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Title4 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        // Description columns follow the same skip and write-back rules as Title
                        // columns, using the plain insert helper.
                        case JW_Windows.Description1:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Description1))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsert(data.Description1, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Description1 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Description2:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Description2))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsert(data.Description2, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Description2 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Description3:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Description3))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsert(data.Description3, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Description3 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Description4:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Description4))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsert(data.Description4, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Description4 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        // URL columns use the Http variant of the insert helper; the IsSkipNull
                        // check still applies first.
                        case JW_Windows.Url1:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Url1))
                                {
                                    continue;
                                }
                                // Only the helper differs for URL columns; the result handling
                                // matches the text columns.
                                var result = WordEditHelper.WordEditInsertHttp(data.Url1, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Url1 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Url2:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Url2))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsertHttp(data.Url2, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Url2 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Url3:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Url3))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsertHttp(data.Url3, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Url3 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                        case JW_Windows.Url4:
                            {
                                if (args.IsSkipNull && string.IsNullOrEmpty(data.Url4))
                                {
                                    continue;
                                }
                                var result = WordEditHelper.WordEditInsertHttp(data.Url4, args.InsertString, args.Post);
                                if (result.Result)
                                {
                                    data.Url4 = result.NewValue;
                                    isChange = true;
                                }

                                continue;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed; edits already made stay on data and are
                // reflected in the returned flag.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            // A false result here makes WordInsert treat the record as failed.
            return isChange;
        }

        #endregion

        #region 批量删除

        /// <summary>
        /// 批量删除
        /// 返回更新结果
        /// </summary>
        public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
        {
            // One transaction spans all chunks, so the deletions are applied to all records or to
            // none.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            var _GridAgent = new GridIndexFactory(aKey);
            var _TreeStatus = new TreeEditStatusFactory(aKey);
            var _EditResult = new AdvEditResult();

            try
            {
                //检查是否需要取消
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                //更新字段列表
                List<string> _UpdateColumns = new List<string>() { JW_Windows.LastUpdateTime, JW_Windows.Tag };
                // Same rule as in WordInsert: GroupUUID is written back when repeat checking or
                // backup is active.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Windows.GroupUUID);
                }
                _UpdateColumns.AddRange(aData.Coloums);

                //重复检查列表
                var _ParentDic = new ConcurrentDictionary<long, long>();
                
                //更新时间
                var _UpdateTime = DateTime.Now;

                //多线程时的其它用到的参数
                int _TaskTotalCount = aSelectedUuid.Count;  //总数
                int _TaskCurrentCount = 0;                  //当前进度
                bool _TaskResult = true;                    //结果
                
                //分割任务
                List<List<long>> _TaskSplitList = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                // Chunks are processed concurrently, sharing the DB helper, factories, progress
                // counter and result flag.
                Parallel.ForEach(_TaskSplitList, (currentList) =>
                {
                    int _TempCount = 0;
                    bool _TempResult = true;
                    DBHelper _TempDBHelper = _DBHelper;
                    GridIndexFactory _TempGridAgent = _GridAgent;
                    TreeEditStatusFactory _TempTreeStatus = _TreeStatus;
                    try
                    {
                        //变量
                        List<long> _GridList = new List<long>();
                        List<long> _GridParentList = new List<long>();
                        StringBuilder _ExecSqlstr = new StringBuilder();
                        StringBuilder _WhereSqlStr = new StringBuilder();
                        // Matches each run of characters other than '<', '>' or '[' that starts at
                        // the string start, after '>' or after ']', and ends before '<', '[' or
                        // the string end. For "a<b>c[d]" the runs matched are "a" and "c".
                        Regex _Regex = new Regex("(?<=^|>|])([^<>[]+)(?=<|\\[|$)");

                        foreach (var item in currentList)
                        {
                            //检查是否需要取消
                            if (aComm.IsCancel)
                            {
                                _TempResult = false;
                                break;
                            }

                            //获取当前数据
                            var _IsSuccess = false;
                            // A missing record leaves _IsSuccess false, which fails the chunk just
                            // as in WordInsert.
                            var _OldData = GetOne(_TempDBHelper.Conn, item);

                            if (_OldData != null)
                            {
                                //备份
                                if (aData.NeedBackup)
                                {
                                    _GridList.Add(_OldData.UUID);
                                }

                                bool _UpdateFileTag = false;
                                var _ValueData = _OldData;

                                // Deletion reuses ApplyWordReplace with an empty replacement and
                                // the request's columns. The regex above selects what is removed,
                                // so there is no separate delete routine.
                                _UpdateFileTag = BWindows.ApplyWordReplace(_ValueData, _Regex, new WordReplaceEditModel()
                                    {
                                        ReplaceString = string.Empty,
                                        Coloums = aData.Coloums
                                    });

                                //需要保存
                                if (_UpdateFileTag)
                                {
                                    //变量
                                    StringBuilder _TempExecSqlStr = new StringBuilder();
                                    string _WhereSql = null;

                                    //更新
                                    _ValueData.UUID = _OldData.UUID;
                                    // As in WordInsert, the tag goes through BGroup.EditedTag and
                                    // the shared batch timestamp is applied before the column
                                    // update.
                                    _ValueData.Tag = BGroup.EditedTag(_ValueData.Tag);
                                    _ValueData.LastUpdateTime = _UpdateTime;

                                    _IsSuccess = UpdateByColumns(_TempDBHelper.Conn, _ValueData, _UpdateColumns.ToArray()) > 0;

                                    //执行结果
                                    if (_IsSuccess)
                                    {
                                        //重复检查
                                        if (_NeedRepeat)
                                        {
                                            // Collects distinct GroupUUIDs of updated rows for the
                                            // repeat validation after the parallel loop.
                                            _ParentDic.TryAdd(_OldData.GroupUUID, 1);
                                        }

                                        //保存需要执行的SQL
                                        _ExecSqlstr.AppendLine(_TempExecSqlStr.ToString());
                                        _WhereSqlStr.AppendLine(_WhereSql);
                                    }
                                }
                            }

                            // A record that the regex left unchanged counts as a failure here too
                            // and stops the chunk.
                            if (!_IsSuccess)
                            {
                                _TempResult = false;
                                break;
                            }
                            else
                            {
                                Interlocked.Increment(ref _TempCount);
                            }

                            //进度报告
                            Interlocked.Increment(ref _TaskCurrentCount);
                            // Same cross-chunk progress reporting as WordInsert, labelled for
                            // deletion.
                            aComm.ReportMessage(string.Format("批处理更新(删除)({0}/{1})", _TaskCurrentCount, _TaskTotalCount));
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                        }

                        //更新DB

                        //清空变量
                        _ExecSqlstr.Clear();
                        _WhereSqlStr.Clear();

                        //备份
                        if (_TempResult && aData.NeedBackup)
                        {
                            // Backs up the chunk's fetched rows only if every item in the chunk
                            // succeeded.
                            _TempResult = BackupRows(_TempDBHelper.Conn, _GridList);
                        }
                    }
                    catch (Exception ex)
                    {
                        _TempResult = false;
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }

                    //同步状态
                    if (_TempResult && _NeedRepeat)
                    {
                        lock (_TempDBHelper.Conn)
                        {
                            // The lock serialises TreeStatusOf calls on the shared connection
                            // across chunks.
                            _TempResult = TreeStatusOf(_TempDBHelper.Conn, _TempTreeStatus, currentList);
                        }
                    }

                    //结果
                    if (!_TempResult)
                    {
                        _TaskResult = false;
                    }
                    else
                    {

                        //绑定任务
                        if (_NeedRepeat)
                        {
                        }
                        if (aData.NeedBackup)
                        {
                        }
                    }
                });

                //检查重复
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Repeat validation runs only when not disabled in config and at least one
                    // grouped row was updated.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        BWindows.RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                //最终结果
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Cancellation or any failed chunk rolls back every deletion in the batch.
                    _DBHelper.Rollback();
                    _EditResult.Result = false;

                    return _EditResult;
                }
                else
                {
                    //同步Status
                    _DBHelper.Commit();

                    if (aData.NeedBackup)
                    {
                        // The grid index is committed only when backups were taken, after the
                        // database commit.
                        _GridAgent.Commit();
                    }

                    _TreeStatus.Commit();

                    _EditResult.Result = true;
                    return _EditResult;
                }
            }
            catch (Exception ex)
            {
                // Exceptions outside the chunks roll back the transaction and turn into a false
                // result.
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Always releases the writer, including after the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
