using Editor.Domain.Common;

namespace Editor.DalInterface.Manager
{
    /// <summary>
    /// 数据库读写锁管理
    /// </summary>
    public interface IDBLockManager
    {
        void AcquireReader(DBKey aKey);

        bool AcquireReader(DBKey aKey, int aTimeout);

        void AcquireWriter(DBKey aKey);

        bool AcquireWriter(DBKey aKey, int aTimeout);

        void ReleaseReader(DBKey aKey);

        void ReleaseWriter(DBKey aKey);
    }
}
