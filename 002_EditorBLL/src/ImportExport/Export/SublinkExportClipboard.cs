/*
 * Copies the selected sublink rows to the clipboard as delimited text, with one header line and
 * then one line per row. The constructor takes the task command, DB key, UUID list and export
 * settings, and gets a connection. ExportToClipboard writes the header, then queries the UUIDs
 * part by part, turns each reader row into an MSublink and formats it through GetSublinkContent.
 * After each part, it puts all the text gathered so far on the clipboard from the UI thread. The
 * command's cancel flag is checked before and after the header, on each row and after each part,
 * and both cancellation and exceptions make the method return false.
 */
using Pro.Common;
using Pro.Common.Log;
using Pro.Common.Tools;
using Editor.BLL.Factory;
using Editor.BLL.EditorDB;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.StringCache;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.Domain.Config;
using Editor.Domain.Common.Export;
using System;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Editor.BLL.ImportExport.Export
{
    public class SublinkExportClipboard
    {
        #region Members

        /// <summary>
        /// Supplies the cancel flag and receives progress reports.
        /// </summary>
        TaskCommand _Comm;
        DBKey _DBKey;
        List<long> _SelectedUuid;
        ExportSelectModel _ExportSet;
        /// <summary>
        /// Obtained once in the constructor and reused for every part's command. It is not closed
        /// in this class.
        /// </summary>
        DbConnection _Connection;
        ExportHelper _ExportHelper;
		/// <summary>
		/// Every cell text passes through this single instance, so all rows of one export share it.
		/// </summary>
		StringReference _ExportReference;

        #endregion

        #region ConstructFunction

        /// <summary>
        /// No argument is checked here. A null UUID list or null settings fail inside
        /// ExportToClipboard's try, where the error is logged and the method returns false.
        /// </summary>
        public SublinkExportClipboard(TaskCommand aComm, DBKey aKey,
            List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _ExportHelper = new ExportHelper();
            _DBKey = aKey;
            _ExportSet = aData;
            _Comm = aComm;
            _SelectedUuid = aSelectedUuid;
            _Connection = DalFactory.DBManager.DBConn.GetConn(aKey);
            _ExportReference = new StringReference();
        }

        #endregion

        /// <summary>
        /// 导出到剪贴板中
        /// </summary>
        /// <returns>返回导出是否成功</returns>
        public bool ExportToClipboard()
        {
            try
            {
                if (_Comm.IsCancel)
                {
                    return false;
                }
                // Progress counts rows actually read, so if some UUIDs match no row, the current
                // count stays below this total.
                int _TaskTotalCount = _SelectedUuid.Count;
                int _TaskCurrentCount = 0;
                StringBuilder _ExportSB = new StringBuilder();

                // Plan and group names lead every data line, ahead of the basic sublink columns.
                List<string> SublinkColumn = new List<string>() {
                    ExportColumnConfig._plan_name, ExportColumnConfig._group_name
                    };
                SublinkColumn.AddRange(ExportColumnConfig.Sublink_Basic);

                List<string> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);

                // The ID header comes first, which matches GetSublinkContent putting the model's
                // ID first in each row.
                if (_ExportSet.NeedID)
                {
                    _ExportSB.Append(ExportColumnConfig._ID);
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);
                }
                // Titles are looked up by key in ExportColumnSource.SublinkColumn, so a key
                // missing from that map throws and ends the export through the outer catch.
                for (int i = 0; i < SublinkColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.SublinkColumn[SublinkColumn[i]].Title);
                    if (i != SublinkColumn.Count - 1)
                    {
                        _ExportSB.Append(ConstHelper.ColumnSplitChar);
                    }
                }
                // With a report, the header reads: sublink titles, the date-range title, then the
                // report titles. This is the same order in which GetSublinkContent builds each
                // row.
                if (_ExportSet.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);
                    _ExportSB.Append(ExportColumnConfig._ReportDateRange);
                    _ExportSB.Append(ConstHelper.ColumnSplitChar);
					for (int i = 0; i < ReportColumn.Count; i++)
					{
						_ExportSB.Append(ExportColumnSource.ReportColumn[ReportColumn[i]].Title);
						if (i != ReportColumn.Count - 1)
						{
							_ExportSB.Append(ConstHelper.ColumnSplitChar);
						}
					}
                }

                if (_Comm.IsCancel)
                {
                    return false;
                }

                List<SqlColumn> _SublinkSelectColumn = new List<SqlColumn>();
                // UUID and ID are always selected because the filter and model
                // mapping need them, even though they are not printed as columns.
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = JW_Sublink.UUID, TableName = JW_Sublink.TableName });
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = JW_Sublink.ID, TableName = JW_Sublink.TableName });
                // Plan and group names are left out of the select list and are instead read by
                // name from the reader, so each command must still return columns with those
                // names.
                foreach (var col in SublinkColumn)
                {
                    if (col == ExportColumnConfig._plan_name || col == ExportColumnConfig._group_name)
                    {
                        continue;
                    }
                    _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = col, TableName = JW_Sublink.TableName });
                }
                
                // Each part is queried separately, and all parts append to the same StringBuilder
                // and progress counter.
                var _collections_part = TaskSplitHelper<long>.SplitCollectionsByPer(_SelectedUuid, EditorConfig.TaskCount);
                foreach (var _collections in _collections_part)
                {
                    // A failing slice is logged and the export returns false.
                    try
                    {
                        List<SqlWhere> _Wheres = new List<SqlWhere>();
                        // Matches any UUID in this part by joining the conditions with OR.
                        SqlWhere _Where = DalFactory.EditorDB.Sublink.GetWhereContain(ESqlConnectionSign.OR, JW_Sublink.UUID, _collections);
                        _Wheres.Add(_Where);

                        DbCommand _Command = null;
                        // Only the full command gets the date range and device type, and report
                        // values are read below only under this same flag, so the two branches
                        // must stay aligned.
                        if(_ExportSet.ReportFilter.IsShowReport)
                        {
                            _Command = DalFactory.EditorDB.Sublink.GetSelectFullCommand(_Connection, _ExportSet.ReportFilter.StartDate,
                                _ExportSet.ReportFilter.EndDate, _ExportSet.ReportFilter.DeviceType, _Wheres, null, null,_SublinkSelectColumn.ToArray());
                        }
                        else
                        {
                            _Command = DalFactory.EditorDB.Sublink.GetSelectUnionCommand(_Connection, _Wheres, null, null,_SublinkSelectColumn.ToArray());
                        }
                        
                        BSublink.GetDataReader(_Command, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // The line break goes before each row, so the header stays the
                                // first line and the text never ends with a trailing break.
                                _ExportSB.AppendLine();
                                if (_Comm.IsCancel)
                                {
                                    // Returning leaves the line break already appended and stops
                                    // this slice; the check after the reader stops later slices.
                                    return;
                                }
                                MSublink _Model = new MSublink();
                                BSublink.ReaderToModel(_Reader, _Model, _SublinkSelectColumn.ToArray());

                                // If the reader lacks either column, this throws, and the part's
                                // catch then ends the export.
                                _Model.PName = _Reader[ExportColumnConfig._plan_name].ToString();
                                _Model.GName = _Reader[ExportColumnConfig._group_name].ToString();

                                #region 报告相关数据
                                if (_ExportSet.ReportFilter.IsShowReport)
                                {
                                    object _Object = null;
                                    _Object = _Reader[ExportColumnConfig._r_ctr];
                                    // A DBNull leaves the model's default value. Impression and
                                    // click use a direct long cast, so any other boxed type throws
                                    // InvalidCastException.
                                    if (_Object != DBNull.Value)
                                    {
                                        _Model.RCtr = MyConvert.ToDouble(_Object);
                                    }
                                    _Object = _Reader[ExportColumnConfig._r_impression];
                                    if (_Object != DBNull.Value)
                                    {
                                        _Model.RImpression = (long)_Object;
                                    }
                                    _Object = _Reader[ExportColumnConfig._r_click];
                                    if (_Object != DBNull.Value)
                                    {
                                        _Model.RClick = (long)_Object;
                                    }
                                    _Object = _Reader[ExportColumnConfig._r_cpc];
                                    if (_Object != DBNull.Value)
                                    {
                                        _Model.RCpc = MyConvert.ToDouble(_Object);
                                    }
                                    _Object = _Reader[ExportColumnConfig._r_cost];
                                    if (_Object != DBNull.Value)
                                    {
                                        _Model.RCost = MyConvert.ToDouble(_Object);
                                    }

                                }
                                #endregion

                                // A null result, which GetSublinkContent returns after its own
                                // exception, makes the Count access below throw, and the part's
                                // catch then handles it.
                                List<string> _Result = GetSublinkContent(_Model, SublinkColumn, ReportColumn);

                                for (int i = 0; i < _Result.Count; i++)
                                {
                                    _ExportSB.Append(_Result[i]);
                                    if (i != _Result.Count - 1)
                                    {
                                        _ExportSB.Append(ConstHelper.ColumnSplitChar);
                                    }
                                }
								//记录进度,及返回结果
								MyTools.CountIncrement(ref _TaskCurrentCount);
								// The count keeps growing across all parts, so it is reported
								// against the total for the whole selection.
								_Comm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        });

                        // Stops before this part's text reaches the clipboard.
                        if (_Comm.IsCancel)
                        {
                            return false;
                        }

                        // The clipboard receives the full accumulated text after every part, so
                        // the final write holds the whole export. The call is dispatched to
                        // Application.Current because clipboard access runs on the UI thread.
                        InvokeHelper.Invoke(Application.Current, () =>
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal);
                    }
                    catch(Exception e)
                    {
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                        // Text from parts that finished earlier stays on the clipboard.
                        return false;
                    }
                }

                // If no parts are produced, the loop never sets the clipboard, yet the method
                // still returns true.
                return true;
            }
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                return false;
            }
        }

        #region 导出拼接语句

        /// <summary>
        /// Builds the cells of one row in header order: optional ID, each sublink column, and, when
        /// a report is shown, the date range and each report column.
        /// </summary>
        private List<string> GetSublinkContent(Editor.Domain.EditorDB.MSublink _Model, List<string> _SublinkColumn,
            List<string> _ReportColumn
            )
        {
            try
            {
                if(_Model == null)
                {
                    return null;
                }
				List<string> _Result = new List<string>();
				if (_ExportSet.NeedID)
				{
					_Result.Add(_Model.ID.ToString());
				}
				foreach (var _col in _SublinkColumn)
				{
					// The cell text comes from ExportHelper.Sublink_GetText for this key, then
					// goes through the shared StringReference.
					_Result.Add(_ExportReference.GetReference(_ExportHelper.Sublink_GetText(_DBKey, _Model, _col)));
				}

				List<string> _ReportResult = new List<string>();
				if (_ExportSet.ReportFilter.IsShowReport)
				{
					// Copies the base cells first, so the report row is a superset of the base
					// row, with the date range and report cells added after them.
					_ReportResult.AddRange(_Result);
					_ReportResult.Add(_ExportSet.ReportFilter.GetDateRange());
					foreach (var _col in _ReportColumn)
					{
						_ReportResult.Add(_ExportReference.GetReference(_ExportHelper.Sublink_GetText(_DBKey, _Model, _col)));
					}
				}

				if (_ExportSet.ReportFilter.IsShowReport)
				{
					return _ReportResult;
				}
				return _Result;
			}
            catch (Exception e)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e);
                // Returns null after logging, which makes the caller's row loop throw and end the
                // export.
                return null;
            }
        }

        #endregion
    }
}
