/*
 * Builds a text table of the selected links and places it on the clipboard. ExportToClipboard
 * first writes a header row from the configured link columns, adding an ID column and a report
 * block when SelectData asks for them. It then splits the selected IDs into chunks and queries
 * each chunk. Each result row is filled into an MLinks and turned into cell strings by
 * ToClipboardExport. All cells are joined with the same separator string and each row goes on a
 * new line. Progress is reported per row through the shared TaskCommand, and its IsCancel flag is
 * checked between steps.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Windows;
using Pro.Common;
using Pro.Common.Tools;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.Config;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Export;
using System.Data.Common;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出到剪贴板
    /// </summary>
    public class LinksExportClipboard
    {
        //公共属性
        TaskCommand _TaskCommand;
        /// <summary>
        /// Export options: NeedID adds a leading ID column, and ReportFilter decides whether report
        /// figures and their date range are queried and written.
        /// </summary>
        ExportSelectModel SelectData;
        DBKey _DBKey;
        List<long> _SelectedItem;
        /// <summary>
        /// The connection is fetched once in the constructor and reused for every chunk's command.
        /// </summary>
        DbConnection _DbConnection;
        /// <summary>
        /// 构造 导出到剪贴板
        /// </summary>
        public LinksExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _DBKey = aKey;
            SelectData = aData;
            _TaskCommand = aComm;
            _SelectedItem = aSelectedUuid;
            _DbConnection = DalFactory.DBManager.DBConn.GetConn(aKey);

            _StringReference = new StringReference();
        }

        /// <summary>
        /// 执行 导出到剪贴板
        /// </summary>
        /// <returns></returns>
        public bool ExportToClipboard()
        {
            try
            {
                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                //导出计数
                int _TaskTotalCount = _SelectedItem.Count;
                // Progress counter. It is passed by ref from inside the reader callback and
                // reported against the number of selected IDs.
                int _TaskCurrentCount = 0;
                StringBuilder _ExportSB = new StringBuilder();

                //字段列表
                List<string> SublinkColumn = new List<string> { StringTable.StringTable.GetString(18150), StringTable.StringTable.GetString(18136) };
                SublinkColumn.AddRange(ExportColumnConfig.Links_Basic);
                List<string> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);

                // The ID title comes first so it lines up with item.ID, which ToClipboardExport
                // puts first in each row.
                if (SelectData.NeedID)
                {
                    _ExportSB.Append(StringTable.StringTable.GetString(40360));
                    _ExportSB.Append(StringTable.StringTable.GetString(23748));
                }
                for (int i = 0; i < SublinkColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.LinksColumn[SublinkColumn[i]].Title);
                    // The separator goes only between titles, not after the last one, so the
                    // report block below adds its own leading separator.
                    if (i != SublinkColumn.Count - 1)
                    {
                        _ExportSB.Append(StringTable.StringTable.GetString(23748));
                    }
                }
                // The report header is a title cell that sits over the date range value, followed
                // by one title per Report_Basic column. This is the same order in which
                // ToClipboardExport appends the date range and report texts.
                if (SelectData.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append(StringTable.StringTable.GetString(23748));
                    _ExportSB.Append(StringTable.StringTable.GetString(40372));
                    _ExportSB.Append(StringTable.StringTable.GetString(23748));

                    for (int i = 0; i < ReportColumn.Count; i++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[ReportColumn[i]].Title);
                        if (i != ReportColumn.Count - 1)
                        {
                            _ExportSB.Append(StringTable.StringTable.GetString(23748));
                        }
                    }
                }

                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                //获取查询列
                List<SqlColumn> _SublinkSelectColumn = new List<SqlColumn>();
                // The key column used in the WHERE condition and one more fixed column are always
                // selected, ahead of the configured basic columns.
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = StringTable.StringTable.GetString(12488), TableName = Editor.Domain.EditorDB.JW_Links.TableName });
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = StringTable.StringTable.GetString(21694), TableName = Editor.Domain.EditorDB.JW_Links.TableName });
                foreach (var item in SublinkColumn)
                {
                    //额外列
                    if (item == StringTable.StringTable.GetString(18150))
                    {
                        continue;
                    }
                    //额外列
                    if (item == StringTable.StringTable.GetString(18136))
                    {
                        continue;
                    }
                    _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = item, TableName = Editor.Domain.EditorDB.JW_Links.TableName });
                }

                // The selected IDs are queried in groups sized by EditorConfig.TaskCount, so each
                // command carries only one group's IDs in its condition.
                var split = TaskSplitHelper<long>.SplitCollectionsByPer(_SelectedItem, EditorConfig.TaskCount);
                foreach (List<long> item in split)
                {
                    // The try is per chunk: a failing chunk is logged and the method returns
                    // false.
                    try
                    {
                        List<SqlWhere> wr = new List<SqlWhere>();
                        // Limits this chunk's query to rows whose key column value is among the
                        // chunk's IDs.
                        SqlWhere where = DalFactory.EditorDB.Links.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), item);
                        wr.Add(where);
                        //读取数据
                        DbCommand cmd = null;
                        // With reports, the full command also receives the filter's start date,
                        // end date and device type. Otherwise the union command reads only the
                        // selected link columns.
                        if (SelectData.ReportFilter.IsShowReport)
                        {
                            cmd = DalFactory.EditorDB.Links.GetSelectFullCommand(_DbConnection,
                                SelectData.ReportFilter.StartDate,
                                SelectData.ReportFilter.EndDate,
                                SelectData.ReportFilter.DeviceType,
                                wr,
                                null, null, _SublinkSelectColumn.ToArray());
                        }
                        else
                        {
                            cmd = DalFactory.EditorDB.Links.GetSelectUnionCommand(_DbConnection, wr, null, null, _SublinkSelectColumn.ToArray());
                        }
                        //读取数据
                        BLinks.GetDataReader(cmd, _Reader =>
                        {
                            while (_Reader.Read())
                            {
                                // The line break comes before the cancel check. It puts the first
                                // data row below the header, and a cancelled export can end with
                                // an empty last line.
                                _ExportSB.AppendLine();
                                if (_TaskCommand.IsCancel)
                                {
                                    // Only ends this chunk's reader callback; the check after the
                                    // reader then ends the export.
                                    return;
                                }
                                MLinks ds = new MLinks();
                                //读取数据
                                BLinks.ReaderToModel(_Reader, ds, _SublinkSelectColumn.ToArray());
                                // PName and GName are read by name directly from the reader
                                // because they are not in the column list handed to ReaderToModel.
                                ds.PName = _Reader[StringTable.StringTable.GetString(18150)].ToString();
                                ds.GName = _Reader[StringTable.StringTable.GetString(18136)].ToString();
                                if (SelectData.ReportFilter.IsShowReport)
                                {
                                    //报表读取
                                    object v = null;
                                    // Each report value is assigned only when it is not DBNull, so
                                    // a missing figure keeps the MLinks default. Impressions and
                                    // clicks are cast straight to long, so those columns must come
                                    // back as 64-bit integers or the cast throws and the chunk's
                                    // catch ends the export.
                                    v = _Reader[StringTable.StringTable.GetString(40532)];
                                    if (v != DBNull.Value)
                                    {
                                        ds.RCtr = MyConvert.ToDouble(v);
                                    }
                                    v = _Reader[StringTable.StringTable.GetString(40494)];
                                    if (v != DBNull.Value)
                                    {
                                        ds.RImpression = (long)v;
                                    }
                                    v = _Reader[StringTable.StringTable.GetString(40478)];
                                    if (v != DBNull.Value)
                                    {
                                        ds.RClick = (long)v;
                                    }
                                    v = _Reader[StringTable.StringTable.GetString(40520)];
                                    if (v != DBNull.Value)
                                    {
                                        ds.RCpc = MyConvert.ToDouble(v);
                                    }
                                    v = _Reader[StringTable.StringTable.GetString(40464)];
                                    if (v != DBNull.Value)
                                    {
                                        ds.RCost = MyConvert.ToDouble(v);
                                    }
                                }

                                //剪贴板执行导出
                                var fields = ToClipboardExport(ds, SublinkColumn, ReportColumn);
                                for (int i = 0; i < fields.Count; i++)
                                {
                                    _ExportSB.Append(fields[i]);
                                    if (i != fields.Count - 1)
                                    {
                                        _ExportSB.Append(StringTable.StringTable.GetString(23748));
                                    }
                                }

                                // Counts one exported row. Cancellation can stop this short of the
                                // total.
                                MyTools.CountIncrement(ref _TaskCurrentCount);

                                //进度
                                _TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        });
                        // A cancel inside the callback only leaves the reader loop; this check
                        // turns it into a false result before the clipboard is touched.
                        if (_TaskCommand.IsCancel)
                        {
                            return false;
                        }
                        // The clipboard is set on the UI thread through Application.Current. It
                        // runs after every chunk with all text built so far, so each later chunk
                        // replaces the clipboard with a longer table and the last chunk leaves the
                        // complete one.
                        InvokeHelper.Invoke(Application.Current, () =>
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        });
                    }
                    catch (Exception ex)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Turns one MLinks into the cells of one row: the ID if NeedID is set, then one text per
        /// configured column from ExportHelper.Links_GetText, then with reports the date range and
        /// each report column's text. Returns null for a null item or after logging a failure.
        /// </summary>
        private List<string> ToClipboardExport(MLinks item, List<string> aColumns, List<string> aReportFields)
        {
            try
            {
                if (item == null)
                {
                    return null;
                }
                List<string> fields = new List<string>();
                //需要ID
                if (SelectData.NeedID)
                {
                    fields.Add(item.ID.ToString());
                }
                //基本数据
                foreach (var colName in aColumns)
                {
                    fields.Add(_StringReference.GetReference(helper.Links_GetText(_DBKey, item, colName)));
                }

                // Stays null when reports are off, because only the branch below that creates it
                // returns it.
                List<string> ReportFields = null;
                //显示报表则添加报表上的数据
                if (SelectData.ReportFilter.IsShowReport)
                {
                    ReportFields = new List<string>();
                    // The report row copies the basic cells and then appends the date range and
                    // the report texts. For example, with NeedID set and three columns, the date
                    // range becomes cell five.
                    ReportFields.AddRange(fields);
                    ReportFields.Add(SelectData.ReportFilter.GetDateRange());
                    foreach (var rdf in aReportFields)
                    {
                        ReportFields.Add(_StringReference.GetReference(helper.Links_GetText(_DBKey, item, rdf)));
                    }
                }

                if (SelectData.ReportFilter.IsShowReport)
                {
                    return ReportFields;
                }
                else
                {
                    return fields;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Shared by both row builders to turn a column name into display text for this DBKey.
        /// </summary>
        ExportHelper helper = new ExportHelper();
        StringReference _StringReference;
    }
}
