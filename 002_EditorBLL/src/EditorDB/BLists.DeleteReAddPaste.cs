/*
 * Replaces, copies and moves rows of the JW_Lists table by copying each source row to a newly
 * generated UUID and then retiring the source. A source tagged ETagType.Add is physically deleted
 * and removed from the grid index; any other source stays in the table, retagged ETagType.Delete
 * with a fresh LastUpdateTime. DeleteReAdd and the two group-list methods behind Paste open their
 * own DBHelper transaction and split the UUIDs into chunks run by Parallel.ForEach. They commit
 * the database, then the GridIndexFactory, then the TreeEditStatusFactory, and only when no chunk
 * failed and the task was not cancelled. The Parent* methods handle every row of one old group on
 * a connection and factories supplied by the caller, and never commit or roll back. Every path
 * except DeleteReAdd collects the touched group UUIDs for RepeatValid, unless
 * EditorConfig.IgnoreRepeatCheck is non-zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;

using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.BLL.Factory;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 资源的相关业务操作。
    /// </summary>
    public partial class BLists
    {
        /// <summary>
        /// 删除并重建。
        /// </summary>
        /// <param name="aComm">任务命令模型，内置任务进度、取消任务等。默认为null。</param>
        /// <param name="aKey">数据库键。默认为null。</param>
        /// <param name="aSelectUuids">Uuid集合。</param>
        /// <returns>成功则返回true，失败则返回false。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // The transaction starts before the try, so ReleaseWriter in finally runs on every
            // exit. The early cancel return below leaves through finally without an explicit
            // Rollback, having written nothing.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Grid index and tree status changes go into these factories during the loop and are
            // committed only after the database commit; the rollback and catch paths return
            // without committing them.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }

                // ReaderToModel receives this same array, and the loop later relies on UUID,
                // PlanUUID, GroupUUID and Tag read through it, so those columns must stay listed.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                     new SqlColumn(){ ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.ID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.PlanUUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.GroupUUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.GroupID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.Tag, TableName = JW_Lists.TableName }
                };

                // When a source row is retired rather than deleted, only Tag and LastUpdateTime
                // are written. The same array defines the UPDATE command's columns and the model
                // values bound to them.
                string[] _UpdateColumns = new string[] { JW_Lists.Tag, JW_Lists.LastUpdateTime };

                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                // A chunk whose reader comes back null clears _TaskResult. Every chunk checks it
                // per row, and once it is false the whole batch is rolled back after
                // Parallel.ForEach returns.
                bool _TaskResult = true;

                // TaskSplitHelper splits aSelectUuids into sublists using EditorConfig.TaskCount,
                // and each sublist runs as one Parallel.ForEach body. Parallel.ForEach blocks
                // until all bodies finish. An exception in any body surfaces as an
                // AggregateException, which the catch below turns into a full rollback.
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount),
                            _UuidList =>
                            {
                                // Each chunk selects only its own UUIDs through a contain
                                // condition and builds its own update, delete and new-ID commands,
                                // so parameter values bound for one row are not overwritten by
                                // another chunk.
                                DbCommand _SelectCommand = listDataAccess.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _UuidList) }, null, null, _SelectColumns);
                                DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, _DBHelper.Conn, _UpdateColumns);
                                DbCommand _DeleteCommand = ExtendAdRows.DeleteCommand(listDataAccess, _DBHelper.Conn);
                                DbCommand _NewIdCommend = NewIDCommand(_DBHelper.Conn);

                                using (var _Reader = listDataAccess.ExecuteReader(_SelectCommand))
                                {
                                    // A null reader fails the whole batch, not just this chunk:
                                    // clearing _TaskResult stops the other chunks and leads to the
                                    // rollback. The return leaves only this lambda body.
                                    if (_Reader == null) { _TaskResult = false; return; }

                                    while (_Reader.Read())
                                    {
                                        // Ends this chunk at the next row once any chunk has
                                        // failed or the task is cancelled; rows already written
                                        // are undone by the rollback after the loop.
                                        if (!_TaskResult || aComm.IsCancel) { return; }

                                        var _SourceInfo = new MLists();
                                        ReaderToModel(_Reader, _SourceInfo, _SelectColumns);

                                        // PlanUUID comes from each source row, so rows of
                                        // different plans within one chunk each bind their own
                                        // plan.
                                        listDataAccess.SetParameter(_NewIdCommend, JW_Lists.PlanUUID, _SourceInfo.PlanUUID);
                                        long _MaxID = Pro.Common.MyConvert.ToLong(listDataAccess.ExecuteScalar(_NewIdCommend));

                                        // Each copy gets a fresh UUID from GuidFactory for this
                                        // database key; the source UUID is never reused for the
                                        // copy.
                                        long _NewUUID = GuidFactory.GetGuid(aKey);

                                        // The new row gets the source's plan and group and no
                                        // online ID (a local row; the plan's highest ID read above
                                        // has no use in this schema). The source UUID is passed so
                                        // the command can carry its data over to the new UUID.
                                        DbCommand _DeleteReAddCommand = ExtendAdRows.CopyCommand(listDataAccess, _DBHelper.Conn, _SourceInfo.UUID, _NewUUID);

                                        listDataAccess.ExecuteNonQuery(_DeleteReAddCommand);

                                        // The copy is registered in the grid index under the
                                        // source's own group, so it sits where the source was.
                                        _GridAgent.Add(EDataType.Lists, _SourceInfo.GroupUUID, _NewUUID);

                                        // Retiring the source: a row tagged Add is removed
                                        // outright together with its grid entry, and any other row
                                        // is kept but tagged Delete. For example, an Add-tagged
                                        // source ends with one row (the copy), while an otherwise
                                        // tagged source ends with two, the copy and the
                                        // Delete-tagged original.
                                        if (_SourceInfo.Tag == ETagType.Add)
                                        {
                                            _GridAgent.Delete(EDataType.Lists, _SourceInfo.UUID);

                                            listDataAccess.SetParameter(_DeleteCommand, JW_Lists.UUID, _SourceInfo.UUID);
                                            listDataAccess.ExecuteNonQuery(_DeleteCommand);
                                        }
                                        else
                                        {
                                            _SourceInfo.Tag = ETagType.Delete;
                                            _SourceInfo.LastUpdateTime = DateTime.Now;

                                            listDataAccess.SetParameter(_UpdateCommand, JW_Lists.UUID, _SourceInfo.UUID);
                                            // UUID is bound separately as the key of the update.
                                            // Tag and LastUpdateTime values are then taken from
                                            // the model by the column names in _UpdateColumns.
                                            listDataAccess.SetParameter(_UpdateCommand, _SourceInfo, _UpdateColumns);
                                            listDataAccess.ExecuteNonQuery(_UpdateCommand);
                                        }

                                        // Marks the source's group in the tree status once per
                                        // row, so the factory sees the same group repeatedly when
                                        // several rows share it.
                                        _TreeStatus.Add(EDataType.Lists, _SourceInfo.GroupUUID);
                                    }
                                }
                            });

                // Checked after every chunk has finished. A cancel or any one chunk's failure
                // discards all chunks' writes, because they share one transaction.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
                }

                // The database commit comes first. If it throws, control goes to the catch, and
                // the grid and tree factories are never committed.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Rolls back every row written by all chunks; the error is logged and reported to
                // the caller only as false.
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
        /// 按父级删除并重建。
        /// </summary>
        /// <param name="aComm">任务命令模型，内置任务进度、取消任务等。默认为null。</param>
        /// <param name="aConn">数据库链接。默认为null。</param>
        /// <param name="aKey">数据库键。默认为null。</param>
        /// <param name="aGridAgent">网格索引工厂。默认为null。</param>
        /// <param name="aTreeStatus">树结点状态工厂。默认为null。</param>
        /// <param name="aOldGroupUUID">旧父UUID。必填</param>
        /// <param name="aNewPlanUUID">新方案UUID。必填</param>
        /// <param name="aNewGroupUUID">新父UUID。必填</param>
        /// <returns>成功则返回true，失败则返回false。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID,long aNewGroupUUID)
        {
            // Works sequentially on all rows of aOldGroupUUID using the caller's connection.
            // Unlike DeleteReAdd it has no transaction, no rollback and no factory commit of its
            // own, and the false result is its only sign of failure.
            try
            {
                if (aComm.IsCancel) { return false; }

                // Only UUID, GroupUUID and Tag are read; the copy takes its plan and group from
                // the arguments.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                     new SqlColumn(){ ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.GroupUUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.Tag, TableName = JW_Lists.TableName }
                };

                string[] _UpdateColumns = new string[] { JW_Lists.Tag, JW_Lists.LastUpdateTime };
                // Used as a set of group UUIDs: key and value are the same, so repeated groups
                // collapse to one entry before RepeatValid.
                var _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();

                var _SqlWheres = new List<SqlWhere>();
                // Selects every row whose GroupUUID equals aOldGroupUUID, so the whole group is
                // handled, not a chosen subset.
                SqlWhere _Where = listDataAccess.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.GroupUUID, aOldGroupUUID);
                _SqlWheres.Add(_Where);

                DbCommand _SelectCommand = listDataAccess.GetSelectCommand(aConn, _SqlWheres, null, null, _SelectColumns);
                // The update and delete commands are built once and re-bound for each row with
                // SetParameter.
                DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, aConn, _UpdateColumns);
                DbCommand _DeleteCommand = ExtendAdRows.DeleteCommand(listDataAccess, aConn);

                using (var _Reader = listDataAccess.ExecuteReader(_SelectCommand))
                {
                    // A null reader is treated as no rows: nothing is written and the method still
                    // returns true.
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // Cancelling mid-loop returns false without undoing the rows already
                            // copied, deleted or retagged on aConn.
                            if (aComm.IsCancel) { return false; }

                            var _SourceInfo = new MLists();
                            ReaderToModel(_Reader, _SourceInfo, _SelectColumns);

                            long _NewUUID = GuidFactory.GetGuid(aKey);

                            // The copy goes under aNewPlanUUID and aNewGroupUUID with 0 for both
                            // the plan ID and the group ID, whereas ParentPasteCopy passes
                            // aNewPlanID and aNewGroupID.
                            DbCommand _DeleteReAddCommand = ExtendAdRows.CopyCommand(listDataAccess, aConn, _SourceInfo.UUID, _NewUUID, aNewPlanUUID, 0, aNewGroupUUID, 0);

                            listDataAccess.ExecuteNonQuery(_DeleteReAddCommand);

                            // The grid entry is filed under the new group, while the tree status
                            // and _ParentDic below record the source's old group.
                            aGridAgent.Add(EDataType.Lists, aNewGroupUUID, _NewUUID);

                            // Same retirement rule as DeleteReAdd: Add-tagged sources are deleted
                            // with their grid entry, and all others are kept and tagged Delete.
                            if (_SourceInfo.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Lists, _SourceInfo.UUID);

                                listDataAccess.SetParameter(_DeleteCommand, JW_Lists.UUID, _SourceInfo.UUID);
                                listDataAccess.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                _SourceInfo.Tag = ETagType.Delete;
                                _SourceInfo.LastUpdateTime = DateTime.Now;

                                listDataAccess.SetParameter(_UpdateCommand, JW_Lists.UUID, _SourceInfo.UUID);
                                listDataAccess.SetParameter(_UpdateCommand, _SourceInfo, _UpdateColumns);
                                listDataAccess.ExecuteNonQuery(_UpdateCommand);
                            }

                            _ParentDic[_SourceInfo.GroupUUID] = _SourceInfo.GroupUUID;

                            aTreeStatus.Add(EDataType.Lists, _SourceInfo.GroupUUID);
                        }
                    }
                }

                // Every selected row has GroupUUID equal to aOldGroupUUID, so RepeatValid receives
                // at most that single group. It is skipped when no row was read, and an exception
                // from it is caught below and returns false.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) { RepeatValid(aConn, _ParentDic.Keys.ToList()); }

                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return false;
            }
        }

        /// <summary>
        /// 批量粘贴资源。
        /// </summary>
        /// <param name="aComm">任务命令模型，内置任务进度、取消任务等。</param>
        /// <param name="aKey">数据库键。</param>
        /// <param name="aNewGroupUUIDList">待粘到的目录UUID集合。</param>
        /// <param name="aData">复制、粘贴、剪切业务数据模型。</param>
        /// <returns>成功则返回true，失败则返回false。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                // Dispatches on EditType. Each branch opens, commits or rolls back its own
                // transaction covering every target group in aNewGroupUUIDList.
                switch (aData.EditType)
                {
                    case CopyCutPasteType.Copy:
                        return PasteCopyGroups(aComm,aKey, aNewGroupUUIDList, aData);
                    case CopyCutPasteType.Cut:
                        return PasteCutGroups(aComm,aKey, aNewGroupUUIDList, aData);
                    // Any EditType other than Copy or Cut counts as success with nothing written.
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false; 
            }
        }

        /// <summary>
        /// 批量复制粘贴资源。
        /// </summary>
        /// <param name="aComm">任务命令模型，内置任务进度、取消任务等。</param>
        /// <param name="aKey">数据库键。</param>
        /// <param name="aNewGroupUUIDList">待粘到的目录UUID集合。</param>
        /// <param name="aData">复制、粘贴、剪切业务数据模型。</param>
        /// <returns>成功则返回true，失败则返回false。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCopyGroups(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }

                var _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();
                // Copies to be made equal sources times targets; for example, 4 UUIDs in
                // aData.Indexs pasted into 3 groups gives 12.
                int _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Target groups are processed one at a time. Parallel work happens only within a
                // group, and all chunks for one group finish before the next group starts.
                foreach (long _NewGroupUUID in aNewGroupUUIDList)
                {
                    // Stops moving on to further target groups after a failure or cancel; whether
                    // to roll back is decided after the loop.
                    if (!_TaskResult || aComm.IsCancel) { break; }

                    // The target group's record supplies the PlanUUID, PlanID, UUID and ID passed
                    // to every copy made into it.
                    var _NewGroup = BGroup.GetByIndex(_DBHelper.Conn, _NewGroupUUID, new SqlColumn[0]);

                    System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount),
                                _UuidList =>
                                {
                                    // The new-ID command is bound to the target group's plan and
                                    // runs once per chunk, not once per row.
                                    DbCommand _NewIdCommend = NewIDCommand(_DBHelper.Conn);

                                    listDataAccess.SetParameter(_NewIdCommend, JW_Lists.PlanUUID, _NewGroup.PlanUUID);

                                    long _MaxID = Pro.Common.MyConvert.ToLong(listDataAccess.ExecuteScalar(_NewIdCommend));

                                    // Source rows are not read here: each UUID from aData.Indexs
                                    // goes straight to CopyCommand, and the source row is not
                                    // changed because this is a copy.
                                    foreach (long _SourceUUID in _UuidList)
                                    {
                                        if (!_TaskResult || aComm.IsCancel) { break; }

                                        long _NewUUID = GuidFactory.GetGuid(aKey);

                                        // CopyCommand is built per row because the source and new
                                        // UUIDs are part of it; the target's plan and group UUIDs
                                        // and IDs are passed in place of the source's.
                                        DbCommand _CopyCommand = ExtendAdRows.CopyCommand(listDataAccess, _DBHelper.Conn, _SourceUUID, _NewUUID, _NewGroup.PlanUUID, _NewGroup.PlanID, _NewGroup.UUID, _NewGroup.ID);

                                        listDataAccess.ExecuteNonQuery(_CopyCommand);

                                        _GridAgent.Add(EDataType.Lists, _NewGroup.UUID, _NewUUID);

                                        _TreeStatus.Add(EDataType.Lists, _NewGroup.UUID);

                                        // Only target groups are recorded, since a copy leaves the
                                        // source groups unchanged.
                                        _ParentDic[_NewGroup.UUID] = _NewGroup.UUID;
                                    }
                                });
                }

                // RepeatValid runs inside the open transaction before the cancel and failure
                // check, over all distinct target groups; an exception from it reaches the catch
                // and rolls back.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) { RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList()); }

                // A cancel or failed chunk at any target group rolls back the copies made into
                // every target group, including those that had completed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
                }

                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // One rollback covers all target groups and chunks; the caller sees only false.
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
        /// 批量剪切粘贴资源。
        /// </summary>
        /// <param name="aComm">任务命令模型，内置任务进度、取消任务等。</param>
        /// <param name="aKey">数据库键。</param>
        /// <param name="aNewGroupUUIDList">待粘到的目录UUID集合。</param>
        /// <param name="aData">复制、粘贴、剪切业务数据模型。</param>
        /// <returns>成功则返回true，失败则返回false。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool PasteCutGroups(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                     new SqlColumn(){ ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.ID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.PlanUUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.GroupUUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.GroupID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.Tag, TableName = JW_Lists.TableName }
                };

                string[] _UpdateColumns = new string[] { JW_Lists.Tag, JW_Lists.LastUpdateTime };

                var _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                foreach (long _NewGroupUUID in aNewGroupUUIDList)
                {
                    if (!_TaskResult || aComm.IsCancel) { break; }

                    // Looked up once per target group on the transaction's connection; its
                    // PlanUUID, PlanID, UUID and ID place every cut row.
                    var _NewGroup = BGroup.GetByIndex(_DBHelper.Conn, _NewGroupUUID, new SqlColumn[0]);

                    // Every target group re-selects the same aData.Indexs UUIDs. A non-Add source
                    // is still found for a second target because it stays in the table tagged
                    // Delete, while an Add-tagged source was deleted at the first target and is no
                    // longer returned.
                    System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount),
                                _UuidList =>
                                {
                                    // Each chunk builds its own select, update, delete and new-ID
                                    // commands on the shared connection and re-binds the update
                                    // and delete commands per row.
                                    DbCommand _SelectCommand = listDataAccess.GetSelectCommand(_DBHelper.Conn, new List<SqlWhere> { listDataAccess.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _UuidList) }, null, null, _SelectColumns);
                                    DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, _DBHelper.Conn, _UpdateColumns);
                                    DbCommand _DeleteCommand = ExtendAdRows.DeleteCommand(listDataAccess, _DBHelper.Conn);
                                    DbCommand _NewIdCommend = NewIDCommand(_DBHelper.Conn);

                                    listDataAccess.SetParameter(_NewIdCommend, JW_Lists.PlanUUID, _NewGroup.PlanUUID);

                                    long _MaxID = Pro.Common.MyConvert.ToLong(listDataAccess.ExecuteScalar(_NewIdCommend));

                                    using (var _Reader = listDataAccess.ExecuteReader(_SelectCommand))
                                    {
                                        // A null reader fails the whole cut across all target
                                        // groups through the rollback after the loop; the return
                                        // leaves only this lambda body.
                                        if (_Reader == null) { _TaskResult = false; return; }

                                        while (_Reader.Read())
                                        {
                                            // break leaves the read loop, so the using block still
                                            // disposes the reader before the chunk ends.
                                            if (!_TaskResult || aComm.IsCancel) { break; }

                                            var _SourceInfo = new MLists();
                                            ReaderToModel(_Reader, _SourceInfo, _SelectColumns);

                                            long _NewUUID = GuidFactory.GetGuid(aKey);

                                            // The copy takes the target group's plan and group
                                            // UUIDs and IDs; it is built per row because it
                                            // carries the source and new UUIDs.
                                            DbCommand _CopyCommand = ExtendAdRows.CopyCommand(listDataAccess, _DBHelper.Conn, _SourceInfo.UUID, _NewUUID, _NewGroup.PlanUUID, _NewGroup.PlanID, _NewGroup.UUID, _NewGroup.ID);

                                            listDataAccess.ExecuteNonQuery(_CopyCommand);

                                            // The copy is registered under the target group before
                                            // the source is retired. The target and the source
                                            // group both end up in the tree status and in
                                            // _ParentDic.
                                            _GridAgent.Add(EDataType.Lists, _NewGroup.UUID, _NewUUID);
                                            _TreeStatus.Add(EDataType.Lists, _NewGroup.UUID);
                                            _ParentDic[_NewGroup.UUID] = _NewGroup.UUID;

                                            // Retirement as in DeleteReAdd: Add-tagged sources are
                                            // deleted with their grid entry, and all others are
                                            // kept and tagged Delete with a new LastUpdateTime.
                                            if (_SourceInfo.Tag == ETagType.Add)
                                            {
                                                _GridAgent.Delete(EDataType.Lists, _SourceInfo.UUID);

                                                listDataAccess.SetParameter(_DeleteCommand, JW_Lists.UUID, _SourceInfo.UUID);
                                                listDataAccess.ExecuteNonQuery(_DeleteCommand);
                                            }
                                            else
                                            {
                                                _SourceInfo.Tag = ETagType.Delete;
                                                _SourceInfo.LastUpdateTime = DateTime.Now;

                                                listDataAccess.SetParameter(_UpdateCommand, JW_Lists.UUID, _SourceInfo.UUID);
                                                listDataAccess.SetParameter(_UpdateCommand, _SourceInfo, _UpdateColumns);
                                                listDataAccess.ExecuteNonQuery(_UpdateCommand);
                                            }

                                            _TreeStatus.Add(EDataType.Lists, _SourceInfo.GroupUUID);
                                            // Adds the source group as well, so a cut from group
                                            // 10 into group 20 gives RepeatValid both 20 and 10.
                                            _ParentDic[_SourceInfo.GroupUUID] = _SourceInfo.GroupUUID;
                                        }
                                    }
                                });
                }

                // Runs before the cancel and failure check, inside the open transaction; an
                // exception from it rolls back the whole cut.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) { RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList()); }

                // Any cancel or chunk failure undoes the copies, deletes and retags made for every
                // target group.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback(); return false;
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
        /// 按父级粘贴资源。
        /// </summary>
        /// <param name="aComm">任务命令模型，内置任务进度、取消任务等。默认为null。</param>
        /// <param name="aConn">数据库链接。</param>
        /// <param name="aKey">数据库键。默认为null。</param>
        /// <param name="aGridAgent">网格索引工厂。默认为null。</param>
        /// <param name="aTreeStatus">树结点状态工厂。默认为null。</param>
        /// <param name="aEditType">复制、粘贴、剪切用枚举类型。默认为null。</param>
        /// <param name="aOldGroupUUID">旧父UUID。必填</param>
        /// <param name="aNewPlanUUID">新方案UUID。</param>
        /// <param name="aNewPlanID">新方案UID。</param>
        /// <param name="aNewGroupUUID">新父UUID。必填</param>
        /// <param name="aNewGroupID">新父UID。</param>
        /// <returns>成功则返回true，失败则返回false。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                // Unlike Paste, this opens no transaction. Both branches run on the caller's aConn
                // and write into the caller's grid and tree factories.
                switch (aEditType)
                {
                    case CopyCutPasteType.Copy:
                        return ParentPasteCopy(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                    case CopyCutPasteType.Cut:
                        return ParentPasteCut(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
                    // Any aEditType other than Copy or Cut counts as success with nothing written.
                    default:
                        return true;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 按父级复制粘贴资源。
        /// </summary>
        /// <param name="aComm">任务命令模型，内置任务进度、取消任务等。默认为null。</param>
        /// <param name="aConn">数据库链接。。</param>
        /// <param name="aKey">数据库键。默认为null。</param>
        /// <param name="aGridAgent">网格索引工厂。默认为null。</param>
        /// <param name="aTreeStatus">树结点状态工厂。默认为null。</param>
        /// <param name="aOldGroupUUID">旧父UUID。</param>
        /// <param name="aNewPlanUUID">新方案UUID。</param>
        /// <param name="aNewPlanID">新方案UID。默认为null。</param>
        /// <param name="aNewGroupUUID">新父UUID。</param>
        /// <param name="aNewGroupID">新父UID。默认为null。</param>
        /// <returns>成功则返回true，失败则返回false。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ParentPasteCopy(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID,long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                // Only UUID is read, because the copy takes its plan and group from the arguments
                // and the source row is not changed.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                     new SqlColumn(){ ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName }
                };

                var _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();

                var _SqlWheres = new List<SqlWhere>();
                // Copies every row currently under aOldGroupUUID.
                SqlWhere _Where = listDataAccess.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.GroupUUID, aOldGroupUUID);
                _SqlWheres.Add(_Where);

                DbCommand _SelectCommand = listDataAccess.GetSelectCommand(aConn, _SqlWheres, null, null, _SelectColumns);

                using (var _Reader = listDataAccess.ExecuteReader(_SelectCommand))
                {
                    // A null reader is treated as no rows, and the method returns true after
                    // skipping RepeatValid.
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // Returns false mid-loop; copies already written on aConn are not
                            // undone here.
                            if (aComm.IsCancel) { return false; }

                            var _SourceInfo = new MLists();
                            ReaderToModel(_Reader, _SourceInfo, _SelectColumns);

                            long _NewUUID = GuidFactory.GetGuid(aKey);

                            // Passes the source and new UUIDs together with aNewPlanUUID,
                            // aNewPlanID, aNewGroupUUID and aNewGroupID.
                            DbCommand _CopyCommand = ExtendAdRows.CopyCommand(listDataAccess, aConn, _SourceInfo.UUID, _NewUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);

                            listDataAccess.ExecuteNonQuery(_CopyCommand);

                            aGridAgent.Add(EDataType.Lists, aNewGroupUUID, _NewUUID);
                            aTreeStatus.Add(EDataType.Lists, aNewGroupUUID);
                            // Only aNewGroupUUID is ever added, so RepeatValid receives at most
                            // one group.
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;
                        }
                    }
                }

                // Checked again after the loop, so a cancel arriving on the last row still returns
                // false and skips RepeatValid.
                if (aComm.IsCancel) { return false; }

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) { RepeatValid(aConn, _ParentDic.Keys.ToList()); }

                return true;
            }
            catch (Exception ex)
            {
                // Logged and returned as false; this method does not roll back rows already copied
                // on aConn.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return false;
            }
        }

        /// <summary>
        /// 按父级剪切粘贴资源。
        /// </summary>
        /// <param name="aComm">任务命令模型，内置任务进度、取消任务等。默认为null。</param>
        /// <param name="aConn">数据库链接。。</param>
        /// <param name="aKey">数据库键。默认为null。</param>
        /// <param name="aGridAgent">网格索引工厂。默认为null。</param>
        /// <param name="aTreeStatus">树结点状态工厂。默认为null。</param>
        /// <param name="aOldGroupUUID">旧父UUID。</param>
        /// <param name="aNewPlanUUID">新方案UUID。</param>
        /// <param name="aNewPlanID">新方案UID。默认为null。</param>
        /// <param name="aNewGroupUUID">新父UUID。</param>
        /// <param name="aNewGroupID">新父UID。默认为null。</param>
        /// <returns>成功则返回true，失败则返回false。</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ParentPasteCut(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                // Tag and GroupUUID are read to decide how to retire each source and which group
                // to record.
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                     new SqlColumn(){ ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.ID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.PlanUUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.GroupUUID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.GroupID, TableName = JW_Lists.TableName }
                    ,new SqlColumn(){ ColumnName = JW_Lists.Tag, TableName = JW_Lists.TableName }
                };

                string[] _UpdateColumns = new string[] { JW_Lists.Tag, JW_Lists.LastUpdateTime };

                // Holds at most two keys, aNewGroupUUID and aOldGroupUUID, because every selected
                // row's GroupUUID equals aOldGroupUUID.
                var _ParentDic = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();

                var _SqlWheres = new List<SqlWhere>();
                SqlWhere _Where = listDataAccess.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.GroupUUID, aOldGroupUUID);
                _SqlWheres.Add(_Where);

                DbCommand _SelectCommand = listDataAccess.GetSelectCommand(aConn, _SqlWheres, null, null, _SelectColumns);
                DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(listDataAccess, aConn, _UpdateColumns);
                DbCommand _DeleteCommand = ExtendAdRows.DeleteCommand(listDataAccess, aConn);

                using (var _Reader = listDataAccess.ExecuteReader(_SelectCommand))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel) { return false; }

                            var _SourceInfo = new MLists();
                            ReaderToModel(_Reader, _SourceInfo, _SelectColumns);

                            long _NewUUID = GuidFactory.GetGuid(aKey);

                            // Copy and retirement use the same connection one row at a time, with
                            // the copy written before the source is deleted or retagged.
                            DbCommand _CopyCommand = ExtendAdRows.CopyCommand(listDataAccess, aConn, _SourceInfo.UUID, _NewUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);

                            listDataAccess.ExecuteNonQuery(_CopyCommand);

                            aGridAgent.Add(EDataType.Lists, aNewGroupUUID, _NewUUID);
                            aTreeStatus.Add(EDataType.Lists, aNewGroupUUID);
                            // Records the target group before the source is retired, so the target
                            // reaches RepeatValid even though every row is retired afterwards.
                            _ParentDic[aNewGroupUUID] = aNewGroupUUID;

                            // Add-tagged sources are deleted along with their grid entry; all
                            // others stay in the table tagged Delete with a new LastUpdateTime.
                            if (_SourceInfo.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.Lists, _SourceInfo.UUID);

                                listDataAccess.SetParameter(_DeleteCommand, JW_Lists.UUID, _SourceInfo.UUID);
                                listDataAccess.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                _SourceInfo.Tag = ETagType.Delete;
                                _SourceInfo.LastUpdateTime = DateTime.Now;

                                listDataAccess.SetParameter(_UpdateCommand, JW_Lists.UUID, _SourceInfo.UUID);
                                listDataAccess.SetParameter(_UpdateCommand, _SourceInfo, _UpdateColumns);
                                listDataAccess.ExecuteNonQuery(_UpdateCommand);
                            }

                            // Records the old group too, so a cut from group 10 into group 20
                            // sends both 20 and 10 to RepeatValid.
                            aTreeStatus.Add(EDataType.Lists, _SourceInfo.GroupUUID);
                            _ParentDic[_SourceInfo.GroupUUID] = _SourceInfo.GroupUUID;
                        }
                    }
                }

                // A cancel arriving after the last row still returns false before RepeatValid;
                // rows already moved are left as they are.
                if (aComm.IsCancel) { return false; }

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) { RepeatValid(aConn, _ParentDic.Keys.ToList()); }

                return true;
            }
            catch (Exception ex)
            {
                // Logged and returned as false. No rollback happens here, so copies, deletes and
                // retags already run on aConn are not undone by this method.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return false;
            }
        }
    }
}
