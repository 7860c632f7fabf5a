/*
 * Applies batch edits to mobile short sublink rows: pausing, resetting one column, adding under
 * groups, restoring, deleting, and delete-and-re-add. Each public batch method opens a DBHelper
 * with a transaction and splits the selected UUIDs into chunks with TaskSplitHelper. It then
 * processes the chunks with Parallel.ForEach, with every chunk using the helper's one connection.
 * Workers share a cancel flag from TaskCommand, a _TaskResult flag that any item failure clears so
 * the rest stop, and an interlocked progress counter. Afterwards the transaction is rolled back on
 * cancel or failure; otherwise it is committed, then the grid index and tree status factories, and
 * the writer is released in a finally. ParentRestore and MarkOrDeleteRecord instead handle every
 * row under one group, on a connection and factories that the caller owns and commits.
 */
namespace Editor.BLL.EditorDB
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using Editor.BLL.Factory;
    using Editor.Domain.Common;
    using Editor.Domain.Config;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Enum;
    using Editor.Domain.SQL.Model;
    using Editor.DalSQLite.EditorDB;

    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// 修改暂停
        /// </summary>
        /// <param name="aComm">是否取消的回调</param>
        /// <param name="aKey">当前数据工程KEY</param>
        /// <param name="aSelectedUuid">选中的数据UUID</param>
        /// <param name="aData">修改暂停值</param>
        /// <returns>true-成功，false-失败</returns>
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, Editor.Domain.CommEnum.EPause aData)
        {
            // The helper owns the connection and transaction that every worker below shares.
            // BeginTransaction runs before the try, so the finally that releases the writer covers
            // only what follows it.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Tree status is committed only after the database commit returns. This method adds no
            // entries of its own to it.
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // A cancel seen here returns false before any row is read or written, so no
                // rollback is called. The finally still releases the writer.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // ReaderToModel fills only these three fields of each fresh model. The update
                // below binds values that were either read here or set before binding.
                Editor.Domain.SQL.Model.SqlColumn[] _SelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                {
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName }
                };
                // Columns written by the update are a column name taken from the string table, Tag
                // and LastUpdateTime. Tag is written back exactly as it was read.
                string[] _UpdateColumns = new string[] { StringTable.StringTable.GetString(23806), Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, Editor.Domain.EditorDB.JW_MobileShortSublinks.LastUpdateTime };
                // One timestamp for the whole batch, so every row updated by this call gets the
                // same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                // Progress is measured against the number of selected UUIDs. For example, 250
                // UUIDs report from 1/250 up to 250/250 when nothing stops early.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // Cleared by any worker whose item throws. Every worker checks it before each
                // item, so one failure stops the other chunks at their next item and leads to a
                // rollback.
                bool _TaskResult = true;
                // TaskSplitHelper cuts the selection into chunks based on EditorConfig.TaskCount.
                // Each chunk is walked sequentially inside one parallel body, and chunks run
                // concurrently against the helper's connection.
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _Uuids =>
                {
                    foreach (var _UUID in _Uuids)
                    {
                        // Checked before each item, so a cancel or another chunk's failure ends
                        // this chunk without issuing further selects.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        DateTime _Time = DateTime.Now;
                        DBKey _DBKey = aKey;
                        DbConnection _Conn = null;
                        DbCommand _SelectCommand = null;
                        DbCommand _UpdateCommand = null;
                        DbDataReader _DataReader = null;
                        try
                        {
                            // Every item works on the helper's connection, inside its
                            // transaction.
                            _Conn = _DBHelper.Conn;
                            // The select and update commands are built per UUID. The select
                            // filters on UUID equality and returns the three columns listed above.
                            _SelectCommand = MobileShortSublinksDal.GetSelectCommand(_Conn, new List<SqlWhere> { MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _UUID) }, null, null, _SelectColumns);
                            _UpdateCommand = MobileShortSublinksDal.GetUpdateCommand(_Conn, _UUID, _UpdateColumns);
                            _DataReader = MobileShortSublinksDal.ExecuteReader(_SelectCommand);
                            // A UUID with no matching row updates nothing, but is still counted in
                            // progress below.
                            if (_DataReader != null)
                            {
                                if (_DataReader.Read())
                                {
                                    // Re-checked after the select. The break leaves this chunk's
                                    // loop, the finally still disposes the reader and commands,
                                    // and this item is not counted.
                                    if (aComm.IsCancel || !_TaskResult)
                                    {
                                        break;
                                    }
                                    Editor.Domain.EditorDB.MMobileShortSublinks _Data = new Editor.Domain.EditorDB.MMobileShortSublinks();
                                    ReaderToModel(_DataReader, _Data, _SelectColumns);
                                    // Only the pause value and timestamp change on the model. Tag
                                    // and GroupUUID keep the values just read.
                                    _Data.Pause = aData;
                                    _Data.LastUpdateTime = _UpdateTime;
                                    // The UUID parameter is bound from the row that was read. The
                                    // next call binds the listed update columns from the model.
                                    MobileShortSublinksDal.SetParameter(_UpdateCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                    MobileShortSublinksDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns);
                                    MobileShortSublinksDal.ExecuteNonQuery(_UpdateCommand);
                                }
                            }
                        }
                        catch (Exception _Ex)
                        {
                            // The exception is logged rather than rethrown, so Parallel.ForEach
                            // still completes and the cleared flag drives the rollback after it.
                            _TaskResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                        }
                        finally
                        {
                            // The reader and commands are disposed; the connection stays the
                            // helper's.
                            _DataReader?.Close();
                            _DataReader?.Dispose();
                            _SelectCommand?.Dispose();
                            _UpdateCommand?.Dispose();
                        }
                        // Interlocked keeps the shared counter consistent across chunks. The value
                        // read for the report may already include increments from other chunks, so
                        // reports can arrive out of order.
                        System.Threading.Interlocked.Increment(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // Reached once all chunks finish. Because the chunks share one transaction, a
                // cancel or any item failure rolls back every row written by any chunk.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The tree status factory commits only after the database commit returns. If
                // Commit throws, the catch rolls back and the factory is never committed.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _Ex)
            {
                // Handles failures outside the per-item handlers, such as in splitting, in the
                // parallel loop itself, or in Commit.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
            finally
            {
                // Runs on every return from inside the try, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 恢复默认
        /// </summary>
        /// <param name="aComm">是否取消的回调</param>
        /// <param name="aKey">当前数据工程KEY</param>
        /// <param name="aSelectedUuid">选中的数据UUID</param>
        /// <param name="aData">恢复默认值</param>
        /// <param name="aColumn">恢复默认字段</param>
        /// <returns>true-成功，false-失败</returns>
        public static bool EditDefault(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData, string aColumn)
        {
            // Same transaction layout as EditPause: one helper connection and transaction for all
            // chunks, with the writer released in the finally.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // Early cancel returns false before any write, so there is nothing to roll back.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Columns updated for each row are the caller's aColumn, Tag, a column name from
                // the string table, and LastUpdateTime.
                List<string> _UpdateColumns = new List<string>() { aColumn, Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, StringTable.StringTable.GetString(19160), Editor.Domain.EditorDB.JW_MobileShortSublinks.LastUpdateTime };
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), _Uuids =>
                {
                    foreach (var _UUID in _Uuids)
                    {
                        // Stops this chunk at the next item after a cancel or after a failure in
                        // any chunk.
                        if (aComm.IsCancel||!_TaskResult)
                        {
                            break;
                        }
                        DateTime _Time = DateTime.Now;
                        DBKey _DBKey = aKey;
                        DbConnection _Conn = null;
                        DbCommand _Command = null;
                        try
                        {
                            // GetByIndex reads the row by UUID on the helper's connection. Its
                            // values supply the parameters for the listed update columns.
                            Editor.Domain.EditorDB.MMobileShortSublinks _Data = GetByIndex(_DBHelper.Conn, _UUID);
                            _Conn = _DBHelper.Conn;
                            // The update targets the UUID of the row just read. The column list is
                            // turned into an array for the data layer.
                            _Command  = MobileShortSublinksDal.GetUpdateCommand(_Conn, _Data.UUID, _UpdateColumns.ToArray());
                            // aColumn is bound to the caller's value first. The following call
                            // then binds parameters for the listed columns from the row model.
                            MobileShortSublinksDal.SetParameter(_Command, aColumn, aData);
                            MobileShortSublinksDal.SetParameter(_Command, _Data, _UpdateColumns.ToArray());
                            MobileShortSublinksDal.ExecuteNonQuery(_Command);
                        }
                        catch (Exception _Ex)
                        {
                            // Logged and swallowed, so the loop completes and the cleared flag
                            // triggers the rollback.
                            _TaskResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                        }
                        finally
                        {
                            _Command?.Dispose();
                        }
                        // Counted whether the item succeeded or threw, because this runs after the
                        // catch.
                        System.Threading.Interlocked.Increment(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // A single failed item or a cancel rolls back the whole batch.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Only tree status is committed here; this method uses no grid index factory.
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _Ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="aComm">是否取消的回调</param>
        /// <param name="aKey">当前数据工程KEY</param>
        /// <param name="aParents">待添加的数据的父节点UUID列表</param>
        /// <param name="aData">新增的数据</param>
        /// <returns>true-成功，false-失败</returns>
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, Editor.Domain.EditorDB.MMobileShortSublinks aData)
        {
            // 打开数据库
            DBHelper _DBHelper = new DBHelper(aKey);
            // The transaction is opened first. Grid index and tree status entries are buffered in
            // the two factories and committed only after the database commit.
            _DBHelper.BeginTransaction();
            // Collects grid index entries for the newly inserted rows.
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // Cancelled before any insert, so false is returned with nothing written.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Parent group columns read for each non-zero parent: UUID, ID, PlanUUID and
                // PlanID. They are handed to CommonAddEdit with the select command.
                Editor.Domain.SQL.Model.SqlColumn[] _ParentSelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                {
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_Group.UUID, TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_Group.ID, TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_Group.PlanUUID, TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_Group.PlanID, TableName = Editor.Domain.EditorDB.JW_Group.TableName }
                };
                // Progress counts parents, not inserted rows. A zero parent can insert several
                // rows but still advances progress by one.
                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), _Parents =>
                {
                    // Every chunk starts from the same aData reference. CommonAddEdit receives
                    // this local by ref, so it may replace the model this chunk continues with.
                    Editor.Domain.EditorDB.MMobileShortSublinks _Data = aData;
                    // Holds the parent that CommonAddEdit resolved most recently in this chunk;
                    // null marks a failure.
                    Editor.Domain.EditorDB.MGroup _Parent = null;
                    foreach (long _Uuid in _Parents)
                    {
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        DateTime _Time = DateTime.Now;
                        DBKey _DBKey = aKey;
                        DbConnection _Conn = null;
                        DbCommand _ParentCommand = null;
                        DbCommand _Command = null;
                        try
                        {
                            // Parent UUID 0 means top-level insertion. Every model in
                            // NeeValidationList is inserted directly, with no group lookup.
                            if (_Uuid == 0)
                            {
                                // One insert command is reused for every listed model, with its
                                // parameters rebound for each.
                                _Command = MobileShortSublinksDal.GetInsertCommand(_DBHelper.Conn);
                                foreach (Editor.Domain.EditorDB.MMobileShortSublinks _Sub in _Data.NeeValidationList)
                                {
                                    // The UUID is reset to 0, then replaced by a new one from
                                    // GuidFactory only when IsGenerateUUIDWhenNew is set.
                                    // Otherwise the model is inserted with UUID 0.
                                    _Sub.UUID = 0;
                                    if (_Sub.IsGenerateUUIDWhenNew) _Sub.UUID = GuidFactory.GetGuid(aKey);
                                    // Validation runs after the UUID is assigned and before the
                                    // insert. Any exception from it lands in the catch below and
                                    // fails the batch.
                                    ValidateEntityProperty(aKey, _Sub);
                                    // Top-level items are inserted with GroupUUID 0, then get
                                    // their grid entry.
                                    _Sub.GroupUUID = 0;
                                    MobileShortSublinksDal.SetParameter(_Command, _Sub);
                                    MobileShortSublinksDal.ExecuteNonQuery(_Command);
                                    // The grid entry is keyed by group 0 and the model's UUID.
                                    _GridAgent.Add(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Sub.GroupUUID, _Sub.UUID);//添加状态
                                    // Records a tree status change under group 0.
                                    _TreeStatus.Add(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, 0);
                                }
                            }
                            else
                            {
                                // For a non-zero parent, the group is selected by UUID. That
                                // select and a prepared insert command are passed to
                                // CommonAddEdit, which does the lookup and insert.
                                _Conn = _DBHelper.Conn;
                                _ParentCommand = _DalIGroup.GetSelectCommand(_Conn, new List<SqlWhere> { _DalIGroup.GetWhereEqual(ESqlConnectionSign.And, Editor.Domain.EditorDB.JW_Group.UUID, _Uuid) }, null, null, _ParentSelectColumns);
                                _Command = MobileShortSublinksDal.GetInsertCommand(_Conn);
                                _Parent = CommonAddEdit<Editor.Domain.EditorDB.MGroup>(_ParentCommand, _Command, _Uuid, ref _Data, aKey, _ParentSelectColumns, _GridAgent, _TreeStatus);
                                // A null parent fails the batch. The break ends this chunk after
                                // the finally disposes both commands, and this parent is not
                                // counted.
                                if (_Parent == null)
                                {
                                    _TaskResult = false;
                                    break;
                                }
                            }
                        }
                        catch (Exception _Ex)
                        {
                            // Logged and swallowed so the other chunks stop on the cleared flag
                            // and the batch rolls back.
                            _TaskResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                        }
                        finally
                        {
                            // Both commands are disposed for each parent. _ParentCommand stays
                            // null on the zero-parent path.
                            _Command?.Dispose();
                            _ParentCommand?.Dispose();
                        }
                        // Counted once per parent, including parents whose insert threw.
                        System.Threading.Interlocked.Increment(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                    
                });
                // Any failed parent or a cancel rolls back every insert made by every chunk.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits first, then the grid index, then tree status. Neither
                // factory commits unless the database commit returns.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _Ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 恢复
        /// </summary>
        /// <param name="aComm">是否取消的回调</param>
        /// <param name="aKey">当前数据工程KEY</param>
        /// <param name="aSelectUuids">选择的UUID数据列表</param>
        /// <returns>true-成功，false-失败</returns>
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // Same transaction layout as the other batch methods, with both grid index and tree
            // status factories.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // Cancelled before any row is touched.
                if (aComm.IsCancel)
                {
                    return false;
                }
                // Only UUID, GroupUUID and Tag are needed to choose between removing and restoring
                // a row.
                Editor.Domain.SQL.Model.SqlColumn[] _SelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                {
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName }
                };
                // Used as a thread-safe set of the groups touched by this batch, so the repeat
                // check runs once per distinct group. For example, rows in groups 5, 5 and 9 leave
                // keys 5 and 9.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), _Uuids =>
                {
                    foreach (var _UUID in _Uuids)
                    {
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        DateTime _Time = DateTime.Now;
                        DBKey _DBKey = aKey;
                        DbConnection _Conn = null;
                        DbCommand _SelectCommand = null;
                        DbCommand _RestoreCommand = null;
                        DbCommand _DeleteCommand = null;
                        DbDataReader _DataReader = null;
                        try
                        {
                            _Conn = _DBHelper.Conn;
                            _SelectCommand = MobileShortSublinksDal.GetSelectCommand(_Conn, new List<SqlWhere> { MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _UUID) }, null, null, _SelectColumns);
                            // Restore and delete commands are both prepared for the UUID; the
                            // row's Tag decides which one runs.
                            _RestoreCommand = MobileShortSublinksDal.GetRestoreCommand(_Conn, _UUID);
                            _DeleteCommand = MobileShortSublinksDal.GetDeleteCommand(_Conn, _UUID);
                            _DataReader = MobileShortSublinksDal.ExecuteReader(_SelectCommand);
                            // A UUID with no row does nothing and is still counted in progress.
                            if (_DataReader != null && _DataReader.Read())
                            {
                                Editor.Domain.EditorDB.MMobileShortSublinks _Data = new Editor.Domain.EditorDB.MMobileShortSublinks();
                                ReaderToModel(_DataReader, _Data, _SelectColumns);
                                // A row tagged Add is removed entirely, together with its grid
                                // index entry. Any other tag runs the restore command instead.
                                if (_Data.Tag == Editor.Domain.CommEnum.ETagType.Add)
                                {
                                    _GridAgent.Delete(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Data.UUID);
                                    MobileShortSublinksDal.SetParameter(_DeleteCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    MobileShortSublinksDal.SetParameter(_RestoreCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                    MobileShortSublinksDal.ExecuteNonQuery(_RestoreCommand);
                                }
                                // Recorded after either branch, so the group is rechecked and its
                                // tree status marked whether the row was removed or restored.
                                _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;
                                _TreeStatus.Add(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Data.GroupUUID);
                            }
                        }
                        catch (Exception _Ex)
                        {
                            _TaskResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                        }
                        finally
                        {
                            _DataReader?.Close();
                            _DataReader?.Dispose();
                            _SelectCommand?.Dispose();
                            _RestoreCommand?.Dispose();
                            _DeleteCommand?.Dispose();
                        }
                        // Counted for found rows, missing rows and failed rows alike.
                        System.Threading.Interlocked.Increment(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // Runs only when IgnoreRepeatCheck is 0 and at least one row was found.
                // RepeatValid runs on the shared connection inside the open transaction, before
                // the cancel and failure check.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                // Cancel or any failed item rolls back every chunk's deletes and restores.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Database first, then the grid index and tree status factories.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _Ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 恢复删除
        /// </summary>
        /// <param name="aComm">是否取消的回调</param>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aKey">当前数据工程KEY</param>
        /// <param name="aGridAgent">网格工厂</param>
        /// <param name="aTreeStatus">树状态工厂</param>
        /// <param name="aUUID">子数据UUID</param>
        /// <returns>true-成功，false-失败</returns>
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, Editor.BLL.Factory.GridIndexFactory aGridAgent, Factory.TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            // Works inside the caller's connection and transaction. There is no BeginTransaction,
            // Commit or Rollback here, and the caller's grid and tree factories are left
            // uncommitted for the caller.
            try
            {
                // Cancelled before the group's rows are read.
                if (aComm.IsCancel)
                {
                    return false;
                }
                Editor.Domain.SQL.Model.SqlColumn[] _SelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                {
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName }
                };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // Matches every row whose GroupUUID equals aUUID, so all rows under that group are
                // handled.
                SqlWhere _Where = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, aUUID);
                _Wheres.Add(_Where);
                DbCommand _SelectCommand = MobileShortSublinksDal.GetSelectCommand(aConn, _Wheres, null, null, _SelectColumns);
                // Built once with UUID 0; the UUID parameter is rebound for each row before
                // execution.
                DbCommand _RestoreCommand = MobileShortSublinksDal.GetRestoreCommand(aConn, 0);
                DbCommand _DeleteCommand = MobileShortSublinksDal.GetDeleteCommand(aConn, 0);
                // The using disposes the reader, including on the early cancel return inside the
                // loop.
                using (DbDataReader _DataReader = MobileShortSublinksDal.ExecuteReader(_SelectCommand))
                {
                    if (_DataReader != null)
                    {
                        // Rows are handled one at a time on this thread while the reader stays
                        // open. Removes and restores execute on the same connection as the open
                        // reader.
                        while (_DataReader.Read())
                        {
                            // A cancel mid-loop returns false. Rows already removed or restored
                            // remain in the caller's transaction for the caller to roll back or
                            // keep.
                            if (aComm.IsCancel)
                            {
                                return false;
                            }
                            Editor.Domain.EditorDB.MMobileShortSublinks _Data = new Editor.Domain.EditorDB.MMobileShortSublinks();
                            ReaderToModel(_DataReader, _Data, _SelectColumns);
                            // Same rule as Restore: rows tagged Add are deleted with their grid
                            // entry, and all others run the restore command.
                            if (_Data.Tag == Editor.Domain.CommEnum.ETagType.Add)
                            {
                                aGridAgent.Delete(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Data.UUID);
                                MobileShortSublinksDal.SetParameter(_DeleteCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                MobileShortSublinksDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                MobileShortSublinksDal.SetParameter(_RestoreCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                MobileShortSublinksDal.ExecuteNonQuery(_RestoreCommand);
                            }
                            // Every row here carries GroupUUID aUUID, so the set ends up holding
                            // at most that one key.
                            _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;
                            aTreeStatus.Add(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Data.GroupUUID);
                        }
                    }
                }
                // The repeat check runs only when IgnoreRepeatCheck is 0 and the group had at
                // least one row.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                // Also true when the group has no rows at all.
                return true;
            }
            catch (Exception _Ex)
            {
                // Exceptions are logged and turned into false; the caller decides whether to roll
                // back.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="aComm">是否取消的回调</param>
        /// <param name="aKey">当前数据工程KEY</param>
        /// <param name="aSelectUuids">选择的UUID数据列表</param>
        /// <returns>true-成功，false-失败</returns>
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // Same transaction layout as Restore, with both grid index and tree status factories.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // Cancelled before any row is touched.
                if (aComm.IsCancel)
                {
                    return false;
                }
                Editor.Domain.SQL.Model.SqlColumn[] _SelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                {
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName }
                };
                // Marking a row as deleted writes only Tag and LastUpdateTime.
                string[] _UpdateColumns = new string[] { Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, Editor.Domain.EditorDB.JW_MobileShortSublinks.LastUpdateTime  }; //删除的修改字段
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // Thread-safe set of the distinct groups that processed rows belong to, used for
                // the repeat check after the loop.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), _Uuids =>
                {
                    foreach (var _UUID in _Uuids)
                    {
                        if(aComm.IsCancel||!_TaskResult)
                        {
                            break;
                        }
                        DateTime _Time = DateTime.Now;
                        DBKey _DBKey = aKey;
                        DbConnection _Conn = null;
                        DbCommand _SelectCommand = null;
                        DbCommand _UpdateCommand = null;
                        DbCommand _DeleteCommand = null;
                        DbDataReader _DataReader = null;
                        try
                        {
                            _Conn = _DBHelper.Conn;
                            // Select, update and delete commands are prepared per UUID; the row's
                            // Tag picks between update and delete.
                            _SelectCommand = MobileShortSublinksDal.GetSelectCommand(_Conn, new List<SqlWhere> { MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _UUID) }, null, null, _SelectColumns);
                            _UpdateCommand = MobileShortSublinksDal.GetUpdateCommand(_Conn, _UUID, _UpdateColumns);
                            _DeleteCommand = MobileShortSublinksDal.GetDeleteCommand(_Conn, _UUID);
                            _DataReader = MobileShortSublinksDal.ExecuteReader(_SelectCommand);
                            // A UUID with no row changes nothing and is still counted.
                            if (_DataReader != null)
                            {
                                if (_DataReader.Read())
                                {
                                    // Re-checked after the select. The break ends this chunk, the
                                    // finally disposes the reader and the update and delete
                                    // commands, and the item is not counted.
                                    if (aComm.IsCancel || !_TaskResult)
                                    {
                                        break;
                                    }
                                    Editor.Domain.EditorDB.MMobileShortSublinks _Data = new Editor.Domain.EditorDB.MMobileShortSublinks();
                                    ReaderToModel(_DataReader, _Data, _SelectColumns);
                                    // Rows tagged Add are removed outright with their grid entry.
                                    // Other rows are kept and marked Delete.
                                    if (_Data.Tag == Editor.Domain.CommEnum.ETagType.Add)
                                    {
                                        _GridAgent.Delete(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Data.UUID);
                                        MobileShortSublinksDal.SetParameter(_DeleteCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                        MobileShortSublinksDal.ExecuteNonQuery(_DeleteCommand);
                                    }
                                    else
                                    {
                                        _Data.Tag = Editor.Domain.CommEnum.ETagType.Delete;
                                        // The timestamp is taken per row, unlike EditPause, which
                                        // stamps the whole batch with one time.
                                        _Data.LastUpdateTime = DateTime.Now;
                                        MobileShortSublinksDal.SetParameter(_UpdateCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                        MobileShortSublinksDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns);
                                        MobileShortSublinksDal.ExecuteNonQuery(_UpdateCommand);
                                    }
                                    // Recorded for both branches, so every group that lost or
                                    // marked a row is rechecked and its tree status updated.
                                    _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;
                                    _TreeStatus.Add(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Data.GroupUUID);
                                }
                            }
                        }
                        catch (Exception _Ex)
                        {
                            // Logged and swallowed; the cleared flag stops the other chunks and
                            // leads to rollback.
                            _TaskResult = false;
                            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                        }
                        finally
                        {
                            _DataReader?.Close();
                            _DataReader?.Dispose();
                            _UpdateCommand?.Dispose();
                            _DeleteCommand?.Dispose();
                        }
                        System.Threading.Interlocked.Increment(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // Repeat check over the distinct groups of processed rows, run before the commit
                // or rollback decision.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                // Cancel or any failed item rolls back all removals and Delete marks.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // Factories commit only after the database commit returns.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _Ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 子数据方法->删除
        /// </summary>
        /// <param name="aComm">是否取消的回调</param>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aKey">当前数据工程KEY</param>
        /// <param name="aGridAgent">网格工厂</param>
        /// <param name="aTreeStatus">树状态工厂</param>
        /// <param name="aUUID">子数据UUID</param>
        /// <returns>true-成功，false-失败</returns>
        internal static bool MarkOrDeleteRecord(TaskCommand aComm, DbConnection aConn, DBKey aKey, Factory.GridIndexFactory aGridAgent, Factory.TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            // Group-level counterpart of Delete. It runs on the caller's connection and factories,
            // with no transaction control of its own.
            try
            {
                // Cancelled before the group's rows are read.
                if (aComm.IsCancel)
                {
                    return false;
                }
                Editor.Domain.SQL.Model.SqlColumn[] _SelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                {
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName }
                };
                string[] _UpdateColumns = new string[] { Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, Editor.Domain.EditorDB.JW_MobileShortSublinks.LastUpdateTime  }; //删除的修改字段
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // Matches every row whose GroupUUID equals aUUID.
                SqlWhere _Where = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, aUUID);
                _Wheres.Add(_Where);
                DbCommand _SelectCommand = MobileShortSublinksDal.GetSelectCommand(aConn, _Wheres, null, null, _SelectColumns);
                // Update and delete commands are built once with UUID 0 and rebound to each row's
                // UUID before execution.
                DbCommand _UpdateCommand = MobileShortSublinksDal.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand _DeleteCommand = MobileShortSublinksDal.GetDeleteCommand(aConn, 0);
                using (DbDataReader _DataReader = MobileShortSublinksDal.ExecuteReader(_SelectCommand))
                {
                    if (_DataReader != null)
                    {
                        while (_DataReader.Read())
                        {
                            // A cancel mid-loop returns false, leaving already processed rows in
                            // the caller's transaction.
                            if (aComm.IsCancel)
                            {
                                return false;
                            }
                            Editor.Domain.EditorDB.MMobileShortSublinks _Data = new Editor.Domain.EditorDB.MMobileShortSublinks();
                            ReaderToModel(_DataReader, _Data, _SelectColumns);
                            // Rows tagged Add are deleted together with their grid entry. Others
                            // are marked Delete with a fresh timestamp.
                            if (_Data.Tag == Editor.Domain.CommEnum.ETagType.Add)
                            {
                                aGridAgent.Delete(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Data.UUID);
                                MobileShortSublinksDal.SetParameter(_DeleteCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                MobileShortSublinksDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                _Data.Tag = Editor.Domain.CommEnum.ETagType.Delete;
                                _Data.LastUpdateTime = DateTime.Now;
                                MobileShortSublinksDal.SetParameter(_UpdateCommand, Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, _Data.UUID);
                                MobileShortSublinksDal.SetParameter(_UpdateCommand, _Data, _UpdateColumns);
                                MobileShortSublinksDal.ExecuteNonQuery(_UpdateCommand);
                            }
                            // All rows here share GroupUUID aUUID, so the set holds at most that
                            // key.
                            _ParentDic[_Data.GroupUUID] = _Data.GroupUUID;
                            aTreeStatus.Add(Editor.Domain.CommEnum.EDataType.MobileShortSublinks, _Data.GroupUUID);
                        }
                    }
                }

                // Runs only when IgnoreRepeatCheck is 0 and the group had at least one row.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }


                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }

                // Also true when the group has no rows.
                return true;
            }
            catch (Exception _Ex)
            {
                // Logged and turned into false; rollback is left to the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
        }

        /// <summary>
        /// 删除，重新添加
        /// </summary>
        /// <param name="aComm">是否取消的回调</param>
        /// <param name="aKey">当前数据工程KEY</param>
        /// <param name="aSelectUuids">选择的UUID数据列表</param>
        /// <returns>true-成功，false-失败</returns>
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey,List<long> aSelectUuids)
        {
            // Same transaction layout as Delete. The shared connection and both factories are
            // passed to the per-UUID overload.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            Factory.GridIndexFactory _GridAgent = new Factory.GridIndexFactory(aKey);
            Factory.TreeEditStatusFactory _TreeStatus = new Factory.TreeEditStatusFactory(aKey);
            try
            {
                // Cancelled before any UUID is processed.
                if (aComm.IsCancel)
                {
                    return false;
                }
                Editor.Domain.SQL.Model.SqlColumn[] _SelectColumns = new Editor.Domain.SQL.Model.SqlColumn[]
                {
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.UUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.GroupUUID, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName },
                    new Editor.Domain.SQL.Model.SqlColumn() { ColumnName = Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, TableName = Editor.Domain.EditorDB.JW_MobileShortSublinks.TableName }
                };
                // Passed to no call in this method; the per-UUID overload receives only the
                // connection, key, factories and UUID.
                string[] _UpdateColumns = new string[] { Editor.Domain.EditorDB.JW_MobileShortSublinks.Tag, Editor.Domain.EditorDB.JW_MobileShortSublinks.LastUpdateTime  };
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                // Each chunk walks its UUIDs sequentially, while chunks run concurrently against
                // the helper's connection.
                System.Threading.Tasks.Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), _Uuids =>
                {
                    foreach (var _UUID in _Uuids)
                    {
                        // Stops this chunk after a cancel or another chunk's failure.
                        if (aComm.IsCancel || !_TaskResult)
                        {
                            break;
                        }
                        // Each UUID is handed to the DeleteReAdd overload that takes the shared
                        // connection and factories. A false result fails the whole batch and ends
                        // this chunk.
                        if (!DeleteReAdd(aComm, _DBHelper.Conn, aKey, _GridAgent,_TreeStatus, _UUID))
                        {
                            _TaskResult = false;
                            break;
                        }
                        // Unlike the other batch methods, only successful items advance progress,
                        // because a failure breaks out before this increment.
                        System.Threading.Interlocked.Increment(ref _TaskCurrentCount);
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                // A cancel or any false result rolls back everything the overload wrote for every
                // UUID.
                if (aComm.IsCancel || !_TaskResult)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commits first, then the grid index and tree status, which the
                // overload filled through the shared factories.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
            }
            catch (Exception _Ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
