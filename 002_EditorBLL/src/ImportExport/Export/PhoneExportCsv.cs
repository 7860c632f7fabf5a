/*
 * Exports the JW_Phone rows selected by UUID to a CSV file as a producer and consumer pair. The
 * constructor starts a background writer thread that creates the file at _Data.FilePath and writes
 * each row it takes from a blocking queue until it takes a null entry. ToPhoneExport runs
 * InnerToPhoneExport on the calling thread, which queues a header and then, page by page, one row
 * per reader row through AddLine. It then queues the null entry and polls, pumping UI events,
 * until the writer sets _IsComplate or the task is cancelled or complete. A writer failure sets
 * the task's cancel flag, which stops both the producer and the wait.
 */
using Bootstrap2;
using CsvHelper;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 投放数据导出为Csv格式的文件
    /// </summary>
    public class PhoneExportCsv
    {
        /// <summary>
        /// Shared with the writer thread, which sets its cancel flag on failure; the producer and
        /// the wait loop poll it.
        /// </summary>
        private TaskCommand _TaskComm;
        /// <summary>
        /// FilePath names the output file; NeedID and ReportFilter shape the columns as in the
        /// clipboard export.
        /// </summary>
        private ExportSelectModel _Data;
        private DBKey _Key;
        private List<long> _SelectedUuid;
        /// <summary>
        /// Opened once from the key in the constructor and reused by every page's command.
        /// </summary>
        private System.Data.Common.DbConnection _Connection;
        /// <summary>
        /// 报告列开始的位置
        /// </summary>
        private int _ReportColumnStartAt;

        #region 优化

        private ExportHelper _ExportHelper = new ExportHelper();

        /// <summary>
        /// 所有常用列的数据
        /// </summary>
        private ConcurrentDictionary<EDataType, List<string>> _CommonBinderDict = new ConcurrentDictionary<EDataType, List<string>>();
        /// <summary>
        /// Every cell text, including the type marker, passes through GetReference before it is
        /// queued.
        /// </summary>
        private StringReference _StringReference;
        /// <summary>
        /// 当前投放位置字段缓存
        /// </summary>
        private ConcurrentDictionary<EDataType, string> _BinderDict = new ConcurrentDictionary<EDataType, string>();

        /// <summary>
        /// Hands rows to the writer in the order added; a null entry marks the end.
        /// </summary>
        private BlockingCollection<List<string>> _RowQueue;
        /// <summary>
        /// 导出线程
        /// </summary>
        private Thread _CsvWriteThread;

        #endregion
        /// <summary>
        /// Set only by the writer after the file is closed; volatile because ToPhoneExport polls it
        /// from the calling thread.
        /// </summary>
        private volatile bool _IsComplate;

        /// <summary>
        /// Constructing the object starts the writer thread, which creates the file at once.
        /// </summary>
        public PhoneExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _Key = aKey;
            _Data = aData;
            _TaskComm = aComm;
            _SelectedUuid = aSelectedUuid;
            this._Connection = Factory.DalFactory.DBManager.DBConn.GetConn(aKey);
            InitQueue(aData);
        }

        /// <summary>
        /// 写入队列的线程
        /// </summary>
        private void WriteQueue()
        {
            // Runs on the background thread from construction until it takes the null entry or
            // fails.
            try
            {
                // FileMode.Create replaces any existing file at the path.
                using (System.IO.FileStream tFileStream
                    = new System.IO.FileStream(_Data.FilePath, System.IO.FileMode.Create))
                {
                    // Encoding.Default makes the file's encoding depend on the machine's settings.
                    using (System.IO.StreamWriter tStreamWriter
                        = new System.IO.StreamWriter(tFileStream, Encoding.Default))
                    {
                        using (CsvWriter tCsv = new CsvWriter(tStreamWriter))
                        {
                            while (true)
                            {
                                // Take blocks until a row is queued, so the thread waits during
                                // queries instead of spinning.
                                List<string> tRow = this._RowQueue.Take();
                                if (tRow == null)
                                {//在队列的最后添加这一行的唯一目的是终止线程
                                    break;
                                }
                                for (int tIndex = 0; tIndex < tRow.Count; tIndex++)
                                {
                                    // CsvWriter quotes fields where needed, so separators or
                                    // quotes inside cell text stay within one cell.
                                    tCsv.WriteField(tRow[tIndex]);
                                }

                                tCsv.NextRecord();
                            }
                        }
                    }
                }
                // Set only after the using blocks have disposed, so once ToPhoneExport sees it the
                // file is flushed and closed.
                this._IsComplate = true;
            }
            catch (System.Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                // _IsComplate stays false on this path, and the cancel flag makes the producer
                // stop and the wait in ToPhoneExport return false.
                this._TaskComm.IsCancel = true;
            }
        }




        /// <summary>
        /// The writer stops at the null entry, so each instance can run one export.
        /// </summary>
        public bool ToPhoneExport()
        {
            try
            {
                this._IsComplate = false;
                bool tResult = false;
                tResult = InnerToPhoneExport();

                // The end marker is queued even after a failed InnerToPhoneExport, so the file is
                // closed with the rows already written.
                this._RowQueue.Add(null);//不管哪种情况下，都使导出线程退出。
                // Polls instead of joining the thread; DoEvent keeps the UI responsive while the
                // writer drains the queue.
                while (!this._IsComplate)
                {
                    // Stops waiting if the task was cancelled, also by a writer error, or marked
                    // complete elsewhere.
                    if (this._TaskComm.IsCancel || this._TaskComm.IsComplate)
                    {
                        return false;
                    }
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                // A cancellation seen after the writer finished still makes the result false.
                if (this._TaskComm.IsCancel)
                {
                    return false;
                }
                return tResult;
            }
            catch (System.Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        /// <summary>
        /// Queues the header and all rows; returns false on cancellation or exception, true
        /// otherwise.
        /// </summary>
        private bool InnerToPhoneExport()
        {
            try
            {
                if (this._TaskComm.IsCancel)
                {
                    return false;
                }
                // Reading Count here throws for a null selection, which the catch turns into
                // false.
                int _TaskTotalCount = this._SelectedUuid.Count;
                int _TaskCurrentCount = 0;

                List<string> tPhoneColumn = new List<string>() { ExportColumnConfig._plan_name, ExportColumnConfig._group_name };
                List<string> tReportColumn = new List<string>();
                tPhoneColumn.AddRange(ExportColumnConfig.Phone_Basic);

                List<string> tLine = new List<string>();

                // The first cell of each line is a type marker; rows get theirs from the cached
                // value in AddLine.
                tLine.Add(EDataType.Phone.GetAttachBinderData());
                if (this._Data.NeedID)
                {
                    tLine.Add("组件 ID");
                }

                foreach (var tItem in tPhoneColumn)
                {
                    tLine.Add(ExportColumnSource.PhoneColumn[tItem].Title);
                }

                if (this._Data.ReportFilter.IsShowReport)
                {
                    // Records the index of the 日期 column for AddLine's padding. With NeedID and 5
                    // phone columns the header holds the marker, 组件 ID and 5 titles, so this is 7.
                    this._ReportColumnStartAt = tLine.Count;
                    // Uses Report_Full, while the clipboard export uses Report_Basic.
                    tReportColumn.AddRange(ExportColumnConfig.Report_Full);
                    tLine.Add("日期");
                    foreach (var tItem in tReportColumn)
                    {
                        tLine.Add(ExportColumnSource.ReportColumn[tItem].Title);
                    }
                }
                // Queued before any query, so the file gets a header even if the selection is
                // empty or a query fails.
                this._RowQueue.Add(tLine);

                if (this._TaskComm.IsCancel)
                {
                    return false;
                }
                List<SqlColumn> _SelectColumn = new List<SqlColumn>();

                //固定列
                _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Phone.UUID, TableName = JW_Phone.TableName });
                _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Phone.ID, TableName = JW_Phone.TableName });
                //衍生列
                //组件名称
                //组优化员名称

                //数据表列
                foreach (var tItem in tPhoneColumn)
                {
                    // Plan and group names are skipped because they are not table columns; they
                    // are read from the reader by name below.
                    if (tItem == ExportColumnConfig._plan_name || tItem == ExportColumnConfig._group_name)
                    {
                        continue;
                    }
                    _SelectColumn.Add(new SqlColumn() { ColumnName = tItem, TableName = JW_Phone.TableName });
                }

                // An empty selection returns true here, leaving a file with only the header row.
                if (this._SelectedUuid == null || this._SelectedUuid.Count == 0)
                {
                    return true;
                }

                //分页查询
                List<List<long>> tAllPageUUIds = TaskSplitHelper<long>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);

                // One try covers all pages, so a failing page ends the whole export with false.
                foreach (List<long> tPageList in tAllPageUUIds)
                {
                    List<SqlWhere> tWhere = new List<SqlWhere>();
                    SqlWhere tUuidWhere = Factory.DalFactory.EditorDB.Phone.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, tPageList);
                    tWhere.Add(tUuidWhere);

                    //执行查询
                    //连接方式
                    System.Data.Common.DbCommand tSqlComm = null;
                    // With reports, the full command also takes the filter's start date, end date
                    // and device type; otherwise the union command selects only the phone columns.
                    if (this._Data.ReportFilter.IsShowReport)
                    {//包括报告
                        tSqlComm = Factory.DalFactory.EditorDB.Phone.GetSelectFullCommand(this._Connection, this._Data.ReportFilter.StartDate, this._Data.ReportFilter.EndDate, this._Data.ReportFilter.DeviceType,
                                                                                          tWhere, null, null, _SelectColumn.ToArray());
                    }
                    else
                    {
                        tSqlComm = Factory.DalFactory.EditorDB.Phone.GetSelectUnionCommand(this._Connection, tWhere, null, null, _SelectColumn.ToArray());
                    }

                    //获取数据
                    EditorDB.BPhone.GetDataReader(tSqlComm, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // Cancellation stops this page's reading; later pages are still
                            // queried but stop at their first row, and the check after the loop
                            // turns this into false.
                            if (this._TaskComm.IsCancel)
                            {
                                break;
                            }
                            MPhone obj = new MPhone();
                            // ReaderToModel fills only the selected columns, so names and report
                            // metrics are copied by hand after it.
                            EditorDB.BPhone.ReaderToModel(_Reader, obj, _SelectColumn.ToArray());
                            obj.PName = _Reader[ExportColumnConfig._plan_name].ToString();
                            obj.GName = _Reader[ExportColumnConfig._group_name].ToString();
                            if (this._Data.ReportFilter.IsShowReport)
                            {
                                // DBNull metrics keep MPhone's defaults; impression and click are
                                // unboxed as long, so the reader must return them as 64-bit
                                // integers.
                                object vl = null;
                                vl = _Reader[ExportColumnConfig._r_ctr]; if (vl != System.DBNull.Value) { obj.RCtr = MyConvert.ToDouble(vl); }
                                vl = _Reader[ExportColumnConfig._r_impression]; if (vl != System.DBNull.Value) { obj.RImpression = (long)vl; }
                                vl = _Reader[ExportColumnConfig._r_click]; if (vl != System.DBNull.Value) { obj.RClick = (long)vl; }
                                vl = _Reader[ExportColumnConfig._r_cpc]; if (vl != System.DBNull.Value) { obj.RCpc = MyConvert.ToDouble(vl); }
                                vl = _Reader[ExportColumnConfig._r_cost]; if (vl != System.DBNull.Value) { obj.RCost = MyConvert.ToDouble(vl); }
                                //注意判断值是否为null，原报告导入中一些字段在移除，ID=235没有了该字段，程序可能会报错
                                vl = _Reader[ExportColumnConfig._r_cost]; if (vl != System.DBNull.Value) { obj.RCost = MyConvert.ToDouble(vl); }
                            }

                            // AddLine queues the row itself; a row it fails on is dropped but
                            // still counted in progress.
                            AddLine(obj, tPhoneColumn, tReportColumn);
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            this._TaskComm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                        }
                    });
                }

                if (this._TaskComm.IsCancel)
                {
                    return false;
                }
                return true;
            }
            catch (System.Exception tE)
            {
                ServiceLocator.GetLogParent().Print.Error(tE);
                return false;
            }
        }

        /// <summary>
        /// 添加一行
        /// </summary>
        private void AddLine(MPhone aObj, List<string> tPhoneColumn, List<string> tReportColumn)
        {
            try
            {
                if (aObj == null)
                {
                    return;
                }
                // Cell order is marker, optional ID, phone columns, then date range and report
                // columns when reports are on.
                List<string> tNewLine = new List<string>();
                //类型
                if (!this._BinderDict.ContainsKey(EDataType.Phone))
                {
                    // Computed on first use and reused for every later row.
                    this._BinderDict[EDataType.Phone] = AttachBinderDataExtension.GetAttachBinderData(EDataType.Phone);
                }
                tNewLine.Add(_StringReference.GetReference(this._BinderDict[EDataType.Phone]));
                //添加唯一id
                if (this._Data.NeedID)
                {
                    // Placed after the marker so it sits under 组件 ID.
                    tNewLine.Add(aObj.ID + "");
                }

                foreach (string tItem in tPhoneColumn)
                {
                    tNewLine.Add(_StringReference.GetReference(_ExportHelper.Phone_GetText(_Key, aObj, tItem)));
                }
                List<string> rReportlist = new List<string>();
                if (this._Data.ReportFilter.IsShowReport)
                {
                    rReportlist.AddRange(tNewLine);
                    // Pads with empty cells so the date lands under 日期. In the example with
                    // _ReportColumnStartAt 7, the row already has 7 cells, so the loop runs from 7
                    // to 7 and adds nothing.
                    for (int i = rReportlist.Count; i < this._ReportColumnStartAt; i++)
                    {
                        rReportlist.Add("");
                    }
                    // The same date range text is repeated on every row.
                    rReportlist.Add(this._Data.ReportFilter.GetDateRange());
                    foreach (string column in tReportColumn)
                    {
                        rReportlist.Add(_StringReference.GetReference(_ExportHelper.Phone_GetText(_Key, aObj, column)));
                    }
                }

                if (this._Data.ReportFilter.IsShowReport)
                {
                    this._RowQueue.Add(rReportlist);
                }
                else
                {
                    this._RowQueue.Add(tNewLine);
                }
            }
            catch (System.Exception tE)
            {
                // The exception is logged and the row is not queued.
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }

        /// <summary>
        /// 初始化一些缓存
        /// </summary>
        private void InitQueue(ExportSelectModel aData)
        {
            try
            {
                //字符串偏序
                _StringReference = new StringReference();
                // Created before the thread starts because WriteQueue takes from it at once.
                _RowQueue = new BlockingCollection<List<string>>();
                // InitQueue runs only from the constructor, so the thread is created here each
                // time.
                if (_CsvWriteThread == null)
                {
                    _CsvWriteThread = new Thread(WriteQueue);
                    // A background thread does not keep the process alive if the export is
                    // abandoned before the end marker.
                    _CsvWriteThread.IsBackground = true;
                    _CsvWriteThread.Start();
                }
            }
            catch (System.Exception tE)
            {
                // If this fails, no file is written and _IsComplate never becomes true, so
                // ToPhoneExport waits until the task is cancelled or complete.
                ServiceLocator.GetLogParent().Print.Error(tE);
            }
        }
    }
}
