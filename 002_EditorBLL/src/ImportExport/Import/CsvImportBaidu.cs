/*
 * Imports a delimited text file of plans, groups, keywords and ideas into the editor database,
 * using one reading thread and one writing thread. Import checks the file and maps the selected
 * header columns to data types. It then classifies each row by the deepest non-empty name field
 * and puts one package per row on a blocking queue; the first row that names a plan or group also
 * queues a package for that parent ahead of its own. A background worker, started by the
 * constructor, takes packages in queue order inside one transaction and parses their columns. It
 * looks up an existing record by repeat value, then inserts or updates according to ImportOpt and
 * reports progress through the task command. Each parent the worker writes is registered by name
 * so later child packages can find it; a null package ends the worker, which validates repeats,
 * commits or rolls back, and sets the flag Import waits on.
 */
using Bootstrap2;
using CsvHelper;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.Common.StringCache;
using Editor.Domain.EditorDB;
using Privonex.Tracking;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Editor.BLL.EditorDB;
using Pro.Common;
using Editor.Domain.Config;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// One instance serves one import. The constructor starts the worker thread, and none of the
    /// shared queue, command caches or name maps are cleared afterwards, so calling Import a second
    /// time would reuse state from the first run.
    /// </summary>
    public class CsvImportBaidu
    {
        /// <summary>
        /// Task command shared by both threads. It supplies Key for every database and factory
        /// call, IsCancel for stopping both loops, and ReportValue for progress.
        /// </summary>
        private TaskCommand _Comm;
        /// <summary>
        /// Import request holding CsvPath, CsvColumns (the header titles to use) and Setting, whose
        /// ImportOpt and Desc2Opt decide insert, update and description handling.
        /// </summary>
        private ImportSelectResult _InfoModel;
        /// <summary>
        /// Replaced by Check and SetTextLine with MyTools.GetFileType. The same value is then used
        /// for the row count and for the StreamReader, so counting and parsing decode the file the
        /// same way.
        /// </summary>
        private Encoding _Encoding = Encoding.Default;
        /// <summary>
        /// Field separator handed to CsvReader. It stays a comma unless SetTextLine finds no comma
        /// in the first line.
        /// </summary>
        private string _Delimiter = ",";
#region 数据验证
        /// <summary>
        /// Update commands cached per data type. Each is created once on the worker's transactional
        /// connection, from the update column list of the first update of that type, and reused for
        /// every later update of that type.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> _CommDict = new ConcurrentDictionary<EDataType, DbCommand>();
        /// <summary>
        /// Default-tag commands cached per data type, created once on the worker's connection. They
        /// run after each update unless EditorConfig.IgnoreTagCheck is non-zero.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> _CommTagDict = new ConcurrentDictionary<EDataType, DbCommand>();
        /// <summary>
        /// Insert commands cached per data type, so each insert only rebinds parameters instead of
        /// building a new command.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> _CommInsertDict = new ConcurrentDictionary<EDataType, DbCommand>();
        private StringReference _StringCache;
        /// <summary>
        /// Worker-side map from plan name to group name to the group model last inserted or
        /// updated. Keyword and idea packages find their parent group here by the names carried in
        /// the package.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, MGroup>> _AllGroupDict = new ConcurrentDictionary<string, ConcurrentDictionary<string, MGroup>>();
        /// <summary>
        /// Worker-side map from plan name to the plan model last inserted or updated. Group
        /// packages find their parent plan here by ParentPlanName.
        /// </summary>
        private ConcurrentDictionary<string, MPlan> _AllPlanDict = new ConcurrentDictionary<string, MPlan>();
        /// <summary>
        /// Reader-side record of the plan names already seen, each with the group names seen under
        /// it. Only the keys matter; values are empty strings. A parent package is queued only when
        /// its name is missing here, so each parent is queued once per import.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, string>> _AllParentDict = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        /// <summary>
        /// Set to -1 → -1 by every plan insert. Any entry makes the worker run BPlan.RepeatValid
        /// before committing.
        /// </summary>
        private ConcurrentDictionary<long, long> _PlanUpdate = new ConcurrentDictionary<long, long>();

        /// <summary>
        /// Group UUIDs that received an inserted keyword. The dictionary is used as a set, with key
        /// equal to value, and its keys are passed to BKeyword.RepeatValid at the end.
        /// </summary>
        private ConcurrentDictionary<long, long> _KeyGroupUpdateHashSet = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// UUIDs of keywords taken down the update path.
        /// </summary>
        private List<long> _KeyUpdate = new List<long>();
        /// <summary>
        /// Group UUIDs that received an inserted idea, used as a set and passed to
        /// BIdea.RepeatValid at the end.
        /// </summary>
        private ConcurrentDictionary<long, long> _IdeaGroupUpdateHashSet = new ConcurrentDictionary<long, long>();
        private List<long> _IdeaUpdate = new List<long>();
        /// <summary>
        /// Plan UUIDs that received an inserted group, used as a set and passed to
        /// BGroup.RepeatValid at the end.
        /// </summary>
        private ConcurrentDictionary<long, long> _GroupPlanUpdateHashSet = new ConcurrentDictionary<long, long>();
        private List<long> _GroupUpdate = new List<long>();

        /// <summary>
        /// UUIDs of plans taken down the update path.
        /// </summary>
        private List<long> _TagsUpdate = new List<long>();
#endregion
        /// <summary>
        /// Total used for progress reports. It starts at 1 and is replaced by
        /// FileHelper.GetMaxCount before any row is read.
        /// </summary>
        private int _MaxCount = 1;
        /// <summary>
        /// Progress counter advanced with MyTools.CountIncrement: by the reader for rows it cannot
        /// classify, and by the worker for every package not marked IgnoreProgress.
        /// </summary>
        private int _Count = 0;
        /// <summary>
        /// Set by the worker in its finally block. Import polls it so that it returns only after
        /// the commit or rollback has finished.
        /// </summary>
        private bool _Complete = false;
        /// <summary>
        /// Outcome shared by both threads. Once Result is false, on either side, the reader loop
        /// and the worker loop both stop, and the worker rolls back instead of committing.
        /// </summary>
        private ImportResult _Result = new ImportResult() { Result = true };
        /// <summary>
        /// Data type → column key → header entry, where Index is the field position in each record.
        /// It is filled from the header row before any data is read, and later only read.
        /// </summary>
        private ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>> _SelHeader = new ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>>();
        /// <summary>
        /// FIFO hand-off from the reader to the worker. A null item is the end marker.
        /// </summary>
        private BlockingCollection<ImportPackageModel> _InsertQueue;
        private Thread _DataThread;
        /// <summary>
        /// Parser and validator for individual cell values; its Is… methods return false when a
        /// value cannot be used.
        /// </summary>
        private CsvImportHelperQH360 _Helper = new CsvImportHelperQH360();
        /// <summary>
        /// Builds the shared state and starts the worker right away. The worker opens its
        /// transaction and then waits in Take until Import queues something. A failure here is only
        /// logged, so the object can be left with no queue or no worker.
        /// </summary>
        public CsvImportBaidu(TaskCommand aComm, ImportSelectResult aInfoModel)
        {
            try
            {
                _Comm = aComm;
                _InfoModel = aInfoModel;
                _Complete = false;
                _StringCache = new StringReference();
                _InsertQueue = new BlockingCollection<ImportPackageModel>();
                if (_DataThread == null)
                {
                    // As a background thread, the worker does not keep the process alive if the
                    // application exits during an import.
                    _DataThread = new Thread(DataThreadFunc);
                    _DataThread.IsBackground = true;
                    _DataThread.Start();
                }
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }
        /// <summary>
        /// Consumer side of the queue. It applies every package on one connection and one
        /// transaction, so an import is committed or rolled back as a whole. At the end it signals
        /// completion through _Complete.
        /// </summary>
        private void DataThreadFunc()
        {
            DBHelper db = null;
            bool inTransaction = false;
            try
            {
                db = new DBHelper(_Comm.Key);
                // inTransaction becomes true only after BeginTransaction returns, so the catch
                // block rolls back only a transaction that actually exists.
                db.BeginTransaction();
                inTransaction = true;
                // Index, tree and edit-status factories are collected during the run and committed
                // only after the database commit succeeds.
                var fixFac = new GridIndexFactory(_Comm.Key);
                var planFac = new TreeNodeFactory(_Comm.Key);
                var statusFac = new TreeEditStatusFactory(_Comm.Key);
                while (true)
                {
                    // Checked before Take, so a cancel or a failed result stops the loop without
                    // waiting for another package.
                    if ((_Comm.IsCancel) || (!_Result.Result)) { break; }
                    // Blocks until the reader queues something. The reader's final null is what
                    // wakes the worker after the last row.
                    var package = _InsertQueue.Take();
                    // Checked again after waking, because the cancel or failure may have happened
                    // while the worker was blocked. A null package is the normal end of input.
                    if (_Comm.IsCancel || (!_Result.Result) || (package == null)) { break; }
                    ImportReportModel report;
                    // A package of type NONE is reported as a data-type error for its line and
                    // counted toward progress. Nothing is written to the database.
                    if (package.DataType == EDataType.NONE)
                    {
                        var errReport = new ImportReportModel();
                        errReport.DataType = EDataType.NONE;
                        errReport.ErrorData = ColumnToErrorModel(package.Line, null, null, "数据类型不正确！");
                        errReport.isError = true;
                        MyTools.CountIncrement(ref _Count);
                        _Comm.ReportValue(_Count, _MaxCount, errReport);
                        continue;
                    }
                    report = new ImportReportModel();
                    // Each branch returns a report with isError set on failure. A type without a
                    // branch, such as Account, keeps the empty report created above.
                    switch (package.DataType)
                    {
                        case EDataType.Plan:
                            report = Data_Plan_Insert(db.Conn, fixFac, planFac, statusFac, package);
                            break;
                        case EDataType.Group:
                            report = Data_Group_Insert(db.Conn, fixFac, planFac, statusFac, package);
                            break;
                        case EDataType.Keyword:
                            report = Data_Keyword_Insert(db.Conn, fixFac, statusFac, package);
                            break;
                        case EDataType.Idea:
                            report = Data_Idea_Insert(db.Conn, fixFac, statusFac, package);
                            break;
                    }

                    // Parent packages that the reader queues on its own carry IgnoreProgress, so
                    // only real rows advance _Count. For example, a keyword row whose plan and
                    // group are both new queues three packages but advances _Count by one.
                    if (!package.IgnoreProgress)
                    {
                        MyTools.CountIncrement(ref _Count);
                    }
                    // Sent for every package, including IgnoreProgress ones, so errors while
                    // writing a queued parent still reach the caller.
                    _Comm.ReportValue(_Count, _MaxCount, report);
                }

                // A cancel or a failure on either thread rolls back everything written in this run
                // and leaves Result false.
                if ((_Comm.IsCancel) || (!_Result.Result))
                {
                    _Result.Result = false;
                    db.Rollback();
                    return;
                }
                // Repeat validation runs only for levels that received inserts, and only for the
                // parent UUIDs collected during the run. Updates alone do not add entries to these
                // sets.
                if (_PlanUpdate.Count > 0) { BPlan.RepeatValid(db.Conn); }
                if (_GroupPlanUpdateHashSet.Count > 0) { BGroup.RepeatValid(db.Conn,_GroupPlanUpdateHashSet.Keys.ToList()); }
                if (_KeyGroupUpdateHashSet.Count > 0) { BKeyword.RepeatValid(db.Conn, _KeyGroupUpdateHashSet.Keys.ToList()); }
                if (_IdeaGroupUpdateHashSet.Count > 0) { BIdea.RepeatValid(db.Conn, _IdeaGroupUpdateHashSet.Keys.ToList()); }
                // Runs on the transactional connection before the commit, so it is committed or
                // rolled back together with the imported rows.
                NegativeWordFactory.SaveNewWord(_Comm.Key, db.Conn);
                // The database commits first. If it throws, the catch block runs and none of the
                // three factories is committed.
                db.Commit();
                fixFac.Commit();
                planFac.Commit();
                statusFac.Commit();
            }
            catch (System.Exception exception)
            {
                // Setting Result false also stops the reader's loop, which checks the same flag
                // before each row.
                _Result.Result = false;
                _Result.Message = exception.Message;
                if (inTransaction)
                {
                    db.Rollback();
                }
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
            finally
            {
                // The writer is released on every exit path, including failure.
                if (db != null)
                {
                    db.ReleaseWriter();
                }
                // Set last, after commit, rollback and release, so that when Import sees it the
                // database work is over.
                _Complete = true;
            }
        }
        /// <summary>
        /// Producer side. It checks the file, picks the delimiter and encoding, maps headers, and
        /// queues one package per data row (plus first-seen parents). It then queues the end marker
        /// and waits for the worker. The returned _Result is shared with the worker, so its final
        /// value reflects the commit or rollback.
        /// </summary>
        public ImportResult Import()
        {
            try
            {
                // Records a tracking event before any file work.
                TrackingManager.Click(Privonex.Tracking.model.EModuleCode.百度账户导入, 131, "快速开始导入方案");
                // Check returns an empty string when the file can be used, and otherwise the
                // message that becomes _Result.Message.
                var pass = Check(_InfoModel.CsvPath);
                if (!string.IsNullOrEmpty(pass))
                {
                    _Result.Result = false;
                    _Result.Message = pass;
                    // The end marker is queued even on this early exit so the worker leaves Take
                    // and releases its writer. Import returns without waiting for _Complete here.
                    Data_Formatter(null);
                    return _Result;
                }
                // Must run before GetMaxCount and the StreamReader, because it sets the _Encoding
                // and _Delimiter they use.
                SetTextLine();
                _MaxCount = FileHelper.GetMaxCount(_InfoModel.CsvPath, _Encoding);
                using (var sr = new StreamReader(_InfoModel.CsvPath, _Encoding))
                {
                    using (var reader = new CsvReader(sr))
                    {
                        // Returning false tells CsvHelper not to rethrow, so a record that fails
                        // to parse is logged and reading goes on.
                        reader.Configuration.ReadingExceptionOccurred = ex => { CsvHelperReadingExceptionCallback(ex, reader); return false; };
                        reader.Configuration.Delimiter = _Delimiter;
                        // CsvHelper needs a Read before ReadHeader. The header record then comes
                        // from the first line.
                        reader.Read();
                        reader.ReadHeader();
                        var header = reader.Context.HeaderRecord;
                        //检查头部是否存在
                        if ((header == null) || (header.Length == 0))
                        {
                            _Result.Result = false;
                            _Result.Message = "文件不存在字段行，请检查文件后再尝试导入。";
                            Data_Formatter(null);
                            return _Result;
                        }
                        //匹配Column，得到需要的Title和Column
                        for (int i = 0; i < header.Length; i++)
                        {
                            // A header is used only if its trimmed title is both selected in
                            // CsvColumns and known to the source column map. Each match records
                            // its field position under its data type and column key. If two
                            // headers map to the same key, the later position wins.
                            var headerTitle = header[i].Trim();
                            if (_InfoModel.CsvColumns.ContainsKey(headerTitle))
                            {
                                if (ImportColumnSource.BaiduColumn.ContainsKey(headerTitle))
                                {
                                    var tModel = ImportColumnSource.BaiduColumn[headerTitle];
                                    if (!_SelHeader.ContainsKey(tModel.DataType)) { _SelHeader[tModel.DataType] = new ConcurrentDictionary<string, ImportHeaderModel>(); }
                                    var tHeader = new ImportHeaderModel();
                                    tHeader.Index = i;
                                    tHeader.Column = tModel.Column;
                                    tHeader.Title = tModel.Title;
                                    tHeader.DataType = tModel.DataType;
                                    _SelHeader[tModel.DataType][tModel.Column] = tHeader;
                                }
                            }
                        }
                        //进行数据读取
                        var line = 1;
                        // line starts at 1 for the first data row and is stored in each package
                        // and error, so error reports point to the row.
                        while (reader.Read())
                        {
                            //跳出条件
                            if ((_Comm.IsCancel) || (!_Result.Result)) { break; }
                            //当前数据类型
                            var itemType = GetReadingDataType(reader);
                            // A row with no usable name, keyword or idea title gets a data-type
                            // error and is counted right away, without being queued.
                            if (itemType == EDataType.NONE)
                            {
                                var errReport = new ImportReportModel();
                                errReport.DataType = EDataType.NONE;
                                errReport.ErrorData = ColumnToErrorModel(line, null, null, "数据类型不正确！");
                                errReport.isError = true;
                                MyTools.CountIncrement(ref _Count);
                                _Comm.ReportValue(_Count, _MaxCount, errReport);
                                continue;
                            }
                            #region 验证处理
                            // Becomes false when a required parent name is missing. The row is
                            // then still queued, but with no columns, and the worker returns a
                            // non-error empty report for it.
                            var validResult = true;
                            switch (itemType)
                            {
                                // A plan row only records its name. The row itself becomes the
                                // plan package, so no extra package is queued.
                                case EDataType.Plan:
                                    {
                                        string planName = null;
                                        if (_SelHeader.ContainsKey(EDataType.Plan) && _SelHeader[EDataType.Plan].ContainsKey("Name"))
                                        {
                                            planName = _StringCache.GetReference(reader.GetField<string>(_SelHeader[EDataType.Plan]["Name"].Index));
                                            if (planName != null)
                                            {
                                                if (!_AllParentDict.ContainsKey(planName))
                                                {
                                                    _AllParentDict[planName] = new ConcurrentDictionary<string,string>();
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // A group row needs its plan to exist first. If the plan name is
                                // new, a plan package holding only the Name column is queued ahead
                                // of this row. The group name is then recorded, with no separate
                                // package, because this row is the group package.
                                case EDataType.Group:
                                    {
                                        //检查数据
                                        var model = new ImportDataModel();
                                        ImportPackageModel package;
                                        if (_SelHeader.ContainsKey(EDataType.Plan) && _SelHeader[EDataType.Plan].ContainsKey("Name"))
                                        {
                                            // The column key and title come from the plan header,
                                            // so the worker's plan parser treats this as a plan
                                            // Name column.
                                            model.Column = _StringCache.GetReference(_SelHeader[EDataType.Plan]["Name"].Column);
                                            model.Title = _StringCache.GetReference(_SelHeader[EDataType.Plan]["Name"].Title);
                                            model.Data = _StringCache.GetReference(reader.GetField<string>(_SelHeader[EDataType.Plan]["Name"].Index));
                                            model.DataType = EDataType.Plan;
                                            if (model.Data != null)
                                            {
                                                if (!_AllParentDict.ContainsKey(model.Data))
                                                {
                                                    // Marking the plan as seen before queuing means
                                                    // later rows under the same plan queue no further
                                                    // plan package.
                                                    _AllParentDict[model.Data] = new ConcurrentDictionary<string,string>();
                                                    package = new ImportPackageModel();
                                                    package.ParentPlanName = model.Data;
                                                    package.Line = line;
                                                    package.DataType = EDataType.Plan;
                                                    package.Package = new List<ImportDataModel>();
                                                    package.Package.Add(model);
                                                    package.IgnoreProgress = true;
                                                    Data_Formatter(package);
                                                }
                                            }
                                            else
                                            {
                                                // A group row whose plan name cell is null cannot be
                                                // placed under a plan, so its own columns are not
                                                // queued.
                                                validResult = false;
                                            }
                                        }
                                        if (_SelHeader.ContainsKey(EDataType.Group) && _SelHeader[EDataType.Group].ContainsKey("Name"))
                                        {
                                            var data = _StringCache.GetReference(reader.GetField<string>(_SelHeader[EDataType.Group]["Name"].Index));
                                            if (data != null)
                                            {
                                                if (model.Data != null)
                                                {
                                                    if (_AllParentDict.ContainsKey(model.Data))
                                                    {
                                                        if (!_AllParentDict[model.Data].ContainsKey(data))
                                                        {
                                                            // Recording the group here stops a later keyword or
                                                            // idea row from queuing a duplicate package for this
                                                            // group.
                                                            _AllParentDict[model.Data][data] = "";
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Keyword and idea rows. Their plan and group are queued on first
                                // sight, plan first, so that on the FIFO queue both are written
                                // before this row and can be found by name.
                                default:
                                    {
                                        //检查数据
                                        var plan1 = new ImportDataModel();
                                        if (_SelHeader.ContainsKey(EDataType.Plan) && _SelHeader[EDataType.Plan].ContainsKey("Name"))
                                        {
                                            plan1.Column = _StringCache.GetReference(_SelHeader[EDataType.Plan]["Name"].Column);
                                            plan1.Title = _StringCache.GetReference(_SelHeader[EDataType.Plan]["Name"].Title);
                                            plan1.Data = _StringCache.GetReference(reader.GetField<string>(_SelHeader[EDataType.Plan]["Name"].Index));
                                            plan1.DataType = EDataType.Plan;
                                            if (plan1.Data != null)
                                            {
                                                if (!_AllParentDict.ContainsKey(plan1.Data))
                                                {
                                                    _AllParentDict[plan1.Data] = new ConcurrentDictionary<string,string>();
                                                    // A plan package queued here holds only the Name
                                                    // column, so a new plan gets defaults for every
                                                    // other field. An existing plan has only Name-based
                                                    // update columns applied to it.
                                                    var package = new ImportPackageModel();
                                                    package.Line = line;
                                                    package.DataType = EDataType.Plan;
                                                    package.Package = new List<ImportDataModel>();
                                                    package.Package.Add(plan1);
                                                    package.IgnoreProgress = true;
                                                    Data_Formatter(package);
                                                }
                                            }
                                            else
                                            {
                                                validResult = false;
                                            }
                                        }
                                        var group1 = new ImportDataModel();
                                        if (_SelHeader.ContainsKey(EDataType.Group) && _SelHeader[EDataType.Group].ContainsKey("Name"))
                                        {
                                            group1.Column = _StringCache.GetReference(_SelHeader[EDataType.Group]["Name"].Column);
                                            group1.Title = _StringCache.GetReference(_SelHeader[EDataType.Group]["Name"].Title);
                                            group1.Data = _StringCache.GetReference(reader.GetField<string>(_SelHeader[EDataType.Group]["Name"].Index));
                                            group1.DataType = EDataType.Group;
                                            if ((group1.Data != null) && (plan1.Data != null))
                                            {
                                                // The group package is queued only if its plan is
                                                // known and this group is new under it. For example,
                                                // rows (P1,G1,kw1), (P1,G1,kw2), (P1,G2,kw3) queue
                                                // P1, G1 and kw1, then kw2, then G2 and kw3.
                                                if (_AllParentDict.ContainsKey(plan1.Data) && !_AllParentDict[plan1.Data].ContainsKey(group1.Data))
                                                {
                                                    _AllParentDict[plan1.Data][group1.Data] = "";
                                                    var package = new ImportPackageModel();
                                                    package.ParentPlanName = plan1.Data;
                                                    package.Line = line;
                                                    package.DataType = EDataType.Group;
                                                    package.Package = new List<ImportDataModel>();
                                                    package.Package.Add(group1);
                                                    package.IgnoreProgress = true;
                                                    Data_Formatter(package);
                                                }
                                            }
                                            else
                                            {
                                                // A missing group name, or a missing plan name,
                                                // leaves a keyword or idea row with no parent, so
                                                // its columns are not queued.
                                                validResult = false;
                                            }
                                        }
                                    }
                                    break;
                            }
                            //执行数据
                            var tPackage = new ImportPackageModel();
                            // The package for the row itself, queued even when invalid so the
                            // worker reports and counts it.
                            tPackage.Line = line;
                            tPackage.DataType = itemType;
                            tPackage.Package = new List<ImportDataModel>();
                            // Columns are copied only when the row passed the parent checks and
                            // its type has selected headers.
                            if ((validResult) && (itemType != EDataType.NONE) && (_SelHeader.ContainsKey(itemType)))
                            {
                                switch (itemType)
                                {
                                    // A group package carries its plan name, which the worker uses
                                    // with AcrossGet_Plan.
                                    case EDataType.Group:
                                        {
                                            if (_SelHeader.ContainsKey(EDataType.Plan) && _SelHeader[EDataType.Plan].ContainsKey("Name"))
                                            {
                                                tPackage.ParentPlanName = _StringCache.GetReference(reader.GetField<string>(_SelHeader[EDataType.Plan]["Name"].Index));
                                            }
                                        }
                                        break;
                                    case EDataType.NONE:
                                        break;
                                    case EDataType.Account:
                                        break;
                                    case EDataType.Plan:
                                        break;
                                    // Keyword and idea packages carry both parent names, which the
                                    // worker uses with AcrossGet_Group.
                                    default:
                                        {
                                            if (_SelHeader.ContainsKey(EDataType.Plan) && _SelHeader[EDataType.Plan].ContainsKey("Name"))
                                            {
                                                tPackage.ParentPlanName = _StringCache.GetReference(reader.GetField<string>(_SelHeader[EDataType.Plan]["Name"].Index));
                                            }
                                            if (_SelHeader.ContainsKey(EDataType.Group) && _SelHeader[EDataType.Group].ContainsKey("Name"))
                                            {
                                                tPackage.ParentGroupName = _StringCache.GetReference(reader.GetField<string>(_SelHeader[EDataType.Group]["Name"].Index));
                                            }
                                        }
                                        break;
                                }
                                // Every selected header of the row's type is copied, so all
                                // packages of one type from data rows carry the same column set.
                                foreach (var item in _SelHeader[itemType].Values)
                                {
                                    var model = new ImportDataModel();
                                    model.Column = _StringCache.GetReference(item.Column);
                                    model.Title = _StringCache.GetReference(item.Title);
                                    model.Data = _StringCache.GetReference(reader.GetField<string>(item.Index));
                                    model.DataType = itemType;
                                    tPackage.Package.Add(model);
                                }
                            }
                            // May block here while the queue is over EditorConfig.QueueMaxCount.
                            Data_Formatter(tPackage);
                            #endregion
                            line++;
                        }
                    }
                }
                // End marker: the worker finishes, then validates, commits and sets _Complete.
                Data_Formatter(null);
                // Waits for the worker's commit or rollback, calling DoEventHelper.DoEvent between
                // 1 ms sleeps.
                while (!_Complete)
                {
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }
                return _Result;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                // Setting Result false before queuing the end marker makes the worker roll back
                // instead of commit.
                _Result.Result = false;
                _Result.Message = exception.Message;
                Data_Formatter(null);
                return _Result;
            }
        }

        #region Action
        #region 方案
        /// <summary>
        /// 整体操作方案
        /// </summary>
        private ImportReportModel Data_Plan_Insert(DbConnection conn, GridIndexFactory planFixFac, TreeNodeFactory planNodeFac, TreeEditStatusFactory planStatusFac, ImportPackageModel package)
        {
            // Plan entry point. It parses the package, then finds an existing plan by its repeat
            // value. A new plan is inserted only for Insert or InsertUpdate; an existing one is
            // updated only for Update or InsertUpdate. Any other pairing returns a report with no
            // error and writes nothing.
            var report = new ImportReportModel();
            report.DataType = EDataType.Plan;
            report.isError = false;
            try
            {
                //空值
                if ((package.Package == null) || (package.Package.Count() == 0)) { return report; }
                //基本解析
                var plan = new MPlan();
                // Any parse error ends the package here, and the error report is returned
                // unchanged.
                report = Data_Plan_Columns(package, out plan);
                //如果有异常则无法运行下去了
                if (report.isError) return report;
                //设置重复值
                BPlan.UpdateRepeat(plan);
                //尝试获取对象（重复性获取也需要得到重复性的值）
                var repPlan = BPlan.GetByRepeat(_Comm.Key, plan.Repeat, new string[]{"UUID", "ID", "Name", "Tag", "LocalStatus"});
                //执行更新添加
                if (repPlan == null)
                {
                    // For example, with ImportOpt Update and a plan that does not exist yet,
                    // nothing is written and no error is reported. The plan is then not registered
                    // by name, so its groups later find no parent and are also skipped.
                    if ((_InfoModel.Setting.ImportOpt == ImportOperat.Insert) || (_InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate))
                    {
                        report = Data_Plan_Insert(package, conn, planFixFac, planNodeFac, planStatusFac, plan, repPlan);
                        return report;
                    }
                }
                else
                {
                    if ((_InfoModel.Setting.ImportOpt == ImportOperat.Update) || (_InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate))
                    {
                        report = Data_Plan_Update(package, conn, planStatusFac, plan, repPlan);
                        return report;
                    }
                }
                // Reached when ImportOpt does not allow the needed action.
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 解析方案
        /// </summary>
        private ImportReportModel Data_Plan_Columns(ImportPackageModel data, out MPlan plan)
        {
            // Copies the package's columns into a new plan. The first value a validator rejects
            // ends parsing with an error naming that column's title and raw data. Columns the
            // switch does not list are ignored. plan is never null on return, even after an error.
            var report = new ImportReportModel();
            report.DataType = EDataType.Plan;
            report.isError = false;
            plan = new MPlan();
            try
            {
                foreach (var column in data.Package)
                {
                    // Keys are the Column values from the header mapping: the literal "Name", or
                    // the CsvCons constants.
                    switch (column.Column)
                    {
                        case "Name":
                            plan.Name = column.Data;
                            break;
                        case CsvCons.Status_推广状态:
                            // The initial value is only a placeholder for the out argument.
                            // plan.Pause is set only when IsPause accepts the cell.
                            var p1 = EPause.enable;
                            if (_Helper.IsPause(column.Data, out p1))
                            {
                                plan.Pause = p1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_日预算:
                            var b1 = 1d;
                            if (_Helper.IsBudget(column.Data, out b1))
                            {
                                plan.Budget = b1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_移动出价比例:
                            var r1 = 1d;
                            if (_Helper.IsPriceRatio(column.Data, out r1))
                            {
                                plan.PriceRatio = r1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_投放地域:
                            string re1;
                            if (_Helper.IsLocation(column.Data, out re1))
                            {
                                plan.Regions = re1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_投放时段:
                            string sc1;
                            if (_Helper.IsSchedule(column.Data, out sc1))
                            {
                                plan.Schedule = sc1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_计划否定关键词:
                            string nv1;
                            if (_Helper.IsKeywords(_Comm.Key, column.Data, out nv1))
                            {
                                plan.Negative = nv1;
                                // The count is derived from the normalized text returned by
                                // IsKeywords, not from the raw cell.
                                plan.NegativeCount = _Helper.GetNegativeCount(nv1);
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_计划精确否定关键词:
                            string env1;
                            if (_Helper.IsKeywords(_Comm.Key, column.Data, out env1))
                            {
                                plan.ExactNegative = env1;
                                plan.ExactNegativeCount = _Helper.GetNegativeCount(env1);
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_开始日期:
                            DateTime sds1;
                            if (_Helper.IsDate(column.Data, out sds1))
                            {
                                plan.StartDate = sds1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_结束日期:
                            DateTime eds1;
                            if (_Helper.IsDate(column.Data, out eds1))
                            {
                                plan.EndDate = eds1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                    }
                }
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(data.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 新增方案
        /// </summary>
        private ImportReportModel Data_Plan_Insert(ImportPackageModel package, DbConnection conn, GridIndexFactory planFixFac, TreeNodeFactory planNodeFac, TreeEditStatusFactory planStatusFac, MPlan plan, MPlan repPlan)
        {
            // Inserts a new plan. Defaults are applied first and the repeat and backup values are
            // computed after them. Validation problems do not stop the insert; they are stored as
            // LocalStatus JSON, one entry per column and error code.
            var report = new ImportReportModel();
            report.DataType = EDataType.Plan;
            report.isError = false;
            try
            {
                BPlan.SetAddDefault(_Comm.Key, plan);
                BPlan.UpdateRepeat(plan);
                BPlan.UpdateBak(plan);
                // A null column list validates the whole plan, because every field is new.
                var validResult = BPlan.ToValid(_Comm.Key, plan, null, true);
                List<LocalStatusModel> planStatuses = null;
                if ((validResult != null) && (validResult.Count() > 0))
                {
                    planStatuses = new List<LocalStatusModel>();
                    foreach (var item in validResult)
                    {
                        var status = new LocalStatusModel();
                        status.ColumnName = item.ColumnName;
                        status.ErrorCode = item.ErrorCode;
                        planStatuses.Add(status);
                    }
                }
                if ((planStatuses == null) || (planStatuses.Count == 0))
                {
                    // No validation entries are stored as an empty string, not an empty JSON list.
                    plan.LocalStatus = "";
                }
                else
                {
                    plan.LocalStatus = JsonHelper.SerializeObject(planStatuses);
                }
                var comm = (DbCommand)null;
                // Reuses the insert command cached for plans after the first insert of this run.
                if (_CommInsertDict.ContainsKey(EDataType.Plan))
                {
                    comm = _CommInsertDict[EDataType.Plan];
                }
                else
                {
                    comm = DalFactory.EditorDB.Plan.GetInsertCommand(conn);
                    _CommInsertDict[EDataType.Plan] = comm;
                }
                DalFactory.EditorDB.Plan.SetParameter(comm, plan);
                DalFactory.EditorDB.Plan.ExecuteNonQuery(comm);
                // Plans have no parent UUID, so a single -1 entry is enough to trigger
                // BPlan.RepeatValid later.
                _PlanUpdate[-1] = -1;
                // Plans are added under parent -1 in the index, tree and status factories.
                planFixFac.Add(EDataType.Plan, -1, plan.UUID);
                planNodeFac.Add(EDataType.Plan, -1, plan.UUID, 0, plan.Name, plan.Pause);
                planStatusFac.Add(EDataType.Plan, -1);
                // Registers the plan by name so that later group packages in the queue can find it
                // with AcrossGet_Plan.
                AcrossSet_Plan(plan.Name, plan);
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 修改方案
        /// </summary>
        private ImportReportModel Data_Plan_Update(ImportPackageModel package, DbConnection conn, TreeEditStatusFactory planStatusFac, MPlan plan, MPlan repPlan)
        {
            // Updates the existing plan found by repeat value. Only Tag, LocalStatus and the
            // package columns listed in the plan update-column map are written. Identity and tag
            // come from the stored plan, and validation entries are merged into its LocalStatus.
            var report = new ImportReportModel();
            report.DataType = EDataType.Plan;
            report.isError = false;
            try
            {
                var command = (DbCommand)null;
                var comm = (DbCommand)null;
                // Tag and LocalStatus are always written, because this method changes both.
                var _UpdateColumns = new List<string>() { "Tag", "LocalStatus" };
                foreach (var item in package.Package)
                {
                    if (ImportUpdateColumn.BaiduColumn.PlanColumn.ContainsKey(item.Column))
                    {
                        _UpdateColumns.Add(item.Column);
                    }
                }
                // The cached command keeps the column list of the first plan update in this run.
                if (_CommDict.ContainsKey(EDataType.Plan))
                {
                    command = _CommDict[EDataType.Plan];
                }
                else
                {
                    command = DalFactory.EditorDB.Plan.GetUpdateCommand(conn, 0, _UpdateColumns.ToArray());
                    _CommDict[EDataType.Plan] = command;
                }
                if (_CommTagDict.ContainsKey(EDataType.Plan))
                {
                    comm = _CommTagDict[EDataType.Plan];
                }
                else
                {
                    comm = DalFactory.EditorDB.Plan.GetDefaultTagCommand(conn, 0);
                    _CommTagDict[EDataType.Plan] = comm;
                }
                // The parsed plan has no identity of its own, so UUID, Tag and ID come from the
                // stored plan, which was fetched with exactly those columns.
                plan.UUID = repPlan.UUID;
                plan.Tag = repPlan.Tag;
                plan.ID = repPlan.ID;
                // Only the columns being written are validated.
                var validResult = BPlan.ToValid(_Comm.Key, plan, _UpdateColumns, true);
                List<LocalStatusModel> planStatuses = null;
                if ((validResult != null) && (validResult.Count() > 0))
                {
                    planStatuses = new List<LocalStatusModel>();
                    foreach (var item in validResult)
                    {
                        var status = new LocalStatusModel();
                        status.ColumnName = item.ColumnName;
                        status.ErrorCode = item.ErrorCode;
                        planStatuses.Add(status);
                    }
                }
                // Merges validation entries per column. Old entries for the columns being written
                // are replaced; others are kept. Example: old [Budget:e1, Regions:e2], written
                // columns include Budget, new result [Budget:e3] → [Regions:e2, Budget:e3]. With
                // no new errors it becomes [Regions:e2]; an empty list is stored as an empty
                // string.
                var oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(repPlan.LocalStatus);
                if ((planStatuses != null) && (planStatuses.Count > 0))
                {
                    if (oldStatus == null)
                    {
                        oldStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldStatus.RemoveAll(e => _UpdateColumns.Contains(e.ColumnName));
                    }
                    oldStatus.AddRange(planStatuses);
                }
                else
                {
                    if (oldStatus != null)
                    {
                        oldStatus.RemoveAll(e => _UpdateColumns.Contains(e.ColumnName));
                    }
                }
                if ((oldStatus == null) || (oldStatus.Count == 0))
                {
                    plan.LocalStatus = "";
                }
                else { plan.LocalStatus = JsonHelper.SerializeObject(oldStatus); }
                // Only a Default tag becomes Update. Any other tag already on the plan, such as
                // Add, is kept.
                if (plan.Tag == ETagType.Default) { plan.Tag = ETagType.Update; }
                _TagsUpdate.Add(plan.UUID);
                // UUID is bound separately because it selects the row; the column list binds the
                // values being written.
                DalFactory.EditorDB.Plan.SetParameter(command, "UUID", plan.UUID);
                DalFactory.EditorDB.Plan.SetParameter(command, plan, _UpdateColumns.ToArray());
                DalFactory.EditorDB.Plan.ExecuteNonQuery(command);
                // With IgnoreTagCheck at 0, the default-tag command runs for the same UUID after
                // each update.
                if(EditorConfig.IgnoreTagCheck==0)
                {
                    DalFactory.EditorDB.Plan.SetParameter(comm, "UUID", plan.UUID);
                    DalFactory.EditorDB.Plan.ExecuteNonQuery(comm);
                }
                planStatusFac.Add(EDataType.Plan, -1);
                // The updated plan is registered too, so groups under an existing plan also find
                // their parent.
                AcrossSet_Plan(plan.Name, plan);
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        #endregion
        #region 单元
        /// <summary>
        /// 整体操作单元
        /// </summary>
        private ImportReportModel Data_Group_Insert(DbConnection conn, GridIndexFactory planFixFac, TreeNodeFactory planNodeFac, TreeEditStatusFactory planStatusFac, ImportPackageModel package)
        {
            // Group entry point. The parent plan must already be registered by name from an
            // earlier plan package in this run. Without it, or with no columns, the method returns
            // an empty non-error report and writes nothing.
            var report = new ImportReportModel();
            report.DataType = EDataType.Group;
            report.isError = false;
            try
            {
                var parentPlan = AcrossGet_Plan(package.ParentPlanName);
                if ((package.Package == null) || (package.Package.Count() == 0) || (parentPlan == null)) { return report; }
                //基本解析
                var group = new MGroup();
                report = Data_Group_Columns(package, out group);
                //如果有异常则无法运行下去了
                if (report.isError) return report;
                //设置重复值
                BGroup.UpdateRepeat(group);
                //尝试获取对象（重复性获取也需要得到重复性的值）
                MGroup repGroup = null;
                // Repeat lookup is limited to the parent plan, so groups with the same name under
                // different plans are separate.
                repGroup = BGroup.GetByRepeat(_Comm.Key, parentPlan.UUID, group.Repeat, new string[] { "UUID", "ID", "PlanUUID", "PlanID", "Name", "Tag", "LocalStatus" });
                //执行更新添加
                if (repGroup == null)
                {
                    if ((_InfoModel.Setting.ImportOpt == ImportOperat.Insert) || (_InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate))
                    {
                        report = Data_Group_Insert(package, conn, planFixFac, planNodeFac, planStatusFac, group, repGroup, parentPlan);
                        return report;
                    }
                }
                else
                {
                    if ((_InfoModel.Setting.ImportOpt == ImportOperat.Update) || (_InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate))
                    {
                        report = Data_Group_Update(package, conn, planStatusFac, group, repGroup, parentPlan);
                        return report;
                    }
                }
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 解析单元
        /// </summary>
        private ImportReportModel Data_Group_Columns(ImportPackageModel data, out MGroup group)
        {
            // Copies group columns in the same way as Data_Plan_Columns. The first rejected value
            // ends parsing with an error for that column; unlisted columns are ignored.
            var report = new ImportReportModel();
            report.DataType = EDataType.Group;
            report.isError = false;
            group = new MGroup();
            try
            {
                foreach (var column in data.Package)
                {
                    switch (column.Column)
                    {
                        case "Name":
                            group.Name = column.Data;
                            break;
                        case CsvCons.Status_推广状态:
                            var p1 = EPause.enable;
                            if (_Helper.IsPause(column.Data, out p1))
                            {
                                group.Pause = p1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_默认出价:
                            var p22 = 1d;
                            if (_Helper.IsPrice(column.Data, out p22))
                            {
                                group.Price = p22;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        // Group negative keywords are read through the same CsvCons keys as plan
                        // negative keywords.
                        case CsvCons.Status_计划否定关键词:
                            string nv1;
                            if (_Helper.IsKeywords(_Comm.Key, column.Data, out nv1))
                            {
                                group.Negative = nv1;
                                group.NegativeCount = _Helper.GetNegativeCount(nv1);
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_计划精确否定关键词:
                            string env1;
                            if (_Helper.IsKeywords(_Comm.Key, column.Data, out env1))
                            {
                                group.ExactNegative = env1;
                                group.ExactNegativeCount = _Helper.GetNegativeCount(env1);
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                    }
                }
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(data.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 新增单元
        /// </summary>
        private ImportReportModel Data_Group_Insert(ImportPackageModel package, DbConnection conn, GridIndexFactory planFixFac, TreeNodeFactory planNodeFac, TreeEditStatusFactory planStatusFac, MGroup group, MGroup repGroup, MPlan _ParentPlan)
        {
            var report = new ImportReportModel();
            report.DataType = EDataType.Group;
            report.isError = false;
            try
            {
                // Defaults are applied before the parent identity is set, and the repeat and
                // backup values are computed only after both.
                BGroup.SetAddDefault(_Comm.Key, group);
                group.PlanUUID = _ParentPlan.UUID;
                group.PlanID = _ParentPlan.ID;
                BGroup.UpdateRepeat(group);
                BGroup.UpdateBak(group);
                var validResult = BGroup.ToValid(_Comm.Key, group, null, true);
                List<LocalStatusModel> planStatuses = null;
                if ((validResult != null) && (validResult.Count() > 0))
                {
                    planStatuses = new List<LocalStatusModel>();
                    foreach (var item in validResult)
                    {
                        var status = new LocalStatusModel();
                        status.ColumnName = item.ColumnName;
                        status.ErrorCode = item.ErrorCode;
                        planStatuses.Add(status);
                    }
                }
                if ((planStatuses == null) || (planStatuses.Count == 0))
                {
                    group.LocalStatus = "";
                }
                else
                {
                    group.LocalStatus = JsonHelper.SerializeObject(planStatuses);
                }
                var comm = (DbCommand)null;
                if (_CommInsertDict.ContainsKey(EDataType.Group))
                {
                    comm = _CommInsertDict[EDataType.Group];
                }
                else
                {
                    comm = DalFactory.EditorDB.Group.GetInsertCommand(conn);
                    _CommInsertDict[EDataType.Group] = comm;
                }
                DalFactory.EditorDB.Group.SetParameter(comm, group);
                DalFactory.EditorDB.Group.ExecuteNonQuery(comm);
                // Marks the parent plan for BGroup.RepeatValid at the end of the run.
                _GroupPlanUpdateHashSet[group.PlanUUID] = group.PlanUUID;
                // The new group is recorded under its parent plan's UUID in the index, tree and
                // status factories.
                planFixFac.Add(EDataType.Group, _ParentPlan.UUID, group.UUID);
                planNodeFac.Add(EDataType.Group, _ParentPlan.UUID, group.UUID, 0, group.Name, group.Pause);
                planStatusFac.Add(EDataType.Group, _ParentPlan.UUID);
                // Registers the group under its plan's name so that later keyword and idea
                // packages can find it.
                AcrossSet_Group(_ParentPlan.Name, group.Name, group);
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 修改单元
        /// </summary>
        private ImportReportModel Data_Group_Update(ImportPackageModel package, DbConnection conn, TreeEditStatusFactory planStatusFac, MGroup group, MGroup repGroup, MPlan _ParentPlan)
        {
            // Updates the existing group. It follows the same steps as Data_Plan_Update, and also
            // takes PlanUUID and PlanID from the stored group.
            var report = new ImportReportModel();
            report.DataType = EDataType.Group;
            report.isError = false;
            try
            {
                var command = (DbCommand)null;
                var comm = (DbCommand)null;
                var _UpdateColumns = new List<string>() { "Tag", "LocalStatus" };
                foreach (var item in package.Package)
                {
                    if (ImportUpdateColumn.BaiduColumn.GroupColumn.ContainsKey(item.Column))
                    {
                        _UpdateColumns.Add(item.Column);
                    }
                }
                if (_CommDict.ContainsKey(EDataType.Group))
                {
                    command = _CommDict[EDataType.Group];
                }
                else
                {
                    command = DalFactory.EditorDB.Group.GetUpdateCommand(conn, 0, _UpdateColumns.ToArray());
                    _CommDict[EDataType.Group] = command;
                }
                if (_CommTagDict.ContainsKey(EDataType.Group))
                {
                    comm = _CommTagDict[EDataType.Group];
                }
                else
                {
                    comm = DalFactory.EditorDB.Group.GetDefaultTagCommand(conn, 0);
                    _CommTagDict[EDataType.Group] = comm;
                }
                // All five values copied here are among the columns requested in the GetByRepeat
                // call.
                group.UUID = repGroup.UUID;
                group.Tag = repGroup.Tag;
                group.ID = repGroup.ID;
                group.PlanUUID = repGroup.PlanUUID;
                group.PlanID = repGroup.PlanID;
                var validResult = BGroup.ToValid(_Comm.Key, group, _UpdateColumns, true);
                List<LocalStatusModel> planStatuses = null;
                if ((validResult != null) && (validResult.Count() > 0))
                {
                    planStatuses = new List<LocalStatusModel>();
                    foreach (var item in validResult)
                    {
                        var status = new LocalStatusModel();
                        status.ColumnName = item.ColumnName;
                        status.ErrorCode = item.ErrorCode;
                        planStatuses.Add(status);
                    }
                }
                var oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(repGroup.LocalStatus);
                if ((planStatuses != null) && (planStatuses.Count > 0))
                {
                    if (oldStatus == null)
                    {
                        oldStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldStatus.RemoveAll(e => _UpdateColumns.Contains(e.ColumnName));
                    }
                    oldStatus.AddRange(planStatuses);
                }
                else
                {
                    if (oldStatus != null)
                    {
                        oldStatus.RemoveAll(e => _UpdateColumns.Contains(e.ColumnName));
                    }
                }

                if ((oldStatus == null) || (oldStatus.Count == 0))
                {
                    group.LocalStatus = "";
                }
                else
                {
                    group.LocalStatus = JsonHelper.SerializeObject(oldStatus);
                }
                // A Default tag becomes Update; any other tag is kept.
                if (group.Tag == ETagType.Default) { group.Tag = ETagType.Update; }
                _GroupUpdate.Add(group.UUID);
                DalFactory.EditorDB.Group.SetParameter(command, "UUID", group.UUID);
                DalFactory.EditorDB.Group.SetParameter(command, group, _UpdateColumns.ToArray());
                DalFactory.EditorDB.Group.ExecuteNonQuery(command);
                if(EditorConfig.IgnoreTagCheck==0)
                {
                    DalFactory.EditorDB.Group.SetParameter(comm, "UUID", group.UUID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(comm);
                }
                planStatusFac.Add(EDataType.Group, _ParentPlan.UUID);
                // The registered model keeps the stored group's Tag. Data_Idea_Insert uses that
                // tag to decide whether to look for existing ideas.
                AcrossSet_Group(_ParentPlan.Name, group.Name, group);
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        #endregion
        #region 关键词
        /// <summary>
        /// 设置关键词
        /// </summary>
        private ImportReportModel Data_Keyword_Insert(DbConnection conn, GridIndexFactory planFixFac, TreeEditStatusFactory planStatusFac, ImportPackageModel package)
        {
            // Keyword entry point. The parent group is found by plan and group name among groups
            // registered earlier in this run. With no such group, or no columns, nothing is
            // written and no error is reported.
            var report = new ImportReportModel();
            report.DataType = EDataType.Keyword;
            report.isError = false;
            try
            {
                // A null plan name with a non-empty group name makes the dictionary lookup throw
                // ArgumentNullException. The catch below turns this into an error for the line.
                var parentGroup = AcrossGet_Group(package.ParentPlanName, package.ParentGroupName);
                if ((package.Package == null) || (package.Package.Count() == 0) || (parentGroup == null)) { return report; }
                //关键词
                var keyword = new MKeyword();
                report = Data_Keyword_Columns(package, out keyword);
                //如果有异常则无法运行下去了
                if (report.isError) return report;
                //设置重复值
                BKeyword.UpdateRepeat(keyword);
                //尝试获取对象（重复性获取也需要得到重复性的值）
                MKeyword repKeyword = null;
                // Repeat lookup is limited to the parent plan and group. Only UUID, Tag and
                // LocalStatus are fetched, and they are all the update path uses.
                repKeyword = BKeyword.GetByRepeat(_Comm.Key, parentGroup.PlanUUID, parentGroup.UUID, keyword.Repeat, new string[] { "UUID", "Tag", "LocalStatus" });
                //执行更新添加
                if (repKeyword == null)
                {
                    if ((_InfoModel.Setting.ImportOpt == ImportOperat.Insert) || (_InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate))
                    {
                        report = Data_Keyword_Insert(package, conn, planFixFac, planStatusFac, keyword, repKeyword, parentGroup);
                        return report;
                    }
                }
                else
                {
                    if ((_InfoModel.Setting.ImportOpt == ImportOperat.Update) || (_InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate))
                    {
                        report = Data_Keyword_Update(package, conn, planStatusFac, keyword, repKeyword, parentGroup);
                        return report;
                    }
                }
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 解析关键词
        /// </summary>
        private ImportReportModel Data_Keyword_Columns(ImportPackageModel data, out MKeyword keyword)
        {
            // Copies keyword columns. Rejected status, price or match type values end parsing with
            // an error; URLs are only prefixed, never rejected.
            var report = new ImportReportModel();
            report.DataType = EDataType.Keyword;
            report.isError = false;
            keyword = new MKeyword();
            try
            {
                foreach (var column in data.Package)
                {
                    switch (column.Column)
                    {
                        case CsvCons.Status_关键词:
                            // A null keyword cell throws here, and the catch turns it into an
                            // error for the line.
                            keyword.Word = column.Data.Trim();
                            // The length is a byte count under Encoding.Default, so it depends on
                            // the process's default encoding. For example, "abc" gives 3 in any
                            // ASCII-compatible encoding.
                            keyword.WordLength = Encoding.Default.GetByteCount(keyword.Word);
                            break;
                        case CsvCons.Status_推广状态:
                            var p1 = EPause.enable;
                            if (_Helper.IsPause(column.Data, out p1))
                            {
                                keyword.Pause = p1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_默认出价:
                            var p2 = 1d;
                            if (_Helper.IsPrice(column.Data, out p2))
                            {
                                keyword.Price = p2;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_匹配方式:
                            var p3 = EMatchType.broad;
                            if (_Helper.GetMatchType(column.Data, out p3))
                            {
                                keyword.MatchType = p3;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_点击URL:
                            var url1 = column.Data;
                            CheckUrl(ref url1);
                            keyword.VisitUrl = url1;
                            break;
                        case CsvCons.Status_移动点击URL:
                            var murl1 = column.Data;
                            CheckUrl(ref murl1);
                            keyword.MobileVisitUrl = murl1;
                            break;
                    }
                }
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(data.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 新增关键词
        /// </summary>
        private ImportReportModel Data_Keyword_Insert(ImportPackageModel package, DbConnection conn, GridIndexFactory planFixFac, TreeEditStatusFactory planStatusFac, MKeyword keyword, MKeyword repKeyword, MGroup _ParentGroup)
        {
            var report = new ImportReportModel();
            report.DataType = EDataType.Keyword;
            report.isError = false;
            try
            {
                // Defaults come first, then the parent identity copied from the registered group,
                // then the repeat and backup values.
                BKeyword.SetAddDefault(_Comm.Key, keyword);
                keyword.PlanUUID = _ParentGroup.PlanUUID;
                keyword.PlanID = _ParentGroup.PlanID;
                keyword.GroupUUID = _ParentGroup.UUID;
                keyword.GroupID = _ParentGroup.ID;
                BKeyword.UpdateRepeat(keyword);
                BKeyword.UpdateBak(keyword);
                var validResult = BKeyword.ToValid(_Comm.Key, keyword, null, true);
                List<LocalStatusModel> planStatuses = null;
                if ((validResult != null) && (validResult.Count() > 0))
                {
                    planStatuses = new List<LocalStatusModel>();
                    foreach (var item in validResult)
                    {
                        var status = new LocalStatusModel();
                        status.ColumnName = item.ColumnName;
                        status.ErrorCode = item.ErrorCode;
                        planStatuses.Add(status);
                    }
                }
                if ((planStatuses == null) || (planStatuses.Count == 0))
                {
                    keyword.LocalStatus = "";
                }
                else
                {
                    keyword.LocalStatus = JsonHelper.SerializeObject(planStatuses);
                }
                var comm = (DbCommand)null;
                if (_CommInsertDict.ContainsKey(EDataType.Keyword))
                {
                    comm = _CommInsertDict[EDataType.Keyword];
                }
                else
                {
                    comm = DalFactory.EditorDB.Keyword.GetInsertCommand(conn);
                    _CommInsertDict[EDataType.Keyword] = comm;
                }
                DalFactory.EditorDB.Keyword.SetParameter(comm, keyword);
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(comm);
                // Marks the parent group for BKeyword.RepeatValid at the end of the run.
                _KeyGroupUpdateHashSet[keyword.GroupUUID] = keyword.GroupUUID;
                planFixFac.Add(EDataType.Keyword, _ParentGroup.UUID, keyword.UUID);
                planStatusFac.Add(EDataType.Keyword, _ParentGroup.UUID);
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 更新关键词
        /// </summary>
        private ImportReportModel Data_Keyword_Update(ImportPackageModel package, DbConnection conn, TreeEditStatusFactory planStatusFac, MKeyword keyword, MKeyword repKeyword, MGroup _ParentGroup)
        {
            // Updates the existing keyword. It follows the same steps as the plan and group
            // updates, using the keyword update-column map.
            var report = new ImportReportModel();
            report.DataType = EDataType.Keyword;
            report.isError = false;
            try
            {
                var command = (DbCommand)null;
                var comm = (DbCommand)null;
                var _UpdateColumns = new List<string>() { "Tag", "LocalStatus" };
                foreach (var item in package.Package)
                {
                    if (ImportUpdateColumn.BaiduColumn.KeywordColumn.ContainsKey(item.Column))
                    {
                        _UpdateColumns.Add(item.Column);
                    }
                }
                if (_CommDict.ContainsKey(EDataType.Keyword))
                {
                    command = _CommDict[EDataType.Keyword];
                }
                else
                {
                    command = DalFactory.EditorDB.Keyword.GetUpdateCommand(conn, 0, _UpdateColumns.ToArray());
                    _CommDict[EDataType.Keyword] = command;
                }
                if (_CommTagDict.ContainsKey(EDataType.Keyword))
                {
                    comm = _CommTagDict[EDataType.Keyword];
                }
                else
                {
                    comm = DalFactory.EditorDB.Keyword.GetDefaultTagCommand(conn, 0);
                    _CommTagDict[EDataType.Keyword] = comm;
                }
                // Only UUID and Tag are copied, because those are the identity columns the repeat
                // lookup fetched.
                keyword.UUID = repKeyword.UUID;
                keyword.Tag = repKeyword.Tag;
                var validResult = BKeyword.ToValid(_Comm.Key, keyword, _UpdateColumns, true);
                List<LocalStatusModel> planStatuses = null;
                if ((validResult != null) && (validResult.Count() > 0))
                {
                    planStatuses = new List<LocalStatusModel>();
                    foreach (var item in validResult)
                    {
                        var status = new LocalStatusModel();
                        status.ColumnName = item.ColumnName;
                        status.ErrorCode = item.ErrorCode;
                        planStatuses.Add(status);
                    }
                }
                var oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(repKeyword.LocalStatus);
                if ((planStatuses != null) && (planStatuses.Count > 0))
                {
                    if (oldStatus == null)
                    {
                        oldStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldStatus.RemoveAll(e => _UpdateColumns.Contains(e.ColumnName));
                    }
                    oldStatus.AddRange(planStatuses);
                }
                else
                {
                    if (oldStatus != null)
                    {
                        oldStatus.RemoveAll(e => _UpdateColumns.Contains(e.ColumnName));
                    }
                }
                if ((oldStatus == null) || (oldStatus.Count == 0))
                {
                    keyword.LocalStatus = "";
                }
                else
                {
                    keyword.LocalStatus = JsonHelper.SerializeObject(oldStatus);
                }
                if (keyword.Tag == ETagType.Default) { keyword.Tag = ETagType.Update; }
                // Records the UUID of each keyword updated in this run.
                _KeyUpdate.Add(keyword.UUID);
                DalFactory.EditorDB.Keyword.SetParameter(command, "UUID", keyword.UUID);
                DalFactory.EditorDB.Keyword.SetParameter(command, keyword, _UpdateColumns.ToArray());
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(command);
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Keyword.SetParameter(comm, "UUID", keyword.UUID);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(comm);
                }
                planStatusFac.Add(EDataType.Keyword, _ParentGroup.UUID);
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        #endregion
        #region 创意
        /// <summary>
        /// 设置创意
        /// </summary>
        private ImportReportModel Data_Idea_Insert(DbConnection conn, GridIndexFactory planFixFac, TreeEditStatusFactory planStatusFac, ImportPackageModel package)
        {
            // Idea entry point. It works like Data_Keyword_Insert, except that the existing-idea
            // lookup is skipped when the parent group carries the Add tag.
            var report = new ImportReportModel();
            report.DataType = EDataType.Idea;
            report.isError = false;
            try
            {
                var parentGroup = AcrossGet_Group(package.ParentPlanName, package.ParentGroupName);
                if ((package.Package == null) || (package.Package.Count() == 0) || (parentGroup == null)) { return report; }
                //创意
                var idea = new MIdea();
                report = Data_Idea_Columns(package, out idea);
                //如果有异常则无法运行下去了
                if (report.isError) return report;
                //设置重复值
                BIdea.UpdateRepeat(idea);
                //尝试获取对象（重复性获取也需要得到重复性的值）
                MIdea repIdea = null;
                // When the parent group carries ETagType.Add, no lookup is made and the idea
                // always takes the insert path, if ImportOpt allows inserts.
                if (parentGroup.Tag == ETagType.Add)
                {
                    repIdea = null;
                }
                else
                {
                    repIdea = BIdea.GetByRepeat(_Comm.Key, parentGroup.PlanUUID, parentGroup.UUID, idea.Repeat, new string[] { "UUID", "Tag", "LocalStatus" });
                }
                //执行更新添加
                if (repIdea == null)
                {
                    if ((_InfoModel.Setting.ImportOpt == ImportOperat.Insert) || (_InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate))
                    {
                        report = Data_Idea_Insert(package, conn, planFixFac, planStatusFac, idea, repIdea, parentGroup);
                        return report;
                    }
                }
                else
                {
                    if ((_InfoModel.Setting.ImportOpt == ImportOperat.Update) || (_InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate))
                    {
                        report = Data_Idea_Update(package, conn, planStatusFac, idea, repIdea, parentGroup);
                        return report;
                    }
                }
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 解析创意
        /// </summary>
        private ImportReportModel Data_Idea_Columns(ImportPackageModel data, out MIdea idea)
        {
            // Copies idea columns. Only the status value is validated here; text fields are taken
            // as they are, and click URLs are prefixed by CheckUrl.
            var report = new ImportReportModel();
            report.DataType = EDataType.Idea;
            report.isError = false;
            idea = new MIdea();
            try
            {
                foreach (var column in data.Package)
                {
                    switch (column.Column)
                    {
                        case CsvCons.Status_创意标题:
                            idea.Title = column.Data;
                            break;
                        case CsvCons.Status_推广状态:
                            var p1 = EPause.enable;
                            if (_Helper.IsPause(column.Data, out p1))
                            {
                                idea.Pause = p1;
                            }
                            else { report.isError = true; report.ErrorData = ColumnToErrorModel(data.Line, column.Title, column.Data, "用户数据格式出错"); return report; }
                            break;
                        case CsvCons.Status_推广描述1:
                            idea.Desc1 = column.Data;
                            break;
                        case CsvCons.Status_推广描述2:
                            // continue moves to the next column. Desc2 is read only when Desc2Opt
                            // is Reserve; for any other option idea.Desc2 keeps its initial value.
                            if (_InfoModel.Setting.Desc2Opt != Desc2Operat.Reserve) { continue; }
                            idea.Desc2 = column.Data;
                            break;
                        case CsvCons.Status_点击URL:
                            var url1 = column.Data;
                            CheckUrl(ref url1);
                            idea.VisitUrl = url1;
                            break;
                        case CsvCons.Status_展现URL:
                            idea.ShowUrl = column.Data;
                            break;
                        case CsvCons.Status_移动访问URL:
                            // Display URLs are copied unchanged, with no prefix, unlike the click
                            // URLs.
                            idea.MobileShowUrl = column.Data;
                            break;
                        case CsvCons.Status_移动点击URL:
                            var murl1 = column.Data;
                            CheckUrl(ref murl1);
                            idea.MobileVisitUrl = murl1;
                            break;
                    }
                }
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(data.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 新增创意
        /// </summary>
        private ImportReportModel Data_Idea_Insert(ImportPackageModel package, DbConnection conn, GridIndexFactory planFixFac, TreeEditStatusFactory planStatusFac, MIdea idea, MIdea repIdea, MGroup _ParentGroup)
        {
            // Inserts a new idea under the registered parent group, following the same steps as
            // the keyword insert.
            var report = new ImportReportModel();
            report.DataType = EDataType.Idea;
            report.isError = false;
            try
            {
                BIdea.SetAddDefault(_Comm.Key, idea);
                idea.PlanUUID = _ParentGroup.PlanUUID;
                idea.PlanID = _ParentGroup.PlanID;
                idea.GroupUUID = _ParentGroup.UUID;
                idea.GroupID = _ParentGroup.ID;
                BIdea.UpdateRepeat(idea);
                BIdea.UpdateBak(idea);
                var validResult = BIdea.ToValid(_Comm.Key, idea, null, true);
                List<LocalStatusModel> planStatuses = null;
                if ((validResult != null) && (validResult.Count() > 0))
                {
                    planStatuses = new List<LocalStatusModel>();
                    foreach (var item in validResult)
                    {
                        var status = new LocalStatusModel();
                        status.ColumnName = item.ColumnName;
                        status.ErrorCode = item.ErrorCode;
                        planStatuses.Add(status);
                    }
                }
                if ((planStatuses == null) || (planStatuses.Count == 0))
                {
                    idea.LocalStatus = "";
                }
                else
                {
                    idea.LocalStatus = JsonHelper.SerializeObject(planStatuses);
                }
                var comm = (DbCommand)null;
                if (_CommInsertDict.ContainsKey(EDataType.Idea))
                {
                    comm = _CommInsertDict[EDataType.Idea];
                }
                else
                {
                    comm = DalFactory.EditorDB.Idea.GetInsertCommand(conn);
                    _CommInsertDict[EDataType.Idea] = comm;
                }
                DalFactory.EditorDB.Idea.SetParameter(comm, idea);
                DalFactory.EditorDB.Idea.ExecuteNonQuery(comm);
                // Marks the parent group for BIdea.RepeatValid at the end of the run.
                _IdeaGroupUpdateHashSet[idea.GroupUUID] = idea.GroupUUID;
                planFixFac.Add(EDataType.Idea, _ParentGroup.UUID, idea.UUID);
                planStatusFac.Add(EDataType.Idea, _ParentGroup.UUID);
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        /// <summary>
        /// 更新创意
        /// </summary>
        private ImportReportModel Data_Idea_Update(ImportPackageModel package, DbConnection conn, TreeEditStatusFactory planStatusFac, MIdea idea, MIdea repIdea, MGroup _ParentGroup)
        {
            // Updates the existing idea, with the same LocalStatus merge and tag handling as the
            // other updates.
            var report = new ImportReportModel();
            report.DataType = EDataType.Idea;
            report.isError = false;
            try
            {
                var command = (DbCommand)null;
                var comm = (DbCommand)null;
                var _UpdateColumns = new List<string>() { "Tag", "LocalStatus" };
                foreach (var item in package.Package)
                {
                    // With Desc2Opt set to Ignore, the second description is left out of the
                    // written columns, so the stored value is not changed.
                    if ((item.Column == CsvCons.Status_推广描述2) && (_InfoModel.Setting.Desc2Opt == Desc2Operat.Ignore))
                    {
                        continue;
                    }
                    if (ImportUpdateColumn.BaiduColumn.IdeaColumn.ContainsKey(item.Column))
                    {
                        _UpdateColumns.Add(item.Column);
                    }
                }

                if (_CommDict.ContainsKey(EDataType.Idea))
                {
                    command = _CommDict[EDataType.Idea];
                }
                else
                {
                    command = DalFactory.EditorDB.Idea.GetUpdateCommand(conn, 0, _UpdateColumns.ToArray());
                    _CommDict[EDataType.Idea] = command;
                }
                if (_CommTagDict.ContainsKey(EDataType.Idea))
                {
                    comm = _CommTagDict[EDataType.Idea];
                }
                else
                {
                    comm = DalFactory.EditorDB.Idea.GetDefaultTagCommand(conn, 0);
                    _CommTagDict[EDataType.Idea] = comm;
                }
                idea.UUID = repIdea.UUID;
                idea.Tag = repIdea.Tag;
                var validResult = BIdea.ToValid(_Comm.Key, idea, _UpdateColumns, true);
                List<LocalStatusModel> planStatuses = null;
                if ((validResult != null) && (validResult.Count() > 0))
                {
                    planStatuses = new List<LocalStatusModel>();
                    foreach (var item in validResult)
                    {
                        var status = new LocalStatusModel();
                        status.ColumnName = item.ColumnName;
                        status.ErrorCode = item.ErrorCode;
                        planStatuses.Add(status);
                    }
                }
                var oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(repIdea.LocalStatus);
                if ((planStatuses != null) && (planStatuses.Count > 0))
                {
                    if (oldStatus == null)
                    {
                        oldStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldStatus.RemoveAll(e => _UpdateColumns.Contains(e.ColumnName));
                    }
                    oldStatus.AddRange(planStatuses);
                }
                else
                {
                    if (oldStatus != null)
                    {
                        oldStatus.RemoveAll(e => _UpdateColumns.Contains(e.ColumnName));
                    }
                }
                if ((oldStatus == null) || (oldStatus.Count == 0))
                {
                    idea.LocalStatus = "";
                }
                else
                {
                    idea.LocalStatus = JsonHelper.SerializeObject(oldStatus);
                }
                if (idea.Tag == ETagType.Default) { idea.Tag = ETagType.Update; }
                _IdeaUpdate.Add(idea.UUID);
                DalFactory.EditorDB.Idea.SetParameter(command, "UUID", idea.UUID);
                DalFactory.EditorDB.Idea.SetParameter(command, idea, _UpdateColumns.ToArray());
                DalFactory.EditorDB.Idea.ExecuteNonQuery(command);
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Idea.SetParameter(comm, "UUID", idea.UUID);
                    DalFactory.EditorDB.Idea.ExecuteNonQuery(comm);
                }
                planStatusFac.Add(EDataType.Idea, _ParentGroup.UUID);
                return report;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                report.isError = true;
                report.ErrorData = ColumnToErrorModel(package.Line, null, null, exception.Message);
                return report;
            }
        }
        #endregion
        #endregion
        #region Tools
        /// <summary>
        /// 校验文件
        /// </summary>
        public string Check(string aFilePath)
        {
            // Returns an empty string when the file can be used, and otherwise a message. It also
            // sets _Encoding from the file so the first line is decoded correctly.
            try
            {
                if (string.IsNullOrEmpty(aFilePath) || !File.Exists(aFilePath))
                {
                    return "无法加载指定的CSV文件。";
                }
                try
                {
                    // Opening for read and closing at once checks that the file can be opened,
                    // before any parsing.
                    using (var f = new FileStream(aFilePath, FileMode.Open, FileAccess.Read)) { }
                }
                catch (System.Exception exception)
                {
                    return "CSV文件无法加载：" + exception.Message;
                }
                // The detected encoding is kept in _Encoding. SetTextLine detects it again from
                // the same path before reading.
                _Encoding = MyTools.GetFileType(aFilePath);
                var line1 = "";
                using (StreamReader sr = new StreamReader(aFilePath, _Encoding))
                {
                    line1 = sr.ReadLine();
                }
                if (string.IsNullOrEmpty(line1))
                {
                    return "CSV文件中不存在任何数据。";
                }
                // The first line must contain a tab, or the file is refused.
                if (!line1.Contains("\t"))
                {
                    return "CSV文件格式不符合标准格式，仅支持Tab符分隔。";
                }
                return "";
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return exception.Message;
            }
        }
        /// <summary>
        /// Csv分隔符，只支持一种，多余默认，但是优先逗号（符合是不改动原则）
        /// </summary>
        private void SetTextLine()
        {
            // Chooses the delimiter from the first line: a comma anywhere in it selects a comma,
            // otherwise a tab. For example, a first line "a\tb" gives a tab, and "a,b\tc" gives a
            // comma.
            try
            {
                var filesrc = _InfoModel.CsvPath;
                _Encoding = MyTools.GetFileType(filesrc);
                var line1 = "";
                using (StreamReader sr = new StreamReader(filesrc, _Encoding))
                {
                    line1 = sr.ReadLine();
                }
                if (line1.Contains(","))
                {
                    _Delimiter = ",";
                    return;
                }
                else
                {
                    _Delimiter = "\t";
                }
            }
            catch (System.Exception exception)
            {
                // If reading fails, the error is logged and _Delimiter keeps its earlier value.
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }
        /// <summary>
        /// 获取本次导入的数据类型
        /// </summary>
        private EDataType GetReadingDataType(CsvReader reader)
        {
            // Classifies a row by the most specific non-empty key field, in the order idea title,
            // keyword, group name, plan name. For example, a row with plan, group and keyword
            // filled but an empty idea title is a Keyword. A row with none of them, or a read
            // error, gives NONE.
            try
            {
                var type = EDataType.Idea;
                if (_SelHeader.ContainsKey(type))
                {
                    if (_SelHeader[type].ContainsKey(CsvCons.Status_创意标题))
                    {
                        var index = _SelHeader[type][CsvCons.Status_创意标题].Index;
                        if (!string.IsNullOrEmpty(reader.GetField<string>(index)))
                        {
                            return EDataType.Idea;
                        }
                    }
                }
                var type1 = EDataType.Keyword;
                if (_SelHeader.ContainsKey(type1))
                {
                    if (_SelHeader[type1].ContainsKey(CsvCons.Status_关键词))
                    {
                        var index = _SelHeader[type1][CsvCons.Status_关键词].Index;
                        if (!string.IsNullOrEmpty(reader.GetField<string>(index)))
                        {
                            return EDataType.Keyword;
                        }
                    }
                }
                var type2 = EDataType.Group;
                if (_SelHeader.ContainsKey(type2))
                {
                    if (_SelHeader[type2].ContainsKey("Name"))
                    {
                        var index = _SelHeader[type2]["Name"].Index;
                        if (!string.IsNullOrEmpty(reader.GetField<string>(index)))
                        {
                            return EDataType.Group;
                        }
                    }
                }
                var type3 = EDataType.Plan;
                if (_SelHeader.ContainsKey(type3))
                {
                    if (_SelHeader[type3].ContainsKey("Name"))
                    {
                        var index = _SelHeader[type3]["Name"].Index;
                        if (!string.IsNullOrEmpty(reader.GetField<string>(index)))
                        {
                            return EDataType.Plan;
                        }
                    }
                }
                return EDataType.NONE;
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return EDataType.NONE;
            }
        }
        /// <summary>
        /// 转换错误格式
        /// </summary>
        private ImportErrorModel ColumnToErrorModel(int aLine, string aColumn, string aData, string aErrorDesc)
        {
            // Builds the error entry for a line. Each string passes through
            // _StringCache.GetReference, like the parsed values elsewhere in the class.
            return new ImportErrorModel
            {
                Line = aLine,
                Column = _StringCache.GetReference(aColumn),
                Data = _StringCache.GetReference(aData),
                Desc = _StringCache.GetReference(aErrorDesc)
            };
        }
        /// <summary>
        /// 特殊处理حttp
        /// </summary>
        private void CheckUrl(ref string str)
        {
            try
            {
                if (!string.IsNullOrEmpty(str) && !str.StartsWith("http") && !str.StartsWith("حttp"))
                {
                    str = "http://" + str;
                }
            }
            catch (System.Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }
        /// <summary>
        /// 跨线程访问 计划
        /// </summary>
        private void AcrossSet_Plan(string aPlanName, MPlan aPlanModel)
        {
            // A null name is ignored. The same name a second time overwrites the earlier model, so
            // the last plan written with that name wins.
            if (aPlanName == null) { return; }
            lock (_AllPlanDict)
            {
                _AllPlanDict[aPlanName] = aPlanModel;
            }
        }
        /// <summary>
        /// 跨线程访问 计划
        /// </summary>
        private MPlan AcrossGet_Plan(string aPlanName)
        {
            // Returns null for a null name or a plan not registered yet. Callers treat null as
            // "skip without error".
            MPlan _ParentPlan = null;
            if (aPlanName != null)
            {
                lock (_AllPlanDict)
                {
                    _AllPlanDict.TryGetValue(aPlanName, out _ParentPlan);
                }
            }
            return _ParentPlan;
        }
        /// <summary>
        /// 跨线程访问 单元
        /// </summary>
        private void AcrossSet_Group(string aPlanName, string aGroupName, MGroup aGroupModel)
        {
            // The inner map for a plan is created the first time a group is registered under it. A
            // later group with the same plan and group names replaces the earlier one.
            if ((aPlanName == null) || (aGroupName == null)) { return; }
            lock (_AllGroupDict)
            {
                if (!_AllGroupDict.ContainsKey(aPlanName))
                {
                    _AllGroupDict[aPlanName] = new ConcurrentDictionary<string, MGroup>();
                }
                _AllGroupDict[aPlanName][aGroupName] = aGroupModel;
            }
        }
        /// <summary>
        /// 跨线程访问 单元
        /// </summary>
        private MGroup AcrossGet_Group(string aPlanName, string aGroupName)
        {
            // Returns null for a null or empty group name, or an unregistered pair. A null plan
            // name with a non-empty group name throws from ContainsKey.
            MGroup _ParentGroup = null;
            if (!string.IsNullOrEmpty(aGroupName))
            {
                lock (_AllGroupDict)
                {
                    if (_AllGroupDict.ContainsKey(aPlanName))
                    {
                        _AllGroupDict[aPlanName].TryGetValue(aGroupName, out _ParentGroup);
                    }
                }
            }
            return _ParentGroup;
        }
        private void Data_Formatter(ImportPackageModel package)
        {
            // Single entry point onto the queue for the reader. It puts a limit on memory use and
            // lets a cancel stop the reader even while it is held back.
            if (_InsertQueue != null)
            {
                if (_InsertQueue.Count > EditorConfig.QueueMaxCount)
                {
                    while (true)
                    {
                        if (_Comm.IsCancel || (_InsertQueue.Count <= EditorConfig.QueueMaxCount)) { break; }
                        // Back-pressure: the reader waits in 1 ms steps while the queue holds more
                        // than QueueMaxCount packages. This bounds memory on large files. A cancel
                        // ends the wait, and a package other than the null end marker is then
                        // dropped rather than queued.
                        System.Threading.Thread.Sleep(1);
                    }
                }
                // The null end marker is still queued after a cancel, because the worker may be
                // blocked in Take and needs it to finish and release its writer.
                if (_Comm.IsCancel && (package != null)) { return; }
                _InsertQueue.Add(package);
            }
        }
        private void CsvHelperReadingExceptionCallback(System.Exception arg1, IReader arg2)
        {
            // Only logs. Together with the false returned from the configured handler, a record
            // that fails to parse does not stop the import.
            ServiceLocator.GetLogParent().Print.Error(arg1);
        }
        #endregion
    }
}
