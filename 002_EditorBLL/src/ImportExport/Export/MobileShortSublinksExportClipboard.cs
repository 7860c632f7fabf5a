/*
 * Copies the selected mobile short sublinks to the clipboard as tab-separated text: one header
 * line, then one line per sublink. The constructor keeps the task controller, account key,
 * selected UUIDs and export options, and opens the account's connection. ExportToClipboard builds
 * the header and queries the selected UUIDs in batches. It turns each row into a model, gets its
 * cells from MobileShortSublinks_GetText and appends them to one shared StringBuilder. After each
 * batch the whole text so far goes to the clipboard through the application dispatcher, so the
 * last successful batch leaves the complete export there.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.SQL.Model;

using Pro.Common;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using Editor.Domain.SQL.Enum;

using Editor.Domain.EditorDB;

using Editor.Domain.CommEnum;
using System.Text;
using System.Data.Common;
using Editor.Domain.Config;
using System.Windows;
using System.Windows.Threading;
using Pro.Common.Tools;
using Editor.Domain.SQL;
using Bootstrap2;

namespace Editor.BLL.ImportExport.Export
{
    public class MobileShortSublinksExportClipboard
    {
        /// <summary>
        /// Read for IsCancel before the header, after it, on each row and after each batch, and
        /// sent the per-row progress counts.
        /// </summary>
        TaskCommand _Comm = null;
        DBKey _Key = null;
        /// <summary>
        /// UUIDs of the sublinks to export; their count is the progress total, and a null list
        /// throws at that count and ExportToClipboard returns false.
        /// </summary>
        List<Int64> _SelectUuid = null;
        ExportSelectModel _ExportSelectData = null;
        /// <summary>
        /// Connection obtained for _Key when the object is built and passed to every batch command.
        /// </summary>
        DbConnection _Conn = null;
        ExportHelper _ExportHelper = new ExportHelper();
        /// <summary>
        /// One instance is shared by all rows; every cell text passes through its GetReference
        /// before it is added to a row.
        /// </summary>
        Editor.Domain.Common.StringCache.StringReference _TextReference;

        /// <summary>
        /// 账户子链接导出构造函数
        /// </summary>
        /// <param name="aComm">任务控制器</param>
        /// <param name="aKey">账户</param>
        /// <param name="aSelectedUuid">选中的账户下子链IDs</param>
        /// <param name="aData">导出条件</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobileShortSublinksExportClipboard(Editor.Domain.Common.TaskCommand aComm, DBKey aKey, List<Int64> aSelectedUuid, Editor.Domain.Common.Export.ExportSelectModel aData)
        {
            this._Key = aKey;
            this._ExportSelectData = aData;
            this._Comm = aComm;
            this._SelectUuid = aSelectedUuid;
            this._Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
            this._TextReference = new Editor.Domain.Common.StringCache.StringReference();
        }

        /// <summary>
        /// 执行表格数据导出
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExportToClipboard()
        {
            #region 创建表头行

            try
            {
                // If a cancel comes before the first batch finishes, the method returns false
                // without touching the clipboard.
                if (this._Comm.IsCancel) { return false; }
                int _TaskTotalCount = this._SelectUuid.Count;
                int _TaskCurrentCount = 0;
                StringBuilder _ExportSB = new StringBuilder(); //导出内容

                // PName and GName lead the column list and get header and row cells, but they are
                // left out of the select list below.
                List<string> sublinkColumn = new List<string> { "PName", "GName" };
                sublinkColumn.AddRange(ExportColumnConfig.MobileShortSublinks_Basic);

                List<string> reportColumn = new List<string>();
                reportColumn.AddRange(ExportColumnConfig.Report_Basic);

                // The ID cell carries its own trailing tab because at least the PName and GName
                // titles always follow it.
                if (this._ExportSelectData.NeedID)  //添加ID
                {
                    _ExportSB.Append("ID");
                    _ExportSB.Append("\t");
                }

                for (int c = 0; c < sublinkColumn.Count; c++)
                {
                    _ExportSB.Append(ExportColumnSource.MobileShortSublinksColumn[sublinkColumn[c]].Title);
                    // Only the last title skips the tab, so there is no trailing separator; three
                    // titles A, B, C give A\tB\tC.
                    if (c != sublinkColumn.Count - 1) { _ExportSB.Append("\t"); }
                }


                // The report block opens with a tab to join the last sublink title, then the
                // date-range title, then the Report_Basic titles. This is the same order
                // MobileShortSublinks_GetText uses for row cells.
                if (this._ExportSelectData.ReportFilter.IsShowReport) //添加报告列标题
                {
                    _ExportSB.Append("\t");
                    _ExportSB.Append(ExportColumnConfig.Report_Date);
                    _ExportSB.Append("\t");
                    for (int c = 0; c < reportColumn.Count; c++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[reportColumn[c]].Title);
                        if (c != reportColumn.Count - 1) { _ExportSB.Append("\t"); }
                    }

                }

                if (this._Comm.IsCancel) { return false; }

                // UUID and ID are always selected first, then each configured column except PName
                // and GName, which are read by name from the reader further down instead of
                // through ReaderToModel.
                List<SqlColumn> _SublinkSelectColumn = new List<SqlColumn>();
                _SublinkSelectColumn.Add(new SqlColumn { ColumnName = JW_MobileShortSublinks.UUID, TableName = JW_MobileShortSublinks.TableName });
                _SublinkSelectColumn.Add(new SqlColumn { ColumnName = JW_MobileShortSublinks.ID, TableName = JW_MobileShortSublinks.TableName });
                foreach (string cl in sublinkColumn)
                {
                    if (cl == "PName" || cl == "GName")
                        continue;
                    _SublinkSelectColumn.Add(new SqlColumn { ColumnName = cl, TableName = JW_MobileShortSublinks.TableName });
                }



                #endregion

                #region 开始导出网址
                // Each part of the split runs as its own query, filtered so that the UUID column
                // is one of that part's IDs.
                List<List<Int64>> _TasksIdCollections = TaskSplitHelper<Int64>.SplitCollectionsByPer(this._SelectUuid, EditorConfig.TaskCount);
                foreach (List<Int64> aGidCollections in _TasksIdCollections)
                {
                    // Earlier batches have already been copied, so if a later batch fails the
                    // clipboard keeps their text.
                    try
                    {

                        List<SqlWhere> sqlWhere = new List<SqlWhere>();
                        SqlWhere idWhere = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aGidCollections);
                        sqlWhere.Add(idWhere);

                        DbCommand cmd = null;
                        // With reports shown, the full command takes the date range and device
                        // type, and the row loop reads report columns only in this case; otherwise
                        // the union command selects sublink data alone.
                        if (this._ExportSelectData.ReportFilter.IsShowReport)
                        {
                            cmd = DalFactory.EditorDB.MobileShortSublinks.GetSelectFullCommand(this._Conn
                      , this._ExportSelectData.ReportFilter.StartDate, this._ExportSelectData.ReportFilter.EndDate
                      , this._ExportSelectData.ReportFilter.DeviceType
                      , sqlWhere
                      , null, null
                      , _SublinkSelectColumn.ToArray());
                        }
                        else
                        {
                            cmd = DalFactory.EditorDB.MobileShortSublinks.GetSelectUnionCommand(this._Conn
                        , sqlWhere
                        , null, null
                        , _SublinkSelectColumn.ToArray());
                        }

                        BMobileShortSublinks.GetDataReader(cmd, delegate (DbDataReader _Reader)
                        {
                            while (_Reader.Read())
                            {
                                // The line break comes before each row, so it also ends the header
                                // line and the text has no trailing newline.
                                _ExportSB.AppendLine();
                                // Returning ends only this batch's read; the check after the reader
                                // then ends the export.
                                if (this._Comm.IsCancel) { return; }
                                MMobileShortSublinks m = new MMobileShortSublinks();
                                // Fills the model from the selected columns; the array is rebuilt
                                // from the same list on every row.
                                BMobileShortSublinks.ReaderToModel(_Reader, m, _SublinkSelectColumn.ToArray());
                                //添加计划组名
                                m.PName = _Reader["PName"].ToString();
                                m.GName= _Reader["GName"].ToString();

                                // Each report value is set only when the database value is not
                                // DBNull, so missing report data leaves the model's default.
                                if (this._ExportSelectData.ReportFilter.IsShowReport) //显示报告
                                {
                                    object value = null;
                                    value = _Reader[ExportColumnConfig._r_ctr];
                                    if (value != DBNull.Value)
                                    {
                                        m.RCtr = MyConvert.ToDouble(value);
                                    }

                                    value = _Reader[ExportColumnConfig._r_impression];
                                    if (value != DBNull.Value)
                                    {
                                        // The direct cast needs a 64-bit integer from the reader;
                                        // any other type throws InvalidCastException, and the
                                        // batch catch turns it into false.
                                        m.RImpression = (Int64)value;
                                    }

                                    value = _Reader[ExportColumnConfig._r_click];
                                    if (value != DBNull.Value)
                                    {
                                        m.RClick = (Int64)value;
                                    }

                                    value = _Reader[ExportColumnConfig._r_cpc];
                                    if (value != DBNull.Value)
                                    {
                                        m.RCpc = MyConvert.ToDouble(value);
                                    }

                                    value = _Reader[ExportColumnConfig._r_cost];
                                    if (value != DBNull.Value)
                                    {
                                        m.RCost = MyConvert.ToDouble(value);
                                    }
                                }

                                // Cells come back in header order. If the helper returns null
                                // after its own caught error, Count throws and the batch fails.
                                List<string> _ExportKeywordRow = this.MobileShortSublinks_GetText(m, sublinkColumn, reportColumn);
                                for (int c = 0; c < _ExportKeywordRow.Count; c++)
                                {
                                    _ExportSB.Append(_ExportKeywordRow[c]);
                                    if (c != _ExportKeywordRow.Count - 1) { _ExportSB.Append("\t"); }
                                }
                                // Progress is reported per row against the number of selected
                                // UUIDs.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                this._Comm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        });
                        if (this._Comm.IsCancel) { return false; }
                        //写入剪切板
                        InvokeHelper.Invoke(Application.Current, delegate ()
                        {
                            // Clipboard access is sent to the application's dispatcher; the text
                            // written holds every batch so far, not just this one.
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal);
                    }
                    catch (Exception ex)
                    {
                        // A failing batch is logged and the method returns false.
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        return false;
                    }
                }

                #endregion
                // If the split yields no parts, this returns true without setting the clipboard.
                return true;
            }
            catch (Exception ex)
            {
                // Errors outside the batch loop, such as a null selection, are logged here.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取推广数据
        /// </summary>
        /// <param name="c">推广数据</param>
        /// <param name="aColumns">勾选的账户字段列表</param>
        /// <param name="WeixinReportColumn">选择的移动推广数据字段列表</param>
        private List<string> MobileShortSublinks_GetText(MMobileShortSublinks c, List<string> aColumns, List<string> WeixinReportColumn)
        {
            // Builds one row: the optional ID, then one cell per column from ExportHelper. With
            // reports shown, those cells are followed by the date-range string and one cell per
            // report column.
            try
            {
                // A null model gives null rather than an empty row.
                if (c == null)
                {
                    return null;
                }

                List<string> _SublinkText = new List<string>();
                if (this._ExportSelectData.NeedID) { _SublinkText.Add(c.ID.ToString()); }
                foreach (string cl in aColumns)
                {
                    _SublinkText.Add(this._TextReference.GetReference(this._ExportHelper.MobileShortSublinks_GetText(this._Key, c, cl)));
                }

                // The report line copies the sublink cells first so the date range and report
                // cells fall in the same positions as their header titles.
                List<string> lineWithReport = new List<string>();
                if (this._ExportSelectData.ReportFilter.IsShowReport)// 显示报表
                {
                    lineWithReport.AddRange(_SublinkText);
                    lineWithReport.Add(this._ExportSelectData.ReportFilter.GetDateRange());
                    foreach (string rc in WeixinReportColumn)
                    {
                        lineWithReport.Add(this._TextReference.GetReference(this._ExportHelper.MobileShortSublinks_GetText(this._Key, c, rc)));
                    }
                }

                if (this._ExportSelectData.ReportFilter.IsShowReport)
                {
                    return lineWithReport;
                }
                return _SublinkText;
            }
            catch (Exception ex)
            {
                // An error in any cell's text is logged, and the whole row becomes null.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

    }
}
