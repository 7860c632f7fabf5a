using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Links 的数据访问
    /// </summary>
    public interface ILinks : IBasic
    {
        DbCommand GetDeleteCommand(DbConnection aConn, long aUUID);

        DbCommand GetRestoreCommand(DbConnection aConn, long aUUID);

        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);

        DbCommand GetDefaultTagCommand(DbConnection aConn, List<long> aIndexs);

        DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID, long aNewUUID);

        DbCommand GetConflictValidCommand(DbConnection aConn, long aGroupUUID);
    }
}
