using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Pro.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 单元表：批量编辑（BGroup 各片段）所用的按 UUID 读写
    /// </summary>
    public partial class BGroup
    {
        /// <summary>
        /// 在给定连接上按UUID列表查询
        /// </summary>
        public static List<MGroup> GetListFull(DbConnection aConn, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aUUIDs) };
            return GetList(aConn, _Wheres, null, null, aColumns) ?? new List<MGroup>();
        }

        /// <summary>
        /// 逐行读取查询结果（异常交给调用方）
        /// </summary>
        public static void ReadRows(IBasic aDal, DbConnection aConn, List<SqlWhere> aWheres, Action<DbDataReader> aRow, params SqlColumn[] aColumns)
        {
            using (DbDataReader _Reader = aDal.ExecuteReader(aDal.GetSelectCommand(aConn, aWheres, null, null, aColumns)))
            {
                while (_Reader.Read())
                {
                    aRow(_Reader);
                }
            }
        }

        /// <summary>
        /// 新建一个单元：补新增的默认值（新UUID、无ID），标为新增，算出重复值后写入
        /// </summary>
        private static void Upload(TaskCommand aComm, MGroup aGroup, EDataType aType, DBKey aKey, DBHelper aDBHelper, GridIndexFactory aGridAgent)
        {
            SetAddDefault(aKey, aGroup);
            aGroup.Tag = ETagType.Add;
            UpdateRepeat(aGroup);
            UpdateBak(aGroup);
            Insert(aDBHelper.Conn, new List<MGroup> { aGroup });
        }

        /// <summary>
        /// 单元下各类数据随单元恢复或删除（BGroup.RestoreRows 的 GroupRestoreItem 各类并行）；返回是否都成功
        /// </summary>
        private static bool RestoreChildren(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aUUID, bool aFromHolder = false)
        {
            RestoreGroupContext _Context = new RestoreGroupContext { aComm = aComm, aConn = aConn, aKey = aKey, aGridAgent = aGridAgent, aTreeStatus = aTreeStatus };
            GroupRestoreItem _Item = new GroupRestoreItem { model = new MGroup { UUID = aUUID }, Result = new RestoreGroupState { _TaskResult = true, Context = _Context } };
            if (aFromHolder)
            {
                Parallel.Invoke(
                    _Item.RestoreKeywordParentFromHolder,
                    _Item.RestoreIdeaParentFromHolder,
                    _Item.RestorePhoneParentFromHolder,
                    _Item.RestoreWindowsParentFromHolder,
                    _Item.RestoreGuidesParentFromHolder,
                    _Item.RestoreListsParentFromHolder,
                    _Item.RestoreLinksParentFromHolder,
                    _Item.RestorePCShortSublinksParentFromHolder,
                    _Item.RestoreMobileShortSublinksParentFromHolder,
                    _Item.RestoreShortGuidesParentFromHolder,
                    _Item.RestoreSublinkParentFromHolder);
            }
            else
            {
                Parallel.Invoke(
                    _Item.RestoreKeywordParent,
                    _Item.RestoreIdeaParent,
                    _Item.RestorePhoneParent,
                    _Item.RestoreWindowsParent,
                    _Item.RestoreGuidesParent,
                    _Item.RestoreListsParent,
                    _Item.RestoreLinksParent,
                    _Item.RestorePCShortSublinksParent,
                    _Item.RestoreMobileShortSublinksParent,
                    _Item.RestoreShortGuidesParent,
                    _Item.RestoreSublinkParent);
            }
            return _Item.Result._TaskResult;
        }

        /// <summary>
        /// 单元的一份副本（各字段相同的新对象）
        /// </summary>
        private static MGroup CopyOf(MGroup aSource)
        {
            return ExtendAdRows.CopyOf(aSource);
        }

        /// <summary>
        /// 单元表的列
        /// </summary>
        public static SqlColumn[] GroupColumns(params string[] aNames)
        {
            return aNames.Select(aName => new SqlColumn { ColumnName = aName, TableName = JW_Group.TableName }).ToArray();
        }

        /// <summary>
        /// 按条件把各列改为给定的值（列与值一一对应），返回影响行数
        /// </summary>
        public static int UpdateValues(string[] aColumns, object[] aValues, SqlWhere aWhere, DbConnection aConn)
        {
            DbCommand _Comm = groupDal.GetUpdateCommand(aConn, new List<SqlWhere> { aWhere }, aColumns);
            for (int i = 0; i < aColumns.Length; i++)
            {
                groupDal.SetParameter(_Comm, aColumns[i], aValues[i]);
            }
            return groupDal.ExecuteNonQuery(_Comm);
        }

        /// <summary>
        /// 按UUID修改一行的指定字段，返回影响行数
        /// </summary>
        public static int UpdateByColumns(DbConnection aConn, MGroup aItem, params string[] aColumns)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, aItem.UUID) };
            return Update(aConn, _Wheres, new List<MGroup> { aItem }, aColumns);
        }

        /// <summary>
        /// 否词ID列表存为 json 数组，空列表存空串
        /// </summary>
        public static string NegativeText(List<long> aIds)
        {
            return aIds == null || aIds.Count == 0 ? "" : JsonHelper.SerializeObject(aIds);
        }

        /// <summary>
        /// 编辑后的标识：新增的行仍为新增，其它行为修改
        /// </summary>
        public static ETagType EditedTag(ETagType aTag)
        {
            return aTag == ETagType.Add ? ETagType.Add : ETagType.Update;
        }
    }
}
