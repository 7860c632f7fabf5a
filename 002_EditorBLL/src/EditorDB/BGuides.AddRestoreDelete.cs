/*
 * Applies batch edits to rows of the guides table inside one database transaction. EditPause,
 * EditDefault, Add, Restore, Delete and DeleteReAdd each open a DBHelper transaction and split the
 * incoming identifiers into sub-lists by EditorConfig.TaskCount. They process those sub-lists in
 * parallel on the helper's shared connection, reading a row's UUID, GroupUUID and Tag before
 * changing it. Group UUIDs of touched rows go to a TreeEditStatusFactory, and row insertions or
 * removals go to a GridIndexFactory. Both agents are committed only after the database commit,
 * while cancellation or an exception rolls back. ParentRestore and SoftDeleteParent run on a
 * caller's connection and agents and leave committing to that caller.
 */
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Data.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 出口业务类
    /// </summary>
    public partial class BGuides
    {
        /// <summary>
        /// 挂起|取消挂起出口
        /// </summary>
        /// <param name="aComm">任务控制符</param>
        /// <param name="aKey">数据库入口</param>
        /// <param name="aSelectedUuid">当前选中列表数据标识</param>
        /// <param name="aData">挂起状态</param>
        /// <returns>执行结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, Domain.CommEnum.EPause aData)
        {
            // The helper and its transaction exist before the try block, so the catch can roll
            // back and the finally can call ReleaseWriter on every later exit.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Collects the group UUIDs of edited rows; nothing it holds is applied until its
            // Commit runs after the database commit.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Returns false before any statement runs; the finally block still releases the
                // writer.
                if (aComm.IsCancel) { return (false); }

                // Only these three columns are read, so the model filled by ReaderToModel carries
                // just UUID, GroupUUID and Tag; every other field keeps its default.
                SqlColumn[] _SelectColumns = new SqlColumn[] { 
                    new SqlColumn{ColumnName = JW_Guides.UUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.GroupUUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.Tag, TableName = JW_Guides.TableName}
                };
                // The update writes only these three columns, so the defaulted fields of the
                // partially loaded model never reach the database.
                string[] _UpdateColumns = new string[] { JW_Guides.Pause, JW_Guides.Tag, JW_Guides.LastUpdateTime };
                // One timestamp is taken for the whole batch, so every row changed by this call
                // gets the same LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;

                // Progress is measured in selected identifiers, not in rows returned by the reads.
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Each sub-list becomes one Parallel.ForEach body, and each body builds its own
                // commands.
                List<List<long>> _lstLsts = TaskSplitHelper<long>.SplitCollectionsByPer((aSelectedUuid), EditorConfig.TaskCount);
                Parallel.ForEach(_lstLsts, _Lst =>
                {
                    // All parallel bodies take the same connection from the helper, so their
                    // statements belong to the single transaction begun above.
                    DbConnection _Conn = _DBHelper.Conn;
                    DbCommand _SelectCommand = guidesDal.GetSelectCommand(_Conn, null, null, null, _SelectColumns);
                    // Built once per sub-list and reused for every row in it; its parameters are
                    // overwritten before each execution.
                    DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(guidesDal, _Conn, _UpdateColumns);

                    int _PerSplitCou = 0;
                    int _PerTotalCou = _Lst.Count;
                    foreach (long _Uuid in _Lst)
                    {
                        //检测任务是否取消
                        if (aComm.IsCancel || !_TaskResult) { return; }
                        _PerSplitCou++;
                        _TaskCurrentCount++;
                        // Progress is reported before the row is read and again after it has been
                        // handled.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                        // Matches rows whose UUID equals the current identifier; the command is
                        // rebuilt with this filter for every identifier.
                        SqlWhere _Where = guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.UUID, _Uuid);
                        _SelectCommand = guidesDal.GetSelectCommand(_Conn, new List<SqlWhere> { _Where }, null, null, _SelectColumns);
                        using (DbDataReader _Reader = guidesDal.ExecuteReader(_SelectCommand))
                        {
                            // A null reader skips this identifier without an error or a second
                            // progress report.
                            if (_Reader == null) { continue; }

                            while (_Reader.Read())
                            {
                                //检测任务是否取消
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                // A fresh model per row keeps values from one row out of the next.
                                MGuides _Model = new MGuides();
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                // Example: with aData equal to enable, a row tagged Add keeps Add
                                // and any other tag becomes Update. In every case the tag then
                                // passes through BGroup.EditedTag before Pause and LastUpdateTime
                                // are set.
                                if (aData == Domain.CommEnum.EPause.enable)
                                {
                                    //追回
                                    if (_Model.Tag != Domain.CommEnum.ETagType.Add)
                                    {
                                        _Model.Tag = Domain.CommEnum.ETagType.Update;
                                    }
                                }
                                //数据状态（新增的行仍为新增）
                                _Model.Tag = BGroup.EditedTag(_Model.Tag);
                                //挂接状态
                                _Model.Pause = aData;
                                //最后更新时间
                                _Model.LastUpdateTime = _UpdateTime;

                                // The UUID parameter selects the target row, then the model
                                // supplies the values for Pause, Tag and LastUpdateTime.
                                guidesDal.SetParameter(_UpdateCommand, JW_Guides.UUID, _Model.UUID);
                                guidesDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);

                                // The change is visible only inside the open transaction until
                                // Commit succeeds.
                                guidesDal.ExecuteNonQuery(_UpdateCommand);

                                //树标识
                                _TreeStatus.Add(Domain.CommEnum.EDataType.Guides, _Model.GroupUUID);
                            }
                        }

                        // Second report for the same identifier, after its rows have been written.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });

                //检测任务是否取消
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return (false); }

                // The database commits first; if it throws, control goes to the catch before the
                // tree marks are committed.
                _DBHelper.Commit();
                _TreeStatus.Commit();

                return (true);
            }
            catch (Exception ex)
            {
                // Rolls back the updates of every sub-list, because they all ran in the one
                // transaction, then logs the error and reports failure.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return (false);
            }
            finally
            {
                // Runs on every exit, including the early return on cancellation.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 恢复|取消恢复默认|数据合并
        /// </summary>
        /// <param name="aComm">任务控制符</param>
        /// <param name="aKey">数据库入口</param>
        /// <param name="aSelectedUuid">当前选中列表数据标识</param>
        /// <param name="aData">源1,源2,合并,全部更新,更新跳过</param>
        /// <param name="aColumn">字段名称</param>
        /// <returns>执行结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDefault(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData, string aColumn)
        {
            // Same transaction pattern as EditPause: one helper and one transaction for all
            // parallel sub-lists.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return (false); }

                // The caller's column is written together with Tag, Pause and LastUpdateTime. The
                // same list is handed to CalcContent so it knows which column to fill.
                List<string> _UpdateColumns = new List<string>() { 
                    aColumn, 
                    JW_Guides.Tag,
                    JW_Guides.Pause,
                    JW_Guides.LastUpdateTime
                };
                // Shared timestamp for every row in this call.
                DateTime _UpdateTime = DateTime.Now;

                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Sub-lists are sized from EditorConfig.TaskCount, as in the other batch methods.
                List<List<long>> _lstLsts = TaskSplitHelper<long>.SplitCollectionsByPer((aSelectedUuid), EditorConfig.TaskCount);
                Parallel.ForEach(_lstLsts, _Lst =>
                {
                    DbConnection _Conn = _DBHelper.Conn;
                    // One update command per sub-list, covering the four column names.
                    DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(guidesDal, _Conn, _UpdateColumns.ToArray());

                    int _PerSplitCou = 0;
                    int _PerTotalCou = _Lst.Count;

                    foreach (long _Uuid in _Lst)
                    {
                        //检测任务是否取消
                        if (aComm.IsCancel || !_TaskResult) { return; }
                        _PerSplitCou++;
                        _TaskCurrentCount++;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                        // Starts from a model with only UUID set. CalcContent receives it by ref
                        // together with aData and the column list, and may fill or replace it.
                        MGuides _RModel = new MGuides();
                        _RModel.UUID = _Uuid;
                        CalcContent(aKey, aData, _Uuid, ref _RModel, _UpdateColumns.ToArray());
                        //标签
                        _RModel.Tag = ETagType.Update;
                        //最后更新时间
                        _RModel.LastUpdateTime = _UpdateTime;
                        //挂接状态
                        _RModel.Pause = Domain.CommEnum.EPause.enable;

                        SqlWhere _Where = guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.UUID, _Uuid);
                        // The row is not read first, so the values bound here come from
                        // CalcContent and the assignments above. Whatever the stored tag was,
                        // including Add, it is written as Update, and Pause is written as enable.
                        guidesDal.SetParameter(_UpdateCommand, _RModel, _UpdateColumns.ToArray());
                        guidesDal.SetParameter(_UpdateCommand, JW_Guides.UUID, _Uuid);
                        // The GroupUUID used for the tree mark below is whatever CalcContent left
                        // in _RModel, because this method reads nothing back.
                        guidesDal.ExecuteNonQuery(_UpdateCommand);

                        //树标识
                        _TreeStatus.Add(Domain.CommEnum.EDataType.Guides, _RModel.GroupUUID);

                        // Reports the identifier again once its update has run.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                //检测任务是否取消
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return (false); }

                // Commits the database before the tree marks, as in EditPause.
                _DBHelper.Commit();
                _TreeStatus.Commit();

                return (true);
            }
            catch (Exception ex)
            {
                // Undoes all sub-lists' updates together, logs the error and returns false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return (false);
            }
            finally
            {
                // Writer release happens whether the method succeeded, was cancelled or threw.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 新增-传入父级标识
        /// </summary>
        /// <param name="aComm">任务控制符</param>
        /// <param name="aKey">数据库入口</param>
        /// <param name="aParents">修改父级标识集合</param>
        /// <param name="aData">新添加引擎</param>
        /// <returns>执行结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, MGuides aData)
        {
            // Add also needs a grid agent, handed to Content with the tree agent for every parent
            // row.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                if (aComm.IsCancel) { return (false); }

                // Parent rows come from the group table. These five columns are the only values
                // the parent model carries into Content.
                SqlColumn[] _ParentSelectColumns = new SqlColumn[] { 
                    new SqlColumn{ColumnName = Domain.EditorDB.JW_Group.UUID, TableName = Domain.EditorDB.JW_Group.TableName},
                    new SqlColumn{ColumnName = Domain.EditorDB.JW_Group.ID, TableName = Domain.EditorDB.JW_Group.TableName},
                    new SqlColumn{ColumnName = Domain.EditorDB.JW_Group.PlanUUID, TableName = Domain.EditorDB.JW_Group.TableName},
                    new SqlColumn{ColumnName = Domain.EditorDB.JW_Group.PlanID, TableName = Domain.EditorDB.JW_Group.TableName},
                    new SqlColumn{ColumnName = Domain.EditorDB.JW_Group.Tag, TableName = Domain.EditorDB.JW_Group.TableName},
                };

                // Progress counts parent identifiers, so one parent counts once however many rows
                // it matches.
                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Parents are split into sub-lists and processed in parallel like the selections
                // in the other methods.
                List<List<long>> _lstLsts = TaskSplitHelper<long>.SplitCollectionsByPer((aParents), EditorConfig.TaskCount);
                Parallel.ForEach(_lstLsts, _Lst =>
                {
                    DbConnection _Conn = _DBHelper.Conn;
                    // Per-sub-list command on the shared connection; it is rebuilt below with a
                    // filter for each parent.
                    DbCommand _ParentSelectCommand = Factory.DalFactory.EditorDB.Group.GetSelectCommand(_Conn, null, null, null, _ParentSelectColumns);

                    int _PerSplitCou = 0;
                    int _PerTotalCou = _Lst.Count;

                    foreach (long _Uuid in _Lst)
                    {
                        //检测任务是否取消
                        if (aComm.IsCancel || !_TaskResult) { return; }
                        _PerSplitCou++;
                        _TaskCurrentCount++;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);


                        // Matches group rows whose UUID equals the current parent identifier.
                        SqlWhere _Where = Factory.DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And,
                        Domain.EditorDB.JW_Group.UUID, _Uuid);
                        _ParentSelectCommand = Factory.DalFactory.EditorDB.Group.GetSelectCommand(_Conn, new List<SqlWhere> { _Where }, null, null, _ParentSelectColumns);
                        using (DbDataReader _Reader = Factory.DalFactory.EditorDB.Group.ExecuteReader(_ParentSelectCommand))
                        {
                            // A parent whose read gives no reader is skipped without error.
                            if (_Reader == null) { continue; }

                            while (_Reader.Read())
                            {
                                //检测任务是否取消
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                // The parent model holds only the five selected columns.
                                Domain.EditorDB.MGroup _PModel = new Domain.EditorDB.MGroup();
                                BGroup.ReaderToModel(_Reader, _PModel, _ParentSelectColumns);

                                // Each matching parent row gets its own result of CopyOf(aData) in
                                // a local, and Content receives that local and the parent model by
                                // ref. Example: three matching parents lead to three CopyOf calls
                                // and three Content calls.
                                MGuides _Data = CopyOf(aData);
                                Content(aKey, _GridAgent, _TreeStatus, ref _Data, ref _PModel);
                            }
                        }

                        // Reports the parent again after its rows have been handled.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                //检测任务是否取消
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return (false); }

                // Database first, then the grid index, then the tree marks; a throw from the
                // database commit leaves both agents uncommitted.
                _DBHelper.Commit();
                //网格
                _GridAgent.Commit();
                _TreeStatus.Commit();

                return (true);
            }
            catch (Exception ex)
            {
                // Rolls back every row Content wrote during this call, logs the error and returns
                // false.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return (false);
            }
            finally
            {
                // Releases the writer on all paths.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 还原|取消还原-传入选中集
        /// </summary>
        /// <param name="aComm">任务控制符</param>
        /// <param name="aKey">数据库入口</param>
        /// <param name="aSelectUuids">当前选中列表数据标识</param>
        /// <returns>执行结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // Restore shares one transaction, grid agent and tree agent with every ParentRestore
            // call it makes.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Cancellation before any work returns false; the finally block still releases the
                // writer.
                if (aComm.IsCancel) { return (false); }

                SqlColumn[] _SelectColumns = new SqlColumn[] { 
                    new SqlColumn{ColumnName = JW_Guides.UUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.GroupUUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.Tag, TableName = JW_Guides.TableName}
                };

                // Used as a thread-safe set: each identifier whose ParentRestore returned true is
                // stored as both key and value, so duplicates collapse.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // Progress total is the number of selected identifiers.
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Sub-lists run in parallel on the shared connection.
                List<List<long>> _lstLsts = TaskSplitHelper<long>.SplitCollectionsByPer((aSelectUuids), EditorConfig.TaskCount);
                // Each sub-list checks for cancellation before it starts any identifier.
                Parallel.ForEach(_lstLsts, _Lst =>
                {
                    //检测任务是否取消
                    if (aComm.IsCancel || !_TaskResult) { return; }

                    // Handed to ParentRestore, so its deletes and restores join this transaction.
                    DbConnection _Conn = _DBHelper.Conn;

                    int _PerSplitCou = 0;
                    int _PerTotalCou = _Lst.Count;

                    foreach (long _Uuid in _Lst)
                    {
                        // Passing JW_Guides.UUID makes ParentRestore match the guide itself
                        // instead of every guide in a group. A false result comes from
                        // cancellation or a logged exception. If the task is not cancelled, the
                        // loop moves on to the next identifier.
                        if (BGuides.ParentRestore(aComm, _Conn, aKey, _GridAgent, _TreeStatus, _Uuid, JW_Guides.UUID) == false)
                        {
                            //检测任务是否取消
                            if (aComm.IsCancel || !_TaskResult) { return; }
                        }
                        else
                        {
                            // Only successfully processed identifiers reach the repeat check
                            // below.
                            _ParentDic[_Uuid] = _Uuid;
                        }

                        // Progress advances for every identifier, whether ParentRestore succeeded
                        // or not.
                        _PerSplitCou++;
                        _TaskCurrentCount++;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });
                //重复检查
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // Runs after all sub-lists finish and before the cancellation check, on the
                    // helper's connection. Its work is therefore committed or rolled back with
                    // everything else. It receives guide UUIDs here, while ParentRestore passes
                    // group UUIDs on its own.
                    BGuides.RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }
                //检测任务是否取消
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return (false); }

                // Commits the database, then the grid removals and tree marks queued by
                // ParentRestore.
                _DBHelper.Commit();
                //网格
                _GridAgent.Commit();
                _TreeStatus.Commit();

                return (true);
            }
            catch (Exception ex)
            {
                // One rollback covers every ParentRestore call, since they all shared this
                // transaction.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return (false);
            }
            finally
            {
                // Writer release on all paths.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 还原|取消还原-传入单项标识
        /// </summary>
        /// <param name="aComm">任务控制符</param>
        /// <param name="aConn">数据库连入</param>
        /// <param name="aKey">数据库入口</param>
        /// <param name="aGridAgent">网格代理</param>
        /// <param name="aTreeStatus">树代理</param>
        /// <param name="aUUID">标识</param>
        /// <param name="aColumn">标识所在的列：单元（GroupUUID，默认）或攻略本身（UUID）</param>
        /// <returns>执行结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID, string aColumn = JW_Guides.GroupUUID)
        {
            // Opens no transaction of its own; every statement runs on aConn, so committing or
            // rolling back is the caller's job.
            try
            {
                // Cancellation before any statement returns false without touching rows.
                if (aComm.IsCancel) { return (false); }

                SqlColumn[] _SelectColumns = new SqlColumn[] {
                    new SqlColumn{ColumnName = JW_Guides.UUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.GroupUUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.Tag, TableName = JW_Guides.TableName}
                };

                // Local set of group UUIDs of the rows handled here, used for the repeat check at
                // the end.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // aColumn decides the match. Example: the default GroupUUID with aUUID 42 handles
                // every guide whose group is 42. Restore passes UUID, so only the guide with that
                // UUID is handled.
                SqlWhere _WhereUuid = guidesDal.GetWhereEqual(ESqlConnectionSign.And, aColumn, aUUID);
                _Wheres.Add(_WhereUuid);

                DbCommand _SelectCommand = guidesDal.GetSelectCommand(aConn, _Wheres, null, null, _SelectColumns);
                // The restore command's column list is built by reflection from JW_Guides. Every
                // public field there must be static and hold a string, or GetValue(null) or the
                // cast throws inside the try and the method returns false.
                DbCommand _RestoreCommand = ExtendAdRows.RestoreCommand(guidesDal, aConn, JW_Guides.TableName, typeof(JW_Guides).GetFields().Select(aField => (string)aField.GetValue(null)));
                // Delete command reused for every row tagged Add.
                DbCommand _DeleteCommand = ExtendAdRows.DeleteCommand(guidesDal, aConn);

                using (DbDataReader _Reader = guidesDal.ExecuteReader(_SelectCommand))
                {
                    // With no reader, nothing is processed; the repeat check is skipped because
                    // the set is empty, and the method returns true.
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            //检测任务是否取消
                            if (aComm.IsCancel) { return (false); }

                            MGuides _Model = new MGuides();
                            ReaderToModel(_Reader, _Model, _SelectColumns);

                            // A row tagged Add is removed outright, both its grid entry and the
                            // row itself. A row with any other tag goes to the restore command
                            // keyed on its UUID.
                            if (_Model.Tag == ETagType.Add)
                            {
                                //索引
                                aGridAgent.Delete(Domain.CommEnum.EDataType.Guides, _Model.UUID);
                                //删除
                                guidesDal.SetParameter(_DeleteCommand, JW_Guides.UUID, _Model.UUID);
                                // Physical delete inside the caller's transaction.
                                guidesDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                //还原
                                guidesDal.SetParameter(_RestoreCommand, JW_Guides.UUID, _Model.UUID);
                                // Restore keyed on this row's UUID only.
                                guidesDal.ExecuteNonQuery(_RestoreCommand);
                            }

                            //重复检查
                            _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                            //树标识
                            aTreeStatus.Add(Domain.CommEnum.EDataType.Guides, _Model.GroupUUID);
                        }
                    }
                }

                //重复检查
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // Skipped when IgnoreRepeatCheck is nonzero or when no row was read; otherwise
                    // runs on the same connection with the collected group UUIDs.
                    BGuides.RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                // Returning true tells Restore to count this identifier in its own repeat check.
                return (true);
            }
            catch (Exception ex)
            {
                // The error is only logged; nothing is rolled back here, so earlier statements
                // stay in the caller's transaction.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return (false);
            }
        }

        /// <summary>
        /// 删除|取消删除
        /// </summary>
        /// <param name="aComm">任务控制符</param>
        /// <param name="aKey">数据库入口</param>
        /// <param name="aSelectUuids">当前选中列表数据标识</param>
        /// <returns>执行结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // Delete shares one transaction and both agents across all parallel sub-lists.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Early cancellation returns false before any row is read.
                if (aComm.IsCancel) { return (false); }

                SqlColumn[] _SelectColumns = new SqlColumn[] {
                    new SqlColumn{ColumnName = JW_Guides.UUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.GroupUUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.Tag, TableName = JW_Guides.TableName}
                };
                // A soft delete writes only Tag and LastUpdateTime.
                string[] _UpdateColumns = new string[] { JW_Guides.Tag, JW_Guides.LastUpdateTime };

                // Thread-safe set of the group UUIDs of rows deleted by any sub-list.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                // Progress total is the number of selected identifiers.
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Parallel processing of the selection, as in the other batch methods.
                List<List<long>> _lstLsts = TaskSplitHelper<long>.SplitCollectionsByPer((aSelectUuids), EditorConfig.TaskCount);
                Parallel.ForEach(_lstLsts, _Lst =>
                {
                    DbConnection _Conn = _DBHelper.Conn;
                    // Placeholder select that is rebuilt with a UUID filter for each identifier.
                    DbCommand _SelectCommand = guidesDal.GetSelectCommand(_Conn, null, null, null, _SelectColumns);
                    // Update command for soft deletes, shared by all rows of this sub-list.
                    DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(guidesDal, _Conn, _UpdateColumns);
                    // Delete command for rows tagged Add, shared by all rows of this sub-list.
                    DbCommand _DeleteCommand = ExtendAdRows.DeleteCommand(guidesDal, _Conn);

                    int _PerSplitCou = 0;
                    int _PerTotalCou = _Lst.Count;

                    foreach (long _Uuid in _Lst)
                    {
                        //检测任务是否取消
                        if (aComm.IsCancel || !_TaskResult) { return; }
                        _PerSplitCou++;
                        _TaskCurrentCount++;
                        // Progress is reported once per identifier, before its rows are read.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                        // Filters the read to the current identifier.
                        SqlWhere _Where = guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.UUID, _Uuid);
                        _SelectCommand = guidesDal.GetSelectCommand(_Conn, new List<SqlWhere> { _Where }, null, null, _SelectColumns);
                        using (DbDataReader _Reader = guidesDal.ExecuteReader(_SelectCommand))
                        {
                            // Null reader: the identifier is skipped.
                            if (_Reader == null) { continue; }

                            while (_Reader.Read())
                            {
                                //检测任务是否取消
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                // Fresh model per row holding only the three selected columns.
                                MGuides _Model = new MGuides();
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                // Rows tagged Add are physically deleted and dropped from the grid
                                // index; any other tag becomes Delete. Example: a selection with
                                // one Add row and one Update row removes the first and marks the
                                // second.
                                if (_Model.Tag == ETagType.Add)
                                {
                                    //索引
                                    _GridAgent.Delete(Domain.CommEnum.EDataType.Guides, _Model.UUID);
                                    //删除
                                    guidesDal.SetParameter(_DeleteCommand, JW_Guides.UUID, _Model.UUID);
                                    // Physical delete inside the shared transaction.
                                    guidesDal.ExecuteNonQuery(_DeleteCommand);
                                }
                                else
                                {
                                    //改变编辑状态
                                    _Model.Tag = ETagType.Delete;
                                    //改变最后修改日期
                                    _Model.LastUpdateTime = DateTime.Now;
                                    //更新
                                    guidesDal.SetParameter(_UpdateCommand, JW_Guides.UUID, _Uuid);
                                    // LastUpdateTime here is taken per row, so rows of one call
                                    // can differ, unlike EditPause and EditDefault.
                                    guidesDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);
                                    // Soft delete keyed on the UUID parameter set just above.
                                    guidesDal.ExecuteNonQuery(_UpdateCommand);
                                }

                                //重复检查
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                                //树标识
                                _TreeStatus.Add(Domain.CommEnum.EDataType.Guides, _Model.GroupUUID);
                            }
                        }
                    }
                });

                //重复检查
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // Runs after all sub-lists and before the cancellation check, so its work
                    // shares the transaction's outcome.
                    BGuides.RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                //检测任务是否取消
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return (false); }

                // Commit order is database, grid index, then tree marks.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();

                return (true);
            }
            catch (Exception ex)
            {
                // One rollback undoes soft and physical deletes alike, then the error is logged.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return (false);
            }
            finally
            {
                // Writer release on all paths.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 删除|取消删除
        /// </summary>
        /// <param name="aComm">任务控制符</param>
        /// <param name="aConn">数据库连入</param>
        /// <param name="aKey">数据库入口</param>
        /// <param name="aGridAgent">网格代理</param>
        /// <param name="aTreeStatus">树代理</param>
        /// <param name="aUUID">标识</param>
        /// <returns>执行结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool SoftDeleteParent(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            // Group-level delete: every guide whose GroupUUID equals aUUID is handled on the
            // caller's connection, and committing is left to the caller.
            try
            {
                // Cancellation before the read returns false with nothing changed.
                if (aComm.IsCancel) { return (false); }

                SqlColumn[] _SelectColumns = new SqlColumn[] {
                    new SqlColumn{ColumnName = JW_Guides.UUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.GroupUUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.Tag, TableName = JW_Guides.TableName}
                };
                // Only Tag and LastUpdateTime are written for a soft delete.
                string[] _UpdateColumns = new string[]{ JW_Guides.Tag, JW_Guides.LastUpdateTime };

                // Collects the group UUIDs of touched rows for the repeat check.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // Matches on GroupUUID, so one call can handle many guides.
                SqlWhere _WhereUuid = guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.GroupUUID, aUUID);
                _Wheres.Add(_WhereUuid);

                // Select, update and delete commands are each built once and reused for every row.
                DbCommand _SelectCommand = guidesDal.GetSelectCommand(aConn, _Wheres, null, null, _SelectColumns);
                DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(guidesDal, aConn, _UpdateColumns);
                DbCommand _DeleteCommand = ExtendAdRows.DeleteCommand(guidesDal, aConn);

                using (DbDataReader _Reader = guidesDal.ExecuteReader(_SelectCommand))
                {
                    // A null reader leaves the set empty, and the method returns true.
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            //检测任务是否取消
                            if (aComm.IsCancel) { return (false); }

                            MGuides _Model = new MGuides();
                            ReaderToModel(_Reader, _Model, _SelectColumns);

                            // Same rule as Delete: a row tagged Add is removed with its grid
                            // entry, and any other row is marked Delete with the current time.
                            if (_Model.Tag == ETagType.Add)
                            {
                                //索引
                                aGridAgent.Delete(Domain.CommEnum.EDataType.Guides, _Model.UUID);
                                //删除
                                guidesDal.SetParameter(_DeleteCommand, JW_Guides.UUID, _Model.UUID);
                                // Physical delete in the caller's transaction.
                                guidesDal.ExecuteNonQuery(_DeleteCommand);
                            }
                            else
                            {
                                //改变编辑状态
                                _Model.Tag = ETagType.Delete;
                                //改变最后修改日期
                                _Model.LastUpdateTime = DateTime.Now;
                                //更新
                                guidesDal.SetParameter(_UpdateCommand, JW_Guides.UUID, _Model.UUID);
                                // The model supplies the new Tag and timestamp for the row chosen
                                // by the UUID parameter above.
                                guidesDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);
                                guidesDal.ExecuteNonQuery(_UpdateCommand);
                            }

                            //重复检查
                            _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;

                            //树标识
                            aTreeStatus.Add(Domain.CommEnum.EDataType.Guides, _Model.GroupUUID);
                        }
                    }
                }

                //重复检查
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    // Skipped when IgnoreRepeatCheck is nonzero or no row was read.
                    BGuides.RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    BGuides.RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                // True lets the caller continue; the caller commits or rolls back.
                return (true);
            }
            catch (Exception ex)
            {
                // Logs and returns false without rolling back, leaving earlier statements to the
                // caller's transaction.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return (false);
            }
        }

        /// <summary>
        /// 删除并新增|取消删除并新增
        /// </summary>
        /// <param name="aComm">任务控制符</param>
        /// <param name="aKey">数据库入口</param>
        /// <param name="aSelectUuids">当前选中列表数据标识</param>
        /// <returns>执行结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            // DeleteReAdd shares one transaction and both agents across all sub-lists.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Early cancellation returns false before any read.
                if (aComm.IsCancel) { return (false); }

                SqlColumn[] _SelectColumns = new SqlColumn[] { 
                    new SqlColumn{ColumnName = JW_Guides.UUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.GroupUUID, TableName = JW_Guides.TableName},
                    new SqlColumn{ColumnName = JW_Guides.Tag, TableName = JW_Guides.TableName}
                };
                // The soft delete of the source writes only Tag and LastUpdateTime.
                string[] _UpdateColumns = new string[] { JW_Guides.Tag, JW_Guides.LastUpdateTime };

                // Progress total is the number of selected identifiers.
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                // Parallel processing per sub-list, as in Delete.
                List<List<long>> _lstLsts = TaskSplitHelper<long>.SplitCollectionsByPer((aSelectUuids), EditorConfig.TaskCount);
                Parallel.ForEach(_lstLsts, _Lst =>
                {
                    DbConnection _Conn = _DBHelper.Conn;
                    DbCommand _SelectCommand = guidesDal.GetSelectCommand(_Conn, null, null, null, _SelectColumns);
                    // Update command reused for every source row in this sub-list.
                    DbCommand _UpdateCommand = ExtendAdRows.UpdateCommand(guidesDal, _Conn, _UpdateColumns);

                    int _PerSplitCou = 0;
                    int _PerTotalCou = _Lst.Count;
                    foreach (long _Uuid in _Lst)
                    {
                        //检测任务是否取消
                        if (aComm.IsCancel || !_TaskResult) { return; }
                        _PerSplitCou++;
                        _TaskCurrentCount++;
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                        // Filters the read to the current identifier.
                        SqlWhere _Where = guidesDal.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.UUID, _Uuid);
                        _SelectCommand = guidesDal.GetSelectCommand(_Conn, new List<SqlWhere> { _Where }, null, null, _SelectColumns);
                        using (DbDataReader _Reader = guidesDal.ExecuteReader(_SelectCommand))
                        {
                            // Null reader: the identifier is skipped.
                            if (_Reader == null) { continue; }

                            while (_Reader.Read())
                            {
                                //检测任务是否取消
                                if (aComm.IsCancel || !_TaskResult) { return; }

                                // Fresh model per row holding UUID, GroupUUID and Tag.
                                MGuides _Model = new MGuides();
                                ReaderToModel(_Reader, _Model, _SelectColumns);

                                // Every matched row is marked Delete whatever its tag, including
                                // Add. Unlike Delete, no row is physically removed here.
                                _Model.Tag = ETagType.Delete;
                                _Model.LastUpdateTime = DateTime.Now;
                                guidesDal.SetParameter(_UpdateCommand, JW_Guides.UUID, _Model.UUID);
                                guidesDal.SetParameter(_UpdateCommand, _Model, _UpdateColumns);
                                // The source row's soft delete runs before the copy, inside the
                                // same transaction.
                                guidesDal.ExecuteNonQuery(_UpdateCommand);

                                // The copy gets a fresh UUID from GuidFactory, no online id and
                                // the Add tag. That tag lets a later delete or restore remove the
                                // copy outright instead of restoring it.
                                long _SourceUuid = _Model.UUID;
                                // A new UUID is taken from GuidFactory for each copied row.
                                _Model.UUID = GuidFactory.GetGuid(aKey);
                                _Model.Tag = ETagType.Add;
                                _Model.LastUpdateTime = DateTime.Now;
                                // CopyCommand receives only the source and new UUIDs and runs on
                                // the helper's connection. A rollback therefore removes the copy
                                // and undoes the source's Delete tag together.
                                guidesDal.ExecuteNonQuery(ExtendAdRows.CopyCommand(guidesDal, _DBHelper.Conn, _SourceUuid, _Model.UUID));

                                // The new UUID is added to the grid index, while the original
                                // keeps its entry as a deleted row. Both changes are applied only
                                // when the job commits.
                                _GridAgent.Add(Domain.CommEnum.EDataType.Guides, _Model.GroupUUID, _Model.UUID);
                                // Marks the group of the source and copy for the tree once for
                                // this row.
                                _TreeStatus.Add(Domain.CommEnum.EDataType.Guides, _Model.GroupUUID);
                            }
                        }

                        // Reports the identifier again once its delete and copy have run.
                        aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                    }
                });

                //检测任务是否取消
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return (false); }

                // Commit order is database, grid index, then tree marks.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();

                return (true);
            }
            catch (Exception ex)
            {
                // Rolls back every soft delete and copy of this call, then logs the error.
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return (false);
            }
            finally
            {
                // Writer release on all paths.
                _DBHelper.ReleaseWriter();
            }
        }
    }
}
