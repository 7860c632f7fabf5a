using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.Domain.EditorDB;

namespace Editor.DalSQLite.EditorDB
{
    /// <summary>
    /// 表 JW_Sublink 的数据访问（SQLite）
    /// </summary>
    public class DSublink : DBasic, ISublink
    {
        private static readonly string[] _BakColumns = { JW_Sublink.DescUrl, JW_Sublink.Desc, JW_Sublink.Position, JW_Sublink.DeviceType, JW_Sublink.Pause, JW_Sublink.Repeat };

        /// <summary>
        /// 按UUID还原一行子链：标签与各列取其备份；参数 @UUID
        /// </summary>
        public DbCommand GetRestoreCommand(DbConnection aConn, long aUUID)
        {
            return this.GetRestoreCommand(aConn, aUUID, _BakColumns);
        }

        public DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns)
        {
            return this.GetUpdateCommandByUUID(aConn, aUUID, aValueColumns);
        }

        public DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID)
        {
            return this.GetDefaultTagCommand(aConn, aUUID, null, _BakColumns);
        }

        public DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs)
        {
            return this.GetDefaultTagCommand(aConn, 0, aIndexs, _BakColumns);
        }
    }
}
