/*
 * A static business layer for phone records that sits on one shared data-access object. Each
 * method asks phoneDal to build a DbCommand from MPhone models, SqlWhere lists or column names,
 * binds parameters, executes it, and turns any exception into a logged sentinel: -1 for writes,
 * null or 0 for reads, and nothing for the callback readers. Reads pass each row through
 * ReaderToModel, which copies either every known column or only the requested ones into the model.
 * The caller supplies the DbConnection for every call. Batch writes build one command and rebind
 * its parameters for each model.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
	public partial class BPhone
	{
		/// <summary>
		/// Fetched once from the factory when the type initializes. Every method below uses this
		/// same instance.
		/// </summary>
		private static IPhone phoneDal = Factory.DalFactory.EditorDB.Phone;
		#region 基本操作
		/// <summary>
		/// 插入数据
		/// </summary>
		/// <param name="aConn"></param>
		/// <param name="aList"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int Insert(DbConnection aConn, List<MPhone> aList)
		{
			try
			{
				// Running total of affected rows. With an empty list the loop never runs and the
				// method returns 0, though the command is still created.
				int _RetCount = 0;
				// One command serves the whole batch, and only its parameter values change for
				// each model.
				DbCommand _Comm = phoneDal.GetInsertCommand(aConn);
				foreach (var a in aList)
				{
					phoneDal.SetParameter(_Comm, a);
					// Example: three models that each affect one row give a total of 3.
					int s = phoneDal.ExecuteNonQuery(_Comm);
					_RetCount += s;
				}
				return _RetCount;
			}
			catch (Exception e)
			{
				// Any exception, even one partway through the list, ends here. Nothing in this
				// method undoes the rows that earlier iterations already wrote.
				ServiceLocator.GetLogParent().Print.Error(e);
				// -1 marks failure and is distinct from 0, which means no rows were affected.
				return -1;
			}
		}

		/// <summary>
		/// 替换数据
		/// </summary>
		/// <param name="aConn"></param>
		/// <param name="aList"></param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int Replace(DbConnection aConn, List<MPhone> aList)
		{
			try
			{
				int _RetCount = 0;
				// Same flow as Insert, but it uses the replace command that phoneDal builds.
				DbCommand _Comm = phoneDal.GetReplaceCommand(aConn);
				foreach (var a in aList)
				{
					phoneDal.SetParameter(_Comm, a);
					int s = phoneDal.ExecuteNonQuery(_Comm);
					_RetCount += s;
				}
				return _RetCount;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				return -1;
			}
		}

		/// <summary>
		/// 删除指定的项目
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aWheres">查询参数组</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int Delete(DbConnection aConn, List<SqlWhere> aWheres)
		{
			try
			{
				// The rows removed are decided only by the where list passed to the DAL.
				DbCommand _Comm = phoneDal.GetDeleteCommand(aConn, aWheres);
				int _Count = phoneDal.ExecuteNonQuery(_Comm);
				return _Count;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				// -1 on failure. Otherwise the result is the row count from ExecuteNonQuery.
				return -1;
			}
		}

		/// <summary>
		/// 修改项目
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aWheres">查询参数组</param>
		/// <param name="aValueList">修改的值列表</param>
		/// <param name="aValueColumns">修改的列</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MPhone> aValueList, params string[] aValueColumns)
		{
			try
			{
				Int32 _RetCount = 0;
				// The where conditions are fixed when the command is built, so every model in the
				// loop is applied against the same condition set. Only the listed columns are
				// written.
				DbCommand _Comm = phoneDal.GetUpdateCommand(aConn, aWheres, aValueColumns);
				foreach (var a in aValueList)
				{
					// Binds just aValueColumns from this model, so the same column list has to
					// reach both the command builder and SetParameter.
					phoneDal.SetParameter(_Comm, a, aValueColumns);
					int s = phoneDal.ExecuteNonQuery(_Comm);
					_RetCount += s;
				}
				return _RetCount;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				// -1 on failure, even if some models were already applied.
				return -1;
			}
		}

		/// <summary>
		/// 修改项目
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aWheres">查询参数组</param>
		/// <param name="aValue">修改的值</param>
		/// <param name="aValueColumn">修改的列</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int Update(DbConnection aConn, List<SqlWhere> aWheres, Object aValue, String aValueColumn)
		{
			try
			{
				// Sets one column to one value for every row that matches aWheres.
				DbCommand _Comm = phoneDal.GetUpdateCommand(aConn, aWheres, aValueColumn);
				// The value is bound under the column name, which must match the column passed to
				// GetUpdateCommand.
				phoneDal.SetParameter(_Comm, aValueColumn, aValue);
				int _RetCount = phoneDal.ExecuteNonQuery(_Comm);
				return _RetCount;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				return -1;
			}
		}

		/// <summary>
		/// 修改项目
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aIndexs">项目唯一标识</param>
		/// <param name="aValue">修改的值</param>
		/// <param name="aValueColumn">修改的列</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int Update(DbConnection aConn, List<long> aIndexs, Object aValue, String aValueColumn)
		{
			try
			{
				// A null or empty id list returns 0 without touching the database, so it is never
				// confused with the -1 failure result.
				if (aIndexs == null || aIndexs.Count == 0)
				{
					return 0;
				}
				List<SqlWhere> _Wheres = new List<SqlWhere>();
				if (aIndexs != null && aIndexs.Count > 0)
				{
					// A single id becomes an equality test on UUID, and several become a contain
					// test. Example: [5] gives UUID equal to 5, while [5, 7] gives UUID contained
					// in {5, 7}.
					if (aIndexs.Count == 1)
					{
						SqlWhere w = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.UUID, aIndexs[0]);
						_Wheres.Add(w);
					}
					else
					{
						SqlWhere w = phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, aIndexs);
						_Wheres.Add(w);
					}
				}

				// From here the flow matches the where-list overload.
				DbCommand _Comm = phoneDal.GetUpdateCommand(aConn, _Wheres, aValueColumn);
				phoneDal.SetParameter(_Comm, aValueColumn, aValue);
				int _RetCount = phoneDal.ExecuteNonQuery(_Comm);
				return _RetCount;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				return -1;
			}
		}

		/// <summary>
		/// 修改项目
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aIndex">项目唯一标识</param>
		/// <param name="aValue">修改的值</param>
		/// <param name="aValueColumn">修改的列</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int Update(DbConnection aConn, long aIndex, Object aValue, String aValueColumn)
		{
			try
			{
				List<SqlWhere> _Wheres = new List<SqlWhere>();
				// Targets the single row whose UUID equals aIndex.
				SqlWhere w = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.UUID, aIndex);
				_Wheres.Add(w);

				DbCommand _Comm = phoneDal.GetUpdateCommand(aConn, _Wheres, aValueColumn);
				phoneDal.SetParameter(_Comm, aValueColumn, aValue);
				int _RetCount = phoneDal.ExecuteNonQuery(_Comm);
				return _RetCount;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				return -1;
			}
		}

		/// <summary>
		/// 获取项目
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aUUID">项目唯一标识</param>
		/// <param name="aColumns">获取的列组(为null获取所有列)</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static MPhone GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns)
		{
			try
			{
				List<SqlWhere> _Wheres = new List<SqlWhere>();
				SqlWhere w = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.UUID, aUUID);
				_Wheres.Add(w);
				List<MPhone> _Models = new List<MPhone>();
				DbCommand _Comm = phoneDal.GetSelectCommand(aConn, _Wheres, null, null, aColumns);
				using (DbDataReader _Reader = phoneDal.ExecuteReader(_Comm))
				{
					if (_Reader != null)
					{
						while (_Reader.Read())
						{
							MPhone m = new MPhone();
							// Passes aColumns through, so only the requested columns are filled
							// and the other fields keep their constructor defaults.
							BPhone.ReaderToModel(_Reader, m, aColumns);
							_Models.Add(m);
							// Stops after the first row, so if several rows share the UUID only
							// the first one read is returned.
							break;
						}
					}
				}
				if (_Models.Count != 0)
				{
					return _Models[0];
				}
				else
				{
					// null when no row matches.
					return null;
				}
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				// Also null on error, so a caller cannot tell a missing record from a failed
				// query.
				return null;
			}
		}

		/// <summary>
		/// 获取指定条件的项目数量
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aWheres">查询参数组</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres)
		{
			try
			{
				// The select list is the single expression COUNT(*) AS C, so the scalar result is
				// the matching row count.
				DbCommand _Comm = phoneDal.GetSelectCommand(aConn, aWheres, null, null, new SqlColumn() { ColumnName = "COUNT(*) AS C" });
				// MyConvert.ToInt turns the provider's scalar into an int.
				int _Count = MyConvert.ToInt(phoneDal.ExecuteScalar(_Comm));
				return _Count;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				// Returns 0 on error, which looks the same as zero matching rows.
				return 0;
			}
		}

		/// <summary>
		/// 获取数据列表
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aWheres">查询参数组</param>
		/// <param name="aSorts">排序参数组</param>
		/// <param name="aGroups">分组条件</param>
		/// <param name="aColumns">获取的列组(为null获取所有列)</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<MPhone> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
		{
			try
			{
				List<MPhone> _Models = new List<MPhone>();
				DbCommand _Comm = phoneDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
				// Unlike GetByIndex, this reads every row the command returns.
				using (DbDataReader _Reader = phoneDal.ExecuteReader(_Comm))
				{
					if (_Reader != null)
					{
						while (_Reader.Read())
						{
							MPhone m = new MPhone();
							BPhone.ReaderToModel(_Reader, m, aColumns);
							_Models.Add(m);
						}
					}
				}
				// An empty list means no rows matched.
				return _Models;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				// null signals failure, which lets callers tell it apart from an empty result.
				return null;
			}
		}

		/// <summary>
		/// 获取第一个数据对象
		/// 
		/// 说明：其等价与SQL语句中的Top 1 语句
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aWheres">查询参数组</param>
		/// <param name="aSorts">排序参数组</param>
		/// <param name="aGroups">分组条件</param>
		/// <param name="aColumns">获取的列组(为null获取所有列)</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static object GetScalar(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
		{
			try
			{
				DbCommand _Comm = phoneDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
				// The result is handed back unconverted, so the caller casts it. null is also
				// returned on failure.
				return phoneDal.ExecuteScalar(_Comm);
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				return null;
			}
		}

		/// <summary>
		/// 获取数据读取器
		/// 
		/// 说明：获取数据读取器时务必执行尽快对其数据做读取操作，防止其他地方执行数据库操作命令时操作异常。
		/// </summary>
		/// <param name="aConn">数据库连接</param>
		/// <param name="aWheres">查询参数组</param>
		/// <param name="aSorts">排序参数组</param>
		/// <param name="aGroups">分组条件</param>
		/// <param name="aColumns">获取的列组(为null获取所有列)</param>
		/// <returns></returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
		{
			try
			{
				// Builds the same select as GetList, but passes the raw reader out instead of
				// making models.
				DbCommand _Comm = phoneDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);
				using (DbDataReader _Reader = phoneDal.ExecuteReader(_Comm))
				{
					if (_Reader != null)
					{
						// The callback runs while the reader is open, and the reader is disposed
						// when the using block ends. The callback must finish its reading before
						// it returns and must not keep the reader. Exceptions thrown inside it are
						// caught and logged below.
						aCallback.Invoke(_Reader);
					}
				}
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
			}
		}

		/// <summary>
		/// 获取数据读取器
		/// 
		/// 说明：获取数据读取器时务必执行尽快对其数据做读取操作，防止其他地方执行数据库操作命令时操作异常。
		/// </summary>
		/// <param name="_Comm">数据库操作命令对象</param>
		/// <param name="aCallback"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback)
		{
			try
			{
				// Runs a command the caller built, for example one from phoneDal.GetSelectCommand
				// with custom conditions.
				using (DbDataReader _Reader = phoneDal.ExecuteReader(_Comm))
				{
					if (_Reader != null)
					{
						aCallback.Invoke(_Reader);
					}
				}
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
			}
		}

		/// <summary>
		/// 将读取器中的数据赋值给实体类
		/// </summary>
		/// <param name="aReader">数据读取器</param>
		/// <param name="aTargetModel">目标实体类</param>
		/// <param name="aColumns">获取的列组(为null获取所有列)</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void ReaderToModel(DbDataReader aReader, MPhone aTargetModel, params SqlColumn[] aColumns)
		{
			try
			{
				// A null target returns without reading anything.
				if (aTargetModel == null) { return; }
				Object o = null;

				// With no column list, all nineteen columns are read by name, so the result set
				// must contain every one of them or the indexer throws.
				if (aColumns == null || aColumns.Length == 0)
				{
					aTargetModel.SqlSetUUID(aReader[JW_Phone.UUID]);
					aTargetModel.SqlSetID(aReader[JW_Phone.ID]);
					aTargetModel.SqlSetPlanUUID(aReader[JW_Phone.PlanUUID]);
					aTargetModel.SqlSetPlanID(aReader[JW_Phone.PlanID]);
					aTargetModel.SqlSetGroupUUID(aReader[JW_Phone.GroupUUID]);
					aTargetModel.SqlSetGroupID(aReader[JW_Phone.GroupID]);
					aTargetModel.SqlSetConflictsStatus(aReader[JW_Phone.ConflictsStatus]);
					aTargetModel.SqlSetRepeatStatus(aReader[JW_Phone.RepeatStatus]);
					aTargetModel.SqlSetOnlineStatus(aReader[JW_Phone.OnlineStatus]);
					aTargetModel.SqlSetLocalStatus(aReader[JW_Phone.LocalStatus]);
					aTargetModel.SqlSetTag(aReader[JW_Phone.Tag]);
					aTargetModel.SqlSetTagBak(aReader[JW_Phone.TagBak]);
					aTargetModel.SqlSetNum(aReader[JW_Phone.Num]);
					aTargetModel.SqlSetNumBak(aReader[JW_Phone.NumBak]);
					aTargetModel.SqlSetPause(aReader[JW_Phone.Pause]);
					aTargetModel.SqlSetPauseBak(aReader[JW_Phone.PauseBak]);
					aTargetModel.SqlSetRepeat(aReader[JW_Phone.Repeat]);
					aTargetModel.SqlSetRepeatBak(aReader[JW_Phone.RepeatBak]);
					aTargetModel.SqlSetLastUpdateTime(aReader[JW_Phone.LastUpdateTime]);
				}
				else
				{
					foreach (var a in aColumns)
					{
						// The value is read by name before the switch. A name that matches none of
						// the cases, such as a computed alias, is read and then ignored. A name
						// the result set lacks makes the indexer throw.
						o = aReader[a.ColumnName];
						switch (a.ColumnName)
						{
							case JW_Phone.UUID: aTargetModel.SqlSetUUID(o); break;
							case JW_Phone.ID: aTargetModel.SqlSetID(o); break;
							case JW_Phone.PlanUUID: aTargetModel.SqlSetPlanUUID(o); break;
							case JW_Phone.PlanID: aTargetModel.SqlSetPlanID(o); break;
							case JW_Phone.GroupUUID: aTargetModel.SqlSetGroupUUID(o); break;
							case JW_Phone.GroupID: aTargetModel.SqlSetGroupID(o); break;
							case JW_Phone.ConflictsStatus: aTargetModel.SqlSetConflictsStatus(o); break;
							case JW_Phone.RepeatStatus: aTargetModel.SqlSetRepeatStatus(o); break;
							case JW_Phone.OnlineStatus: aTargetModel.SqlSetOnlineStatus(o); break;
							case JW_Phone.LocalStatus: aTargetModel.SqlSetLocalStatus(o); break;
							case JW_Phone.Tag: aTargetModel.SqlSetTag(o); break;
							case JW_Phone.TagBak: aTargetModel.SqlSetTagBak(o); break;
							case JW_Phone.Num: aTargetModel.SqlSetNum(o); break;
							case JW_Phone.NumBak: aTargetModel.SqlSetNumBak(o); break;
							case JW_Phone.Pause: aTargetModel.SqlSetPause(o); break;
							case JW_Phone.PauseBak: aTargetModel.SqlSetPauseBak(o); break;
							case JW_Phone.Repeat: aTargetModel.SqlSetRepeat(o); break;
							case JW_Phone.RepeatBak: aTargetModel.SqlSetRepeatBak(o); break;
							case JW_Phone.LastUpdateTime: aTargetModel.SqlSetLastUpdateTime(o); break;
						}
					}
				}
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				// Rethrows after logging, unlike the other methods, so failures in GetByIndex and
				// GetList land in their own catch blocks and return null.
				throw;
			}
		}


		/// <summary>
		/// 设置添加时的默认值
		/// </summary>
		/// <param name="aKey"></param>
		/// <param name="aSource"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void SetAddDefaultBase(DBKey aKey, MPhone aSource)
		{
			try
			{
				// A null model is ignored.
				if (aSource == null)
				{
					return;
				}
				// A new UUID is generated from the given key on every call, overwriting any UUID
				// the model already held.
				aSource.UUID = GuidFactory.GetGuid(aKey);
				// ID is reset to 0 here, whatever value the caller set.
				aSource.ID = 0;
				aSource.ConflictsStatus = EConflictsStatus.Default;
				aSource.RepeatStatus = 0;
				aSource.OnlineStatus = EOnlineStatus.None;
				// Status fields and their backup copies start at matching defaults, for example
				// Tag and TagBak both set to ETagType.Default.
				aSource.LocalStatus = String.Empty;
				aSource.Tag = ETagType.Default; 	// 标签
				aSource.TagBak = ETagType.Default; 	// 标签备份
				aSource.Pause = EPause.pause; 	// 停机
				aSource.PauseBak = EPause.pause; 	// 停机备份
				// Uses local time, not UTC.
				aSource.LastUpdateTime = DateTime.Now;
			}
			catch (Exception e)
			{
				// The exception is logged and swallowed, so if a step fails the model may be left
				// only partly set.
				ServiceLocator.GetLogParent().Print.Error(e);
			}
		}

		#endregion
	}
}
