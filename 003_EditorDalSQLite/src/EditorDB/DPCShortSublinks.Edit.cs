using System.Data.Common;
using Editor.DalSQLite.Basic;

namespace Editor.DalSQLite.EditorDB
{
    public partial class DPCShortSublinks
    {
        /// <summary>
        /// 按UUID改所给各列；条件参数 @UUID
        /// </summary>
        public DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns)
        {
            return this.GetUpdateByUUIDCommand(aConn, aUUID, aValueColumns);
        }

        /// <summary>
        /// 按UUID还原：标签、暂停与各文字、地址取其备份列；条件参数 @UUID
        /// </summary>
        public DbCommand GetRestoreCommand(DbConnection aConn, long aUUID)
        {
            return this.GetRestoreFromBakCommand(aConn, aUUID);
        }
    }
}
