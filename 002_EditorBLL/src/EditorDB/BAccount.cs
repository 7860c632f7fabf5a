/*
 * Serves as the business layer for account rows: each static method asks the shared data-access
 * object for a prepared command, binds values from MAccount models, runs it and maps reader rows
 * back into models with ReaderToModel. Methods that take a DbConnection work on the caller's
 * connection, while those that take a DBKey open their own through Factory.DBHelper.
 * InitAccountData, Restore and the two Online edit methods wrap their writes in BeginTransaction,
 * then Commit or Rollback, then ReleaseWriter. The Online methods call the remote account service
 * first and change local rows only once it reports success, then write an operation log. Nearly
 * every method catches its own exceptions, logs them through the service locator and returns -1,
 * 0, null or a failure result instead of throwing; ReaderToModel logs and rethrows.
 */
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorLog;
using System.Threading.Tasks;
using Editor.Domain.Error;
using System.Runtime.CompilerServices;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// Holds no instance state: every member is static and goes through the one data-access field
    /// below. Each method carries MethodImplOptions.NoInlining, which keeps the JIT from inlining
    /// it, so it shows as its own frame in the stack traces that the catch blocks log.
    /// </summary>
    public class BAccount
	{
        /// <summary>
        /// Data-access object for the account table, fetched once from the DAL factory when the
        /// class is first used and shared by every method. It builds the insert, replace, update,
        /// delete, select, restore and default-tag commands, binds parameters onto them and
        /// executes them. The methods here only choose which command to ask for and what to bind.
        /// </summary>
        private static Editor.DalInterface.EditorDB.IAccount _Dm = Factory.DalFactory.EditorDB.Account;

		#region 数据库指定 常规数据库操作
		/// <summary>
		/// 数据库指定 增加
		/// </summary>
		/// <param name="aConn">指定一个数据库连接</param>
		/// <param name="aItem">增加的项目</param>
		/// <returns>受影响行数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static int Insert(DbConnection aConn, List<MAccount> aList)
		{
			// Builds one insert command on aConn and reuses it for every item, rebinding the
			// parameters from each model before running it. The result is therefore the sum of the
			// per-item counts: two models that each add one row return 2. An empty list runs
			// nothing and returns 0, and a null list ends in -1. When an item throws, the loop
			// stops and -1 is returned, but items already run are not undone here; any rollback
			// depends on a transaction the caller holds on aConn.
			try
			{
                int EffectCount = 0;

				//===========BEGIN:初始化参数
				var Comm = _Dm.GetInsertCommand(aConn);
				//===========END:初始化参数

                foreach (var item in aList)
                {
                    //===========BEGIN:设置参数
                    _Dm.SetParameter(Comm, item);
                    //===========END:设置参数

                    //===========BEGIN:执行SQL
                    int cnt = _Dm.ExecuteNonQuery(Comm);
                    //===========END:执行SQL
                    EffectCount += cnt;
                }



				//===========BEGIN:返回执行
				return EffectCount;
				//===========END:执行SQL
			}
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // The -1 sentinel lets callers tell a failure apart from a run that matched
                // nothing, which returns 0.
                return -1;
            }
        }

        /// <summary>
        /// 数据库指定 增加
        /// </summary>
        /// <param name="aConn">指定一个数据库连接</param>
        /// <param name="aItem">增加的项目</param>
        /// <returns>受影响行数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Replace(DbConnection aConn, List<MAccount> aList)
        {
            // Same loop as Insert, but built on the replace command; SaveAccountInfo,
            // InitAccountData and the DBKey overload at the end of the class all come through
            // here. One command is built and rebound for each model, the counts are summed, an
            // empty list returns 0, and an exception is logged and returns -1.
            try
            {
                int EffectCount = 0;

                //===========BEGIN:初始化参数
                var Comm = _Dm.GetReplaceCommand(aConn);
                //===========END:初始化参数

                foreach (var item in aList)
                {
                    //===========BEGIN:设置参数
                    _Dm.SetParameter(Comm, item);
                    //===========END:设置参数

                    //===========BEGIN:执行SQL
                    int cnt = _Dm.ExecuteNonQuery(Comm);
                    //===========END:执行SQL
                    EffectCount += cnt;
                }



                //===========BEGIN:返回执行
                return EffectCount;
                //===========END:执行SQL
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

		/// <summary>
		/// 指定数据库 删除
		/// </summary>
		/// <param name="aConn">指定一个数据库连接</param>
		/// <param name="aUUID">通过主键，删除对应的数据</param>
		/// <returns>受影响行数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static int Delete(DbConnection aConn, List<global::Editor.Domain.SQL.Model.SqlWhere> aWheres)
		{
			// Everything that picks the rows is in aWheres. The command is built from them and run
			// once, and its affected-row count is returned directly. A failure while building or
			// running it is logged and becomes -1.
			try
			{
				//===========BEGIN:初始化参数
				var Comm = _Dm.GetDeleteCommand(aConn, aWheres);
				//===========END:初始化参数

				//===========BEGIN:执行SQL
				return _Dm.ExecuteNonQuery(Comm);
				//===========END:执行SQL
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return -1;
			}
		}

		/// <summary>
		/// 指定数据库 更新
		/// </summary>
		/// <param name="aConn">指定一个数据库连接</param>
		/// <param name="aItem">更新项目</param>
		/// <param name="aWheres">更新语句中的Where条件组合</param>
		/// <returns>受影响行数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static int Update(DbConnection aConn, List<global::Editor.Domain.SQL.Model.SqlWhere> aWheres, List<MAccount> aValueList, params string[] aValueColumns)
		{
			// The where conditions are given only when the command is built, so every model in
			// aValueList is written against that same condition. Each pass binds just the
			// aValueColumns values of the current model and runs the command again. Counts are
			// summed as in Insert, an empty list returns 0, and an exception gives -1.
			// SaveAccountInfo uses this overload with a single model and the list of columns it
			// filled.
			try
			{
                int EffectCount = 0;
				//===========BEGIN:初始化参数
				var Comm = _Dm.GetUpdateCommand(aConn, aWheres, aValueColumns);
				//===========END:初始化参数
                foreach (var aValue in aValueList)
                {
                    //===========BEGIN:设置参数
                    _Dm.SetParameter(Comm, aValue, aValueColumns);
                    //===========END:设置参数

                    //===========BEGIN:执行SQL
                    int cnt = _Dm.ExecuteNonQuery(Comm);
                    //===========END:执行SQL
                    EffectCount += cnt;
                }

                //===========BEGIN:返回执行
                return EffectCount;
                //===========END:执行SQL
            }
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return -1;
			}
		}

		/// <summary>
		/// 指定数据库 更新
		/// </summary>
		/// <param name="aConn">指定一个数据库连接</param>
		/// <param name="aSelect">更新语句中的SetValue语句</param>
		/// <param name="aWheres">更新语句中的Where条件组合</param>
		/// <returns>受影响行数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static int Update(DbConnection aConn, List<global::Editor.Domain.SQL.Model.SqlWhere> aWheres, object aValue, string aValueColumn)
		{
			// Updates one column with one value on every row matched by aWheres. The column name
			// is passed twice: once to shape the command and once to bind aValue to it. Both calls
			// must therefore get the same name.
			try
			{
				//===========BEGIN:初始化参数
				var Comm = _Dm.GetUpdateCommand(aConn, aWheres, aValueColumn);
				//===========END:初始化参数

				//===========BEGIN:设置参数
				_Dm.SetParameter(Comm, aValueColumn, aValue);
				//===========END:设置参数

				//===========BEGIN:执行SQL
				return _Dm.ExecuteNonQuery(Comm);
				//===========END:执行SQL
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return -1;
			}
		}

        /// <summary>
        /// 指定数据库 更新
        /// </summary>
        /// <param name="aConn">指定一个数据库连接</param>
        /// <param name="aSelect">更新语句中的SetValue语句</param>
        /// <param name="aWheres">更新语句中的Where条件组合</param>
        /// <returns>受影响行数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, List<long> aIndexs, object aValue, string aValueColumn)
        {
            // Turns a list of row keys into a where condition on UUID, then runs the same
            // single-column update as the overload above.
            try
            {
                // A null or empty index list names no rows, so nothing is updated.
                List<global::Editor.Domain.SQL.Model.SqlWhere> temp = new List<SqlWhere>();
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return 0;
                }
                if (aIndexs != null&&aIndexs.Count>0)
                {
                    // One key becomes an equality condition, and several keys become one
                    // containment condition on the same column. For example, [5] gives UUID equal
                    // to 5, while [5, 7, 9] gives a single condition listing all three, so the
                    // update still runs as one command.
                    if (aIndexs.Count == 1)
                    {
                        var item = _Dm.GetWhereEqual(ESqlConnectionSign.And, JW_Account.UUID, aIndexs[0]);
                        temp.Add(item);
                    }
                    else
                    {
                        var item = _Dm.GetWhereContain(ESqlConnectionSign.And, JW_Account.UUID, aIndexs);
                        temp.Add(item);
                    }
                }
                //===========BEGIN:初始化参数
                var Comm = _Dm.GetUpdateCommand(aConn, temp, aValueColumn);
                //===========END:初始化参数

                //===========BEGIN:设置参数
                _Dm.SetParameter(Comm, aValueColumn, aValue);
                //===========END:设置参数

                //===========BEGIN:执行SQL
                return _Dm.ExecuteNonQuery(Comm);
                //===========END:执行SQL
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 指定数据库 更新
        /// </summary>
        /// <param name="aConn">指定一个数据库连接</param>
        /// <param name="aSelect">更新语句中的SetValue语句</param>
        /// <param name="aWheres">更新语句中的Where条件组合</param>
        /// <returns>受影响行数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Update(DbConnection aConn, long aIndex, object aValue, string aValueColumn)
        {
            // Single-key form of the overload above. The row is chosen by equality on UUID, the
            // row key that GetByIndex also uses, and not on the account ID column.
            try
            {
                List<global::Editor.Domain.SQL.Model.SqlWhere> temp = new List<SqlWhere>();
                var item = _Dm.GetWhereEqual(ESqlConnectionSign.And, JW_Account.UUID, aIndex);
                temp.Add(item);
                //===========BEGIN:初始化参数
                var Comm = _Dm.GetUpdateCommand(aConn, temp, aValueColumn);
                //===========END:初始化参数

                //===========BEGIN:设置参数
                _Dm.SetParameter(Comm, aValueColumn, aValue);
                //===========END:设置参数

                //===========BEGIN:执行SQL
                return _Dm.ExecuteNonQuery(Comm);
                //===========END:执行SQL
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
		/// 指定数据库 获取指定项目
		/// </summary>
		/// <param name="aConn">指定一个数据库连接</param>
		/// <param name="aWheres">查询条件</param>
		/// <param name="aSorts">排序条件</param>
		/// <param name="aGroups">临时用不到的分组条件</param>
		/// <param name="aColumns">指定的需要返回的列，如果为空或没有可以返回全部</param>
		/// <returns>一个指定项目</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static MAccount GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
		{
			// Looks a row up by its UUID key and returns it as a model, or null when there is no
			// such row or the lookup fails. aColumns goes both to the select and to ReaderToModel,
			// so only those properties are filled on the returned model; the rest keep the values
			// a new MAccount starts with. With no columns, the whole row is read.
			try
			{
                List<global::Editor.Domain.SQL.Model.SqlWhere> temp = new List<SqlWhere>();
                var item = _Dm.GetWhereEqual(ESqlConnectionSign.And, JW_Account.UUID, aUUID);
                temp.Add(item);
                List<MAccount> list = new List<MAccount>();
				var Comm = _Dm.GetSelectCommand(aConn, temp, null, null, aColumns);
				using (var Reader = _Dm.ExecuteReader(Comm))
				{
					if (Reader != null)
					{
						// The break after the first row means at most one model is built, even if
						// the condition matched more than one row; the using block still closes
						// the reader.
						while (Reader.Read())
						{
							MAccount model = new MAccount();
							ReaderToModel(Reader,model,aColumns);
							list.Add(model);
							break;
						}
					}
				}
				//===========END:执行SQL
                if (list.Count == 0)
                    return null;
                return list[0];
			}
			catch (Exception ex)
			{
				// ReaderToModel rethrows after logging, so a column missing from the reader also
				// lands here and the method returns null; that error is then logged twice.
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
			}
		}

		/// <summary>
		/// 指定数据库 获取数量
		/// </summary>
		/// <param name="aConn">指定一个数据库连接</param>
		/// <param name="aWheres">查询条件</param>
		/// <returns>数据总数量</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetCount(DbConnection aConn, List<global::Editor.Domain.SQL.Model.SqlWhere> aWheres)
		{
			// Asks for a single column whose name is the literal COUNT() and converts the scalar
			// with MyConvert.ToInt. A failure and an empty match both give 0, so the result alone
			// cannot tell them apart.
			try
			{
				//===========BEGIN:初始化参数
				var Comm = _Dm.GetSelectCommand(aConn, aWheres, null, null, new SqlColumn() { ColumnName = "COUNT()" });
				//===========END:初始化参数
				//===========BEGIN:执行SQL
                return MyConvert.ToInt(_Dm.ExecuteScalar(Comm));
				//===========END:执行SQL
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return 0;
			}
		}

		/// <summary>
		/// 指定数据库 获取列表
		/// </summary>
		/// <param name="aConn">指定一个数据库连接</param>
		/// <param name="aWheres">查询条件</param>
		/// <param name="aSorts">排序条件</param>
		/// <param name="aGroups">分组条件</param>
		/// <param name="aColumns">指定的需要返回的列，如果为空或没有可以返回全部</param>
		/// <returns>一个指定项目</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static List<MAccount> GetList(DbConnection aConn, List<global::Editor.Domain.SQL.Model.SqlWhere> aWheres, List<global::Editor.Domain.SQL.Model.SqlSort> aSorts, List<global::Editor.Domain.SQL.Model.SqlGroup> aGroups, params SqlColumn[] aColumns)
		{
			// Runs one select and turns every row into a model through ReaderToModel, with
			// aColumns limiting both what is selected and what is read. No rows, or a null reader,
			// give an empty list. An exception, including one rethrown by ReaderToModel partway
			// through, gives null and drops the rows already read.
			try
			{
                List<MAccount> list = new List<MAccount>();
				//===========BEGIN:初始化参数
				var Comm = _Dm.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
				//===========END:初始化参数
				//===========BEGIN:执行SQL
				using (var Reader = _Dm.ExecuteReader(Comm))
				{
					if (Reader != null)
					{
						while (Reader.Read())
						{
                            MAccount model = new MAccount();
							ReaderToModel(Reader,model,aColumns);
                            list.Add(model);
						}
					}
				}
				//===========END:执行SQL
                return list;
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
			}
		}

		/// <summary>
		/// 指定数据库 获取一个单一的值
		/// </summary>
		/// <param name="aConn">指定一个数据库连接</param>
		/// <param name="aWheres">查询条件</param>
		/// <param name="aSorts">排序条件</param>
		/// <param name="aGroups">分组条件</param>
		/// <param name="aColumns">指定需要返回的单一项数据</param>
		/// <returns>获取单列数据，有可能为空，请注意转化</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static object GetScalar(DbConnection aConn, List<global::Editor.Domain.SQL.Model.SqlWhere> aWheres, List<global::Editor.Domain.SQL.Model.SqlSort> aSorts, List<global::Editor.Domain.SQL.Model.SqlGroup> aGroups, params SqlColumn[] aColumns)
		{
			// Runs the select built from the same arguments as GetList and hands back the scalar
			// exactly as the data-access layer returns it, without conversion. A failure is logged
			// and also comes back as null, so a null result alone does not say which of the two
			// happened.
			try
			{
				//===========BEGIN:初始化参数
				var Comm = _Dm.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
				//===========END:初始化参数
				//===========BEGIN:执行SQL
				return _Dm.ExecuteScalar(Comm);
				//===========END:执行SQL
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return null;
			}
		}
        /// <summary>
        /// 指定数据库 获得DataReader
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aWheres"></param>
        /// <param name="aSorts"></param>
        /// <param name="aGroups"></param>
        /// <param name="aColumns"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DbConnection aConn, List<global::Editor.Domain.SQL.Model.SqlWhere> aWheres, List<global::Editor.Domain.SQL.Model.SqlSort> aSorts, List<global::Editor.Domain.SQL.Model.SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            // Lends the open reader to aCallback instead of building models, for callers that map
            // or stream rows themselves. The reader is disposed as soon as Invoke returns, so the
            // callback must finish all its reading inside the call and must not keep the reader.
            // An exception thrown by the callback is caught and logged here, and the caller gets
            // no other signal of it.
            try
            {
                //===========BEGIN:初始化参数
                var Comm = _Dm.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
                //===========END:初始化参数
                //===========BEGIN:执行SQL
                using (DbDataReader dr = _Dm.ExecuteReader(Comm))
                {
                    if (dr != null)
                    {
                        aCallback.Invoke(dr);
                    }
                }
                //===========END:执行SQL
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

		/// <summary>
		/// 指定数据库 运行直接的SQL
		/// </summary>
		/// <param name="_Comm">运行语句</param>
		/// <param name="aCallback">传入的DataReader回调方法</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback)
		{
			// Same as the overload above, but the caller supplies a ready command, so the
			// connection, text and parameters all come from outside. This method only runs the
			// command and passes the reader on.
			try
			{
				//===========BEGIN:执行SQL
				using (DbDataReader dr = _Dm.ExecuteReader(_Comm))
				{
					if (dr != null)
					{
						aCallback.Invoke(dr);
					}
				}
				//===========END:执行SQL
			}
			catch (Exception ex)
			{
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
			}
		}

        /// <summary>
        /// 获取一行数据，填充到一个模型中
        /// </summary>
        /// <param name="aReader">DB数据传</param>
        /// <param name="aTargetModel">需要处罚内容</param>
        /// <param name="aColumns">SELECT出的數據項，如果为空则从全部字段中读取，如果指定了字段，则从指定字段中读取</param>
        /// <returns>执行状态</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ReaderToModel(DbDataReader aReader, MAccount aTargetModel, params SqlColumn[] aColumns)
		{
			// Copies one reader row into aTargetModel through the model's SqlSet methods, which
			// take the raw column object. Unlike the other methods, it logs and then rethrows, so
			// a bad column ends the caller's loop and reaches the caller's own catch.
			try
			{
                // A null target is skipped without touching the reader, so the caller gets neither
                // a model nor an error.
                if (aTargetModel == null) return;
                // With no column list, every mapped column is read by its JW_Account name
                // constant. The reader must then hold all of them, which a select built with no
                // column list provides; otherwise the indexer throws on the first missing one.
                if (aColumns == null || aColumns.Length == 0)
                {
                    //===========BEGIN:注入属性
                    aTargetModel.SqlSetUUID(aReader[JW_Account.UUID]);
                    aTargetModel.SqlSetID(aReader[JW_Account.ID]);
                    aTargetModel.SqlSetLocalStatus(aReader[JW_Account.LocalStatus]);
                    aTargetModel.SqlSetOnlineStatus(aReader[JW_Account.OnlineStatus]);
                    aTargetModel.SqlSetChildStatus(aReader[JW_Account.ChildStatus]);
                    aTargetModel.SqlSetTag(aReader[JW_Account.Tag]);
                    aTargetModel.SqlSetTagBak(aReader[JW_Account.TagBak]);
                    aTargetModel.SqlSetBudget(aReader[JW_Account.Budget]);
                    aTargetModel.SqlSetBudgetBak(aReader[JW_Account.BudgetBak]);
                    aTargetModel.SqlSetMvBudget(aReader[JW_Account.MvBudget]);
                    aTargetModel.SqlSetMvBudgetBak(aReader[JW_Account.MvBudgetBak]);
                    aTargetModel.SqlSetExcludeIps(aReader[JW_Account.ExcludeIps]);
                    aTargetModel.SqlSetExcludeIpsBak(aReader[JW_Account.ExcludeIpsBak]);
                    aTargetModel.SqlSetName(aReader[JW_Account.Name]);
                    aTargetModel.SqlSetEmail(aReader[JW_Account.Email]);
                    aTargetModel.SqlSetCategory(aReader[JW_Account.Category]);
                    aTargetModel.SqlSetComName(aReader[JW_Account.ComName]);
                    aTargetModel.SqlSetIndustry1(aReader[JW_Account.Industry1]);
                    aTargetModel.SqlSetIndustry2(aReader[JW_Account.Industry2]);
                    aTargetModel.SqlSetBalance(aReader[JW_Account.Balance]);
                    aTargetModel.SqlSetResources(aReader[JW_Account.Resources]);
                    aTargetModel.SqlSetDomain(aReader[JW_Account.Domain]);
                    aTargetModel.SqlSetMobileDomain(aReader[JW_Account.MobileDomain]);
                    aTargetModel.SqlSetLastUpdateTime(aReader[JW_Account.LastUpdateTime]);
                    aTargetModel.SqlSetAllowDevice(aReader[JW_Account.AllowDevice]);
                    aTargetModel.SqlSetIsMedical(aReader[JW_Account.IsMedical]);
                    aTargetModel.SqlSetAppBudget(aReader[JW_Account.AppBudget]);
                    aTargetModel.SqlSetAppBudgetBak(aReader[JW_Account.AppBudgetBak]);
                    //===========END:注入属性
                }
                else
                {
                    // Each requested column is read from the reader before the switch. A name the
                    // reader lacks therefore throws even when the switch would ignore it, and a
                    // name the reader has but the switch does not list falls to default: it is
                    // read but not stored.
                    foreach (SqlColumn column in aColumns)
                    {
                        //===========BEGIN:注入属性
                        object value = null;
                        value = aReader[column.ColumnName];
                        switch (column.ColumnName)
                        {
                            // The case labels are compared with ColumnName using ordinary
                            // case-sensitive string equality, so names in aColumns must be spelled
                            // exactly as here for the value to reach the model.
                            case "UUID":
                                aTargetModel.SqlSetUUID(value);
                                break;
                            case "ID":
                                aTargetModel.SqlSetID(value);
                                break;
                            case "LocalStatus":
                                aTargetModel.SqlSetLocalStatus(value);
                                break;
                            case "OnlineStatus":
                                aTargetModel.SqlSetOnlineStatus(value);
                                break;
                            case "ChildStatus":
                                aTargetModel.SqlSetChildStatus(value);
                                break;
                            case "Tag":
                                aTargetModel.SqlSetTag(value);
                                break;
                            case "TagBak":
                                aTargetModel.SqlSetTagBak(value);
                                break;
                            case "Budget":
                                aTargetModel.SqlSetBudget(value);
                                break;
                            case "BudgetBak":
                                aTargetModel.SqlSetBudgetBak(value);
                                break;
                            case "MvBudget":
                                aTargetModel.SqlSetMvBudget(value);
                                break;
                            case "MvBudgetBak":
                                aTargetModel.SqlSetMvBudgetBak(value);
                                break;
                            case "ExcludeIps":
                                aTargetModel.SqlSetExcludeIps(value);
                                break;
                            case "ExcludeIpsBak":
                                aTargetModel.SqlSetExcludeIpsBak(value);
                                break;
                            case "Name":
                                aTargetModel.SqlSetName(value);
                                break;
                            case "Email":
                                aTargetModel.SqlSetEmail(value);
                                break;
                            case "Category":
                                aTargetModel.SqlSetCategory(value);
                                break;
                            case "ComName":
                                aTargetModel.SqlSetComName(value);
                                break;
                            case "Industry1":
                                aTargetModel.SqlSetIndustry1(value);
                                break;
                            case "Industry2":
                                aTargetModel.SqlSetIndustry2(value);
                                break;
                            case "Balance":
                                aTargetModel.SqlSetBalance(value);
                                break;
                            case "Resources":
                                aTargetModel.SqlSetResources(value);
                                break;
                            case "Domain":
                                aTargetModel.SqlSetDomain(value);
                                break;
                            case "MobileDomain":
                                aTargetModel.SqlSetMobileDomain(value);
                                break;
                            case "LastUpdateTime":
                                aTargetModel.SqlSetLastUpdateTime(value);
                                break;
                            case "AllowDevice":
                                aTargetModel.SqlSetAllowDevice(value);
                                break;
                            case "IsMedical":
                                aTargetModel.SqlSetIsMedical(value);
                                break;
                            case "AppBudget":
                                aTargetModel.SqlSetAppBudget(value);
                                break;
                            case "AppBudgetBak":
                                aTargetModel.SqlSetAppBudgetBak(value);
                                break;
                            default:
                                break;
                        }
                        //===========END:注入属性
                    }
                }
			}
			catch (Exception ex)
			{
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Rethrowing keeps the caller from adding a half-filled model, and the caller's
                // catch then decides the outcome: the list and lookup methods return null, and the
                // Online edits roll back their transaction.
                throw;
			}
		}
		#endregion
		#region BLL通用业务逻辑
		/// <summary>
		/// 数据库配置 新增或编辑默认值，要插入的值不包含主键索引
		/// </summary>
		/// <param name="aKey">数据查询主键</param>
		/// <param name="aSource">通过方法返回设置默认值的实体对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefaultBase(DBKey aKey, MAccount aSource)
        {
            // Resets a model to the values a new account row starts with, taking a fresh UUID from
            // the GUID factory for aKey. Only the properties listed here are set. Budget,
            // MvBudget, AppBudget, ExcludeIps and their Bak copies are left as they were, so a
            // reused model keeps them. LastUpdateTime takes the local clock at the moment of the
            // call.
            try
            {
                if (aSource != null)
                {
                    // SetAddDefault overwrites this key with 0 straight after calling here, so the
                    // factory value survives only for callers that use this method directly.
                    aSource.UUID = Factory.GuidFactory.GetGuid(aKey);
                    aSource.ID = 0;
                    aSource.LocalStatus = string.Empty;
                    aSource.OnlineStatus = EOnlineStatus.None;
                    aSource.ChildStatus = EChildStatus.Default;
                    aSource.Tag = global::Editor.Domain.CommEnum.ETagType.Default;
                    aSource.TagBak = global::Editor.Domain.CommEnum.ETagType.Default;
                    aSource.Name = string.Empty;
                    aSource.Email = string.Empty;
                    aSource.Category = string.Empty;
                    aSource.ComName = string.Empty;
                    aSource.Industry1 = string.Empty;
                    aSource.Industry2 = string.Empty;
                    aSource.Balance = 0;
                    aSource.Resources = string.Empty;
                    aSource.Domain = string.Empty;
                    aSource.MobileDomain = string.Empty;
                    aSource.LastUpdateTime = DateTime.Now;
                    // AllowDevice is held as a string, so its default is the text 0 rather than a
                    // number.
                    aSource.AllowDevice = "0";
                    aSource.IsMedical = EIsMedical.Ordinary;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

		/// <summary>
		/// 数据库配置 判断实体对象是否需要编辑
		/// </summary>
		/// <param name="aSource">原实体</param>
		/// <param name="aValue">要更新到的目标实体</param>
		/// <param name="aValueColumns">需要比较的字段 如果没有字段 所有字段都比较</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Edit(MAccount aSource, MAccount aValue, params string[] aValueColumns)
        {
            // Copies the properties named in aValueColumns from aValue onto aSource, one
            // assignment per name; it compares nothing and changes only aSource. Names missing
            // from the switch are ignored, an empty list copies nothing, and a null list makes the
            // loop throw, which is logged here. For example, with the names Budget and Name,
            // aSource takes aValue's Budget and Name and keeps everything else.
            try
            {
                if (aSource != null && aValue != null)
                {
                    foreach (string columnName in aValueColumns)
                    {
                        // Matching uses the exact literal names, the same spellings ReaderToModel
                        // switches on, so one list of names works for both.
                        switch (columnName)
                        {
                            case "UUID":
                                aSource.UUID = aValue.UUID;
                                break;
                            case "ID":
                                aSource.ID = aValue.ID;
                                break;
                            case "LocalStatus":
                                aSource.LocalStatus = aValue.LocalStatus;
                                break;
                            case "OnlineStatus":
                                aSource.OnlineStatus = aValue.OnlineStatus;
                                break;
                            case "ChildStatus":
                                aSource.ChildStatus = aValue.ChildStatus;
                                break;
                            case "Tag":
                                aSource.Tag = aValue.Tag;
                                break;
                            case "TagBak":
                                aSource.TagBak = aValue.TagBak;
                                break;
                            case "Budget":
                                aSource.Budget = aValue.Budget;
                                break;
                            case "BudgetBak":
                                aSource.BudgetBak = aValue.BudgetBak;
                                break;
                            case "MvBudget":
                                aSource.MvBudget = aValue.MvBudget;
                                break;
                            case "MvBudgetBak":
                                aSource.MvBudgetBak = aValue.MvBudgetBak;
                                break;
                            case "ExcludeIps":
                                aSource.ExcludeIps = aValue.ExcludeIps;
                                break;
                            case "ExcludeIpsBak":
                                aSource.ExcludeIpsBak = aValue.ExcludeIpsBak;
                                break;
                            case "Name":
                                aSource.Name = aValue.Name;
                                break;
                            case "Email":
                                aSource.Email = aValue.Email;
                                break;
                            case "Category":
                                aSource.Category = aValue.Category;
                                break;
                            case "ComName":
                                aSource.ComName = aValue.ComName;
                                break;
                            case "Industry1":
                                aSource.Industry1 = aValue.Industry1;
                                break;
                            case "Industry2":
                                aSource.Industry2 = aValue.Industry2;
                                break;
                            case "Balance":
                                aSource.Balance = aValue.Balance;
                                break;
                            case "Resources":
                                aSource.Resources = aValue.Resources;
                                break;
                            case "Domain":
                                aSource.Domain = aValue.Domain;
                                break;
                            case "MobileDomain":
                                aSource.MobileDomain = aValue.MobileDomain;
                                break;
                            case "LastUpdateTime":
                                aSource.LastUpdateTime = aValue.LastUpdateTime;
                                break;
                            case "AllowDevice":
                                aSource.AllowDevice = aValue.AllowDevice;
                                break;
                            case "IsMedical":
                                aSource.IsMedical = aValue.IsMedical;
                                break;
                            case "AppBudget":
                                aSource.AppBudget = aValue.AppBudget;
                                break;
                            case "AppBudgetBak":
                                aSource.AppBudgetBak = aValue.AppBudgetBak;
                                break;
                            default: break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 保存修改前的内容
        /// </summary>
        /// <param name="aSource"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateBak(MAccount aSource)
        {
            // Makes the current editable values the new baseline by copying Tag, Budget, MvBudget,
            // ExcludeIps and AppBudget into their Bak fields. RestoreBak copies the same five
            // pairs the other way, so with no edits in between the two calls leave the model
            // unchanged. Fields outside these five have no backup and are not touched.
            try
            {
                if (aSource != null)
                {
                    aSource.TagBak = aSource.Tag;
                    aSource.BudgetBak = aSource.Budget;
                    aSource.MvBudgetBak = aSource.MvBudget;
                    aSource.ExcludeIpsBak = aSource.ExcludeIps;
                    aSource.AppBudgetBak = aSource.AppBudget;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        
        /// <summary>
        /// 数据复原还原
        /// </summary>
        /// <param name="aSource"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreBak(MAccount aSource)
        {
            // Discards edits to the five backed-up fields by copying each Bak value back. For
            // example, Budget 80 with BudgetBak 100 becomes Budget 100; the Bak fields themselves
            // stay as they are.
            try
            {
                if (aSource != null)
                {
                    aSource.Tag = aSource.TagBak;
                    aSource.Budget = aSource.BudgetBak;
                    aSource.MvBudget = aSource.MvBudgetBak;
                    aSource.ExcludeIps = aSource.ExcludeIpsBak;
                    aSource.AppBudget = aSource.AppBudgetBak;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

		/// <summary>
		/// 根据指定的数据库配置 获取列表
		/// </summary>
		/// <param name="aKey">数据库配置主键</param>
		/// <param name="aWheres">查询条件</param>
		/// <param name="aSorts">排序条件</param>
		/// <param name="aGroups">分组条件</param>
		/// <param name="aColumns">指定属性列表</param>
		/// <returns>数据列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MAccount> GetList(DBKey aKey, List<global::Editor.Domain.SQL.Model.SqlWhere> aWheres, List<global::Editor.Domain.SQL.Model.SqlSort> aSorts, List<global::Editor.Domain.SQL.Model.SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            // Keyed twin of the connection overload, with the same results: an empty list when
            // nothing matches, and null on any failure, including one rethrown by ReaderToModel.
            // No transaction is started on the helper.
            try
            {
                List<MAccount> list = new List<MAccount>();
                // Opens a connection for the key. Each row is read into a model, limited to
                // aColumns when they are given.
                var helper = new Factory.DBHelper(aKey);
                //===========BEGIN:初始化参数
                var Comm = _Dm.GetSelectCommand(helper.Conn, aWheres, aSorts, aGroups, aColumns);
                //===========END:初始化参数
                //===========BEGIN:执行SQL
                using (var Reader = _Dm.ExecuteReader(Comm))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            MAccount model = new MAccount();
                            ReaderToModel(Reader, model, aColumns);
                            list.Add(model);
                        }
                    }
                }
                //===========END:执行SQL
                return list;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        
        /// <summary>
        /// 数据库指定 获取详细数据
        /// </summary>
        /// <param name="aKey">数据库主键</param>
        /// <param name="aAccountID">AccountID</param>
        /// <param name="aColumns">查询的字段</param>
        /// <returns>详细数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MAccount GetByAccountID(DBKey aKey, long aAccountID, params SqlColumn[] aColumns)
        {
            // Finds the row whose ID column equals aAccountID, not the UUID row key that
            // GetByIndex uses, and returns the first match or null. Only the first row is read, so
            // if several rows shared that ID the others would be ignored.
            try
            {
                //===========BEGIN:初始化Where条件
                List<SqlWhere> temp = new List<SqlWhere>();
                SqlWhere item = _Dm.GetWhereEqual(ESqlConnectionSign.And, JW_Account.ID, aAccountID);
                temp.Add(item);
                //===========END:初始化Where条件
                List<MAccount> list = new List<MAccount>();
                var helper = new Factory.DBHelper(aKey);
                var Comm = _Dm.GetSelectCommand(helper.Conn, temp, null, null, aColumns);
                using (var Reader = _Dm.ExecuteReader(Comm))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            MAccount model = new MAccount();
                            ReaderToModel(Reader, model, aColumns);
                            list.Add(model);
                            break;
                        }
                    }
                }
                //===========END:执行SQL
                if (list.Count == 0)
                    return null;
                return list[0];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        
        /// <summary>
        /// 获取默认账户数据
        /// </summary>
        /// <param name="aKey">数据库主键</param>
        /// <returns>默认数据集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MAccount GetByAccountID(DBKey aKey, params SqlColumn[] aColumns)
        {
            // Takes the account ID from the key itself: aKey.Key is converted with
            // MyConvert.ToLong, so a key of 12345 looks up the row with ID 12345 in that key's
            // database. InitAccountData calls this with no columns to test whether the local
            // account row exists yet.
            try
            {
                long uid = MyConvert.ToLong(aKey.Key);
                //===========BEGIN:初始化Where条件
                List<SqlWhere> temp = new List<SqlWhere>();
                SqlWhere item = _Dm.GetWhereEqual(ESqlConnectionSign.And, JW_Account.ID, uid);
                temp.Add(item);
                //===========END:初始化Where条件
                List<MAccount> list = new List<MAccount>();
                var helper = new Factory.DBHelper(aKey);
                var Comm = _Dm.GetSelectCommand(helper.Conn, temp, null, null, aColumns);
                using (var Reader = _Dm.ExecuteReader(Comm))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            MAccount model = new MAccount();
                            ReaderToModel(Reader, model, aColumns);
                            list.Add(model);
                            break;
                        }
                    }
                }
                //===========END:执行SQL
                if (list.Count == 0)
                    return null;
                return list[0];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 还原账户为默认标签
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aIndexs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateDefaultTag(DbConnection aConn ,List<long> aIndexs)
        {
            // Resets the tag on the given rows in chunks. TaskSplitHelper splits the key list
            // using EditorConfig.TaskCount, and each chunk gets its own default-tag command. A
            // null or empty list returns at once without touching the database.
            try
            {
                if (aIndexs == null || aIndexs.Count == 0)
                {
                    return;
                }
                var nif = TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, global::Editor.Domain.Config.EditorConfig.TaskCount);
                // Chunks are scheduled in parallel but run one at a time on the shared connection.
                // A failing chunk is logged while the others continue, so some rows may be reset
                // and others not.
                Parallel.ForEach<List<long>>(nif, (taskUuid) =>
                {
         
                    try
                    {
                        // The lock on aConn keeps two chunks from building or running commands on
                        // the one connection at the same moment. Without it, the parallel loop
                        // would issue commands on that connection concurrently.
                        lock (aConn)
                        {
                        var Comm = _Dm.GetDefaultTagCommand(aConn, taskUuid);
                        
                        _Dm.ExecuteNonQuery(Comm);
                        }
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                });

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Validates only the columns that have a validator here, Budget and ExcludeIps. Any other
        /// column name yields no result. The returned list is never null: it is empty when
        /// validation is switched off, the item is null or tagged Delete, or nothing failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(Editor.Domain.Common.DBKey aKey, MAccount aItem, List<string> aColumns, bool aValidAll)
        {
            // The result list is created outside the try, so a failure anywhere still returns a
            // list, possibly holding the errors found so far.
            List<ValidResult> ValidationResultList = new List<ValidResult>();
            try
            {
                // A configuration value of 1 turns validation off globally; any other value lets
                // it run.
                if (global::Editor.Domain.Config.EditorConfig.IgnoreValidate == 1)
                    return ValidationResultList;// 不进行验证
                if (aItem == null || aItem.Tag == global::Editor.Domain.CommEnum.ETagType.Delete)
                    return ValidationResultList;// 非创建/编辑的对象
                // With no column list, the default list holds the Budget and ExcludeIps name
                // constants, the two columns the switch below can validate.
                if (aColumns == null || aColumns.Count == 0)
                    aColumns = new List<string>() 
					{ 
				 
						JW_Account.Budget,

						JW_Account.ExcludeIps,
 
					};

                // Shared stop flag for the parallel loop. When aValidAll is false, the first error
                // sets it, and iterations that reach a check afterwards return early. Iterations
                // already past a check still finish, so even in stop-at-first mode more than one
                // error can come back.
                bool needBreak = false;
                // Parallel.ForEach returns only after every column has been handled, so the list
                // is complete when the method returns it.
                Parallel.ForEach<string>(aColumns, (column) =>
                {
                    try
                    {
                        if (needBreak)
                        {
                            return;
                        }
                        ValidResult result = null;
                       
                        switch (column)
                        {
                        
                            case "Budget":
                                result = Editor.BLL.Validate.AccountBudgetValidate.Validate(aItem.Budget);
                                break;
                            
                            case "ExcludeIps":
                                result = Editor.BLL.Validate.AccountExcludeIpValidate.Validate(aItem.ExcludeIps);
                                break;
                            
                            default:
                                break;
                        }

                        // The flag is checked again after validating, so a result that finished
                        // after another column set the flag is dropped instead of added.
                        if (needBreak)
                        {
                            return;
                        }
                        // Only failed results are kept. Each is stamped with the item's UUID and
                        // the column name, so the caller can point at the exact field.
                        if (result != null && result.IsError)
                        {
                            result.UUID = aItem.UUID;
                            result.ColumnName = column.ToString();
                            // List<T> is not thread-safe, so additions from the parallel
                            // iterations are serialised by locking the list itself.
                            lock (ValidationResultList)
                            {
                                ValidationResultList.Add(result);
                            }
                            if (!aValidAll)
                            {
                                needBreak = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception inside one validator is logged and that column yields no
                        // result; the other columns are still checked.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                });


            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ValidationResultList;
        }

        /// <summary>
        /// 数据库配置 新增或编辑默认值
        /// </summary>
        /// <param name="aSource">通过方法返回设置默认值的实体对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MAccount aSource)
        {
            // Runs SetAddDefaultBase and then replaces the factory UUID with 0, so a model
            // prepared here carries no key of its own when written. The two tag lines set the same
            // Default value the base method already gave.
            try
            {
                if (aSource != null)
                {
                    SetAddDefaultBase(aKey, aSource);
                    aSource.UUID = 0;// 新增行键自动增加 不由代码分配
                    aSource.Tag = global::Editor.Domain.CommEnum.ETagType.Default;
                    aSource.TagBak = global::Editor.Domain.CommEnum.ETagType.Default;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region 继承自MAccount

        /// <summary>
        /// WebAPI 重置账号配额使用量数据为 0
        /// </summary>
        /// <returns>返回执行后的数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pro.QH360API.Common.APIResult ResetQuota(DBKey aKey)
        {
            // Asks the remote tool service to reset the account's quota usage and returns its
            // result with the response data attached; no local table is changed. The auth header
            // is found by converting aKey.Key to a number. A null key, or no header for it,
            // returns a failure result without calling the service.
            Pro.QH360API.Common.APIResult mResult = new Pro.QH360API.Common.APIResult();
            try
            {
                if (aKey == null)
                {
                    mResult.Status = Pro.QH360API.Common.ResultStatus.Failure;
                    mResult.Failures = new List<Pro.QH360API.Common.FailureItem>()
                    {
                        new Pro.QH360API.Common.FailureItem()
                        {
                            message = "没有有效的授权码，无法完成操作！"
                        }
                    };
                    return mResult;
                }
                Pro.QH360API.Common.APIAuthHeader authHeader = global::Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(MyConvert.ToLong(aKey.Key));

                if (authHeader == null)
                {
                    mResult.Status = Pro.QH360API.Common.ResultStatus.Failure;
                    mResult.Failures = new List<Pro.QH360API.Common.FailureItem>()
                    {
                        new Pro.QH360API.Common.FailureItem()
                        {
                            message = "没有有效的授权码，无法完成操作！"
                        }
                    };
                    return mResult;
                }

                Pro.QH360API.Services.ToolService mService = new Pro.QH360API.Services.ToolService(authHeader);
                Pro.QH360API.Model.Response.ToolResponse.ResetQuota mData = null;
                // The service returns the status and hands the response back through the out
                // parameter. The data is then copied onto the result, so the caller receives both
                // in one object.
                mResult = mService.resetQuota(out mData);
                mResult.Data = mData;

                return mResult;
            }
            catch (Exception ex)
            {
                // Any exception in the call is logged with a context message and turned into a
                // failure result carrying a user-facing retry message.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("账户数据Reset配额数据的操作过程出现假异常，这将影响核心的业务：", ex);
                mResult.Status = Pro.QH360API.Common.ResultStatus.Failure;
                mResult.Failures = new List<Pro.QH360API.Common.FailureItem>()
                {
                    new Pro.QH360API.Common.FailureItem()
                    {
                        message = "重置配额数据的操作过程出现异常，请重试或联系客服！"
                    }
                };
                return mResult;
            }
        }

        /// <summary>
        /// WebAPI 获取当前账号的详细信息
        /// </summary>
        /// <returns>返回的账户数据，并存储到本地数据库</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pro.QH360API.Common.APIResult GetAccountInfo(long aID, bool aIsSave = true)
        {
            // Fetches the account details from the remote service for aID, notifies any handler
            // set on AccountManager.NotifyGetInfo, and by default stores the details locally
            // through SaveAccountInfo. It returns null when there is no auth header or an
            // exception occurs. When the service result is not Success or carries no data, that
            // result is returned as is, with no notification and no save.
            try
            {

                Pro.QH360API.Common.APIAuthHeader authHeader = global::Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(aID);
                if (authHeader == null)
                {
                    return null;
                }

                Pro.QH360API.Services.AccountService mService = new Pro.QH360API.Services.AccountService(authHeader);
                Pro.QH360API.Model.Response.AccountResponse.GetInfoType resultModel = null;
                Pro.QH360API.Common.APIResult result = mService.getInfo(out resultModel);
                if (result.Status != Pro.QH360API.Common.ResultStatus.Success || resultModel == null)
                {
                    return result;
                }

                if (global::Editor.BLL.Factory.AccountManager.NotifyGetInfo != null)
                {
                    global::Editor.BLL.Factory.AccountManager.NotifyGetInfo(result);
                }

                // The save uses an EditorDB key whose Key is aID as text, so the row goes to the
                // database tied to this account's ID. SaveAccountInfo logs its own errors, so a
                // failed save still returns the successful remote result.
                if (aIsSave)
                {
                    SaveAccountInfo(new DBKey() { DBType = global::Editor.Domain.CommEnum.EDBType.EditorDB, Key = aID.ToString() }, resultModel);
                }

                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// WebAPI 保存当前账号的详细信息到账户数据
        /// </summary>
        /// <returns>返回的账户数据，并存储到本地数据库</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SaveAccountInfo(DBKey aKey, Pro.QH360API.Model.Response.AccountResponse.GetInfoType aInfoModel)
        {
            // Turns remote account details into a local account row. A fresh model gets the
            // new-row defaults, and each field copied from aInfoModel has its column name added to
            // columns. An update of an existing row therefore touches only those fields and leaves
            // the rest, such as Email, Category or the Bak copies, as stored. The allowed domains
            // are normalised into JSON string arrays before they are stored and passed to
            // AllowDomainFactory.
            try
            {
                List<string> columns = new List<string>();

                MAccount model = new MAccount();

                // UUID is 0 here and again after SetAddDefault; it gets a real value below only
                // when an existing row is found.
                model.UUID = 0;
                SetAddDefault(aKey, model);
                model.Tag = global::Editor.Domain.CommEnum.ETagType.Default;
                model.TagBak = global::Editor.Domain.CommEnum.ETagType.Default;

                model.Balance = aInfoModel.balance;
                columns.Add(JW_Account.Balance);
                model.Budget = aInfoModel.budget;
                columns.Add(JW_Account.Budget);

                string rDomain = aInfoModel.allowDomain;
                // Domains arrive as one string, which is lower-cased and trimmed as a whole and
                // then stored as a JSON array. For example, A.com,b.com becomes ["a.com","b.com"],
                // and a.com alone becomes ["a.com"]. Pieces are not trimmed one by one, so a space
                // after a comma stays in the next entry. The test is IndexOf greater than 0, so a
                // comma in the very first position does not cause a split. A null or empty value
                // is stored as it came.
                if (!string.IsNullOrEmpty(rDomain))
                {
                    rDomain = rDomain.ToLower().Trim();
                    if (rDomain.IndexOf(",") > 0)
                    {
                        rDomain = Editor.Domain.Common.JsonHelper.SerializeObject(rDomain.Split(','));
                    }
                    else
                    {
                        rDomain = "[\"" + rDomain + "\"]";
                    }
                }
                model.Domain = rDomain;
                columns.Add(JW_Account.Domain);
                
                // Mobile domains get the same normalisation as the desktop list. They are then
                // read back as a list so that four fixed public-domain entries can be taken out
                // before the list is stored.
                string rMobileDomain = aInfoModel.allowMobileDomain;
                if (!string.IsNullOrEmpty(rMobileDomain))
                {
                    rMobileDomain = rMobileDomain.ToLower().Trim();
                    if (rMobileDomain.IndexOf(",") > 0)
                    {
                        rMobileDomain = Editor.Domain.Common.JsonHelper.SerializeObject(rMobileDomain.Split(','));
                    }
                    else
                    {
                        rMobileDomain = "[\"" + rMobileDomain + "\"]";
                    }

                    //===========移除公共域名		
                    List<string> resultList = Editor.Domain.Common.JsonHelper.Deserialize<List<string>>(rMobileDomain);
                    // List.Remove takes out only the first exact match of each entry against the
                    // already lower-cased text, so other hosts under those domains stay in the
                    // list.
                    if (resultList != null && resultList.Count > 0)
                    {
                        resultList.Remove("360.cn");
                        resultList.Remove("360.com");
                        resultList.Remove("360.net");
                        resultList.Remove("360.net.cn");
                    }

                    if (resultList.Count > 0)
                    {
                        rMobileDomain = Editor.Domain.Common.JsonHelper.SerializeObject(resultList);
                    }
                    else
                    {
                        rMobileDomain = "";
                    }
                    //===========移除公共域名

                    rMobileDomain = Editor.Domain.Common.JsonHelper.SerializeObject(resultList);
                }
                model.MobileDomain = rMobileDomain;
                columns.Add(JW_Account.MobileDomain);

                // The remote status and medical flag are numeric codes cast straight to the local
                // enums, so a code with no named member is still stored as its number.
                model.OnlineStatus = (global::Editor.Domain.CommEnum.EOnlineStatus)aInfoModel.status;
                columns.Add(JW_Account.OnlineStatus);

                // ID takes the remote uid, which is the value GetByAccountID later matches on.
                model.ID = aInfoModel.uid;
                columns.Add(JW_Account.ID);

                model.Name = aInfoModel.userName;
                columns.Add(JW_Account.Name);

                model.ComName = aInfoModel.companyName;
                columns.Add(JW_Account.ComName);

                model.Industry1 = aInfoModel.industry1;
                columns.Add(JW_Account.Industry1);
                model.Industry2 = aInfoModel.industry2;
                columns.Add(JW_Account.Industry2);

                model.AllowDevice = aInfoModel.allowDevice;
                columns.Add(JW_Account.AllowDevice);
                model.IsMedical = (EIsMedical)aInfoModel.isMedical;
                columns.Add(JW_Account.IsMedical);

                // The stored JSON is parsed back into lists, so the allow-domain factory gets the
                // same normalised entries that were written to the model.
                List<string> rDomainList = Editor.Domain.Common.JsonHelper.Deserialize<List<string>>(model.Domain);
                List<string> rMobileDomainList = Editor.Domain.Common.JsonHelper.Deserialize<List<string>>(model.MobileDomain);
                Editor.BLL.Factory.AllowDomainFactory.SetAllowDomain(aKey, rDomainList, rMobileDomainList);

                var helper = new Factory.DBHelper(aKey);
                // The first row of an unfiltered read of the key's database decides the path. If a
                // row exists, its UUID becomes the model's and only the fields named in columns
                // are updated on that row. If none exists, the whole model, defaults included, is
                // written through Replace.
                List<MAccount> temp_last = GetList(helper.Conn, null, null, null);
                if (temp_last != null && temp_last.Count > 0)
                {
                    model.UUID = temp_last[0].UUID;

                    List<global::Editor.Domain.SQL.Model.SqlWhere> where = new List<SqlWhere>();
                    var item = _Dm.GetWhereEqual(ESqlConnectionSign.And, JW_Account.UUID, model.UUID);
                    where.Add(item);
                    // The update passes the collected column names, so SetParameter binds only
                    // those values from the model onto the command.
                    Update(helper.Conn, where, new List<MAccount>() { model }, columns.ToArray());
                }
                else
                {
                    Replace(helper.Conn, new List<MAccount>() { model });
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 本地账户没有相关的数据，需要构造一个
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aID"></param>
        /// <param name="aName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitAccountData(DBKey aKey, long aID, string aName)
        {
            // Creates the local account row only when GetByAccountID finds no row with the ID
            // parsed from aKey. The new model starts from SetAddDefault, gets aID and aName, and
            // is written with Replace inside a transaction on the key's writer, which
            // ReleaseWriter frees whatever the outcome. The existence check uses the key's number
            // while the new row gets aID, so callers keep the two equal for the check to find this
            // row later.
            try
            {
                if (GetByAccountID(aKey) == null)
                {
                    //===========BEGIN:初始化数据链接
                    var helper = new Factory.DBHelper(aKey);
                    helper.BeginTransaction();
                    //===========END:初始化数据链接
                    try
                    {
                        List<string> columns = new List<string>();
                        MAccount model = new MAccount();
                        BAccount.SetAddDefault(aKey, model);

                        model.ID = aID;
                        model.Name = aName;

                        BAccount.Replace(helper.Conn, new List<MAccount>() { model });

                        helper.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rollback runs only for exceptions that reach this block; the write is
                        // undone, the error is logged, and nothing is rethrown.
                        helper.Rollback();
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                    finally
                    {
                        helper.ReleaseWriter();
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 编辑账户总体预算
        /// </summary>
        /// <param name="aKey">账户主键</param>
        /// <param name="aData">预算值</param>
        /// <returns>调用接口结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pro.QH360API.Common.APIResult EditBudgetOnline(DBKey aKey, double aData)
        {
            //===========BEGIN:调用接口
            Pro.QH360API.Common.APIResult mResult = new Pro.QH360API.Common.APIResult()
            {
                Status = Pro.QH360API.Common.ResultStatus.Failure,
                Failures = new List<Pro.QH360API.Common.FailureItem>() 
                    {
                        new Pro.QH360API.Common.FailureItem()
                        {
                            message = "从服务器更新总体预算信息失败！"
                        }
                    }
            };
            // mResult starts as a failure, so an early return from the remote step reports failure
            // unless the service has replaced the result. The remote budget is changed first. Only
            // when the service reports Success does the method rewrite the local rows; a remote
            // error or exception returns before any transaction is opened.
            try
            {
                // This call passes the key text directly to the auth-header lookup, whereas
                // ResetQuota converts the key to a number first.
                Pro.QH360API.Common.APIAuthHeader authHeader = global::Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(aKey.Key);
                if (authHeader == null)
                {
                    mResult = new Pro.QH360API.Common.APIResult()
                    {
                        Status = Pro.QH360API.Common.ResultStatus.Failure,
                        Failures = new List<Pro.QH360API.Common.FailureItem>() 
                        {
                            new Pro.QH360API.Common.FailureItem()
                            {
                                message = "没有有效的授权码，无法完成操作！"
                            }
                        }
                    };
                    return mResult;
                }

                Pro.QH360API.Services.AccountService mService = new Pro.QH360API.Services.AccountService(authHeader);
                Pro.QH360API.Model.Response.AccountResponse.UpdateBudgetType mData = null;
                mResult = mService.updateBudget(aData, out mData);
                if (mResult.Status != Pro.QH360API.Common.ResultStatus.Success)
                {
                    return mResult;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("【接口出错】从服务器更新总体预算信息时出错：", ex);
                return mResult;
            }
            //===========END:调用接口

            //===========BEGIN:初始化数据链接
            MDetailsLog aLog = null;
            var helper = new Factory.DBHelper(aKey);
            // From here the local change runs in one transaction on the key's writer. Commit or
            // Rollback, followed by ReleaseWriter in the finally block, closes it on every path
            // after this point.
            helper.BeginTransaction();
            //===========END:初始化数据链接
            string aBeginLogData = string.Empty;
            string aAccountName = string.Empty;
            try
            {

                // targetColumn lists the only fields the update writes: the budget, its backup,
                // the tag, the local status and the time change, and every other stored field is
                // left alone.
                string[] targetColumn = new string[]
				{
				  JW_Account.Budget,
				  JW_Account.BudgetBak,
                  JW_Account.Tag,
                  JW_Account.LocalStatus,
                  JW_Account.LastUpdateTime
				};

                // One timestamp is taken for the whole run, so every row updated here gets the
                // same LastUpdateTime. The select reads all rows with all columns. The update
                // command is built once with key 0 and rebound with each row's UUID, and the
                // default-tag command is likewise built once.
                var dateTime = DateTime.Now;
                //===========BEGIN:查询语句
                var Comm1 = _Dm.GetSelectCommand(helper.Conn, null, null, null, null);
                //===========END:查询语句
                var Comm2 = _Dm.GetUpdateCommand(helper.Conn, 0, targetColumn);
                //===========BEGIN:更新语句3
                var Comm3 = _Dm.GetDefaultTagCommand(helper.Conn, 0);
                //===========END:更新语句3
                using (var Reader = _Dm.ExecuteReader(Comm1))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            //===========BEGIN:读取对象
                            MAccount model = new MAccount();
                            // No column list is passed, so the full mapping is used and the reader
                            // must return every account column.
                            ReaderToModel(Reader, model);
                            aAccountName = model.Name;
                            // A row still tagged Default is marked Update, so it is recognised as
                            // edited. Other tags, such as an existing Update, are kept.
                            if (model.Tag == global::Editor.Domain.CommEnum.ETagType.Default)
                            {
                                model.Tag = global::Editor.Domain.CommEnum.ETagType.Update;
                            }
                            //===========END:读取对象

                            //===========BEGIN:设置部分值
                            model.Budget = aData;
                            // A detail log is made only when the new budget differs from the
                            // stored backup. For example, BudgetBak 100 with aData 150 logs 100 as
                            // before and 150 as after, then BudgetBak becomes 150; an aData of 100
                            // logs nothing. aLog is replaced for each row that differs, so only
                            // the last such row's detail is kept for the log step below.
                            if (model.Budget != model.BudgetBak)
                            {
                                aLog = new MDetailsLog();
                                aLog.OperationAfter = model.Budget.ToString();
                                aLog.OperationType = global::Editor.Domain.CommEnum.ETagType.Update.GetAttachBinderData();
                                aLog.OperationContent = "账户总体预算";
                                aLog.OperationBrfore = model.BudgetBak.ToString();
                                aLog.DataName = model.Name;
                                aLog.DataType = global::Editor.Domain.CommEnum.EUploadDataType.Account.GetAttachBinderData();
                            }
                            // Setting the backup equal to the new budget makes the remote value
                            // the new baseline, so a later RestoreBak returns to it instead of to
                            // the old budget.
                            model.BudgetBak = model.Budget;
                            // The summary text gains one entry per row; a budget of 0 is written
                            // as a fixed word instead of the number.
                            aBeginLogData += string.Format("修改账户总体预算为：{0}；", (model.Budget == 0 ? "不变" : model.Budget.ToString()));
                            //===========END:设置部分值

                            //===========BEGIN:设置部分值
                            model.LastUpdateTime = dateTime;
                            //===========END:设置部分值

                            //===========BEGIN:设置参数
                            _Dm.SetParameter(Comm2, JW_Account.UUID, model.UUID);
                            // The key is bound first and the target columns after it, both onto
                            // the same reused command, so this row's update carries its own UUID
                            // and values.
                            _Dm.SetParameter(Comm2, model, targetColumn);
                            //===========END:设置参数
                            //===========BEGIN:执行SQL
                            _Dm.ExecuteNonQuery(Comm2);
                            // The default-tag command runs only while IgnoreTagCheck is 0; a
                            // nonzero setting skips it for every row.
                            if (global::Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                            {
                                //===========BEGIN:设置参数
                                _Dm.SetParameter(Comm3, JW_Account.UUID, 0);
                                //===========END:设置参数
                                //===========BEGIN:执行SQL
                                _Dm.ExecuteNonQuery(Comm3);
                            }

                        }
                    }
                }
                // Commit comes before the success status and the log step, so a later failure in
                // logging cannot undo the saved budget.
                helper.Commit();

                mResult.Status = Pro.QH360API.Common.ResultStatus.Success;

                //===========BEGIN:记录操作日志
                try
                {
                    // Logging has its own try, so an error here is logged and the method still
                    // returns Success. When the app setting asks for operation logs, an operation
                    // record with a fresh log UUID is written to the EditorLog database for the
                    // same key. The detail row, if there is one, is queued in the CSV log named
                    // after that UUID, which is closed before the record is added.
                    Pro.Launcher.AppBidSettingItem setting = Pro.Launcher.AppSystemConfig.GetAppSetting();
                    if (setting.IsRecordOperationLog == true)
                    {
                        DBKey eLogKey = new DBKey() { DBType = global::Editor.Domain.CommEnum.EDBType.EditorLog, Key = aKey.Key };
                        MOperationLog aModel = new MOperationLog() { UUID = Factory.GuidFactory.GetEditorLogGuid(eLogKey), LogData = string.Format("设置{0}", aBeginLogData), Function = global::Editor.Domain.CommEnum.EFunctionType.Platform, AccountName = aAccountName };
                        var aLogQueue = new Factory.CsvLogHelper(eLogKey, aModel.UUID.ToString(), setting.IsRecordOperationLog, "");
                        if (aLog != null)
                        {
                            aLogQueue.AddWriteTask(aLog);
                        }
                        aLogQueue.Closure();
                        global::Editor.BLL.EditorLog.BOperationLog.Add(eLogKey,aModel);
                    }
                }
                catch (Exception exLog)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("账户数据Online修改过程日志记录的假异常，这将影响核心的业务：", exLog);
                }
                //===========END:记录操作日志

                return mResult;
            }
            catch (Exception ex)
            {
                // Any failure in the local step rolls back every row written so far and reports
                // failure, even though the remote budget has already been changed by then.
                helper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                mResult = new Pro.QH360API.Common.APIResult()
                {
                    Status = Pro.QH360API.Common.ResultStatus.Failure,
                    Failures = new List<Pro.QH360API.Common.FailureItem>() 
                        {
                            new Pro.QH360API.Common.FailureItem()
                            {
                                message = "从服务器更新总体预算信息失败！"
                            }
                        }
                };
                return mResult;
            }
            finally
            {
                // ReleaseWriter runs after Commit or Rollback on every path, including the return
                // that follows the logging step.
                helper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 编辑账户IP排除
        /// </summary>       
        /// <param name="aKey">账户主键</param>
        /// <param name="aData">预算值</param>
        /// <returns>调用接口结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Pro.QH360API.Common.APIResult EditExcludeIpsOnline(DBKey aKey, string aData)
        {
            //===========BEGIN:调用接口
            Pro.QH360API.Common.APIResult mResult = new Pro.QH360API.Common.APIResult()
            {
                Status = Pro.QH360API.Common.ResultStatus.Failure,
                Failures = new List<Pro.QH360API.Common.FailureItem>() 
                    {
                        new Pro.QH360API.Common.FailureItem()
                        {
                            message = "从服务器更新总体预算信息失败！"
                        }
                    }
            };
            // Follows the same two-step flow as EditBudgetOnline for the excluded-IP list. The
            // remote update runs first, and the preset failure result is returned if it fails or
            // throws. After that, one transaction rewrites ExcludeIps and its backup on every
            // local row.
            try
            {
                Pro.QH360API.Common.APIAuthHeader authHeader = global::Editor.BLL.Factory.AuthHeaderFactory.GetAuthHeaderByID(aKey.Key);

                if (authHeader == null)
                {
                    mResult = new Pro.QH360API.Common.APIResult()
                    {
                        Status = Pro.QH360API.Common.ResultStatus.Failure,
                        Failures = new List<Pro.QH360API.Common.FailureItem>() 
                        {
                            new Pro.QH360API.Common.FailureItem()
                            {
                                message = "没有有效的授权码，无法完成操作！"
                            }
                        }
                    };
                    return mResult;
                }

                Pro.QH360API.Services.AccountService mService = new Pro.QH360API.Services.AccountService(authHeader);
                Pro.QH360API.Model.Response.AccountResponse.UpdateExcludeIpType mData = null;
                // The platform call happens first. Local rows are rewritten only after this
                // returns Success.
                mResult = mService.updateExcludeIp(aData, out mData);
                if (mResult.Status != Pro.QH360API.Common.ResultStatus.Success)
                {
                    return mResult;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("【接口出错】从服务器更新账户IP排除信息时出错：", ex);
                return mResult;
            }
            //===========END:调用接口

            //===========BEGIN:初始化数据链接
            var helper = new Factory.DBHelper(aKey);
            // The key's writer is held from here until the finally block releases it, with a
            // commit or rollback in between.
            helper.BeginTransaction();
            //===========END:初始化数据链接

            MDetailsLog aLog = new MDetailsLog();
            string aAccountName = string.Empty;
            try
            {

                string[] targetColumn = new string[]
				{
				  JW_Account.ExcludeIps,
				  JW_Account.ExcludeIpsBak,
                  JW_Account.Tag,
                  JW_Account.LocalStatus,
                  JW_Account.LastUpdateTime
				};

                var dateTime = DateTime.Now;
                //===========BEGIN:查询语句
                var Comm1 = _Dm.GetSelectCommand(helper.Conn, null, null, null, null);
                //===========END:查询语句
                var Comm2 = _Dm.GetUpdateCommand(helper.Conn, 0, targetColumn);
                //===========BEGIN:更新语句3
                var Comm3 = _Dm.GetDefaultTagCommand(helper.Conn, 0);
                //===========END:更新语句3
                using (var Reader = _Dm.ExecuteReader(Comm1))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            //===========BEGIN:读取对象
                            MAccount model = new MAccount();
                            ReaderToModel(Reader, model);
                            aAccountName = model.Name;
                            // A Default tag becomes Update, matching the budget edit.
                            if (model.Tag == global::Editor.Domain.CommEnum.ETagType.Default)
                            {
                                model.Tag = global::Editor.Domain.CommEnum.ETagType.Update;
                            }
                            //===========END:读取对象

                            aLog = new MDetailsLog();
                            // A detail is built for every row whether or not the value changed,
                            // with the stored backup as the before value and aData as the after
                            // value; only the last row's detail survives for the log step.
                            aLog.OperationAfter = aData;
                            aLog.OperationType = global::Editor.Domain.CommEnum.ETagType.Update.GetAttachBinderData();
                            aLog.OperationContent = "账户IP排除";
                            aLog.OperationBrfore = model.ExcludeIpsBak;
                            aLog.DataName = model.Name;
                            aLog.DataType = global::Editor.Domain.CommEnum.EUploadDataType.Account.GetAttachBinderData();

                            //===========BEGIN:设置部分值
                            model.ExcludeIps = aData;
                            // The backup takes the new list at once, so a RestoreBak afterwards
                            // keeps the value just sent to the platform.
                            model.ExcludeIpsBak = model.ExcludeIps;
                            //===========END:设置部分值

                            //===========BEGIN:设置部分值
                            model.LastUpdateTime = dateTime;
                            //===========END:设置部分值

                            //===========BEGIN:设置参数
                            _Dm.SetParameter(Comm2, JW_Account.UUID, model.UUID);
                            _Dm.SetParameter(Comm2, model, targetColumn);
                            //===========END:设置参数
                            //===========BEGIN:执行SQL
                            _Dm.ExecuteNonQuery(Comm2);
                            if (global::Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                            {
                                //===========BEGIN:设置参数
                                _Dm.SetParameter(Comm3, JW_Account.UUID, 0);
                                //===========END:设置参数
                                //===========BEGIN:执行SQL
                                _Dm.ExecuteNonQuery(Comm3);
                            }
                        }
                    }
                }
                // As in the budget edit, the commit comes before the status change and logging, so
                // a logging error leaves both the saved change and the Success result in place.
                helper.Commit();

                mResult.Status = Pro.QH360API.Common.ResultStatus.Success;
                //===========BEGIN:记录操作日志
                try
                {
                    Pro.Launcher.AppBidSettingItem setting = Pro.Launcher.AppSystemConfig.GetAppSetting();
                    if (setting.IsRecordOperationLog == true)
                    {
                        DBKey eLogKey = new DBKey() { DBType = global::Editor.Domain.CommEnum.EDBType.EditorLog, Key = aKey.Key };
                        MOperationLog aModel = new MOperationLog() { UUID = Factory.GuidFactory.GetEditorLogGuid(eLogKey), LogData = "设置IP排除", Function = global::Editor.Domain.CommEnum.EFunctionType.Platform, AccountName = aAccountName };
                        var aLogQueue = new Factory.CsvLogHelper(eLogKey, aModel.UUID.ToString(), setting.IsRecordOperationLog, "");
                        // aLog is never null here, because it starts as an empty detail and each
                        // row replaces it; with no rows, that empty detail is the one queued.
                        aLogQueue.AddWriteTask(aLog);
                        aLogQueue.Closure();
                        global::Editor.BLL.EditorLog.BOperationLog.Add(eLogKey,aModel);
                    }
                }
                catch (Exception exLog)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("账户数据Online修改过程日志记录的假异常，这将影响核心的业务：", exLog);
                }
                //===========END:记录操作日志
                return mResult;
            }
            catch (Exception ex)
            {
                // A local failure undoes every row changed in this transaction and returns a new
                // failure result; the remote list stays as it was sent.
                helper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                mResult = new Pro.QH360API.Common.APIResult()
                {
                    Status = Pro.QH360API.Common.ResultStatus.Failure,
                    Failures = new List<Pro.QH360API.Common.FailureItem>() 
                        {
                            new Pro.QH360API.Common.FailureItem()
                            {
                                message = "从服务器更新总体预算信息失败！"
                            }
                        }
                };
                return mResult;
            }
            finally
            {
                helper.ReleaseWriter();
            }
        }
        #endregion

        /// <summary>
        /// 数据复原还原
        /// </summary>
        /// <param name="aKey"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool Restore(global::Editor.Domain.Common.TaskCommand aComm, DBKey aKey)
        {

            //===========BEGIN:初始化数据链接
            var helper = new Factory.DBHelper(aKey);
            // The transaction is opened before the cancel check, so a cancelled task still takes
            // the key's writer and gives it back through Rollback and the finally block.
            helper.BeginTransaction();
            //===========END:初始化数据链接

            try
            {
                // Cancellation is checked only once, before any work; a cancel requested after
                // this point does not stop the restore.
                if (aComm.IsCancel)
                {
                    helper.Rollback();
                    return false;
                }
                //===========BEGIN:Where条件
                List<SqlWhere> temp = new List<SqlWhere>();
                // The restore command is limited to the row whose ID equals the number in
                // aKey.Key, the same rule GetByAccountID uses.
                var item = _Dm.GetWhereEqual(ESqlConnectionSign.And, JW_Account.ID, MyConvert.ToLong(aKey.Key));
                temp.Add(item);
                //===========END:Where条件
                //===========BEGIN:初始化参数
                var Comm = _Dm.GetRestoreCommand(helper.Conn, temp);
                //===========END:初始化参数

                Comm.ExecuteNonQuery();
                // The command from the data-access object is run with its own ExecuteNonQuery, not
                // through _Dm, and its count is not checked, so the commit and the true result
                // follow even when no row matched.
                helper.Commit();
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                helper.Rollback();
                return false;
            }
            finally
            {
                helper.ReleaseWriter();
            }
        }
        /// <summary>
        /// 数据库指定 增加
        /// </summary>
        /// <param name="aKey">指定一个数据库主键</param>
        /// <param name="aItem">增加的项目</param>
        /// <returns>受影响行数</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int Replace(DBKey aKey, List<MAccount> aList)
        {
            // Convenience form that opens a connection for aKey and passes it to the connection
            // overload, without a transaction. The count comes back unchanged: 0 for an empty list
            // and -1 for a failure inside the overload. A failure while setting up the helper is
            // logged here and also gives -1.
            try
            {
                //===========BEGIN:初始化数据链接
                var helper = new Factory.DBHelper(aKey);
                //===========END:初始化数据链接

                //===========BEGIN:执行SQL
                return Replace(helper.Conn, aList);
                //===========END:执行SQL
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return -1;
            }
		}
	}
}
