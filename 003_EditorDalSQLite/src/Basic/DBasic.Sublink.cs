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
        /// 按UUID还原一行：标签与所给各列取其备份列（列名加 Bak）；参数 @UUID
        /// </summary>
        protected DbCommand GetRestoreCommand(DbConnection aConn, long aUUID, string[] aBakColumns)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "UUID", aUUID);
            _Comm.CommandText = "UPDATE " + Quote(_TableName) + " SET \"Tag\" = \"TagBak\", "
                + string.Join(", ", aBakColumns.Select(aColumn => Quote(aColumn) + " = " + Quote(aColumn + "Bak")))
                + " WHERE \"UUID\" = @UUID";
            return _Comm;
        }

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

        /// <summary>
        /// 按UUID修改一行的所给各列；参数 @UUID 与各列名
        /// </summary>
        protected DbCommand GetUpdateCommandByUUID(DbConnection aConn, long aUUID, string[] aValueColumns)
        {
            DbCommand _Comm = this.GetUpdateCommand(aConn, null, aValueColumns);
            if (!_Comm.Parameters.Contains("@UUID"))
            {
                AddParameter(_Comm, "UUID", aUUID);
            }
            _Comm.CommandText += " WHERE \"UUID\" = @UUID";
            return _Comm;
        }

        /// <summary>
        /// 修改过而各列又与备份相同的行标回无修改：按UUID（参数 @UUID），或按UUID列表
        /// </summary>
        protected DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID, List<long> aIndexs, string[] aBakColumns)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "DefaultTag", (long)ETagType.Default);
            AddParameter(_Comm, "UpdateTag", (long)ETagType.Update);
            _Comm.CommandText = "UPDATE " + Quote(_TableName) + " SET \"Tag\" = @DefaultTag WHERE \"Tag\" = @UpdateTag AND "
                + string.Join(" AND ", aBakColumns.Select(aColumn => Quote(aColumn) + " IS " + Quote(aColumn + "Bak")));
            if (aIndexs == null)
            {
                AddParameter(_Comm, "UUID", aUUID);
                _Comm.CommandText += " AND \"UUID\" = @UUID";
            }
            else
            {
                _Comm.CommandText += " AND " + this.WhereText(_Comm, new List<SqlWhere>() { this.GetWhereContain(ESqlConnectionSign.And, "UUID", aIndexs) }, null).Substring(" WHERE ".Length);
            }
            return _Comm;
        }
    }
}
