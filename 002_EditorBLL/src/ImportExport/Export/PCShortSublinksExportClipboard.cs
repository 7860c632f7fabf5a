/*
 * Copies the selected PC short sublinks to the clipboard as one tab-separated text table.
 * ExportToClipboard writes a header row and builds the list of columns to select. It then queries
 * the selected UUIDs in batches, fills a model from each row read, turns it into cells with
 * BossLinkToClipboard and appends it as a new line. A report title column and report metrics
 * appear in both header and rows only when the report filter asks for them. The TaskCommand is
 * checked for cancellation before the header, after the header, for each row and after each batch.
 */
using Editor.BLL.EditorDB;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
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
using Bootstrap2;

namespace Editor.BLL.ImportExport.Export
{
    public class PCShortSublinksExportClipboard
    {
        /// <summary>
        /// Shared task object: its IsCancel flag is polled throughout the export, and ReportValue
        /// receives the progress after each row.
        /// </summary>
        TaskCommand _Comm;
        /// <summary>
        /// Export options: NeedID adds a leading ID column, and ReportFilter decides whether report
        /// columns, the date range and the device type are used.
        /// </summary>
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
        /// 字段创建器
        /// </summary>
        ExportHelper _Export;

        /// <summary>
        /// Every cell string passes through GetReference before it goes into a row.
        /// </summary>
        StringReference _StringReference;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PCShortSublinksExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _Export = new ExportHelper();
            _Key = aKey;
            _Data = aData;
            _Comm = aComm;
            _SelectedUuid = aSelectedUuid;

            // The connection is fetched once here and reused by the command of every batch.
            _Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
            _StringReference = new Editor.Domain.Common.StringCache.StringReference();
        }

        /// <summary>
        /// 执行导出操作
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ExportToClipboard()
        {
            try
            {
                // Returns false at once if the task was already cancelled before any work.
                if (_Comm.IsCancel)
                {
                    return false;
                }
                // The progress total is the number of selected UUIDs, not the number of rows the
                // queries return.
                int _TaskTotalCount = _SelectedUuid.Count;
                int _TaskCurrentCount = 0;

                StringBuilder _ExportSB = new StringBuilder();

                // PName and GName lead the column list, so they are the first cells after the
                // optional ID in both header and rows; the configured basic columns follow them.
                var SublinkColumn = new List<string> { "PName", "GName" };
                SublinkColumn.AddRange(ExportColumnConfig.PCShortSublinks_Basic);

                var ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);

                #region 添加表头

                // The ID title is written only when NeedID is set, which matches the ID cell that
                // BossLinkToClipboard adds under the same condition, so header and rows keep the
                // same column count.
                if (_Data.NeedID)
                {
                    _ExportSB.Append("_PCShortSublinks_ID_中文");
                    _ExportSB.Append('\t');
                }


                for (var i = 0; i < SublinkColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.PCShortSublinksColumn[SublinkColumn[i]].Title);
                    // No tab follows the last title; the report block below adds its own leading
                    // tab.
                    if (i != SublinkColumn.Count - 1)
                    {
                        _ExportSB.Append('\t');
                    }
                }




