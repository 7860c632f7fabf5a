namespace Editor.BLL.EditorDB
{
    using Editor.BLL.Factory;
    using Editor.DalInterface.EditorDB;
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common;
    using Editor.Domain.Config;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Enum;
    using Editor.Domain.SQL.Model;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;

    public partial class BPCShortSublinks
    {
        #region 编辑组
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditPause(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, EPause aData)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldGroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldTag, TableName = JW_PCShortSublinks.TableName },
                };
                string[] _UpdateColumns = { JW_PCShortSublinks.FieldPause, JW_PCShortSublinks.FieldTag, JW_PCShortSublinks.FieldLastUpdateTime };
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.GetConnection();
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = KXQ1jemlEr.GetWhereIn(ESqlConnectionSign.And, JW_PCShortSublinks.FieldUUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = KXQ1jemlEr.GetSelectCommand(_Conn, _WhereParameters, null, null, _SelectColumns);
                        DbCommand _UpdateCmd = KXQ1jemlEr.GetUpdateCommand(_Conn, 0, _UpdateColumns);
                        DbCommand _DeleteCmd = KXQ1jemlEr.GetDeleteCommand(_Conn, 0);
                        using (DbDataReader reader = KXQ1jemlEr.ExecuteReader(_SelectCmd))
                        {
                            if(reader != null)
                            {
                                while(reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MPCShortSublinks PCShortSublinks = new MPCShortSublinks();
                                    ReaderToModel(reader, PCShortSublinks, _SelectColumns);
                                    if (PCShortSublinks.Tag == ETagType.Add)
                                    {
                                        KXQ1jemlEr.SetParameter(_DeleteCmd, JW_PCShortSublinks.FieldUUID, PCShortSublinks.UUID);
                                        KXQ1jemlEr.ExecuteNonQuery(_DeleteCmd);
                                    }
                                    else
                                    {
                                        PCShortSublinks.Pause = aData;
                                        PCShortSublinks.LastUpdateTime = _UpdateTime;
                                        KXQ1jemlEr.SetParameter(_UpdateCmd, JW_PCShortSublinks.FieldUUID, PCShortSublinks.UUID);
                                        KXQ1jemlEr.SetParameter(_UpdateCmd, PCShortSublinks, _UpdateColumns);
                                        KXQ1jemlEr.ExecuteNonQuery(_UpdateCmd);
                                    }
                                    _TreeStatus.Add(EDataType.PCShortSublinks, PCShortSublinks.GroupUUID);
                                }
                            }
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.UpdateMessageAndProgress(string.Format(Resources.PBTaskWarn.CopyCount, _TaskCurrentCount, _TaskTotalCount), (int)((double)_TaskCurrentCount / (double)_TaskTotalCount * 100));
                    }
                });
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetLogger().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool EditDefault(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData, string aColumn)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }

                List<string> _UpdateColumns = new List<string>() { aColumn, JW_PCShortSublinks.FieldTag, JW_PCShortSublinks.FieldMark, JW_PCShortSublinks.FieldLastUpdateTime };
                DateTime _UpdateTime = DateTime.Now;
                int _TaskTotalCount = aSelectedUuid.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.GetConnection();
                        foreach (long pselectuuid in aTask)
                        {
                            if (aComm.IsCancel) { return; }
                            MPCShortSublinks _OldModel = GetModel(_Conn, 0, pselectuuid);
                            MPCShortSublinks _NewModel = _OldModel.Clone() as MPCShortSublinks;
                            _NewModel.Pause = EPause.NoDetect;
                            switch (aColumn)
                            {
                                case JW_PCShortSublinks.FieldPCPackageUUID:
                                    _NewModel.PCPackageUUID = Convert.ToInt64(aData);
                                    break;
                                case JW_PCShortSublinks.FieldPCPackageName:
                                    _NewModel.PCPackageName = aData;
                                    break;
                                case JW_PCShortSublinks.FieldPCPackageTitle:
                                    _NewModel.PCPackageTitle = aData;
                                    break;
                                case JW_PCShortSublinks.FieldPCPackageDescShort:
                                    _NewModel.PCPackageDescShort = aData;
                                    break;
                                case JW_PCShortSublinks.FieldPCPackageVersionCode:
                                    _NewModel.PCPackageVersionCode = Convert.ToInt32(aData);
                                    break;
                                case JW_PCShortSublinks.FieldPCPackageFileSize:
                                    _NewModel.PCPackageFileSize = Convert.ToInt64(aData);
                                    break;
                                case JW_PCShortSublinks.FieldMD5:
                                    _NewModel.MD5 = aData;
                                    break;
                                case JW_PCShortSublinks.FieldURL:
                                    _NewModel.URL = aData;
                                    break;
                                case JW_PCShortSublinks.FieldReserve:
                                    _NewModel.Reserve = Convert.ToInt32(aData);
                                    break;
                            }
                            _NewModel.LastUpdateTime = _UpdateTime;
                            _NewModel.Mark = EMark.EditData;
                            UpdateModel(_Conn, 0, _OldModel, _NewModel, _UpdateColumns);
                            _TreeStatus.Add(EDataType.PCShortSublinks, _NewModel.GroupUUID);
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.UpdateMessageAndProgress(string.Format(Resources.PBTaskWarn.CopyCount, _TaskCurrentCount, _TaskTotalCount), (int)((double)_TaskCurrentCount / (double)_TaskTotalCount * 100));
                    }
                });
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                _DBHelper.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetLogger().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion

        #region 增删组
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Add(TaskCommand aComm, DBKey aKey, List<long> aParents, MPCShortSublinks aData)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _ParentSelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_Group.FieldUUID, TableName = JW_Group.TableName },
                    new SqlColumn(){ ColumnName = JW_Group.FieldPcOrPhone, TableName = JW_Group.TableName },
                    new SqlColumn(){ ColumnName = JW_Group.FieldPlatformVersion, TableName = JW_Group.TableName },
                    new SqlColumn(){ ColumnName = JW_Group.FieldEGroupType, TableName = JW_Group.TableName }
                };
                int _TaskTotalCount = aParents.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aParents, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.GetConnection();
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = KXQ1jemlEr.GetWhereIn(ESqlConnectionSign.And, JW_Group.FieldUUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = KXQ1jemlEr.GetSelectCommand(_Conn, _WhereParameters, null, null, _ParentSelectColumns);
                        DbCommand _AddCmd = GetAddCommand(_Conn, aData.AttachType);
                        using (DbDataReader reader = KXQ1jemlEr.ExecuteReader(_SelectCmd))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MGroup _mParent = new MGroup();
                                    ReaderToModel(reader, _mParent, _ParentSelectColumns);
                                    MPCShortSublinks _mData = aData.Clone() as MPCShortSublinks;
                                    _mData.LastUpdateTime = DateTime.Now;
                                    _mData.GroupUUID = _mParent.UUID;
                                    _mData.PCPackageTitle = $"{_mParent.UUID}_0_";
                                    _mData.PCPackageUUID = 0;
                                    if (_mParent.EGroupType == EGroupType.PcPackGroup && _PCOrPhone_IsChild(_mParent.PcOrPhone))
                                    {
                                        _mData.Type = (int)EPCPackageType.Enterprise;
                                    }
                                    else if (_mParent.EGroupType == EGroupType.ChromePlugGroup)
                                    {
                                        _mData.Type = (int)EPCPackageType.Google;
                                    }
                                    else if (_mParent.EGroupType == EGroupType.FirefoxPlugGroup)
                                    {
                                        _mData.Type = (int)EPCPackageType.Firefox;
                                    }
                                    else
                                    {
                                        _mData.Type = (int)EPCPackageType.Pc;
                                    }
                                    KXQ1jemlEr.SetParameter(_AddCmd,_mData,null);
                                    KXQ1jemlEr.ExecuteNonQuery(_AddCmd);
                                    _TreeStatus.Add(EDataType.Group, _mParent.UUID);
                                    _GridAgent.Add(EDataType.PCShortSublinks, _mData);
                                }
                            }
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.UpdateMessageAndProgress(string.Format(Resources.PBTaskWarn.CopyCount, _TaskCurrentCount, _TaskTotalCount), (int)((double)_TaskCurrentCount / (double)_TaskTotalCount * 100));
                    }
                });
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetLogger().Print.Error(ex);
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
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldGroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldTag, TableName = JW_PCShortSublinks.TableName },
                };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.GetConnection();
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = KXQ1jemlEr.GetWhereIn(ESqlConnectionSign.And, JW_PCShortSublinks.FieldUUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = KXQ1jemlEr.GetSelectCommand(_Conn, _WhereParameters, null, null, _SelectColumns);
                        DbCommand _RestoreCmd = KXQ1jemlEr.GetRestoreCommand(_Conn, 0);
                        DbCommand _DeleteCmd = KXQ1jemlEr.GetDeleteCommand(_Conn, 0);
                        using (DbDataReader reader = KXQ1jemlEr.ExecuteReader(_SelectCmd))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MPCShortSublinks _mData = new MPCShortSublinks();
                                    ReaderToModel(reader, _mData, _SelectColumns);
                                    if (_mData.Tag == ETagType.Add)
                                    {
                                        _GridAgent.Delete(EDataType.PCShortSublinks, _mData.UUID);
                                        KXQ1jemlEr.SetParameter(_DeleteCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                        KXQ1jemlEr.ExecuteNonQuery(_DeleteCmd);
                                    }
                                    else
                                    {
                                        KXQ1jemlEr.SetParameter(_RestoreCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                        KXQ1jemlEr.ExecuteNonQuery(_RestoreCmd);
                                    }
                                    _ParentDic[_mData.GroupUUID] = _mData.GroupUUID;
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                                }
                            }
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.UpdateMessageAndProgress(string.Format(Resources.PBTaskWarn.CopyCount, _TaskCurrentCount, _TaskTotalCount), (int)((double)_TaskCurrentCount / (double)_TaskTotalCount * 100));
                    }
                });
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetLogger().Print.Error(ex);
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
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldGroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldTag, TableName = JW_PCShortSublinks.TableName },
                };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                SqlWhere _SelectedUuid = KXQ1jemlEr.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.FieldGroupUUID, aUUID);
                _WhereParameters.Add(_SelectedUuid);
                DbCommand _SelectCmd = KXQ1jemlEr.GetSelectCommand(aConn, _WhereParameters, null, null, _SelectColumns);
                DbCommand _RestoreCmd = KXQ1jemlEr.GetRestoreCommand(aConn, 0);
                DbCommand _DeleteCmd = KXQ1jemlEr.GetDeleteCommand(aConn, 0);
                using (DbDataReader reader = KXQ1jemlEr.ExecuteReader(_SelectCmd))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            if (aComm.IsCancel) { return false; }
                            MPCShortSublinks _mData = new MPCShortSublinks();
                            ReaderToModel(reader, _mData, _SelectColumns);
                            if (_mData.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.PCShortSublinks, _mData.UUID);
                                KXQ1jemlEr.SetParameter(_DeleteCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                KXQ1jemlEr.ExecuteNonQuery(_DeleteCmd);
                            }
                            else
                            {
                                KXQ1jemlEr.SetParameter(_RestoreCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                KXQ1jemlEr.ExecuteNonQuery(_RestoreCmd);
                            }
                            _ParentDic[_mData.GroupUUID] = _mData.GroupUUID;
                            aTreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                        }
                    }
                }
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(aConn, _ParentDic.Keys.ToList());
                return true;
            }
            catch (Exception ex)
            {
                AppServices2.ServiceLocator.GetLogger().Print.Error(ex);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Delete(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldGroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldTag, TableName = JW_PCShortSublinks.TableName },
                };
                string[] _UpdateColumns = { JW_PCShortSublinks.FieldTag, JW_PCShortSublinks.FieldLastUpdateTime };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.GetConnection();
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = KXQ1jemlEr.GetWhereIn(ESqlConnectionSign.And, JW_PCShortSublinks.FieldUUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = KXQ1jemlEr.GetSelectCommand(_Conn, _WhereParameters, null, null, _SelectColumns);
                        DbCommand _UpdateCmd = KXQ1jemlEr.GetUpdateCommand(_Conn, 0, _UpdateColumns);
                        DbCommand _DeleteCmd = KXQ1jemlEr.GetDeleteCommand(_Conn, 0);
                        using (DbDataReader reader = KXQ1jemlEr.ExecuteReader(_SelectCmd))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MPCShortSublinks _mData = new MPCShortSublinks();
                                    ReaderToModel(reader, _mData, _SelectColumns);
                                    if (_mData.Tag == ETagType.Add)
                                    {
                                        _GridAgent.Delete(EDataType.PCShortSublinks, _mData.UUID);
                                        KXQ1jemlEr.SetParameter(_DeleteCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                        KXQ1jemlEr.ExecuteNonQuery(_DeleteCmd);
                                    }
                                    else
                                    {
                                        _mData.Tag = ETagType.Delete;
                                        _mData.LastUpdateTime = DateTime.Now;
                                        KXQ1jemlEr.SetParameter(_UpdateCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                        KXQ1jemlEr.SetParameter(_UpdateCmd, _mData, _UpdateColumns);
                                        KXQ1jemlEr.ExecuteNonQuery(_UpdateCmd);
                                    }
                                    _ParentDic[_mData.GroupUUID] = _mData.GroupUUID;
                                    _TreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                                }
                            }
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.UpdateMessageAndProgress(string.Format(Resources.PBTaskWarn.CopyCount, _TaskCurrentCount, _TaskTotalCount), (int)((double)_TaskCurrentCount / (double)_TaskTotalCount * 100));
                    }
                });
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetLogger().Print.Error(ex);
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
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldGroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldTag, TableName = JW_PCShortSublinks.TableName },
                };
                string[] _UpdateColumns = { JW_PCShortSublinks.FieldTag, JW_PCShortSublinks.FieldLastUpdateTime };
                ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
                List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                SqlWhere _SelectedUuid = KXQ1jemlEr.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.FieldGroupUUID, aUUID);
                _WhereParameters.Add(_SelectedUuid);
                DbCommand _SelectCmd = KXQ1jemlEr.GetSelectCommand(aConn, _WhereParameters, null, null, _SelectColumns);
                DbCommand _UpdateCmd = KXQ1jemlEr.GetUpdateCommand(aConn, 0, _UpdateColumns);
                DbCommand _DeleteCmd = KXQ1jemlEr.GetDeleteCommand(aConn, 0);
                using (DbDataReader reader = KXQ1jemlEr.ExecuteReader(_SelectCmd))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            if (aComm.IsCancel) { return false; }
                            MPCShortSublinks _mData = new MPCShortSublinks();
                            ReaderToModel(reader, _mData, _SelectColumns);
                            if (_mData.Tag == ETagType.Add)
                            {
                                aGridAgent.Delete(EDataType.PCShortSublinks, _mData.UUID);
                                KXQ1jemlEr.SetParameter(_DeleteCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                KXQ1jemlEr.ExecuteNonQuery(_DeleteCmd);
                            }
                            else
                            {
                                _mData.Tag = ETagType.Delete;
                                _mData.LastUpdateTime = DateTime.Now;
                                KXQ1jemlEr.SetParameter(_UpdateCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                KXQ1jemlEr.SetParameter(_UpdateCmd, _mData, _UpdateColumns);
                                KXQ1jemlEr.ExecuteNonQuery(_UpdateCmd);
                            }
                            _ParentDic[_mData.GroupUUID] = _mData.GroupUUID;
                            aTreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                        }
                    }
                }
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(aConn, _ParentDic.Keys.ToList());
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0) RepeatValid(aConn, _ParentDic.Keys.ToList());
                return true;
            }
            catch (Exception ex)
            {
                AppServices2.ServiceLocator.GetLogger().Print.Error(ex);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DeleteReAdd(TaskCommand aComm, DBKey aKey, List<long> aSelectUuids)
        {
            #region -- 基础资料 --
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            #endregion
            try
            {
                #region -- 多线程操作数据 --
                if (aComm.IsCancel) { return false; }
                SqlColumn[] _SelectColumns =
                {
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldPCPackageTitle, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldType, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldGroupUUID, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldMark, TableName = JW_PCShortSublinks.TableName },
                    new SqlColumn(){ ColumnName = JW_PCShortSublinks.FieldTag, TableName = JW_PCShortSublinks.TableName }

                };
                string[] _UpdateColumns = new string[] { JW_PCShortSublinks.FieldTag, JW_PCShortSublinks.FieldLastUpdateTime };
                int _TaskTotalCount = aSelectUuids.Count;
                int _TaskCurrentCount = 0;
                bool _TaskResult = true;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectUuids, EditorConfig.TaskCount), aTask =>
                {
                    if (!_TaskResult || aComm.IsCancel) { return; }
                    {
                        DbConnection _Conn = _DBHelper.GetConnection();
                        List<SqlWhere> _WhereParameters = new List<SqlWhere>();
                        SqlWhere _SelectedUuid = KXQ1jemlEr.GetWhereIn(ESqlConnectionSign.And, JW_PCShortSublinks.FieldUUID, aTask);
                        _WhereParameters.Add(_SelectedUuid);
                        DbCommand _SelectCmd = KXQ1jemlEr.GetSelectCommand(_Conn, _WhereParameters, null, null, _SelectColumns);
                        DbCommand _UpdateCmd = KXQ1jemlEr.GetUpdateCommand(_Conn, 0, _UpdateColumns);
                        using (DbDataReader reader = KXQ1jemlEr.ExecuteReader(_SelectCmd))
                        {
                            if (reader != null)
                            {
                                while (reader.Read())
                                {
                                    if (aComm.IsCancel) { return; }
                                    MPCShortSublinks _mData = new MPCShortSublinks();
                                    ReaderToModel(reader, _mData, _SelectColumns);
                                    if (_mData.Tag == ETagType.Delete)
                                    {
                                        _mData.Tag = ETagType.Equal;
                                        _mData.LastUpdateTime = DateTime.Now;
                                        KXQ1jemlEr.SetParameter(_UpdateCmd, JW_PCShortSublinks.FieldUUID, _mData.UUID);
                                        KXQ1jemlEr.SetParameter(_UpdateCmd, _mData, _UpdateColumns);
                                        KXQ1jemlEr.ExecuteNonQuery(_UpdateCmd);
                                        _TreeStatus.Add(EDataType.PCShortSublinks, _mData.GroupUUID);
                                    }
                                }
                            }
                        }
                        Interlocked.Add(ref _TaskCurrentCount, aTask.Count);
                        aComm.UpdateMessageAndProgress(string.Format(Resources.PBTaskWarn.CopyCount, _TaskCurrentCount, _TaskTotalCount), (int)((double)_TaskCurrentCount / (double)_TaskTotalCount * 100));
                    }
                });
                if (aComm.IsCancel || !_TaskResult) { _DBHelper.Rollback(); return false; }
                #endregion
                #region -- 事物提交 --
                _DBHelper.Commit();
                _GridAgent.Commit();
                _TreeStatus.Commit();
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                AppServices2.ServiceLocator.GetLogger().Print.Error(ex);
                return false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
        }
        #endregion
    }
}
