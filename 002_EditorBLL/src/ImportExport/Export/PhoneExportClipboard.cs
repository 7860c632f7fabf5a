/*
 * Builds a text table of the JW_Phone rows selected by UUID and puts it on the clipboard.
 * ExportToClipboard first writes a header row from the configured phone columns, plus the report
 * columns when the report filter is on. It then queries the selection page by page through the DAL
 * factory, turns each reader row into an MPhone, and lets AddLine render it as cells in header
 * order. All text builds up in one StringBuilder, and after each page the clipboard is set through
 * the application's dispatcher to everything gathered so far. The task command is polled for
 * cancellation between steps and gets a progress report for each row.
 */
using Bootstrap2;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.Common.Tools;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 投放数据导出到剪贴板
    /// </summary>
    public class PhoneExportClipboard
    {
        /// <summary>
        /// Provides the cancellation flag polled throughout the export and receives the per-row
        /// progress.
        /// </summary>
        private TaskCommand _TaskComm;
        /// <summary>
        /// Used both to open the connection and to format each cell in ExportHelper.Phone_GetText.
        /// </summary>
        private DBKey _Key;
        /// <summary>
        /// The count of this list is the progress total.
        /// </summary>
        private List<long> _SelectedUuid;
        /// <summary>
        /// NeedID adds a leading ID column. ReportFilter decides whether the report columns, date
        /// range and device type take part.
        /// </summary>
        private ExportSelectModel _Data;
        /// <summary>
        /// Opened once from the key in the constructor and reused by every page's command.
        /// </summary>
        private System.Data.Common.DbConnection _Connection;

        #region 优化
        private ExportHelper _ExportHelper = new ExportHelper();
        /// <summary>
        /// Every cell text passes through GetReference before it is stored in a row.
        /// </summary>
        private StringReference _StringReference;
        #endregion
        public PhoneExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _Key = aKey;
            _Data = aData;
            _TaskComm = aComm;
            _SelectedUuid = aSelectedUuid;

            this._Connection = Factory.DalFactory.DBManager.DBConn.GetConn(aKey);
            _StringReference = new StringReference();
        }

        /// <summary>
        /// 导出数据到剪贴板
        /// </summary>
        public bool ExportToClipboard()
        {
            // Returns true only when every page was read and copied without cancellation or
            // exception; failures are logged and yield false.
            try
            {
                if (this._TaskComm.IsCancel)
                {
                    return false;
                }
                int _TaskTotalCount = this._SelectedUuid.Count;
                int _TaskCurrentCount = 0;

                StringBuilder _ExportSB = new StringBuilder();

                // Plan name and group name lead the column list but are not JW_Phone columns;
                // their values are read from the reader by these names.
                List<string> tPhoneColumn = new List<string>() { ExportColumnConfig._plan_name, ExportColumnConfig._group_name };
                tPhoneColumn.AddRange(ExportColumnConfig.Phone_Basic);
                List<string> tReportColumn = new List<string>();
                // Uses Report_Basic, while the CSV export uses Report_Full.
                tReportColumn.AddRange(ExportColumnConfig.Report_Basic);

                // The separator after the ID title is unconditional because phone titles always
                // follow it.
                if (this._Data.NeedID)
                {
                    _ExportSB.Append("组件 ID");
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);
                }

                // Separators go only between titles, so this part has no trailing separator.
                for (int tIndex = 0; tIndex < tPhoneColumn.Count; tIndex++)
                {
                    _ExportSB.Append(ExportColumnSource.PhoneColumn[tPhoneColumn[tIndex]].Title);
                    if (tIndex != tPhoneColumn.Count - 1)
                    {
                        _ExportSB.Append(ConstHelper.ColumnSplitChar);
                    }
                }

                if (this._Data.ReportFilter.IsShowReport)
                {
                    // Joins the report part onto the phone part. With NeedID and reports on, the
                    // header reads 组件 ID, phone titles, 日期, report titles, which is AddLine's cell
                    // order.
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);

                    _ExportSB.Append("日期");
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);
                    for (int tIndex = 0; tIndex < tReportColumn.Count; tIndex++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[tReportColumn[tIndex]].Title);
                        if (tIndex != tReportColumn.Count - 1)
                        {
                            _ExportSB.Append(ConstHelper.ColumnSplitChar);
                        }
                    }
                }

                if (this._TaskComm.IsCancel)
                {
                    return false;
                }
                List<SqlColumn> _PhoneSelectColumn = new List<SqlColumn>();

                //固定列
                _PhoneSelectColumn.Add(new SqlColumn() { ColumnName = JW_Phone.UUID, TableName = JW_Phone.TableName });
                // ID is fetched so AddLine can emit it when NeedID is set.
                _PhoneSelectColumn.Add(new SqlColumn() { ColumnName = JW_Phone.ID, TableName = JW_Phone.TableName });
                //衍生列
                //组件名称
                //组优化员名称

                //数据表列
                foreach (var tItem in tPhoneColumn)
                {
                    // Plan and group names are skipped because they are not table columns and must
                    // not be selected as such.
                    if (tItem == ExportColumnConfig._plan_name || tItem == ExportColumnConfig._group_name)
                    {
                        continue;
                    }
                    _PhoneSelectColumn.Add(new SqlColumn() { ColumnName = tItem, TableName = JW_Phone.TableName });
                }

                //分页查询
                List<List<long>> tAllPageUUIds = TaskSplitHelper<long>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);

                // Each query's UUID condition covers only one page of the selection, with page
                // size set by EditorConfig.TaskCount.
                foreach (List<long> tPageList in tAllPageUUIds)
                {
                    // Each page has its own try, so a failing page is logged and the method
                    // returns false.
                    try
                    {
                        List<SqlWhere> tWhere = new List<SqlWhere>();
                        SqlWhere tUuidWhere = Factory.DalFactory.EditorDB.Phone.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, tPageList);
                        tWhere.Add(tUuidWhere);

                        //执行查询
                        //连接方式
                        System.Data.Common.DbCommand tSqlComm = null;
                        // With reports, the full command also takes the filter's start date, end
                        // date and device type; otherwise the union command selects only the phone
                        // columns.
                        if (this._Data.ReportFilter.IsShowReport)
                        {//包括报告

                            tSqlComm = Factory.DalFactory.EditorDB.Phone.GetSelectFullCommand(this._Connection, this._Data.ReportFilter.StartDate, this._Data.ReportFilter.EndDate, this._Data.ReportFilter.DeviceType,
                                                                                tWhere, null, null, _PhoneSelectColumn.ToArray());
                        }
                        else
                        {
                            tSqlComm = Factory.DalFactory.EditorDB.Phone.GetSelectUnionCommand(this._Connection, tWhere, null, null, _PhoneSelectColumn.ToArray());
                        }

                        //获取数据
                        EditorDB.BPhone.GetDataReader(tSqlComm, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // The newline comes before each row, so the header ends the first
                                // line and the text has no trailing newline; a row at which
                                // cancellation is seen leaves one empty line.
                                _ExportSB.AppendLine();
                                if (this._TaskComm.IsCancel)
                                {
                                    break;
                                }

                                MPhone tObj = new MPhone();
                                // ReaderToModel fills only the selected columns, so names and
                                // report metrics are copied by hand after it.
                                EditorDB.BPhone.ReaderToModel(_Reader, tObj, _PhoneSelectColumn.ToArray());
                                tObj.PName = _Reader[ExportColumnConfig._plan_name].ToString();
                                tObj.GName = _Reader[ExportColumnConfig._group_name].ToString();
                                if (this._Data.ReportFilter.IsShowReport)
                                {
                                    // DBNull metrics keep MPhone's defaults; impression and click
                                    // are unboxed as long, so the reader must return them as
                                    // 64-bit integers.
                                    object vl = null;
                                    vl = _Reader[ExportColumnConfig._r_ctr]; if (vl != System.DBNull.Value) { tObj.RCtr = MyConvert.ToDouble(vl); }
                                    vl = _Reader[ExportColumnConfig._r_impression]; if (vl != System.DBNull.Value) { tObj.RImpression = (long)vl; }
                                    vl = _Reader[ExportColumnConfig._r_click]; if (vl != System.DBNull.Value) { tObj.RClick = (long)vl; }
                                    vl = _Reader[ExportColumnConfig._r_cpc]; if (vl != System.DBNull.Value) { tObj.RCpc = MyConvert.ToDouble(vl); }
                                    vl = _Reader[ExportColumnConfig._r_cost]; if (vl != System.DBNull.Value) { tObj.RCost = MyConvert.ToDouble(vl); }
                                }

                                // Cells come back in header order: optional ID, phone columns,
                                // then date range and report columns when reports are on.
                                List<string> tRow = AddLine(tObj, tPhoneColumn, tReportColumn);
                                for (int tIndex = 0; tIndex < tRow.Count; tIndex++)
                                {
                                    _ExportSB.Append(tRow[tIndex]);
                                    if (tIndex != tRow.Count - 1)
                                        _ExportSB.Append(ConstHelper.ColumnSplitChar);
                                }
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                // Progress counts rows against the number of selected UUIDs.
                                this._TaskComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        });
                        // Checked before the clipboard write, so a page cancelled mid-read is not
                        // copied; earlier pages already set the clipboard.
                        if (this._TaskComm.IsCancel)
                        {
                            return false;
                        }
                        // Each page replaces the clipboard with the whole builder, so after the
                        // last page it holds the complete table.
                        InvokeHelper.Invoke(Application.Current, () =>
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal);
                    }
                    catch (System.Exception tE)
                    {
                        ServiceLocator.GetLogParent().Print.Error(tE);
                        // Ends the remaining pages; the clipboard keeps what the previous page
                        // set.
                        return false;
                    }

                }

                return true;
            }
            catch (System.Exception tE)
            {
                // Catches failures in header and column setup, before any page runs.
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        /// <summary>
        /// 添加一行
        /// </summary>
        private List<string> AddLine(MPhone aObj, List<string> tPhoneColumn, List<string> tReportColumn)
        {
            // Returns null for a null object or on any logged exception; otherwise one string per
            // header column.
            try
            {
                if (aObj == null)
                {
                    return null;
                }
                List<string> tNewLine = new List<string>();
                //添加唯一id
                if (this._Data.NeedID)
                {
                    // Comes first so it sits under the 组件 ID title.
                    tNewLine.Add("" + aObj.ID);
                }

                foreach (string tItem in tPhoneColumn)
                {
                    tNewLine.Add(_StringReference.GetReference(_ExportHelper.Phone_GetText(_Key, aObj, tItem)));
                }

                List<string> rReportlist = new List<string>();
                if (this._Data.ReportFilter.IsShowReport)
                {
                    // A report row repeats the phone cells, then the filter's date range under 日期,
                    // then the report cells.
                    rReportlist.AddRange(tNewLine);
                    rReportlist.Add(this._Data.ReportFilter.GetDateRange());
                    foreach (string column in tReportColumn)
                    {
                        rReportlist.Add(_StringReference.GetReference(_ExportHelper.Phone_GetText(_Key, aObj, column)));
                    }
                }
                if (this._Data.ReportFilter.IsShowReport)
                {
                    return rReportlist;
                }
                else
                {
                    return tNewLine;
                }
            }
            catch (System.Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return null;
            }
        }
    }
}
