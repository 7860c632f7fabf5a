/*
 * Writes the selected PC short sublinks to a CSV file by passing rows from a producer to a writer
 * thread. The constructor opens the connection and starts a background thread. That thread creates
 * the file and writes each list it takes from a BlockingCollection as one record, until it takes a
 * null. ToPCShortSublinksExport runs ExportTheSublinks, which queues a header row and then one row
 * per sublink read in UUID batches. It then queues the null and waits for the writer to set
 * _IsExportOnceFinish. Both threads share the TaskCommand: the producer polls it for cancellation,
 * and the writer sets it when writing fails so that the wait ends.
 */
using Editor.BLL.EditorDB;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Config;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common.StringCache;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Pro.Common.Tools;
using Pro.Common;
using CsvHelper;
using Bootstrap2;

namespace Editor.BLL.ImportExport.Export
{
    public class PCShortSublinksExportCsv
    {
        /// <summary>
        /// Shared cancel and progress object; the writer thread also sets IsCancel on it when a
        /// write fails.
        /// </summary>
        TaskCommand _Comm;
        ExportSelectModel _Data;

        /// <summary>
        /// The same key opens the connection and is passed to ExportHelper each time a cell is
        /// formatted.
        /// </summary>
        DBKey _Key;

        /// <summary>
        /// 多线程导出情况下，选中的ID
        /// </summary>
        List<long> _SelectedUuid;

        /// <summary>
        /// 事务连接
        /// </summary>
        DbConnection _Conn;
        /// <summary>
        /// 报表字段上面两列的数量
        /// </summary>
        int _ReportColumnPrefix;
        /// <summary>
        /// 字段创建器
        /// </summary>
        ExportHelper _Export;
        /// <summary>
        /// 标识一次导出是否完全结束
        /// </summary>
        bool _IsExportOnceFinish;

        /// <summary>
        /// 缓存下数据类型和名称
        /// </summary>
        ConcurrentDictionary<EDataType, List<string>> DayTypeAndNameDic = new ConcurrentDictionary<EDataType, List<string>>();
        /// <summary>
        /// Created in Initializer; every cell passes through GetReference before its row is queued.
        /// </summary>
        StringReference _StringReference;
        /// <summary>
        /// Caches the data type text that fills the first cell of each row, so it is looked up only
        /// on first use.
        /// </summary>
        ConcurrentDictionary<EDataType, string> _DataTypeDic = new ConcurrentDictionary<EDataType, string>();


        /// <summary>
        /// Rows pass from the exporting thread to the writer thread through this queue; a null
        /// entry is the end marker that stops the writer.
        /// </summary>
        BlockingCollection<List<string>> _Data_CollblockColl;
        // 持续从队列中取数据写入到CSV文件中去
        Thread _Data_WriteThread;

        /// <summary>
        /// _Data is assigned before Initializer runs because the writer thread reads
        /// _Data.FilePath. The thread creates the file as soon as it starts, then blocks on the
        /// empty queue until the header is added.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PCShortSublinksExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _Export = new ExportHelper();

            _Key = aKey;
            _Data = aData;
            _Comm = aComm;
            _SelectedUuid = aSelectedUuid;

            _Conn = DalFactory.DBManager.DBConn.GetConn(aKey);

            Initializer(aData);
        }


        /// <summary>
        /// 将数据的写入放在单独的线程中
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Data_WriteCSVThread()
        {
            try
            {
                // FileMode.Create makes a new file or truncates an existing one at FilePath, and
                // the text is written with the system's default encoding.
                using (FileStream fsCsv = new FileStream(_Data.FilePath, FileMode.Create))
                {
                    using (StreamWriter swCsv = new StreamWriter(fsCsv, System.Text.Encoding.Default))
                    {
                        using (CsvHelper.CsvWriter csv = new CsvHelper.CsvWriter(swCsv))
                        {
                            while (true)
                            {
                                // Take blocks until a row is queued, so the thread waits idle
                                // while the producer queries the database.
                                var temp_Data = _Data_CollblockColl.Take();
                                if (temp_Data == null)
                                {
                                    break;
                                }

                                // Each list becomes one CSV record; CsvWriter quotes fields as
                                // needed, so cells that hold commas or quotes stay whole.
                                for (int j = 0; j < temp_Data.Count; j++)
                                {
                                    csv.WriteField(temp_Data[j]);
                                }
                                csv.NextRecord();
                            }

                        }
                    }
                }
                // ToPCShortSublinksExport waits for this flag. It is set only after
                // the whole queue, including the null, has been consumed and the using
                // blocks have flushed and closed the file.
                _IsExportOnceFinish = true;
                return;
            }
            catch (Exception ex)
            {
                // On a write error the task is marked cancelled; the finish flag is then never
                // set, and this flag is what ends the wait loop in ToPCShortSublinksExport.
                ServiceLocator.GetLogParent().Print.Error(ex);
                _Comm.IsCancel = true;
            }
        }

