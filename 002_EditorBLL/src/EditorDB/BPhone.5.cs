using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.DalInterface.EditorDB;
using Editor.DalSQLite.Basic;
using Editor.DalSQLite.EditorDB;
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
using System.Data.SQLite;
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
					nameof(JW_Phone.LastUpdateTime),
					nameof(JW_Phone.RootPermissions),
					nameof(JW_Phone.RootUUID)
				};
				bool _NeedRepeat = NeedRepeat(aData.Coloums);
				if (_NeedRepeat || aData.NeedBackup)
				{
					_UpdateColumns.Add(nameof(JW_Phone.RepeatID));
				}
				_UpdateColumns.AddRange(aData.Coloums);
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				DateTime _UpdateTime = DateTime.Now;
				int _TaskTotalCount = aSelectedUuid.Count;
				int _TaskCurrentCount = 0;
				bool _TaskResult = true;
				// Each chunk of TaskCount ids gets its own connection and transaction on a copy of
				// the key. A failing chunk rolls back only its own work. It clears _TaskResult so
				// that the other chunks stop at their next item and the outer transaction is
				// rolled back.
				Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
				{
					DBHelper dBHelper = new DBHelper(aKey.OtherCopy());
					Use_Database use_Database = new Use_Database(dBHelper.Conn);
					try
					{
						dBHelper.BeginTransaction();
						foreach (long item in list)
						{
							// Checked before every record, so cancellation or a failure in another
							// chunk stops this one quickly. The records already written in this
							// chunk are still committed below.
							if (!_TaskResult || aComm.IsCancel)
							{
								break;
							}
							MPhone allCondtion = new MPhone
							{
								UUID = item
							};
							if (!ClearNumberColumn(allCondtion, aData))
							{
								continue;
							}
							allCondtion.LastUpdateTime = _UpdateTime;
							allCondtion.RootPermissions.CopyTo(_GridAgent);
							allCondtion.RootPermissions.CopyTo(_TreeStatus);
							allCondtion.RootUUID.CopyTo(_GridAgent);
							allCondtion.RootUUID.CopyTo(_TreeStatus);
							if (aData.NeedBackup)
							{
								long guid4 = BBackUp.GetGuid(dBHelper.Conn);
								InsertBackup(dBHelper.Conn, allCondtion, guid4);
								// Only groups touched through the backup path are collected, so
								// the duplicate re-check further down runs only when backups were
								// written.
								_ParentDic[allCondtion.GroupUUID] = allCondtion.GroupUUID;
								allCondtion.RepeatID = guid4;
								// In both branches the record is written to the table marked 2
								// with the parent table marked 1, matching the other batch edits
								// in this class.
								allCondtion.UpdateTableSign = (UseTableSign)2;
								allCondtion.ParentTableSign = (UseTableSign)1;
								// With a backup only the edited columns are written. Without a
								// backup the timestamp, permission, root and (when needed)
								// RepeatID columns are written too.
								UpdateTable(dBHelper.Conn, allCondtion, aData.Coloums);
							}
							else
							{
								allCondtion.UpdateTableSign = (UseTableSign)2;
								allCondtion.ParentTableSign = (UseTableSign)1;
								UpdateTable(dBHelper.Conn, allCondtion, _UpdateColumns.ToArray());
							}
						}
						dBHelper.Commit();
					}
					catch (Exception ex)
					{
						use_Database?.Rollback();
						_TaskResult = false;
						ServiceLocator.GetLogger().Print.Error(ex);
					}
					finally
					{
						use_Database?.Dispose();
						dBHelper?.CloseConnection();
						dBHelper?.Dispose();
						// Progress moves forward by whole chunks, even when the chunk stopped
						// early or failed. For example, 250 ids with a TaskCount of 100 report
						// 100, 200 and then 250 in whatever order the chunks finish.
						int value = Interlocked.Add(ref _TaskCurrentCount, list.Count);
						aComm.UpdateRate(value, _TaskTotalCount);
					}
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
				// A cancel or any failed chunk rolls back the outer transaction. Chunks that
				// already committed on their own connections are not undone by this.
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
				ServiceLocator.GetLogger().Print.Error(ex2);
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
						if (!string.IsNullOrEmpty(((JW_Phone)m).Num))
						{
							((JW_Phone)m).Num = "";
							result = true;
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogger().Print.Error(ex);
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
					nameof(JW_Phone.LastUpdateTime),
					nameof(JW_Phone.RootPermissions),
					nameof(JW_Phone.RootUUID)
				};
				bool _NeedRepeat = NeedRepeat(aData.Coloums);
				if (_NeedRepeat || aData.NeedBackup)
				{
					_UpdateColumns.Add(nameof(JW_Phone.RepeatID));
				}
				_UpdateColumns.AddRange(aData.Coloums);
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				DateTime _UpdateTime = DateTime.Now;
				int _TaskTotalCount = aSelectedUuid.Count;
				int _TaskCurrentCount = 0;
				bool _TaskResult = true;
				Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
				{
					DBHelper dBHelper = new DBHelper(aKey.OtherCopy());
					Use_Database use_Database = new Use_Database(dBHelper.Conn);
					try
					{
						dBHelper.BeginTransaction();
						foreach (long item in list)
						{
							if (!_TaskResult || aComm.IsCancel)
							{
								break;
							}
							MPhone allCondtion = new MPhone
							{
								UUID = item
							};
							if (!ApplyWordCommonToNumber(allCondtion, aData))
							{
								continue;
							}
							allCondtion.LastUpdateTime = _UpdateTime;
							allCondtion.RootPermissions.CopyTo(_GridAgent);
							allCondtion.RootPermissions.CopyTo(_TreeStatus);
							allCondtion.RootUUID.CopyTo(_GridAgent);
							allCondtion.RootUUID.CopyTo(_TreeStatus);
							if (aData.NeedBackup)
							{
								long guid4 = BBackUp.GetGuid(dBHelper.Conn);
								InsertBackup(dBHelper.Conn, allCondtion, guid4);
								_ParentDic[allCondtion.GroupUUID] = allCondtion.GroupUUID;
								allCondtion.RepeatID = guid4;
								allCondtion.UpdateTableSign = (UseTableSign)2;
								allCondtion.ParentTableSign = (UseTableSign)1;
								UpdateTable(dBHelper.Conn, allCondtion, aData.Coloums);
							}
							else
							{
								allCondtion.UpdateTableSign = (UseTableSign)2;
								allCondtion.ParentTableSign = (UseTableSign)1;
								UpdateTable(dBHelper.Conn, allCondtion, _UpdateColumns.ToArray());
							}
						}
						dBHelper.Commit();
					}
					catch (Exception ex)
					{
						use_Database?.Rollback();
						_TaskResult = false;
						ServiceLocator.GetLogger().Print.Error(ex);
					}
					finally
					{
						use_Database?.Dispose();
						dBHelper?.CloseConnection();
						dBHelper?.Dispose();
						int value = Interlocked.Add(ref _TaskCurrentCount, list.Count);
						aComm.UpdateRate(value, _TaskTotalCount);
					}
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
				ServiceLocator.GetLogger().Print.Error(ex2);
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
						if (!aData.IsSkipNull || !string.IsNullOrEmpty(((JW_Phone)m).Num))
						{
							WordEditResult wordEditResult = WordEditHelper.WordEditCommon(((JW_Phone)m).Num, aData.CommonString);
							if (wordEditResult.Result)
							{
								((JW_Phone)m).Num = wordEditResult.NewValue;
								result = true;
							}
						}
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogger().Print.Error(ex);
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
				ServiceLocator.GetLogger().Print.Error(ex);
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
				SqlColumn[] _SelectColumns = new SqlColumn[6]
				{
					new SqlColumn
					{
						ColumnName = "UUID",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "Index",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "RootPermissions",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "RootUUID",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "ParentUUID",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "LastUpdateTime",
						TableName = JW_Phone.TableName
					}
				};
				string[] _UpdateColumns = new string[2]
				{
					nameof(JW_Phone.LastUpdateTime),
					nameof(JW_Phone.RootPermissions)
				};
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
					// The target group's permissions are merged into the tree status for every
					// record moved into it.
					MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, aNewGroupUUID);
					Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), list =>
					{
						DBHelper dBHelper = new DBHelper(aKey.OtherCopy());
						Use_Database use_Database = new Use_Database(dBHelper.Conn);
						try
						{
							dBHelper.BeginTransaction();
							foreach (long item3 in list)
							{
								if (!_TaskResult || aComm.IsCancel)
								{
									break;
								}
								MPhone allCondtion2 = GetAllCondtion(dBHelper.Conn, item3);
								if (allCondtion2 == null)
								{
									continue;
								}
								// Child records whose ParentUUID is this record are moved one by
								// one through ParentPaste. Progress is counted per child, not per
								// selected record.
								foreach (MPhone item4 in phoneDal.GetListWhereEqual(ESqlConnectionSign.And, nameof(JW_Phone.ParentUUID), allCondtion2.UUID, _SelectColumns))
								{
									long value5 = Interlocked.Add(ref _TaskCurrentCount, 1);
									aComm.UpdateRate(value5, _TaskTotalCount);
									if (!_TaskResult || aComm.IsCancel)
									{
										break;
									}
									long aNewParentUUID = allCondtion2.UUID;
									long planUUID = 0L;
									long planID = 0L;
									long aIndex = ((JW_Phone)item4).Index;
									long aUUID5 = ((JW_Phone)item4).UUID;
									// Here the caller passes a null command, so ParentPaste
									// returns false at its first cancel check and this record
									// marks the whole batch as failed.
									if (!ParentPaste(null, dBHelper.Conn, aKey, _GridAgent, _TreeStatus, aData.EditType, aNewParentUUID, planUUID, planID, aIndex, aUUID5))
									{
										_TaskResult = false;
										break;
									}
								}
								IPhone phone = phoneDal;
								DbConnection conn = dBHelper.Conn;
								object[] updateParameter = ((JW_Phone)allCondtion2).GetUpdateParameter(_UpdateColumns);
								SQLiteCommand update = phone.GetUpdateCommand(conn, updateParameter);
								// Points the record at the new group and stamps the shared grid
								// permission id into the update.
								phone.SetParameter(update, aNewGroupUUID, (JW_Phone)allCondtion2);
								phone.SetParameter(update, "RootPermissions", _GridAgent.GetPermissionGuid());
								((IBasic)phone).ExecuteNonQuery(update);
								// Only records tagged AddOrModify are added to the grid index.
								if (((JW_Phone)allCondtion2).Tag == ETagType.AddOrModify)
								{
									_GridAgent.Add(EDataType.Phone, ((JW_Phone)allCondtion2).Index, ((JW_Phone)allCondtion2).UUID);
								}
								((JW_Phone)allCondtion2).RootPermissions.CopyTo(_TreeStatus);
								_ParentGroup.RootPermissions.CopyTo(_TreeStatus);
								// Both the old and the new group are queued for the duplicate
								// re-check.
								_ParentDic[((JW_Phone)allCondtion2).GroupUUID] = ((JW_Phone)allCondtion2).GroupUUID;
								_ParentDic[aNewGroupUUID] = aNewGroupUUID;
							}
							dBHelper.Commit();
						}
						catch (Exception ex6)
						{
							use_Database?.Rollback();
							_TaskResult = false;
							ServiceLocator.GetLogger().Print.Error(ex6);
						}
						finally
						{
							use_Database?.Dispose();
							dBHelper?.CloseConnection();
							dBHelper?.Dispose();
						}
					});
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
				ServiceLocator.GetLogger().Print.Error(ex2);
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
					Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), list =>
					{
						DBHelper dBHelper = new DBHelper(aKey.OtherCopy());
						Use_Database use_Database = new Use_Database(dBHelper.Conn);
						try
						{
							dBHelper.BeginTransaction();
							foreach (long item4 in list)
							{
								if (!_TaskResult || aComm.IsCancel)
								{
									break;
								}
								MPhone allCondtion2 = GetAllCondtion(dBHelper.Conn, item4);
								// A missing record is fine when it sits in the recycle bin.
								// Otherwise an error is logged and the record is skipped without
								// failing the batch.
								if (allCondtion2 == null)
								{
									MPhone condtionByIndex = GetCondtionByIndex(dBHelper.Conn, item4, new SqlColumn[1]
									{
										new SqlColumn
										{
											ColumnName = "IsRecycle J",
											TableName = JW_Phone.TableName,
											Function = (Function)4
										}
									});
									if (!(condtionByIndex.IsRecycle ?? false))
									{
										ServiceLocator.GetLogger().Print.Error($"在图层【{_ParentGroup.Name}】中复制粘贴名称索引【{item4}】不存在但它也不在回收站");
									}
									continue;
								}
								long guid = BGuid.GetGuid(dBHelper.Conn);
								MPhone mPhone = allCondtion2;
								// The copy takes the target group's root and permissions and is
								// stamped as a copy-paste by the current user. The properties set
								// in this initializer must be kept when CopyTo copies the source's
								// fields over the new record.
								MPhone mPhone2 = new MPhone
								{
									UUID = guid,
									GroupUUID = aNewGroupUUID,
									Index = guid,
									RootUUID = _ParentGroup.RootUUID,
									RootPermissions = _ParentGroup.RootPermissions,
									Tag = ETagType.AddOrModify,
									IsRecycle = new bool?(false),
									RepeatID = 1L,
									UpdateTableSign = (UseTableSign)3,
									ParentTableSign = (UseTableSign)1,
									LastOptTime = DateTime.Now,
									LastOptKind = ELastOptType.CopyPaste,
									LastOptManID = SingletonUser.UserInfo.ID,
									LastOptManName = SingletonUser.UserInfo.UserName
								};
								// Links the source record to its copy.
								mPhone.LastOptUUID = mPhone2.UUID;
								mPhone.CopyTo(mPhone2);
								Insert(dBHelper.Conn, mPhone2);
								_GridAgent.Add(EDataType.Phone, mPhone2.Index, mPhone2.UUID);
								// A copy with inherited permissions gets a second update that
								// writes RootPermissions and marks the permission state as Repeat.
								if (mPhone2.RootPermissions.Count > 0)
								{
									mPhone2.UpdatePermissionSign = EUpdatePermissionSign.Repeat;
									mPhone2.LastOptTime = DateTime.Now;
									mPhone2.LastOptKind = ELastOptType.Modify;
									mPhone2.LastOptManID = SingletonUser.UserInfo.ID;
									mPhone2.LastOptManName = SingletonUser.UserInfo.UserName;
									phoneDal.Update(dBHelper.Conn, 0L, mPhone2, "RootPermissions");
								}
								mPhone2.RootPermissions.CopyTo(_TreeStatus);
								_ParentGroup.RootPermissions.CopyTo(_TreeStatus);
								_ParentDic[mPhone2.GroupUUID] = mPhone2.GroupUUID;
								_ParentDic[mPhone2.ParentUUID] = mPhone2.ParentUUID;
								// The incremented value is not kept, and the progress report reads
								// the shared counter again, so a parallel chunk may have changed
								// the number that gets shown.
								Interlocked.Add(ref _TaskCurrentCount, 1);
								aComm.UpdateRate(_TaskCurrentCount, _TaskTotalCount);
							}
							dBHelper.Commit();
						}
						catch (Exception ex4)
						{
							use_Database?.Rollback();
							_TaskResult = false;
							ServiceLocator.GetLogger().Print.Error(ex4);
						}
						finally
						{
							use_Database?.Dispose();
							dBHelper?.CloseConnection();
							dBHelper?.Dispose();
						}
					});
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
				ServiceLocator.GetLogger().Print.Error(ex2);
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
				ServiceLocator.GetLogger().Print.Error(ex);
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
				SqlWhere item = phoneDal.GetWhereEqual(ESqlConnectionSign.And, nameof(JW_Phone.GroupUUID), aOldGroupUUID);
				_Where.Add(item);
				DbCommand selectCommand = phoneDal.GetSelectCommand(aConn, _Where, null, null, _SelectColumns);
				using (DbDataReader dbDataReader = ((IBasic)phoneDal).ExecuteReader(selectCommand))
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
							DbCommand copyCommand = phoneDal.GetCopyCommand(aConn, ((JW_Phone)jW_Phone).UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, guid);
							((IBasic)phoneDal).ExecuteNonQuery(copyCommand);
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
				ServiceLocator.GetLogger().Print.Error(ex);
				return false;
			}
		}
		/// <summary>
		/// Copies every record of the old group into the new group and then removes or retags the
		/// source. Records tagged DelFromRecycle are deleted, while the rest are retagged
		/// AddOrModify with a new timestamp. Both the source group and the target group are queued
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
				SqlColumn[] _SelectColumns = new SqlColumn[6]
				{
					new SqlColumn
					{
						ColumnName = "UUID",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "Index",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "RootPermissions",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "RootUUID",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "ParentUUID",
						TableName = JW_Phone.TableName
					},
					new SqlColumn
					{
						ColumnName = "LastUpdateTime",
						TableName = JW_Phone.TableName
					}
				};
				string[] _UpdateColumns = new string[2]
				{
					nameof(JW_Phone.LastUpdateTime),
					nameof(JW_Phone.RootPermissions)
				};
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				List<SqlWhere> _Where = new List<SqlWhere>();
				SqlWhere item = phoneDal.GetWhereEqual(ESqlConnectionSign.And, nameof(JW_Phone.GroupUUID), aOldGroupUUID);
				_Where.Add(item);
				DbCommand selectCommand = phoneDal.GetSelectCommand(aConn, _Where, null, null, _SelectColumns);
				// The update and delete commands are prepared once and only their parameters
				// change for each record.
				DbCommand updateCommand = phoneDal.GetUpdateCommand(aConn, 0L, _UpdateColumns);
				DbCommand deleteCommand = phoneDal.GetDeleteCommand(aConn, 0L);
				using (DbDataReader dbDataReader = ((IBasic)phoneDal).ExecuteReader(selectCommand))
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
							DbCommand copyCommand = phoneDal.GetCopyCommand(aConn, ((JW_Phone)jW_Phone).UUID, aNewPlanUUID, aNewPlanID, aNewGroupUUID, aNewGroupID, guid);
							((IBasic)phoneDal).ExecuteNonQuery(copyCommand);
							aGridAgent.Add(EDataType.Phone, aNewGroupUUID, guid);
							aTreeStatus.Add(EDataType.Phone, aNewGroupUUID);
							_ParentDic[aNewGroupUUID] = aNewGroupUUID;
							if (((JW_Phone)jW_Phone).Tag == ETagType.DelFromRecycle)
							{
								aGridAgent.Delete(EDataType.Phone, ((JW_Phone)jW_Phone).UUID);
								((IBasic)phoneDal).SetParameter(deleteCommand, "UUID", ((JW_Phone)jW_Phone).UUID);
								((IBasic)phoneDal).ExecuteNonQuery(deleteCommand);
							}
							else
							{
								((JW_Phone)jW_Phone).Tag = ETagType.AddOrModify;
								((JW_Phone)jW_Phone).LastUpdateTime = DateTime.Now;
								((IBasic)phoneDal).SetParameter(updateCommand, "UUID", ((JW_Phone)jW_Phone).UUID);
								phoneDal.SetParameter(updateCommand, (JW_Phone)jW_Phone, _UpdateColumns);
								((IBasic)phoneDal).ExecuteNonQuery(updateCommand);
							}
							aTreeStatus.Add(EDataType.Phone, ((JW_Phone)jW_Phone).GroupUUID);
							_ParentDic[((JW_Phone)jW_Phone).GroupUUID] = ((JW_Phone)jW_Phone).GroupUUID;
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
				ServiceLocator.GetLogger().Print.Error(ex);
				return false;
			}
		}
	}
}
