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
        /// 按条件删除，出错时返回 -1
        /// </summary>
        public static int Delete(DBKey aKey, List<SqlWhere> aWheres)
        {
            return BLLFactory.Table<T>().Delete(aKey, aWheres);
        }
    }
}
