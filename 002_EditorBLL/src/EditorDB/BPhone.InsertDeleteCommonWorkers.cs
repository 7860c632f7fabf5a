/*
 * Applies three kinds of batch phone edits to the rows whose key is in a given UUID list: word
 * insert, number-column clear and common word edit. Each processor selects its batch and prepares
 * its write commands once. It then streams the rows through a reader: map each row to an MPhone,
 * apply the edit, stamp backup or update data, revalidate the edited columns, merge the results
 * into the row's LocalStatus JSON, and write the row. In WordDeleteRun and WordCommonRun the run
 * state (result flag, counters, parent-group dictionary) is kept in public fields, and the
 * connection, task command, edit model and trackers are kept in a separate context object.
 * Cancellation or an exception stops the batch; an exception also clears the result flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections.Concurrent;


using Pro.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;

using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;
using Bootstrap2;

namespace Editor.BLL.EditorDB
{
    public partial class BPhone
    {
        private sealed partial class WordInsertWorker
        {
            /// <summary>
            /// Processes one batch of phone rows whose key is in taskUuid, applying the word-insert
            /// edit through ApplyWordInsert. It returns at once if _TaskResult is already false or
            /// the task is cancelled, and it checks both again before each row, so a long batch can
            /// stop partway; rows already written stay written. Any exception is logged and clears
            /// _TaskResult instead of propagating, so callers learn of a failure only through that
            /// flag.
            /// </summary>
            internal void ProcessFirstPhoneRows(List<long> taskUuid)
            {
                try
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel == true)
                    {
                        return;
                    }

                    List<SqlWhere> xList = new List<SqlWhere>();
                    // Select only the rows whose column named by string table entry 12488 is one
                    // of taskUuid; the same column is bound as the row key for the update and
                    // default-tag commands below.
                    SqlWhere xWhere = BPhone.phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    xList.Add(xWhere);
                    DbCommand tSelect = BPhone.phoneDal.GetSelectCommand(Context._DBHelper.Conn, xList, null, null);

                    DbCommand tUpdate;
                    // Commands are built once per batch and re-bound for each row. With NeedBackup
                    // each edited row is written through the insert command; otherwise the
                    // existing row is updated in place, touching only _UpdateColumns.
                    if (Context.aData.NeedBackup)
                    {
                        tUpdate = BPhone.phoneDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        //更新
                        tUpdate = BPhone.phoneDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }

                    // Prepared for every batch, but executed only in update mode and only when
                    // EditorConfig.IgnoreTagCheck is 0.
                    DbCommand tDefaultTag = BPhone.phoneDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    //处理一条数据
                    using (DbDataReader xReader = BPhone.phoneDal.ExecuteReader(tSelect))
                    {
                        // A null reader is treated as an empty result: no row is processed and no
                        // error is raised.
                        if (xReader != null)
                        {
                            while (xReader.Read())
                            {
                                // Rechecked for each row so a cleared flag or a cancel stops the
                                // loop before the next write; returning here still disposes the
                                // reader through the using block.
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel == true)
                                {
                                    return;
                                }

                                MPhone xModel = new MPhone();
                                ReaderToModel(xReader, xModel);

                                // A false result means the edit left the row unchanged, so the row
                                // is neither revalidated nor written; it still advances progress
                                // but not SuccessCount.
                                if (ApplyWordInsert(xModel, Context.aData) == false)
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }

                                // Backup mode stamps the row through SetAddDefault and UpdateBak
                                // before it is inserted; update mode only sets LastUpdateTime to
                                // the shared _UpdateTime, so all rows in the batch get the same
                                // timestamp. UpdateRepeat runs in either mode when _NeedRepeat is
                                // set.
                                if (Context.aData.NeedBackup)
                                {
                                    //备份
                                    SetAddDefault(Context.aKey, xModel);
                                    //备份的更新
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(xModel);
                                    }
                                    UpdateBak(xModel);
                                }
                                else
                                {
                                    xModel.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(xModel);
                                    }
                                }

                                // Revalidate only the columns this edit touched (aData.Coloums),
                                // and turn each failure into a LocalStatusModel holding the column
                                // name and error code.
                                List<ValidResult> xRetValid = ToValid(Context.aKey, xModel, Context.aData.Coloums, true);
                                List<LocalStatusModel> tResultColumn = null;
                                if (xRetValid != null && xRetValid.Count > 0)
                                {
                                    tResultColumn = new List<LocalStatusModel>();
                                    foreach (ValidResult xValue in xRetValid)
                                    {
                                        LocalStatusModel xModel2 = new LocalStatusModel();
                                        xModel2.ColumnName = xValue.ColumnName;
                                        xModel2.ErrorCode = xValue.ErrorCode;
                                        tResultColumn.Add(xModel2);
                                    }
                                }

                                // LocalStatus holds the row's stored column errors as JSON; a null
                                // result is handled below as no prior entries.
                                List<LocalStatusModel> xOldColumn = JsonHelper.Deserialize<List<LocalStatusModel>>(xModel.LocalStatus);

                                // Merge rule: old entries for the edited columns are dropped and
                                // replaced by the fresh results, while entries for other columns
                                // are kept. Example: stored entries for A and B, Coloums [B, C]
                                // and a new error on C give [A, C]; with no new errors the same
                                // row would end with [A].
                                if (tResultColumn != null && tResultColumn.Count > 0)
                                {
                                    if (xOldColumn == null)
                                    {
                                        xOldColumn = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // The predicate is created on first use and cached on the
                                        // shared context, so later rows and batches that use this
                                        // context reuse the same delegate.
                                        if (Context.RemoveFilter == null)
                                        {
                                            Context.RemoveFilter = Context.IsInsertColumn;
                                        }
                                        xOldColumn.RemoveAll(Context.RemoveFilter);
                                    }
                                    xOldColumn.AddRange(tResultColumn);
                                }
                                else
                                {
                                    // No new errors: stale entries for the edited columns are
                                    // removed, because those values were just rewritten and passed
                                    // validation.
                                    if (xOldColumn != null)
                                    {
                                        //删除
                                        if (Context.AddFilter == null)
                                        {
                                            Context.AddFilter = Context.IsInsertColumnForClear;
                                        }
                                        xOldColumn.RemoveAll(Context.AddFilter);
                                    }
                                }

                                // An empty or absent list is stored as an empty string instead of
                                // being serialized. Example: stored entries only for B, Coloums
                                // [B] and no new errors end as "".
                                if (xOldColumn == null || xOldColumn.Count == 0)
                                {
                                    xModel.LocalStatus = "";
                                }
                                else
                                {
                                    xModel.LocalStatus = JsonHelper.SerializeObject(xOldColumn);
                                }

                                // Only a Default tag is promoted to Update; any other tag is left
                                // unchanged.
                                if (xModel.Tag == ETagType.Default)
                                {
                                    xModel.Tag = ETagType.Update;
                                }

                                // Records the row's group; the dictionary indexer overwrites, so
                                // many rows of one group leave a single entry.
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[xModel.GroupUUID] = xModel.GroupUUID;
                                }

                                // Insert binds the whole model; update binds the key column first
                                // and then only _UpdateColumns, matching the column list the
                                // command was built with.
                                if (Context.aData.NeedBackup)
                                {
                                    BPhone.phoneDal.SetParameter(tUpdate, xModel);
                                    BPhone.phoneDal.ExecuteNonQuery(tUpdate);
                                }
                                else
                                {
                                    BPhone.phoneDal.SetParameter(tUpdate, StringTable.StringTable.GetString(12488), xModel.UUID);
                                    BPhone.phoneDal.SetParameter(tUpdate, xModel, _UpdateColumns.ToArray());
                                    BPhone.phoneDal.ExecuteNonQuery(tUpdate);

                                    // With IgnoreTagCheck equal to 0, the default-tag command runs
                                    // for the same key right after the update, so it sees the row
                                    // as just written.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        BPhone.phoneDal.SetParameter(tDefaultTag, StringTable.StringTable.GetString(12488), xModel.UUID);
                                        BPhone.phoneDal.ExecuteNonQuery(tDefaultTag);
                                    }
                                }

                                // Only backup mode registers the new row with the grid tracker;
                                // every written row marks its group in the tree status tracker.
                                if (Context.aData.NeedBackup)
                                {
                                    //GridIndexFactory
                                    Context._GridAgent.Add(EDataType.Phone, xModel.GroupUUID, xModel.UUID);
                                }
                                Context._TreeStatus.Add(EDataType.Phone, xModel.GroupUUID);

                                // The counters are passed by reference to MyTools.CountIncrement,
                                // so the shared fields change in place rather than a local copy.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The exception ends this batch; rows written before it stay written, and the
                    // cleared flag makes later calls on the same object return at once.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Shared handles for batches that clear number columns, together with the two removal
        /// predicates that ProcessSecondPhoneRows fills in on first use.
        /// </summary>
        private sealed class WordDeleteContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordDeleteEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            /// <summary>
            /// Set from IsWordColumnEdited the first time a row has new errors, then reused by
            /// every later row that shares this context.
            /// </summary>
            public Predicate<LocalStatusModel> UpdateMatchPredicate;
            /// <summary>
            /// Set from IsWordColumnEditedForRemoval the first time a row has no new errors but has
            /// stored entries.
            /// </summary>
            public Predicate<LocalStatusModel> EmptyMatchPredicate;

            /// <summary>
            /// True when the status entry's column is one of the edited columns; used to drop old
            /// entries before the new validation results are appended.
            /// </summary>
            internal bool IsWordColumnEdited(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// Applies the same column test as IsWordColumnEdited, used when validation found
            /// nothing, so the stored entries for the edited columns are simply removed.
            /// </summary>
            internal bool IsWordColumnEditedForRemoval(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// Run state for one number-column clear job. The processor reads and updates these public
        /// fields, so the caller must fill them and Context before calling ProcessSecondPhoneRows.
        /// </summary>
        private sealed class WordDeleteRun
        {
            /// <summary>
            /// Must start true; once false, ProcessSecondPhoneRows returns before doing any work.
            /// </summary>
            public bool _TaskResult;
            /// <summary>
            /// Columns the update command sets and binds in update mode; the insert command used in
            /// backup mode writes the whole row instead.
            /// </summary>
            public List<string> _UpdateColumns;
            /// <summary>
            /// Advanced once for each row read, whether written or skipped, and reported against
            /// _TaskTotalCount.
            /// </summary>
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            /// <summary>
            /// Both key and value are the GroupUUID of each written row; filled only when
            /// _NeedRepeat or backup is on.
            /// </summary>
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordDeleteContext Context;

            /// <summary>
            /// Follows the same per-row flow as ProcessFirstPhoneRows, but the edit is
            /// ClearNumberColumn and the cached predicates are the ones on WordDeleteContext;
            /// cancellation, skip counting and failure handling are the same.
            /// </summary>
            internal void ProcessSecondPhoneRows(List<long> taskUuid)
            {
                try
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel == true)
                    {
                        return;
                    }

                    List<SqlWhere> xList = new List<SqlWhere>();
                    // Same key-column filter as the other processors; the column name from entry
                    // 12488 also keys the update below.
                    SqlWhere xWhere = BPhone.phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    xList.Add(xWhere);
                    DbCommand tSelect = BPhone.phoneDal.GetSelectCommand(Context._DBHelper.Conn, xList, null, null);

                    DbCommand tUpdate;
                    // Backup mode inserts the edited row; otherwise only _UpdateColumns of the
                    // existing row are updated.
                    if (Context.aData.NeedBackup)
                    {
                        tUpdate = BPhone.phoneDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        //更新
                        tUpdate = BPhone.phoneDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }

                    DbCommand tDefaultTag = BPhone.phoneDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    //处理一条数据
                    using (DbDataReader xReader = BPhone.phoneDal.ExecuteReader(tSelect))
                    {
                        if (xReader != null)
                        {
                            while (xReader.Read())
                            {
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel == true)
                                {
                                    return;
                                }

                                MPhone xModel = new MPhone();
                                ReaderToModel(xReader, xModel);

                                // False means nothing was cleared for this row, so it only counts
                                // as progress.
                                if (ClearNumberColumn(xModel, Context.aData) == false)
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    //备份
                                    SetAddDefault(Context.aKey, xModel);
                                    //备份的更新
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(xModel);
                                    }
                                    UpdateBak(xModel);
                                }
                                else
                                {
                                    xModel.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(xModel);
                                    }
                                }

                                // Validation covers just the cleared columns in aData.Coloums.
                                List<ValidResult> xRetValid = ToValid(Context.aKey, xModel, Context.aData.Coloums, true);
                                List<LocalStatusModel> tResultColumn = null;
                                if (xRetValid != null && xRetValid.Count > 0)
                                {
                                    tResultColumn = new List<LocalStatusModel>();
                                    foreach (ValidResult xValue in xRetValid)
                                    {
                                        LocalStatusModel xModel2 = new LocalStatusModel();
                                        xModel2.ColumnName = xValue.ColumnName;
                                        xModel2.ErrorCode = xValue.ErrorCode;
                                        tResultColumn.Add(xModel2);
                                    }
                                }

                                List<LocalStatusModel> xOldColumn = JsonHelper.Deserialize<List<LocalStatusModel>>(xModel.LocalStatus);

                                if (tResultColumn != null && tResultColumn.Count > 0)
                                {
                                    if (xOldColumn == null)
                                    {
                                        xOldColumn = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // The first row with new errors installs the predicate on
                                        // the context; later rows reuse it.
                                        if (Context.UpdateMatchPredicate == null)
                                        {
                                            Context.UpdateMatchPredicate = Context.IsWordColumnEdited;
                                        }
                                        xOldColumn.RemoveAll(Context.UpdateMatchPredicate);
                                    }
                                    xOldColumn.AddRange(tResultColumn);
                                }
                                else
                                {
                                    // No new errors: old entries for the cleared columns are
                                    // removed, and entries for other columns stay.
                                    if (xOldColumn != null)
                                    {
                                        //删除
                                        if (Context.EmptyMatchPredicate == null)
                                        {
                                            Context.EmptyMatchPredicate = Context.IsWordColumnEditedForRemoval;
                                        }
                                        xOldColumn.RemoveAll(Context.EmptyMatchPredicate);
                                    }
                                }

                                // An empty list clears LocalStatus to an empty string.
                                if (xOldColumn == null || xOldColumn.Count == 0)
                                {
                                    xModel.LocalStatus = "";
                                }
                                else
                                {
                                    xModel.LocalStatus = JsonHelper.SerializeObject(xOldColumn);
                                }

                                if (xModel.Tag == ETagType.Default)
                                {
                                    xModel.Tag = ETagType.Update;
                                }

                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[xModel.GroupUUID] = xModel.GroupUUID;
                                }

                                // Insert binds the whole model; update binds the key and then the
                                // _UpdateColumns values.
                                if (Context.aData.NeedBackup)
                                {
                                    BPhone.phoneDal.SetParameter(tUpdate, xModel);
                                    BPhone.phoneDal.ExecuteNonQuery(tUpdate);
                                }
                                else
                                {
                                    BPhone.phoneDal.SetParameter(tUpdate, StringTable.StringTable.GetString(12488), xModel.UUID);
                                    BPhone.phoneDal.SetParameter(tUpdate, xModel, _UpdateColumns.ToArray());
                                    BPhone.phoneDal.ExecuteNonQuery(tUpdate);

                                    // The default-tag step is skipped whenever IgnoreTagCheck is
                                    // not 0.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        BPhone.phoneDal.SetParameter(tDefaultTag, StringTable.StringTable.GetString(12488), xModel.UUID);
                                        BPhone.phoneDal.ExecuteNonQuery(tDefaultTag);
                                    }
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    //GridIndexFactory
                                    Context._GridAgent.Add(EDataType.Phone, xModel.GroupUUID, xModel.UUID);
                                }
                                // Every written row marks its group in the tree tracker, while
                                // only backup mode adds the row to the grid tracker.
                                Context._TreeStatus.Add(EDataType.Phone, xModel.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                // SuccessCount lives on the shared AdvEditResult, so it totals
                                // written rows across all batches that use this context.
                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the error and clears _TaskResult, so later calls on this WordDeleteRun
                    // return before selecting anything.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Shared handles for common word-edit batches, with the two removal predicates that
        /// ProcessThirdPhoneRows fills in on first use.
        /// </summary>
        private sealed class WordCommonContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordCommonEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
            public Predicate<LocalStatusModel> UpdateMatchPredicate;
            public Predicate<LocalStatusModel> EmptyMatchPredicate;

            /// <summary>
            /// True when the status entry's column is one of the edited columns; drops old entries
            /// before fresh validation results are appended.
            /// </summary>
            internal bool IsCommonColumnEdited(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }

            /// <summary>
            /// Applies the same column test, used when validation found no errors, so the stored
            /// entries for the edited columns are simply removed.
            /// </summary>
            internal bool IsCommonColumnEditedForRemoval(LocalStatusModel e)
            {
                return aData.Coloums.Contains(e.ColumnName);
            }
        }

        /// <summary>
        /// Run state for one common word-edit job; like WordDeleteRun, the caller fills the fields
        /// and Context before calling ProcessThirdPhoneRows.
        /// </summary>
        private sealed class WordCommonRun
        {
            /// <summary>
            /// Must start true; an exception in ProcessThirdPhoneRows sets it to false, after which
            /// later calls return at once.
            /// </summary>
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public WordCommonContext Context;

            /// <summary>
            /// Follows the same per-row flow as ProcessFirstPhoneRows, but the edit is
            /// ApplyWordCommonToNumber and the cached predicates are the ones on WordCommonContext.
            /// </summary>
            internal void ProcessThirdPhoneRows(List<long> taskUuid)
            {
                try
                {
                    if (_TaskResult == false)
                    {
                        return;
                    }
                    if (Context.aComm.IsCancel == true)
                    {
                        return;
                    }

                    List<SqlWhere> xList = new List<SqlWhere>();
                    SqlWhere xWhere = BPhone.phoneDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), taskUuid);
                    xList.Add(xWhere);
                    DbCommand tSelect = BPhone.phoneDal.GetSelectCommand(Context._DBHelper.Conn, xList, null, null);

                    DbCommand tUpdate;
                    // Backup mode writes each edited row through the insert command; update mode
                    // touches only _UpdateColumns.
                    if (Context.aData.NeedBackup)
                    {
                        tUpdate = BPhone.phoneDal.GetInsertCommand(Context._DBHelper.Conn);
                    }
                    else
                    {
                        //更新
                        tUpdate = BPhone.phoneDal.GetUpdateCommand(Context._DBHelper.Conn, 0, _UpdateColumns.ToArray());
                    }

                    DbCommand tDefaultTag = BPhone.phoneDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0);

                    //处理一条数据
                    using (DbDataReader xReader = BPhone.phoneDal.ExecuteReader(tSelect))
                    {
                        if (xReader != null)
                        {
                            while (xReader.Read())
                            {
                                if (_TaskResult == false)
                                {
                                    return;
                                }
                                if (Context.aComm.IsCancel == true)
                                {
                                    return;
                                }

                                MPhone xModel = new MPhone();
                                ReaderToModel(xReader, xModel);

                                // A false result means the row was not modified, so it is skipped
                                // after advancing progress.
                                if (ApplyWordCommonToNumber(xModel, Context.aData) == false)  //没有修改
                                {
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                    continue;
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    //备份
                                    SetAddDefault(Context.aKey, xModel);
                                    //备份的更新
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(xModel);
                                    }
                                    UpdateBak(xModel);
                                }
                                else
                                {
                                    xModel.LastUpdateTime = _UpdateTime;
                                    if (_NeedRepeat)
                                    {
                                        UpdateRepeat(xModel);
                                    }
                                }

                                // Only the columns named in aData.Coloums are revalidated, and
                                // only their stored entries are replaced.
                                List<ValidResult> xRetValid = ToValid(Context.aKey, xModel, Context.aData.Coloums, true);
                                List<LocalStatusModel> tResultColumn = null;
                                if (xRetValid != null && xRetValid.Count > 0)
                                {
                                    tResultColumn = new List<LocalStatusModel>();
                                    foreach (ValidResult xValue in xRetValid)
                                    {
                                        LocalStatusModel xModel2 = new LocalStatusModel();
                                        xModel2.ColumnName = xValue.ColumnName;
                                        xModel2.ErrorCode = xValue.ErrorCode;
                                        tResultColumn.Add(xModel2);
                                    }
                                }

                                List<LocalStatusModel> xOldColumn = JsonHelper.Deserialize<List<LocalStatusModel>>(xModel.LocalStatus);

                                if (tResultColumn != null && tResultColumn.Count > 0)
                                {
                                    if (xOldColumn == null)
                                    {
                                        xOldColumn = new List<LocalStatusModel>();
                                    }
                                    else
                                    {
                                        // The first row with new errors caches this predicate on
                                        // the context for later rows.
                                        if (Context.UpdateMatchPredicate == null)
                                        {
                                            Context.UpdateMatchPredicate = Context.IsCommonColumnEdited;
                                        }
                                        xOldColumn.RemoveAll(Context.UpdateMatchPredicate);
                                    }
                                    xOldColumn.AddRange(tResultColumn);
                                }
                                else
                                {
                                    if (xOldColumn != null)
                                    {
                                        //删除
                                        if (Context.EmptyMatchPredicate == null)
                                        {
                                            Context.EmptyMatchPredicate = Context.IsCommonColumnEditedForRemoval;
                                        }
                                        xOldColumn.RemoveAll(Context.EmptyMatchPredicate);
                                    }
                                }

                                // LocalStatus becomes an empty string when no entries remain;
                                // otherwise the merged list is serialized back.
                                if (xOldColumn == null || xOldColumn.Count == 0)
                                {
                                    xModel.LocalStatus = "";
                                }
                                else
                                {
                                    xModel.LocalStatus = JsonHelper.SerializeObject(xOldColumn);
                                }

                                if (xModel.Tag == ETagType.Default)
                                {
                                    xModel.Tag = ETagType.Update;
                                }

                                // Records the group once per written row when repeat handling or
                                // backup is on.
                                if (_NeedRepeat || Context.aData.NeedBackup)
                                {
                                    _ParentDic[xModel.GroupUUID] = xModel.GroupUUID;
                                }

                                // Insert binds the whole model; update binds the key and then the
                                // _UpdateColumns values before executing.
                                if (Context.aData.NeedBackup)
                                {
                                    BPhone.phoneDal.SetParameter(tUpdate, xModel);
                                    BPhone.phoneDal.ExecuteNonQuery(tUpdate);
                                }
                                else
                                {
                                    BPhone.phoneDal.SetParameter(tUpdate, StringTable.StringTable.GetString(12488), xModel.UUID);
                                    BPhone.phoneDal.SetParameter(tUpdate, xModel, _UpdateColumns.ToArray());
                                    BPhone.phoneDal.ExecuteNonQuery(tUpdate);

                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        BPhone.phoneDal.SetParameter(tDefaultTag, StringTable.StringTable.GetString(12488), xModel.UUID);
                                        BPhone.phoneDal.ExecuteNonQuery(tDefaultTag);
                                    }
                                }

                                if (Context.aData.NeedBackup)
                                {
                                    //GridIndexFactory
                                    Context._GridAgent.Add(EDataType.Phone, xModel.GroupUUID, xModel.UUID);
                                }
                                // The tree tracker receives the group of every written row; the
                                // grid tracker receives the row only in backup mode.
                                Context._TreeStatus.Add(EDataType.Phone, xModel.GroupUUID);

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Logs the exception and clears _TaskResult; rows written earlier in the batch
                    // stay written.
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    _TaskResult = false;
                }
            }
        }

        /// <summary>
        /// Holds the task command, connection, key and the grid and tree trackers, without an edit
        /// model, predicates or result counter.
        /// </summary>
        private sealed class PhoneTaskContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }
    }
}
