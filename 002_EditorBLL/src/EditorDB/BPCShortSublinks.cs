/*
 * Wraps the data-access object for the PCShortSublinks table in static insert, replace, delete,
 * update and query methods, each run on a caller-supplied connection or command. Most methods ask
 * dal to build a DbCommand, fill its parameters, execute it through dal and, for reads, map each
 * row to MPCShortSublinks through ReaderToModel. The static dal field is the only shared state,
 * and the connection and any transaction around it stay with the caller. Exceptions raised inside
 * are logged, not thrown, and turned into a sentinel: -1 for writes, null for single-row, list and
 * scalar reads, 0 for counts, and nothing for reader callbacks.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.EditorDB;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// 数据访问对象，取自 DalFactory，所有方法共用
        /// </summary>
        private static IPCShortSublinks dal = Factory.DalFactory.EditorDB.PCShortSublinks;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Insert(DbConnection aConn, List<MPCShortSublinks> aList)
        {
            try
            {
                int nCount = 0;
                // One command is built before the loop and reused, and only its parameter values
                // change per model, so each list item is one execution.
                DbCommand cmd = dal.GetInsertCommand(aConn);
                foreach (MPCShortSublinks model in aList)
                {
                    dal.SetParameter(cmd, model);
                    int nRet = dal.ExecuteNonQuery(cmd);
                    nCount += nRet;
                }
                // Sum of rows affected: for example, three models that each insert one row give 3,
                // and an empty list gives 0.
                return nCount;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // A null list or any failing row ends here with -1, so the caller cannot tell how
                // many rows were already written, and this method does not undo them.
                return -1;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Replace(DbConnection aConn, List<MPCShortSublinks> aList)
        {
            try
            {
                int nCount = 0;
                // Mirrors Insert with the command from GetReplaceCommand, and the same summing and
                // -1 rules apply.
                DbCommand cmd = dal.GetReplaceCommand(aConn);
                foreach (MPCShortSublinks model in aList)
                {
                    dal.SetParameter(cmd, model);
                    int nRet = dal.ExecuteNonQuery(cmd);
                    nCount += nRet;
                }
                return nCount;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Delete(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // All conditions in aWheres go into one statement, so the result is the total
                // number of rows removed by a single execution.
                DbCommand cmd = dal.GetDeleteCommand(aConn, aWheres);
                int nRet = dal.ExecuteNonQuery(cmd);
                return nRet;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MPCShortSublinks> aValueList, params string[] aValueColumns)
        {
            try
            {
                int nCount = 0;
                // The WHERE conditions and the set of columns are fixed when the command is built,
                // so every model in aValueList runs against the same rows and only the values
                // change between executions.
                DbCommand cmd = dal.GetUpdateCommand(aConn, aWheres, aValueColumns);
                foreach (MPCShortSublinks modelValue in aValueList)
                {
                    // Only the columns named in aValueColumns are copied from the model into
                    // parameters.
                    dal.SetParameter(cmd, modelValue, aValueColumns);
                    int nRet = dal.ExecuteNonQuery(cmd);
                    nCount += nRet;
                }
                return nCount;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, object aValue, string aValueColumn)
        {
            try
            {
                // One column, one value and one execution against the rows matched by aWheres.
                DbCommand cmd = dal.GetUpdateCommand(aConn, aWheres, aValueColumn);
                dal.SetParameter(cmd, aValueColumn, aValue);
                int nRet = dal.ExecuteNonQuery(cmd);
                return nRet;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<long> aIndexs, object aValue, string aValueColumn)
        {
            // A null or empty id list matches no rows, so nothing is updated and 0 is returned.
            try
            {
                if (aIndexs == null || 0 == aIndexs.Count)
                    return 0;
                List<SqlWhere> wheres = new List<SqlWhere>();
                if (aIndexs != null && 0 < aIndexs.Count)
                {
                    // One id uses an equality condition and several use a containment condition on
                    // the same column. For example, [42] becomes an equality with 42, and [42, 43]
                    // becomes a containment over both.
                    if (1 == aIndexs.Count)
                    {
                        // The filtered column's name comes from the string table, and GetByIndex
                        // and the single-id Update filter on the same one.
                        SqlWhere where = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndexs[0]);
                        wheres.Add(where);
                    }
                    else
                    {
                        SqlWhere where = dal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndexs);
                        wheres.Add(where);
                    }
                }
                DbCommand cmd = dal.GetUpdateCommand(aConn, wheres, aValueColumn);
                dal.SetParameter(cmd, aValueColumn, aValue);
                int nRet = dal.ExecuteNonQuery(cmd);
                return nRet;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, long aIndex, object aValue, string aValueColumn)
        {
            try
            {
                List<SqlWhere> wheres = new List<SqlWhere>();
                // Same condition as the list overload with one id, but with no empty-list guard
                // because a long is always present.
                SqlWhere where = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndex);
                wheres.Add(where);
                DbCommand cmd = dal.GetUpdateCommand(aConn, wheres, aValueColumn);
                dal.SetParameter(cmd, aValueColumn, aValue);
                int nRet = dal.ExecuteNonQuery(cmd);
                return nRet;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MPCShortSublinks GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                List<SqlWhere> wheres = new List<SqlWhere>();
                SqlWhere where = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUID);
                wheres.Add(where);

                List<MPCShortSublinks> Models = new List<MPCShortSublinks>();
                // Sorts and groups are passed as null, so only the id filter and the requested
                // columns shape the query.
                DbCommand cmd = dal.GetSelectCommand(aConn, wheres, null, null, aColumns);
                using (DbDataReader Reader = dal.ExecuteReader(cmd))
                {
                    if (null != Reader)
                    {
                        while (Reader.Read())
                        {
                            MPCShortSublinks Model = new MPCShortSublinks();
                            ReaderToModel(Reader, Model, aColumns);
                            Models.Add(Model);

                            // Only the first row is mapped, and if the filter matches several, the
                            // rest are ignored.
                            break;
                        }
                    }
                }

                // Null here means no row matched, which the caller cannot tell apart from the null
                // returned after a logged failure.
                if (0 == Models.Count)
                    return null;

                return Models[0];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // Selects a single column whose name comes from the string table, and the scalar
                // result is converted to int.
                DbCommand cmd = dal.GetSelectCommand(aConn, aWheres, null, null,
                new SqlColumn()
                {
                    ColumnName = StringTable.StringTable.GetString(101410)
                });
                return Pro.Common.MyConvert.ToInt(dal.ExecuteScalar(cmd));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Failures return 0, not -1, so a failed count reads the same as an empty result.
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MPCShortSublinks> GetList(DbConnection aConn,
            List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MPCShortSublinks> Models = new List<MPCShortSublinks>();
                DbCommand cmd = dal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader Reader = dal.ExecuteReader(cmd))
                {
                    if (null != Reader)
                    {
                        while (Reader.Read())
                        {
                            MPCShortSublinks Model = new MPCShortSublinks();
                            // aColumns is passed on so that only the selected columns are read
                            // into each model.
                            ReaderToModel(Reader, Model, aColumns);
                            Models.Add(Model);
                        }
                    }
                }
                // No matches or a null reader give an empty list, and only a caught failure gives
                // null, so callers can tell the two apart.
                return Models;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object GetScalar(DbConnection aConn,
            List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand cmd = dal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // Whatever dal.ExecuteScalar yields is returned uncast, and converting it is left
                // to the caller.
                return dal.ExecuteScalar(cmd);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbConnection aConn,
            List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand cmd = dal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader Reader = dal.ExecuteReader(cmd))
                {
                    if (null != Reader)
                    {
                        // The callback runs while the reader is open, and the reader is disposed
                        // as soon as it returns, so the callback must finish reading and must not
                        // keep the reader.
                        aCallback(Reader);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the query or from the callback are logged and swallowed, and the
                // caller gets no signal that anything failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback)
        {
            try
            {
                // The caller's command is executed as given, since this overload builds nothing,
                // so its connection and parameters must already be set.
                using (DbDataReader Reader = dal.ExecuteReader(_Comm))
                {
                    if (null != Reader)
                    {
                        aCallback(Reader);
                    }
                }
            }
            catch (Exception ex)
            {
                // As in the other overload, a failure in the command or the callback is only
                // logged, and the reader is still disposed by the using block.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
