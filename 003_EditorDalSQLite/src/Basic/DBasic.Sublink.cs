using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.DalSQLite.Basic
{
    /// <summary>
    /// 子链与电话表所用：没有否定词个数列的表按UUID还原、修改与标回无修改；子数据复制到另一单元下
    /// </summary>
    public abstract partial class DBasic
    {
        /// <summary>
        /// 按UUID把一行复制到给定的计划与单元下，作为新增（新UUID，无ID）
        /// </summary>
        public DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID, long aNewUUID)
        {
            return this.GetCopyCommand(aConn, aSourceUUID, new Dictionary<string, object>
            {
                { "UUID", aNewUUID }, { "ID", 0L }, { "PlanUUID", aNewPlanUUID }, { "PlanID", aNewPlanID }, { "GroupUUID", aNewGroupUUID }, { "GroupID", aNewGroupID },
                { "Tag", ETagType.Add }, { "TagBak", ETagType.Add }, { "LastUpdateTime", DateTime.Now }
            });
        }
    }
}
