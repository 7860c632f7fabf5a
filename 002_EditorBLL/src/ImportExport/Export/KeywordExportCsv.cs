/*
 * Exports the selected keywords to a CSV file through a producer/consumer pair. The constructor
 * creates a blocking queue and starts a background thread that opens the target file and writes
 * each queued list of strings as one CSV record. It stops when it takes a null. ToKeywordExport
 * runs Data_Write on the calling thread, which queues a header row and then one row per keyword
 * read in UUID chunks. It then queues the null and waits, pumping UI events, until the writer sets
 * IsFinish or the task is cancelled. A writer failure sets the task's cancel flag, which ends that
 * wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO;
using Pro.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.BLL;
using Editor.BLL.Factory;
using System.Collections.Concurrent;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 关键词的csv导出
    /// </summary>
    public class KeywordExportCsv
    {
        private TaskCommand _Comm;
        private ExportSelectModel _Data;
        private DBKey _DBName;

        private List<long> _SelectedUuid;

        System.Data.Common.DbConnection DBConn;

        /// <summary>
        /// Index of the "Report" header column, taken from the header length before the report
        /// titles are added. Data rows are padded to this index so that report values line up under
        /// their titles.
        /// </summary>
        private int ReportColumnStart;
        private ExportHelper _ExportHelper;

        /// <summary>
        /// Set only by the writer thread once the file is closed, and polled by ToKeywordExport.
        /// </summary>
        private bool IsFinish;

        private ConcurrentDictionary<EDataType, List<string>> cacheColumn;
        private StringReference _StringReference;
        /// <summary>
        /// Caches the Keyword data type's attached text, which fills the first field of every data
        /// row.
        /// </summary>
        private ConcurrentDictionary<EDataType, string> konwnText;

        /// <summary>
        /// Rows pass from Data_Write to the writer thread in queue order. The first item is the
        /// header, and a null ends the writer.
        /// </summary>
        private BlockingCollection<List<string>> Queue;
        private Thread _Thread;

        /// <summary>
        /// The writer thread starts here, so the file at _Data.FilePath is created or truncated
        /// before any export call. The writer exits after its null sentinel, so an instance serves
        /// a single export.
        /// </summary>
        public KeywordExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _ExportHelper = new ExportHelper();
            cacheColumn = new ConcurrentDictionary<EDataType, List<string>>();
            konwnText = new ConcurrentDictionary<EDataType, string>();

            this._DBName = aKey;
            this._Data = aData;
            this._Comm = aComm;

            this._SelectedUuid = aSelectedUuid;

            DBConn = Editor.BLL.Factory.DalFactory.DBManager.DBConn.GetConn(aKey);

            Init(aData);
        }

        //文件
        private void start_write()
        {
            try
            {
                // FileMode.Create overwrites an existing file. The text is written in the system's
                // default encoding.
                using (FileStream fs = new FileStream(_Data.FilePath, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        using (CsvHelper.CsvWriter csvWriter = new CsvHelper.CsvWriter(sw))
                        {
                            while (true)
                            {
                                // Take blocks until a row is queued. The only way out of this loop
                                // is a null item or an exception.
                                var item = this.Queue.Take();
                                if (item == null)
                                {
                                    break;
                                }
                                // CsvHelper quotes and escapes each field, so tabs, commas or line
                                // breaks in keyword text stay inside their own field.
                                for (int col = 0; col < item.Count; col++)
                                {
                                    csvWriter.WriteField(item[col]);
                                }
                                csvWriter.NextRecord();
                            }
                        }
                    }
                }
                // This is reached only after the using blocks have flushed and closed the file, so
                // a waiter that sees true can read a complete file.
                this.IsFinish = true;

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Raising cancel is how a writer failure reaches ToKeywordExport, whose wait loop
                // would otherwise spin forever because IsFinish stays false.
                this._Comm.IsCancel = true;
            }
        }
        //调用
        public bool ToKeywordExport()
        {
            try
            {
                IsFinish = false;
                bool ok = false;
                // This runs on the caller's thread and only queues rows. The disk writes happen
                // concurrently on the writer thread.
                ok = Data_Write();


                // The sentinel is queued whether Data_Write succeeded or not, so the writer always
                // reaches the end of the queue and closes the file.
                this.Queue.Add(null);
                // The loop polls every millisecond and pumps UI events so that the calling UI
                // thread stays responsive while the writer drains the queue.
                while (!IsFinish)
                {
                    //取消
                    if (this._Comm.IsCancel || this._Comm.IsComplate)
                    {
                        return false;
                    }
                    System.Threading.Thread.Sleep(1);
                    Pro.Common.DoEventHelper.DoEvent();
                }

                // This catches a cancel raised by a writer failure that came after IsFinish was
                // already set.
                if (this._Comm.IsCancel)
                {
                    return false;
                }
                return ok;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        //数据
        private bool Data_Write()
        {
            try
            {
                if (this._Comm.IsCancel)
                {
                    return false;
                }

                int _TaskTotalCount, _TaskCurrentCount;
                _TaskTotalCount = _SelectedUuid.Count;
                _TaskCurrentCount = 0;

                //列
                List<string> KeywordColumn = new List<string>() { MKeyword.cPName, MKeyword.cGName };
                List<string> ReportColumn = new List<string>();

                // PName and GName come first, followed by the configured basic keyword columns.
                KeywordColumn.AddRange(ExportColumnConfig.Keyword_Basic);

                List<string> columnName = new List<string>();
                // Header layout is the group column, then an optional ID column, then one title
                // per keyword column, then optionally "Report" and the report titles.
                // List_KeywordValfit builds each data row in the same order.
                columnName.Add("所属组");
                if (_Data.NeedID)
                    columnName.Add("关键词ID");
                foreach (var item in KeywordColumn)
                {
                    columnName.Add(ExportColumnSource.KeywordColumn[item].Title);
                }

                if (_Data.ReportFilter.IsShowReport)
                {
                    // Example: with NeedID set and 10 keyword columns, the header already holds 12
                    // entries, so ReportColumnStart is 12 and "Report" sits at index 12.
                    ReportColumnStart = columnName.Count;
                    ReportColumn.AddRange(ExportColumnConfig.Report_Full);
                    columnName.Add("Report");
                    foreach (var item in ReportColumn)
                    {
                        columnName.Add(ExportColumnSource.ReportColumn[item].Title);
                    }
                }

                // The header is queued before any query runs, so even an empty or cancelled export
                // can leave a file that holds the header.
                this.Queue.Add(columnName);

                if (this._Comm.IsCancel)
                {
                    return false;
                }

                //select
                List<SqlColumn> _KeywordSelectColumn = new List<SqlColumn>();
                // UUID and GroupUUID are always selected in addition to the configured columns.
                _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = JW_Keyword.UUID, TableName = Editor.Domain.EditorDB.JW_Keyword.TableName });
                _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = JW_Keyword.GroupUUID, TableName = Editor.Domain.EditorDB.JW_Keyword.TableName });

                foreach (string item in KeywordColumn)
                {
                    if (item == Editor.Domain.EditorDB.MKeyword.cPName || item == Editor.Domain.EditorDB.MKeyword.cGName)
                        continue;
                    _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = item, TableName = Editor.Domain.EditorDB.JW_Keyword.TableName });
                }

                //数据
                if (_SelectedUuid == null || _SelectedUuid.Count == 0)
                {
                    // With nothing selected, the file ends up with only the header row, and the
                    // export counts as a success.
                    return true;
                }
                // Each chunk of UUIDs from the split gets its own WHERE-IN query and reader. Rows
                // are queued in chunk order.
                List<List<long>> SplitSelectedUuid = TaskSplitHelper<long>.SplitCollectionsByPer(_SelectedUuid, EditorConfig.TaskCount);

                foreach (var _SplitIDS in SplitSelectedUuid)
                {
                    //where
                    List<SqlWhere> _SqlWhere = new List<SqlWhere>();
                    var in1 = Factory.DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, _SplitIDS);
                    _SqlWhere.Add(in1);

                    System.Data.Common.DbCommand _selectcmd = null;
                    // With report output on, the full command is built from the filter's date
                    // range and device type, and it supplies the report columns read below.
                    if (_Data.ReportFilter.IsShowReport)
                    {
                        _selectcmd = Factory.DalFactory.EditorDB.Keyword.GetSelectFullCommand(DBConn, this._Data.ReportFilter.StartDate, this._Data.ReportFilter.EndDate, this._Data.ReportFilter.DeviceType,
                            _SqlWhere, null, null, _KeywordSelectColumn.ToArray());
                    }
                    else
                    {
                        _selectcmd = Factory.DalFactory.EditorDB.Keyword.GetSelectUnionCommand(DBConn, _SqlWhere, null, null, _KeywordSelectColumn.ToArray());
                    }

                    EditorDB.BKeyword.GetDataReader(_selectcmd, _KeywordReader =>
                    {
                        while (_KeywordReader.Read())
                        {
                            // A cancel ends only the current reader loop. The check after all
                            // chunks then makes Data_Write return false.
                            if (this._Comm.IsCancel)
                            {
                                return;
                            }
                            MKeyword KeywordModel = new MKeyword();
                            EditorDB.BKeyword.ReaderToModel(_KeywordReader, KeywordModel, _KeywordSelectColumn.ToArray());

                            // PName, GName and GPrice are read by name from the reader rather than
                            // through ReaderToModel. PName and GName are not in the select list.
                            KeywordModel.PName = _KeywordReader[Editor.Domain.EditorDB.MKeyword.cPName].ToString();
                            KeywordModel.GName = _KeywordReader[Editor.Domain.EditorDB.MKeyword.cGName].ToString();
                            KeywordModel.GPrice = MyConvert.ToDouble(_KeywordReader[MKeyword.cGPrice].ToString());

                            // Each report value is set only when it is not DBNull, so a missing
                            // report value keeps the model's default.
                            if (_Data.ReportFilter.IsShowReport)
                            {
                                object rValue = null;

                                rValue = _KeywordReader[ExportColumnConfig._r_ctr];
                                if (rValue != DBNull.Value)
                                {
                                    KeywordModel.RCtr = MyConvert.ToDouble(rValue);
                                }

                                rValue = _KeywordReader[ExportColumnConfig._r_impression];

                                if (rValue != DBNull.Value)
                                {
                                    // This direct cast needs the reader to return the impression
                                    // value as a boxed long. Any other numeric type throws, and
                                    // the outer catch then logs it and returns false.
                                    KeywordModel.RImpression = (long)rValue;
                                }

                                rValue = _KeywordReader[ExportColumnConfig._r_click];

                                if (rValue != DBNull.Value)
                                {
                                    KeywordModel.RClick = (long)rValue;
                                }

                                rValue = _KeywordReader[ExportColumnConfig._r_cpc];

                                if (rValue != DBNull.Value)
                                {
                                    KeywordModel.RCpc = MyConvert.ToDouble(rValue);
                                }

                                rValue = _KeywordReader[ExportColumnConfig._r_cost];

                                if (rValue != DBNull.Value)
                                {
                                    KeywordModel.RCost = MyConvert.ToDouble(rValue);
                                }

                                rValue = _KeywordReader[ExportColumnConfig._r_cost];

                                if (rValue != DBNull.Value)
                                {
                                    KeywordModel.RCost = MyConvert.ToDouble(rValue);
                                }
                                rValue = _KeywordReader[ExportColumnConfig._r_avg_position];
                                if (rValue != DBNull.Value)
                                {
                                    KeywordModel.RAvgPosition = MyConvert.ToDouble(rValue);
                                }
                                rValue = _KeywordReader[ExportColumnConfig._r_mobile_avg_position];
                                if (rValue != DBNull.Value)
                                {
                                    KeywordModel.RMobileAvgPosition = MyConvert.ToDouble(rValue);
                                }
                            }

                            // This formats the row and queues it, so progress below counts rows
                            // handed to the writer rather than rows written to disk.
                            List_KeywordValfit(KeywordModel, KeywordColumn, ReportColumn);
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            this._Comm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    });
                }

                if (this._Comm.IsCancel)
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

        /// <summary>
        /// Builds one data row in header order and adds it to the queue. Errors are logged and the
        /// row is dropped, so the export goes on with the next keyword.
        /// </summary>
        private void List_KeywordValfit(MKeyword keyword, List<string> KeywordColumn, List<string> ReportColumn)
        {
            try
            {
                if (keyword == null)
                {
                    return;
                }

                List<string> _RealVal = new List<string>();
                // The attached text is computed once and then reused for every row.
                if (!this.konwnText.ContainsKey(EDataType.Keyword))
                {
                    this.konwnText[EDataType.Keyword] = EDataType.Keyword.GetAttachBinderData();
                }

                _RealVal.Add(_StringReference.GetReference(this.konwnText[EDataType.Keyword]));

                // This mirrors the header's optional ID column, so the fields stay aligned when
                // NeedID is set.
                if (_Data.NeedID)
                    _RealVal.Add(keyword.ID.ToString());

                foreach (string item in KeywordColumn)
                {
                    _RealVal.Add(_StringReference.GetReference(_ExportHelper.Keyword_GetText(_DBName, keyword, item)));
                }

                List<string> SplitRealVal = new List<string>();

                if (_Data.ReportFilter.IsShowReport)
                {
                    SplitRealVal.AddRange(_RealVal);

                    // Pads with empty fields up to ReportColumnStart. Normally the row already has
                    // that many fields, since the header was built from the same columns.
                    for (int s = SplitRealVal.Count; s < this.ReportColumnStart; s++)
                    {
                        SplitRealVal.Add("");
                    }
                    // The date range goes under the "Report" header column, followed by the report
                    // values in Report_Full order.
                    SplitRealVal.Add(_Data.ReportFilter.GetDateRange());

                    foreach (string item in ReportColumn)
                    {
                        SplitRealVal.Add(_StringReference.GetReference(_ExportHelper.Keyword_GetText(_DBName, keyword, item)));
                    }
                }
                if (_Data.ReportFilter.IsShowReport)
                {
                    this.Queue.Add(SplitRealVal);
                }
                else
                {
                    this.Queue.Add(_RealVal);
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
                this._StringReference = new StringReference();
                this.Queue = new BlockingCollection<List<string>>();
                // Init runs only from the constructor, so this starts exactly one background
                // writer per instance. IsBackground means the thread does not keep the process
                // alive.
                if (this._Thread == null)
                {
                    this._Thread = new Thread(this.start_write);
                    this._Thread.IsBackground = true;
                    this._Thread.Start();
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
