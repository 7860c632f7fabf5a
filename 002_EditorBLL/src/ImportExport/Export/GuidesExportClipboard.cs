/*
 * Copies the selected guide records to the clipboard as tab-separated text, with a header line
 * followed by one line per record. The constructor stores the task command, key, selected ids and
 * filter, and gets a connection for the key. ExportToClipboard builds the header from a fixed
 * column list, then queries the ids in batches and appends one line per reader row. It calls
 * GetColumns for each row, and that method returns the cell texts in the same order as the header.
 * After each batch it puts everything built so far on the clipboard through the UI dispatcher, so
 * the last batch leaves the full text there.
 */
namespace Editor.BLL.ImportExport.Export
{
    #region Using
    using Bootstrap2;
    using Editor.BLL.EditorDB;
    using Editor.BLL.Factory;
    using Editor.Domain.Common;
    using Editor.Domain.Common.Export;
    using Editor.Domain.Common.StringCache;
    using Editor.Domain.Config;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL;
    using Editor.Domain.SQL.Enum;
    using Editor.Domain.SQL.Model;
    using Pro.Common;
    using Pro.Common.Tools;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Text;
    using System.Windows.Threading;
    #endregion

    /// <summary>
    /// 素材-复制到剪贴板
    /// </summary>
    public class GuidesExportClipboard
    {
        #region Properties
        /// <summary>
        /// Comm
        /// </summary>
        private TaskCommand _Comm;

        /// <summary>
        /// DB键
        /// </summary>
        private DBKey _Key = null;

        /// <summary>
        /// 需要导出的素材UUID集合
        /// </summary>
        private List<long> _SelectedUuid;

        /// <summary>
        /// 筛选数据
        /// </summary>
        private ExportSelectModel _FilterModel;

        /// <summary>
        /// Conn
        /// </summary>
        private DbConnection _Conn = null;

        /// <summary>
        /// 导出帮助类
        /// </summary>
        private ExportHelper _ExportHelper = null;

        /// <summary>
        /// 字符串
        /// </summary>
        private StringReference _StringReference = null;
        #endregion

        #region Constructors
        /// <summary>
        /// GuidesExportClipboard
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        public GuidesExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            // The connection is fetched once here and reused by every batch command, and the one
            // StringReference serves all rows that GetColumns builds.
            this._ExportHelper = new ExportHelper();

            this._Key = aKey;
            this._FilterModel = aData;
            this._Comm = aComm;
            this._SelectedUuid = aSelectedUuid;
            this._Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
            this._StringReference = new Domain.Common.StringCache.StringReference();
        }
        #endregion

        #region ToGuidesExport
        /// <summary>
        /// 剪贴板导出
        /// </summary>
        /// <returns></returns>
        public bool ExportToClipboard()
        {
            try
            {
                if (this._Comm.IsCancel) { return false; }
                // The progress total is the number of selected ids. A null selection throws here,
                // and the outer catch turns that into a false result.
                int _TaskTotalCount = this._SelectedUuid.Count;
                int _TaskCurrentCount = 0;
                StringBuilder _ExportSB = new StringBuilder();

                // PName and GName lead the list, so they come first in the header and in every
                // row. This one list drives the header titles, the selected columns and the row
                // values, which keeps the three in the same order.
                List<string> SublinkColumn = new List<string>() { "PName", "GName" };
                SublinkColumn.AddRange(ExportColumnConfig.Guides_Basic);
                List<string> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);

                // The ID header appears only when NeedID is set. GetColumns checks the same flag
                // to add the ID cell, so the columns stay lined up.
                if (this._FilterModel.NeedID)
                {
                    _ExportSB.Append("ID");
                    _ExportSB.Append("\t");
                }

                // A tab goes only between titles, so the header never ends with a trailing tab.
                for (int i = 0; i < SublinkColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.GuidesColumn[SublinkColumn[i]].Title);
                    if (i != SublinkColumn.Count - 1)
                    {
                        _ExportSB.Append("\t");
                    }
                }

