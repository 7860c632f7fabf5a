using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Pro.Common.Extend;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.Extend;
using Editor.Domain.Jw_resource;
using Editor.Domain.LOG.Extend;
using Editor.Domain.Model;
using Editor.Domain.SQL.Extend;
using Editor.Domain.SQL.Interface;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.DalInterface.Basic;
using Editor.Domain.Config;
using System.Collections.Concurrent;

namespace Editor.BLL.EditorDB
{
    public partial class BLists
    {
        #region Lists批量修改默认表头

        /// <summary>
        /// Each public action follows one pattern. It opens a single transaction, edits the
        /// selected records in parallel batches, and then either commits everything or rolls
        /// everything back. NoInlining keeps the JIT from folding this method into its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDefault(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData, string aColumn)
        {
            // All batches share this one helper and its transaction. Commit and Rollback therefore
            // apply to every batch's writes together.
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // Tree edit status is committed only after the database commit succeeds. If the
            // transaction is rolled back, the tree status is left as it was.
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A cancel before any work returns false without a rollback. Nothing has been
                // written yet, and the finally block still releases the writer.
                if (aComm.IsCancel)
                    return false;

                // The column list fixes which parameters the update command expects. Besides the
                // edited column, each row gets its tag and its last update user and time.
                List<string> _UpdateColumns = new List<string>() { aColumn, JW_Lists.Comn.Tag, "LastUpdateUser", "LastUpdateTime" };
                // The time is taken once, so every record edited in this call carries the same
                // LastUpdateTime.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                // This flag is shared by all batches. Once any batch sets it to false, batches
                // that have not started yet return at once, and the whole call rolls back.
                bool _TaskResult = true;

                #region 拆分任务

                // The selected ids are split into batches according to EditorConfig.TaskCount, and
                // each batch runs on its own parallel worker. An empty selection runs no batch,
                // commits an empty transaction and returns true.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();

                    try
                    {
                        // A batch that starts after a cancel or after another batch failed does no
                        // work. The check after the loop then decides the rollback.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.GetReader(_UuidsArray.Length);
                        // Connections are requested with the batch size, so the helper can size or
                        // pick them per batch.
                        DbConnection _TempWriteConn = _DBHelper.GetWriter(_UuidsArray.Length);
                        #region 获取父类信息
                        SqlWhere[] _Wheres = new SqlWhere[] { Editor.DalInterface.EditorDB.JW_Lists.GetWhereUuid(_UuidsArray) };
                        // The current rows are read before any update. The history written from
                        // them therefore holds the values as they were before this edit.
                        List<JW_Lists> _ModelList = listDataAccess.GetModelsByWhere(_TempReadConn, _Wheres);
                        #endregion
                        {

                            Editor.DalInterface.EditorDB.JW_Lists_His _ListsHisDal = new Editor.DalInterface.EditorDB.JW_Lists_His();

                            //先添加历史数据
                            _TaskResult = _ListsHisDal.AddHisBy(_TempWriteConn, _ModelList);

                            // Attribute relations of the same records are copied into history as
                            // well, so a later restore can bring back relations together with the
                            // row.
                            SqlWhere _AttributeWhere = Editor.Domain.EditorDB.JW_Attribute_Relation.GetWhereListUUID(_TempReadConn,_UuidsArray);
                            List<JW_Attribute_Relation> _RelationData = Editor.DalInterface.EditorDB.JW_Attribute_Relation.GetModelsByWhere(_TempReadConn, new SqlWhere[] { _AttributeWhere });
                            // The history relation takes GroupUUID and Version from the owning
                            // list row, looked up by ListUUID.
                            List<JW_Attribute_Relation_His> _RelationHisData = _RelationData.Select(x => new JW_Attribute_Relation_His() { GroupUUID = BLists.GetData(_TempReadConn, x.ListUUID).GroupUUID, ProductUUID = x.ProductUUID, ListUUID = x.ListUUID, AttributeCollectUUID = x.AttributeCollectUUID, Version = BLists.GetData(_TempReadConn, x.ListUUID).Version }).ToList();
                            _TaskResult = ListsHisDal.AddHisBy(_TempWriteConn, _RelationHisData);


                            // Updates run on a writer taken from the same helper, so they join the
                            // one transaction.
                            using (DbConnection _WriteConn = _DBHelper.GetWriter())
                            {
                                try
                                {
                                    //获取要执行Update的Command
                                    DbCommand _UpdateCommand = listDataAccess.GetUpdateCommand(_WriteConn, 0, _UpdateColumns.ToArray());

                                    //直接循环设置参数后执行Command
                                    foreach (var item in _UuidList)
                                    {
                                        // This return only leaves the current batch. The cancel is
                                        // seen again after Parallel.ForEach, and there the whole
                                        // transaction is rolled back.
                                        if (aComm.IsCancel)
                                            return;

                                        // One prepared command is reused for the batch, and only
                                        // its parameter values change per record.
                                        listDataAccess.SetParameter(_UpdateCommand, "UUID", item);
                                        switch (aColumn)
                                        {
                                            case JW_Lists.Comn.ListTypeName:
                                                listDataAccess.SetParameter(_UpdateCommand, JW_Lists.Comn.ListTypeName, aData);
                                                break;
                                            default:
                                                listDataAccess.SetParameter(_UpdateCommand, aColumn, aData);
                                                break;
                                        }

                                        // The user name comes from global state. It is read per
                                        // row, but every row in the call is stamped with the same
                                        // time.
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateUser", TORROVIK.GlobalInfo.UserName);
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateTime", _UpdateTime);

                                        //执行
                                        listDataAccess.ExecuteNonQuery(_UpdateCommand);
                                        // The tip is refreshed when the counter before
                                        // incrementing is a multiple of 100. For 250 records the
                                        // tips read 1/250, 101/250 and 201/250.
                                        if (_TaskCurrentCount++ % 100 == 0)
                                            aComm.TaskTips = String.Format("{0}/{1}", _TaskCurrentCount, _TaskTotalCount);
                                    }

                                }
                                catch
                                {
                                    // A failed update marks the whole call as failed. The writer
                                    // is still released below.
                                    _TaskResult = false;
                                }
                                _DBHelper.ReleaseWriter(_WriteConn);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and turned into a false flag instead of escaping
                        // Parallel.ForEach, so the caller gets false and not an
                        // AggregateException.
                        G.Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // The commit happens only if no batch failed and nothing was cancelled. A cancel
                // that arrives during the batches therefore rolls back partial work.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed first and the tree status second, so the tree never
                // reflects edits that were not saved.
                _DBHelper.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                // Anything thrown outside the batches, including by Commit, rolls the whole
                // transaction back.
                _DBHelper.Rollback();
                G.Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            // True is returned only after a successful commit.
            return true;
        }
        #endregion
        #region Lists删除测试用语
        /// <summary>
        /// This follows the same transactional batch pattern as EditDefault. The difference is that
        /// it writes fixed text into the keypoint, quality, label, input and output columns of
        /// every selected record.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDelete5(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                // A cancel before any work returns false with nothing written.
                if (aComm.IsCancel)
                    return false;

                List<string> _UpdateColumns = new List<string>() { 
                    JW_Lists.Comn.KeypointType,
                    JW_Lists.Comn.KeypointName,
                    JW_Lists.Comn.KeypointTags,
                    JW_Lists.Comn.QualityStandard,
                    JW_Lists.Comn.Label,
                    JW_Lists.Comn.InputType,
                    JW_Lists.Comn.InputName,
                    JW_Lists.Comn.InputTags,
                    JW_Lists.Comn.OutputType,
                    JW_Lists.Comn.OutputTags,
                    JW_Lists.Comn.Tag, "LastUpdateUser", "LastUpdateTime" };
                // A single timestamp is used for every record in the call.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();

                    try
                    {
                        // Batches that start after a cancel or a failure skip their work.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.GetReader(_UuidsArray.Length);
                        DbConnection _TempWriteConn = _DBHelper.GetWriter(_UuidsArray.Length);
                        SqlWhere[] _Wheres = new SqlWhere[] { Editor.DalInterface.EditorDB.JW_Lists.GetWhereUuid(_UuidsArray) };
                        // The current values are read before the update, so the history rows hold
                        // what is being overwritten.
                        List<JW_Lists> _ModelList = listDataAccess.GetModelsByWhere(_TempReadConn, _Wheres);
                        {

                            Editor.DalInterface.EditorDB.JW_Lists_His _ListsHisDal = new Editor.DalInterface.EditorDB.JW_Lists_His();

                            //先添加历史数据
                            _TaskResult = _ListsHisDal.AddHisBy(_TempWriteConn, _ModelList);

                            // Relation history is kept alongside the row history, taking GroupUUID
                            // and Version from each relation's list row.
                            SqlWhere _AttributeWhere = Editor.Domain.EditorDB.JW_Attribute_Relation.GetWhereListUUID(_TempReadConn, _UuidsArray);
                            List<JW_Attribute_Relation> _RelationData = Editor.DalInterface.EditorDB.JW_Attribute_Relation.GetModelsByWhere(_TempReadConn, new SqlWhere[] { _AttributeWhere });
                            List<JW_Attribute_Relation_His> _RelationHisData = _RelationData.Select(x => new JW_Attribute_Relation_His() { GroupUUID = BLists.GetData(_TempReadConn, x.ListUUID).GroupUUID, ProductUUID = x.ProductUUID, ListUUID = x.ListUUID, AttributeCollectUUID = x.AttributeCollectUUID,Version=BLists.GetData(_TempReadConn,x.ListUUID).Version}).ToList();
                            _TaskResult = ListsHisDal.AddHisBy(_TempWriteConn, _RelationHisData);


                            using (DbConnection _WriteConn = _DBHelper.GetWriter())
                            {
                                try
                                {
                                    //获取要执行Update的Command
                                    DbCommand _UpdateCommand = listDataAccess.GetUpdateCommand(_WriteConn, 0, _UpdateColumns.ToArray());

                                    //直接循环设置参数后执行Command
                                    foreach (var item in _UuidList)
                                    {
                                        // This return ends only this batch. The check after the
                                        // loop rolls back the whole transaction.
                                        if (aComm.IsCancel)
                                            return;

                                        listDataAccess.SetParameter(_UpdateCommand, "UUID", item);
                                        listDataAccess.SetParameter(_UpdateCommand, "KeypointType", "测试用途编辑");
                                        listDataAccess.SetParameter(_UpdateCommand, "KeypointName", "测试用途");
                                        listDataAccess.SetParameter(_UpdateCommand, "KeypointTags", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "QualityStandard", "测试标杆");
                                        listDataAccess.SetParameter(_UpdateCommand, "Label", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputType", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputName", "系统回收测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputTags", "测试测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "OutputType", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "OutputTags", "测试");

                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateUser", TORROVIK.GlobalInfo.UserName);
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateTime", _UpdateTime);

                                        //执行
                                        listDataAccess.ExecuteNonQuery(_UpdateCommand);
                                        // The progress tip is updated on every 100th record,
                                        // counted across all batches.
                                        if (_TaskCurrentCount++ % 100 == 0)
                                            aComm.TaskTips = String.Format("{0}/{1}", _TaskCurrentCount, _TaskTotalCount);
                                    }

                                }
                                catch
                                {
                                    _TaskResult = false;
                                }
                                _DBHelper.ReleaseWriter(_WriteConn);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        G.Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // Nothing is committed if any batch failed or the call was cancelled.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database commit comes before the tree status commit.
                _DBHelper.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                G.Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        /// <summary>
        /// This works like EditDelete5 but only writes fixed text into the input and output
        /// columns, together with the tag and update stamp.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDelete6(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;

                List<string> _UpdateColumns = new List<string>() { 
                    JW_Lists.Comn.InputType,
                    JW_Lists.Comn.InputName,
                    JW_Lists.Comn.InputTags,
                    JW_Lists.Comn.OutputType,
                    JW_Lists.Comn.OutputTags,
                    JW_Lists.Comn.Tag, "LastUpdateUser", "LastUpdateTime" };
                // All edited rows share this timestamp.
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();
                    try
                    {
                        // Later batches are skipped once another batch has failed or the call has
                        // been cancelled.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.GetReader(_UuidsArray.Length);
                        DbConnection _TempWriteConn = _DBHelper.GetWriter(_UuidsArray.Length);
                        SqlWhere[] _Wheres = new SqlWhere[] { Editor.DalInterface.EditorDB.JW_Lists.GetWhereUuid(_UuidsArray) };
                        // The rows are read before the update so the history entry keeps the prior
                        // values.
                        List<JW_Lists> _ModelList = listDataAccess.GetModelsByWhere(_TempReadConn, _Wheres);
                        {

                            Editor.DalInterface.EditorDB.JW_Lists_His _ListsHisDal = new Editor.DalInterface.EditorDB.JW_Lists_His();

                            //先添加历史数据
                            _TaskResult = _ListsHisDal.AddHisBy(_TempWriteConn, _ModelList);

                            SqlWhere _AttributeWhere = Editor.Domain.EditorDB.JW_Attribute_Relation.GetWhereListUUID(_TempReadConn,_UuidsArray);
                            List<JW_Attribute_Relation> _RelationData = Editor.DalInterface.EditorDB.JW_Attribute_Relation.GetModelsByWhere(_TempReadConn, new SqlWhere[] { _AttributeWhere });
                            List<JW_Attribute_Relation_His> _RelationHisData = _RelationData.Select(x => new JW_Attribute_Relation_His() { GroupUUID = BLists.GetData(_TempReadConn, x.ListUUID).GroupUUID, ProductUUID = x.ProductUUID, ListUUID = x.ListUUID, AttributeCollectUUID = x.AttributeCollectUUID, Version = BLists.GetData(_TempReadConn, x.ListUUID).Version }).ToList();
                            _TaskResult = ListsHisDal.AddHisBy(_TempWriteConn, _RelationHisData);


                            using (DbConnection _WriteConn = _DBHelper.GetWriter())
                            {
                                try
                                {
                                    //获取要执行Update的Command
                                    DbCommand _UpdateCommand = listDataAccess.GetUpdateCommand(_WriteConn, 0, _UpdateColumns.ToArray());

                                    //直接循环设置参数后执行Command
                                    foreach (var item in _UuidList)
                                    {
                                        // A cancel leaves this batch early. The final check then
                                        // rolls the whole transaction back.
                                        if (aComm.IsCancel)
                                            return;

                                        listDataAccess.SetParameter(_UpdateCommand, "UUID", item);
                                        listDataAccess.SetParameter(_UpdateCommand, "InputType", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputName", "系统编辑测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "InputTags", "测试测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "OutputType", "测试");
                                        listDataAccess.SetParameter(_UpdateCommand, "OutputTags", "测试");

                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateUser", TORROVIK.GlobalInfo.UserName);
                                        listDataAccess.SetParameter(_UpdateCommand, "LastUpdateTime", _UpdateTime);

                                        //执行
                                        listDataAccess.ExecuteNonQuery(_UpdateCommand);
                                        if (_TaskCurrentCount++ % 100 == 0)
                                            aComm.TaskTips = String.Format("{0}/{1}", _TaskCurrentCount, _TaskTotalCount);
                                    }

                                }
                                catch
                                {
                                    _TaskResult = false;
                                }
                                _DBHelper.ReleaseWriter(_WriteConn);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        G.Print.Error(ex);
                        _TaskResult = false;
                    }
                });

                #endregion

                // Failure or cancel in any batch rolls back every batch.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                _DBHelper.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                G.Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        #endregion
        #region 新建参数

        /// <summary>
        /// Adds one new list record under each given group. The group rows are then written back in
        /// the same transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey,List<long> aParents, Editor.Domain.EditorDB.MLists aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            // The grid index factory collects index changes and commits them only after the
            // database commit.
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;
                // Only these group columns are selected when the parents are read.
                SqlColumn[] _ParentSelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = Editor.Domain.EditorDB.JW_Group.Comn.UUID,TableName=Editor.Domain.EditorDB.JW_Group.TableName},
                    new SqlColumn(){ColumnName = Editor.Domain.EditorDB.JW_Group.Comn.GroupTags,TableName=Editor.Domain.EditorDB.JW_Group.TableName},
                    new SqlColumn(){ColumnName = Editor.Domain.EditorDB.JW_Group.Comn.GroupName,TableName = Editor.Domain.EditorDB.JW_Group.TableName },
                    new SqlColumn(){ColumnName=Editor.Domain.EditorDB.JW_Group.Comn.GroupCreateTime,TableName=Editor.Domain.EditorDB.JW_Group.TableName}

                };
                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务

                // Parent ids are split into batches the same way as record ids in the edit
                // actions.
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();
                    try
                    {
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.GetReader(_UuidsArray.Length);
                        DbConnection _TempWriteConn = _DBHelper.GetWriter(_UuidsArray.Length);

                        //数据写入父类和父类历史改动
                        {
                            SqlWhere[] _Wheres = new SqlWhere[] { Editor.Domain.EditorDB.JW_Group.GetWhereUuid(_UuidsArray) };
                            // Only groups that exist are returned. An id with no matching group
                            // adds no record and raises no error.
                            List<JW_Group> _ModelList = Editor.DalInterface.EditorDB.JW_Group.GetModelsByWhere(_TempReadConn, _Wheres, null, null, _ParentSelectColumns);

                            foreach (JW_Group _Model in _ModelList)
                            {
                                // Each new record gets a fresh id from IDAgent and copies
                                // GroupUUID, Version and ILSCode from its group.
                                JW_Lists _ListsData = new JW_Lists { UUID = IDAgent.NextGuid(), GroupUUID = _Model.UUID, Version = _Model.Version, ILSCode = _Model.ILSCode };
                                Editor.DalInterface.EditorDB.JW_Lists.Add(_TempWriteConn, _ListsData);

                            }
                            // The groups are written back after their child records are added,
                            // within the same transaction.
                            Editor.DalInterface.EditorDB.JW_Group.UpdateModelList(_TempWriteConn, _ModelList);

                        }
                    }
                    catch (Exception ex)
                    {
                        G.Print.Error(ex);
                        _TaskResult = false;
                    }
                    finally
                    {
                        // Each batch releases its reader and writer in finally, whether it
                        // succeeded or threw.
                        _DBHelper.ReleaseReader();
                        _DBHelper.ReleaseWriter();
                    }
                });

                #endregion

                // Records are kept only if every batch succeeded and the call was not cancelled.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The commit order is database, then grid index, then tree status, so in-memory
                // indexes follow only saved data.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                G.Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }

        #endregion
        #region 还原模块
        /// <summary>
        /// Restores the selected records. A record still tagged Create has no earlier saved state,
        /// so it is deleted outright and dropped from the grid index. Any other record is put back
        /// by the restore command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_Lists.Comn.UUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Comn.GroupUUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Comn.Tag,TableName=JW_Lists.TableName}
                };
                // This dictionary is used as a set of touched group ids. It is concurrent because
                // batches add to it in parallel, and keying by id removes duplicates.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务

                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();
                    try
                    {
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.GetReader(_UuidsArray.Length);
                        DbConnection _TempWriteConn = _DBHelper.GetWriter(_UuidsArray.Length);

                        {

                            //数据删除,先删除或者修改非继承的数据，防止在父类删除之前结束循环，导致父类删除，但是数据不删除，产生脏数据
                            {
                                #region 参数
                                SqlColumn[] _ListsCols = _SelectColumns;
                                List<SqlWhere> _ListsWheres = new List<SqlWhere>();
                                // Only the UUID, group and tag columns are needed to choose
                                // between restore and delete.
                                SqlWhere _ListsWhere = JW_Lists.GetWhereEqual(ESqlConnectionSign.None, JW_Lists.Comn.UUID, _UuidsArray);
                                _ListsWheres.Add(_ListsWhere);
                                DbCommand _ListsCommand = listDataAccess.GetSelectCommand(_TempReadConn, _ListsWheres, null, null, _ListsCols);

                                // Both commands are prepared once per batch on the writer and
                                // reused for each row.
                                DbCommand _DeleteListsCommand = listDataAccess.GetRestoreCommand(_TempWriteConn, 0);
                                DbCommand _ListsDeleteCommand = listDataAccess.GetDeleteCommand(_TempWriteConn, 0);
                                #endregion
                                using (DbDataReader _Reader = listDataAccess.ExecuteReader(_ListsCommand))
                                {
                                    // A null reader is treated as an empty result.
                                    if (_Reader != null)
                                    {
                                        while (_Reader.Read())
                                        {
                                            // A cancel leaves this batch. The check after the loop
                                            // rolls back everything done so far.
                                            if (aComm.IsCancel)
                                                return;
                                            JW_Lists _Model = new JW_Lists();
                                            ReaderToModel(_Reader, _Model, _ListsCols);

                                            // Rows created since the last save are removed,
                                            // because there is no earlier version to restore them
                                            // to.
                                            if (_Model.Tag == ETagType.Create)
                                            {
                                                _GridAgent.Delete(EDataType.Lists, _Model.UUID);
                                                listDataAccess.SetParameter(_ListsDeleteCommand, JW_Lists.Comn.UUID, _Model.UUID);
                                                listDataAccess.ExecuteNonQuery(_ListsDeleteCommand);
                                            }
                                            else
                                            {
                                                listDataAccess.SetParameter(_DeleteListsCommand, JW_Lists.Comn.UUID, _Model.UUID);
                                                listDataAccess.ExecuteNonQuery(_DeleteListsCommand);
                                            }

                                            // The group is recorded so it can be checked for
                                            // duplicates once all batches have finished.
                                            _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                            // The group is marked as edited in the tree status,
                                            // which is committed only with the transaction.
                                            _TreeStatus.Add(EDataType.Lists, _Model.GroupUUID);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        G.Print.Error(ex);
                        _TaskResult = false;
                    }
                    finally { _DBHelper.ReleaseReader(); _DBHelper.ReleaseWriter(); }
                });

                #endregion

                // The duplicate check runs once, after all batches, on the transaction's
                // connection and before commit. It is skipped when IgnoreRepeatCheck is not 0 or
                // when no group was touched.
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Cancel or any batch failure rolls back all restores and deletes.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The grid index and tree status are committed only after the database commit
                // succeeds.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                G.Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        /// <summary>
        /// 父类回退
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentRestore(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                // A cancel returns false before anything is touched.
                if (aComm.IsCancel)
                    return false;

                SqlColumn[] _SelectColumns = 
                {
                    new SqlColumn(){ColumnName = JW_Lists.Comn.UUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Comn.GroupUUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Comn.Tag,TableName=JW_Lists.TableName}
                };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                #region 数据删除,先删除或者修改非继承的数据，防止在父类删除之前结束循环，导致父类删除，但是数据不删除，产生脏数据
                {
                    #region 参数
                    SqlColumn[] _ListsCols = _SelectColumns;
                    List<SqlWhere> _ListsWheres = new List<SqlWhere>();
                    // Rows are selected by GroupUUID, so every record of the group is handled.
                    SqlWhere _ListsWhere = listDataAccess.GetWhereEqual(ESqlConnectionSign.None, JW_Lists.Comn.GroupUUID, aUUID);
                    _ListsWheres.Add(_ListsWhere);
                    DbCommand _ListsCommand = listDataAccess.GetSelectCommand(aConn, _ListsWheres, null, null, _ListsCols);

                    DbCommand _RestoreListsCommand = listDataAccess.GetRestoreCommand(aConn, 0);
                    DbCommand _DeleteListsCommand = listDataAccess.GetDeleteCommand(aConn, 0);
                    #endregion
                    using (DbDataReader _Reader = listDataAccess.ExecuteReader(_ListsCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // A cancel mid-loop returns false with earlier rows already
                                // changed on the caller's connection. The caller must roll back.
                                if (aComm.IsCancel)
                                    return false;
                                MLists _Data = new MLists();
                                ReaderToModel(_Reader, _Data, _ListsCols);
                                JW_Lists _Model = _Data;

                                // Rows still tagged Create are deleted and removed from the grid
                                // index. Other rows are restored.
                                if (_Model.Tag == ETagType.Create)
                                {
                                    aGridAgent.Delete(EDataType.Lists, _Model.UUID);
                                    listDataAccess.SetParameter(_DeleteListsCommand, JW_Lists.Comn.UUID, _Model.UUID);
                                    listDataAccess.ExecuteNonQuery(_DeleteListsCommand);
                                }
                                else
                                {
                                    listDataAccess.SetParameter(_RestoreListsCommand, JW_Lists.Comn.UUID, _Model.UUID);
                                    listDataAccess.ExecuteNonQuery(_RestoreListsCommand);
                                }
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                aTreeStatus.Add(EDataType.Lists, _Model.GroupUUID);
                            }
                        }
                    }
                }
                #endregion
                // Duplicates are checked only for the groups actually touched, and only when
                // IgnoreRepeatCheck is 0.
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false. Rolling back is left to the caller.
                G.Print.Error(ex);
                return false;
            }
        }
        #endregion
        #region 彻底删除
        /// <summary>
        /// Deletes the selected records. A record tagged Create is removed from the table and the
        /// grid index. Any other record stays in the table, and only its tag and LastUpdateTime are
        /// rewritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                if (aComm.IsCancel)
                    return false;
                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_Lists.Comn.UUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Comn.GroupUUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Comn.Tag,TableName=JW_Lists.TableName}
                };
                // Only the tag and update time are written for records that are kept.
                string[] _UpdateColumns = new string[] { JW_Lists.Comn.Tag, JW_Lists.Comn.LastUpdateTime };
                // Touched group ids are collected across parallel batches without duplicates.
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;

                #region 拆分任务
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), (_UuidList) =>
                {
                    long[] _UuidsArray = _UuidList.ToArray();
                    try
                    {
                        // Batches stop early once another batch has failed or the call has been
                        // cancelled.
                        if (aComm.IsCancel || _TaskResult == false)
                            return;
                        //获取表数据库连接
                        DbConnection _TempReadConn = _DBHelper.GetReader(_UuidsArray.Length);
                        DbConnection _TempWriteConn = _DBHelper.GetWriter(_UuidsArray.Length);

                        {

                            //数据删除,先删除或者修改非继承的数据，防止在父类删除之前结束循环，导致父类删除，但是数据不删除，产生脏数据
                            {
                                #region 参数
                                SqlColumn[] _ListsCols = _SelectColumns;
                                List<SqlWhere> _ListsWheres = new List<SqlWhere>();
                                SqlWhere _ListsWhere = JW_Lists.GetWhereEqual(ESqlConnectionSign.None, JW_Lists.Comn.UUID, _UuidsArray);
                                _ListsWheres.Add(_ListsWhere);
                                DbCommand _ListsCommand = listDataAccess.GetSelectCommand(_TempReadConn, _ListsWheres, null, null, _ListsCols);

                                DbCommand _ListsUpdateCommand = listDataAccess.GetUpdateCommand(_TempWriteConn, 0, _UpdateColumns);
                                DbCommand _ListsDeleteCommand = listDataAccess.GetDeleteCommand(_TempWriteConn, 0);
                                #endregion
                                using (DbDataReader _Reader = listDataAccess.ExecuteReader(_ListsCommand))
                                {
                                    if (_Reader != null)
                                    {
                                        while (_Reader.Read())
                                        {
                                            // This return ends only the current batch. The
                                            // rollback is decided after the loop.
                                            if (aComm.IsCancel)
                                                return;
                                            JW_Lists _Model = new JW_Lists();
                                            ReaderToModel(_Reader, _Model, _ListsCols);

                                            // Records created since the last save have nothing to
                                            // keep, so they are removed physically.
                                            if (_Model.Tag == ETagType.Create)
                                            {
                                                _GridAgent.Delete(EDataType.Lists, _Model.UUID);
                                                listDataAccess.SetParameter(_ListsDeleteCommand, JW_Lists.Comn.UUID, _Model.UUID);
                                                listDataAccess.ExecuteNonQuery(_ListsDeleteCommand);
                                            }
                                            else
                                            {
                                                _Model.Tag = ETagType.Update;
                                                // Each kept row takes the current time at the moment
                                                // it is written, not one shared stamp.
                                                _Model.LastUpdateTime = DateTime.Now;
                                                listDataAccess.SetParameter(_ListsUpdateCommand, JW_Lists.Comn.UUID, _Model.UUID);
                                                listDataAccess.SetParameter(_ListsUpdateCommand, _Model, _UpdateColumns);
                                                listDataAccess.ExecuteNonQuery(_ListsUpdateCommand);
                                            }

                                            // The group is recorded for the duplicate check after
                                            // all batches finish.
                                            _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                            _TreeStatus.Add(EDataType.Lists, _Model.GroupUUID);
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (Exception ex)
                    {
                        G.Print.Error(ex);
                        _TaskResult = false;
                    }
                    finally { _DBHelper.ReleaseReader(); _DBHelper.ReleaseWriter(); }
                });

                #endregion

                // The duplicate check runs inside the open transaction before commit, and only
                // when enabled and some group was touched.
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                // Failure or cancel in any batch rolls back every delete and update.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }
                // The database is committed first, then the grid index and tree status.
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                G.Print.Error(ex);
                return false;
            }
            finally
            { _DBHelper.ReleaseWriter(); }
            return true;
        }
        /// <summary>
        /// 父类删除
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RecycleOrDeleteRows(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            try
            {
                // A cancel returns false before any row is changed.
                if (aComm.IsCancel)
                    return false;

                SqlColumn[] _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn(){ColumnName = JW_Lists.Comn.UUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Comn.GroupUUID,TableName=JW_Lists.TableName},
                    new SqlColumn(){ColumnName = JW_Lists.Comn.Tag,TableName=JW_Lists.TableName}
                };
                string[] _UpdateColumns = new string[] { JW_Lists.Comn.Tag, JW_Lists.Comn.LastUpdateTime };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();

                #region 数据删除,先删除或者修改非继承的数据，防止在父类删除之前结束循环，导致父类删除，但是数据不删除，产生脏数据
                {
                    #region 参数
                    SqlColumn[] _ListsCols = _SelectColumns;
                    List<SqlWhere> _ListsWheres = new List<SqlWhere>();
                    // Every record of the given group is selected.
                    SqlWhere _ListsWhere = listDataAccess.GetWhereEqual(ESqlConnectionSign.None, JW_Lists.Comn.GroupUUID, aUUID);
                    _ListsWheres.Add(_ListsWhere);
                    DbCommand _ListsCommand = listDataAccess.GetSelectCommand(aConn, _ListsWheres, null, null, _ListsCols);

                    DbCommand _ListsUpdateCommand = listDataAccess.GetUpdateCommand(aConn, 0, _UpdateColumns);
                    DbCommand _ListsDeleteCommand = listDataAccess.GetDeleteCommand(aConn, 0);
                    #endregion
                    using (DbDataReader _Reader = listDataAccess.ExecuteReader(_ListsCommand))
                    {
                        if (_Reader != null)
                        {
                            while (_Reader.Read())
                            {
                                // A cancel here leaves rows already changed on the caller's
                                // connection. The caller has to roll back.
                                if (aComm.IsCancel)
                                    return false;
                                MLists _Data = new MLists();
                                ReaderToModel(_Reader, _Data, _ListsCols);
                                JW_Lists _Model = _Data;

                                // Rows tagged Create are removed physically. Other rows keep their
                                // data and only get a new tag and update time.
                                if (_Model.Tag == ETagType.Create)
                                {
                                    aGridAgent.Delete(EDataType.Lists, _Model.UUID);
                                    listDataAccess.SetParameter(_ListsDeleteCommand, JW_Lists.Comn.UUID, _Model.UUID);
                                    listDataAccess.ExecuteNonQuery(_ListsDeleteCommand);
                                }
                                else
                                {
                                    _Model.Tag = ETagType.Update;
                                    _Model.LastUpdateTime = DateTime.Now;
                                    listDataAccess.SetParameter(_ListsUpdateCommand, JW_Lists.Comn.UUID, _Model.UUID);
                                    listDataAccess.SetParameter(_ListsUpdateCommand, _Model, _UpdateColumns);
                                    listDataAccess.ExecuteNonQuery(_ListsUpdateCommand);
                                }
                                // The group is recorded so it can be checked for duplicates after
                                // the loop.
                                _ParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                                aTreeStatus.Add(EDataType.Lists, _Model.GroupUUID);
                            }
                        }
                    }
                }
                #endregion
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                if (EditorConfig.IgnoreRepeatCheck==0 && _ParentDic.Count > 0)
                {
                    RepeatValid(aConn, _ParentDic.Keys.ToList());
                }
                return true;
            }
            catch (Exception ex)
            {
                // Errors are logged and returned as false, without a rollback here.
                G.Print.Error(ex);
                return false;
            }
        }

        #endregion
    }
}
