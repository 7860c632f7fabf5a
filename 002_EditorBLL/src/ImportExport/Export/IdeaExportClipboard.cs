/*
 * Copies selected creatives to the clipboard as tab-separated text: a header line, then one line
 * per database row, with optional report columns for a date range. The constructor fixes the
 * connection, key, selection and export options. ExportToClipboard then builds the header, queries
 * the selection page by page and asks BuildIdeaRow for each row's cells in the same order as the
 * header. The text accumulates in one StringBuilder across pages, and the whole text is written to
 * the clipboard after every page. The shared TaskCommand is polled for cancellation and receives
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Pro.Common.Tools;
using Bootstrap2;
using Action = System.Action;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// An instance serves one selection and one export model, and every page query is built on the
    /// single connection fetched in the constructor.
    /// </summary>
    public class IdeaExportClipboard
    {
        private TaskCommand _TaskCommand;
        private DBKey _DBKey;
        private List<long> _SelectedUuid;
        private ExportSelectModel _ExportModel;
        private DbConnection _DBConn;
        private ExportHelper _ExportHelper;
        private StringReference _StringpReference;

        public IdeaExportClipboard(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            this._ExportHelper = new ExportHelper();
            this._DBKey = aKey;
            this._ExportModel = aData;
            this._TaskCommand = aComm;
            this._SelectedUuid = aSelectedUuid;
            // The connection is looked up once here by DBKey, and each page's command in
            // ExportToClipboard is built on it.
            this._DBConn = DalFactory.DBManager.DBConn.GetConn(aKey);
            this._StringpReference = new StringReference();
        }

        /// <summary>
        /// Returns true after all pages are copied. Returns false on cancel, which is checked
        /// before the header, before the queries and after each page, or when an exception is
        /// logged. A null selection throws at Count and ends in the outer catch with false. If
        /// there are no pages, the clipboard is never written and the result is still true.
        /// </summary>
        public bool ExportToClipboard()
        {
            try
            {
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                int _TaskTotalCount = this._SelectedUuid.Count;
                int _TaskCurrentCount = 0;
                StringBuilder _ExportSB = new StringBuilder();

                // PName and GName lead the column list but are not taken from the Idea table here:
                // they are skipped when the select list is built and are read from the reader by
                // name instead.
                List<string> IdeaColumn = new List<string>() {
                    "PName",
                    "GName"
                };
                IdeaColumn.AddRange(ExportColumnConfig.Idea_Basic);
                List<string> ReportColumn = new List<string>();
                ReportColumn.AddRange(ExportColumnConfig.Report_Basic);

                #region Table Head
                // The header mirrors BuildIdeaRow's layout: an optional IdeaID, the idea column
                // titles, then, with reports, Date and the report titles. Tabs go only between
                // cells, so no line ends in a tab.
                if (this._ExportModel.NeedID)
                {
                    _ExportSB.Append("IdeaID");
                    _ExportSB.Append("\t");
                }
                for (int i = 0; i < IdeaColumn.Count; i++)
                {
                    _ExportSB.Append(ExportColumnSource.IdeaColumn[IdeaColumn[i]].Title);
                    if (i != IdeaColumn.Count - 1)
                    {
                        _ExportSB.Append("\t");
                    }
                }

                if (this._ExportModel.ReportFilter.IsShowReport)
                {
                    // This tab joins the report block to the last idea title, since the loop above
                    // leaves no tab after its last cell.
                    _ExportSB.Append("\t");
                    _ExportSB.Append("Date");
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
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                #region Idea
                // UUID and ID are always selected ahead of the idea columns; ID supplies the
                // IdeaID cell when NeedID is set.
                List<SqlColumn> _IdeaSelectColumn = new List<SqlColumn>();
                _IdeaSelectColumn.Add(new SqlColumn()
                {
                    ColumnName = JW_Idea.UUID,
                    TableName = JW_Idea.TableName
                });
                _IdeaSelectColumn.Add(new SqlColumn()
                {
                    ColumnName = JW_Idea.ID,
                    TableName = JW_Idea.TableName
                });
                foreach (var item in IdeaColumn)
                {
                    if (item == "PName" || item == "GName")
                    {
                        continue;
                    }
                    _IdeaSelectColumn.Add(new SqlColumn()
                    {
                        ColumnName = item,
                        TableName = JW_Idea.TableName
                    });
                }
                #endregion

                // A page that fails is logged and the method returns false.
                foreach (List<long> page in TaskSplitHelper<long>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount))
                {
                    try
                    {
                        // Each page of UUIDs becomes one query whose WHERE is an OR'ed containment
                        // condition on the UUID column.
                        List<SqlWhere> sw = new List<SqlWhere>();
                        SqlWhere w1 = DalFactory.EditorDB.Idea.GetWhereContain(ESqlConnectionSign.OR, JW_Idea.UUID, page);
                        sw.Add(w1);
                        DbCommand cmd = null;
                        // With reports shown, the full command also takes the filter's start date,
                        // end date and device type, and its rows must carry RCtr, RImpression,
                        // RClick, RCpc and RCost, which are read by name below; the union command
                        // is used for idea data alone.
                        if (this._ExportModel.ReportFilter.IsShowReport)
                        {
                            cmd = DalFactory.EditorDB.Idea.GetSelectFullCommand(this._DBConn, this._ExportModel.ReportFilter.StartDate, this._ExportModel.ReportFilter.EndDate, this._ExportModel.ReportFilter.DeviceType, sw, null, null, _IdeaSelectColumn.ToArray());
                        }
                        else
                        {
                            cmd = DalFactory.EditorDB.Idea.GetSelectUnionCommand(this._DBConn, sw, null, null, _IdeaSelectColumn.ToArray());
                        }
                        BIdea.GetDataReader(cmd, (_Reader) =>
                        {
                            while (_Reader.Read())
                            {
                                // The line break goes before each row, so the header stays on the
                                // first line and the text does not end in a newline.
                                _ExportSB.AppendLine();
                                // Cancel ends this page's reader; the check after the reader then
                                // ends the export.
                                if (this._TaskCommand.IsCancel)
                                {
                                    break;
                                }
                                MIdea idea = new MIdea();
                                BIdea.ReaderToModel(_Reader, idea, _IdeaSelectColumn.ToArray());
                                // PName and GName come from the reader by name rather than through
                                // ReaderToModel, matching their removal from the select list.
                                idea.PName = _Reader["PName"].ToString();
                                idea.GName = _Reader["GName"].ToString();
                                if (this._ExportModel.ReportFilter.IsShowReport)
                                {
                                    object value = null;
                                    value = _Reader["RCtr"];
                                    if (value != DBNull.Value)
                                    {
                                        idea.RCtr = MyConvert.ToDouble(value);
                                    }
                                    value = _Reader["RImpression"];
                                    if (value != DBNull.Value)
                                    {
                                        idea.RImpression = (long)value;
                                    }
                                    value = _Reader["RClick"];
                                    if (value != DBNull.Value)
                                    {
                                        idea.RClick = (long)value;
                                    }
                                    value = _Reader["RCpc"];
                                    if (value != DBNull.Value)
                                    {
                                        idea.RCpc = MyConvert.ToDouble(value);
                                    }
                                    value = _Reader["RCost"];
                                    if (value != DBNull.Value)
                                    {
                                        idea.RCost = MyConvert.ToDouble(value);
                                    }
                                }
                                // The cells follow the header order and are joined with tabs, with
                                // no tab after the last cell.
                                List<string> rowColumns = this.BuildIdeaRow(idea, IdeaColumn, ReportColumn);
                                for (int i = 0; i < rowColumns.Count; i++)
                                {
                                    _ExportSB.Append(rowColumns[i]);
                                    if (i != rowColumns.Count - 1)
                                    {
                                        _ExportSB.Append("\t");
                                    }
                                }
                                // Progress counts rows read against the number of selected UUIDs.
                                MyTools.CountIncrement(ref _TaskCurrentCount);

                                this._TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                            }
                        });
                        if (this._TaskCommand.IsCancel)
                        {
                            return false;
                        }
                        // The clipboard is set to everything built so far, not just this page.
                        // After the last page it holds the full export; if a later page is
                        // cancelled or fails, it keeps the text of the earlier pages. The write
                        // goes through InvokeHelper with Application.Current, since WPF clipboard
                        // access belongs on the UI thread.
                        InvokeHelper.Invoke(Application.Current, () =>
                        {
                            MyClipboard.SetDataObject(_ExportSB.ToString());
                        }, DispatcherPriority.Normal);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.GetLogParent().Print.Error(ex);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds one row's cells in header order: the ID when NeedID is set and each idea column's
        /// text, then, with reports, a copy of those cells followed by the filter's date range and
        /// each report column's text. Each text comes from ExportHelper.Idea_GetText for this key
        /// and passes through the shared StringReference. Returns null for a null idea or after
        /// logging an exception.
        /// </summary>
        private List<string> BuildIdeaRow(MIdea idea, List<string> IdeaColumn, List<string> RelateColumn)
        {
            try
            {
                if (idea == null)
                {
                    return null;
                }
                List<string> rowIdea = new List<string>();
                if (this._ExportModel.NeedID)
                {
                    rowIdea.Add(idea.ID.ToString());
                }
                foreach (string item in IdeaColumn)
                {
                    rowIdea.Add(this._StringpReference.GetReference(this._ExportHelper.Idea_GetText(this._DBKey, idea, item)));
                }
                List<string> rowReport = new List<string>();
                if (this._ExportModel.ReportFilter.IsShowReport)
                {
                    rowReport.AddRange(rowIdea);
                    rowReport.Add(this._ExportModel.ReportFilter.GetDateRange());
                    foreach (string item in RelateColumn)
                    {
                        rowReport.Add(this._StringpReference.GetReference(this._ExportHelper.Idea_GetText(this._DBKey, idea, item)));
                    }
                }

                if (this._ExportModel.ReportFilter.IsShowReport)
                {
                    return rowReport;
                }
                else
                {
                    return rowIdea;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
