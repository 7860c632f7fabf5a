/*
 * Exports the selected ad groups to a CSV file, optionally with their keywords and ideas and with
 * report metrics. Rows pass from producer to consumer through a blocking queue. The constructor
 * opens a connection and starts a background writer thread, which creates the target file and
 * writes each queued row through a CsvWriter until it takes a null sentinel. ToGroupExport runs
 * the producer on the caller's thread: it queues a title row, queries groups in batches, and for
 * each group queues the group row followed by its keyword rows and idea rows. Child rows copy the
 * latest group row as a prefix held in a shared buffer. Report rows are padded so the metrics sit
 * under the report headers, and cancellation is shared through the task command.
 */
using Bootstrap2;
using CsvHelper;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Threading;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// One instance serves one export. Construction already starts the writer and creates the file,
    /// and only a null sentinel from ToGroupExport lets the writer close it normally.
    /// </summary>
    public class GroupExportCsv
    {
        /// <summary>
        /// Shared with the writer thread: the producer stops when IsCancel is set, the writer sets
        /// IsCancel when writing fails, and ReportValue receives progress for each group.
        /// </summary>
        private TaskCommand _TaskCommand;
        /// <summary>
        /// Export options read throughout: FilePath for the writer, ExportType for the column sets,
        /// NeedID and NeedChild for row shape, and ReportFilter for the report block and the date
        /// range.
        /// </summary>
        private ExportSelectModel _ExportSelectData;
        private DBKey _DBKey;
        /// <summary>
        /// Group ids to export. Null or empty produces a file holding only the title row.
        /// </summary>
        private List<long> _SelectedUuids;
        /// <summary>
        /// Connection for the export's key, used to build every group, keyword and idea command.
        /// </summary>
        private DbConnection _Conn;
        /// <summary>
        /// 列映射中数据数量
        /// </summary>
        private int _DataCount;
        /// <summary>
        /// Turns a model and a column name into the text of one cell.
        /// </summary>
        private ExportHelper _helper = new ExportHelper();

        /// <summary>
        /// Set true by the writer only after its writers are disposed, and reset to false when an
        /// export starts. ToGroupExport polls it to know the file is complete.
        /// </summary>
        private bool _Is_Export_Success;
        /// <summary>
        /// Rows reach the writer in the order they were added. A null entry is the end-of-data
        /// signal that makes the writer leave its loop.
        /// </summary>
        private BlockingCollection<List<string>> _DataQueue;
        /// <summary>
        /// Holds the most recently built row for each level. The group entry is the prefix that
        /// keyword and idea rows copy, so a group row must be built before any of its children.
        /// </summary>
        private ConcurrentDictionary<EDataType, List<string>> _BufferDic = new ConcurrentDictionary<EDataType, List<string>>();
        /// <summary>
        /// Cell texts from column lookups and level labels pass through GetReference on this before
        /// being queued; IDs, date ranges and padding blanks do not.
        /// </summary>
        private StringReference _StringArray;
        /// <summary>
        /// Caches the level label for each data type, filled lazily on the first row of that type.
        /// </summary>
        private ConcurrentDictionary<EDataType, string> _LevelTextDic = new ConcurrentDictionary<EDataType, string>();
        /// <summary>
        /// Created once in init as a background thread, so it does not keep the process alive if
        /// the export never finishes.
        /// </summary>
        private Thread _WriteThread;

        /// <summary>
        /// Stores the inputs, opens the connection and then calls init, so the file at FilePath is
        /// created as soon as the object exists.
        /// </summary>
        public GroupExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            this._DBKey = aKey;
            this._ExportSelectData = aData;
            this._TaskCommand = aComm;
            this._SelectedUuids = aSelectedUuid;
            this._Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
            init(aData);
        }

        /// <summary>
        /// Consumer loop on the background thread. It writes queued rows in order and reports
        /// either success or cancellation when it ends.
        /// </summary>
        private void QueueWriteThread()
        {
            try
            {
                // FileMode.Create creates the file or truncates an existing one. The three nested
                // usings flush and close everything before the success flag is set.
                using(FileStream aFs = new FileStream(_ExportSelectData.FilePath,FileMode.Create))
                using (StreamWriter sw = new StreamWriter(aFs, System.Text.Encoding.Default))
                using (CsvWriter csv = new CsvWriter(sw))
                {
                    while (true)
                    {
                        // Take blocks until the producer adds a row, so the thread waits without
                        // spinning while the database is read.
                        List<string> row = _DataQueue.Take();
                        if (row == null)
                        {
                            break;
                        }

                        // Each string becomes one CSV field, and NextRecord ends the line. Rows of
                        // different lengths therefore give lines of different lengths; nothing
                        // here pads them.
                        for (int i = 0; i < row.Count; ++i)
                        {
                            csv.WriteField(row[i]);
                        }
                        csv.NextRecord(); 
                    }
                }
                // Reached only after the sentinel and a clean dispose. ToGroupExport is waiting
                // for this flag.
                _Is_Export_Success = true;
                
            }
            catch (System.Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Setting IsCancel makes the producer stop at its next check. It also makes
                // ToGroupExport return false instead of waiting forever for a success flag that
                // will never be set.
                _TaskCommand.IsCancel = true;
            }
        }

        /// <summary>
        /// Runs the whole export synchronously. It returns true only if the producer finished
        /// without error and the writer completed the file with no cancellation.
        /// </summary>
        public bool ToGroupExport()
        {
            try
            {
                bool result = false;
                _Is_Export_Success = false;
                // Produces all rows on this thread while the writer consumes them at the same
                // time.
                result = ExcelGroupExportInternal();
                // The sentinel is added even when the producer failed or was cancelled, so the
                // writer always reaches the point where it closes the file.
                _DataQueue.Add(null);

                // Waits until the writer reports completion, sleeping 1 ms and calling
                // DoEventHelper.DoEvent between checks. It gives up with false as soon as the task
                // is cancelled or marked complete.
                while (!_Is_Export_Success)
                {
                    if(_TaskCommand.IsCancel || _TaskCommand.IsComplate)
                    {
                        return false;
                    }
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                // A cancel that arrives just as the writer finishes still turns the result into
                // false.
                if(_TaskCommand.IsCancel)
                {
                    return false;
                }

                return result;                
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Producer: builds the column lists and the title row, then reads groups batch by batch
        /// and turns each group and its children into rows. It returns false on a cancel before the
        /// queries or on an exception. A cancel during reading only ends the readers early, and the
        /// method still returns true.
        /// </summary>
        private bool ExcelGroupExportInternal()
        {
            try
            {
                if (_TaskCommand.IsCancel)
                {
                    return false;
                }
                // Progress is counted per group, against the number of selected ids.
                int _TaskTotalCount = _SelectedUuids.Count;
                int _TaskCurrentCount = 0;

                // The plan-name column always leads the group columns, whatever the export type.
                List<string> groupColumn = new List<string>
                {
                    ExportColumnConfig._plan_name
                };
                List<string> keywordColumn = new List<string>();
                List<string> ideaColumn = new List<string>();
                List<string> reportColumn = new List<string>();

                // Basic and All choose different configured column sets. Any other type leaves the
                // keyword and idea lists empty and the group list holding only the plan name.
                switch (_ExportSelectData.ExportType)
                {
                    case EExportSelectType.Basic:
                        groupColumn.AddRange(ExportColumnConfig.Group_Basic);
                        keywordColumn.AddRange(ExportColumnConfig.Keyword_Basic);
                        ideaColumn.AddRange(ExportColumnConfig.Idea_Basic);
                        break;
                    case EExportSelectType.All:
                        groupColumn.AddRange(ExportColumnConfig.Group_All);
                        keywordColumn.AddRange(ExportColumnConfig.Keyword_All);
                        ideaColumn.AddRange(ExportColumnConfig.Idea_All);
                        break;
                }

                // Title layout: level label, optional ID, group titles, then keyword and idea
                // titles when children are included, then the report block. Data rows fill cells
                // in the same order.
                List<string> titleRow = new List<string>();
                titleRow.Add(ExportColumnConfig._BindDataType);
                if (_ExportSelectData.NeedID)
                {
                    titleRow.Add(ExportColumnConfig._ID);
                }
                foreach (string item in groupColumn)
                {
                    titleRow.Add(ExportColumnSource.GroupColumn[item].Title);
                }
                if (_ExportSelectData.NeedChild)
                {
                    foreach (string item in keywordColumn)
                    {
                        titleRow.Add(ExportColumnSource.KeywordColumn[item].Title);
                    }
                    foreach (string item in ideaColumn)
                    {
                        titleRow.Add(ExportColumnSource.IdeaColumn[item].Title);
                    }
                }

                if (_ExportSelectData.ReportFilter.IsShowReport)
                {
                    // Taken before the report headers are added, so it counts the non-report
                    // headers only. With NeedID, 3 group, 2 keyword and 2 idea columns it is
                    // 1+1+3+2+2 = 9, and the date-range header lands at index 9.
                    _DataCount = titleRow.Count;
                    reportColumn.AddRange(ExportColumnConfig.Report_Full);
                    titleRow.Add(ExportColumnConfig._ReportDateRange);
                    foreach (string item in reportColumn)
                    {
                        titleRow.Add(ExportColumnSource.ReportColumn[item].Title);
                    }
                }
                // Queued before any query, so it becomes the first line of the file.
                _DataQueue.Add(titleRow);


                if (_TaskCommand.IsCancel)
                {
                    return false;
                }

                // Fixed columns identifying the group, its name and its plan come first, followed
                // by the configured group columns.
                List<SqlColumn> _GroupSelectColumn = new List<SqlColumn>();
                _GroupSelectColumn.Add(new SqlColumn { ColumnName = ExportColumnConfig._group_id, TableName = JW_Group.TableName });
                _GroupSelectColumn.Add(new SqlColumn { ColumnName = JW_Group.Name, TableName = JW_Group.TableName });
                _GroupSelectColumn.Add(new SqlColumn { ColumnName = JW_Group.PlanUUID, TableName = JW_Group.TableName });
                _GroupSelectColumn.Add(new SqlColumn { ColumnName = JW_Group.ID, TableName = JW_Group.TableName });

                foreach (string col in groupColumn)
                {
                    // The plan name is not requested as a group-table column. It is read from the
                    // reader under its own name further down.
                    if (col == ExportColumnConfig._plan_name)
                    {
                        continue;
                    }
                    _GroupSelectColumn.Add(new SqlColumn { ColumnName = col, TableName = JW_Group.TableName });
                }                

                // Returns true after only the title row has been queued, so the file ends up with
                // just its header.
                if (_SelectedUuids == null || _SelectedUuids.Count == 0)
                {
                    return true;
                }

                // Ids are handled in batches of EditorConfig.TaskCount, with one query per batch
                // using a contain condition on the group id.
                foreach (List<long> _ids in TaskSplitHelper<long>.SplitCollectionsByPer(_SelectedUuids, EditorConfig.TaskCount))
                {                    
                    List<SqlWhere> _GroupWhereList = new List<SqlWhere>();
                    SqlWhere _GroupContainWhere = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, ExportColumnConfig._group_id, _ids);
                    _GroupWhereList.Add(_GroupContainWhere);

                    DbCommand _GroupCommand = null;
                    // With reports shown, the command takes the filter's dates and device type,
                    // and the report metric columns are read from the reader only in this mode.
                    if (_ExportSelectData.ReportFilter.IsShowReport)
                    {
                        _GroupCommand = DalFactory.EditorDB.Group.GetSelectFullCommand(_Conn,
                            _ExportSelectData.ReportFilter.StartDate, _ExportSelectData.ReportFilter.EndDate,
                            _ExportSelectData.ReportFilter.DeviceType, _GroupWhereList, null, null,
                            _GroupSelectColumn.ToArray());
                    }
                    else
                    {
                        _GroupCommand = DalFactory.EditorDB.Group.GetSelectUnionCommand(_Conn,
                            _GroupWhereList, null, null, _GroupSelectColumn.ToArray());
                    }
                    // The callback reads group rows one at a time. Each group's keyword and idea
                    // queries run inside it, on the same connection, before the next group is
                    // read.
                    BGroup.GetDataReader(_GroupCommand, (_GroupReader) =>
                    {
                        while (_GroupReader.Read())
                        {
                            // Returning ends only this reader callback. The next batch's reader
                            // stops at its first row for the same reason, so no more rows are
                            // produced.
                            if (_TaskCommand.IsCancel)
                            {
                                return;
                            }
                            MGroup _Group = new MGroup();
                            BGroup.ReaderToModel(_GroupReader, _Group, _GroupSelectColumn.ToArray());
                            // PName comes from the result column named by _plan_name.
                            _Group.PName = _GroupReader[ExportColumnConfig._plan_name].ToString();
                            if (_ExportSelectData.ReportFilter.IsShowReport)
                            {
                                Object aData = null;
                                aData = _GroupReader[ExportColumnConfig._r_ctr];
                                // A DBNull leaves the metric at its default. Impression and click
                                // are unboxed with a direct cast, so those columns must hold a
                                // long; otherwise an InvalidCastException ends the export through
                                // the outer catch.
                                if (aData != DBNull.Value)
                                {
                                    _Group.RCtr = Pro.Common.MyConvert.ToDouble(aData);
                                }
                                aData = _GroupReader[ExportColumnConfig._r_impression];
                                if (aData != DBNull.Value)
                                {
                                    _Group.RImpression = (long)aData;
                                }
                                aData = _GroupReader[ExportColumnConfig._r_click];
                                if (aData != DBNull.Value)
                                {
                                    _Group.RClick = (long)aData;
                                }
                                aData = _GroupReader[ExportColumnConfig._r_cpc];
                                if (aData != DBNull.Value)
                                {
                                    _Group.RCpc = Pro.Common.MyConvert.ToDouble(aData);
                                }
                                aData = _GroupReader[ExportColumnConfig._r_cost];
                                if (aData != DBNull.Value)
                                {
                                    _Group.RCost = Pro.Common.MyConvert.ToDouble(aData);
                                }
                            }
                            // The group row is queued and stored as the prefix before its children
                            // are queried, so every keyword and idea row below copies this group's
                            // cells.
                            excelGroupExportInternal(_Group, groupColumn, reportColumn);
                            if (_ExportSelectData.NeedChild)
                            {
                                // Keyword columns are the parent group uuid, the word, then the
                                // configured keyword columns, and rows are filtered to the current
                                // group's UUID.
                                List<SqlColumn> _KeywordSelectColumn = new List<SqlColumn>();
                                _KeywordSelectColumn.Add(new SqlColumn { ColumnName = ExportColumnConfig._idea_group_uuid, TableName = JW_Keyword.TableName });
                                _KeywordSelectColumn.Add(new SqlColumn { ColumnName = JW_Keyword.Word, TableName = JW_Keyword.TableName });                               

                                foreach (string col in keywordColumn)
                                {
                                    _KeywordSelectColumn.Add(new SqlColumn { ColumnName = col, TableName = JW_Keyword.TableName });
                                }
                                List<SqlWhere> _KeywordWhereList = new List<SqlWhere>();
                                SqlWhere _KeywordEqualWhere = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And, ExportColumnConfig._idea_group_uuid, _Group.UUID);
                                _KeywordWhereList.Add(_KeywordEqualWhere);
                                DbCommand _KeywordCommand = null;
                                if (_ExportSelectData.ReportFilter.IsShowReport)
                                {
                                    _KeywordCommand = DalFactory.EditorDB.Keyword.GetSelectFullCommand(_Conn,
                                        _ExportSelectData.ReportFilter.StartDate, _ExportSelectData.ReportFilter.EndDate,
                                        _ExportSelectData.ReportFilter.DeviceType, _KeywordWhereList, null, null,
                                        _KeywordSelectColumn.ToArray());
                                }
                                else
                                {
                                    _KeywordCommand = DalFactory.EditorDB.Keyword.GetSelectCommand(_Conn,
                                        _KeywordWhereList, null, null, _KeywordSelectColumn.ToArray());
                                }
                                BKeyword.GetDataReader(_KeywordCommand, (_KeywordReader) =>
                                {
                                    while (_KeywordReader.Read())
                                    {
                                        // This ends only keyword reading. Traced through: the idea
                                        // reader then stops at its first row, progress is counted,
                                        // and the group loop returns at its own check.
                                        if (_TaskCommand.IsCancel)
                                        {
                                            return;
                                        }
                                        MKeyword _Keyword = new MKeyword();
                                        BKeyword.ReaderToModel(_KeywordReader, _Keyword, _KeywordSelectColumn.ToArray());

                                        if (_ExportSelectData.ReportFilter.IsShowReport)
                                        {
                                            Object aData = null;
                                            aData = _KeywordReader[ExportColumnConfig._r_ctr];
                                            if (aData != DBNull.Value)
                                            {
                                                _Keyword.RCtr = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                            aData = _KeywordReader[ExportColumnConfig._r_impression];
                                            if (aData != DBNull.Value)
                                            {
                                                _Keyword.RImpression = (long)aData;
                                            }
                                            aData = _KeywordReader[ExportColumnConfig._r_click];
                                            if (aData != DBNull.Value)
                                            {
                                                _Keyword.RClick = (long)aData;
                                            }
                                            aData = _KeywordReader[ExportColumnConfig._r_cpc];
                                            if (aData != DBNull.Value)
                                            {
                                                _Keyword.RCpc = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                            aData = _KeywordReader[ExportColumnConfig._r_cost];
                                            if (aData != DBNull.Value)
                                            {
                                                _Keyword.RCost = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                            aData = _KeywordReader[ExportColumnConfig._r_cost];
                                            if (aData != DBNull.Value)
                                            {
                                                _Keyword.RCost = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                            // Keywords also carry average position and mobile
                                            // average position, read the same way as the other
                                            // metrics.
                                            aData = _KeywordReader[ExportColumnConfig._r_avg_position];
                                            if (aData != DBNull.Value)
                                            {
                                                _Keyword.RAvgPosition = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                            aData = _KeywordReader[ExportColumnConfig._r_mobile_avg_position];
                                            if (aData != DBNull.Value)
                                            {
                                                _Keyword.RMobileAvgPosition = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                        }
                                        excelKeywordExportInternal(_Keyword, keywordColumn, reportColumn);
                                    }
                                });

                                // Adds one empty cell per keyword column to the shared group
                                // prefix, so idea rows that copy it put their fields under the
                                // idea titles. Example: a prefix [label, id, plan, g1] plus 2
                                // blanks becomes 6 cells, and idea fields start at index 6.
                                foreach (string col in keywordColumn)
                                {
                                    _BufferDic[EDataType.Group].Add("");
                                }

                                // Idea query, built the same way as the keyword query and filtered
                                // to the same group UUID.
                                List<SqlColumn> _IdeaSelectColumn = new List<SqlColumn>();
                                _IdeaSelectColumn.Add(new SqlColumn { ColumnName = ExportColumnConfig._idea_group_uuid, TableName = JW_Idea.TableName });
                                _IdeaSelectColumn.Add(new SqlColumn { ColumnName = JW_Idea.Title, TableName = JW_Idea.TableName });
                                foreach (string col in ideaColumn)
                                {
                                    _IdeaSelectColumn.Add(new SqlColumn { ColumnName = col, TableName = JW_Idea.TableName });
                                }
                                List<SqlWhere> _IdeaWhereList = new List<SqlWhere>();
                                SqlWhere _IdeaEqualWhere = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And, ExportColumnConfig._idea_group_uuid, _Group.UUID);
                                _IdeaWhereList.Add(_IdeaEqualWhere);
                                DbCommand _IdeaCommand = null;
                                if (_ExportSelectData.ReportFilter.IsShowReport)
                                {
                                    _IdeaCommand = DalFactory.EditorDB.Idea.GetSelectFullCommand(_Conn,
                                        _ExportSelectData.ReportFilter.StartDate, _ExportSelectData.ReportFilter.EndDate,
                                        _ExportSelectData.ReportFilter.DeviceType, _IdeaWhereList, null, null,
                                        _IdeaSelectColumn.ToArray());
                                }
                                else
                                {
                                    _IdeaCommand = DalFactory.EditorDB.Idea.GetSelectCommand(_Conn,
                                        _IdeaWhereList, null, null, _IdeaSelectColumn.ToArray());
                                }
                                BIdea.GetDataReader(_IdeaCommand, (_IdeaReader) =>
                                {
                                    while (_IdeaReader.Read())
                                    {
                                        if (_TaskCommand.IsCancel)
                                        {
                                            return;
                                        }
                                        MIdea _Idea = new MIdea();
                                        BIdea.ReaderToModel(_IdeaReader, _Idea, _IdeaSelectColumn.ToArray());

                                        // Idea report rows have no average-position metrics.
                                        if (_ExportSelectData.ReportFilter.IsShowReport)
                                        {
                                            Object aData = null;
                                            aData = _IdeaReader[ExportColumnConfig._r_ctr];
                                            if (aData != DBNull.Value)
                                            {
                                                _Idea.RCtr = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                            aData = _IdeaReader[ExportColumnConfig._r_impression];
                                            if (aData != DBNull.Value)
                                            {
                                                _Idea.RImpression = (long)aData;
                                            }
                                            aData = _IdeaReader[ExportColumnConfig._r_click];
                                            if (aData != DBNull.Value)
                                            {
                                                _Idea.RClick = (long)aData;
                                            }
                                            aData = _IdeaReader[ExportColumnConfig._r_cpc];
                                            if (aData != DBNull.Value)
                                            {
                                                _Idea.RCpc = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                            aData = _IdeaReader[ExportColumnConfig._r_cost];
                                            if (aData != DBNull.Value)
                                            {
                                                _Idea.RCost = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                            aData = _IdeaReader[ExportColumnConfig._r_cost];
                                            if (aData != DBNull.Value)
                                            {
                                                _Idea.RCost = Pro.Common.MyConvert.ToDouble(aData);
                                            }
                                        }
                                        excelIdeaExportInternal(_Idea, ideaColumn, reportColumn);
                                    }
                                });
                            }
                            // A group is counted only after its keywords and ideas have been
                            // processed.
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            _TaskCommand.ReportValue(_TaskCurrentCount, _TaskTotalCount);


                        }
                    });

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
        /// Builds the group row from the label, the optional ID and the group columns, then stores
        /// it as the prefix for child rows. It queues either that row or its padded report version.
        /// Any error is logged and the row is skipped.
        /// </summary>
        private void excelGroupExportInternal(MGroup aData, List<string> aGroupColumn, List<string> aReportColumn)
        {
            try
            {
                if (aData == null)
                {
                    return;
                }
                List<string> _RowData = new List<string>();
                if(!_LevelTextDic.ContainsKey(EDataType.Group))
                {
                    _LevelTextDic[EDataType.Group] = AttachBinderDataExtension.GetAttachBinderData(EDataType.Group);
                }
                _RowData.Add(_StringArray.GetReference(_LevelTextDic[EDataType.Group]));
                if (_ExportSelectData.NeedID)
                {
                    _RowData.Add(aData.ID.ToString());
                }
                foreach (string col in aGroupColumn)
                {
                    _RowData.Add(_StringArray.GetReference(_helper.Group_GetText(_DBKey, aData, col)));
                }
                // Replaces the prefix with this group's list, so children of an earlier group
                // cannot carry its values.
                _BufferDic[EDataType.Group] = _RowData;
                List<string>  tmpRow2 = new List<string>();
                if (_ExportSelectData.ReportFilter.IsShowReport)
                {
                    // Report row: a copy padded with empty cells up to _DataCount, then the date
                    // range, then the metric values. For example, 5 cells with _DataCount 9 get 4
                    // blanks, so the date range lands at index 9.
                    tmpRow2.AddRange(_RowData);
                    for (int i = tmpRow2.Count; i < _DataCount; i++)//补齐空白列，对其报告数据。
                    {
                        tmpRow2.Add("");
                    }
                    tmpRow2.Add(_ExportSelectData.ReportFilter.GetDateRange());
                    foreach (string col in aReportColumn)
                    {
                        tmpRow2.Add(_StringArray.GetReference(_helper.Group_GetText(_DBKey, aData, col)));
                    }
                }

                if(_ExportSelectData.ReportFilter.IsShowReport)
                {
                   _DataQueue.Add(tmpRow2);
                }
                else
                {
                   _DataQueue.Add(_RowData);
                }
                
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Builds an idea row by copying the current group prefix, overwriting its first cells and
        /// appending the idea columns. Without a group prefix in _BufferDic the indexer throws, and
        /// the catch logs the error and drops the row.
        /// </summary>
        private void excelIdeaExportInternal(MIdea aData, List<string> aIdeaColumn, List<string> aReportColumn)
        {
            try
            {
                if (aData == null)
                {
                    return;
                }
                List<string> _RowData = new List<string>();
                _RowData.AddRange(_BufferDic[EDataType.Group]);
                if (!_LevelTextDic.ContainsKey(EDataType.Idea))
                {
                    _LevelTextDic[EDataType.Idea] = AttachBinderDataExtension.GetAttachBinderData(EDataType.Idea);
                }
                // Cell 0 becomes the idea label. With NeedID, cell 1, which held the group's ID,
                // becomes the idea's ID. The other group cells stay, so each idea line repeats its
                // group's values.
                _RowData[0] = _StringArray.GetReference(_LevelTextDic[EDataType.Idea]);
                if (_ExportSelectData.NeedID)
                {
                    _RowData[1] = aData.ID.ToString();
                }
                foreach (string col in aIdeaColumn)
                {
                    _RowData.Add(_StringArray.GetReference(_helper.Idea_GetText(_DBKey, aData, col)));
                }
                List<string> tmpRow2 = new List<string>();
                if (_ExportSelectData.ReportFilter.IsShowReport)
                {
                    tmpRow2.AddRange(_RowData);
                    for (int i = tmpRow2.Count; i < _DataCount; i++)//补齐空白列，对其报告数据。
                    {
                        tmpRow2.Add("");
                    }
                    // Each report row carries the filter's date range under the date-range header.
                    tmpRow2.Add(_ExportSelectData.ReportFilter.GetDateRange());
                    foreach (string col in aReportColumn)
                    {
                        tmpRow2.Add(_StringArray.GetReference(_helper.Idea_GetText(_DBKey, aData, col)));
                    }
                }
                if (_ExportSelectData.ReportFilter.IsShowReport)
                {
                    _DataQueue.Add(tmpRow2);
                }
                else
                {
                    _DataQueue.Add(_RowData);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Same pattern as the idea builder, except keyword columns follow the unpadded group
        /// prefix directly, because keyword titles come right after the group titles.
        /// </summary>
        private void excelKeywordExportInternal(MKeyword aData, List<string> aKeywordColumn, List<string> aReportColumn)
        {
            try
            {
                if (aData == null)
                {
                    return;
                }
                List<string> _RowData = new List<string>();
                _RowData.AddRange(_BufferDic[EDataType.Group]);
                if (!_LevelTextDic.ContainsKey(EDataType.Keyword))
                {
                    _LevelTextDic[EDataType.Keyword] = AttachBinderDataExtension.GetAttachBinderData(EDataType.Keyword);
                }
                // Overwrites the label cell and, with NeedID, the ID cell, leaving the group's
                // other cells in place.
                _RowData[0] = _StringArray.GetReference(_LevelTextDic[EDataType.Keyword]);
                if (_ExportSelectData.NeedID)
                {
                    _RowData[1] = aData.ID.ToString();
                }
                foreach (string col in aKeywordColumn)
                {
                    _RowData.Add(_StringArray.GetReference(_helper.Keyword_GetText(_DBKey, aData, col)));
                }
                List<string> tmpRow2 = new List<string>();
                if (_ExportSelectData.ReportFilter.IsShowReport)
                {
                    tmpRow2.AddRange(_RowData);
                    for (int i = tmpRow2.Count; i < _DataCount; i++)//补齐空白列，对其报告数据。
                    {
                        tmpRow2.Add("");
                    }
                    tmpRow2.Add(_ExportSelectData.ReportFilter.GetDateRange());
                    foreach (string col in aReportColumn)
                    {
                        tmpRow2.Add(_StringArray.GetReference(_helper.Keyword_GetText(_DBKey, aData, col)));
                    }
                }
                if (_ExportSelectData.ReportFilter.IsShowReport)
                {
                    _DataQueue.Add(tmpRow2);
                }
                else
                {
                    _DataQueue.Add(_RowData);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// Builds a plan-level row the way the group row is built and stores it as the plan prefix
        /// in _BufferDic. It queues either that row or its padded report version.
        /// </summary>
        private void excelPlanExportInternal(MPlan aData, List<string> aPlanColumn, List<string> aReportColumn)
        {
            try
            {
                if(aData==null)
                {
                    return;
                }
                List<string> _RowData = new List<string>();

                if (!_LevelTextDic.ContainsKey(EDataType.Plan))
                {
                    _LevelTextDic[EDataType.Plan] = AttachBinderDataExtension.GetAttachBinderData(EDataType.Plan);
                }
                _RowData.Add(_StringArray.GetReference(_LevelTextDic[EDataType.Plan]));
                if (_ExportSelectData.NeedID)
                {
                    _RowData.Add(aData.ID.ToString());
                }
                foreach (string col in aPlanColumn)
                {
                    _RowData.Add(_StringArray.GetReference(_helper.Plan_GetText(_DBKey, aData, col)));
                }
                _BufferDic[EDataType.Plan] = _RowData;

                List<string> tmpRow2 = new List<string>();
                if (_ExportSelectData.ReportFilter.IsShowReport)
                {
                    tmpRow2.AddRange(_RowData);
                    for (int i = tmpRow2.Count; i < _DataCount; i++)//补齐空白列，对其报告数据。
                    {
                        tmpRow2.Add("");
                    }
                    tmpRow2.Add(_ExportSelectData.ReportFilter.GetDateRange());
                    foreach (string col in aReportColumn)
                    {
                        tmpRow2.Add(_StringArray.GetReference(_helper.Plan_GetText(_DBKey, aData, col)));
                    }
                }
                if (_ExportSelectData.ReportFilter.IsShowReport)
                {
                    _DataQueue.Add(tmpRow2);
                }
                else
                {
                    _DataQueue.Add(_RowData);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
       

        /// <summary>
        /// Creates the string holder and the row queue before starting the writer, because the
        /// thread begins taking from the queue at once.
        /// </summary>
        private void init(ExportSelectModel aData)
        {
            try
            {
                _StringArray = new StringReference();
                _DataQueue = new BlockingCollection<List<string>>();
                // The field is null on the first call, so the check keeps a later call from
                // starting a second writer.
                if (_WriteThread == null)
                {
                    _WriteThread = new Thread(QueueWriteThread);
                    _WriteThread.IsBackground = true;
                    _WriteThread.Start();
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
