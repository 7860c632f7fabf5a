using System.Data.Common;
using Editor.Domain.Common;

namespace Editor.DalInterface.Manager
{
    /// <summary>
    /// 数据库连接管理
    /// </summary>
    public interface IDBConnManager
    {
        DbConnection GetConn(DBKey aKey);

        DbConnection GetConnOnce(DBKey aKey);

        void CloseConn(DBKey aKey);

        bool DeleteDatabase(DBKey aKey);

        bool ClearDatabase(DBKey aKey);
    }
}
