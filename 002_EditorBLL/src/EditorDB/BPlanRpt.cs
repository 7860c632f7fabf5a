/*
 * Provides the business-layer operations for plan report rows by wrapping an IPlanRpt repository
 * that the static constructor takes from DalFactory. Each method asks the repository to build a
 * command for the caller's open connection, runs it, and maps result rows into MPlanRpt models
 * through ReaderToModel. Errors are never thrown to the caller: every method catches, logs and
 * returns a sentinel instead. The sentinel is -1 for writes, 0 for the count, null for lookups,
 * lists and scalars, and nothing for the void methods. Edit and SetAddDefaultBase work only on
 * in-memory models and do not touch the database.
 */
namespace Editor.BLL.EditorDB
{
    using Bootstrap2;
    using Editor.BLL.Factory;
    using Editor.Domain.SQL.Enum;
    using Editor.DalInterface.Basic;
    using Editor.DalInterface.EditorDB;
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Model;
    using Pro.Common;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Runtime.CompilerServices;

    public class BPlanRpt
    {
        #region 1-操作方法

        /// <summary>
        /// Prepares one insert command and reuses it, rebinding its parameters from each model in
        /// turn, then returns the sum of affected rows. An empty list returns 0 without executing
        /// anything. An exception returns -1, and rows already inserted before the failing one are
        /// not undone here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Insert(DbConnection aConn, List<MPlanRpt> aList)
        {
            try
            {
                int iCount = 0;
                DbCommand iCmd = iRepository.GetInsertCommand(aConn);
                foreach (MPlanRpt iain in aList)
                {
                    iRepository.SetParameter(iCmd, iain);
                    int iRow = iRepository.ExecuteNonQuery(iCmd);
                    iCount += iRow;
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
        /// Follows the same prepare-once, rebind-per-model loop as Insert but with the repository's
        /// replace command, summing the affected rows or returning -1 on error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Replace(DbConnection aConn, List<MPlanRpt> aList)
        {
            try
            {
                int iCount = 0;
                DbCommand iCmd = iRepository.GetReplaceCommand(aConn);
                foreach (MPlanRpt iain in aList)
                {
                    iRepository.SetParameter(iCmd, iain);
                    int iRow = iRepository.ExecuteNonQuery(iCmd);
                    iCount += iRow;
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
        /// Removes every row matching aWheres in one statement and returns the affected count, or
        /// -1 on error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Delete(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                DbCommand iCmd = iRepository.GetDeleteCommand(aConn, aWheres);
                return iRepository.ExecuteNonQuery(iCmd);
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
                return -1;
            }
        }

        /// <summary>
        /// Applies the same WHERE conditions for every model, so each iteration updates the same
        /// matched rows with the next model's values. Only the columns named in aValueColumns are
        /// set and bound. For example, two models against a condition matching three rows run two
        /// updates and can return 6.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MPlanRpt> aValueList, params string[] aValueColumns)
        {
            try
            {
                int iCount = 0;
                DbCommand iCmd = iRepository.GetUpdateCommand(aConn, aWheres, aValueColumns);
                foreach (MPlanRpt iaVin in aValueList)
                {
                    iRepository.SetParameter(iCmd, iaVin, aValueColumns);
                    int iRow = iRepository.ExecuteNonQuery(iCmd);
                    iCount += iRow;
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
        /// Single-value overload that updates one column to aValue for all rows matching aWheres,
        /// binding the value by column name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, object aValue, string aValueColumn)
        {
            try
            {
                DbCommand iCmd = iRepository.GetUpdateCommand(aConn, aWheres, new string[] { aValueColumn });
                iRepository.SetParameter(iCmd, aValueColumn, aValue);
                return iRepository.ExecuteNonQuery(iCmd);
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
                return -1;
            }
        }

        /// <summary>
        /// Looks up one report row by the combination of ID, report date and device type, all
        /// joined with And. Only the listed columns are selected and filled. The method returns
        /// null both when no row matches and when an error occurs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPlanRpt GetByIndex(DbConnection aConn, long aID, DateTime aReportDate, EDeviceType aDeviceType, params SqlColumn[] aColumns)
        {
            try
            {
                List<SqlWhere> iWhereList = new List<SqlWhere>();
                SqlWhere iWhereA = iRepository.GetWhereEqual(ESqlConnectionSign.And, JW_PlanRpt.ID, aID);
                iWhereList.Add(iWhereA);
                SqlWhere iWhereB = iRepository.GetWhereEqual(ESqlConnectionSign.And, JW_PlanRpt.ReportDate, aReportDate);
                iWhereList.Add(iWhereB);
                SqlWhere iWhereC = iRepository.GetWhereEqual(ESqlConnectionSign.And, JW_PlanRpt.DeviceType, aDeviceType);
                iWhereList.Add(iWhereC);

                List<MPlanRpt> iList = new List<MPlanRpt>();
                DbCommand iCmd = iRepository.GetSelectCommand(aConn, iWhereList, null, null, aColumns);
                using (DbDataReader iReader = iRepository.ExecuteReader(iCmd))
                {
                    if (iReader != null)
                    {
                        while (iReader.Read())
                        {
                            MPlanRpt iResult = new MPlanRpt();
                            ReaderToModel(iReader, iResult, aColumns);
                            iList.Add(iResult);
                            // Only the first row is mapped; any further matches are ignored.
                            break;
                        }
                    }
                }
                if (iList.Count != 0)
                {
                    return iList[0];
                }
                return null;
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
                return null;
            }
        }

        #endregion

        #region 2-查询方法

        /// <summary>
        /// Passes the COUNT(1) expression as a column name so the select returns a single count,
        /// which MyConvert.ToInt turns into an int. An error returns 0, the same value as no
        /// matching rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                DbCommand iCmd = iRepository.GetSelectCommand(aConn, aWheres, null, null,
                    new SqlColumn { ColumnName = "COUNT(1)" });
                return MyConvert.ToInt(iRepository.ExecuteScalar(iCmd));
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
                return 0;
            }
        }

        /// <summary>
        /// Returns an empty list when nothing matches or the reader is null, and null only on an
        /// exception. The same columns drive both the select and the mapping, so models carry only
        /// the selected fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlanRpt> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MPlanRpt> iList = new List<MPlanRpt>();
                DbCommand iCmd = iRepository.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader iReader = iRepository.ExecuteReader(iCmd))
                {
                    if (iReader != null)
                    {
                        while (iReader.Read())
                        {
                            MPlanRpt iResult = new MPlanRpt();
                            ReaderToModel(iReader, iResult, aColumns);
                            iList.Add(iResult);
                        }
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

        /// <summary>
        /// Returns the first column of the first result row through ExecuteScalar, or null on
        /// error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetScalar(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand iCmd = iRepository.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                return iRepository.ExecuteScalar(iCmd);
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
                return null;
            }
        }

        /// <summary>
        /// Hands the open reader to the callback, which must read everything it needs before
        /// returning because the reader is disposed right afterwards. Exceptions thrown by the
        /// callback are also caught and logged here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand iCmd = iRepository.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader iReader = iRepository.ExecuteReader(iCmd))
                {
                    if (iReader != null)
                    {
                        aCallback(iReader);
                    }
                }
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
            }
        }

        /// <summary>
        /// Same as the overload above but runs a command the caller has already built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback)
        {
            try
            {
                using (DbDataReader iReader = iRepository.ExecuteReader(_Comm))
                {
                    if (iReader != null)
                    {
                        aCallback(iReader);
                    }
                }
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
            }
        }

        #endregion


        /// <summary>
        /// With no columns given, all nine known fields are read by name, so the reader must
        /// contain every one of them. With columns given, only those are read. An exception is
        /// logged and leaves the model partly filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReaderToModel(DbDataReader aReader, MPlanRpt aTargetModel, params SqlColumn[] aColumns)
        {
            try
            {
                if (aTargetModel == null)
                {
                    return;
                }
                if (aColumns == null || aColumns.Length == 0)
                {
                    aTargetModel.SqlSetID(aReader[JW_PlanRpt.ID]);
                    aTargetModel.SqlSetClick(aReader[JW_PlanRpt.Click]);
                    aTargetModel.SqlSetCost(aReader[JW_PlanRpt.Cost]);
                    aTargetModel.SqlSetImpression(aReader[JW_PlanRpt.Impression]);
                    aTargetModel.SqlSetCpc(aReader[JW_PlanRpt.Cpc]);
                    aTargetModel.SqlSetCtr(aReader[JW_PlanRpt.Ctr]);
                    aTargetModel.SqlSetReportDate(aReader[JW_PlanRpt.ReportDate]);
                    aTargetModel.SqlSetDeviceType(aReader[JW_PlanRpt.DeviceType]);
                    aTargetModel.SqlSetLastUpdateTime(aReader[JW_PlanRpt.LastUpdateTime]);
                }
                else
                {
                    foreach (SqlColumn iColumn in aColumns)
                    {
                        object iV = null;
                        // The value is read before the name is matched, so a column name outside
                        // the switch must still exist in the reader even though its value is then
                        // ignored.
                        iV = aReader[iColumn.ColumnName];
                        switch (iColumn.ColumnName)
                        {
                            case JW_PlanRpt.ID:
                                aTargetModel.SqlSetID(iV);
                                break;
                            case JW_PlanRpt.Click:
                                aTargetModel.SqlSetClick(iV);
                                break;
                            case JW_PlanRpt.Cost:
                                aTargetModel.SqlSetCost(iV);
                                break;
                            case JW_PlanRpt.Impression:
                                aTargetModel.SqlSetImpression(iV);
                                break;
                            case JW_PlanRpt.Cpc:
                                aTargetModel.SqlSetCpc(iV);
                                break;
                            case JW_PlanRpt.Ctr:
                                aTargetModel.SqlSetCtr(iV);
                                break;
                            case JW_PlanRpt.ReportDate:
                                aTargetModel.SqlSetReportDate(iV);
                                break;
                            case JW_PlanRpt.DeviceType:
                                aTargetModel.SqlSetDeviceType(iV);
                                break;
                            case JW_PlanRpt.LastUpdateTime:
                                aTargetModel.SqlSetLastUpdateTime(iV);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
            }
        }

        /// <summary>
        /// Resets a new model to creation defaults: zero for the ID and every metric, the current
        /// local time for both dates, and the PC device type. A null model is left untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(DBKey aKey, MPlanRpt aSource)
        {
            try
            {
                if (aSource != null)
                {
                    aSource.ID = 0;
                    aSource.Click = 0;
                    aSource.Cost = 0;
                    aSource.Impression = 0;
                    aSource.Cpc = 0;
                    aSource.Ctr = 0;
                    aSource.ReportDate = DateTime.Now;
                    aSource.DeviceType = EDeviceType.PC;
                    aSource.LastUpdateTime = DateTime.Now;
                }
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
            }
        }

        /// <summary>
        /// Copies only the fields named in aValueColumns from aValue into aSource; unknown names
        /// are skipped and nothing happens if either model is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Edit(MPlanRpt aSource, MPlanRpt aValue, params string[] aValueColumns)
        {
            try
            {
                if (aSource != null && aValue != null)
                {
                    foreach (string iColumn in aValueColumns)
                    {
                        switch (iColumn)
                        {
                            case JW_PlanRpt.ID:
                                aSource.ID = aValue.ID;
                                break;
                            case JW_PlanRpt.Click:
                                aSource.Click = aValue.Click;
                                break;
                            case JW_PlanRpt.Cost:
                                aSource.Cost = aValue.Cost;
                                break;
                            case JW_PlanRpt.Impression:
                                aSource.Impression = aValue.Impression;
                                break;
                            case JW_PlanRpt.Cpc:
                                aSource.Cpc = aValue.Cpc;
                                break;
                            case JW_PlanRpt.Ctr:
                                aSource.Ctr = aValue.Ctr;
                                break;
                            case JW_PlanRpt.ReportDate:
                                aSource.ReportDate = aValue.ReportDate;
                                break;
                            case JW_PlanRpt.DeviceType:
                                aSource.DeviceType = aValue.DeviceType;
                                break;
                            case JW_PlanRpt.LastUpdateTime:
                                aSource.LastUpdateTime = aValue.LastUpdateTime;
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateBak(MPlanRpt aSource)
        {
            try
            {

            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreBak(MPlanRpt aSource)
        {
            try
            {

            }
            catch (Exception iex)
            {
                ServiceLocator.GetLogParent().Print.Error(iex);
            }
        }

        #region 变量定义

        /// <summary>
        /// Shared by every static method. The static constructor assigns it before any of those
        /// methods can run.
        /// </summary>
        private static IPlanRpt iRepository;

        static BPlanRpt()
        {
            iRepository = DalFactory.EditorDB.PlanRpt;
        }

        #endregion
    }
}
