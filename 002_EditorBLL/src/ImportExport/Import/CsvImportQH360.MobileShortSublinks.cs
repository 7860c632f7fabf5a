/*
 * Imports one CSV row of mobile short sublinks under a parent group found by plan and group name.
 * ImportMobileShortSublinks maps the row's columns into a model with MapSublinkColumns and
 * computes its Repeat key. Unless the parent group is itself newly added, it looks up a stored
 * record with the same key, then overwrites that record (UpdateSublinks) or writes a new one
 * (InsertSublinks). Insert, update and tag commands are cached per data type in shared
 * dictionaries, so the first row that needs a command builds it and later rows reuse it.
 * Validation errors are kept as JSON in LocalStatus, and the grid and tree factories are told
 * which group changed. ImportShortGuides follows the same flow for short guides, and each method
 * here logs any exception and returns an error report carrying the package line.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using CsvHelper;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using System.Linq;
using Editor.Domain.Common.Import;
using Editor.Domain.Error;

namespace Editor.BLL.ImportExport.Import {
    /// <summary>
    /// Csv导入辅助类
    /// </summary>
    public partial class CsvImportQH360 {
        #region 导入android 数据移动键
        /// <summary>
        /// Handles one package. An empty package or a parent group that cannot be resolved returns
        /// a report with isError false, so the row is skipped without any database write and
        /// without an error entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel ImportMobileShortSublinks(DbConnection conn, GridIndexFactory factory, TreeEditStatusFactory treeFactory, ImportPackageModel pkg) {
            ImportReportModel report = new ImportReportModel();
            report.DataType = EDataType.MobileShortSublinks;
            report.isError = false;
            try {
                // 获取父目录
                MGroup mgParent = GetGroup(pkg.ParentPlanName, pkg.ParentGroupName);
                if (pkg.Package == null || pkg.Package.Count == 0 || mgParent == null)
                    return report;

                // 获取一条记录
                MMobileShortSublinks mobileShortSublinks = new MMobileShortSublinks();
                // The out parameter replaces the model created just above. The report returned
                // here becomes this method's report, so a mapping error stops processing before
                // any lookup or write.
                report = MapSublinkColumns(pkg, out mobileShortSublinks);
                if (report.isError)
                    return report;

                // 同步repeat
                BMobileShortSublinks.UpdateRepeat(mobileShortSublinks);

                // 查找内部信息
                MMobileShortSublinks mobileShortSublinksIn = null;
                // A parent group tagged Add was created during this import, so no stored child can
                // match yet. The lookup is skipped and the row always takes the insert path.
                if (mgParent.Tag == ETagType.Add) {
                    mobileShortSublinksIn = null;
                }
                else {
                    // Only UUID, Tag, LocalStatus and Repeat are loaded, which are the fields
                    // UpdateSublinks reads from the stored record.
                    mobileShortSublinksIn = BMobileShortSublinks.GetByRepeat(taskCommand.Key, mgParent.PlanUUID, mgParent.UUID, mobileShortSublinks.Repeat, new string[] { "UUID", "Tag", "LocalStatus", "Repeat" });
                }

                // Overwriting needs both a stored record with the same Repeat and the Replace
                // setting. With no match, or with a match and any other setting, the row is
                // inserted as a new record.
                if (mobileShortSublinksIn != null && importSelectResult.Setting.FengwuOpt == FengwuOperat.Replace) {
                    // 重复覆盖
                    report = UpdateSublinks(pkg, conn, treeFactory, mobileShortSublinks, mobileShortSublinksIn, mgParent);
                }
                else {
                    // 直接操作
                    report = InsertSublinks(pkg, conn, factory, treeFactory, mobileShortSublinks, mgParent);
                }

                return report;
            }
            catch (Exception ex) {
                // Failures anywhere in the flow, including inside the helpers' own callers, end
                // here with the raw exception message attached to the package line.
                ServiceLocator.GetLogParent().Print.Error(ex);
                report.isError = true;
                report.ErrorData = GetError(pkg.Line, null, null, ex.Message);
                return report;
            }
        }

        /// <summary>
        /// Copies each recognised column of the package onto a fresh model, ignoring unknown column
        /// names. Columns missing from the package leave their fields at the model's defaults. An
        /// unparsable pause value stops the loop and returns an error naming that column's title
        /// and raw value. Fields mapped before that point stay on the out model.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel MapSublinkColumns(ImportPackageModel pkg, out MMobileShortSublinks mobileShortSublinks) {
            ImportReportModel report = new ImportReportModel();
            report.DataType = EDataType.MobileShortSublinks;
            report.isError = false;
            // Assigned before the try block, so the caller gets a model through the out parameter
            // even when an error report is returned.
            mobileShortSublinks = new MMobileShortSublinks();

            try {
                foreach (ImportDataModel data in pkg.Package) {
                    switch (data.Column) {
                        case "text1":
                            mobileShortSublinks.Text1 = data.Data;
                            break;
                        case "url1":
                            string v1 = data.Data;
                            // UrlCheck takes the value by ref, so the stored URL is whatever
                            // UrlCheck leaves in v1, not necessarily the raw cell. The same
                            // applies to url2 through url10.
                            UrlCheck(ref v1);
                            mobileShortSublinks.Url1 = v1;
                            break;
                        case "text2":
                            mobileShortSublinks.Text2 = data.Data;
                            break;
                        case "url2":
                            string v2 = data.Data;
                            UrlCheck(ref v2);
                            mobileShortSublinks.Url2 = v2;
                            break;
                        case "text3":
                            mobileShortSublinks.Text3 = data.Data;
                            break;
                        case "url3":
                            string v3 = data.Data;
                            UrlCheck(ref v3);
                            mobileShortSublinks.Url3 = v3;
                            break;
                        case "text4":
                            mobileShortSublinks.Text4 = data.Data;
                            break;
                        case "url4":
                            string v4 = data.Data;
                            UrlCheck(ref v4);
                            mobileShortSublinks.Url4 = v4;
                            break;
                        case "text5":
                            mobileShortSublinks.Text5 = data.Data;
                            break;
                        case "url5":
                            string v5 = data.Data;
                            UrlCheck(ref v5);
                            mobileShortSublinks.Url5 = v5;
                            break;
                        case "text6":
                            mobileShortSublinks.Text6 = data.Data;
                            break;
                        case "url6":
                            string v6 = data.Data;
                            UrlCheck(ref v6);
                            mobileShortSublinks.Url6 = v6;
                            break;
                        case "text7":
                            mobileShortSublinks.Text7 = data.Data;
                            break;
                        case "url7":
                            string v7 = data.Data;
                            UrlCheck(ref v7);
                            mobileShortSublinks.Url7 = v7;
                            break;
                        case "text8":
                            mobileShortSublinks.Text8 = data.Data;
                            break;
                        case "url8":
                            string v8 = data.Data;
                            UrlCheck(ref v8);
                            mobileShortSublinks.Url8 = v8;
                            break;
                        case "text9":
                            mobileShortSublinks.Text9 = data.Data;
                            break;
                        case "url9":
                            string v9 = data.Data;
                            UrlCheck(ref v9);
                            mobileShortSublinks.Url9 = v9;
                            break;
                        case "text10":
                            mobileShortSublinks.Text10 = data.Data;
                            break;
                        case "url10":
                            string v10 = data.Data;
                            UrlCheck(ref v10);
                            mobileShortSublinks.Url10 = v10;
                            break;
                        case "pause":
                            EPause epause = EPause.enable;
                            // IsPause writes the parsed value into epause through its out
                            // parameter. The enable value set above is only an initial value and
                            // is not kept as a fallback, because a false result takes the error
                            // branch.
                            if (importHelper.IsPause(data.Data, out epause)) {
                                mobileShortSublinks.Pause = epause;
                            }
                            else {
                                // The generic "[Import Error]" message is paired with the column
                                // title and cell text so the report points at the failing cell.
                                report.isError = true;
                                report.ErrorData = GetError(pkg.Line, data.Title, data.Data, "[Import Error]");
                                return report;
                            }
                            break;
                        default:
                            break;
                    }
                }

                return report;

            }
            catch (Exception ex) {
                ServiceLocator.GetLogParent().Print.Error(ex);
                report.isError = true;
                report.ErrorData = GetError(pkg.Line, null, null, ex.Message);
                return report;
            }
        }

        /// <summary>
        /// Writes a new record under mgParent. Defaults are applied first and the parent plan and
        /// group identifiers set next. Repeat and the backup fields are then recomputed on the
        /// final model before validation and the insert.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel InsertSublinks(ImportPackageModel pkg, DbConnection conn, GridIndexFactory gridFactory, TreeEditStatusFactory treeFactory, MMobileShortSublinks mobileShortSublinks, MGroup mgParent) {
            ImportReportModel report = new ImportReportModel();
            report.DataType = EDataType.MobileShortSublinks;
            report.isError = false;
            try {
                BMobileShortSublinks.SetAddDefault(taskCommand.Key, mobileShortSublinks);
                mobileShortSublinks.PlanUUID = mgParent.PlanUUID;
                mobileShortSublinks.PlanID = mgParent.PlanID;
                mobileShortSublinks.GroupUUID = mgParent.UUID;
                mobileShortSublinks.GroupID = mgParent.ID;

                BMobileShortSublinks.UpdateRepeat(mobileShortSublinks);
                BMobileShortSublinks.UpdateBak(mobileShortSublinks);

                // Each validation result becomes a LocalStatusModel holding its column name and
                // error code. No results leave LocalStatus as an empty string instead of an empty
                // JSON array.
                List<ValidResult> lstValida = BMobileShortSublinks.ToValid(taskCommand.Key, mobileShortSublinks);
                List<LocalStatusModel> localStatus = null;
                if (lstValida != null && lstValida.Count > 0) {
                    localStatus = new List<LocalStatusModel>();
                    foreach (ValidResult item in lstValida) {
                        LocalStatusModel v = new LocalStatusModel();
                        v.ColumnName = item.ColumnName;
                        v.ErrorCode = item.ErrorCode;
                        localStatus.Add(v);
                    }
                }

                if (localStatus == null || localStatus.Count == 0) {
                    mobileShortSublinks.LocalStatus = "";
                }
                else {
                    mobileShortSublinks.LocalStatus = JsonHelper.SerializeObject(localStatus);
                }

                DbCommand insert = null;
                // The insert command is prepared once per data type on this connection and cached
                // in insertCommands. Later rows only rebind parameters.
                if (insertCommands.ContainsKey(EDataType.MobileShortSublinks)) {
                    insert = insertCommands[EDataType.MobileShortSublinks];
                }
                else {
                    insert = DalFactory.EditorDB.MobileShortSublinks.GetInsertCommand(conn);
                    insertCommands[EDataType.MobileShortSublinks] = insert;
                }

                DalFactory.EditorDB.MobileShortSublinks.SetParameter(insert, mobileShortSublinks);
                // An exception from the insert jumps to the catch block, so groupRowIdMap, the
                // grid index and the tree status are updated only after a successful write.
                DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(insert);

                // 工程源中创建了键，修改工程源文件状态
                groupRowIdMap[mobileShortSublinks.GroupUUID] = mobileShortSublinks.GroupUUID;
                // 网格
                gridFactory.Add(EDataType.MobileShortSublinks, mgParent.UUID, mobileShortSublinks.UUID);
                // The grid gets the new record's UUID, while the tree only needs the parent
                // group's UUID to mark its edit status.
                treeFactory.Add(EDataType.MobileShortSublinks, mgParent.UUID);

                return report;
            }
            catch (Exception ex) {
                ServiceLocator.GetLogParent().Print.Error(ex);
                report.isError = true;
                report.ErrorData = GetError(pkg.Line, null, null, ex.Message);
                return report;
            }
        }

        /// <summary>
        /// Overwrites the stored record that has the same Repeat. It keeps that record's UUID and
        /// Tag, writes only the columns present in the package, and merges LocalStatus so errors
        /// for columns that are not rewritten survive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel UpdateSublinks(ImportPackageModel pkg, DbConnection conn, TreeEditStatusFactory treeFactory, MMobileShortSublinks mobileShortSublinks, MMobileShortSublinks mobileShortSublinksIn, MGroup parentGroup) {
            ImportReportModel report = new ImportReportModel();
            report.DataType = EDataType.MobileShortSublinks;
            report.isError = false;
            try {
                // UUID, Repeat and LocalStatus are always written. Each package column also listed
                // in MobileShortSublinksColumn is added, so a row carrying text1 and url1, both
                // listed, gives five columns.
                List<string> _UpdateColumns = new List<string>() {
                    "UUID",
                    "Repeat",
                    "LocalStatus"
                };

                foreach (ImportDataModel item in pkg.Package) {
                    if (ImportUpdateColumn.QH360Column.MobileShortSublinksColumn.ContainsKey(item.Column)) {
                        _UpdateColumns.Add(item.Column);
                    }
                }

                DbCommand cmdUpdate = null;
                if (updateCommands.ContainsKey(EDataType.MobileShortSublinks)) {
                    cmdUpdate = updateCommands[EDataType.MobileShortSublinks];
                }
                else {
                    // Built from the column list of the first row that reaches this point and then
                    // cached in updateCommands. Later rows reuse it and bind values through their
                    // own column list below.
                    cmdUpdate = DalFactory.EditorDB.MobileShortSublinks.GetUpdateCommand(conn, 0, _UpdateColumns.ToArray());
                    updateCommands[EDataType.MobileShortSublinks] = cmdUpdate;
                }

                DbCommand cmdTag = null;
                if (defaultTagCommands.ContainsKey(EDataType.MobileShortSublinks)) {
                    cmdTag = defaultTagCommands[EDataType.MobileShortSublinks];
                }
                else {
                    // The tag command is cached in defaultTagCommands in the same way and run
                    // after the update when tag checking is on.
                    cmdTag = DalFactory.EditorDB.MobileShortSublinks.GetDefaultTagCommand(conn, 0);
                    defaultTagCommands[EDataType.MobileShortSublinks] = cmdTag;
                }

                // Taking the stored UUID makes the update target the existing row. Taking its Tag
                // lets the check below decide whether the record must be marked as changed.
                mobileShortSublinks.UUID = mobileShortSublinksIn.UUID;
                mobileShortSublinks.Tag = mobileShortSublinksIn.Tag;

                List<ValidResult> lstValida = BMobileShortSublinks.ToValid(taskCommand.Key, mobileShortSublinks);
                List<LocalStatusModel> lstNew = null;
                if (lstValida != null && lstValida.Count > 0) {
                    lstNew = new List<LocalStatusModel>();
                    foreach (ValidResult item in lstValida) {
                        LocalStatusModel v = new LocalStatusModel();
                        v.ColumnName = item.ColumnName;
                        v.ErrorCode = item.ErrorCode;
                        lstNew.Add(v);
                    }
                }

                // Old entries for columns being written are dropped and the new ones appended. If
                // the old list holds entries for columns A and B, only A is written and A has a
                // new error, the result is B's old entry followed by A's new one. With no new
                // errors, entries for written columns are still removed.
                List<LocalStatusModel> lstOld = JsonHelper.Deserialize<List<LocalStatusModel>>(mobileShortSublinksIn.LocalStatus);
                if (lstNew != null && lstNew.Count > 0) {
                    if (lstOld == null) {
                        lstOld = new List<LocalStatusModel>();
                    }
                    else {
                        lstOld.RemoveAll(a => _UpdateColumns.Contains(a.ColumnName));
                    }
                    lstOld.AddRange(lstNew);
                }
                else {
                    if (lstOld != null) {
                        lstOld.RemoveAll(a => _UpdateColumns.Contains(a.ColumnName));
                    }
                }


                // An empty merged list is stored as an empty string, matching the insert path.
                if (lstOld == null || lstOld.Count == 0) {
                    mobileShortSublinks.LocalStatus = "";
                }
                else {
                    mobileShortSublinks.LocalStatus = JsonHelper.SerializeObject(lstOld);
                }

                // Only Default becomes Update. Any other tag is written back unchanged.
                if (mobileShortSublinks.Tag == ETagType.Default) {
                    // 强制修改为修改
                    mobileShortSublinks.Tag = ETagType.Update;
                }

                // The UUID is recorded in ProcessedUuids before the update runs, so it stays
                // recorded even if the update then throws.
                ProcessedUuids.Add(mobileShortSublinks.UUID);
                // UUID is bound on its own first, then the values of the listed columns are bound
                // from the model.
                DalFactory.EditorDB.MobileShortSublinks.SetParameter(cmdUpdate, "UUID", mobileShortSublinks.UUID);
                DalFactory.EditorDB.MobileShortSublinks.SetParameter(cmdUpdate, mobileShortSublinks, _UpdateColumns.ToArray());
                DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(cmdUpdate);

                // The default-tag command runs only when IgnoreTagCheck is 0, and it runs for the
                // same UUID right after the update.
                if (EditorConfig.IgnoreTagCheck == 0) {
                    DalFactory.EditorDB.MobileShortSublinks.SetParameter(cmdTag, "UUID", mobileShortSublinks.UUID);
                    DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(cmdTag);
                }

                // Only the tree status is touched, because no new record exists for the grid index
                // to add.
                treeFactory.Add(EDataType.MobileShortSublinks, parentGroup.UUID);

                return report;
            }
            catch (Exception ex) {
                ServiceLocator.GetLogParent().Print.Error(ex);
                report.isError = true;
                report.ErrorData = GetError(pkg.Line, null, null, ex.Message);
                return report;
            }
        }

        /// <summary>
        /// Same flow as ImportMobileShortSublinks for short guides: ParseShortGuide maps the row,
        /// and the Repeat match plus the Replace setting choose UpdateShortGuide over
        /// InsertShortGuide. An empty package or unresolved parent returns a non-error report.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel ImportShortGuides(DbConnection conn, GridIndexFactory factory, TreeEditStatusFactory treeFactory, ImportPackageModel pkg) {
            ImportReportModel report = new ImportReportModel();
            report.DataType = EDataType.ShortGuides;
            report.isError = false;
            try {
                // 获取父目录
                MGroup mgParent = GetGroup(pkg.ParentPlanName, pkg.ParentGroupName);
                if (pkg.Package == null || pkg.Package.Count == 0 || mgParent == null)
                    return report;

                // 获取一条记录
                MShortGuides shortGuides = new MShortGuides();
                report = ParseShortGuide(pkg, out shortGuides);
                if (report.isError)
                    return report;

                // 同步repeat
                BShortGuides.UpdateRepeat(shortGuides);

                // 查找内部信息
                MShortGuides shortGuidesIn = null;
                // As for sublinks, a parent group tagged Add was created during this import, so
                // the lookup is skipped and the guide is inserted.
                if (mgParent.Tag == ETagType.Add) {
                    shortGuidesIn = null;
                }
                else {
                    shortGuidesIn = BShortGuides.GetByRepeat(taskCommand.Key, mgParent.PlanUUID, mgParent.UUID, shortGuides.Repeat, new string[] { "UUID", "Tag", "LocalStatus", "Repeat" });
                }

                // A match alone does not overwrite. Without the Replace setting a second record is
                // inserted.
                if (shortGuidesIn != null && importSelectResult.Setting.FengwuOpt == FengwuOperat.Replace) {
                    // 重复覆盖
                    report = UpdateShortGuide(pkg, conn, treeFactory, shortGuides, shortGuidesIn, mgParent);
                }
                else {
                    // 直接操作
                    report = InsertShortGuide(pkg, conn, factory, treeFactory, shortGuides, mgParent);
                }

                return report;
            }
            catch (Exception ex) {
                ServiceLocator.GetLogParent().Print.Error(ex);
                report.isError = true;
                report.ErrorData = GetError(pkg.Line, null, null, ex.Message);
                return report;
            }
        }
        #endregion
    }
}
