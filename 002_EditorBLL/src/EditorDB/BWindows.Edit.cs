using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    // BWindows.ConvertEditAddRestore/.DeleteReAddPaste 的分批任务（删除、删除重建、粘贴、恢复、暂停、新增）逐批调用的工作方法；
    // 都在调用方的连接与事务中执行，不提交也不回滚
    public partial class BWindows
    {
        /// <summary>
        /// 单元下两列内容相同的窗体数（ConflictValid 的逐对比较）
        /// </summary>
        private static int CountSameColumns(DbConnection aConn, long aGroupUUID, string aColumn1, string aColumn2)
        {
            DbCommand _Comm = windowsDal.GetSelectCommand(aConn, new List<SqlWhere>
            {
                windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.GroupUUID, aGroupUUID),
                windowsDal.GetWhereCustom(ESqlConnectionSign.And, "\"" + aColumn1 + "\" = \"" + aColumn2 + "\"")
            }, null, null, new SqlColumn { ColumnName = JW_Windows.UUID });
            int _Count = 0;
            using (DbDataReader _Reader = windowsDal.ExecuteReader(_Comm))
            {
                while (_Reader.Read())
                {
                    _Count++;
                }
            }
            return _Count;
        }

        /// <summary>
        /// 复制为新行时换上的值：新UUID，无ID，新的计划与单元，标为新增
        /// </summary>
        private static Dictionary<string, object> CopyValues(long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID, long aNewUUID)
        {
            return new Dictionary<string, object>
            {
                { JW_Windows.UUID, aNewUUID }, { JW_Windows.ID, 0L }, { JW_Windows.PlanUUID, aNewPlanUUID }, { JW_Windows.PlanID, aNewPlanID },
                { JW_Windows.GroupUUID, aNewGroupUUID }, { JW_Windows.GroupID, aNewGroupID },
                { JW_Windows.Tag, ETagType.Add }, { JW_Windows.TagBak, ETagType.Add }, { JW_Windows.LastUpdateTime, DateTime.Now }
            };
        }

        /// <summary>
        /// 所选窗体（全部列）
        /// </summary>
        private static List<MWindows> ReadChosen(DbConnection aConn, List<long> aUUIDs)
        {
            return GetList(aConn, new List<SqlWhere> { windowsDal.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, aUUIDs) }, null, null) ?? new List<MWindows>();
        }

        /// <summary>
        /// 新增的行直接删除并移出表格，其它标为删除
        /// </summary>
        private static void RemoveOrMark(DbConnection aConn, GridIndexFactory aGridAgent, MWindows aModel)
        {
            if (aModel.Tag == ETagType.Add)
            {
                aGridAgent.Delete(EDataType.Windows, aModel.UUID);
                windowsDal.ExecuteNonQuery(windowsDal.GetDeleteCommand(aConn, aModel.UUID));
                return;
            }
            aModel.Tag = ETagType.Delete;
            aModel.LastUpdateTime = DateTime.Now;
            DbCommand _Comm = windowsDal.GetUpdateCommand(aConn, aModel.UUID, JW_Windows.Tag, JW_Windows.LastUpdateTime);
            windowsDal.SetParameter(_Comm, aModel, new[] { JW_Windows.Tag, JW_Windows.LastUpdateTime });
            windowsDal.ExecuteNonQuery(_Comm);
        }

        /// <summary>
        /// 把一行复制为某单元下的新行，登记到表格
        /// </summary>
        private static void CopyInto(DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, MWindows aModel, long aPlanUUID, long aPlanID, long aGroupUUID, long aGroupID)
        {
            long _NewUUID = GuidFactory.GetGuid(aKey);
            windowsDal.ExecuteNonQuery(windowsDal.GetCopyCommand(aConn, aModel.UUID, CopyValues(aPlanUUID, aPlanID, aGroupUUID, aGroupID, _NewUUID)));
            aGridAgent.Add(EDataType.Windows, aGroupUUID, _NewUUID);
        }

        private static bool LocalDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, SqlColumn[] aSelectColumns, string[] aUpdateColumns,
            ConcurrentDictionary<long, long> aParentDic, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, List<long> aUUIDs)
        {
            foreach (MWindows _Model in ReadChosen(aConn, aUUIDs))
            {
                if (aComm.IsCancel) { return false; }
                RemoveOrMark(aConn, aGridAgent, _Model);
                aParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                aTreeStatus.Add(EDataType.Windows, _Model.GroupUUID);
            }
            return true;
        }

        /// <summary>
        /// 删除重建：复制为同一单元下的新行，原行删除或标删
        /// </summary>
        private static bool LocalDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, SqlColumn[] aSelectColumns, string[] aUpdateColumns,
            GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, List<long> aUUIDs)
        {
            foreach (MWindows _Model in ReadChosen(aConn, aUUIDs))
            {
                if (aComm.IsCancel) { return false; }
                CopyInto(aConn, aKey, aGridAgent, _Model, _Model.PlanUUID, _Model.PlanID, _Model.GroupUUID, _Model.GroupID);
                RemoveOrMark(aConn, aGridAgent, _Model);
                aTreeStatus.Add(EDataType.Windows, _Model.GroupUUID);
            }
            return true;
        }

        /// <summary>
        /// 剪切粘贴：复制到目标单元下作为新行，原行删除或标删
        /// </summary>
        private static bool LocalPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, SqlColumn[] aSelectColumns, string[] aUpdateColumns,
            ConcurrentDictionary<long, long> aParentDic, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MGroup aParentGroup, List<long> aUUIDs)
        {
            foreach (MWindows _Model in ReadChosen(aConn, aUUIDs))
            {
                if (aComm.IsCancel) { return false; }
                CopyInto(aConn, aKey, aGridAgent, _Model, aParentGroup.PlanUUID, aParentGroup.PlanID, aParentGroup.UUID, aParentGroup.ID);
                RemoveOrMark(aConn, aGridAgent, _Model);
                aParentDic[aParentGroup.UUID] = aParentGroup.UUID;
                aTreeStatus.Add(EDataType.Windows, _Model.GroupUUID);
                aTreeStatus.Add(EDataType.Windows, aParentGroup.UUID);
            }
            return true;
        }

        /// <summary>
        /// 复制粘贴：所选窗体复制到每个目标单元下作为新行（一个事务）
        /// </summary>
        private static bool CopyPaste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            try
            {
                List<MWindows> _Models = ReadChosen(_DBHelper.Conn, aData.Indexs);
                foreach (MGroup _Group in BGroup.GetListFull(_DBHelper.Conn, aNewGroupUUIDList))
                {
                    foreach (MWindows _Model in _Models)
                    {
                        if (aComm.IsCancel) { _DBHelper.Rollback(); return false; }
                        CopyInto(_DBHelper.Conn, aKey, _GridAgent, _Model, _Group.PlanUUID, _Group.PlanID, _Group.UUID, _Group.ID);
                    }
                    _TreeStatus.Add(EDataType.Windows, _Group.UUID);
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
        /// 恢复：新增的行删除并移出表格，其它的标签与有备份的列取回备份
        /// </summary>
        private static bool LocalRestore(TaskCommand aComm, DbConnection aConn, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus,
            ConcurrentDictionary<long, long> aParentDic, List<long> aUUIDs)
        {
            foreach (MWindows _Model in ReadChosen(aConn, aUUIDs))
            {
                if (aComm.IsCancel) { return false; }
                if (_Model.Tag == ETagType.Add)
                {
                    RemoveOrMark(aConn, aGridAgent, _Model);
                }
                else
                {
                    windowsDal.ExecuteNonQuery(windowsDal.GetRestoreCommand(aConn, _Model.UUID));
                    aGridAgent.Add(EDataType.Windows, _Model.GroupUUID, _Model.UUID);
                }
                aParentDic[_Model.GroupUUID] = _Model.GroupUUID;
                aTreeStatus.Add(EDataType.Windows, _Model.GroupUUID);
            }
            return true;
        }

        /// <summary>
        /// 改所选窗体的一列（暂停、默认属性）：未新增的标为修改
        /// </summary>
        private static bool LocalEdit(TaskCommand aComm, DbConnection aConn, TreeEditStatusFactory aTreeStatus, List<long> aUUIDs, string aColumn, object aValue)
        {
            foreach (MWindows _Model in ReadChosen(aConn, aUUIDs))
            {
                if (aComm.IsCancel) { return false; }
                DbCommand _Comm = windowsDal.GetUpdateCommand(aConn, _Model.UUID, aColumn, JW_Windows.Tag, JW_Windows.LastUpdateTime);
                windowsDal.SetParameter(_Comm, aColumn, aValue);
                windowsDal.SetParameter(_Comm, JW_Windows.Tag, _Model.Tag == ETagType.Add ? ETagType.Add : ETagType.Update);
                windowsDal.SetParameter(_Comm, JW_Windows.LastUpdateTime, DateTime.Now);
                windowsDal.ExecuteNonQuery(_Comm);
                aTreeStatus.Add(EDataType.Windows, _Model.GroupUUID);
            }
            return true;
        }

        /// <summary>
        /// 新增：每个所选单元下插入一行给出的窗体（新UUID，标为新增）
        /// </summary>
        private static bool LocalAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, List<long> aGroupUUIDs, MWindows aData)
        {
            foreach (MGroup _Group in BGroup.GetListFull(aConn, aGroupUUIDs))
            {
                if (aComm.IsCancel) { return false; }
                MWindows _Windows = new MWindows();
                ModelCopy.CopyProperties(aData, _Windows);
                _Windows.Modfs = new List<ModfColumn>();
                SetAddDefaultBase(aKey, _Windows);
                _Windows.PlanUUID = _Group.PlanUUID; _Windows.PlanID = _Group.PlanID; _Windows.GroupUUID = _Group.UUID; _Windows.GroupID = _Group.ID;
                _Windows.Tag = ETagType.Add;
                UpdateRepeat(_Windows);
                if (Insert(aConn, new List<MWindows> { _Windows }) <= 0) { return false; }
                aGridAgent.Add(EDataType.Windows, _Group.UUID, _Windows.UUID);
                aTreeStatus.Add(EDataType.Windows, _Group.UUID);
            }
            return true;
        }

        /// <summary>
        /// 在给定连接上按UUID读一行（全部列），没有时为 null
        /// </summary>
        public static MWindows GetOne(DbConnection aConn, long aUUID)
        {
            return ReadChosen(aConn, new List<long> { aUUID }).FirstOrDefault();
        }

        /// <summary>
        /// 按UUID修改一行的指定字段，返回影响行数
        /// </summary>
        public static int UpdateByColumns(DbConnection aConn, MWindows aItem, params string[] aColumns)
        {
            return Update(aConn, new List<SqlWhere> { windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.UUID, aItem.UUID) }, new List<MWindows> { aItem }, aColumns);
        }

        /// <summary>
        /// 备份：各有备份的列记下当前值
        /// </summary>
        public static void UpdateBak(MWindows aSource)
        {
            aSource.TagBak = aSource.Tag; aSource.PauseBak = aSource.Pause; aSource.RepeatBak = aSource.Repeat;
            aSource.Title1Bak = aSource.Title1; aSource.Description1Bak = aSource.Description1; aSource.Url1Bak = aSource.Url1; aSource.Image1Bak = aSource.Image1;
            aSource.Title2Bak = aSource.Title2; aSource.Description2Bak = aSource.Description2; aSource.Url2Bak = aSource.Url2; aSource.Image2Bak = aSource.Image2;
            aSource.Title3Bak = aSource.Title3; aSource.Description3Bak = aSource.Description3; aSource.Url3Bak = aSource.Url3; aSource.Image3Bak = aSource.Image3;
            aSource.Title4Bak = aSource.Title4; aSource.Description4Bak = aSource.Description4; aSource.Url4Bak = aSource.Url4; aSource.Image4Bak = aSource.Image4;
        }

        /// <summary>
        /// 所给各行的备份列记下当前值（批量编辑的 NeedBackup）
        /// </summary>
        private static bool BackupRows(DbConnection aConn, List<long> aUUIDs)
        {
            string[] _BakColumns = typeof(JW_Windows).GetFields().Select(aField => (string)aField.GetRawConstantValue()).Where(aName => aName.EndsWith("Bak")).ToArray();
            foreach (MWindows _Model in ReadChosen(aConn, aUUIDs))
            {
                UpdateBak(_Model);
                UpdateByColumns(aConn, _Model, _BakColumns);
            }
            return true;
        }

        /// <summary>
        /// 所给各行所在单元记入树的编辑状态
        /// </summary>
        private static bool TreeStatusOf(DbConnection aConn, TreeEditStatusFactory aTreeStatus, List<long> aUUIDs)
        {
            foreach (MWindows _Model in ReadChosen(aConn, aUUIDs))
            {
                aTreeStatus.Add(EDataType.Windows, _Model.GroupUUID);
            }
            return true;
        }

        /// <summary>
        /// BWindows.PauseDefaultWorkers 的默认标记重置所用的连接（其另一半类）
        /// </summary>
        private sealed partial class DefaultTagState
        {
            public DbConnection aConn;
        }

        /// <summary>
        /// 查找替换一次运行的输入（与 InsertContext、DeleteContext 同形，编辑数据为 WordReplaceEditModel）
        /// </summary>
        private sealed class ReplaceContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public WordReplaceEditModel aData;
            public DBKey aKey;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// BWindows.WordEditWorkers 的查找替换各批共用的状态（其另一半类，与 InsertRun、DeleteRun 同形，另有替换用的正则）
        /// </summary>
        private sealed partial class WordReplaceState
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public DateTime _UpdateTime;
            public ConcurrentDictionary<long, long> _ParentDic;
            public System.Text.RegularExpressions.Regex _Regex;
            public ReplaceContext Context;
        }
    }
}
