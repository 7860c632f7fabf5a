/*
 * Business-layer access to sublink records. Each method asks the shared sublinkDal to build a
 * command, binds values, executes it, and for reads turns rows into MSublink objects through
 * ReaderToModel. The batch writes build one command and rebind it for every item, adding up the
 * affected rows. Every method catches exceptions, logs them through the service locator and
 * returns a sentinel instead of throwing: -1 for writes, null for single-row, list and scalar
 * reads, 0 for counts, and nothing for the reader-callback forms.
 */
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace Editor.BLL.EditorDB
{
    public partial class BSublink
    {
        /// <summary>
        /// Resolved once per type from DalFactory and shared by every method below.
        /// </summary>
        static ISublink sublinkDal = Factory.DalFactory.EditorDB.Sublink;

        #region 增
        /// <summary>
        /// 插入明细
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aList">数据实体</param>
        /// <returns>影响的行数</returns>
        public static int Insert(DbConnection aConn, List<MSublink> aList)
        {
            // The try covers the whole batch, so an exception part way through loses the running
            // total and returns -1. Rows already executed are not undone here because no
            // transaction is opened in this method.
            try
            {
                int ret = 0;
                // The command is built once and reused, and SetParameter overwrites its values for
                // each item. For example, three items that each insert one row return 3. An empty
                // list returns 0 without executing anything.
                var command = sublinkDal.GetInsertCommand(aConn);
                foreach (var item in aList)
                {
                    sublinkDal.SetParameter(command, item);
                    int rows = sublinkDal.ExecuteNonQuery(command);
                    ret = ret + rows;
                }
                return ret;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        #endregion

        #region  插入或者替换
        /// <summary>
        /// 插入或者替换
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aList">数据实体</param>
        /// <returns>影响的行数</returns>
        public static int Replace(DbConnection aConn, List<MSublink> aList)
        {
            try
            {
                int ret = 0;
                // This uses the same build-once, rebind-per-item pattern as Insert, but with the
                // replace command. The total is whatever ExecuteNonQuery reports for each item,
                // added together.
                var command = sublinkDal.GetReplaceCommand(aConn);
                foreach (var item in aList)
                {
                    sublinkDal.SetParameter(command, item);

                    int rows = sublinkDal.ExecuteNonQuery(command);

                    ret += rows;
                }
                return ret;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        #endregion

        #region 删
        /// <summary>
        /// 按条件删除数据
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">删除条件</param>
        /// <returns>影响的行数，-1表示失败</returns>
        public static int Delete(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // The conditions go straight to GetDeleteCommand, which builds the whole filter.
                // The result is the provider's affected-row count, or -1 after a logged failure.
                var command = sublinkDal.GetDeleteCommand(aConn, aWheres);
                return sublinkDal.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        #endregion

        #region 改
        /// <summary>
        /// 修改数据
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">修改条件</param>
        /// <param name="aValueList">值</param>
        /// <param name="aValueColumns">更新的字段</param>
        /// <returns>影响的行数</returns>
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MSublink> aValueList, params string[] aValueColumns)
        {
            try
            {
                int ret = 0;
                // aValueColumns both shapes the update command and tells SetParameter which
                // properties of each item to bind, so the same names reach both calls. The WHERE
                // part built from aWheres stays the same for every item, so each item's values are
                // applied in turn to the rows matched by those conditions.
                var command = sublinkDal.GetUpdateCommand(aConn, aWheres, aValueColumns);
                foreach (var item in aValueList)
                {
                    sublinkDal.SetParameter(command, item, aValueColumns);
                    int rows = sublinkDal.ExecuteNonQuery(command);
                    ret += rows;
                }
                return ret;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        /// <summary>
        /// 按条件修改指定值
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">更新条件</param>
        /// <param name="aValue">指定值</param>
        /// <param name="aValueColumn">更新的字段</param>
        /// <returns>影响行数，-1表示失败</returns>
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, object aValue, string aValueColumn)
        {
            try
            {
                // The single column is wrapped in an array so the same builder as the batch
                // overload can be used. The SetParameter overload then binds aValue directly under
                // that column name instead of reading it from a model.
                var command = sublinkDal.GetUpdateCommand(aConn, aWheres, new string[] { aValueColumn });
                sublinkDal.SetParameter(command, aValueColumn, aValue);
                return sublinkDal.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 按条件修改指定值
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aIndexs">修改的索引</param>
        /// <param name="aValue">指定值</param>
        /// <param name="aValueColumn">更新的字段</param>
        /// <returns>影响行数，-1表示失败</returns>
        public static int Update(DbConnection aConn, List<long> aIndexs, object aValue, string aValueColumn)
        {
            try
            {
                var wheres = new List<SqlWhere>();
                // A null or empty id list returns 0 before any command is built, so no update is
                // sent to the database in that case.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return 0;
                }
                if (aIndexs != null && aIndexs.Count > 0)
                {
                    // One id becomes an equality test on UUID, and several ids become a single
                    // containment condition over the whole list. For example, [5] filters on UUID
                    // equal to 5, while [5, 7] uses the containment form with both values.
                    if (aIndexs.Count == 1)
                    {
                        var w = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.UUID, aIndexs[0]);
                        wheres.Add(w);
                    }
                    else
                    {
                        var w = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aIndexs);
                        wheres.Add(w);
                    }
                }

                var command = sublinkDal.GetUpdateCommand(aConn, wheres, new string[] { aValueColumn });
                sublinkDal.SetParameter(command, aValueColumn, aValue);
                return sublinkDal.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 按条件修改指定值
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aIndex">修改的索引</param>
        /// <param name="aValue">指定值</param>
        /// <param name="aValueColumn">更新的字段</param>
        /// <returns>影响行数，-1表示失败</returns>
        public static int Update(DbConnection aConn, long aIndex, object aValue, string aValueColumn)
        {
            try
            {
                var wheres = new List<SqlWhere>();

                // Filtering on UUID equality limits the update to the row or rows with that id.
                var w = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.UUID, aIndex);
                wheres.Add(w);

                var command = sublinkDal.GetUpdateCommand(aConn, wheres, new string[] { aValueColumn });
                sublinkDal.SetParameter(command, aValueColumn, aValue);
                return sublinkDal.ExecuteNonQuery(command);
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
        /// 查询UUID
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aUUID">查询UUID</param>
        /// <param name="aColumns">列</param>
        /// <returns>第一个记录</returns>
        public static MSublink GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                var wheres = new List<SqlWhere>();

                // The UUID equality filter is the only condition, and sorting and grouping are
                // passed as null.
                var w = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.UUID, aUUID);
                wheres.Add(w);
                var datas = new List<MSublink>();
                // aColumns is passed on both to the select and to ReaderToModel, so the columns
                // fetched and the fields filled always match. An empty params array is passed
                // through unchanged.
                var command = sublinkDal.GetSelectCommand(aConn, wheres, null, null, aColumns);
                using (var reader = sublinkDal.ExecuteReader(command))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            var model = new MSublink();
                            ReaderToModel(reader, model, aColumns);
                            datas.Add(model);
                            // The break stops after the first row is mapped, so if several rows
                            // share the UUID only the first one returned is used.
                            break;
                        }
                    }
                }
                // Null means no matching row or a logged failure, and callers cannot tell these
                // two apart.
                return datas.Count > 0 ? datas[0] : null;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 按条件查询记录条数
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">查询条件</param>
        /// <returns>记录条数,失败时返回0</returns>
        public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // COUNT(1) is passed as the only column name, so the select yields a single value,
                // which ExecuteScalar reads.
                var command = sublinkDal.GetSelectCommand(aConn, aWheres, null, null, new SqlColumn { ColumnName = "COUNT(1)" });
                // MyConvert.ToInt turns the scalar into an int. Because a failure also returns 0,
                // an error looks the same as an empty result.
                return global::Pro.Common.MyConvert.ToInt(sublinkDal.ExecuteScalar(command));
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return 0;
            }
        }
        /// <summary>
        /// 按查询条件查询数据列表
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">查询条件</param>
        /// <param name="aSorts">排序</param>
        /// <param name="aGroups">分组</param>
        /// <param name="aColumns">查询后的列</param>
        /// <returns>数据模型列表</returns>
        public static List<MSublink> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                var datas = new List<MSublink>();
                var command = sublinkDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (var reader = sublinkDal.ExecuteReader(command))
                {
                    if (reader != null)
                    {
                        // Every row is mapped with the same aColumns, so each model has only the
                        // selected fields filled in.
                        while (reader.Read())
                        {
                            var model = new MSublink();
                            ReaderToModel(reader, model, aColumns);
                            datas.Add(model);
                        }
                    }
                }
                // No matching rows gives an empty list, while a failure gives null, so callers
                // should check for both.
                return datas;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }


        /// <summary>
        /// 按查询条件查询第一条记录的第一个值
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">查询条件</param>
        /// <param name="aSorts">排序</param>
        /// <param name="aGroups">分组</param>
        /// <param name="aColumns">查询后的列</param>
        /// <returns>第一条记录的第一个值</returns>
        public static object GetScalar(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                var command = sublinkDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // ExecuteScalar returns the first column of the first row, so aColumns and aSorts
                // decide which value comes back.
                return sublinkDal.ExecuteScalar(command);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 按查询条件查询数据列表
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">查询条件</param>
        /// <param name="aSorts">排序</param>
        /// <param name="aGroups">分组</param>
        /// <param name="aCallback">回调</param>
        /// <param name="aColumns">查询后的列</param>
        public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                var command = sublinkDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // The reader is disposed as soon as the callback returns, so the callback must
                // read everything it needs before it returns and must not keep the reader.
                using (var reader = sublinkDal.ExecuteReader(command))
                {
                    if (reader != null)
                    {
                        // The callback is skipped when ExecuteReader yields null. Exceptions
                        // thrown inside the callback are caught below and only logged.
                        aCallback(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                // Nothing is returned, so a caller only finds out about a failure through the log
                // or because its callback never ran.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }


        /// <summary>
        /// 执行查询命令并回调读取器
        /// </summary>
        /// <param name="_Comm">查询命令</param>
        /// <param name="aCallback">回调</param>
        public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback)
        {
            try
            {
                // The caller builds the command, and sublinkDal is used only to execute it. Only
                // the reader is disposed by the using block; the command itself is not disposed in
                // this method.
                using (var reader = sublinkDal.ExecuteReader(_Comm))
                {
                    if (reader != null)
                    {
                        // As in the other overload, the reader is valid only while the callback is
                        // running.
                        aCallback(reader);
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
