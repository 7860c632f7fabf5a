/*
 * Imports a CSV of plans, groups and their child records into the editor database, with one
 * reading thread and one writing thread. The constructor starts a background worker that opens a
 * single transaction, takes packages off a blocking queue in order, and sends each one to a
 * handler chosen by its data type, reporting progress through the task command. Import runs on the
 * calling thread. It checks the file, maps header names to column indexes per data type, then
 * turns each row into a package. Before a row's package, it queues a package for any plan or group
 * name not seen before, so parents reach the worker ahead of their children. A null package stops
 * the worker, which then runs the repeat checks, commits or rolls back, and sets isFinished;
 * Import polls that flag before returning the shared result.
 */
using Bootstrap2;
using CsvHelper;
using CsvHelper.Configuration;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.Common.StringCache;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// F_360v3选词助手计划组词单导入
    /// </summary>
    public partial class CsvImportQH360
    {
        #region 变量
        /// <summary>
        /// Supplies the database key, the cancel flag and ReportValue, and is read by both the
        /// reading thread and the worker.
        /// </summary>
        TaskCommand taskCommand;
        ImportSelectResult importSelectResult;
        /// <summary>
        /// Used by Import both to count the file's lines and to open the reader for the rows.
        /// </summary>
        Encoding fileEncoding = Encoding.Default;
        /// <summary>
        /// Passed to CsvHelper as a three-character field separator.
        /// </summary>
        string delimiter = "|||";
        private StringReference stringCache;
        private ConcurrentDictionary<EDataType, DbCommand> updateCommands = new ConcurrentDictionary<EDataType, DbCommand>();
        private ConcurrentDictionary<EDataType, DbCommand> defaultTagCommands = new ConcurrentDictionary<EDataType, DbCommand>();
        private ConcurrentDictionary<EDataType, DbCommand> insertCommands = new ConcurrentDictionary<EDataType, DbCommand>();
        ConcurrentDictionary<string, ConcurrentDictionary<string, MGroup>> groupCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, MGroup>>();
        ConcurrentDictionary<string, MPlan> planCache = new ConcurrentDictionary<string, MPlan>();
        /// <summary>
        /// Maps each plan name to the group names seen under it; the inner values are always empty
        /// strings here. A key being present is what stops Import from queueing the same plan or
        /// group twice.
        /// </summary>
        ConcurrentDictionary<string, ConcurrentDictionary<string, string>> planGroupValues = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        private ConcurrentDictionary<long, long> importedIdMap = new ConcurrentDictionary<long,long>();
        private List<long> importedIdList = new List<long>();
        private ConcurrentDictionary<long, long> rowIdMap = new ConcurrentDictionary<long,long>();
        private List<long> rowIdList = new List<long>();
        private ConcurrentDictionary<long, long> packageIdMap = new ConcurrentDictionary<long,long>();
        private List<long> UpdatedWindowUuids = new List<long>();
        private ConcurrentDictionary<long, long> dataIdMap = new ConcurrentDictionary<long,long>();
        private List<long> dataIdList = new List<long>();
        private ConcurrentDictionary<long, long> columnIdMap = new ConcurrentDictionary<long,long>();
        private List<long> columnIdList = new List<long>();
        private ConcurrentDictionary<long, long> titleIdMap = new ConcurrentDictionary<long,long>();
        private List<long> listUuids = new List<long>();
        private ConcurrentDictionary<long, long> reportIdMap = new ConcurrentDictionary<long,long>();
        private List<long> pcShortSublinkUuids = new List<long>();
        private ConcurrentDictionary<long, long> groupRowIdMap = new ConcurrentDictionary<long,long>();
        private List<long> ProcessedUuids = new List<long>();
        private ConcurrentDictionary<long, long> planRowIdMap = new ConcurrentDictionary<long,long>();
        private List<long> ChangedUuids = new List<long>();
        private ConcurrentDictionary<long, long> keywordGroupUuids = new ConcurrentDictionary<long,long>();
        private List<long> keywordIdList = new List<long>();
        private ConcurrentDictionary<long, long> ideaIdMap = new ConcurrentDictionary<long,long>();
        private List<long> ideaIdList = new List<long>();
        /// <summary>
        /// Its keys are handed to BGroup.RepeatValid once the queue has drained, and only if it is
        /// non-empty; the same pattern holds for keywordGroupUuids, ideaIdMap and planIdMap.
        /// </summary>
        private ConcurrentDictionary<long, long> groupIdMap = new ConcurrentDictionary<long,long>();
        private List<long> groupIdList = new List<long>();
        private ConcurrentDictionary<long, long> planIdMap = new ConcurrentDictionary<long,long>();
        private List<long> planIdList = new List<long>();
        /// <summary>
        /// Starts at 1 and is replaced by the line count in Import before any row is read.
        /// </summary>
        int totalCount = 1;
        /// <summary>
        /// Incremented through MyTools.CountIncrement by reference, both by the reading thread for
        /// duplicate rows and by the worker.
        /// </summary>
        int processedCount;
        /// <summary>
        /// Set only in the worker's finally block; Import spins on it before returning.
        /// </summary>
        bool isFinished;
        /// <summary>
        /// Shared by both threads. Either thread setting Result to false makes the read loop and
        /// the worker loop stop at their next check.
        /// </summary>
        private ImportResult result = new ImportResult()
        {
            Result = true
        };
        /// <summary>
        /// Data type to column name to header model carrying the CSV field index. It is filled once
        /// from the header row before any data row is read.
        /// </summary>
        private ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>> headerCache = new ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>>();
        /// <summary>
        /// Holds packages in the order Import queues them, and the single worker consumes them in
        /// that order; a null package marks the end.
        /// </summary>
        BlockingCollection<ImportPackageModel> importQueue;
        Thread worker;
        CsvImportHelperQH360 importHelper = new CsvImportHelperQH360();
        #endregion

        #region 初始化
        /// <summary>
        /// 初始化信息
        /// </summary>
        public CsvImportQH360(TaskCommand aComm, ImportSelectResult aInfoModel)
        {
            // The worker starts here, before Import is called, and blocks on the queue until the
            // first package arrives.
            try
            {
                taskCommand = aComm;
                importSelectResult = aInfoModel;
                isFinished = false;

                stringCache = new StringReference();
                importQueue = new BlockingCollection<ImportPackageModel>();

                //消费者线程 顺序
                if (worker == null)
                {
                    // A single consumer thread keeps packages in queue order, which
                    // parents-before-children relies on. As a background thread, it does not keep
                    // the process alive.
                    worker = new Thread(new ThreadStart(ProcessPackageQueue));
                    worker.IsBackground = true;
                    worker.Start();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the object is still returned to the
                // caller.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 消费导入队列并写入数据库
        /// </summary>
        private void ProcessPackageQueue()
        {
            // Left null until construction succeeds, so the finally block can tell whether there
            // is a writer to release.
            DBHelper dbHelper = null;
            // Ensures Rollback is only called once BeginTransaction has succeeded.
            bool inTransaction = false;
            try
            {
                dbHelper = new DBHelper(taskCommand.Key);
                // One transaction spans every package, so nothing is kept unless the whole run
                // reaches Commit.
                dbHelper.BeginTransaction();
                inTransaction = true;
                // These factories share the task key, are passed to the handlers, and are
                // committed only after the database commit.
                GridIndexFactory server2 = new GridIndexFactory(taskCommand.Key);
                TreeNodeFactory server1 = new TreeNodeFactory(taskCommand.Key);
                TreeEditStatusFactory editStatusFactory = new TreeEditStatusFactory(taskCommand.Key);
                while (true)
                {
                    // Checked before Take so that a cancel or failure stops the worker without
                    // waiting for another package.
                    if (taskCommand.IsCancel || !result.Result)
                    {
                        break;
                    }
                    ImportPackageModel package = importQueue.Take();
                    // Checked again after Take because Take blocks, and the flags may change while
                    // it waits. A null package is the end marker.
                    if (taskCommand.IsCancel || !result.Result || package == null)
                    {
                        break;
                    }
                    ImportReportModel report;
                    // Repeat packages never reach a handler. Each one yields a duplicate-filtered
                    // error report and counts as one processed row.
                    if (package.DataType == EDataType.Repeat)
                    {
                        ImportReportModel repeatReport = new ImportReportModel();
                        repeatReport.DataType = EDataType.Repeat;
                        repeatReport.ErrorData = GetError(package.Line,
                            null,
                            null,
                            Define.DIC["ImportDuplicatedDataFiltered"]);
                        repeatReport.isError = true;
                        MyTools.CountIncrement(ref processedCount);
                        taskCommand.ReportValue(processedCount,
                            totalCount,
                            repeatReport);
                        continue;
                    }
                    else
                    {
                        // A report that is only replaced when the switch matches a handler, so a
                        // package of any other type still sends a report.
                        report = new ImportReportModel();
                    }

                    // Plans and groups also get the TreeNodeFactory; every other handler gets only
                    // the grid index and edit-status factories.
                    switch (package.DataType)
                    {
                        case EDataType.Plan:
                            report = DealPlan(dbHelper.Conn, server2, server1, editStatusFactory, package);
                            break;
                        case EDataType.Group:
                            report = DealGroup(dbHelper.Conn, server2, server1, editStatusFactory, package);
                            break;
                        case EDataType.Idea:
                            report = ImportIdea(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.Keyword:
                            report = ImportKeyword(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.Phone:
                            report = ImportPhone(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.Sublink:
                            report = ImportSublink(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.Windows:
                            report = ImportWindow(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.Image:
                            report = ImportGuide(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.Links:
                            report = ImportLinks(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.Lists:
                            report = ImportPackage(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.PCShortSublinks:
                            report = ImportGroupRows(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.MobileShortSublinks:
                            report = ImportMobileShortSublinks(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        case EDataType.ShortGuides:
                            report = ImportShortGuides(dbHelper.Conn, server2, editStatusFactory, package);
                            break;
                        default:
                            break;
                    }

                    // Plan and group packages that Import creates for parents carry
                    // IgnoreProgress. Progress therefore counts file rows against totalCount, yet
                    // such packages are still reported.
                    if (!package.IgnoreProgress)
                    {
                        MyTools.CountIncrement(ref processedCount);
                    }
                    taskCommand.ReportValue(processedCount,
                        totalCount,
                        report);
                }

                // Covers every exit from the loop other than the end marker. A cancel or a failure
                // turns the result into a failure and discards the transaction.
                if (taskCommand.IsCancel || !result.Result)
                {
                    result.Result = false;
                    dbHelper.Rollback();
                }
                else
                {
                    // The repeat checks run only for types that recorded ids, and they run before
                    // the commit, inside the same transaction. The plan check takes no id list.
                    if (planIdMap.Count > 0)
                    {
                        BPlan.RepeatValid(dbHelper.Conn);
                    }
                    if (groupIdMap.Count > 0)
                    {
                        BGroup.RepeatValid(dbHelper.Conn,
                            groupIdMap.Keys.ToList());
                    }
                    if (keywordGroupUuids.Count > 0)
                    {
                        BKeyword.RepeatValid(dbHelper.Conn,
                            keywordGroupUuids.Keys.ToList());
                    }
                    if (ideaIdMap.Count > 0)
                    {
                        BIdea.RepeatValid(dbHelper.Conn,
                            ideaIdMap.Keys.ToList());
                    }

                    //存储否定词
                    NegativeWordFactory.SaveNewWord(taskCommand.Key, dbHelper.Conn);

                    // Negative words are saved on the same connection just above, so they belong
                    // to this transaction. The database commits before the three factories.
                    dbHelper.Commit();
                    server2.Commit();
                    server1.Commit();
                    editStatusFactory.Commit();
                }
            }
            catch (Exception ex)
            {
                // Marks the shared result as failed so Import returns this message, and rolls back
                // only if the transaction was opened.
                result.Result = false;
                result.Message = ex.Message;
                if (inTransaction)
                {
                    dbHelper.Rollback();
                }
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                // Releases the writer on every path once the DBHelper exists.
                if (dbHelper != null)
                {
                    dbHelper.ReleaseWriter();
                }
                // Set on every exit path, including exceptions, so Import's wait loop always ends.
                isFinished = true;
            }
        }
        #endregion

        #region Import 导入
        /// <summary>
        /// 导入
        /// </summary>
        public ImportResult Import()
        {
            try
            {
                TrackingManager.Click(
                    EModuleCode.TOOL,
                    131,
                    Define.DIC["ToolPlanGroupImportQH3"],
                    EDepth.HIGH,
                    "");

                // A non-empty string from Check is the error message. The null marker is queued
                // before returning so the waiting worker can leave its loop.
                string checkResult = Check(importSelectResult.CsvPath);
                if (!string.IsNullOrEmpty(checkResult))
                {
                    result.Result = false;
                    result.Message = checkResult;

                    SetPackageQueue(null);
                    return result;
                }

                // Runs before the line count and the reader are set up.
                DetectHeaderType();

                // Becomes the denominator for every ReportValue call, on both threads.
                totalCount = FileHelper.GetMaxCount(importSelectResult.CsvPath, fileEncoding);
                using (StreamReader reader = new StreamReader(importSelectResult.CsvPath, fileEncoding))
                using (CsvReader csv = new CsvReader(reader))
                {
                    //容错处理
                    csv.Configuration.ReadingExceptionOccurred = ex => { ErrorHandler(ex, csv); return false; };
                    // On the line above, read errors go to ErrorHandler, and returning false keeps
                    // CsvHelper from rethrowing them.
                    csv.Configuration.Delimiter = delimiter;
                    // The first record is read as the header row, so data rows start with the next
                    // Read.
                    csv.Read();
                    csv.ReadHeader();
                    string[] header = csv.Context.HeaderRecord;
                    // Without a header, no column can be mapped. The run fails and the worker is
                    // told to stop.
                    if (header == null || header.Length == 0)
                    {
                        result.Result = false;
                        result.Message = Define.DIC["ImportNotFoundTitle"];

                        SetPackageQueue(null);
                        return result;
                    }
                    // A header is mapped only when its trimmed name is in both the user's selected
                    // columns and the QH360 column source. For example, a selected known header at
                    // index 3 becomes headerCache[its type][its column] with Index 3. Unknown or
                    // unselected headers are ignored, and if two headers map to the same type and
                    // column, the later index wins.
                    for (int iHeader = 0; iHeader < header.Length; iHeader++)
                    {
                        string headerName = header[iHeader].Trim();
                        if (importSelectResult.CsvColumns.ContainsKey(headerName)
                        && ImportColumnSource.QH360Column.ContainsKey(headerName))
                        {
                            ImportColumnItem column = ImportColumnSource.QH360Column[headerName];

                            if (!headerCache.ContainsKey(column.DataType))
                            {
                                headerCache[column.DataType] =
                                    new ConcurrentDictionary<string, ImportHeaderModel>();
                            }
                            ImportHeaderModel headerModel = new ImportHeaderModel();
                            headerModel.Index = iHeader;
                            headerModel.Column = column.Column;
                            headerModel.Title = column.Title;
                            headerModel.DataType = column.DataType;
                            headerCache[column.DataType][column.Column] = headerModel;
                        }
                    }

                    int line = 1;
                    while (csv.Read())
                    {
                        // Stops reading on cancel or failure; later rows are never queued.
                        if (taskCommand.IsCancel || !result.Result)
                        {
                            break;
                        }

                        EDataType dateType = DetectDataType(csv);
                        ImportPackageModel rowPackage; bool isValid;

                        // Duplicate rows are reported here on the reading thread and are not
                        // queued.
                        if (dateType == EDataType.Repeat)
                        {
                            ImportReportModel rptErr = new ImportReportModel();
                            rptErr.DataType = EDataType.Repeat;
                            rptErr.ErrorData = GetError(line,
                                null,
                                null,
                                Define.DIC["ImportDuplicatedDataFiltered"]);
                            rptErr.isError = true;
                            MyTools.CountIncrement(ref processedCount);
                            taskCommand.ReportValue(processedCount,
                                totalCount,
                                rptErr);
                            line++;
                            continue;
                        }
                        else
                        {
                            isValid = true;
                        }

                        switch (dateType)
                        {
                            // Registers the plan name so that later child rows do not queue a
                            // second plan package. The plan row itself is queued below as the row
                            // package.
                            case EDataType.Plan:
                                if (headerCache.ContainsKey(EDataType.Plan)
                                    && headerCache[EDataType.Plan].ContainsKey("PLANNAME"))
                                {
                                    string planName = stringCache.GetReference(csv.GetField<string>(headerCache[EDataType.Plan]["PLANNAME"].Index));
                                    if (planName != null
                                    && !planGroupValues.ContainsKey(planName))
                                    {
                                        planGroupValues[planName] =
                                            new ConcurrentDictionary<string, string>();
                                    }
                                }
                                break;
                            case EDataType.Group:
                                // For a group row whose plan has not been seen, a plan package
                                // built from the plan-name column is queued first, flagged
                                // IgnoreProgress. A null plan name makes the row invalid.
                                ImportDataModel parentPlan = new ImportDataModel();
                                ImportPackageModel parentPlanPackage;
                                if (headerCache.ContainsKey(EDataType.Plan)
                                    && headerCache[EDataType.Plan].ContainsKey("PLANNAME"))
                                {
                                    parentPlan.Column = stringCache.GetReference(headerCache[EDataType.Plan]["PLANNAME"].Column);
                                    parentPlan.Title = stringCache.GetReference(headerCache[EDataType.Plan]["PLANNAME"].Title);
                                    parentPlan.Data = stringCache.GetReference(csv.GetField<string>(headerCache[EDataType.Plan]["PLANNAME"].Index));
                                    parentPlan.DataType = EDataType.Plan;
                                    if (parentPlan.Data != null)
                                    {
                                        if (!planGroupValues.ContainsKey(parentPlan.Data))
                                        {
                                            planGroupValues[parentPlan.Data] =
                                                new ConcurrentDictionary<string, string>();

                                            parentPlanPackage = new ImportPackageModel();
                                            parentPlanPackage.ParentPlanName = parentPlan.Data;
                                            parentPlanPackage.Line = line;
                                            parentPlanPackage.DataType = EDataType.Plan;
                                            parentPlanPackage.Package = new List<ImportDataModel>();
                                            parentPlanPackage.Package.Add(parentPlan);
                                            parentPlanPackage.IgnoreProgress = true;
                                            SetPackageQueue(parentPlanPackage);
                                        }
                                    }
                                    else
                                    {
                                        isValid = false;
                                    }
                                }

                                // Records the group under its plan so that later child rows do not
                                // queue it again. The group row itself is queued below.
                                if (headerCache.ContainsKey(EDataType.Group)
                                && headerCache[EDataType.Group].ContainsKey("PLANNAME"))
                                {
                                    string groupName = stringCache.GetReference(csv.GetField<string>(headerCache[EDataType.Group]["PLANNAME"].Index));
                                    if (groupName != null
                                    && parentPlan.Data != null
                                    && planGroupValues.ContainsKey(parentPlan.Data)
                                    && !planGroupValues[parentPlan.Data].ContainsKey(groupName))
                                    {
                                        planGroupValues[parentPlan.Data][groupName] = "";
                                    }
                                }
                                break;
                            default:
                                // Every other row type ensures both parents come first. For
                                // example, the first keyword row under plan P1 and group G1 queues
                                // a P1 plan package, then a G1 group package, then the keyword
                                // package. A second keyword row under P1/G1 queues only its own
                                // package.
                                ImportDataModel planData = new ImportDataModel();
                                ImportDataModel groupData;
                                if (headerCache.ContainsKey(EDataType.Plan)
                                    && headerCache[EDataType.Plan].ContainsKey("PLANNAME"))
                                {
                                    planData.Column = stringCache.GetReference(headerCache[EDataType.Plan]["PLANNAME"].Column);
                                    planData.Title = stringCache.GetReference(headerCache[EDataType.Plan]["PLANNAME"].Title);
                                    planData.Data = stringCache.GetReference(csv.GetField<string>(headerCache[EDataType.Plan]["PLANNAME"].Index));
                                    planData.DataType = EDataType.Plan;
                                    if (planData.Data != null)
                                    {
                                        if (!planGroupValues.ContainsKey(planData.Data))
                                        {
                                            planGroupValues[planData.Data] =
                                                new ConcurrentDictionary<string, string>();

                                            ImportPackageModel planPackage = new ImportPackageModel();
                                            planPackage.Line = line;
                                            planPackage.DataType = EDataType.Plan;
                                            planPackage.Package = new List<ImportDataModel>();
                                            planPackage.Package.Add(planData);
                                            planPackage.IgnoreProgress = true;
                                            SetPackageQueue(planPackage);
                                        }
                                    }
                                    else
                                    {
                                        // With no plan name, the row is still queued, but its
                                        // package stays empty.
                                        isValid = false;
                                    }
                                }

                                groupData = new ImportDataModel();
                                if (headerCache.ContainsKey(EDataType.Group)
                                && headerCache[EDataType.Group].ContainsKey("PLANNAME"))
                                {
                                    groupData.Column = stringCache.GetReference(headerCache[EDataType.Group]["PLANNAME"].Column);
                                    groupData.Title = stringCache.GetReference(headerCache[EDataType.Group]["PLANNAME"].Title);
                                    groupData.Data = stringCache.GetReference(csv.GetField<string>(headerCache[EDataType.Group]["PLANNAME"].Index));
                                    groupData.DataType = EDataType.Group;
                                    if (groupData.Data != null && planData.Data != null)
                                    {
                                        if (planGroupValues.ContainsKey(planData.Data)
                                        && !planGroupValues[planData.Data].ContainsKey(groupData.Data))
                                        {
                                            planGroupValues[planData.Data][groupData.Data] = "";

                                            ImportPackageModel groupPackage = new ImportPackageModel();
                                            groupPackage.ParentPlanName = planData.Data;
                                            groupPackage.Line = line;
                                            groupPackage.DataType = EDataType.Group;
                                            groupPackage.Package = new List<ImportDataModel>();
                                            groupPackage.Package.Add(groupData);
                                            groupPackage.IgnoreProgress = true;
                                            SetPackageQueue(groupPackage);
                                        }
                                    }
                                    else
                                    {
                                        // A missing group name, or a missing plan name, also
                                        // leaves the row's package empty.
                                        isValid = false;
                                    }
                                }
                                break;
                        }

                        // Every non-duplicate row gets exactly one package, so the worker counts
                        // each file row once.
                        rowPackage = new ImportPackageModel();
                        rowPackage.Line = line;
                        rowPackage.DataType = dateType;
                        rowPackage.Package = new List<ImportDataModel>();
                        // Fields are copied only for valid rows whose type has mapped headers;
                        // otherwise the package goes out empty.
                        if (isValid && dateType != EDataType.Repeat && headerCache.ContainsKey(dateType))
                        {
                            switch (dateType)
                            {
                                // A group row carries its plan name, and other child rows carry
                                // both the plan and group names. Plan and account rows carry no
                                // parent.
                                case EDataType.Group:
                                    if (headerCache.ContainsKey(EDataType.Plan)
                                        && headerCache[EDataType.Plan].ContainsKey("PLANNAME"))
                                    {
                                        rowPackage.ParentPlanName = stringCache.GetReference(csv.GetField<string>(headerCache[EDataType.Plan]["PLANNAME"].Index));
                                    }
                                    break;
                                case EDataType.Repeat:
                                case EDataType.Account:
                                case EDataType.Plan:
                                    break;
                                default:
                                    if (headerCache.ContainsKey(EDataType.Plan)
                                        && headerCache[EDataType.Plan].ContainsKey("PLANNAME"))
                                    {
                                        rowPackage.ParentPlanName = stringCache.GetReference(csv.GetField<string>(headerCache[EDataType.Plan]["PLANNAME"].Index));
                                    }
                                    if (headerCache.ContainsKey(EDataType.Group)
                                        && headerCache[EDataType.Group].ContainsKey("PLANNAME"))
                                    {
                                        rowPackage.ParentGroupName = stringCache.GetReference(csv.GetField<string>(headerCache[EDataType.Group]["PLANNAME"].Index));
                                    }
                                    break;
                            }
                            // Adds one data model per mapped column of the row's type, in the
                            // dictionary's enumeration order, each holding that field's value.
                            foreach (ImportHeaderModel headerItem in headerCache[dateType].Values)
                            {
                                ImportDataModel dataModel = new ImportDataModel();
                                dataModel.Column = stringCache.GetReference(headerItem.Column);
                                dataModel.Title = stringCache.GetReference(headerItem.Title);
                                dataModel.Data = stringCache.GetReference(csv.GetField<string>(headerItem.Index));
                                dataModel.DataType = dateType;
                                rowPackage.Package.Add(dataModel);
                            }
                        }
                        // Queued after any parent packages built above for this row, which keeps
                        // parents ahead of it for the worker.
                        SetPackageQueue(rowPackage);
                        line++;
                    }
                }
                // Sent after the last row or after a break, so the worker drains what is queued
                // and then finishes.
                SetPackageQueue(null);
                // Polls every millisecond and calls DoEventHelper.DoEvent between polls until the
                // worker's finally block sets isFinished.
                while (!isFinished)
                {
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                // Holds whatever either thread last set, including a failure raised by the worker.
                return result;
            }
            catch (Exception ex)
            {
                // Any exception while reading fails the run and sends the end marker so the worker
                // leaves its loop.
                ServiceLocator.GetLogParent().Print.Error(ex);
                result.Result = false;
                result.Message = ex.Message;
                SetPackageQueue(null);
                return result;
            }
        }
        #endregion
    }
}
