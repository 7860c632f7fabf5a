/*
 * Static business-layer wrappers for the DAL object held in windowsDal, covering inserts,
 * replaces, deletes, updates, counts and reads of MWindows records over a caller-supplied
 * DbConnection. Each method asks the DAL to build a DbCommand, binds parameters, executes it, and
 * either sums row counts or maps reader rows into new MWindows objects through ReaderToModel. No
 * method opens or closes the connection; the caller owns its lifetime. Every public method catches
 * any exception, logs it through the service locator's log printer, and returns a sentinel instead
 * of throwing. The sentinel is -1 for writes, 0 for GetCount, null for object reads, and nothing
 * for the reader-callback methods.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Runtime.CompilerServices;
using Pro.Common;
using Editor.DalInterface.Basic;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using System.ComponentModel;

namespace Editor.BLL.EditorDB
{
    /// <summary>窗体信息表。业务逻辑层。</summary>
    public partial class BWindows
    {
        // 接口对象
        private static Editor.DalInterface.EditorDB.IWindows windowsDal = Factory.DalFactory.EditorDB.Windows;
        /// <summary>
        /// 插入指定的实体列表中的记录，成功时返回对应插入的记录行数。
        /// <para>注意：插入后所有实体对象在物理层中的环境都将丢失，如果还要使用请重新读取。</para> 
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aList">要插入的对象列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Insert(DbConnection aConn, List<MWindows> aList)
        {
            // A result of -1 means an exception was logged. Rows executed before the failing item
            // are not rolled back by this method, and their count is lost.
            try
            {
                int RowCount = 0;
                // One insert command serves the whole list. Only its parameter values change
                // between items, so the SQL is built just once per call.
                DbCommand Comm = windowsDal.GetInsertCommand(aConn);
                foreach (MWindows Item in aList)
                {
                    // Rebinds the command's parameters from the current item before each
                    // execution, so each row carries that item's values.
                    windowsDal.SetParameter(Comm, Item);
                    int Count = windowsDal.ExecuteNonQuery(Comm);
                    RowCount = RowCount + Count;
                }
                // An empty list executes nothing and returns 0. A null list throws inside the
                // foreach, which is caught, logged, and turned into -1.
                return RowCount;
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return -1;
            }
        }
        /// <summary>
        /// 按主键替换指定的实体列表中的记录，成功时返回对应替换的记录行数。
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aList">要替换的对象列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Replace(DbConnection aConn, List<MWindows> aList)
        {
            try
            {
                int RowCount = 0;
                // Same per-item loop as Insert, but using the DAL's replace command, so the rows
                // affected depend on that command's matching rule rather than on a where list.
                DbCommand Comm = windowsDal.GetReplaceCommand(aConn);
                foreach (MWindows Item in aList)
                {
                    windowsDal.SetParameter(Comm, Item);
                    int Count = windowsDal.ExecuteNonQuery(Comm);
                    RowCount = RowCount + Count;
                }
                return RowCount;
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return -1;
            }
        }
        /// <summary>
        /// 根据条件删除记录，成功时返回被删除的记录行数。
        /// <para>注意：如果是删除所有记录，请先调用 GetCount 方法判断总记录数量，在数量大于 0 时再执行。</para> 
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">条件列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Delete(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // All conditions in aWheres are built into a single command and executed once. The
                // return value is whatever affected-row count the DAL reports.
                DbCommand Comm = windowsDal.GetDeleteCommand(aConn, aWheres);
                return windowsDal.ExecuteNonQuery(Comm);
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return -1;
            }
        }
        /// <summary>
        /// 更新记录，成功时返回被更新的记录行数。
        /// <para>注意：如果是更新所有记录，请先调用 GetCount 方法判断总记录数量，在数量大于 0 时再执行。</para> 
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">条件列表</param>
        /// <param name="aValueList">要更新的实体列表，这里只需要简单的提供值就行了，但必须跟 aValueColumns 列相匹配</param>
        /// <param name="aValueColumns">要更新的表的列，尽量减少列的数量，提高执行效率</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MWindows> aValueList, params String[] aValueColumns)
        {
            try
            {
                int RowCount = 0;
                // The where list is fixed for the whole call, and only the columns named in
                // aValueColumns appear in the SET part.
                DbCommand Comm = windowsDal.GetUpdateCommand(aConn, aWheres, aValueColumns);
                foreach (MWindows Item in aValueList)
                {
                    // Binds only the listed columns from the current item, so other properties of
                    // the item are ignored.
                    windowsDal.SetParameter(Comm, Item, aValueColumns);
                    int Count = windowsDal.ExecuteNonQuery(Comm);
                    // Every item runs against the same where conditions, so the counts add up even
                    // when the rows overlap. For example, 3 items that each match the same 2 rows
                    // return 6, and those rows end up holding the last item's values.
                    RowCount = RowCount + Count;
                }
                return RowCount;
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return -1;
            }
        }
        /// <summary>
        /// 更新该表的所有记录为指定值，成功时返回被更新的记录行数。
        /// <para>注意：如果是更新所有记录，请先调用 GetCount 方法判断总记录数量，在数量大于 0 时再执行。</para> 
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">条件列表</param>
        /// <param name="aValue">要更新的值</param>
        /// <param name="aValueColumn">要更新的表的列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, object aValue, String aValueColumn)
        {
            try
            {
                // A one-element column array reuses the multi-column update builder for a single
                // SET column.
                DbCommand Comm = windowsDal.GetUpdateCommand(aConn, aWheres, new String[] { aValueColumn });
                // Binds the raw value by column name instead of reading it from an entity, so
                // aValue must suit that column's type.
                windowsDal.SetParameter(Comm, aValueColumn, aValue);
                return windowsDal.ExecuteNonQuery(Comm);
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return -1;
            }
        }
        /// <summary>
        /// 根据主键们更新该表指定列的值，成功时返回被更新的记录行数。
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aIndexs">主键们的列表</param>
        /// <param name="aValue">要更新的值</param>
        /// <param name="aValueColumn">要更新的表的列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<Int64> aIndexs, object aValue, String aValueColumn)
        {
            try
            {
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                // A null or empty list updates no rows and returns 0. One key uses an equality
                // condition, and several keys use a
                // single containment condition over the whole list.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return 0;
                }
                if (aIndexs != null && aIndexs.Count > 0)
                {
                    if (aIndexs.Count == 1)
                    {
                        // The key column name comes from string-table entry 12488, the same entry
                        // used by the other key-based methods, so they all filter on one column.
                        SqlWhere UUIDWhere = windowsDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndexs[0]);
                        sqlWhereList.Add(UUIDWhere);
                    }
                    else
                    {
                        SqlWhere UUIDWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndexs);
                        sqlWhereList.Add(UUIDWhere);
                    }
                }
                // The where list now holds exactly one condition, equality or containment,
                // combined with And.
                DbCommand Comm = windowsDal.GetUpdateCommand(aConn, sqlWhereList, new String[] { aValueColumn });
                windowsDal.SetParameter(Comm, aValueColumn, aValue);
                return windowsDal.ExecuteNonQuery(Comm);
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return -1;
            }
        }
        /// <summary>
        /// 根据主键更新该表指定列的值，成功时返回被更新的记录行数。
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aIndex">主键值</param>
        /// <param name="aValue">要更新的值</param>
        /// <param name="aValueColumn">要更新的表的列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, Int64 aIndex, object aValue, String aValueColumn)
        {
            try
            {
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                // Same single-key path as the list overload's one-element case, but without the
                // null or empty check, since a long value is always present.
                SqlWhere UUIDWhere = windowsDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aIndex);
                sqlWhereList.Add(UUIDWhere);
                DbCommand Comm = windowsDal.GetUpdateCommand(aConn, sqlWhereList, new String[] { aValueColumn });
                windowsDal.SetParameter(Comm, aValueColumn, aValue);
                return windowsDal.ExecuteNonQuery(Comm);
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return -1;
            }
        }
        /// <summary>
        /// 根据主键来获取一个实体对象，当发生异常或不存在时返回 null。
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aUUID">主键</param>
        /// <param name="aColumns">要筛选的表的列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MWindows GetByIndex(DbConnection aConn, Int64 aUUID,params SqlColumn[] aColumns)
        {
            try
            {
                List<SqlWhere> sqlWhereList = new List<SqlWhere>();
                SqlWhere UUIDWhere= windowsDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUID);
                sqlWhereList.Add(UUIDWhere);
                List<MWindows> ModelList = new List<MWindows>();
                // Passing null sorts and groups leaves only the key condition and the requested
                // columns in the select.
                DbCommand Comm = windowsDal.GetSelectCommand(aConn, sqlWhereList, null, null, aColumns);
                using (DbDataReader Reader = windowsDal.ExecuteReader(Comm))
                {
                    if (Reader != null)
                    {
                        // The break stops after the first row, so at most one object is built even
                        // if several rows share the key.
                        while (Reader.Read())
                        {
                            MWindows Model = new MWindows();
                            ReaderToModel(Reader, Model, aColumns);
                            ModelList.Add(Model);
                            break;
                        }
                    }
                }
                // With no row, or with a null reader from the DAL, the list stays empty and null
                // is returned, the same result as on an exception.
                if (ModelList.Count > 0)
                {
                    return ModelList[0];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return null;
            }
        }
        /// <summary>
        /// 获取符合条件的记录总数，当发生异常时返回 0。
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aWheres">条件列表</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // Selects a single column whose name comes from string-table entry 101410, then
                // reads back only the scalar result.
                DbCommand Comm = windowsDal.GetSelectCommand(aConn, aWheres, null, null, new SqlColumn { ColumnName = StringTable.StringTable.GetString(101410) });
                return MyConvert.ToInt(windowsDal.ExecuteScalar(Comm));
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                // Returning 0 on failure makes an error look the same as no matching rows, which
                // matters when callers use it before a full-table Delete or Update.
                return 0;
            }
        }
        /// <summary>
        /// 根据条件、排序、分组获取实体对象列表，当发生异常或不存在时返回 null。
        /// </summary>
        /// <param name="aWheres">条件列表</param>
        /// <param name="aSorts">排序列表</param>
        /// <param name="aGroups">分组列表</param>
        /// <param name="aColumns">要筛选的表的列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MWindows> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MWindows> ModelList = new List<MWindows>();
                // Sorts, groups and columns are passed through unchanged, and the same aColumns
                // array is later given to ReaderToModel so the mapping matches the selected
                // columns.
                DbCommand Comm = windowsDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader Reader = windowsDal.ExecuteReader(Comm))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            MWindows Model = new MWindows();
                            ReaderToModel(Reader, Model, aColumns);
                            ModelList.Add(Model);
                        }
                    }
                }
                // When no rows match, this returns an empty list, not null; null is returned only
                // after a logged exception.
                return ModelList;
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return null;
            }
        }
        /// <summary>
        /// 根据条件、排序、分组获取符合条件的第一条记录（大多用于聚合函数），当发生异常或不存在时返回 null。
        /// </summary>
        /// <param name="aWheres">条件列表</param>
        /// <param name="aSorts">排序列表</param>
        /// <param name="aGroups">分组列表</param>
        /// <param name="aColumns">要筛选的表的列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object GetScalar(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand Comm = windowsDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // Returns the DAL's scalar result unchanged. A logged exception also yields null,
                // so callers cannot tell a failure apart from a null value.
                return windowsDal.ExecuteScalar(Comm);
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return null;
            }
        }
        /// <summary>
        /// 根据条件、排序、分组获取数据阅读器。
        /// </summary>
        /// <param name="aWheres">条件列表</param>
        /// <param name="aSorts">排序列表</param>
        /// <param name="aGroups">分组列表</param>
        /// <param name="aCallback">回调函数</param>
        /// <param name="aColumns">要筛选的表的列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand Comm = windowsDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader Reader = windowsDal.ExecuteReader(Comm))
                {
                    if (Reader != null)
                    {
                        // The callback must finish reading before it returns, because the using
                        // block disposes the reader right after the call. A null callback with a
                        // non-null reader throws, and that exception is logged here.
                        aCallback.Invoke(Reader);
                    }
                }
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return;
            }
        }
        /// <summary>
        /// 根据指定的执行命令获取数据阅读器。
        /// </summary>
        /// <param name="_Comm">执行命令</param>
        /// <param name="aCallback">回调函数</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback)
        {
            try
            {
                // Runs a command built by the caller, so its SQL and parameters are used as they
                // are. The reader is disposed after the callback returns, as in the other
                // overload.
                using (System.Data.Common.DbDataReader Reader = windowsDal.ExecuteReader(_Comm))
                {
                    if (Reader != null)
                    {
                        aCallback.Invoke(Reader);
                    }
                }
            }
            catch (Exception E)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(E);
                return;
            }
        }
    }
}
