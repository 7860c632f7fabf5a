/*
 * Imports window and guide rows from a parsed CSV package into the editor database, inserting new
 * records or updating matched ones under a parent group. InsertWindow applies defaults, links the
 * row to the group and its plan, and stores validation errors as JSON in LocalStatus before
 * running a cached insert command. UpdateWindow keeps the stored record's identity, tag and
 * images, merges new validation errors into the stored status, and runs a cached update command.
 * It may also run a default-tag command. ImportGuide finds the parent group, maps the package to a
 * guide, and chooses between update and insert. Every method logs any exception and returns a
 * report flagged as an error, carrying the package line.
 */
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.Common.Import;
namespace Editor.BLL.ImportExport.Import { public partial class CsvImportQH360
{
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Domain.Common.Import.ImportReportModel InsertWindow(Domain.Common.Import.ImportPackageModel importData, System.Data.Common.DbConnection dbcon,
        Factory.GridIndexFactory gridIndexFactory, Factory.TreeEditStatusFactory treeEditStatus,
        Editor.Domain.EditorDB.MWindows data, Editor.Domain.EditorDB.MGroup parentData)
    {
        Domain.Common.Import.ImportReportModel data2 = new Domain.Common.Import.ImportReportModel();
        data2.DataType = Domain.CommEnum.EDataType.Windows;
        data2.isError = false;
        try
        {
            // Defaults are applied first, so the plan and group links assigned below always end up
            // with the parent's values.
            EditorDB.BWindows.SetAddDefault(this.taskCommand.Key, data);

            // 关联上计划、楼栋
            data.PlanUUID = parentData.PlanUUID;
            data.PlanID = parentData.PlanID;
            data.GroupUUID = parentData.UUID;
            data.GroupID = parentData.ID;

            // 检查户型Repeat并修正
            EditorDB.BWindows.UpdateRepeat(data);
            EditorDB.BWindows.UpdateBak(data);
            var validErrors = EditorDB.BWindows.ToValid(this.taskCommand.Key, data);
            List<Editor.Domain.Common.LocalStatusModel> validModels = null;
            // Each validation error becomes a LocalStatusModel holding only its column name and
            // error code; a null or empty error list leaves validModels null.
            if (validErrors != null && validErrors.Count > 0)
            {
                validModels = new List<Domain.Common.LocalStatusModel>();
                foreach (var _validerror in validErrors)
                {
                    Editor.Domain.Common.LocalStatusModel _LocalStatusModel = new Domain.Common.LocalStatusModel();
                    _LocalStatusModel.ColumnName = _validerror.ColumnName;
                    _LocalStatusModel.ErrorCode = _validerror.ErrorCode;
                    validModels.Add(_LocalStatusModel);
                }
            }
            // LocalStatus is an empty string when there are no errors, otherwise a JSON array; for
            // example, two errors serialize to a two-element array.
            if (validModels == null || validModels.Count == 0)
            {
                data.LocalStatus = "";
            }
            else
            {
                data.LocalStatus = Editor.Domain.Common.JsonHelper.SerializeObject(validModels);
            }

            DbCommand com = null;
            // Insert commands are cached per data type in insertCommands. The first window insert
            // builds one on dbcon, and every later insert reuses it with new parameter values.
            if (this.insertCommands.ContainsKey(Domain.CommEnum.EDataType.Windows))
            {
                com = this.insertCommands[Domain.CommEnum.EDataType.Windows];
            }
            else
            {
                com = Editor.BLL.Factory.DalFactory.EditorDB.Windows.GetInsertCommand(dbcon);
                this.insertCommands[Domain.CommEnum.EDataType.Windows] = com;
            }

            Factory.DalFactory.EditorDB.Windows.SetParameter(com, data);
            Factory.DalFactory.EditorDB.Windows.ExecuteNonQuery(com);

            // packageIdMap gets the group UUID as both key and value, so a group already present
            // is simply overwritten.
            this.packageIdMap[data.GroupUUID] = data.GroupUUID;

            // The new window is registered as a child of the group for grid indexing, and the
            // group is marked as edited in the tree status.
            gridIndexFactory.Add(Domain.CommEnum.EDataType.Windows, parentData.UUID, data.UUID);
            treeEditStatus.Add(Domain.CommEnum.EDataType.Windows, parentData.UUID);

            return data2;
        }
        catch (Exception ex)
        {
            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            data2.isError = true;
            // No column or value is passed to GetError, so the report carries only the package
            // line and the exception message.
            data2.ErrorData = GetError(importData.Line, null, null, ex.Message);
            return data2;

        }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Domain.Common.Import.ImportReportModel UpdateWindow(Domain.Common.Import.ImportPackageModel importData, System.Data.Common.DbConnection dbcon,
        Factory.TreeEditStatusFactory treeEditStatus,
        Editor.Domain.EditorDB.MWindows importwindows, Editor.Domain.EditorDB.MWindows dbData, Editor.Domain.EditorDB.MGroup parentData)
    {
        Domain.Common.Import.ImportReportModel data2 = new Domain.Common.Import.ImportReportModel();
        data2.DataType = Domain.CommEnum.EDataType.Windows;
        data2.isError = false;
        try
        {
            // Name, Sales_Status and Contract_Status are always updated. Package columns that
            // appear in the QH360 windows column map are appended in package order.
            List<string> _UpdateColumns = new List<string>() { "Name", "Sales_Status", "Contract_Status" };
            foreach (var _element in importData.Package)
            {
                if (ImportUpdateColumn.QH360Column.WindowsColumn.ContainsKey(_element.Column))
                {
                    _UpdateColumns.Add(_element.Column);
                }
            }
            DbCommand com = null;
            // The update command is cached on the first call, so it is built from that call's
            // column list. Later calls reuse it, while the current list is still passed to
            // SetParameter below.
            if (this.updateCommands.ContainsKey(Domain.CommEnum.EDataType.Windows))
            {
                com = this.updateCommands[Domain.CommEnum.EDataType.Windows];
            }
            else
            {
                com = Editor.BLL.Factory.DalFactory.EditorDB.Windows.GetUpdateCommand(dbcon, 0, _UpdateColumns.ToArray());
                this.updateCommands[Domain.CommEnum.EDataType.Windows] = com;
            }

            DbCommand com2 = null;
            // The default-tag command is cached per data type in the same way as the update
            // command.
            if (this.defaultTagCommands.ContainsKey(Domain.CommEnum.EDataType.Windows))
            {
                com2 = this.defaultTagCommands[Domain.CommEnum.EDataType.Windows];
            }
            else
            {
                com2 = Editor.BLL.Factory.DalFactory.EditorDB.Windows.GetDefaultTagCommand(dbcon, 0);
                this.defaultTagCommands[Domain.CommEnum.EDataType.Windows] = com2;
            }


            // Copying UUID, Tag and the four images from the stored record means validation and
            // the tag rule below work on stored values for these fields, and UUID becomes the
            // update key.
            importwindows.UUID = dbData.UUID;
            importwindows.Tag = dbData.Tag;
            importwindows.Image1 = dbData.Image1;
            importwindows.Image2 = dbData.Image2;
            importwindows.Image3 = dbData.Image3;
            importwindows.Image4 = dbData.Image4;
            var validErrors = EditorDB.BWindows.ToValid(this.taskCommand.Key, importwindows);
            List<Editor.Domain.Common.LocalStatusModel> validModels = null;
            if (validErrors != null && validErrors.Count > 0)
            {
                validModels = new List<Domain.Common.LocalStatusModel>();
                foreach (var _validerror in validErrors)
                {
                    Editor.Domain.Common.LocalStatusModel _LocalStatusModel = new Domain.Common.LocalStatusModel();
                    _LocalStatusModel.ColumnName = _validerror.ColumnName;
                    _LocalStatusModel.ErrorCode = _validerror.ErrorCode;
                    validModels.Add(_LocalStatusModel);
                }
            }
            // Stored statuses are deserialized and their RepeatID and RepeatID2 entries dropped
            // before new errors are added. For example, stored [RepeatID, X] plus new [Y] becomes
            // [X, Y], and with no new errors only [X] remains.
            List<Editor.Domain.Common.LocalStatusModel> localStatusModels = Editor.Domain.Common.JsonHelper.Deserialize<List<Domain.Common.LocalStatusModel>>(dbData.LocalStatus);
            if (validModels != null && validModels.Count > 0)
            {
                if (localStatusModels == null)
                {
                    localStatusModels = new List<Domain.Common.LocalStatusModel>();
                }
                else
                {
                    localStatusModels.RemoveAll(_item => _item.ColumnName == "RepeatID" || _item.ColumnName == "RepeatID2");
                }
                localStatusModels.AddRange(validModels);
            }
            else if (localStatusModels != null)
            {
                localStatusModels.RemoveAll(_item => _item.ColumnName == "RepeatID" || _item.ColumnName == "RepeatID2");
            }
            // If nothing is left after merging, LocalStatus is cleared to an empty string instead
            // of storing an empty JSON array.
            if (localStatusModels == null || localStatusModels.Count == 0)
            {
                importwindows.LocalStatus = "";
            }
            else
            {
                importwindows.LocalStatus = Editor.Domain.Common.JsonHelper.SerializeObject(localStatusModels);
            }
            // Only a Default tag is promoted to Update; any other stored tag is kept as it was.
            if (importwindows.Tag == Domain.CommEnum.ETagType.Default)
            {
                importwindows.Tag = Domain.CommEnum.ETagType.Update;
            }

            // The UUID is recorded in UpdatedWindowUuids before the command runs, so it stays
            // listed even if execution throws afterwards.
            this.UpdatedWindowUuids.Add(importwindows.UUID);
            // UUID is bound separately from the column parameters because it identifies the row
            // and is not in the update column list.
            Factory.DalFactory.EditorDB.Windows.SetParameter(com, "UUID", importwindows.UUID);
            Factory.DalFactory.EditorDB.Windows.SetParameter(com, importwindows, _UpdateColumns.ToArray());

            Factory.DalFactory.EditorDB.Windows.ExecuteNonQuery(com);

            // The default-tag command runs only when IgnoreTagCheck is 0, and only after the main
            // update has succeeded.
            if(Domain.Config.EditorConfig.IgnoreTagCheck == 0){
                Factory.DalFactory.EditorDB.Windows.SetParameter(com2, "UUID", importwindows.UUID);
                Factory.DalFactory.EditorDB.Windows.ExecuteNonQuery(com2);
            }

            treeEditStatus.Add(Domain.CommEnum.EDataType.Windows, parentData.UUID);
            return data2;
        }
        catch (Exception ex)
        {
            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            data2.isError = true;
            data2.ErrorData = GetError(importData.Line, null, null, ex.Message);
            return data2;
        }
    }
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private Domain.Common.Import.ImportReportModel ImportGuide(
        System.Data.Common.DbConnection dbcon, Factory.GridIndexFactory gridIndexFactory, Factory.TreeEditStatusFactory treeEditStatus,
        Domain.Common.Import.ImportPackageModel importData)
    {
        Domain.Common.Import.ImportReportModel data = new Domain.Common.Import.ImportReportModel();
        data.DataType = Domain.CommEnum.EDataType.Guides;
        data.isError = false;

        try
        {
            var parentGroup = GetGroup(importData.ParentPlanName, importData.ParentGroupName);
            // An empty package or an unknown plan/group pair returns a non-error report, so the
            // row is skipped without being reported as failed.
            if (importData.Package == null || importData.Package.Count == 0 || parentGroup == null)
            {
                return data;
            }

            // This instance is replaced by MapPackageToGuides through its out parameter.
            Editor.Domain.EditorDB.MGuides importGuides = new Domain.EditorDB.MGuides();

            data = MapPackageToGuides(importData, out importGuides);

            // A mapping error returns the mapper's own report, so no database work is done for
            // that row.
            if (data.isError)
            {
                return data;
            }

            // 检查房号/RepeatID/
            EditorDB.BGuides.UpdateRepeat(importGuides);

            // 查找重复
            Domain.EditorDB.MGuides dbGuides = null;
            // A parent group tagged Add is never searched, so guides under it always take the
            // insert path.
            if (parentGroup.Tag != Domain.CommEnum.ETagType.Add)
            {
                // The match is found by the repeat value inside the group's plan and group,
                // loading only the listed columns for the update path.
                dbGuides = EditorDB.BGuides.GetByRepeat(taskCommand.Key, parentGroup.PlanUUID, parentGroup.UUID, importGuides.Repeat, "UUID", "Name", "Sales_Status", "Tag", "LocalStatus");
            }

            // 数据库中存在相应户型
            if (dbGuides != null
                && importSelectResult.Setting.FengwuOpt == Domain.Common.Import.FengwuOperat.Replace)
            {
                // Update happens only when a stored guide matches and the import setting is
                // Replace. Otherwise the guide is inserted, even when a match exists.
                data = ImportGuideUpdate(importData, dbcon, treeEditStatus, importGuides, dbGuides, parentGroup);
            }
            else
            {
                data = ImportGuideInsert(importData, dbcon, gridIndexFactory, treeEditStatus, importGuides, parentGroup);
            }

            return data;
        }
        catch (Exception ex)
        {
            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            // The report marked here may be the one returned by MapPackageToGuides if the
            // exception came after mapping.
            data.isError = true;
            data.ErrorData = GetError(importData.Line, null, null, ex.Message);
            return data;
        }
    }
}}
