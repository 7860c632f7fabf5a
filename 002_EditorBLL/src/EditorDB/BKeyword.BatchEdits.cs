/*
 * Applies one value to many keyword rows at once: the mobile visit URL, the match type, the word,
 * the Tab value or the pause state. Each public method opens its own DBHelper on aComm.Key and
 * begins a transaction. It then walks the UUID list in slices of up to 500, reads each slice back
 * with a select restricted to those UUIDs, and writes every row through one prepared update
 * command whose UUID parameter is reset per row. Progress is reported to aComm after each handled
 * row, and the groups that were touched are gathered in a TreeEditStatusFactory. A shared
 * _TaskResult flag lets a failure in one slice stop all later slices, and CloseConnection in
 * finally receives a flag that is true only without failure or cancel.
 */
using Editor.BLL.Factory;
using Editor.DalSQLite.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Web;
using Editor.Domain.CommEnum;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        #region 批量操作
        #region 设置标记
        /// <summary>
        /// 批量设置关键词触屏访问URL
        /// </summary>
        /// <param name="aTaskUuid"></param>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="resultFunc"></param>
        /// <returns></returns>
        public bool BatchSetKeywordMarker(List<long> aTaskUuid, TaskCommand aComm, string aData, Func<List<int>, int> resultFunc)
        {
            #region 传递参数
            //事务状态
            bool _TaskResult = true;
            // The helper and its transaction belong to this call alone, and every command below is
            // built on _DBHelper.Conn, so all writes go through the connection on which the
            // transaction was begun.
            var _DBHelper = new DBHelper(aComm.Key);
            // Collects the group UUID of each edited keyword. It is handed to CloseConnection
            // together with the helper when the call ends.
            var _TreeStatus = new TreeEditStatusFactory(aComm.Key);
            // Taken once, before any row is read, so every row changed by this call gets the same
            // LastUpdateTime however long the slices take.
            var _UpdateTime = DateTime.Now;

            // Progress numerator, increased once per handled row. The denominator is the requested
            // count, so UUIDs with no matching row, or UUIDs listed twice (the select returns such
            // a row once), leave the counter short of the total.
            var _TaskCurrentCount = 0;
            var _TaskTotalCount = aTaskUuid.Count;
            //无效状态
            var _ErrorModel = ErrorCheck(aComm.Key, JW_Keyword.MobileVisitUrl, aData);
            // Column name used to find this method's own entries in the LocalStatus list, so
            // entries for other columns are kept.
            var ValidColumn = JW_Keyword.MobileVisitUrl;

            // Columns that ReaderToModel loads into each MKeyword. LocalStatus must be among them,
            // because the status merge below starts from the stored value.
            var _SelectColumns = new SqlColumn[]
            {
                new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName },
                //
                new SqlColumn { ColumnName = JW_Keyword.Word, TableName = JW_Keyword.TableName },
                //
                new SqlColumn { ColumnName = JW_Keyword.VisitUrl, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.MobileVisitUrl, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.LocalStatus, TableName = JW_Keyword.TableName },
                //
                new SqlColumn { ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName }
            };

            // Passed both to GetUpdateCommand and to SetParameter for each row, so one list
            // defines the statement and the values bound to it.
            var _UpdateColumns = new string[]
            {
                JW_Keyword.MobileVisitUrl,
                JW_Keyword.LocalStatus,
                JW_Keyword.LastUpdateTime
            };
            #endregion

            // Begun before the try block. Every later exit, including the early return for a
            // missing URL, passes through CloseConnection in finally.
            _DBHelper.BeginTransaction();

            try
            {
                #region 检查参数

                // An empty or null URL stops the call before any slice runs. The return still goes
                // through finally, which closes with a false commit flag.
                if (string.IsNullOrEmpty(aData))
                {
                    // Completes the task with the error text and no result objects, so the caller
                    // learns why nothing was changed.
                    aComm.Complate(null, null, "缺少触屏URL参数，批量操作失败！");
                    _TaskResult = false;
                    return _TaskResult;
                }
                #endregion

                // Worker for one slice of UUIDs. It catches its own exceptions and turns them into
                // _TaskResult = false, so a failing slice does not reach the outer catch, and
                // later slices see the flag and return at once.
                Action<List<long>> updateAction = taskUuid =>
                {
                    try
                    {
                        // Checked at the start of each slice, so after a failure or a cancel the
                        // remaining slices do no database work.
                        if (!_TaskResult)
                        {
                            return;
                        }

                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        var _Wheres = new List<SqlWhere>();
                        // Restricts the select to the UUIDs of this slice. The caller caps each
                        // slice at 500 values, which bounds the size of this one condition.
                        var sqlWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                        _Wheres.Add(sqlWhere);

                        DbCommand _comm = keywordDal.GetSelectCommand(
                            _DBHelper.Conn,
                            _Wheres,
                            null,
                            null,
                            _SelectColumns);

                        // Built once per slice with a placeholder UUID of 0. The real UUID is set
                        // on this same command for each row, so the statement is reused and not
                        // rebuilt per row.
                        var _comm1 = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        // Same placeholder pattern: the single 0 in the list is replaced by each
                        // row's UUID before the command runs.
                        var _defTagDataComm = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });
                        // The reader stays open while the updates run on the same connection. The
                        // using block disposes it on every exit, including the early returns
                        // inside the loop.
                        using (DbDataReader reader = keywordDal.ExecuteReader(_comm))
                        {
                            // A null reader means this slice handles no rows and reports no
                            // progress.
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    // Checked again for each row, so a failure or a cancel stops
                                    // partway through a slice. Returning here leaves the worker,
                                    // and later slices return at their first check.
                                    if (!_TaskResult)
                                    {
                                        return;
                                    }

                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }
                                    var model = new MKeyword();
                                    ReaderToModel(reader, model, _SelectColumns);

                                    #region 检查状态
                                    // LocalStatus holds a JSON list of LocalStatusModel entries. A
                                    // null result from deserialising is treated below as a row
                                    // with no entries.
                                    var _oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);

                                    // Merge rule: drop any entry for this column, then add the new
                                    // error if there is one. Example: stored [Word error,
                                    // MobileVisitUrl error] with a null _ErrorModel becomes [Word
                                    // error], and with a new error it becomes [Word error, new
                                    // MobileVisitUrl error].
                                    if (_ErrorModel != null)
                                    {
                                        if (_oldStatus == null)
                                        {
                                            _oldStatus = new List<LocalStatusModel>();
                                        }
                                        else
                                        {
                                            _oldStatus.RemoveAll(e => e.ColumnName == ValidColumn);
                                        }
                                        _oldStatus.Add(_ErrorModel);
                                    }
                                    else if (_oldStatus != null)
                                    {
                                        _oldStatus.RemoveAll(e => e.ColumnName == ValidColumn);
                                    }

                                    // When no entries are left, the column gets an empty string
                                    // rather than a serialised empty list.
                                    if (_oldStatus == null || _oldStatus.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(_oldStatus);
                                    }
                                    #endregion

                                    // A row in the Default state is marked as Update. Rows with
                                    // any other tag keep that tag.
                                    if (model.Tag == ETagType.Default)
                                    {
                                        model.Tag = ETagType.Update;
                                    }

                                    //移动关键词需要发布到触屏的地址
                                    model.MobileVisitUrl = aData;

                                    model.LastUpdateTime = _UpdateTime;
                                    // The UUID parameter is set first, then the model values for
                                    // the update columns. The statement runs once per row inside
                                    // the open transaction.
                                    keywordDal.SetParameter(_comm1, JW_Keyword.UUID, model.UUID);
                                    keywordDal.SetParameter(_comm1, model, _UpdateColumns);
                                    keywordDal.ExecuteNonQuery(_comm1);

                                    //检查关键词
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        // Runs only when EditorConfig.IgnoreTagCheck is 0. Any
                                        // other value skips this command for every row of the
                                        // batch.
                                        keywordDal.SetParameter(_defTagDataComm, JW_Keyword.UUID, model.UUID);
                                        keywordDal.ExecuteNonQuery(_defTagDataComm);
                                    }

                                    // Added once per row, so a group shared by several keywords in
                                    // the batch is added several times.
                                    _TreeStatus.Add(EDataType.Group, model.GroupUUID);

                                    // The counter is passed by reference, and the reported value
                                    // is the one left after the increment.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                };

                // Slices the list in steps of 500. Example: 1234 UUIDs give the ranges (0,500),
                // (500,500) and (1000,234), and Math.Min keeps the last range inside the list. An
                // empty list runs no slice, and the method returns true.
                for (int i = 0; i < aTaskUuid.Count; i += 500)
                {
                    updateAction(aTaskUuid.GetRange(i, Math.Min(500, aTaskUuid.Count - i)));
                }

                #region 保存日志

                #endregion
            }
            catch (Exception ex)
            {
                // Reached only for exceptions raised outside the slice worker, because the worker
                // handles its own.
                _TaskResult = false;

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // The commit flag is false after any failure or a cancel. A cancel partway through
                // therefore closes with false even though earlier rows were already written in the
                // transaction.
                CloseConnection(_DBHelper, _TreeStatus, !aComm.IsCancel && _TaskResult);
            }

            // False after a missing URL or any logged exception. True otherwise, including after a
            // cancel, because a cancel never clears _TaskResult.
            return _TaskResult;
        }

        /// <summary>
        /// 批量设置关键词匹配方式
        /// </summary>
        /// <param name="aTaskUuid"></param>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="resultFunc"></param>
        /// <returns></returns>
        public bool BatchSetKeywordMatchType(List<long> aTaskUuid, TaskCommand aComm, EMatchType aData, Func<List<int>, int> resultFunc)
        {
            #region 传递参数
            //事务状态
            bool _TaskResult = true;
            // Same per-call helper, tree status and timestamp as the URL edit. No ErrorCheck runs
            // here, so LocalStatus is neither read nor changed.
            var _DBHelper = new DBHelper(aComm.Key);
            var _TreeStatus = new TreeEditStatusFactory(aComm.Key);
            var _UpdateTime = DateTime.Now;

            var _TaskCurrentCount = 0;
            var _TaskTotalCount = aTaskUuid.Count;

            // Only the keys, Tag, MatchType and LastUpdateTime are loaded, because there is no
            // status merge in this method.
            var _SelectColumns = new SqlColumn[]
            {
                new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName },
                //
                new SqlColumn { ColumnName = JW_Keyword.MatchType, TableName = JW_Keyword.TableName },
                //
                new SqlColumn { ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName }
            };

            var _UpdateColumns = new string[]
            {
                JW_Keyword.MatchType,
                JW_Keyword.LastUpdateTime
            };
            #endregion

            // No argument check comes before the transaction, so whatever EMatchType value arrives
            // is written as given.
            _DBHelper.BeginTransaction();

            try
            {
                // Slice worker with the same early exits. Its catch logs the exception and clears
                // _TaskResult so the remaining slices return without work.
                Action<List<long>> updateAction = taskUuid =>
                {
                    try
                    {
                        if (!_TaskResult)
                        {
                            return;
                        }

                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        var _Wheres = new List<SqlWhere>();

                        #region SqlWhere
                        // Condition for this slice's UUIDs only, so the select returns at most 500
                        // rows.
                        var sqlWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                        _Wheres.Add(sqlWhere);

                        #endregion

                        DbCommand _comm = keywordDal.GetSelectCommand(
                            _DBHelper.Conn,
                            _Wheres,
                            null,
                            null,
                            _SelectColumns);

                        // Update statement prepared once per slice with UUID 0 and reused for each
                        // row through SetParameter.
                        var _comm1 = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        var _defTagDataComm = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });
                        // The reader is disposed on every exit, including the per-row returns on
                        // failure or cancel.
                        using (DbDataReader reader = keywordDal.ExecuteReader(_comm))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!_TaskResult)
                                    {
                                        return;
                                    }

                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }
                                    var model = new MKeyword();
                                    ReaderToModel(reader, model, _SelectColumns);
                                    #region 修改处理

                                    // Default rows become Update. The new match type is then set
                                    // on every row whatever its tag, since this method skips no
                                    // tag.
                                    if (model.Tag == ETagType.Default)
                                    {
                                        model.Tag = ETagType.Update;
                                    }
                                    model.MatchType = aData;

                                    #region 更新

                                    model.LastUpdateTime = _UpdateTime;

                                    keywordDal.SetParameter(_comm1, JW_Keyword.UUID, model.UUID);
                                    keywordDal.SetParameter(_comm1, model, _UpdateColumns);
                                    keywordDal.ExecuteNonQuery(_comm1);
                                    #endregion

                                    #region 检查推广组与推广计划
                                    // The default-tag command runs per row only while
                                    // IgnoreTagCheck is 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        keywordDal.SetParameter(_defTagDataComm, JW_Keyword.UUID, model.UUID);
                                        keywordDal.ExecuteNonQuery(_defTagDataComm);
                                    }

                                    #endregion
                                    // Records the keyword's group for the tree status; duplicates
                                    // are possible when keywords share a group.
                                    _TreeStatus.Add(EDataType.Group, model.GroupUUID);

                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    #endregion
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                };

                // Same 500-wide slicing as above. The last slice takes whatever remains, for
                // example 20 UUIDs after 500 give slices of 500 and 20.
                for (int i = 0; i < aTaskUuid.Count; i += 500)
                {
                    updateAction(aTaskUuid.GetRange(i, Math.Min(500, aTaskUuid.Count - i)));
                }

                #region 保存过滤日志

                #endregion
            }
            catch (Exception ex)
            {
                _TaskResult = false;

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Passes true only if every slice succeeded and no cancel was seen.
                CloseConnection(_DBHelper, _TreeStatus, !aComm.IsCancel && _TaskResult);
            }

            // A cancelled run still returns true here, while CloseConnection was told not to
            // commit.
            return _TaskResult;
        }
        #endregion
        #region 编辑
        /// <summary>
        /// 
        /// </summary>
        /// <param name="aTaskUuid"></param>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="resultFunc"></param>
        /// <returns></returns>
        public bool BatchEditKeywordWord(List<long> aTaskUuid, TaskCommand aComm, string aData, Func<List<int>, int> resultFunc)
        {
            #region 传递参数
            //事务状态
            bool _TaskResult = true;
            // Per-call helper on aComm.Key. Its transaction spans every slice of this word edit.
            var _DBHelper = new DBHelper(aComm.Key);
            var _TreeStatus = new TreeEditStatusFactory(aComm.Key);
            var _UpdateTime = DateTime.Now;

            var _TaskCurrentCount = 0;
            var _TaskTotalCount = aTaskUuid.Count;
            //无效状态
            var _ErrorModel = ErrorCheck(aComm.Key, JW_Keyword.Word, aData);
            var ValidColumn = JW_Keyword.Word;

            // WordLength and LocalStatus are loaded because both are recomputed or merged before
            // the write.
            var _SelectColumns = new SqlColumn[]
             {
                new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.Word, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.WordLength, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.LocalStatus, TableName = JW_Keyword.TableName },
                //
                new SqlColumn { ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName }
             };

            // Repeat is among the written columns, so the value UpdateRepeat leaves on the model
            // is stored together with the new word and length.
            var _UpdateColumns = new string[]
            {
                JW_Keyword.Word,
                JW_Keyword.WordLength,
                JW_Keyword.Repeat,
                JW_Keyword.LocalStatus,
                JW_Keyword.LastUpdateTime
            };

            //推广组需要更新时间
            var _ParentDic = new ConcurrentDictionary<long, long>();
            #endregion

            // Begun before the try, so the finally block always closes this transaction.
            _DBHelper.BeginTransaction();

            try
            {
                // Slice worker. A thrown exception inside it is logged and clears _TaskResult
                // instead of aborting the loop below directly.
                Action<List<long>> updateAction = taskUuid =>
                {
                    try
                    {
                        if (!_TaskResult)
                        {
                            return;
                        }
                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        var _Wheres = new List<SqlWhere>();

                        #region SqlWhere

                        // Select condition listing this slice's UUIDs.
                        var sqlWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                        _Wheres.Add(sqlWhere);

                        #endregion
                        DbCommand _comm = keywordDal.GetSelectCommand(
                            _DBHelper.Conn,
                            _Wheres,
                            null,
                            null,
                            _SelectColumns);
                        // One update command per slice; the placeholder UUID 0 is overwritten for
                        // each row.
                        var _comm1 = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        // Default-tag command prepared the same way, with a single 0 replaced per
                        // row.
                        var _defTagDataComm = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });

                        // Rows are read and updated on one connection while the reader is still
                        // open.
                        using (DbDataReader reader = keywordDal.ExecuteReader(_comm))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!_TaskResult)
                                    {
                                        return;
                                    }
                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }

                                    var model = new MKeyword();
                                    ReaderToModel(reader, model, _SelectColumns);
                                    #region 修改处理
                                    // Only rows still tagged Add get the new word. Every other row
                                    // counts toward progress but is left untouched, so a batch
                                    // with no Add rows finishes with no writes.
                                    if (model.Tag != ETagType.Add)
                                    {
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                        continue;
                                    }

                                    #region 检查状态
                                    // Same merge as for the URL, keyed on the Word column: remove
                                    // its old entries, then add the new error if ErrorCheck
                                    // produced one.
                                    var _oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);

                                    if (_ErrorModel != null)
                                    {
                                        if (_oldStatus == null)
                                        {
                                            _oldStatus = new List<LocalStatusModel>();
                                        }
                                        else
                                        {
                                            _oldStatus.RemoveAll(e => e.ColumnName == ValidColumn);
                                        }
                                        _oldStatus.Add(_ErrorModel);
                                    }
                                    else if (_oldStatus != null)
                                    {
                                        _oldStatus.RemoveAll(e => e.ColumnName == ValidColumn);
                                    }

                                    // An emptied list is stored as an empty string, not as
                                    // serialised JSON.
                                    if (_oldStatus == null || _oldStatus.Count == 0)
                                    {
                                        model.LocalStatus = "";
                                    }
                                    else
                                    {
                                        model.LocalStatus = JsonHelper.SerializeObject(_oldStatus);
                                    }
                                    #endregion

                                    if (model.Tag == ETagType.Default)
                                    {
                                        model.Tag = ETagType.Update;
                                    }
                                    model.Word = aData;
                                    // WordLength is a byte count in the platform default encoding,
                                    // not a character count. For a plain ASCII word such as "shoe"
                                    // it is 4, while a character that needs several bytes adds
                                    // more than one.
                                    model.WordLength = Encoding.Default.GetByteCount(aData);
                                    // Runs after Word and WordLength are set, so it works on the
                                    // new word.
                                    UpdateRepeat(model);

                                    // Key and value are both the group UUID, so a group shared by
                                    // many keywords ends up as one entry.
                                    _ParentDic[model.GroupUUID] = model.GroupUUID;

                                    #region 更新

                                    // Shared timestamp for every row this call changes.
                                    model.LastUpdateTime = _UpdateTime;

                                    keywordDal.SetParameter(_comm1, JW_Keyword.UUID, model.UUID);
                                    keywordDal.SetParameter(_comm1, model, _UpdateColumns);
                                    keywordDal.ExecuteNonQuery(_comm1);
                                    #endregion

                                    #region 检查推广组与推广计划
                                    // Per-row default-tag command, skipped entirely when
                                    // IgnoreTagCheck is not 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        keywordDal.SetParameter(_defTagDataComm, JW_Keyword.UUID, model.UUID);
                                        keywordDal.ExecuteNonQuery(_defTagDataComm);
                                    }

                                    #endregion
                                    // Records the edited keyword's group for the tree status
                                    // handed to CloseConnection.
                                    _TreeStatus.Add(EDataType.Group, model.GroupUUID);

                                    // Counted after the write, so a row that fails mid-update is
                                    // not counted.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    #endregion
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                };

                // Slices of at most 500 UUIDs, handled in order. A failure in one slice makes
                // every later slice return at once.
                for (int i = 0; i < aTaskUuid.Count; i += 500)
                {
                    updateAction(aTaskUuid.GetRange(i, Math.Min(500, aTaskUuid.Count - i)));
                }
            }
            catch (Exception ex)
            {
                // Only for exceptions outside the worker, such as one raised while slicing the
                // list.
                _TaskResult = false;

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Commit flag true only when no slice failed and no cancel was seen.
                CloseConnection(_DBHelper, _TreeStatus, !aComm.IsCancel && _TaskResult);
            }

            // True after a cancel as well, because cancelling never clears the flag.
            return _TaskResult;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="aTaskUuid"></param>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="aKey"></param>
        /// <param name="resultFunc"></param>
        /// <returns></returns>
        public bool BatchEditTable(List<long> aTaskUuid, TaskCommand aComm, long aData, DBKey aKey, Func<List<int>, int> resultFunc)
        {
            #region 传递参数
            //事务状态
            bool _TaskResult = true;
            // The helper and tree status use aComm.Key, while the Tab list calls below use the
            // separate aKey argument.
            var _DBHelper = new DBHelper(aComm.Key);
            var _TreeStatus = new TreeEditStatusFactory(aComm.Key);
            var _UpdateTime = DateTime.Now;

            var _TaskCurrentCount = 0;
            var _TaskTotalCount = aTaskUuid.Count;

            // Tab is loaded so its old value can be compared with the new one after the update.
            var _SelectColumns = new SqlColumn[]
             {
                new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.Tab, TableName = JW_Keyword.TableName },
                //
                new SqlColumn { ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName }
             };

            // Only Tab and LastUpdateTime are written; Tag is neither read for change nor
            // rewritten here.
            var _UpdateColumns = new string[]
            {
                JW_Keyword.Tab,
                JW_Keyword.LastUpdateTime
            };
            #endregion

            // One transaction covers the row updates and the Tab list changes, which use the same
            // connection.
            _DBHelper.BeginTransaction();

            try
            {
                // Slice worker. It logs its own exceptions and clears _TaskResult so that later
                // slices do nothing.
                Action<List<long>> updateAction = taskUuid =>
                {
                    try
                    {
                        if (!_TaskResult)
                        {
                            return;
                        }

                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        var _Wheres = new List<SqlWhere>();

                        #region SqlWhere
                        // Condition holding this slice's UUIDs.
                        var sqlWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                        _Wheres.Add(sqlWhere);

                        #endregion
                        DbCommand _comm = keywordDal.GetSelectCommand(
                            _DBHelper.Conn,
                            _Wheres,
                            null,
                            null,
                            _SelectColumns);
                        // Update command reused for each row, with the UUID placeholder reset per
                        // row.
                        var _comm1 = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });

                        // The reader stays open while updates and Tab calls run on _DBHelper.Conn.
                        using (DbDataReader reader = keywordDal.ExecuteReader(_comm))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!_TaskResult)
                                    {
                                        return;
                                    }

                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }

                                    var model = new MKeyword();
                                    ReaderToModel(reader, model, _SelectColumns);

                                    // Rows tagged Add are skipped without advancing the progress
                                    // counter, so the reported count can end below the total.
                                    if (model.Tag == ETagType.Add)
                                    {
                                        continue;
                                    }

                                    // Old value kept as a string so it can be compared with the
                                    // new one and then removed from its Tab list.
                                    var beforeTab = model.Tab;
                                    // The long is stored in string form; 5 becomes "5".
                                    model.Tab = aData.ToString();

                                    #region 更新

                                    // Every non-Add row is rewritten with the new time, even when
                                    // its Tab already equals the new value.
                                    model.LastUpdateTime = _UpdateTime;

                                    keywordDal.SetParameter(_comm1, JW_Keyword.UUID, model.UUID);
                                    keywordDal.SetParameter(_comm1, model, _UpdateColumns);
                                    keywordDal.ExecuteNonQuery(_comm1);
                                    #endregion

                                    // Tab lists change only when the value really differs.
                                    // Example: old "3" and new 5 add the keyword to Tab 5 and
                                    // remove it from Tab 3; old "0" and new 5 only add; new 0 and
                                    // old "3" only remove, because 0 is treated as no Tab.
                                    if (beforeTab != model.Tab)
                                    {
                                        if (MyConvert.ToLong(model.Tab) != 0)
                                        {
                                            // Both Tab calls receive _DBHelper.Conn, so they run
                                            // on the connection that holds the open transaction.
                                            TabsFactory.SaveNewKeywordID(aKey, MyConvert.ToLong(model.Tab), model.ID, _DBHelper.Conn);
                                        }
                                        if (MyConvert.ToLong(beforeTab) != 0)
                                        {
                                            TabsFactory.RemoveKeywordID(aKey, MyConvert.ToLong(beforeTab), model.ID, _DBHelper.Conn);
                                        }
                                    }

                                    // The group is recorded for every row that reached the write,
                                    // whether or not its Tab changed.
                                    _TreeStatus.Add(EDataType.Group, model.GroupUUID);

                                    // Progress advances only for rows that were not skipped as
                                    // Add.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                };

                // Same slicing: at most 500 UUIDs per select.
                for (int i = 0; i < aTaskUuid.Count; i += 500)
                {
                    updateAction(aTaskUuid.GetRange(i, Math.Min(500, aTaskUuid.Count - i)));
                }
            }
            catch (Exception ex)
            {
                // Logs and fails the call for exceptions the worker did not catch.
                _TaskResult = false;

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // False commit flag after any failure or cancel, so the Tab list changes share the
                // outcome of the row updates.
                CloseConnection(_DBHelper, _TreeStatus, !aComm.IsCancel && _TaskResult);
            }

            // Reflects failures only; a cancel alone leaves it true.
            return _TaskResult;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="aTaskUuid"></param>
        /// <param name="aComm"></param>
        /// <param name="aData"></param>
        /// <param name="resultFunc"></param>
        /// <returns></returns>
        public bool BatchEditPause(List<long> aTaskUuid, TaskCommand aComm, EPause aData, Func<List<int>, int> resultFunc)
        {
            #region 传递参数
            //事务状态
            bool _TaskResult = true;
            // Per-call helper and tree status on aComm.Key for this pause edit.
            var _DBHelper = new DBHelper(aComm.Key);
            var _TreeStatus = new TreeEditStatusFactory(aComm.Key);
            var _UpdateTime = DateTime.Now;

            var _TaskCurrentCount = 0;
            var _TaskTotalCount = aTaskUuid.Count;

            // Tag is loaded so that rows marked for deletion can be told apart before the write.
            var _SelectColumns = new SqlColumn[]
            {
                new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.Tag, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName },
                new SqlColumn { ColumnName = JW_Keyword.Pause, TableName = JW_Keyword.TableName },
                //
                new SqlColumn { ColumnName = JW_Keyword.LastUpdateTime, TableName = JW_Keyword.TableName }
            };

            // Only Pause and LastUpdateTime are bound to the update statement.
            var _UpdateColumns = new string[]
            {
                JW_Keyword.Pause,
                JW_Keyword.LastUpdateTime
            };
            #endregion

            // Transaction opened before the try; finally always closes it.
            _DBHelper.BeginTransaction();

            try
            {
                // Slice worker with the usual exits on failure or cancel, and its own catch that
                // clears _TaskResult.
                Action<List<long>> updateAction = taskUuid =>
                {
                    try
                    {
                        if (!_TaskResult)
                        {
                            return;
                        }

                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        var _Wheres = new List<SqlWhere>();

                        #region SqlWhere
                        // Limits the select to the current slice of UUIDs.
                        var sqlWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, taskUuid);
                        _Wheres.Add(sqlWhere);

                        #endregion
                        DbCommand _comm = keywordDal.GetSelectCommand(
                            _DBHelper.Conn,
                            _Wheres,
                            null,
                            null,
                            _SelectColumns);
                        // Prepared once per slice; each row only resets the UUID and the update
                        // column values.
                        var _comm1 = keywordDal.GetUpdateCommand(_DBHelper.Conn, 0L, _UpdateColumns);
                        // Default-tag command with a single placeholder UUID replaced per row.
                        var _defTagDataComm = keywordDal.GetDefaultTagCommand(_DBHelper.Conn, new List<long> { 0L });

                        // Disposed on every exit from the worker, including mid-loop returns.
                        using (DbDataReader reader = keywordDal.ExecuteReader(_comm))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (!_TaskResult)
                                    {
                                        return;
                                    }
                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }

                                    var model = new MKeyword();
                                    ReaderToModel(reader, model, _SelectColumns);
                                    // Rows tagged Delete keep their pause state but still count
                                    // toward progress, so the counter can reach the total without
                                    // every row changing.
                                    if (model.Tag == ETagType.Delete)
                                    {
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                        continue;
                                    }
                                    #region 修改处理

                                    // Untouched Default rows are marked as Update; Add and Update
                                    // rows keep their tag.
                                    if (model.Tag == ETagType.Default)
                                    {
                                        model.Tag = ETagType.Update;
                                    }
                                    // Every remaining row gets the requested EPause value whatever
                                    // it held before; the old value is not compared.
                                    model.Pause = aData;
                                    #region 更新

                                    // Same timestamp for all rows written by this call.
                                    model.LastUpdateTime = _UpdateTime;

                                    keywordDal.SetParameter(_comm1, JW_Keyword.UUID, model.UUID);
                                    keywordDal.SetParameter(_comm1, model, _UpdateColumns);
                                    keywordDal.ExecuteNonQuery(_comm1);

                                    #region 检查推广组与推广计划
                                    // Per-row default-tag command, run only while IgnoreTagCheck
                                    // is 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        keywordDal.SetParameter(_defTagDataComm, JW_Keyword.UUID, model.UUID);
                                        keywordDal.ExecuteNonQuery(_defTagDataComm);
                                    }

                                    #endregion
                                    #endregion
                                    // The group of each paused or resumed keyword is recorded for
                                    // CloseConnection.
                                    _TreeStatus.Add(EDataType.Group, model.GroupUUID);

                                    // Counted after the write and the optional tag command have
                                    // both run.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                                    #endregion
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        _TaskResult = false;
                    }
                };

                // Handles the UUIDs in order, in slices of at most 500.
                for (int i = 0; i < aTaskUuid.Count; i += 500)
                {
                    updateAction(aTaskUuid.GetRange(i, Math.Min(500, aTaskUuid.Count - i)));
                }
            }
            catch (Exception ex)
            {
                // Catches only failures outside the slice worker.
                _TaskResult = false;

                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Passes true only when every slice succeeded and the task was not cancelled.
                CloseConnection(_DBHelper, _TreeStatus, !aComm.IsCancel && _TaskResult);
            }

            // True on success and on cancel, false after any logged exception.
            return _TaskResult;
        }
        #endregion
        #endregion
    }
}
