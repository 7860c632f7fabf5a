/*
 * Imports idea and phone rows from a CSV package into the local SQLite editor database under an
 * existing plan and group. ImportIdea and ImportPhone first resolve the parent group, then map the
 * package's column/value pairs onto a fresh model and compute its Repeat key. Unless the group is
 * itself newly added, they look up an existing row by that key and then insert or update it,
 * depending on the configured import operation. Prepared commands are cached per data type in the
 * shared insertCommands, updateCommands and defaultTagCommands dictionaries and reused across
 * rows. Validation errors are stored as JSON in LocalStatus, and touched groups are reported to
 * the tag factories.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Editor.DalSQLite.Basic;
using System.Data.Common;
using Editor.BLL.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Pro.Common;
using Uint = System.UInt64;
using Editor.BLL.Factory;
using CsvHelper;
using System.Text;
using Bootstrap2;

namespace Editor.BLL.ImportExport.Import
{
	/// <summary>
	/// 导入报告到sqlite
	/// </summary>
	public partial class CsvImportQH360
	{
		/// <summary>
		/// 导入创意
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel ImportIdea(DbConnection conn, GridIndexFactory indexTagFactory, TreeEditStatusFactory editTagFactory, ImportPackageModel p)
		{
			// The result starts as a non-error report, so rows that are skipped (no group, empty
			// package, or an operation that excludes this case) come back as success.
			ImportReportModel res = new ImportReportModel();
			res.DataType = EDataType.Idea;
			res.isError = false;
			try
			{
				// Resolves the parent group from the plan and group names in the row; without it
				// the row is silently skipped.
				MGroup _mg = GetGroup(p.ParentPlanName, p.ParentGroupName);
				if (p.Package == null || p.Package.Count == 0 || _mg == null)
				{
					return res;
				}
				MIdea _imp_m = new MIdea();
				// MapIdeaFields replaces res, so a mapping error returns its line-specific error
				// unchanged.
				res = MapIdeaFields(p, out _imp_m);
				if (res.isError)
				{
					return res;
				}
				// Repeat must be computed before the lookup below, because GetByRepeat matches
				// existing rows on this value.
				BIdea.UpdateRepeat(_imp_m);
				MIdea _old_m = null;
				// A group tagged Add is new in this session, so it cannot yet hold a stored idea;
				// the database lookup is skipped and the row is treated as an insert.
				if (_mg.Tag == ETagType.Add)
				{
					_old_m = null;
				}
				else
				{
					// Only UUID, PlanUUID, GroupUUID, Tag and LocalStatus are fetched, which are
					// the fields UpdateIdea reads from the existing row.
					_old_m = BIdea.GetByRepeat(taskCommand.Key, _mg.PlanUUID, _mg.UUID
						, _imp_m.Repeat
						, new string[] { JW_Idea.UUID, JW_Idea.PlanUUID, JW_Idea.GroupUUID, JW_Idea.Tag, JW_Idea.LocalStatus });
				}
				if (_old_m == null)
				{//添加
					// With ImportOpt set to Update only, a row with no match is dropped and
					// returns the empty success report.
					if (importSelectResult.Setting.ImportOpt == ImportOperat.Insert || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
					{
						res = InsertIdea(p, conn, indexTagFactory, editTagFactory, _imp_m, _old_m, _mg);
						return res;
					}
				}
				else
				{//更新
					// Likewise, with ImportOpt set to Insert only, a matching row is left
					// untouched.
					if (importSelectResult.Setting.ImportOpt == ImportOperat.Update || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
					{
						res = UpdateIdea(p, conn, editTagFactory, _imp_m, _old_m, _mg);
						return res;
					}
				}
				// Reached when the import operation excludes the insert or update case that
				// applies.
				return res;
			}
			catch (Exception ex)
			{
				// Any exception becomes a per-row error tied to p.Line, so one bad row does not
				// abort the whole import.
				ServiceLocator.GetLogParent().Print.Error(ex);
				res.isError = true;
				res.ErrorData = GetError(p.Line, null, null, ex.Message);
				return res;
			}
		}

		/// <summary>
		/// 转换MIdea
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel MapIdeaFields(Domain.Common.Import.ImportPackageModel p, out MIdea m)
		{
			ImportReportModel res = new ImportReportModel();
			res.DataType = EDataType.Idea;
			res.isError = false;
			// m is assigned before the try so the out parameter is always set, even when an error
			// report is returned.
			m = new MIdea();
			try
			{
				// Each package item is routed by comparing its column name with localized header
				// strings; unrecognised columns are ignored.
				foreach (var item in p.Package)
				{
					string column = item.Column;
					if (column == StringTable.StringTable.GetString(19294))
					{
						m.Title = item.Data;
					}
					else if (column == StringTable.StringTable.GetString(24504))
					{
						m.Desc1 = item.Data;
					}
					else if (column == StringTable.StringTable.GetString(24518))
					{
						// The second description is kept only when Desc2Opt is Reserve; otherwise
						// Desc2 stays at its default.
						if (importSelectResult.Setting.Desc2Opt == Desc2Operat.Reserve)
						{
							m.Desc2 = item.Data;
						}
					}
					else if (column == StringTable.StringTable.GetString(23806))
					{
						EPause _Status;
						// An unparsable pause value stops mapping at once and reports the row
						// line, the column title and the raw value.
						if (importHelper.IsPause(item.Data, out _Status))
						{
							m.Pause = _Status;
						}
						else
						{
							res.isError = true;
							res.ErrorData = GetError(p.Line, item.Title, item.Data, Define.DIC["ImportError"]);
							return res;
						}
					}
					else if (column == StringTable.StringTable.GetString(24484))
					{
						string visitUrl = item.Data;
						// The URL is passed by ref, so whatever UrlCheck leaves in the variable is
						// what gets stored.
						UrlCheck(ref visitUrl);
						m.VisitUrl = visitUrl;
					}
					else if (column == StringTable.StringTable.GetString(24556))
					{
						m.ShowUrl = item.Data;
					}
					else if (column == StringTable.StringTable.GetString(24594))
					{
						m.MobileShowUrl = item.Data;
					}
					else if (column == StringTable.StringTable.GetString(24374))
					{
						string mobileVisitUrl = item.Data;
						UrlCheck(ref mobileVisitUrl);
						m.MobileVisitUrl = mobileVisitUrl;
					}
				}
				// Reaching here means every recognised column mapped without error.
				return res;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				res.isError = true;
				res.ErrorData = GetError(p.Line, null, null, ex.Message);
				return res;
			}
		}

		/// <summary>
		/// 导入追加MIdea
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel InsertIdea(Domain.Common.Import.ImportPackageModel p
			, DbConnection conn
			, GridIndexFactory indexTagFactory
			, TreeEditStatusFactory editTagFactory
			, MIdea _imp_m
			, MIdea _old_m
			, MGroup _mg)
		{
			ImportReportModel res = new ImportReportModel();
			res.DataType = EDataType.Idea;
			res.isError = false;
			try
			{
				// Defaults are applied first, and the plan and group identifiers are copied from
				// the resolved group after that, so the defaults cannot overwrite them.
				BIdea.SetAddDefault(taskCommand.Key, _imp_m);
				_imp_m.PlanUUID = _mg.PlanUUID;
				_imp_m.PlanID = _mg.PlanID;
				_imp_m.GroupUUID = _mg.UUID;
				_imp_m.GroupID = _mg.ID;
				// Repeat and the backup fields are recomputed after the defaults and parent
				// identifiers are set, so they reflect the final model.
				BIdea.UpdateRepeat(_imp_m);
				BIdea.UpdateBak(_imp_m);
				// Passing null as the column list validates the new idea as a whole; each failure
				// becomes a ColumnName/ErrorCode entry.
				var validResults = BIdea.ToValid(taskCommand.Key, _imp_m, null, true);

				List<LocalStatusModel> errLocalStatus = null;
				if (validResults != null && validResults.Count > 0)
				{
					errLocalStatus = new List<LocalStatusModel>();
					foreach (var vr in validResults)
					{
						LocalStatusModel lsm = new LocalStatusModel();
						lsm.ColumnName = vr.ColumnName;
						lsm.ErrorCode = vr.ErrorCode;
						errLocalStatus.Add(lsm);
					}
				}
				// An empty string, rather than an empty JSON list, marks an idea with no
				// validation errors.
				if (errLocalStatus == null || errLocalStatus.Count == 0)
				{
					_imp_m.LocalStatus = "";
				}
				else
				{
					_imp_m.LocalStatus = JsonHelper.SerializeObject(errLocalStatus);
				}
				DbCommand addCommand = null;
				// The insert command is prepared once per connection and cached by data type;
				// later rows only rebind its parameters.
				if (insertCommands.ContainsKey(EDataType.Idea))
				{
					addCommand = insertCommands[EDataType.Idea];
				}
				else
				{
					addCommand = DalFactory.EditorDB.Idea.GetInsertCommand(conn);
					insertCommands[EDataType.Idea] = addCommand;
				}
				//添加
				DalFactory.EditorDB.Idea.SetParameter(addCommand, _imp_m);
				// The row is written even when validation failed, with the failures kept in
				// LocalStatus.
				DalFactory.EditorDB.Idea.ExecuteNonQuery(addCommand);
				ideaIdMap[_imp_m.GroupUUID] = _imp_m.GroupUUID;
				// Registers the new idea's UUID under its group in the grid index and marks the
				// group as edited.
				indexTagFactory.Add(EDataType.Idea, _mg.UUID, _imp_m.UUID);
				editTagFactory.Add(EDataType.Idea, _mg.UUID);
				return res;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				res.isError = true;
				res.ErrorData = GetError(p.Line, null, null, ex.Message);
				return res;
			}
		}

		/// <summary>
		/// 导入修改MIdea
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel UpdateIdea(Domain.Common.Import.ImportPackageModel p
			, DbConnection conn
			, TreeEditStatusFactory editTagFactory
			, MIdea _imp_m
			, MIdea _old_m
			, MGroup _mg)
		{
			ImportReportModel res = new ImportReportModel();
			res.DataType = EDataType.Idea;
			res.isError = false;
			try
			{
				DbCommand updateCommand = null;
				DbCommand updateDefTagCommand = null;
				#region 更新列

				// PlanUUID, GroupUUID and one further fixed column are always updated, plus every
				// package column listed in the QH360 idea column map.
				List<string> _UpdateColumns = new List<string>() { JW_Idea.PlanUUID, JW_Idea.GroupUUID, StringTable.StringTable.GetString(27668) };
				foreach (var item in p.Package)
				{
					// When Desc2Opt is Ignore, the second description column is left out, so the
					// stored value is not overwritten.
					if (item.Column == StringTable.StringTable.GetString(24518) && importSelectResult.Setting.Desc2Opt == Desc2Operat.Ignore)
					{
						continue;
					}
					// Only columns present in the QH360 idea update map are written; other package
					// columns never reach the UPDATE.
					if (ImportUpdateColumn.QH360Column.IdeaColumn.ContainsKey(item.Column))
					{
						_UpdateColumns.Add(item.Column);
					}
				}
				#endregion

				#region 准备Command
				// Built on first use from the current row's column list and cached by data type;
				// later ideas reuse the cached command.
				if (updateCommands.ContainsKey(EDataType.Idea))
				{
					updateCommand = updateCommands[EDataType.Idea];
				}
				else
				{
					updateCommand = DalFactory.EditorDB.Idea.GetUpdateCommand(conn, 0, _UpdateColumns.ToArray());
					updateCommands[EDataType.Idea] = updateCommand;
				}

				// The default-tag command is cached the same way and bound only by UUID.
				if (defaultTagCommands.ContainsKey(EDataType.Idea))
				{
					updateDefTagCommand = defaultTagCommands[EDataType.Idea];
				}
				else
				{
					updateDefTagCommand = DalFactory.EditorDB.Idea.GetDefaultTagCommand(conn, 0);
					defaultTagCommands[EDataType.Idea] = updateDefTagCommand;
				}
				#endregion
				#region 对象属性验证
				// The update targets the existing row's UUID, and the existing Tag is carried over
				// so a row still marked Add keeps that tag.
				_imp_m.UUID = _old_m.UUID;
				_imp_m.Tag = _old_m.Tag;
				// Validation is limited to the columns being updated.
				var validResults = BIdea.ToValid(taskCommand.Key, _imp_m, _UpdateColumns, true);

				List<LocalStatusModel> errLocalStatus = null;
				if (validResults != null && validResults.Count > 0)
				{
					errLocalStatus = new List<LocalStatusModel>();
					foreach (var vr in validResults)
					{
						LocalStatusModel lsm = new LocalStatusModel();
						lsm.ColumnName = vr.ColumnName;
						lsm.ErrorCode = vr.ErrorCode;
						errLocalStatus.Add(lsm);
					}
				}
				// Merges errors: stored entries for updated columns are replaced by this run's
				// results. Example: stored errors on X and Y, Y updated, new error on Z gives X
				// and Z.
				List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_old_m.LocalStatus);
				if (errLocalStatus != null && errLocalStatus.Count > 0)
				{
					if (localStatus == null)
					{
						localStatus = new List<LocalStatusModel>();
					}
					else
					{
						// Removes old entries for the columns being rewritten before adding their
						// new errors, so no duplicates remain.
						localStatus.RemoveAll(x => _UpdateColumns.Contains(x.ColumnName));
					}
					localStatus.AddRange(errLocalStatus);
				}
				else if (localStatus != null)
				{
					// With no new errors, updated columns are cleared of their old errors, while
					// errors on untouched columns are kept.
					localStatus.RemoveAll(x => _UpdateColumns.Contains(x.ColumnName));
				}
				if (localStatus == null || localStatus.Count == 0)
				{
					_imp_m.LocalStatus = "";
				}
				else
				{
					_imp_m.LocalStatus = JsonHelper.SerializeObject(localStatus);
				}
				// A Default tag becomes Update; Add or other tags are left as they are.
				if (_imp_m.Tag == ETagType.Default)
				{
					_imp_m.Tag = ETagType.Update;
				}
				#endregion
				#region 更新对象
				// Records the updated UUID in the shared idea list kept by the class.
				ideaIdList.Add(_imp_m.UUID);
				//更新
				DalFactory.EditorDB.Idea.SetParameter(updateCommand, JW_Idea.UUID, _imp_m.UUID);
				// The UUID is bound separately because the update command is keyed on it, and the
				// model values fill the update columns.
				DalFactory.EditorDB.Idea.SetParameter(updateCommand, _imp_m, _UpdateColumns.ToArray());
				DalFactory.EditorDB.Idea.ExecuteNonQuery(updateCommand);
				//默认签名无变化
				if (EditorConfig.IgnoreTagCheck == 0)
				{
					// Runs only when IgnoreTagCheck is 0; it executes the cached default-tag
					// command for this UUID after the update.
					DalFactory.EditorDB.Idea.SetParameter(updateDefTagCommand, JW_Idea.UUID, _imp_m.UUID);
					DalFactory.EditorDB.Idea.ExecuteNonQuery(updateDefTagCommand);
				}
				// Marks the parent group as edited; unlike an insert, the grid index is not
				// touched because the row already exists.
				editTagFactory.Add(EDataType.Idea, _mg.UUID);
				#endregion
				return res;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				res.isError = true;
				res.ErrorData = GetError(p.Line, null, null, ex.Message);
				return res;
			}
		}

		/// <summary>
		/// 处理电话号码
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel ImportPhone(DbConnection conn, GridIndexFactory indexTagFactory, TreeEditStatusFactory editTagFactory, ImportPackageModel p)
		{
			ImportReportModel res = new ImportReportModel();
			res.DataType = EDataType.Phone;
			res.isError = false;
			try
			{
				// Same flow as ImportIdea: resolve the group, map the fields, compute Repeat, look
				// up the existing row, then dispatch on ImportOpt.
				MGroup _mg = GetGroup(p.ParentPlanName, p.ParentGroupName);
				if (p.Package == null || p.Package.Count == 0 || _mg == null)
				{
					return res;
				}
				MPhone _imp_m = new MPhone();
				res = MapPhoneFields(p, out _imp_m);
				if (res.isError)
				{
					return res;
				}
				// Repeat is set before GetByRepeat so that a matching existing phone can be found.
				BPhone.UpdateRepeat(_imp_m);
				MPhone _old_m = null;
				if (_mg.Tag == ETagType.Add)
				{
					_old_m = null;
				}
				else
				{
					_old_m = BPhone.GetByRepeat(taskCommand.Key, _mg.PlanUUID, _mg.UUID
						, _imp_m.Repeat
						, new string[] { JW_Phone.UUID, JW_Phone.PlanUUID, JW_Phone.GroupUUID, JW_Phone.Tag, JW_Phone.LocalStatus });
				}
				if (_old_m == null)
				{//添加
					if (importSelectResult.Setting.ImportOpt == ImportOperat.Insert || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
					{
						// New phones go through the shared add routine, which takes the same
						// arguments as InsertIdea.
						res = CreateKeywordsAddSql(p, conn, indexTagFactory, editTagFactory, _imp_m, _old_m, _mg);
						return res;
					}
				}
				else
				{//更新
					if (importSelectResult.Setting.ImportOpt == ImportOperat.Update || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
					{
						res = UpdatePhone(p, conn, editTagFactory, _imp_m, _old_m, _mg);
						return res;
					}
				}
				return res;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				res.isError = true;
				res.ErrorData = GetError(p.Line, null, null, ex.Message);
				return res;
			}
		}

		/// <summary>
		/// 转换MPhone
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel MapPhoneFields(Domain.Common.Import.ImportPackageModel p, out MPhone m)
		{
			ImportReportModel res = new ImportReportModel();
			res.DataType = EDataType.Phone;
			res.isError = false;
			m = new MPhone();
			try
			{
				foreach (var item in p.Package)
				{
					// Phone columns are matched on the JW_Phone column constants rather than
					// localized headers; only Num and Pause are mapped.
					switch (item.Column)
					{
						case JW_Phone.Num:
							m.Num = item.Data;
							break;
						case JW_Phone.Pause:
							EPause _Status;
							if (importHelper.IsPause(item.Data, out _Status))
							{
								m.Pause = _Status;
							}
							else
							{
								res.isError = true;
								res.ErrorData = GetError(p.Line, item.Title, item.Data, Define.DIC["ImportError"]);
								return res;
							}
							break;
						// Any other column is ignored without an error.
						default:
							break;
					}
				}
				return res;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				res.isError = true;
				res.ErrorData = GetError(p.Line, null, null, ex.Message);
				return res;
			}
		}

		/// <summary>
		/// 导入修改MPhone
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ImportReportModel UpdatePhone(Domain.Common.Import.ImportPackageModel p
			, DbConnection conn
			, TreeEditStatusFactory editTagFactory
			, MPhone _imp_m
			, MPhone _old_m
			, MGroup _mg)
		{
			ImportReportModel res = new ImportReportModel();
			res.DataType = EDataType.Phone;
			res.isError = false;
			try
			{
				DbCommand updateCommand = null;
				DbCommand updateDefTagCommand = null;
				#region 更新列

				// The fixed update columns are PlanUUID, GroupUUID and Repeat, plus any package
				// column found in the QH360 phone column map.
				List<string> _UpdateColumns = new List<string>() { JW_Phone.PlanUUID, JW_Phone.GroupUUID, JW_Phone.Repeat };
				foreach (var item in p.Package)
				{
					if (ImportUpdateColumn.QH360Column.PhoneColumn.ContainsKey(item.Column))
					{
						_UpdateColumns.Add(item.Column);
					}
				}
				#endregion

				#region 准备Command
				// The first phone update builds and caches the command from its column list; later
				// rows reuse it.
				if (updateCommands.ContainsKey(EDataType.Phone))
				{
					updateCommand = updateCommands[EDataType.Phone];
				}
				else
				{
					updateCommand = DalFactory.EditorDB.Phone.GetUpdateCommand(conn, 0, _UpdateColumns.ToArray());
					updateCommands[EDataType.Phone] = updateCommand;
				}

				if (defaultTagCommands.ContainsKey(EDataType.Phone))
				{
					updateDefTagCommand = defaultTagCommands[EDataType.Phone];
				}
				else
				{
					updateDefTagCommand = DalFactory.EditorDB.Phone.GetDefaultTagCommand(conn, 0);
					defaultTagCommands[EDataType.Phone] = updateDefTagCommand;
				}
				#endregion
				#region 对象属性验证
				// Identity and Tag come from the stored row so the update targets it and the
				// existing tag state is preserved.
				_imp_m.UUID = _old_m.UUID;
				_imp_m.Tag = _old_m.Tag;
				var validResults = BPhone.ToValid(taskCommand.Key, _imp_m, _UpdateColumns, true);

				List<LocalStatusModel> errLocalStatus = null;
				if (validResults != null && validResults.Count > 0)
				{
					errLocalStatus = new List<LocalStatusModel>();
					foreach (var vr in validResults)
					{
						LocalStatusModel lsm = new LocalStatusModel();
						lsm.ColumnName = vr.ColumnName;
						lsm.ErrorCode = vr.ErrorCode;
						errLocalStatus.Add(lsm);
					}
				}
				// Stored LocalStatus is merged as in UpdateIdea: errors for updated columns are
				// replaced and other columns' errors are kept.
				List<LocalStatusModel> localStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(_old_m.LocalStatus);
				if (errLocalStatus != null && errLocalStatus.Count > 0)
				{
					if (localStatus == null)
					{
						localStatus = new List<LocalStatusModel>();
					}
					else
					{
						localStatus.RemoveAll(x => _UpdateColumns.Contains(x.ColumnName));
					}
					localStatus.AddRange(errLocalStatus);
				}
				else if (localStatus != null)
				{
					localStatus.RemoveAll(x => _UpdateColumns.Contains(x.ColumnName));
				}
				// An empty string clears the status when no errors remain after the merge.
				if (localStatus == null || localStatus.Count == 0)
				{
					_imp_m.LocalStatus = "";
				}
				else
				{
					_imp_m.LocalStatus = JsonHelper.SerializeObject(localStatus);
				}
				// Only a Default tag is promoted to Update, which marks the phone as modified.
				if (_imp_m.Tag == ETagType.Default)
				{
					_imp_m.Tag = ETagType.Update;
				}
				#endregion
				#region 更新对象
				// Records the updated phone UUID in the shared importedIdList.
				importedIdList.Add(_imp_m.UUID);
				//更新
				DalFactory.EditorDB.Phone.SetParameter(updateCommand, JW_Phone.UUID, _imp_m.UUID);
				DalFactory.EditorDB.Phone.SetParameter(updateCommand, _imp_m, _UpdateColumns.ToArray());
				DalFactory.EditorDB.Phone.ExecuteNonQuery(updateCommand);
				//默认签名无变化
				if (EditorConfig.IgnoreTagCheck == 0)
				{
					DalFactory.EditorDB.Phone.SetParameter(updateDefTagCommand, JW_Phone.UUID, _imp_m.UUID);
					DalFactory.EditorDB.Phone.ExecuteNonQuery(updateDefTagCommand);
				}
				// Marks the owning group as edited so its edit status reflects the change.
				editTagFactory.Add(EDataType.Phone, _mg.UUID);
				#endregion
				return res;
			}
			catch (Exception ex)
			{
				ServiceLocator.GetLogParent().Print.Error(ex);
				res.isError = true;
				res.ErrorData = GetError(p.Line, null, null, ex.Message);
				return res;
			}
		}
	}
}