                // The leading tab joins this block to the last guide title. The "报告" title sits
                // over the date-range cell that GetColumns inserts before the report values.
                if (this._FilterModel.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append("\t");
                    _ExportSB.Append("报告");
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

                if (this._Comm.IsCancel) { return false; }
                //设置查找列
                List<SqlColumn> _SublinkSelectColumn = new List<Domain.SQL.Model.SqlColumn>();
                // UUID and PlanUUID are always selected. PName and GName are skipped below because
                // they are not read as table columns; they are taken from the reader by name after
                // each row is mapped.
                _SublinkSelectColumn.Add(new Domain.SQL.Model.SqlColumn() { ColumnName = JW_Guides.UUID, TableName = JW_Guides.TableName });
                _SublinkSelectColumn.Add(new Domain.SQL.Model.SqlColumn() { ColumnName = JW_Guides.PlanUUID, TableName = JW_Guides.TableName });
                foreach (string item in SublinkColumn)
                {
                    if (item == "PName" || item == "GName")
                    {
                        continue;
                    }
                    else
                    {
                        _SublinkSelectColumn.Add(new Domain.SQL.Model.SqlColumn() { ColumnName = item, TableName = JW_Guides.TableName });
                    }
                }

                // The ids are split into batches of EditorConfig.TaskCount, and each batch becomes
                // one command with a contain condition on UUID.
                IEnumerable<List<long>> SubIds = TaskSplitHelper<long>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);
                foreach (var _Ids in SubIds)
                {
                    try
                    {
                        List<SqlWhere> _Where = new List<Domain.SQL.Model.SqlWhere>();
                        SqlWhere _Whereone = DalFactory.EditorDB.Guides.GetWhereContain(ESqlConnectionSign.And, JW_Guides.UUID, _Ids);
                        _Where.Add(_Whereone);
                        DbCommand _Command = null;
                        // When the report block is shown, the full command also takes the filter's
                        // start date, end date and device type, so the reader carries the RCtr to
                        // RCost values.
                        if (this._FilterModel.ReportFilter.IsShowReport)
                        {
                            _Command = DalFactory.EditorDB.Guides.GetSelectFullCommand(this._Conn, this._FilterModel.ReportFilter.StartDate, this._FilterModel.ReportFilter.EndDate, this._FilterModel.ReportFilter.DeviceType, _Where, null, null, _SublinkSelectColumn.ToArray());
                        }
                        else
                        {
                            _Command = DalFactory.EditorDB.Guides.GetSelectUnionCommand(this._Conn, _Where, null, null, _SublinkSelectColumn.ToArray());
                        }

                        BGuides.GetDataReader(_Command, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // The line break goes before each row, so the header stays the
                                // first line and the text has no trailing newline.
                                _ExportSB.AppendLine();
                                // Cancelling ends this batch's reader loop; the check after the
                                // reader then ends the export.
                                if (this._Comm.IsCancel) { break; }

                                //先存入数据库字段
                                MGuides _ModelR = new MGuides();
                                BGuides.ReaderToModel(_Reader, _ModelR, _SublinkSelectColumn.ToArray());

                                //添加导出字段
                                _ModelR.PName = _Reader["PName"].ToString();
                                // These are read by name from the reader, so the command the code
                                // picks must return PName and GName columns.
                                _ModelR.GName = _Reader["GName"].ToString();

                                if (this._FilterModel.ReportFilter.IsShowReport)
                                {
                                    // A DBNull value leaves the model's default in place.
                                    // Impressions and clicks are unboxed straight to long, so any
                                    // other boxed type throws, and the catch below fails the
                                    // export.
                                    object _Object = null;
                                    _Object = _Reader["RCtr"];
                                    if (_Object != DBNull.Value) { _ModelR.RCtr = MyConvert.ToDouble(_Object); }
                                    _Object = _Reader["RImpression"];
                                    if (_Object != DBNull.Value) { _ModelR.RImpression = (long)_Object; }
                                    _Object = _Reader["RClick"];
                                    if (_Object != DBNull.Value) { _ModelR.RClick = (long)_Object; }
                                    _Object = _Reader["RCpc"];
                                    if (_Object != DBNull.Value) { _ModelR.RCpc = MyConvert.ToDouble(_Object); }
                                    _Object = _Reader["RCost"];
                                    if (_Object != DBNull.Value) { _ModelR.RCost = MyConvert.ToDouble(_Object); }
                                }

                                // The cells come back in header order. They are joined with tabs
                                // between them and no trailing tab.
                                List<string> _Info = this.GetColumns(_ModelR, SublinkColumn, ReportColumn);
                                for (int i = 0; i < _Info.Count; i++)
                                {
                                    _ExportSB.Append(_Info[i]);
                                    if (i != _Info.Count - 1)
                                    {
                                        _ExportSB.Append("\t");
                                    }
                                }

                                // The shared counter grows by one per row and is reported against
                                // the total number of ids.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                this._Comm.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        });
                        // When a cancel ends the reader loop, the export returns false before that
                        // batch's text reaches the clipboard.
                        if (this._Comm.IsCancel) { return false; }

                        // Clipboard access has to run on the application's UI thread, so the call
                        // goes through the dispatcher. The whole builder is set each time, so each
                        // batch replaces the clipboard with everything accumulated up to that
                        // point.
                        InvokeHelper.Invoke(System.Windows.Application.Current, () =>
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal); //需要主线程调用 
                    }
                    catch (Exception _Ex)
                    {
                        // A failure in any batch ends the export with false. Text set by earlier
                        // batches stays on the clipboard.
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
        #endregion

        #region GetColumns
        /// <summary>
        /// 获取要导出的列
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="aSublinkColumns"></param>
        /// <param name="aReportColumns"></param>
        private List<string> GetColumns(MGuides aModel, List<string> aSublinkColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null) { return null; }
                // The cell order is: the ID when NeedID is set, then one cell per guide column.
                // When the report block is shown, the date range follows, then one cell per report
                // column. For example, with NeedID set, 6 guide columns and 5 report columns, a
                // row has 1 + 6 + 1 + 5 = 13 cells.
                List<string> _Info = new List<string>();

                if (this._FilterModel.NeedID)
                {
                    _Info.Add(aModel.ID.ToString());
                }

                foreach (string _Column in aSublinkColumns)
                {
                    // Each value's text comes from ExportHelper for the key and column, and it
                    // passes through the shared StringReference before it is stored.
                    _Info.Add(this._StringReference.GetReference(this._ExportHelper.Guides_GetText(this._Key, aModel, _Column)));
                }

                List<string> _Result = new List<string>();
                // _Result copies _Info and then extends it, so _Info is left untouched for the
                // case where no report block is shown.
                if (this._FilterModel.ReportFilter.IsShowReport)
                {
                    _Result.AddRange(_Info);
                    _Result.Add(_FilterModel.ReportFilter.GetDateRange());
                    foreach (string _Column in aReportColumns)
                    {
                        _Result.Add(this._StringReference.GetReference(this._ExportHelper.Guides_GetText(this._Key, aModel, _Column)));
                    }
                }

                if (this._FilterModel.ReportFilter.IsShowReport)
                {
                    return _Result;
                }
                else
                {
                    return _Info;
                }
            }
            catch (Exception _ex)
            {
                // On failure this returns null, and the caller's loop over the cells then throws
                // into its own catch.
                ServiceLocator.GetLogParent().Print.Error(_ex);
                return null;
            }
        }
        #endregion
    }
}
