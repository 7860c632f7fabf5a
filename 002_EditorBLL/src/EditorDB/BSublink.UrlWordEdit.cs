/*
 * Runs bulk edits on sublink rows. ParentDeleteReAdd copies every child of one group under a new
 * plan and group, then deletes or delete-tags each original. URLEdit, WordReplace, WordInsert and
 * WordDelete share one pattern: open a transaction, split the selected ids into chunks, and
 * process the chunks in parallel on the same connection. In each chunk, a per-row helper edits the
 * chosen columns and returns whether anything changed. Only changed rows are written back and
 * recorded in the tree and grid edit trackers. Afterwards the duplicate check may run over the
 * touched parents, then the transaction is rolled back on cancel or committed before the trackers,
 * and the writer is always released in finally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using Editor.BLL.Factory;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 小节:业务层
    /// </summary>
    public partial class BSublink
    {
        #region CustomFunction 自定义编辑方法

        /// <summary>
        /// 父节点删除再添加
        /// </summary>
        /// <param name="aComm">任务状态引用</param>
        /// <param name="aConn">数据库链接</param>
        /// <param name="aKey">数据标记</param>
        /// <param name="aGridAgent">网格编辑</param>
        /// <param name="aTreeStatus">树编辑状态</param>
        /// <param name="aOldGroupUUID">原父节点唯一标识</param>
        /// <param name="aNewPlanUUID">新项目唯一标识</param>
        /// <param name="aNewGroupUUID">新父节点唯一标识</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            // Works on the caller's connection and opens no transaction of its own, so rolling
            // back partial work is the caller's job. Returns false on cancel or on any exception.
            try
            {
                // A cancel seen here returns before any command is built or run.
                if (aComm.IsCancel)
                    return false;

                //查询列
                SqlColumn[] qc = new SqlColumn[]
                {
                    new SqlColumn()
                    {
                        ColumnName = JW_Sublink.UUID,
                        TableName = JW_Sublink.TableName
                    },
                    new SqlColumn()
                    {
                        ColumnName = JW_Sublink.Tag,
                        TableName = JW_Sublink.TableName
                    }
                };

                //修改列
                string[] qcu = new string[] { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                // Used as a set, with key and value equal, so a parent seen on many rows is passed
                // to RepeatValid only once.
                ConcurrentDictionary<long, long> parentDic = new ConcurrentDictionary<long, long>();

                //查询条件
                List<SqlWhere> qw = new List<SqlWhere>();
                // Every row of the old group is selected, whatever its tag, so rows already tagged
                // deleted are copied as well.
                SqlWhere wgroup = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.GroupUUID, aOldGroupUUID);
                qw.Add(wgroup);

                //生成对应数据库的SqlCommand
                DbCommand selectcomm = sublinkDal.GetSelectCommand(aConn, qw, null, null, qc);
                // The update and delete commands are built once and reused for each row, with
                // their parameters reset before each run.
                DbCommand updatecomm = sublinkDal.GetUpdateCommand(aConn, 0, qcu);
                DbCommand deletecomm = sublinkDal.GetDeleteCommand(aConn, 0);

                // The using block disposes the reader on every exit, including the cancel return
                // inside the loop.
                using (DbDataReader reader = sublinkDal.ExecuteReader(selectcomm))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // A cancel here returns false after earlier rows have already been
                            // copied, updated or deleted on aConn.
                            if (aComm.IsCancel)
                                return false;

                            //数据转实体类
                            MSublink model = new MSublink();
                            // Only UUID and Tag are filled from the reader; every other field of
                            // the model keeps the value a new MSublink starts with.
                            ReaderToModel(reader, model, qc);

                            //备份
                            long backup = GuidFactory.GetGuid(aKey);

                            //删除在添加
                            DbCommand deletereaddcomm = sublinkDal.GetCopyCommand(aConn, model.UUID, aNewPlanUUID, 0, aNewGroupUUID, 0, backup);
                            // The fresh id from GuidFactory goes into the copy command and is then
                            // registered in the grid under the new group, so the grid entry and
                            // the copy share that id.
                            sublinkDal.ExecuteNonQuery(deletereaddcomm);

                            //网格编辑状态:添加
                            aGridAgent.Add(EDataType.Sublink, aNewGroupUUID, backup);

                            // A row still tagged 新增 has never been saved elsewhere, so the old
                            // copy is removed outright. Any other row keeps its old copy, tagged
                            // deleted.
                            if (model.Tag == ETagType.Add)
                            {
                                //标记是新增状态,那么直接删除
                                aGridAgent.Delete(EDataType.Sublink, model.UUID);

                                //数据删除
                                sublinkDal.SetParameter(deletecomm, JW_Sublink.UUID, model.UUID);
                                // The delete command is keyed only by UUID, set just before it
                                // runs.
                                sublinkDal.ExecuteNonQuery(deletecomm);
                            }
                            else
                            {
                                //仅修改状态
                                model.Tag = ETagType.Delete;
                                // Each row gets its own timestamp, taken when that row is
                                // processed.
                                model.LastUpdateTime = DateTime.Now;

                                //数据更新
                                sublinkDal.SetParameter(updatecomm, JW_Sublink.UUID, model.UUID);
                                // The UUID parameter picks the row to change; the second call
                                // fills Tag and LastUpdateTime from the model.
                                sublinkDal.SetParameter(updatecomm, model, qcu);
                                sublinkDal.ExecuteNonQuery(updatecomm);
                            }

                            // Whatever GroupUUID the model holds is stored; it is later handed to
                            // RepeatValid and was added to the tree status just below.
                            parentDic[model.GroupUUID] = model.GroupUUID;

                            //小节树的编辑状态
                            aTreeStatus.Add(EDataType.Sublink, model.GroupUUID);
                        }
                    }
                }

                //重定义检测
                if (EditorConfig.IgnoreRepeatCheck == 0)
                {
                    // The check runs only when the config flag is 0 and at least one row was read.
                    // An empty old group leaves the set empty, so nothing is checked and the
                    // method still returns true.
                    if (parentDic.Count > 0)
                        RepeatValid(aConn, parentDic.Keys.ToList());
                }
                // Reaching here means every row was handled without cancel or exception, including
                // the case of zero rows.
                return true;
            }
            catch (Exception err)
            {
                // The exception is logged and swallowed; nothing is rolled back here.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
                return false;
            }
        }
        #endregion


        #region AdvEdit 编辑
        /// <summary>
        /// URL编辑扩展方法(线程安全)
        /// </summary>
        /// <param name="aComm">任务状态引用</param>
        /// <param name="aKey">数据标记</param>
        /// <param name="aSelectedUuid">选中行唯一标识集合</param>
        /// <param name="aData">URL编辑模型</param>
        /// <returns>返回是否执行成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult URLEdit(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, URLEditModel aData)
        {
            #region 准备参数

            //DB连接
            DBHelper _DBHelper = new DBHelper(aKey);
            // The transaction starts before the try. Every path out of the try, including the
            // early cancel return, passes through the finally that releases the writer.
            _DBHelper.BeginTransaction();

            //树编辑状态
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            //编辑结果
            AdvEditResult _EditResult = new AdvEditResult();
            #endregion

            try
            {
                #region 取消判断
                // Cancelled before any read or write: returns false without calling Rollback.
                if (aComm.IsCancel == true)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                #endregion

                #region 准备更新参数

                //查询列: 
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn()
                    {
                        ColumnName = JW_Sublink.UUID,
                        TableName = JW_Sublink.TableName
                    },
                    new SqlColumn()
                    {
                        ColumnName = JW_Sublink.Tag,
                        TableName = JW_Sublink.TableName
                    },
                    new SqlColumn()
                    {
                        ColumnName = JW_Sublink.DescUrl,
                        TableName = JW_Sublink.TableName
                    }
                };

                //修改列
                List<string> _UpdateColumns = new List<string> { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };
                // Coloums may be null here. In that case only Tag and LastUpdateTime are
                // written.
                if (aData.Coloums != null)
                    _UpdateColumns.AddRange(aData.Coloums);

                //修改时间
                DateTime _UpdateTime = DateTime.Now;

                //批量任务-总数量
                int _TaskTotalCount = aSelectedUuid.Count;

                //批量任务-当前数量
                int _TaskCurrentCount = 0;

                //批量任务-结果
                Boolean _TaskResult = true;

                #endregion

                #region 开始多线程任务
                // Chunk size comes from EditorConfig.TaskCount. All chunks run against the same
                // _DBHelper.Conn and the same transaction, and all of them read the shared cancel
                // flag and _TaskResult.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (lcp) =>
                {
                    #region 取消判断

                    // Returning from the lambda ends only this chunk; the other chunks stop at
                    // their own checks.
                    if (aComm.IsCancel == true)
                        return;

                    if (_TaskResult == false)
                        return;
                    #endregion

                    #region 准备构建每个线程中执行的参数

                    //查询条件
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Only the chunk's own ids are read (a range between its first and last id
                    // took in rows never chosen).
                    SqlWhere _Where1 = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, lcp);
                    _Wheres.Add(_Where1);

                    //生成对应数据库的SqlCommand
                    DbCommand _SelectComm = sublinkDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                    // Each chunk builds its own select and update commands, so parameter values
                    // set by one thread never land in a command another thread is running.
                    DbCommand _UpdateComm = sublinkDal.GetUpdateCommand(_DBHelper.Conn, -1, _UpdateColumns.ToArray());

                    #endregion

                    #region 执行并循环获取
                    // One reader per chunk, holding only that chunk's rows.
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 取消判断

                                // A return inside the reader loop also skips this chunk's progress
                                // report; the check after the parallel loop then rolls back
                                // everything.
                                if (aComm.IsCancel == true)
                                    return;

                                if (_TaskResult == false)
                                    return;

                                #endregion

                                //数据转实体类
                                MSublink _Source = new MSublink();
                                // Only the three columns in _SelectColumns are filled, which is
                                // enough for the URL edit and the update.
                                ReaderToModel(_Reader, _Source, _SelectColumns);
                                #region 进行编辑方法
                                // A row whose URL the helper left unchanged is not written, so its
                                // Tag and LastUpdateTime stay as they were.
                                if (URLEditFun(_Source, aData) == false)
                                    continue;
                                #endregion

                                //修改状态
                                if (_Source.Tag == ETagType.Add)
                                    _Source.Tag = ETagType.Add;
                                else
                                    _Source.Tag = ETagType.Update;
                                // Rows tagged Add keep that tag, because they have never been
                                // stored with any other state; every other changed row becomes
                                // Update.
                                _Source.LastUpdateTime = DateTime.Now;

                                // UUID keys the row. The second call copies every column in the
                                // update list from the model, so Tag, LastUpdateTime and the
                                // user's chosen columns are written together.
                                sublinkDal.SetParameter(_UpdateComm, JW_Sublink.UUID, _Source.UUID);
                                sublinkDal.SetParameter(_UpdateComm, _Source, _UpdateColumns.ToArray());

                                // The update runs inside the shared transaction, so nothing is
                                // final until the Commit below.
                                sublinkDal.ExecuteNonQuery(_UpdateComm);
                            }
                        }
                    }
                    #endregion

                    #region 任务进度更新结果
                    // The lock guards the shared counter. It grows by the chunk size, not by the
                    // number of rows changed. With 250 ids, the counter therefore reaches 250 once
                    // all chunks finish, even if only 3 rows changed.
                    lock (_EditResult)
                    {
                        _TaskCurrentCount += lcp.Count;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }

                    #endregion
                });
                #endregion

                #region 取消判断
                // Any cancel seen after the parallel loop rolls back every chunk's writes,
                // including those of chunks that finished.
                if (aComm.IsCancel == true || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                #endregion

                #region 调用提交
                // The data is committed before the tree status, so tree edit state is only
                // published for committed data.
                _DBHelper.Commit();
                _TreeStatus.Commit();

                #endregion

                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception err)
            {
                // An exception from any chunk surfaces here (Parallel.ForEach wraps it in an
                // AggregateException). The whole transaction is rolled back and the exception is
                // logged.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on success, cancel, rollback and exception alike.
                _DBHelper.ReleaseWriter();
            }

        }

        /// <summary>
        /// URL编辑扩展方法 URL编辑方法
        /// </summary>
        /// <param name="aSource">源实体</param>
        /// <param name="aModel">URL编辑模型定义</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool URLEditFun(MSublink aSource, URLEditModel aModel)
        {
            // Set only when a helper reports a change, so a row with no matching column returns
            // false and is skipped by the caller.
            Boolean _IsDataChange = false;

            try
            {
                // If Coloums is null, the foreach throws inside the try, the exception is logged
                // and false is returned, so URLEdit writes no row at all.
                foreach (string _Column in aModel.Coloums)
                {
                    switch (_Column)
                    {
                        #region 小节Url地址
                        // DescUrl is the only column this edit acts on; every other name in
                        // Coloums falls to default and is ignored.
                        case JW_Sublink.DescUrl:
                            {
                                // With IsSkipNull true, a null or empty DescUrl is left alone.
                                // With IsSkipNull false, the helper is called even on an empty
                                // value.
                                if (aModel.IsSkipNull == false || string.IsNullOrEmpty(aSource.DescUrl) == false)
                                {

                                    // Only a Result of true replaces the value; a false result
                                    // leaves DescUrl untouched and the flag unchanged.
                                    URLEditResult _Result = URLEditHelper.URLEditHttp(aSource.DescUrl, aModel);
                                    if (_Result.Result == true)
                                    {
                                        aSource.DescUrl = _Result.NewValue;
                                        _IsDataChange = true;
                                    }
                                }

                            }
                            break;
                        #endregion
                        default:
                            break;
                    }
                }

            }
            catch (Exception err)
            {
                // Logged and not rethrown, so one bad row does not stop the batch; the flag is
                // returned as it stood when the exception hit.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
            }
            // Only true sends the row on to be tagged and written.
            return _IsDataChange;
        }

        /// <summary>
        /// 字符替换扩展方法(线程安全)
        /// </summary>
        /// <param name="aComm">任务状态引用</param>
        /// <param name="aKey">数据标记</param>
        /// <param name="aSelectedUuid">选中行唯一标识集合</param>
        /// <param name="aData">字符替换编辑模型</param>
        /// <returns>返回是否执行成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordReplace(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordReplaceEditModel aData)
        {
            #region 准备参数

            //DB连接
            DBHelper _DBHelper = new DBHelper(aKey);
            // The transaction opens before the try, and the finally releases the writer on every
            // path.
            _DBHelper.BeginTransaction();

            //网格编辑状态
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            // Both trackers are shared by all chunks. The grid tracker is committed only when
            // NeedBackup is set; the tree tracker is committed whenever the data is.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            //编辑结果
            AdvEditResult _EditResult = new AdvEditResult();
            #endregion

            try
            {
                #region 取消判断
                // Returns false before any write; no rollback call is made on this path.
                if (aComm.IsCancel == true)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                #endregion

                #region 准备更新参数

                //修改列
                List<string> _UpdateColumns = new List<string> { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                //判断网格状态备份
                Boolean _NeedRepeat = NeedRepeat(aData.Coloums);
                // Repeat has to be in the update list; otherwise the value recomputed on each row
                // below would never reach the database.
                if (_NeedRepeat || aData.NeedBackup)
                    _UpdateColumns.Add(JW_Sublink.Repeat);

                //添加修改列
                _UpdateColumns.AddRange(aData.Coloums);

                //父节点表UUID
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                //正则替换
                Regex _Regex = null;
                // FindString is escaped, so regex special characters in it match themselves.
                string _FindString = Regex.Escape(aData.FindString);
                // Matching ignores case unless the option below turns that off.
                RegexOptions _ROpt = RegexOptions.IgnoreCase;
                // Case makes the match case-sensitive. MatchWord adds a trailing word boundary and
                // keeps IgnoreCase. Both does both. None and any unlisted value keep the default
                // IgnoreCase with no boundary.
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Case:
                        _ROpt = RegexOptions.None;
                        break;
                    case EWordReplaceOpt.MatchWord:
                        // Only a trailing \b is added. With FindString "cat", the pattern
                        // "(cat)\b" matches the end of "bobcat " but not "cats", because no
                        // boundary is required before the text.
                        _FindString = @"(" + _FindString + @")\b";
                        break;
                    case EWordReplaceOpt.Both:
                        _ROpt = RegexOptions.None;
                        _FindString = @"(" + _FindString + @")\b";
                        break;
                    case EWordReplaceOpt.None:
                        _ROpt = RegexOptions.IgnoreCase;
                        break;
                    default:
                        break;
                }
                // Built once and used by every chunk. A null FindString makes Regex.Escape throw
                // before this point; the outer catch handles it, and it ends in rollback and a
                // false result.
                _Regex = new Regex(_FindString, _ROpt);

                //修改时间
                DateTime _UpdateTime = DateTime.Now;

                //批量任务-总数量
                int _TaskTotalCount = aSelectedUuid.Count;

                //批量任务-当前数量
                int _TaskCurrentCount = 0;

                //批量任务-结果
                Boolean _TaskResult = true;

                #endregion

                #region 开始多线程任务
                // Same chunked parallel layout as URLEdit, sharing one connection, one transaction
                // and the trackers.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (lcp) =>
                {
                    #region 取消判断

                    // Ends only this chunk; other chunks make their own checks.
                    if (aComm.IsCancel == true)
                        return;

                    if (_TaskResult == false)
                        return;
                    #endregion

                    #region 准备构建每个线程中执行的参数

                    //查询条件
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Only the chunk's own ids are read (a range between its first and last id
                    // took in rows never chosen).
                    SqlWhere _Where1 = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, lcp);
                    _Wheres.Add(_Where1);

                    //生成对应数据库的SqlCommand
                    DbCommand _SelectComm = sublinkDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null);
                    // Per-chunk update command, so parameter values are never shared between
                    // threads.
                    DbCommand _UpdateComm = sublinkDal.GetUpdateCommand(_DBHelper.Conn, -1, _UpdateColumns.ToArray());

                    #endregion

                    #region 执行并循环获取
                    // The reader is disposed even when a cancel return leaves the loop early.
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 取消判断

                                // Leaving here skips this chunk's progress report; the check after
                                // the loop rolls back.
                                if (aComm.IsCancel == true)
                                    return;

                                if (_TaskResult == false)
                                    return;

                                #endregion

                                //数据转实体类
                                MSublink _Source = new MSublink();
                                // The full row is loaded, so UpdateRepeat and the write-back see
                                // every column's stored value.
                                ReaderToModel(_Reader, _Source);

                                #region 进行编辑方法
                                // Unchanged rows are neither written nor added to either tracker.
                                if (ReplaceWordsInSublink(_Source, _Regex, aData) == false)
                                    continue;
                                #endregion

                                //重定义更新
                                // When a checked column changed, the row's repeat value is
                                // recomputed and its parent is recorded for the duplicate check.
                                if (_NeedRepeat == true)
                                {
                                    // Runs only for changed rows, and before the write, so the
                                    // recomputed Repeat goes out in the same update.
                                    UpdateRepeat(_Source);
                                    // A concurrent dictionary, because several chunks add parents
                                    // at once; a repeated group collapses to one key.
                                    _ParentDic[_Source.GroupUUID] = _Source.GroupUUID;
                                }

                                //修改状态
                                if (_Source.Tag == ETagType.Add)
                                    _Source.Tag = ETagType.Add;
                                else
                                    _Source.Tag = ETagType.Update;
                                // Add rows stay Add, any other changed row becomes Update, and
                                // each row gets its own timestamp.
                                _Source.LastUpdateTime = DateTime.Now;

                                // UUID keys the row; the second call copies every column named in
                                // _UpdateColumns from the model.
                                sublinkDal.SetParameter(_UpdateComm, JW_Sublink.UUID, _Source.UUID);
                                sublinkDal.SetParameter(_UpdateComm, _Source, _UpdateColumns.ToArray());

                                // Written inside the shared transaction and undone by any later
                                // Rollback.
                                sublinkDal.ExecuteNonQuery(_UpdateComm);

                                //生成网格
                                if (aData.NeedBackup)
                                    _GridAgent.Add(EDataType.Sublink, _Source.GroupUUID, _Source.UUID);

                                // Every changed row marks its group in the tree status; the grid
                                // entry is added only when NeedBackup is set.
                                _TreeStatus.Add(EDataType.Sublink, _Source.GroupUUID);
                            }
                        }
                    }
                    #endregion

                    #region 任务进度更新结果
                    // The lock guards the shared counter; it adds the chunk size, so the reported
                    // value reaches the selection count once all chunks finish.
                    lock (_EditResult)
                    {
                        _TaskCurrentCount += lcp.Count;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }

                    #endregion
                });
                #endregion

                #region 重定义检查

                // The parent set is filled only when _NeedRepeat is true, so NeedBackup alone
                // leaves it empty and no check runs. When the check does run, it uses the same
                // connection before the cancel check, so it happens inside the open transaction.
                if (_NeedRepeat == true || aData.NeedBackup)
                {
                    //重定义检查
                    if (EditorConfig.IgnoreRepeatCheck == 0)
                    {
                        if (_ParentDic.Count > 0)
                            RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                #endregion

                #region 取消判断
                // Cancel after the loop rolls back all chunks' writes and skips both tracker
                // commits.
                if (aComm.IsCancel == true || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                #endregion

                #region 调用提交
                // Data first, then grid (only when NeedBackup), then tree, so no tracker is
                // committed for data that failed to commit.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                    _GridAgent.Commit();
                _TreeStatus.Commit();

                #endregion

                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception err)
            {
                // Any exception, including one raised in a chunk or in RepeatValid, rolls back the
                // whole transaction and is logged.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Releases the writer on every path out of the method.
                _DBHelper.ReleaseWriter();
            }

        }

        /// <summary>
        /// 字符替换扩展方法 字符替换方法
        /// </summary>
        /// <param name="aSource">源实体</param>
        /// <param name="aRegex">预处理正则</param>
        /// <param name="aModel">字符替换编辑模型定义</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Boolean ReplaceWordsInSublink(MSublink aSource, Regex aRegex, WordReplaceEditModel aModel)
        {
            // Becomes true once any handled column reports a replacement.
            Boolean _IsDataChange = false;

            String _Replace = @aRegex.ToString();
            // The same replacement text and regex are applied to every column in the list.
            String _ReplaceString = aModel.ReplaceString;

            try
            {
                // A null Coloums throws here; the catch logs it, and the row counts as unchanged.
                foreach (string _Column in aModel.Coloums)
                {
                    switch (_Column)
                    {
                        #region 小节内容
                        // Desc uses the plain replace helper. No IsSkipNull rule applies here, so
                        // null or empty values are passed to the helper as they are.
                        case JW_Sublink.Desc:
                            {
                                WordEditResult _Result = WordEditHelper.WordEditReplace(aSource.Desc, _ReplaceString, aRegex);
                                if (_Result.Result == true)
                                {
                                    aSource.Desc = _Result.NewValue;
                                    _IsDataChange = true;
                                }
                            }
                            break;
                        #endregion
                        #region 小节Url地址
                        case JW_Sublink.DescUrl:
                            {
                                // DescUrl goes through the Http variant of the replace helper with
                                // the same regex and replacement.
                                WordEditResult _Result = WordEditHelper.WordEditReplaceHttp(aSource.DescUrl, _ReplaceString, aRegex);
                                if (_Result.Result == true)
                                {
                                    aSource.DescUrl = _Result.NewValue;
                                    _IsDataChange = true;
                                }
                            }
                            break;
                        #endregion
                        default:
                            break;
                    }
                }

            }
            catch (Exception err)
            {
                // Logged and swallowed; the change flag is returned as it stood, so edits made
                // before the exception still reach the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
            }
            // The caller writes the row only when this is true.
            return _IsDataChange;
        }

        /// <summary>
        /// 字符前后插入扩展方法(线程安全)
        /// </summary>
        /// <param name="aComm">任务状态引用</param>
        /// <param name="aKey">数据标记</param>
        /// <param name="aSelectedUuid">选中行唯一标识集合</param>
        /// <param name="aData">字符前后插入编辑模型</param>
        /// <returns>返回是否执行成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordInsertEditModel aData)
        {
            #region 准备参数

            //DB连接
            DBHelper _DBHelper = new DBHelper(aKey);
            // Transaction opened before the try; the finally always releases the writer.
            _DBHelper.BeginTransaction();

            //网格编辑状态
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            // Tree and grid trackers are shared by every chunk of this call.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            //编辑结果
            AdvEditResult _EditResult = new AdvEditResult();
            #endregion

            try
            {
                #region 取消判断
                // Returns false before any write, without calling Rollback.
                if (aComm.IsCancel == true)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                #endregion

                #region 准备更新参数

                //修改列
                List<string> _UpdateColumns = new List<string> { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                //判断网格状态备份
                Boolean _NeedRepeat = NeedRepeat(aData.Coloums);
                // Needed so the Repeat recomputed below is stored.
                if (_NeedRepeat || aData.NeedBackup)
                    _UpdateColumns.Add(JW_Sublink.Repeat);

                //添加修改列
                _UpdateColumns.AddRange(aData.Coloums);

                //父节点表UUID
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                //修改时间
                DateTime _UpdateTime = DateTime.Now;

                //批量任务-总数量
                int _TaskTotalCount = aSelectedUuid.Count;

                //批量任务-当前数量
                int _TaskCurrentCount = 0;

                //批量任务-结果
                Boolean _TaskResult = true;

                #endregion

                #region 开始多线程任务
                // Chunks run in parallel on one connection and one transaction, as in the other
                // edits.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (lcp) =>
                {
                    #region 取消判断

                    // Ends only this chunk.
                    if (aComm.IsCancel == true)
                        return;

                    if (_TaskResult == false)
                        return;
                    #endregion

                    #region 准备构建每个线程中执行的参数

                    //查询条件
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Only the chunk's own ids are read (a range between its first and last id
                    // took in rows never chosen).
                    SqlWhere _Where1 = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, lcp);
                    _Wheres.Add(_Where1);

                    //生成对应数据库的SqlCommand
                    DbCommand _SelectComm = sublinkDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null);
                    // Built per chunk, so parameters set by one thread never reach another's
                    // command.
                    DbCommand _UpdateComm = sublinkDal.GetUpdateCommand(_DBHelper.Conn, -1, _UpdateColumns.ToArray());

                    #endregion

                    #region 执行并循环获取
                    // Disposed on every exit, including a cancel return.
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 取消判断

                                if (aComm.IsCancel == true)
                                    return;

                                if (_TaskResult == false)
                                    return;

                                #endregion

                                //数据转实体类
                                MSublink _Source = new MSublink();
                                // Full row loaded, since every column in the update list is
                                // written back from this model.
                                ReaderToModel(_Reader, _Source);

                                #region 进行编辑方法
                                // False means no chosen column was changed, so the row is skipped
                                // and nothing is tracked for it.
                                if (InsertWordsInSublink(_Source, aData) == false)
                                    continue;
                                #endregion

                                //重定义更新
                                // When a checked column changed, the row's repeat value is
                                // recomputed and its parent is recorded for the duplicate check.
                                if (_NeedRepeat == true)
                                {
                                    // Repeat is recomputed before the write so it goes out in the
                                    // same update.
                                    UpdateRepeat(_Source);
                                    _ParentDic[_Source.GroupUUID] = _Source.GroupUUID;
                                }
                                //修改状态
                                if (_Source.Tag == ETagType.Add)
                                    _Source.Tag = ETagType.Add;
                                else
                                    _Source.Tag = ETagType.Update;
                                // Add stays Add, other rows become Update, and the timestamp is
                                // taken per row.
                                _Source.LastUpdateTime = DateTime.Now;

                                sublinkDal.SetParameter(_UpdateComm, JW_Sublink.UUID, _Source.UUID);
                                sublinkDal.SetParameter(_UpdateComm, _Source, _UpdateColumns.ToArray());

                                // Written inside the shared transaction.
                                sublinkDal.ExecuteNonQuery(_UpdateComm);

                                //生成网格
                                if (aData.NeedBackup)
                                    _GridAgent.Add(EDataType.Sublink, _Source.GroupUUID, _Source.UUID);

                                // The tree status is marked for every changed row, whether or not
                                // NeedBackup is set.
                                _TreeStatus.Add(EDataType.Sublink, _Source.GroupUUID);
                            }
                        }
                    }
                    #endregion

                    #region 任务进度更新结果
                    // Progress grows by the chunk size under the lock, reaching the selection
                    // count when all chunks finish.
                    lock (_EditResult)
                    {
                        _TaskCurrentCount += lcp.Count;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }

                    #endregion
                });
                #endregion

                #region 重定义检查

                // The duplicate check has parents to look at only when _NeedRepeat filled the set;
                // it runs on the open transaction before the cancel check.
                if (_NeedRepeat == true || aData.NeedBackup)
                {
                    //重定义检查
                    if (EditorConfig.IgnoreRepeatCheck == 0)
                    {
                        if (_ParentDic.Count > 0)
                            RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                #endregion

                #region 取消判断
                // Cancel after the loop undoes all writes and skips the tracker commits.
                if (aComm.IsCancel == true || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                #endregion

                #region 调用提交
                // Data commits before the grid and tree trackers, so the trackers never get ahead
                // of the data.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                    _GridAgent.Commit();
                _TreeStatus.Commit();

                #endregion

                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception err)
            {
                // Rolls back everything and logs; the caller only sees a false result.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Writer released on every path.
                _DBHelper.ReleaseWriter();
            }

        }

        /// <summary>
        /// 字符前后插入扩展方法 字符前后插入方法
        /// </summary>
        /// <param name="aSource">源实体</param>
        /// <param name="aModel">字符前后插入编辑模型定义</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Boolean InsertWordsInSublink(MSublink aSource, WordInsertEditModel aModel)
        {
            // Becomes true once any handled column reports a successful insert.
            Boolean _IsDataChange = false;

            try
            {
                // A null Coloums throws here and is caught, so the row counts as unchanged.
                foreach (string _Column in aModel.Coloums)
                {
                    switch (_Column)
                    {
                        #region 小节内容
                        case JW_Sublink.Desc:
                            {
                                // With IsSkipNull set, an empty Desc skips to the next column;
                                // continue moves on to the next foreach item, not just out of the
                                // switch.
                                if (aModel.IsSkipNull == true && string.IsNullOrEmpty(aSource.Desc))
                                    continue;

                                // InsertString and Post are passed through unchanged; the helper
                                // decides the new value and whether anything changed.
                                WordEditResult _Result = WordEditHelper.WordEditInsert(aSource.Desc, aModel.InsertString, aModel.Post);
                                if (_Result.Result == true)
                                {
                                    aSource.Desc = _Result.NewValue;
                                    _IsDataChange = true;
                                }
                            }
                            break;
                        #endregion
                        #region 小节Url地址
                        case JW_Sublink.DescUrl:
                            {
                                // The same skip rule as for Desc, written the other way round: the
                                // helper is called unless IsSkipNull is set and DescUrl is empty.
                                if (aModel.IsSkipNull == false || string.IsNullOrEmpty(aSource.DescUrl) == false)
                                {
                                    // DescUrl uses the Http variant of the insert helper.
                                    WordEditResult _Result = WordEditHelper.WordEditInsertHttp(aSource.DescUrl, aModel.InsertString, aModel.Post);
                                    if (_Result.Result == true)
                                    {
                                        aSource.DescUrl = _Result.NewValue;
                                        _IsDataChange = true;
                                    }
                                }
                            }
                            break;
                        #endregion
                        default:
                            break;
                    }
                }

            }
            catch (Exception err)
            {
                // Logged and not rethrown; edits made before the exception are still reported
                // through the flag.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
            }
            // Only true makes the caller write the row.
            return _IsDataChange;
        }

        /// <summary>
        /// 删除扩展方法(线程安全)
        /// </summary>
        /// <param name="aComm">任务状态引用</param>
        /// <param name="aKey">数据标记</param>
        /// <param name="aSelectedUuid">选中行唯一标识集合</param>
        /// <param name="aData">删除编辑模型</param>
        /// <returns>返回是否执行成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
        {
            #region 准备参数

            //DB连接
            DBHelper _DBHelper = new DBHelper(aKey);
            // Transaction opened before the try; the writer is released in finally.
            _DBHelper.BeginTransaction();

            //网格编辑状态
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            // Trackers shared by all chunks; the grid tracker is committed only with NeedBackup.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            //编辑结果
            AdvEditResult _EditResult = new AdvEditResult();
            #endregion

            try
            {
                #region 取消判断
                // Returns false before any write, without calling Rollback.
                if (aComm.IsCancel == true)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                #endregion

                #region 准备更新参数

                //修改列
                List<string> _UpdateColumns = new List<string> { JW_Sublink.Tag, JW_Sublink.LastUpdateTime };

                //判断网格状态备份
                Boolean _NeedRepeat = NeedRepeat(aData.Coloums);
                // Needed so the Repeat recomputed below is stored.
                if (_NeedRepeat || aData.NeedBackup)
                    _UpdateColumns.Add(JW_Sublink.Repeat);

                //添加修改列
                _UpdateColumns.AddRange(aData.Coloums);

                //父节点表UUID
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                //修改时间
                DateTime _UpdateTime = DateTime.Now;

                //批量任务-总数量
                int _TaskTotalCount = aSelectedUuid.Count;

                //批量任务-当前数量
                int _TaskCurrentCount = 0;

                //批量任务-结果
                Boolean _TaskResult = true;

                #endregion

                #region 开始多线程任务
                // Parallel chunks on the shared connection and transaction, as in the other edits.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (lcp) =>
                {
                    #region 取消判断

                    if (aComm.IsCancel == true)
                        return;

                    if (_TaskResult == false)
                        return;
                    #endregion

                    #region 准备构建每个线程中执行的参数

                    //查询条件
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    // Only the chunk's own ids are read (a range between its first and last id
                    // took in rows never chosen).
                    SqlWhere _Where1 = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, lcp);
                    _Wheres.Add(_Where1);

                    //生成对应数据库的SqlCommand
                    DbCommand _SelectComm = sublinkDal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null);
                    // Per-chunk update command, so parameter values stay within one thread.
                    DbCommand _UpdateComm = sublinkDal.GetUpdateCommand(_DBHelper.Conn, -1, _UpdateColumns.ToArray());

                    #endregion

                    #region 执行并循环获取
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectComm))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 取消判断

                                if (aComm.IsCancel == true)
                                    return;

                                if (_TaskResult == false)
                                    return;

                                #endregion

                                //数据转实体类
                                MSublink _Source = new MSublink();
                                // The full row is read, since all update-list columns are written
                                // back from the model.
                                ReaderToModel(_Reader, _Source);

                                #region 进行编辑方法
                                // Rows whose chosen columns were already empty are not changed, so
                                // they are skipped and not written.
                                if (DeleteWordsInSublink(_Source, aData) == false)
                                    continue;
                                #endregion

                                //重定义更新
                                // When a checked column changed, the row's repeat value is
                                // recomputed and its parent is recorded for the duplicate check.
                                if (_NeedRepeat == true)
                                {
                                    // Repeat is recomputed from the cleared values and written in
                                    // the same update.
                                    UpdateRepeat(_Source);
                                    _ParentDic[_Source.GroupUUID] = _Source.GroupUUID;
                                }
                                //修改状态
                                if (_Source.Tag == ETagType.Add)
                                    _Source.Tag = ETagType.Add;
                                else
                                    _Source.Tag = ETagType.Update;
                                _Source.LastUpdateTime = DateTime.Now;

                                sublinkDal.SetParameter(_UpdateComm, JW_Sublink.UUID, _Source.UUID);
                                sublinkDal.SetParameter(_UpdateComm, _Source, _UpdateColumns.ToArray());

                                // Runs inside the shared transaction.
                                sublinkDal.ExecuteNonQuery(_UpdateComm);

                                //生成网格
                                if (aData.NeedBackup)
                                    _GridAgent.Add(EDataType.Sublink, _Source.GroupUUID, _Source.UUID);

                                // Each changed row marks its group in the tree status; the grid
                                // entry is added only when NeedBackup is set.
                                _TreeStatus.Add(EDataType.Sublink, _Source.GroupUUID);
                            }
                        }
                    }
                    #endregion

                    #region 任务进度更新结果

                    // Progress adds the chunk size under the lock, reaching the selection count
                    // when all chunks finish.
                    lock (_EditResult)
                    {
                        _TaskCurrentCount += lcp.Count;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }

                    #endregion
                });
                #endregion

                #region 重定义检查

                // Only a run with _NeedRepeat true has filled the parent set, so only then can
                // RepeatValid be called. It runs before the cancel check, inside the transaction.
                if (_NeedRepeat == true || aData.NeedBackup)
                {
                    //重定义检查
                    if (EditorConfig.IgnoreRepeatCheck == 0)
                    {
                        if (_ParentDic.Count > 0)
                            RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                #endregion

                #region 取消判断
                // Cancel after the loop rolls back all chunks and skips the commits.
                if (aComm.IsCancel == true || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                #endregion

                #region 调用提交
                // Data, then grid (only when NeedBackup), then tree.
                _DBHelper.Commit();
                if (aData.NeedBackup)
                    _GridAgent.Commit();
                _TreeStatus.Commit();

                #endregion

                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception err)
            {
                // Any exception rolls back the whole transaction and is logged.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);

                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Releases the writer on every path.
                _DBHelper.ReleaseWriter();
            }

        }

        /// <summary>
        /// 删除扩展方法 删除方法
        /// </summary>
        /// <param name="aSource">源实体</param>
        /// <param name="aModel">删除编辑模型定义</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static Boolean DeleteWordsInSublink(MSublink aSource, WordDeleteEditModel aModel)
        {
            // Set only when a non-empty value is cleared.
            Boolean _IsDataChange = false;

            try
            {
                // Each listed column is handled at most once per occurrence; names other than Desc
                // and DescUrl are ignored.
                foreach (string _Column in aModel.Coloums)
                {
                    switch (_Column)
                    {
                        #region 小节内容
                        case JW_Sublink.Desc:
                            {
                                // An empty Desc skips to the next column, so clearing a value that
                                // is already empty never counts as a change.
                                if (string.IsNullOrEmpty(aSource.Desc))
                                    continue;

                                // Cleared to an empty string, not to null.
                                aSource.Desc = "";
                                _IsDataChange = true;
                            }
                            break;
                        #endregion
                        #region 小节Url地址
                        case JW_Sublink.DescUrl:
                            {
                                // Same rule as Desc: only a non-empty DescUrl is cleared and
                                // counted.
                                if (string.IsNullOrEmpty(aSource.DescUrl) == false)
                                {
                                    // Set to an empty string, like Desc.
                                    aSource.DescUrl = "";
                                    _IsDataChange = true;
                                }
                            }
                            break;
                        #endregion
                        default:
                            break;
                    }
                }

            }
            catch (Exception err)
            {
                // Logged and swallowed; the flag is returned as it stood.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(err);
            }
            // True when at least one column was cleared, which makes the caller write the row.
            return _IsDataChange;
        }
        #endregion
    }
}
