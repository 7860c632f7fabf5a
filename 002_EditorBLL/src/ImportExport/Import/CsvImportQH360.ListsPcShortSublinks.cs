/*
 * Imports one 360 CSV package record at a time into the editor database: plan records overwrite an
 * existing plan row, and short sublink records are parsed column by column, matched against rows
 * already in their parent group by a repeat key, then updated or inserted. Prepared DbCommands are
 * built once per data type and kept in the shared updateCommands, insertCommands and
 * defaultTagCommands dictionaries, so later records reuse them with fresh parameters. Each write
 * path runs local validation, stores the findings as JSON in LocalStatus, records UUIDs in shared
 * collections and registers the parent group with the tree redraw factory. All five methods catch
 * exceptions, log them and return an ImportReportModel carrying the record line instead of
 * throwing.
 */
using Bootstrap2;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// 导入计划、组、创意
    /// </summary>
    public partial class CsvImportQH360
    {
        #region 计划
        /// <summary>
        /// 导入计划
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel ImportLists(ImportPackageModel record, DbConnection Conn, TreeEditStatusFactory TreeEditStatusFactory, MLists data, MLists query, MGroup parentGroup)
        {
            // The report starts as a success; only the catch block marks it failed, so validation
            // problems found below never set isError and are kept in LocalStatus instead.
            ImportReportModel error = new ImportReportModel();
            error.DataType = EDataType.Plan;
            error.isError = false;

            try
            {
                // UUID, Tag and LocalStatus are always written; any package column found in the
                // plan update column map is added after them.
                List<string> _UpdateColumns = new List<string>() { "UUID", "Tag", "LocalStatus" };
                foreach (ImportDataModel row in record.Package)//UUID已赋值
                {
                    if (ImportUpdateColumn.QH360Column.ListsColumn.ContainsKey(row.Column))
                    {
                        _UpdateColumns.Add(row.Column);
                    }
                }

                DbCommand cmd = null;
                // The command is cached by data type, so the column list above shapes the SET
                // clause only on the first call that builds it; later calls take the cached
                // command and just rebind parameters.
                if (updateCommands.ContainsKey(EDataType.Plan))
                {
                    cmd = updateCommands[EDataType.Plan];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Lists.GetUpdateCommand(Conn, 0L, _UpdateColumns.ToArray());
                    updateCommands[EDataType.Plan] = cmd;
                }

                // A second cached command, keyed the same way, used after the update to apply the
                // default tag when tag checking is on.
                DbCommand validPlanCmd = null;
                if (defaultTagCommands.ContainsKey(EDataType.Plan))
                {
                    validPlanCmd = defaultTagCommands[EDataType.Plan];
                }
                else
                {
                    validPlanCmd = DalFactory.EditorDB.Lists.GetDefaultTagCommand(Conn, 0L);
                    defaultTagCommands[EDataType.Plan] = validPlanCmd;
                }

                // The parsed data carries no identity of its own; copying UUID and Tag from the
                // stored row makes the update hit that row and keeps its current tag.
                data.UUID = query.UUID;
                data.Tag = query.Tag;
                #region 本地验证
                // Each validation result becomes a LocalStatusModel holding only its column name
                // and error code; errorList stays null when validation reports nothing.
                List<ValidResult> validList = BLists.ToValid(taskCommand.Key, data);
                List<LocalStatusModel> errorList = null;
                if (validList != null && validList.Count > 0)
                {
                    errorList = new List<LocalStatusModel>();
                    foreach (ValidResult o in validList)
                    {
                        LocalStatusModel lo = new LocalStatusModel();
                        lo.ColumnName = o.ColumnName;
                        lo.ErrorCode = o.ErrorCode;
                        errorList.Add(lo);
                    }
                }

                // Merges with the errors already stored: entries for columns being rewritten are
                // dropped, and new findings are appended. Example: stored errors on columns A and
                // B, A is in the update list, validation reports nothing, so only B's entry
                // survives.
                List<LocalStatusModel> oldErrorList = JsonHelper.Deserialize<List<LocalStatusModel>>(query.LocalStatus);
                if (errorList != null && errorList.Count > 0)
                {
                    if (oldErrorList == null)
                    {
                        oldErrorList = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldErrorList.RemoveAll(s => _UpdateColumns.Contains(s.ColumnName));
                    }
                    oldErrorList.AddRange(errorList);
                }
                else if (oldErrorList != null)
                {
                    oldErrorList.RemoveAll(s => _UpdateColumns.Contains(s.ColumnName));
                }
                // An empty string rather than an empty JSON array is stored when no errors remain.
                if (oldErrorList == null || oldErrorList.Count == 0)
                {
                    data.LocalStatus = "";
                }
                else
                {
                    data.LocalStatus = JsonHelper.SerializeObject(oldErrorList);
                }

                //defaultValid
                #region 默认标签
                if (data.Tag == ETagType.Default)
                {
                    data.Tag = ETagType.Default;

                }
                #endregion
                //推送队列
                listUuids.Add(data.UUID);
                #endregion
                // UUID is bound on its own first, then every column in the update list is bound
                // from data, and the row is written.
                DalFactory.EditorDB.Lists.SetParameter(cmd, "UUID", data.UUID);
                DalFactory.EditorDB.Lists.SetParameter(cmd, data, _UpdateColumns.ToArray());
                DalFactory.EditorDB.Lists.ExecuteNonQuery(cmd);

                //设置为默认标签
                if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Lists.SetParameter(validPlanCmd, "UUID", data.UUID);
                    DalFactory.EditorDB.Lists.ExecuteNonQuery(validPlanCmd);
                }

                //添加到重绘
                TreeEditStatusFactory.Add(EDataType.Plan, parentGroup.UUID);

                return error;
            }
            catch (Exception ex)
            {
                // The exception is logged and its message reported against the record line, with
                // no column title or value.
                ServiceLocator.GetLogParent().Print.Error(ex);
                error.isError = true;
                error.ErrorData = GetError(record.Line, null, null, ex.Message);
                return error;
            }
        }
        #endregion

        #region 创意

        /// <summary>
        /// 导入360创意
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel ImportGroupRows(DbConnection Conn, GridIndexFactory InsertGridTask, TreeEditStatusFactory TreeEditStatusFactory, ImportPackageModel record)
        {
            // Entry point for one sublink record: it resolves the parent group, parses the cells,
            // then hands off to update or insert.
            ImportReportModel error = new ImportReportModel();
            error.DataType = EDataType.PCShortSublinks;
            error.isError = false;

            try
            {
                // The parent is looked up by plan and group name; an empty package or an unknown
                // group returns the non-error report, so such a record is skipped without a
                // message.
                MGroup parentGroup = GetGroup(record.ParentPlanName, record.ParentGroupName);
                if (record.Package == null || record.Package.Count == 0 || parentGroup == null)
                {
                    return error;
                }

                MPCShortSublinks data = new MPCShortSublinks();
                // The out parameter replaces the instance created on the line above; a parse
                // failure returns its report unchanged.
                error = ParseSublinkColumns(record, out data);
                if (error.isError)
                {
                    return error;
                }
                // Repeat is computed from the parsed fields here because GetByRepeat below matches
                // on it.
                BPCShortSublinks.UpdateRepeat(data);

                MPCShortSublinks query = null;
                // For a group tagged Add the lookup is skipped, so the record always takes the
                // insert path.
                if (parentGroup.Tag == ETagType.Add)
                {
                    query = null;
                }
                else
                {
                    // Searches the parent plan and group for a stored row with the same repeat
                    // key, passing three string-table values as an extra filter array.
                    query = BPCShortSublinks.GetByRepeat(taskCommand.Key, parentGroup.PlanUUID, parentGroup.UUID, data.Repeat,
                        new string[] { StringTable.StringTable.GetString(12488), StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(19160) });
                }

                // Only a match combined with the Replace setting updates; every other case
                // inserts, so with any other setting a matched record is inserted alongside the
                // existing row.
                if (query != null && importSelectResult.Setting.FengwuOpt == FengwuOperat.Replace)
                {
                    error = UpdateSublinks(record, Conn, TreeEditStatusFactory, data, query, parentGroup);
                }
                else
                {
                    error = InsertSublinks(record, Conn, InsertGridTask, TreeEditStatusFactory, data, parentGroup);
                }
                return error;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                error.isError = true;
                error.ErrorData = GetError(record.Line, null, null, ex.Message);
                return error;
            }
        }

        /// <summary>
        /// 解析创意列
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel ParseSublinkColumns(ImportPackageModel record, out MPCShortSublinks data)
        {
            // Parsing fills a fresh object field by field; the caller checks isError before using
            // it.
            ImportReportModel error = new ImportReportModel();
            error.DataType = EDataType.PCShortSublinks;
            error.isError = false;
            data = new MPCShortSublinks();

            try
            {
                // Each cell's column header is compared with localized header strings for ten text
                // and url pairs plus a pause column; unrecognized headers are ignored, and a
                // header seen twice keeps its last value.
                foreach (ImportDataModel v in record.Package)
                {
                    string column = v.Column;
                    if (column == StringTable.StringTable.GetString(30130))
                    {
                        data.Text1 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29016))
                    {
                        data.Url1 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30158))
                    {
                        data.Text2 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29072))
                    {
                        data.Url2 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30186))
                    {
                        data.Text3 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29128))
                    {
                        data.Url3 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30214))
                    {
                        data.Text4 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29184))
                    {
                        data.Url4 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30242))
                    {
                        data.Text5 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30256))
                    {
                        data.Url5 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30282))
                    {
                        data.Text6 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30296))
                    {
                        data.Url6 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30322))
                    {
                        data.Text7 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30336))
                    {
                        data.Url7 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30362))
                    {
                        data.Text8 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30376))
                    {
                        data.Url8 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30402))
                    {
                        data.Text9 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30416))
                    {
                        data.Url9 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30444))
                    {
                        data.Text10 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30460))
                    {
                        data.Url10 = v.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(23806))
                    {
                        EPause pause;
                        // The pause value is the only one converted; if IsPause rejects it,
                        // parsing stops at once and reports the column title and raw value,
                        // leaving data only partly filled.
                        if (importHelper.IsPause(v.Data, out pause))
                        {
                            data.Pause = pause;
                        }
                        else
                        {
                            error.isError = true;
                            error.ErrorData = GetError(record.Line, v.Title, v.Data, StringTable.StringTable.GetString(27782));
                            return error;
                        }
                    }
                }
                return error;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                error.isError = true;
                error.ErrorData = GetError(record.Line, null, null, ex.Message);
                return error;
            }
        }

        /// <summary>
        /// 新增360创意
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel InsertSublinks(ImportPackageModel record, DbConnection Conn, GridIndexFactory InsertGridTask, TreeEditStatusFactory TreeEditStatusFactory, MPCShortSublinks data, MGroup parentGroup)
        {
            ImportReportModel error = new ImportReportModel();
            error.DataType = EDataType.PCShortSublinks;
            error.isError = false;

            try
            {
                // Add defaults are applied first, then the parent plan and group identifiers, so
                // the assignments below override any default for those fields.
                BPCShortSublinks.SetAddDefault(taskCommand.Key, data);
                data.PlanUUID = parentGroup.PlanUUID;
                data.PlanID = parentGroup.PlanID;
                data.GroupUUID = parentGroup.UUID;
                data.GroupID = parentGroup.ID;
                // Repeat is recomputed now that defaults and parent identifiers are set, and
                // UpdateBak runs on the completed object.
                BPCShortSublinks.UpdateRepeat(data);
                BPCShortSublinks.UpdateBak(data);

                #region 本地验证
                // A new row has no stored errors to merge, so LocalStatus holds only this
                // validation's findings, or an empty string when there are none.
                List<ValidResult> validList = BPCShortSublinks.ToValid(taskCommand.Key, data);
                List<LocalStatusModel> errorList = null;
                if (validList != null && validList.Count > 0)
                {
                    errorList = new List<LocalStatusModel>();
                    foreach (ValidResult o in validList)
                    {
                        LocalStatusModel lo = new LocalStatusModel();
                        lo.ColumnName = o.ColumnName;
                        lo.ErrorCode = o.ErrorCode;
                        errorList.Add(lo);
                    }
                }
                if (errorList == null || errorList.Count == 0)
                {
                    data.LocalStatus = "";
                }
                else
                {
                    data.LocalStatus = JsonHelper.SerializeObject(errorList);
                }
                #endregion

                DbCommand cmd = null;
                if (insertCommands.ContainsKey(EDataType.PCShortSublinks))
                {
                    cmd = insertCommands[EDataType.PCShortSublinks];
                }
                else
                {
                    // The insert command is built once per data type and reused by every later
                    // insert of this type.
                    cmd = DalFactory.EditorDB.PCShortSublinks.GetInsertCommand(Conn);
                    insertCommands[EDataType.PCShortSublinks] = cmd;
                }
                // All fields of data are bound to the insert command before it is executed.
                DalFactory.EditorDB.PCShortSublinks.SetParameter(cmd, data);
                DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(cmd);

                // The group UUID is recorded as both key and value; repeated inserts into one
                // group overwrite the same entry.
                reportIdMap[data.GroupUUID] = data.GroupUUID;

                //更新索引
                InsertGridTask.Add(EDataType.PCShortSublinks, parentGroup.UUID, data.UUID);

                // The parent group is queued for a tree redraw, as on the update path.
                TreeEditStatusFactory.Add(EDataType.PCShortSublinks, parentGroup.UUID);

                return error;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                error.isError = true;
                error.ErrorData = GetError(record.Line, null, null, ex.Message);
                return error;
            }
        }

        /// <summary>
        /// 更新360创意
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel UpdateSublinks(ImportPackageModel record, DbConnection Conn, TreeEditStatusFactory TreeEditStatusFactory, MPCShortSublinks data, MPCShortSublinks query, MGroup parentGroup)
        {
            // Mirrors the plan update for a matched sublink row, with its own column map, cached
            // commands and UUID list.
            ImportReportModel error = new ImportReportModel();
            error.DataType = EDataType.PCShortSublinks;
            error.isError = false;

            try
            {
                DbCommand cmd = null;
                // The base columns UUID, Tag and LocalStatus are always written; package columns
                // present in the sublink update column map are added.
                List<string> _UpdateColumns = new List<string>() { "UUID", "Tag", "LocalStatus" };
                foreach (ImportDataModel row in record.Package)//UUID已赋值
                {
                    if (ImportUpdateColumn.QH360Column.PCShortSublinksColumn.ContainsKey(row.Column))
                    {
                        _UpdateColumns.Add(row.Column);
                    }
                }
                // As with plans, the cached update command keeps the column set of whichever
                // record first built it.
                if (updateCommands.ContainsKey(EDataType.PCShortSublinks))
                {
                    cmd = updateCommands[EDataType.PCShortSublinks];
                }
                else
                {
                    cmd = DalFactory.EditorDB.PCShortSublinks.GetUpdateCommand(Conn, 0L, _UpdateColumns.ToArray());
                    updateCommands[EDataType.PCShortSublinks] = cmd;
                }
                // The default-tag command is cached separately under the sublink data type.
                DbCommand validCreativeCmd = null;
                if (defaultTagCommands.ContainsKey(EDataType.PCShortSublinks))
                {
                    validCreativeCmd = defaultTagCommands[EDataType.PCShortSublinks];
                }
                else
                {
                    validCreativeCmd = DalFactory.EditorDB.PCShortSublinks.GetDefaultTagCommand(Conn, 0L);
                    defaultTagCommands[EDataType.PCShortSublinks] = validCreativeCmd;
                }

                // Identity and tag come from the matched row so the update overwrites it in place.
                data.UUID = query.UUID;
                data.Tag = query.Tag;
                #region 本地验证
                // Validation runs on the parsed data after identity and tag are copied in.
                List<ValidResult> validList = BPCShortSublinks.ToValid(taskCommand.Key, data);
                List<LocalStatusModel> errorList = null;
                if (validList != null && validList.Count > 0)
                {
                    errorList = new List<LocalStatusModel>();
                    foreach (ValidResult o in validList)
                    {
                        LocalStatusModel lo = new LocalStatusModel();
                        lo.ColumnName = o.ColumnName;
                        lo.ErrorCode = o.ErrorCode;
                        errorList.Add(lo);
                    }
                }

                // Stored errors for columns being rewritten are replaced by the new findings;
                // errors on other columns are kept.
                List<LocalStatusModel> oldErrorList = JsonHelper.Deserialize<List<LocalStatusModel>>(query.LocalStatus);
                if (errorList != null && errorList.Count > 0)
                {
                    if (oldErrorList == null)
                    {
                        oldErrorList = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldErrorList.RemoveAll(s => _UpdateColumns.Contains(s.ColumnName));
                    }
                    oldErrorList.AddRange(errorList);
                }
                else if (oldErrorList != null)
                {
                    oldErrorList.RemoveAll(s => _UpdateColumns.Contains(s.ColumnName));
                }
                // No remaining errors leaves LocalStatus as an empty string.
                if (oldErrorList == null || oldErrorList.Count == 0)
                {
                    data.LocalStatus = "";
                }
                else
                {
                    data.LocalStatus = JsonHelper.SerializeObject(oldErrorList);
                }

                //defaultValid

                if (data.Tag == ETagType.Default)
                {
                    data.Tag = ETagType.Default;

                }
                //推送队列
                pcShortSublinkUuids.Add(data.UUID);
                #endregion
                // UUID is bound first, then each listed column from data, before the update runs.
                DalFactory.EditorDB.PCShortSublinks.SetParameter(cmd, "UUID", data.UUID);
                DalFactory.EditorDB.PCShortSublinks.SetParameter(cmd, data, _UpdateColumns.ToArray());
                DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(cmd);

                //设置为默认标签
                if (Editor.Domain.Config.EditorConfig.IgnoreTagCheck == 0)
                {
                    // The default-tag command runs only when IgnoreTagCheck is 0 and only after
                    // the row has been written.
                    DalFactory.EditorDB.PCShortSublinks.SetParameter(validCreativeCmd, "UUID", data.UUID);
                    DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(validCreativeCmd);
                }
                // The parent group is registered for redraw whether or not the default-tag command
                // ran.
                TreeEditStatusFactory.Add(EDataType.PCShortSublinks, parentGroup.UUID);


                return error;
            }
            catch (Exception ex)
            {
                // Failures are logged and reported against the record line without a column title
                // or value.
                ServiceLocator.GetLogParent().Print.Error(ex);
                error.isError = true;
                error.ErrorData = GetError(record.Line, null, null, ex.Message);
                return error;
            }
        }

        #endregion
    }
}
