/*
 * Writes the selected links to a CSV file at SelectData.FilePath using a producer–consumer pair.
 * The constructor calls Init, which creates a BlockingCollection and starts a background writer
 * thread. That thread takes each queued row list and writes it as one CSV record until it takes
 * null. ToLinksExport runs ReadToQueue on the calling thread, which queues a header row and then
 * one row per database record, read in chunks of selected IDs. It then queues the null end marker
 * and waits, pumping UI events, until the writer sets _WriteComplete. A write failure sets
 * TaskCommand.IsCancel, which also stops the reading side.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Windows;
using Pro.Common;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.Config;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using CsvHelper;
using Editor.Domain.CommEnum;
using System.IO;
using Editor.Domain.Common.Export;
using System.Data.Common;
using System.Collections.Concurrent;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出到csv
    /// </summary>
    public class LinksExportCsv
    {
        //公共属性
        TaskCommand _TaskCommand;
        ExportSelectModel SelectData;
        DBKey _DBKey;
        List<long> _SelectedItem;
        DbConnection _DbConnection;
        /// <summary>
        /// 报表列数
        /// </summary>
        int reportColumnCount = 0;
        ExportHelper helper = new ExportHelper();

        /// <summary>
        /// 构造 导出到csv
        /// </summary>
        public LinksExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _DBKey = aKey;
            SelectData = aData;
            _TaskCommand = aComm;
            _SelectedItem = aSelectedUuid;
            _DbConnection = DalFactory.DBManager.DBConn.GetConn(aKey);

            // Init starts the writer thread here, so the file at SelectData.FilePath is opened
            // with FileMode.Create, and any existing content is cleared, as soon as that thread
            // runs, even before ToLinksExport is called.
            Init(aData);
        }

        /// <summary>
        /// 写线程
        /// </summary>
        private void WriteThread()
        {
            try
            {
                using (FileStream wrFile = new FileStream(SelectData.FilePath, FileMode.Create))//清空文档内容
                using (StreamWriter writer = new StreamWriter(wrFile, Encoding.Default))
                using (CsvWriter csv = new CsvWriter(writer))
                {
                    while (true)
                    {
                        // Take blocks until a row is queued. The null that ToLinksExport adds
                        // after ReadToQueue is the only end marker in this code, and without it
                        // this loop would wait forever.
                        var fields = _WriteQueue.Take();
                        if (fields == null)
                        {
                            break;
                        }
                        // Each string becomes one CSV field, and CsvWriter handles any quoting.
                        // NextRecord then ends the line.
                        for (int i = 0; i < fields.Count; i++)
                        {
                            csv.WriteField(fields[i]);
                        }
                        csv.NextRecord();
                    }

                }
                // Set only after the using blocks have disposed and flushed the file, so the
                // waiting loop in ToLinksExport returns only once the file is fully written.
                _WriteComplete = true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // A failed write sets IsCancel, which stops ReadToQueue's reader loop and makes
                // ToLinksExport return false.
                _TaskCommand.IsCancel = true;
            }
        }

        /// <summary>
        /// 执行 导出到csv
        /// </summary>
        /// <returns></returns>
        public bool ToLinksExport()
        {
            try
            {
                // Reset before reading so the wait below cannot pass on a value left from an
                // earlier run.
                _WriteComplete = false;
                bool rt = false;
                rt = ReadToQueue();
                // The end marker is queued whether reading succeeded or not, so the writer always
                // finishes the rows already queued and then closes the file.
                _WriteQueue.Add(null);

                // Polls on the calling thread, using Sleep(1) and DoEvent to keep UI events
                // flowing. The wait is abandoned with false if the task is cancelled or marked
                // complete first.
                while (!_WriteComplete)
                {
                    if (_TaskCommand.IsCancel || _TaskCommand.IsComplate)
                    {
                        return false;
                    }
                    System.Threading.Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                // Even when the file was written completely, a read failure still makes the result
                // false.
                return rt;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        private bool ReadToQueue()
        {
            try
            {
                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                //导出计数
                int _TaskTotalCount = _SelectedItem.Count;
                int _TaskCurrentCount = 0;
                //表头列
                List<string> Columns;
                //所有显示列(表头显示)
                List<string> AllToText;
                //报表列(非表头显示)
                List<string> ReportColumn = new List<string>();
                //基本表列
                Columns = new List<string>() { StringTable.StringTable.GetString(18150), StringTable.StringTable.GetString(18136) };
                Columns.AddRange(ExportColumnConfig.Links_Basic);
                AllToText = new List<string>();
                // The first header cell heads the data-type column, which ToNormalExport fills in
                // every row with the Links type text.
                AllToText.Add(StringTable.StringTable.GetString(23550));
                if (SelectData.NeedID)
                {
                    AllToText.Add(StringTable.StringTable.GetString(40360));
                }
                foreach (var item in Columns)
                {
                    AllToText.Add(ExportColumnSource.LinksColumn[item].Title);
                }
                //需要显示报表
                if (SelectData.ReportFilter.IsShowReport)
                {
                    // Captured before the report title is added, so it counts only the cells that
                    // come before the report block.
                    reportColumnCount = AllToText.Count;
                    ReportColumn.AddRange(ExportColumnConfig.Report_Full);
                    AllToText.Add(StringTable.StringTable.GetString(40372));
                    foreach (var item in ReportColumn)
                    {
                        AllToText.Add(ExportColumnSource.ReportColumn[item].Title);
                    }
                }
                // The header is queued first, so the writer thread can start writing it while the
                // database is still being queried.
                _WriteQueue.Add(AllToText);

                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                //获取查询列
                List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                _SelectColumn.Add(new SqlColumn() { ColumnName = StringTable.StringTable.GetString(12488), TableName = Editor.Domain.EditorDB.JW_Links.TableName });
                _SelectColumn.Add(new SqlColumn() { ColumnName = StringTable.StringTable.GetString(21694), TableName = Editor.Domain.EditorDB.JW_Links.TableName });
                foreach (var item in Columns)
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
                    _SelectColumn.Add(new SqlColumn() { ColumnName = item, TableName = Editor.Domain.EditorDB.JW_Links.TableName });
                }

                //没有选择
                if (_SelectedItem == null || _SelectedItem.Count == 0)
                {
                    return true;
                }
                // The selected IDs are queried in groups sized by EditorConfig.TaskCount, each
                // with its own contain condition on the key column.
                var split = TaskSplitHelper<long>.SplitCollectionsByPer(_SelectedItem, EditorConfig.TaskCount);
                foreach (List<long> item in split)
                {
                    List<SqlWhere> wr = new List<SqlWhere>();
                    SqlWhere where = DalFactory.EditorDB.Links.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), item);
                    wr.Add(where);
                    //读取数据
                    DbCommand cmd = null;
                    if (SelectData.ReportFilter.IsShowReport)
                    {
                        cmd = DalFactory.EditorDB.Links.GetSelectFullCommand(_DbConnection,
                            SelectData.ReportFilter.StartDate,
                            SelectData.ReportFilter.EndDate,
                            SelectData.ReportFilter.DeviceType,
                            wr,
                            null, null, _SelectColumn.ToArray());
                    }
                    else
                    {
                        cmd = DalFactory.EditorDB.Links.GetSelectUnionCommand(_DbConnection, wr, null, null, _SelectColumn.ToArray());
                    }
                    // There is no per-chunk try here. An exception in any chunk reaches the outer
                    // catch, which logs it and returns false, while the rows already queued are
                    // still written.
                    BLinks.GetDataReader(cmd, _Reader =>
                    {
                        while (_Reader.Read())
                        {
                            // Returning only leaves this chunk's callback. Later chunks still open
                            // a reader but leave at their first row, and the check after the loop
                            // returns false.
                            if (_TaskCommand.IsCancel)
                            {
                                return;
                            }

                            MLinks ds = new MLinks();
                            //读取数据
                            BLinks.ReaderToModel(_Reader, ds, _SelectColumn.ToArray());
                            ds.PName = _Reader[StringTable.StringTable.GetString(18150)].ToString();
                            ds.GName = _Reader[StringTable.StringTable.GetString(18136)].ToString();
                            if (SelectData.ReportFilter.IsShowReport)
                            {
                                object v = null;
                                v = _Reader[StringTable.StringTable.GetString(40532)];
                                if (v != DBNull.Value)
                                {
                                    ds.RCtr = MyConvert.ToDouble(v);
                                }
                                v = _Reader[StringTable.StringTable.GetString(40494)];
                                if (v != DBNull.Value)
                                {
                                    // A direct cast to long: the column must come back as a 64-bit
                                    // integer, or the cast throws and ends the read.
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
                                v = _Reader[StringTable.StringTable.GetString(40464)];
                                if (v != DBNull.Value)
                                {
                                    ds.RCost = MyConvert.ToDouble(v);
                                }
                            }

                            //导出到列表
                            ToNormalExport(ds, Columns, ReportColumn);

                            MyTools.CountIncrement(ref _TaskCurrentCount);

                            //进度 
                            _TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                        }
                    });
                }

                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        private void ToNormalExport(MLinks item, List<string> aColumns, List<string> aReportFields)
        {
            try
            {
                if (item == null)
                {
                    return;
                }
                List<string> fields = new List<string>();
                //写入数据ExportColumnSource
                if (!_DataTypeText.ContainsKey(EDataType.Links))
                {
                    _DataTypeText[EDataType.Links] = EDataType.Links.GetAttachBinderData();
                }
                fields.Add(_StringReference.GetReference(_DataTypeText[EDataType.Links]));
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

                List<string> ReportFields = new List<string>();
                //显示报表则添加报表上的数据
                if (SelectData.ReportFilter.IsShowReport)
                {
                    ReportFields.AddRange(fields);
                    // Pads the row to reportColumnCount so the date range and report values line
                    // up with their header titles. When the basic cells already match the header,
                    // nothing is added.
                    for (int i = ReportFields.Count; i < reportColumnCount; i++)
                    {
                        ReportFields.Add("");
                    }
                    // The date range fills the cell under the report title header, and the report
                    // column texts follow in Report_Full order.
                    ReportFields.Add(SelectData.ReportFilter.GetDateRange());
                    foreach (var rdf in aReportFields)
                    {
                        ReportFields.Add(_StringReference.GetReference(helper.Links_GetText(_DBKey, item, rdf)));
                    }
                }

                if (SelectData.ReportFilter.IsShowReport)
                {
                    _WriteQueue.Add(ReportFields);
                }
                else
                {
                    _WriteQueue.Add(fields);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        private void Init(ExportSelectModel aData)
        {
            try
            {
                _StringReference = new StringReference();

                // The queue is created before the thread starts, so WriteThread never takes from
                // an unset queue.
                _WriteQueue = new BlockingCollection<List<string>>();
                // In a new instance the field is still null here, so each LinksExportCsv starts
                // one writer thread. IsBackground keeps that thread from holding the process open.
                if (_WriteThread == null)
                {
                    _WriteThread = new System.Threading.Thread(WriteThread);
                    _WriteThread.IsBackground = true;
                    _WriteThread.Start();
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        bool _WriteComplete;
        ConcurrentDictionary<EDataType, string> _DataTypeText = new ConcurrentDictionary<EDataType, string>();
        StringReference _StringReference;
        BlockingCollection<List<string>> _WriteQueue;
        System.Threading.Thread _WriteThread;
    }
}
