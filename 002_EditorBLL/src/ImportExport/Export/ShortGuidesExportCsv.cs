/*
 * Writes the selected short guide records to a CSV file, using a producer–consumer pair of
 * threads. The constructor starts a background writer thread that opens the file and takes rows
 * from a blocking queue until it meets a null entry. ToShortGuidesExport runs the producer on the
 * calling thread: it queues the header, reads the ids in batches and queues one row per record
 * through GetColumns. Then it queues the null end marker and polls _WriteFinish while pumping UI
 * events. The writer exits after one null, so an instance serves a single export, and the
 * constructor must run first because it creates the queue.
 */
namespace Editor.BLL.ImportExport.Export
{
    #region Using
    using Bootstrap2;
    using CsvHelper;
    using Editor.BLL.EditorDB;
    using Editor.BLL.Factory;
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common;
    using Editor.Domain.Common.Export;
    using Editor.Domain.Common.StringCache;
    using Editor.Domain.Config;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL;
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
    #endregion

    /// <summary>
    /// 短素材数据导出CSV
    /// </summary>
    public class ShortGuidesExportCsv
    {
        #region Properties
        /// <summary>
        /// Comm
        /// </summary>
        private TaskCommand _Comm;

        /// <summary>
        /// Filter
        /// </summary>
        private ExportSelectModel _FilterModel;

        /// <summary>
        /// DB键
        /// </summary>
        private DBKey _Key = null;

        /// <summary>
        /// 需要导出的素材UUID集合
        /// </summary>
        private List<long> _SelectedUuid;

        /// <summary>
        /// Conn
        /// </summary>
        private DbConnection _Conn = null;

        /// <summary>
        /// 报告列长度
        /// </summary>
        private int _ReportColumnCount = 0;
        
        /// <summary>
        /// 导出帮助类
        /// </summary>
        private ExportHelper _ExportHelper = null;

        /// <summary>
        /// 写入完成
        /// </summary>
        private bool _WriteFinish = false;
        #endregion

        #region CSV

        /// <summary>
        /// 全局字典
        /// </summary>
        private ConcurrentDictionary<EDataType, List<string>> _AttachValue = new ConcurrentDictionary<EDataType, List<string>>();

        /// <summary>
        /// 字符串
        /// </summary>
        private StringReference _StringReference = null;

        /// <summary>
        /// _BinderValue
        /// </summary>
        private ConcurrentDictionary<EDataType, string> _BinderValue = new ConcurrentDictionary<EDataType, string>();

        /// <summary>
        /// _CSVWriteQueue
        /// </summary>
        private BlockingCollection<List<string>> _CSVWriteQueue;

        /// <summary>
        /// _GetDataDoRead
        /// </summary>
        private Thread _GetDataDoRead = null;
        #endregion

        #region Constructors
        /// <summary>
        /// ShortGuidesExportCsv
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        public ShortGuidesExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            // The fields are set before the last call, because the writer thread it starts reads
            // _FilterModel.FilePath and _Comm.
            this._ExportHelper = new ExportHelper();
            this._Key = aKey;
            this._FilterModel = aData;
            this._Comm = aComm;
            this._SelectedUuid = aSelectedUuid;
            this._Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
            // This creates the queue and StringReference and starts the writer, so the target file
            // is created as soon as the object exists.
            this.ToShortGuidesCSVFlowStream(aData);
        }
        #endregion

