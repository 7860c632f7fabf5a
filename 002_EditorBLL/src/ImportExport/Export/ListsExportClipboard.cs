/*
 * Copies the selected list rows to the system clipboard as delimited text: a header row of column
 * titles, then one line per database row. ExportToClipboard builds the column lists and writes the
 * header into a single StringBuilder. It then splits the selected UUIDs into groups, runs one
 * select command per group and fills an MLists model from each reader row. SetExportDataToQueue
 * turns each model into cell texts in the same order as the header. After each group the builder's
 * whole text is put on the clipboard, while progress is reported per row and the shared
 * TaskCommand's IsCancel flag is checked between stages and rows.
 */
using Bootstrap2;
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.DalInterface;
using Pro.Common.Tools;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Windows;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出到粘贴板
    /// </summary>
    public partial class ListsExportClipboard
    {
        /// <summary>
        /// 任务指令
        /// </summary>
        private TaskCommand _TaskCommand;

        /// <summary>
        /// 选中的关键词
        /// </summary>
        private List<Int64> _SelectedUuid;

        /// <summary>
        /// 导出项
        /// </summary>
        private ExportSelectModel _ExportItem;

        /// <summary>
        /// 数据库连接
        /// </summary>
        private DBKey _DBKey;

        /// <summary>
        /// 数据库连接
        /// </summary>
        private DbConnection _DbConn;

        /// <summary>
        /// 文本池
        /// </summary>
        private Domain.Common.StringCache.StringReference _StringRef;

        /// <summary>
        /// Lists_GetText on this helper turns one named column of an MLists model into the text
        /// written to a cell, for both the basic and the report columns.
        /// </summary>
        private ExportHelper _ExportHelper = new ExportHelper();
        /// <summary>
        /// 构造
        /// </summary>
        public ListsExportClipboard(TaskCommand aComm, DBKey aKey, List<Int64> aSelectedUuid, ExportSelectModel aData)
        {
            this._DBKey = aKey;
            this._ExportItem = aData;
            this._TaskCommand = aComm;
            this._SelectedUuid = aSelectedUuid;
            // The connection is fetched once for the key and reused to build the command for every
            // UUID group.
            this._DbConn = DalFactory.DBManager.DBConn.GetConn(aKey);
            this._StringRef = new Editor.Domain.Common.StringCache.StringReference();
        }

        /// <summary>
        /// 执行
        /// </summary>
        public Boolean ExportToClipboard()
        {
            try
            {
                // The method can be cancelled before any work; a cancelled export returns false
                // and leaves the clipboard untouched.
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }

                // The total is the number of selected UUIDs, and the counter rises once per row
                // read. With 250 UUIDs selected, progress goes from (1, 250) to (250, 250) if
                // every UUID yields one row.
                Int32 _TaskTotalCount = this._SelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;

                // One builder holds the header and every group's rows, so each clipboard write
                // puts the cumulative text so far on the clipboard.
                StringBuilder _ExportSB = new StringBuilder();
                // Plan name and group name come first and the basic list columns follow;
                // SetExportDataToQueue walks this same list, so cell order matches the title
                // order.
                List<String> SublinkColumn = new List<String>() { ExportColumnConfig._plan_name, ExportColumnConfig._group_name };
                SublinkColumn.AddRange(ExportColumnConfig.Lists_Basic);
                List<String> ReportColumn = new List<String>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);
                // The ID title is added only when NeedID is set, and the row side adds the model's
                // ID first under the same flag, keeping the columns aligned.
                if (this._ExportItem.NeedID)
                {
                    _ExportSB.Append("ID");
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);
                }
                for (Int32 i = 0; i < SublinkColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.ListsColumn[SublinkColumn[i]].Title);
                    if (i != SublinkColumn.Count - 1)//结尾不需要分割符
                    {
                        _ExportSB.Append(ConstHelper.ColumnSplitChar);
                    }
                }
                // In report mode the header gets a separator, a "report data" title, another
                // separator, then the basic report column titles. The report-data title sits above
                // the date-range cell that SetExportDataToQueue adds before the report values.
                if (this._ExportItem.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);
                    _ExportSB.Append(CommText.Get("报告数据", "报告数据"));
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);
                    for (Int32 i = 0; i < ReportColumn.Count; i++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[ReportColumn[i]].Title);
                        if (i != ReportColumn.Count - 1)//结尾不需要分割符
                        {
                            _ExportSB.Append(ConstHelper.ColumnSplitChar);
                        }
                    }
                }

                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                // Select列
                List<SqlColumn> _SublinkSelectColumn = new List<SqlColumn>();
                // UUID and PlanUUID are always selected besides the exported columns, so the
                // reader can fill the model's identity fields.
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName });
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = JW_Lists.PlanUUID, TableName = JW_Lists.TableName });
                foreach (String _Column in SublinkColumn)
                {
                    // Plan and group names are not selected as list table columns; the row loop
                    // reads them from the reader by these names instead.
                    if (_Column == ExportColumnConfig._plan_name || _Column == ExportColumnConfig._group_name)
                    {
                        continue;
                    }
                    _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = _Column, TableName = JW_Lists.TableName });
                }
                // The selection is split into groups using EditorConfig.TaskCount, and each group
                // gets its own query, so no single command carries every UUID.
                List<List<Int64>> _TaskGroups = TaskSplitHelper<Int64>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);
                foreach (List<Int64> _Uuids in _TaskGroups)
                {
                    // Each group has its own catch, so a failing group is logged and the method
                    // returns false.
                    try
                    {
                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        // The where clause limits the query to the UUIDs of the current group
                        // only.
                        SqlWhere _Where_Uuid = DalFactory.EditorDB.Lists.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _Uuids);
                        _Wheres.Add(_Where_Uuid);
                        DbCommand _Cmd = null;
                        // The report variant's command takes the filter's date range and device
                        // type, so report columns can be read from the reader; otherwise the union
                        // command is used and no report columns are read.
                        if (this._ExportItem.ReportFilter.IsShowReport)
                        {
                            _Cmd = DalFactory.EditorDB.Lists.GetSelectFullCommand(this._DbConn, this._ExportItem.ReportFilter.StartDate, this._ExportItem.ReportFilter.EndDate, this._ExportItem.ReportFilter.DeviceType,
                                        _Wheres, null, null, _SublinkSelectColumn.ToArray());
                        }
                        else
                        {
                            _Cmd = DalFactory.EditorDB.Lists.GetSelectUnionCommand(this._DbConn, _Wheres, null, null, _SublinkSelectColumn.ToArray());
                        }

                        // The reader callback runs once per command; a return inside it only
                        // leaves the callback, so the cancel check after it turns that into a
                        // false result.
                        BLists.GetDataReader(_Cmd, _Reader =>
                         {
                             while (_Reader.Read())
                             {
                                 // A line break goes in before each row, which ends the header
                                 // line or the previous row without leaving a trailing newline.
                                 _ExportSB.AppendLine();
                                 if (this._TaskCommand.IsCancel)
                                 {
                                     return;
                                 }
                                 MLists _Model = new MLists();
                                 // The same select column array drives the mapping, so only the
                                 // selected list columns are copied into the model.
                                 BLists.ReaderToModel(_Reader, _Model, _SublinkSelectColumn.ToArray());
                                 _Model.PName = _Reader[ExportColumnConfig._plan_name].ToString();
                                 _Model.GName = _Reader[ExportColumnConfig._group_name].ToString();
                                 if (this._ExportItem.ReportFilter.IsShowReport)
                                 {
                                     // A DBNull report value is skipped, leaving that model field
                                     // at its default.
                                     var obj = _Reader[ExportColumnConfig._r_ctr];
                                     if (obj != DBNull.Value)
                                     {
                                         _Model.RCtr = MyConvert.ToDouble(obj);
                                     }

                                     obj = _Reader[ExportColumnConfig._r_impression];
                                     if (obj != DBNull.Value)
                                     {
                                         _Model.RImpression = (Int64)obj;
                                     }
                                     obj = _Reader[ExportColumnConfig._r_click];
                                     if (obj != DBNull.Value)
                                     {
                                         _Model.RClick = (Int64)obj;
                                     }
                                     obj = _Reader[ExportColumnConfig._r_cpc];
                                     if (obj != DBNull.Value)
                                     {
                                         _Model.RCpc = MyConvert.ToDouble(obj);
                                     }

                                     obj = _Reader[ExportColumnConfig._r_cost];
                                     if (obj != DBNull.Value)
                                     {
                                         _Model.RCost = MyConvert.ToDouble(obj);
                                     }
                                 }
                                 // The returned cells are ID (if requested), the list columns, and
                                 // in report mode the date range plus the report columns, joined
                                 // below with the column separator and no trailing one.
                                 List<String> _SublinkDatas = this.SetExportDataToQueue(_Model, SublinkColumn, ReportColumn);
                                 for (Int32 i = 0; i < _SublinkDatas.Count; i++)
                                 {
                                     _ExportSB.Append(_SublinkDatas[i]);
                                     if (i != _SublinkDatas.Count - 1)//结尾不需要分割符
                                     {
                                         _ExportSB.Append(ConstHelper.ColumnSplitChar);
                                     }
                                 }
                                 // The counter is bumped through MyTools.CountIncrement before
                                 // each progress report.
                                 MyTools.CountIncrement(ref _TaskCurrentCount);
                                 this._TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                             }
                         });
                        // A cancel during the reader loop stops the export here, before anything
                        // more is put on the clipboard.
                        if (this._TaskCommand.IsCancel)
                        {
                            return false;
                        }
                        // Clipboard access is run through InvokeHelper with the WPF Application
                        // object, because WPF clipboard calls need an STA thread such as the UI
                        // thread.
                        InvokeHelper.Invoke(Application.Current, () =>
                            {
                                MyClipboard.SetDataObject(_ExportSB.ToString());//导出数据到剪切板
                            });
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        return false;
                    }
                }
                // Reached only when every group was read and copied without cancellation or
                // exception.
                return true;
            }
            catch (Exception ex)
            {
                // Catches failures outside the per-group block, such as a missing column title in
                // ExportColumnSource, and reports them as a failed export.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 列表信息处理
        /// </summary>
        private List<string> SetExportDataToQueue(MLists c, List<string> d, List<string> e)
        {
            try
            {
                // A null model yields null rather than an empty list.
                if (c == null)
                {
                    return null;
                }

                List<String> _Datas = new List<string>();
                // The ID cell leads the row only when NeedID is set, matching the "ID" header
                // title.
                if (this._ExportItem.NeedID)
                {
                    _Datas.Add(c.ID.ToString());
                }
                foreach (String _Column in d)
                {
                    // Each cell text is passed through the string pool so repeated values go
                    // through one reference lookup.
                    _Datas.Add(this._StringRef.GetReference(this._ExportHelper.Lists_GetText(this._DBKey, c, _Column)));
                }
                List<String> _Datas2 = new List<string>();
                // In report mode a second list copies the base cells, then appends the filter's
                // date range under the "report data" title and the report column texts.
                if (this._ExportItem.ReportFilter.IsShowReport)
                {
                    _Datas2.AddRange(_Datas);
                    _Datas2.Add(_ExportItem.ReportFilter.GetDateRange());
                    foreach (String _Column in e)
                    {
                        _Datas2.Add(this._StringRef.GetReference(this._ExportHelper.Lists_GetText(this._DBKey, c, _Column)));
                    }
                }

                // The result is chosen by the same flag, so the caller gets the report-extended
                // row only when report titles were written into the header.
                if (this._ExportItem.ReportFilter.IsShowReport)
                {
                    return _Datas2;
                }
                else
                {
                    return _Datas;
                }
            }
            catch (Exception ex)
            {
                // Any failure while building the cells is logged and turned into a null result.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
