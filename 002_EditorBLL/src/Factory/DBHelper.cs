using System.Data.Common;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 一个账户数据库的操作助手：共用连接；写事务期间持有该库的写锁
    /// </summary>
    public class DBHelper
    {
        private readonly DBKey _Key;

        private DbTransaction _Tran;

        private bool _HasWriter;

        public DBHelper(DBKey aKey)
        {
            this._Key = aKey;
            this.Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
        }

        /// <summary>
        /// 该库的共用连接
        /// </summary>
        public DbConnection Conn { get; private set; }

        /// <summary>
        /// 取得写锁并开始事务
        /// </summary>
        public void BeginTransaction()
        {
            DalFactory.DBManager.DBLock.AcquireWriter(this._Key);
            this._HasWriter = true;
            this._Tran = this.Conn.BeginTransaction();
        }

        public void Commit()
        {
            this._Tran.Commit();
        }

        public void Rollback()
        {
            this._Tran.Rollback();
        }

        /// <summary>
        /// 释放写锁（未持有时不做事）
        /// </summary>
        public void ReleaseWriter()
        {
            if (this._HasWriter)
            {
                this._HasWriter = false;
                DalFactory.DBManager.DBLock.ReleaseWriter(this._Key);
            }
        }
    }
}
