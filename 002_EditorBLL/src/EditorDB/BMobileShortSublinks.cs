/*
 * Wraps a shared data-access object so callers can write, update, delete and read
 * MobileShortSublinks rows over a DbConnection they supply. Each method asks that object to build
 * a DbCommand on the given connection, binds parameter values, and executes it. Read methods turn
 * each row into an MMobileShortSublinks through ReaderToModel. The batch write methods build one
 * command and rebind it for every model, adding up the affected rows. Every method catches any
 * exception, logs it through the service locator's logger and returns a fixed value instead: -1
 * for writes, 0 for the count, null for reads, and nothing for the reader callbacks.
 */
using Editor.Domain.SQL.Model;
using System;
using System.Data.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.DalInterface.EditorDB;
using System.Collections.Generic;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 数据处理类
    /// </summary>
    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// The data-access object is taken from DalFactory when the type initializes and is shared
        /// by every static method here.
        /// </summary>
        private static IMobileShortSublinks MobileShortSublinksDal = Factory.DalFactory.EditorDB.MobileShortSublinks;
        #region 写入

        /// <summary>
        /// 生成数据
        /// </summary>
        public static int Insert(DbConnection aConn, List<MMobileShortSublinks> aList)
        {
            // The insert command is built once before the loop and reused for every model. If a
            // later model fails, the rows already inserted stay written, but the method logs the
            // error and returns -1 instead of the partial count.
            try
            {
                // Adds up the affected-row counts from each execution; for example, three models
                // that each insert one row return 3.
                int reVal = 0;

                // 获取新增数据的SQL，该命令需缓存以免重新生成后可多次利用
                DbCommand _Comm = MobileShortSublinksDal.GetInsertCommand(aConn);

                // An empty list runs no command and returns 0. A null list throws inside the try
                // block, so the method returns -1.
                foreach (var model in aList)
                {
                    // Overwrites the same command's parameter values with this model's fields, so
                    // the models are executed one by one in list order.
                    MobileShortSublinksDal.SetParameter(_Comm, model);

                    int aRowsAffected = MobileShortSublinksDal.ExecuteNonQuery(_Comm);
                    reVal += aRowsAffected;
                }

                return reVal;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        #endregion

        #region 修改

        /// <summary>
        /// 增加或修改数据
        /// </summary>
        public static int Replace(DbConnection aConn, List<MMobileShortSublinks> aList)
        {
            // Works like Insert but uses the replace command, so each model is either added or
            // overwrites a matching row. On an exception it returns -1 even if some models were
            // already applied.
            try
            {
                int reVal = 0;

                // 获取新增数据的SQL，该命令需缓存以免重新生成后可多次利用
                DbCommand _Comm = MobileShortSublinksDal.GetReplaceCommand(aConn);

                // 多次使用该命令，仅需每次设置参数值
                foreach (var model in aList)
                {
                    MobileShortSublinksDal.SetParameter(_Comm, model);

                    // The count for each model is whatever the database reports for its replace
                    // statement, and it is added to the total as is.
                    int aRowsAffected = MobileShortSublinksDal.ExecuteNonQuery(_Comm);
                    reVal += aRowsAffected;
                }

                return reVal;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        #endregion

        #region 删除

        /// <summary>
        /// 根据条件删除数据
        /// </summary>
        public static int Delete(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // The delete condition comes entirely from aWheres, which is passed to the command
                // builder unchanged.
                DbCommand _Comm = MobileShortSublinksDal.GetDeleteCommand(aConn, aWheres);
                // Returns the number of deleted rows as the database reports it.
                return MobileShortSublinksDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        #endregion

        #region 更新


        /// <summary>
        /// 根据指定值更新数据
        /// </summary>
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MMobileShortSublinks> aValueList, params string[] aValueColumns)
        {
            // The WHERE conditions and the list of updated columns are fixed for the whole batch.
            // Each model therefore applies its own values to the same set of rows selected by
            // aWheres, and a later model overwrites what an earlier one set.
            try
            {
                int reVal = 0;

                // 获取更新数据的SQL，该命令需缓存以免重新生成后可多次利用
                DbCommand _Comm = MobileShortSublinksDal.GetUpdateCommand(aConn, aWheres, aValueColumns);

                // 多次使用该命令，仅需每次设置参数值
                foreach (var model in aValueList)
                {
                    // Only the columns named in aValueColumns are bound from the model. These must
                    // match the columns the update command was built with.
                    MobileShortSublinksDal.SetParameter(_Comm, model, aValueColumns);

                    int aRowsAffected = MobileShortSublinksDal.ExecuteNonQuery(_Comm);
                    reVal += aRowsAffected;
                }

                return reVal;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }


        /// <summary>
        /// 根据指定值更新数据
        /// </summary>
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, object aValue, string aValueColumn)
        {
            try
            {
                // Builds an update for a single column, and aValue is bound to that column's
                // parameter on the next line.
                DbCommand _Comm = MobileShortSublinksDal.GetUpdateCommand(aConn, aWheres, aValueColumn);
                MobileShortSublinksDal.SetParameter(_Comm, aValueColumn, aValue);
                return MobileShortSublinksDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 根据数据ID更新数据
        /// </summary>
        public static int Update(DbConnection aConn, List<long> aIndexs, object aValue, string aValueColumn)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // A null or empty index list names no rows, so nothing is updated.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return 0;
                }
                if (aIndexs != null && aIndexs.Count > 0)
                {
                    // A single id becomes an equality test on UUID, e.g. [7] gives UUID = 7. Two
                    // or more ids become one containment condition over the whole list, e.g. [7,
                    // 9].
                    if (aIndexs.Count == 1)
                    {
                        SqlWhere _WhereA = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aIndexs[0]);
                        _Wheres.Add(_WhereA);
                    }
                    else
                    {
                        SqlWhere _WhereA = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aIndexs);
                        _Wheres.Add(_WhereA);
                    }
                }

                DbCommand _Comm = MobileShortSublinksDal.GetUpdateCommand(aConn, _Wheres, aValueColumn);
                MobileShortSublinksDal.SetParameter(_Comm, aValueColumn, aValue);
                return MobileShortSublinksDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 根据数据ID更新数据
        /// </summary>
        public static int Update(DbConnection aConn, long aIndex, object aValue, string aValueColumn)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // Matches rows by UUID equal to aIndex, so this is the single-id form of the list
                // overload above.
                SqlWhere _WhereA = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aIndex);
                _Wheres.Add(_WhereA);

                DbCommand _Comm = MobileShortSublinksDal.GetUpdateCommand(aConn, _Wheres, aValueColumn);
                MobileShortSublinksDal.SetParameter(_Comm, aValueColumn, aValue);
                return MobileShortSublinksDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        #endregion

        #region 查询

        /// <summary>
        /// 查询数据
        /// </summary>
        public static MMobileShortSublinks GetByIndex(DbConnection aConn, long aUUID,  params SqlColumn[] aColumns)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                SqlWhere _WhereA = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aUUID);
                _Wheres.Add(_WhereA);

                List<MMobileShortSublinks> reVal = new List<MMobileShortSublinks>();
                // Passes no sort or grouping. aColumns limits the selected columns, and the same
                // array is passed to ReaderToModel so only those fields are filled in.
                DbCommand _Comm = MobileShortSublinksDal.GetSelectCommand(aConn, _Wheres, null, null, aColumns);

                // The using block disposes the reader once the first row has been read or none was
                // found.
                using (var _DR = MobileShortSublinksDal.ExecuteReader(_Comm))
                {
                    if (_DR != null)
                    {
                        while (_DR.Read())
                        {
                            MMobileShortSublinks _Model = new MMobileShortSublinks();
                            ReaderToModel(_DR, _Model, aColumns);
                            reVal.Add(_Model);
                            // Stops after the first row, so at most one model is built even if
                            // several rows share the UUID.
                            break;
                        }
                    }
                }

                // Returns null when no row matched. The catch block also returns null, so a caller
                // cannot tell a missing row from a failed query.
                if (reVal.Count == 0)
                {
                    return null;
                }

                return reVal[0];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 查询数据记录数
        /// </summary>
        public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // Passes COUNT(*) as a raw column name, so the select returns a single aggregate
                // value.
                DbCommand _Comm = MobileShortSublinksDal.GetSelectCommand(aConn, aWheres, null, null, new SqlColumn() { ColumnName = "COUNT(*)" });

                // 获取查询出的第一个值
                return Pro.Common.MyConvert.ToInt(MobileShortSublinksDal.ExecuteScalar(_Comm));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // A failure returns 0, which looks the same as a count over zero rows.
                return 0;
            }
        }

        /// <summary>
        /// 查询数据列表
        /// </summary>
        public static List<MMobileShortSublinks> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                // When no rows match, the caller gets an empty list. It gets null only when an
                // exception was caught.
                List<MMobileShortSublinks> reVal = new List<MMobileShortSublinks>();
                DbCommand _Comm = MobileShortSublinksDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);

                // A null reader is skipped, which also yields an empty list.
                using (var _DR = MobileShortSublinksDal.ExecuteReader(_Comm))
                {
                    if (_DR != null)
                    {
                        while (_DR.Read())
                        {
                            MMobileShortSublinks _Model = new MMobileShortSublinks();
                            ReaderToModel(_DR, _Model, aColumns);
                            reVal.Add(_Model);
                        }
                    }
                }
                return reVal;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 查询值
        /// </summary>
        public static object GetScalar(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand _Comm = MobileShortSublinksDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // Returns the first column of the first row of the result as a plain object, or
                // null if an exception is caught.
                return MobileShortSublinksDal.ExecuteScalar(_Comm);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 查询数据阅读器
        /// </summary>
        public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                // Builds the select the same way GetList does, but hands the open reader to the
                // caller instead of mapping rows.
                DbCommand _Comm = MobileShortSublinksDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (var _DR = MobileShortSublinksDal.ExecuteReader(_Comm))
                {
                    if (_DR != null)
                    {
                        // The callback must finish reading inside Invoke, because the reader is
                        // disposed as soon as the using block ends.
                        aCallback.Invoke(_DR);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the callback are caught here as well and are only logged,
                // so the caller gets no sign that reading failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 查询数据阅读器
        /// </summary>
        public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback)
        {
            try
            {
                // Runs a command the caller has already built, for example one from
                // GetSelectCommand with custom changes, and treats the reader and its errors just
                // like the overload above.
                using (var _DR = MobileShortSublinksDal.ExecuteReader(_Comm))
                {
                    if (_DR != null)
                    {
                        aCallback.Invoke(_DR);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion
    }
}
