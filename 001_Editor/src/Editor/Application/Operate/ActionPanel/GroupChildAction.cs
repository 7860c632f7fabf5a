using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 组下对象（关键词、创意、子链、电话、橱窗、长子链）的操作（非界面）：<see cref="ChildActionWork"/>，选中行所在的组
    /// 读自对象 B 类的 GetList（GroupUUID 列），新建一行取 SetAddDefault 的默认值
    /// </summary>
    public class GroupChildActionWork<T> : ChildActionWork where T : new()
    {
        /// <param name="aGroupUUIDs">读选中行的 GroupUUID 列（对象 B 类的 GetList）</param>
        public GroupChildActionWork(EDataType aDataType, string aTableName, string aGroupUUIDColumn, Func<DBKey, List<long>, SqlColumn, IEnumerable<long>> aGroupUUIDs,
            Func<TaskCommand, DBKey, List<long>, CopyCutPasteModel, bool> aPaste, Action<DBKey, T> aSetAddDefault, Func<TaskCommand, DBKey, List<long>, T, bool> aAdd,
            Func<TaskCommand, DBKey, List<long>, bool> aDelete, Func<TaskCommand, DBKey, List<long>, bool> aDeleteReAdd, Func<TaskCommand, DBKey, List<long>, bool> aRestore)
            : base(aDataType, GroupsOf(new SqlColumn() { TableName = aTableName, ColumnName = aGroupUUIDColumn }, aGroupUUIDs), aPaste, AddDefault(aSetAddDefault, aAdd), aDelete, aDeleteReAdd, aRestore)
        {
        }

        /// <summary>
        /// 选中行所在的组（不重复）
        /// </summary>
        private static Func<DBKey, List<long>, List<long>> GroupsOf(SqlColumn aGroupColumn, Func<DBKey, List<long>, SqlColumn, IEnumerable<long>> aGroupUUIDs)
        {
            return (aKey, aSelected) => aSelected == null || aSelected.Count == 0 ? new List<long>() : aGroupUUIDs(aKey, aSelected, aGroupColumn).Distinct().ToList();
        }
    }
}
