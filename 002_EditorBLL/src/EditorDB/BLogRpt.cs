namespace Editor.BLL.EditorDB
{
    using Bootstrap2;
    using Editor.BLL.Factory;
    using Editor.DalInterface.Basic;
    using Editor.DalInterface.EditorDB;
    using Editor.Domain.Common;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Model;
    using Pro.Common;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;

    /// <summary>
    /// 报告下载记录（JW_LogRpt：已下载的报告日期）
    /// </summary>
    public class BLogRpt
    {
        /// <summary>
        /// 写入（同日覆盖），返回影响行数，出错返回 -1
        /// </summary>
        public static int Replace(DbConnection aConn, List<MLogRpt> aList)
        {
            try
            {
                int iCount = 0;
                DbCommand iCmd = iRepository.GetReplaceCommand(aConn);
                foreach (MLogRpt iain in aList)
                {
                    iRepository.SetParameter(iCmd, iain);
                    iCount += iRepository.ExecuteNonQuery(iCmd);
                }
                return iCount;
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
                return -1;
            }
        }

        /// <summary>
        /// 按条件查询，出错返回 null
        /// </summary>
        public static List<MLogRpt> GetList(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                List<MLogRpt> iList = new List<MLogRpt>();
                DbCommand iCmd = iRepository.GetSelectCommand(aConn, aWheres, null, null);
                using (DbDataReader iReader = iRepository.ExecuteReader(iCmd))
                {
                    while (iReader.Read())
                    {
                        MLogRpt iResult = new MLogRpt();
                        iResult.ReportDate = MyConvert.ToDateTime(iReader[JW_LogRpt.ReportDate]);
                        iResult.Status = MyConvert.ToInt(iReader[JW_LogRpt.Status]);
                        iList.Add(iResult);
                    }
                }
                return iList;
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
                return null;
            }
        }

        private static ILogRpt iRepository = DalFactory.EditorDB.LogRpt;
    }
}
