/*
 * Imports parsed CSV rows of two record kinds, sublinks and windows, into an existing group, and
 * also holds an insert helper for phone records. ImportSublink and ImportWindow find the parent
 * group by plan and group name and turn the row's column/value package into a model through the
 * out-parameter overloads. They then compute the Repeat key and look for a matching record under
 * that group, skipping the lookup when the group is tagged Add, and choose insert or update from
 * the import settings. The insert and update helpers fill in parent identifiers, run validation
 * and store any errors as JSON in LocalStatus. They run DbCommands cached per data type in the
 * shared insertCommands, updateCommands and defaultTagCommands dictionaries, so the first call for
 * a type builds the command that later rows reuse. Every method returns an ImportReportModel and
 * turns a caught exception into a logged error tied to the CSV line.
 */
using Bootstrap2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Editor.Domain;
using CsvHelper;
using Editor.BLL.ImportExport.Export;

using Editor.Domain.EditorDB;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using System.Collections.Concurrent;
namespace Editor.BLL.ImportExport.Import
{
    public partial class CsvImportQH360
    {
        //返回报告模型
        private ImportReportModel CreateKeywordsAddSql(ImportPackageModel CSVContext, System.Data.Common.DbConnection dbconn, GridIndexFactory gridindex, TreeEditStatusFactory treeStatus, MPhone phone, MPhone oldphone, MGroup _parentmgroup)
        {
            // Inserts a phone under the given parent group; the CSV context is used only for its
            // line number when an exception is reported.
            ImportReportModel M_ImportReport = new ImportReportModel();
            M_ImportReport.DataType = EDataType.Phone;
            M_ImportReport.isError = false;
            try
            {
                // Defaults are applied first, and the four parent fields are assigned afterwards,
                // so whatever SetAddDefault put in them is overwritten by the group's values.
                BPhone.SetAddDefault(taskCommand.Key, phone);
                phone.PlanUUID = _parentmgroup.PlanUUID;
                phone.PlanID = _parentmgroup.PlanID;
                phone.GroupUUID = _parentmgroup.UUID;
                phone.GroupID = _parentmgroup.ID;
                // Repeat and backup values are recomputed from the phone as it now stands, with
                // defaults and parent identifiers in place.
                BPhone.UpdateRepeat(phone);
                BPhone.UpdateBak(phone);
                // Each validation failure becomes a column name and error code pair; with no
                // failures LocalStatus is set to the empty string rather than to a serialized
                // empty list.
                List<Editor.Domain.Error.ValidResult> _Err = BPhone.ToValid(taskCommand.Key, phone,null, true);
                List<LocalStatusModel> _temp = null;
                if (_Err != null && _Err.Count > 0)
                {
                    _temp = new List<LocalStatusModel>();
                    foreach (var item in _Err)
                    {
                        LocalStatusModel _model = new LocalStatusModel();
                        _model.ColumnName = item.ColumnName;
                        _model.ErrorCode = item.ErrorCode;
                        _temp.Add(_model);
                    }
                }
                if (_temp == null || _temp.Count == 0)
                {
                    phone.LocalStatus = "";
                }
                else
                {
                    phone.LocalStatus = JsonHelper.SerializeObject(_temp);
                }
                System.Data.Common.DbCommand m_KeywordsLogCommand = null;
                // The insert command is created once per data type and cached; later rows only
                // rebind parameters. The cache key is the data type alone, so the connection
                // passed on the first call is the one the command keeps.
                if (insertCommands.ContainsKey(EDataType.Phone))
                {
                    m_KeywordsLogCommand = insertCommands[EDataType.Phone];
                }
                else
                {
                    m_KeywordsLogCommand = DalFactory.EditorDB.Phone.GetInsertCommand(dbconn);
                    insertCommands[EDataType.Phone] = m_KeywordsLogCommand;
                }

                DalFactory.EditorDB.Phone.SetParameter(m_KeywordsLogCommand, phone);
                DalFactory.EditorDB.Phone.ExecuteNonQuery(m_KeywordsLogCommand);
                // importedIdMap gets the group UUID as both key and value; the grid index and tree
                // status are then told of the new phone under the parent group.
                importedIdMap[phone.GroupUUID] = phone.GroupUUID;
                gridindex.Add(EDataType.Phone, _parentmgroup.UUID, phone.UUID);
                treeStatus.Add(EDataType.Phone, _parentmgroup.UUID);
                return M_ImportReport;
            }
            catch (Exception ex)
            {
                // An exception here is reported with only its message; the row may already be
                // written if the failure comes after ExecuteNonQuery.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                M_ImportReport.isError = true;
                M_ImportReport.ErrorData = GetError(CSVContext.Line, null, null, ex.Message);
                return M_ImportReport;
            }


        }
        #region 顶通链接
        //返回报告模型
        private ImportReportModel ImportSublink(System.Data.Common.DbConnection dbconn, GridIndexFactory gridindex, TreeEditStatusFactory treeStatus, ImportPackageModel CSVContext)
        {
            // The early return below leaves isError false, so a row with an empty package or an
            // unknown parent group produces a non-error report and writes nothing.
            ImportReportModel M_ImportReport = new ImportReportModel();
            M_ImportReport.DataType = EDataType.Sublink;
            M_ImportReport.isError = false;
            try
            {
                MGroup _parentmgroup = GetGroup(CSVContext.ParentPlanName, CSVContext.ParentGroupName);
                if (CSVContext.Package == null || CSVContext.Package.Count == 0 || _parentmgroup == null)
                {
                    return M_ImportReport;
                }
                MSublink sublink = new MSublink();
                // The out overload parses the package into the sublink, and its report replaces
                // the one created above; a parse error stops processing before any lookup.
                M_ImportReport = CreateKeywordsAddSql(CSVContext, out sublink);
                if (M_ImportReport.isError)
                {
                    return M_ImportReport;
                }
                // Repeat must be computed before GetByRepeat, which matches existing sublinks on
                // that value.
                BSublink.UpdateRepeat(sublink);
                MSublink oldsublink = null;
                // A parent tagged Add is treated as holding no sublinks, so no lookup is made.
                // Otherwise only UUID, LocalStatus and Tag are fetched, and these are the old
                // fields that the update path reads.
                if (_parentmgroup.Tag == ETagType.Add)
                {
                    oldsublink = null;
                }
                else
                {
                    oldsublink = BSublink.GetByRepeat(taskCommand.Key, _parentmgroup.PlanUUID, _parentmgroup.UUID, sublink.Repeat, new string[] { JW_Sublink.UUID, JW_Sublink.LocalStatus, JW_Sublink.Tag });
                }
                // No match inserts only under Insert or InsertUpdate, and a match updates only
                // under Update or InsertUpdate. For example, ImportOpt Update with no match falls
                // through to the final return, so nothing is written and no error is reported.
                if (oldsublink == null)
                {
                    if (importSelectResult.Setting.ImportOpt == ImportOperat.Insert || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        M_ImportReport = CreateSublinkAddSql(CSVContext, dbconn, gridindex, treeStatus, sublink, _parentmgroup);
                        return M_ImportReport;
                    }
                }
                else if (importSelectResult.Setting.ImportOpt == ImportOperat.Update || importSelectResult.Setting.ImportOpt == ImportOperat.InsertUpdate)
                {
                    M_ImportReport = CreateSublinkUpdateSql(CSVContext, dbconn, treeStatus, sublink, oldsublink, _parentmgroup);
                    return M_ImportReport;
                }
                return M_ImportReport;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                M_ImportReport.isError = true;
                M_ImportReport.ErrorData = GetError(CSVContext.Line, null, null, ex.Message);
                return M_ImportReport;
            }
        }

