using System;
using System.Collections.Generic;
using Report.Bll.BLLManager;
using Report.Model.Common;
using Report.Model.SQL.Model;

namespace Report.Bll.ReportDB
{
    /// <summary>
    /// 报告表的读取与删除
    /// </summary>
    public class BReport<T> where T : new()
    {
        /// <summary>
        /// 按条件读取；出错时返回 null
        /// </summary>
        public static List<T> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aOrderBy, int? aTop, params SqlColumn[] aColumns)
        {
            try
            {
                return BLLFactory.Table<T>().GetList(BLLFactory.DBManager.DbCon.GetConn(aKey), aWheres, aOrderBy, aTop, aColumns);
            }
            catch (Exception ex)
            {
                Log.BllLog.Bll.Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 写入（同主键则替换），一个事务；返回写入的行数，出错时返回 -1
        /// </summary>
        public static int Insert(DBKey aKey, List<T> aList)
        {
            DReport<T> _Table = BLLFactory.Table<T>();
            BLLFactory.DBManager.DBLock.AcquireWriter(aKey);
            try
            {
                System.Data.Common.DbConnection _Conn = BLLFactory.DBManager.DbCon.GetConn(aKey);
                using (System.Data.Common.DbTransaction _Tran = _Conn.BeginTransaction())
                using (System.Data.Common.DbCommand _Comm = _Table.GetReplaceCommand(_Conn))
                {
                    _Comm.Transaction = _Tran;
                    int _Count = 0;
                    foreach (T _Model in aList)
                    {
                        _Table.SetParameter(_Comm, _Model);
                        _Count += _Table.ExecuteNonQuery(_Comm);
                    }
                    _Tran.Commit();
                    return _Count;
                }
            }
            catch (Exception ex)
            {
                Log.BllLog.Bll.Print.Error(ex);
                return -1;
            }
            finally
            {
                BLLFactory.DBManager.DBLock.ReleaseWriter(aKey);
            }
        }

        /// <summary>
        /// 按条件删除，出错时返回 -1
        /// </summary>
        public static int Delete(DBKey aKey, List<SqlWhere> aWheres)
        {
            return BLLFactory.Table<T>().Delete(aKey, aWheres);
        }
    }
}
