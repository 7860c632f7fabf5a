using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Windows 的数据访问
    /// </summary>
    public interface IWindows : IBasic
    {
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        DbCommand GetDeleteCommand(DbConnection aConn, long aUUID);

        DbCommand GetRestoreCommand(DbConnection aConn, long aUUID);

        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);

        DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs);
    }
}
