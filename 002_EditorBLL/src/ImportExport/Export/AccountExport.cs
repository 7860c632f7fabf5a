/*
 * Exports selected plans and their child records to a CSV file: the calling thread builds rows and
 * a background thread writes them. The constructor opens a database connection and, via
 * Initialize, starts ExportData, which creates the file at once and blocks on a row queue.
 * ToAccountExport runs ExportAccountInfo, which queues a header, then per plan a plan row, its
 * group rows and each group's child rows, with one query per group and child type. Each child row
 * copies its parent's cached row and appends its own cells. A null end marker then stops the
 * writer, while ToAccountExport polls for completion or cancellation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Threading;
using Bootstrap2;
using CsvHelper;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// One instance owns one writer thread, one output file and one row queue. The writer thread
    /// stops after the first null row it takes, so only rows queued by the first ToAccountExport
    /// call after construction reach the file. A later call would queue rows that nobody takes and
    /// would wait on _IsCompleted until the task is cancelled or flagged complete.
    /// </summary>
    public class AccountExport
    {
        /// <summary>
        /// Shared with the caller in both directions. Its IsCancel flag is polled before and during
        /// each query, inside every reader loop and by the wait in ToAccountExport. The writer
        /// thread sets IsCancel when writing fails. Progress goes out through ReportValue once per
        /// plan.
        /// </summary>
        private TaskCommand _TaskCommand;

        /// <summary>
        /// Identifies the database for this export. It is passed to GetConn to open _DbConnection,
        /// to the BPlan list queries and to every ExportHelper text lookup, so each cell is
        /// resolved against the same database.
        /// </summary>
        private DBKey _DBKey;

        /// <summary>
        /// Holds the file path, the selected plan UUIDs, the data types, the export type (Small,
        /// Basic or All), the ID flag and the report filter. It is read throughout the export and
        /// never changed here.
        /// </summary>
        private ExportSelectModel _ExportSelectModel;

        /// <summary>
        /// Connection handed to the DalFactory command builders for the group query and for every
        /// per-group child query. All these commands run one after another on the calling thread.
        /// The plan query goes through BPlan with _DBKey instead.
        /// </summary>
        private DbConnection _DbConnection;

        /// <summary>
        /// Header index of the report date column. It is set only when reports are shown. Each
        /// report row is padded with empty cells up to this index, so the date and report values
        /// stay under their headers whatever the row's own length. Example: with 9 data header
        /// cells it is 9, and a 4-cell plan row gets 5 blanks before its date cell.
        /// </summary>
        private int _StringBindStartIndex;

        /// <summary>
        /// Written by the writer thread only after the file has been closed. ToAccountExport polls
        /// it. If writing fails it stays false, and the writer raises IsCancel instead so that the
        /// wait still ends.
        /// </summary>
        private bool _IsCompleted;

        /// <summary>
        /// Converts a model and a column name into cell text. It is used with the ordinary column
        /// names and with the report column names, so report values go through the same per-type
        /// text method.
        /// </summary>
        private ExportHelper _ExportHelper;

        /// <summary>
        /// Last row built for Plan and for Group: the prefix that every row one level deeper
        /// copies. After all of one child type's rows for the current group are queued, the Group
        /// entry gets one empty cell per column of that type. The next child type's cells then
        /// start further right, under their own headers.
        /// </summary>
        private ConcurrentDictionary<EDataType, List<string>> _StringCache;

        /// <summary>
        /// Every cell text, including type values and report values, passes through this instance's
        /// GetReference before it goes into a row. The instance is created in Initialize, before
        /// any row is built.
        /// </summary>
        private StringReference _StringReferenceHandle;

        /// <summary>
        /// Result of GetAttachBinderData per data type. It is computed the first time a row of that
        /// type is built and then reused for cell 0 of every later row of that type.
        /// </summary>
        private ConcurrentDictionary<EDataType, string> _StringBindCache;

        /// <summary>
        /// Column names per data type for the Small export type. ExportAccountInfo picks this map,
        /// the Basic map or the All map by ExportType. The three maps share the same thirteen keys,
        /// so a selected data type outside them throws KeyNotFoundException while columns are
        /// chosen, and the export returns false.
        /// </summary>
        private static Dictionary<EDataType, List<string>> EDataType_SmallColumns = new Dictionary<EDataType, List<string>>
        {
            { EDataType.Plan, ExportColumnConfig.Plan_Small },
            { EDataType.Group, ExportColumnConfig.Group_Small },
            { EDataType.Keyword, ExportColumnConfig.Keyword_Small },
            { EDataType.Idea, ExportColumnConfig.Idea_Small },
            { EDataType.Phone, ExportColumnConfig.Phone_Small },
            { EDataType.Sublink, ExportColumnConfig.Sublink_Small },
            { EDataType.Windows, ExportColumnConfig.Windows_Small },
            { EDataType.Links, ExportColumnConfig.Links_Small },
            { EDataType.Lists, ExportColumnConfig.Lists_Small },
            { EDataType.PCShortSublinks, ExportColumnConfig.PCShortSublinks_Small },
            { EDataType.MobileShortSublinks, ExportColumnConfig.MobileShortSublinks_Small },
            { EDataType.Guides, ExportColumnConfig.Guides_Small },
            { EDataType.ShortGuides, ExportColumnConfig.ShortGuides_Small }
        };

        /// <summary>
        /// Column names per data type for the Basic export type. The chosen lists serve three
        /// roles: header lookup keys, names of the selected SQL columns, and column names passed to
        /// ExportHelper for each cell.
        /// </summary>
        private static Dictionary<EDataType, List<string>> EDataType_BasicColumns = new Dictionary<EDataType, List<string>>
        {
            { EDataType.Plan, ExportColumnConfig.Plan_Basic },
            { EDataType.Group, ExportColumnConfig.Group_Basic },
            { EDataType.Keyword, ExportColumnConfig.Keyword_Basic },
            { EDataType.Idea, ExportColumnConfig.Idea_Basic },
            { EDataType.Phone, ExportColumnConfig.Phone_Basic },
            { EDataType.Sublink, ExportColumnConfig.Sublink_Basic },
            { EDataType.Windows, ExportColumnConfig.Windows_Basic },
            { EDataType.Links, ExportColumnConfig.Links_Basic },
            { EDataType.Lists, ExportColumnConfig.Lists_Basic },
            { EDataType.PCShortSublinks, ExportColumnConfig.PCShortSublinks_Basic },
            { EDataType.MobileShortSublinks, ExportColumnConfig.MobileShortSublinks_Basic },
            { EDataType.Guides, ExportColumnConfig.Guides_Basic },
            { EDataType.ShortGuides, ExportColumnConfig.ShortGuides_Basic }
        };

        /// <summary>
        /// Column names per data type for the All export type. They are used exactly like the Small
        /// and Basic lists.
        /// </summary>
        private static Dictionary<EDataType, List<string>> EDataType_AllColumns = new Dictionary<EDataType, List<string>>
        {
            { EDataType.Plan, ExportColumnConfig.Plan_All },
            { EDataType.Group, ExportColumnConfig.Group_All },
            { EDataType.Keyword, ExportColumnConfig.Keyword_All },
            { EDataType.Idea, ExportColumnConfig.Idea_All },
            { EDataType.Phone, ExportColumnConfig.Phone_All },
            { EDataType.Sublink, ExportColumnConfig.Sublink_All },
            { EDataType.Windows, ExportColumnConfig.Windows_All },
            { EDataType.Links, ExportColumnConfig.Links_All },
            { EDataType.Lists, ExportColumnConfig.Lists_All },
            { EDataType.PCShortSublinks, ExportColumnConfig.PCShortSublinks_All },
            { EDataType.MobileShortSublinks, ExportColumnConfig.MobileShortSublinks_All },
            { EDataType.Guides, ExportColumnConfig.Guides_All },
            { EDataType.ShortGuides, ExportColumnConfig.ShortGuides_All }
        };

        /// <summary>
        /// Per data type, maps each column name to the item whose Title heads that column in the
        /// CSV header. Every name in the chosen column list must be a key here, or header building
        /// throws and the export returns false.
        /// </summary>
        private static Dictionary<EDataType, Dictionary<string, ExportColumnItem>> EDataType_ColumnSource = new Dictionary<EDataType, Dictionary<string, ExportColumnItem>>
        {
            { EDataType.Plan, ExportColumnSource.PlanColumn },
            { EDataType.Group, ExportColumnSource.GroupColumn },
            { EDataType.Keyword, ExportColumnSource.KeywordColumn },
            { EDataType.Idea, ExportColumnSource.IdeaColumn },
            { EDataType.Sublink, ExportColumnSource.SublinkColumn },
            { EDataType.Phone, ExportColumnSource.PhoneColumn },
            { EDataType.Windows, ExportColumnSource.WindowsColumn },
            { EDataType.Links, ExportColumnSource.LinksColumn },
            { EDataType.Lists, ExportColumnSource.ListsColumn },
            { EDataType.PCShortSublinks, ExportColumnSource.PCShortSublinksColumn },
            { EDataType.MobileShortSublinks, ExportColumnSource.MobileShortSublinksColumn },
            { EDataType.Guides, ExportColumnSource.GuidesColumn },
            { EDataType.ShortGuides, ExportColumnSource.ShortGuidesColumn }
        };

        /// <summary>
        /// Row queue between ExportAccountInfo, the producer on the calling thread, and ExportData,
        /// the consumer on the background thread. It is created without a bound, so Add never
        /// blocks, even after the writer has stopped. A null entry marks the end of the rows.
        /// </summary>
        private BlockingCollection<List<string>> _BufferCollection;

        /// <summary>
        /// Background thread that runs ExportData. Initialize starts it once. IsBackground keeps it
        /// from holding the process open if the export is abandoned.
        /// </summary>
        private Thread _ReadThread;

        /// <summary>
        /// Every field that ExportData and the row builders read is set before Initialize starts
        /// the writer. The writer creates or truncates the output file immediately, so the file
        /// exists from construction on, before any export call.
        /// </summary>
        public AccountExport(TaskCommand aComm, DBKey aKey, ExportSelectModel aData)
        {
            _ExportHelper = new ExportHelper();
            _StringCache = new ConcurrentDictionary<EDataType, List<string>>();
            _StringBindCache = new ConcurrentDictionary<EDataType, string>();
            _DBKey = aKey;
            _ExportSelectModel = aData;
            _TaskCommand = aComm;
            // One connection for the life of this instance. It is shared by the group command and
            // by every child command built later.
            _DbConnection = DalFactory.DBManager.DBConn.GetConn(aKey); 
            Initialize(aData); 
        }

        private void ExportData()
        {
            try
            {
                // FileMode.Create replaces any existing file at the path. A bad path or a locked
                // file throws here; the catch then raises IsCancel and leaves _IsCompleted false.
                using (FileStream fileStream = new FileStream(_ExportSelectModel.FilePath, FileMode.Create)) 
                {
                    // Encoding.Default makes the byte encoding of the CSV depend on the runtime
                    // and the machine's settings.
                    using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default))
                    {
                        using (CsvWriter csvWriter = new CsvWriter(streamWriter))
                        {
                            while (true)
                            {
                                // Take blocks until the producer adds a row. Rows are written in
                                // exactly the order they were added, which is what keeps every
                                // child row directly below its plan and group rows.
                                List<string> _DataList = _BufferCollection.Take();
                                // Null is the end marker that ToAccountExport adds after
                                // ExportAccountInfo returns. Leaving the loop disposes the CSV
                                // writer, the stream writer and the file stream, flushing the
                                // file.
                                if (_DataList == null)
                                {
                                    break;
                                }
                                // Each list becomes one record with one field per string. Rows of
                                // different lengths are written as they are, so a shorter row just
                                // ends with fewer fields than the header.
                                for (int i = 0; i < _DataList.Count; i++) 
                                {
                                    csvWriter.WriteField(_DataList[i]); 
                                } 
                                csvWriter.NextRecord();
                            }
                        }
                    }
                }
                // Set only after the using blocks have disposed the writers, so by the time
                // ToAccountExport sees it, the whole file has been flushed and closed.
                _IsCompleted = true;
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
                // _IsCompleted is never set on this path, so raising IsCancel is what stops the
                // producer's checks and ends the wait in ToAccountExport.
                _TaskCommand.IsCancel = true;
            }
        }

        /// <summary>
        /// Runs the whole export on the calling thread. Returns true only when ExportAccountInfo
        /// succeeded, the writer finished, and the task was neither cancelled nor flagged complete
        /// during the wait. On cancellation it returns false at once, without waiting for the
        /// writer to finish the file.
        /// </summary>
        public bool ToAccountExport()
        {
            try
            {
                // Reset before producing. The writer cannot set it early, because its Take keeps
                // blocking until the null row below has been queued.
                _IsCompleted = false;
                bool _ExportResult = false;

                // The result is kept, but it does not decide whether the file is finished. Even
                // when it is false, the end marker is still added and the writer closes the file
                // with whatever rows were queued, at least the header once one was built.
                _ExportResult = ExportAccountInfo();
                // End marker for the ExportData loop. It is added whatever ExportAccountInfo
                // returned, so the writer thread always gets to close the file.
                _BufferCollection.Add(null);

                // Polls roughly every millisecond and calls DoEventHelper.DoEvent on each pass
                // instead of joining the writer thread. A cancel raised by the user or by a
                // failing writer, or a task flagged complete elsewhere, ends the wait with false.
                while (!_IsCompleted)
                {
                    if (_TaskCommand.IsCancel || _TaskCommand.IsComplate)
                    {
                        return false;
                    }
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                // A cancel that arrives after the writer has finished still turns the result into
                // false, even though the file is complete.
                if (_TaskCommand.IsCancel)
                {
                    return false;
                }

                return _ExportResult;
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
                return false;
            }
        }

        /// <summary>
        /// Produces every row in file order: the header, then per plan the plan row, its group rows
        /// and, unless the export type is Small, each group's child rows by type. Returns true when
        /// all plans were processed or none was selected. Returns false on cancellation or on any
        /// exception, which is logged.
        /// </summary>
        private bool ExportAccountInfo()
        {
            try
            {
                if (_TaskCommand.IsCancel)
                {
                    return false; 
                }

                // Reading Count requires SelectUuids to be non-null. A null list throws here,
                // before the emptiness check below, and the catch returns false.
                int _ExportMax = _ExportSelectModel.SelectUuids.Count; 
                int _ExportIndex = 0;

                List<EDataType> _ExportDataTypeList = _ExportSelectModel.DataTypes;

                List<string> ReportColumn = new List<string>();
                // Only the selected data types get an entry. Later lookups for a child type sit
                // behind Contains checks; the lookups for Plan have no such check.
                Dictionary<EDataType, List<string>> _ExportColumns = new Dictionary<EDataType, List<string>>();
                // If ExportType matches none of the three cases, the map stays empty and the first
                // column lookup while building the header throws, so the method returns false.
                switch (_ExportSelectModel.ExportType)
                {
                    case EExportSelectType.Small:
                        foreach (EDataType _ItemEDataType in _ExportDataTypeList)
                        { 
                            List<string> _Columns = EDataType_SmallColumns[_ItemEDataType]; 
                            _ExportColumns[_ItemEDataType] = _Columns; 
                        }
                        break;
                    case EExportSelectType.Basic:
                        foreach (EDataType _ItemEDataType in _ExportDataTypeList)
                        {
                            List<string> _Columns = EDataType_BasicColumns[_ItemEDataType];
                            _ExportColumns[_ItemEDataType] = _Columns;
                        }
                        break;
                    case EExportSelectType.All:
                        foreach (EDataType _ItemEDataType in _ExportDataTypeList)
                        {
                            List<string> _Columns = EDataType_AllColumns[_ItemEDataType];
                            _ExportColumns[_ItemEDataType] = _Columns;
                        }
                        break;
                } 
               

                List<string> _HeaderInfo = new List<string>();
           
                // First header cell. Each row fills this column with its own type value from
                // _StringBindCache, so plan, group and child lines can be told apart.
                _HeaderInfo.Add(LanguageHelper.GetContent("Text_Export_EDataType_Plan"));
                // With NeedID each row carries its own record ID at index 1, so every layout
                // shifts one cell to the right.
                if (_ExportSelectModel.NeedID)
                {
                    _HeaderInfo.Add(LanguageHelper.GetContent("Text_Export_ID"));
                }
                // Header cells follow the order of DataTypes, but row cells follow the fixed
                // processing order Plan, Group, Keyword, Idea, Sublink, Phone, Windows, Guides,
                // Links, Lists, PCShortSublinks, MobileShortSublinks, ShortGuides. Headers and
                // cells line up only when DataTypes uses that same order.
                foreach (EDataType _ItemEDataType in _ExportDataTypeList)
                {
                    Dictionary<string, ExportColumnItem> _ColumnSourceItem = EDataType_ColumnSource[_ItemEDataType];
                    foreach (string _ItemColumn in _ExportColumns[_ItemEDataType]) 
                    {
                        _HeaderInfo.Add(_ColumnSourceItem[_ItemColumn].Title);
                    }
                }
                // Report cells come after all data columns: the date range cell first, then one
                // cell per Report_Full column.
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    // Captured before the date header is added, so it equals the date column's
                    // index. Example: NeedID with Plan 2, Group 3 and Keyword 2 columns gives 1 +
                    // 1 + 2 + 3 + 2 = 9, so the date sits at cell 9 and report values start at 10.
                    _StringBindStartIndex = _HeaderInfo.Count;
                    // ReportColumn stays empty when reports are off, so the report loops in the
                    // row builders add nothing then.
                    ReportColumn.AddRange(ExportColumnConfig.Report_Full); 
                    _HeaderInfo.Add(LanguageHelper.GetContent("Text_Export_ReportHead_Date"));
                    foreach (string _ItemColumn in ReportColumn) 
                    {
                        _HeaderInfo.Add(ExportColumnSource.ReportColumn[_ItemColumn].Title); 
                    }
                }
                // The header is queued before any query runs, so an export that stops later still
                // leaves a header line in the file.
                _BufferCollection.Add(_HeaderInfo);
                
                if (_TaskCommand.IsCancel)
                {
                    return false; 
                }

                // UUID and ID are always selected ahead of the configured columns: UUID matches
                // the plan to its groups and ID fills the optional ID cell.
                List<SqlColumn> _PlanSelectColumn = new List<SqlColumn>();
                _PlanSelectColumn.Add(new SqlColumn() { ColumnName = JW_Plan.UUID, TableName = JW_Plan.TableName });
                _PlanSelectColumn.Add(new SqlColumn() { ColumnName = JW_Plan.ID, TableName = JW_Plan.TableName });
                // Throws KeyNotFoundException, caught below, when Plan is not among DataTypes.
                // Plan rows are the root of every other row, so the export cannot run without
                // them.
                foreach (string _ItemColumn in _ExportColumns[EDataType.Plan])
                {
                    _PlanSelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Plan.TableName }); 
                }

                List<SqlWhere> _Where = new List<SqlWhere>();

                // With no plans selected, the method reports success and the file holds only the
                // header.
                if (_ExportSelectModel.SelectUuids == null || _ExportSelectModel.SelectUuids.Count == 0)
                {
                    return true; 
                }

                // One query for all selected plans, matching plan UUID against the selected list.
                SqlWhere _SqlWhereSelectUuid = DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, JW_Plan.UUID, _ExportSelectModel.SelectUuids);
                _Where.Add(_SqlWhereSelectUuid);

                List<MPlan> _ModelList = null;
                // GetListFull also takes the report filter and is used only when report columns
                // are shown. Otherwise the plain list query runs with the same columns and
                // condition.
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _ModelList = BPlan.GetListFull(_DBKey, _Where, _ExportSelectModel.ReportFilter, null, null, _PlanSelectColumn.ToArray());
                }
                else
                {
                    _ModelList = BPlan.GetList(_DBKey, _Where, null, null, _PlanSelectColumn.ToArray());
                }
                if (_TaskCommand.IsCancel)
                {
                    return false; 
                }

                // Groups of all selected plans, bucketed by PlanUUID. It stays null when Group is
                // not exported or no group row comes back; the plan loop checks for both cases.
                Dictionary<long, List<MGroup>> _GroupModels = null;
                if (_ExportDataTypeList.Contains(EDataType.Group))
                {
                    List<SqlColumn> _GroupSelectColumn = new List<SqlColumn>();
                    // PlanUUID buckets each group under its plan, UUID is the key for the group's
                    // child queries, and ID fills the ID cell.
                    _GroupSelectColumn.Add(new SqlColumn() { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName });
                    _GroupSelectColumn.Add(new SqlColumn() { ColumnName = JW_Group.UUID, TableName = JW_Group.TableName });
                    _GroupSelectColumn.Add(new SqlColumn() { ColumnName = JW_Group.ID, TableName = JW_Group.TableName });
                    foreach (string _ItemColumn in _ExportColumns[EDataType.Group])
                    {
                        _GroupSelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Group.TableName }); 
                    }

                    List<SqlWhere> _GroupWhere = new List<SqlWhere>();

                    if (_ExportSelectModel.SelectUuids == null || _ExportSelectModel.SelectUuids.Count == 0)
                    {
                        return true; 
                    }

                    // A single query fetches the groups of every selected plan, while child
                    // records are fetched with one query per group.
                    SqlWhere _GroupSqlWhere = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.PlanUUID, _ExportSelectModel.SelectUuids);
                    _GroupWhere.Add(_GroupSqlWhere);

                    DbCommand _Command = null;
                    // In report mode the builder also receives the filter's start date, end date
                    // and device type. The report values then come back as extra reader columns,
                    // which are read by name below.
                    if (_ExportSelectModel.ReportFilter.IsShowReport)
                    {
                        _Command = DalFactory.EditorDB.Group.GetSelectFullCommand(
                        _DbConnection,
                        _ExportSelectModel.ReportFilter.StartDate,
                        _ExportSelectModel.ReportFilter.EndDate,
                        _ExportSelectModel.ReportFilter.DeviceType,
                        _GroupWhere,
                        null,
                        null,
                        _GroupSelectColumn.ToArray()); 
                    }
                    else
                    {
                        _Command = DalFactory.EditorDB.Group.GetSelectCommand(
                        _DbConnection,
                        _GroupWhere,
                        null,
                        null,
                        _GroupSelectColumn.ToArray()); 
                    }
                    // The callback walks the whole result set. Returning on cancel only leaves the
                    // callback; the IsCancel check after this block is what ends the method.
                    BGroup.GetDataReader(_Command, (_Reader) =>
                    {
                        while (_Reader.Read())
                        {
                            if (_TaskCommand.IsCancel)
                            {
                                return; 
                            }

                            MGroup _GroupModel = new MGroup(); 
                            // ReaderToModel fills only the selected columns. The report fields are
                            // not among them and are copied separately below.
                            BGroup.ReaderToModel(_Reader, _GroupModel, _GroupSelectColumn.ToArray());
                            if (_ExportSelectModel.ReportFilter.IsShowReport)
                            {
                                object _ReaderItem = null;

                                // Each report value is read by column name. When the database
                                // returns NULL, for example for a group with no data in the date
                                // range, the model keeps its default value.
                                _ReaderItem = _Reader[ExportColumnConfig._r_ctr];
                                if (_ReaderItem != DBNull.Value)
                                {
                                    _GroupModel.RCtr = MyConvert.ToDouble(_ReaderItem);
                                }

                                _ReaderItem = _Reader[ExportColumnConfig._r_impression];
                                if (_ReaderItem != DBNull.Value)
                                {
                                    // Unboxing straight to long needs the reader to return an
                                    // Int64. Any other numeric type throws InvalidCastException.
                                    _GroupModel.RImpression = (long)_ReaderItem;
                                }

                                _ReaderItem = _Reader[ExportColumnConfig._r_click];
                                if (_ReaderItem != DBNull.Value)
                                {
                                    _GroupModel.RClick = (long)_ReaderItem;
                                }

                                _ReaderItem = _Reader[ExportColumnConfig._r_cpc];
                                if (_ReaderItem != DBNull.Value)
                                {
                                    _GroupModel.RCpc = MyConvert.ToDouble(_ReaderItem);
                                }

                                _ReaderItem = _Reader[ExportColumnConfig._r_cost];
                                if (_ReaderItem != DBNull.Value)
                                {
                                    _GroupModel.RCost = MyConvert.ToDouble(_ReaderItem);
                                }
                            }
                            // Created on the first row, so it stays null when the query returns
                            // nothing.
                            if (_GroupModels == null)
                            {
                                _GroupModels = new Dictionary<long, List<MGroup>>();
                            }
                            if (!_GroupModels.ContainsKey(_GroupModel.PlanUUID))
                            {
                                _GroupModels[_GroupModel.PlanUUID] = new List<MGroup>(); 
                            }
                            // Within each plan, groups keep the order in which the reader returned
                            // them, and that order is the order of their rows in the file.
                            _GroupModels[_GroupModel.PlanUUID].Add(_GroupModel); 
                        }
                    });
                }
                if (_TaskCommand.IsCancel)
                {
                    return false; 
                }

                // Plans are emitted in the order BPlan returned them. Each plan's whole subtree is
                // queued before the next plan starts.
                foreach (MPlan _ItemMPlan in _ModelList)
                {
                    // Checked once per plan. This is where a cancel raised inside a reader
                    // callback finally ends the export.
                    if (_TaskCommand.IsCancel)
                    {
                        return false; 
                    }

                    // Must come before the group rows: it refreshes the Plan entry of
                    // _StringCache, which each of this plan's group rows copies.
                    StaticExportPlan(_ItemMPlan, _ExportColumns[EDataType.Plan], ReportColumn); //Item计划导出

                    if (_ExportDataTypeList.Contains(EDataType.Group))
                    {
                        List<MGroup> _GroupListItem = null;
                        // A plan without groups produces only its own row.
                        if (_GroupModels != null && _GroupModels.ContainsKey(_ItemMPlan.UUID))
                        {
                            _GroupListItem = _GroupModels[_ItemMPlan.UUID]; 
                        }
                        if (_GroupListItem != null && _GroupListItem.Count > 0)
                        {
                            foreach (MGroup _ItemMGroup in _GroupListItem)
                            {
                                // Refreshes the Group entry of _StringCache that every child row
                                // below copies. All children of this group are queued before the
                                // next group overwrites that entry.
                                StaticExportGroup(_ItemMGroup, _ExportColumns[EDataType.Group], ReportColumn); 

                                // Small exports stop at groups: child types are skipped even when
                                // they are selected.
                                if (_ExportSelectModel.ExportType != EExportSelectType.Small)
                                {
                                    // Each selected child type gets its own query per group, in
                                    // this fixed order. The order decides both which rows come
                                    // first in the file and which columns the rows occupy.
                                    if (_ExportDataTypeList.Contains(EDataType.Keyword)) 
                                    {
                                        List<SqlColumn> _KeywordSelectColumn = new List<SqlColumn>();
                                        _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName });
                                        _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = JW_Keyword.ID, TableName = JW_Keyword.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Keyword])
                                        {
                                            _KeywordSelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Keyword.TableName }); 
                                        }

                                        List<SqlWhere> _KeywordWhere = new List<SqlWhere>();

                                        // Keywords of this one group only, matched by GroupUUID
                                        // equality.
                                        SqlWhere _KeywordSqlWhere = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.GroupUUID, _ItemMGroup.UUID);
                                        _KeywordWhere.Add(_KeywordSqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            // Report mode passes the same filter values as the
                                            // group query, so keyword report values cover the same
                                            // dates and device type.
                                            _Command = DalFactory.EditorDB.Keyword.GetSelectFullCommand(
                                                   _DbConnection,
                                                    _ExportSelectModel.ReportFilter.StartDate,
                                                    _ExportSelectModel.ReportFilter.EndDate,
                                                    _ExportSelectModel.ReportFilter.DeviceType,
                                                   _KeywordWhere,
                                                    null,
                                                    null,
                                                   _KeywordSelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.Keyword.GetSelectCommand(
                                                   _DbConnection,
                                                   _KeywordWhere,
                                                    null,
                                                    null,
                                                   _KeywordSelectColumn.ToArray());
                                        }
                                        // Each keyword row is built and queued inside the callback
                                        // while the reader is still open, so no keyword list is
                                        // held in memory.
                                        BKeyword.GetDataReader(_Command, (_KeywordReader) =>
                                        {
                                            while (_KeywordReader.Read())
                                            {
                                                if (_TaskCommand.IsCancel)
                                                {
                                                    return; 
                                                }

                                                // Besides the fields that groups read, keywords also
                                                // read the two average position report fields below.
                                                MKeyword _GroupModel = new MKeyword();
                                                BKeyword.ReaderToModel(_KeywordReader, _GroupModel, _KeywordSelectColumn.ToArray());
                                                if (_ExportSelectModel.ReportFilter.IsShowReport)
                                                {
                                                    object _ReaderItem = null;

                                                    _ReaderItem = _KeywordReader[ExportColumnConfig._r_ctr];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RCtr = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                    _ReaderItem = _KeywordReader[ExportColumnConfig._r_impression];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RImpression = (long)_ReaderItem;
                                                    }
                                                    _ReaderItem = _KeywordReader[ExportColumnConfig._r_click];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RClick = (long)_ReaderItem;
                                                    }
                                                    _ReaderItem = _KeywordReader[ExportColumnConfig._r_cpc];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RCpc = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                    _ReaderItem = _KeywordReader[ExportColumnConfig._r_cost];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RCost = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                    _ReaderItem = _KeywordReader[ExportColumnConfig._r_cost];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RCost = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                    _ReaderItem = _KeywordReader[ExportColumnConfig._r_avg_position];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RAvgPosition = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                    _ReaderItem = _KeywordReader[ExportColumnConfig._r_mobile_avg_position];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RMobileAvgPosition = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                }
                                                // Queued immediately, so this group's keywords
                                                // follow the group row directly in the file.
                                                StaticExportKeyword(_GroupModel, _ExportColumns[EDataType.Keyword], ReportColumn);
                                            }
                                        });
                                        // Pads the cached group row with one empty cell per
                                        // keyword column, even when the group had no keywords.
                                        // Idea columns then start after the keyword columns.
                                        // Example: a 7-cell group row and 2 keyword columns give a
                                        // 9-cell prefix for ideas.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Keyword])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }

                                    // Ideas copy the padded group prefix, so their cells begin
                                    // after any keyword columns.
                                    if (_ExportDataTypeList.Contains(EDataType.Idea))
                                    {
                                        List<SqlColumn> _IdeaSelectColumn = new List<SqlColumn>();
                                        _IdeaSelectColumn.Add(new SqlColumn() { ColumnName = JW_Idea.GroupUUID, TableName = JW_Idea.TableName });
                                        _IdeaSelectColumn.Add(new SqlColumn() { ColumnName = JW_Idea.ID, TableName = JW_Idea.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Idea])
                                        {
                                            _IdeaSelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Idea.TableName }); 
                                        }

                                        List<SqlWhere> _IdeaWhere = new List<SqlWhere>();

                                        // Ideas of this one group only, matched by GroupUUID
                                        // equality.
                                        SqlWhere _IdeaSqlWhere = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.GroupUUID, _ItemMGroup.UUID);
                                        _IdeaWhere.Add(_IdeaSqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.Idea.GetSelectFullCommand(
                                                   _DbConnection,
                                                    _ExportSelectModel.ReportFilter.StartDate,
                                                    _ExportSelectModel.ReportFilter.EndDate,
                                                    _ExportSelectModel.ReportFilter.DeviceType,
                                                   _IdeaWhere,
                                                    null,
                                                    null,
                                                   _IdeaSelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.Idea.GetSelectCommand(
                                                   _DbConnection,
                                                   _IdeaWhere,
                                                    null,
                                                    null,
                                                   _IdeaSelectColumn.ToArray()); 
                                        }
                                        BIdea.GetDataReader(_Command, (_IdeaReader) =>
                                        {
                                            while (_IdeaReader.Read())
                                            {
                                                if (_TaskCommand.IsCancel)
                                                {
                                                    return; 
                                                }

                                                // Ideas read the same CTR, impression, click, CPC
                                                // and cost report fields as groups, with the same
                                                // NULL handling.
                                                MIdea _GroupModel = new MIdea();
                                                BIdea.ReaderToModel(_IdeaReader, _GroupModel, _IdeaSelectColumn.ToArray());
                                                if (_ExportSelectModel.ReportFilter.IsShowReport)
                                                {
                                                    object _ReaderItem = null;

                                                    _ReaderItem = _IdeaReader[ExportColumnConfig._r_ctr];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RCtr = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                    _ReaderItem = _IdeaReader[ExportColumnConfig._r_impression];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        // Same unboxing requirement as for groups: the
                                                        // impression and click values must come back as
                                                        // Int64.
                                                        _GroupModel.RImpression = (long)_ReaderItem;
                                                    }
                                                    _ReaderItem = _IdeaReader[ExportColumnConfig._r_click];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RClick = (long)_ReaderItem;
                                                    }
                                                    _ReaderItem = _IdeaReader[ExportColumnConfig._r_cpc];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RCpc = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                    _ReaderItem = _IdeaReader[ExportColumnConfig._r_cost];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RCost = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                    _ReaderItem = _IdeaReader[ExportColumnConfig._r_cost];
                                                    if (_ReaderItem != DBNull.Value)
                                                    {
                                                        _GroupModel.RCost = MyConvert.ToDouble(_ReaderItem);
                                                    }
                                                }
                                                // Queued immediately after it is read, keeping this
                                                // group's ideas together under its keyword rows.
                                                StaticExportIdea(_GroupModel, _ExportColumns[EDataType.Idea], ReportColumn);
                                            }
                                        });
                                        // Pads the group prefix for the idea columns, so the next
                                        // type's cells land under their own headers.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Idea])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                      
                                    // This child type and the ones after it copy no report fields
                                    // from the reader into the model. Their rows are built from
                                    // the selected columns only.
                                    if (_ExportDataTypeList.Contains(EDataType.Sublink))
                                    {
                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Sublink.GroupUUID, TableName = JW_Sublink.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Sublink.ID, TableName = JW_Sublink.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Sublink])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Sublink.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // Sublinks of this one group only, matched by GroupUUID
                                        // equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.Sublink.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.Sublink.GetSelectFullCommand(
                                               _DbConnection,
                                                    _ExportSelectModel.ReportFilter.StartDate,
                                                    _ExportSelectModel.ReportFilter.EndDate,
                                                    _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.Sublink.GetSelectCommand(
                                               _DbConnection,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray());
                                        }
                                        BSublink.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return; 
                                                    }

                                                    MSublink _Model = new MSublink(); 
                                                    BSublink.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());
                                                    StaticExportSublink(_Model, _ExportColumns[EDataType.Sublink], ReportColumn); 
                                                }
                                            });
                                        // Pads for the sublink columns, whether or not the group
                                        // had any sublinks.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Sublink])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                      
                                    // Phone rows follow the sublink rows and start after the
                                    // keyword, idea and sublink columns, for whichever of those
                                    // types are selected.
                                    if (_ExportDataTypeList.Contains(EDataType.Phone))
                                    {
                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Phone.GroupUUID, TableName = JW_Phone.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Phone.ID, TableName = JW_Phone.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Phone])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Phone.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // Phone records of this one group only, matched by
                                        // GroupUUID equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.Phone.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.Phone.GetSelectFullCommand(
                                               _DbConnection,
                                                    _ExportSelectModel.ReportFilter.StartDate,
                                                    _ExportSelectModel.ReportFilter.EndDate,
                                                    _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.Phone.GetSelectCommand(
                                               _DbConnection,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray());
                                        }
                                        BPhone.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return; 
                                                    }

                                                    MPhone _Model = new MPhone(); 
                                                    BPhone.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());
                                                    StaticExportPhone(_Model, _ExportColumns[EDataType.Phone], ReportColumn);
                                                }
                                            });
                                        // Pads for the phone columns before the Windows type is
                                        // read.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Phone])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                      
                                    // Windows rows come next, starting after all earlier child
                                    // columns of this group.
                                    if (_ExportDataTypeList.Contains(EDataType.Windows))
                                    {
                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Windows.GroupUUID, TableName = JW_Windows.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Windows.ID, TableName = JW_Windows.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Windows])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Windows.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // Windows records of this one group only, matched by
                                        // GroupUUID equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.Windows.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.Windows.GetSelectFullCommand(
                                               _DbConnection,
                                               _ExportSelectModel.ReportFilter.StartDate,
                                               _ExportSelectModel.ReportFilter.EndDate,
                                               _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                               null,
                                               null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.Windows.GetSelectCommand(
                                               _DbConnection,
                                               _Where2,
                                               null,
                                               null,
                                                _SelectColumn.ToArray());
                                        }
                                        BWindows.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return; 
                                                    }

                                                    MWindows _Model = new MWindows(); 
                                                    BWindows.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());
                                                    StaticExportWindow(_Model, _ExportColumns[EDataType.Windows], ReportColumn);
                                                }
                                            });
                                        // Pads for the Windows columns before Guides.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Windows])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                     
                                    // Guides rows come next. In this row order Guides precedes
                                    // Links and Lists, even though the column maps list it later.
                                    if (_ExportDataTypeList.Contains(EDataType.Guides))
                                    {
                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Guides.GroupUUID, TableName = JW_Guides.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Guides.ID, TableName = JW_Guides.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Guides])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Guides.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // Guides of this one group only, matched by GroupUUID
                                        // equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.Guides.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.Guides.GetSelectFullCommand(
                                           _DbConnection,
                                                _ExportSelectModel.ReportFilter.StartDate,
                                                _ExportSelectModel.ReportFilter.EndDate,
                                                _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.Guides.GetSelectCommand(
                                           _DbConnection,
                                           _Where2,
                                            null,
                                            null,
                                                _SelectColumn.ToArray());
                                        }
                                        BGuides.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return;
                                                    }

                                                    MGuides _Model = new MGuides(); 
                                                    BGuides.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());
                                                    StaticExportGuides(_Model, _ExportColumns[EDataType.Guides], ReportColumn);
                                                }
                                            });
                                        // Pads for the Guides columns before Links.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Guides])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                     
                                    // Links rows come next, starting after the Guides columns.
                                    if (_ExportDataTypeList.Contains(EDataType.Links))
                                    {
                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Links.GroupUUID, TableName = JW_Links.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Links.ID, TableName = JW_Links.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Links])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Links.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // Links of this one group only, matched by GroupUUID
                                        // equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.Links.GetWhereEqual(ESqlConnectionSign.And, JW_Links.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.Links.GetSelectFullCommand(
                                               _DbConnection,
                                                    _ExportSelectModel.ReportFilter.StartDate,
                                                    _ExportSelectModel.ReportFilter.EndDate,
                                                    _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.Links.GetSelectCommand(
                                               _DbConnection,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray());
                                        }
                                        BLinks.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return; 
                                                    }

                                                    MLinks _Model = new MLinks(); 
                                                    BLinks.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());
                                                    StaticExportLinks(_Model, _ExportColumns[EDataType.Links], ReportColumn);
                                                }
                                            });
                                        // Pads for the Links columns before Lists.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Links])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                     
                                    // Lists rows come next, starting after the Links columns.
                                    if (_ExportDataTypeList.Contains(EDataType.Lists))
                                    {

                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Lists.GroupUUID, TableName = JW_Lists.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_Lists.ID, TableName = JW_Lists.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Lists])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_Lists.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // Lists of this one group only, matched by GroupUUID
                                        // equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.Lists.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.Lists.GetSelectFullCommand(
                                               _DbConnection,
                                                    _ExportSelectModel.ReportFilter.StartDate,
                                                    _ExportSelectModel.ReportFilter.EndDate,
                                                    _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.Lists.GetSelectCommand(
                                               _DbConnection,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray());
                                        }
                                        BLists.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return; 
                                                    }

                                                    MLists _Model = new MLists(); 
                                                    BLists.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());
                                                    StaticExportLists(_Model, _ExportColumns[EDataType.Lists], ReportColumn);
                                                }
                                            });
                                        // Pads for the Lists columns before PCShortSublinks.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.Lists])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                     
                                    // PCShortSublinks rows come next, starting after the Lists
                                    // columns.
                                    if (_ExportDataTypeList.Contains(EDataType.PCShortSublinks))
                                    {

                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_PCShortSublinks.GroupUUID, TableName = JW_PCShortSublinks.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_PCShortSublinks.ID, TableName = JW_PCShortSublinks.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.PCShortSublinks])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_PCShortSublinks.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // PCShortSublinks of this one group only, matched by
                                        // GroupUUID equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.PCShortSublinks.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.PCShortSublinks.GetSelectFullCommand(
                                               _DbConnection,
                                                    _ExportSelectModel.ReportFilter.StartDate,
                                                    _ExportSelectModel.ReportFilter.EndDate,
                                                    _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.PCShortSublinks.GetSelectCommand(
                                               _DbConnection,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray());
                                        }
                                        BPCShortSublinks.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return; 
                                                    }

                                                    MPCShortSublinks _Model = new MPCShortSublinks(); 
                                                    BPCShortSublinks.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());
                                                    StaticExportPCShortSublinks(_Model, _ExportColumns[EDataType.PCShortSublinks], ReportColumn);
                                                }
                                            });
                                        // Pads for the PCShortSublinks columns before
                                        // MobileShortSublinks.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.PCShortSublinks])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                     
                                    // MobileShortSublinks rows come next, starting after the
                                    // PCShortSublinks columns.
                                    if (_ExportDataTypeList.Contains(EDataType.MobileShortSublinks))
                                    {

                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_MobileShortSublinks.GroupUUID, TableName = JW_MobileShortSublinks.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_MobileShortSublinks.ID, TableName = JW_MobileShortSublinks.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.MobileShortSublinks])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_MobileShortSublinks.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // MobileShortSublinks of this one group only, matched by
                                        // GroupUUID equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.MobileShortSublinks.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.MobileShortSublinks.GetSelectFullCommand(
                                               _DbConnection,
                                                    _ExportSelectModel.ReportFilter.StartDate,
                                                    _ExportSelectModel.ReportFilter.EndDate,
                                                    _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.MobileShortSublinks.GetSelectCommand(
                                               _DbConnection,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray());
                                        }
                                        BMobileShortSublinks.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return; 
                                                    }

                                                    MMobileShortSublinks _Model = new MMobileShortSublinks(); 
                                                    BMobileShortSublinks.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());

                                                    StaticExportMobileShortSublinks(_Model, _ExportColumns[EDataType.MobileShortSublinks], ReportColumn);
                                                }
                                            });
                                        // Pads for the MobileShortSublinks columns before
                                        // ShortGuides.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.MobileShortSublinks])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                     
                                    // ShortGuides is the last child type, so its columns are the
                                    // rightmost data columns of the row.
                                    if (_ExportDataTypeList.Contains(EDataType.ShortGuides))
                                    {
                                        List<SqlColumn> _SelectColumn = new List<SqlColumn>();
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_ShortGuides.GroupUUID, TableName = JW_ShortGuides.TableName });
                                        _SelectColumn.Add(new SqlColumn() { ColumnName = JW_ShortGuides.ID, TableName = JW_ShortGuides.TableName });
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.ShortGuides])
                                        {
                                            _SelectColumn.Add(new SqlColumn() { ColumnName = _ItemColumn, TableName = JW_ShortGuides.TableName }); 
                                        }

                                        List<SqlWhere> _Where2 = new List<SqlWhere>();

                                        // ShortGuides of this one group only, matched by GroupUUID
                                        // equality.
                                        SqlWhere _SqlWhere = DalFactory.EditorDB.ShortGuides.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.GroupUUID, _ItemMGroup.UUID);
                                        _Where2.Add(_SqlWhere);

                                        DbCommand _Command = null;
                                        if (_ExportSelectModel.ReportFilter.IsShowReport)
                                        {
                                            _Command = DalFactory.EditorDB.ShortGuides.GetSelectFullCommand(
                                           _DbConnection,
                                                _ExportSelectModel.ReportFilter.StartDate,
                                                _ExportSelectModel.ReportFilter.EndDate,
                                                _ExportSelectModel.ReportFilter.DeviceType,
                                               _Where2,
                                                null,
                                                null,
                                                _SelectColumn.ToArray()); 
                                        }
                                        else
                                        {
                                            _Command = DalFactory.EditorDB.ShortGuides.GetSelectCommand(
                                           _DbConnection,
                                           _Where2,
                                            null,
                                            null,
                                                _SelectColumn.ToArray());
                                        }
                                        BShortGuides.GetDataReader(_Command,
                                            (_Reader2) =>
                                            {
                                                while (_Reader2.Read())
                                                {
                                                    if (_TaskCommand.IsCancel)
                                                    {
                                                        return; 
                                                    }

                                                    MShortGuides _Model = new MShortGuides();
                                                    BShortGuides.ReaderToModel(_Reader2, _Model, _SelectColumn.ToArray());
                                                    StaticExportShortGuides(_Model, _ExportColumns[EDataType.ShortGuides], ReportColumn);
                                                }
                                            });
                                        // This padding is overwritten when the next group row
                                        // replaces the Group entry. It only widens the cached
                                        // prefix that later types of the same group would copy.
                                        foreach (string _ItemColumn in _ExportColumns[EDataType.ShortGuides])
                                        {
                                            _StringCache[EDataType.Group].Add("");
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Counts this plan and reports progress against the number of selected UUIDs.
                    // The count comes from the plans actually returned, so it can finish below
                    // _ExportMax when some UUIDs match no plan.
                    MyTools.CountIncrement(ref _ExportIndex); 

                    //处理进度条
                    _TaskCommand.ReportValue(_ExportIndex, _ExportMax, null);
                }

                // Also reached when a reader callback stopped on cancel after the last per-plan
                // check; ToAccountExport then returns false through its own IsCancel check.
                return true; 
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
                return false;
            }
        }

        /// <summary>
        /// Builds a group row from the current plan row: it swaps the type cell and, with NeedID,
        /// the ID cell, keeps the plan's data cells and appends the group's own. The result becomes
        /// the new Group prefix for child rows. Exceptions are logged and swallowed, so a failing
        /// group may leave no row while its children copy an earlier prefix.
        /// </summary>
        private void StaticExportGroup(MGroup aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Plan]); //内容需要被更改，所以把缓存拷贝出来

                if (!_StringBindCache.ContainsKey(EDataType.Group))
                {
                    // Computed once per export and reused for every later group row.
                    _StringBindCache[EDataType.Group] = EDataType.Group.GetAttachBinderData();
                }

                // Overwrites the plan's type cell. With NeedID, index 1 changes from the plan ID
                // to the group ID; without it, index 1 stays the plan's first data cell.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Group]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Each group column adds one cell after the plan cells. Example: a 4-cell plan
                    // row and 3 group columns give a 7-cell group row.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Group_GetText(_DBKey, aModel, _ItemColumn))); 
                }

                // Stored before any report cells are added. Children copy this list, and the
                // padding loops in ExportAccountInfo append to it.
                _StringCache[EDataType.Group] = _DataList; 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    // A separate list, so the date and report cells never reach the cached prefix
                    // that children copy.
                    _SendDataList.AddRange(_DataList); 
                    // Pads up to the date column. Example: a 7-cell row with _StringBindStartIndex
                    // 9 gets 2 empty cells; a row already at or past the index gets none.
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    // Every report row gets the same date range text from the filter.
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {

                        // Report values use the same text method with the report column names.
                        // Their data was copied into the model from the group query's extra
                        // columns.
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Group_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _BufferCollection.Add(_SendDataList); 
                }
                else
                {
                    // A copy is queued: the padding later added to the cached row must not reach
                    // the row while the writer has not yet written it.
                    _BufferCollection.Add(new List<string>(_DataList)); 
                }
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds an idea row from the current group prefix. By now that prefix includes padding
        /// for the keyword columns when keywords are selected. Unlike group rows, idea rows are not
        /// cached, because nothing copies them.
        /// </summary>
        private void StaticExportIdea(MIdea aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }

                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.Idea))
                {
                    // Computed once per export and reused for every later idea row.
                    _StringBindCache[EDataType.Idea] = EDataType.Idea.GetAttachBinderData();
                }

                // Replaces the group's type cell with the idea type value. With NeedID, index 1
                // becomes the idea's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Idea]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Idea cells follow the copied group prefix, landing under the idea headers
                    // when DataTypes is in processing order.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Idea_GetText(_DBKey, aModel, _ItemColumn))); 
                }
                 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    // Pads up to the date column. Idea rows are the longest so far, so they
                    // usually need fewer blanks than plan or group rows.
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        // Idea report values come from the fields that were copied out of the idea
                        // reader.
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Idea_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _BufferCollection.Add(_SendDataList); 
                }
                else
                {
                    // This list is not cached anywhere, so it is queued directly without a copy.
                    _BufferCollection.Add(_DataList); 
                }
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a keyword row from the current group prefix, which at this point is unpadded
        /// because keywords are the first child type. The row is queued and not cached.
        /// </summary>
        private void StaticExportKeyword(MKeyword aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.Keyword))
                {
                    // Computed once per export and reused for every later keyword row.
                    _StringBindCache[EDataType.Keyword] = EDataType.Keyword.GetAttachBinderData();
                }

                // Replaces the group's type cell with the keyword type value. With NeedID, index 1
                // becomes the keyword's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Keyword]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Keyword cells follow the group cells directly: a 7-cell group row and 2
                    // keyword columns give a 9-cell keyword row.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Keyword_GetText(_DBKey, aModel, _ItemColumn))); 
                }
                 
                 
                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    // Pads up to the date column, which is at or beyond the end of the longest
                    // data row.
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        // Keyword report values include the average position fields that were
                        // copied out of the keyword reader.
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Keyword_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _BufferCollection.Add(_SendDataList); 
                }
                else
                {
                    // This row is a fresh list that nothing else holds, so it is queued without a
                    // copy.
                    _BufferCollection.Add(_DataList); 
                }
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds the top-level row from scratch: the type cell, the optional ID and the plan
        /// columns. It becomes the Plan prefix that this plan's group rows copy.
        /// </summary>
        private void StaticExportPlan(MPlan aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();

                if (!_StringBindCache.ContainsKey(EDataType.Plan))
                {
                    // Computed once per export and reused for every later plan row.
                    _StringBindCache[EDataType.Plan] = EDataType.Plan.GetAttachBinderData();
                }

                // Plan rows add cells here, instead of overwriting them as the child builders do,
                // because there is no prefix to copy.
                _DataList.Add(_StringReferenceHandle.GetReference(_StringBindCache[EDataType.Plan]));
                if (_ExportSelectModel.NeedID)
                {
                    _DataList.Add(aModel.ID.ToString()); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Cell texts come from ExportHelper for each configured plan column, in the
                    // configured order.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Plan_GetText(_DBKey, aModel, _ItemColumn))); 
                }

                // The same list is queued below in non-report mode. Group rows only copy it with
                // AddRange, so it is never changed after being queued.
                _StringCache[EDataType.Plan] = _DataList; 


                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    // Plan rows are the shortest and get the most blanks. Example: a 4-cell plan
                    // row with the date column at 9 gets 5 empty cells.
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        // Plan report values come from the model filled by GetListFull.
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Plan_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _BufferCollection.Add(_SendDataList); 
                }
                else
                {
                    _BufferCollection.Add(_DataList); 
                }
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a phone row from the group prefix, which by now is padded for any selected
        /// keyword, idea and sublink columns. No report fields were copied into the phone model.
        /// </summary>
        private void StaticExportPhone(MPhone aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.Phone))
                {
                    // Computed once per export and reused for every later phone row.
                    _StringBindCache[EDataType.Phone] = EDataType.Phone.GetAttachBinderData();
                }

                // Replaces the group's type cell with the phone type value. With NeedID, index 1
                // becomes the phone record's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Phone]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Phone cells start after the padding left by the earlier child types, so they
                    // line up under the phone headers.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Phone_GetText(_DBKey, aModel, _ItemColumn))); 
                }
                 
                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Phone_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }
                // A new list per call, so later changes to the group prefix never reach a row that
                // is already queued.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a sublink row from the group prefix, which by now is padded for any selected
        /// keyword and idea columns. No report fields were copied into the sublink model.
        /// </summary>
        private void StaticExportSublink(MSublink aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 


                if (!_StringBindCache.ContainsKey(EDataType.Sublink))
                {
                    // Computed once per export and reused for every later sublink row.
                    _StringBindCache[EDataType.Sublink] = EDataType.Sublink.GetAttachBinderData();
                }

                // Replaces the group's type cell with the sublink type value. With NeedID, index 1
                // becomes the sublink's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Sublink]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Sublink cells follow the keyword and idea padding.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Sublink_GetText(_DBKey, aModel, _ItemColumn))); 
                }
                 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Sublink_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }
                // Each call queues a distinct list built from a copy of the prefix.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a Windows row from the group prefix, which by now is padded for all selected
        /// child types up to Phone.
        /// </summary>
        private void StaticExportWindow(MWindows aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.Windows))
                {
                    // Computed once per export and reused for every later Windows row.
                    _StringBindCache[EDataType.Windows] = EDataType.Windows.GetAttachBinderData();
                }

                // Replaces the group's type cell with the Windows type value. With NeedID, index 1
                // becomes the record's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Windows]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Cells come from ExportHelper.Windows_GetText for each configured Windows
                    // column, after the earlier padding.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Windows_GetText(_DBKey, aModel, _ItemColumn))); 
                }
 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {

                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Windows_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }

                // A fresh list per call, independent of the cached group prefix.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a Guides row from the group prefix, which by now is padded for all selected child
        /// types up to Windows.
        /// </summary>
        private void StaticExportGuides(MGuides aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.Guides))
                {
                    // Computed once per export and reused for every later Guides row.
                    _StringBindCache[EDataType.Guides] = EDataType.Guides.GetAttachBinderData();
                }

                // Replaces the group's type cell with the Guides type value. With NeedID, index 1
                // becomes the record's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Guides]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Cells come from ExportHelper.Guides_GetText for each configured Guides
                    // column, after the Windows padding.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Guides_GetText(_DBKey, aModel, _ItemColumn))); 
                }
 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Guides_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }

                // A fresh list per call, independent of the cached group prefix.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a Links row from the group prefix, which by now is padded for all selected child
        /// types up to Guides.
        /// </summary>
        private void StaticExportLinks(MLinks aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.Links))
                {
                    // Computed once per export and reused for every later Links row.
                    _StringBindCache[EDataType.Links] = EDataType.Links.GetAttachBinderData();
                }

                // Replaces the group's type cell with the Links type value. With NeedID, index 1
                // becomes the record's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Links]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Cells come from ExportHelper.Links_GetText for each configured Links column,
                    // after the Guides padding.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Links_GetText(_DBKey, aModel, _ItemColumn))); 
                }
                 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange());
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Links_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }

                // A fresh list per call, independent of the cached group prefix.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a Lists row from the group prefix, which by now is padded for all selected child
        /// types up to Links.
        /// </summary>
        private void StaticExportLists(MLists aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.Lists))
                {
                    // Computed once per export and reused for every later Lists row.
                    _StringBindCache[EDataType.Lists] = EDataType.Lists.GetAttachBinderData();
                }

                // Replaces the group's type cell with the Lists type value. With NeedID, index 1
                // becomes the record's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.Lists]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Cells come from ExportHelper.Lists_GetText for each configured Lists column,
                    // after the Links padding.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Lists_GetText(_DBKey, aModel, _ItemColumn))); 
                }
 
                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.Lists_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }

                // A fresh list per call, independent of the cached group prefix.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a PCShortSublinks row from the group prefix, which by now is padded for all
        /// selected child types up to Lists.
        /// </summary>
        private void StaticExportPCShortSublinks(MPCShortSublinks aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.PCShortSublinks))
                {
                    // Computed once per export and reused for every later PCShortSublinks row.
                    _StringBindCache[EDataType.PCShortSublinks] = EDataType.PCShortSublinks.GetAttachBinderData();
                }

                // Replaces the group's type cell with the PCShortSublinks type value. With NeedID,
                // index 1 becomes the record's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.PCShortSublinks]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Cells come from ExportHelper.PCShortSublinks_GetText for each configured
                    // column, after the Lists padding.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.PCShortSublinks_GetText(_DBKey, aModel, _ItemColumn))); 
                }
 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {

                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.PCShortSublinks_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }

                // A fresh list per call, independent of the cached group prefix.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a MobileShortSublinks row from the group prefix, which by now is padded for all
        /// selected child types up to PCShortSublinks.
        /// </summary>
        private void StaticExportMobileShortSublinks(MMobileShortSublinks aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.MobileShortSublinks))
                {
                    // Computed once per export and reused for every later MobileShortSublinks row.
                    _StringBindCache[EDataType.MobileShortSublinks] = EDataType.MobileShortSublinks.GetAttachBinderData();
                }

                // Replaces the group's type cell with the MobileShortSublinks type value. With
                // NeedID, index 1 becomes the record's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.MobileShortSublinks]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Cells come from ExportHelper.MobileShortSublinks_GetText for each configured
                    // column, after the PCShortSublinks padding.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.MobileShortSublinks_GetText(_DBKey, aModel, _ItemColumn))); 
                }
                 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.MobileShortSublinks_GetText(_DBKey, aModel, _ItemColumn))); 
                    }
                }

                // A fresh list per call, independent of the cached group prefix.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Builds a ShortGuides row from the group prefix. That prefix carries padding for every
        /// other selected child type, so these rows are the widest data rows.
        /// </summary>
        private void StaticExportShortGuides(MShortGuides aModel, List<string> aColumns, List<string> aReportColumns)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> _DataList = new List<string>();
                _DataList.AddRange(_StringCache[EDataType.Group]); 

                if (!_StringBindCache.ContainsKey(EDataType.ShortGuides))
                {
                    // Computed once per export and reused for every later ShortGuides row.
                    _StringBindCache[EDataType.ShortGuides] = EDataType.ShortGuides.GetAttachBinderData();
                }

                // Replaces the group's type cell with the ShortGuides type value. With NeedID,
                // index 1 becomes the record's ID.
                _DataList[0] = _StringReferenceHandle.GetReference(_StringBindCache[EDataType.ShortGuides]);
                if (_ExportSelectModel.NeedID)
                {
                    _DataList[1] = aModel.ID.ToString(); 
                }

                foreach (string _ItemColumn in aColumns)
                {
                    // Cells come from ExportHelper.ShortGuides_GetText and fill the rightmost data
                    // columns.
                    _DataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.ShortGuides_GetText(_DBKey, aModel, _ItemColumn))); 
                }
                 

                List<string> _SendDataList = new List<string>();
                if (_ExportSelectModel.ReportFilter.IsShowReport)
                {
                    _SendDataList.AddRange(_DataList); 
                    for (int i = _SendDataList.Count; i < _StringBindStartIndex; i++)
                    {
                        _SendDataList.Add("");
                    }
                    _SendDataList.Add(_ExportSelectModel.ReportFilter.GetDateRange()); 
                    foreach (string _ItemColumn in aReportColumns)
                    {
                        _SendDataList.Add(_StringReferenceHandle.GetReference(_ExportHelper.ShortGuides_GetText(_DBKey, aModel, _ItemColumn)));
                    }
                }
                // A fresh list per call, independent of the cached group prefix.
                _BufferCollection.Add(_DataList);
            }
            catch (Exception exc)
            {
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }

        /// <summary>
        /// Creates the string reference holder and the row queue, then starts the writer thread.
        /// Called only from the constructor, after all other fields are set.
        /// </summary>
        private void Initialize(ExportSelectModel aModel)
        {
            try
            {
                _StringReferenceHandle = new StringReference();
                // Must exist before the thread starts, because ExportData calls Take on it as soon
                // as it has opened the file.
                _BufferCollection = new BlockingCollection<List<string>>();

                // Guards against starting a second writer on the same queue; two consumers would
                // split the rows between them.
                if (_ReadThread == null)
                {
                    _ReadThread = new Thread(ExportData);
                    _ReadThread.IsBackground = true;
                    _ReadThread.Start();
                }
            }
            catch (Exception exc)
            {
                // Errors here are only logged and the constructor still returns. Without a running
                // writer, ToAccountExport's wait ends only through cancellation or the task's
                // complete flag.
                ServiceLocator.GetLogParent().Print.Error(exc);
            }
        }
    }
}
