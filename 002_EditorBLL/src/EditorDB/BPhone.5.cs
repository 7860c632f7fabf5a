using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
	public partial class BPhone
	{
		/// <summary>
		/// Runs once before any member of the class is used, so every static method shares this
		/// single data-access object, including calls made from parallel workers.
		/// </summary>
		static BPhone()
		{
			phoneDal = DalFactory.EditorDB.Phone;
		}
		public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
		{
			DBHelper _DBHelper = new DBHelper(aKey);
			_DBHelper.BeginTransaction();
			GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
			TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
			AdvEditResult _EditResult = new AdvEditResult();
			try
			{
				if (aComm.IsCancel)
				{
					_EditResult.Result = false;
					return _EditResult;
				}
				List<string> _UpdateColumns = new List<string>()
				{
					JW_Phone.Tag,
					JW_Phone.LastUpdateTime
				};
				bool _NeedRepeat = NeedRepeat(aData.Coloums);
				if (_NeedRepeat || aData.NeedBackup)
				{
					_UpdateColumns.Add(JW_Phone.Repeat);
				}
				_UpdateColumns.AddRange(aData.Coloums);
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				DateTime _UpdateTime = DateTime.Now;
				int _TaskTotalCount = aSelectedUuid.Count;
				int _TaskCurrentCount = 0;
				bool _TaskResult = true;
				// The rows of each chunk are read, edited and written on the one transaction; a
				// failed chunk clears _TaskResult and the whole edit is rolled back.
				Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
				{
					if (!_TaskResult || aComm.IsCancel)
					{
						return;
					}
					_TaskResult = EditRows(aComm, _DBHelper.Conn, _TreeStatus, list, _UpdateColumns, _ParentDic, m => ClearNumberColumn(m, aData), _UpdateTime);
					int value = Interlocked.Add(ref _TaskCurrentCount, list.Count);
					aComm.ReportValue(value, _TaskTotalCount);
				});
				// Duplicates are re-checked on the outer connection after all workers finish, and
				// before the outer commit or rollback is decided.
				if (_NeedRepeat || aData.NeedBackup)
				{
					if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
					{
						RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
					}
				}
				// A cancel or any failed chunk rolls back the transaction.
				if (aComm.IsCancel || !_TaskResult)
				{
					_DBHelper.Rollback();
					_EditResult.Result = false;
					return _EditResult;
				}
				_DBHelper.Commit();
				// Grid index changes are published only when backups were written. Tree status is
				// published on every successful run.
				if (aData.NeedBackup)
				{
					_GridAgent.Commit();
				}
				_TreeStatus.Commit();
				_EditResult.Result = true;
				return _EditResult;
			}
			catch (Exception ex2)
			{
				_DBHelper.Rollback();
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex2);
				_EditResult.Result = false;
				return _EditResult;
			}
			finally
			{
				// The writer is released on every path, including the early return on cancel.
				_DBHelper.ReleaseWriter();
			}
		}
		/// <summary>
		/// Blanks the number of a record and returns true only if a selected column is "Num" and
		/// the number was non-empty before. A record that is already empty is reported as unchanged
		/// and skipped by the caller. Exceptions are logged and count as "no change".
		/// </summary>
		private static bool ClearNumberColumn(MPhone m, WordDeleteEditModel aData)
		{
			bool result = false;
			try
			{
				foreach (string coloum in aData.Coloums)
				{
					switch (coloum)
					{
					case "Num":
						if (!string.IsNullOrEmpty(m.Num))
						{
							m.Num = "";
							result = true;
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
			}
			return result;
		}
		/// <summary>
		/// Same batch flow as WordDelete, except the number is rewritten with the common word edit
		/// instead of being cleared.
		/// </summary>
		public static AdvEditResult WordCommon(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordCommonEditModel aData)
		{
			DBHelper _DBHelper = new DBHelper(aKey);
			_DBHelper.BeginTransaction();
			GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
			TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
			AdvEditResult _EditResult = new AdvEditResult();
			try
			{
				if (aComm.IsCancel)
				{
					_EditResult.Result = false;
					return _EditResult;
				}
				List<string> _UpdateColumns = new List<string>()
				{
					JW_Phone.Tag,
					JW_Phone.LastUpdateTime
				};
				bool _NeedRepeat = NeedRepeat(aData.Coloums);
				if (_NeedRepeat || aData.NeedBackup)
				{
					_UpdateColumns.Add(JW_Phone.Repeat);
				}
				_UpdateColumns.AddRange(aData.Coloums);
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				DateTime _UpdateTime = DateTime.Now;
				int _TaskTotalCount = aSelectedUuid.Count;
				int _TaskCurrentCount = 0;
				bool _TaskResult = true;
				// The rows of each chunk are read, edited and written on the one transaction; a
				// failed chunk clears _TaskResult and the whole edit is rolled back.
				Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
				{
					if (!_TaskResult || aComm.IsCancel)
					{
						return;
					}
					_TaskResult = EditRows(aComm, _DBHelper.Conn, _TreeStatus, list, _UpdateColumns, _ParentDic, m => ApplyWordCommonToNumber(m, aData), _UpdateTime);
					int value = Interlocked.Add(ref _TaskCurrentCount, list.Count);
					aComm.ReportValue(value, _TaskTotalCount);
				});
				if (_NeedRepeat || aData.NeedBackup)
				{
					if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
					{
						RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
					}
				}
				if (aComm.IsCancel || !_TaskResult)
				{
					_DBHelper.Rollback();
					_EditResult.Result = false;
					return _EditResult;
				}
				_DBHelper.Commit();
				if (aData.NeedBackup)
				{
					_GridAgent.Commit();
				}
				_TreeStatus.Commit();
				_EditResult.Result = true;
				return _EditResult;
			}
			catch (Exception ex2)
			{
				_DBHelper.Rollback();
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex2);
				_EditResult.Result = false;
				return _EditResult;
			}
			finally
			{
				_DBHelper.ReleaseWriter();
			}
		}
		/// <summary>
		/// Rewrites only the number column with the shared word-edit helper. Returns true only when
		/// a selected column is "Num" and the helper reports a change, so untouched records are
		/// never written. When IsSkipNull is set, records with an empty number are left alone.
		/// </summary>
		private static bool ApplyWordCommonToNumber(MPhone m, WordCommonEditModel aData)
		{
			bool result = false;
			try
			{
				foreach (string coloum in aData.Coloums)
				{
					switch (coloum)
					{
					case "Num":
						if (!aData.IsSkipNull || !string.IsNullOrEmpty(m.Num))
						{
							WordEditResult wordEditResult = WordEditHelper.WordEditCommon(m.Num, aData.CommonString);
							if (wordEditResult.Result)
							{
								m.Num = wordEditResult.NewValue;
								result = true;
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
			}
			return result;
		}
		/// <summary>
		/// Routes a paste to copy or cut. Any other edit type is treated as done and returns true.
		/// </summary>
		public static bool Paste(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
		{
			try
			{
				if (aComm.IsCancel)
				{
					return false;
				}
				switch (aData.EditType)
				{
				case CopyCutPasteType.Copy:
					return CopyGroups(aComm, aKey, aNewGroupUUIDList, aData);
				case CopyCutPasteType.Cut:
					return CutGroups(aComm, aKey, aNewGroupUUIDList, aData);
				default:
					return true;
				}
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return false;
			}
		}
		/// <summary>
		/// Moves the selected records into each target group in turn. The progress total is records
		/// times groups, for example 30 records into 2 groups gives 60. The groups run one after
		/// another, and inside each group the records are processed in parallel chunks.
		/// </summary>
		private static bool CutGroups(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
		{
			DBHelper _DBHelper = new DBHelper(aKey);
			_DBHelper.BeginTransaction();
			GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
			TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
			try
			{
				if (aComm.IsCancel)
				{
					return false;
				}
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				int _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
				int _TaskCurrentCount = 0;
				bool _TaskResult = true;
				foreach (long aNewGroupUUID in aNewGroupUUIDList)
				{
					if (!_TaskResult || aComm.IsCancel)
					{
						break;
					}
					MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, aNewGroupUUID);
					_TaskResult = PasteIntoGroup(aComm, aKey, _DBHelper, _GridAgent, _TreeStatus, aData, _ParentGroup, _ParentDic, () => aComm.ReportValue(Interlocked.Increment(ref _TaskCurrentCount), _TaskTotalCount));
				}
				if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
				{
					RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
				}
				if (aComm.IsCancel || !_TaskResult)
				{
					_DBHelper.Rollback();
					return false;
				}
				_DBHelper.Commit();
				_GridAgent.Commit();
				_TreeStatus.Commit();
				return true;
			}
			catch (Exception ex2)
			{
				_DBHelper.Rollback();
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex2);
				return false;
			}
			finally
			{
				_DBHelper.ReleaseWriter();
			}
		}
		/// <summary>
		/// Copies each selected record into every target group as a new record with a fresh id.
		/// Progress is counted per copied record against a total of records times groups.
		/// </summary>
		private static bool CopyGroups(TaskCommand aComm, DBKey aKey, List<long> aNewGroupUUIDList, CopyCutPasteModel aData)
		{
			DBHelper _DBHelper = new DBHelper(aKey);
			_DBHelper.BeginTransaction();
			GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
			TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
			try
			{
				if (aComm.IsCancel)
				{
					return false;
				}
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				int _TaskTotalCount = aData.Indexs.Count * aNewGroupUUIDList.Count;
				int _TaskCurrentCount = 0;
				bool _TaskResult = true;
				foreach (long aNewGroupUUID in aNewGroupUUIDList)
				{
					if (!_TaskResult || aComm.IsCancel)
					{
						break;
					}
					MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, aNewGroupUUID);
					_TaskResult = PasteIntoGroup(aComm, aKey, _DBHelper, _GridAgent, _TreeStatus, aData, _ParentGroup, _ParentDic, () => aComm.ReportValue(Interlocked.Increment(ref _TaskCurrentCount), _TaskTotalCount));
				}
				if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
				{
					RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
				}
				if (aComm.IsCancel || !_TaskResult)
				{
					_DBHelper.Rollback();
					return false;
				}
				_DBHelper.Commit();
				_GridAgent.Commit();
				_TreeStatus.Commit();
				return true;
			}
			catch (Exception ex2)
			{
				_DBHelper.Rollback();
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex2);
				return false;
			}
			finally
			{
				_DBHelper.ReleaseWriter();
			}
		}
		/// <summary>
		/// Moves or copies every record of one group into a new target. Only Copy and Cut do work;
		/// any other edit type returns true without touching data. aComm is dereferenced straight
		/// away, so a null command throws before the switch. That exception is caught and logged,
		/// and the method returns false.
		/// </summary>
		public static bool ParentPaste(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, CopyCutPasteType aEditType, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
		{
			try
			{
				if (aComm.IsCancel)
				{
					return false;
				}
				switch (aEditType)
				{
				case CopyCutPasteType.Copy:
					return CopyParentRecords(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
				case CopyCutPasteType.Cut:
					return CutParentRecords(aComm, aConn, aKey, aGridAgent, aTreeStatus, aOldGroupUUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID);
				default:
					return true;
				}
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return false;
			}
		}
		/// <summary>
		/// Copies every record of the old group into the new group on the caller's connection and
		/// transaction. Each copy gets a new id from the key's id factory. A cancel partway through
		/// returns false, and the caller must roll back the copies already made.
		/// </summary>
		private static bool CopyParentRecords(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
		{
			try
			{
				if (aComm.IsCancel)
				{
					return false;
				}
				SqlColumn[] _SelectColumns = new SqlColumn[1]
				{
					new SqlColumn
					{
						ColumnName = "UUID",
						TableName = JW_Phone.TableName
					}
				};
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				List<SqlWhere> _Where = new List<SqlWhere>();
				SqlWhere item = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, aOldGroupUUID);
				_Where.Add(item);
				DbCommand selectCommand = phoneDal.GetSelectCommand(aConn, _Where, null, null, _SelectColumns);
				using (DbDataReader dbDataReader = phoneDal.ExecuteReader(selectCommand))
				{
					// A null reader is treated as an empty group, and the method still returns
					// true.
					if (dbDataReader != null)
					{
						while (dbDataReader.Read())
						{
							if (aComm.IsCancel)
							{
								return false;
							}
							MPhone jW_Phone = new MPhone();
							ReaderToModel(dbDataReader, jW_Phone, _SelectColumns);
							long guid = GuidFactory.GetGuid(aKey);
							DbCommand copyCommand = phoneDal.GetCopyCommand(aConn, jW_Phone.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, guid);
							phoneDal.ExecuteNonQuery(copyCommand);
							aGridAgent.Add(EDataType.Phone, aNewGroupUUID, guid);
							aTreeStatus.Add(EDataType.Phone, aNewGroupUUID);
							_ParentDic[aNewGroupUUID] = aNewGroupUUID;
						}
					}
				}
				if (aComm.IsCancel)
				{
					return false;
				}
				if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
				{
					RepeatValid(aConn, _ParentDic.Keys.ToList());
				}
				return true;
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return false;
			}
		}
		/// <summary>
		/// Copies every record of the old group into the new group and then removes or retags the
		/// source. New records are deleted, while the rest are tagged deleted with a new
		/// timestamp. Both the source group and the target group are queued
		/// for the duplicate re-check.
		/// </summary>
		private static bool CutParentRecords(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
		{
			try
			{
				if (aComm.IsCancel)
				{
					return false;
				}
				SqlColumn[] _SelectColumns = new SqlColumn[3]
				{
					new SqlColumn
					{
						ColumnName = JW_Phone.UUID,
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = JW_Phone.GroupUUID,
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = JW_Phone.Tag,
						TableName = JW_Phone.TableName
					}
				};
				string[] _UpdateColumns = new string[2]
				{
					JW_Phone.Tag,
					JW_Phone.LastUpdateTime
				};
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				List<SqlWhere> _Where = new List<SqlWhere>();
				SqlWhere item = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, aOldGroupUUID);
				_Where.Add(item);
				DbCommand selectCommand = phoneDal.GetSelectCommand(aConn, _Where, null, null, _SelectColumns);
				// The delete command is prepared once and only its parameter changes for each
				// record.
				DbCommand deleteCommand = phoneDal.GetDeleteCommand(aConn, 0L);
				using (DbDataReader dbDataReader = phoneDal.ExecuteReader(selectCommand))
				{
					if (dbDataReader != null)
					{
						while (dbDataReader.Read())
						{
							if (aComm.IsCancel)
							{
								return false;
							}
							MPhone jW_Phone = new MPhone();
							ReaderToModel(dbDataReader, jW_Phone, _SelectColumns);
							long guid = GuidFactory.GetGuid(aKey);
							DbCommand copyCommand = phoneDal.GetCopyCommand(aConn, jW_Phone.UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, guid);
							phoneDal.ExecuteNonQuery(copyCommand);
							aGridAgent.Add(EDataType.Phone, aNewGroupUUID, guid);
							aTreeStatus.Add(EDataType.Phone, aNewGroupUUID);
							_ParentDic[aNewGroupUUID] = aNewGroupUUID;
							if (jW_Phone.Tag == ETagType.Add)
							{
								aGridAgent.Delete(EDataType.Phone, jW_Phone.UUID);
								phoneDal.SetParameter(deleteCommand, JW_Phone.UUID, jW_Phone.UUID);
								phoneDal.ExecuteNonQuery(deleteCommand);
							}
							else
							{
								jW_Phone.Tag = ETagType.Delete;
								jW_Phone.LastUpdateTime = DateTime.Now;
								UpdateByColumns(aConn, jW_Phone, _UpdateColumns);
							}
							aTreeStatus.Add(EDataType.Phone, jW_Phone.GroupUUID);
							_ParentDic[jW_Phone.GroupUUID] = jW_Phone.GroupUUID;
						}
					}
				}
				if (aComm.IsCancel)
				{
					return false;
				}
				if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
				{
					RepeatValid(aConn, _ParentDic.Keys.ToList());
				}
				return true;
			}
			catch (Exception ex)
			{
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
				return false;
			}
		}
	}
}
