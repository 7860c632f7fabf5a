/*
 * Query half of the partial BPlan class: each method opens a DBHelper for the given DBKey and asks
 * PlanDal for a select command (plain, union, or "full" bounded by a report filter). It then
 * either reads the rows into MPlan models or hands the command to the shared reader-callback
 * overload. The UUID- and ID-list overloads only turn a key list into one where clause (equality
 * for one key, containment for several) and delegate to the where-clause overloads. Every method
 * catches and logs its own exceptions, so list methods return null on failure and an empty list
 * for an empty key list, while the void methods give the caller no failure signal.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Editor.Domain.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using System.Data.Common;
using Editor.DalInterface;
using Editor.DalInterface.Basic;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Common.Report;
using Pro.Common;
using Editor.Domain.SQL.Model;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Collections.Concurrent;
using Editor.Domain;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 业务类
    /// </summary>
    public partial class BPlan
    {
        #region Common

        #region GetList

        /// <summary>
        /// Core list query: ReaderToModel is given the same aColumns that shaped the select, so the
        /// columns requested and the fields filled stay aligned. NoInlining, used on every method
        /// here, stops the JIT from inlining the method into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlan> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                // Created before the query so a null reader or a reader with no rows still yields
                // an empty list rather than null.
                List<MPlan> ms = new List<MPlan>();

                // A new DBHelper per call; PlanDal builds the command on its Conn.
                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = PlanDal.GetSelectCommand(helper.Conn, aWheres, aSorts, aGroups, aColumns);
                // The using block closes the reader even when mapping a row throws.
                using (DbDataReader dr = PlanDal.ExecuteReader(cmd))
                {
                    // A null reader is treated as zero rows, not as an error.
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            // A fresh model per row; fields for columns outside aColumns keep
                            // their defaults.
                            MPlan m = new MPlan();
                            ReaderToModel(dr, m, aColumns);
                            m.SetViewValue();// 设置为了界面绑定和查询条件Grid绑定的数据
                            ms.Add(m);
                        }
                    }
                }
                return ms;
            }
            catch (Exception ex)
            {
                // Any exception from building, executing or mapping lands here, so callers must
                // treat null as failure, distinct from an empty result.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlan> GetList(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                // A null or empty key list returns an empty list without building a command or
                // touching the database.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPlan>();
                }
                List<SqlWhere> wheres = new List<SqlWhere>();
                // One key becomes an equality test and several become one containment test: [42]
                // gives UUID = 42, while [42, 43] gives a single containment clause on UUID.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhere = PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, aUUIDs[0]);
                    wheres.Add(aWhere);
                }
                else
                {
                    SqlWhere aWhere = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aUUIDs);
                    wheres.Add(aWhere);
                }
                // No sorts or groups are passed, so row order is whatever the database returns and
                // need not follow aUUIDs. GetList catches its own exceptions, so this catch only
                // covers building the where clause above.
                return GetList(aKey, wheres, null, null, aColumns);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Maps ID values to the UUID values of the matching rows, reading only the UUID column
        /// instead of whole models.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<long> GetUUIDList(DBKey aKey, List<long> aIDs)
        {
            try
            {
                if (aIDs == null || aIDs.Count == 0)
                {
                    return new List<long>();
                }
                List<SqlWhere> wheres = new List<SqlWhere>();
                if (aIDs.Count == 1)
                {
                    SqlWhere aWhere = PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.ID, aIDs[0]);
                    wheres.Add(aWhere);
                }
                else
                {
                    SqlWhere aWhere = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.ID, aIDs);
                    wheres.Add(aWhere);
                }
                // Rows whose UUID is DBNull are skipped, so the result can be shorter than aIDs,
                // and its order comes from the reader, not from aIDs.
                List<long> ms = new List<long>();

                DBHelper helper = new DBHelper(aKey);
                // The select names only JW_Plan.UUID on JW_Plan.TableName, so the reader has a
                // single column, read back by name below.
                DbCommand cmd = PlanDal.GetSelectCommand(helper.Conn, wheres, null, null,
                    new SqlColumn() { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName }
                    );
                using (DbDataReader dr = PlanDal.ExecuteReader(cmd))
                {
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            object value = dr[JW_Plan.UUID];
                            if (value != DBNull.Value)
                            {
                                ms.Add(value.ToLong());
                            }
                        }
                    }
                }
                return ms;
            }
            catch (Exception ex)
            {
                // Unlike the other catches, this one logs a string-table message along with the
                // exception.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(109804), ex);
                return null;
            }
        }
        #endregion
        #region GetList
        /// <summary>
        /// Same flow as GetList, but the command comes from GetSelectUnionCommand, so the where,
        /// sort and group lists apply to the union query PlanDal builds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlan> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MPlan> ms = new List<MPlan>();

                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = PlanDal.GetSelectUnionCommand(helper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader dr = PlanDal.ExecuteReader(cmd))
                {
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            MPlan m = new MPlan();
                            ReaderToModel(dr, m, aColumns);
                            m.SetViewValue();// 设置为了界面绑定和查询条件Grid绑定的数据
                            ms.Add(m);
                        }
                    }
                }
                return ms;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// UUID-list wrapper for GetListUnion, with the same empty-input shortcut and the same
        /// choice between equality and containment as the GetList overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlan> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPlan>();
                }
                List<SqlWhere> wheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhere = PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, aUUIDs[0]);
                    wheres.Add(aWhere);
                }
                else
                {
                    SqlWhere aWhere = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aUUIDs);
                    wheres.Add(aWhere);
                }
                return GetListUnion(aKey, wheres, null, null, aColumns);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region GetList
        /// <summary>
        /// Like GetList, but the command is built with the filter's StartDate, EndDate and
        /// DeviceType, and five extra result columns are read into the model after ReaderToModel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlan> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MPlan> ms = new List<MPlan>();

                DBHelper helper = new DBHelper(aKey);
                // aRecordReportFilter is dereferenced here, so a null filter throws, is logged
                // below, and the method returns null.
                DbCommand cmd = PlanDal.GetSelectFullCommand(helper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader dr = PlanDal.ExecuteReader(cmd))
                {
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            MPlan m = new MPlan();
                            ReaderToModel(dr, m, aColumns);
                            // Each extra column is read by its DBName field name; a DBNull leaves
                            // that model property untouched.
                            object value = null;
                            value = dr[DBName.FN_RCost];
                            if (value != DBNull.Value)
                            {
                                m.RCost = MyConvert.ToDouble(value);
                            }
                            value = dr[DBName.FN_RImpression];
                            if (value != DBNull.Value)
                            {
                                // This is an unboxing cast, so the value must arrive as a boxed
                                // long; any other type throws, is caught below, and the method
                                // returns null.
                                m.RImpression = (long)value;
                            }
                            value = dr[DBName.FN_RClick];
                            if (value != DBNull.Value)
                            {
                                m.RClick = (long)value;
                            }
                            value = dr[DBName.FN_RCpc];
                            if (value != DBNull.Value)
                            {
                                m.RCpc = MyConvert.ToDouble(value);
                            }
                            value = dr[DBName.FN_RCtr];
                            if (value != DBNull.Value)
                            {
                                m.RCtr = MyConvert.ToDouble(value);
                            }
                            // Runs after the extra fields are assigned, so they are already in
                            // place when it is called.
                            m.SetViewValue();// 设置为了界面绑定和查询条件Grid绑定的数据
                            ms.Add(m);
                        }
                    }
                }
                return ms;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// UUID-list wrapper for GetListFull; the filter is passed through unchanged, and an empty
        /// aUUIDs returns before the filter is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlan> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPlan>();
                }
                List<SqlWhere> wheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhere = PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, aUUIDs[0]);
                    wheres.Add(aWhere);
                }
                else
                {
                    SqlWhere aWhere = PlanDal.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, aUUIDs);
                    wheres.Add(aWhere);
                }
                return GetListFull(aKey, wheres, aRecordReportFilter, null, null, aColumns);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region GetDataReader

        /// <summary>
        /// Streaming counterpart of GetList: builds the same select and passes the command to the
        /// GetDataReader(cmd, callback) overload, so rows go to aCallback instead of a list. Being
        /// void, it reports failure only through the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<Editor.Domain.SQL.Model.SqlWhere> aWheres, List<Editor.Domain.SQL.Model.SqlSort> aSorts, List<Editor.Domain.SQL.Model.SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = PlanDal.GetSelectCommand(helper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(cmd, aCallback);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return;
            }
        }

        #endregion

        #region GetDataReader

        /// <summary>
        /// Same as GetDataReader, but with the union command from PlanDal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderUnion(DBKey aKey, List<Editor.Domain.SQL.Model.SqlWhere> aWheres, List<Editor.Domain.SQL.Model.SqlSort> aSorts, List<Editor.Domain.SQL.Model.SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = PlanDal.GetSelectUnionCommand(helper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(cmd, aCallback);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return;
            }
        }

        #endregion

        #region GetDataReaderFull
        /// <summary>
        /// Streaming counterpart of GetListFull; the filter is read before the command exists, so
        /// with a null filter the error is logged and aCallback is never given a command.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<Editor.Domain.SQL.Model.SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<Editor.Domain.SQL.Model.SqlSort> aSorts, List<Editor.Domain.SQL.Model.SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = PlanDal.GetSelectFullCommand(helper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(cmd, aCallback);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return;
            }
        }

        /// <summary>
        /// Fetches one model by UUID by opening a DBHelper for aKey and delegating to the
        /// connection-based GetByIndex overload; an exception here is logged and yields null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPlan GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper helper = new DBHelper(aKey);
                return GetByIndex(helper.Conn, aUUID, aColumns);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

        #endregion
    }
}
