/*
 * Runs batch operations over short sublink rows: moving or copying links into a target group,
 * editing URLs, and replacing or inserting words in chosen columns. Each method splits the
 * incoming ids with SplitCollectionsByPer and EditorConfig.TaskCount, then handles the chunks in
 * parallel with Parallel.ForEach. Each chunk builds its own commands and, except in CopyAdv, reads
 * its rows with one select. Within a call, all chunks share a failure flag, a progress counter
 * reported through aComm, and tree-status and grid-index factories that gather the touched groups
 * and ids. The factories are committed once after the loop ends, whether it finished, failed or
 * was cancelled. The edit methods follow one pattern: change the model, run ToValid again, merge
 * the result into the LocalStatus JSON, turn a Default tag into Update, and write the row back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Pro.Common;

using Editor.Domain.Config;
using Editor.Domain.SQL.Model;

using DomainDB = Editor.Domain.EditorDB;
using DomainCommon = Editor.Domain.Common;
using DomainError = Editor.Domain.Error;
using DomainEnum = Editor.Domain.CommEnum;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 短尾链接
    /// </summary>
    public partial class BPCShortSublinks
    {
        #region 移动复制
        /// <summary>
        /// Moves links into _ParentGroup by writing a copy of each under a new id and then retiring
        /// the source row. Returns false if any chunk threw. It returns true otherwise, including
        /// after a cancel, because a cancel only stops the loops and never clears the flag.
        /// </summary>
        public bool MoveAdv(
            DomainCommon.TaskCommand aComm,
            DomainCommon.DBKey aKey,
            DomainDB.MGroup _ParentGroup,
            List<long> _ListUUID)
        {
            // Shared by all chunks. A chunk that throws sets it to false, and the other chunks
            // check it before their select and before each row. One failure therefore stops the
            // others at their next check, not at once.
            bool _TaskResult = true;
            // Keys and values are both group ids, so this works as a set of the groups the move
            // touched, old and new. It is concurrent because parallel chunks write to it.
            System.Collections.Concurrent.ConcurrentDictionary<long, long> _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();
            // The helper and both factories are created once per call and shared by all chunks.
            // The factories collect entries until Commit at the end of the method.
            Factory.DBHelper _DBHelper = new Factory.DBHelper(aKey);
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // The total counts the ids passed in, but the current count grows per row read. An
                // id with no row therefore leaves the reported progress short of the total.
                Int32 _TaskTotalCount = _ListUUID.Count;
                Int32 _TaskCurrentCount = 0;
                // Read once and reused by the update command of every chunk.
                String[] _UpdateColumns = dal.GetUpdateColumn();
                // Each parallel iteration receives one chunk of ids. The default ParallelOptions
                // leave the degree of parallelism to the scheduler.
                Parallel.ForEach<List<long>>(DomainCommon.TaskSplitHelper<long>.SplitCollectionsByPer(_ListUUID, EditorConfig.TaskCount), new ParallelOptions(), _MoveUUID =>
                {
                    try
                    {
                        // This check runs before any query, so a chunk that starts after a failure
                        // does no database work.
                        if (_TaskResult == false)
                        {
                            return;
                        }
                        if (aComm.IsCancel)
                        {
                            return;
                        }
                        // The contain clause selects every row whose id is in this chunk, so a
                        // chunk costs one select instead of one per id.
                        List<SqlWhere> sqlWhere = new List<SqlWhere>();
                        SqlWhere swContainTaskUUID = dal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), _MoveUUID);
                        sqlWhere.Add(swContainTaskUUID);

                        // The commands are built per chunk, so parameter values bound on
                        // copyCommand and deleteCommand in one thread are never overwritten by
                        // another chunk.
                        DbCommand dbSelect = dal.GetSelectCommand(_DBHelper.Conn, sqlWhere, null, null);
                        DbCommand copyCommand = dal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                        DbCommand deleteCommand = dal.GetDeleteCommand(_DBHelper.Conn, 0);
                        // The using block disposes the reader even when a check below returns
                        // early.
                        using (DbDataReader dataReader = dal.ExecuteReader(dbSelect))
                        {
                            // A null reader is treated as no rows, so the chunk ends without
                            // counting any progress.
                            if (dataReader != null)
                            {
                                while (dataReader.Read())
                                {
                                    // Checked again for each row, so a failure elsewhere or a
                                    // cancel stops this chunk partway through. Rows already
                                    // handled stay written.
                                    if (_TaskResult == false)
                                    {
                                        return;
                                    }
                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }
                                    // A fresh model for each row means no field value carries over
                                    // from the previous row.
                                    DomainDB.MPCShortSublinks _Data = new DomainDB.MPCShortSublinks();
                                    ReaderToModel(dataReader, _Data, null);

                                    // Every copy gets its own new id. The copy command places it
                                    // under the target plan and group passed from _ParentGroup.
                                    long newGuid = Factory.GuidFactory.GetGuid(aKey);
                                    DbCommand _CopyCommand = dal.GetCopyCommand(_DBHelper.Conn, _Data.UUID,
                                        _ParentGroup.PlanUUID, _ParentGroup.PlanID,
                                        _ParentGroup.UUID, _ParentGroup.ID,
                                        newGuid);
                                    // The copy is written before the source row is deleted or
                                    // retagged. If the copy throws, the source row is left as it
                                    // was and the chunk stops.
                                    dal.ExecuteNonQuery(_CopyCommand);

                                    // The new id is indexed under the target group, and the target
                                    // group is marked in the tree status.
                                    _GridAgent.Add(DomainEnum.EDataType.PCShortSublinks, _ParentGroup.UUID, newGuid);
                                    _TreeStatus.Add(DomainEnum.EDataType.PCShortSublinks, _ParentGroup.UUID);
                                    _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                                    // A new link only exists locally, so it is removed once the copy
                                    // is written. Any other link keeps its old row, tagged deleted,
                                    // so the move can still be traced to its old group.
                                    if (_Data.Tag == DomainEnum.ETagType.Add)
                                    {

                                        // The grid entry of the source id is removed together with
                                        // its row, so the grid keeps no id whose row is gone.
                                        _GridAgent.Delete(DomainEnum.EDataType.PCShortSublinks, _Data.UUID);

                                        // Binds the source id on the chunk's delete command, which
                                        // is reused for each row.
                                        dal.SetParameter(deleteCommand, StringTable.StringTable.GetString(12488), _Data.UUID);
                                        dal.ExecuteNonQuery(deleteCommand);
                                    }
                                    else
                                    {
                                        // The source row is rewritten in place by id, using the
                                        // column list read at the start, with Tag set to Delete
                                        // and the current time stamped.
                                        _Data.Tag = DomainEnum.ETagType.Delete;
                                        _Data.LastUpdateTime = DateTime.Now;

                                        dal.SetParameter(copyCommand, StringTable.StringTable.GetString(12488), _Data.UUID);
                                        dal.SetParameter(copyCommand, _Data, _UpdateColumns);
                                        dal.ExecuteNonQuery(copyCommand);
                                    }

                                    // The old group is marked as well because its contents
                                    // changed, whichever branch ran.
                                    _TreeStatus.Add(DomainEnum.EDataType.PCShortSublinks, _Data.GroupUUID);

                                    _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;

                                    // The counter is shared by all chunks and passed by ref, and
                                    // it is reported after every row.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        // Logging and clearing the flag is the only way a chunk failure reaches
                        // the caller. The exception is not rethrown, so Parallel.ForEach itself
                        // completes normally.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
                        _TaskResult = false;
                    }
                });
            }
            catch (Exception error)
            {
                // Catches errors raised outside the chunks, such as a null _ListUUID failing at
                // Count. It logs them but leaves _TaskResult unchanged, so in that case the method
                // still commits and returns true.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
            }
            // The tree status and the grid are committed even after a
            // failure or cancel, because rows written before the stop are already in the database.
            _TreeStatus.Commit();
            _GridAgent.Commit();
            // Reports only whether a chunk threw. The number of rows moved is not returned.
            return _TaskResult;
        }
        /// <summary>
        /// Copies each id into _ParentGroup under a new id without reading or changing the source
        /// row. The source link stays in its group and keeps its tag. The return value follows the
        /// same rules as MoveAdv.
        /// </summary>
        public bool CopyAdv(
            DomainCommon.TaskCommand aComm,
            DomainCommon.DBKey aKey,
            DomainDB.MGroup _ParentGroup,
            List<long> _ListUUID)
        {
            bool _TaskResult = true;
            // Filled with the target group only, since the source groups are left untouched.
            System.Collections.Concurrent.ConcurrentDictionary<long, long> _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();
            Factory.DBHelper _DBHelper = new Factory.DBHelper(aKey);
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // Here the current count grows per id, not per row read, so after a full run
                // without failure or cancel it equals the total.
                Int32 _TaskTotalCount = _ListUUID.Count;
                Int32 _TaskCurrentCount = 0;
                Parallel.ForEach<List<long>>(DomainCommon.TaskSplitHelper<long>.SplitCollectionsByPer(_ListUUID, EditorConfig.TaskCount), new ParallelOptions(), _MoveUUID =>
                {
                    try
                    {
                        // No select runs here. The copy command takes each source id directly, so
                        // the ids in a chunk are processed one at a time.
                        foreach (long _UUID in _MoveUUID)
                        {
                            // Failure and cancel are checked before each id, so a stop leaves
                            // earlier ids of this chunk already copied.
                            if (_TaskResult == false)
                            {
                                return;
                            }
                            if (aComm.IsCancel)
                            {
                                return;
                            }

                            // Each copy gets a new id in the target plan and group, as in MoveAdv.
                            long newGuid = Factory.GuidFactory.GetGuid(aKey);
                            DbCommand _CopyCommand = dal.GetCopyCommand(_DBHelper.Conn, _UUID,
                                _ParentGroup.PlanUUID, _ParentGroup.PlanID,
                                _ParentGroup.UUID, _ParentGroup.ID,
                                newGuid);
                            // The result of ExecuteNonQuery is not read. The grid and tree entries
                            // below are added after every executed copy command.
                            dal.ExecuteNonQuery(_CopyCommand);

                            // Only the target group is marked, because the source rows are not
                            // changed.
                            _GridAgent.Add(DomainEnum.EDataType.PCShortSublinks, _ParentGroup.UUID, newGuid);
                            _TreeStatus.Add(DomainEnum.EDataType.PCShortSublinks, _ParentGroup.UUID);
                            _ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                        }

                    }
                    catch (Exception error)
                    {
                        // As in MoveAdv, the chunk failure is logged and reported only through the
                        // flag.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
                        _TaskResult = false;
                    }
                });
            }
            catch (Exception error)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
            }
            // Committed even after a failure or cancel, so copies written before the stop are
            // reflected in the tree status and grid.
            _TreeStatus.Commit();
            _GridAgent.Commit();
            return _TaskResult;
        }
        #endregion
        #region URL编辑
        /// <summary>
        /// Applies a URL edit to each link whose id is in aData.UUID, validates it again and writes
        /// it back. The result carries only SuccessCount, the number of rows actually changed. A
        /// failure or cancel stops the work and is logged, but is not otherwise shown in the
        /// result.
        /// </summary>
        public DomainCommon.AdvEditResult URLEditAdv(
            DomainCommon.TaskCommand aComm, DomainCommon.DBKey aKey,
            DomainCommon.URLEditModel aData)
        {
            // This flag only stops the other chunks. It is never returned.
            bool _TaskResult = true;
            DomainCommon.AdvEditResult _EditResult = new DomainCommon.AdvEditResult();
            // Starts at zero and grows only for rows that URLEditFun changed and that were then
            // written.
            _EditResult.SuccessCount = 0;
            Factory.DBHelper _DBHelper = new Factory.DBHelper(aKey);
            // No grid factory is used, because edits rewrite rows in place and create no new ids.
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // Taken once, so every row edited in this call gets the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                Int32 _TaskTotalCount = aData.UUID.Count;
                Int32 _TaskCurrentCount = 0;
                // The default update columns plus LastUpdateTime, so the stamped time is written
                // along with the edited values.
                List<String> _UpdateColumns = new List<String>();
                _UpdateColumns.AddRange(dal.GetUpdateColumn());
                _UpdateColumns.Add(DomainDB.JW_PCShortSublinks.LastUpdateTime);
                Parallel.ForEach<List<long>>(DomainCommon.TaskSplitHelper<long>.SplitCollectionsByPer(aData.UUID, EditorConfig.TaskCount), new ParallelOptions(), _MoveUUID =>
                {
                    try
                    {
                        if (_TaskResult == false)
                        {
                            return;
                        }
                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        List<SqlWhere> sqlWhere = new List<SqlWhere>();
                        SqlWhere swContainTaskUUID = dal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), _MoveUUID);
                        sqlWhere.Add(swContainTaskUUID);

                        DbCommand dbSelect = dal.GetSelectCommand(_DBHelper.Conn, sqlWhere, null, null);
                        // Built per chunk, as in MoveAdv, so parameter binding stays within one
                        // thread.
                        DbCommand copyCommand = dal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        // Built per chunk and bound to each row's id only when it runs.
                        DbCommand defaultTagCommand = dal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                        using (DbDataReader dataReader = dal.ExecuteReader(dbSelect))
                        {
                            if (dataReader != null)
                            {
                                while (dataReader.Read())
                                {
                                    if (_TaskResult == false)
                                    {
                                        return;
                                    }
                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }
                                    DomainDB.MPCShortSublinks _Data = new DomainDB.MPCShortSublinks();
                                    ReaderToModel(dataReader, _Data, null);

                                    // A row that URLEditFun reports unchanged counts for progress
                                    // but not for success, and is not written. For example, 10 ids
                                    // with 3 unchanged rows bring the progress to 10 and
                                    // SuccessCount to 7.
                                    if (URLEditFun(_Data, aData) == false)
                                    {
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        continue;
                                    }

                                    // Validation runs on the edited model, so the stored status
                                    // reflects the new values.
                                    List<DomainError::ValidResult> _ValidResult = ToValid(aKey, _Data);
                                    List<DomainCommon.LocalStatusModel> _ListValid = null;
                                    if (_ValidResult != null && _ValidResult.Count > 0)
                                    {
                                        // Only ColumnName and ErrorCode from each validation
                                        // result go into the status entries.
                                        _ListValid = new List<DomainCommon.LocalStatusModel>();
                                        foreach (var v in _ValidResult)
                                        {
                                            DomainCommon.LocalStatusModel _Valid = new DomainCommon.LocalStatusModel();
                                            _Valid.ColumnName = v.ColumnName;
                                            _Valid.ErrorCode = v.ErrorCode;
                                            _ListValid.Add(_Valid);
                                        }
                                    }
                                    // A null result is handled below as if the row had no earlier
                                    // statuses.
                                    List<DomainCommon.LocalStatusModel> _ListLocalStatus = DomainCommon::JsonHelper.Deserialize<List<DomainCommon.LocalStatusModel>>(_Data.LocalStatus);
                                    // Statuses for the edited columns in aData.Coloums are
                                    // replaced by the new results, while other statuses are kept.
                                    // For example, stored [Url:E1, Title:E2] with Coloums [Url]
                                    // become [Title:E2, Url:E3] when validation returns Url:E3,
                                    // and [Title:E2] when it returns nothing. New results for
                                    // columns outside Coloums are appended without removing older
                                    // entries for them.
                                    if (_ListValid != null && _ListValid.Count > 0)
                                    {
                                        if (_ListLocalStatus == null)
                                        {
                                            _ListLocalStatus = new List<DomainCommon.LocalStatusModel>();
                                        }
                                        else
                                        {
                                            _ListLocalStatus.RemoveAll(v => aData.Coloums.Contains(v.ColumnName));
                                        }
                                        _ListLocalStatus.AddRange(_ListValid);
                                    }
                                    else
                                    {
                                        if (_ListLocalStatus != null)
                                        {
                                            _ListLocalStatus.RemoveAll(v => aData.Coloums.Contains(v.ColumnName));
                                        }
                                    }

                                    // An empty merge is stored as an empty string, not as a
                                    // serialized empty list.
                                    if (_ListLocalStatus == null || _ListLocalStatus.Count == 0)
                                    {
                                        _Data.LocalStatus = "";
                                    }
                                    else
                                    {
                                        _Data.LocalStatus = DomainCommon::JsonHelper.SerializeObject(_ListLocalStatus);
                                    }

                                    // Only an unchanged link becomes modified. New, deleted or other links
                                    // keep their tag, so a local-only link is not turned into an
                                    // edit of a remote one.
                                    if (_Data.Tag == DomainEnum.ETagType.Default)
                                    {
                                        _Data.Tag = DomainEnum.ETagType.Update;
                                    }
                                    _Data.LastUpdateTime = _UpdateTime;

                                    // The id is bound first, then the column values from the
                                    // model, and then the update runs.
                                    dal.SetParameter(copyCommand, StringTable.StringTable.GetString(12488), _Data.UUID);
                                    dal.SetParameter(copyCommand, _Data, _UpdateColumns.ToArray());
                                    dal.ExecuteNonQuery(copyCommand);

                                    // Runs only when IgnoreTagCheck is 0, as a separate statement
                                    // for the same id after the update has been written.
                                    if (EditorConfig.IgnoreTagCheck == 0)
                                    {
                                        dal.SetParameter(defaultTagCommand, StringTable.StringTable.GetString(12488), _Data.UUID);
                                        dal.ExecuteNonQuery(defaultTagCommand);
                                    }

                                    // The link's own group is marked, because the edit changed a
                                    // row inside it.
                                    _TreeStatus.Add(DomainEnum.EDataType.PCShortSublinks, _Data.GroupUUID);

                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                    // Incremented by ref from several chunks, like the progress
                                    // counter.
                                    MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                }
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
                        _TaskResult = false;
                    }
                });
            }
            catch (Exception error)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
            }
            // Only the tree status is committed, since no grid entries are collected here.
            _TreeStatus.Commit();

            return _EditResult;
        }
        #endregion
        #region Word替换
        /// <summary>
        /// Replaces matches of aData.FindString in the columns listed in aData.Coloums for each
        /// link. With NeedBackup, the changed link is inserted as a new row and the source row is
        /// kept. Otherwise, the row is updated in place. Like URLEditAdv, it returns only
        /// SuccessCount.
        /// </summary>
        public DomainCommon.AdvEditResult WordReplaceAdv(
            DomainCommon.TaskCommand aComm, DomainCommon.DBKey aKey,
            DomainCommon.WordReplaceEditModel aData)
        {
            bool _TaskResult = true;
            DomainCommon.AdvEditResult _EditResult = new DomainCommon.AdvEditResult();
            _EditResult.SuccessCount = 0;
            Factory.DBHelper _DBHelper = new Factory.DBHelper(aKey);
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                Int32 _TaskTotalCount = 0;
                DateTime _UpdateTime = DateTime.Now;
                // Progress total is the number of ids passed in.
                _TaskTotalCount = aData.UUID.Count;
                Int32 _TaskCurrentCount = 0;
                // Used as a set of group ids, filled only when the repeat update or the backup
                // insert runs.
                System.Collections.Concurrent.ConcurrentDictionary<long, long> _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();
                // Matching ignores case unless the option is case-sensitive; IgnorePatternWhitespace
                // is always used. FindString goes to Regex escaped, so it matches as written.
                var _Regex = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(aData.FindString), (aData.ROpt == DomainEnum.EWordReplaceOpt.Case || aData.ROpt == DomainEnum.EWordReplaceOpt.Both ? RegexOptions.None : RegexOptions.IgnoreCase) | RegexOptions.IgnorePatternWhitespace);
                // Evaluated once from the chosen columns. When true, UpdateRepeat runs on each
                // changed row before validation.
                Boolean _NeedRepeat = NeedRepeat(aData.Coloums);
                // Unlike the URL edit, only the chosen columns plus LastUpdateTime are updated, so
                // other columns keep their stored values.
                List<String> _UpdateColumns = new List<String>();
                _UpdateColumns.AddRange(aData.Coloums);
                _UpdateColumns.Add(DomainDB.JW_PCShortSublinks.LastUpdateTime);
                Parallel.ForEach<List<long>>(DomainCommon.TaskSplitHelper<long>.SplitCollectionsByPer(aData.UUID, EditorConfig.TaskCount), new ParallelOptions(), _MoveUUID =>
                {
                    try
                    {
                        if (_TaskResult == false)
                        {
                            return;
                        }
                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        List<SqlWhere> sqlWhere = new List<SqlWhere>();
                        SqlWhere swContainTaskUUID = dal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), _MoveUUID);
                        sqlWhere.Add(swContainTaskUUID);

                        DbCommand dbSelect = dal.GetSelectCommand(_DBHelper.Conn, sqlWhere, null, null);
                        DbCommand copyCommand;
                        // Chosen per chunk: the insert command takes the whole model as a new row,
                        // while the update command writes only the chosen columns by id.
                        if (aData.NeedBackup)
                        {
                            copyCommand = dal.GetInsertCommand(_DBHelper.Conn);
                        }
                        else
                        {
                            copyCommand = dal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        }
                        DbCommand defaultTagCommand = dal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                        using (DbDataReader dataReader = dal.ExecuteReader(dbSelect))
                        {
                            if (dataReader != null)
                            {
                                while (dataReader.Read())
                                {
                                    if (_TaskResult == false)
                                    {
                                        return;
                                    }
                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }
                                    DomainDB.MPCShortSublinks _Data = new DomainDB.MPCShortSublinks();
                                    ReaderToModel(dataReader, _Data, null);

                                    // The one Regex is shared by all chunks. Regex objects are
                                    // immutable and can be used from several threads. A row with
                                    // no replacement is counted for progress and skipped.
                                    if (ApplyWordReplace(_Data, _Regex, aData) == false)
                                    {
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        continue;
                                    }

                                    // On the backup path, SetAddDefault runs first, then
                                    // UpdateRepeat if needed, then UpdateBak, all before
                                    // validation. This path does not set the batch timestamp.
                                    if (aData.NeedBackup)
                                    {
                                        SetAddDefault(aKey, _Data);
                                        if (_NeedRepeat)
                                        {
                                            UpdateRepeat(_Data);
                                        }
                                        UpdateBak(_Data);
                                    }
                                    else
                                    {
                                        // The update path stamps the batch time, which is written
                                        // because LastUpdateTime is in the update columns.
                                        _Data.LastUpdateTime = _UpdateTime;
                                        if (_NeedRepeat)
                                        {
                                            UpdateRepeat(_Data);
                                        }
                                    }

                                    // Validation and the status merge below follow the same rule
                                    // as in URLEditAdv, with aData.Coloums naming the replaced
                                    // columns.
                                    List<DomainError::ValidResult> _ValidResult = ToValid(aKey, _Data);
                                    List<DomainCommon.LocalStatusModel> _ListValid = null;
                                    if (_ValidResult != null && _ValidResult.Count > 0)
                                    {
                                        _ListValid = new List<DomainCommon.LocalStatusModel>();
                                        foreach (var v in _ValidResult)
                                        {
                                            DomainCommon.LocalStatusModel _Valid = new DomainCommon.LocalStatusModel();
                                            _Valid.ColumnName = v.ColumnName;
                                            _Valid.ErrorCode = v.ErrorCode;
                                            _ListValid.Add(_Valid);
                                        }
                                    }
                                    List<DomainCommon.LocalStatusModel> _ListLocalStatus = DomainCommon::JsonHelper.Deserialize<List<DomainCommon.LocalStatusModel>>(_Data.LocalStatus);
                                    if (_ListValid != null && _ListValid.Count > 0)
                                    {
                                        if (_ListLocalStatus == null)
                                        {
                                            _ListLocalStatus = new List<DomainCommon.LocalStatusModel>();
                                        }
                                        else
                                        {
                                            _ListLocalStatus.RemoveAll(v => aData.Coloums.Contains(v.ColumnName));
                                        }
                                        _ListLocalStatus.AddRange(_ListValid);
                                    }
                                    else
                                    {
                                        if (_ListLocalStatus != null)
                                        {
                                            _ListLocalStatus.RemoveAll(v => aData.Coloums.Contains(v.ColumnName));
                                        }
                                    }

                                    // An empty merge is stored as an empty string.
                                    if (_ListLocalStatus == null || _ListLocalStatus.Count == 0)
                                    {
                                        _Data.LocalStatus = "";
                                    }
                                    else
                                    {
                                        _Data.LocalStatus = DomainCommon::JsonHelper.SerializeObject(_ListLocalStatus);
                                    }

                                    // This applies on both paths after SetAddDefault, so a tag
                                    // that SetAddDefault set is kept unless it is Default.
                                    if (_Data.Tag == DomainEnum.ETagType.Default)
                                    {
                                        _Data.Tag = DomainEnum.ETagType.Update;
                                    }

                                    // Groups are recorded only when the repeat update or the
                                    // backup insert ran.
                                    if (_NeedRepeat || aData.NeedBackup)
                                    {
                                        _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;
                                    }

                                    if (aData.NeedBackup)
                                    {
                                        // The insert binds every field from the model, so no id is
                                        // bound separately.
                                        dal.SetParameter(copyCommand, _Data);
                                        dal.ExecuteNonQuery(copyCommand);
                                    }
                                    else
                                    {
                                        dal.SetParameter(copyCommand, StringTable.StringTable.GetString(12488), _Data.UUID);
                                        dal.SetParameter(copyCommand, _Data, _UpdateColumns.ToArray());
                                        dal.ExecuteNonQuery(copyCommand);

                                        // The default-tag command runs only on the update path,
                                        // and only when IgnoreTagCheck is 0.
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            dal.SetParameter(defaultTagCommand, StringTable.StringTable.GetString(12488), _Data.UUID);
                                            dal.ExecuteNonQuery(defaultTagCommand);
                                        }
                                    }
                                    if (aData.NeedBackup)
                                    {
                                        // Only the insert path adds a grid entry. The update path
                                        // rewrites an existing row and adds none.
                                        _GridAgent.Add(DomainEnum.EDataType.PCShortSublinks, _Data.GroupUUID, _Data.UUID);
                                    }
                                    // The link's group is marked on both paths.
                                    _TreeStatus.Add(DomainEnum.EDataType.PCShortSublinks, _Data.GroupUUID);

                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                    // Counts only rows that were changed and written.
                                    MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                }
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
                        _TaskResult = false;
                    }
                });
            }
            catch (Exception error)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
            }
            // Both factories are committed even after a failure or cancel, covering rows written
            // before the stop.
            _TreeStatus.Commit();
            _GridAgent.Commit();
            return _EditResult;
        }
        #endregion
        #region Word追加替换
        /// <summary>
        /// Follows the same flow as WordReplaceAdv, but changes the text with
        /// InsertWordIntoColumns, with no regex. The backup-or-update choice, validation, tagging
        /// and commits work the same way.
        /// </summary>
        public DomainCommon.AdvEditResult WordInsertAdv(
            DomainCommon.TaskCommand aComm, DomainCommon.DBKey aKey,
            DomainCommon.WordInsertEditModel aData)
        {
            bool _TaskResult = true;
            DomainCommon.AdvEditResult _EditResult = new DomainCommon.AdvEditResult();
            _EditResult.SuccessCount = 0;
            Factory.DBHelper _DBHelper = new Factory.DBHelper(aKey);
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                Int32 _TaskTotalCount = 0;
                DateTime _UpdateTime = DateTime.Now;
                _TaskTotalCount = aData.UUID.Count;
                Int32 _TaskCurrentCount = 0;
                System.Collections.Concurrent.ConcurrentDictionary<long, long> _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();
                // Evaluated once from the chosen columns, and it decides whether UpdateRepeat runs
                // on each changed row.
                Boolean _NeedRepeat = NeedRepeat(aData.Coloums);
                // Only the chosen columns plus LastUpdateTime are written on the update path.
                List<String> _UpdateColumns = new List<String>();
                _UpdateColumns.AddRange(aData.Coloums);
                _UpdateColumns.Add(DomainDB.JW_PCShortSublinks.LastUpdateTime);
                Parallel.ForEach<List<long>>(DomainCommon.TaskSplitHelper<long>.SplitCollectionsByPer(aData.UUID, EditorConfig.TaskCount), new ParallelOptions(), _MoveUUID =>
                {
                    try
                    {
                        if (_TaskResult == false)
                        {
                            return;
                        }
                        if (aComm.IsCancel)
                        {
                            return;
                        }

                        List<SqlWhere> sqlWhere = new List<SqlWhere>();
                        SqlWhere swContainTaskUUID = dal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), _MoveUUID);
                        sqlWhere.Add(swContainTaskUUID);

                        DbCommand dbSelect = dal.GetSelectCommand(_DBHelper.Conn, sqlWhere, null, null);
                        DbCommand copyCommand;
                        // Insert with NeedBackup, otherwise update in place. The choice is made
                        // per chunk, so the commands stay local to one thread.
                        if (aData.NeedBackup)
                        {
                            copyCommand = dal.GetInsertCommand(_DBHelper.Conn);
                        }
                        else
                        {
                            copyCommand = dal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns.ToArray());
                        }
                        DbCommand defaultTagCommand = dal.GetDefaultTagCommand(_DBHelper.Conn, 0);
                        using (DbDataReader dataReader = dal.ExecuteReader(dbSelect))
                        {
                            if (dataReader != null)
                            {
                                while (dataReader.Read())
                                {
                                    if (_TaskResult == false)
                                    {
                                        return;
                                    }
                                    if (aComm.IsCancel)
                                    {
                                        return;
                                    }
                                    DomainDB.MPCShortSublinks _Data = new DomainDB.MPCShortSublinks();
                                    ReaderToModel(dataReader, _Data, null);

                                    // A row that InsertWordIntoColumns reports unchanged is
                                    // counted for progress only and is not written.
                                    if (InsertWordIntoColumns(_Data, aData) == false)
                                    {
                                        MyTools.CountIncrement(ref _TaskCurrentCount);
                                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                        continue;
                                    }

                                    // The backup path prepares the model as a new row through
                                    // SetAddDefault and UpdateBak, with UpdateRepeat between them
                                    // when needed.
                                    if (aData.NeedBackup)
                                    {
                                        SetAddDefault(aKey, _Data);
                                        if (_NeedRepeat)
                                        {
                                            UpdateRepeat(_Data);
                                        }
                                        UpdateBak(_Data);
                                    }
                                    else
                                    {
                                        // The update path stamps the time shared by the whole
                                        // batch.
                                        _Data.LastUpdateTime = _UpdateTime;
                                        if (_NeedRepeat)
                                        {
                                            UpdateRepeat(_Data);
                                        }
                                    }

                                    // The validation results for the changed row are merged into
                                    // LocalStatus as in the other edit methods.
                                    List<DomainError::ValidResult> _ValidResult = ToValid(aKey, _Data);
                                    List<DomainCommon.LocalStatusModel> _ListValid = null;
                                    if (_ValidResult != null && _ValidResult.Count > 0)
                                    {
                                        _ListValid = new List<DomainCommon.LocalStatusModel>();
                                        foreach (var v in _ValidResult)
                                        {
                                            DomainCommon.LocalStatusModel _Valid = new DomainCommon.LocalStatusModel();
                                            _Valid.ColumnName = v.ColumnName;
                                            _Valid.ErrorCode = v.ErrorCode;
                                            _ListValid.Add(_Valid);
                                        }
                                    }
                                    List<DomainCommon.LocalStatusModel> _ListLocalStatus = DomainCommon::JsonHelper.Deserialize<List<DomainCommon.LocalStatusModel>>(_Data.LocalStatus);
                                    // Statuses for the chosen columns are replaced by the new
                                    // results, and all others are kept.
                                    if (_ListValid != null && _ListValid.Count > 0)
                                    {
                                        if (_ListLocalStatus == null)
                                        {
                                            _ListLocalStatus = new List<DomainCommon.LocalStatusModel>();
                                        }
                                        else
                                        {
                                            _ListLocalStatus.RemoveAll(v => aData.Coloums.Contains(v.ColumnName));
                                        }
                                        _ListLocalStatus.AddRange(_ListValid);
                                    }
                                    else
                                    {
                                        if (_ListLocalStatus != null)
                                        {
                                            _ListLocalStatus.RemoveAll(v => aData.Coloums.Contains(v.ColumnName));
                                        }
                                    }

                                    // No remaining statuses leave LocalStatus as an empty string.
                                    if (_ListLocalStatus == null || _ListLocalStatus.Count == 0)
                                    {
                                        _Data.LocalStatus = "";
                                    }
                                    else
                                    {
                                        _Data.LocalStatus = DomainCommon::JsonHelper.SerializeObject(_ListLocalStatus);
                                    }

                                    // Only a Default tag becomes Update. Other tags, including any
                                    // set by SetAddDefault, are kept.
                                    if (_Data.Tag == DomainEnum.ETagType.Default)
                                    {
                                        _Data.Tag = DomainEnum.ETagType.Update;
                                    }

                                    if (_NeedRepeat || aData.NeedBackup)
                                    {
                                        _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;
                                    }

                                    // The whole model is inserted, so the source row is left
                                    // unchanged.
                                    if (aData.NeedBackup)
                                    {
                                        dal.SetParameter(copyCommand, _Data);
                                        dal.ExecuteNonQuery(copyCommand);
                                    }
                                    else
                                    {
                                        dal.SetParameter(copyCommand, StringTable.StringTable.GetString(12488), _Data.UUID);
                                        dal.SetParameter(copyCommand, _Data, _UpdateColumns.ToArray());
                                        dal.ExecuteNonQuery(copyCommand);

                                        // This id-bound follow-up runs only on the update path and
                                        // only when IgnoreTagCheck is 0.
                                        if (EditorConfig.IgnoreTagCheck == 0)
                                        {
                                            dal.SetParameter(defaultTagCommand, StringTable.StringTable.GetString(12488), _Data.UUID);
                                            dal.ExecuteNonQuery(defaultTagCommand);
                                        }
                                    }
                                    // A grid entry is added for the inserted row only.
                                    if (aData.NeedBackup)
                                    {
                                        _GridAgent.Add(DomainEnum.EDataType.PCShortSublinks, _Data.GroupUUID, _Data.UUID);
                                    }
                                    _TreeStatus.Add(DomainEnum.EDataType.PCShortSublinks, _Data.GroupUUID);

                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                    // SuccessCount counts only rows that were changed and written,
                                    // not every id passed in.
                                    MyTools.CountIncrement(ref _EditResult.SuccessCount);
                                }
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
                        _TaskResult = false;
                    }
                });
            }
            catch (Exception error)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(error);
            }
            // Committed after all chunks end, even if they stopped early.
            _TreeStatus.Commit();
            _GridAgent.Commit();
            return _EditResult;
        }
        #endregion
    }
}
