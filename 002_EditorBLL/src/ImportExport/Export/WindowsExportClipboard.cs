/*
 * Copies a tab-separated table of the selected windows records, optionally with report figures, to
 * the clipboard. The constructor keeps the task command, database key, UUID list and export
 * options and fetches a connection for that key. ExportToClipboard then writes a header row,
 * queries the UUIDs list by list, turns each reader row into an MWindows model and asks
 * GetExportRowString for that row's cells in header order. The task command is polled for
 * cancellation between steps and gets progress per row. After each list the whole text built so
 * far goes to the clipboard through the application dispatcher, and exceptions are logged and
 * reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Editor.Domain.Common.Export;
using System.Data.Common;
using Editor.Domain.Common;
using Editor.Domain.SQL.Enum;
using Pro.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common.StringCache;
using Pro.Common.Tools;
using Editor.Domain.Config;
using System.Windows;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// windows报表导出到剪切板
    /// </summary>
    public class WindowsExportClipboard
    {
        /// <summary>
        /// TaskCommand
        /// </summary>
        private TaskCommand mCommand;
        /// <summary>
        /// DBKey
        /// </summary>
        private DBKey mKey;
        /// <summary>
        /// 所有UUID
        /// </summary>
        private List<long> mSelectedUuid;
        /// <summary>
        /// 导出数据模型
        /// </summary>
        private ExportSelectModel mData;
        /// <summary>
        /// DbConnection
        /// </summary>
        private DbConnection mconn;
        /// <summary>
        /// ExportHelper
        /// </summary>
        private ExportHelper _Helper = new ExportHelper();
        /// <summary>
        /// StringReference
        /// </summary>
        private StringReference _StringReference;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="aComm">TaskCommand</param>
        /// <param name="aKey">DBKey</param>
        /// <param name="aSelectedUuid">选择的UUID</param>
        /// <param name="aData">导出数据模型</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public WindowsExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            mKey = aKey;
            mData = aData;
            mCommand = aComm;
            mSelectedUuid = aSelectedUuid;
            // The connection is fetched once here for mKey and reused by the command built for
            // every UUID list in ExportToClipboard.
            mconn = Factory.DalFactory.DBManager.DBConn.GetConn(aKey);
            // One StringReference per exporter, so every cell text of every row passes through the
            // same instance.
            _StringReference = new StringReference();
        }

        /// <summary>
        /// 导出到剪切板
        /// </summary>
        /// <returns>成功或失败</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ExportToClipboard()
        {
            try
            {
                // Cancellation before any work returns false with nothing placed on the clipboard.
                if (mCommand.IsCancel)
                {
                    return false;
                }
                // The progress total is the number of selected UUIDs, while the current count
                // advances per reader row, so progress reaches the total only if the reads return
                // as many rows as UUIDs.
                int _TaskTotalCount = this.mSelectedUuid.Count;
                int _TaskCurrentCount = 0;

                StringBuilder _ExportSB = new StringBuilder();
                // Plan and group names come first, followed by the Windows_Basic columns; this
                // list fixes the order of both the header titles and each row's cells.
                List<string> SublinkColumn = new List<string>() { ExportColumnConfig._plan_name, ExportColumnConfig._group_name,  };
                SublinkColumn.AddRange(ExportColumnConfig.Windows_Basic);
                List<string> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);


                // Example: with NeedID on, Windows_Basic holding one column X and Report_Basic
                // holding A and B, the header is ID, plan title, group title, X title, an empty
                // cell, A title and B title; GetExportRowString yields the same seven cells with
                // the date range in the empty slot.
                if (this.mData.NeedID)
                {
                    _ExportSB.Append("ID");
                    _ExportSB.Append(ExportHelper._tabSplit);
                }
                for (int i = 0; i < SublinkColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.WindowsColumn[SublinkColumn[i]].Title);
                    // Tabs go only between titles, so the header has no trailing separator and the
                    // report part adds its own leading tab.
                    if (i != SublinkColumn.Count - 1)
                    {
                        _ExportSB.Append(ExportHelper._tabSplit);
                    }
                }
                if (this.mData.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append(ExportHelper._tabSplit);
                    // The empty title sits above the date range cell that GetExportRowString
                    // inserts before the report values.
                    _ExportSB.Append("");//数据日期
                    _ExportSB.Append(ExportHelper._tabSplit);
                    for (int i = 0; i < ReportColumn.Count; i++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[ReportColumn[i]].Title);
                        if (i != ReportColumn.Count - 1)
                        {
                            _ExportSB.Append(ExportHelper._tabSplit);
                        }
                    }
                }
                if (mCommand.IsCancel)
                {
                    return false;
                }

                // UUID and GroupUUID head the select list ahead of the exported Windows columns.
                List<SqlColumn> _SublinkSelectColumn = new List<SqlColumn>();
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = JW_Windows.UUID, TableName = JW_Windows.TableName });
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = JW_Windows.GroupUUID, TableName = JW_Windows.TableName });
                foreach (string item in SublinkColumn)
                {
                    // Plan and group names are left out of the select list and read by name from
                    // the reader instead.
                    if (item == ExportColumnConfig._plan_name || item == ExportColumnConfig._group_name )
                    {
                        continue;
                    }
                    _SublinkSelectColumn.Add(
                        new SqlColumn()
                        {
                            ColumnName = item,
                            TableName = JW_Windows.TableName
                        });
                }
                // The UUIDs are queried in separate lists sized through EditorConfig.TaskCount,
                // each with its own contains-condition, so one command does not carry the whole
                // selection.
                List<List<long>> _Splited = TaskSplitHelper<long>.SplitCollectionsByPer(mSelectedUuid, EditorConfig.TaskCount);
                foreach (var _List in _Splited)
                {
                    try
                    {
                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        SqlWhere _UUIDWhere = Factory.DalFactory.EditorDB.Windows.GetWhereContain(ESqlConnectionSign.And, JW_Windows.UUID, _List);
                        _Wheres.Add(_UUIDWhere);

                        DbCommand _Command = null;
                        // With reports on, the full command also receives the filter's start date,
                        // end date and device type; otherwise the union command is built from the
                        // wheres and select columns alone.
                        if (this.mData.ReportFilter.IsShowReport)
                        {
                            //需要导出报表，带报表的实务读取
                            _Command = Factory.DalFactory.EditorDB.Windows.GetSelectFullCommand(
                                this.mconn, mData.ReportFilter.StartDate, mData.ReportFilter.EndDate,
                                mData.ReportFilter.DeviceType, _Wheres, null, null, _SublinkSelectColumn.ToArray());
                        }
                        else
                        {
                            //不需要报表，不带报表的实务读取
                            _Command = Factory.DalFactory.EditorDB.Windows.GetSelectUnionCommand(this.mconn, _Wheres, null, null, _SublinkSelectColumn.ToArray());
                        }
                        BLL.EditorDB.BWindows.GetDataReader(_Command, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // A line break precedes each row, separating it from the header or
                                // the previous row and leaving no trailing newline at the end of
                                // the text.
                                _ExportSB.AppendLine();
                                if (mCommand.IsCancel)
                                {
                                    // This return leaves only the reader callback. The check after
                                    // the reader then ends the batch loop and returns false.
                                    return;
                                }
                                MWindows _Model = new MWindows();
                                BLL.EditorDB.BWindows.ReaderToModel(_Reader, _Model, _SublinkSelectColumn.ToArray());

                                // Plan and group names are read by column name after
                                // ReaderToModel, because they are not in the select column list
                                // passed to it.
                                _Model.PName = _Reader[ExportColumnConfig._plan_name].ToString();
                                _Model.GName = _Reader[ExportColumnConfig._group_name].ToString();
                                
                                if (this.mData.ReportFilter.IsShowReport)
                                {
                                    object _ObjTemp = null;
                                    _ObjTemp = _Reader[ExportColumnConfig._r_ctr];
                                    if (_ObjTemp != DBNull.Value)
                                    {
                                        _Model.RCtr = MyConvert.ToDouble(_ObjTemp);
                                    }
                                    _ObjTemp = _Reader[ExportColumnConfig._r_impression];
                                    if (_ObjTemp != DBNull.Value)
                                    {
                                        _Model.RImpression = (long)_ObjTemp;
                                    }
                                    _ObjTemp = _Reader[ExportColumnConfig._r_click];
                                    if (_ObjTemp != DBNull.Value)
                                    {
                                        _Model.RClick = (long)_ObjTemp;
                                    }
                                    _ObjTemp = _Reader[ExportColumnConfig._r_cpc];
                                    if (_ObjTemp != DBNull.Value)
                                    {
                                        _Model.RCpc = MyConvert.ToDouble(_ObjTemp);
                                    }
                                    _ObjTemp = _Reader[ExportColumnConfig._r_cost];
                                    if (_ObjTemp != DBNull.Value)
                                    {
                                        _Model.RCost = MyConvert.ToDouble(_ObjTemp);
                                    }
                                }
                                // The returned cells are already in header order, so tabs are
                                // written only between them to match the header layout.
                                List<string> _TempList = GetExportRowString(_Model, SublinkColumn, ReportColumn);
                                for (int i = 0; i < _TempList.Count; i++)
                                {
                                    _ExportSB.Append(_TempList[i]);
                                    if (i != _TempList.Count - 1)
                                    {
                                        _ExportSB.Append(ExportHelper._tabSplit);
                                    }
                                }

                                // The running count is passed by ref and shared across all lists,
                                // so progress keeps rising rather than restarting per list.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                mCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                            }
                        });
                        if (mCommand.IsCancel)
                        {
                            return false;
                        }
                        // After every list the whole builder text so far replaces the clipboard
                        // content via the current application's dispatcher, so it holds the header
                        // and all rows once the last list is done; a cancel after a list leaves
                        // the earlier lists' text on the clipboard.
                        Editor.Domain.Common.InvokeHelper.Invoke(Application.Current, () =>
                        {
                            Pro.Common.Tools.MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, System.Windows.Threading.DispatcherPriority.Normal);
                    }
                    catch (Exception ex)
                    {
                        // A failed batch is logged and the method returns false.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                        return false;
                    }
                }
                // True only after every list has been read and copied without cancellation or
                // error.
                return true;
            }
            catch (Exception ex)
            {
                // Errors outside a list's read, such as while building the header or splitting the
                // UUIDs, are logged and give false.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取每行的导出数据
        /// </summary>
        /// <param name="aModel">mode, 可Null</param>
        /// <param name="aColumns">实体columns</param>
        /// <param name="aReportColumns">报表columns</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<string> GetExportRowString(MWindows aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                // A null model yields null rather than an empty list.
                if (aModel == null)
                {
                    return null;
                }
                List<string> _TempReturn = new List<string>();
                if (this.mData.NeedID)
                {
                    _TempReturn.Add(aModel.ID.ToString());
                }
                foreach (string item in aColumns)
                {
                    // Each cell text comes from ExportHelper.Windows_GetText for the column key
                    // and passes through the shared StringReference before being added.
                    _TempReturn.Add(this._StringReference.GetReference(_Helper.Windows_GetText(this.mKey, aModel, item)));
                }

                List<string> _Temp_Report = new List<string>();
                //是否添加报表数据
                if (this.mData.ReportFilter.IsShowReport)
                {
                    // The report row starts as a copy of the entity cells, then adds the filter's
                    // date range and the report column texts, mirroring the header's empty date
                    // title and report titles.
                    _Temp_Report.AddRange(_TempReturn);

                    _Temp_Report.Add(this.mData.ReportFilter.GetDateRange());
                    foreach (string item in aReportColumns)
                    {
                        _Temp_Report.Add(this._StringReference.GetReference(_Helper.Windows_GetText(this.mKey, aModel, item)));
                    }
                }
                //是否添加报表数据
                if (this.mData.ReportFilter.IsShowReport)
                {
                    // Only one list is returned: the extended report row when reports are shown,
                    // otherwise the entity cells alone.
                    return _Temp_Report;
                }
                return _TempReturn;
            }
            catch (Exception ex)
            {
                // Formatting failures are logged and give null.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
