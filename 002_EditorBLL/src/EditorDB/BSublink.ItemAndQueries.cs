/*
 * Copies chosen fields between sublink models, saves and restores a set of editable fields through
 * their Bak twins, and loads sublink rows from the database. Loading builds UUID conditions, asks
 * sublinkDal for a command, and maps each reader row through ReaderToModel before SetViewValue
 * fills view values; the union variant also reads the PName, PPause, GName and GPause columns.
 * GridLoadData picks the union query or GetListFull by the filter's IsShowReport flag and reorders
 * the rows to follow the caller's UUID order. Each public method catches and logs its exceptions:
 * the list loaders and GridSelectIndexCommand then return null, while GridLoadData returns its
 * result list as it stood.
 */
using System;
using System.Collections.Generic;
using Editor.Domain.EditorDB;
using System.Data.Common;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using System.Collections.Concurrent;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Bootstrap2;


namespace Editor.BLL.EditorDB
{
	public partial class BSublink
	{
		#region Item

		/// <summary>
		/// <para>源对象字段赋值, 记得赋值后更新base对象.</para>
		/// </summary>
		public static void Edit(MSublink aSource, MSublink aValue, params string[] aValueColumns)
		{
			try
			{
				// If either model is null, nothing is copied and nothing is logged.
				if (aSource != null && aValue != null)
				{
					// Each name is tested against the JW_Sublink constants in turn and continue
					// stops at the first match; a name matching none is skipped silently, and a
					// repeated name copies the same value again.
					foreach (string _Item in aValueColumns)
					{
						// UUID and ID can be copied too, which gives aSource the identity of
						// aValue.
						if (_Item == JW_Sublink.UUID)
						{
							aSource.UUID = aValue.UUID;
							continue;
						}
						if (_Item == JW_Sublink.ID)
						{
							aSource.ID = aValue.ID;
							continue;
						}
						if (_Item == JW_Sublink.PlanUUID)
						{
							aSource.PlanUUID = aValue.PlanUUID;
							continue;
						}
						if (_Item == JW_Sublink.PlanID)
						{
							aSource.PlanID = aValue.PlanID;
							continue;
						}
						if (_Item == JW_Sublink.GroupUUID)
						{
							aSource.GroupUUID = aValue.GroupUUID;
							continue;
						}
						if (_Item == JW_Sublink.GroupID)
						{
							aSource.GroupID = aValue.GroupID;
							continue;
						}
						if (_Item == JW_Sublink.ConflictsStatus)
						{
							aSource.ConflictsStatus = aValue.ConflictsStatus;
							continue;
						}
						if (_Item == JW_Sublink.RepeatStatus)
						{
							aSource.RepeatStatus = aValue.RepeatStatus;
							continue;
						}
						if (_Item == JW_Sublink.OnlineStatus)
						{
							aSource.OnlineStatus = aValue.OnlineStatus;
							continue;
						}
						if (_Item == JW_Sublink.LocalStatus)
						{
							aSource.LocalStatus = aValue.LocalStatus;
							continue;
						}
						if (_Item == JW_Sublink.Tag)
						{
							aSource.Tag = aValue.Tag;
							continue;
						}
						if (_Item == JW_Sublink.TagBak)
						{
							aSource.TagBak = aValue.TagBak;
							continue;
						}
						if (_Item == JW_Sublink.DescUrl)
						{
							aSource.DescUrl = aValue.DescUrl;
							continue;
						}
						if (_Item == JW_Sublink.DescUrlBak)
						{
							aSource.DescUrlBak = aValue.DescUrlBak;
							continue;
						}
						if (_Item == JW_Sublink.Desc)
						{
							aSource.Desc = aValue.Desc;
							continue;
						}
						if (_Item == JW_Sublink.DescBak)
						{
							aSource.DescBak = aValue.DescBak;
							continue;
						}
						if (_Item == JW_Sublink.Position)
						{
							aSource.Position = aValue.Position;
							continue;
						}
						if (_Item == JW_Sublink.PositionBak)
						{
							aSource.PositionBak = aValue.PositionBak;
							continue;
						}
						if (_Item == JW_Sublink.DeviceType)
						{
							aSource.DeviceType = aValue.DeviceType;
							continue;
						}
						if (_Item == JW_Sublink.DeviceTypeBak)
						{
							aSource.DeviceTypeBak = aValue.DeviceTypeBak;
							continue;
						}
						if (_Item == JW_Sublink.Pause)
						{
							aSource.Pause = aValue.Pause;
							continue;
						}
						if (_Item == JW_Sublink.PauseBak)
						{
							aSource.PauseBak = aValue.PauseBak;
							continue;
						}
						if (_Item == JW_Sublink.Repeat)
						{
							aSource.Repeat = aValue.Repeat;
							continue;
						}
						if (_Item == JW_Sublink.RepeatBak)
						{
							aSource.RepeatBak = aValue.RepeatBak;
							continue;
						}
						if (_Item == JW_Sublink.SublinkCreateTime)
						{
							aSource.SublinkCreateTime = aValue.SublinkCreateTime;
							continue;
						}
						if (_Item == JW_Sublink.LastUpdateTime)
						{
							aSource.LastUpdateTime = aValue.LastUpdateTime;
							continue;
						}
					}
				}
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
			}
		}

