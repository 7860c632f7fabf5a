/*
 * Exports selected creatives to a CSV file through a producer and consumer pair. The constructor
 * starts a background writer that creates the file at the model's path and writes each list of
 * cells it takes from a blocking queue as one record. ToIdeaExport runs ExportIdeas on the calling
 * thread, which queues a header and then one row per database row, page by page. It then queues
 * null as the end marker and waits for the writer to finish. Both sides share the TaskCommand: the
 * writer sets IsCancel when it fails, and the producer and the wait loop stop on it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Threading;
using CsvHelper;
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
using Bootstrap2;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// The writer thread exits at the first null marker, so rows queued by any later ToIdeaExport
    /// call on the same instance are never written.
    /// </summary>
    public class IdeaExportCsv
    {
        private TaskCommand _TaskCommand;
        private ExportSelectModel _ExportModel;
        private DBKey _DBKey;
        private List<long> _SelectedUuid;
        private DbConnection _DBConn;
        /// <summary>
        /// Header index of the Date column, set by ExportIdeas when reports are shown; AddIdeaRow
        /// pads report rows with empty cells up to it so that Date lines up.
        /// </summary>
        private int _ReportColumnIndex;
        private ExportHelper _ExportHelper;
        /// <summary>
        /// Set by the writer thread only after the file is closed; ToIdeaExport polls it.
        /// </summary>
        private bool _IsExportFinished;
        private ConcurrentDictionary<EDataType, List<string>> _EDataTypeValue;
        private StringReference _StringpReference;
        /// <summary>
        /// Caches the EDataType.Idea text put in the first cell of every row, so
        /// GetAttachBinderData runs once per instance.
        /// </summary>
        private ConcurrentDictionary<EDataType, string> _EDataTypeResultValue;
        /// <summary>
        /// Unbounded queue of rows from the producer to the writer; a null entry marks the end.
        /// </summary>
        private BlockingCollection<List<string>> _CurrentOffsetList;
        private Thread _ToCSVThread;

        public IdeaExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            this._ExportHelper = new ExportHelper();
            this._EDataTypeValue = new ConcurrentDictionary<EDataType, List<string>>();
            this._EDataTypeResultValue = new ConcurrentDictionary<EDataType, string>();
            this._DBKey = aKey;
            this._ExportModel = aData;
            this._TaskCommand = aComm;
            this._SelectedUuid = aSelectedUuid;
            this._DBConn = DalFactory.DBManager.DBConn.GetConn(aKey);
            // Initialize starts the writer thread here, so the file at FilePath is created, and an
            // existing one truncated, as soon as the object is built, before any export runs.
            this.Initialize(aData);
        }

        /// <summary>
        /// Runs on the background thread. It blocks on Take until a row arrives, writes each cell
        /// as a field, ends the record, and stops at the null marker. CsvWriter quotes fields as
        /// CSV requires, so commas or quotes in cell text stay inside their cell. On any failure it
        /// logs and sets IsCancel, which is how the producer and ToIdeaExport learn of it;
        /// _IsExportFinished then stays false.
        /// </summary>
        private void WriteCsvWorker()
        {
            try
            {
                // Encoding.Default gives the platform's default encoding rather than a fixed one,
                // so the file's bytes depend on where the export runs.
                using (FileStream fs = new FileStream(this._ExportModel.FilePath, FileMode.Create))
                using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                using (CsvWriter cw = new CsvWriter(sw))
                {
                    while (true)
                    {
                        List<string> comm = this._CurrentOffsetList.Take();
                        if (comm == null)
                        {
                            break;
                        }
                        for (int i = 0; i < comm.Count; i++)
                        {
                            cw.WriteField(comm[i]);
                        }
                        cw.NextRecord();
                    }
                }
                // Set only after the using blocks have flushed and closed the file, so a true
                // value means the file is complete on disk.
                this._IsExportFinished = true;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                this._TaskCommand.IsCancel = true;
            }
        }

        /// <summary>
        /// Returns ExportIdeas's result once the writer has closed the file, or false on cancel.
        /// The null marker is queued even after a failed or cancelled ExportIdeas, so the writer
        /// still writes the rows already queued and then exits. While waiting, it returns false as
        /// soon as IsCancel or IsComplate is set, without waiting for the file to close.
        /// </summary>
        public bool ToIdeaExport()
        {
            try
            {
                this._IsExportFinished = false;
                bool rs = false;
                rs = this.ExportIdeas();
                this._CurrentOffsetList.Add(null);
                while (!this._IsExportFinished)
                {
                    if (this._TaskCommand.IsCancel || this._TaskCommand.IsComplate)
                    {
                        return false;
                    }
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                return rs;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Producer side, run on the caller's thread: queues the header first, then one row per
        /// database row through AddIdeaRow. There is no per-page catch here, so an exception in any
        /// page ends the whole method in the outer catch with false, and the rows already queued
        /// still reach the writer. A null selection throws at Count and returns false the same way.
        /// </summary>
        private bool ExportIdeas()
        {
            try
            {
                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                int _TaskTotalCount = this._SelectedUuid.Count;
                int _TaskCurrentCount = 0;
                List<string> IdeaColumn = new List<string>() {
                    "PName",
                    "GName"
                };
                List<string> ReportColumn = new List<string>();

                IdeaColumn.AddRange(ExportColumnConfig.Idea_Basic);

                #region table head
                List<string> head = new List<string>();
                head.Add("ID");
                // The "ID" header sits over the EDataType.Idea text, not the creative's ID. The
                // creative's ID goes under "IdeaID" when NeedID is set.
                if (this._ExportModel.NeedID)
                {
                    head.Add("IdeaID");
                }
                foreach (string item in IdeaColumn)
                {
                    head.Add(ExportColumnSource.IdeaColumn[item].Title);
                }


                if (this._ExportModel.ReportFilter.IsShowReport)
                {
                    // The Date index is the header length before Date is added. For example, with
                    // NeedID set and three Idea_Basic columns, the header holds ID, IdeaID, two
                    // name titles and three idea titles, so Date sits at index 7.
                    this._ReportColumnIndex = head.Count;
                    ReportColumn.AddRange(ExportColumnConfig.Report_Basic);
                    head.Add("Date");
                    foreach (string item in ReportColumn)
                    {
                        head.Add(ExportColumnSource.ReportColumn[item].Title);
                    }
                }

                // The header is queued before any query, so the file gets a header row even for an
                // empty selection.
                this._CurrentOffsetList.Add(head);
                #endregion

                if (this._TaskCommand.IsCancel)
                {
                    return false;
                }
                #region Idea
                // UUID and ID are selected ahead of the idea columns; PName and GName are skipped
                // here and read from the reader by name.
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
                #region start export

                // With no UUIDs, the export ends after the header and counts as a success.
                if (this._SelectedUuid == null || this._SelectedUuid.Count == 0)
                {
                    return true;
                }

                // The selection is split by EditorConfig.TaskCount; each page is one query whose
                // WHERE is an OR'ed containment condition on the UUID column.
                List<List<long>> sPage = TaskSplitHelper<long>.SplitCollectionsByPer(this._SelectedUuid, EditorConfig.TaskCount);

                foreach (List<long> page in sPage)
                {
                    List<SqlWhere> sw = new List<SqlWhere>();
                    SqlWhere w1 = DalFactory.EditorDB.Idea.GetWhereContain(ESqlConnectionSign.OR, JW_Idea.UUID, page);
                    sw.Add(w1);
                    DbCommand cmd = null;
                    // With reports shown, the full command also takes the date range and device
                    // type, and its rows must carry the RCtr, RImpression, RClick, RCpc and RCost
                    // columns read below.
                    if (this._ExportModel.ReportFilter.IsShowReport)
                    {
                        cmd = DalFactory.EditorDB.Idea.GetSelectFullCommand(this._DBConn, this._ExportModel.ReportFilter.StartDate, this._ExportModel.ReportFilter.EndDate, this._ExportModel.ReportFilter.DeviceType, sw,
                            null, null, _IdeaSelectColumn.ToArray());
                    }
                    else
                    {
                        cmd = DalFactory.EditorDB.Idea.GetSelectUnionCommand(this._DBConn, sw, null, null, _IdeaSelectColumn.ToArray());
                    }
                    BIdea.GetDataReader(cmd, (_IdeaReader) =>
                    {
                        while (_IdeaReader.Read())
                        {
                            // Cancel is checked before each row is built and only leaves the
                            // current page's reader. Later pages still run their command but stop
                            // at their first row, and the check after the loop returns false.
                            if (this._TaskCommand.IsCancel)
                            {
                                break;
                            }
                            MIdea model = new MIdea();
                            BIdea.ReaderToModel(_IdeaReader, model, _IdeaSelectColumn.ToArray());
                            model.PName = _IdeaReader["PName"].ToString();
                            model.GName = _IdeaReader["GName"].ToString();
                            if (this._ExportModel.ReportFilter.IsShowReport)
                            {
                                // Null values keep the model's defaults. RImpression and RClick
                                // are unboxed straight to long, so they must come back as 64-bit
                                // integers, or the cast throws into the outer catch.
                                object value = null;
                                value = _IdeaReader["RCtr"];
                                if (value != DBNull.Value)
                                {
                                    model.RCtr = MyConvert.ToDouble(value);
                                }
                                value = _IdeaReader["RImpression"];
                                if (value != DBNull.Value)
                                {
                                    model.RImpression = (long)value;
                                }
                                value = _IdeaReader["RClick"];
                                if (value != DBNull.Value)
                                {
                                    model.RClick = (long)value;
                                }
                                value = _IdeaReader["RCpc"];
                                if (value != DBNull.Value)
                                {
                                    model.RCpc = MyConvert.ToDouble(value);
                                }
                                value = _IdeaReader["RCost"];
                                if (value != DBNull.Value)
                                {
                                    model.RCost = MyConvert.ToDouble(value);
                                }
                                value = _IdeaReader["RCost"];
                                if (value != DBNull.Value)
                                {
                                    model.RCost = MyConvert.ToDouble(value);
                                }
                            }
                            // Rows are only queued here and the writer thread does the file I/O,
                            // so the progress reported below tracks rows produced, not rows
                            // written.
                            this.AddIdeaRow(model, IdeaColumn, ReportColumn);

                            MyTools.CountIncrement(ref _TaskCurrentCount);

                            this._TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);
                        }
                    });
                }
                #endregion
                if (this._TaskCommand.IsCancel)
                {
                    return false;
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
        /// Builds one row in header order and queues it: the cached EDataType.Idea text under ID,
        /// the creative's ID when NeedID is set, and each idea column's text. With reports, the
        /// same cells are copied, padded with empty strings up to _ReportColumnIndex, and followed
        /// by the date range and each report column's text. A null idea or an exception queues
        /// nothing, so that row is missing from the file while progress still counts it.
        /// </summary>
        private void AddIdeaRow(MIdea idea, List<string> IdeaColumn, List<string> RelateColumn)
        {
            try
            {
                if (idea == null)
                {
                    return;
                }
                List<string> lIdea = new List<string>();
                if (!this._EDataTypeResultValue.ContainsKey(EDataType.Idea))
                {
                    this._EDataTypeResultValue[EDataType.Idea] = EDataType.Idea.GetAttachBinderData();
                }
                lIdea.Add(this._StringpReference.GetReference(this._EDataTypeResultValue[EDataType.Idea]));
                if (this._ExportModel.NeedID)
                {
                    lIdea.Add(idea.ID.ToString());
                }
                foreach (string item in IdeaColumn)
                {
                    lIdea.Add(this._StringpReference.GetReference(this._ExportHelper.Idea_GetText(this._DBKey, idea, item)));
                }
                List<string> lReport = new List<string>();
                if (this._ExportModel.ReportFilter.IsShowReport)
                {
                    lReport.AddRange(lIdea);
                    // Padding adds cells only when the idea part is shorter than the header's Date
                    // index. With the layouts built in ExportIdeas the two are equal, for example
                    // 7 and 7, so nothing is added.
                    for (int i = lReport.Count; i < this._ReportColumnIndex; i++)
                    {
                        lReport.Add("");
                    }
                    lReport.Add(this._ExportModel.ReportFilter.GetDateRange());
                    foreach (string item in RelateColumn)
                    {
                        lReport.Add(this._StringpReference.GetReference(this._ExportHelper.Idea_GetText(this._DBKey, idea, item)));
                    }
                }

                if (this._ExportModel.ReportFilter.IsShowReport)
                {
                    this._CurrentOffsetList.Add(lReport);
                }
                else
                {
                    this._CurrentOffsetList.Add(lIdea);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Creates the string cache and the queue, then starts the writer. The queue must exist
        /// before the thread starts, since WriteCsvWorker takes from it at once. As a background
        /// thread, the writer does not keep the process alive if the application exits during an
        /// export. A failure here is only logged, and the constructor still returns.
        /// </summary>
        private void Initialize(ExportSelectModel aData)
        {
            try
            {
                this._StringpReference = new StringReference();
                this._CurrentOffsetList = new BlockingCollection<List<string>>();
                if (this._ToCSVThread == null)
                {
                    this._ToCSVThread = new Thread(this.WriteCsvWorker);
                    this._ToCSVThread.IsBackground = true;
                    this._ToCSVThread.Start();
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
