/*
 * Writes the selected mobile short sublinks to a CSV file, using a reading thread and a writer
 * thread. The constructor opens the account's connection, creates a shared BlockingCollection
 * buffer and starts a background thread. That thread takes lines from the buffer and writes each
 * one as a CSV record. ToMobileShortSublinksExport runs WriteAllRow on the calling thread, which
 * queues a header and one line per database row, built in RecirSublinkWriteCsv. It then queues
 * null as the end marker and polls until the writer reports completion; since the writer exits
 * after that null, each instance serves one export.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.SQL.Model;

using Pro.Common;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using Editor.Domain.SQL.Enum;

using Editor.Domain.EditorDB;
using Editor.Domain.SQL;

using Editor.Domain.CommEnum;
using System.Data.Common;
using Editor.Domain.Config;
using System.Threading;
using System.Text;
using System.IO;
using CsvHelper;
using Bootstrap2;

namespace Editor.BLL.ImportExport.Export
{
    public class MobileShortSublinksExportCsv
    {
        /// <summary>
        /// Carries cancellation both ways: this class reads IsCancel, and the writer thread sets it
        /// when writing fails, which stops row reading and the wait loop.
        /// </summary>
        TaskCommand _Comm = null;
        DBKey _Key = null;
        List<Int64> _SelectUuid = null;
        ExportSelectModel _ExportSelectData = null;
        DbConnection _Conn = null;
        /// <summary>
        /// Number of header cells before the report block (first cell, optional ID and sublink
        /// titles); set only when reports are shown and used to pad row lines to that width.
        /// </summary>
        int reportColumnCount = 0;

        ExportHelper _ExportHelper = new ExportHelper();
        /// <summary>
        /// Set by the writer thread only after the file is closed; polled by
        /// ToMobileShortSublinksExport.
        /// </summary>
        bool _WriteFinish = false;
        ConcurrentDictionary<EDataType, List<string>> _EnumItemText = new ConcurrentDictionary<EDataType, List<string>>();
        Editor.Domain.Common.StringCache.StringReference _TextReference;
        /// <summary>
        /// Caches the attached binder text per data type so GetAttachBinderData runs once per
        /// export for sublinks.
        /// </summary>
        ConcurrentDictionary<EDataType, string> _BinderData = new ConcurrentDictionary<EDataType, string>();
        /// <summary>
        /// Unbounded queue from the reading thread to the writer; each item is one CSV record and
        /// null marks the end.
        /// </summary>
        BlockingCollection<List<string>> _Buffer;

        /// <summary>
        /// Writer thread, started once when the object is built.
        /// </summary>
        Thread _WriteCsvThd;

        /// <summary>
        /// 子链接导出CSV构造函数
        /// </summary>
        /// <param name="aComm">任务控制器</param>
        /// <param name="aKey">账户</param>
        /// <param name="aSelectedUuid">选中的账户下子链IDs</param>
        /// <param name="aData">导出条件:子链导出CSV文件会有报告</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobileShortSublinksExportCsv(Editor.Domain.Common.TaskCommand aComm, DBKey aKey, List<Int64> aSelectedUuid, Editor.Domain.Common.Export.ExportSelectModel aData)
        {
            this._Key = aKey;
            this._ExportSelectData = aData;
            this._Comm = aComm;
            this._SelectUuid = aSelectedUuid;
            this._Conn = DalFactory.DBManager.DBConn.GetConn(aKey);

            // Starting the writer here means it is already waiting on the buffer before any row is
            // read.
            BeginExportFile(aData);
        }

        /// <summary>
        /// 写文件线程启动
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginExportFile()
        {
            // Runs on the background thread: FileMode.Create creates or overwrites the file, and
            // text is encoded with Encoding.Default.
            try
            {
                using (FileStream fs = new FileStream(this._ExportSelectData.FilePath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        using (CsvHelper.CsvWriter csv = new CsvHelper.CsvWriter(sw))
                        {
                            while (true)
                            {
                                // Take blocks until a line is queued, so the thread waits idle
                                // between rows.
                                List<string> line = this._Buffer.Take();
                                // Leaving the loop disposes the CSV writer, stream writer and file
                                // in turn, flushing all data before _WriteFinish is set.
                                if (line == null)
                                {
                                    break;
                                }
                                for (int c = 0; c < line.Count; c++)
                                {
                                    // Each cell becomes one field; CsvWriter quotes fields that
                                    // contain separators or quotes, so cells need no escaping
                                    // here.
                                    csv.WriteField(line[c]);
                                }
                                csv.NextRecord();
                            }
                        }
                    }
                }
                this._WriteFinish = true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Setting IsCancel makes WriteAllRow stop at its next check and the wait loop
                // return false; _WriteFinish stays false.
                this._Comm.IsCancel = true;
            }
        }

        /// <summary>
        /// 执行Csv数据导出
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ToMobileShortSublinksExport()
        {
            try
            {
                // Reset before the end marker is queued; the writer cannot set it before that
                // marker arrives.
                this._WriteFinish = false;
                bool ret = false;
                ret = WriteAllRow();
                // Queued whatever WriteAllRow returned, so the writer leaves its loop even after a
                // failed or cancelled read.
                this._Buffer.Add(null); //结束符

                // Waits for the file to be closed; a cancelled or completed task ends the wait
                // with false even if the writer is still running.
                while (!this._WriteFinish)
                {
                    //是否取消 || 是否完成
                    if (this._Comm.IsCancel || this._Comm.IsComplate)
                    {
                        return false;
                    }
                    // Short sleep between polls so the check does not spin.
                    System.Threading.Thread.Sleep(1);

                    DoEventHelper.DoEvent(); //必须添加 否则进度显示方块 不刷新
                }

                // A cancel that arrives just as writing finishes still makes the result false.
                if (this._Comm.IsCancel)
                {
                    return false;
                }
                // Otherwise the result is WriteAllRow's, so a read failure returns false even
                // though the rows queued so far were written.
                return ret;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Queues the header line, then one line per row read. An exception in any batch is logged
        /// and ends the whole read with false; rows already queued are still written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool WriteAllRow()
        {
            try
            {
                if (this._Comm.IsCancel) { return false; }
                int _TaskTotalCount = this._SelectUuid.Count;
                int _TaskCurrentCount = 0;
                List<string> columns = new List<string>() { "PName", "GName" };
                List<string> reportColumn = new List<string>();
                columns.AddRange(ExportColumnConfig.MobileShortSublinks_Basic);
                List<string> titleLine = new List<string>();
                // This first title pairs with the binder text that RecirSublinkWriteCsv puts at
                // the start of every row.
                titleLine.Add("源链接");
                if (this._ExportSelectData.NeedID) //需要ID
                {
                    titleLine.Add("ID");
                }

                foreach (string cl in columns)
                {
                    titleLine.Add(ExportColumnSource.MobileShortSublinksColumn[cl].Title);
                }

                if (this._ExportSelectData.ReportFilter.IsShowReport) //显示报告
                {
                    // Example: with NeedID and a column list of PName, GName and four basic
                    // columns, this is 1 + 1 + 6 = 8, so the date-range title sits at index 8.
                    this.reportColumnCount = titleLine.Count; //统计报告之前已有列数 添加空格使用
                    // Report_Full drives both the report titles here and the report cells of every
                    // row.
                    reportColumn.AddRange(ExportColumnConfig.Report_Full);
                    titleLine.Add(ExportColumnConfig.Report_Date);
                    foreach (string rcl in reportColumn)
                    {
                        titleLine.Add(ExportColumnSource.ReportColumn[rcl].Title);
                    }
                }
                // The header is queued before any query, so the file has it even when the
                // selection is empty or reading fails.
                this._Buffer.Add(titleLine);

                if (this._Comm.IsCancel) { return false; }
                // UUID and ID come first; PName and GName are kept out of the select list and read
                // by name from each row.
                List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                _SelectColumn.Add(new SqlColumn { ColumnName = JW_MobileShortSublinks.UUID, TableName = JW_MobileShortSublinks.TableName });
                _SelectColumn.Add(new SqlColumn { ColumnName = JW_MobileShortSublinks.ID, TableName = JW_MobileShortSublinks.TableName });
                foreach (string cl in columns)
                {
                    if (cl == "PName" || cl == "GName")
                        continue;
                    _SelectColumn.Add(new SqlColumn { ColumnName = cl, TableName = JW_MobileShortSublinks.TableName });
                }
                // An empty selection ends here with true, leaving a file with only the header.
                if (this._SelectUuid == null || this._SelectUuid.Count == 0)
                {
                    return true;
                }

                // The selection is split by EditorConfig.TaskCount. Each part becomes one query
                // filtered on the UUID column.
                List<List<Int64>> _TasksIdCollections = TaskSplitHelper<Int64>.SplitCollectionsByPer(this._SelectUuid, EditorConfig.TaskCount);
                foreach (List<Int64> aGidCollections in _TasksIdCollections)
                {
                    List<SqlWhere> sqlWhere = new List<SqlWhere>();
                    SqlWhere idWhere = DalFactory.EditorDB.MobileShortSublinks.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aGidCollections);
                    sqlWhere.Add(idWhere);

                    DbCommand cmd = null;
                    // With reports shown, the full command adds the date range and device type;
                    // otherwise the union command selects sublink columns only.
                    if (this._ExportSelectData.ReportFilter.IsShowReport)
                    {
                        cmd = DalFactory.EditorDB.MobileShortSublinks.GetSelectFullCommand(this._Conn
                  , this._ExportSelectData.ReportFilter.StartDate, this._ExportSelectData.ReportFilter.EndDate
                  , this._ExportSelectData.ReportFilter.DeviceType
                  , sqlWhere
                  , null, null
                  , _SelectColumn.ToArray());
                    }
                    else
                    {
                        cmd = DalFactory.EditorDB.MobileShortSublinks.GetSelectUnionCommand(this._Conn
                        , sqlWhere
                        , null, null
                        , _SelectColumn.ToArray());
                    }

                    BMobileShortSublinks.GetDataReader(cmd, delegate (DbDataReader _Reader)
                    {
                        while (_Reader.Read())
                        {
                            // Returning leaves only this batch. Each later batch still runs its
                            // query but returns at its first row, and the check after the loop
                            // returns false.
                            if (this._Comm.IsCancel) { return; }
                            MMobileShortSublinks m = new MMobileShortSublinks();
                            BMobileShortSublinks.ReaderToModel(_Reader, m, _SelectColumn.ToArray());
                            m.PName = _Reader["PName"].ToString();
                            m.GName = _Reader["GName"].ToString();
                            // Report values are set only when not DBNull; the Int64 casts need
                            // 64-bit integer columns, and any other type throws into the method's
                            // catch.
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

                                value = _Reader[ExportColumnConfig._r_cost];
                                if (value != DBNull.Value)
                                {
                                    m.RCost = MyConvert.ToDouble(value);
                                }
                            }
                            // Builds and queues the line; if that fails the row is only logged,
                            // yet progress below still counts it.
                            RecirSublinkWriteCsv(m, columns, reportColumn);
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            this._Comm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    });
                }

                // A cancel raised during the last batch, or by the writer thread, becomes false
                // here.
                if (this._Comm.IsCancel) { return false; }
                return true;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// 队列写入行数据
        /// </summary>
        /// <param name="aSublink"></param>
        /// <param name="aColumns"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RecirSublinkWriteCsv(MMobileShortSublinks aSublink, List<string> aColumns, List<string> WeixinReportColumn)
        {
            // Builds one record in header order: binder text, optional ID and sublink cells, then,
            // with reports shown, the padded report block.
            try
            {
                if (aSublink == null) { return; }
                List<string> line = new List<string>();
                // The first row computes the binder text for the sublink type and caches it; later
                // rows reuse it.
                if (!this._BinderData.ContainsKey(EDataType.MobileShortSublinks))
                {
                    this._BinderData[EDataType.MobileShortSublinks] = AttachBinderDataExtension.GetAttachBinderData(EDataType.MobileShortSublinks);
                }
                line.Add(this._TextReference.GetReference(this._BinderData[EDataType.MobileShortSublinks]));

                if (this._ExportSelectData.NeedID) //需要ID
                {
                    line.Add(aSublink.ID.ToString());
                }

                foreach (string cl in aColumns)
                {
                    line.Add(this._TextReference.GetReference(this._ExportHelper.MobileShortSublinks_GetText(this._Key, aSublink, cl)));
                }


                List<string> lineWithReport = new List<string>();
                if (this._ExportSelectData.ReportFilter.IsShowReport)// 显示报表
                {
                    lineWithReport.AddRange(line);
                    // The header and this line both hold the first cell, the optional ID and one
                    // cell per column, so the counts match and the loop normally adds nothing. It
                    // only pads a shorter line with empty cells so the date range falls under its
                    // title.
                    for (int r = lineWithReport.Count; r < this.reportColumnCount; r++)
                    {
                        lineWithReport.Add("");
                    }
                    lineWithReport.Add(this._ExportSelectData.ReportFilter.GetDateRange());
                    foreach (String wxrc in WeixinReportColumn)
                    {
                        lineWithReport.Add(this._TextReference.GetReference(this._ExportHelper.MobileShortSublinks_GetText(this._Key, aSublink, wxrc)));
                    }
                }

                // Exactly one of the two lines is queued per row.
                if (this._ExportSelectData.ReportFilter.IsShowReport)
                {
                    this._Buffer.Add(lineWithReport);
                }
                else
                {
                    this._Buffer.Add(line);
                }
            }
            catch (Exception ex)
            {
                // The row is left out of the file, but the export goes on.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 初始化导出数据的相关变量
        /// </summary>
        /// <param name="aData">导出条件</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BeginExportFile(ExportSelectModel aData)
        {
            // Creates the text cache and the buffer before starting the writer, since the writer
            // thread calls Take on _Buffer straight away.
            try
            {
                this._TextReference = new Editor.Domain.Common.StringCache.StringReference();
                this._Buffer = new BlockingCollection<List<string>>();
                // The thread is created only if none exists; as a background thread it does not
                // keep the process alive if the application exits mid-export.
                if (this._WriteCsvThd == null)
                {
                    this._WriteCsvThd = new Thread(BeginExportFile);
                    this._WriteCsvThd.IsBackground = true;
                    this._WriteCsvThd.Start();
                }
            }
            catch (Exception ex)
            {
                // If starting the thread fails, the error is only logged;
                // ToMobileShortSublinksExport then waits until the task is cancelled or completed.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
