/*
 * Builds a tab-separated text table of the selected short-guide rows and puts it on the clipboard.
 * The constructor stores the task command, database key, selected UUIDs and export options, and
 * opens a connection for that key. ExportToClipboard writes a header row, queries the rows in
 * batches, turns each reader row into an MShortGuides model, and has GetRowValues format it. The
 * header and the rows use the same column order: optional ID, PName, GName, the ShortGuides_Basic
 * columns, then, when reports are shown, a date-range column and the Report_Basic columns. The
 * command object carries cancellation and receives a progress count for each row read.
 */
using Bootstrap2;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.Common.Tools;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Windows;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 复制短指令到剪贴板
    /// </summary>
    public class ShortGuidesExportClipboard
    {
        #region 属性

        /// <summary>
        /// 任务命令
        /// </summary>
        private TaskCommand command;
        /// <summary>
        /// 数据库标识
        /// </summary>
        private DBKey key;
        /// <summary>
        /// 选中的数据
        /// </summary>
        private List<long> selectedUuid;
        /// <summary>
        /// 导出数据
        /// </summary>
        private ExportSelectModel selectData;
        /// <summary>
        /// DB连接
        /// </summary>
        private DbConnection dbConn;
        /// <summary>
        /// 导出帮助类
        /// </summary>
        private ExportHelper exporthelper;
        /// <summary>
        /// 字符缓冲池
        /// </summary>
        private StringReference stringCache;

        #endregion

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="aComm">任务命令</param>
        /// <param name="aKey">数据库标识</param>
        /// <param name="aSelectedUuid">选中的数据</param>
        /// <param name="aData">导出数据</param>
        public ShortGuidesExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            exporthelper = new ExportHelper();
            key = aKey;
            selectData = aData;
            command = aComm;
            selectedUuid = aSelectedUuid;
            // The connection is opened once here and reused by every batch query in
            // ExportToClipboard.
            dbConn = DalFactory.DBManager.DBConn.GetConn(aKey);
            // GetRowValues passes each cell text through this one pool, which lives as long as the
            // instance.
            stringCache = new StringReference();
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        /// <returns></returns>
        public bool ExportToClipboard()
        {
            try
            {
                #region 参数判断

                // Cancellation is checked before any work, after the header, on each reader row
                // and after each batch. Any of these checks makes the method return false.
                if (command.IsCancel)
                {
                    return false;
                }

                #endregion

                #region 其他变量

                // Progress is measured against the number of selected UUIDs, not the number of
                // returned rows. _TaskCurrentCount is passed by ref to MyTools.CountIncrement
                // after each row.
                int _TaskTotalCount = selectedUuid.Count;
                int _TaskCurrentCount = 0;
                // The header and every batch accumulate in this one builder. Each data row starts
                // with a newline instead of ending with one, so the text has no trailing line
                // break.
                StringBuilder _ExportSB = new StringBuilder();

                // PName and GName are read from the reader by name rather than selected as
                // short-guide table columns. They lead the list so that they come first in the
                // header and in every row.
                List<string> SublinkColumn = new List<string> {"PName", "GName" };
                SublinkColumn.AddRange(ExportColumnConfig.ShortGuides_Basic);

                List<String> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);   //报表数据导出列

                // The ID title carries its own trailing tab, so the first column title follows it
                // directly. GetRowValues adds the ID value under the same NeedID flag, which keeps
                // the columns aligned.
                if (selectData.NeedID)
                {
                    _ExportSB.Append("ID");
                    _ExportSB.Append("\t");
                }

                #region 导出的列标题

                for (int i = 0; i < SublinkColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.ShortGuidesColumn[SublinkColumn[i]].Title);
                    // Tabs go only between titles, never after the last one.
                    if (i != SublinkColumn.Count - 1)
                    {
                        _ExportSB.Append("\t");
                    }
                }
                // The report block opens with a tab that separates it from the last base title.
                // The 报表数据 title sits above the date-range value that GetRowValues puts before the
                // report figures.
                if (selectData.ReportFilter.IsShowReport)
                {
                    _ExportSB.Append("\t");
                    _ExportSB.Append("报表数据");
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

                #endregion

                if (command.IsCancel) { return false; }

                #endregion

                #region 查询

                // ID and PlanUUID come first, and then every configured column except PName and
                // GName. ReaderToModel receives this same array to fill the model.
                List<SqlColumn> _SublinkSelectColumn = new List<SqlColumn>();
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = JW_ShortGuides.ID, TableName = JW_ShortGuides.TableName });
                _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = JW_ShortGuides.PlanUUID, TableName = JW_ShortGuides.TableName });
                foreach (string column in SublinkColumn)
                {
                    if (column == "PName") continue;
                    if (column == "GName") continue;

                    _SublinkSelectColumn.Add(new SqlColumn() { ColumnName = column, TableName = JW_ShortGuides.TableName });
                }

                // The selected UUIDs are queried in groups sized by EditorConfig.TaskCount. Each
                // group becomes one contains condition on the UUID column, so no single query
                // carries the whole selection.
                foreach (List<long> _WhereIDs in TaskSplitHelper<long>.SplitCollectionsByPer(selectedUuid, Domain.Config.EditorConfig.TaskCount))
                {
                    try
                    {
                        #region DB查询

                        List<SqlWhere> _WhereCondition = new List<SqlWhere>();
                        SqlWhere _Where = DalFactory.EditorDB.Windows.GetWhereContain(ESqlConnectionSign.And, JW_ShortGuides.UUID, _WhereIDs);
                        _WhereCondition.Add(_Where);

                        DbCommand _Command = null;
                        // With reports shown, the full command also takes the filter's start date,
                        // end date and device type, and the reader must then expose RCtr,
                        // RImpression, RClick, RCpc and RCost. The union command is used
                        // otherwise, and those columns are never read.
                        if (selectData.ReportFilter.IsShowReport)   //显示报表
                        {
                            _Command = DalFactory.EditorDB.ShortGuides.GetSelectFullCommand
                                (dbConn, selectData.ReportFilter.StartDate, selectData.ReportFilter.EndDate, selectData.ReportFilter.DeviceType, _WhereCondition, null, null, _SublinkSelectColumn.ToArray());
                        }
                        else
                        {
                            _Command = DalFactory.EditorDB.ShortGuides.GetSelectUnionCommand(dbConn, _WhereCondition, null, null, _SublinkSelectColumn.ToArray());
                        }
                        BShortGuides.GetDataReader(_Command, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // The newline is appended before the cancel check, so a cancelled
                                // row leaves a blank line in the builder. That text is not copied,
                                // because the check after the reader returns false before the
                                // clipboard step.
                                _ExportSB.AppendLine();

                                // This return only leaves the reader callback for the current
                                // batch; the check after the reader ends the batch loop.
                                if (command.IsCancel) { return; }

                                #region 单行取值
                                MShortGuides _CurModel = new MShortGuides();
                                BShortGuides.ReaderToModel(_Reader, _CurModel, _SublinkSelectColumn.ToArray());
                                // PName and GName are converted with ToString, so a DBNull becomes
                                // an empty string.
                                _CurModel.PName = _Reader["PName"].ToString();
                                _CurModel.GName = _Reader["GName"].ToString();

                                #region 报表数值

                                if (selectData.ReportFilter.IsShowReport)  //显示报表数值
                                {
                                    Object _Value = null;
                                    _Value = _Reader["RCtr"];
                                    // Each report figure is stored only when it is not DBNull;
                                    // otherwise the model property keeps whatever value it had.
                                    if (_Value != DBNull.Value)
                                    {
                                        _CurModel.RCtr = MyConvert.ToDouble(_Value);
                                    }
                                    _Value = _Reader["RImpression"];
                                    if (_Value != DBNull.Value)
                                    {
                                        // This is an unboxing cast, so RImpression must come
                                        // back as Int64 exactly. Any other numeric type throws
                                        // InvalidCastException, which the batch catch logs.
                                        _CurModel.RImpression = (long)_Value;
                                    }
                                    _Value = _Reader["RClick"];
                                    if (_Value != DBNull.Value)
                                    {
                                        _CurModel.RClick = (long)_Value;
                                    }
                                    _Value = _Reader["RCpc"];
                                    if (_Value != DBNull.Value)
                                    {
                                        _CurModel.RCpc = MyConvert.ToDouble(_Value);
                                    }
                                    _Value = _Reader["RCost"];
                                    if (_Value != DBNull.Value)
                                    {
                                        _CurModel.RCost = MyConvert.ToDouble(_Value);
                                    }
                                }

                                #endregion

                                List<String> _Columns = null;
                                // The returned list follows the header's column order, so cell i
                                // lands under title i.
                                _Columns = GetRowValues(_CurModel, SublinkColumn, ReportColumn);

                                #region 写入行数据

                                for (int i = 0; i < _Columns.Count; i++)
                                {
                                    _ExportSB.Append(_Columns[i]);
                                    if (i != _Columns.Count - 1)
                                    {
                                        _ExportSB.Append("\t");
                                    }
                                }

                                #region 进度条显示

                                // The counter is reported together with the selected-UUID total
                                // after every row, including rows from later batches.
                                MyTools.CountIncrement(ref _TaskCurrentCount);
                                command.ReportValue(_TaskCurrentCount, _TaskTotalCount);

                                #endregion

                                #endregion

                                #endregion
                            }

                        });
                        // This check stops the export after a cancel seen inside the reader, so no
                        // further batch is queried. The clipboard keeps whatever an earlier batch
                        // put there.
                        if (command.IsCancel) { return false; }

                        #endregion

                        #region 指令剪贴板

                        // The clipboard is rewritten after every batch with the whole builder, so
                        // it holds the header plus all rows read so far. Three batches set it
                        // three times, each time with longer text. The call goes through
                        // InvokeHelper with Application.Current, the WPF application object,
                        // because WPF clipboard calls need its STA thread.
                        InvokeHelper.Invoke(Application.Current, () =>
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        });

                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // A failure in one batch is logged and abandons the remaining batches. The
                        // clipboard keeps the text of the last batch that finished.
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        return false;
                    }

                }

                #endregion

                // This line is reached after all batches. If the split produced no batch, nothing
                // was copied and the method still returns true.
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #region 取值

        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="aModel"></param>
        /// <param name="sublinkColumns"></param>
        /// <param name="reportColumns"></param>
        /// <returns></returns>
        private List<String> GetRowValues(MShortGuides aModel, List<String> sublinkColumns, List<String> reportColumns)
        {
            // Formats one row: each cell's text comes from ExportHelper.ShortGuides_GetText for
            // the column key and goes through the string pool. With reports shown, the base cells
            // are copied into a second list, followed by the filter's date range and the report
            // cells. For example, NeedID, 10 base columns and 5 report columns give 11 + 1 + 5 =
            // 17 cells. It returns null for a null model, or after logging any error.
            try
            {
                if (aModel == null)
                {
                    return null;
                }

                List<String> _List = new List<string>();

                if (selectData.NeedID)
                {
                    _List.Add(aModel.ID.ToString());
                }

                foreach (String _Column in sublinkColumns)
                {
                    _List.Add(stringCache.GetReference(exporthelper.ShortGuides_GetText(key, aModel, _Column)));
                }


                //有报表数值
                List<String> _ReportList = new List<string>();

                if (selectData.ReportFilter.IsShowReport)  //显示报表数据
                {
                    _ReportList.AddRange(_List);
                    _ReportList.Add(selectData.ReportFilter.GetDateRange());  //添加数据区间
                    foreach (String _Column in reportColumns)
                    {
                        _ReportList.Add(stringCache.GetReference(exporthelper.ShortGuides_GetText(key, aModel, _Column)));
                    }
                }

                if (selectData.ReportFilter.IsShowReport)   //有报表数据
                {
                    return _ReportList;
                }
                else     //只计划数据
                {
                    return _List;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        #endregion
    }
}
