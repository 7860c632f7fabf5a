/*
 * Static data-access wrappers for link records (MLinks). Each method asks the shared linksDal
 * object for a DbCommand on the caller's connection, fills in its parameters, runs it and returns
 * the row count, a model list or a scalar. The caller opens, owns and closes the connection. Every
 * method catches all exceptions and logs them through the service locator instead of throwing.
 * Failure then shows up only as a sentinel value: -1 for writes, null for reads, 0 for GetCount,
 * and nothing at all for GetDataReader.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB {
    public partial class BLinks {
        /// <summary>
        /// Created once, when the type is first used, and shared by every method here, so all
        /// commands, WHERE clauses and executions go through this one data-access object.
        /// </summary>
        private static Editor.DalInterface.EditorDB.ILinks linksDal = Factory.DalFactory.EditorDB.Links;

        /// <summary>
        /// NoInlining keeps each public method as its own stack frame, so the method appears by
        /// name in the stack trace of any exception it logs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Insert(DbConnection aConn, List<MLinks> aList) {
            try {
                int Result = 0;
                // One insert command is built once and reused for every item; only its parameter
                // values change on each pass.
                DbCommand iComm = linksDal.GetInsertCommand(aConn);

                foreach (MLinks v in aList) {
                    linksDal.SetParameter(iComm, v);
                    // The affected-row counts are summed, so three models inserted one row each
                    // give 3. An empty list gives 0.
                    int iCount = linksDal.ExecuteNonQuery(iComm);
                    Result += iCount;
                }

                return Result;
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Replace(DbConnection aConn, List<MLinks> aList) {
            try {
                int Result = 0;
                // Works the same way as Insert, but with the replace command from the data layer.
                DbCommand iComm = linksDal.GetReplaceCommand(aConn);

                foreach (MLinks v in aList) {
                    linksDal.SetParameter(iComm, v);
                    int iCount = linksDal.ExecuteNonQuery(iComm);
                    Result += iCount;
                }

                return Result;
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Delete(DbConnection aConn, List<SqlWhere> aWheres) {
            try {
                // All conditions in aWheres go into one statement, so this is a single execution,
                // and its affected-row count is returned directly.
                DbCommand iComm = linksDal.GetDeleteCommand(aConn, aWheres);
                return linksDal.ExecuteNonQuery(iComm);
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return -1;
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MLinks> aValueList, params string[] aValueColumns) {
            try {
                int Result = 0;
                // The WHERE clause and the SET column list are fixed once for the command. Each
                // model then overwrites only the parameters for aValueColumns.
                DbCommand iComm = linksDal.GetUpdateCommand(aConn, aWheres, aValueColumns);

                // Every model is run against the same WHERE clause, and the counts are added up.
                // With two models and a WHERE that matches 4 rows, the result is 8.
                foreach (MLinks v in aValueList) {
                    linksDal.SetParameter(iComm, v, aValueColumns);
                    int iCount = linksDal.ExecuteNonQuery(iComm);
                    Result += iCount;
                }

                return Result;
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, object aValue, string aValueColumn) {
            try {
                // Updates the single column aValueColumn to aValue on every row matched by
                // aWheres.
                DbCommand iComm = linksDal.GetUpdateCommand(aConn, aWheres, aValueColumn);
                linksDal.SetParameter(iComm, aValueColumn, aValue);
                return linksDal.ExecuteNonQuery(iComm);
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<long> aIndexs, object aValue, string aValueColumn) {
            try {
                List<SqlWhere> iWheres = new List<SqlWhere>();

                // A null or empty aIndexs matches no rows, so nothing is updated and 0 is returned.
                if (aIndexs == null || aIndexs.Count == 0) {
                    return 0;
                }

                // With exactly one index, an equality condition is built. With more than one, a
                // contain condition is built over the whole list. For example, [5] gives equality
                // on 5, while [5, 7, 9] gives one condition covering all three values.
                if (aIndexs != null && aIndexs.Count > 0) {
                    if (aIndexs.Count == 1) {
                        // The column compared is the one returned by StringTable.GetString(12488),
                        // the same column GetByIndex and the single-index Update use.
                        SqlWhere iWhere = linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndexs[0]);
                        iWheres.Add(iWhere);
                    } else {
                        SqlWhere iWhere = linksDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndexs);
                        iWheres.Add(iWhere);
                    }
                }

                DbCommand iComm = linksDal.GetUpdateCommand(aConn, iWheres, aValueColumn);
                linksDal.SetParameter(iComm, aValueColumn, aValue);
                return linksDal.ExecuteNonQuery(iComm);
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, long aIndex, object aValue, string aValueColumn) {
            try {
                List<SqlWhere> iWheres = new List<SqlWhere>();
                // Same update as the list overload, restricted to the single row whose matching
                // column equals aIndex.
                SqlWhere iWhere = linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndex);
                iWheres.Add(iWhere);

                DbCommand iComm = linksDal.GetUpdateCommand(aConn, iWheres, aValueColumn);
                linksDal.SetParameter(iComm, aValueColumn, aValue);
                return linksDal.ExecuteNonQuery(iComm);
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return -1;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MLinks GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns) {
            try {
                List<SqlWhere> iWheres = new List<SqlWhere>();
                SqlWhere iWhere = linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUID);
                iWheres.Add(iWhere);

                List<MLinks> iList = new List<MLinks>();
                // No sorting or grouping is requested. aColumns limits which columns are selected,
                // and the same array is passed to ReaderToModel.
                var iComm = linksDal.GetSelectCommand(aConn, iWheres, null, null, aColumns);
                using (DbDataReader iReader = linksDal.ExecuteReader(iComm)) {
                    if (iReader != null) {
                        while (iReader.Read()) {
                            MLinks v = new MLinks();
                            ReaderToModel(iReader, v, aColumns);
                            iList.Add(v);
                            // Only the first row read is kept, even if the condition matches
                            // several rows.
                            break;
                        }
                    }
                }
                // Returns null both when no row matches and when an exception was caught, so
                // callers cannot tell these two cases apart.
                if (iList.Count == 0) {
                    return null;
                }
                return iList[0];
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres) {
            try {
                // The query selects a single column expression taken from string table entry
                // 101410. ExecuteScalar reads the first column of the first row, and
                // MyConvert.ToInt turns it into an int.
                DbCommand iComm = linksDal.GetSelectCommand(aConn, aWheres, null, null, new SqlColumn() { ColumnName = StringTable.StringTable.GetString(101410) });
                return MyConvert.ToInt(linksDal.ExecuteScalar(iComm));
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                // An error returns 0, which looks the same as "no matching rows".
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MLinks> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns) {
            try {
                List<MLinks> iList = new List<MLinks>();
                var iComm = linksDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // Each row read becomes a new MLinks added in reader order, so the aSorts ordering
                // is preserved.
                using (DbDataReader iReader = linksDal.ExecuteReader(iComm)) {
                    if (iReader != null) {
                        while (iReader.Read()) {
                            MLinks v = new MLinks();
                            ReaderToModel(iReader, v, aColumns);
                            iList.Add(v);
                        }
                    }
                }
                // When nothing matches, the result is an empty list. Null is returned only after
                // an exception, so callers should check for null.
                return iList;
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetScalar(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns) {
            try {
                var iComm = linksDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // Returns the first column of the first result row, or null after an error.
                return linksDal.ExecuteScalar(iComm);
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, Editor.Domain.SQL.Model.IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns) {
            try {
                var iComm = linksDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader iReader = linksDal.ExecuteReader(iComm)) {
                    if (iReader != null) {
                        // The reader is disposed as soon as the callback returns, so the callback
                        // must finish all reading inside the call and must not keep the reader.
                        aCallback(iReader);
                    }
                }
            } catch (Exception e) {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbCommand _Comm, Editor.Domain.SQL.Model.IDbDataReaderCallBack aCallback) {
            try {
                using (DbDataReader iReader = linksDal.ExecuteReader(_Comm)) {
                    if (iReader != null) {
                        aCallback(iReader);
                    }
                }
            } catch (Exception e) {
                // Exceptions from the callback itself are caught and logged here too, so the
                // caller gets no signal that reading failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
    }
}
