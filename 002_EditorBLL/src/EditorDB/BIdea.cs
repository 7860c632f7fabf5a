/*
 * Wraps the shared Idea data-access object in static helpers for insert, replace, update, delete
 * and select, each working on a caller-supplied DbConnection. Every method asks ideaDal for a
 * DbCommand built for that connection, binds parameters, executes it and converts the result. The
 * batch writers build one command and re-bind its parameters for each item. Every method catches
 * all exceptions, logs them through ServiceLocator and returns a sentinel instead of throwing: -1
 * for writes, null for GetByIndex, GetList and GetScalar, 0 for GetCount, and nothing for the
 * reader callbacks.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using Bootstrap2;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain.EditorDB;
using Editor.DalInterface.EditorDB;
using System.Runtime.CompilerServices;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// Idea 操作
    /// </summary>
    public static partial class BIdea
    {
        #region 变量

        /// <summary>
        /// 数据访问对象，取自 DalFactory，所有方法共用
        /// </summary>
        private static IIdea ideaDal = Factory.DalFactory.EditorDB.Idea;
        #endregion

        #region 增，改，删

        /// <summary>
        /// 增加数据。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Insert(DbConnection aConn, List<MIdea> aList)
        {
            // One insert command is built and reused, and SetParameter overwrites its parameters
            // with each model's values before each execution. The result is the sum of affected
            // rows, so three models that each insert one row return 3 and an empty list returns 0.
            // A null list throws inside the try and yields -1, as does any failing row. Rows
            // executed before the failure are not undone by this method.
            try
            {
                Int32 _Count = 0;
                DbCommand _Comm = ideaDal.GetInsertCommand(aConn);
                foreach (var _Model in aList)
                {
                    ideaDal.SetParameter(_Comm, _Model);
                    int _Number = ideaDal.ExecuteNonQuery(_Comm);
                    _Count += _Number;
                }
                return _Count;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // -1 can never be a sum of affected-row counts, so callers detect failure by
                // checking for it rather than by catching.
                return -1;
            }
        }

        /// <summary>
        /// 替换数据。
        /// 数据不存在时新增数据。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aList"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Replace(DbConnection aConn, List<MIdea> aList)
        {
            // Same loop as Insert but with the replace command. The return is the per-model
            // ExecuteNonQuery results added up, or -1 on any exception, even when earlier models
            // have already been applied.
            try
            {
                Int32 _Count = 0;
                DbCommand _Comm = ideaDal.GetReplaceCommand(aConn);
                foreach (var _Model in aList)
                {
                    ideaDal.SetParameter(_Comm, _Model);
                    int _Number = ideaDal.ExecuteNonQuery(_Comm);
                    _Count += _Number;
                }
                return _Count;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 删除数据。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aWheres"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Delete(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // aWheres alone decides which rows are removed. The value returned is the
                // affected-row count from a single execution.
                DbCommand _Comm = ideaDal.GetDeleteCommand(aConn, aWheres);
                return ideaDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 更新数据。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aWheres"></param>
        /// <param name="aValueList">更新的数据列表。</param>
        /// <param name="aValueColumns"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Update(DbConnection aConn, List<SqlWhere> aWheres, List<MIdea> aValueList, params string[] aValueColumns)
        {
            try
            {
                Int32 _Count = 0;
                // The same aValueColumns array goes to both the command builder and every
                // SetParameter call, so the placeholders and the bound values line up. aWheres is
                // supplied only when the command is built, so each item in aValueList runs against
                // that one condition set, and their affected counts are summed.
                DbCommand _Comm = ideaDal.GetUpdateCommand(aConn, aWheres, aValueColumns);
                foreach (var _Value in aValueList)
                {
                    ideaDal.SetParameter(_Comm, _Value, aValueColumns);
                    int _Number = ideaDal.ExecuteNonQuery(_Comm);
                    _Count += _Number;
                }

                return _Count;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 更新数据。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aWheres"></param>
        /// <param name="aValue"></param>
        /// <param name="aValueColumn"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Update(DbConnection aConn, List<SqlWhere> aWheres, Object aValue, String aValueColumn)
        {
            try
            {
                // Single-column form: SetParameter binds aValue by the aValueColumn name, and the
                // command is executed once.
                DbCommand _Comm = ideaDal.GetUpdateCommand(aConn, aWheres, aValueColumn);
                ideaDal.SetParameter(_Comm, aValueColumn, aValue);
                return ideaDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 更新数据。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aIndexs"></param>
        /// <param name="aValue"></param>
        /// <param name="aValueColumn"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Update(DbConnection aConn, List<Int64> aIndexs, Object aValue, String aValueColumn)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // A null or empty aIndexs matches no row, so nothing is updated.
                if (aIndexs == null || aIndexs.Count == 0)
                    return 0;
                if (aIndexs != null && aIndexs.Count > 0)
                {
                    // A single id becomes an equality test on JW_Idea.UUID, and several ids become
                    // one contain test. For example, [5] gives UUID equal to 5, while [5, 7] gives
                    // a contain condition over both values.
                    if (aIndexs.Count == 1)
                    {
                        SqlWhere _Where = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.UUID, aIndexs[0]);
                        _Wheres.Add(_Where);
                    }
                    else
                    {
                        SqlWhere _Where = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aIndexs);
                        _Wheres.Add(_Where);
                    }
                }

                // The returned count can be lower than aIndexs.Count when some ids match no row.
                DbCommand _Comm = ideaDal.GetUpdateCommand(aConn, _Wheres, aValueColumn);
                ideaDal.SetParameter(_Comm, aValueColumn, aValue);
                return ideaDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aIndex"></param>
        /// <param name="aValue"></param>
        /// <param name="aValueColumn"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Update(DbConnection aConn, Int64 aIndex, Object aValue, String aValueColumn)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                // Behaves like the list overload called with one id: an equality condition on
                // UUID, one column set to aValue, one execution.
                SqlWhere _Where = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.UUID, aIndex);
                _Wheres.Add(_Where);

                DbCommand _Comm = ideaDal.GetUpdateCommand(aConn, _Wheres, aValueColumn);
                ideaDal.SetParameter(_Comm, aValueColumn, aValue);
                return ideaDal.ExecuteNonQuery(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }
        #endregion

        #region 查
        /// <summary>
        /// 获取单条数据。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aUUID"></param>
        /// <param name="aColumns"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MIdea GetByIndex(DbConnection aConn, Int64 aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                List<SqlWhere> _Wheres = new List<SqlWhere>();
                SqlWhere _Where = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.UUID, aUUID);
                _Wheres.Add(_Where);

                var _List = new List<MIdea>();
                // Sort and group are passed as null, and only the requested columns are selected.
                DbCommand _Comm = ideaDal.GetSelectCommand(aConn, _Wheres, null, null, aColumns);
                // The using block disposes the reader before the method returns, so the mapping
                // must copy values out while the reader is still open.
                using (var _Reader = ideaDal.ExecuteReader(_Comm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            MIdea _Model = new MIdea();
                            ReaderToModel(_Reader, _Model, aColumns);
                            _List.Add(_Model);
                            // The break stops after the first row, so even if several rows share
                            // the UUID, only the first one read is mapped and returned.
                            break;
                        }
                    }
                }

                // null covers three cases callers cannot tell apart: no matching row, a null
                // reader, and an exception caught below.
                if (_List.Count == 0)
                    return null;

                return _List[0];
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 获取数据的行数。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aWheres"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 GetCount(DbConnection aConn, List<SqlWhere> aWheres)
        {
            try
            {
                // Passes a single column whose name is the raw text Count(*). The scalar read back
                // is converted by MyConvert.ToInt.
                DbCommand _Comm = ideaDal.GetSelectCommand(aConn, aWheres, null, null, new SqlColumn() { ColumnName = "Count(*)" });
                return MyConvert.ToInt(ideaDal.ExecuteScalar(_Comm));
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Unlike the write methods, this returns 0 rather than -1 on failure, so an error
                // looks the same as an empty result.
                return 0;
            }
        }

        /// <summary>
        /// 查询数据。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aWheres"></param>
        /// <param name="aSorts"></param>
        /// <param name="aGroups"></param>
        /// <param name="aColumns"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MIdea> GetList(DbConnection aConn,
            List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                // An empty list means the query ran and matched nothing, while null means an
                // exception was logged, so callers must check for null before iterating.
                List<MIdea> _List = new List<MIdea>();
                DbCommand _Comm = ideaDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (var _Reader = ideaDal.ExecuteReader(_Comm))
                {
                    if (_Reader != null)
                    {
                        while (_Reader.Read())
                        {
                            // Each row gets a fresh MIdea, mapped by ReaderToModel with the same
                            // aColumns array that built the select.
                            MIdea _Model = new MIdea();
                            ReaderToModel(_Reader, _Model, aColumns);
                            _List.Add(_Model);
                        }
                    }
                }

                return _List;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 执行 <seealso cref="DbCommand"/> 命令
        /// 返回第一行第一列的值，这个值一般是 Select Count(*) from ... 执行出来的行数。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aWheres"></param>
        /// <param name="aSorts"></param>
        /// <param name="aGroups"></param>
        /// <param name="aColumns"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Object GetScalar(DbConnection aConn,
            List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                DbCommand _Comm = ideaDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                // The result of ExecuteScalar is returned unconverted, leaving the cast to the
                // caller. null is also what a logged exception produces.
                return ideaDal.ExecuteScalar(_Comm);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 查询后执行回调函数。
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aWheres"></param>
        /// <param name="aSorts"></param>
        /// <param name="aGroups"></param>
        /// <param name="aCallback"></param>
        /// <param name="aColumns"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbConnection aConn,
            List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, 
            IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                // The callback receives the open reader and does all row reading itself. When
                // Invoke returns, the using block disposes the reader, so the callback must not
                // keep it. An exception thrown inside the callback is caught and logged here, not
                // passed to the caller. Nothing is invoked if ExecuteReader returns null.
                DbCommand _Comm = ideaDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                using (var _Reader = ideaDal.ExecuteReader(_Comm))
                {
                    if (_Reader != null)
                    {
                        aCallback.Invoke(_Reader);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 执行查询语句。
        /// </summary>
        /// <param name="_Comm"></param>
        /// <param name="aCallback"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbCommand _Comm,
            IDbDataReaderCallBack aCallback)
        {
            try
            {
                // Runs a command the caller already built, through ideaDal's ExecuteReader. Reader
                // lifetime, the null-reader check and error handling match the overload above.
                using (var _Reader = ideaDal.ExecuteReader(_Comm))
                {
                    if (_Reader != null)
                    {
                        aCallback.Invoke(_Reader);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion
    }
}
