using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    public partial class BSublink
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink._.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.ParentUUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.GroupUUID, TableName = JW_Sublink.TableName },
                };

                string[] _UpdateColumns = new string[] { JW_Sublink._.Pause, JW_Sublink._.GroupUUID, JW_Sublink._.LastUpdateTime };
                // One timestamp is taken for the whole run, so every row changed by this call
                // carries the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aUUIDs =>
                {
                    // Once one worker has seen a cancel and cleared _TaskResult, the batches that
                    // start after it return at once and do no work. The batches already running
                    // stop at their next row check.
                    if (aComm.IsCancel || !_TaskResult) { return; }
                    // The parameter and the command text are built once per batch, and the values
                    // are rebound for each row before it is executed.
                    IDbDataParameter _ParameterUpdate = sublinkDal.GetUpdateParameter(((int)aData), _UpdateColumns);
                    string _Update = sublinkDal.GetUpdateCommandText(_UpdateColumns);
                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    SqlWhere _InWhere = sublinkDal.GetWhereIn(ESqlConnectionSign.And, JW_Sublink._.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);
                    DbCommand _SelectCommand = sublinkDal.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _SelectColumns);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // Clearing _TaskResult here, and not just returning, makes the
                                // shared check after the loop roll back the rows other batches
                                // have already written. Without it a cancel could leave a partial
                                // edit in place.
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _SelectColumns);
                                // The row's own UUID is copied into GroupUUID, and GroupUUID is
                                // one of the updated columns. After the update the tree is marked
                                // under that same value.
                                _DbModel.GroupUUID = _DbModel.UUID;
                                _DbModel.Pause = (int)aData;
                                _DbModel.LastUpdateTime = _UpdateTime;
                                {
                                    if (_DBHelper.Conn != null) { aComm.UpdateProgress(_TaskTotalCount, _TaskCurrentCount++, _DBHelper.Conn.Database); }
                                    else { aComm.UpdateProgress(_TaskTotalCount, _TaskCurrentCount++, Text._GetUpdateProgress); }
                                    sublinkDal.SetParameter(_ParameterUpdate, _DbModel, _UpdateColumns);
                                    sublinkDal.ExecuteNonQuery(_Update);
                                    // Every updated row marks its GroupUUID in the tree status.
                                    // Those marks are published only by _TreeStatus.Commit after a
                                    // successful commit.
                                    _TreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                                }
                            }
                        }
                    }
                });

                // Cancellation is checked again after all batches finish, because a cancel that
                // comes after the last row was read would otherwise still be committed.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed before the tree status. If the commit throws, the
                // catch rolls back and the tree marks are never published.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetSDK().Print.Error(_E);
                return false;
            }
            finally
            {
                // This always runs, whether the method commits, rolls back, returns early or
                // throws. An early return on cancel before any work still releases the writer
                // here.
                _DBHelper.ReleaseWriter();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, List<MSublink> aDatas)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _ParentSelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Group._.UUID, TableName = JW_Group.TableName },
                     new SqlColumn() { ColumnName = JW_Group._.Name, TableName = JW_Group.TableName },
                     new SqlColumn() { ColumnName = JW_Group._.Tag, TableName = JW_Group.TableName },
                     new SqlColumn() { ColumnName = JW_Group._.Layer, TableName = JW_Group.TableName },
                };
                // The total is a product because each parent read gets one insert per item. If
                // either list is empty the total is 0 and nothing is inserted.
                int _TaskTotalCount = aParents.Count * aDatas.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }
                    MSublink _LocalData;
                    DbCommand _InsertCommand = sublinkDal.GetInsertCommand(_DBHelper.Conn, aDatas);
                    IDbDataParameter _ParameterInLink = sublinkDal.GetInsertParameter(_InsertCommand, _DBHelper.SqliteBase, aDatas);

                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    SqlWhere _InWhere = sublinkDal.GetWhereIn(ESqlConnectionSign.And, JW_Group._.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);

                    // The parent groups are read through the grid agent's connection, while the
                    // inserts go through _DBHelper.Conn.
                    DbCommand _SelectCommand = _GridAgent.Conn.CreateCommand();
                    _SelectCommand.CommandText = sublinkDal.GetSelectCommandText(_SelectWheres, null, _ParentSelectColumns);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _ParentSelectColumns);

                                // Ordinal 3 is Layer in _ParentSelectColumns (UUID, Name, Tag,
                                // Layer). A parent with a null Layer is treated as layer 0, so its
                                // child gets ParentLayer 1 and Layer 2.
                                int ParentLayer = (_Reader.IsDBNull(3)) ? 0 : _Reader.GetInt32(3);
                                foreach (var item in aDatas)
                                {
                                    // Each item starts from a fresh clone of the parent row. This
                                    // keeps values set for one item from carrying over into the
                                    // next.
                                    _LocalData = (MSublink)_DbModel.Clone();
                                    _LocalData.UUID = _DBHelper.GetUUID();
                                    _LocalData.ParentTag = _DbModel.Tag;
                                    _LocalData.ParentName = _DbModel.Name;
                                    _LocalData.ParentUUID = _DbModel.UUID;
                                    _LocalData.ParentLayer = ParentLayer + 1;
                                    _LocalData.Layer = _LocalData.ParentLayer + 1;
                                    _LocalData.UUID = item.UUID;
                                    _LocalData.Name = item.Name;
                                    _LocalData.UUID = _DBHelper.GetUUID();
                                    _LocalData.IndexId = item.IndexId;
                                    _LocalData.GroupUUID = _LocalData.UUID;
                                    _LocalData.ParentLayer = ParentLayer + 1;
                                    // New sublinks are inserted paused and tagged INIT. Restore,
                                    // Delete and DeleteReAdd treat an INIT row as never saved and
                                    // remove it physically.
                                    _LocalData.Pause = (int)EPause.On;
                                    _LocalData.Tag = ETagType.INIT;
                                    {
                                        if (_DBHelper.Conn != null) { aComm.UpdateProgress(_TaskTotalCount, _TaskCurrentCount++, _DBHelper.Conn.Database); }
                                        else { aComm.UpdateProgress(_TaskTotalCount, _TaskCurrentCount++, Text._GetPlusProgress); }
                                        sublinkDal.SetParameter(_ParameterInLink, _LocalData);
                                        sublinkDal.ExecuteNonQuery(_InsertCommand);
                                        // The grid index is keyed by the new UUID under its
                                        // parent, so the grid can place the row without reloading.
                                        _GridAgent.Add(EDataType.Sublink, _LocalData.UUID, _LocalData.ParentUUID);
                                        _TreeStatus.Add(EDataType.Sublink, _LocalData.GroupUUID);
                                    }
                                }
                            }
                        }
                    }
                });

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
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetSDK().Print.Error(_E);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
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
                     new SqlColumn() { ColumnName = JW_Sublink._.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.ParentUUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.GroupUUID, TableName = JW_Sublink.TableName },
                };

                // This is used as a concurrent set of the GroupUUIDs that were touched, so that
                // each one is rechecked for duplicates only once even when several batches add it.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    SqlWhere _InWhere = sublinkDal.GetWhereIn(ESqlConnectionSign.And, JW_Sublink._.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);
                    DbCommand _SelectCommand = sublinkDal.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _SelectColumns);
                    DbCommand _UpdateCommand = sublinkDal.GetRestoreCommand(_DBHelper.Conn, 0);
                    DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(_DBHelper.Conn, 0);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _SelectColumns);

                                // An INIT row is deleted outright, and its grid entry is dropped
                                // first so the grid never points at a removed row.
                                if (_DbModel.Tag == ETagType.INIT)
                                {
                                    _GridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                    sublinkDal.SetParameter(_DeleteCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                    sublinkDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    sublinkDal.SetParameter(_UpdateCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                    sublinkDal.ExecuteNonQuery(_UpdateCommand);
                                }
                                _ParentDic[_DbModel.GroupUUID] = _DbModel.GroupUUID;
                                _TreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                            }
                        }
                    }
                });

                // The duplicate recheck runs inside the open transaction, after every batch has
                // finished. It therefore sees all the changes from this call before the commit.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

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
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetSDK().Print.Error(_E);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink._.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.ParentUUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.GroupUUID, TableName = JW_Sublink.TableName },
                };

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                // The rows are chosen by ParentUUID equal to aUUID, so this covers every sublink
                // under the one parent and not a selected list.
                SqlWhere _InWhere = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink._.ParentUUID, aUUID);
                _SelectWheres.Add(_InWhere);
                DbCommand _SelectCommand = sublinkDal.GetSelectCommand(aConn, _SelectWheres, null, null, _SelectColumns);
                DbCommand _UpdateCommand = sublinkDal.GetRestoreCommand(aConn, 0);
                DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // A cancel returns false straight away, leaving this method's earlier
                            // writes for the caller to roll back.
                            if (aComm.IsCancel) { return false; }
                            MSublink _DbModel = new MSublink();
                            ReaderToModel(_Reader, _DbModel, _SelectColumns);

                            if (_DbModel.Tag == ETagType.INIT)
                            {
                                aGridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                sublinkDal.SetParameter(_DeleteCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                sublinkDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                sublinkDal.SetParameter(_UpdateCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                sublinkDal.ExecuteNonQuery(_UpdateCommand);
                            }
                            _ParentDic[_DbModel.GroupUUID] = _DbModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                        }
                    }
                }
                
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
            catch (Exception _E)
            {
                AppServices2.ServiceLocator.GetSDK().Print.Error(_E);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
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
                     new SqlColumn() { ColumnName = JW_Sublink._.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.ParentUUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.GroupUUID, TableName = JW_Sublink.TableName },
                };

                // Only GroupUUID and LastUpdateTime are bound from the model, and the key is bound
                // separately to the UUID parameter.
                string[] _UpdateColumns = new string[] { JW_Sublink._.GroupUUID, JW_Sublink._.LastUpdateTime };

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    SqlWhere _InWhere = sublinkDal.GetWhereIn(ESqlConnectionSign.And, JW_Sublink._.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);
                    DbCommand _SelectCommand = sublinkDal.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _SelectColumns);
                    DbCommand _UpdateCommand = sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                    DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(_DBHelper.Conn, 0);

                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _SelectColumns);

                                // INIT rows leave both the table and the grid. Other rows stay in
                                // the grid, because their deletion is shown as a tag change.
                                if (_DbModel.Tag == ETagType.INIT)
                                {
                                    _GridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                    sublinkDal.SetParameter(_DeleteCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                    sublinkDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    _DbModel.Tag = ETagType.DELETE;
                                    _DbModel.LastUpdateTime = DateTime.Now;
                                    sublinkDal.SetParameter(_UpdateCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                    sublinkDal.SetParameter(_UpdateCommand, _DbModel, _UpdateColumns);
                                    sublinkDal.ExecuteNonQuery(_UpdateCommand);
                                }
                                // Deleting a row can change which of the rows left in a group
                                // count as duplicates, so the group is queued for the recheck.
                                _ParentDic[_DbModel.GroupUUID] = _DbModel.GroupUUID;
                                _TreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                            }
                        }
                    }
                });

                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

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
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetSDK().Print.Error(_E);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                if (aComm.IsCancel) { return false; }

                SqlColumn[] _SelectColumns = new SqlColumn[] 
                {
                     new SqlColumn() { ColumnName = JW_Sublink._.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.ParentUUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.GroupUUID, TableName = JW_Sublink.TableName },
                };

                string[] _UpdateColumns = new string[] { JW_Sublink._.GroupUUID, JW_Sublink._.LastUpdateTime };

                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                SqlWhere _InWhere = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink._.ParentUUID, aUUID);
                _SelectWheres.Add(_InWhere);
                DbCommand _SelectCommand = sublinkDal.GetSelectCommand(aConn, _SelectWheres, null, null, _SelectColumns);
                DbCommand _UpdateCommand = sublinkDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            if (aComm.IsCancel) { return false; }
                            MSublink _DbModel = new MSublink();
                            ReaderToModel(_Reader, _DbModel, _SelectColumns);

                            if (_DbModel.Tag == ETagType.INIT)
                            {
                                aGridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                sublinkDal.SetParameter(_DeleteCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                sublinkDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                _DbModel.Tag = ETagType.DELETE;
                                _DbModel.LastUpdateTime = DateTime.Now;
                                sublinkDal.SetParameter(_UpdateCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                sublinkDal.SetParameter(_UpdateCommand, _DbModel, _UpdateColumns);
                                sublinkDal.ExecuteNonQuery(_UpdateCommand);
                            }
                            _ParentDic[_DbModel.GroupUUID] = _DbModel.GroupUUID;
                            aTreeStatus.Add(EDataType.Sublink, _DbModel.GroupUUID);
                        }
                    }
                }

                // The recheck covers only the groups touched under this parent, and it is skipped
                // when the config turns duplicate checks off.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception _E)
            {
                AppServices2.ServiceLocator.GetSDK().Print.Error(_E);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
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
                     new SqlColumn() { ColumnName = JW_Sublink._.UUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.Tag, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.Layer, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.ParentUUID, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.Name, TableName = JW_Sublink.TableName },
                     new SqlColumn() { ColumnName = JW_Sublink._.GroupUUID, TableName = JW_Sublink.TableName },
                };

                string[] _UpdateColumns = new string[] { JW_Sublink._.GroupUUID, JW_Sublink._.LastUpdateTime, };

                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                Parallel.ForEach(
                TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aUUIDs =>
                {
                    if (aComm.IsCancel || !_TaskResult) { return; }
                    // A block of group keys is issued for each batch and used to fill LayerIndex
                    // for the rows inserted by that batch.
                    GroupIndexer _Layerids = EditorConfig._Indexer.IssueGroupKeys(EditorConfig.TaskCount);

                    DbCommand _DeleteCommand = sublinkDal.GetDeleteCommand(_DBHelper.Conn, 0);
                    DbCommand _UpdateCommand = sublinkDal.GetUpdateCommand(_DBHelper.Conn, 0, _UpdateColumns);
                    // One insert row object and one set of parameters are reused for every row in
                    // the batch. Each row overwrites them through Clone before they are bound.
                    MSublink _InsertRow = new MSublink();
                    DbCommand _InsertCommand = sublinkDal.GetInsertCommand(_DBHelper.Conn, _InsertRow);
                    IDbDataParameter[] _ParameterInlink1 = sublinkDal.GetInsertParameter(_InsertCommand, _DBHelper.SqliteBase, _InsertRow);

                    List<SqlWhere> _SelectWheres = new List<SqlWhere>();
                    SqlWhere _InWhere = sublinkDal.GetWhereIn(ESqlConnectionSign.And, JW_Sublink._.UUID, aUUIDs);
                    _SelectWheres.Add(_InWhere);
                    DbCommand _SelectCommand = sublinkDal.GetSelectCommand(_DBHelper.Conn, _SelectWheres, null, null, _SelectColumns);
                    using (DbDataReader _Reader = sublinkDal.ExecuteReader(_SelectCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                if (aComm.IsCancel) { _TaskResult = false; break; }
                                MSublink _DbModel = new MSublink();
                                ReaderToModel(_Reader, _DbModel, _SelectColumns);

                                {
                                    _DbModel.Clone(_InsertRow);
                                    _InsertRow.UUID = _DBHelper.GetUUID();
                                    _InsertRow.ParentTag = _DbModel.Tag;
                                    _InsertRow.ParentName = _DbModel.Name;
                                    _InsertRow.ParentUUID = _DbModel.UUID;
                                    // The new row sits one layer below the old one. An old row at
                                    // Layer 2 gives ParentLayer 3 and Layer 4.
                                    _InsertRow.ParentLayer = _DbModel.Layer + 1;
                                    _InsertRow.Layer = _InsertRow.ParentLayer + 1;
                                    _InsertRow.GroupUUID = _InsertRow.UUID;
                                    _InsertRow.UUID = _DBHelper.GetUUID();
                                    _InsertRow.LayerIndex = _Layerids.GetInt(_Reader.GetInt32(6));
                                    _InsertRow.Pause = (int)EPause.On;
                                    _InsertRow.Tag = ETagType.INIT;

                                    // The old row is removed or marked before the new row is
                                    // inserted, so both changes land in the same transaction and
                                    // either both stay or both roll back.
                                    if (_DbModel.Tag == ETagType.INIT)
                                    {
                                        _GridAgent.Delete(EDataType.Sublink, _DbModel.UUID);
                                        sublinkDal.SetParameter(_DeleteCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                        sublinkDal.ExecuteNonQuery(_DeleteCommand);
                                    }
                                    else
                                    {
                                        _DbModel.Tag = ETagType.DELETE;
                                        _DbModel.LastUpdateTime = DateTime.Now;
                                        sublinkDal.SetParameter(_UpdateCommand, JW_Sublink._.UUID, _DbModel.UUID);
                                        sublinkDal.SetParameter(_UpdateCommand, _DbModel, _UpdateColumns);
                                        sublinkDal.ExecuteNonQuery(_UpdateCommand);
                                    }
                                    {
                                        sublinkDal.SetParameter(_ParameterInlink1, _InsertRow);
                                        sublinkDal.ExecuteNonQuery(_InsertCommand);
                                        // Only the inserted row is added to the grid and marked in
                                        // the tree. The old row's grid entry is removed only when
                                        // it was INIT.
                                        _GridAgent.Add(EDataType.Sublink, _InsertRow.UUID, _InsertRow.ParentUUID);
                                        _TreeStatus.Add(EDataType.Sublink, _InsertRow.GroupUUID);
                                    }
                                }
                            }
                        }
                    }
                });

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
            catch (Exception _E)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetSDK().Print.Error(_E);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
