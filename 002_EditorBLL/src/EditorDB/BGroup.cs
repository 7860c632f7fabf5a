/*
 * Wraps the group table's data access object, read once into a static field that every method
 * shares, in static CRUD and query helpers that run on a DbConnection the caller supplies. Each
 * method asks the DAL to build a DbCommand, fills its parameters from MGroup models or single
 * values, and executes it. Results are either summed affected-row counts or reader rows mapped
 * into MGroup through ReaderToModel. Batch writes build one command and reuse it, setting its
 * parameters again before each execution. Every method catches all exceptions and logs them
 * through ServiceLocator, then returns a sentinel (-1 for writes, 0 for GetCount, null for other
 * value reads) or, for the callback readers, nothing.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;
using Pro.Common;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using Bootstrap2;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 分组表
    /// </summary>
    public partial class BGroup
    {
        /// <summary>
        /// 数据访问对象，取自 DalFactory，所有方法共用
        /// </summary>
        private static IGroup groupDal = Factory.DalFactory.EditorDB.Group;


        #region 基础CURD操作

        /// <summary>
        /// 向数据库中成批插入除自增列外的其它列数值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Insert(DbConnection aConn, List<MGroup> aList)
        {
            // Every exception, including the one a null aList causes in the foreach, ends in the
            // catch below, so callers see -1 rather than an exception.
            try
            {
                // Running total of the counts reported by each execution; an empty aList leaves it
                // at 0, which is then returned.
                int count = 0;
                //获取插入Command
                DbCommand _Comm = groupDal.GetInsertCommand(aConn);
                // The same command object is reused for every item, and only its parameters
                // change, so each item is bound immediately before its own execution.
                foreach (var item in aList)
                {
                    //依次设置Command参数
                    groupDal.SetParameter(_Comm, item);
                    //执行插入操作
                    int result = groupDal.ExecuteNonQuery(_Comm);
                    // Example: three models that each report 1 affected row give a count of 3.
                    count += result;
                }
                return count;
            }
            catch (Exception ex)
            {
                // Nothing in this method rolls back items already executed, so rows written before
                // a failing item can remain while the partial count is discarded.
                ServiceLocator.GetLogParent().Print.Error(ex);
                // -1 is the failure value shared by the write methods of this class.
                return -1;
            }
        }


        /// <summary>
        /// 向数据库中成批替换已存在的数据，不存在就新建
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Replace(DbConnection aConn, List<MGroup> aList)
        {
            // Same flow as Insert; only the command comes from GetReplaceCommand, so the same
            // reuse and partial-failure rules apply.
            try
            {
                int count = 0;
                //获取替换Command
                DbCommand _Comm = groupDal.GetReplaceCommand(aConn);
                // Each model is bound into the shared command before it runs, as in Insert.
                foreach (var item in aList)
                {
                    //依次设置Command参数
                    groupDal.SetParameter(_Comm, item);
                    //执行替换操作
                    int result = groupDal.ExecuteNonQuery(_Comm);
                    count += result;
                }
                return count;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }


        /// <summary>
        /// 从数据库中删除符合条件的数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Delete(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // The where list is turned into the delete's conditions when the command is built,
                // so no parameters are set afterwards.
                DbCommand _Comm = groupDal.GetDeleteCommand(aConn, aWheres);
                // One execution removes every matching row, and its reported count is returned.
                return groupDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }


        /// <summary>
        /// 以一列或多列数据更新某行的一列或多列
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MGroup> aValueList, params string[] aValueColumns)
        {
            try
            {
                int count = 0;
                // The command is built from the shared where conditions and the list of columns to
                // set, and the same column names go to SetParameter so that only those properties
                // of each model are bound.
                DbCommand _Comm = groupDal.GetUpdateCommand(aConn, aWheres, aValueColumns);
                // Each model is bound and executed against the where conditions fixed when the
                // command was built, and the counts are summed.
                foreach (var item in aValueList)
                {
                    //依次设置DbCommand参数
                    groupDal.SetParameter(_Comm, item, aValueColumns);
                    //执行更新操作
                    int result = groupDal.ExecuteNonQuery(_Comm);
                    count += result;
                }
                return count;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }


        /// <summary>
        /// 将符合条件的数据的某目标列数据全部设为一个值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<SqlWhere> aWheres, object aValue, string aValueColumn)
        {
            try
            {
                // Builds an update of a single column over all rows matching aWheres, and one
                // execution covers them all, unlike the list overload.
                DbCommand _Comm = groupDal.GetUpdateCommand(aConn, aWheres, aValueColumn);
                // The value is bound by column name, so aValueColumn must be the same name used
                // when the command was built.
                groupDal.SetParameter(_Comm, aValueColumn, aValue);
                return groupDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }


        /// <summary>
        /// 根据指定的UUID组成的数组集合，将这些UUID对应行的目标列全部设为一个值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<long> aIndexs, object aValue, string aValueColumn)
        {
            try
            {
                // The condition list is filled below with one condition on UUID.
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // A null or empty aIndexs names no rows, so nothing is updated.
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return 0;
                }
                if (aIndexs != null && aIndexs.Count > 0)
                {
                    // One UUID uses an equality condition and several use a containment condition;
                    // for example [7] gives an equal match on 7, and [7, 9] gives one condition
                    // listing both.
                    if (aIndexs.Count == 1)
                    {
                        SqlWhere _Where = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, aIndexs[0]);
                        _Wheres.Add(_Where);
                    }
                    else
                    {
                        SqlWhere _Where = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aIndexs);
                        _Wheres.Add(_Where);
                    }
                }
                // All listed rows receive the same value in a single execution.
                DbCommand _Comm = groupDal.GetUpdateCommand(aConn, _Wheres, aValueColumn);
                groupDal.SetParameter(_Comm, aValueColumn, aValue);
                return groupDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }


        /// <summary>
        /// 根据指定的UUID，将该UUID对应行的目标列设为一个值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, long aIndex, object aValue, string aValueColumn)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>();

                // Single-row form of the list overload: always an equality condition on UUID, with
                // no empty-input check because a long always has a value.
                SqlWhere _Where = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, aIndex);
                _Wheres.Add(_Where);

                DbCommand _Comm = groupDal.GetUpdateCommand(aConn, _Wheres, aValueColumn);
                groupDal.SetParameter(_Comm, aValueColumn, aValue);
                return groupDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }




        /// <summary>
        /// 根据唯一编码查找出的跟定行的所有数据和指定列
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MGroup GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                List<SqlWhere> _Where = new List<SqlWhere>();
                SqlWhere Wheres = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, aUUID);
                _Where.Add(Wheres);
                List<MGroup> Groups = new List<MGroup>();
                // No sort or grouping is requested, and aColumns chooses the columns read; the
                // same array goes to ReaderToModel so the mapping matches the selection.
                DbCommand _Comm = groupDal.GetSelectCommand(aConn, _Where, null, null, aColumns);
                using (DbDataReader _Reader = groupDal.ExecuteReader(_Comm))
                {
                    // A null reader is treated as no data rather than as an error.
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            MGroup jwModel = new MGroup();
                            ReaderToModel(_Reader, jwModel, aColumns);
                            Groups.Add(jwModel);

                            // Stops after the first row, so at most one model is built even if
                            // several rows share the UUID.
                            break;
                        }
                    }
                }
                if (Groups.Count > 0)
                {
                    return Groups[0];
                }
                // null is returned both when no row matches and when an exception is caught below,
                // so callers cannot tell those cases apart.
                return null;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }


        /// <summary>
        /// 根据所设置的条件查询总条数
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // The select names only the UUID column, and the count comes from the scalar the
                // DAL returns for this command.
                SqlColumn _Column = new SqlColumn()//查询条数:使用Index列
                {
                    ColumnName = JW_Group.UUID,
                };
                DbCommand _Comm = groupDal.GetSelectCommand(aConn, aWheres, null, null, _Column);
                // MyConvert.ToInt turns the scalar object into an int.
                return MyConvert.ToInt(groupDal.ExecuteScalar(_Comm));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // A failure returns 0, the same value as a query that matches nothing.
                return 0;
            }
        }


        /// <summary>
        /// 根据SQL命令获取列表数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MGroup> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                // Rows are appended in reader order, so any ordering comes from aSorts.
                List<MGroup> jwList = new List<MGroup>();
                DbCommand _Comm = groupDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader _Reader = groupDal.ExecuteReader(_Comm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            MGroup jwModel = new MGroup();
                            ReaderToModel(_Reader, jwModel, aColumns);
                            jwList.Add(jwModel);
                        }
                    }
                }
                // An empty list means no matching rows, while null from the catch below means an
                // error was logged.
                return jwList;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }


        /// <summary>
        /// 根据查询条件取得指定列第一行第一列的值
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static object GetScalar(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand _Comm = groupDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // The raw object is returned, and callers convert it themselves.
                return groupDal.ExecuteScalar(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 根据条件将查询结果通过回调方法来读取
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand _Comm = groupDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // The reader exists only inside this using block, so the callback must finish
                // reading before it returns; the reader is disposed right after.
                using (DbDataReader _Reader = groupDal.ExecuteReader(_Comm))
                {
                    if (_Reader != null)
                    {
                        // Exceptions thrown by the callback are caught and logged here as well,
                        // and the caller receives no sign of them.
                        aCallback(_Reader);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }


        /// <summary>
        /// 根据DbCommand和回调方法获取DataReader
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback)
        {
            try
            {
                // Runs a command built by the caller through the same DAL, with the same reader
                // lifetime and null handling as the other overload.
                using (DbDataReader _Reader = groupDal.ExecuteReader(_Comm))
                {
                    if (_Reader != null)
                    {
                        aCallback(_Reader);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and with a void return the caller gets no signal of
                // them.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion
    }
}
