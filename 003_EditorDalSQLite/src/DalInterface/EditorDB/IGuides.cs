using System.Data.Common;
using Editor.DalInterface.Basic;

namespace Editor.DalInterface.EditorDB
{
    /// <summary>
    /// 表 JW_Guides 的数据访问
    /// </summary>
    public interface IGuides : IBasic
    {
        DbCommand GetUpdateCommand(DbConnection aConn, long aUUID, params string[] aValueColumns);

        DbCommand GetDefaultTagCommand(DbConnection aConn, long aUUID);
    }
}
