/*
 * Imports CSV rows for links and lists records into the editor database, inserting new rows or
 * updating existing ones, as one part of a partial import class. For a lists row, ImportPackage
 * finds the parent group and builds an MLists from the row's columns through FillListFields. It
 * then computes the repeat key, looks up a matching record unless the group is tagged Add, and
 * hands off to one of two ImportLists overloads. ImportLinks inserts a links record and
 * UpdateLinks rewrites selected columns of a stored one. Prepared DbCommands are cached per data
 * type in the insertCommands, updateCommands and defaultTagCommands dictionaries, so the first
 * call for a type creates the command on that call's connection and later calls reuse it.
 * Validation failures are stored as JSON in LocalStatus, and every method logs exceptions and
 * returns an error report carrying the package line instead of rethrowing.
 */
using Bootstrap2;
using CsvHelper;
using Editor.BLL;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Pro.Common;
using System;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using System.IO;
using Editor.Domain.Common.Import;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace Editor.BLL.ImportExport.Import
{
	public partial class CsvImportQH360
	{
		/// <summary>
		/// Inserts one new links record under the given group and returns a report that is an error
		/// only when an exception was caught.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private ImportReportModel ImportLinks(ImportPackageModel package, DbConnection connection, GridIndexFactory gridIndexFactory, TreeEditStatusFactory treeEditStatusFactory, MLinks links, MGroup group)
		{
			ImportReportModel report = new ImportReportModel();
			report.DataType = EDataType.Links;
			report.isError = false;

			try
			{
				// Defaults are applied first and the plan and group keys after them, so the record
				// is always attached to the given group whatever the defaults set.
				BLinks.SetAddDefault(taskCommand.Key, links);
				links.PlanUUID = group.PlanUUID;
				links.PlanID = group.PlanID;
				links.GroupUUID = group.UUID;
				links.GroupID = group.ID;

				// Both calls run before ToValid, so validation sees any fields they change.
				BLinks.UpdateRepeat(links);
				BLinks.UpdateBak(links);

				// Each failed check becomes one LocalStatusModel; for example, failures on two
				// columns give a two-entry JSON array, and no failures leave LocalStatus as an
				// empty string rather than null or "[]".
				List<ValidResult> validResults = BLinks.ToValid(taskCommand.Key, links);
				List<LocalStatusModel> statusList = null;
				if (validResults != null && validResults.Count > 0)
				{
					statusList = new List<LocalStatusModel>();
					foreach (ValidResult validResult in validResults)
					{
						LocalStatusModel status = new LocalStatusModel();
						status.ColumnName = validResult.ColumnName;
						status.ErrorCode = validResult.ErrorCode;
						statusList.Add(status);
					}
				}

				if (statusList == null || statusList.Count == 0)
				{
					links.LocalStatus = "";
				}
				else
				{
					links.LocalStatus = JsonHelper.SerializeObject(statusList);
				}

				// The insert command is built once per data type and reused for later rows, with
				// only its parameter values replaced on each call.
				DbCommand insertCommand = null;
				if (insertCommands.ContainsKey(EDataType.Links))
				{
					insertCommand = insertCommands[EDataType.Links];
				}
				else
				{
					insertCommand = DalFactory.EditorDB.Links.GetInsertCommand(connection);
					insertCommands[EDataType.Links] = insertCommand;
				}

				DalFactory.EditorDB.Links.SetParameter(insertCommand, links);
				DalFactory.EditorDB.Links.ExecuteNonQuery(insertCommand);

				// The group UUID is stored as both key and value, so many rows in one group leave
				// a single entry.
				columnIdMap[links.GroupUUID] = links.GroupUUID;
				// The new record's UUID is registered under its group in the grid index, and the
				// group is marked as edited in the tree status.
				gridIndexFactory.Add(EDataType.Links, group.UUID, links.UUID);
				treeEditStatusFactory.Add(EDataType.Links, group.UUID);

				return report;
			}
			catch (Exception e)
			{
				// The exception is not rethrown; the report carries the package line and the
				// exception message.
				ServiceLocator.GetLogParent().Print.Error(e);
				report.isError = true;
				report.ErrorData = GetError(package.Line, null, null, e.Message);
				return report;
			}
		}

		/// <summary>
		/// Overwrites an existing links record with the row's values, limited to Url1, Tag,
		/// LocalStatus and any row column listed in the QH360 links update map.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private ImportReportModel UpdateLinks(ImportPackageModel package, DbConnection connection, TreeEditStatusFactory treeEditStatusFactory, MLinks links, MLinks existingLinks, MGroup group)
		{
			ImportReportModel report = new ImportReportModel();
			report.DataType = EDataType.Links;
			report.isError = false;

			try
			{
				DbCommand updateCommand = null;
				List<string> _UpdateColumns = new List<string>()
				{
					JW_Links.Url1,
					JW_Links.Tag,
					JW_Links.LocalStatus
				};

				foreach (ImportDataModel importData in package.Package)
				{
					if (ImportUpdateColumn.QH360Column.LinksColumn.ContainsKey(importData.Column))
					{
						_UpdateColumns.Add(importData.Column);
					}
				}

				// The update command and the default-tag command are each created once per data
				// type, using the column list and connection of the call that creates them.
				DbCommand defaultTagCommand = null;
				if (updateCommands.ContainsKey(EDataType.Links))
				{
					updateCommand = updateCommands[EDataType.Links];
				}
				else
				{
					updateCommand = DalFactory.EditorDB.Links.GetUpdateCommand(connection, 0, _UpdateColumns.ToArray());
					updateCommands[EDataType.Links] = updateCommand;
				}

				if (defaultTagCommands.ContainsKey(EDataType.Links))
				{
					defaultTagCommand = defaultTagCommands[EDataType.Links];
				}
				else
				{
					defaultTagCommand = DalFactory.EditorDB.Links.GetDefaultTagCommand(connection, 0);
					defaultTagCommands[EDataType.Links] = defaultTagCommand;
				}

				// UUID and Tag are taken from the stored record, so the update targets that row
				// and the tag change below starts from the stored tag.
				links.UUID = existingLinks.UUID;
				links.Tag = existingLinks.Tag;

				List<ValidResult> validResults = BLinks.ToValid(taskCommand.Key, links);
				List<LocalStatusModel> newStatusList = null;
				if (validResults != null && validResults.Count > 0)
				{
					newStatusList = new List<LocalStatusModel>();
					foreach (ValidResult validResult in validResults)
					{
						LocalStatusModel status = new LocalStatusModel();
						status.ColumnName = validResult.ColumnName;
						status.ErrorCode = validResult.ErrorCode;
						newStatusList.Add(status);
					}
				}

				// Stored status entries are merged with the new ones. Entries for columns in the
				// update list are dropped and new results appended, while entries for other
				// columns stay. For example, stored Title1 and Url1 errors with Url1 updated and
				// now valid leave only the Title1 entry.
				List<LocalStatusModel> statusList = JsonHelper.Deserialize<List<LocalStatusModel>>(existingLinks.LocalStatus);
				if (newStatusList != null && newStatusList.Count > 0)
				{
					if (statusList == null)
					{
						statusList = new List<LocalStatusModel>();
					}
					else
					{
						statusList.RemoveAll(status => _UpdateColumns.Contains(status.ColumnName));
					}

					statusList.AddRange(newStatusList);
				}
				else if (statusList != null)
				{
					statusList.RemoveAll(status => _UpdateColumns.Contains(status.ColumnName));
				}

				if (statusList == null || statusList.Count == 0)
				{
					links.LocalStatus = "";
				}
				else
				{
					links.LocalStatus = JsonHelper.SerializeObject(statusList);
				}

				// Only a Default tag becomes Update; any other stored tag is written back
				// unchanged.
				if (links.Tag == ETagType.Default)
				{
					links.Tag = ETagType.Update;
				}

				// The updated UUID is recorded in columnIdList before the write.
				columnIdList.Add(links.UUID);
				// The UUID is bound on its own, then the listed columns are bound from the links
				// values.
				DalFactory.EditorDB.Links.SetParameter(updateCommand, JW_Links.UUID, links.UUID);
				DalFactory.EditorDB.Links.SetParameter(updateCommand, links, _UpdateColumns.ToArray());
				DalFactory.EditorDB.Links.ExecuteNonQuery(updateCommand);

				// The default-tag command runs for the same UUID only when
				// EditorConfig.IgnoreTagCheck is 0.
				if (EditorConfig.IgnoreTagCheck == 0)
				{
					DalFactory.EditorDB.Links.SetParameter(defaultTagCommand, JW_Links.UUID, links.UUID);
					DalFactory.EditorDB.Links.ExecuteNonQuery(defaultTagCommand);
				}

				treeEditStatusFactory.Add(EDataType.Links, group.UUID);

				return report;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				report.isError = true;
				report.ErrorData = GetError(package.Line, null, null, e.Message);
				return report;
			}
		}

		/// <summary>
		/// Handles one CSV row for a lists record. An empty row or a group not found by plan and
		/// group name returns a report with isError false, so the row is skipped without an error.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private ImportReportModel ImportPackage(DbConnection connection, GridIndexFactory gridIndexFactory, TreeEditStatusFactory treeEditStatusFactory, ImportPackageModel package)
		{
			ImportReportModel report = new ImportReportModel();
			report.DataType = EDataType.Lists;
			report.isError = false;

			try
			{
				MGroup group = GetGroup(package.ParentPlanName, package.ParentGroupName);
				if (package.Package == null || package.Package.Count == 0 || group == null)
				{
					return report;
				}

				MLists lists = new MLists();
				// The out parameter replaces the MLists created just above, and a mapping error
				// ends the row before any database access.
				report = FillListFields(package, out lists);
				if (report.isError == true)
				{
					return report;
				}

				// The repeat key must be set before the lookup, because GetByRepeat matches on
				// lists.Repeat within the group.
				BLists.UpdateRepeat(lists);
				MLists existingLists = null;
				// A group tagged Add skips the lookup, so its rows always take the insert path.
				if (group.Tag == ETagType.Add)
				{
					existingLists = null;
				}
				else
				{
					// Only UUID, Tag and LocalStatus of the match are read, which is all the
					// update path needs from the stored record.
					existingLists = BLists.GetByRepeat(taskCommand.Key, group.PlanUUID, group.UUID, lists.Repeat, JW_Lists.UUID, JW_Lists.Tag, JW_Lists.LocalStatus);
				}

				// The update overload runs only when a match exists and the FengwuOpt setting is
				// FengwuOperat.Add; in every other case the row is inserted, even when a match was
				// found.
				if (existingLists != null && importSelectResult.Setting.FengwuOpt == FengwuOperat.Add)
				{
					report = ImportLists(package, connection, treeEditStatusFactory, lists, existingLists, group);
				}
				else
				{
					report = ImportLists(package, connection, gridIndexFactory, treeEditStatusFactory, lists, group);
				}

				return report;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				report.isError = true;
				report.ErrorData = GetError(package.Line, null, null, e.Message);
				return report;
			}
		}

		/// <summary>
		/// Copies each column of the row into the matching MLists field across the six numbered
		/// sets of title, description, text, URL and click title, plus Pause. Unknown columns are
		/// ignored, and a repeated column keeps its last value.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private ImportReportModel FillListFields(ImportPackageModel package, out MLists lists)
		{
			lists = new MLists();
			ImportReportModel report = new ImportReportModel();
			report.DataType = EDataType.Lists;
			report.isError = false;

			try
			{
				foreach (ImportDataModel importData in package.Package)
				{
					string column = importData.Column;
					switch (column)
					{
						case JW_Lists.Title1:
							{
								lists.Title1 = importData.Data;
								break;
							}
						case JW_Lists.Description1:
							{
								lists.Description1 = importData.Data;
								break;
							}
						case JW_Lists.Text1:
							{
								lists.Text1 = importData.Data;
								break;
							}
						case JW_Lists.Url1:
							{
								// UrlCheck takes the value by ref, so whatever it leaves in url is
								// what gets stored.
								string url = importData.Data;
								UrlCheck(ref url);
								lists.Url1 = url;
								break;
							}
						case JW_Lists.ClickTitle1:
							{
								lists.ClickTitle1 = importData.Data;
								break;
							}
						case JW_Lists.Title2:
							{
								lists.Title2 = importData.Data;
								break;
							}
						case JW_Lists.Description2:
							{
								lists.Description2 = importData.Data;
								break;
							}
						case JW_Lists.Text2:
							{
								lists.Text2 = importData.Data;
								break;
							}
						case JW_Lists.Url2:
							{
								string url = importData.Data;
								UrlCheck(ref url);
								lists.Url2 = url;
								break;
							}
						case JW_Lists.ClickTitle2:
							{
								lists.ClickTitle2 = importData.Data;
								break;
							}
						case JW_Lists.Title3:
							{
								lists.Title3 = importData.Data;
								break;
							}
						case JW_Lists.Description3:
							{
								lists.Description3 = importData.Data;
								break;
							}
						case JW_Lists.Text3:
							{
								lists.Text3 = importData.Data;
								break;
							}
						case JW_Lists.Url3:
							{
								string url = importData.Data;
								UrlCheck(ref url);
								lists.Url3 = url;
								break;
							}
						case JW_Lists.ClickTitle3:
							{
								lists.ClickTitle3 = importData.Data;
								break;
							}
						case JW_Lists.Title4:
							{
								lists.Title4 = importData.Data;
								break;
							}
						case JW_Lists.Description4:
							{
								lists.Description4 = importData.Data;
								break;
							}
						case JW_Lists.Text4:
							{
								lists.Text4 = importData.Data;
								break;
							}
						case JW_Lists.Url4:
							{
								string url = importData.Data;
								UrlCheck(ref url);
								lists.Url4 = url;
								break;
							}
						case JW_Lists.ClickTitle4:
							{
								lists.ClickTitle4 = importData.Data;
								break;
							}
						case JW_Lists.Title5:
							{
								lists.Title5 = importData.Data;
								break;
							}
						case JW_Lists.Description5:
							{
								lists.Description5 = importData.Data;
								break;
							}
						case JW_Lists.Text5:
							{
								lists.Text5 = importData.Data;
								break;
							}
						case JW_Lists.Url5:
							{
								string url = importData.Data;
								UrlCheck(ref url);
								lists.Url5 = url;
								break;
							}
						case JW_Lists.ClickTitle5:
							{
								lists.ClickTitle5 = importData.Data;
								break;
							}
						case JW_Lists.Title6:
							{
								lists.Title6 = importData.Data;
								break;
							}
						case JW_Lists.Description6:
							{
								lists.Description6 = importData.Data;
								break;
							}
						case JW_Lists.Text6:
							{
								lists.Text6 = importData.Data;
								break;
							}
						case JW_Lists.Url6:
							{
								string url = importData.Data;
								UrlCheck(ref url);
								lists.Url6 = url;
								break;
							}
						case JW_Lists.ClickTitle6:
							{
								lists.ClickTitle6 = importData.Data;
								break;
							}
						case JW_Lists.Pause:
							{
								EPause pause;
								// An unrecognised pause value stops the mapping at once with a
								// report naming the column title and value; fields mapped before
								// it remain set on the out object.
								if (importHelper.IsPause(importData.Data, out pause) == true)
								{
									lists.Pause = pause;
								}
								else
								{
									report.isError = true;
									report.ErrorData = GetError(package.Line, importData.Title, importData.Data, "无法识别暂停类型");
									return report;
								}
								break;
							}
					}
				}

				return report;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				report.isError = true;
				report.ErrorData = GetError(package.Line, null, null, ex.Message);
				return report;
			}
		}

		/// <summary>
		/// Inserts one new lists record under the given group, following the same steps as
		/// ImportLinks.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		private ImportReportModel ImportLists(ImportPackageModel package, DbConnection connection, GridIndexFactory gridIndexFactory, TreeEditStatusFactory treeEditStatusFactory, MLists lists, MGroup group)
		{
			ImportReportModel report = new ImportReportModel();
			report.DataType = EDataType.Lists;
			report.isError = false;

			try
			{
				BLists.SetAddDefault(taskCommand.Key, lists);
				lists.PlanUUID = group.PlanUUID;
				lists.PlanID = group.PlanID;
				lists.GroupUUID = group.UUID;
				lists.GroupID = group.ID;

				// Repeat is computed again after defaults and group keys are set, although
				// ImportPackage already computed it for the lookup.
				BLists.UpdateRepeat(lists);

				BLists.UpdateBak(lists);

				// As with links, an empty validation result gives an empty LocalStatus, and each
				// failure becomes one JSON entry.
				List<ValidResult> validResults = BLists.ToValid(taskCommand.Key, lists);
				List<LocalStatusModel> statusList = null;
				if (validResults != null && validResults.Count > 0)
				{
					statusList = new List<LocalStatusModel>();
					foreach (ValidResult validResult in validResults)
					{
						LocalStatusModel status = new LocalStatusModel();
						status.ColumnName = validResult.ColumnName;
						status.ErrorCode = validResult.ErrorCode;
						statusList.Add(status);
					}
				}

				if (statusList == null || statusList.Count == 0)
				{
					lists.LocalStatus = "";
				}
				else
				{
					lists.LocalStatus = JsonHelper.SerializeObject(statusList);
				}

				// Lists have their own cached insert command, separate from the links one, under
				// EDataType.Lists.
				DbCommand insertCommand = null;
				if (insertCommands.ContainsKey(EDataType.Lists))
				{
					insertCommand = insertCommands[EDataType.Lists];
				}
				else
				{
					insertCommand = DalFactory.EditorDB.Lists.GetInsertCommand(connection);
					insertCommands[EDataType.Lists] = insertCommand;
				}

				DalFactory.EditorDB.Lists.SetParameter(insertCommand, lists);
				DalFactory.EditorDB.Lists.ExecuteNonQuery(insertCommand);

				// titleIdMap gets the group UUID as both key and value, just as columnIdMap does
				// for links.
				titleIdMap[lists.GroupUUID] = lists.GroupUUID;
				gridIndexFactory.Add(EDataType.Lists, group.UUID, lists.UUID);
				treeEditStatusFactory.Add(EDataType.Lists, group.UUID);

				return report;
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
				report.isError = true;
				report.ErrorData = GetError(package.Line, null, null, e.Message);
				return report;
			}
		}
	}
}
