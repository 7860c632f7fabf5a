/*
 * Builds comma-separated text for the selected plans, optionally followed by report metrics, and
 * puts it on the clipboard. The constructor captures the options and opens a connection for the
 * key. ExportToClipboard writes the header row, fixes the selected columns in _PlanSelectColumn,
 * and queries the uuids in batches. Each batch's rows go into MPlan models and are turned into
 * cells by GetPlanText in header order. The task command is polled for cancellation throughout and
 * receives per-row progress.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Windows.Threading;
using Bootstrap2;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.Common.Tools;
using Application = System.Windows.Application;

namespace Editor.BLL.ImportExport.Export
{
    public class PlanExportClipboard
    {
        /// <summary>
        /// Cancellation is polled before and after the header, on every row and after every batch;
        /// progress is reported to it per row.
        /// </summary>
        private TaskCommand _TaskCommand;

        /// <summary>
        /// The key serves twice: it selects the connection and it is passed to Plan_GetText for
        /// every cell.
        /// </summary>
        private DBKey _Key;
        /// <summary>
        /// Its count becomes the progress total, so uuids that match no row leave the reported
        /// count short of the total.
        /// </summary>
        private List<long> _SelectedUuid;
        private ExportSelectModel _ExportSelectModel;
        private DbConnection _Conn;
        private ExportHelper _ExportHelper = new ExportHelper();
        //string引用缓存
        private StringReference _RefCache;
        public PlanExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid,
            ExportSelectModel aData)
        {
            _Key = aKey;
            _ExportSelectModel = aData;
            _TaskCommand = aComm;
            _SelectedUuid = aSelectedUuid;
            // The connection is obtained once here and reused by every batch query.
            _Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
            _RefCache= new StringReference();
        }

        public bool ExportToClipboard()
        {
            try
            {

                // Cancelling before any work returns false and leaves the clipboard untouched.
                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                int _TaskTotalCount = _SelectedUuid.Count;
                int _TaskCurrentCount = 0;
                StringBuilder _ExportSB = new StringBuilder();
                // The configured column lists are copied once so the header, the selected columns
                // and every row follow the same order.
                List<string> PlanColumn = new List<string>();
                PlanColumn.AddRange(ExportColumnConfig.Plan_Basic);
                List<string> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);
                // GetPlanText adds the ID value under the same NeedID test, which keeps the header
                // and data columns aligned.
                if (_ExportSelectModel.NeedID)
                {
                    _ExportSB.Append("ID");
                    _ExportSB.Append(",");
                }
                // A comma is written between titles but not after the last one; three titles A, B,
                // C give "A,B,C".
                for (int i = 0; i < PlanColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.PlanColumn[PlanColumn[i]].Title);
                    if (i != PlanColumn.Count - 1)
                    {
                        _ExportSB.Append(",");
                    }
                }

                // The report header starts with a comma to continue the plan header. It then adds
                // the fixed date column, filled per row by GetDateRange, followed by the report
                // titles.
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append(",");
                    _ExportSB.Append("数据");
                    _ExportSB.Append(",");
                    for (int i = 0; i < ReportColumn.Count; i++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[ReportColumn[i]].Title);
                        if (i != ReportColumn.Count - 1)
                        {
                            _ExportSB.Append(",");
                        }
                    }
                }

                if (_TaskCommand.IsCancel)
                {
                    return false;
                }

                // UUID and ID are always selected first, then the plan columns. The list is kept
                // in a field so the reader callback maps rows with the same columns.
                _PlanSelectColumn = new List<SqlColumn>();
                _PlanSelectColumn.Add(new SqlColumn()
                {
                    ColumnName = JW_Plan.UUID,
                    TableName = JW_Plan.TableName
                });
                _PlanSelectColumn.Add(new SqlColumn()
                {
                    ColumnName = JW_Plan.ID,
                    TableName = JW_Plan.TableName
                });
                foreach (string O in PlanColumn)
                {
                    _PlanSelectColumn.Add(new SqlColumn() { ColumnName = O, TableName = JW_Plan.TableName });
                }

                //按任务数分组查询数据
                var tasklist = TaskSplitHelper<long>.SplitCollectionsByPer(_SelectedUuid, EditorConfig.TaskCount);
                // Each batch runs its own query and its own try block.
                foreach (List<long> TaskSelectedUuid in tasklist)
                {
                    // A failing batch is logged and the method returns false.
                    try
                    {
                        List<SqlWhere> _WhereList = new List<SqlWhere>();
                        // The condition limits the query to the uuids of the current batch.
                        var whereCondition = DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And,
                            JW_Plan.UUID, TaskSelectedUuid);
                        _WhereList.Add(whereCondition);

                        DbCommand _command = null;
                        // With reports shown, the query also receives the filter's start date, end
                        // date and device type; otherwise a plain select is used.
                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                        {
                            _command = DalFactory.EditorDB.Plan.GetSelectFullCommand(this._Conn,
                                _ExportSelectModel.ReportFilter.StartDate, _ExportSelectModel.ReportFilter.EndDate,
                                _ExportSelectModel.ReportFilter.DeviceType, _WhereList, null, null,
                                _PlanSelectColumn.ToArray());
                        }
                        else
                        {
                            _command = DalFactory.EditorDB.Plan.GetSelectCommand(this._Conn, _WhereList, null, null,
                               _PlanSelectColumn.ToArray());
                        }

                        BPlan.GetDataReader(_command, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // The newline goes before each row, so the header stays on the
                                // first line and no newline trails the text. It is written even
                                // when cancellation then leaves the callback.
                                _ExportSB.AppendLine();
                                if (_TaskCommand.IsCancel)
                                {
                                    // This return only leaves the reader callback; the batch loop
                                    // checks cancel again right after the reader finishes.
                                    return;
                                }

                                MPlan _Plan = new MPlan();
                                BPlan.ReaderToModel(_Reader, _Plan, _PlanSelectColumn.ToArray());
                                if (_ExportSelectModel.ReportFilter.IsShowReport)
                                {
                                    // Report metrics are read by column name, and a DBNull value
                                    // leaves the model's default. Impression and click values are
                                    // cast straight to long, so any other boxed type throws and
                                    // fails the batch.
                                    var obj = _Reader[ExportColumnConfig._r_ctr];
                                    if (obj != DBNull.Value) _Plan.RCtr = MyConvert.ToDouble(obj);
                                    obj = _Reader[ExportColumnConfig._r_impression];
                                    if (obj != DBNull.Value) _Plan.RImpression = (long)obj;
                                    obj = _Reader[ExportColumnConfig._r_click];
                                    if (obj != DBNull.Value) _Plan.RClick = (long)obj;
                                    obj = _Reader[ExportColumnConfig._r_cpc];
                                    if (obj != DBNull.Value) _Plan.RCpc = MyConvert.ToDouble(obj);
                                    obj = _Reader[ExportColumnConfig._r_cost];
                                    if (obj != DBNull.Value) _Plan.RCost = MyConvert.ToDouble(obj);
                                }

                                // If GetPlanText returns null after an internal error, s.Count
                                // throws, and the batch catch logs it and ends the export with
                                // false.
                                var s = GetPlanText(_Plan, PlanColumn, ReportColumn);
                                for (int i = 0; i < s.Count; i++)
                                {
                                    _ExportSB.Append(s[i]);
                                    if (i != s.Count - 1)
                                    {
                                        _ExportSB.Append(",");
                                    }
                                }

                                // The counter is incremented through a ref call and reported after
                                // every row, so the progress value counts rows, not batches.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                this._TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount,null);
                            }
                        });

                        // Returning here skips the clipboard update for this batch, but text from
                        // earlier batches is already on the clipboard.
                        if (_TaskCommand.IsCancel)
                        {
                            return false;
                        }



                        // The clipboard is set through the current application's dispatcher rather
                        // than directly from this method. Each batch writes all text gathered so
                        // far, so after the last batch the clipboard holds the header and every
                        // row.
                        InvokeHelper.Invoke(Application.Current, () =>
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal);
                    }
                    catch (Exception e)
                    {
                        // A failed batch stops the export, and the clipboard keeps whatever
                        // earlier batches placed there.
                        ServiceLocator.GetLogParent().Print.Error(e);
                        return false;
                    }
                }

                // True is returned only after every batch was read and copied without
                // cancellation.
                return true;
               
            }
            catch (Exception e)
            {
                // This outer catch covers failures outside the batch loop, such as header
                // building, column setup or splitting the uuids.
                ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        /// <summary>
        /// The list is filled by ExportToClipboard before any batch runs and is read only by its
        /// reader callback.
        /// </summary>
        private List<SqlColumn> _PlanSelectColumn = null;


        /// <summary>
        /// 获取计划中配置列转换后的列
        /// </summary>
        /// <returns></returns>
        private List<string> GetPlanText(MPlan _Plan, List<string> PlanColumn = null, List<string> ReportColumn = null)
        {
            try
            {
                if (_Plan == null)
                {
                    return null;
                }
                // Cells come back in header order: the optional ID, then the plan columns, and
                // with reports the date range and report columns. Every plan and report cell text
                // is passed through _RefCache before it is added.
                List<string> _PlanText = new List<string>();
                if (_ExportSelectModel.NeedID)
                {
                    _PlanText.Add(_Plan.ID.ToString());
                }

                foreach (var pc in PlanColumn)
                {
                    _PlanText.Add(_RefCache.GetReference(_ExportHelper.Plan_GetText(_Key, _Plan, pc)));
                }

                // With reports shown, TotalText is the plan cells followed by the report cells;
                // otherwise only _PlanText is returned.
                var TotalText = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    TotalText.AddRange(_PlanText);
                    // This cell fills the fixed date column written in the header, so every row
                    // shows the same date range.
                    TotalText.Add(_ExportSelectModel.ReportFilter.GetDateRange());
                    foreach (var O in ReportColumn)
                    {
                        TotalText.Add(_RefCache.GetReference(_ExportHelper.Plan_GetText(_Key, _Plan, O)));
                    }
                }

                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    return TotalText;
                }

                return _PlanText;
            }
            catch (Exception e)
            {
                // Null signals failure to the caller, whose s.Count then throws inside the batch
                // try.
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
    }
}
