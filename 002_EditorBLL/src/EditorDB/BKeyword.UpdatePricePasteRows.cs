/*
 * Applies batch edits to keyword rows in the local editor database: a general column edit with
 * optional backup, a price change, a move of keywords into another group, and a copy of keywords
 * into another group. Each worker method takes one batch of keyword UUIDs and gets its connection,
 * edit settings, cancel flag and progress counters from a small state object, so several batches
 * can share one object. Every worker returns at once when the shared _TaskResult flag is false or
 * the command is cancelled. Any exception is logged and clears that flag, which makes later
 * batches on the same object stop. Edited rows have their validation errors merged into the
 * LocalStatus JSON and a Default tag turned into Update, and the groups they touch are reported to
 * the tree status.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Pro.Common;
using Editor.BLL.Validate;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
	public partial class BKeyword
	{
		private sealed partial class ColumnFilterScope
		{
			/// <summary>
			/// True when the status entry belongs to one of the columns being edited; passed to
			/// RemoveAll so that old errors for those columns are dropped before the new validation
			/// results are appended.
			/// </summary>
			internal bool IsEditedColumn(LocalStatusModel e)
			{
				return aData.Coloums.Contains(e.ColumnName);
			}

			/// <summary>
			/// Same test as IsEditedColumn; used when validation found no errors, so every stored
			/// error of an edited column is cleared while errors of other columns stay.
			/// </summary>
			internal bool IsEditedColumnOnly(LocalStatusModel e)
			{
				return aData.Coloums.Contains(e.ColumnName);
			}
		}

		/// <summary>
		/// Per-task state for the general column edit; _TaskResult and both counters are shared by
		/// every batch run through one instance, and _ParentDic uses the group UUID as both key and
		/// value, so it works as a set of touched groups.
		/// </summary>
		private sealed class KeywordUpdateScope
		{
			public Boolean _TaskResult;
			public List<String> _UpdateColumns;
			public int _TaskCurrentCount;
			public int _TaskTotalCount;
			public Boolean _NeedRepeat;
			public DateTime _UpdateTime;
			public ConcurrentDictionary<Int64, Int64> _ParentDic;
			public ColumnFilterScope Context;

			/// <summary>
			/// Reads the batch's keywords with all columns, filters them with WordCommonE, applies
			/// the edit, revalidates the edited columns, and writes each row back either as a new
			/// row (backup mode) or as an update of only _UpdateColumns.
			/// </summary>
			internal void ApplyKeywordUpdates(List<Int64> taskUuid)
			{
				try
				{
					if (!_TaskResult) return;
					if (Context.aComm.IsCancel) return;

					List<SqlWhere> _TaskWheres = new List<SqlWhere>();
					SqlWhere TaskWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
					_TaskWheres.Add(TaskWhere);
					// Passing null for the columns selects full rows, which the backup insert
					// needs because it writes the whole model.
					DbCommand SelectCommand = keywordDal.GetSelectCommand(Context._DBHelper.Conn, _TaskWheres, null, null, null);
					DbCommand UpdateCommand;
					// With NeedBackup the edited row is inserted as a new record, and UpdateBak
					// prepares the model for it; otherwise the existing row is updated in place,
					// limited to _UpdateColumns.
					if (Context.aData.NeedBackup)
					{
						UpdateCommand = keywordDal.GetInsertCommand(Context._DBHelper.Conn);
					}
					else
					{
						UpdateCommand = keywordDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
					}
					// Built once per batch; its UUID parameter is overwritten for each row before
					// it runs, like the UUID of the update command.
					DbCommand DefaultTagCommand = keywordDal.GetDefaultTagCommand(Context._DBHelper.Conn, new List<long> { 0L });

					using (DbDataReader Reader = keywordDal.ExecuteReader(SelectCommand))
					{
						if (Reader != null)
						{
							while (Reader.Read())
							{
								// Checked again for each row so that a failure in another batch or
								// a cancel stops this batch after at most one more row.
								if (!_TaskResult) return;
								if (Context.aComm.IsCancel) return;

								MKeyword Model = new MKeyword();
								ReaderToModel(Reader, Model, null);

								// Rows that WordCommonE rejects are not written but still counted,
								// so the progress value can reach _TaskTotalCount.
								if (!WordCommonE(Model, Context.aData))
								{
									MyTools.CountIncrement(ref _TaskCurrentCount);
									Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
									continue;
								}

								if (Context.aData.NeedBackup)
								{
									SetAddDefault(Context.aKey, Model);
									if (_NeedRepeat)
									{
										UpdateRepeat(Model);
									}
									UpdateBak(Model);
								}
								else
								{
									// Only the in-place update path stamps LastUpdateTime here;
									// the backup path leaves the time to SetAddDefault and
									// UpdateBak.
									Model.LastUpdateTime = _UpdateTime;
									if (_NeedRepeat)
									{
										UpdateRepeat(Model);
									}
								}

								//数据本地验证
								List<ValidResult> ValidResults = ToValid(Context.aKey, Model, Context.aData.Coloums, true);
								List<LocalStatusModel> ValidStatus = null;
								if (ValidResults != null && ValidResults.Count > 0)
								{
									ValidStatus = new List<LocalStatusModel>();
									foreach (ValidResult item in ValidResults)
									{
										LocalStatusModel Status = new LocalStatusModel();
										Status.ColumnName = item.ColumnName;
										Status.ErrorCode = item.ErrorCode;
										ValidStatus.Add(Status);
									}
								}

								//写入错误码
								List<LocalStatusModel> LocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(Model.LocalStatus);
								// Example: the stored JSON holds errors for columns A and C, A is
								// edited and now fails again; A's old entry is removed, C's stays,
								// and the new A entry is appended. With no new errors, A's old
								// entry is just removed.
								if (ValidStatus != null && ValidStatus.Count > 0)
								{
									if (LocalStatus == null)
									{
										LocalStatus = new List<LocalStatusModel>();
									}
									else
									{
										LocalStatus.RemoveAll(Context.IsEditedColumn);
									}
									LocalStatus.AddRange(ValidStatus);
								}
								else
								{
									if (LocalStatus != null)
									{
										LocalStatus.RemoveAll(Context.IsEditedColumnOnly);
									}
								}

								// An empty list is stored as an empty string rather than "[]", so
								// a row without errors has no status text.
								if (LocalStatus == null || LocalStatus.Count == 0)
								{
									Model.LocalStatus = "";
								}
								else
								{
									Model.LocalStatus = JsonHelper.SerializeObject(LocalStatus);
								}

								//标记操作方式
								if (Model.Tag == ETagType.Default)
								{
									Model.Tag = ETagType.Update;
								}

								// Groups are recorded only when backup or repeat handling ran,
								// since only those paths can change a group's keyword set.
								if (_NeedRepeat || Context.aData.NeedBackup)
								{
									_ParentDic[Model.GroupUUID] = Model.GroupUUID;
								}

								if (Context.aData.NeedBackup)
								{
									// The insert binds every field of the model, while the update
									// path below binds UUID first and then only the edited
									// columns.
									keywordDal.SetParameter(UpdateCommand, Model);
									keywordDal.ExecuteNonQuery(UpdateCommand);
								}
								else
								{
									keywordDal.SetParameter(UpdateCommand, "UUID", Model.UUID);
									keywordDal.SetParameter(UpdateCommand, Model, _UpdateColumns.ToArray());
									keywordDal.ExecuteNonQuery(UpdateCommand);

									// When IgnoreTagCheck is 0, GetDefaultTagCommand is also run
									// for the row's UUID after each in-place update; the backup
									// path never runs it.
									if (EditorConfig.IgnoreTagCheck == 0)
									{
										keywordDal.SetParameter(DefaultTagCommand, "UUID", Model.UUID);
										keywordDal.ExecuteNonQuery(DefaultTagCommand);
									}
								}

								if (Context.aData.NeedBackup)
								{
									Context._GridAgent.Add(EDataType.Keyword, Model.GroupUUID, Model.UUID);
								}
								Context._TreeStatus.Add(EDataType.Keyword, Model.GroupUUID);

								MyTools.CountIncrement(ref _TaskCurrentCount);
								Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

								// SuccessCount grows only for rows actually written, unlike
								// _TaskCurrentCount, which also counts skipped rows.
								MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
							}
						}
					}
				}
				catch (Exception e)
				{
					Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
					// Clearing the shared flag makes every other batch on this instance return at
					// its next check; rows already written in this batch stay written.
					_TaskResult = false;
				}
			}
		}

		private sealed class EditContext
		{
			public TaskCommand aComm;
			public DBHelper _DBHelper;
			public PriceEditModel aData;
			public TreeEditStatusFactory _TreeStatus;
			public AdvEditResult _EditResult;
		}

		/// <summary>
		/// Per-task state for the price edit; _SelectColumns limits what is read and _UpdateColumns
		/// what is written back for each keyword.
		/// </summary>
		private sealed class PriceUpdateScope
		{
			public Boolean _TaskResult;
			public SqlColumn[] _SelectColumns;
			public string[] _UpdateColumns;
			public int _TaskCurrentCount;
			public int _TaskTotalCount;
			public DateTime _UpdateTime;
			public EditContext Context;

			/// <summary>
			/// Sets every keyword in the batch to the requested price, skips rows whose price would
			/// not change, validates the new price and records or clears its error under the
			/// DBPrice column.
			/// </summary>
			internal void ApplyPriceUpdates(List<Int64> taskUuid)
			{
				try
				{
					if (!_TaskResult) return;
					if (Context.aComm.IsCancel) return;

					List<SqlWhere> _TaskWheres = new List<SqlWhere>();
					SqlWhere TaskWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
					_TaskWheres.Add(TaskWhere);
					DbCommand SelectCommand = keywordDal.GetSelectUnionCommand(Context._DBHelper.Conn, _TaskWheres, null, null, _SelectColumns);
					DbCommand UpdateCommand = keywordDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns);
					DbCommand DefaultTagCommand = keywordDal.GetDefaultTagCommand(Context._DBHelper.Conn, new List<long> { 0L });

					using (DbDataReader Reader = keywordDal.ExecuteReader(SelectCommand))
					{
						if (Reader != null)
						{
							while (Reader.Read())
							{
								// A fresh holder per row carries the column name into the
								// RemoveAll predicates below.
								ValidColumnHolder Holder = new ValidColumnHolder();
								if (!_TaskResult) return;
								if (Context.aComm.IsCancel) return;

								MKeyword Model = new MKeyword();
								ReaderToModel(Reader, Model, _SelectColumns);

								// Whether the stored price is zero or not, the new price is the
								// requested one with negatives clamped to zero; e.g. a requested
								// -3 becomes 0, and a row already at 0 is then skipped as
								// unchanged.
								Double Price = Model.Price;
								if (Price == 0)
								{
									Price = Context.aData.Price;
									if (Price <= 0) Price = 0;
								}
								else
								{
									Price = Context.aData.Price;
									if (Price <= 0) Price = 0;
								}

								// Unchanged rows are counted for progress but get no write, no
								// LastUpdateTime and no SuccessCount increment.
								if (Model.Price == Price)
								{
									//修改出价没变
									MyTools.CountIncrement(ref _TaskCurrentCount);
									Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
									continue;
								}

								Model.Price = Price;
								Holder.ValidColumn = "DBPrice";

								//数据本地验证
								ValidResult PriceValidate = KeywordPriceValidate.Validate(Model.Price);
								LocalStatusModel PriceLocalStatus = null;
								if (PriceValidate.IsError)
								{
									PriceLocalStatus = new LocalStatusModel();
									PriceLocalStatus.ColumnName = Holder.ValidColumn;
									PriceLocalStatus.ErrorCode = PriceValidate.ErrorCode;
								}

								//写入错误码
								List<LocalStatusModel> LocalStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(Model.LocalStatus);
								// Only the DBPrice entry is replaced or removed; errors stored for
								// other columns are kept unchanged.
								if (PriceLocalStatus != null)
								{
									if (LocalStatus == null)
									{
										LocalStatus = new List<LocalStatusModel>();
									}
									else
									{
										LocalStatus.RemoveAll(Holder.MatchesValidColumn);
									}
									LocalStatus.Add(PriceLocalStatus);
								}
								else
								{
									if (LocalStatus != null)
									{
										LocalStatus.RemoveAll(Holder.MatchesValidColumnAlt);
									}
								}

								if (LocalStatus == null || LocalStatus.Count == 0)
								{
									Model.LocalStatus = "";
								}
								else
								{
									Model.LocalStatus = JsonHelper.SerializeObject(LocalStatus);
								}

								//标记操作方式
								if (Model.Tag == ETagType.Default)
								{
									Model.Tag = ETagType.Update;
								}

								// Every changed row gets the same _UpdateTime, so all rows of one
								// price task carry one timestamp.
								Model.LastUpdateTime = _UpdateTime;
								keywordDal.SetParameter(UpdateCommand, "UUID", Model.UUID);
								keywordDal.SetParameter(UpdateCommand, Model, _UpdateColumns);
								keywordDal.ExecuteNonQuery(UpdateCommand);

								if (EditorConfig.IgnoreTagCheck == 0)
								{
									keywordDal.SetParameter(DefaultTagCommand, "UUID", Model.UUID);
									keywordDal.ExecuteNonQuery(DefaultTagCommand);
								}

								Context._TreeStatus.Add(EDataType.Keyword, Model.GroupUUID);

								MyTools.CountIncrement(ref _TaskCurrentCount);
								Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);

								MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
							}
						}
					}
				}
				catch (Exception e)
				{
					Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
					_TaskResult = false;
				}
			}
		}

		/// <summary>
		/// Holds the column name for one row's status merge; both predicates match entries whose
		/// ColumnName equals ValidColumn exactly.
		/// </summary>
		private sealed class ValidColumnHolder
		{
			public String ValidColumn;

			internal bool MatchesValidColumn(LocalStatusModel e)
			{
				return e.ColumnName == ValidColumn;
			}

			internal bool MatchesValidColumnAlt(LocalStatusModel e)
			{
				return e.ColumnName == ValidColumn;
			}
		}

		private sealed class PasteGroupsState
		{
			public TaskCommand aComm;
			public DBHelper _DBHelper;
			public DBKey aKey;
			public GridIndexFactory _GridAgent;
			public TreeEditStatusFactory _TreeStatus;
		}

		/// <summary>
		/// Shared state for moving keywords; the select and update column lists are used by every
		/// batch, and _ParentDic gathers both the target group and each source group.
		/// </summary>
		private sealed class PasteGroupsJob
		{
			public Boolean _TaskResult;
			public SqlColumn[] _SelectColumns;
			public string[] _UpdateColumns;
			public ConcurrentDictionary<Int64, Int64> _ParentDic;
			public int _TaskCurrentCount;
			public int _TaskTotalCount;
			public PasteGroupsState Context;
		}

		private sealed class PasteGroupItem
		{
			public MGroup _ParentGroup;
			public PasteGroupsJob State;

			/// <summary>
			/// Moves each keyword of the batch into _ParentGroup: a copy is written under the
			/// target group's plan and group identifiers, then the source row is either deleted or
			/// tagged Delete.
			/// </summary>
			internal void MoveKeywords(List<Int64> taskUuid)
			{
				try
				{
					if (!State._TaskResult) return;
					if (State.Context.aComm.IsCancel) return;

					List<SqlWhere> _TaskWheres = new List<SqlWhere>();
					SqlWhere TaskWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
					_TaskWheres.Add(TaskWhere);
					DbCommand SelectCommand = keywordDal.GetSelectCommand(State.Context._DBHelper.Conn, _TaskWheres, null, null, State._SelectColumns);
					DbCommand UpdateCommand = keywordDal.GetUpdateCommand(State.Context._DBHelper.Conn, 0L, State._UpdateColumns);
					// GetDeleteCommand is built with 0 and its UUID parameter is set for each row
					// before it runs.
					DbCommand DeleteCommand = keywordDal.GetDeleteCommand(State.Context._DBHelper.Conn, 0);

					using (DbDataReader Reader = keywordDal.ExecuteReader(SelectCommand))
					{
						if (Reader != null)
						{
							while (Reader.Read())
							{
								if (!State._TaskResult) return;
								if (State.Context.aComm.IsCancel) return;

								MKeyword Model = new MKeyword();
								ReaderToModel(Reader, Model, State._SelectColumns);

								// A fresh id from GuidFactory goes to GetCopyCommand as its last
								// argument, and the same id is added to the grid index under the
								// target group.
								Int64 GroupUUID = GuidFactory.GetGuid(State.Context.aKey);
								DbCommand CopyCommand = GetCopyCommand(State.Context._DBHelper.Conn,
									Model.UUID,
									_ParentGroup.PlanUUID,
									_ParentGroup.PlanID,
									_ParentGroup.UUID,
									_ParentGroup.ID,
									GroupUUID);
								keywordDal.ExecuteNonQuery(CopyCommand);
								State.Context._GridAgent.Add(EDataType.Keyword, _ParentGroup.UUID, GroupUUID);
								State.Context._TreeStatus.Add(EDataType.Keyword, _ParentGroup.UUID);
								State._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

								// A source row still tagged Add is removed physically, from the
								// table and the grid index; any other row is kept, tagged Delete,
								// and written back with the current time.
								if (Model.Tag == ETagType.Add)
								{
									State.Context._GridAgent.Delete(EDataType.Keyword, Model.UUID);
									keywordDal.SetParameter(DeleteCommand, "UUID", Model.UUID);
									keywordDal.ExecuteNonQuery(DeleteCommand);
								}
								else
								{
									Model.Tag = ETagType.Delete;
									Model.LastUpdateTime = DateTime.Now;
									keywordDal.SetParameter(UpdateCommand, "UUID", Model.UUID);
									keywordDal.SetParameter(UpdateCommand, Model, State._UpdateColumns);
									keywordDal.ExecuteNonQuery(UpdateCommand);
								}

								// The source group is marked too, because it lost a keyword while
								// the target group gained one.
								State.Context._TreeStatus.Add(EDataType.Keyword, Model.GroupUUID);
								State._ParentDic[Model.GroupUUID] = Model.GroupUUID;

								MyTools.CountIncrement(ref State._TaskCurrentCount);
								State.Context.aComm.ReportValue(State._TaskCurrentCount, State._TaskTotalCount);
							}
						}
					}
				}
				catch (Exception e)
				{
					Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
					State._TaskResult = false;
				}
			}
		}

		private sealed class PasteMoveState
		{
			public TaskCommand aComm;
			public DBKey aKey;
			public DBHelper _DBHelper;
			public GridIndexFactory _GridAgent;
			public TreeEditStatusFactory _TreeStatus;
		}

		private sealed class PasteMoveJob
		{
			public Boolean _TaskResult;
			public ConcurrentDictionary<Int64, Int64> _ParentDic;
			public int _TaskCurrentCount;
			public int _TaskTotalCount;
			public PasteMoveState Context;
		}

		/// <summary>
		/// Copies keywords by UUID into _ParentGroup without reading the source rows, so the
		/// sources are left as they are.
		/// </summary>
		private sealed class PasteMoveItem
		{
			public MGroup _ParentGroup;
			public PasteMoveJob State;

			internal void CopyGroups(List<Int64> taskUuid)
			{
				try
				{
					// Each UUID is copied independently; if one copy throws, the copies already
					// made in this batch remain and the flag stops later batches.
					foreach (var item in taskUuid)
					{
						if (!State._TaskResult) return;
						if (State.Context.aComm.IsCancel) return;

						// Each copy gets its own new id, so pasting the same UUID twice gives two
						// separate rows in the target group.
						Int64 GroupUUID = GuidFactory.GetGuid(State.Context.aKey);
						DbCommand CopyCommand = GetCopyCommand(State.Context._DBHelper.Conn,
							item,
							_ParentGroup.PlanUUID,
							_ParentGroup.PlanID,
							_ParentGroup.UUID,
							_ParentGroup.ID,
							GroupUUID);
						keywordDal.ExecuteNonQuery(CopyCommand);
						State.Context._GridAgent.Add(EDataType.Keyword, _ParentGroup.UUID, GroupUUID);
						State.Context._TreeStatus.Add(EDataType.Keyword, _ParentGroup.UUID);
						State._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;

						MyTools.CountIncrement(ref State._TaskCurrentCount);
						State.Context.aComm.ReportValue(State._TaskCurrentCount, State._TaskTotalCount);
					}
				}
				catch (Exception e)
				{
					Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
					// Clearing the shared flag stops the other batches that use this job object at
					// their next check.
					State._TaskResult = false;
				}
			}
		}
	}
}
