/*
 * Exports the selected list rows to a CSV file through a producer/consumer pair. The constructor
 * opens a connection, creates the row queue and the string pool in InitTask, and starts a
 * background thread. That thread opens the target file and writes each queued list of strings as
 * one CSV record until it takes a null. ToListsExport runs ListExportData on the calling thread,
 * which queues a header row and then one row per database record, then queues the null end marker
 * and polls until the writer finishes or the task is cancelled or completed. A write failure in
 * the thread sets IsCancel on the shared TaskCommand, which both the producer and the polling loop
 * check.
 */
using Bootstrap2;
using CsvHelper;
using Pro.Common;
using Editor.DalInterface;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Threading;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出Csv格式文件
    /// </summary>
    public partial class ListsExportCsv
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
        /// 导出内容
        /// </summary>
        private BlockingCollection<List<string>> _TaskBlocking;

        /// <summary>
        /// 导出线程
        /// </summary>
        private Thread _ExportThread;

        /// <summary>
        /// 数据库连接
        /// </summary>
        private DBKey _DBKey;

        /// <summary>
        /// 文本池
        /// </summary>
        private Domain.Common.StringCache.StringReference _StringRef;
        /// <summary>
        /// Lists_GetText on this helper turns one named column of an MLists model into the text
        /// written to a cell.
        /// </summary>
        private ExportHelper _ExportHelper = new ExportHelper();

        /// <summary>
        /// 数据库连接
        /// </summary>
        private DbConnection _DbConn;

        /// <summary>
        /// 报告列标题数
        /// </summary>
        private Int32 _ReportHeaderCount;

        /// <summary>
        /// 邢台列域名映射
        /// </summary>
        private ConcurrentDictionary<EDataType, List<string>> _BinderDataMap = new ConcurrentDictionary<EDataType, List<string>>();

        /// <summary>
        /// 属性域名映射
        /// </summary>
        private ConcurrentDictionary<EDataType, string> _AttachDataMap = new ConcurrentDictionary<EDataType, string>();

        /// <summary>
        /// 导入是否完成
        /// </summary>
        private Boolean _IsComplte;
        /// <summary>
        /// 构造
        /// </summary>
        public ListsExportCsv(TaskCommand aComm, DBKey aKey, List<Int64> aSelectedUuid, ExportSelectModel aData)
        {
            this._DBKey = aKey;
            this._ExportItem = aData;
            this._TaskCommand = aComm;
            this._SelectedUuid = aSelectedUuid;
            this._DbConn = DalFactory.DBManager.DBConn.GetConn(aKey);
            // InitTask runs at construction, so the writer thread is already running and blocked
            // on the queue before ToListsExport is called. It creates or truncates the target file
            // right away.
            InitTask(aData);
        }

        /// <summary>
        /// 子线程
        /// </summary>
        private void ExportListsFetch()
        {
            try
            {
                // FileMode.Create overwrites an existing file at FilePath, so a cancelled export
                // still leaves a file holding whatever records were written.
                using (var fs = new FileStream(this._ExportItem.FilePath, FileMode.Create))
                {
                    // Encoding.Default writes with the system's default code page on .NET
                    // Framework, not with UTF-8.
                    using (var sw = new StreamWriter(fs, Encoding.Default))
                    {
                        // CsvWriter handles quoting and escaping of each field, so cell texts with
                        // separators or quotes need no processing here.
                        using (var wirter = new CsvWriter(sw))
                        {
                            while (true)
                            {
                                // Take blocks until the producer adds an item; null is the end
                                // marker queued by ToListsExport after all data rows.
                                List<string> _Datas = this._TaskBlocking.Take();
                                if (_Datas == null)
                                {
                                    break;
                                }
                                // Each list becomes one record, one field per string in queue
                                // order. The header and data rows therefore have to be built in
                                // the same column order.
                                for (Int32 k = 0; k < _Datas.Count; k++)
                                {
                                    wirter.WriteField(_Datas[k]);
                                }
                                wirter.NextRecord();
                            }
                        }
                    }
                }
                // Set only after the using blocks have flushed and closed the file, so the waiting
                // thread sees completion only when the output is complete.
                this._IsComplte = true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // A write failure is reported through the shared cancel flag, which makes
                // ListExportData stop reading rows and ToListsExport return false.
                this._TaskCommand.IsCancel = true;
            }
        }

        /// <summary>
        /// 执行
        /// </summary>
        public Boolean ToListsExport()
        {
            try
            {
                // Reset before producing, because the polling loop below waits for the writer
                // thread to set this flag.
                this._IsComplte = false;
                Boolean isSuccess = false;
                // The data is produced synchronously on the calling thread; the writer thread
                // drains the queue at the same time.
                isSuccess = this.ListExportData();
                // The null marker is queued even when production failed or was cancelled, so the
                // writer thread always ends its loop and closes the file.
                this._TaskBlocking.Add(null);
                // Polls in 1 ms steps, calling DoEventHelper.DoEvent between sleeps, until the
                // writer has finished.
                while (!this._IsComplte)
                {
                    // Cancel or completion flagged on the task ends the wait early with false,
                    // without waiting for the writer thread.
                    if (this._TaskCommand.IsCancel || this._TaskCommand.IsComplate)
                    {
                        return false;
                    }
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                // Checked again after the writer finishes, because a cancel may have been set
                // during production or by a write failure.
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                // Returns ListExportData's result, so a production failure gives false even though
                // the file was written and closed.
                return isSuccess;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 列表导出
        /// </summary>
        private Boolean ListExportData()
        {
            try
            {
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                // Progress total is the number of selected UUIDs; each row read advances the
                // counter by one.
                Int32 _TaskTotalCount = this._SelectedUuid.Count;
                Int32 _TaskCurrentCount = 0;  
                // 标题
                List<String> Columns = new List<String>() { ExportColumnConfig._plan_name, ExportColumnConfig._group_name };
                List<String> ReportColumn = new List<String>();
                Columns.AddRange(ExportColumnConfig.Lists_Basic);
                List<String> _Headers = new List<String>();
                // The first header is a data-status column; SetExportDataToQueue fills it in every
                // row with the attach-binder text for EDataType.Lists.
                _Headers.Add(CommText.Get("数据状态", "数据状态"));
                if (this._ExportItem.NeedID)
                {
                    _Headers.Add("ID");
                }
                foreach (String _Column in Columns)
                {
                    _Headers.Add(ExportColumnSource.ListsColumn[_Column].Title);
                }
                if (this._ExportItem.ReportFilter.IsShowReport)
                {
                    //报告数据
                    this._ReportHeaderCount = _Headers.Count;
                    // The CSV uses the full report column set, while the row builder receives the
                    // same list, so report titles and values match one to one.
                    ReportColumn.AddRange(ExportColumnConfig.Report_Full);
                    _Headers.Add(CommText.Get("报告数据", "报告数据"));
                    foreach (String _Column in ReportColumn)
                    {
                        _Headers.Add(ExportColumnSource.ReportColumn[_Column].Title);
                    }
                }
                // The header is the first item queued, so it becomes the first record in the file.
                this._TaskBlocking.Add(_Headers);

                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                // Select列
                List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                // UUID and PlanUUID are always selected besides the exported columns so the reader
                // can fill the model's identity fields.
                _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Lists.UUID, TableName = JW_Lists.TableName });
                _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Lists.PlanUUID, TableName = JW_Lists.TableName });
                foreach (String _Column in Columns)
                {
                    // Plan and group names are not selected as list table columns; the row loop
                    // reads them from the reader by these names.
                    if (_Column == ExportColumnConfig._plan_name || _Column == ExportColumnConfig._group_name)
                    {
                        continue;
                    }
                    _SelectColumn.Add(new SqlColumn() { ColumnName = _Column, TableName = JW_Lists.TableName });
                }
                //只按指定范围导出
                if (this._SelectedUuid == null || this._SelectedUuid.Count == 0)
                {
                    // With no selection the file gets only the header row, and the result is still
                    // true.
                    return true;
                }
                // Each group of UUIDs is queried with its own contain condition, so no single
                // command carries the whole selection.
                List<List<Int64>> _TaskGroups = TaskSplitHelper<Int64>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);
                foreach (List<Int64> _Uuids in _TaskGroups)
                {
                    List<SqlWhere> _Wheres = new List<SqlWhere>();
                    SqlWhere _Where_Uuid = DalFactory.EditorDB.Lists.GetWhereContain(ESqlConnectionSign.And, JW_Lists.UUID, _Uuids);
                    _Wheres.Add(_Where_Uuid);
                    DbCommand _Cmd = null;
                    if (this._ExportItem.ReportFilter.IsShowReport)
                    {
                        _Cmd = DalFactory.EditorDB.Lists.GetSelectFullCommand(this._DbConn, this._ExportItem.ReportFilter.StartDate, this._ExportItem.ReportFilter.EndDate, this._ExportItem.ReportFilter.DeviceType,
                                   _Wheres, null, null, _SelectColumn.ToArray());
                    }
                    else
                    {
                        _Cmd = DalFactory.EditorDB.Lists.GetSelectUnionCommand(this._DbConn, _Wheres, null, null, _SelectColumn.ToArray());
                    }
                    // The reader callback runs once per command; returning from it only ends that
                    // callback, and the check after the loop turns a cancel into false.
                    BLists.GetDataReader(_Cmd, _Reader =>
                    {
                        while (_Reader.Read())
                        {
                            if (this._TaskCommand.IsCancel)
                            {
                                return;
                            }
                            MLists _Model = new MLists();
                            BLists.ReaderToModel(_Reader, _Model, _SelectColumn.ToArray());
                            _Model.PName = _Reader[ExportColumnConfig._plan_name].ToString();
                            _Model.GName = _Reader[ExportColumnConfig._group_name].ToString();
                            if (this._ExportItem.ReportFilter.IsShowReport)
                            {
                                // Report columns are read by these names; a DBNull leaves the
                                // matching model field at its default.
                                var obj = _Reader["RCtr"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RCtr = MyConvert.ToDouble(obj);
                                }

                                obj = _Reader["RImpression"];
                                if (obj != DBNull.Value)
                                {
                                    // Impressions and clicks are unboxed with a direct Int64 cast,
                                    // which throws unless the provider returns a boxed long.
                                    _Model.RImpression = (Int64)obj;
                                }
                                obj = _Reader["RClick"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RClick = (Int64)obj;
                                }
                                obj = _Reader["RCpc"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RCpc = MyConvert.ToDouble(obj);
                                }

                                obj = _Reader["RCost"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RCost = MyConvert.ToDouble(obj);
                                }

                                obj = _Reader["RCost"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RCost = MyConvert.ToDouble(obj);
                                }
                            }
                            // Builds the row and adds it to the queue; the writer thread may write
                            // it while later rows are still being read.
                            this.SetExportDataToQueue(_Model, Columns, ReportColumn);
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            this._TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    });
                }
                // A cancel inside any reader callback is reported here as false once all groups
                // have been processed.
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 导入到队列
        /// </summary>
        private void SetExportDataToQueue(MLists c, List<string> d, List<string> e)
        {
            try
            {
                if (c == null)
                {
                    return;
                }
                List<String> _Datas = new List<string>();
                // The attach-binder text for lists is computed once and cached in the dictionary
                // for all later rows.
                if (!this._AttachDataMap.ContainsKey(EDataType.Lists))
                {
                    this._AttachDataMap[EDataType.Lists] = EDataType.Lists.GetAttachBinderData();
                }
                // This first cell goes under the data-status header and is the same for every list
                // row.
                _Datas.Add(this._StringRef.GetReference(this._AttachDataMap[EDataType.Lists]));
                if (this._ExportItem.NeedID)
                {
                    _Datas.Add(c.ID.ToString());
                }
                foreach (String _Column in d)
                {
                    _Datas.Add(this._StringRef.GetReference(this._ExportHelper.Lists_GetText(this._DBKey, c, _Column)));
                }
                List<String> _Datas2 = new List<string>();
                if (this._ExportItem.ReportFilter.IsShowReport)
                {
                    _Datas2.AddRange(_Datas);
                    // In report mode the row is padded with empty cells up to the header count
                    // recorded before the report-data title. Example: NeedID off with five list
                    // columns gives six headers; a full row already has six cells, so no padding
                    // is added and the date range lands under the report-data title.
                    for (Int32 i = _Datas2.Count; i < this._ReportHeaderCount; i++)
                    {
                        _Datas2.Add("");
                    }
                    // The filter's date range fills the report-data column, and the report values
                    // follow in ReportColumn order.
                    _Datas2.Add(_ExportItem.ReportFilter.GetDateRange());
                    foreach (String _Column in e)
                    {
                        _Datas2.Add(this._StringRef.GetReference(this._ExportHelper.Lists_GetText(this._DBKey, c, _Column)));
                    }
                }

                // Only one of the two lists is queued; a failure before this point is logged and
                // the row is left out of the file.
                if (this._ExportItem.ReportFilter.IsShowReport)
                {
                    this._TaskBlocking.Add(_Datas2);
                }
                else
                {
                    this._TaskBlocking.Add(_Datas);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }


        /// <summary>
        /// 初始化任务
        /// </summary>
        private void InitTask(ExportSelectModel c)
        {
            try
            {
                // The string pool is created here rather than in the constructor, so GetReference
                // calls need InitTask to have run first.
                this._StringRef = new Editor.Domain.Common.StringCache.StringReference();
                // An unbounded queue, so the producer never waits for the writer; all pending rows
                // can sit in memory at once.
                this._TaskBlocking = new BlockingCollection<List<String>>();
                //导出线程
                if (this._ExportThread == null)
                {
                    // A background thread does not keep the process alive, so an exit during an
                    // export can end the writing before the file is complete.
                    this._ExportThread = new Thread(this.ExportListsFetch) { IsBackground = true };
                    this._ExportThread.Start();
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
