using System.Data.Common;
using System.Linq;

namespace Editor.DalSQLite.Basic
{
    /// <summary>
    /// 子链与电话表所用：没有否定词个数列的表按UUID还原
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
    }
}
