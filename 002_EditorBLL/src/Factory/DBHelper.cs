using System;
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

        /// <summary>
        /// 在共用连接上执行带一个参数的查询，返回第一行第一列（没有行时为 null）
        /// </summary>
        public object ExecuteScalar(string aSql, string aParamName, object aValue)
        {
            using (DbCommand _Comm = this.Conn.CreateCommand())
            {
                _Comm.CommandText = aSql;
                DbParameter _Param = _Comm.CreateParameter();
                _Param.ParameterName = aParamName;
                _Param.Value = aValue;
                _Comm.Parameters.Add(_Param);
                return _Comm.ExecuteScalar();
            }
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
        /// 在该库的写事务中执行 aWork（参数为共用连接）：正常结束则提交；抛出异常（含取消）则记日志、回滚并返回 false
        /// </summary>
        public static bool RunInTransaction(DBKey aKey, Action<DbConnection> aWork)
        {
            DBHelper _Helper = null;
            bool _InTran = false;
            try
            {
                _Helper = new DBHelper(aKey);
                _Helper.BeginTransaction();
                _InTran = true;
                aWork(_Helper.Conn);
                _Helper.Commit();
                _InTran = false;
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                if (_InTran)
                {
                    try
                    {
                        _Helper.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex2);
                    }
                }
                return false;
            }
            finally
            {
                if (_Helper != null)
                {
                    _Helper.ReleaseWriter();
                }
            }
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
