/*
 * Applies bulk edits to keyword rows: find-and-replace, insert, clear, transform, price
 * adjustment, plus copy or cut pasting between groups. Each public edit method opens one
 * transaction on a DBHelper and splits the selected ids into chunks processed in parallel over the
 * shared connection. Each chunk reads its rows with ReadModels, changes each model with a private
 * per-row helper, locks the changed rows with LoclRow and writes them with EditRows. A cancel or a
 * failed lock clears a shared flag so later chunks stop and the transaction rolls back. Otherwise
 * the method commits the database first, then the grid index and tree-status factories, and always
 * releases the writer.
 */
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Editor.Domain.CommEnum;
using System.Text.RegularExpressions;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 前台关键词业务逻辑
    /// </summary>
    public partial class BKeyword
    {
        #region 查找替换
        /// <summary>
        /// 将单个结构体替换
        /// </summary>
        /// <param name="aKeyword"></param>
        /// <param name="aReg"></param>
        /// <param name="aData"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ReplaceKeywordWords(MKeyword aKeyword, Regex aReg, WordReplaceEditModel aData)
        {
            // Starts false and becomes true once any listed column actually changes, so the caller
            // only locks and writes rows that this method altered.
            bool _Result = false;
            string _ReplaceString = aData.ReplaceString;
            try
            {
                // Columns are handled in the order given in aData.Coloums; a column name other
                // than Word, VisitUrl or MobileVisitUrl matches no branch and is ignored.
                foreach (var _Coloum in aData.Coloums)
                {
                    if (_Coloum == JW_Keyword.Word)
                    {
                        // The Word column is rewritten only when the keyword's Tag is
                        // ETagType.Delete or the request asks for a backup; in any other case Word
                        // is left as read even if it is listed, and it does not set the result.
                        if (aKeyword.Tag == ETagType.Delete|| aData.NeedBackup)//删除词不进行替换只进行备份
                        {
                            //替换单词
                            var _ResultWord = WordEditHelper.WordEditReplace(aKeyword.Word, _ReplaceString, aReg)
;
                            if (_ResultWord.Result)
                            {
                                aKeyword.Word = _ResultWord.NewValue;
                                // WordLength stores the byte count of the new word in the platform
                                // default encoding, not its character count; "ab" gives 2, while
                                // characters outside ASCII can take more than one byte each.
                                aKeyword.WordLength = Encoding.Default.GetByteCount(_ResultWord.NewValue);
                                _Result = true;
                            }
                        }
                    }
                    else if (_Coloum == JW_Keyword.VisitUrl)
                    {
                        //替换域名
                        var _ResultWord = WordEditHelper.WordEditReplaceHttp(aKeyword.VisitUrl, _ReplaceString, aReg);
                        // URL columns go through the Http variant of the replace helper and are
                        // not gated by the tag or backup flag the way Word is.
                        if (_ResultWord.Result)
                        {
                            aKeyword.VisitUrl = _ResultWord.NewValue;
                            _Result = true;
                        }
                    }
                    else if (_Coloum == JW_Keyword.MobileVisitUrl)
                    {
                        //替换域名
                        var _ResultWord = WordEditHelper.WordEditReplaceHttp(aKeyword.MobileVisitUrl, _ReplaceString, aReg);
                        if (_ResultWord.Result)
                        {

                            aKeyword.MobileVisitUrl = _ResultWord.NewValue;
                            _Result = true;
                        }
                    }

                }
            }
            catch (Exception e)
            {
                // An exception is logged and swallowed, so any column already changed before it
                // stays changed on the model and the partial result is still returned.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _Result;
        }
        #endregion

        #region 关键词插入
        /// <summary>
        /// 关键词插入
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordInsertEditModel aData)
        {
            // The DBHelper is built from aKey and its connection is shared by every parallel
            // chunk, so all reads and writes of this call fall inside the single transaction begun
            // next.
            DBHelper _DBHelper = new DBHelper(aKey);

            // The transaction is opened before the try block; the finally below calls
            // ReleaseWriter on every exit path, including the early return on cancellation.
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            AdvEditResult _EditResult = new AdvEditResult();
            //任务开始
            try
            {
                // A cancel requested before any work returns false without reading a row.
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                //读取
                string[] _SelectColumns_ = new string[] {
                   JW_Keyword.UUID ,JW_Keyword.GroupUUID
                };
                //更新
                List<string> _UpdateColumns = new List<string> { JW_Keyword.LastUpdateTime, JW_Keyword.LastUpdateTime, JW_Keyword.Tag };
                // The result of NeedRepeat decides two later steps: whether the Repeat column is
                // written and whether RepeatValid runs after all chunks finish.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);//检查是否涉及关键词修改,关联一级否则不能修改
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Repeat is written whenever a repeat check will run, which is also the case
                    // for a backup even if NeedRepeat returned false.
                    _UpdateColumns.Add(JW_Keyword.Repeat);
                }
                // The user-selected columns follow LastUpdateTime and Tag, so every written row
                // also gets its update time and tag columns passed to LoclRow and EditRows.
                _UpdateColumns.AddRange(aData.Coloums);
                if(aData.Coloums.Contains(JW_Keyword.Word))
                {
                    // WordLength is added whenever Word is listed because InsertKeywordWords
                    // recomputes it together with the word.
                    _UpdateColumns.Add(JW_Keyword.WordLength);
                }
                //需要重复检查的父节点
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                //多线程处理
               
                DateTime _UpdateTime = DateTime.Now;
                // Progress is reported against the number of selected ids.
                long _TaskTotalCount = aSelectedUuid.Count;
                long _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // The ids are split into lists according to EditorConfig.TaskCount and each list
                // runs as one parallel body; all bodies share _DBHelper, _TreeStatus, _ParentDic
                // and the _TaskResult flag.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), new Action<List<long>>((aUUIDList) =>
                {
                    AdvEditResult _EResult = new AdvEditResult();
                    // Once any chunk has failed or the task was cancelled, each chunk that starts
                    // afterwards returns at once without reading, so work stops soon after the
                    // first failure.
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        _EResult.Result = false;
                        _TaskResult = false;
                        return;
                    }

                    List<MKeyword> _LKeyword = new List<MKeyword>();
                    // Rows are read through the shared connection for this chunk's ids only.
                    foreach (MKeyword _model_Keyword_ in ReadModels(_DBHelper.Conn, aUUIDList))
                    {
                        // Only rows for which at least one column really changed are locked and
                        // written; rows left unchanged are dropped from the batch.
                        if (InsertKeywordWords(_model_Keyword_, aData))//进行替换
                        {
                            //调用锁定行用于修改
                            if (!LoclRow(_model_Keyword_, _UpdateColumns.ToArray()))//锁定行成功
                            {
                                // LoclRow returning false means the lock was obtained, so the row
                                // joins this chunk's batch.
                                _LKeyword.Add(_model_Keyword_);
                            }
                            else
                            {
                                // A failed lock abandons the whole chunk: rows already gathered in
                                // _LKeyword are not written, and clearing _TaskResult makes the
                                // method roll back after Parallel.ForEach ends.
                                _EResult.Result = false;
                                _TaskResult = false;
                                return;
                            }
                        }
                    }

                    // EditRows writes the chunk's batch with the same column list used for locking
                    // and receives _ParentDic, which is the only place that dictionary is handed,
                    // so its keys are whatever parents EditRows records.
                    EditRows(_DBHelper.Conn, _LKeyword, _UpdateColumns.ToArray(), _TreeStatus, _ParentDic);

                    // Interlocked keeps the completion counter correct when several chunks finish
                    // at once.
                    Interlocked.Increment(ref _TaskCurrentCount);//已完成的任务数
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                }));

                //是否需要重复检查
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // The repeat check is skipped when EditorConfig.IgnoreRepeatCheck is nonzero
                    // or when no parent was recorded.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        // RepeatValid runs once over all recorded parent ids, after every chunk
                        // has finished writing, and inside the same transaction.
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                //判断是否可以提交事物
                if (aComm.IsCancel || !_TaskResult)
                {
                    // A cancel arriving during the parallel phase, or any failed chunk, undoes
                    // every row written by every chunk.
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The database commit comes first, so the grid index and tree-status commits below
                // only happen after the row changes are durable.
                _DBHelper.Commit();//提交
                if(aData.NeedBackup)
                {
                    // The grid index factory is committed only for backup requests.
                    _GridAgent.Commit();
                }
                // The tree-status changes gathered by EditRows are committed last.
                _TreeStatus.Commit();//提交树状修改状态
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                // Any exception, including one thrown out of a parallel body, rolls back the whole
                // batch and the method reports failure instead of throwing.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(e);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on success, rollback, cancellation and exception alike.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 将单个结构体插入
        /// </summary>
        /// <param name="aKeyword"></param>
        /// <param name="aData"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool InsertKeywordWords(MKeyword aKeyword, WordInsertEditModel aData)
        {
            // Same contract as ReplaceKeywordWords: true only when some listed column changed.
            bool _Result = false;
            try
            {
                foreach (var _Coloum in aData.Coloums)
                {
                    if (_Coloum == JW_Keyword.Word)
                    {
                        if (aKeyword.Tag == ETagType.Delete || aData.NeedBackup)//删除词不进行替换只进行备份
                        {
                            // With IsSkipNull set, a null or empty Word is left alone; without it,
                            // the insert helper is called even on an empty or null word.
                            if (!aData.IsSkipNull || !String.IsNullOrEmpty(aKeyword.Word))
                            {
                                //替换单词
                                var _ResultWord = WordEditHelper.WordEditInsert(aKeyword.Word, aData.InsertString, aData.Post);
                                if (_ResultWord.Result)
                                {
                                    aKeyword.Word = _ResultWord.NewValue;
                                    aKeyword.WordLength = Encoding.Default.GetByteCount(_ResultWord.NewValue);

                                    _Result = true;
                                }
                            }
                        }
                    }
                    else if (_Coloum == JW_Keyword.VisitUrl)
                    {
                        // The same skip rule applies to each URL column independently of Word.
                        if (!aData.IsSkipNull || !String.IsNullOrEmpty(aKeyword.VisitUrl))
                        {
                            //替换域名
                            var _ResultWord = WordEditHelper.WordEditInsertHttp(aKeyword.VisitUrl, aData.InsertString, aData.Post);
                            if (_ResultWord.Result)
                            {
                                aKeyword.VisitUrl = _ResultWord.NewValue;
                                _Result = true;
                            }
                        }
                    }
                    else if (_Coloum == JW_Keyword.MobileVisitUrl)
                    {
                        if (!aData.IsSkipNull || !String.IsNullOrEmpty(aKeyword.MobileVisitUrl))
                        {
                            //替换域名
                            var _ResultWord = WordEditHelper.WordEditInsertHttp(aKeyword.MobileVisitUrl, aData.InsertString, aData.Post);
                            if (_ResultWord.Result)
                            {

                                aKeyword.MobileVisitUrl = _ResultWord.NewValue;
                                _Result = true;
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // A logged exception leaves earlier column edits on the model and returns the
                // result gathered so far.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _Result;
        }
        #endregion

        #region 关键词删除
        /// <summary>
        /// 关键词删除
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
        {
            // Follows the same transaction, chunking, lock, write, repeat-check and commit
            // sequence as WordInsert, with ClearKeywordFields as the per-row step.
            DBHelper _DBHelper = new DBHelper(aKey);

            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            AdvEditResult _EditResult = new AdvEditResult();
            //任务开始
            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                //读取
                string[] _SelectColumns_ = new string[] {
                   JW_Keyword.UUID, JW_Keyword.GroupUUID, JW_Keyword.Word,JW_Keyword.VisitUrl,JW_Keyword.MobileVisitUrl,JW_Keyword.WordLength
                };
                //更新
                List<string> _UpdateColumns = new List<string> { JW_Keyword.LastUpdateTime, JW_Keyword.LastUpdateTime, JW_Keyword.Tag };
                // Clearing Word counts as a keyword change here, so the Repeat column and the
                // later RepeatValid pass depend on this check as in WordInsert.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);//检查是否涉及关键词修改,关联一级否则不能修改
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Keyword.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);
                if (aData.Coloums.Contains(JW_Keyword.Word))
                {
                    _UpdateColumns.Add(JW_Keyword.WordLength);
                }
                //需要重复检查的父节点
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                //多线程处理

                DateTime _UpdateTime = DateTime.Now;
                long _TaskTotalCount = aSelectedUuid.Count;
                long _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Each chunk clears the requested fields on its rows and writes only the rows
                // where something was actually emptied.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), new Action<List<long>>((aUUIDList) =>
                {
                    AdvEditResult _EResult = new AdvEditResult();
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        _EResult.Result = false;
                        _TaskResult = false;
                        return;
                    }

                    List<MKeyword> _LKeyword = new List<MKeyword>();
                    foreach (MKeyword _model_Keyword_ in ReadModels(_DBHelper.Conn, aUUIDList))
                    {
                        // Rows whose requested fields were already empty return false and are
                        // neither locked nor written.
                        if (ClearKeywordFields(_model_Keyword_, aData))//进行替换
                        {
                            //调用锁定行用于修改
                            if (!LoclRow(_model_Keyword_, _UpdateColumns.ToArray()))//锁定行成功
                            {
                                _LKeyword.Add(_model_Keyword_);
                            }
                            else
                            {
                                // As in WordInsert, a failed lock ends this chunk, skips EditRows
                                // for it and leads to a rollback of all chunks.
                                _EResult.Result = false;
                                _TaskResult = false;
                                return;
                            }
                        }
                    }
                    EditRows(_DBHelper.Conn, _LKeyword, _UpdateColumns.ToArray(), _TreeStatus, _ParentDic);

                    Interlocked.Increment(ref _TaskCurrentCount);//已完成的任务数
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                }));

                //是否需要重复检查
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // Parents whose children lost their word are checked for repeats only when the
                    // config switch allows it.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                //判断是否可以提交事物
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Cancellation or any failed chunk undoes all clears.
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // The backup grid index commit follows the database commit only when a backup was
                // requested.
                _DBHelper.Commit();//提交
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();//提交树状修改状态
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                // Exceptions roll back and are logged; the caller only sees a false result.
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
        /// 将单个结构体清空
        /// </summary>
        /// <param name="aKeyword"></param>
        /// <param name="aData"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ClearKeywordFields(MKeyword aKeyword, WordDeleteEditModel aData)
        {
            // True only if at least one listed field went from non-empty to empty.
            bool _Result = false;
            try
            {
                foreach (var _Coloum in aData.Coloums)
                {
                    if (_Coloum == JW_Keyword.Word)
                    {
                        if (aKeyword.Tag == ETagType.Delete || aData.NeedBackup)//删除词不进行替换只进行备份
                        {
                            // An already empty Word is not counted as a change, so such a row is
                            // not written for this column.
                            if (!String.IsNullOrEmpty(aKeyword.Word))
                            {
                                //替换单词
                                aKeyword.Word = "";
                                // An empty word has a byte length of zero, keeping WordLength
                                // consistent with Word.
                                aKeyword.WordLength = 0;
                                _Result = true;
                            }
                        }
                    }
                    else if (_Coloum == JW_Keyword.VisitUrl)
                    {
                        // Clearing a URL does not depend on the tag or backup flag, unlike Word.
                        if (!String.IsNullOrEmpty(aKeyword.VisitUrl))
                        {
                            //替换单词
                            aKeyword.VisitUrl = "";
                            _Result = true;
                        }
                    }
                    else if (_Coloum == JW_Keyword.MobileVisitUrl)
                    {
                        if (!String.IsNullOrEmpty(aKeyword.MobileVisitUrl))
                        {
                            //替换单词
                            aKeyword.MobileVisitUrl = "";
                            _Result = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Fields cleared before an exception stay cleared on the model.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _Result;
        }
        #endregion

        #region 关键词变换
        /// <summary>
        /// 关键词变换
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult WordCommon(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordCommonEditModel aData)
        {
            // Same transactional parallel pattern as WordInsert, with WordCommonE applying
            // aData.CommonString to each row.
            DBHelper _DBHelper = new DBHelper(aKey);

            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            AdvEditResult _EditResult = new AdvEditResult();
            //任务开始
            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }
                //读取
                string[] _SelectColumns_ = new string[] {
                   JW_Keyword.UUID ,JW_Keyword.GroupUUID, JW_Keyword.Word,JW_Keyword.VisitUrl,JW_Keyword.MobileVisitUrl,JW_Keyword.WordLength
                };
                //更新
                List<string> _UpdateColumns = new List<string> { JW_Keyword.LastUpdateTime, JW_Keyword.LastUpdateTime, JW_Keyword.Tag };
                // Transforming Word can create duplicate keywords, so this decides whether Repeat
                // is written and whether RepeatValid runs.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);//检查是否涉及关键词修改,关联一级否则不能修改
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Keyword.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);
                if (aData.Coloums.Contains(JW_Keyword.Word))
                {
                    _UpdateColumns.Add(JW_Keyword.WordLength);
                }
                //需要重复检查的父节点
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                //多线程处理

                DateTime _UpdateTime = DateTime.Now;
                long _TaskTotalCount = aSelectedUuid.Count;
                long _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Each chunk transforms its rows and writes only those WordCommonE reports as
                // changed.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), new Action<List<long>>((aUUIDList) =>
                {
                    AdvEditResult _EResult = new AdvEditResult();
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        _EResult.Result = false;
                        _TaskResult = false;
                        return;
                    }

                    List<MKeyword> _LKeyword = new List<MKeyword>();
                    foreach (MKeyword _model_Keyword_ in ReadModels(_DBHelper.Conn, aUUIDList))
                    {
                        // A row is locked and written only when the transform changed at least one
                        // listed column.
                        if (WordCommonE(_model_Keyword_, aData))//进行替换
                        {
                            //调用锁定行用于修改
                            if (!LoclRow(_model_Keyword_, _UpdateColumns.ToArray()))//锁定行成功
                            {
                                _LKeyword.Add(_model_Keyword_);
                            }
                            else
                            {
                                // A lock failure stops this chunk and forces a rollback of the
                                // whole call.
                                _EResult.Result = false;
                                _TaskResult = false;
                                return;
                            }
                        }
                    }
                    EditRows(_DBHelper.Conn, _LKeyword, _UpdateColumns.ToArray(), _TreeStatus, _ParentDic);

                    Interlocked.Increment(ref _TaskCurrentCount);//已完成的任务数
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                }));

                //是否需要重复检查
                if (_NeedRepeat || aData.NeedBackup)
                {
                    // The repeat check covers only the parents recorded by EditRows across all
                    // chunks.
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }
                //判断是否可以提交事物
                if (aComm.IsCancel || !_TaskResult)
                {
                    // Nothing from any chunk is kept when the task was cancelled or any chunk
                    // failed.
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // Commit order matches the other edit methods: database, then backup grid index
                // when requested, then tree status.
                _DBHelper.Commit();//提交
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();//提交树状修改状态
                _EditResult.Result = true;
                return _EditResult;
            }
            catch (Exception e)
            {
                // Exceptions undo the transaction and are reported as a false result.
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
        /// 将单个结构体变换
        /// </summary>
        /// <param name="aKeyword"></param>
        /// <param name="aData"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool WordCommonE(MKeyword aKeyword, WordCommonEditModel aData)
        {
            // True when the transform changed at least one listed column.
            bool _Result = false;
            try
            {
                foreach (var _Coloum in aData.Coloums)
                {
                    if (_Coloum == JW_Keyword.Word)
                    {
                        if (aKeyword.Tag == ETagType.Delete || aData.NeedBackup)//删除词不进行替换只进行备份
                        {
                            // Word is transformed only for deleted-tagged or backup requests, and
                            // with IsSkipNull an empty word is also skipped.
                            if (!aData.IsSkipNull || !String.IsNullOrEmpty(aKeyword.Word))
                            {
                                //替换单词
                                var _ResultWord = WordEditHelper.WordEditCommon(aKeyword.Word, aData.CommonString);
                                // Only a successful transform replaces Word and recomputes
                                // WordLength from the new text.
                                if (_ResultWord.Result)
                                {
                                    aKeyword.Word = _ResultWord.NewValue;
                                    aKeyword.WordLength = Encoding.Default.GetByteCount(_ResultWord.NewValue);

                                    _Result = true;
                                }
                            }
                        }
                    }
                    else if (_Coloum == JW_Keyword.VisitUrl)
                    {
                        // URLs use the Http variant of the transform helper and honour IsSkipNull.
                        if (!aData.IsSkipNull || !String.IsNullOrEmpty(aKeyword.VisitUrl))
                        {

                            //替换单词
                            var _ResultWord = WordEditHelper.WordEditCommonHttp(aKeyword.VisitUrl, aData.CommonString);
                            if (_ResultWord.Result)
                            {
                                aKeyword.VisitUrl = _ResultWord.NewValue;
                                _Result = true;
                            }
                        }
                    }
                    else if (_Coloum == JW_Keyword.MobileVisitUrl)
                    {
                        if (!aData.IsSkipNull || !String.IsNullOrEmpty(aKeyword.MobileVisitUrl))
                        {
                            //替换单词
                            var _ResultWord = WordEditHelper.WordEditCommonHttp(aKeyword.MobileVisitUrl, aData.CommonString);
                            if (_ResultWord.Result)
                            {
                                aKeyword.MobileVisitUrl = _ResultWord.NewValue;
                                _Result = true;
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // A logged exception leaves earlier edits in place and returns the result gathered
                // so far.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return _Result;
        }
        #endregion

        #region 调价
        /// <summary>
        /// 调价
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult PriceEdit(TaskCommand aComm,  DBKey aKey, List<long> aSelectedUuid, PriceEditModel aData)
        {
            // Price edits use the same single-transaction parallel scheme but no grid index
            // factory, since no backup step exists here.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            //任务开始
            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                SqlColumn[] _SelectColumns = new SqlColumn[]  //读取
                {
                    new SqlColumn{ ColumnName= JW_Keyword.UUID ,TableName =JW_Keyword.TableName},
                    new SqlColumn{ ColumnName= JW_Keyword.GroupUUID ,TableName =JW_Keyword.TableName},
                    new SqlColumn{ ColumnName= JW_Keyword.LastUpdateTime ,TableName =JW_Keyword.TableName},
                    new SqlColumn{ ColumnName= JW_Keyword.LastUpdateTime ,TableName =JW_Keyword.TableName},
                    new SqlColumn{ ColumnName= JW_Keyword.Price ,TableName =JW_Keyword.TableName},
                };
                // A fixed column list: Price plus the update time and tag columns, with no Repeat
                // or word columns.
                string[] _UpdateColumns = new string[] {JW_Keyword.Price ,JW_Keyword.LastUpdateTime, JW_Keyword.LastUpdateTime, JW_Keyword.Tag  };//更新
                DateTime _UpdateTime = DateTime.Now;
                long _TaskTotalCount = aSelectedUuid.Count;
                long _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Each chunk adjusts the price of every row it reads and writes them all.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), new Action<List<long>>((aUUIDList) =>
                {
                    AdvEditResult _EResult = new AdvEditResult();
                    if (aComm.IsCancel || !_TaskResult)
                    {
                        _EResult.Result = false;
                        _TaskResult = false;
                        return;
                    }

                    List<MKeyword> _LKeyword = new List<MKeyword>();
                    foreach (MKeyword _model_Keyword_ in ReadModels(_DBHelper.Conn, aUUIDList))
                    {
                        // The result of IntValue is not checked, so every row read is locked and
                        // written, unlike the word edits, which skip unchanged rows.
                        IntValue(_model_Keyword_, aData);
                        //调用锁定行用于修改
                        if (!LoclRow(_model_Keyword_, _UpdateColumns))//锁定行成功
                        {
                            _LKeyword.Add(_model_Keyword_);
                        }
                        else
                        {
                            _EResult.Result = false;
                            _TaskResult = false;
                            return;
                        }
                    }
                    // Null is passed for the parent dictionary because price changes trigger no
                    // repeat check.
                    EditRows(_DBHelper.Conn, _LKeyword, _UpdateColumns, _TreeStatus, null);

                    Interlocked.Increment(ref _TaskCurrentCount);//已完成的任务数
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                }));

                //判断是否可以提交事物
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }
                // Only the database and tree status are committed; no grid index is involved.
                _DBHelper.Commit();//提交
                _TreeStatus.Commit();//提交状态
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
        #endregion

        #region 复制粘帖
        /// <summary>
        /// 复制粘帖
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aNewGroupUUIDList"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            // Returns false on cancellation or exception and otherwise returns whatever the chosen
            // paste routine returns.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Copy uses the splitting paste routine and Cut the plain one; both receive the
                // target group ids in aNewGroupUUIDList.
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy: //复制
                        return RunPasteGroupsWithSplit(aComm, aKey, aNewGroupUUIDList, aData);
                    case CopyCutPasteType.Cut://剪切
                        // A cut moves the keywords into the new group.
                        return RunPasteGroups(aComm, aKey, aNewGroupUUIDList, aData);
                    // Any other edit type does nothing and is reported as success.
                    default:
                        return true;
                }
            }
            catch (Exception e)
            {
                // Exceptions from either paste routine are logged and turned into false.
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }
        #endregion
    }
}