        #region ToGuidesExport
        /// <summary>
        /// ToGuidesExport
        /// </summary>
        /// <returns></returns>
        public bool ToShortGuidesExport()
        {
            try
            {
                // _WriteFinish is cleared before producing. The writer sets it only after the file
                // is closed.
                this._WriteFinish = false;
                bool _Result = false;
                //开始写入
                _Result = ToShortGuidesExportDataReader();

                //通知写入完成
                this._CSVWriteQueue.Add(null);

                // Sleep(1) and DoEvent keep the UI message loop running while the writer drains
                // the queue. A cancel, which the writer also raises when it fails, or a completed
                // task stops the wait with false.
                while (!this._WriteFinish)
                {
                    if (this._Comm.IsCancel || this._Comm.IsComplate)
                    {
                        return false;
                    }
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }

                if (this._Comm.IsCancel)
                {
                    return false;
                }

                return _Result;
            }
            catch (Exception _Ex)
            {
                ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
        }
     
        /// <summary>
        /// ToGuidesExportDataReader
        /// </summary>
        /// <returns></returns>
        private bool ToShortGuidesExportDataReader()
        {
            try
            {
                //执行sql
                if (this._Comm.IsCancel) { return false; }
                int _TaskTotalCount = this._SelectedUuid.Count;
                int _TaskCurrentCount = 0;
                //初始化数据
                List<string> Columns = new List<string>() { "PName", "GName" };
                List<string> ReportColumn = new List<string>();
                Columns.AddRange(ExportColumnConfig.ShortGuides_Basic);

                //Excel表格易识别文件
                List<string> _NameList = new List<string>();

                // The first header cell is "sep=,". In each data row, the binder text from
                // GetColumns sits in this position.
                _NameList.Add("sep=,");

                if (this._FilterModel.NeedID)
                {
                    _NameList.Add("ID");
                }

                foreach (string Column in Columns)
                {
                    _NameList.Add(ExportColumnSource.ShortGuidesColumn[Column].Title);
                }

                //Report列
                if (this._FilterModel.ReportFilter.IsShowReport)
                {
                    // This records the header length before "报告" is added: sep, the optional ID
                    // and the short guide titles. GetColumns pads rows up to this length, so the
                    // date range lands under "报告".
                    this._ReportColumnCount = _NameList.Count;
                    // The CSV uses the full report column set. The header titles and the row
                    // values both come from this same list.
                    ReportColumn.AddRange(ExportColumnConfig.Report_Full);
                    _NameList.Add("报告");
                    foreach (string Column in ReportColumn)
                    {
                        _NameList.Add(ExportColumnSource.ReportColumn[Column].Title);
                    }
                }
                // The header is the first item queued, so it becomes the first CSV record.
                this._CSVWriteQueue.Add(_NameList);

                if (this._Comm.IsCancel) { return false; }

                //设置查找列
                List<SqlColumn> _SelectColumn = new List<Domain.SQL.Model.SqlColumn>();
                // UUID and PlanUUID are always selected. PName and GName are skipped because they
                // are read from the reader by name.
                _SelectColumn.Add(new Domain.SQL.Model.SqlColumn() { ColumnName = JW_ShortGuides.UUID, TableName = JW_ShortGuides.TableName });
                _SelectColumn.Add(new Domain.SQL.Model.SqlColumn() { ColumnName = JW_ShortGuides.PlanUUID, TableName = JW_ShortGuides.TableName });
                foreach (string item in Columns)
                {
                    if (item == "PName" || item == "GName")
                    {
                        continue;
                    }
                    else
                    {
                        _SelectColumn.Add(new Domain.SQL.Model.SqlColumn() { ColumnName = item, TableName = JW_ShortGuides.TableName });
                    }
                }

                // With no selection, only the header row is written and the export still succeeds.
                if (this._SelectedUuid == null || this._SelectedUuid.Count == 0)
                {
                    return true;
                }
                // The ids go in batches of EditorConfig.TaskCount. Each batch becomes one contain
                // query on UUID, with report filters when the report block is shown.
                IEnumerable<List<long>> SubIds = TaskSplitHelper<long>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);
                foreach (var _Ids in SubIds)
                {
                    List<SqlWhere> _Where = new List<Domain.SQL.Model.SqlWhere>();
                    SqlWhere _Whereone = DalFactory.EditorDB.ShortGuides.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, _Ids);
                    _Where.Add(_Whereone);
                    DbCommand _Command = null;
                    if (this._FilterModel.ReportFilter.IsShowReport)
                    {
                        _Command = DalFactory.EditorDB.ShortGuides.GetSelectFullCommand(this._Conn, this._FilterModel.ReportFilter.StartDate, this._FilterModel.ReportFilter.EndDate, this._FilterModel.ReportFilter.DeviceType, _Where, null, null, _SelectColumn.ToArray());
                    }
                    else
                    {
                        _Command = DalFactory.EditorDB.ShortGuides.GetSelectUnionCommand(this._Conn, _Where, null, null, _SelectColumn.ToArray());
                    }

                    // Rows are not collected here. GetColumns pushes each finished row onto the
                    // queue, so the writer can write it while the reader moves on.
                    BShortGuides.GetDataReader(_Command, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // A cancel ends only this batch's loop. Later batches stop at their
                            // first row, and the check after the loop returns false.
                            if (this._Comm.IsCancel) { break; }

                            //先存入数据库字段
                            MShortGuides _Model = new MShortGuides();
                            BShortGuides.ReaderToModel(_Reader, _Model, _SelectColumn.ToArray());

                            //添加导出字段
                            _Model.PName = _Reader["PName"].ToString();
                            _Model.GName = _Reader["GName"].ToString();

                            if (this._FilterModel.ReportFilter.IsShowReport)
                            {
                                // A DBNull value leaves the model's default in place. Impressions
                                // and clicks are unboxed straight to long, so any other boxed type
                                // throws into the outer catch.
                                object _Object = null;
                                _Object = _Reader["RCtr"];
                                if (_Object != DBNull.Value) { _Model.RCtr = Pro.Common.MyConvert.ToDouble(_Object); }
                                _Object = _Reader["RImpression"];
                                if (_Object != DBNull.Value) { _Model.RImpression = (long)_Object; }
                                _Object = _Reader["RClick"];
                                if (_Object != DBNull.Value) { _Model.RClick = (long)_Object; }
                                _Object = _Reader["RCpc"];
                                if (_Object != DBNull.Value) { _Model.RCpc = Pro.Common.MyConvert.ToDouble(_Object); }
                                _Object = _Reader["RCost"];
                                if (_Object != DBNull.Value) { _Model.RCost = MyConvert.ToDouble(_Object); }
                                _Object = _Reader["RCost"];
                                if (_Object != DBNull.Value) { _Model.RCost = MyConvert.ToDouble(_Object); }
                            }
                            // This builds the row and queues it. If building fails, no row is
                            // queued, but the record still counts toward progress below.
                            this.GetColumns(_Model, Columns, ReportColumn);

                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            this._Comm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                        }

                    });
                }

                if (this._Comm.IsCancel) { return false; }
                return true;
            }
            catch (Exception _Ex)
            {
                ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
        }
        #endregion

        #region GetColumns
        /// <summary>
        /// 获取要导出的列
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aColumns"></param>
        /// <param name="aReportColumns"></param>
        private void GetColumns(MShortGuides aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null) { return; }
                List<string> _Info = new List<string>();
                // The binder text is computed once per instance and cached under the ShortGuides
                // type, so every row gets the same first cell.
                if (!this._BinderValue.ContainsKey(EDataType.ShortGuides))
                {
                    this._BinderValue[EDataType.ShortGuides] = EDataType.ShortGuides.GetAttachBinderData();
                }
                // This first cell lines up with the "sep=," header cell, so the ID and column
                // values sit under their own titles.
                _Info.Add(this._StringReference.GetReference(this._BinderValue[EDataType.ShortGuides]));

                if (this._FilterModel.NeedID)
                {
                    _Info.Add(aModel.ID.ToString());
                }

                foreach (string _Column in aColumns)
                {
                    _Info.Add(this._StringReference.GetReference(this._ExportHelper.ShortGuides_GetText(this._Key, aModel, _Column)));
                }

                List<string> _Result = new List<string>();
                if (this._FilterModel.ReportFilter.IsShowReport)
                {
                    _Result.AddRange(_Info);
                    // The loop fills any gap between the row's length and _ReportColumnCount with
                    // empty cells. With sep, ID and 5 titles, the header count is 7. A row of
                    // binder, ID and 5 values is also 7, so nothing is added and the date range
                    // falls at index 7.
                    for (int i = _Result.Count; i < _ReportColumnCount; i++)
                    {
                        _Result.Add("");
                    }

                    _Result.Add(_FilterModel.ReportFilter.GetDateRange());
                    foreach (string _Column in aReportColumns)
                    {
                        _Result.Add(this._StringReference.GetReference(this._ExportHelper.ShortGuides_GetText(this._Key, aModel, _Column)));
                    }
                }

                // A row with the report block goes to the writer as _Result, and a row without it
                // goes as _Info.
                if (this._FilterModel.ReportFilter.IsShowReport)
                {
                    this._CSVWriteQueue.Add(_Result);
                }
                else
                {
                    this._CSVWriteQueue.Add(_Info);
                }
            }
            catch (Exception _ex)
            {
                // A failing row is logged and dropped. The export carries on with the next record.
                ServiceLocator.GetLogParent().Print.Error(_ex);
            }
        }
        #endregion

        #region ToShortGuidesCSVFlowStream
        /// <summary>
        /// ToGuidesCSVFlowStream
        /// </summary>
        /// <param name="aFilter"></param>
        private void ToShortGuidesCSVFlowStream(Domain.Common.Export.ExportSelectModel aFilter)
        {
            try
            {
                this._StringReference = new StringReference();
                // The queue has no capacity limit, so the producer never blocks while adding rows.
                this._CSVWriteQueue = new BlockingCollection<List<string>>();
                // The null check starts at most one writer thread per instance.
                if (this._GetDataDoRead == null)
                {
                    this._GetDataDoRead= new Thread(this.WriteCSVStream);
                    // As a background thread, the writer does not keep the process alive if the
                    // application exits mid-export.
                    this._GetDataDoRead.IsBackground = true;
                    this._GetDataDoRead.Start();
                }
            }
            catch (Exception _Ex)
            {
                ServiceLocator.GetLogParent().Print.Error(_Ex);
            }
        }
        /// <summary>
        /// WriteCSVStream
        /// </summary>
        private void WriteCSVStream()
        {
            try
            {
                // FileMode.Create makes a new file or truncates an existing one at FilePath.
                using (FileStream _FileS = new FileStream(this._FilterModel.FilePath, FileMode.Create))
                {
                    // Encoding.Default is the system's default encoding for this runtime.
                    using (StreamWriter _Sw = new StreamWriter(_FileS, Encoding.Default))
                    {
                        using (CsvWriter _Writer = new CsvWriter(_Sw))
                        {
                            while (true)
                            {
                                // Take blocks until the producer queues a row or the null end
                                // marker.
                                List<string> _ListData = this._CSVWriteQueue.Take();
                                if (_ListData == null) { break; }
                                //写入
                                for (int i = 0; i < _ListData.Count; i++)
                                {
                                    // Each list entry becomes one field. CsvWriter adds quoting
                                    // and escaping as needed, and NextRecord ends the line.
                                    _Writer.WriteField(_ListData[i]);
                                }
                                _Writer.NextRecord();
                            }
                        }
                    }
                }
                // This is set only after the using blocks have flushed and closed the file, so the
                // polling caller returns only when the file is complete.
                this._WriteFinish = true;
            }
            catch (Exception _Ex)
            {
                ServiceLocator.GetLogParent().Print.Error(_Ex);
                // Setting IsCancel makes the caller's polling loop return false. Without it,
                // _WriteFinish would never be set after a write failure.
                this._Comm.IsCancel = true;
            }
        }
        #endregion
    }
}
