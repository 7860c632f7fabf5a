/*
 * Static business-layer wrappers that run insert, replace, delete, update and select operations
 * for plan rows through the data-access object held in PlanDal. Each public method asks PlanDal to
 * build a DbCommand for the given connection and conditions, binds values, executes it, and turns
 * any exception into a logged error plus a fallback result: -1 for writes, 0 for GetCount, null
 * for methods returning an object, and nothing for the reader callbacks. Batch writes build one
 * command and rebind its parameters for each list item, summing the affected-row counts. Selected
 * rows become MPlan objects through ReaderToModel, fed the same column list used to build the
 * query.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using System.Runtime.CompilerServices;

namespace Editor.BLL.EditorDB
{
    public partial class BPlan
    {
        /// <summary>
        /// Resolved once when the type is first used and shared by every method here; if the
        /// factory throws at that point, the runtime reports a TypeInitializationException on each
        /// later call.
        /// </summary>
        private static IPlan PlanDal = Factory.DalFactory.EditorDB.Plan;

        /// <summary>
        /// NoInlining stops the JIT from inlining this method, so it stays a separate frame in the
        /// stack traces of the exceptions logged below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Insert(DbConnection aConn, List<MPlan> aList)
        {
            try
            {
                // Running total of affected rows, e.g. three items each inserting one row gives 3;
                // an empty list returns 0 without executing anything.
                int cnt = 0;
                // One command is created up front and reused, with only its parameter values
                // replaced for each item.
                DbCommand _Comm = PlanDal.GetInsertCommand(aConn);
                foreach (var item in aList)
                {
                    PlanDal.SetParameter(_Comm, item);
                    int r = PlanDal.ExecuteNonQuery(_Comm);
                    cnt += r;
                }
                return cnt;
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Rows already written for earlier items are not undone here, and their count is
                // lost because -1 replaces it.
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Replace(DbConnection aConn, List<MPlan> aList)
        {
            try
            {
                int cnt = 0;
                // Same loop as Insert, but with the replace command from PlanDal; the result is
                // the sum of what each execution reports.
                DbCommand _Comm = PlanDal.GetReplaceCommand(aConn);
                foreach (var item in aList)
                {
                    PlanDal.SetParameter(_Comm, item);
                    int r = PlanDal.ExecuteNonQuery(_Comm);
                    cnt += r;
                }
                return cnt;
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Delete(DbConnection aConn, List<Domain.SQL.Model.SqlWhere> aWheres)
        {
            try
            {
                // A single execution covers every row matching aWheres, so the result is the
                // affected-row count for the whole set rather than a per-item sum.
                DbCommand _Comm = PlanDal.GetDeleteCommand(aConn, aWheres);

                int r = PlanDal.ExecuteNonQuery(_Comm);
                return r;
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<Domain.SQL.Model.SqlWhere> aWheres, List<Editor.Domain.EditorDB.MPlan> aValueList, params string[] aValueColumns)
        {
            try
            {
                int cnt = 0;
                // The same conditions apply on every pass, so each item's values for aValueColumns
                // are written to the same matching rows; with two items and five matching rows the
                // total is 10 even though only five rows changed.
                DbCommand _Comm = PlanDal.GetUpdateCommand(aConn, aWheres, aValueColumns);
                foreach (var item in aValueList)
                {
                    // Only the columns named in aValueColumns are bound from the item, matching
                    // the columns the update command was built with.
                    PlanDal.SetParameter(_Comm, item, aValueColumns);
                    int r = PlanDal.ExecuteNonQuery(_Comm);
                    cnt += r;
                }
                return cnt;
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<Domain.SQL.Model.SqlWhere> aWheres, object aValue, string aValueColumn)
        {
            try
            {
                // The one-column array lets this overload reuse the general update command
                // builder; the next line binds aValue to that column by name.
                DbCommand _Comm = PlanDal.GetUpdateCommand(aConn, aWheres, new string[] { aValueColumn });
                PlanDal.SetParameter(_Comm, aValueColumn, aValue);
                int r = PlanDal.ExecuteNonQuery(_Comm);
                return r;
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<long> aIndexs, object aValue, string aValueColumn)
        {
            try
            {
                // An empty or null list returns 0 before any command is built, so this overload
                // never issues an update with no UUID condition.
                if (aIndexs == null || aIndexs.Count == 0)
                    return 0;
                List<Domain.SQL.Model.SqlWhere> wheres = new List<Domain.SQL.Model.SqlWhere>();
                if (aIndexs != null && aIndexs.Count > 0)
                {
                    // One id uses an equality condition on UUID; two or more, e.g. [7, 9], become
                    // a single contain condition built from the whole list.
                    if (aIndexs.Count == 1)
                    {
                        Domain.SQL.Model.SqlWhere where = PlanDal.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Plan.UUID, aIndexs[0]);
                        wheres.Add(where);
                    }
                    else
                    {
                        Domain.SQL.Model.SqlWhere where = PlanDal.GetWhereContain(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Plan.UUID, aIndexs);
                        wheres.Add(where);
                    }
                }

                DbCommand _Comm = PlanDal.GetUpdateCommand(aConn, wheres, new string[] { aValueColumn });
                PlanDal.SetParameter(_Comm, aValueColumn, aValue);
                int r = PlanDal.ExecuteNonQuery(_Comm);
                return r;
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, long aIndex, object aValue, string aValueColumn)
        {
            try
            {
                List<Domain.SQL.Model.SqlWhere> wheres = new List<Domain.SQL.Model.SqlWhere>();
                // The single id is matched against the UUID column, so at most the rows with that
                // UUID are updated.
                Domain.SQL.Model.SqlWhere where = PlanDal.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Plan.UUID, aIndex);
                wheres.Add(where);

                DbCommand _Comm = PlanDal.GetUpdateCommand(aConn, wheres, new string[] { aValueColumn });
                PlanDal.SetParameter(_Comm, aValueColumn, aValue);
                int r = PlanDal.ExecuteNonQuery(_Comm);
                return r;
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MPlan GetByIndex(DbConnection aConn, long aUUID, params Domain.SQL.Model.SqlColumn[] aColumns)
        {
            try
            {
                List<Domain.SQL.Model.SqlWhere> wheres = new List<Domain.SQL.Model.SqlWhere>();
                Domain.SQL.Model.SqlWhere where = PlanDal.GetWhereEqual(Domain.SQL.Enum.ESqlConnectionSign.And, JW_Plan.UUID, aUUID);
                wheres.Add(where);
                List<MPlan> ret = new List<MPlan>();
                // No sorting or grouping is requested; aColumns goes both to the select and to
                // ReaderToModel so the query and the mapping use one column list.
                DbCommand _Comm = PlanDal.GetSelectCommand(aConn, wheres, null, null, aColumns);
                using (var r = PlanDal.ExecuteReader(_Comm))
                {
                    // A null reader is treated the same as a query with no rows.
                    if (r != null)
                    {
                        while (r.Read())
                        {
                            MPlan item = new MPlan();
                            ReaderToModel(r, item, aColumns);
                            ret.Add(item);
                            // Only the first row is mapped; any further rows with the same UUID
                            // are ignored.
                            break;
                        }
                    }
                }
                // Null is returned both when nothing matched and when an exception was logged, so
                // callers cannot tell the two apart from the result.
                if (ret.Count == 0)
                    return null;
                else
                    return ret[0];
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCount(DbConnection aConn, List<Domain.SQL.Model.SqlWhere> aWheres)
        {
            try
            {
                // The raw text count(*) is passed as the selected column name so the select
                // builder produces a counting query; MyConvert.ToInt turns the scalar into an int.
                DbCommand _Comm = PlanDal.GetSelectCommand(aConn, aWheres, null, null, new Domain.SQL.Model.SqlColumn[] { new Domain.SQL.Model.SqlColumn() { ColumnName = "count(*)" } });
                return Pro.Common.MyConvert.ToInt(PlanDal.ExecuteScalar(_Comm));
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Errors yield 0, the same value as a query that matched no rows.
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPlan> GetList(DbConnection aConn, List<Domain.SQL.Model.SqlWhere> aWheres, List<Domain.SQL.Model.SqlSort> aSorts, List<Domain.SQL.Model.SqlGroup> aGroups, params Domain.SQL.Model.SqlColumn[] aColumns)
        {
            
            try
            {
                // The list comes back empty when there are no rows or the reader is null, and null
                // is reserved for a logged exception.
                List<MPlan> ret = new List<MPlan>();
                DbCommand _Comm = PlanDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (var r = PlanDal.ExecuteReader(_Comm))
                {
                    if (r != null)
                    {
                        while (r.Read())
                        {
                            MPlan item = new MPlan();
                            // Each row gets a fresh MPlan, so later rows never overwrite earlier
                            // entries.
                            ReaderToModel(r, item, aColumns);
                            ret.Add(item);
                        }
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Object GetScalar(DbConnection aConn, List<Domain.SQL.Model.SqlWhere> aWheres, List<Domain.SQL.Model.SqlSort> aSorts, List<Domain.SQL.Model.SqlGroup> aGroups, params Domain.SQL.Model.SqlColumn[] aColumns)
        {
            
            try
            {
                DbCommand _Comm = PlanDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // Whatever the DAL's scalar execution yields is passed straight through without
                // conversion.
                return PlanDal.ExecuteScalar(_Comm);
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbConnection aConn, List<Domain.SQL.Model.SqlWhere> aWheres, List<Domain.SQL.Model.SqlSort> aSorts, List<Domain.SQL.Model.SqlGroup> aGroups, Domain.SQL.Model.IDbDataReaderCallBack aCallback, params Domain.SQL.Model.SqlColumn[] aColumns)
        {
            try
            {
                // The callback receives the open reader and must consume it inside Invoke, because
                // the using block disposes it as soon as the callback returns.
                DbCommand _Comm = PlanDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (var r = PlanDal.ExecuteReader(_Comm))
                {
                    if (r != null)
                    {
                        // Exceptions thrown inside the callback are caught and logged by the
                        // handler below rather than reaching the caller.
                        aCallback.Invoke(r);
                    }
                }
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbCommand _Comm, Domain.SQL.Model.IDbDataReaderCallBack aCallback)
        {
            try
            {
                // The caller builds and owns this command, including its connection and
                // parameters; only execution, disposal of the reader and error logging happen
                // here.
                using (var r = PlanDal.ExecuteReader(_Comm))
                {
                    if (r != null)
                    {
                        aCallback.Invoke(r);
                    }
                }
            }
            catch (Exception ex)
            {
                
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