                // With reports on, the header gains a report title column, which holds the date
                // range in rows, and then the Report_Basic titles; e.g. 3 sublink columns and 2
                // report columns give 3 + 1 + 2 = 6 header cells.
                if (_Data.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append('\t');
                    _ExportSB.Append("Report_Report_中文");
                    _ExportSB.Append('\t');
                    for (var i = 0; i < ReportColumn.Count; i++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[ReportColumn[i]].Title);
                        if (i != ReportColumn.Count - 1)
                        {
                            _ExportSB.Append('\t');
                        }
                    }
                }

                #endregion
                if (_Comm.IsCancel)
                {
                    return false;
                }
                #region 设置导出字段

              

                // UUID is selected because the batches filter on it. GName is added here and
                // skipped in the loop below, so it is not selected twice. PName is left out of
                // this list but is still read by name for each row.
                var _SublinkSelectColumn = new List<SqlColumn>();
                _SublinkSelectColumn.Add(new SqlColumn { ColumnName = JW_PCShortSublinks.UUID, TableName = JW_PCShortSublinks.TableName });
                _SublinkSelectColumn.Add(new SqlColumn { ColumnName = "GName", TableName = JW_PCShortSublinks.TableName });

                foreach (var oneColumn in SublinkColumn)
                {
                    if (oneColumn == "PName" || oneColumn == "GName")
                    {
                        continue;
                    }
                    _SublinkSelectColumn.Add(new SqlColumn { ColumnName = oneColumn, TableName = JW_PCShortSublinks.TableName });
                }
                #endregion

                //   加载数据
                var bossSubLinkIDs = _SelectedUuid;
                // The selected UUIDs are split by EditorConfig.TaskCount, and each group becomes
                // one query with an OR-joined contains condition on UUID.
                var _BosslinkId_Split = TaskSplitHelper<long>.SplitCollectionsByPer(bossSubLinkIDs, EditorConfig.TaskCount);
                foreach (var one_BossIDs in _BosslinkId_Split)
                {
                    // A failing batch is logged and the method returns false.
                    try
                    {
                        var temp_Wheres = new List<SqlWhere>();

                        var temp_Info_sqlwhere = DalFactory.EditorDB.PCShortSublinks.GetWhereContain(ESqlConnectionSign.OR, JW_PCShortSublinks.UUID, one_BossIDs);
                        temp_Wheres.Add(temp_Info_sqlwhere);


                        DbCommand _Cmd = null;

                        // With reports on, the full command takes the filter's start date, end
                        // date and device type, and the _r_ metric columns are then read from its
                        // rows; otherwise the union command selects only the sublink columns.
                        if (_Data.ReportFilter.IsShowReport)
                        {
                            _Cmd = DalFactory.EditorDB.PCShortSublinks.GetSelectFullCommand(_Conn,
                             _Data.ReportFilter.StartDate,
                            _Data.ReportFilter.EndDate,
                            _Data.ReportFilter.DeviceType,
                            temp_Wheres, null, null, _SublinkSelectColumn.ToArray());
                        }
                        else
                        {
                            _Cmd = DalFactory.EditorDB.PCShortSublinks.GetSelectUnionCommand(_Conn, temp_Wheres, null, null, _SublinkSelectColumn.ToArray());
                        }


                        BPCShortSublinks.GetDataReader(_Cmd, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // The line break comes before each row, so the text starts with
                                // the header and has no newline after the last row.
                                _ExportSB.AppendLine();
                                if (_Comm.IsCancel)
                                {
                                    // This leaves only the reader callback; the check after the
                                    // reader then ends the export.
                                    return;
                                }
                                var model = new MPCShortSublinks();

                                // ReaderToModel fills only the selected columns; PName and GName
                                // are then set straight from the reader.
                                BPCShortSublinks.ReaderToModel(_Reader, model, _SublinkSelectColumn.ToArray());

                                #region 平台/分组信息

                                model.PName = _Reader["PName"].ToString();
                                model.GName = _Reader["GName"].ToString();

                                #endregion

                                #region 报表相关

                                if (_Data.ReportFilter.IsShowReport)
                                {
                                    object obj = null;

                                    obj = _Reader[ExportColumnConfig._r_ctr];
                                    // A DBNull metric is skipped, so that field keeps the model's
                                    // default value.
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
                                }

                                #endregion


                                // The cells are joined with tabs. If BossLinkToClipboard fails and
                                // returns null, reading reportStr.Count throws, and the batch's
                                // catch logs the error and returns false.
                                var reportStr = BossLinkToClipboard(model, SublinkColumn, ReportColumn);
                                for (int j = 0; j < reportStr.Count; j++)
                                {
                                    _ExportSB.Append(reportStr[j]);

                                    if (j != reportStr.Count - 1)
                                    {
                                        _ExportSB.Append('\t');
                                    }
                                }

                                // The counter is updated by ref, and progress is reported after
                                // every row.
                                MyTools.CountIncrement(ref _TaskCurrentCount);

                                _Comm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        });
                        // Returning false here skips the clipboard write for this batch and for
                        // every later batch.
                        if (_Comm.IsCancel)
                        {
                            return false;
                        }

                        // 由于使用子线程访问剪切板可能会报错
                        // 将其放到UI主线程中执行
                        InvokeHelper.Invoke(Application.Current, () =>
                        {
                            // This runs after every batch with all the text built so far, so once
                            // the loop ends the clipboard holds every batch.
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal);
                    }
                    catch (Exception ee)
                    {
                        ServiceLocator.GetLogParent().Print.Error(ee);
                        return false;
                    }
                }




                return true;
            }
            catch (Exception ee)
            {
                // Errors outside the batch loop, such as a column name missing from the title
                // lookups, are logged and turned into false.
                ServiceLocator.GetLogParent().Print.Error(ee);
                return false;
            }
        }

        /// <summary>
        /// 添加到剪切板
        /// </summary>
        /// <param name="blm"></param>
        /// <param name="SublinkColumn"></param>
        /// <param name="ReportColumn"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        List<string> BossLinkToClipboard(MPCShortSublinks blm, List<string> SublinkColumn, List<string> ReportColumn)
        {
            try
            {
                // A null model gives a null list.
                if (blm == null)
                {
                    return null;
                }

                var model = new List<string>();

                #region 增加ID

                // The cells follow header order: the optional ID, then each sublink column as text
                // from ExportHelper for this key.
                if (_Data.NeedID)
                {
                    model.Add(blm.ID.ToString());
                }

                #endregion

                #region 添加其他列

                foreach (var oneColumn in SublinkColumn)
                {
                    model.Add(_StringReference.GetReference(_Export.PCShortSublinks_GetText(_Key, blm, oneColumn)));
                }
                #endregion

                #region 增加报表列

                var model_report = new List<string>();
                // A report row copies the sublink cells, then adds the filter's date range under
                // the report title column, then one cell per report column; e.g. 4 sublink cells
                // and 2 report columns give 4 + 1 + 2 = 7 cells.
                if (_Data.ReportFilter.IsShowReport)
                {
                    model_report.AddRange(model);
                    model_report.Add(_Data.ReportFilter.GetDateRange());
                    foreach (var oneColumn in ReportColumn)
                    {
                        model_report.Add(_StringReference.GetReference(_Export.PCShortSublinks_GetText(_Key, blm, oneColumn)));
                    }
                }

                #endregion

                if (_Data.ReportFilter.IsShowReport)
                {
                    return model_report;
                }
                else
                {
                    return model;
                }
            }
            catch (Exception ee)
            {
                // Any error is logged, and null is returned to the caller.
                ServiceLocator.GetLogParent().Print.Error(ee);
                return null;
            }
        }
    }
}
