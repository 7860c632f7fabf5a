using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 电话表：批量编辑（BPhone 除 BPhone.ItemAndQueries 外的各片段）所用的按 UUID 读写
    /// </summary>
    public partial class BPhone
    {
        /// <summary>
        /// 在给定连接上按UUID列表查询的命令
        /// </summary>
        public static DbCommand GetSelectCommand(DbConnection aConn, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs) };
            return phoneDal.GetSelectCommand(aConn, _Wheres, null, null, aColumns);
        }

        /// <summary>
        /// 按UUID修改一行的指定字段，返回影响行数（-1 为失败）
        /// </summary>
        public static int UpdateByColumns(DbConnection aConn, MPhone aItem, params string[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.UUID, aItem.UUID) };
            return Update(aConn, _Wheres, new List<MPhone> { aItem }, aColumns);
        }

        /// <summary>
        /// 一批电话的删除（Delete 按批调用）：新增的行物理删除并移出表格，其它标为删除；各行的单元记入 aParentDic 与树状态
        /// </summary>
        private static bool DeleteRows(TaskCommand aComm, DbConnection aConn, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, List<long> aUUIDs, SqlColumn[] aSelectColumns, string[] aUpdateColumns, ConcurrentDictionary<long, long> aParentDic)
        {
            foreach (MPhone _M in GetList(aConn, new List<SqlWhere> { phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs) }, null, null, aSelectColumns))
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                if (_M.Tag == ETagType.Add)
                {
                    aGridAgent.Delete(EDataType.Phone, _M.UUID);
                    phoneDal.ExecuteNonQuery(phoneDal.GetDeleteCommand(aConn, _M.UUID));
                }
                else
                {
                    _M.Tag = ETagType.Delete;
                    _M.LastUpdateTime = DateTime.Now;
                    UpdateByColumns(aConn, _M, aUpdateColumns);
                }
                aParentDic[_M.GroupUUID] = _M.GroupUUID;
                aTreeStatus.Add(EDataType.Phone, _M.GroupUUID);
            }
            return true;
        }

        /// <summary>
        /// 一批电话的文本编辑（WordReplace/WordInsert 按批调用）：aEdit 改了值的行写回所给各列，标为修改（新增的仍为新增），重算重复值
        /// </summary>
        private static bool EditRows(TaskCommand aComm, DbConnection aConn, TreeEditStatusFactory aTreeStatus, List<long> aUUIDs, List<string> aUpdateColumns, ConcurrentDictionary<long, long> aParentDic, Func<MPhone, bool> aEdit, DateTime aUpdateTime)
        {
            foreach (MPhone _M in GetList(aConn, new List<SqlWhere> { phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs) }, null, null))
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                if (!aEdit(_M))
                {
                    continue;
                }
                _M.Tag = BGroup.EditedTag(_M.Tag);
                _M.LastUpdateTime = aUpdateTime;
                UpdateRepeat(_M);
                UpdateByColumns(aConn, _M, aUpdateColumns.ToArray());
                aParentDic[_M.GroupUUID] = _M.GroupUUID;
                aTreeStatus.Add(EDataType.Phone, _M.GroupUUID);
            }
            return true;
        }

        /// <summary>
        /// 一批电话的删除重建（DeleteReAdd 按批调用）：每行复制到原单元下作为新增并加入表格，原行再按 DeleteRows 删除
        /// </summary>
        private static bool DeleteReAddRows(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, List<long> aUUIDs, SqlColumn[] aSelectColumns, string[] aUpdateColumns)
        {
            foreach (MPhone _M in GetList(aConn, new List<SqlWhere> { phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs) }, null, null, aSelectColumns))
            {
                if (aComm.IsCancel)
                {
                    return false;
                }
                long _NewUUID = GuidFactory.GetGuid(aKey);
                phoneDal.ExecuteNonQuery(phoneDal.GetCopyCommand(aConn, _M.UUID, _M.PlanUUID, _M.PlanID, _M.GroupUUID, _M.GroupID, _NewUUID));
                aGridAgent.Add(EDataType.Phone, _M.GroupUUID, _NewUUID);
            }
            return DeleteRows(aComm, aConn, aGridAgent, aTreeStatus, aUUIDs, aSelectColumns, aUpdateColumns, new ConcurrentDictionary<long, long>());
        }

        /// <summary>
        /// 单元删除时删除其下的电话（BGroup 的删除调用）：即 BPhone.DeleteReplaceInsert 的按单元删除
        /// </summary>
        public static bool ParentDelete(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID)
        {
            return DeleteInGroup(aComm, aConn, aKey, aGridAgent, aTreeStatus, aUUID);
        }
    }
}
