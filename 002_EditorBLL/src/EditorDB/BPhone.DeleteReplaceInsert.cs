/*
 * Deletes, deletes-and-re-adds, and edits by text replace or insert the phone records that sit
 * under plans and groups. Delete, DeleteReAdd, WordReplace and WordInsert each open a DBHelper
 * transaction with a grid index factory and a tree edit status factory, split the selected UUIDs
 * into batches, and run the batches in parallel on the one shared connection through row helpers
 * such as DeleteRows, DeleteReAddRows and EditRows. Most paths gather the touched group UUIDs in a
 * concurrent dictionary used as a set, then pass them to RepeatValid unless IgnoreRepeatCheck is
 * set. On success the database commits first, then the factories. On cancellation, batch failure
 * or exception the transaction is rolled back and no factory is committed. DeleteInGroup and
 * ParentDeleteReAdd work on a caller's connection and factories and never commit anything
 * themselves.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using System.Text.RegularExpressions;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 骚扰电话
    /// </summary>
    public partial class BPhone
    {
        #region 删除 Delete

        /// <summary>
        /// 删除
        /// </summary>
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // The helper owns the transaction and the writer. ReleaseWriter in the finally block
            // frees the writer on every exit path, including the early cancel return below,
            // because that return is inside the try.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Index and tree-status changes collected here are committed only after the database
            // commit, so a rollback path leaves both factories uncommitted.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                // The three columns read for each phone and the two columns written back are built
                // once and passed unchanged to every DeleteRows batch.
                SqlColumn[] _SelectColumns = new SqlColumn[]{
                  new SqlColumn() { ColumnName = JW_Phone.UUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.GroupUUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.Tag,TableName=JW_Phone.TableName},
                };
                string[] _UpdateColumns = new string[] { JW_Phone.Tag, JW_Phone.LastUpdateTime };


                // Used as a concurrent set: key and value are both the group UUID, so a group
                // touched by several parallel batches appears only once.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // Progress is counted in selected ids, not batches, so the total is the size of
                // the selection.
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // Batches run concurrently on the same connection and transaction. A batch that
                // starts after _TaskResult has become false returns at once, so work that has not
                // yet begun is skipped once a failure is seen.
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), items =>
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    _TaskResult = DeleteRows(aComm, _DBHelper.Conn, _GridAgent, _TreeStatus, items, _SelectColumns, _UpdateColumns, _ParentDic);
                    // The counter is shared across threads, so it is advanced with Interlocked.
                    // For example, with 5 ids in batches of 3 and 2, the reports are 3/5 then 5/5
                    // if the larger batch ends first, or 2/5 then 5/5 otherwise.
                    System.Threading.Interlocked.Add(ref _TaskCurrentCount, items.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });
                // The duplicate check runs on the touched groups before the cancel and failure
                // test, still inside the open transaction, so anything it writes through this
                // connection is undone by a later rollback.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Cancellation during the batches and any failed batch both end here in a
                // rollback, with neither factory committed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                // Database first, then the factories. If the database commit throws, the catch
                // block rolls back and both factories stay uncommitted.
                _DBHelper.Commit();

                _GridAgent.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from a batch, the duplicate check or a commit are all logged and
                // turned into a false result.
                _DBHelper.Rollback();

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }


        /// <summary>
        /// 按分组删除
        /// </summary>
        internal static bool DeleteInGroup(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aGroupUUID)
        {
            // Runs inside the caller's transaction. It neither commits nor rolls back, so the
            // caller must act on a false result, because rows already changed stay changed on the
            // connection.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                SqlColumn[] _SelectColumns = new SqlColumn[]{
                  new SqlColumn() { ColumnName = JW_Phone.UUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.GroupUUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.Tag,TableName=JW_Phone.TableName},
                };
                string[] _UpdateColumns = new string[] { JW_Phone.Tag, JW_Phone.LastUpdateTime };

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> _SqlWheres = new List<SqlWhere>();
                // Selects every phone of the given group, whatever its current tag.
                SqlWhere _SqlWhere = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, aGroupUUID);

                _SqlWheres.Add(_SqlWhere);

                DbCommand _SelectCmd = phoneDal.GetSelectCommand(aConn, _SqlWheres, null, null, _SelectColumns);
                // The delete command is prepared once and reused for each row by resetting its
                // UUID parameter.
                DbCommand _DeleteCmd = phoneDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader _Reader = phoneDal.ExecuteReader(_SelectCmd))
                {
                    // A null reader means no rows are processed. The group set stays empty, the
                    // duplicate check is skipped, and the method still returns true.
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // Returning here disposes the reader through the using block. Rows
                            // handled before the cancel keep their changes on the caller's
                            // connection.
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MPhone _M = new MPhone();
                            ReaderToModel(_Reader, _M, _SelectColumns);

                            // A row still tagged Add is removed outright together with its grid
                            // index entry. Any other row is kept and marked Delete with the
                            // current time, so only Tag and LastUpdateTime are written for it.
                            if (_M.Tag == ETagType.Add)
                            {
                                //发生修改，如果索引中以及该记录则先删除
                                aGridAgent.Delete(EDataType.Phone, _M.UUID);

                                phoneDal.SetParameter(_DeleteCmd, JW_Phone.UUID, _M.UUID);
                                phoneDal.ExecuteNonQuery(_DeleteCmd);
                            }
                            else
                            {
                                _M.Tag = ETagType.Delete;
                                _M.LastUpdateTime = DateTime.Now;

                                UpdateByColumns(aConn, _M, _UpdateColumns);
                            }

                            // Every processed row records its group, so the duplicate check and
                            // the tree status both see each group whose rows were removed or
                            // marked.
                            _ParentDic[_M.GroupUUID] = _M.GroupUUID;
                            aTreeStatus.Add(EDataType.Phone, _M.GroupUUID);
                        }
                    }
                }

                // Runs after the reader is closed, on the groups whose rows were removed or
                // marked.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                return true;

            }
            catch (Exception ex)
            {
                // Errors are logged and returned as false. Rollback is left to the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #endregion 删除 Delete

        #region DeleteReAdd 删除重建序列
        /// <summary>
        ///  删除重建序列
        /// </summary>
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // Same transaction, writer and commit pattern as Delete.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                SqlColumn[] _SelectColumns = new SqlColumn[]{
                  new SqlColumn() { ColumnName = JW_Phone.UUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.PlanUUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.PlanID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.GroupUUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.GroupID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.Tag,TableName=JW_Phone.TableName},
                };

                string[] _UpdateColumns = new string[] { JW_Phone.Tag, JW_Phone.LastUpdateTime };

                // Unlike Delete, no group set is gathered here and no duplicate check follows the
                // batches.
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), items =>
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    // The select columns include plan and group, which the per-batch copy needs to
                    // rebuild each phone.
                    _TaskResult = DeleteReAddRows(aComm, _DBHelper.Conn, aKey, _GridAgent, _TreeStatus, items, _SelectColumns, _UpdateColumns);
                    System.Threading.Interlocked.Add(ref _TaskCurrentCount, items.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                // As in Delete, cancellation or a failed batch rolls back the transaction and
                // skips both factory commits.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();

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
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        ///  删除重建，父变更(只处理父元素，子元素通过数据库联动处理)
        /// </summary>
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            // Runs on the caller's connection and factories and commits nothing itself. For each
            // phone in the old group it inserts a copy under the new plan and group with a fresh
            // id, then removes or marks the old row the same way DeleteInGroup does.
            try
            {
                if (aComm.IsCancel)
                {
                    return false;
                }

                SqlColumn[] _SelectColumns = new SqlColumn[]{
                  new SqlColumn() { ColumnName = JW_Phone.UUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.GroupUUID,TableName=JW_Phone.TableName},
                  new SqlColumn() { ColumnName = JW_Phone.Tag,TableName=JW_Phone.TableName},
                };
                string[] _UpdateColumns = new string[] { JW_Phone.Tag, JW_Phone.LastUpdateTime };


                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> _SqlWheres = new List<SqlWhere>();
                // Only phones of the old group are selected. The new group's existing rows are not
                // read.
                SqlWhere _SqlWhere = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, aOldGroupUUID);

                _SqlWheres.Add(_SqlWhere);

                DbCommand _SelectCmd = phoneDal.GetSelectCommand(aConn, _SqlWheres, null, null, _SelectColumns);
                DbCommand _DeleteCmd = phoneDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader _Reader = phoneDal.ExecuteReader(_SelectCmd))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            MPhone _M = new MPhone();
                            ReaderToModel(_Reader, _M, _SelectColumns);

                            // A new id is drawn for each copied phone. The copy command takes the
                            // old row's UUID together with the new plan and group UUIDs and the
                            // new id.
                            long _NewPhoneID = GuidFactory.GetGuid(aKey);
                            DbCommand _CommInsert = phoneDal.GetCopyCommand(aConn, _M.UUID, aNewPlanUUID, 0, aNewGroupUUID, 0, _NewPhoneID);
                            // The copy runs before the old row is deleted or marked below, while
                            // that row is still in its original state.
                            phoneDal.ExecuteNonQuery(_CommInsert);

                            //更新表的状态索引
                            aGridAgent.Add(EDataType.Phone, aNewGroupUUID, _NewPhoneID);

                            if (_M.Tag == ETagType.Add)
                            {
                                //发生修改，如果索引中以及该记录则先删除
                                aGridAgent.Delete(EDataType.Phone, _M.UUID);

                                phoneDal.SetParameter(_DeleteCmd, JW_Phone.UUID, _M.UUID);
                                phoneDal.ExecuteNonQuery(_DeleteCmd);
                            }
                            else
                            {
                                _M.Tag = ETagType.Delete;
                                _M.LastUpdateTime = DateTime.Now;

                                UpdateByColumns(aConn, _M, _UpdateColumns);
                            }

                            // The old group, not the new one, is recorded for the duplicate check
                            // and the tree status.
                            _ParentDic[_M.GroupUUID] = _M.GroupUUID;
                            aTreeStatus.Add(EDataType.Phone, _M.GroupUUID);
                        }
                    }
                }

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;

            }
            catch (Exception ex)
            {
                // Errors are logged and returned as false. Copies already inserted stay on the
                // caller's connection until the caller rolls back.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #endregion

        #region WordReplace 文本替换
        /// <summary>
        /// 文本替换
        /// </summary>
        public static AdvEditResult WordReplace(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordReplaceEditModel aData)
        {
            // Same transaction and writer handling as Delete. The outcome is returned in an
            // AdvEditResult whose Result flag is true only after a full commit.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();

            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                // Tag and LastUpdateTime are always written. The edited columns are appended after
                // them.
                List<string> _UpdateColumns = new List<string>() { JW_Phone.Tag, JW_Phone.LastUpdateTime };
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                // Repeat is written only when the edited columns need a duplicate check or a
                // backup is requested. The duplicate check below is gated on the same condition.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Phone.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);

                // Passed to every EditRows batch. Its keys feed the duplicate check after the
                // batches.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                Regex _Regex = null;
                // The find text is escaped, so it matches literally and regex symbols typed by the
                // user lose their meaning. For example, "1.3" matches only "1.3" and not "123".
                string _FindString = Regex.Escape(aData.FindString);
                RegexOptions _RegexOpt = RegexOptions.IgnoreCase;

                // Default matching ignores case. Case makes matching case-sensitive. MatchWord and Both
                // anchor the pattern at the start and let [\s\S]* swallow the rest, newlines
                // included, so only values beginning with the text match, and the match covers the
                // whole value. For example, "138" becomes "^138[\s\S]*$", which matches all of
                // "13812345678" but nothing in "0138".
                switch (aData.ROpt)
                {
                    case EWordReplaceOpt.Case:
                        _RegexOpt = RegexOptions.None;
                        break;
                    case EWordReplaceOpt.MatchWord:
                        _FindString = "^" + _FindString + "[\\s\\S]*$";
                        break;
                    case EWordReplaceOpt.Both:
                        _RegexOpt = RegexOptions.None;
                        _FindString = "^" + _FindString + "[\\s\\S]*$";
                        break;
                    case EWordReplaceOpt.None:
                        _RegexOpt = RegexOptions.IgnoreCase;
                        break;
                }
                // One Regex instance is built before the batches and shared by all of them.
                _Regex = new Regex(_FindString, _RegexOpt);
                // Taken once and passed to every batch, so all rows of this run share one time
                // value.
                DateTime _UpdateTime = System.DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), items =>
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }

                    // The per-row edit is supplied as a delegate. ApplyWordReplace changes the
                    // model in place and reports whether anything changed.
                    _TaskResult = EditRows(aComm, _DBHelper.Conn, _TreeStatus, items, _UpdateColumns, _ParentDic,
                        aM => ApplyWordReplace(aM, _Regex, aData), _UpdateTime);

                    System.Threading.Interlocked.Add(ref _TaskCurrentCount, items.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // Cancellation or a failed batch rolls back and returns a result with Result
                // false.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                _DBHelper.Commit();
                // The grid index factory is committed only when a backup was requested. Otherwise
                // it is left uncommitted even on success.
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }

                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;

            }
            catch (Exception ex)
            {
                // Exceptions from the batches, the duplicate check or a commit are logged and
                // reported through a false Result rather than rethrown.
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
        /// 文本替换
        /// </summary>
        private static bool ApplyWordReplace(MPhone aM, Regex aRegex, WordReplaceEditModel aData)
        {
            // Returns true if any listed column got a new value. Columns other than Num may be in
            // the list but are left unchanged here.
            bool _ReturnValue = false;
            string _Pattern = aRegex.ToString();
            string _ReplaceString = aData.ReplaceString;
            try
            {
                foreach (string _Coloum in aData.Coloums)
                {
                    if (_Coloum == JW_Phone.Num)
                    {
                        // The regex is applied to the current number. NewValue is copied into the
                        // model only when the Result flag is set.
                        Editor.Domain.Common.WordEditResult _Result = Editor.Domain.Common.WordEditHelper.WordEditReplace(aM.Num, _ReplaceString, aRegex);
                        if (_Result.Result)
                        {
                            aM.Num = _Result.NewValue;
                            _ReturnValue = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Any value already assigned stays in the
                // model, and the flag is returned as it stood.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return _ReturnValue;
        }
        #endregion

        #region WordInsert 文本插入

        /// <summary>
        /// 文本插入
        /// </summary>
        public static AdvEditResult WordInsert(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordInsertEditModel aData)
        {
            // Mirrors WordReplace: the same transaction, update-column list, parallel batches,
            // duplicate-check condition and commit order, with ApplyWordInsert as the per-row
            // edit.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();

            try
            {
                if (aComm.IsCancel)
                {
                    _EditResult.Result = false;
                    return _EditResult;
                }

                List<string> _UpdateColumns = new List<string>() { JW_Phone.Tag, JW_Phone.LastUpdateTime };
                bool _NeedRepeat = NeedRepeat(aData.Coloums);
                if (_NeedRepeat || aData.NeedBackup)
                {
                    _UpdateColumns.Add(JW_Phone.Repeat);
                }
                _UpdateColumns.AddRange(aData.Coloums);

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // Taken once and passed to every batch, so all rows of this run share one time
                // value.
                DateTime _UpdateTime = System.DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), items =>
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }

                    // Each batch passes the rows through ApplyWordInsert. The group set is filled
                    // across batches for the check below.
                    _TaskResult = EditRows(aComm, _DBHelper.Conn, _TreeStatus, items, _UpdateColumns, _ParentDic, aM => ApplyWordInsert(aM, aData), _UpdateTime);

                    System.Threading.Interlocked.Add(ref _TaskCurrentCount, items.Count);
                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                });

                // The duplicate check runs only when Repeat was added to the update columns,
                // matching the condition above.
                if (_NeedRepeat || aData.NeedBackup)
                {
                    if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                    {
                        RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                    }
                }

                // Cancellation or a failed batch rolls back and returns a result with Result
                // false.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    _EditResult.Result = false;
                    return _EditResult;
                }

                _DBHelper.Commit();
                // As in WordReplace, the grid index factory is committed only for a backup run.
                if (aData.NeedBackup)
                {
                    _GridAgent.Commit();
                }
                _TreeStatus.Commit();
                _EditResult.Result = true;
                return _EditResult;

            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported through a false Result after the rollback.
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
        /// 文本插入
        /// </summary>
        private static bool ApplyWordInsert(MPhone aM, WordInsertEditModel aData)
        {
            // Returns true if any listed column got a new value. Only Num is handled, and other
            // listed columns are left unchanged.
            bool _ReturnValue = false;
            try
            {
                foreach (string _Coloum in aData.Coloums)
                {
                    if (_Coloum == JW_Phone.Num)
                    {

                        // With IsSkipNull set, a null or empty Num is left alone. Otherwise even
                        // an empty number is passed on. The insert text and Post go to
                        // WordEditHelper unchanged.
                        if (aData.IsSkipNull == false || string.IsNullOrEmpty(aM.Num) == false)
                        {
                            Editor.Domain.Common.WordEditResult _Result = Editor.Domain.Common.WordEditHelper.WordEditInsert(aM.Num, aData.InsertString, aData.Post);
                            if (_Result.Result)
                            {
                                aM.Num = _Result.NewValue;
                                _ReturnValue = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Any value already assigned stays in the
                // model, and the flag is returned as it stood.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return _ReturnValue;
        }
        #endregion

    }
}
