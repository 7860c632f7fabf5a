/*
 * Implements batch operations on keywords: picking out duplicates by match type, deleting selected
 * or grouped keywords, rewriting visit URLs, and regex find-and-replace across chosen columns.
 * Delete, URLEdit and WordReplace share one pattern. Each opens a DBHelper transaction, splits the
 * UUID list into chunks and processes the chunks in parallel over that single connection. Each row
 * is read, changed in memory and written back through reused commands. On cancel or an exception
 * the work is rolled back; otherwise the database is committed, then the grid index and tree
 * status factories. Groups touched by deletes or replacements are gathered in a concurrent set and
 * rechecked by RepeatValid unless EditorConfig.IgnoreRepeatCheck is nonzero. ParentDelete applies
 * the same row handling to one group on a connection and factories owned by its caller, leaving
 * the commit to that caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        #region CommFun

        /// <summary>
        /// 去除重复词
        /// </summary>
        /// <param name="aSourceList"></param>
        /// <param name="aType"></param>
        /// <param name="IsAnyprefer"></param>
        /// <returns></returns>
        private static List<MKeyword> SelectRepeatKeywords(List<MKeyword> aSourceList, EDelRepeatKeywordType aType, bool IsAnyprefer)
        {
            #region List<MKeyword> Result

            // Result starts as an empty list, so an aType value that matches no case below returns
            // an empty list rather than null.
            List<MKeyword> Result = new List<MKeyword>();

            // Null or empty input returns null rather than an empty list, so callers must handle
            // null both here and from the catch below.
            if (aSourceList == null || aSourceList.Count == 0)
            {
                return null;
            }

            #endregion List<MKeyword> Result

            try
            {
                // Each case picks the keywords of one MatchType as the chosen subset. The first
                // eight cases reduce only within that subset through ReduceRepeatKeywords, while
                // the last three also hand over the whole source list so ReduceRepeatAllWords can
                // prune words that begin with a chosen word.
                switch (aType)
                {
                    // 前置精确,其他通配
                    case EDelRepeatKeywordType.PrewordAccOtherblurred:
                        Result = ReduceRepeatKeywords(aSourceList.FindAll(t => t.MatchType == EMatchType.exact), IsAnyprefer);
                        break;

                    // 前置通配,其他通配
                    case EDelRepeatKeywordType.PrewordBlurredOtherblurred:
                        Result = ReduceRepeatKeywords(aSourceList.FindAll(t => t.MatchType == EMatchType.broad), IsAnyprefer);
                        break;

                    // 前置短尾,其他通配
                    case EDelRepeatKeywordType.PrewordShorttailOtherblurred:
                        Result = ReduceRepeatKeywords(aSourceList.FindAll(t => t.MatchType == EMatchType.phrase), IsAnyprefer);
                        break;

                    // 前置精确,其他精确
                    case EDelRepeatKeywordType.PrewordAccOtherAcc:
                        Result = ReduceRepeatKeywords(aSourceList.FindAll(t => t.MatchType == EMatchType.phrase), IsAnyprefer);
                        break;

                    // 前置通配,其他精确
                    case EDelRepeatKeywordType.PrewordBlurredOtherAcc:
                        Result = ReduceRepeatKeywords(aSourceList.FindAll(t => t.MatchType == EMatchType.phrase), IsAnyprefer);
                        break;

                    // 前置短尾,其他精确
                    case EDelRepeatKeywordType.PrewordShorttailOtherAcc:
                        Result = ReduceRepeatKeywords(aSourceList.FindAll(t => t.MatchType == EMatchType.phrase), IsAnyprefer);
                        break;

                    // 前置广泛,其他广泛
                    case EDelRepeatKeywordType.PrewordWideOtherwide:
                        Result = ReduceRepeatKeywords(aSourceList.FindAll(t => t.MatchType == EMatchType.broad), IsAnyprefer);
                        break;

                    // 前置广泛,其他通配
                    case EDelRepeatKeywordType.PrewordWideOtherblurred:
                        Result = ReduceRepeatKeywords(aSourceList.FindAll(t => t.MatchType == EMatchType.broad), IsAnyprefer);
                        break;

                    // 前置广泛,其他精确
                    case EDelRepeatKeywordType.PrewordWideOtherAcc:
                        // From here on aSourceList itself is passed as aAllWord and has entries
                        // removed from it in place, so the caller's list changes.
                        Result = ReduceRepeatAllWords(aSourceList.FindAll(t => t.MatchType == EMatchType.exact), aSourceList, IsAnyprefer);
                        break;

                    // 前置精确,其他广泛
                    case EDelRepeatKeywordType.PrewordAccOtherwide:
                        Result = ReduceRepeatAllWords(aSourceList.FindAll(t => t.MatchType == EMatchType.phrase), aSourceList, IsAnyprefer);
                        break;

                    // 前置通配,其他广泛
                    case EDelRepeatKeywordType.PrewordBlurredOtherwide:
                        Result = ReduceRepeatAllWords(aSourceList.FindAll(t => t.MatchType == EMatchType.broad), aSourceList, IsAnyprefer);
                        break;
                }

                return Result;
            }
            catch (Exception ex)
            {
                // A failure is logged and turned into a null result, the same value an empty input
                // gives.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("去除重复词报错" + ex);
                return null;
            }
        }

        /// <summary>
        /// 去除重复
        /// </summary>
        /// <param name="aSourceList"></param>
        /// <param name="IgnorePrefModelFlag">是否忽略前置关键词</param>
        /// <returns></returns>
        private static List<MKeyword> ReduceRepeatKeywords(List<MKeyword> aSourceList, bool IgnorePrefModelFlag)
        {
            // DealList collects the entries picked out of aSourceList; with more than one entry
            // and the flag false, it holds all of them but one, as traced below.
            List<MKeyword> DealList = new List<MKeyword>();
            try
            {
                // A null list yields an empty list, and a single entry is returned on its own
                // whatever the flag says.
                if (aSourceList != null)
                {
                    if (aSourceList.Count == 1)
                    {
                        DealList.Add(aSourceList[0]);
                    }
                    else
                    {
                        // When IgnorePrefModelFlag is true and there are two or more entries,
                        // nothing is added, so the result is empty.
                        if (!IgnorePrefModelFlag)
                        {
                            // The IsAnyprefer split decides which entry is left out: the first
                            // non-Anyprefer entry when there is one, otherwise the first Anyprefer
                            // entry.
                            List<MKeyword> AnypreferList = aSourceList.FindAll(t => t.IsAnyprefer == EAnyprefer.TRUE);
                            List<MKeyword> NotAnypreferList = aSourceList.FindAll(t => t.IsAnyprefer == EAnyprefer.FALSE);
                            // FindAll returns an empty list rather than null, so only the Count
                            // tests matter. Example: entries A(TRUE), B(FALSE), C(FALSE) give
                            // Anyprefer [A] and NotAnyprefer [B, C]; the last branch drops B and
                            // returns [A, C].
                            if (NotAnypreferList == null || NotAnypreferList.Count == 0)
                            {
                                // Every entry here is Anyprefer, so the first one in source order
                                // is left out. For an empty aSourceList both lists are empty, so
                                // this RemoveAt throws and the catch returns null.
                                AnypreferList.RemoveAt(0);
                                DealList.AddRange(AnypreferList);
                            }
                            else if (AnypreferList == null || AnypreferList.Count == 0)
                            {
                                NotAnypreferList.RemoveAt(0);
                                DealList.AddRange(NotAnypreferList);
                            }
                            else
                            {
                                NotAnypreferList.RemoveAt(0);
                                DealList.AddRange(AnypreferList);
                                DealList.AddRange(NotAnypreferList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the result is null, unlike the empty list returned for null input.
                DealList = null;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("去除重复词报错", ex);
            }
            return DealList;
        }

        /// <summary>
        /// 逆向去重
        /// </summary>
        /// <param name="aRevLis"></param>
        /// <param name="aAllWord"></param>
        /// <param name="IgnorePrefModelFlag">是否忽略前置关键词</param>
        /// <returns></returns>
        private static List<MKeyword> ReduceRepeatAllWords(List<MKeyword> aRevLis, List<MKeyword> aAllWord, bool IgnorePrefModelFlag)
        {

            #region List<string> TermsList

            // TermsList gathers every word left in aAllWord after pruning, plus, when the flag
            // allows, the entries of aRevLis minus one.
            List<MKeyword> TermsList = new List<MKeyword>();

            #endregion List<string> TermsList

            try
            {
                if (aRevLis != null)
                {
                    // For each word in aRevLis, every other word in aAllWord that begins with it
                    // but is not identical is removed from aAllWord itself, changing the caller's
                    // list in place. Example: aRevLis ["shoe"] and aAllWord ["shoe", "shoes",
                    // "shoe rack", "boot"] leave ["shoe", "boot"].
                    aRevLis.ForEach(delegate(MKeyword str)
                    {
                        // StartsWith(string) compares using the current culture. A null Word on
                        // either side throws here, and the catch then returns null.
                        List<MKeyword> LikeRionWord = aAllWord.FindAll(t => str.Word!=t.Word&& t.Word.StartsWith(str.Word));
                        aAllWord.RemoveAll(t => LikeRionWord.Exists(_word => _word == t));
                    });

                    // When aRevLis was drawn from aAllWord, as SelectRepeatKeywords does, the
                    // entries of aRevLis that survived the pruning are already part of this copy.
                    TermsList.AddRange(aAllWord);

                    // With the flag false and more than one entry, all of aRevLis is appended
                    // except its first non-Anyprefer entry, or its first entry when every entry is
                    // Anyprefer. A single entry or a true flag adds nothing more.
                    if (aRevLis.Count > 1)
                    {
                        if (!IgnorePrefModelFlag)
                        {
                            List<MKeyword> AnypreferList = aRevLis.FindAll(t => t.IsAnyprefer == EAnyprefer.TRUE);
                            List<MKeyword> NotAnypreferList = aRevLis.FindAll(t => t.IsAnyprefer == EAnyprefer.FALSE);
                            if (NotAnypreferList == null || NotAnypreferList.Count == 0)
                            {
                                AnypreferList.RemoveAt(0);
                                TermsList.AddRange(AnypreferList);
                            }
                            else if (AnypreferList == null || AnypreferList.Count == 0)
                            {
                                NotAnypreferList.RemoveAt(0);
                                TermsList.AddRange(NotAnypreferList);
                            }
                            else
                            {
                                NotAnypreferList.RemoveAt(0);
                                TermsList.AddRange(AnypreferList);
                                TermsList.AddRange(NotAnypreferList);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a null aAllWord, yields null after logging.
                TermsList = null;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("去除重复词报错", ex);
            }
            return TermsList;
        }
        #endregion CommFun

        #region 删除

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectUuids"></param>
        /// <returns></returns>
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // The DBHelper owns the one connection and transaction used by every parallel chunk
            // below, and its writer is released in the finally block whatever the outcome.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Grid index and tree status changes are committed only after the database commit
            // succeeds, and are not committed at all on rollback.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A cancel requested before any work returns false before a single row is read.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only UUID, GroupUUID and Tag are read, which covers the choice between removing
                // and marking a row and the bookkeeping for its group.
                SqlColumn[] _SelectColumns = new SqlColumn[] { new SqlColumn { ColumnName = "UUID", TableName = JW_Keyword.TableName }, new SqlColumn { ColumnName = "GroupUUID", TableName = JW_Keyword.TableName }, new SqlColumn { ColumnName = "Tag", TableName = JW_Keyword.TableName } };
                // Soft deletes write just Tag and LastUpdateTime.
                string[] _UpdateColumns = new string[] { "Tag", "LastUpdateTime" };

                #region ConcurrentDictionary<long, long> _ParentDic

                // Used as a thread-safe set of group UUIDs: key and value are the same, so a group
                // hit by many rows is stored once.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                #endregion ConcurrentDictionary<long, long> _ParentDic

                // Splits the selected UUIDs by EditorConfig.TaskCount; each sublist becomes one
                // parallel unit with its own select, update and delete commands.
                List<List<long>> _Tasks = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount);

                #region 设置任务状况

                // _TaskCurrentCount tracks how many UUIDs have been handled, and it is advanced
                // with Interlocked because chunks finish on different threads.
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;

                #endregion 设置任务状况

                // Any chunk that sees a cancel sets this to false. It only ever goes from true to
                // false, so racing writes cannot lose the signal.
                bool _TaskResult = true;
                // All chunks run on the same connection and transaction from _DBHelper, so their
                // writes form one unit that is later committed or rolled back together.
                Parallel.ForEach(_Tasks, _List =>
                {

                    #region 这个DBHelper不能释放

                    // Every chunk uses this shared helper rather than its own, and none may
                    // release it, because the RepeatValid call, commit, rollback and ReleaseWriter
                    // below still need it.
                    DBHelper _DBHelper_Task = _DBHelper;

                    #endregion 这个DBHelper不能释放

                    #region 执行删除

                    // The select fetches only this chunk's UUIDs through a contains condition. The
                    // update and delete commands are built once per chunk and reused for each row
                    // by resetting their UUID parameter.
                    DbCommand _SelDbCommand = keywordDal.GetSelectCommand(_DBHelper_Task.Conn, new List<SqlWhere> { keywordDal.GetWhereContain(ESqlConnectionSign.And, "UUID", _List) }, null, null, _SelectColumns);
                    DbCommand _UpdDbCommand = keywordDal.GetUpdateCommand(_DBHelper_Task.Conn, 0L, _UpdateColumns.ToArray());
                    DbCommand _DelDbCommand = keywordDal.GetDeleteCommand(_DBHelper_Task.Conn, 0L);
                    using (DbDataReader _Reader = _SelDbCommand.ExecuteReader())
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 检查是否停止

                                // Cancellation is polled per row. The return leaves only this
                                // chunk's delegate; other chunks keep running until their own next
                                // check, and the rollback below discards what they wrote.
                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    return;
                                }

                                #endregion 检查是否停止

                                #region 找到要删除的对象

                                MKeyword tModel = new MKeyword();
                                ReaderToModel(_Reader, tModel, _SelectColumns);

                                #endregion 找到要删除的对象

                                #region 删除

                                // Rows still tagged Add are removed outright, from both the grid
                                // index and the table. Every other row is kept but marked Delete
                                // with a fresh timestamp, so its deletion is stored as a row
                                // state.
                                if (tModel.Tag == ETagType.Add)
                                {
                                    _GridAgent.Delete(EDataType.Keyword, tModel.UUID);
                                    keywordDal.SetParameter(_DelDbCommand, "UUID", tModel.UUID);
                                    keywordDal.ExecuteNonQuery(_DelDbCommand);
                                }
                                else
                                {
                                    tModel.Tag = ETagType.Delete;
                                    // Each row takes its own DateTime.Now, so timestamps within
                                    // one call can differ slightly, unlike URLEdit and
                                    // WordReplace, which stamp one shared time.
                                    tModel.LastUpdateTime = DateTime.Now;//本地时间
                                    keywordDal.SetParameter(_UpdDbCommand, "UUID", tModel.UUID);
                                    keywordDal.SetParameter(_UpdDbCommand, tModel, _UpdateColumns);
                                    keywordDal.ExecuteNonQuery(_UpdDbCommand);
                                }

                                #endregion 删除

                                // Both physical and soft deletes record the row's group, for
                                // RepeatValid below and for the tree status.
                                _ParentDic[tModel.GroupUUID] = tModel.GroupUUID;
                                _TreeStatus.Add(EDataType.Keyword, tModel.GroupUUID);
                            }
                        }
                    }

                    // Adds the whole chunk size rather than the number of rows actually read, so
                    // UUIDs missing from the table still count as handled.
                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);

                    #endregion 执行删除
                });

                #region 更新父对象的状态和reallen

                // Groups that lost keywords are rechecked by RepeatValid unless repeat checks are
                // switched off or nothing was touched; this happens before the cancel check below.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                #endregion 更新父对象的状态和reallen

                // A cancel seen here or inside any chunk rolls back every chunk's writes and
                // leaves the grid and tree factories uncommitted.
                if (aComm.IsCancel || !_TaskResult)//取消
                {
                    _DBHelper.Rollback();
                    return false;
                }

                #region 提交

                // Commit order is database first, then grid index, then tree status.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();

                #endregion 提交

                return true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every path, including the early cancel return and the catch.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 组删
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aConn"></param>
        /// <param name="aKey"></param>
        /// <param name="aGridAgent"></param>
        /// <param name="aTreeStatus"></param>
        /// <param name="aUUID"></param>
        /// <returns></returns>
        public static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {

            #region 设置要返回的内容

            // Same column choices as Delete: enough to choose between physical and soft delete and
            // to know the group.
            SqlColumn[] _SelectColumns = new SqlColumn[] { new SqlColumn { ColumnName = "UUID", TableName = JW_Keyword.TableName }, new SqlColumn { ColumnName = "GroupUUID", TableName = JW_Keyword.TableName }, new SqlColumn { ColumnName = "Tag", TableName = JW_Keyword.TableName } };
            string[] _UpdateColumns = new string[] { "Tag", "LastUpdateTime" };

            #endregion 设置要返回的内容

            #region ConcurrentDictionary<long, long> _ParentDic

            // Every selected row has GroupUUID equal to aUUID, so this set ends up holding at most
            // that one key; it gives RepeatValid the same input shape as in Delete.
            ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

            #endregion ConcurrentDictionary<long, long> _ParentDic

            // No transaction is begun or committed here. aConn, aGridAgent and aTreeStatus belong
            // to the caller, who must commit or roll back once this returns.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                #region 开始处理

                List<SqlWhere> SqlWhereList = new List<SqlWhere>();
                // Selects every keyword in group aUUID and processes the rows one after another on
                // the caller's connection rather than in parallel chunks.
                SqlWhere _SqlWhere = keywordDal.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", aUUID);
                SqlWhereList.Add(_SqlWhere);
                DbCommand _SelDbCommand = keywordDal.GetSelectCommand(aConn, SqlWhereList, null, null, _SelectColumns);
                DbCommand _UpdDbCommand = keywordDal.GetUpdateCommand(aConn, 0L, _UpdateColumns);
                DbCommand _DelDbCommand = keywordDal.GetDeleteCommand(aConn, 0L);
                using (DbDataReader _Reader = keywordDal.ExecuteReader(_SelDbCommand))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            #region 检查是否停止

                            if (aComm.IsCancel)
                            {
                                // Returning mid-loop leaves the rows already handled changed on
                                // aConn, and nothing here undoes them.
                                return false;
                            }

                            #endregion 检查是否停止

                            #region 找到要删除的对象

                            MKeyword tModel = new MKeyword();
                            ReaderToModel(_Reader, tModel, _SelectColumns);

                            #endregion 找到要删除的对象

                            #region 删除

                            // As in Delete, rows tagged Add are removed from the grid and the
                            // table, and all others are soft-deleted with Tag set to Delete.
                            if (tModel.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Keyword, tModel.UUID);
                                keywordDal.SetParameter(_DelDbCommand, "UUID", tModel.UUID);
                                keywordDal.ExecuteNonQuery(_DelDbCommand);
                            }
                            else
                            {
                                tModel.Tag = ETagType.Delete;
                                tModel.LastUpdateTime = DateTime.Now;//本地时间
                                keywordDal.SetParameter(_UpdDbCommand, "UUID", tModel.UUID);
                                keywordDal.SetParameter(_UpdDbCommand, tModel, _UpdateColumns);
                                keywordDal.ExecuteNonQuery(_UpdDbCommand);
                            }

                            #endregion 删除

                            _ParentDic[tModel.GroupUUID] = tModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Keyword, tModel.GroupUUID);
                        }
                    }
                }

                #endregion 开始处理

                #region 更新父对象的状态和reallen

                //状态和reallen
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                #endregion 更新父对象的状态和reallen

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported as false without any rollback, leaving that
                // to the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        #endregion

        #region URL编辑

        /// <summary>
        /// URL编辑
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static AdvEditResult URLEdit(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, URLEditModel aData)
        {
            // Same transaction and shared-connection scheme as Delete; no grid index is involved,
            // only tree status.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            #region AdvEditResult _EditResult

            AdvEditResult _EditResult = new AdvEditResult();

            #endregion AdvEditResult _EditResult

            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                #region 执行数据库更新

                // The two URL columns are read because URLEditFun rewrites them from their current
                // values; UUID, GroupUUID and Tag serve the update and the tree bookkeeping.
                SqlColumn[] _SelectColumns = new SqlColumn[] { new SqlColumn { ColumnName = "UUID", TableName = JW_Keyword.TableName }, new SqlColumn { ColumnName = "GroupUUID", TableName = JW_Keyword.TableName }, new SqlColumn { ColumnName = "Tag", TableName = JW_Keyword.TableName }, new SqlColumn { ColumnName = "VisitUrl", TableName = JW_Keyword.TableName }, new SqlColumn { ColumnName = "MobileVisitUrl", TableName = JW_Keyword.TableName } };
                // Update columns are Tag and LastUpdateTime plus whatever the caller chose in
                // aData.Coloums. With a null Coloums, URLEditFun throws internally, logs and
                // returns false, so no row is written.
                List<string> _UpdateColumns = new List<string>() { "Tag", "LastUpdateTime" };
                if (aData.Coloums != null)
                {
                    _UpdateColumns.AddRange(aData.Coloums);
                }
                // One timestamp, taken before the parallel loop, is stamped on every row this call
                // changes.
                DateTime _UpdateTime = DateTime.Now;

                #region 设置任务状况

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #endregion 设置任务状况
                List<List<long>> _Tasks = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                Parallel.ForEach(_Tasks, _List =>
                {

                    #region 这个DBHelper不能释放

                    DBHelper _DBHelper_Task = _DBHelper;

                    #endregion 这个DBHelper不能释放

                    #region 执行更新

                    // Each chunk selects its own UUIDs and reuses one update command, retargeted
                    // per row through the UUID parameter.
                    DbCommand _SelDbCommand = keywordDal.GetSelectCommand(_DBHelper_Task.Conn, new List<SqlWhere> { keywordDal.GetWhereContain(ESqlConnectionSign.And, "UUID", _List) }, null, null, _SelectColumns);
                    DbCommand _UpdDbCommand = keywordDal.GetUpdateCommand(_DBHelper_Task.Conn, 0L, _UpdateColumns.ToArray());
                    using (DbDataReader _Reader = _SelDbCommand.ExecuteReader())
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 检查是否停止

                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    return;
                                }

                                #endregion 检查是否停止

                                #region 执行方法

                                MKeyword _IRModel = new MKeyword();
                                ReaderToModel(_Reader, _IRModel, _SelectColumns);
                                // Only rows whose URLs actually changed are written; unchanged
                                // rows keep their tag and timestamp.
                                if (URLEditFun(_IRModel, aData))
                                {
                                    // A changed row is tagged Update regardless of its previous
                                    // tag.
                                    _IRModel.Tag = ETagType.Update;
                                    _IRModel.LastUpdateTime = _UpdateTime;//本地时间
                                    keywordDal.SetParameter(_UpdDbCommand, "UUID", _IRModel.UUID);
                                    keywordDal.SetParameter(_UpdDbCommand, _IRModel, _UpdateColumns.ToArray());
                                    keywordDal.ExecuteNonQuery(_UpdDbCommand);
                                    // The group is marked edited in tree status; URL edits do not
                                    // trigger RepeatValid here.
                                    _TreeStatus.Add(EDataType.Keyword, _IRModel.GroupUUID);
                                }

                                #endregion 执行方法
                            }
                        }
                    }

                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);

                    #endregion 执行更新
                });

                #endregion 执行数据库更新

                // A cancel seen anywhere discards every chunk's updates and leaves tree status
                // uncommitted.
                if (aComm.IsCancel || !_TaskResult)//取消
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                #region 提交

                _DBHelper.Commit();
                _TreeStatus.Commit();
                _EditResult.Result = true;

                #endregion 提交

                return _EditResult;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 获得更新字段
        /// </summary>
        /// <param name="aSource"></param>
        /// <param name="aModel"></param>
        /// <returns></returns>
        public static bool URLEditFun(MKeyword aSource, URLEditModel aModel)
        {
            // result turns true once any listed column receives a new value, and it stays true.
            bool result = false;
            try
            {
                // Only VisitUrl and MobileVisitUrl are handled, and other names in Coloums are
                // passed over. A null Coloums throws here; the catch logs it and false is
                // returned.
                foreach (string item in aModel.Coloums)
                {
                    switch (item)
                    {
                        case "VisitUrl":
                            // With IsSkipNull set, a null or empty URL is left untouched instead
                            // of being sent to URLEditHelper.
                            if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.VisitUrl))
                            {
                                break;
                            }
                            // URLEditHelper works out the new value from the current URL and the
                            // edit settings; its Result flag says whether that value should be
                            // applied.
                            URLEditResult _Vu = URLEditHelper.URLEditHttp(aSource.VisitUrl, aModel);
                            if (_Vu.Result)
                            {
                                // aSource is changed in place, and URLEdit then writes these same
                                // model fields through its update command.
                                aSource.VisitUrl = _Vu.NewValue;
                                result = true;
                            }
                            break;

                        case "MobileVisitUrl":
                            if (aModel.IsSkipNull && string.IsNullOrEmpty(aSource.MobileVisitUrl))
                            {
                                break;
                            }
                            URLEditResult _Mvu = URLEditHelper.URLEditHttp(aSource.MobileVisitUrl, aModel);
                            if (_Mvu.Result)
                            {
                                aSource.MobileVisitUrl = _Mvu.NewValue;
                                result = true;
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway through keeps any URL already changed on aSource, and the
                // returned value reflects those earlier changes.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }
        #endregion URL编辑

        #region 词替换编辑

        /// <summary>
        /// 词替换编辑
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static AdvEditResult WordReplace(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordReplaceEditModel aData)
        {
            // Uses the same transaction and shared-connection pattern as Delete, but commits the
            // grid index only when a backup is requested.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            #region AdvEditResult _EditResult

            AdvEditResult _EditResult = new AdvEditResult();

            #endregion AdvEditResult _EditResult
            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                #region 执行数据库更新

                // Tag and LastUpdateTime are always written. MatchType is added whenever repeat
                // checking or backup applies, then the chosen columns follow, and DomainDesc is
                // added alongside DomainUUID so the two are written together.
                List<string> _UpdateColumns = new List<string>() { "Tag", "LastUpdateTime" };
                // The NeedRepeat answer for the chosen columns also decides whether touched groups
                // are collected and rechecked by RepeatValid.
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add("MatchType");
                }
                // A null aData.Coloums makes this AddRange throw, if NeedRepeat has not already
                // thrown; either way the catch rolls back and returns a false result.
                _UpdateColumns.AddRange(aData.Coloums);
                if (aData.Coloums.Contains("DomainUUID"))
                {
                    _UpdateColumns.Add("DomainDesc");
                }

                #region ConcurrentDictionary<long, long> _ParentDic

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                #endregion ConcurrentDictionary<long, long> _ParentDic

                #region 创建查询的正则表达式

                Regex _Regex = null;
                // FindString is matched as literal text, so characters such as "." or "+" match
                // themselves.
                string _RegString = Regex.Escape(aData.FindString);
                // Matching is case-insensitive unless the option asks for case sensitivity, and an
                // ROpt value that matches no case keeps these defaults.
                RegexOptions _ROpt = RegexOptions.IgnoreCase;
                switch (aData.ROpt)
                {
                    // Case turns off IgnoreCase, MatchWord wraps the pattern in word boundaries,
                    // Both does both, and None keeps the case-insensitive default. Example:
                    // FindString "a.b" with MatchWord becomes \ba\.b\b, which matches "A.B" in "x
                    // A.B y" but not "a.bc".
                    case EWordReplaceOpt.Case:
                        _ROpt = RegexOptions.None;
                        break;

                    case EWordReplaceOpt.MatchWord:
                        // \b holds only between a word and a non-word character, so a find string
                        // that starts or ends with a non-word character such as "+" only matches
                        // where a word character sits just outside it.
                        _RegString = @"\b" + _RegString + @"\b";
                        break;

                    case EWordReplaceOpt.Both:
                        _ROpt = RegexOptions.None;
                        _RegString = @"\b" + _RegString + @"\b";
                        break;

                    case EWordReplaceOpt.None:
                        _ROpt = RegexOptions.IgnoreCase;
                        break;
                }
                // The one pattern built here is shared by all parallel chunks through
                // ReplaceKeywordWords.
                _Regex = new Regex(_RegString, _ROpt);

                #endregion 创建查询的正则表达式

                // One timestamp covers every row this call changes.
                DateTime _UpdateTime = DateTime.Now;

                #region 设置任务状况

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #endregion 设置任务状况
                List<List<long>> _Tasks = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);
                Parallel.ForEach(_Tasks, _List =>
                {

                    #region 这个DBHelper不能释放

                    DBHelper _DBHelper_Task = _DBHelper;

                    #endregion 这个DBHelper不能释放

                    #region 执行更新

                    // Unlike Delete and URLEdit, no column list is given to the select or to
                    // ReaderToModel below, since the replacement can touch any of the chosen
                    // columns.
                    DbCommand _SelDbCommand = keywordDal.GetSelectCommand(_DBHelper_Task.Conn, new List<SqlWhere> { keywordDal.GetWhereContain(ESqlConnectionSign.And, "UUID", _List) }, null, null);
                    DbCommand _UpdDbCommand = keywordDal.GetUpdateCommand(_DBHelper_Task.Conn, 0L, _UpdateColumns.ToArray());
                    using (DbDataReader _Reader = _SelDbCommand.ExecuteReader())
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                #region 检查是否停止

                                if (aComm.IsCancel)
                                {
                                    _TaskResult = false;
                                    return;
                                }

                                #endregion 检查是否停止

                                #region 执行方法

                                MKeyword _IRModel = new MKeyword();
                                ReaderToModel(_Reader, _IRModel);
                                // ReplaceKeywordWords applies _Regex and aData to the model; only
                                // when it returns true is the row tagged Update, stamped and
                                // written.
                                if (ReplaceKeywordWords(_IRModel, _Regex, aData))
                                {
                                    _IRModel.Tag = ETagType.Update;
                                    _IRModel.LastUpdateTime = _UpdateTime;//本地时间
                                    keywordDal.SetParameter(_UpdDbCommand, "UUID", _IRModel.UUID);
                                    keywordDal.SetParameter(_UpdDbCommand, _IRModel, _UpdateColumns.ToArray());
                                    keywordDal.ExecuteNonQuery(_UpdDbCommand);
                                    // Groups are queued for RepeatValid only under the same
                                    // condition that added MatchType to the update columns and
                                    // that gates the RepeatValid call below.
                                    if (_NeedRepeat || aData.NeedBackup)//过滤非重复词的情况
                                    {
                                        _ParentDic[_IRModel.GroupUUID] = _IRModel.GroupUUID;
                                    }

                                    _TreeStatus.Add(EDataType.Keyword, _IRModel.GroupUUID);
                                    // With NeedBackup, the keyword is also registered in the grid
                                    // index under its group, and that index is committed only in
                                    // this case.
                                    if (aData.NeedBackup)
                                    {
                                        _GridAgent.Add(EDataType.Keyword, _IRModel.GroupUUID, _IRModel.UUID);
                                    }
                                }

                                #endregion 执行方法
                            }
                        }
                    }

                    Interlocked.Add(ref _TaskCurrentCount, _List.Count);

                    #endregion 执行更新
                });

                #endregion 执行数据库更新

                #region 更新父对象的状态和reallen

                // Groups are rechecked only when repeat checking or backup applies, repeat checks
                // are enabled in EditorConfig, and at least one row changed.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                #endregion 更新父对象的状态和reallen

                // A cancel seen here or in any chunk rolls back all updates, and neither the grid
                // index nor tree status is committed.
                if (aComm.IsCancel || !_TaskResult)//取消
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                #region 提交

                _DBHelper.Commit();
                // Without NeedBackup nothing was added to the grid index, so its commit is
                // skipped.
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();
                _EditResult.Result = true;

                #endregion 提交

                return _EditResult;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
                return _EditResult;
            }
            finally
            {
                // Runs on every path, so the writer is released after commit, rollback or an early
                // cancel.
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
