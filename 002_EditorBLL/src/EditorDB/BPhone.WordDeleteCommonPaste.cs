/*
 * Applies bulk edits to phone records: clearing the Num column, running a common word edit on it,
 * and copying or cutting records into other groups. The batch methods open a DBHelper transaction
 * and split the selected ids into chunks of EditorConfig.TaskCount. Parallel.ForEach runs those
 * chunks on the one shared connection, and progress is reported through the TaskCommand. Touched
 * groups are queued in a TreeEditStatusFactory and, for backups and pastes, a GridIndexFactory;
 * both are committed only after the database commit, and a cancel or failed chunk rolls everything
 * back. ParentPaste moves a whole group's records on a caller's connection and factories and
 * commits nothing itself.
 */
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
		/// Runs once before BPhone is first used, so phoneDal is set before any method here reads,
		/// copies or deletes through it.
		/// </summary>
		static BPhone()
		{
			phoneDal = DalFactory.EditorDB.Phone;
		}
		/// <summary>
		/// Clears Num on each selected record that has one, in one transaction. Result is false on
		/// cancel, on any chunk failure or on an exception, and true otherwise. Records that are
		/// missing or already have an empty Num are skipped and not written.
		/// </summary>
		public static AdvEditResult WordDelete(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, WordDeleteEditModel aData)
		{
			DBHelper _DBHelper = new DBHelper(aKey);
			// The transaction starts before the try, so the finally block releases the writer on
			// every path, including the early cancel return below.
			_DBHelper.BeginTransaction();
			GridIndexFactory _GridAgent = new GridIndexFactory(aKey);
			TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
			AdvEditResult _EditResult = new AdvEditResult();
			try
			{
				// A cancel before any work returns false without reading a record; the only
				// cleanup is ReleaseWriter in finally.
				if (aComm.IsCancel)
				{
					_EditResult.Result = false;
					return _EditResult;
				}
				// These columns are written when there is no backup. For example, with Coloums
				// ["Num"] and no repeat need, the columns are LastUpdateTime, Tag and Num; when a
				// repeat check is needed or a backup is requested, Repeat is added before Num.
				List<string> _UpdateColumns = new List<string>()
				{
					JW_Phone.LastUpdateTime,
					JW_Phone.Tag
				};
				// The result decides whether Repeat is written and whether RepeatValid is allowed
				// to run once the chunks finish.
				bool _NeedRepeat = NeedRepeat(aData.Coloums);
				if (_NeedRepeat || aData.NeedBackup)
				{
					_UpdateColumns.Add(JW_Phone.Repeat);
				}
				_UpdateColumns.AddRange(aData.Coloums);
				// Used as a concurrent set of group ids, with key and value equal. In this method
				// it is filled only on the backup path, so RepeatValid gets group ids only when
				// NeedBackup is set.
				ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
				// One timestamp is shared by every record written in this edit.
				DateTime _UpdateTime = DateTime.Now;
				int _TaskTotalCount = aSelectedUuid.Count;
				int _TaskCurrentCount = 0;
				bool _TaskResult = true;
				// Each chunk of TaskCount ids works on the job's one connection and transaction. A
				// failing chunk clears _TaskResult so that the other chunks stop at their next item
				// and the whole edit is rolled back.
				Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
				{
					DBHelper dBHelper = _DBHelper;
					try
					{
						foreach (long item in list)
						{
							// Checked before every record, so cancellation or a failure in another
							// chunk stops this one quickly.
							if (!_TaskResult || aComm.IsCancel)
							{
								break;
							}
							// Reads the full record by id over the shared connection. A null
							// result means there is no row. The id is skipped, yet it still counts
							// toward progress because the finally block adds the whole chunk.
							MPhone allCondtion = GetByIndex(dBHelper.Conn, item);
							if (allCondtion == null)
							{
								continue;
							}
							// Only records whose Num actually changed go on to be retagged and
							// written.
							if (!ClearNumberColumn(allCondtion, aData))
							{
								continue;
							}
							allCondtion.LastUpdateTime = _UpdateTime;
							// The new tag is worked out by BGroup.EditedTag from the record's
							// current tag.
							allCondtion.Tag = BGroup.EditedTag(allCondtion.Tag);
							// Recomputes the Repeat value on the model before it is written.
							UpdateRepeat(allCondtion);
							// Queues the record's group for tree status. This is committed only on
							// the success path.
							_TreeStatus.Add(EDataType.Phone, allCondtion.GroupUUID);
							if (aData.NeedBackup)
							{
								// Queues the group for the duplicate re-check after the parallel
								// loop.
								_ParentDic[allCondtion.GroupUUID] = allCondtion.GroupUUID;
								// With a backup only the edited columns are written. Without a
								// backup the timestamp, tag and (when needed) Repeat columns are
								// written too.
								UpdateByColumns(dBHelper.Conn, allCondtion, aData.Coloums.ToArray());
							}
							else
							{
								UpdateByColumns(dBHelper.Conn, allCondtion, _UpdateColumns.ToArray());
							}
						}
					}
					catch (Exception ex)
					{
						_TaskResult = false;
						Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
					}
					finally
					{
						// Interlocked because chunks finish concurrently. The chunk's full size is
						// added whether its items were written, skipped or never reached after a
						// break.
						int value = Interlocked.Add(ref _TaskCurrentCount, list.Count);
						aComm.ReportValue(value, _TaskTotalCount);
					}
				});
				// RepeatValid runs on the transaction's connection before the commit-or-rollback
				// decision, so any changes it makes share the same outcome.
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
				// Order matters here: the database commits first, then the grid index (only when
				// backed up), then tree status. If the database commit throws, the catch rolls
				// back and neither factory is committed.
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
		/// Returns true only when "Num" is among the columns and the record's Num was non-empty;
		/// other column names are ignored. For example, Coloums ["Num","Name"] with Num "123"
		/// clears Num and returns true, while Num "" returns false. An exception is logged, and the
		/// result so far is returned.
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
		/// Follows the same transaction, chunking, progress and commit flow as WordDelete. The
		/// difference is that each record's Num is rewritten with WordEditHelper.WordEditCommon
		/// using the model's CommonString.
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
					JW_Phone.LastUpdateTime,
					JW_Phone.Tag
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
				Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount), list =>
				{
					DBHelper dBHelper = _DBHelper;
					try
					{
						foreach (long item in list)
						{
							if (!_TaskResult || aComm.IsCancel)
							{
								break;
							}
							MPhone allCondtion = GetByIndex(dBHelper.Conn, item);
							if (allCondtion == null)
							{
								continue;
							}
							// A record is written only when the word edit reported a change.
							if (!ApplyWordCommonToNumber(allCondtion, aData))
							{
								continue;
							}
							allCondtion.LastUpdateTime = _UpdateTime;
							allCondtion.Tag = BGroup.EditedTag(allCondtion.Tag);
							UpdateRepeat(allCondtion);
							_TreeStatus.Add(EDataType.Phone, allCondtion.GroupUUID);
							if (aData.NeedBackup)
							{
								_ParentDic[allCondtion.GroupUUID] = allCondtion.GroupUUID;
								UpdateByColumns(dBHelper.Conn, allCondtion, aData.Coloums.ToArray());
							}
							else
							{
								UpdateByColumns(dBHelper.Conn, allCondtion, _UpdateColumns.ToArray());
							}
						}
					}
					catch (Exception ex)
					{
						_TaskResult = false;
						Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
					}
					finally
					{
						int value = Interlocked.Add(ref _TaskCurrentCount, list.Count);
						aComm.ReportValue(value, _TaskTotalCount);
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
		/// With IsSkipNull true, an empty or null Num is left alone. With IsSkipNull false, it is
		/// passed to WordEditCommon as well. Num is replaced, and true returned, only when the
		/// WordEditResult reports Result true. For example, IsSkipNull true and Num "" returns
		/// false without calling the helper. Exceptions are logged and the result so far is
		/// returned.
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
		/// Sends Copy and Cut to their group paste routines; any other edit type returns true and
		/// touches no data. An exception thrown here is logged and gives false.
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
		/// Moves every source record into each target group in turn, all inside one transaction.
		/// Each target's records are processed in parallel chunks. Progress total is indexes times
		/// targets; for example, 3 records and 2 target groups give 6.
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
					// Checked between target groups, so a cancel or failed chunk stops the
					// remaining targets.
					if (!_TaskResult || aComm.IsCancel)
					{
						break;
					}
					// The target group's plan and group are taken by every record moved into
					// it.
					MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, aNewGroupUUID);
					Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), list =>
					{
						DBHelper dBHelper = _DBHelper;
						try
						{
							foreach (long item3 in list)
							{
								if (!_TaskResult || aComm.IsCancel)
								{
									break;
								}
								MPhone allCondtion2 = GetByIndex(dBHelper.Conn, item3);
								if (allCondtion2 == null)
								{
									continue;
								}
								// Progress is counted per record found, before the paste. Missing
								// records are never counted, so the reported value can stay below
								// the total.
								aComm.ReportValue(Interlocked.Add(ref _TaskCurrentCount, 1), _TaskTotalCount);
								// Moves the record into the new group: copied there as new, the
								// source removed when new, else tagged deleted.
								ChildRows.PasteRow(phoneDal, EDataType.Phone, dBHelper.Conn, aKey, _GridAgent, _TreeStatus, aData.EditType, allCondtion2.UUID, allCondtion2.GroupUUID, allCondtion2.Tag, _ParentGroup);
								// Both the source group and the target group are queued for the
								// duplicate re-check.
								_ParentDic[allCondtion2.GroupUUID] = allCondtion2.GroupUUID;
								_ParentDic[aNewGroupUUID] = aNewGroupUUID;
							}
						}
						catch (Exception ex6)
						{
							_TaskResult = false;
							Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex6);
						}
					});
				}
				// Runs after all targets, even when cancelled or failed, and before the rollback
				// decision.
				if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
				{
					RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
				}
				if (aComm.IsCancel || !_TaskResult)
				{
					_DBHelper.Rollback();
					return false;
				}
				// The grid index is always committed here, since PasteRow is given _GridAgent to
				// record changes.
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
		/// Copies every source record into each target group in turn, inside one transaction. It
		/// follows the same loop, progress total and commit order as CutGroups, with the copy edit
		/// type passed to PasteRow.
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
					// The target group is read once per target. It supplies the plan and group for
					// the pasted rows and the name used in the missing-record log.
					MGroup _ParentGroup = BGroup.GetByIndex(_DBHelper.Conn, aNewGroupUUID);
					Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aData.Indexs, EditorConfig.TaskCount), list =>
					{
						DBHelper dBHelper = _DBHelper;
						try
						{
							foreach (long item4 in list)
							{
								if (!_TaskResult || aComm.IsCancel)
								{
									break;
								}
								MPhone allCondtion2 = GetByIndex(dBHelper.Conn, item4);
								// A missing record is logged and skipped without failing the
								// batch.
								if (allCondtion2 == null)
								{
									Bootstrap2.ServiceLocator.GetLogParent().Print.Error($"在图层【{_ParentGroup.Name}】中复制粘贴名称索引【{item4}】不存在但它也不在回收站");
									continue;
								}
								MPhone mPhone = allCondtion2;
								// The copy takes the target group's plan and group and is tagged new.
								ChildRows.PasteRow(phoneDal, EDataType.Phone, dBHelper.Conn, aKey, _GridAgent, _TreeStatus, aData.EditType, mPhone.UUID, mPhone.GroupUUID, mPhone.Tag, _ParentGroup);
								// Both the target group and the record's original group are queued
								// for RepeatValid.
								_ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
								_ParentDic[mPhone.GroupUUID] = mPhone.GroupUUID;
								Interlocked.Add(ref _TaskCurrentCount, 1);
								aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
							}
						}
						catch (Exception ex4)
						{
							_TaskResult = false;
							Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex4);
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
				Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex2);
				return false;
			}
			finally
			{
				_DBHelper.ReleaseWriter();
			}
		}
		/// <summary>
		/// Works on the caller's connection and factories and opens no transaction. Commit or
		/// rollback of the connection, the grid index and the tree status belongs to the caller.
		/// Copy and Cut are dispatched; other types return true. Cancel and exceptions give false.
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
		/// Streams the UUID of every record in the old group. Each record is duplicated by a copy
		/// command into the new plan and group under a fresh id, and that id is added to the grid
		/// index under the new group. Only the new group is queued for RepeatValid.
		/// </summary>
		private static bool CopyParentRecords(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewPlanID, long aNewGroupUUID, long aNewGroupID)
		{
			try
			{
				if (aComm.IsCancel)
				{
					return false;
				}
				// Only UUID is read, because the copy command takes just the source id along with
				// the new plan, group and id values.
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
					if (dbDataReader != null)
					{
						while (dbDataReader.Read())
						{
							// A cancel mid-read returns false, leaving rows copied so far on the
							// connection for the caller to roll back.
							if (aComm.IsCancel)
							{
								return false;
							}
							MPhone jW_Phone = new MPhone();
							ReaderToModel(dbDataReader, jW_Phone, _SelectColumns);
							// Each copy gets its own new id from GuidFactory, so the copy never
							// reuses the source UUID.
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
				// UUID feeds the copy and the delete, GroupUUID queues the source group for
				// re-checking, and Tag decides between a hard delete and a soft delete.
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
				// Only these two columns are written when a source record is retagged as deleted.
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
							// A source still tagged Add is removed outright: its grid index entry
							// first, then its row. For example, a record added in this session and
							// then cut leaves only the new copy.
							if (jW_Phone.Tag == ETagType.Add)
							{
								aGridAgent.Delete(EDataType.Phone, jW_Phone.UUID);
								phoneDal.SetParameter(deleteCommand, JW_Phone.UUID, jW_Phone.UUID);
								phoneDal.ExecuteNonQuery(deleteCommand);
							}
							else
							{
								// Any other source stays as a row tagged Delete, with the current
								// time as its update time.
								jW_Phone.Tag = ETagType.Delete;
								jW_Phone.LastUpdateTime = DateTime.Now;
								UpdateByColumns(aConn, jW_Phone, _UpdateColumns);
							}
							// GroupUUID here is the old group from the where clause, so both
							// source and target groups end up in tree status and the re-check.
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
