using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.DalSQLite.Basic
{
    /// <summary>
    /// 按UUID的修改与还原命令（各表共用）；有备份的列为表中另有“列名Bak”的列
    /// </summary>
    public abstract partial class DBasic
    {
        /// <summary>
        /// 有备份的列（标签另行处理）
        /// </summary>
        protected string[] BakColumns()
        {
            return _Columns.Where(aColumn => aColumn != "Tag" && _Columns.Contains(aColumn + "Bak")).ToArray();
        }

        /// <summary>
        /// 按UUID修改所给各列；条件参数 @UUID（SetParameter 可重设），UUID 也在所改的列中时 SET 与 WHERE 共用一个参数
        /// </summary>
        public DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns)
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
        /// 按UUID还原一行：标签与有备份的各列取其备份；参数 @UUID
        /// </summary>
        public DbCommand GetRestoreCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "UUID", aUUID);
            _Comm.CommandText = "UPDATE " + Quote(_TableName) + " SET \"Tag\" = \"TagBak\", "
                + string.Join(", ", this.BakColumns().Select(aColumn => Quote(aColumn) + " = " + Quote(aColumn + "Bak"))) + " WHERE \"UUID\" = @UUID";
            return _Comm;
        }

        /// <summary>
        /// 清除一个单元下各行的冲突状态；参数 @GroupUUID
        /// </summary>
        public DbCommand GetConflictValidCommand(DbConnection aConn, long aGroupUUID)
        {
            DbCommand _Comm = this.GetUpdateCommand(aConn, new List<SqlWhere> { this.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", aGroupUUID) }, "ConflictsStatus");
            this.SetParameter(_Comm, "ConflictsStatus", EConflictsStatus.Default);
            return _Comm;
        }
    }
}
