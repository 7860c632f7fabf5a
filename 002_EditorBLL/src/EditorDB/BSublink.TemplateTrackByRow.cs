/*
 * Re-points sublink rows at a URL built from a condition template, and copies sublinks into a
 * group, inside background tasks that stop on cancel or after a failure. TrackURLByRow gives
 * TrackURLRunner a factory that builds one SublinkUpdateTask around a shared SublinkUpdateContext.
 * The factory returns a delegate that runs the task on a list of ids. Run reads those rows,
 * rebuilds each row's URL from its PName and GName, re-validates it, merges the errors into the
 * row's JSON local status and writes the row back. GroupCopier.CopyToTasks copies each given
 * sublink under its parent group with a new id. Both clear their result flag on a caught
 * exception, so later calls return at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Pro.Common;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Editor.Domain.CommEnum;
using Editor.BLL.Factory;

namespace Editor.BLL.EditorDB
{
	public partial class BSublink
	{
		private sealed partial class GroupCopier
		{
			/// <summary>
			/// Copies each id into _ParentGroup under a fresh key from GuidFactory, passing the
			/// group's plan uuid, plan id, uuid and id to the copy command. The progress count
			/// lives on DeleteState, so it keeps rising across calls and is reported against
			/// DeleteState._TaskTotalCount.
			/// </summary>
			internal void CopyToTasks(List<long> taskUuid)
			{
				try
				{
					foreach (long nowUUID in taskUuid)
					{
						// Checked before every id, so a failure from this call or an earlier one
						// stops further copies. Cancel returns quietly without reporting
						// completion.
						if (!DeleteState._TaskResult)
						{
							return;
						}
						if (DeleteState.Context.aComm.IsCancel)
						{
							return;
						}
						long newNowUUID = GuidFactory.GetGuid(DeleteState.Context.aKey);
						DbCommand cmd = BSublink.sublinkDal.GetCopyCommand(DeleteState.Context._DBHelper.Conn, nowUUID, _ParentGroup.PlanUUID, _ParentGroup.PlanID, _ParentGroup.UUID, _ParentGroup.ID, newNowUUID);
						BSublink.sublinkDal.ExecuteNonQuery(cmd);
						// The new row is added to the grid agent under the parent group, and the
						// group is recorded in tree status.
						DeleteState.Context._GridAgent.Add(EDataType.Sublink, _ParentGroup.UUID, newNowUUID);
						DeleteState.Context._TreeStatus.Add(EDataType.Sublink, _ParentGroup.UUID);
						// Keyed by the group's uuid, so copying many rows into one group leaves a
						// single entry.
						DeleteState._ParentDic[_ParentGroup.UUID] = _ParentGroup.UUID;
						MyTools.CountIncrement(ref DeleteState._TaskCurrentCount);
						DeleteState.Context.aComm.ReportValue(DeleteState._TaskCurrentCount, DeleteState._TaskTotalCount, null);
					}
				}
				catch (Exception ex)
				{
					Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
					// Once this flag is false, the remaining ids and any later call return without
					// copying.
					DeleteState._TaskResult = false;
				}
			}
		}

		/// <summary>
		/// Shared state for one URL-tracking run. The predicates are cached here so each delegate
		/// is created once and reused for every row.
		/// </summary>
		private sealed class SublinkUpdateContext
		{
			public TaskCommand aComm;
			public DBHelper _DBHelper;
			public MConditionTemplate aTemplate;
			public DBKey aKey;
			public TreeEditStatusFactory _TreeStatus;
			public AdvEditResult _EditResult;
			public Predicate<LocalStatusModel> ErrorColumnPredicate;
			public Predicate<LocalStatusModel> TemplateColumnPredicate;

			/// <summary>
			/// True when a status entry belongs to one of the template's columns. It drops stale
			/// entries before new validation errors are appended.
			/// </summary>
			internal bool IsErrorColumn(LocalStatusModel e)
			{
				return aTemplate.URLModel.Coloums.Contains(e.ColumnName);
			}

			/// <summary>
			/// Same test as IsErrorColumn. It is used when validation finds no errors, so every old
			/// entry for a template column is cleared.
			/// </summary>
			internal bool IsTemplateColumn(LocalStatusModel e)
			{
				return aTemplate.URLModel.Coloums.Contains(e.ColumnName);
			}
		}

		private sealed class SublinkUpdateTask
		{
			/// <summary>
			/// Starts true. A caught exception sets it false, and Run then returns at once on this
			/// call and on every later call.
			/// </summary>
			public bool _TaskResult;
			public List<string> _UpdateColumns;
			public int _TaskCurrentCount;
			public int _TaskTotalCount;
			public DateTime _UpdateTime;
			public SublinkUpdateContext Context;

			/// <summary>
			/// The select, update and default-tag commands are built once with a key of 0, and
			/// their UUID parameter is reset for each row. Cancel is checked before the query and
			/// before each row, and it reports completion with a cancel message.
			/// </summary>
			internal void Run(List<long> taskUuid)
			{
				try
				{
					if (!_TaskResult)
					{
						return;
					}
					if (Context.aComm.IsCancel)
					{
						Context.aComm.Complate(null, null, "任务撤销成功", 0);
						return;
					}
					List<SqlWhere> _SqlWhereLst = new List<SqlWhere>();
					// Limits the select to the given ids. PName and GName are read from the same
					// result by name.
					SqlWhere _SqlWhere = BSublink.sublinkDal.GetWhereContain(ESqlConnectionSign.And, "UUID", taskUuid);
					_SqlWhereLst.Add(_SqlWhere);
					// The columns the row is written back from: its key, link, tag, group and local status.
					SqlColumn[] _SqlColLst = new SqlColumn[]
					{
						new SqlColumn
						{
							TableName = JW_Sublink.TableName,
							ColumnName = "UUID"
						},
						new SqlColumn
						{
							TableName = JW_Sublink.TableName,
							ColumnName = JW_Sublink.DescUrl
						},
						new SqlColumn
						{
							TableName = JW_Sublink.TableName,
							ColumnName = JW_Sublink.Tag
						},
						new SqlColumn
						{
							TableName = JW_Sublink.TableName,
							ColumnName = JW_Sublink.GroupUUID
						},
						new SqlColumn { TableName = JW_Sublink.TableName, ColumnName = JW_Sublink.LocalStatus }
					};
					DbCommand cmd = BSublink.sublinkDal.GetSelectUnionCommand(Context._DBHelper.Conn, _SqlWhereLst, null, null);
					DbCommand updateCmd = BSublink.sublinkDal.GetUpdateCommand(Context._DBHelper.Conn, 0L, _UpdateColumns.ToArray());
					DbCommand cmdDTag = BSublink.sublinkDal.GetDefaultTagCommand(Context._DBHelper.Conn, 0L);
					using (DbDataReader reader = BSublink.sublinkDal.ExecuteReader(cmd))
					{
						if (reader != null)
						{
							while (reader.Read())
							{
								if (!_TaskResult)
								{
									return;
								}
								if (Context.aComm.IsCancel)
								{
									Context.aComm.Complate(null, null, "任务撤销成功", 0);
									return;
								}
								MSublink sublink = new MSublink();
								BSublink.ReaderToModel(reader, sublink, _SqlColLst);
								// PName and GName stay unset when the column is DBNull.
								object oPName = reader["PName"];
								if (oPName != DBNull.Value)
								{
									sublink.PName = oPName.ToString();
								}
								object oGName = reader["GName"];
								if (oGName != DBNull.Value)
								{
									sublink.GName = oGName.ToString();
								}
								// Each row starts from a copy of the template's bare TargetURL,
								// and the conditions filled with this row's GName and PName are
								// built into it.
								StringBuilder TargetURL = new StringBuilder();
								TargetURL.Append(Context.aTemplate.TargetURL.ToString());
								ParameterValue aParameterValue = new ParameterValue
								{
									GName = sublink.GName,
									PName = sublink.PName
								};
								ConditionBuilding.ConditionStringBuilder.BuildConditions(Context.aTemplate, aParameterValue, TargetURL);
								// The row's URL reaches URLTrackFun through the shared template,
								// and the next row overwrites it.
								Context.aTemplate.URLModel.URLString = TargetURL.ToString();
								// When this returns false, the row is not written. Progress is
								// reported without raising the current count or the success count.
								if (!BSublink.URLTrackFun(sublink, Context.aTemplate))
								{
									Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
								}
								else
								{
									// Validation runs against the template's columns only.
									List<ValidResult> ValidLst = BSublink.ToValid(Context.aKey, sublink, Context.aTemplate.URLModel.Coloums, true);
									List<LocalStatusModel> LocalStatusLst = null;
									if (ValidLst != null && ValidLst.Count > 0)
									{
										LocalStatusLst = new List<LocalStatusModel>();
										foreach (ValidResult ValidItem in ValidLst)
										{
											LocalStatusLst.Add(new LocalStatusModel
											{
												ColumnName = ValidItem.ColumnName,
												ErrorCode = ValidItem.ErrorCode
											});
										}
									}
									List<LocalStatusModel> JsonLocalStatusLst = JsonHelper.Deserialize<List<LocalStatusModel>>(sublink.LocalStatus);
									// With new errors, old template-column entries are replaced by
									// them. Without new errors, those entries are only removed.
									// Example: stored [A:1, B:2], template columns {A}, new error
									// A:3 gives [B:2, A:3]; with no new error it gives [B:2].
									if (LocalStatusLst != null && LocalStatusLst.Count > 0)
									{
										if (JsonLocalStatusLst == null)
										{
											JsonLocalStatusLst = new List<LocalStatusModel>();
										}
										else
										{
											if (Context.ErrorColumnPredicate == null)
											{
												Context.ErrorColumnPredicate = Context.IsErrorColumn;
											}
											JsonLocalStatusLst.RemoveAll(Context.ErrorColumnPredicate);
										}
										JsonLocalStatusLst.AddRange(LocalStatusLst);
									}
									else if (JsonLocalStatusLst != null)
									{
										if (Context.TemplateColumnPredicate == null)
										{
											Context.TemplateColumnPredicate = Context.IsTemplateColumn;
										}
										JsonLocalStatusLst.RemoveAll(Context.TemplateColumnPredicate);
									}
									// An empty list is stored as an empty string, not as an empty
									// JSON array.
									if (JsonLocalStatusLst == null || JsonLocalStatusLst.Count == 0)
									{
										sublink.LocalStatus = "";
									}
									else
									{
										sublink.LocalStatus = JsonHelper.SerializeObject(JsonLocalStatusLst);
									}
									// An untagged row that passes URL re-validation is marked
									// modified. Rows that already have a tag keep it.
									if (sublink.Tag == ETagType.Default)
									{
										sublink.Tag = ETagType.Update;
									}
									sublink.LastUpdateTime = _UpdateTime;
									// The UUID parameter picks the row, then the listed update
									// columns are filled from the model.
									BSublink.sublinkDal.SetParameter(updateCmd, "UUID", sublink.UUID);
									BSublink.sublinkDal.SetParameter(updateCmd, sublink, _UpdateColumns.ToArray());
									BSublink.sublinkDal.ExecuteNonQuery(updateCmd);
									// The default-tag command runs for the same row only when
									// IgnoreTagCheck is 0.
									if (EditorConfig.IgnoreTagCheck == 0)
									{
										BSublink.sublinkDal.SetParameter(cmdDTag, "UUID", sublink.UUID);
										BSublink.sublinkDal.ExecuteNonQuery(cmdDTag);
									}
									Context._TreeStatus.Add(EDataType.Sublink, sublink.GroupUUID);
									MyTools.CountIncrement(ref _TaskCurrentCount);
									Context.aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
									// SuccessCount lives on the shared edit result, so it sums the
									// rows written across all calls.
									MyTools.CountIncrement(ref Context._EditResult.SuccessCount);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
					_TaskResult = false;
				}
			}
		}

		/// <summary>
		/// 追踪URL：各行的链接为模板的目标地址接上按本行计划名、单元名填值的条件，由 SublinkUpdateTask.Run 逐批写回
		/// </summary>
		public static AdvEditResult TrackURLByRow(TaskCommand aComm, DBKey aKey, List<long> UUIDs, MConditionTemplate aTemplate)
		{
			// The factory gets the helper, tree status and edit result from TrackURLRunner.Run. It
			// builds one task whose total is the full id count, with a single update time for
			// every row.
			return TrackURLRunner.Run(aComm, aKey, UUIDs, (aDBHelper, aTreeStatus, aEditResult) =>
			{
				SublinkUpdateTask _Task = new SublinkUpdateTask()
				{
					_TaskResult = true, _TaskTotalCount = UUIDs.Count, _UpdateTime = DateTime.Now,
					_UpdateColumns = TrackURLRunner.Columns(aTemplate, JW_Sublink.LastUpdateTime, JW_Sublink.Tag, JW_Sublink.LocalStatus),
					Context = new SublinkUpdateContext() { aComm = aComm, aKey = aKey, aTemplate = aTemplate, _DBHelper = aDBHelper, _TreeStatus = aTreeStatus, _EditResult = aEditResult }
				};
				// Each call reuses that task, so counters and the failure flag carry over between
				// id lists. The delegate returns the task's result flag after each list.
				return aIds => { _Task.Run(aIds); return _Task._TaskResult; };
			});
		}
	}
}