		/// <summary>
		/// Copies the seven editable fields into their Bak twins so that a later RestoreBak returns
		/// to these values; ids, status fields and times have no twin and are left alone.
		/// </summary>
		public static void UpdateBak(MSublink aSource)
		{
			try
			{
				if (aSource != null)
				{
					aSource.TagBak = aSource.Tag;
					aSource.DescUrlBak = aSource.DescUrl;
					aSource.DescBak = aSource.Desc;
					aSource.PositionBak = aSource.Position;
					aSource.DeviceTypeBak = aSource.DeviceType;
					aSource.PauseBak = aSource.Pause;
					aSource.RepeatBak = aSource.Repeat;
				}
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
			}
		}

		/// <summary>
		/// Reverse of UpdateBak: overwrites the seven editable fields with their saved Bak values,
		/// discarding any edits made since the last UpdateBak.
		/// </summary>
		public static void RestoreBak(MSublink aSource)
		{
			try
			{
				if (aSource != null)
				{
					aSource.Tag = aSource.TagBak;
					aSource.DescUrl = aSource.DescUrlBak;
					aSource.Desc = aSource.DescBak;
					aSource.Position = aSource.PositionBak;
					aSource.DeviceType = aSource.DeviceTypeBak;
					aSource.Pause = aSource.PauseBak;
					aSource.Repeat = aSource.RepeatBak;
				}
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
			}
		}

		public static List<object> GridLoadData(
			DBKey aKey,  //数据库对象
			List<long> aUUIDs,  //数据Id列表
			GridReportFilter aRecordReportFilter,  //报表筛选器
			SqlColumn[] aColumns
			)
		{
			List<object> _Result = new List<object>();
			try
			{

				if (aUUIDs == null || aUUIDs.Count == 0)
				{
					return _Result;
				}

				// Maps each UUID to its position in aUUIDs, e.g. [30, 10, 20] gives 30→0, 10→1,
				// 20→2; a repeated UUID keeps its last index.
				ConcurrentDictionary<long, int> _dicpost = new ConcurrentDictionary<long, int>();
				for (int _i = 0; _i < aUUIDs.Count; _i++)
				{
					_dicpost[aUUIDs[_i]] = _i;
				}

				List<MSublink> _List = new List<MSublink>();
				// A null filter throws here; the catch logs it and an empty list is returned.
				if (!aRecordReportFilter.IsShowReport)
				{
					_List = GetListUnion(aKey, aUUIDs, aColumns);
				}
				else
				{
					_List = GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns);
				}
				if (_List != null && _List.Count > 0)
				{
					// The queries pass no sort, so rows are put back in the caller's order: rows
					// read as 10, 20, 30 become 30, 10, 20. A row whose UUID is missing from the
					// map throws KeyNotFoundException before anything is added, so the result
					// stays empty.
					_List.Sort((x, y) => { return _dicpost[x.UUID].CompareTo(_dicpost[y.UUID]); });
					foreach (MSublink _Item in _List)
					{
						_Result.Add(_Item);
					}
				}				
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
			}
			return _Result;

		}

		/// <summary>
		/// Builds the select command but does not run it; aIndexColumn is passed as the only column
		/// and groups as null, and the caller runs the command.
		/// </summary>
		public static DbCommand GridSelectIndexCommand(
				DBKey aKey,  //数据库对象			
				GridReportFilter aRecordReportFilter,  //报表筛选器			
				List<SqlWhere> aWheres, //条件
				List<SqlSort> aSorts, //排序
				SqlColumn aIndexColumn
				)
		{
			try
			{
				DBHelper _DB = new DBHelper(aKey);
				DbCommand _cmd = null;
				if (!aRecordReportFilter.IsShowReport)
				{
					_cmd = sublinkDal.GetSelectUnionCommand(_DB.Conn, aWheres, aSorts, null, aIndexColumn);
				}
				else
				{
					// The report branch adds the filter's start date, end date and device type to
					// the command.
					_cmd = sublinkDal.GetSelectFullCommand(_DB.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, aIndexColumn);
				}
				return _cmd;
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
				return null;
			}
		}

