/*
 * Copies and removes PCShortSublinks rows in bulk. Each method passes a list of UUIDs and a
 * per-UUID callback to ListExecuteNonQuery on the shared DBHelper connection. The callback reads
 * the matching rows and writes each one back as an insert, a physical delete, a restore or a
 * Delete-tagged update. All four methods follow the same pattern: a shared _TaskResult flag and
 * aComm.IsCancel stop further work, a shared counter feeds aComm.ReportValue,
 * TreeEditStatusFactory records each touched parent group, and GridIndexFactory is updated for
 * rows added or physically removed. Errors are logged rather than thrown, so callers never see an
 * exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.BLL.Factory;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// Clones the aData template once for every JW_Group row whose UUID matches an entry in
        /// taskUuidList, so the UUIDs here are group UUIDs rather than PCShortSublinks UUIDs. Each
        /// clone takes its plan and group keys from that group row and is inserted with a new UUID.
        /// The IsForceSync and _CopyInfo parameters are not read in this body.
        /// </summary>
        public void CopyDataList(TaskCommand aComm, DBHelper _DBHelper, MPCShortSublinks aData, List<long> taskUuidList, bool IsForceSync, GroupCopyInfo _CopyInfo, DBKey aKey, GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus)
        {
            try
            {
                // A shared flag that any failed UUID clears. Later UUIDs and the remaining rows
                // check it and stop early, but work already written stays in the database.
                bool _TaskResult = true;
                int _TaskCurrentCount = 0;
                // The total is the number of UUIDs, while the counter advances once per row read.
                // A UUID that matches several rows therefore pushes the reported value past this
                // total.
                int _TaskTotalCount = taskUuidList.Count;

                //父表写法
                SqlColumn[] _ParentSelectColumns = { new SqlColumn(JW_Group.ID), new SqlColumn(JW_Group.UUID), new SqlColumn(JW_Group.PlanID), new SqlColumn(JW_Group.PlanUUID) };
                // The lambda's return statements only end work for the current UUID. The flag and
                // cancel checks at the top are what skip the UUIDs after it.
                taskUuidList.ListExecuteNonQuery(_DBHelper.Conn, (taskUuid) =>
                {
                    try
                    {
                        if (_TaskResult == false) { return; }
                        if (aComm.IsCancel) { return; }

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        SqlWhere _Where = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, taskUuid);
                        _Wheres.Add(_Where);

                        // The insert command is built once per UUID and reused for every group row
                        // through SetParameter.
                        DbCommand _InsertComm = dal.GetInsertCommand(_DBHelper.Conn);

                        // _ParentSelectColumns is passed as the last argument, so the reader
                        // exposes the ID, UUID, PlanID and PlanUUID columns that the indexer reads
                        // below.
                        BGroup.GetDataReader(_DBHelper.Conn, _Wheres, null, null, (_Reader) =>
                        {
                            if (_Reader != null)
                            {
                                while (_Reader.Read())
                                {
                                    if (_TaskResult == false) { return; }
                                    if (aComm.IsCancel) { return; }

                                    // The template is cloned so each inserted row has its own
                                    // object. Without the clone, setting the group keys would
                                    // alter the caller's aData.
                                    var _Data = aData.Clone() as MPCShortSublinks;
                                    _Data.GroupID = MyConvert.ToLong(_Reader["ID"]);
                                    _Data.GroupUUID = MyConvert.ToLong(_Reader["UUID"]);
                                    _Data.PlanID = MyConvert.ToLong(_Reader["PlanID"]);
                                    _Data.PlanUUID = MyConvert.ToLong(_Reader["PlanUUID"]);

                                    // ID is reset to 0 and a UUID is drawn from GuidFactory for
                                    // aKey, so the copy does not carry over the template's
                                    // identifiers.
                                    _Data.ID = 0;
                                    _Data.UUID = GuidFactory.GetGuid(aKey);

                                    dal.SetParameter(_InsertComm, _Data);
                                    dal.ExecuteNonQuery(_InsertComm);

                                    // The new row is registered in the grid index under its parent
                                    // group, and the group is marked as edited in the tree.
                                    _GridAgent.Add(EDataType.PCShortSublinks, _Data.GroupUUID, _Data.UUID);
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _Data.GroupUUID);
                                    // The counter is passed by reference because every callback
                                    // shares it. ReportValue then receives the updated value, for
                                    // example (1, 3) after the first row of a three-UUID list.
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }
                            }
                        }, _ParentSelectColumns);
                    }
                    catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); _TaskResult = false; }
                }, _BlockCount: 66);
                // A failure inside the callback is already logged and only clears the flag. This
                // check leaves the method without raising an error.
                if (_TaskResult == false) { return; }
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); }
        }

        /// <summary>
        /// Undoes pending deletes for the PCShortSublinks rows whose UUIDs are listed. Rows tagged
        /// Add are removed from the table and the grid index. Every other row is passed to the
        /// restore command, and in that branch the grid index is left unchanged.
        /// </summary>
        public void DeleteBackDataList(TaskCommand aComm, DBHelper _DBHelper
            , List<long> taskUuidList
            , GridIndexFactory _GridAgent
            , TreeEditStatusFactory _TreeStatus)
        {
            try
            {
                bool _TaskResult = true;
                // Only the columns needed for the Tag decision and for the parent-group
                // bookkeeping are selected.
                SqlColumn[] _SelectColumns = Columns(JW_PCShortSublinks.ID, JW_PCShortSublinks.UUID, JW_PCShortSublinks.GroupUUID, JW_PCShortSublinks.Tag);
                // Each row's GroupUUID is stored here under itself, so a group touched by several
                // rows appears once. The dictionary is not read again within this method.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                int _TaskCurrentCount = 0;
                int _TaskTotalCount = taskUuidList.Count;

                taskUuidList.ListExecuteNonQuery(_DBHelper.Conn, (taskUuid) =>
                {
                    try
                    {
                        if (_TaskResult == false) { return; }
                        if (aComm.IsCancel) { return; }

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        SqlWhere _Where = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, taskUuid);
                        _Wheres.Add(_Where);

                        // This select command reads the rows to process. The restore and delete
                        // commands built after it are prepared once per UUID, and their UUID
                        // parameter is set per row.
                        DbCommand _DelComm = dal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                        DbCommand _RestoreComm = dal.GetRestoreCommand(_DBHelper.Conn, 0);
                        DbCommand _PhysicsDelCom = dal.GetDeleteCommand(_DBHelper.Conn, 0);

                        // The using block disposes the reader even when a return or an exception
                        // leaves the loop early.
                        using (DbDataReader _Reader = dal.ExecuteReader(_DelComm))
                        {
                            if (_Reader != null)
                            {
                                while (_Reader.Read())
                                {
                                    if (_TaskResult == false) { return; }
                                    if (aComm.IsCancel) { return; }

                                    var _Data = new MPCShortSublinks();
                                    // ReaderToModel fills only the columns in _SelectColumns, so
                                    // fields outside that list keep their default values on _Data.
                                    ReaderToModel(_Reader, _Data, _SelectColumns);

                                    // A row tagged Add was created in this edit session, so
                                    // removing it physically leaves nothing behind. Its grid entry
                                    // is dropped before the row is deleted.
                                    if (_Data.Tag == ETagType.Add)  //ADD --> Del = Physics
                                    {
                                        _GridAgent.Delete(EDataType.PCShortSublinks, _Data.UUID);
                                        dal.SetParameter(_PhysicsDelCom, JW_PCShortSublinks.UUID, _Data.UUID);
                                        dal.ExecuteNonQuery(_PhysicsDelCom);
                                    }
                                    else
                                    {
                                        // Rows with any other tag already existed before this
                                        // session, so they go through the restore command instead
                                        // of being deleted.
                                        dal.SetParameter(_RestoreComm, JW_PCShortSublinks.UUID, _Data.UUID);
                                        dal.ExecuteNonQuery(_RestoreComm);
                                    }

                                    _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _Data.GroupUUID);
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }
                            }
                        }
                    }
                    catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); _TaskResult = false; }
                }, _BlockCount: 66);
                if (_TaskResult == false) { return; }
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); }
        }

        /// <summary>
        /// Deletes the listed PCShortSublinks rows. Rows tagged Add are removed physically and
        /// dropped from the grid index. Other rows are kept but retagged Delete with the current
        /// time, and their grid entries stay in place.
        /// </summary>
        public void DeleteDataList(TaskCommand aComm, DBHelper _DBHelper
            , List<long> taskUuidList
            , GridIndexFactory _GridAgent
            , TreeEditStatusFactory _TreeStatus)
        {
            try
            {
                bool _TaskResult = true;
                // The plan and group keys are selected together with the Tag column so the model
                // read from each row carries its parent references.
                SqlColumn[] _SelectColumns = Columns(JW_PCShortSublinks.ID, JW_PCShortSublinks.UUID, JW_PCShortSublinks.PlanID, JW_PCShortSublinks.PlanUUID, JW_PCShortSublinks.GroupID, JW_PCShortSublinks.GroupUUID, JW_PCShortSublinks.Tag);
                // Only Tag and LastUpdateTime are written by the update, so the other columns of a
                // soft-deleted row stay as they were.
                string[] _UpdateColumns = { JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                int _TaskCurrentCount = 0;
                int _TaskTotalCount = taskUuidList.Count;

                taskUuidList.ListExecuteNonQuery(_DBHelper.Conn, (taskUuid) =>
                {
                    try
                    {
                        if (_TaskResult == false) { return; }
                        if (aComm.IsCancel) { return; }

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        SqlWhere _Where = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, taskUuid);
                        _Wheres.Add(_Where);

                        DbCommand _Comm = dal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                        // The update and delete commands are built once per UUID. For each row,
                        // the UUID parameter selects the target and the _UpdateColumns values come
                        // from _Data.
                        DbCommand _UpdateComm = dal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                        DbCommand _PhysicsDelCom = dal.GetDeleteCommand(_DBHelper.Conn, 0);

                        using (DbDataReader _Reader = dal.ExecuteReader(_Comm))
                        {
                            if (_Reader != null)
                            {
                                while (_Reader.Read())
                                {
                                    if (_TaskResult == false) { return; }
                                    if (aComm.IsCancel) { return; }

                                    var _Data = new MPCShortSublinks();
                                    ReaderToModel(_Reader, _Data, _SelectColumns);

                                    if (_Data.Tag == ETagType.Add)  //ADD --> Del = Physics
                                    {
                                        _GridAgent.Delete(EDataType.PCShortSublinks, _Data.UUID);
                                        dal.SetParameter(_PhysicsDelCom, JW_PCShortSublinks.UUID, _Data.UUID);
                                        dal.ExecuteNonQuery(_PhysicsDelCom);
                                    }
                                    else
                                    {
                                        // The change is made on _Data first because SetParameter
                                        // copies the values for the listed _UpdateColumns from the
                                        // model into the command.
                                        _Data.Tag = ETagType.Delete;
                                        _Data.LastUpdateTime = DateTime.Now;
                                        // The UUID parameter is set before the column values, so
                                        // the update targets this row only.
                                        dal.SetParameter(_UpdateComm, JW_PCShortSublinks.UUID, _Data.UUID);
                                        dal.SetParameter(_UpdateComm, _Data, _UpdateColumns);
                                        dal.ExecuteNonQuery(_UpdateComm);
                                    }

                                    // The parent group is recorded and marked in the tree for both
                                    // branches, since either branch changes that group's children.
                                    _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _Data.GroupUUID);
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }
                            }
                        }
                    }
                    catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); _TaskResult = false; }
                }, _BlockCount: 66);
                if (_TaskResult == false) { return; }
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); }
        }

        /// <summary>
        /// Copies each listed PCShortSublinks row to a new UUID under the same plan and group, then
        /// removes the original. The original is deleted physically when it is tagged Add, and
        /// otherwise retagged Delete. Unlike the other delete methods, this one keeps no parent
        /// dictionary.
        /// </summary>
        public void DeleteFrontDataList(TaskCommand aComm, DBHelper _DBHelper
            , List<long> taskUuidList, DBKey aKey
            , GridIndexFactory _GridAgent, TreeEditStatusFactory _TreeStatus)
        {
            try
            {
                bool _TaskResult = true;
                // The plan and group IDs and UUIDs are selected because the copy command needs
                // them to place the new row under the same parents.
                SqlColumn[] _SelectColumns = Columns(JW_PCShortSublinks.ID, JW_PCShortSublinks.UUID, JW_PCShortSublinks.PlanID, JW_PCShortSublinks.PlanUUID, JW_PCShortSublinks.GroupID, JW_PCShortSublinks.GroupUUID, JW_PCShortSublinks.Tag);
                string[] _UpdateColumns = { JW_PCShortSublinks.Tag, JW_PCShortSublinks.LastUpdateTime };

                int _TaskCurrentCount = 0;
                int _TaskTotalCount = taskUuidList.Count;

                taskUuidList.ListExecuteNonQuery(_DBHelper.Conn, (taskUuid) =>
                {
                    try
                    {
                        if (_TaskResult == false) { return; }
                        if (aComm.IsCancel) { return; }

                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        SqlWhere _Where = dal.GetWhereContain(ESqlConnectionSign.And, JW_PCShortSublinks.UUID, taskUuid);
                        _Wheres.Add(_Where);

                        DbCommand _Comm = dal.GetSelectCommand(_DBHelper.Conn, _Wheres, null, null, _SelectColumns);
                        DbCommand _UpdateComm = dal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                        DbCommand _PhysicsDelCom = dal.GetDeleteCommand(_DBHelper.Conn, 0);

                        using (DbDataReader _Reader = dal.ExecuteReader(_Comm))
                        {
                            if (_Reader != null)
                            {
                                while (_Reader.Read())
                                {
                                    if (_TaskResult == false) { return; }
                                    if (aComm.IsCancel) { return; }

                                    var _Data = new MPCShortSublinks();
                                    ReaderToModel(_Reader, _Data, _SelectColumns);

                                    // A fresh UUID is drawn for every row read, so two matching
                                    // rows never share a copy identifier.
                                    var _CreateUUID = GuidFactory.GetGuid(aKey);

                                    // The copy command is built per row because its source UUID,
                                    // parent keys and target UUID all change from row to row.
                                    DbCommand _ReAddComm = dal.GetCopyCommand(_DBHelper.Conn
                                        , _Data.UUID, _Data.PlanUUID, _Data.PlanID, _Data.GroupUUID, _Data.GroupID, _CreateUUID);

                                    // The copy runs before the original is deleted or retagged,
                                    // because the copy command is keyed by the original's UUID.
                                    dal.ExecuteNonQuery(_ReAddComm);
                                    // The copy is added to the grid index in both branches. For an
                                    // Add-tagged original, the next step removes only the old
                                    // UUID, so the index swaps old for new under the same group.
                                    _GridAgent.Add(EDataType.PCShortSublinks, _Data.GroupUUID, _CreateUUID);

                                    if (_Data.Tag == ETagType.Add)  //ADD --> Del = Physics
                                    {
                                        _GridAgent.Delete(EDataType.PCShortSublinks, _Data.UUID);
                                        dal.SetParameter(_PhysicsDelCom, JW_PCShortSublinks.UUID, _Data.UUID);
                                        dal.ExecuteNonQuery(_PhysicsDelCom);
                                    }
                                    else
                                    {
                                        // The same soft delete as in DeleteDataList: the original
                                        // keeps its row and grid entry but is marked Delete with
                                        // the current time.
                                        _Data.Tag = ETagType.Delete;
                                        _Data.LastUpdateTime = DateTime.Now;
                                        dal.SetParameter(_UpdateComm, JW_PCShortSublinks.UUID, _Data.UUID);
                                        dal.SetParameter(_UpdateComm, _Data, _UpdateColumns);
                                        dal.ExecuteNonQuery(_UpdateComm);
                                    }

                                    // The group is marked once per row, whichever branch ran, so
                                    // the tree is refreshed for the group that now holds the copy.
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _Data.GroupUUID);
                                    MyTools.CountIncrement(ref _TaskCurrentCount);
                                    aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                                }
                            }
                        }
                    }
                    catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); _TaskResult = false; }
                }, _BlockCount: 66);
                // As in the other methods, a failure inside the callback only ends the method
                // quietly here. Copies and deletes already executed are not undone.
                if (_TaskResult == false) { return; }
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); }
        }
    }
}
