/*
 * Imports CSV rows for groups and keywords into the local SQLite editor database, turning each
 * parsed row package into an insert or an update of one record. ImportKeyword finds the parent
 * group that SetGroup cached during the group import, parses the row with ParseKeywordFields, and
 * looks up an existing keyword by its repeat value. It then calls InsertKeyword or UpdateKeyword,
 * depending on the configured import option. The group methods follow the same insert and update
 * pattern. All of them share per-type caches of prepared update, insert and default-tag commands,
 * reused across rows, and they append to id lists and maps on the instance. Every method catches
 * its own exceptions, logs them and returns an ImportReportModel flagged as an error that carries
 * the CSV line, so one bad row does not stop the caller.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.CompilerServices;
using CsvHelper;
using CsvHelper.Configuration;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.Error;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using Editor.DalInterface.Basic;
using Editor.Domain.Config;
using Pro.Common;
using Pro.PlatformQH360;
using Editor.Domain;

namespace Editor.BLL.ImportExport.Import
{
    public partial class CsvImportQH360
    {
        #region 导入组
        /// <summary>
        /// 更新组
        /// </summary>
        /// <param name="package"></param> 
        /// <param name="sqlite"></param>  
        /// <param name="status"></param>
        /// <param name="group"></param> 
        /// <param name="temp"></param> 
        /// <param name="plan"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel UpdateGroup(ImportPackageModel package, DbConnection sqlite, TreeEditStatusFactory status, MGroup group, MGroup temp, MPlan plan)
        {
            // The report starts as a success for the Group type, and only the catch block marks it
            // as an error.
            ImportReportModel result = new ImportReportModel();
            result.DataType = EDataType.Group;
            result.isError = false;
            try
            {
                //更新列
                List<string> updateColumns = null;
                // Three string-table columns are always updated, plus every package column that is
                // a key of GroupColumn; for example, a row with columns A and B where only A is in
                // GroupColumn gives four update columns.
                updateColumns = new List<string> { StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(19160), StringTable.StringTable.GetString(27668) }; //默认更新列
                foreach (ImportDataModel d in package.Package)
                {
                    if (ImportUpdateColumn.QH360Column.GroupColumn.ContainsKey(d.Column))
                    {
                        updateColumns.Add(d.Column);
                    }
                }

                DbCommand updateCmd = null;
                // The command is built once per data type from this call's column list, stored in
                // updateCommands, and on later rows only its parameters are bound again.
                if (updateCommands.ContainsKey(EDataType.Group))
                {
                    updateCmd = updateCommands[EDataType.Group];
                }
                else
                {
                    updateCmd = DalFactory.EditorDB.Group.GetUpdateCommand(sqlite, 0, updateColumns.ToArray());
                    updateCommands[EDataType.Group] = updateCmd;
                }
                // The default-tag command is cached per data type in the same way as the update
                // command.
                DbCommand defaultTagCmd = null;
                if (defaultTagCommands.ContainsKey(EDataType.Group))
                {
                    defaultTagCmd = defaultTagCommands[EDataType.Group];
                }
                else
                {
                    defaultTagCmd = DalFactory.EditorDB.Group.GetDefaultTagCommand(sqlite, 0);
                    defaultTagCommands[EDataType.Group] = defaultTagCmd;
                }
                // The identity, tag and plan fields come from the stored row, so the update
                // targets the existing record and keeps its plan link and current tag.
                group.UUID = temp.UUID;
                group.Tag = temp.Tag;
                group.ID = temp.ID;
                group.PlanUUID = temp.PlanUUID;
                group.PlanID = temp.PlanID;
                // Validation runs only over the columns being updated, and each failure becomes
                // one LocalStatusModel holding the column name and error code.
                List<ValidResult> valids = BGroup.ToValid(taskCommand.Key, group, updateColumns, true);

                List<LocalStatusModel> list = null;
                if (valids != null && valids.Count > 0)
                {
                    list = new List<LocalStatusModel>();
                    foreach (ValidResult v in valids)
                    {
                        LocalStatusModel s = new LocalStatusModel();
                        s.ColumnName = v.ColumnName;
                        s.ErrorCode = v.ErrorCode;
                        list.Add(s);
                    }
                }
                // Merges with the stored status: errors on columns this import did not touch are
                // kept, and errors on updated columns are replaced by the new results; for
                // example, stored errors on X and Y, where Y is updated and now passes, leave only
                // X.
                List<LocalStatusModel> local = JsonHelper.Deserialize<List<LocalStatusModel>>(temp.LocalStatus);
                if (list != null && list.Count > 0)
                {
                    if (local == null)
                    {
                        local = new List<LocalStatusModel>();
                    }
                    else
                    {
                        local.RemoveAll(p => updateColumns.Contains(p.ColumnName));
                    }
                    local.AddRange(list);
                }
                else if (local != null)
                {
                    local.RemoveAll(p => updateColumns.Contains(p.ColumnName));
                }
                // A missing or emptied status list is stored as an empty string rather than as a
                // serialized empty array.
                if (local == null || local.Count == 0)
                {
                    group.LocalStatus = "";
                }
                else
                {
                    group.LocalStatus = JsonHelper.SerializeObject(local);
                }
                // A Default tag becomes Update so the row is marked as changed; any other tag read
                // from the stored row is kept.
                if (group.Tag == ETagType.Default)
                {
                    group.Tag = ETagType.Update; //导入位OK的情况下，默认为Modify
                }
                groupIdList.Add(group.UUID);
                // The key parameter is bound with the row UUID, then the values of the selected
                // columns are bound, and only then is the command executed.
                DalFactory.EditorDB.Group.SetParameter(updateCmd, StringTable.StringTable.GetString(12488), group.UUID);
                DalFactory.EditorDB.Group.SetParameter(updateCmd, group, updateColumns.ToArray());
                DalFactory.EditorDB.Group.ExecuteNonQuery(updateCmd);

                // When IgnoreTagCheck is 0, the default-tag command also runs for the same UUID
                // after the update.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    //修改状态成Modify
                    DalFactory.EditorDB.Group.SetParameter(defaultTagCmd, StringTable.StringTable.GetString(12488), group.UUID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(defaultTagCmd);
                }
                // Records the edit under the parent plan, then caches the group by plan name and
                // group name so that ImportKeyword can find it through GetGroup.
                status.Add(EDataType.Group, plan.UUID);
                SetGroup(plan.Name, group.Name, group);
                return result;
            }
            catch (Exception e)
            {
                // The error report holds only the CSV line and the exception message; no column
                // title or cell data is attached.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                result.isError = true;
                result.ErrorData = GetError(package.Line, null, null, e.Message);
                return result;
            }
        }
        /// <summary>
        /// 添加组
        /// </summary>
        /// <param name="package"></param> 
        /// <param name="sqlite"></param>  
        /// <param name="grid"></param>
        /// <param name="tree"></param>
        /// <param name="status"></param>
        /// <param name="group"></param> 
        /// <param name="temp"></param>
        /// <param name="plan"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel InsertGroup(ImportPackageModel package, DbConnection sqlite, GridIndexFactory grid, TreeNodeFactory tree, TreeEditStatusFactory status, MGroup group, MGroup temp, MPlan plan)
        {
            // Same report setup as the update path, but for a new group.
            ImportReportModel result = new ImportReportModel();
            result.DataType = EDataType.Group;
            result.isError = false;
            try
            {
                // Defaults are applied first, then the plan link, then UpdateRepeat and UpdateBak,
                // and validation runs last so it sees the final values.
                BGroup.SetAddDefault(taskCommand.Key, group); //设置默认值

                group.PlanUUID = plan.UUID;
                group.PlanID = plan.ID;
                BGroup.UpdateRepeat(group);

                BGroup.UpdateBak(group);
                // Validation gets a null column list here, unlike the update path, which checks
                // only the updated columns.
                List<ValidResult> valids = BGroup.ToValid(taskCommand.Key, group, null, true);

                List<LocalStatusModel> list = null;
                if (valids != null && valids.Count > 0)
                {
                    list = new List<LocalStatusModel>();
                    foreach (ValidResult v in valids)
                    {
                        LocalStatusModel s = new LocalStatusModel();
                        s.ColumnName = v.ColumnName;
                        s.ErrorCode = v.ErrorCode;
                        list.Add(s);
                    }
                }
                // There is no stored status to merge, so the local status is just this validation
                // result, or an empty string when nothing failed.
                if (list == null || list.Count == 0)
                {
                    group.LocalStatus = "";
                }
                else
                {
                    group.LocalStatus = JsonHelper.SerializeObject(list);
                }
                // The insert command is cached per data type in insertCommands and reused with new
                // parameters for each row.
                DbCommand insertCmd = null;
                if (insertCommands.ContainsKey(EDataType.Group))
                {
                    insertCmd = insertCommands[EDataType.Group];
                }
                else
                {
                    insertCmd = DalFactory.EditorDB.Group.GetInsertCommand(sqlite);
                    insertCommands[EDataType.Group] = insertCmd;
                }
                DalFactory.EditorDB.Group.SetParameter(insertCmd, group);
                DalFactory.EditorDB.Group.ExecuteNonQuery(insertCmd);
                groupIdMap[group.PlanUUID] = group.PlanUUID;
                // Registers the new group in the grid index and in the tree under its plan, with a
                // child count of 0 and the group's pause state; the update path only records the
                // edit status.
                grid.Add(EDataType.Group, plan.UUID, group.UUID);
                tree.Add(EDataType.Group, plan.UUID, group.UUID, 0, group.Name, group.Pause);
                status.Add(EDataType.Group, plan.UUID);
                SetGroup(plan.Name, group.Name, group);
                return result;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                result.isError = true;
                result.ErrorData = GetError(package.Line, null, null, e.Message);
                return result;
            }
        }
        #endregion

        #region 导入关键字
        /// <summary>
        /// 执行Csv导入关键字
        /// </summary>
        /// <param name="sqlite"></param>  
        /// <param name="grid"></param>
        /// <param name="status"></param>
        /// <param name="package"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel ImportKeyword(DbConnection sqlite, GridIndexFactory grid, TreeEditStatusFactory status, ImportPackageModel package)
        {
            // The keyword report starts as a success, so every early return below that does not
            // set an error counts as a skipped row, not a failure.
            ImportReportModel result = new ImportReportModel();
            result.DataType = EDataType.Keyword;
            result.isError = false;
            try
            {
                // Finds the parent group through the plan and group names on the row, which works
                // only if SetGroup ran for that group earlier in the import.
                MGroup g = GetGroup(package.ParentPlanName, package.ParentGroupName);
                // An empty package or an unknown parent group returns the untouched success
                // report, so the row is dropped without an error.
                if (package.Package == null || package.Package.Count == 0 || g == null)
                {
                    return result;
                }
                MKeyword keyword = new MKeyword();
                // Any error from parsing is returned as it is, and the keyword is not written.
                result = ParseKeywordFields(package, out keyword);
                if (result.isError)
                {
                    return result;
                }
                // The repeat value is computed from the parsed fields first, because the lookup
                // below matches existing keywords in the same plan and group by that value and
                // reads three string-table columns.
                BKeyword.UpdateRepeat(keyword);
                MKeyword temp = null;

                string[] columns = new string[] { StringTable.StringTable.GetString(12488), StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(19160) };

                temp = BKeyword.GetByRepeat(taskCommand.Key, g.PlanUUID, g.UUID, keyword.Repeat, columns);
                //根据配置获取导入类型进行相应的处理
                if (temp == null)
                {
                    //仅添加、添加并覆盖时执行添加操作
                    if (importSelectResult.Setting.ImportOpt == ImportOperat.Insert || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        result = InsertKeyword(package, sqlite, grid, status, keyword, temp, g);
                        return result;
                    }
                }
                else
                {
                    if (importSelectResult.Setting.ImportOpt == ImportOperat.Update || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        result = UpdateKeyword(package, sqlite, status, keyword, temp, g);
                        return result;
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                result.isError = true;
                result.ErrorData = GetError(package.Line, null, null, e.Message);
                return result;
            }
        }
        /// <summary>
        /// 获取关键字
        /// </summary>
        /// <param name="package"></param> 
        /// <param name="keyword"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel ParseKeywordFields(ImportPackageModel package, out MKeyword keyword)
        {
            // The out keyword is assigned before the try block, so it is set on every return path,
            // including the catch.
            ImportReportModel result = new ImportReportModel();
            result.DataType = EDataType.Keyword;
            result.isError = false;
            keyword = new MKeyword();
            try
            {
                // Each cell is compared with string-table column names; unknown columns are
                // ignored, and if a column appears twice the later value wins.
                foreach (ImportDataModel d in package.Package)
                {
                    string column = d.Column;
                    //关键字
                    if (column == StringTable.StringTable.GetString(18164))
                    {
                        // The word is trimmed, and its length is a byte count under
                        // Encoding.Default, not a character count; plain ASCII text such as "abc"
                        // gives 3.
                        keyword.Word = d.Data.Trim();
                        keyword.WordLength = Encoding.Default.GetByteCount(keyword.Word);
                    }
                    //关键字状态
                    else if (column == StringTable.StringTable.GetString(23806))
                    {
                        EPause epause;
                        // The first invalid status, price or match-type value stops parsing and
                        // reports that cell's title and raw data with one shared message; fields
                        // parsed before it stay on the keyword.
                        if (importHelper.IsPause(d.Data, out epause))
                        {
                            keyword.Pause = epause;
                        }
                        else
                        {
                            result.isError = true;
                            result.ErrorData = GetError(package.Line, d.Title, d.Data, StringTable.StringTable.GetString(27782));
                            return result;
                        }
                    }
                    //出价
                    else if (column == StringTable.StringTable.GetString(24220))
                    {
                        double price;
                        if (importHelper.IsPrice(d.Data, out price))
                        {
                            keyword.Price = price;
                        }
                        else
                        {
                            result.isError = true;
                            result.ErrorData = GetError(package.Line, d.Title, d.Data, StringTable.StringTable.GetString(27782));
                            return result;
                        }
                    }
                    //匹配方式
                    else if (column == StringTable.StringTable.GetString(24316))
                    {
                        EMatchType matchType;
                        if (importHelper.GetMatchType(d.Data, out matchType))
                        {
                            keyword.MatchType = matchType;
                        }
                        else
                        {
                            result.isError = true;
                            result.ErrorData = GetError(package.Line, d.Title, d.Data, StringTable.StringTable.GetString(27782));
                            return result;
                        }
                    }
                    //访问URL
                    else if (column == StringTable.StringTable.GetString(24484))
                    {
                        // URLs have no error path; UrlCheck gets the value by reference and may
                        // rewrite it before it is stored.
                        string url = d.Data;
                        UrlCheck(ref url);
                        keyword.VisitUrl = url;
                    }
                    //移动访问URL  
                    else if (column == StringTable.StringTable.GetString(24374))
                    {
                        // The mobile URL goes through the same UrlCheck step as the desktop URL.
                        string mUrl = d.Data;
                        UrlCheck(ref mUrl);
                        keyword.MobileVisitUrl = mUrl;
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                result.isError = true;
                result.ErrorData = GetError(package.Line, null, null, e.Message);
                return result;
            }
        }
        /// <summary>
        /// 导入关键字
        /// </summary>
        /// <param name="package"></param> 
        /// <param name="sqlite"></param>  
        /// <param name="status"></param>
        /// <param name="keyword"></param> 
        /// <param name="temp"></param>  
        /// <param name="group"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel UpdateKeyword(ImportPackageModel package, DbConnection sqlite, TreeEditStatusFactory status, MKeyword keyword, MKeyword temp, MGroup group)
        {
            // Mirrors UpdateGroup for keywords, with its own cached commands under the Keyword
            // data type.
            ImportReportModel result = new ImportReportModel();
            result.DataType = EDataType.Keyword;
            result.isError = false;
            try
            {
                //更新列
                List<string> updateColumns = null;
                // Uses the same three default columns as groups, extended by the package columns
                // found in KeywordColumn.
                updateColumns = new List<string> { StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(19160), StringTable.StringTable.GetString(27668) }; //默认更新列
                foreach (ImportDataModel d in package.Package)
                {
                    if (ImportUpdateColumn.QH360Column.KeywordColumn.ContainsKey(d.Column))
                    {
                        updateColumns.Add(d.Column);
                    }
                }

                DbCommand updateCmd = null;
                // As with groups, the keyword update command keeps the column list of the first
                // row that built it.
                if (updateCommands.ContainsKey(EDataType.Keyword))
                {
                    updateCmd = updateCommands[EDataType.Keyword];
                }
                else
                {
                    updateCmd = DalFactory.EditorDB.Keyword.GetUpdateCommand(sqlite, 0, updateColumns.ToArray());
                    updateCommands[EDataType.Keyword] = updateCmd;
                }
                DbCommand defaultTagCmd = null;
                if (defaultTagCommands.ContainsKey(EDataType.Keyword))
                {
                    defaultTagCmd = defaultTagCommands[EDataType.Keyword];
                }
                else
                {
                    defaultTagCmd = DalFactory.EditorDB.Keyword.GetDefaultTagCommand(sqlite, 0);
                    defaultTagCommands[EDataType.Keyword] = defaultTagCmd;
                }
                // Only UUID and Tag are copied from the stored keyword; the plan and group ids are
                // not set here, since the update binds only the selected columns plus the UUID
                // key.
                keyword.UUID = temp.UUID;
                keyword.Tag = temp.Tag;
                // Validation is limited to the updated columns, matching the merge below, which
                // replaces only those columns' stored errors.
                List<ValidResult> valids = BKeyword.ToValid(taskCommand.Key, keyword, updateColumns, true);

                List<LocalStatusModel> list = null;
                if (valids != null && valids.Count > 0)
                {
                    list = new List<LocalStatusModel>();
                    foreach (ValidResult v in valids)
                    {
                        LocalStatusModel s = new LocalStatusModel();
                        s.ColumnName = v.ColumnName;
                        s.ErrorCode = v.ErrorCode;
                        list.Add(s);
                    }
                }
                // Stored errors on columns outside this import survive, and errors on updated
                // columns are replaced by this run's results or removed when the columns now pass.
                List<LocalStatusModel> local = JsonHelper.Deserialize<List<LocalStatusModel>>(temp.LocalStatus);
                if (list != null && list.Count > 0)
                {
                    if (local == null)
                    {
                        local = new List<LocalStatusModel>();
                    }
                    else
                    {
                        local.RemoveAll(p => updateColumns.Contains(p.ColumnName));
                    }
                    local.AddRange(list);
                }
                else if (local != null)
                {
                    local.RemoveAll(p => updateColumns.Contains(p.ColumnName));
                }
                if (local == null || local.Count == 0)
                {
                    keyword.LocalStatus = "";
                }
                else
                {
                    keyword.LocalStatus = JsonHelper.SerializeObject(local);
                }
                // A keyword still tagged Default is moved to Update so the change is tracked.
                if (keyword.Tag == ETagType.Default)
                {
                    keyword.Tag = ETagType.Update; //导入位OK的情况下，默认为Modify
                }
                // The UUID is recorded in keywordIdList before the write, so it is listed even if
                // the execute below throws.
                keywordIdList.Add(keyword.UUID);
                DalFactory.EditorDB.Keyword.SetParameter(updateCmd, StringTable.StringTable.GetString(12488), keyword.UUID);
                DalFactory.EditorDB.Keyword.SetParameter(updateCmd, keyword, updateColumns.ToArray());
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(updateCmd);

                // The default-tag command runs only while IgnoreTagCheck is 0, always after the
                // column update for the same UUID.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    //修改状态成Modify
                    DalFactory.EditorDB.Keyword.SetParameter(defaultTagCmd, StringTable.StringTable.GetString(12488), keyword.UUID);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(defaultTagCmd);
                }
                // The edit is recorded under the parent group's UUID, not the plan's.
                status.Add(EDataType.Keyword, group.UUID);
                return result;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                result.isError = true;
                result.ErrorData = GetError(package.Line, null, null, e.Message);
                return result;
            }
        }
        /// <summary>
        /// 添加关键字
        /// </summary>
        /// <param name="package"></param> 
        /// <param name="sqlite"></param> 
        /// <param name="grid"></param> 
        /// <param name="status"></param>
        /// <param name="keyword"></param> 
        /// <param name="temp"></param> 
        /// <param name="group"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel InsertKeyword(ImportPackageModel package, DbConnection sqlite, GridIndexFactory grid, TreeEditStatusFactory status, MKeyword keyword, MKeyword temp, MGroup group)
        {
            // Mirrors InsertGroup for keywords, but links each keyword to both its plan and its
            // group.
            ImportReportModel result = new ImportReportModel();
            result.DataType = EDataType.Keyword;
            result.isError = false;
            try
            {
                BKeyword.SetAddDefault(taskCommand.Key, keyword); //设置默认值

                // The plan and group ids come from the cached parent group, so a keyword is always
                // attached to the group found by ImportKeyword.
                keyword.PlanUUID = group.PlanUUID;
                keyword.PlanID = group.PlanID;
                keyword.GroupUUID = group.UUID;
                keyword.GroupID = group.ID;

                // The repeat value is computed again after defaults and parent ids are set, before
                // the backup values and the full validation.
                BKeyword.UpdateRepeat(keyword);
                BKeyword.UpdateBak(keyword);
                List<ValidResult> valids = BKeyword.ToValid(taskCommand.Key, keyword, null, true);

                List<LocalStatusModel> list = null;
                if (valids != null && valids.Count > 0)
                {
                    list = new List<LocalStatusModel>();
                    foreach (ValidResult v in valids)
                    {
                        LocalStatusModel s = new LocalStatusModel();
                        s.ColumnName = v.ColumnName;
                        s.ErrorCode = v.ErrorCode;
                        list.Add(s);
                    }
                }
                // A new keyword has no earlier status, so only this validation result is stored,
                // or an empty string when it passes.
                if (list == null || list.Count == 0)
                {
                    keyword.LocalStatus = "";
                }
                else
                {
                    keyword.LocalStatus = JsonHelper.SerializeObject(list);
                }
                // The keyword insert command is built on first use and reused for later rows.
                DbCommand insertCmd = null;
                if (insertCommands.ContainsKey(EDataType.Keyword))
                {
                    insertCmd = insertCommands[EDataType.Keyword];
                }
                else
                {
                    insertCmd = DalFactory.EditorDB.Keyword.GetInsertCommand(sqlite);
                    insertCommands[EDataType.Keyword] = insertCmd;
                }
                DalFactory.EditorDB.Keyword.SetParameter(insertCmd, keyword);
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(insertCmd);
                // The group UUID is stored as both key and value, so each group appears once
                // however many keywords are inserted into it.
                keywordGroupUuids[keyword.GroupUUID] = keyword.GroupUUID;
                // Only the grid index gets the new keyword under its group; unlike groups, no tree
                // node is added.
                grid.Add(EDataType.Keyword, group.UUID, keyword.UUID);
                status.Add(EDataType.Keyword, group.UUID);
                return result;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                result.isError = true;
                result.ErrorData = GetError(package.Line, null, null, e.Message);
                return result;
            }
        }
        #endregion
    }
}
