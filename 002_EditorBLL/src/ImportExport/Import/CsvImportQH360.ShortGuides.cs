/*
 * Handles short-guide rows in a CSV import and checks the import file beforehand. ParseShortGuide
 * maps each cell of a package onto an MShortGuides model by comparing the cell's column name with
 * header texts from the string table. InsertShortGuide adds a new row to a group, and
 * UpdateShortGuide rewrites an existing row and merges its stored validation status. Both store
 * validation errors as JSON in LocalStatus and reuse database commands cached per data type in the
 * insertCommands, updateCommands and defaultTagCommands dictionaries. Check tests a file before
 * import and stores its detected encoding in the fileEncoding field; all four methods log
 * exceptions and report them through their return value instead of throwing.
 */
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using CHelper = CsvHelper;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.BLL.Factory;
using System.Data.Common;
using Editor.Domain.Config;
using Editor.BLL.EditorDB;
using Editor.Domain.Common.Import;
using Pro.QH360API;
using Pro.PlatformQH360;
using Editor.BLL.ImportExport.Export;
using System.Drawing;
using Pro.Common;
using System.Windows;
using Pro.Launcher;
using code = CsvHelper.Configuration.Attributes;
using CsvHelper.Configuration;
using Privonex.Tracking;
using Editor.Domain.Error;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// 360数据导入
    /// </summary>
    public partial class CsvImportQH360
    {
        /// <summary>
        /// 解析短信指南数据行
        /// </summary>
        /// <param name="c"></param>
        /// <param name="aModel"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel ParseShortGuide(ImportPackageModel c, out MShortGuides aModel)
        {
            // The report starts as a success for data type ShortGuides, and every return path
            // hands back this same object, with isError set only when parsing stops.
            ImportReportModel aReport = new ImportReportModel();
            aReport.DataType = EDataType.ShortGuides;
            aReport.isError = false;
            // The out model is created before the try block, so the caller always gets an object,
            // which is only partly filled when an error report comes back.
            aModel = new MShortGuides();
            try
            {
                // Cells are handled in package order; a column that matches no header is ignored,
                // and if a column appears twice the later cell overwrites the earlier value.
                foreach (ImportDataModel d in c.Package)
                {
                    string column = d.Column;
                    #region shortguide
                    // The headers form four guides, each with a title and four text/url pairs
                    // (Title1, Text11/Url11 up to Text14/Url14, then the same for guides 2, 3 and
                    // 4); the header texts are looked up again for every cell.
                    if (column == StringTable.StringTable.GetString(28972))
                    {
                        aModel.Title1 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29196))
                    {
                        aModel.Text11 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29212))
                    {
                        string Url11 = d.Data;
                        // UrlCheck takes its argument by ref and may rewrite it, and a property
                        // cannot be passed by ref, so the value goes through a local before it is
                        // stored on the model.
                        UrlCheck(ref Url11);
                        aModel.Url11 = Url11;
                    }
                    else if (column == StringTable.StringTable.GetString(29226))
                    {
                        aModel.Text12 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29242))
                    {
                        string Url12 = d.Data;
                        UrlCheck(ref Url12);
                        aModel.Url12 = Url12;
                    }
                    else if (column == StringTable.StringTable.GetString(29256))
                    {
                        aModel.Text13 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29272))
                    {
                        string Url13 = d.Data;
                        UrlCheck(ref Url13);
                        aModel.Url13 = Url13;
                    }
                    else if (column == StringTable.StringTable.GetString(29286))
                    {
                        aModel.Text14 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29302))
                    {
                        string Url14 = d.Data;
                        UrlCheck(ref Url14);
                        aModel.Url14 = Url14;
                    }
                    else if (column == StringTable.StringTable.GetString(29028))
                    {
                        aModel.Title2 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29500))
                    {
                        aModel.Text21 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29516))
                    {
                        string Url21 = d.Data;
                        UrlCheck(ref Url21);
                        aModel.Url21 = Url21;
                    }
                    else if (column == StringTable.StringTable.GetString(29530))
                    {
                        aModel.Text22 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29546))
                    {
                        string Url22 = d.Data;
                        UrlCheck(ref Url22);
                        aModel.Url22 = Url22;
                    }
                    else if (column == StringTable.StringTable.GetString(29560))
                    {
                        aModel.Text23 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29576))
                    {
                        string Url23 = d.Data;
                        UrlCheck(ref Url23);
                        aModel.Url23 = Url23;
                    }
                    else if (column == StringTable.StringTable.GetString(29590))
                    {
                        aModel.Text24 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29606))
                    {
                        string Url24 = d.Data;
                        UrlCheck(ref Url24);
                        aModel.Url24 = Url24;
                    }
                    else if (column == StringTable.StringTable.GetString(29084))
                    {
                        aModel.Title3 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29804))
                    {
                        aModel.Text31 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29820))
                    {
                        string Url31 = d.Data;
                        UrlCheck(ref Url31);
                        aModel.Url31 = Url31;
                    }
                    else if (column == StringTable.StringTable.GetString(29834))
                    {
                        aModel.Text32 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29850))
                    {
                        string Url32 = d.Data;
                        UrlCheck(ref Url32);
                        aModel.Url32 = Url32;
                    }
                    else if (column == StringTable.StringTable.GetString(29864))
                    {
                        aModel.Text33 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29880))
                    {
                        string Url33 = d.Data;
                        UrlCheck(ref Url33);
                        aModel.Url33 = Url33;
                    }
                    else if (column == StringTable.StringTable.GetString(29894))
                    {
                        aModel.Text34 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(29910))
                    {
                        string Url34 = d.Data;
                        UrlCheck(ref Url34);
                        aModel.Url34 = Url34;
                    }
                    else if (column == StringTable.StringTable.GetString(29140))
                    {
                        aModel.Title4 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30718))
                    {
                        aModel.Text41 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30734))
                    {
                        string Url41 = d.Data;
                        UrlCheck(ref Url41);
                        aModel.Url41 = Url41;
                    }
                    else if (column == StringTable.StringTable.GetString(30748))
                    {
                        aModel.Text42 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30764))
                    {
                        string Url42 = d.Data;
                        UrlCheck(ref Url42);
                        aModel.Url42 = Url42;
                    }
                    else if (column == StringTable.StringTable.GetString(30778))
                    {
                        aModel.Text43 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30794))
                    {
                        string Url43 = d.Data;
                        UrlCheck(ref Url43);
                        aModel.Url43 = Url43;
                    }
                    else if (column == StringTable.StringTable.GetString(30808))
                    {
                        aModel.Text44 = d.Data;
                    }
                    else if (column == StringTable.StringTable.GetString(30824))
                    {
                        string Url44 = d.Data;
                        UrlCheck(ref Url44);
                        aModel.Url44 = Url44;
                    }
                    else if (column == StringTable.StringTable.GetString(23806))
                    {
                        // The pause column is the only one converted and checked while parsing;
                        // importHelper.IsPause turns the text into an EPause value or reports
                        // failure.
                        EPause aPut;
                        if (importHelper.IsPause(d.Data, out aPut))
                        {
                            aModel.Pause = aPut;
                        }
                        else
                        {
                            // A pause value that cannot be read ends parsing at once, so later
                            // cells in the package are not mapped; the error carries the package
                            // line, column title, raw value and a message from the string table.
                            aReport.isError = true;
                            aReport.ErrorData = GetError(c.Line, d.Title, d.Data, StringTable.StringTable.GetString(27782));
                            return aReport;
                        }
                    }
                    #endregion
                }
                // Reaching this point means every cell was either mapped or ignored, so the report
                // keeps isError false.
                return aReport;
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into an error for the package's line, with no
                // column or value given because the failing cell is not tracked.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                aReport.isError = true;
                aReport.ErrorData = GetError(c.Line, null, null, ex.Message);

                return aReport;
            }
        }

        /// <summary>
        /// 插入短信指南数据
        /// </summary>
        /// <param name="c"></param>
        /// <param name="con"></param>
        /// <param name="gridFactory"></param>
        /// <param name="statusFactory"></param>
        /// <param name="model"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel InsertShortGuide(ImportPackageModel c, DbConnection con, GridIndexFactory gridFactory, TreeEditStatusFactory statusFactory, MShortGuides model, MGroup group)
        {
            ImportReportModel aReport = new ImportReportModel();
            aReport.DataType = EDataType.ShortGuides;
            aReport.isError = false;
            try
            {
                // Defaults come first, and then the plan and group ids and UUIDs are copied from
                // the target group, so the new row belongs to that group and its plan.
                BShortGuides.SetAddDefault(this.taskCommand.Key, model);
                //数据组件
                model.PlanUUID = group.PlanUUID;
                model.PlanID = group.PlanID;
                model.GroupUUID = group.UUID;
                model.GroupID = group.ID;

                // UpdateRepeat and UpdateBak run before ToValid, so validation sees whatever
                // changes these two calls make to the model.
                BShortGuides.UpdateRepeat(model);
                BShortGuides.UpdateBak(model);
                List<ValidResult> ValidResult = BShortGuides.ToValid(this.taskCommand.Key, model);//校验数据
                List<LocalStatusModel> models = null;
                // Each validation result becomes a LocalStatusModel holding only the column name
                // and error code; a null or empty result leaves models null.
                if (ValidResult != null && ValidResult.Count > 0)
                {
                    models = new List<LocalStatusModel>();
                    foreach (var valid in ValidResult)
                    {
                        LocalStatusModel status = new LocalStatusModel();
                        status.ColumnName = valid.ColumnName;
                        status.ErrorCode = valid.ErrorCode;
                        models.Add(status);
                    }

                }
                // A row without validation errors stores an empty string rather than an empty JSON
                // array; for example, two failing columns give a JSON array of two status entries.
                if (models == null || models.Count == 0)
                {
                    model.LocalStatus = "";
                }
                else
                {
                    model.LocalStatus = JsonHelper.SerializeObject(models);
                }
                // The insert command is built once per data type and kept in insertCommands, so
                // later rows reuse the command made with the connection passed on the first call.
                DbCommand insertcom = null;
                if (insertCommands.ContainsKey(EDataType.ShortGuides))
                {
                    insertcom = insertCommands[EDataType.ShortGuides];
                }
                else
                {
                    insertcom = DalFactory.EditorDB.ShortGuides.GetInsertCommand(con);
                    insertCommands[EDataType.ShortGuides] = insertcom;
                }
                // The current row's values are bound onto the shared command before it runs,
                // replacing whatever the previous row left there.
                DalFactory.EditorDB.ShortGuides.SetParameter(insertcom, model);
                DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(insertcom);

                //组中保存了该行数据
                planRowIdMap[model.GroupUUID] = model.GroupUUID;
                //分组只用来更新状态  数据的组件UUID是所属组件的UUID
                gridFactory.Add(EDataType.ShortGuides, group.UUID, model.UUID);
                //记录该组件被添加了数据 用来更新状态
                statusFactory.Add(EDataType.ShortGuides, group.UUID);
                // Before returning, the group UUID is recorded in planRowIdMap, the group and the
                // new row UUID are added to gridFactory, and the group is added to statusFactory
                // so its status can be refreshed later.
                return aReport;
            }
            catch (Exception ex)
            {
                // As in parsing, exceptions are logged and reported against the package line with
                // no column or value.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                aReport.isError = true;
                aReport.ErrorData = GetError(c.Line, null, null, ex.Message);
                return aReport;
            }
        }


        /// <summary>
        /// 更新短信指南数据
        /// </summary>
        /// <param name="c"></param>
        /// <param name="con"></param>
        /// <param name="statusFactory"></param>
        /// <param name="NewModel"></param>
        /// <param name="oldModel"></param>
        /// <param name="group"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel UpdateShortGuide(ImportPackageModel c, DbConnection con, TreeEditStatusFactory statusFactory, MShortGuides NewModel, MShortGuides oldModel, MGroup group)
        {
            ImportReportModel aReport = new ImportReportModel();
            aReport.DataType = EDataType.ShortGuides;
            aReport.isError = false;
            try
            {
                // Three fixed columns from the string table are always updated, and each package
                // column that is also a key of the QH360 short-guide update column map is added;
                // other package columns are not written.
                List<string> UpdateColumns = new List<string> { StringTable.StringTable.GetString(19150), StringTable.StringTable.GetString(19160), StringTable.StringTable.GetString(27668) };
                foreach (var data in c.Package)
                {
                    if (ImportUpdateColumn.QH360Column.ShortGuidesColumn.ContainsKey(data.Column)
                        )
                        UpdateColumns.Add(data.Column);

                }
                DbCommand updateCommand = null;
                DbCommand deftagCommand = null;

                // The update command is cached per data type together with the column list of the
                // first package that reaches this point, so that list fixes which columns the
                // shared command writes for all later rows.
                if (updateCommands.ContainsKey(EDataType.ShortGuides))
                {
                    updateCommand = updateCommands[EDataType.ShortGuides];
                }
                else
                {
                    updateCommand = DalFactory.EditorDB.ShortGuides.GetUpdateCommand(con, 0, UpdateColumns.ToArray());
                    updateCommands[EDataType.ShortGuides] = updateCommand;
                }
                if (defaultTagCommands.ContainsKey(EDataType.ShortGuides))
                {
                    deftagCommand = defaultTagCommands[EDataType.ShortGuides];
                }
                else
                {
                    // The default-tag command is built with 0L and cached the same way; its UUID
                    // parameter is set for each row further down.
                    deftagCommand = DalFactory.EditorDB.ShortGuides.GetDefaultTagCommand(con, 0L);
                    defaultTagCommands[EDataType.ShortGuides] = deftagCommand;
                }
                // Copying UUID and Tag from the stored row makes the update target that row and
                // lets the tag logic below start from the stored tag.
                NewModel.UUID = oldModel.UUID;
                NewModel.Tag = oldModel.Tag;
                List<ValidResult> ValidResult = BShortGuides.ToValid(this.taskCommand.Key, NewModel);//校验数据
                List<LocalStatusModel> models = null;
                if (ValidResult != null && ValidResult.Count > 0)
                {
                    models = new List<LocalStatusModel>();
                    foreach (var valid in ValidResult)
                    {
                        LocalStatusModel status = new LocalStatusModel();
                        status.ColumnName = valid.ColumnName;
                        status.ErrorCode = valid.ErrorCode;
                        models.Add(status);
                    }

                }
                // The stored status is merged with the new one: entries for columns in
                // UpdateColumns are dropped and all new errors are appended. Example: old entries
                // for A and B, an update touching A and a new error on C give B and C; with no new
                // errors the result is just B.
                List<LocalStatusModel> oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(oldModel.LocalStatus);

                if (models != null && models.Count > 0)
                {
                    if (oldStatus == null)
                        oldStatus = new List<LocalStatusModel>();
                    else//旧数据不为空 存在需要合并数据状态的情况 将没有修改的数据状态修改为新得到的数据状态
                        oldStatus.RemoveAll(m => { return UpdateColumns.Contains(m.ColumnName); });
                    oldStatus.AddRange(models);
                }
                else//没有错误状态
                {
                    if (oldStatus != null)//旧数据正确的列全部修改为无状态
                        oldStatus.RemoveAll(m => { return UpdateColumns.Contains(m.ColumnName); });

                }
                //存储数据正确
                if (oldStatus == null || oldStatus.Count == 0)
                {
                    NewModel.LocalStatus = "";
                }
                else
                {
                    NewModel.LocalStatus = JsonHelper.SerializeObject(oldStatus);
                }


                // Only a Default tag is changed to Update; any other tag copied from the stored
                // row is kept.
                if (NewModel.Tag == ETagType.Default)  //设置标记为修改
                {
                    NewModel.Tag = ETagType.Update;
                }

                // The UUID is added to ChangedUuids before the database write, so it is recorded
                // even if the write then throws.
                ChangedUuids.Add(NewModel.UUID);
                // The row is selected through the UUID parameter named by string 12488, and then
                // only the values of the columns in UpdateColumns are bound from the new model.
                DalFactory.EditorDB.ShortGuides.SetParameter(updateCommand, StringTable.StringTable.GetString(12488), NewModel.UUID);
                DalFactory.EditorDB.ShortGuides.SetParameter(updateCommand, NewModel, UpdateColumns.ToArray());
                DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(updateCommand);//更新数据
                // When EditorConfig.IgnoreTagCheck is 0, the default-tag command runs for the same
                // UUID after the update; any other value skips it.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.ShortGuides.SetParameter(deftagCommand, StringTable.StringTable.GetString(12488), NewModel.UUID);
                    DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(deftagCommand);
                }
                //只用来更新状态  数据的组件UUID是所属组件的UUID
                statusFactory.Add(EDataType.ShortGuides, group.UUID);

                // Unlike the insert path, only statusFactory is told about the group here, because
                // the row and its grid entry already exist.
                return aReport;
            }
            catch (Exception ex)
            {
                // Exceptions are logged and reported against the package line, leaving the row as
                // it was if the update command had not yet run.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                aReport.isError = true;
                aReport.ErrorData = GetError(c.Line, null, null, ex.Message);

                return aReport;
            }
        }

        /// <summary>
        /// 检查文件是否合法
        /// </summary>
        /// <param name="aFilePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Check(string aFilePath)
        {
            // An empty string means the file passed; any other value is a message to show, and
            // each failing step returns at once.
            try
            {
                //检查文件是否存在
                if (string.IsNullOrEmpty(aFilePath) || !File.Exists(aFilePath))
                {
                    // A null or empty path and a path to a file that does not exist give the same
                    // message.
                    return StringTable.StringTable.GetString(23594);
                }
                //检查文件访问权限
                try
                {
                    // Opening and at once closing a read stream only tests that the file can be
                    // read at this moment; the exception text is appended to the localized
                    // message.
                    using (FileStream fs = new FileStream(aFilePath, FileMode.Open, FileAccess.Read))
                    { }
                }
                catch (Exception ex)
                {
                    return StringTable.StringTable.GetString(23608) + ex.Message;
                }
                //读取文件编码格式
                fileEncoding = Pro.Common.MyTools.GetFileType(aFilePath);

                //读取文件一行检查格式
                string line = "";
                using (StreamReader sr = new StreamReader(aFilePath, fileEncoding))
                {
                    // Only the first line is read; ReadLine returns null for an empty file, so an
                    // empty file and a blank first line both give the same message.
                    line = sr.ReadLine();
                }
                if (string.IsNullOrEmpty(line))
                {
                    return StringTable.StringTable.GetString(23626);
                }
                // The header test is a plain substring check for a fixed text from the string
                // table, so the text may appear anywhere in the first line.
                if (!line.Contains(StringTable.StringTable.GetString(21034)))
                {
                    return StringTable.StringTable.GetString(27794);
                }
                return "";
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged and their message is returned, so a caller sees
                // them as a non-empty result just like the localized failures.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return ex.Message;
            }
        }
    }
}