        /// <summary>
        /// 执行导出操作
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ToPCShortSublinksExport()
        {
            try
            {
                // Reset before producing, so the wait below ends only when this run's writer
                // finishes.
                _IsExportOnceFinish = false;
                bool result = false;
                result = ExportTheSublinks();

                // The end marker is queued whatever ExportTheSublinks returned, so the writer
                // reaches its break even after a failed or cancelled export.
                this._Data_CollblockColl.Add(null);
                // Polls about every millisecond. It returns false early if the task is cancelled
                // or marked complete, without waiting for the file to close.
                while (!_IsExportOnceFinish)
                {
                    if (_Comm.IsCancel || _Comm.IsComplate)
                    {
                        return false;
                    }
                    Thread.Sleep(1);

                    DoEventHelper.DoEvent();
                }

                // A cancel that comes in after the writer has finished still turns the result into
                // false.
                if (_Comm.IsCancel)
                {
                    return false;
                }

                return result;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ExportTheSublinks()
        {
            try
            {
                if (_Comm.IsCancel)
                {
                    return false;
                }
                // The progress total is the count of selected UUIDs.
                int _TaskTotalCount = _SelectedUuid.Count;
                int _TaskCurrentCount = 0;

                var Columns = new List<string> { "PName", "GName" };
                var ReportColumn = new List<string>();
                Columns.AddRange(ExportColumnConfig.PCShortSublinks_Basic);

                List<string> HeadColumn = new List<string>();

                // This fixed title is the header's first cell; BossLinkToExportCsv puts the data
                // type text in the same position on every row.
                HeadColumn.Add("_GroupName_PlanName");

                #region 添加其他列
                if (_Data.NeedID)
                {
                    HeadColumn.Add("_PCShortSublinks_ID_中文");
                }

                foreach (var oneColumn in Columns)
                {
                    HeadColumn.Add(ExportColumnSource.PCShortSublinksColumn[oneColumn].Title);
                }

                #endregion
                #region 添加报表列

                if (_Data.ReportFilter.IsShowReport)
                {
                    // Records how many header cells come before the report block. Rows with
                    // reports are padded with empty strings up to this count, so the date range
                    // falls under the report title.
                    _ReportColumnPrefix = HeadColumn.Count;//标记报表的头两个列
                    
                    // Report_Full gives both the header titles here and the row cells in
                    // BossLinkToExportCsv, which keeps the two in step.
                    ReportColumn.AddRange(ExportColumnConfig.Report_Full);
                    HeadColumn.Add("Report_Report_中文");

                    foreach (var oneColumn in ReportColumn)
                    {
                        HeadColumn.Add(ExportColumnSource.ReportColumn[oneColumn].Title);
                    }
                }

                #endregion

                // The header is queued first, so it is always the first record the writer takes.
                _Data_CollblockColl.Add(HeadColumn);

                if (_Comm.IsCancel)
                {
                    return false;
                }

                var _SelectColumn = new List<SqlColumn>();
                // UUID is selected for the batch filter, ID for the optional ID cell, and GName
                // explicitly. PName and GName are skipped in the loop, so neither is added from
                // the column list.
                _SelectColumn.Add(new SqlColumn { ColumnName = JW_PCShortSublinks.UUID, TableName = JW_PCShortSublinks.TableName });
                _SelectColumn.Add(new SqlColumn { ColumnName = JW_PCShortSublinks.ID, TableName = JW_PCShortSublinks.TableName });
                _SelectColumn.Add(new SqlColumn { ColumnName = "GName", TableName = JW_PCShortSublinks.TableName });
                #region 添加其他列
                foreach (var oneColumn in Columns)
                {
                    if (oneColumn == "PName" || oneColumn == "GName")
                    {
                        continue;
                    }
                    _SelectColumn.Add(new SqlColumn { ColumnName = oneColumn, TableName = JW_PCShortSublinks.TableName });
                }

                #endregion

                // An empty selection still gives a file with only the header row, and it counts as
                // success.
                if (_SelectedUuid == null || _SelectedUuid.Count == 0)
                {
                    return true;
                }

                //   加载数据
                var bossSubLinkIDs = _SelectedUuid;
                // The UUIDs are split by EditorConfig.TaskCount, and each group is queried with an
                // OR-joined contains condition on UUID.
                var _BosslinkId_Split = TaskSplitHelper<long>.SplitCollectionsByPer(bossSubLinkIDs, EditorConfig.TaskCount);
                foreach (var one_BossIDs in _BosslinkId_Split)
                {
                    var temp_Wheres = new List<SqlWhere>();

                    var temp_Info_sqlwhere = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(ESqlConnectionSign.OR, JW_PCShortSublinks.UUID, one_BossIDs);
                    temp_Wheres.Add(temp_Info_sqlwhere);


                    DbCommand _Cmd = null;

                    // With reports on, the full command takes the filter's dates and device type,
                    // and the _r_ metric columns are read from its rows; otherwise the union
                    // command selects only the sublink columns.
                    if (_Data.ReportFilter.IsShowReport)
                    {
                        _Cmd = DalFactory.EditorDB.PCShortSublinks.GetSelectFullCommand(_Conn,
                             _Data.ReportFilter.StartDate,
                            _Data.ReportFilter.EndDate,
                            _Data.ReportFilter.DeviceType,
                            temp_Wheres, null, null, _SelectColumn.ToArray());
                    }
                    else
                    {
                        _Cmd = DalFactory.EditorDB.PCShortSublinks.GetSelectUnionCommand(_Conn, temp_Wheres, null, null, _SelectColumn.ToArray());
                    }


                    BPCShortSublinks.GetDataReader(_Cmd, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            // After a cancel, each later batch still runs its query, but its
                            // callback returns at the first row, and the check after the loop
                            // returns false.
                            if (_Comm.IsCancel)
                            {
                                return;
                            }
                            var model = new MPCShortSublinks();

                            BPCShortSublinks.ReaderToModel(_Reader, model, _SelectColumn.ToArray());


                            #region 平台/分组信息

                            model.PName = _Reader["PName"].ToString();
                            model.GName = _Reader["GName"].ToString();

                            #endregion

                            #region 报表相关

                            if (_Data.ReportFilter.IsShowReport)
                            {
                                object obj = null;

                                obj = _Reader[ExportColumnConfig._r_ctr];
                                // A DBNull metric is skipped and the model keeps its default
                                // value; impression and click must already be long values, since
                                // they are unboxed directly.
                                if (obj != DBNull.Value)
                                {
                                    model.RCtr = MyConvert.ToDouble(obj);
                                }
                                obj = _Reader[ExportColumnConfig._r_impression];
                                if (obj != DBNull.Value)
                                {
                                    model.RImpression = (long)obj;
                                }
                                obj = _Reader[ExportColumnConfig._r_click];
                                if (obj != DBNull.Value)
                                {
                                    model.RClick = (long)obj;
                                }
                                obj = _Reader[ExportColumnConfig._r_cpc];
                                if (obj != DBNull.Value)
                                {
                                    model.RCpc = MyConvert.ToDouble(obj);
                                }
                                obj = _Reader[ExportColumnConfig._r_cost];
                                if (obj != DBNull.Value)
                                {
                                    model.RCost = MyConvert.ToDouble(obj);
                                }


                                obj = _Reader[ExportColumnConfig._r_cost];
                                if (obj != DBNull.Value)
                                {
                                    model.RCost = MyConvert.ToDouble(obj);
                                }
                            }

                            #endregion

                            // The row is only queued here; the writer thread writes rows in the
                            // order they are queued.
                            BossLinkToExportCsv(model, Columns, ReportColumn);
                            // The counter is updated by ref, and progress is reported once per
                            // row, even if building that row failed.
                            MyTools.CountIncrement(ref _TaskCurrentCount);

                            _Comm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                    });
                }

                if (_Comm.IsCancel)
                {
                    return false;
                }

                return true;
            }
            catch (Exception ee)
            {
                ServiceLocator.GetLogParent().Print.Error(ee);
                return false;
            }
        }
        /// <summary>
        /// 写入一行数据
        /// </summary>
        /// <param name="blm"></param>
        /// <param name="Columns"></param>
        /// <param name="ReportColumn"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void BossLinkToExportCsv(MPCShortSublinks blm, List<string> Columns, List<string> ReportColumn)
        {
            try
            {
                // A null model queues nothing.
                if (blm == null)
                {
                    return;
                }

                List<string> model = new List<string>();

                #region 添加分组计划名

                // The first field is the PC short sublink data type's text, cached once in _DataTypeDic.
                if (!_DataTypeDic.ContainsKey(EDataType.PCShortSublinks))
                {
                    _DataTypeDic[EDataType.PCShortSublinks] = EDataType.PCShortSublinks.GetAttachBinderData();
                }
                model.Add(_StringReference.GetReference(_DataTypeDic[EDataType.PCShortSublinks]));
                #endregion
                #region 添加ID


                // The ID cell is added under the same NeedID condition as its header title.
                if (_Data.NeedID)
                {
                    model.Add(blm.ID.ToString());
                }

                #endregion
                #region 添加其他列


                // One cell per sublink column, in header order, formatted by ExportHelper for this
                // key.
                foreach (var oneColumn in Columns)
                {
                    model.Add(_StringReference.GetReference(_Export.PCShortSublinks_GetText(_Key, blm, oneColumn)));
                }
                #endregion

                #region 添加报表列


                List<string> model_report = new List<string>();

                if (_Data.ReportFilter.IsShowReport)
                {
                    model_report.AddRange(model);
                    // The row's cells before the report block are the data type text, the optional
                    // ID and the sublink columns, which mirrors the header count stored in
                    // _ReportColumnPrefix. E.g. with NeedID off and 5 columns, both counts are 1 +
                    // 5 = 6 and nothing is added; padding happens only when the row is shorter.
                    while (model_report.Count < _ReportColumnPrefix)
                    {
                        model_report.Add("");
                    }

                    // The date range goes under the report title column, followed by one cell for
                    // each Report_Full column.
                    model_report.Add(_Data.ReportFilter.GetDateRange());
                    foreach (var oneColumn in ReportColumn)
                    {
                        model_report.Add(_StringReference.GetReference(_Export.PCShortSublinks_GetText(_Key, blm, oneColumn)));
                    }
                }

                #endregion
                // Only one list per sublink is queued: either the plain cells or the report row
                // that already contains them.
                if (_Data.ReportFilter.IsShowReport)
                {
                    _Data_CollblockColl.Add(model_report);
                }
                else
                {
                    _Data_CollblockColl.Add(model);
                }
            }
            catch (Exception ee)
            {
                // An error is logged and the row is dropped, which does not change the value
                // ExportTheSublinks returns.
                ServiceLocator.GetLogParent().Print.Error(ee);
            }
        }


        /// <summary>
        /// 初始化导出数据
        /// </summary>
        /// <param name="aData"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Initializer(ExportSelectModel aData)
        {
            try
            {
                // Each instance gets its own string cache and its own queue.
                _StringReference = new StringReference();
                _Data_CollblockColl = new BlockingCollection<List<string>>();
                // Initializer runs only from the constructor, so the field is still null here. The
                // thread is a background thread, so it does not keep the process alive if the wait
                // is abandoned.
                if (_Data_WriteThread == null)
                {
                    _Data_WriteThread = new Thread(Data_WriteCSVThread);
                    _Data_WriteThread.IsBackground = true;
                    _Data_WriteThread.Start();
                }
            }
            catch (Exception ee)
            {
                // A failure here is only logged.
                ServiceLocator.GetLogParent().Print.Error(ee);
            }
        }
    }
}
