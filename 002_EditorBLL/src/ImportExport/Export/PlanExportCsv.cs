/*
 * Exports the selected plans to one CSV file, optionally with their groups, keywords and ideas and
 * with report figures, as a flat table whose rows nest by level. The constructor opens a
 * connection, and Init starts a background writer thread that waits on DataQueue. ToPlanExport
 * then runs ExportToCsv on the caller's thread. ExportToCsv queries the database and queues one
 * List<string> per row, and the writer turns each list into a CSV record. A null list queued after
 * the last row stops the writer, which then sets IsAllInReport, the flag ToPlanExport polls before
 * returning. Each child row starts as a copy of its parent's row cached in DataCache, so a plan
 * row must be built before its group rows, and a group row before that group's keyword and idea
 * rows.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

using Bootstrap2;

using CsvHelper;

using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Export;
using Editor.Domain.Common.StringCache;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

using Pro.Common;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// Each instance serves a single export. The writer thread is started once in the constructor
    /// and exits at the first null it takes from DataQueue. Task carries cancellation: the writer
    /// sets IsCancel when it fails, and the query loops and the wait in ToPlanExport read it.
    /// </summary>
    public class PlanExportCsv
    {
        /// <summary>
        ///  任务执行器
        /// </summary>
        private TaskCommand Task;

        /// <summary>
        /// 导出数据选定类
        /// </summary>
        private ExportSelectModel ExportData;

        /// <summary>
        /// 计划设置相关
        /// </summary>
        private DBKey Key;

        /// <summary>
        /// 选定的UUID列表
        /// </summary>
        private List<long> SelectUUID;

        /// <summary>
        /// 连接
        /// </summary>
        private DbConnection Conn;

        /// <summary>
        /// Index of the date cell that starts the report part of every row. ExportToCsv sets it to
        /// the header length just before the report headers are added, and each Add*Column method
        /// pads its row with empty cells up to it. Example: indent, ID, two plan, three group, two
        /// keyword and two idea columns give 11, so the date sits at index 11 for plan, group,
        /// keyword and idea rows alike.
        /// </summary>
        private int ReportColumnStart = 0;

        /// <summary>
        /// Called with a model and a column name to get a cell's text, for both the configured
        /// columns and the report columns of each level.
        /// </summary>
        private ExportHelper Helper = new ExportHelper();

        /// <summary>
        /// 是否全部列入到Report中
        /// </summary>
        private bool IsAllInReport = false;

        /// <summary>
        /// 数据队列缓存
        /// </summary>
        private ConcurrentDictionary<EDataType, List<string>> DataCache = new ConcurrentDictionary<EDataType, List<string>>();

        /// <summary>
        /// 字符串缓存类
        /// </summary>
        private StringReference StringCache;

        /// <summary>
        /// 缓存缩进信息
        /// </summary>
        private ConcurrentDictionary<EDataType, string> IndentDictionary = new ConcurrentDictionary<EDataType, string>();

        /// <summary>
        /// 队列
        /// </summary>
        private BlockingCollection<List<string>> DataQueue;

        /// <summary>
        /// 写工作线程
        /// </summary>
        private Thread WriteThread;
        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        public PlanExportCsv(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, ExportSelectModel aData)
        {
            this.Key = aKey;
            ExportData = aData;

            Task = aComm;
            SelectUUID = aSelectedUuid;
            // This connection is used for the group, keyword and idea commands built in
            // ExportToCsv; the plan query goes through BPlan with Key instead.
            Conn = DalFactory.DBManager.DBConn.GetConn(aKey);

            // Init starts the writer here, so it is already blocked on DataQueue before
            // ToPlanExport queues anything. The output file is created or emptied as soon as that
            // thread runs, even if ToPlanExport is never called.
            Init(aData);
        }

        /// <summary>
        /// 写出文档的代码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteThreadFun()
        {
            try
            {
                // FileMode.Create makes a new file or empties an existing one at
                // ExportData.FilePath. The file stays open until the null end marker arrives.
                using (FileStream fs = new FileStream(ExportData.FilePath, FileMode.Create))
                {
                    // Encoding.Default depends on the runtime and the system settings, so the
                    // bytes written for non-ASCII text, such as the Chinese header titles, follow
                    // that choice.
                    using (StreamWriter _StreamWriter = new StreamWriter(fs, Encoding.Default))
                    {
                        // No configuration is passed to CsvWriter, so its defaults decide quoting
                        // and delimiters for each field.
                        using (CsvWriter writer = new CsvWriter(_StreamWriter))
                        {
                            while (true)
                            {
                                // Take blocks until the producer adds a row, so the thread waits
                                // without polling while ExportToCsv runs its queries.
                                // CompleteAdding is never called; the null list is the only thing
                                // that ends the loop.
                                List<string> TempList = DataQueue.Take();
                                // Null is the end marker that ToPlanExport queues after
                                // ExportToCsv returns. Data rows are never null, because every
                                // Add*Column method queues a list it has just built.
                                if (TempList == null)
                                {
                                    break;
                                }
                                // Each list becomes one record, with its fields in list order.
                                // Rows are not padded to the header width, so without report
                                // columns, plan and group rows have fewer fields than the header.
                                for (int i = 0; i < TempList.Count; i++)
                                {
                                    writer.WriteField(TempList[i]);
                                }
                                writer.NextRecord();
                            }
                        }
                    }
                }
                // This is set only after the using blocks have disposed the CSV writer, the stream
                // writer and the file. The file is therefore flushed and closed by the time
                // ToPlanExport sees the flag.
                IsAllInReport = true;
            }
            catch (Exception ex)
            {
                // Any I/O or CSV error is logged, and it sets Task.IsCancel. That stops
                // ExportToCsv's loops and makes the waiting ToPlanExport return false; rows still
                // in the queue are never taken.
                ServiceLocator.GetLogParent().Print.Error(ex);
                Task.IsCancel = true;
            }
        }

        /// <summary>
        /// (计划导出)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ToPlanExport()
        {
            try
            {
                // The flag is reset before any rows are produced, so only the writer finishing
                // after this point can end the wait below.
                IsAllInReport = false;
                bool SelectResult = false;
                // All queries and row building run here on the calling thread while the writer
                // drains DataQueue at the same time.
                SelectResult = ExportToCsv();

                // The end marker is queued whatever ExportToCsv returned, including an early
                // false. The writer therefore always leaves its loop and closes the file.
                DataQueue.Add(null);
                // 等待完成
                while (!IsAllInReport)
                {
                    // IsCancel covers a writer failure as well as an outside cancel. IsComplate is
                    // not set in this class. Either flag ends the wait with false, even if the
                    // writer has not finished the file yet.
                    if (Task.IsCancel || Task.IsComplate)
                    {
                        return false;
                    }
                    // Polls every millisecond and calls DoEventHelper.DoEvent between checks,
                    // until the writer sets IsAllInReport.
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                // The writer may have finished while a cancel was set; in that case the export
                // still reports failure.
                if (Task.IsCancel)
                {
                    return false;
                }
                // True only when the queries succeeded and the file was closed. An empty selection
                // and a selection that matches no plans also count as success.
                return SelectResult;
            }
            catch(Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 查询并导出数据
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ExportToCsv()
        {
            try
            {
                if (Task.IsCancel)
                {
                    return false;
                }
                // The progress total is the number of selected UUIDs, and one step is reported per
                // plan found. If some UUIDs match no plan, the reported progress stops short of
                // the total.
                int Count = SelectUUID.Count;
                int Current = 0;
                List<string> PlanColumnList = new List<string>();
                List<string> GroupColumnList = new List<string>();
                List<string> KeywordColumnList = new List<string>();
                List<string> IdeaColumnList = new List<string>();
                List<string> ReportColumnList = new List<string>();
                // 获取列的配置
                switch (ExportData.ExportType)
                {
                    // Basic and All take their column sets from ExportColumnConfig. Any other
                    // ExportType leaves all four lists empty, so only the indent, ID and report
                    // columns are exported.
                    case EExportSelectType.Basic:
                        {
                            PlanColumnList.AddRange(ExportColumnConfig.Plan_Basic);
                            GroupColumnList.AddRange(ExportColumnConfig.Group_Basic);
                            KeywordColumnList.AddRange(ExportColumnConfig.Keyword_Basic);
                            IdeaColumnList.AddRange(ExportColumnConfig.Idea_Basic);
                            break;
                        }
                    case EExportSelectType.All:
                        {
                            PlanColumnList.AddRange(ExportColumnConfig.Plan_All);
                            GroupColumnList.AddRange(ExportColumnConfig.Group_All);
                            KeywordColumnList.AddRange(ExportColumnConfig.Keyword_All);
                            IdeaColumnList.AddRange(ExportColumnConfig.Idea_All);
                            break;
                        }
                }
                // 写入导出的列的标题信息
                List<string> HeadColumnList = new List<string>();
                // Column 0 of every row holds the level marker from IndentDictionary, under this
                // header.
                HeadColumnList.Add("行缩进");
                // 是否需要id
                if (ExportData.NeedID)
                {
                    // With NeedID, column 1 holds the ID of the row's own level. Each child row
                    // overwrites the ID copied from its parent there.
                    HeadColumnList.Add("ID");
                }
                // 推广计划中内容
                foreach (string column in PlanColumnList)
                {
                    // Titles are looked up in ExportColumnSource by the configured column name. A
                    // name missing there throws KeyNotFoundException, which the catch below turns
                    // into false before any header is queued.
                    HeadColumnList.Add(ExportColumnSource.PlanColumn[column].Title);
                }
                // 加入子级信息
                if (ExportData.NeedChild)
                {
                    // Headers follow the same order the row builders append cells in: plan, then
                    // group, then keyword, then idea columns. Changing one order without the other
                    // misaligns every row.
                    foreach (string column in GroupColumnList)
                    {
                        HeadColumnList.Add(ExportColumnSource.GroupColumn[column].Title);
                    }
                    foreach (string column in KeywordColumnList)
                    {
                        HeadColumnList.Add(ExportColumnSource.KeywordColumn[column].Title);
                    }
                    foreach (string column in IdeaColumnList)
                    {
                        HeadColumnList.Add(ExportColumnSource.IdeaColumn[column].Title);
                    }
                }

                // Report headers come after all level columns, so every level's report cells share
                // one set of columns.
                if (ExportData.ReportFilter.IsShowReport)
                {
                    // 加入统计信息
                    ReportColumnStart = HeadColumnList.Count;
                    // ReportColumnStart now holds the header length before the date column. The
                    // report columns are always Report_Full, whatever the ExportType.
                    ReportColumnList.AddRange(ExportColumnConfig.Report_Full);
                    // Each row fills this column with ReportFilter.GetDateRange.
                    HeadColumnList.Add("日期");
                    foreach (string column in ReportColumnList)
                    {
                        HeadColumnList.Add(ExportColumnSource.ReportColumn[column].Title);
                    }
                }

                // The header is queued before any query runs, so it is the file's first record
                // even when no data follows.
                DataQueue.Add(HeadColumnList);

                if (Task.IsCancel)
                {
                    return false;
                }

                // 开始查询计划
                ConcurrentDictionary<long, List<MGroup>> GroupModels = null;
                // 查询导出的计划----------
                // 查询的列
                List<SqlColumn> PlanSelectColumn = new List<SqlColumn>();
                // UUID lets group rows be matched to their plan through PlanUUID; ID fills the
                // NeedID column.
                PlanSelectColumn.Add(new SqlColumn() { ColumnName = "UUID", TableName = JW_Plan.TableName });
                PlanSelectColumn.Add(new SqlColumn() { ColumnName = "ID", TableName = JW_Plan.TableName });
                // 需要列出来的列
                foreach (string column in PlanColumnList)
                {
                    PlanSelectColumn.Add(new SqlColumn() { ColumnName = column, TableName = JW_Plan.TableName });
                }
                // 查询的计划列表
                List<MPlan> PlanModels = null;

                List<SqlWhere> PlanWhere = new List<SqlWhere>();

                // An empty selection ends here with success, so the file holds only the header.
                if (SelectUUID == null || SelectUUID.Count == 0)
                {
                    return true;
                }
                // Restricts the plan query to the selected UUIDs.
                SqlWhere _SpecWhere = DalFactory.EditorDB.Plan.GetWhereContain(ESqlConnectionSign.And, "UUID", SelectUUID);
                PlanWhere.Add(_SpecWhere);
                // In report mode GetListFull is also given ReportFilter for the report columns;
                // otherwise GetList loads the selected columns only.
                if (ExportData.ReportFilter.IsShowReport)
                {
                    PlanModels = BPlan.GetListFull(Key, PlanWhere, ExportData.ReportFilter, null, null, PlanSelectColumn.ToArray());
                }
                else
                {
                    PlanModels = BPlan.GetList(Key, PlanWhere, null, null, PlanSelectColumn.ToArray());
                }
                // With no matching plans the export succeeds and the file holds only the header.
                if (PlanModels == null || PlanModels.Count == 0)
                {
                    return true;
                }

                if (Task.IsCancel)
                {
                    return false;
                }

                // 查询组，关键词，创意

                if (ExportData.NeedChild)
                {
                    // All groups of all selected plans are loaded in one query and bucketed by
                    // PlanUUID. Keywords and ideas are queried later, once per group.
                    GroupModels = null;
                    // 查询的列
                    List<SqlColumn> GroupSelectColumn = new List<SqlColumn>();
                    // PlanUUID is the bucket key, UUID is the filter for the keyword and idea
                    // queries, and ID fills the NeedID cell.
                    GroupSelectColumn.Add(new SqlColumn() { ColumnName = "PlanUUID", TableName = JW_Group.TableName });
                    GroupSelectColumn.Add(new SqlColumn() { ColumnName = "ID", TableName = JW_Group.TableName });
                    GroupSelectColumn.Add(new SqlColumn() { ColumnName = "UUID", TableName = JW_Group.TableName });
                    // 需要列出来的列
                    foreach (string column in GroupColumnList)
                    {
                        GroupSelectColumn.Add(new SqlColumn() { ColumnName = column, TableName = JW_Group.TableName });
                    }

                    List<SqlWhere> GroupWhere = new List<SqlWhere>();
                    if (SelectUUID == null || SelectUUID.Count == 0)
                    {
                        return true;
                    }
                    // Matches groups on PlanUUID against the whole selection at once.
                    SqlWhere GroupSpecWhere = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, "PlanUUID", SelectUUID);
                    GroupWhere.Add(GroupSpecWhere);

                    DbCommand GroupDbCommand = null;
                    // The Full command takes the report's start date, end date and device type,
                    // and its reader is read below for the Rctr, Rimpression, Rclick, Rcpc and
                    // Rcost columns.
                    if (ExportData.ReportFilter.IsShowReport)
                    {
                        GroupDbCommand = DalFactory.EditorDB.Group.GetSelectFullCommand(Conn, ExportData.ReportFilter.StartDate,
                            ExportData.ReportFilter.EndDate, ExportData.ReportFilter.DeviceType, GroupWhere, null, null, GroupSelectColumn.ToArray());
                    }
                    else
                    {
                        GroupDbCommand = DalFactory.EditorDB.Group.GetSelectCommand(Conn, GroupWhere, null, null, GroupSelectColumn.ToArray());
                    }
                    // The delegate walks every reader row. Returning on cancel only stops the
                    // reading; the check after this block then ends the export with false.
                    BGroup.GetDataReader(GroupDbCommand, delegate (DbDataReader _Reader)
                    {
                        while (_Reader.Read())
                        {
                            if (Task.IsCancel)
                            {
                                return;
                            }

                            MGroup _Model = new MGroup();

                            // Fills only the selected columns into the model.
                            BGroup.ReaderToModel(_Reader, _Model, GroupSelectColumn.ToArray());

                            // Report figures are read by column name. A DBNull leaves the model's
                            // property at the value it already had.
                            if (ExportData.ReportFilter.IsShowReport)
                            {
                                object obj = null;
                                obj = _Reader["Rctr"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RCtr = Pro.Common.MyConvert.ToDouble(obj);
                                }

                                obj = _Reader["Rimpression"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RImpression = (long)obj;
                                }

                                obj = _Reader["Rclick"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RClick = (long)obj;
                                }

                                obj = _Reader["Rcpc"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RCpc = Pro.Common.MyConvert.ToDouble(obj);
                                }

                                obj = _Reader["Rcost"];
                                if (obj != DBNull.Value)
                                {
                                    _Model.RCost = Pro.Common.MyConvert.ToDouble(obj);
                                }
                            }

                            // The dictionary is created on the first row, so when no groups exist
                            // GroupModels stays null, which the plan loop checks.
                            if (GroupModels == null)
                            {
                                GroupModels = new ConcurrentDictionary<long, List<MGroup>>();
                            }

                            if (!GroupModels.ContainsKey(_Model.PlanUUID))
                            {
                                GroupModels[_Model.PlanUUID] = new List<MGroup>();
                            }

                            // Groups keep the order the reader returned them in, and that is the
                            // order their rows are written.
                            GroupModels[_Model.PlanUUID].Add(_Model);
                        }
                    });
                }

                // Catches a cancel that stopped the group reader early.
                if (Task.IsCancel)
                {
                    return false;
                }

                // 计划导出
                foreach (MPlan _PlanModel in PlanModels)
                {
                    // Checked once per plan, which is also where a cancel seen inside the keyword
                    // or idea readers finally ends the export.
                    if (Task.IsCancel)
                    {
                        return false;
                    }
                    // Writes the plan row and caches it in DataCache for this plan's group rows to
                    // copy.
                    AddPlanColumn(_PlanModel, PlanColumnList, ReportColumnList);
                    if (ExportData.NeedChild)
                    {
                        if (GroupModels != null && GroupModels.Count > 0)
                        {
                            if (GroupModels.ContainsKey(_PlanModel.UUID))
                            {
                                List<MGroup> _ListGroupModels = GroupModels[_PlanModel.UUID];
                                if (_ListGroupModels != null && _ListGroupModels.Count > 0)
                                {
                                    foreach (MGroup _GroupModel in _ListGroupModels)
                                    {
                                        // Writes the group row and caches it in DataCache. It must
                                        // run before this group's keyword query, because keyword
                                        // rows copy that cached row.
                                        AddGroupColumn(_GroupModel, GroupColumnList, ReportColumnList);
                                        // 查询关键词
                                        List<SqlColumn> KeywordSelectColumn = new List<SqlColumn>();
                                        // The keyword columns are built again for each group:
                                        // GroupUUID and ID first, then the configured keyword
                                        // columns.
                                        KeywordSelectColumn.Add(new SqlColumn() { ColumnName = "GroupUUID", TableName = JW_Keyword.TableName });
                                        KeywordSelectColumn.Add(new SqlColumn() { ColumnName = "ID", TableName = JW_Keyword.TableName });
                                        // 需要列出来的列
                                        foreach (string column in KeywordColumnList)
                                        {
                                            KeywordSelectColumn.Add(new SqlColumn() { ColumnName = column, TableName = JW_Keyword.TableName });
                                        }

                                        List<SqlWhere> KeywordWhere = new List<SqlWhere>();
                                        // One keyword query per group, filtered on GroupUUID equal
                                        // to this group's UUID, on the shared Conn.
                                        SqlWhere KeywordSpecWhere = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", _GroupModel.UUID);
                                        KeywordWhere.Add(KeywordSpecWhere);

                                        DbCommand KeywordDbCommand = null;
                                        if (ExportData.ReportFilter.IsShowReport)
                                        {
                                            KeywordDbCommand = DalFactory.EditorDB.Keyword.GetSelectFullCommand(Conn, ExportData.ReportFilter.StartDate,
                                                ExportData.ReportFilter.EndDate, ExportData.ReportFilter.DeviceType, KeywordWhere, null, null, KeywordSelectColumn.ToArray());
                                        }
                                        else
                                        {
                                            KeywordDbCommand = DalFactory.EditorDB.Keyword.GetSelectCommand(Conn, KeywordWhere, null, null, KeywordSelectColumn.ToArray());
                                        }
                                        // Each keyword row is queued as soon as it is read. A
                                        // cancel here stops only this reader; the idea query for
                                        // the group still runs.
                                        BKeyword.GetDataReader(KeywordDbCommand, delegate (DbDataReader _KeywordReader)
                                        {
                                            while (_KeywordReader.Read())
                                            {
                                                if (Task.IsCancel)
                                                {
                                                    return;
                                                }

                                                MKeyword _KeywordModel = new MKeyword();

                                                BKeyword.ReaderToModel(_KeywordReader, _KeywordModel, KeywordSelectColumn.ToArray());

                                                if (ExportData.ReportFilter.IsShowReport)
                                                {
                                                    object obj = null;
                                                    obj = _KeywordReader["Rctr"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _KeywordModel.RCtr = Pro.Common.MyConvert.ToDouble(obj);
                                                    }

                                                    obj = _KeywordReader["Rimpression"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _KeywordModel.RImpression = (long)obj;
                                                    }

                                                    obj = _KeywordReader["Rclick"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _KeywordModel.RClick = (long)obj;
                                                    }

                                                    obj = _KeywordReader["Rcpc"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _KeywordModel.RCpc = Pro.Common.MyConvert.ToDouble(obj);
                                                    }

                                                    obj = _KeywordReader["Rcost"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _KeywordModel.RCost = Pro.Common.MyConvert.ToDouble(obj);
                                                    }

                                                    obj = _KeywordReader["Rcost"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _KeywordModel.RCost = Pro.Common.MyConvert.ToDouble(obj);
                                                    }

                                                    // Keywords also carry average position and mobile
                                                    // average position, read only in report mode.
                                                    obj = _KeywordReader["Ravg_position"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _KeywordModel.RAvgPosition = Pro.Common.MyConvert.ToDouble(obj);
                                                    }

                                                    obj = _KeywordReader["Rmobile_avg_position"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _KeywordModel.RMobileAvgPosition = Pro.Common.MyConvert.ToDouble(obj);
                                                    }
                                                }

                                                // The keyword row is the cached group row followed
                                                // by the keyword cells, so those cells land under
                                                // the keyword headers.
                                                AddKeywordColumn(_KeywordModel, KeywordColumnList, ReportColumnList);
                                            }

                                        });

                                        // After the keyword rows are written, this appends one
                                        // empty cell per keyword column to the cached group row.
                                        // Idea rows copy that row, so their cells fall under the
                                        // idea headers and not the keyword ones. Example: with
                                        // indent, ID, two plan, three group and two keyword
                                        // columns, the cached row grows from 7 to 9 cells, and
                                        // idea cells start at index 9. This mutates the very list
                                        // AddGroupColumn cached.
                                        foreach (string _Column in KeywordColumnList)
                                        {
                                            DataCache[EDataType.Group].Add("");
                                        }
                                        // 查询创意
                                        List<SqlColumn> IdeaSelectColumn = new List<SqlColumn>();
                                        // GroupUUID and ID come first, then the configured idea
                                        // columns.
                                        IdeaSelectColumn.Add(new SqlColumn() { ColumnName = "GroupUUID", TableName = JW_Idea.TableName });
                                        IdeaSelectColumn.Add(new SqlColumn() { ColumnName = "ID", TableName = JW_Idea.TableName });

                                        foreach (string column in IdeaColumnList)
                                        {
                                            IdeaSelectColumn.Add(new SqlColumn() { ColumnName = column, TableName = JW_Idea.TableName });
                                        }

                                        List<SqlWhere> IdeaWhere = new List<SqlWhere>();
                                        // One idea query per group, filtered on GroupUUID equal to
                                        // this group's UUID.
                                        SqlWhere IdeaSpecWhere = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And, "GroupUUID", _GroupModel.UUID);
                                        IdeaWhere.Add(IdeaSpecWhere);

                                        DbCommand IdeaDbCommand = null;
                                        if (ExportData.ReportFilter.IsShowReport)
                                        {
                                            IdeaDbCommand = DalFactory.EditorDB.Idea.GetSelectFullCommand(Conn, ExportData.ReportFilter.StartDate,
                                                ExportData.ReportFilter.EndDate, ExportData.ReportFilter.DeviceType, IdeaWhere, null, null, IdeaSelectColumn.ToArray());
                                        }
                                        else
                                        {
                                            IdeaDbCommand = DalFactory.EditorDB.Idea.GetSelectCommand(Conn, IdeaWhere, null, null, IdeaSelectColumn.ToArray());
                                        }
                                        // Reads the idea rows the same way as the keyword rows,
                                        // with only the five common report figures.
                                        BIdea.GetDataReader(IdeaDbCommand, delegate (DbDataReader _IdeaReader)
                                        {
                                            while (_IdeaReader.Read())
                                            {
                                                if (Task.IsCancel)
                                                {
                                                    return;
                                                }

                                                MIdea _IdeaModel = new MIdea();

                                                BIdea.ReaderToModel(_IdeaReader, _IdeaModel, IdeaSelectColumn.ToArray());

                                                if (ExportData.ReportFilter.IsShowReport)
                                                {
                                                    object obj = null;
                                                    obj = _IdeaReader["Rctr"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _IdeaModel.RCtr = Pro.Common.MyConvert.ToDouble(obj);
                                                    }

                                                    obj = _IdeaReader["Rimpression"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _IdeaModel.RImpression = (long)obj;
                                                    }

                                                    obj = _IdeaReader["Rclick"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _IdeaModel.RClick = (long)obj;
                                                    }

                                                    obj = _IdeaReader["Rcpc"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _IdeaModel.RCpc = Pro.Common.MyConvert.ToDouble(obj);
                                                    }

                                                    obj = _IdeaReader["Rcost"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _IdeaModel.RCost = Pro.Common.MyConvert.ToDouble(obj);
                                                    }

                                                    obj = _IdeaReader["Rcost"];
                                                    if (obj != DBNull.Value)
                                                    {
                                                        _IdeaModel.RCost = Pro.Common.MyConvert.ToDouble(obj);
                                                    }
                                                }

                                                // The idea row is the padded group row followed by
                                                // the idea cells.
                                                AddIdeaColumn(_IdeaModel, IdeaColumnList, ReportColumnList);
                                            }
                                        });
                                    }
                                }
                            }
                        }
                    }

                    // The counter is passed by reference to MyTools.CountIncrement, then reported
                    // against Count after the plan and all its children have been queued.
                    Pro.Common.MyTools.CountIncrement(ref Current);
                    Task.ReportValue(Current, Count);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Rows queued before the failure stay in DataQueue. ToPlanExport still queues the
                // end marker, so the writer writes them and closes a partial file.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
        /// <summary>
        /// 添加项组列
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddGroupColumn(MGroup aModel, List<string> aColumnList, List<string> aReportColumnList)
        {
            try
            {
                // A null model queues no row and leaves the cached group row as it was.
                if (aModel == null)
                {
                    return;
                }
                List<string> ContentList = new List<string>();
                // Starts from the current plan row, so the group row repeats the plan's cells
                // under the plan headers. If no plan row has been cached yet, the indexer throws
                // KeyNotFoundException, which is logged and the row is skipped.
                ContentList.AddRange(DataCache[EDataType.Plan]);

                // 数据类型
                if (!IndentDictionary.ContainsKey(EDataType.Group))
                {
                    // The level marker is computed once per EDataType with GetAttachBinderData and
                    // reused for every later row of that level.
                    IndentDictionary[EDataType.Group] = EDataType.Group.GetAttachBinderData();
                }
                // Replaces the copied plan marker in the indent column with the group's.
                ContentList[0] = StringCache.GetReference(IndentDictionary[EDataType.Group]);
                // Without NeedID, index 1 is a plan cell and keeps the copied value.
                if (ExportData.NeedID)
                {
                    ContentList[1] = aModel.ID.ToString();
                }

                foreach (string _Column in aColumnList)
                {
                    // Each cell text goes through StringCache.GetReference before it is stored.
                    ContentList.Add(StringCache.GetReference(Helper.Group_GetText(Key, aModel, _Column)));
                }
                // This becomes the base row for the keyword and idea rows that follow. ExportToCsv
                // later appends the keyword padding to this same list.
                DataCache[EDataType.Group] = ContentList;

                List<string> ReportRow = new List<string>();

                if (ExportData.ReportFilter.IsShowReport)
                {
                    ReportRow.AddRange(ContentList);
                    // Pads with empty cells up to ReportColumnStart so the date and report cells
                    // line up with their headers. Example: a 7-cell group row with
                    // ReportColumnStart 11 gets 4 empty cells.
                    for (int r = ReportRow.Count; r < ReportColumnStart; r++)
                    {
                        ReportRow.Add("");
                    }
                    // The same date range text is written on every row.
                    ReportRow.Add(ExportData.ReportFilter.GetDateRange());
                    foreach (string _Column in aReportColumnList)
                    {
                        // Report cells come from the same helper, keyed by the report column
                        // names.
                        ReportRow.Add(StringCache.GetReference(Helper.Group_GetText(Key, aModel, _Column)));
                    }
                }

                if (ExportData.ReportFilter.IsShowReport)
                {
                    // In report mode the queued list is the separate ReportRow, so the later
                    // padding of the cached list cannot reach it.
                    DataQueue.Add(ReportRow);
                }
                else
                {
                    // A copy is queued: the keyword padding later added to the cached row must not
                    // reach the row while the writer has not yet written it.
                    DataQueue.Add(new List<string>(ContentList));
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 添加创意行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddIdeaColumn(MIdea aModel, List<string> aColumnList, List<string> aReportColumnList)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> ContentList = new List<string>();
                // Copies the group row after the keyword padding, so plan and group cells repeat
                // and the keyword columns stay empty.
                ContentList.AddRange(DataCache[EDataType.Group]);

                // 数据类型
                if (!IndentDictionary.ContainsKey(EDataType.Idea))
                {
                    IndentDictionary[EDataType.Idea] = EDataType.Idea.GetAttachBinderData();
                }
                // Puts the idea marker in the indent column.
                ContentList[0] = StringCache.GetReference(IndentDictionary[EDataType.Idea]);
                if (ExportData.NeedID)
                {
                    // Replaces the group's ID with the idea's ID.
                    ContentList[1] = aModel.ID.ToString();
                }

                foreach (string _Column in aColumnList)
                {
                    // Idea cells are appended after the copied cells, under the idea headers.
                    ContentList.Add(StringCache.GetReference(Helper.Idea_GetText(Key, aModel, _Column)));
                }
                List<string> ReportRow = new List<string>();

                if (ExportData.ReportFilter.IsShowReport)
                {
                    ReportRow.AddRange(ContentList);
                    // Pads up to ReportColumnStart. With every level's columns present, an idea
                    // row already reaches it, so no cells are added.
                    for (int r = ReportRow.Count; r < ReportColumnStart; r++)
                    {
                        ReportRow.Add("");
                    }
                    ReportRow.Add(ExportData.ReportFilter.GetDateRange());
                    foreach (string _Column in aReportColumnList)
                    {
                        ReportRow.Add(StringCache.GetReference(Helper.Idea_GetText(Key, aModel, _Column)));
                    }
                }

                if (ExportData.ReportFilter.IsShowReport)
                {
                    DataQueue.Add(ReportRow);
                }
                else
                {
                    // This list is local and not cached, so it is queued directly without a copy.
                    DataQueue.Add(ContentList);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 添加关键词行
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddKeywordColumn(MKeyword aModel, List<string> aColumnList, List<string> aReportColumnList)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                List<string> ContentList = new List<string>();
                // Copies the group row before the padding is added, so keyword cells land right
                // after the group cells.
                ContentList.AddRange(DataCache[EDataType.Group]);

                // 数据类型
                if (!IndentDictionary.ContainsKey(EDataType.Keyword))
                {
                    IndentDictionary[EDataType.Keyword] = EDataType.Keyword.GetAttachBinderData();
                }
                // Puts the keyword marker in the indent column.
                ContentList[0] = StringCache.GetReference(IndentDictionary[EDataType.Keyword]);
                if (ExportData.NeedID)
                {
                    // Replaces the group's ID with the keyword's ID.
                    ContentList[1] = aModel.ID.ToString();
                }

                foreach (string _Column in aColumnList)
                {
                    // Keyword cells are appended under the keyword headers.
                    ContentList.Add(StringCache.GetReference(Helper.Keyword_GetText(Key, aModel, _Column)));
                }

                List<string> ReportRow = new List<string>();

                if (ExportData.ReportFilter.IsShowReport)
                {
                    ReportRow.AddRange(ContentList);
                    // Pads up to ReportColumnStart, which in the 11-column example adds 2 empty
                    // cells under the idea headers.
                    for (int r = ReportRow.Count; r < ReportColumnStart; r++)
                    {
                        ReportRow.Add("");
                    }
                    ReportRow.Add(ExportData.ReportFilter.GetDateRange());
                    foreach (string _Column in aReportColumnList)
                    {
                        ReportRow.Add(StringCache.GetReference(Helper.Keyword_GetText(Key, aModel, _Column)));
                    }
                }

                if (ExportData.ReportFilter.IsShowReport)
                {
                    DataQueue.Add(ReportRow);
                }
                else
                {
                    // This list is local and not cached, so it is queued directly.
                    DataQueue.Add(ContentList);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 添加计划列
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddPlanColumn(MPlan aModel, List<string> aColumnList, List<string> aReportColumnList)
        {
            try
            {
                if (aModel == null)
                {
                    return;
                }
                // 从头开始写入计划的列
                List<string> ContentList = new List<string>();
                // 数据类型
                if (!IndentDictionary.ContainsKey(EDataType.Plan))
                {
                    // Cached on first use, like the other levels' markers.
                    IndentDictionary[EDataType.Plan] = EDataType.Plan.GetAttachBinderData();
                }
                // Plan rows are the only rows built from scratch: indent marker, then the optional
                // ID, then the plan cells.
                ContentList.Add(StringCache.GetReference(IndentDictionary[EDataType.Plan]));

                if (ExportData.NeedID)
                {
                    ContentList.Add(aModel.ID.ToString());
                }

                foreach (string _Column in aColumnList)
                {
                    ContentList.Add(StringCache.GetReference(Helper.Plan_GetText(Key, aModel, _Column)));
                }
                // Cached for AddGroupColumn, which copies it and never changes it, so the same
                // list can also be queued below.
                DataCache[EDataType.Plan] = ContentList;

                List<string> ReportRow = new List<string>();

                if (ExportData.ReportFilter.IsShowReport)
                {
                    ReportRow.AddRange(ContentList);
                    // Without child columns the plan row already ends at ReportColumnStart. With
                    // them, the empty cells cover the group, keyword and idea headers.
                    for (int r = ReportRow.Count; r < ReportColumnStart; r++)
                    {
                        ReportRow.Add("");
                    }
                    ReportRow.Add(ExportData.ReportFilter.GetDateRange());
                    foreach (string _Column in aReportColumnList)
                    {
                        ReportRow.Add(StringCache.GetReference(Helper.Plan_GetText(Key, aModel, _Column)));
                    }
                }

                if (ExportData.ReportFilter.IsShowReport)
                {
                    DataQueue.Add(ReportRow);
                }
                else
                {
                    // Queued as is, because nothing later modifies the cached plan row.
                    DataQueue.Add(ContentList);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 准备
        /// </summary>
        /// <param name="aData"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Init(ExportSelectModel aData)
        {
            try
            {
                // Both objects are created before the writer thread starts, since the writer takes
                // from DataQueue at once and ExportToCsv uses StringCache.
                StringCache = new StringReference();
                // No capacity bound is given, so Add never blocks, and rows wait in memory while
                // the writer falls behind.
                DataQueue = new BlockingCollection<List<string>>();
                // This check means one writer thread per instance.
                if (WriteThread == null)
                {
                    WriteThread = new Thread(WriteThreadFun);
                    // As a background thread it does not keep the process alive if the application
                    // exits during an export.
                    WriteThread.IsBackground = true;
                    WriteThread.Start();
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so the constructor still returns.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
