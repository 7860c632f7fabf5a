/*
 * Copies the selected keywords to the clipboard as a tab-separated table with a header row.
 * ExportToClipboard first writes the header from the basic keyword columns. When the report filter
 * is on, it adds a date-range column and the full report columns. It then queries the keyword
 * table chunk by chunk, using the report-joined command when reports are shown and the plain
 * command otherwise. Each row becomes an MKeyword, with report figures copied in when present, and
 * ExportLine renders its cells in the header's order. After each chunk, the accumulated text is
 * put on the clipboard through the application's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using System.Data.Common;
using System.Windows;
using System.Windows.Threading;
using Pro.Common.Tools;
using Pro.Common;

using Editor.BLL.EditorDB;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.Import;
using Editor.Domain.EditorDB;
using Editor.Domain.Common.StringCache;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Bootstrap2;

namespace Editor.BLL.ImportExport.Export
{
    public class KeywordExportClipboard
    {
        private ExportHelper _ExportHelper = new ExportHelper();
        private TaskCommand _TaskCommand;
        private DBKey _DBKey;
        private List<long> _SelectedUuid;
        private ExportSelectModel _ExportSelectModel;
        /// <summary>
        /// Opened once from the DBKey in the constructor and shared by the command of every chunk.
        /// </summary>
        private DbConnection _Conn;

        private StringReference _StringReference;

        public KeywordExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            _DBKey = aKey;
            _ExportSelectModel = aData;
            _TaskCommand = aComm;
            _SelectedUuid = aSelectedUuid;
            _Conn = Editor.BLL.Factory.DalFactory.DBManager.DBConn.GetConn(aKey);

            _StringReference = new StringReference();
        }

        /// <summary>
        /// Returns false on cancellation, on the first chunk that throws, or on any other error,
        /// and true only when every chunk finished. When false comes after a failing chunk, the
        /// clipboard may already hold the rows of earlier chunks.
        /// </summary>
        public bool ExportToClipboard()
        {
            try
            {
                if (_TaskCommand.IsCancel) { return false; }
                int _TaskTotalCount = _SelectedUuid.Count;
                int _TaskCurrentCount = 0;

                StringBuilder _ExportSB = new StringBuilder();

                // PName and GName always lead the columns here, unlike the batch export, where the
                // select type decides.
                List<string> KeywordColumn = new List<string>() { MKeyword.cPName, MKeyword.cGName };
                KeywordColumn.AddRange(ExportColumnConfig.Keyword_Basic);

                List<string> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Full);

                // The ID header cell goes ahead of the column titles because ExportLine puts the
                // ID first in every row when NeedID is set; both must test the same flag or every
                // column shifts by one.
                if (_ExportSelectModel.NeedID)
                {
                    _ExportSB.Append(StringTable.StringTable.GetString(40360));
                    _ExportSB.Append("\t");
                }
                for (int i = 0; i < KeywordColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.KeywordColumn[KeywordColumn[i]].Title);
                    if (i != KeywordColumn.Count - 1)
                    {
                        _ExportSB.Append("\t");
                    }
                }
                // The date-range title sits between the keyword titles and the report titles,
                // matching where ExportLine inserts GetDateRange. With 5 keyword columns, the date
                // range lands in column 6, or column 7 when the ID is included.
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append("\t");
                    _ExportSB.Append(ExportColumnConfig._ReportDateRange);
                    _ExportSB.Append("\t");
                    for (int i = 0; i < ReportColumn.Count; i++)
                    {
                        _ExportSB.Append(ExportColumnSource.ReportColumn[ReportColumn[i]].Title);
                        if (i != ReportColumn.Count - 1)
                        {
                            _ExportSB.Append("\t");
                        }
                    }
                }

                if (_TaskCommand.IsCancel) { return false; }


                // The select list always starts with the columns named by string-table entries
                // 12488 and 21694, the first also being the filter column. PName and GName are
                // skipped because they are read from the reader by name.
                List<SqlColumn> _KeywordSelectColumn = new List<SqlColumn>();
                _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = StringTable.StringTable.GetString(12488), TableName = JW_Keyword.TableName });
                _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = StringTable.StringTable.GetString(21694), TableName = JW_Keyword.TableName });
                foreach (string _Column in KeywordColumn)
                {
                    if (_Column != MKeyword.cPName && _Column!=MKeyword.cGName)
                    {
                        _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = _Column, TableName = JW_Keyword.TableName });
                    }
                }


                List<List<long>> _ScopeSelectedUuid = TaskSplitHelper<long>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);
                foreach (var _Scope in _ScopeSelectedUuid)
                {
                    try
                    {
                        //查询条件
                        List<SqlWhere> _Where = new List<SqlWhere>();
                        SqlWhere _WhereOne = Editor.BLL.Factory.DalFactory.EditorDB.Keyword.GetWhereContain(ESqlConnectionSign.And,
                            StringTable.StringTable.GetString(12488), _Scope);
                        _Where.Add(_WhereOne);

                        DbCommand _Command = null;
                        // The full command receives the filter's start date, end date and device
                        // type; the plain union command carries no report figures, so the report
                        // fields below are read only when this branch was taken.
                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                        {
                            _Command = Editor.BLL.Factory.DalFactory.EditorDB.Keyword.GetSelectFullCommand(_Conn,
                                _ExportSelectModel.ReportFilter.StartDate, _ExportSelectModel.ReportFilter.EndDate, _ExportSelectModel.ReportFilter.DeviceType,
                                _Where, null, null, _KeywordSelectColumn.ToArray());
                        }
                        else
                        {
                            _Command = Editor.BLL.Factory.DalFactory.EditorDB.Keyword.GetSelectUnionCommand(_Conn,
                                 _Where, null, null, _KeywordSelectColumn.ToArray());
                        }
                        BKeyword.GetDataReader(_Command, delegate(DbDataReader _Reader)
                        {

                            while (_Reader.Read())
                            {
                                // The newline is written before each row rather than after it,
                                // which ends the header line and leaves no trailing newline after
                                // the last row.
                                _ExportSB.AppendLine();
                                // Returning here only leaves the reader callback; the cancellation
                                // check after GetDataReader turns it into a false result before
                                // the clipboard is written.
                                if (this._TaskCommand.IsCancel) { return; }

                                MKeyword _Model = new MKeyword();
                                BKeyword.ReaderToModel(_Reader, _Model, _KeywordSelectColumn.ToArray());
                                _Model.PName = _Reader[MKeyword.cPName].ToString();
                                _Model.GName = _Reader[MKeyword.cGName].ToString();

                                if (this._ExportSelectModel.ReportFilter.IsShowReport)
                                {
                                    // A DBNull report value is skipped, leaving the model's
                                    // default for that field.
                                    object _ReaderValue = null;
                                    _ReaderValue = _Reader[ExportColumnConfig._r_ctr];
                                    if (_ReaderValue != DBNull.Value) { _Model.RCtr = MyConvert.ToDouble(_ReaderValue); }
                                    _ReaderValue = _Reader[ExportColumnConfig._r_impression];
                                    // The unboxing cast requires the reader to return a boxed long
                                    // for impressions and clicks; any other numeric type throws
                                    // InvalidCastException, which the chunk's catch logs before
                                    // returning false.
                                    if (_ReaderValue != DBNull.Value) { _Model.RImpression = (long)_ReaderValue; }
                                    _ReaderValue = _Reader[ExportColumnConfig._r_click];
                                    if (_ReaderValue != DBNull.Value) { _Model.RClick = (long)_ReaderValue; }
                                    _ReaderValue = _Reader[ExportColumnConfig._r_cpc];
                                    if (_ReaderValue != DBNull.Value) { _Model.RCpc = MyConvert.ToDouble(_ReaderValue); }
                                    _ReaderValue = _Reader[ExportColumnConfig._r_cost];
                                    if (_ReaderValue != DBNull.Value) { _Model.RCost = MyConvert.ToDouble(_ReaderValue); }
                                    _ReaderValue = _Reader[ExportColumnConfig._r_avg_position];
                                    if (_ReaderValue != DBNull.Value) { _Model.RAvgPosition = MyConvert.ToDouble(_ReaderValue); }
                                    _ReaderValue = _Reader[ExportColumnConfig._r_mobile_avg_position];
                                    if (_ReaderValue != DBNull.Value) { _Model.RMobileAvgPosition = MyConvert.ToDouble(_ReaderValue); }
                                }


                                List<string> _LResult = this.ExportLine(_Model, KeywordColumn, ReportColumn);
                                for (int i = 0; i < _LResult.Count; i++)
                                {
                                    _ExportSB.Append(_LResult[i]);
                                    if (i != _LResult.Count - 1)
                                    {
                                        _ExportSB.Append("\t");
                                    }
                                }

                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                _TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);  //递增显示进度
                            }

                        });
                        if (_TaskCommand.IsCancel) { return false; }

                        // The clipboard is set through InvokeHelper with Application.Current at
                        // Normal priority, once per chunk; since the builder is cumulative, each
                        // write replaces the previous one with all rows so far.
                        InvokeHelper.Invoke(Application.Current, delegate()
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal);

                    }
                    catch (Exception _Ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(_Ex);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception _Ex)
            {
                ServiceLocator.GetLogParent().Print.Error(_Ex);
                return false;
            }
        }

        /// <summary>
        /// Builds one row's cells in header order: the ID when NeedID is set, then one cell per
        /// keyword column, and, when reports are shown, the date range followed by one cell per
        /// report column. Returns null for a null model or when a lookup throws.
        /// </summary>
        private List<string> ExportLine(MKeyword c, List<string> aKeywordColumn, List<string> aReportColumn)
        {
            try
            {
                if (c == null) { return null; }

                List<string> _KeywordResult = new List<string>();
                if (this._ExportSelectModel.NeedID)
                {
                    _KeywordResult.Add(c.ID.ToString());
                }
                foreach (string item in aKeywordColumn)
                {
                    _KeywordResult.Add(_StringReference.GetReference(this._ExportHelper.Keyword_GetText(this._DBKey, c, item)));
                }

                // The list stays empty when reports are hidden, and the check below returns either
                // it or the keyword-only list, based on the same flag.
                List<string> _LResult = new List<string>();
                if (this._ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _LResult.AddRange(_KeywordResult);
                    _LResult.Add(this._ExportSelectModel.ReportFilter.GetDateRange());
                    foreach (string item in aReportColumn)
                    {
                        _LResult.Add(_StringReference.GetReference(this._ExportHelper.Keyword_GetText(this._DBKey, c, item)));
                    }
                }
                if (this._ExportSelectModel.ReportFilter.IsShowReport) { return _LResult; }
                return _KeywordResult;
            }
            catch (Exception _Ex)
            {
                ServiceLocator.GetLogParent().Print.Error(_Ex);
                return null;
            }
        }
    }
}