        //返回报告模型
        private ImportReportModel ImportWindow(System.Data.Common.DbConnection dbconn, GridIndexFactory gridindex, TreeEditStatusFactory treeStatus, ImportPackageModel CSVContext)
        {
            // Follows the same steps as ImportSublink for window records, but chooses between
            // update and insert with FengwuOpt instead of ImportOpt.
            ImportReportModel M_ImportReport = new ImportReportModel();
            M_ImportReport.DataType = EDataType.Windows;
            M_ImportReport.isError = false;
            try
            {
                MGroup _parentmgroup = GetGroup(CSVContext.ParentPlanName, CSVContext.ParentGroupName);
                if (CSVContext.Package == null || CSVContext.Package.Count == 0 || _parentmgroup == null)
                {
                    return M_ImportReport;
                }
                MWindows windows = new MWindows();
                // This overload takes an out MWindows and parses the window columns; a Pause parse
                // failure returns its error report here.
                M_ImportReport = CreateSublinkAddSql(CSVContext, out windows);
                if (M_ImportReport.isError)
                {
                    return M_ImportReport;
                }
                BWindows.UpdateRepeat(windows);
                MWindows oldwindows = null;
                if (_parentmgroup.Tag == ETagType.Add)
                {
                    oldwindows = null;
                }
                else
                {
                    // The lookup requests a fixed column list, part of it resolved through the
                    // string table at run time.
                    oldwindows = BWindows.GetByRepeat(taskCommand.Key, _parentmgroup.PlanUUID, _parentmgroup.UUID, windows.Repeat, new string[] { JW_Windows.UUID, JW_Windows.UUID, JW_Windows.Tag, StringTable.StringTable.GetString(28908), StringTable.StringTable.GetString(28924), StringTable.StringTable.GetString(28940), StringTable.StringTable.GetString(28956) });
                }
                // Only a match combined with FengwuOpt Replace takes the update path. Every other
                // case inserts, including a match under any other FengwuOpt, so a second window
                // with the same Repeat is added beside the first.
                if (oldwindows != null && importSelectResult.Setting.FengwuOpt == FengwuOperat.Replace)
                {
                    M_ImportReport = UpdateWindow(CSVContext, dbconn, treeStatus, windows, oldwindows, _parentmgroup);
                }
                else
                {
                    M_ImportReport = InsertWindow(CSVContext, dbconn, gridindex, treeStatus, windows, _parentmgroup);
                }
                return M_ImportReport;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                M_ImportReport.isError = true;
                M_ImportReport.ErrorData = GetError(CSVContext.Line, null, null, ex.Message);
                return M_ImportReport;
            }
        }

