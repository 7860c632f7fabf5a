/*
 * Writes the selected plan (Windows) rows to a CSV file through a producer and a consumer thread
 * that share a queue. The constructor opens a connection and, through initBuffer, creates the
 * queue and starts a background writer thread. That thread blocks on the queue and writes each
 * list it takes as one CSV record until it takes null. ToWindowsExport runs QueryData on the
 * calling thread, which enqueues a header list and then one list per row read in batches, each
 * formatted by WriteToTmp. It then enqueues the null sentinel and waits until the writer reports
 * completion. The command object is shared with the writer: IsCancel or IsComplate ends the wait,
 * and a writer failure sets IsCancel.
 */
using Bootstrap2;
using CsvHelper;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出计划（window）Csv
    /// </summary>
    public class WindowsExportCsv
    {
        #region 属性

        /// <summary>
        /// 任务命令
        /// </summary>
        private TaskCommand command;
        /// <summary>
        /// 导出数据
        /// </summary>
        private ExportSelectModel selectData;
        /// <summary>
        /// 数据库标识
        /// </summary>
        private DBKey key;
        /// <summary>
        /// 选中的数据
        /// </summary>
        private List<long> selectedUuid;
        /// <summary>
        /// DB连接
        /// </summary>
        private DbConnection dbConn;
        /// <summary>
        /// 报表列数
        /// </summary>
        private int reportColumnCount;
        /// <summary>
        /// 导出帮助类
        /// </summary>
        private ExportHelper exporthelper;
        /// <summary>
        /// 文件写入是否完成（线程通讯）
        /// </summary>
        private Boolean isFillComplete = false;
        /// <summary>
        /// 缓存标题数据
        /// </summary>
        private ConcurrentDictionary<EDataType, List<String>> titCache;
        /// <summary>
        /// 字符缓冲池
        /// </summary>
        private StringReference stringCache;
        /// <summary>
        /// 导出列
        /// </summary>
        private ConcurrentDictionary<EDataType, String> attachBinderNameCache;
        /// <summary>
        /// 数据缓冲池队列
        /// </summary>
        private BlockingCollection<List<String>> bufferQueue;
        /// <summary>
        /// 写入线程
        /// </summary>
        private Thread writeToFileThread;

        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">数据库标识</param>
        /// <param name="aSelectedUuid">选中的数据</param>
        /// <param name="aData">导出数据</param>
        public WindowsExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            exporthelper = new ExportHelper();
            titCache = new ConcurrentDictionary<EDataType, List<String>>();
            attachBinderNameCache = new ConcurrentDictionary<EDataType, String>();

            key = aKey;
            selectData = aData;
            command = aComm;
            selectedUuid = aSelectedUuid;
            // The connection is opened once here and reused by every batch query in QueryData.
            dbConn = DalFactory.DBManager.DBConn.GetConn(aKey);
            // initBuffer starts the writer thread at this point, so the file at
            // selectData.FilePath is created or truncated as soon as the object is built. The
            // writer exits after its single null sentinel, so an instance serves one export.
            initBuffer(aData);
        }

        /// <summary>
        /// 写入文件
        /// </summary>
        private void WriteToFile()
        {
            try
            {
                // FileMode.Create replaces any existing file. The using blocks flush and close the
                // file before isFillComplete is set, so ToWindowsExport sees completion only once
                // the file is fully written.
                using (FileStream fs = new FileStream(selectData.FilePath, FileMode.Create))
                {
                    using (StreamWriter sw = new System.IO.StreamWriter(fs, Encoding.Default))
                    {
                        using (CsvWriter csvWriter = new CsvWriter(sw))
                        {
                            while (true)
                            {
                                // Take blocks until the producer adds an item. The null that
                                // ToWindowsExport adds after QueryData is the only signal that
                                // ends the loop.
                                List<string> _List = bufferQueue.Take();
                                if (_List == null)
                                {
                                    break;
                                }
                                for (int i = 0; i < _List.Count; i++)
                                {
                                    // CsvWriter quotes fields as needed, so a cell text containing
                                    // commas, quotes or line breaks stays one field.
                                    csvWriter.WriteField(_List[i]);
                                }
                                csvWriter.NextRecord();
                            }
                        }
                    }
                }
                // This flag is the only completion signal that ToWindowsExport polls for, and it
                // is set only on this success path.
                isFillComplete = true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Setting IsCancel releases ToWindowsExport's wait, because isFillComplete stays
                // false after a failure. QueryData's cancel checks also see it.
                command.IsCancel = true;
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        /// <returns></returns>
        public bool ToWindowsExport()
        {
            try
            {
                // The flag is cleared before any row is produced, so the wait below cannot end on
                // a stale value.
                isFillComplete = false;

                bool _Result = false;
                // QueryData runs synchronously on this thread and only enqueues lists, while the
                // writer thread drains them at the same time.
                _Result = QueryData();
                // The sentinel is added even when QueryData failed or was cancelled, so the writer
                // always leaves its loop and closes the file.
                bufferQueue.Add(null);

                // The loop sleeps 1 ms at a time and calls DoEventHelper.DoEvent until the writer
                // sets isFillComplete. A cancel or IsComplate on the command ends the wait early
                // with false, while the writer may still be running.
                while (!isFillComplete)
                {
                    if (command.IsCancel || command.IsComplate)
                    {
                        return false;
                    }

                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }

                // This catches a cancel that arrived during QueryData even though the writer then
                // finished normally.
                if (command.IsCancel)
                {
                    return false;
                }

                return _Result;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns></returns>
        private bool QueryData()
        {
            try
            {
                #region 参数判断

                if (command.IsCancel)
                {
                    return false;
                }

                #endregion

                #region 其他变量

                // Progress is measured against the number of selected UUIDs, not the number of
                // returned rows.
                int _TaskTotalCount = selectedUuid.Count;
                int _TaskCurrentCount = 0;

                List<String> Columns = new List<String> { "PName", "GName" };
                List<String> ReportColumn = new List<String>();
                Columns.AddRange(ExportColumnConfig.Windows_Basic);
                List<String> _HeaderListData = new List<string>();
                // The Dyna title heads the first column. WriteToTmp fills that column with the
                // attach-binder text for EDataType.Windows.
                _HeaderListData.Add("Dyna");
                if (selectData.NeedID)
                {
                    _HeaderListData.Add("ID");
                }

                #region HeaderData

                foreach (string _Column in Columns)
                {
                    _HeaderListData.Add(ExportColumnSource.WindowsColumn[_Column].Title);
                }
                if (selectData.ReportFilter.IsShowReport)
                {
                    // reportColumnCount is taken before 报表数据 is added, so it counts Dyna, the
                    // optional ID and the plan columns. With NeedID and 10 plan columns it is 1 +
                    // 1 + 10 = 12. WriteToTmp pads each row to this count so that the date range
                    // falls under 报表数据.
                    reportColumnCount = _HeaderListData.Count;
                    //有报表数值
                    ReportColumn.AddRange(ExportColumnConfig.Report_Full);
                    _HeaderListData.Add("报表数据");
                    foreach (String _Column in ReportColumn)
                    {
                        _HeaderListData.Add(ExportColumnSource.ReportColumn[_Column].Title);
                    }
                }
                // The header is enqueued before any query, so it becomes the first CSV record.
                bufferQueue.Add(_HeaderListData);

                #endregion

                if (command.IsCancel) { return false; }

                #endregion

                #region 查询

                // ID and PlanUUID come first, then every plan column except PName and GName, which
                // are read from the reader by name. ReaderToModel receives this same array.
                List<SqlColumn> _SelectColumn = new List<SqlColumn>();  //全部字段
                _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Windows.ID, TableName = JW_Windows.TableName });
                _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Windows.PlanUUID, TableName = JW_Windows.TableName });
                foreach (string column in Columns)
                {
                    if (column == "PName") continue;
                    if (column == "GName") continue;

                    _SelectColumn.Add(new SqlColumn() { ColumnName = column, TableName = JW_Windows.TableName });
                }

                // With nothing selected, the file gets only the header row and the export counts
                // as a success.
                if (selectedUuid == null || selectedUuid.Count == 0)
                {
                    return true;
                }

                // The selected UUIDs are queried in groups sized by EditorConfig.TaskCount, each
                // group becoming one contains condition on the UUID column.
                foreach (List<long> _WhereIDs in TaskSplitHelper<long>.SplitCollectionsByPer(selectedUuid, Domain.Config.EditorConfig.TaskCount))
                {
                    #region DB查询

                    List<SqlWhere> _WhereCondition = new List<SqlWhere>();
                    SqlWhere _Where = DalFactory.EditorDB.Windows.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, _WhereIDs);
                    _WhereCondition.Add(_Where);

                    DbCommand _Command = null;
                    // The full command adds the report date range and device type and yields the
                    // R* columns read below. The union command omits them.
                    if (selectData.ReportFilter.IsShowReport)   //显示报表
                    {
                        _Command = DalFactory.EditorDB.Windows.GetSelectFullCommand
                            (dbConn, selectData.ReportFilter.StartDate, selectData.ReportFilter.EndDate, selectData.ReportFilter.DeviceType, _WhereCondition, null, null, _SelectColumn.ToArray());
                    }
                    else
                    {
                        _Command = DalFactory.EditorDB.Windows.GetSelectUnionCommand(dbConn, _WhereCondition, null, null, _SelectColumn.ToArray());
                    }
                    BWindows.GetDataReader(_Command, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // Returning ends only this batch's callback. The foreach goes on, each
                            // later batch still runs its query and stops at its first row, and the
                            // check after the loop returns false.
                            if (command.IsCancel) { return; }

                            #region 单行取值
                            MWindows _CurModel = new MWindows();
                            BWindows.ReaderToModel(_Reader, _CurModel, _SelectColumn.ToArray());
                            // PName and GName are converted with ToString, so a DBNull becomes an
                            // empty string.
                            _CurModel.PName = _Reader["PName"].ToString();
                            _CurModel.GName = _Reader["GName"].ToString();

                            #region 报表数值

                            if (selectData.ReportFilter.IsShowReport)  //显示报表数值
                            {
                                Object _Value = null;
                                _Value = _Reader["RCtr"];
                                if (_Value != DBNull.Value)
                                {
                                    _CurModel.RCtr = MyConvert.ToDouble(_Value);
                                }
                                _Value = _Reader["RImpression"];
                                if (_Value != DBNull.Value)
                                {
                                    // These are unboxing casts, so RImpression and RClick must
                                    // arrive as Int64. Any other numeric type throws
                                    // InvalidCastException.
                                    _CurModel.RImpression = (long)_Value;
                                }
                                _Value = _Reader["RClick"];
                                if (_Value != DBNull.Value)
                                {
                                    _CurModel.RClick = (long)_Value;
                                }
                                _Value = _Reader["RCpc"];
                                if (_Value != DBNull.Value)
                                {
                                    _CurModel.RCpc = MyConvert.ToDouble(_Value);
                                }
                                _Value = _Reader["RCost"];
                                if (_Value != DBNull.Value)
                                {
                                    _CurModel.RCost = MyConvert.ToDouble(_Value);
                                }
                                _Value = _Reader["RCost"];
                                if (_Value != DBNull.Value)
                                {
                                    _CurModel.RCost = MyConvert.ToDouble(_Value);
                                }
                            }

                            #endregion

                            // If WriteToTmp fails, it logs the error and enqueues nothing for that
                            // row, but the progress count below still includes the row.
                            WriteToTmp(_CurModel, Columns, ReportColumn);

                            #region 进度条显示

                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            command.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                            #endregion

                            #endregion
                        }

                    }); 

                    #endregion
                }

                // A cancel from the reader, or from a writer failure, surfaces here as false.
                if (command.IsCancel) { return false; }

                return true;

                #endregion
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #region 写入缓冲队列

        /// <summary>
        /// 写入缓冲队列
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aColumns"></param>
        /// <param name="aReportColumn"></param>
        private void WriteToTmp(MWindows aModel, List<String> aColumns, List<String> aReportColumn)
        {
            try
            {
                // Builds one CSV record for a model and adds it to the queue that the writer
                // thread drains.
                if (aModel == null)
                {
                    return;
                }

                List<String> _List = new List<string>();
                // The attach-binder text is computed once per instance and then read from the
                // cache. Only the producer thread calls this method.
                if (!attachBinderNameCache.ContainsKey(EDataType.Windows))
                {
                    attachBinderNameCache[EDataType.Windows] = EDataType.Windows.GetAttachBinderData();
                }
                _List.Add(stringCache.GetReference(attachBinderNameCache[EDataType.Windows]));
                if (selectData.NeedID)
                {
                    _List.Add(aModel.ID.ToString());
                }

                // Each cell text comes from ExportHelper.Windows_GetText for the column key and
                // goes through the string pool.
                foreach (String _Column in aColumns)
                {
                    _List.Add(stringCache.GetReference(exporthelper.Windows_GetText(key, aModel, _Column)));
                }


                //有报表数值
                List<String> _ReportList = new List<string>();

                if (selectData.ReportFilter.IsShowReport)  //显示报表数据
                {
                    _ReportList.AddRange(_List);
                    // The row already has Dyna, the optional ID and one cell per plan column,
                    // which matches reportColumnCount. The padding therefore adds empty cells only
                    // when the row is shorter, keeping the date range under 报表数据.
                    for (int i = _ReportList.Count; i < reportColumnCount; i++)
                    {
                        _ReportList.Add("");
                    }
                    // The filter's date range fills the 报表数据 column. The report cells follow in
                    // Report_Full order, matching the header.
                    _ReportList.Add(selectData.ReportFilter.GetDateRange());  //添加数据区间
                    foreach (String _Column in aReportColumn)
                    {
                        _ReportList.Add(stringCache.GetReference(exporthelper.Windows_GetText(key, aModel, _Column)));
                    }
                }

                // Only one of the two lists is queued. With reports shown, the base list is used
                // only as the prefix of the report list.
                if (selectData.ReportFilter.IsShowReport)   //有报表数据
                {
                    bufferQueue.Add(_ReportList);
                }
                else     //只计划数据
                {
                    bufferQueue.Add(_List);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region 初始化写入缓冲区

        /// <summary>
        /// 初始化写入缓冲区
        /// </summary>
        /// <param name="aExportModel"></param>
        private void initBuffer(ExportSelectModel aExportModel)
        {
            try
            {
                // A fresh string pool and an unbounded BlockingCollection are created before the
                // writer starts, so the writer's first Take finds the queue ready.
                stringCache = new StringReference();
                bufferQueue = new BlockingCollection<List<string>>();
                // The null check allows at most one writer per instance. As a background thread,
                // the writer does not keep the process alive if the application exits mid-export.
                if (writeToFileThread == null)
                {
                    writeToFileThread = new Thread(WriteToFile);
                    writeToFileThread.IsBackground = true;
                    writeToFileThread.Start();
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion
    }
}
