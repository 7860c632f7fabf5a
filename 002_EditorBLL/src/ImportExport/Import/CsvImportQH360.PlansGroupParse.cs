/*
 * Turns parsed CSV row packages into plan and group records in the editor database. DealPlan and
 * DealGroup each parse a package's cells into a model, compute its repeat key and look up an
 * existing record with that key. The import option then decides between updating that record and
 * inserting a new one. Prepared commands are cached per data type in updateCommands,
 * insertCommands and defaultTagCommands. Plans are kept by name through SetPlan, and a group row
 * is skipped unless GetPlan finds its parent plan by name. Failures come back as ImportReportModel
 * with isError set; they are not thrown.
 */
using Bootstrap2;
using Editor.BLL;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Linq;
using Privonex.Tracking;

namespace Editor.BLL.ImportExport.Import
{
	public partial class CsvImportQH360
	{
		/// <summary>
		/// Handles one plan row. An empty package returns a non-error report and writes nothing. A
		/// parse error is returned as is. Otherwise an existing plan with the same repeat key is
		/// updated under Update or InsertUpdate. With no match, a new plan is inserted under Insert
		/// or InsertUpdate. Any other combination, such as a match under Insert alone, skips the
		/// row and returns the parser's non-error report. Exceptions are logged and reported
		/// against the package's line.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel DealPlan(DbConnection Plan, GridIndexFactory GridIndexFactory, TreeNodeFactory treeNodeFactory, TreeEditStatusFactory treeEditStatusFactory, ImportPackageModel importModel)
		{
			// Starts as a non-error report, so the empty-package early return counts as success.
			ImportReportModel result = new ImportReportModel();
			result.DataType = EDataType.Plan;
			result.isError = false;
			try
			{
				if (importModel.Package == null || importModel.Package.Count == 0)
				{
					return result;
				}
				// This instance is replaced by ParsePlan's out value.
				MPlan parsePlan = new MPlan();
				result = ParsePlan(importModel, out parsePlan);
				if (result.isError)
				{
					return result;
				}
				// The repeat key must be set on the parsed plan before the lookup, because
				// GetByRepeat matches on it within the task key.
				BPlan.UpdateRepeat(parsePlan);
				// The array names the columns to load for the match. UpdatePlan later reads UUID,
				// Tag, ID and LocalStatus from the returned plan.
				MPlan repeatPlan = BPlan.GetByRepeat(taskCommand.Key, parsePlan.Repeat, new string[]
				{
					ResourceStrings.Messages.GetString(12488),
					ResourceStrings.Messages.GetString(21694),
					ResourceStrings.Messages.GetString(19308),
					ResourceStrings.Messages.GetString(19150),
					ResourceStrings.Messages.GetString(19160)
				});
				if (repeatPlan != null)
				{
					if (importSelectResult.Setting.ImportOpt == ImportOperat.Update || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
					{
						result = UpdatePlan(importModel, Plan, treeEditStatusFactory, parsePlan, repeatPlan);
					}
				}
				else
				{
					if (importSelectResult.Setting.ImportOpt == ImportOperat.Insert || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
					{
						result = AddPlan(importModel, Plan, GridIndexFactory, treeNodeFactory, treeEditStatusFactory, parsePlan, repeatPlan);
					}
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				result.isError = true;
				result.ErrorData = GetError(importModel.Line, null, null, ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Walks every cell and matches its Column against localized header names, filling the
		/// matching MPlan field. Cells with a null or unrecognised column are ignored, and fields
		/// with no cell keep the MPlan defaults. A repeated column overwrites the earlier value.
		/// The first cell that fails its helper check stops parsing and returns an error with the
		/// package line, the cell title and the raw data.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel ParsePlan(ImportPackageModel plan, out MPlan newPlan)
		{
			ImportReportModel result = new ImportReportModel();
			result.DataType = EDataType.Plan;
			result.isError = false;
			// Assigned before the try, so the out parameter holds a plan on every return path,
			// including error returns.
			newPlan = new MPlan();
			ImportReportModel result2;
			try
			{
				foreach (ImportDataModel importModel in plan.Package)
				{
					string column;
					if ((column = importModel.Column) != null)
					{
						EPause pause;
						double a;
						double priceRatio;
						string rg;
						string sedule;
						string nagetive;
						string nagetiveEx;
						DateTime startDate;
						DateTime endDate;
						// Name is copied without any check. Every other recognised column must
						// pass an importHelper check first.
						if (column == ResourceStrings.Messages.GetString(19308))
						{
							newPlan.Name = importModel.Data;
						}
						else if (column == ResourceStrings.Messages.GetString(23806))
						{
							if (importHelper.IsPause(importModel.Data, out pause))
							{
								newPlan.Pause = pause;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(23754))
						{
							if (importHelper.IsBudget(importModel.Data, out a))
							{
								newPlan.Budget = a;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(24072))
						{
							if (importHelper.IsPriceRatio(importModel.Data, out priceRatio))
							{
								newPlan.PriceRatio = priceRatio;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(23914))
						{
							if (importHelper.IsLocation(importModel.Data, out rg))
							{
								newPlan.Regions = rg;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(23952))
						{
							if (importHelper.IsSchedule(importModel.Data, out sedule))
							{
								newPlan.Schedule = sedule;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(24148))
						{
							// Negative keywords are checked against the task key. The stored count
							// comes from the accepted text, not from the raw cell.
							if (importHelper.IsKeywords(taskCommand.Key, importModel.Data, out nagetive))
							{
								newPlan.Negative = nagetive;
								newPlan.NegativeCount = importHelper.GetNegativeCount(nagetive);
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(24190))
						{
							// Exact negatives go through the same keyword check and count helper,
							// but fill the separate exact fields.
							if (importHelper.IsKeywords(taskCommand.Key, importModel.Data, out nagetiveEx))
							{
								newPlan.ExactNegative = nagetiveEx;
								newPlan.ExactNegativeCount = importHelper.GetNegativeCount(nagetiveEx);
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(23992))
						{
							// Start and end dates are parsed independently. Nothing here compares
							// the two.
							if (importHelper.IsDate(importModel.Data, out startDate))
							{
								newPlan.StartDate = startDate;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(24034))
						{
							if (importHelper.IsDate(importModel.Data, out endDate))
							{
								newPlan.EndDate = endDate;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(plan.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
					}
				}
				// The report is returned through result2 on both the normal and the exception
				// path.
				result2 = result;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				result.isError = true;
				result.ErrorData = GetError(plan.Line, null, null, ex.Message);
				result2 = result;
			}
			return result2;
		}

		/// <summary>
		/// Overwrites an existing plan with the parsed values, limited to a chosen column set. That
		/// set holds three fixed columns plus each package column found in
		/// ImportUpdateColumn.QH360Column.PlanColumn. Validation, local status merging and the SQL
		/// update all use this same set, so columns outside it keep their stored values. The plan
		/// is then recorded in planIdList, in the edit status and under its name via SetPlan.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel UpdatePlan(ImportPackageModel importModel, DbConnection connection, TreeEditStatusFactory treeEditStatusFactory, MPlan newPlan, MPlan repeatPlan)
		{
			ImportReportModel result = new ImportReportModel();
			result.DataType = EDataType.Plan;
			result.isError = false;
			try
			{
				// A package column already in the fixed three is added again, so the list can hold
				// duplicates.
				List<string> updateColumns = new List<string>
				{
					ResourceStrings.Messages.GetString(19150),
					ResourceStrings.Messages.GetString(19160),
					ResourceStrings.Messages.GetString(27668)
				};
				foreach (ImportDataModel importDataModel in importModel.Package)
				{
					if (ImportUpdateColumn.QH360Column.PlanColumn.ContainsKey(importDataModel.Column))
					{
						updateColumns.Add(importDataModel.Column);
					}
				}
				// The update command is built once per data type, using the column list of the
				// first call. Later calls reuse that command.
				DbCommand updateCommand = null;
				if (updateCommands.ContainsKey(EDataType.Plan))
				{
					updateCommand = updateCommands[EDataType.Plan];
				}
				else
				{
					// The command is built with id 0L. The UUID is bound per row further down.
					updateCommand = DalFactory.EditorDB.Plan.GetUpdateCommand(connection, 0L, updateColumns.ToArray());
					updateCommands[EDataType.Plan] = updateCommand;
				}
				DbCommand defaultTagCommand = null;
				if (defaultTagCommands.ContainsKey(EDataType.Plan))
				{
					defaultTagCommand = defaultTagCommands[EDataType.Plan];
				}
				else
				{
					defaultTagCommand = DalFactory.EditorDB.Plan.GetDefaultTagCommand(connection, 0L);
					defaultTagCommands[EDataType.Plan] = defaultTagCommand;
				}
				// Copying UUID, ID and Tag from the matched plan makes the update hit the existing
				// row and keep its tag state.
				newPlan.UUID = repeatPlan.UUID;
				newPlan.Tag = repeatPlan.Tag;
				newPlan.ID = repeatPlan.ID;
				// Passing updateColumns limits validation to the columns being written.
				List<ValidResult> validList = BPlan.ToValid(taskCommand.Key, newPlan, updateColumns, true);
				List<LocalStatusModel> statusList = null;
				if (validList != null && validList.Count > 0)
				{
					statusList = new List<LocalStatusModel>();
					foreach (ValidResult valid in validList)
					{
						LocalStatusModel localStatus = new LocalStatusModel();
						localStatus.ColumnName = valid.ColumnName;
						localStatus.ErrorCode = valid.ErrorCode;
						statusList.Add(localStatus);
					}
				}
				// The stored statuses come from the existing row's LocalStatus JSON and may
				// deserialize to null.
				List<LocalStatusModel> oldStatusList = JsonHelper.Deserialize<List<LocalStatusModel>>(repeatPlan.LocalStatus);
				if (statusList != null && statusList.Count > 0)
				{
					if (oldStatusList == null)
					{
						oldStatusList = new List<LocalStatusModel>();
					}
					else
					{
						// Old statuses for the columns being rewritten are dropped before the new
						// ones are added. Statuses for untouched columns survive. Example: old
						// [{A,e1},{B,e2}], A being updated and the new check giving {A,e3},
						// results in [{B,e2},{A,e3}].
						oldStatusList.RemoveAll((LocalStatusModel ma) => updateColumns.Contains(ma.ColumnName));
					}
					oldStatusList.AddRange(statusList);
				}
				else if (oldStatusList != null)
				{
					// With no new failures, old statuses for the rewritten columns are still
					// cleared, so fixed values lose their earlier errors.
					oldStatusList.RemoveAll((LocalStatusModel ma) => updateColumns.Contains(ma.ColumnName));
				}
				// An empty or missing list is stored as an empty string rather than as a JSON
				// empty array.
				if (oldStatusList == null || oldStatusList.Count == 0)
				{
					newPlan.LocalStatus = "";
				}
				else
				{
					newPlan.LocalStatus = JsonHelper.SerializeObject(oldStatusList);
				}
				// Only a Default tag becomes Update. Any other tag on the matched plan is kept.
				if (newPlan.Tag == ETagType.Default)
				{
					newPlan.Tag = ETagType.Update;
				}
				this.planIdList.Add(newPlan.UUID);
				// The UUID is bound first, then only the update columns' values from newPlan.
				DalFactory.EditorDB.Plan.SetParameter(updateCommand, ResourceStrings.Messages.GetString(12488), newPlan.UUID);
				DalFactory.EditorDB.Plan.SetParameter(updateCommand, newPlan, updateColumns.ToArray());
				DalFactory.EditorDB.Plan.ExecuteNonQuery(updateCommand);
				// The default-tag command runs only while IgnoreTagCheck is 0.
				if (EditorConfig.IgnoreTagCheck == 0)
				{
					DalFactory.EditorDB.Plan.SetParameter(defaultTagCommand, ResourceStrings.Messages.GetString(12488), newPlan.UUID);
					DalFactory.EditorDB.Plan.ExecuteNonQuery(defaultTagCommand);
				}
				treeEditStatusFactory.Add(EDataType.Plan, -1L);
				SetPlan(newPlan.Name, newPlan);
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				result.isError = true;
				result.ErrorData = GetError(importModel.Line, null, null, ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Inserts a new plan. Defaults are applied before the repeat key and backup fields are
		/// recomputed, so both reflect the defaulted values. Validation covers all columns, because
		/// the column list is null. A plan that fails validation is still inserted, with its
		/// failures stored as LocalStatus JSON. After the insert the plan is registered in
		/// planIdMap, the grid index, the tree and the edit status, and by name via SetPlan.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel AddPlan(ImportPackageModel importModel, DbConnection connection, GridIndexFactory GridIndexFactory, TreeNodeFactory treeNodeFactory, TreeEditStatusFactory treeEditStatusFactory, MPlan newPlan, MPlan repeatPlan)
		{
			ImportReportModel result = new ImportReportModel();
			result.DataType = EDataType.Plan;
			result.isError = false;
			try
			{
				BPlan.SetAddDefault(taskCommand.Key, newPlan);
				BPlan.UpdateRepeat(newPlan);
				BPlan.UpdateBak(newPlan);
				List<ValidResult> validList = BPlan.ToValid(taskCommand.Key, newPlan, null, true);
				List<LocalStatusModel> statusList = null;
				if (validList != null && validList.Count > 0)
				{
					statusList = new List<LocalStatusModel>();
					foreach (ValidResult valid in validList)
					{
						LocalStatusModel localStatus = new LocalStatusModel();
						localStatus.ColumnName = valid.ColumnName;
						localStatus.ErrorCode = valid.ErrorCode;
						statusList.Add(localStatus);
					}
				}
				if (statusList == null || statusList.Count == 0)
				{
					newPlan.LocalStatus = "";
				}
				else
				{
					newPlan.LocalStatus = JsonHelper.SerializeObject(statusList);
				}
				// The insert command is cached per data type and reused for later rows on the same
				// connection.
				DbCommand insertCommand = null;
				if (insertCommands.ContainsKey(EDataType.Plan))
				{
					insertCommand = insertCommands[EDataType.Plan];
				}
				else
				{
					insertCommand = DalFactory.EditorDB.Plan.GetInsertCommand(connection);
					insertCommands[EDataType.Plan] = insertCommand;
				}
				DalFactory.EditorDB.Plan.SetParameter(insertCommand, newPlan);
				DalFactory.EditorDB.Plan.ExecuteNonQuery(insertCommand);
				// Id -1 is used here and in the grid, tree and edit-status calls below, since no
				// database id is read back after the insert.
				this.planIdMap[-1L] = -1L;
				GridIndexFactory.Add(EDataType.Plan, -1L, newPlan.UUID);
				// The tree node is added under parent 0, with the plan's name and pause state.
				treeNodeFactory.Add(EDataType.Plan, -1L, newPlan.UUID, 0L, newPlan.Name, newPlan.Pause);
				treeEditStatusFactory.Add(EDataType.Plan, -1L);
				SetPlan(newPlan.Name, newPlan);
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				result.isError = true;
				result.ErrorData = GetError(importModel.Line, null, null, ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Handles one group row, scoped to its parent plan. If GetPlan finds no plan for
		/// ParentPlanName, or the package is empty, the row is skipped with a non-error report.
		/// Otherwise the insert-or-update choice matches DealPlan. The lookup includes the plan's
		/// UUID, so a group with the same repeat key under another plan is not matched. The parent
		/// plan is passed on to UpdateGroup or InsertGroup.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel DealGroup(DbConnection connection, GridIndexFactory GridIndexFactory, TreeNodeFactory treeNodeFactory, TreeEditStatusFactory treeEditStatusFactory, ImportPackageModel importModel)
		{
			ImportReportModel result = new ImportReportModel();
			result.DataType = EDataType.Group;
			result.isError = false;
			try
			{
				// The plan is resolved before the empty-package check, so GetPlan runs even for
				// empty packages.
				MPlan planModel = GetPlan(importModel.ParentPlanName);
				if (importModel.Package == null || importModel.Package.Count == 0 || planModel == null)
				{
					return result;
				}
				MGroup parseGroup = new MGroup();
				result = ParseGroup(importModel, out parseGroup);
				if (result.isError)
				{
					return result;
				}
				// The group's repeat key must be set before GetByRepeat, which matches on it
				// within the plan.
				BGroup.UpdateRepeat(parseGroup);
				MGroup repeatGroup = null;
				repeatGroup = BGroup.GetByRepeat(taskCommand.Key, planModel.UUID, parseGroup.Repeat, new string[]
				{
					ResourceStrings.Messages.GetString(12488),
					ResourceStrings.Messages.GetString(21694),
					ResourceStrings.Messages.GetString(19130),
					ResourceStrings.Messages.GetString(21660),
					ResourceStrings.Messages.GetString(19308),
					ResourceStrings.Messages.GetString(19150),
					ResourceStrings.Messages.GetString(19160)
				});
				if (repeatGroup != null)
				{
					if (importSelectResult.Setting.ImportOpt == ImportOperat.Update || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
					{
						result = UpdateGroup(importModel, connection, treeEditStatusFactory, parseGroup, repeatGroup, planModel);
					}
				}
				else
				{
					if (importSelectResult.Setting.ImportOpt == ImportOperat.Insert || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
					{
						result = InsertGroup(importModel, connection, GridIndexFactory, treeNodeFactory, treeEditStatusFactory, parseGroup, repeatGroup, planModel);
					}
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				result.isError = true;
				result.ErrorData = GetError(importModel.Line, null, null, ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Fills an MGroup from the row's cells using the same rules as ParsePlan. Recognised
		/// columns are name, pause, price and the two negative keyword sets. Unknown or null
		/// columns are ignored, a repeated column overwrites the earlier value, and the first
		/// failed check returns an error report with the package line, cell title and data.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel ParseGroup(ImportPackageModel group, out MGroup newGroup)
		{
			ImportReportModel result = new ImportReportModel();
			result.DataType = EDataType.Group;
			result.isError = false;
			// Set before the try, so the out group is available on every return path.
			newGroup = new MGroup();
			ImportReportModel result2;
			try
			{
				foreach (ImportDataModel importModel in group.Package)
				{
					string column;
					if ((column = importModel.Column) != null)
					{
						EPause pause;
						double price;
						string nagetive;
						string nagetiveEx;
						if (column == ResourceStrings.Messages.GetString(19308))
						{
							newGroup.Name = importModel.Data;
						}
						else if (column == ResourceStrings.Messages.GetString(23806))
						{
							if (importHelper.IsPause(importModel.Data, out pause))
							{
								newGroup.Pause = pause;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(group.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(24220))
						{
							// Price goes through the IsPrice check here, while plans use IsBudget
							// and IsPriceRatio for their numeric fields.
							if (importHelper.IsPrice(importModel.Data, out price))
							{
								newGroup.Price = price;
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(group.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(24148))
						{
							if (importHelper.IsKeywords(taskCommand.Key, importModel.Data, out nagetive))
							{
								newGroup.Negative = nagetive;
								newGroup.NegativeCount = importHelper.GetNegativeCount(nagetive);
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(group.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
						else if (column == ResourceStrings.Messages.GetString(24190))
						{
							if (importHelper.IsKeywords(taskCommand.Key, importModel.Data, out nagetiveEx))
							{
								newGroup.ExactNegative = nagetiveEx;
								newGroup.ExactNegativeCount = importHelper.GetNegativeCount(nagetiveEx);
							}
							else
							{
								result.isError = true;
								result.ErrorData = GetError(group.Line, importModel.Title, importModel.Data, ResourceStrings.Messages.GetString(27782));
								return result;
							}
						}
					}
				}
				// As in ParsePlan, result2 carries the report out on both paths.
				result2 = result;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				result.isError = true;
				result.ErrorData = GetError(group.Line, null, null, ex.Message);
				result2 = result;
			}
			return result2;
		}
	}
}