        //返回报告模型
        private ImportReportModel CreateSublinkAddSql(ImportPackageModel CSVContext, out MWindows phone)
        {
            // Fills a new window from the package by column. Columns not in the switch are
            // ignored, and a repeated column overwrites the earlier value.
            ImportReportModel M_ImportReport = new ImportReportModel();
            M_ImportReport.DataType = EDataType.Windows;
            M_ImportReport.isError = false;
            // The out value is assigned before the try, so the caller always gets an object,
            // partly filled if parsing stopped early.
            phone = new MWindows();
            try
            {
                foreach (ImportDataModel item in CSVContext.Package)
                {
                    switch (item.Column)
                    {
                        case JW_Windows.Title1:
                            phone.Title1 = item.Data;
                            break;
                        case JW_Windows.Description1:
                            phone.Description1 = item.Data;
                            break;
                        case JW_Windows.Url1:
                            // UrlCheck takes the value by reference and may rewrite it before it
                            // is stored; the same applies to the other three URL columns.
                            String temp1 = item.Data;
                            UrlCheck(ref temp1);
                            phone.Url1 = temp1;
                            break;
                        case JW_Windows.Title2:
                            phone.Title2 = item.Data;
                            break;
                        case JW_Windows.Description2:
                            phone.Description2 = item.Data;
                            break;
                        case JW_Windows.Url2:
                            String temp2 = item.Data;
                            UrlCheck(ref temp2);
                            phone.Url2 = temp2;
                            break;
                        case JW_Windows.Title3:
                            phone.Title3 = item.Data;
                            break;
                        case JW_Windows.Description3:
                            phone.Description3 = item.Data;
                            break;
                        case JW_Windows.Url3:
                            String temp3 = item.Data;
                            UrlCheck(ref temp3);
                            phone.Url3 = temp3;
                            break;
                        case JW_Windows.Title4:
                            phone.Title4 = item.Data;
                            break;
                        case JW_Windows.Description4:
                            phone.Description4 = item.Data;
                            break;
                        case JW_Windows.Url4:
                            String temp4 = item.Data;
                            UrlCheck(ref temp4);
                            phone.Url4 = temp4;
                            break;
                        case JW_Windows.Pause:
                            EPause _openpause;
                            // The first Pause value that IsPause rejects ends parsing with a data
                            // type error naming the column title and the raw value; columns after
                            // it in the package are not applied.
                            if (importHelper.IsPause(item.Data, out _openpause))
                            {
                                phone.Pause = _openpause;
                            }
                            else
                            {
                                M_ImportReport.isError = true;
                                M_ImportReport.ErrorData = GetError(CSVContext.Line, item.Title, item.Data, Define.DIC["Datatype"]);
                                return M_ImportReport;
                            }
                            break;
                        default:
                            break;
                    }
                }
                return M_ImportReport;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                M_ImportReport.isError = true;
                M_ImportReport.ErrorData = GetError(CSVContext.Line, null, null, ex.Message);
                return M_ImportReport;
            }
        }
        #endregion
        //返回报告模型
        private ImportReportModel CreateKeywordsAddSql(ImportPackageModel CSVContext, out MSublink phone)
        {
            // Fills a new sublink from the package; only Desc, DescUrl and Pause are read, and all
            // other columns are ignored.
            ImportReportModel M_ImportReport = new ImportReportModel();
            M_ImportReport.DataType = EDataType.Sublink;
            M_ImportReport.isError = false;

            phone = new MSublink();
            try
            {
                foreach (ImportDataModel item in CSVContext.Package)
                {
                    switch (item.Column)
                    {
                        case JW_Sublink.Desc:
                            phone.Desc = item.Data;
                            break;
                        case JW_Sublink.DescUrl:
                            String temp4 = item.Data;
                            // DescUrl goes through UrlCheck by reference, so the stored value may
                            // differ from the CSV text.
                            UrlCheck(ref temp4);
                            phone.DescUrl = temp4;
                            break;
                        case JW_Sublink.Pause:
                            EPause _openpause;
                            // An unparseable Pause stops parsing and returns a data type error for
                            // that column, as in the window overload.
                            if (importHelper.IsPause(item.Data, out _openpause))
                            {
                                phone.Pause = _openpause;
                            }
                            else
                            {
                                M_ImportReport.isError = true;
                                M_ImportReport.ErrorData = GetError(CSVContext.Line, item.Title, item.Data, Define.DIC["Datatype"]);
                                return M_ImportReport;
                            }
                            break;
                        default:
                            break;
                    }
                }
                return M_ImportReport;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                M_ImportReport.isError = true;
                M_ImportReport.ErrorData = GetError(CSVContext.Line, null, null, ex.Message);
                return M_ImportReport;
            }
        }
        #region 顶通链接生成新的VALUES