		public static List<MSublink> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups,
			params SqlColumn[] aColumns)
		{
			try
			{
				List<MSublink> _Result = new List<MSublink>();
				DBHelper _DB = new DBHelper(aKey);
				DbCommand _cmd = sublinkDal.GetSelectCommand(_DB.Conn, aWheres, aSorts, aGroups, aColumns);
				// A null reader leaves the result empty instead of failing; the using block
				// disposes the reader after the last row.
				using (DbDataReader _Reader = sublinkDal.ExecuteReader(_cmd))
				{
					if (_Reader != null)
					{
						while (_Reader.Read())
						{
							MSublink _Module = new MSublink();
							// The same aColumns that shaped the command guide the mapping, so the
							// selected and the read columns match.
							ReaderToModel(_Reader, _Module, aColumns);
							_Module.SetViewValue(); //设置详细Column的视图值
							_Result.Add(_Module);
						}
					}
				}
				return _Result;
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
				return null;
			}
		}

		public static List<MSublink> GetList(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
		{
			try
			{
				if (aUUIDs == null || aUUIDs.Count == 0)
				{
					return new List<MSublink>();
				}

				List<SqlWhere> _Wheres = new List<SqlWhere>();
				// One id becomes an equality test and several become a containment test, both
				// joined with And.
				if (aUUIDs.Count == 1)
				{
					SqlWhere _Where = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs[0]);
					_Wheres.Add(_Where);
				}
				else
				{
					SqlWhere _Where = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs);
					_Wheres.Add(_Where);
				}
				// No sorts or groups are passed, so rows come back in whatever order the database
				// gives.
				return GetList(aKey, _Wheres, null, null, aColumns);
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
				return null;
			}
		}


		/// <summary>
		/// <para>正常条件查询, 联合方式</para>
		/// </summary>
		public static List<MSublink> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups,
			params SqlColumn[] aColumns)
		{
			try
			{
				List<MSublink> _Result = new List<MSublink>();
				DBHelper _DB = new DBHelper(aKey);
				DbCommand _cmd = sublinkDal.GetSelectUnionCommand(_DB.Conn, aWheres, aSorts, aGroups, aColumns);

				using (DbDataReader _Reader = sublinkDal.ExecuteReader(_cmd))
				{
					if (_Reader != null)
					{
						while (_Reader.Read())
						{
							MSublink _Module = new MSublink();
							ReaderToModel(_Reader, _Module, aColumns);
							object _Obj = null;

							// These columns are read by fixed name, apart from aColumns, so the
							// union command has to return them; a DBNull value leaves the model's
							// default in place.
							_Obj = _Reader[DBName.FN_PName];
							if (_Obj != DBNull.Value)
							{
								_Module.PName = _Obj.ToString();
							}
							_Obj = _Reader[DBName.FN_PPause];
							if (_Obj != DBNull.Value)
							{
								// The stored number is converted with MyConvert.ToInt and cast to
								// EPause; GPause below is read the same way.
								_Module.PPause = (EPause)MyConvert.ToInt(_Obj);
							}
							_Obj = _Reader[DBName.FN_GName];
							if (_Obj != DBNull.Value)
							{
								_Module.GName = _Obj.ToString();
							}
							_Obj = _Reader[DBName.FN_GPause];
							if (_Obj != DBNull.Value)
							{
								_Module.GPause = (EPause)MyConvert.ToInt(_Obj);
							}
							_Module.SetViewValue(); //设置详细Column的视图值
							_Result.Add(_Module);
						}
					}
				}
				return _Result;
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
				return null;
			}
		}

		/// <summary>
		/// <para>正常查询, 联合方式</para>
		/// </summary>
		public static List<MSublink> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
		{
			try
			{
				if (aUUIDs == null || aUUIDs.Count == 0)
				{
					return new List<MSublink>();
				}

				List<SqlWhere> _Wheres = new List<SqlWhere>();
				if (aUUIDs.Count == 1)
				{
					SqlWhere _Where = sublinkDal.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs[0]);
					_Wheres.Add(_Where);
				}
				else
				{
					SqlWhere _Where = sublinkDal.GetWhereContain(ESqlConnectionSign.And, JW_Sublink.UUID, aUUIDs);
					_Wheres.Add(_Where);
				}
				// Same UUID conditions as the plain GetList, but routed through the union query so
				// the extra columns are filled.
				return GetListUnion(aKey, _Wheres, null, null, aColumns);
			}
			catch (Exception _Exception)
			{
				ServiceLocator.GetLogParent().Print.Error(_Exception);
				return null;
			}
		}

		#endregion
	}

}