        //返回报告模型
        private ImportReportModel CreateSublinkAddSql(ImportPackageModel CSVContext, System.Data.Common.DbConnection dbconn, GridIndexFactory gridindex, TreeEditStatusFactory treeStatus, MSublink phone, MGroup _parentmgroup)
        {
            // Inserts a new sublink under the parent group with the same steps as the phone
            // insert: defaults, parent identifiers, Repeat and backup values, validation into
            // LocalStatus, then the cached insert command.
            ImportReportModel M_ImportReport = new ImportReportModel();
            M_ImportReport.DataType = EDataType.Sublink;
            M_ImportReport.isError = false;
            try
            {
                BSublink.SetAddDefault(taskCommand.Key, phone);
                phone.PlanUUID = _parentmgroup.PlanUUID;
                phone.PlanID = _parentmgroup.PlanID;
                phone.GroupUUID = _parentmgroup.UUID;
                phone.GroupID = _parentmgroup.ID;
                BSublink.UpdateRepeat(phone);
                BSublink.UpdateBak(phone);
                // Passing null as the column list makes validation cover the whole record, not a
                // chosen subset as in the update path.
                List<Editor.Domain.Error.ValidResult> _Err = BSublink.ToValid(taskCommand.Key, phone, null, true);
                List<LocalStatusModel> _temp = null;
                if (_Err != null && _Err.Count > 0)
                {
                    _temp = new List<LocalStatusModel>();
                    foreach (var item in _Err)
                    {
                        LocalStatusModel _model = new LocalStatusModel();
                        _model.ColumnName = item.ColumnName;
                        _model.ErrorCode = item.ErrorCode;
                        _temp.Add(_model);
                    }
                }
                if (_temp == null || _temp.Count == 0)
                {
                    phone.LocalStatus = "";
                }
                else
                {
                    phone.LocalStatus = JsonHelper.SerializeObject(_temp);
                }
                System.Data.Common.DbCommand m_KeywordsLogCommand = null;
                // The sublink insert command is cached under its own data type key, apart from the
                // phone and window commands.
                if (insertCommands.ContainsKey(EDataType.Sublink))
                {
                    m_KeywordsLogCommand = insertCommands[EDataType.Sublink];
                }
                else
                {
                    m_KeywordsLogCommand = DalFactory.EditorDB.Sublink.GetInsertCommand(dbconn);
                    insertCommands[EDataType.Sublink] = m_KeywordsLogCommand;
                }

                DalFactory.EditorDB.Sublink.SetParameter(m_KeywordsLogCommand, phone);
                DalFactory.EditorDB.Sublink.ExecuteNonQuery(m_KeywordsLogCommand);
                // rowIdMap is keyed by the group UUID, so several sublinks in one group share a
                // single entry.
                rowIdMap[phone.GroupUUID] = phone.GroupUUID;
                gridindex.Add(EDataType.Sublink, _parentmgroup.UUID, phone.UUID);
                treeStatus.Add(EDataType.Sublink, _parentmgroup.UUID);
                return M_ImportReport;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                M_ImportReport.isError = true;
                M_ImportReport.ErrorData = GetError(CSVContext.Line, null, null, ex.Message);
                return M_ImportReport;
            }


        }
        //返回报告模型
        private ImportReportModel CreateSublinkUpdateSql(ImportPackageModel CSVContext, System.Data.Common.DbConnection dbconn, TreeEditStatusFactory treeStatus, MSublink sublink, MSublink oldsublink, MGroup _parentmgroup)
        {
            // Overwrites the columns of an existing sublink that the CSV row supplies, and merges
            // validation errors with the ones the old record already held.
            ImportReportModel M_ImportReport = new ImportReportModel();
            M_ImportReport.DataType = EDataType.Sublink;
            M_ImportReport.isError = false;
            try
            {
                // UUID, Tag and LocalStatus are always written. Package columns are added only if
                // they are keys of the sublink column map, so a row with Desc and Pause gives
                // UUID, Tag, LocalStatus, Desc, Pause when both are mapped.
                List<string> _updateCol = new List<string>() { JW_Sublink.UUID, JW_Sublink.Tag, JW_Sublink.LocalStatus };
                foreach (ImportDataModel item in CSVContext.Package)
                {
                    if (ImportUpdateColumn.QH360Column.SublinkColumn.ContainsKey(item.Column))
                    {
                        _updateCol.Add(item.Column);
                    }
                }

                System.Data.Common.DbCommand m_KeywordsLogCommand = null;
                if (updateCommands.ContainsKey(EDataType.Sublink))
                {
                    m_KeywordsLogCommand = updateCommands[EDataType.Sublink];
                }
                else
                {
                    // The update command is built from the first updated row's column list and
                    // then reused for every later sublink update on this import, with only
                    // parameters rebound.
                    m_KeywordsLogCommand = DalFactory.EditorDB.Sublink.GetUpdateCommand(dbconn,0, _updateCol.ToArray());
                    updateCommands[EDataType.Sublink] = m_KeywordsLogCommand;
                }
                System.Data.Common.DbCommand m_DefaultTagLogCommand = null;
                if (defaultTagCommands.ContainsKey(EDataType.Sublink))
                {
                    m_DefaultTagLogCommand = defaultTagCommands[EDataType.Sublink];
                }
                else
                {
                    // The default-tag command is cached in the same way and is run only when tag
                    // checking is enabled.
                    m_DefaultTagLogCommand = DalFactory.EditorDB.Sublink.GetDefaultTagCommand(dbconn, 0);
                    defaultTagCommands[EDataType.Sublink] = m_DefaultTagLogCommand;

                }
                // Copying the old UUID and Tag makes the update target the existing row and
                // carries its tag state forward.
                sublink.UUID = oldsublink.UUID;
                sublink.Tag = oldsublink.Tag;

                // Validation is limited to the updated columns, so errors are recomputed only for
                // fields this row writes.
                List<Editor.Domain.Error.ValidResult> _Err = BSublink.ToValid(taskCommand.Key, sublink, _updateCol, true);
                List<LocalStatusModel> _temp = null;
                if (_Err != null && _Err.Count > 0)
                {
                    _temp = new List<LocalStatusModel>();
                    foreach (var item in _Err)
                    {
                        LocalStatusModel _model = new LocalStatusModel();
                        _model.ColumnName = item.ColumnName;
                        _model.ErrorCode = item.ErrorCode;
                        _temp.Add(_model);
                    }
                }
                // Old errors on updated columns are dropped and the new errors are appended;
                // errors on other columns stay. Example: old Desc:E1 and DescUrl:E2, updated Desc
                // with a new error E3, gives DescUrl:E2, Desc:E3.
                List<LocalStatusModel> _oldvalue = JsonHelper.Deserialize<List<LocalStatusModel>>(oldsublink.LocalStatus);
                if (_temp != null && _temp.Count > 0)
                {
                    if (_oldvalue == null)
                    {
                        _oldvalue = new List<LocalStatusModel>();
                    }
                    else
                    {
                        _oldvalue.RemoveAll(x => _updateCol.Contains(x.ColumnName));
                    }
                    _oldvalue.AddRange(_temp);
                }
                else
                {
                    if (_oldvalue != null)
                    {
                        _oldvalue.RemoveAll(x => _updateCol.Contains(x.ColumnName));
                    }
                }
                // An empty merged list is stored as the empty string, as on insert.
                if (_oldvalue == null || _oldvalue.Count == 0)
                {
                    sublink.LocalStatus = "";
                }
                else
                {
                    sublink.LocalStatus = JsonHelper.SerializeObject(_oldvalue);
                }

                // Only a Default tag is promoted to Update; a record still tagged Add keeps that
                // tag.
                if (sublink.Tag == ETagType.Default)
                {
                    sublink.Tag = ETagType.Update;
                }
                rowIdList.Add(sublink.UUID);
                // UUID is bound by itself and the column values are bound after it; both calls use
                // the current row's column list.
                DalFactory.EditorDB.Sublink.SetParameter(m_KeywordsLogCommand, JW_Sublink.UUID, sublink.UUID);
                DalFactory.EditorDB.Sublink.SetParameter(m_KeywordsLogCommand, sublink, _updateCol.ToArray());
                DalFactory.EditorDB.Sublink.ExecuteNonQuery(m_KeywordsLogCommand);
                // With IgnoreTagCheck at 0, the default-tag command runs for the same UUID after
                // the update.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Sublink.SetParameter(m_DefaultTagLogCommand, JW_Sublink.UUID, sublink.UUID);
                    DalFactory.EditorDB.Sublink.ExecuteNonQuery(m_DefaultTagLogCommand);
                }

                // Only the tree status is marked; the grid index is left alone because the record
                // already existed.
                treeStatus.Add(EDataType.Sublink, _parentmgroup.UUID);
                return M_ImportReport;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                M_ImportReport.isError = true;
                M_ImportReport.ErrorData = GetError(CSVContext.Line, null, null, ex.Message);
                return M_ImportReport;
            }


        }
        #endregion
    }
}
