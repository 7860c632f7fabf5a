/*
 * Reads a delimited text file and writes its rows into the editor database as plans, groups,
 * keywords and ideas, inserting or updating each record according to the chosen import option. The
 * constructor starts a background consumer thread, and Import then reads the file on the calling
 * thread. Each row is classified by which key column is filled and queued as a package of column
 * values. The first time a parent plan or group name appears, a name-only package for it is queued
 * ahead of the row, so the parent is written first. The consumer writes packages in queue order
 * inside one database transaction and caches written plans and groups by name so child rows can
 * find them. A null package ends the consumer, which then runs the RepeatValid passes and commits,
 * or rolls back on cancel or failure; Import waits for that before returning.
 */
using Editor.DalInterface;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Editor.BLL.EditorDB;
using CsvHelper;
using Editor.Domain;
using Editor.Domain.Error;
using Editor.BLL.Factory;
using Editor.Domain.Common.StringCache;
using System.Data.Common;
using System.Threading;
using Editor.Domain.Common.Import;
using Pro.Common;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// CSV 导入搜狗
    /// </summary>
    public class CsvImportSogou
    {
        //初始化
        //1.按一定的计数数量将更新和插入完成
        //2.读取字段，标识每一字段所在的列
        //3.通过列号依次识别计划，单元，创意关键词
        #region 参数
        /// <summary>
        ///  任务线程
        /// </summary>
        private TaskCommand _Task;
        /// <summary>
        /// 导入选择设置
        /// </summary>
        private ImportSelectResult _SelectInfo;
        /// <summary>
        /// 编码
        /// </summary>
        private Encoding _FileEncoding = Encoding.Default;
        /// <summary>
        /// 分隔符
        /// </summary>
        private string _ImportSeparateStr = CharHelper.Comma;

        //缓存字符串
        private StringReference stringReference;
        
        /// <summary>
        /// Update commands, one per data type, made on the first update of that type over the
        /// consumer's connection and reused for every later update. The column list is fixed when
        /// the command is made, so each later update of the same type binds its values into the
        /// columns chosen by the first one.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> _batchUpdateCommand = new ConcurrentDictionary<EDataType, DbCommand>();
        /// <summary>
        /// Commands keyed only by UUID, one per data type. They run after each update while
        /// EditorConfig.IgnoreTagCheck is 0, and are made once and reused like the update commands
        /// above.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> _batchUpdateTagCommand = new ConcurrentDictionary<EDataType, DbCommand>();
        /// <summary>
        /// Insert commands, one per data type, made on the first insert over the consumer's
        /// connection. SetParameter fills every field of the object on each insert, so one command
        /// serves every row of its type.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> _batchInsertCommand = new ConcurrentDictionary<EDataType, DbCommand>();

        //分组
        private ConcurrentDictionary<string, ConcurrentDictionary<string, MGroup>> _NewGroup = new ConcurrentDictionary<string, ConcurrentDictionary<string, MGroup>>();

        //计划
        private ConcurrentDictionary<string, MPlan> _NewPlan = new ConcurrentDictionary<string, MPlan>();

        //分组
        private ConcurrentDictionary<string, ConcurrentDictionary<string, string>> _NewExist = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();

        //记录影响的分组
        private ConcurrentDictionary<long, long> _EditGroupID2 = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Receives the UUID of each keyword row changed by AfterKeywordUpdateDataObj.
        /// _EditGroupID2 above is keyed by the group UUID of each inserted keyword, and that key
        /// list is what BKeyword.RepeatValid gets once the queue ends.
        /// </summary>
        private List<long> _NewEditGroupID2 = new List<long>();

        //记录影响的分组
        private ConcurrentDictionary<long, long> _EditIdeaID3 = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Receives the UUID of each idea row changed by AfterIdeaUpdateDataObj. _EditIdeaID3 above
        /// is keyed by the group UUID of each inserted idea and feeds BIdea.RepeatValid after the
        /// queue ends.
        /// </summary>
        private List<long> _NewEditIdeaID3 = new List<long>();

        //记录影响的计划
        private ConcurrentDictionary<long, long> _EditGroupID1 = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Receives the UUID of each group row changed by AfterGroupUpdateDataObj. _EditGroupID1
        /// above is keyed by the plan UUID of each plan that got a new group, and those plan UUIDs
        /// are passed to BGroup.RepeatValid.
        /// </summary>
        private List<long> _NewEditGroupID1 = new List<long>();

        //记录影响的计划
        private ConcurrentDictionary<long, long> _EditPlanID = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Receives the UUID of each plan row changed by AfterPlanUpdateDataObj. _EditPlanID above
        /// is written only on plan insert, always with key -1, so it acts as a flag that makes
        /// BPlan.RepeatValid run over the whole connection.
        /// </summary>
        private List<long> _NewEditPlanID = new List<long>();

        /// <summary>
        ///  数量统计
        /// </summary>
        int sumCount = 1;
        /// <summary>
        /// Rows handled so far, raised through MyTools.CountIncrement by both threads: by the
        /// reader for rows without data and by the consumer for packages that count. sumCount is
        /// replaced in Import by FileHelper.GetMaxCount before reading, and the pair goes to
        /// _Task.ReportValue as progress.
        /// </summary>
        int progressCount = 0;

        /// <summary>
        /// 导入处理是否完成
        /// </summary>
        private bool IsExecuteImportComplete;

        /// <summary>
        /// 导入提示
        /// </summary>
        private ImportResult _Inforesult;

        /// <summary>
        /// 需要读取的字段
        /// </summary>
        private ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>> _EditorColumn;
        #endregion

        #region 线程
        /// <summary>
        /// 对象缓存
        /// </summary>
        BlockingCollection<ImportPackageModel> _ImportOldData;
        //导入处理线程
        Thread HandMsgThread;
        #endregion

        /// <summary>
        /// 计划导入
        /// </summary>
        CsvImportHelperQH360 _CsvImportHelper;

        /// <summary>
        /// Sets up state and starts ExecuteImport on a background thread at once, so the consumer
        /// is already waiting in Take before Import queues anything. _Inforesult and _EditorColumn
        /// are created before the try, so they exist even if a later step fails; such a failure is
        /// only logged and the instance is still returned. As a background thread it does not keep
        /// the process alive on exit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CsvImportSogou(TaskCommand aComm, ImportSelectResult aInfoModel)
        {
            // Result starts true. Either thread sets it false on failure, and both the reading
            // loop and the consumer loop stop as soon as they see it false.
            _Inforesult = new ImportResult()
            {
                Result = true,
            };
            // Filled by Import from the header row: data type, then column key, to the header
            // entry holding the column's index in the file. GetDataType and the package builder
            // read it for every row.
            _EditorColumn = new ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>>();

            // Every field check and parse at all four levels goes through this helper's Is* and
            // GetMatchType methods. Each returns false for a value it rejects, and the caller
            // turns that into a line error.
            _CsvImportHelper = new CsvImportHelperQH360();
            try
            {
                _Task = aComm;
                _SelectInfo = aInfoModel;
                IsExecuteImportComplete = false;

                // Cache through which row text, column keys and error texts pass before they are
                // stored in packages and error models.
                stringReference = new StringReference();

                // Queue between the reader and the consumer. It is not bounded here; InsertData
                // holds the reader back once the count passes EditorConfig.QueueMaxCount.
                _ImportOldData = new BlockingCollection<ImportPackageModel>();
                if (HandMsgThread == null)
                {
                    // Each new instance starts its own consumer thread here. It runs for exactly
                    // one import and ends when it takes the null package.
                    HandMsgThread = new Thread(ExecuteImport);
                    HandMsgThread.IsBackground = true;//Isbackgroud指示该线程是否为后台线程，
                    //如果是后台线程，那么它将被自动终止，否则该线程将一直执行下去，直到任务栏上关闭整个程序的按钮被按下为止 
                    HandMsgThread.Start();
                }
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 线程更新错误数据
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ExecuteImport()
        {

            // Consumer run on the background thread. Every package is written over one DBHelper
            // connection inside one transaction. The grid index, tree node and tree edit status
            // factories collect their changes in memory and are committed only after the database
            // commit succeeds. IsExecuteImportComplete is set in finally on every path, which is
            // what releases the waiting loop in Import.
            DBHelper bDbHelper = null;
            bool inTransaction = false;
            try
            {
                bDbHelper = new DBHelper(_Task.Key);
                // inTransaction records whether BeginTransaction succeeded, so the catch block
                // rolls back only a transaction that was actually begun.
                bDbHelper.BeginTransaction();
                inTransaction = true;
                // Created once per import and passed down to every write method; their Commit
                // calls come last, after the database commit.
                GridIndexFactory gridIndexFactory = new GridIndexFactory(_Task.Key);
                TreeNodeFactory treeNodeFactory = new TreeNodeFactory(_Task.Key);
                TreeEditStatusFactory treeEditStatusFactory = new TreeEditStatusFactory(_Task.Key);
                //获取前面检测的结果
                while (true)
                {
                    // Checked before Take so that a cancel or a failure seen earlier does not wait
                    // for another package.
                    if (_Task.IsCancel == true || !_Inforesult.Result) break;

                    // Blocks until the reader queues a package. Packages arrive in the order
                    // Import queued them, which is why a parent plan or group package is always
                    // handled before the child rows that follow it.
                    ImportPackageModel aItem = _ImportOldData.Take();

                    // Checked again after Take, because a cancel or a failure can happen while
                    // waiting. A null package is the end marker queued by Import on every exit
                    // path.
                    if (_Task.IsCancel == true || !_Inforesult.Result || aItem == null) break;

                    // A NONE package is reported as a line error with no column or data, and it
                    // always counts toward progress.
                    if (aItem.DataType == EDataType.NONE)
                    {
                        //数量统计
                        ImportReportModel errorReportModel = new ImportReportModel();//生成数据改变
                        errorReportModel.DataType = EDataType.NONE;
                        errorReportModel.ErrorData = AddErrorMessage(aItem.Line, null, null, Define.DIC["Import_ErrorFileNotFoundData"]);
                        errorReportModel.isError = true;

                        MyTools.CountIncrement(ref progressCount);
                        _Task.ReportValue(progressCount, sumCount, errorReportModel);
                    }
                    else
                    {
                        ImportReportModel checkReportModel = new ImportReportModel();
                        // Each handler returns its own report and catches its own exceptions, so a
                        // bad row becomes an error entry and the loop goes on. A type with no case
                        // here keeps the fresh report made above.
                        switch (aItem.DataType)
                        {
                            case EDataType.Plan:
                                checkReportModel = AfterPlan(bDbHelper.Conn, gridIndexFactory, treeNodeFactory, treeEditStatusFactory, aItem);
                                break;
                            case EDataType.Group:
                                checkReportModel = AfterGroup(bDbHelper.Conn, gridIndexFactory, treeNodeFactory, treeEditStatusFactory, aItem);
                                break;
                            case EDataType.Keyword:
                                checkReportModel = AfterKeyword(bDbHelper.Conn, gridIndexFactory, treeEditStatusFactory, aItem);
                                break;
                            case EDataType.Idea:
                                checkReportModel = AfterIdea(bDbHelper.Conn, gridIndexFactory, treeEditStatusFactory, aItem);
                                break;

                        }
                        // Name-only parent packages made by the reader carry IgnoreProgress, so
                        // each file row counts once. For example, a keyword row whose plan and
                        // group names are both new queues three packages, but progress rises by
                        // one.
                        if (!aItem.IgnoreProgress)
                        {
                            MyTools.CountIncrement(ref progressCount);
                        }

                        // The report is sent for every package, including ones that wrote nothing,
                        // so the caller sees each row's outcome.
                        _Task.ReportValue(progressCount, sumCount, checkReportModel);
                    }
                }

                // On cancel or failure everything written in this run is rolled back and the
                // factories are never committed. Result is forced false so that Import returns a
                // failed result; finally still releases the writer and marks the run complete.
                if (_Task.IsCancel == true || !_Inforesult.Result)
                {
                    _Inforesult.Result = false;
                    bDbHelper.Rollback();
                    return;
                }

                // The RepeatValid passes run only for levels that had inserts, inside the same
                // transaction, before commit. Plans are checked over the whole connection; the
                // other levels are limited to the collected parent UUIDs.
                if (_EditPlanID.Count > 0)
                {
                    BPlan.RepeatValid(bDbHelper.Conn);
                }

                if (_EditGroupID1.Count > 0)
                {
                    BGroup.RepeatValid(bDbHelper.Conn, _EditGroupID1.Keys.ToList());
                }

                if (_EditGroupID2.Count > 0)
                {
                    BKeyword.RepeatValid(bDbHelper.Conn, _EditGroupID2.Keys.ToList());
                }

                if (_EditIdeaID3.Count > 0)
                {
                    BIdea.RepeatValid(bDbHelper.Conn, _EditIdeaID3.Keys.ToList());
                }
                // New negative words gathered during the run are saved over the same connection
                // before the commit, so they are rolled back with the rest if the commit is not
                // reached.
                NegativeWordFactory.SaveNewWord(_Task.Key, bDbHelper.Conn);
                // If Commit throws, the catch block sets the failure and the three factory commits
                // below are skipped.
                bDbHelper.Commit();

                gridIndexFactory.Commit();
                treeNodeFactory.Commit();
                treeEditStatusFactory.Commit();
            }
            catch (System.Exception ex)
            {
                // Any exception ends the import: the message goes into the result Import returns,
                // and the reader stops at its next row because Result is false.
                _Inforesult.Result = false;
                _Inforesult.Message = ex.Message;
                if (inTransaction)
                {
                    bDbHelper.Rollback();
                }
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            finally
            {
                if (bDbHelper != null)
                {
                    // The writer is released whether the run committed, rolled back or threw;
                    // bDbHelper stays null only when its constructor failed.
                    bDbHelper.ReleaseWriter();
                }
                IsExecuteImportComplete = true;
            }
        }

        #region 导入之后操作

        /// <summary>
        /// 计划导入后操作
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterPlan(DbConnection conn, GridIndexFactory gridIndexFactory, TreeNodeFactory treeNodeFactory, TreeEditStatusFactory treeEditStatusFactory, ImportPackageModel dataPackage)
        {

            // Handles one plan package. It parses the columns, computes the repeat key with
            // BPlan.UpdateRepeat, looks up the stored plan by that key, and then inserts or
            // updates under the option rule. An empty package returns a non-error report with
            // nothing written. Any exception becomes a line error carrying its text.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Plan;
            reportModel.isError = false;
            try
            {
                if (dataPackage.Package == null || dataPackage.Package.Count == 0) return reportModel;

                MPlan dbObj = new MPlan();

                // The MPlan made above is replaced through the out parameter; on a parse error the
                // row stops here and nothing is written.
                reportModel = AfterPlanCheckPackage(dataPackage, out dbObj);

                if (reportModel.isError) return reportModel;
                // The repeat key has to be computed before GetByRepeat, because the lookup is made
                // with dbObj.Repeat under the task key.
                BPlan.UpdateRepeat(dbObj);
                MPlan existModel = BPlan.GetByRepeat(_Task.Key, dbObj.Repeat, new string[] { "UUID", "Repeat", "Name", "Tag", "LocalStatus" });

                // Rule for every level: a new record is inserted only under Insert or InsertUpdate; an
                // existing record is changed only under Update or InsertUpdate. Any other combination writes
                // nothing and reports no error.
                if (existModel == null)
                {
                    if (_SelectInfo.Setting.ImportOpt == ImportOperat.Insert
                        || _SelectInfo.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        reportModel = AfterPlanImportDataObj(dataPackage, conn, gridIndexFactory, treeNodeFactory, treeEditStatusFactory, dbObj, existModel);
                        return reportModel;

                    }
                }
                else if (_SelectInfo.Setting.ImportOpt == ImportOperat.Update
                      || _SelectInfo.Setting.ImportOpt == ImportOperat.InsertUpdate)
                {
                    reportModel = AfterPlanUpdateDataObj(dataPackage, conn, treeEditStatusFactory, dbObj, existModel);
                    return reportModel;
                }
                // Reached when the option forbids the write, for example Insert with a plan
                // already stored. That plan is then not cached by SetExistPlan, so its groups,
                // keywords and ideas later find no parent and are skipped without error.
                return reportModel;
            }
            catch (System.Exception ex)
            {
                // The error is logged and also returned as a line error, so the consumer loop
                // keeps running.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 数据检测；根据指定列
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterPlanCheckPackage(ImportPackageModel dataPackage, out MPlan dbObj)
        {
            // Copies each recognised plan column into a new MPlan. It stops at the first value a
            // helper rejects and reports that column's title and raw data with the line number.
            // Columns not handled below keep whatever the MPlan constructor gave them, so the
            // later steps see only the columns the file supplied.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Plan;
            reportModel.isError = false;
            dbObj = new MPlan();
            try
            {
                string colnumCaption;
                foreach (ImportDataModel aColumn in dataPackage.Package)
                {
                    colnumCaption = aColumn.Column;
                    switch (colnumCaption)
                    {
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanName:
                            // Taken as written, without trimming. The same text is the key under
                            // which the plan is cached for its child rows, so it has to match
                            // their plan-name cell exactly.
                            dbObj.Name = aColumn.Data;
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanPause:
                            EPause pause;
                            // A pause value the helper cannot read fails the whole row, not just
                            // this column.
                            if (_CsvImportHelper.IsPause(aColumn.Data, out pause))
                            {
                                dbObj.Pause = pause;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanBudget:
                            double budget;
                            // Budget, ratio, region and schedule all follow the same pattern: the
                            // parsed value is stored on success, and the first failure returns a
                            // line error naming the column.
                            if (_CsvImportHelper.IsBudget(aColumn.Data, out budget))
                            {
                                dbObj.Budget = budget;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanRatio:
                            double ratio;
                            if (_CsvImportHelper.IsPriceRatio(aColumn.Data, out ratio))
                            {
                                dbObj.PriceRatio = ratio;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanRegion:
                            string region;
                            if (_CsvImportHelper.IsLocation(aColumn.Data, out region))
                            {
                                dbObj.Regions = region;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanSchedule:
                            string schedule;
                            if (_CsvImportHelper.IsSchedule(aColumn.Data, out schedule))
                            {
                                dbObj.Schedule = schedule;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanNegative:
                            string keywords;
                            // IsKeywords normalises the cell under the task key; the count is
                            // taken from that normalised string, not from the raw cell.
                            if (_CsvImportHelper.IsKeywords(_Task.Key, aColumn.Data, out keywords))
                            {
                                dbObj.Negative = keywords;
                                dbObj.NegativeCount = _CsvImportHelper.GetNegativeCount(keywords);
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanExactNegative:
                            string keywords3;
                            // Exact negatives get the same handling as the plain negatives above
                            // and keep their own count.
                            if (_CsvImportHelper.IsKeywords(_Task.Key, aColumn.Data, out keywords3))
                            {
                                dbObj.ExactNegative = keywords3;
                                dbObj.ExactNegativeCount = _CsvImportHelper.GetNegativeCount(keywords3);
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanStartDate:
                            DateTime startdate;
                            // Start and end dates are parsed independently by IsDate; a bad value
                            // stops the row at that column.
                            if (_CsvImportHelper.IsDate(aColumn.Data, out startdate))
                            {
                                dbObj.StartDate = startdate;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.PlanColumn.PlanEndDate:
                            DateTime enddate;
                            if (_CsvImportHelper.IsDate(aColumn.Data, out enddate))
                            {
                                dbObj.EndDate = enddate;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, aColumn.Title, aColumn.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        default:
                            // Plan-level columns that have no case here are skipped.
                            continue;
                    }
                }

                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 执行批量插入
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <param name="conn"></param>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterPlanImportDataObj(ImportPackageModel dataPackage, DbConnection conn, GridIndexFactory gridIndexFactory, TreeNodeFactory treeNodeFactory, TreeEditStatusFactory treeEditStatusFactory, MPlan dbObj, MPlan model)
        {
            // Inserts a plan that has no stored match. Defaults are filled in, the repeat key and
            // backup are computed, the whole object is validated, and one row is written. The new
            // plan is then registered with the grid index, tree node and tree edit status
            // factories and cached by name for its child rows.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Plan;
            reportModel.isError = false;

            try
            {
                //如果时新插入的数据那么
                BPlan.SetAddDefault(_Task.Key, dbObj);

                // The repeat key is recomputed after the defaults are applied, so the stored key
                // covers them.
                BPlan.UpdateRepeat(dbObj);

                BPlan.UpdateBak(dbObj);
                //自检
                var validResults = BPlan.ToValid(_Task.Key, dbObj, null, true);
                // A null column list passed to ToValid above validates every column. Each result
                // is reduced to its column name and error code, and the list is stored as JSON in
                // LocalStatus, or as an empty string when there are no errors.
                List<LocalStatusModel> validResult = null;

                if (validResults != null && validResults.Count > 0)
                {
                    validResult = new List<LocalStatusModel>();
                    foreach (ValidResult item in validResults)
                    {
                        LocalStatusModel validItem = new LocalStatusModel();
                        validItem.ColumnName = item.ColumnName;
                        validItem.ErrorCode = item.ErrorCode;
                        validResult.Add(validItem);
                    }
                }

                if (validResult == null || validResult.Count == 0)
                {
                    dbObj.LocalStatus = "";
                }
                else
                {
                    dbObj.LocalStatus = JsonHelper.SerializeObject(validResult);
                }

                DbCommand aCommand = null;
                // The command is made once on the first plan insert and reused for the rest of the
                // run.
                if (_batchInsertCommand.ContainsKey(EDataType.Plan))
                {
                    aCommand = _batchInsertCommand[EDataType.Plan];
                }
                else
                {
                    aCommand = DalFactory.EditorDB.Plan.GetInsertCommand(conn);
                    _batchInsertCommand[EDataType.Plan] = aCommand;
                }
                DalFactory.EditorDB.Plan.SetParameter(aCommand, dbObj);
                DalFactory.EditorDB.Plan.ExecuteNonQuery(aCommand);

                //操作树节点
                _EditPlanID[-1] = -1;

                // Plans have no parent, so -1 stands as the parent key in the grid index, the tree
                // nodes and the tree edit status.
                gridIndexFactory.Add(EDataType.Plan, -1, dbObj.UUID);
                // The tree node takes the plan's name and pause state as they are at insert time.
                treeNodeFactory.Add(EDataType.Plan, -1, dbObj.UUID, 0, dbObj.Name, dbObj.Pause);
                treeEditStatusFactory.Add(EDataType.Plan, -1);

                //缓存新的计划,用于插入导入的所有数据
                SetExistPlan(dbObj.Name, dbObj);

                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 执行批量更新
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterPlanUpdateDataObj(ImportPackageModel dataPackage, DbConnection conn, TreeEditStatusFactory treeEditStatusFactory, MPlan dbObj, MPlan model)
        {
            // Updates a stored plan with the imported columns. The row is keyed by the stored
            // UUID, the tag is moved from Default to Update, and earlier validation results are
            // merged with the new ones. The refreshed object is then cached by name, which lets
            // child rows attach to an existing plan.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Plan;
            reportModel.isError = false;
            try
            {
                // Tag and LocalStatus are always written on update. Only the imported columns
                // known to the plan column set are added after them.
                List<string> updateColumn = new List<string> { "Tag", "LocalStatus" };
                foreach (ImportDataModel item in dataPackage.Package)
                {
                    // Only column keys present in the plan column table are added. For a name-only
                    // package made for a child row, the list is Tag, LocalStatus and the name
                    // column.
                    if (ImportUpdateColumn.SogouColumn.PlanColumn.ContainsKey(item.Column))
                    {
                        updateColumn.Add(item.Column);
                    }
                }

                DbCommand aCommand = null;
                // The cached command keeps the column list of the first plan update in this run;
                // later updates bind their values into that same column set.
                if (_batchUpdateCommand.ContainsKey(EDataType.Plan) == true)
                {
                    aCommand = _batchUpdateCommand[EDataType.Plan];
                }
                else
                {
                    aCommand = DalFactory.EditorDB.Plan.GetUpdateCommand(conn, 0, updateColumn.ToArray());
                    _batchUpdateCommand[EDataType.Plan] = aCommand;
                }
                DbCommand tagCMD = null;
                // The tag command is made once and needs only the UUID parameter.
                if (_batchUpdateTagCommand.ContainsKey(EDataType.Plan) == true)
                {
                    tagCMD = _batchUpdateTagCommand[EDataType.Plan];
                }
                else
                {
                    tagCMD = DalFactory.EditorDB.Plan.GetDefaultTagCommand(conn, 0);
                    _batchUpdateTagCommand[EDataType.Plan] = tagCMD;
                }

                // The row is identified by the existing record's keys. Tag starts from the stored
                // value so a status other than Default is kept.
                dbObj.UUID = model.UUID;
                dbObj.Tag = model.Tag;
                dbObj.ID = model.ID;

                // Validation is limited to the updated columns, so untouched columns are not
                // checked again.
                var validResults = BPlan.ToValid(_Task.Key, dbObj, updateColumn, true);
                List<LocalStatusModel> validResult = null;

                if (validResults != null && validResults.Count > 0)
                {
                    validResult = new List<LocalStatusModel>();
                    foreach (ValidResult item in validResults)
                    {
                        LocalStatusModel validItem = new LocalStatusModel();
                        validItem.ColumnName = item.ColumnName;
                        validItem.ErrorCode = item.ErrorCode;
                        validResult.Add(validItem);
                    }
                }
                // Merge example: stored entries for Name and Budget, updated columns Tag,
                // LocalStatus and Name, and a new error on Name. The old Name entry is removed,
                // Budget stays, and the new Name error is added. With no new errors, only the
                // entries of the updated columns are dropped.
                List<LocalStatusModel> oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                if (validResult != null && validResult.Count > 0)
                {
                    if (oldStatus == null)
                    {
                        oldStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldStatus.RemoveAll(e => updateColumn.Contains(e.ColumnName));
                    }
                    oldStatus.AddRange(validResult);
                }
                else if (oldStatus != null)
                {
                    oldStatus.RemoveAll(e => updateColumn.Contains(e.ColumnName));
                }
                // An empty merged list is stored as an empty string, the same value an insert with
                // no errors gets.
                if (oldStatus == null || oldStatus.Count == 0)
                {
                    dbObj.LocalStatus = "";
                }
                else
                {
                    dbObj.LocalStatus = JsonHelper.SerializeObject(oldStatus);
                }

                // Only Default becomes Update. A stored Add or any other tag is kept, so a row
                // that is still only local keeps its Add tag.
                if (dbObj.Tag == ETagType.Default)
                {
                    dbObj.Tag = ETagType.Update;
                }
                _NewEditPlanID.Add(dbObj.UUID);

                // The UUID is bound separately from the column values and identifies the row to
                // change.
                DalFactory.EditorDB.Plan.SetParameter(aCommand, "UUID", dbObj.UUID);

                DalFactory.EditorDB.Plan.SetParameter(aCommand, dbObj, updateColumn.ToArray());

                DalFactory.EditorDB.Plan.ExecuteNonQuery(aCommand);

                // When IgnoreTagCheck is anything other than 0, the tag command is skipped and
                // only the update above runs.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    //修改树节点
                    DalFactory.EditorDB.Plan.SetParameter(tagCMD, "UUID", dbObj.UUID);
                    DalFactory.EditorDB.Plan.ExecuteNonQuery(tagCMD);
                }

                //缓存树Tag修改状态
                treeEditStatusFactory.Add(EDataType.Plan, -1);

                //刷新缓存计划
                SetExistPlan(dbObj.Name, dbObj);
                // The plan is cached under the imported name, so a later row with the same plan
                // name finds this object.
                return reportModel;
            }
            catch (System.Exception ex)
            {
                // The exception text becomes the line's error, and the consumer goes on to the
                // next package.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }
        #endregion

        /// <summary>
        /// 组导入后操作
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ImportReportModel AfterGroup(DbConnection conn, GridIndexFactory gridIndexFactory, TreeNodeFactory treeNodeFactory, TreeEditStatusFactory treeEditStatusFactory, ImportPackageModel dataPackage)
        {
            //验证
            //导入和修改新的对象引用
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Group;
            reportModel.isError = false;

            try
            {
                // The parent plan comes from the in-memory cache filled by plan packages of this
                // run, not from the database. A group whose plan was not inserted or updated in
                // this run, or whose package is empty, is skipped with a non-error report.
                MPlan model = GetExistPlan(dataPackage.ParentPlanName);
                if (dataPackage.Package == null || dataPackage.Package.Count == 0 || model == null) return reportModel;

                MGroup dbObj = new MGroup();

                // As with plans, the first rejected column ends the row with a line error.
                reportModel = AfterGroupCheckPackage(dataPackage, out dbObj);

                if (reportModel.isError) return reportModel;

                // The repeat key is computed before the lookup, which searches within the cached
                // plan's UUID, so the same repeat key under two plans means two separate groups.
                BGroup.UpdateRepeat(dbObj);
                MGroup existModel = null;
                existModel = BGroup.GetByRepeat(_Task.Key, model.UUID, dbObj.Repeat, new string[] { "UUID", "Repeat", "PlanUUID", "ID", "Name", "Tag", "LocalStatus" });


                if (existModel == null)
                {
                    if (_SelectInfo.Setting.ImportOpt == ImportOperat.Insert
                        || _SelectInfo.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        reportModel = AfterGroupImportDataObj(dataPackage, conn, gridIndexFactory, treeNodeFactory, treeEditStatusFactory, dbObj, existModel, model);
                        return reportModel;

                    }
                }
                else if (_SelectInfo.Setting.ImportOpt == ImportOperat.Update
                      || _SelectInfo.Setting.ImportOpt == ImportOperat.InsertUpdate)
                {
                    reportModel = AfterGroupUpdateDataObj(dataPackage, conn, treeEditStatusFactory, dbObj, existModel, model);
                    return reportModel;
                }
                // Reached when the option forbids the write. The group is then not cached, and its
                // keywords and ideas find no parent.
                return reportModel;

            }
            catch (System.Exception ex)
            {
                // The error is logged and returned as a line error.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 数据检测；根据指定列
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterGroupCheckPackage(ImportPackageModel dataPackage, out MGroup dbObj)
        {

            // Copies the recognised group columns into a new MGroup and stops at the first
            // rejected value with a line error.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Group;
            reportModel.isError = false;
            dbObj = new MGroup();
            try
            {
                string captionTitle;
                foreach (ImportDataModel item in dataPackage.Package)
                {
                    captionTitle = item.Column;
                    switch (captionTitle)
                    {
                        case ImportUpdateColumn.SogouColumn.GroupColumn.GroupName:
                            // Taken untrimmed; it is the cache key, together with the plan name,
                            // through which keyword and idea rows find this group.
                            dbObj.Name = item.Data;
                            break;
                        case ImportUpdateColumn.SogouColumn.GroupColumn.GroupPause:
                            EPause pause;
                            if (_CsvImportHelper.IsPause(item.Data, out pause))
                            {
                                dbObj.Pause = pause;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, item.Title, item.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.GroupColumn.GroupPrice:
                            double price;
                            // Price goes through the same helper check as keyword prices.
                            if (_CsvImportHelper.IsPrice(item.Data, out price))
                            {
                                dbObj.Price = price;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, item.Title, item.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.GroupColumn.GroupNegative:
                            string negative;
                            // Negatives are normalised by IsKeywords under the task key. Unlike at
                            // the plan level, no negative count is set here.
                            if (_CsvImportHelper.IsKeywords(_Task.Key, item.Data, out negative))
                            {
                                dbObj.Negative = negative;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, item.Title, item.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.GroupColumn.GroupExactNegative:
                            string exactNegative;
                            // Exact negatives use the same check and keep no count either.
                            if (_CsvImportHelper.IsKeywords(_Task.Key, item.Data, out exactNegative))
                            {
                                dbObj.ExactNegative = exactNegative;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, item.Title, item.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        default:
                            // Group-level columns without a case here are skipped.
                            continue;
                    }

                }

                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 执行批量插入
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <param name="conn"></param>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterGroupImportDataObj(ImportPackageModel dataPackage, DbConnection conn, GridIndexFactory gridIndexFactory, TreeNodeFactory treeNodeFactory, TreeEditStatusFactory treeEditStatusFactory, MGroup dbObj, MGroup model, MPlan plan)
        {
            // Inserts a group with no stored match under its cached plan. The parent keys are
            // taken from the plan, then defaults, repeat key, backup and full validation follow.
            // The group is registered with the factories under the plan UUID and cached under the
            // plan and group names for keyword and idea rows.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Group;
            reportModel.isError = false;

            try
            {
                //如果时新插入的数据那么
                BGroup.SetAddDefault(_Task.Key, dbObj);
                // The parent keys are set after SetAddDefault, so these values are the ones
                // written.
                dbObj.PlanUUID = plan.UUID;
                dbObj.PlanID = plan.ID;

                // The repeat key is computed after the parent keys are set.
                BGroup.UpdateRepeat(dbObj);

                BGroup.UpdateBak(dbObj);
                //自检
                var validResults = BGroup.ToValid(_Task.Key, dbObj, null, true);
                List<LocalStatusModel> validResult = null;

                if (validResults != null && validResults.Count > 0)
                {
                    validResult = new List<LocalStatusModel>();
                    foreach (ValidResult item in validResults)
                    {
                        LocalStatusModel validItem = new LocalStatusModel();
                        validItem.ColumnName = item.ColumnName;
                        validItem.ErrorCode = item.ErrorCode;
                        validResult.Add(validItem);
                    }
                }

                if (validResult == null || validResult.Count == 0)
                {
                    dbObj.LocalStatus = "";
                }
                else
                {
                    dbObj.LocalStatus = JsonHelper.SerializeObject(validResult);
                }

                DbCommand aCommand = null;
                // The command is made on the first group insert and reused for the rest of the
                // run.
                if (_batchInsertCommand.ContainsKey(EDataType.Group))
                {
                    aCommand = _batchInsertCommand[EDataType.Group];
                }
                else
                {
                    aCommand = DalFactory.EditorDB.Group.GetInsertCommand(conn);
                    _batchInsertCommand[EDataType.Group] = aCommand;
                }


                DalFactory.EditorDB.Group.SetParameter(aCommand, dbObj);
                DalFactory.EditorDB.Group.ExecuteNonQuery(aCommand);

                //缓存编辑的计划
                _EditGroupID1[dbObj.PlanUUID] = dbObj.PlanUUID;

                // The new group is indexed under the parent plan's UUID.
                gridIndexFactory.Add(EDataType.Group, plan.UUID, dbObj.UUID);

                //操作树节点
                treeNodeFactory.Add(EDataType.Group, plan.UUID, dbObj.UUID, 0, dbObj.Name, dbObj.Pause);
                // The parent plan's edit status is recorded under its UUID.
                treeEditStatusFactory.Add(EDataType.Group, plan.UUID);

                //刷新缓存计划
                SetExistGroup(plan.Name, dbObj.Name, dbObj);
                // The group was cached above under the plan's name and the group's name, which is
                // exactly the pair AfterKeyword and AfterIdea look up.
                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }

        }
        /// <summary>
        /// 执行批量更新
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterGroupUpdateDataObj(ImportPackageModel dataPackage, DbConnection conn, TreeEditStatusFactory treeEditStatusFactory, MGroup dbObj, MGroup model, MPlan plan)
        {
            // Updates a stored group under the cached plan. The flow is the same as the plan
            // update: imported columns plus Tag and LocalStatus, keys from the stored row,
            // validation merged with earlier status, and Default moved to Update. The group is
            // then cached for its keywords and ideas.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Group;
            reportModel.isError = false;
            try
            {
                List<string> updateColumn = new List<string> { "Tag", "LocalStatus" };
                foreach (ImportDataModel item in dataPackage.Package)
                {
                    // Only keys in the group column table are written. A name-only package made
                    // for a keyword or idea row gives just Tag, LocalStatus and the name column.
                    if (ImportUpdateColumn.SogouColumn.GroupColumn.ContainsKey(item.Column))
                    {
                        updateColumn.Add(item.Column);
                    }
                }

                DbCommand aCommand = null;
                // Reused across the run with the column list of the first group update.
                if (_batchUpdateCommand.ContainsKey(EDataType.Group) == true)
                {
                    aCommand = _batchUpdateCommand[EDataType.Group];
                }
                else
                {
                    aCommand = DalFactory.EditorDB.Group.GetUpdateCommand(conn, 0, updateColumn.ToArray());
                    _batchUpdateCommand[EDataType.Group] = aCommand;
                }
                DbCommand tagCMD = null;
                if (_batchUpdateTagCommand.ContainsKey(EDataType.Group) == true)
                {
                    tagCMD = _batchUpdateTagCommand[EDataType.Group];
                }
                else
                {
                    tagCMD = DalFactory.EditorDB.Group.GetDefaultTagCommand(conn, 0);
                    _batchUpdateTagCommand[EDataType.Group] = tagCMD;
                }



                // The identity and parent keys come from the stored row, so the update never moves
                // the group to another plan.
                dbObj.UUID = model.UUID;
                dbObj.Tag = model.Tag;
                dbObj.ID = model.ID;
                dbObj.PlanUUID = model.PlanUUID;
                dbObj.PlanID = model.PlanID;


                // Only the updated columns are validated.
                var validResults = BGroup.ToValid(_Task.Key, dbObj, updateColumn, true);
                List<LocalStatusModel> validResult = null;

                if (validResults != null && validResults.Count > 0)
                {
                    validResult = new List<LocalStatusModel>();
                    foreach (ValidResult item in validResults)
                    {
                        LocalStatusModel validItem = new LocalStatusModel();
                        validItem.ColumnName = item.ColumnName;
                        validItem.ErrorCode = item.ErrorCode;
                        validResult.Add(validItem);
                    }
                }

                // Same merge as for plans: old entries for the updated columns are replaced by the
                // new results, and entries for other columns stay.
                List<LocalStatusModel> oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                if (validResult != null && validResult.Count > 0)
                {
                    if (oldStatus == null)
                    {
                        oldStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldStatus.RemoveAll(e => updateColumn.Contains(e.ColumnName));
                    }
                    oldStatus.AddRange(validResult);
                }
                else if (oldStatus != null)
                {
                    oldStatus.RemoveAll(e => updateColumn.Contains(e.ColumnName));
                }
                if (oldStatus == null || oldStatus.Count == 0)
                {
                    dbObj.LocalStatus = "";
                }
                else
                {
                    dbObj.LocalStatus = JsonHelper.SerializeObject(oldStatus);
                }

                // Default becomes Update; any other stored tag is kept as it is.
                if (dbObj.Tag == ETagType.Default)
                {
                    dbObj.Tag = ETagType.Update;
                }
                _NewEditGroupID1.Add(dbObj.UUID);

                DalFactory.EditorDB.Group.SetParameter(aCommand, "UUID", dbObj.UUID);

                DalFactory.EditorDB.Group.SetParameter(aCommand, dbObj, updateColumn.ToArray());

                DalFactory.EditorDB.Group.ExecuteNonQuery(aCommand);

                // The tag command runs only while IgnoreTagCheck is 0.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    //修改树节点
                    DalFactory.EditorDB.Group.SetParameter(tagCMD, "UUID", dbObj.UUID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(tagCMD);
                }

                // The edit status is recorded under the parent plan's UUID.
                treeEditStatusFactory.Add(EDataType.Group, plan.UUID);

                //缓存分组
                SetExistGroup(plan.Name, dbObj.Name,  dbObj);

                // The group was cached under the plan name and the imported group name, so later
                // child rows find the stored group.
                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 关键词导入后操作
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ImportReportModel AfterKeyword(DbConnection conn, GridIndexFactory gridIndexFactory, TreeEditStatusFactory treeEditStatusFactory, ImportPackageModel dataPackage)
        {
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Keyword;
            reportModel.isError = false;

            try
            {
                // The parent group comes from the cache by plan name and group name. An empty or
                // null group name gives null, and so does a group not written in this run; both
                // skip the row without error. A null plan name with a group name makes the
                // dictionary lookup throw, which the catch block turns into a line error.
                MGroup model = GetExistGroup(dataPackage.ParentPlanName, dataPackage.ParentGroupName);
                if (dataPackage.Package == null || dataPackage.Package.Count == 0 || model == null) return reportModel;

                MKeyword dbObj = new MKeyword();

                // The first rejected column ends the row with a line error.
                reportModel = AfterKeywordCheckPackage(dataPackage, out dbObj);

                if (reportModel.isError) return reportModel;

                // The lookup searches within the cached group's plan UUID and group UUID, using
                // the repeat key just computed.
                BKeyword.UpdateRepeat(dbObj);
                MKeyword existModel = null;
                existModel = BKeyword.GetByRepeat(_Task.Key, model.PlanUUID, model.UUID, dbObj.Repeat, new string[] { "UUID", "Tag", "LocalStatus" });

                if (existModel == null)
                {
                    if (_SelectInfo.Setting.ImportOpt == ImportOperat.Insert
                        || _SelectInfo.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        reportModel = AfterKeywordImportDataObj(dataPackage, conn, gridIndexFactory, treeEditStatusFactory, dbObj, existModel, model);
                        return reportModel;
                    }
                }
                else if (_SelectInfo.Setting.ImportOpt == ImportOperat.Update
                      || _SelectInfo.Setting.ImportOpt == ImportOperat.InsertUpdate)
                {
                    reportModel = AfterKeywordUpdateDataObj(dataPackage, conn, treeEditStatusFactory, dbObj, existModel, model);
                    return reportModel;
                }
                // Reached when the option forbids the write; nothing is written and no error is
                // reported.
                return reportModel;
            }
            catch (System.Exception ex)
            {
                // The error is logged and returned as a line error.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 数据检测；根据指定列
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterKeywordCheckPackage(ImportPackageModel dataPackage, out MKeyword dbObj)
        {

            // Copies the recognised keyword columns into a new MKeyword and stops at the first
            // rejected value with a line error.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Keyword;
            reportModel.isError = false;
            dbObj = new MKeyword();
            try
            {
                string colnumCaption;
                foreach (ImportDataModel item in dataPackage.Package)
                {
                    colnumCaption = item.Column;
                    switch (colnumCaption)
                    {
                        case ImportUpdateColumn.SogouColumn.KeywordColumn.KeywordWord:
                            // The word is trimmed, and its length is the byte count under
                            // Encoding.Default, not a character count, so the value depends on
                            // that encoding.
                            dbObj.Word = item.Data.Trim();
                            dbObj.WordLength = System.Text.Encoding.Default.GetByteCount(dbObj.Word);
                            break;
                        case ImportUpdateColumn.SogouColumn.KeywordColumn.KeywordPause:
                            EPause pause;
                            if (_CsvImportHelper.IsPause(item.Data, out pause))
                            {
                                dbObj.Pause = pause;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, item.Title, item.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.KeywordColumn.KeywordPrice:
                            double price;
                            if (_CsvImportHelper.IsPrice(item.Data, out price))
                            {
                                dbObj.Price = price;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, item.Title, item.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.KeywordColumn.KeywordMatch:
                            EMatchType match;
                            // A match type the helper cannot map fails the row.
                            if (_CsvImportHelper.GetMatchType(item.Data, out match))
                            {
                                dbObj.MatchType = match;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, item.Title, item.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.KeywordColumn.KeywordPCUrl:
                            // Both URLs get the prefix from FillUrlPrefix when they start with
                            // neither accepted prefix; empty values stay empty.
                            string pcVisit = item.Data;
                            FillUrlPrefix(ref pcVisit);
                            dbObj.VisitUrl = pcVisit;
                            break;
                        case ImportUpdateColumn.SogouColumn.KeywordColumn.KeywordMobileUrl:
                            string mobileVisit = item.Data;
                            FillUrlPrefix(ref mobileVisit);
                            dbObj.MobileVisitUrl = mobileVisit;
                            break;
                        default:
                            continue;
                    }
                }

                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 执行批量插入
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <param name="conn"></param>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterKeywordImportDataObj(ImportPackageModel dataPackage, DbConnection conn, GridIndexFactory gridIndexFactory, TreeEditStatusFactory treeEditStatusFactory, MKeyword dbObj, MKeyword model, MGroup group)
        {
            // Inserts a keyword under its cached group. Plan and group keys are taken from the
            // group, then defaults, repeat key, backup and full validation follow. The keyword's
            // group is recorded for BKeyword.RepeatValid, and it is registered with the grid index
            // and edit status under the group UUID.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Keyword;
            reportModel.isError = false;

            try
            {
                //如果时新插入的数据那么
                BKeyword.SetAddDefault(_Task.Key, dbObj);
                // The parent keys are set after SetAddDefault, so these values are the ones
                // written.
                dbObj.PlanUUID = group.PlanUUID;
                dbObj.PlanID = group.PlanID;
                dbObj.GroupUUID = group.UUID;
                dbObj.GroupID = group.ID;

                // The repeat key is computed after the parent keys are set.
                BKeyword.UpdateRepeat(dbObj);

                BKeyword.UpdateBak(dbObj);
                //自检
                var validResults = BKeyword.ToValid(_Task.Key, dbObj, null, true);
                List<LocalStatusModel> validResult = null;

                if (validResults != null && validResults.Count > 0)
                {
                    validResult = new List<LocalStatusModel>();
                    foreach (ValidResult item in validResults)
                    {
                        LocalStatusModel validItem = new LocalStatusModel();
                        validItem.ColumnName = item.ColumnName;
                        validItem.ErrorCode = item.ErrorCode;
                        validResult.Add(validItem);
                    }
                }

                if (validResult == null || validResult.Count == 0)
                {
                    dbObj.LocalStatus = "";
                }
                else
                {
                    dbObj.LocalStatus = JsonHelper.SerializeObject(validResult);
                }

                DbCommand aCommand = null;
                // Made on the first keyword insert and reused afterwards.
                if (_batchInsertCommand.ContainsKey(EDataType.Keyword))
                {
                    aCommand = _batchInsertCommand[EDataType.Keyword];
                }
                else
                {
                    aCommand = DalFactory.EditorDB.Keyword.GetInsertCommand(conn);
                    _batchInsertCommand[EDataType.Keyword] = aCommand;
                }


                DalFactory.EditorDB.Keyword.SetParameter(aCommand, dbObj);
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(aCommand);

                //缓存编辑的分组
                _EditGroupID2[dbObj.GroupUUID] = dbObj.GroupUUID;

                // The keyword is indexed under its group's UUID; no tree node is added for
                // keywords.
                gridIndexFactory.Add(EDataType.Keyword, group.UUID, dbObj.UUID);

                //操作树节点
                treeEditStatusFactory.Add(EDataType.Keyword, group.UUID);
                // Keywords are not cached, because no later package looks them up.
                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }

        }
        /// <summary>
        /// 执行批量更新
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterKeywordUpdateDataObj(ImportPackageModel dataPackage, DbConnection conn, TreeEditStatusFactory treeEditStatusFactory, MKeyword dbObj, MKeyword model, MGroup group)
        {
            // Updates a stored keyword under its cached group. The steps are the same as for plans
            // and groups: imported columns plus Tag and LocalStatus, stored UUID and tag, merged
            // status, Default moved to Update, then the optional tag command.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Keyword;
            reportModel.isError = false;
            try
            {
                List<string> updateColumn = new List<string> { "Tag", "LocalStatus" };
                foreach (ImportDataModel item in dataPackage.Package)
                {
                    // Only keys in the keyword column table are written.
                    if (ImportUpdateColumn.SogouColumn.KeywordColumn.ContainsKey(item.Column))
                    {
                        updateColumn.Add(item.Column);
                    }
                }

                DbCommand aCommand = null;
                // Reused across the run with the column list of the first keyword update.
                if (_batchUpdateCommand.ContainsKey(EDataType.Keyword) == true)
                {
                    aCommand = _batchUpdateCommand[EDataType.Keyword];
                }
                else
                {
                    aCommand = DalFactory.EditorDB.Keyword.GetUpdateCommand(conn, 0, updateColumn.ToArray());
                    _batchUpdateCommand[EDataType.Keyword] = aCommand;
                }
                DbCommand tagCMD = null;
                if (_batchUpdateTagCommand.ContainsKey(EDataType.Keyword) == true)
                {
                    tagCMD = _batchUpdateTagCommand[EDataType.Keyword];
                }
                else
                {
                    tagCMD = DalFactory.EditorDB.Keyword.GetDefaultTagCommand(conn, 0);
                    _batchUpdateTagCommand[EDataType.Keyword] = tagCMD;
                }

                // Only the UUID and tag come from the stored row, because the lookup asked for
                // just UUID, Tag and LocalStatus.
                dbObj.UUID = model.UUID;
                dbObj.Tag = model.Tag;

                var validResults = BKeyword.ToValid(_Task.Key, dbObj, updateColumn, true);
                List<LocalStatusModel> validResult = null;

                if (validResults != null && validResults.Count > 0)
                {
                    validResult = new List<LocalStatusModel>();
                    foreach (ValidResult item in validResults)
                    {
                        LocalStatusModel validItem = new LocalStatusModel();
                        validItem.ColumnName = item.ColumnName;
                        validItem.ErrorCode = item.ErrorCode;
                        validResult.Add(validItem);
                    }
                }
                // Same merge as for plans: old entries for the updated columns are replaced and
                // the others kept.
                List<LocalStatusModel> oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                if (validResult != null && validResult.Count > 0)
                {
                    if (oldStatus == null)
                    {
                        oldStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldStatus.RemoveAll(e => updateColumn.Contains(e.ColumnName));
                    }
                    oldStatus.AddRange(validResult);
                }
                else if (oldStatus != null)
                {
                    oldStatus.RemoveAll(e => updateColumn.Contains(e.ColumnName));
                }
                if (oldStatus == null || oldStatus.Count == 0)
                {
                    dbObj.LocalStatus = "";
                }
                else
                {
                    dbObj.LocalStatus = JsonHelper.SerializeObject(oldStatus);
                }

                // Default becomes Update; other tags are kept.
                if (dbObj.Tag == ETagType.Default)
                {
                    dbObj.Tag = ETagType.Update;
                }
                _NewEditGroupID2.Add(dbObj.UUID);

                DalFactory.EditorDB.Keyword.SetParameter(aCommand, "UUID", dbObj.UUID);

                DalFactory.EditorDB.Keyword.SetParameter(aCommand, dbObj, updateColumn.ToArray());

                DalFactory.EditorDB.Keyword.ExecuteNonQuery(aCommand);

                // The tag command runs only while IgnoreTagCheck is 0.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    //修改树节点
                    DalFactory.EditorDB.Keyword.SetParameter(tagCMD, "UUID", dbObj.UUID);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(tagCMD);
                }

                // The edit status is recorded under the group's UUID.
                treeEditStatusFactory.Add(EDataType.Keyword, group.UUID);

                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 创意导入后逻辑处理
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ImportReportModel AfterIdea(DbConnection conn, GridIndexFactory gridIndexFactory, TreeEditStatusFactory treeEditStatusFactory, ImportPackageModel dataPackage)
        {
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Idea;
            reportModel.isError = false;

            try
            {
                // The parent group comes from the cache by plan and group names; no group means
                // the row is skipped without error.
                MGroup model = GetExistGroup(dataPackage.ParentPlanName, dataPackage.ParentGroupName);
                if (dataPackage.Package == null || dataPackage.Package.Count == 0 || model == null) return reportModel;

                MIdea dbObj = new MIdea();


                // The first rejected column ends the row with a line error.
                reportModel = AfterIdeaCheckPackage(dataPackage, out dbObj);

                if (reportModel.isError) return reportModel;
                // The repeat key is computed before any lookup.
                BIdea.UpdateRepeat(dbObj);
                MIdea existModel = null;

                // When the cached group is marked Add, no existing idea is searched for,
                // so the idea always takes the insert path and follows its option rule.
                if (model.Tag != ETagType.Add)
                {
                    // The lookup searches within the group's plan UUID and group UUID.
                    existModel = BIdea.GetByRepeat(_Task.Key, model.PlanUUID, model.UUID, dbObj.Repeat, new string[] { "UUID", "Tag", "LocalStatus" });
                }

                if (existModel == null)
                {
                    if (_SelectInfo.Setting.ImportOpt == ImportOperat.Insert
                        || _SelectInfo.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        reportModel = AfterIdeaImportDataObj(dataPackage, conn, gridIndexFactory, treeEditStatusFactory, dbObj, existModel, model);
                        return reportModel;
                    }
                }
                else if (_SelectInfo.Setting.ImportOpt == ImportOperat.Update
                      || _SelectInfo.Setting.ImportOpt == ImportOperat.InsertUpdate)
                {
                    reportModel = AfterIdeaUpdateDataObj(dataPackage, conn, treeEditStatusFactory, dbObj, existModel, model);
                    return reportModel;
                }
                // Reached when the option forbids the write; nothing is written and no error is
                // reported.
                return reportModel;

            }
            catch (System.Exception ex)
            {
                // The error is logged and returned as a line error.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 数据检测；根据指定列
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterIdeaCheckPackage(ImportPackageModel dataPackage, out MIdea dbObj)
        {

            // Copies the recognised idea columns into a new MIdea. Only the pause value can fail
            // here; the text and URL columns are taken as they are.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Idea;
            reportModel.isError = false;
            dbObj = new MIdea();
            try
            {
                string colnumCaption;
                foreach (ImportDataModel item in dataPackage.Package)
                {
                    colnumCaption = item.Column;
                    switch (colnumCaption)
                    {
                        case ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaTitle:
                            dbObj.Title = item.Data;
                            break;
                        case ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaPCDesc1:
                            dbObj.Desc1 = item.Data;
                            break;
                        case ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaDesc2:
                            // Desc2 is kept only when Desc2Opt is Reserve; otherwise the field
                            // stays as the MIdea constructor left it.
                            if (_SelectInfo.Setting.Desc2Opt == Desc2Operat.Reserve)
                            {
                                dbObj.Desc2 = item.Data;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaPause:
                            EPause pause;
                            if (_CsvImportHelper.IsPause(item.Data, out pause))
                            {
                                dbObj.Pause = pause;
                            }
                            else
                            {
                                reportModel.isError = true;
                                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, item.Title, item.Data, Define.DIC["Import_ErrorDataFormat"]);
                                return reportModel;
                            }
                            break;
                        case ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaPCUrl:
                            // Visit URLs get the prefix from FillUrlPrefix; the display URL
                            // columns below are stored without it.
                            string visitUrl = item.Data;
                            FillUrlPrefix(ref visitUrl);
                            dbObj.VisitUrl = visitUrl;
                            break;
                        case ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaShow:
                            dbObj.ShowUrl = item.Data;
                            break;
                        case ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaMobileShow:
                            dbObj.MobileShowUrl = item.Data;
                            break;
                        case ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaMobilePCUrl:
                            string mobileVisitUrl = item.Data;
                            FillUrlPrefix(ref mobileVisitUrl);
                            dbObj.MobileVisitUrl = mobileVisitUrl;
                            break;
                        default:
                            continue;
                    }
                }
                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        /// <summary>
        /// 执行批量插入
        /// </summary>
        /// <param name="dataPackage"></param>
        /// <param name="conn"></param>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterIdeaImportDataObj(ImportPackageModel dataPackage, DbConnection conn, GridIndexFactory gridIndexFactory, TreeEditStatusFactory treeEditStatusFactory, MIdea dbObj, MIdea model, MGroup group)
        {
            // Inserts an idea under its cached group. The plan and group keys come from the group,
            // then defaults, repeat key, backup and full validation follow. The idea's group is
            // recorded for BIdea.RepeatValid, and it is registered with the grid index and edit
            // status under the group UUID.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Idea;
            reportModel.isError = false;

            try
            {
                //如果时新插入的数据那么
                BIdea.SetAddDefault(_Task.Key, dbObj);
                // The parent keys are set after SetAddDefault, so these values are the ones
                // written.
                dbObj.PlanUUID = group.PlanUUID;
                dbObj.PlanID = group.PlanID;
                dbObj.GroupUUID = group.UUID;
                dbObj.GroupID = group.ID;

                // The repeat key is computed after the parent keys are set.
                BIdea.UpdateRepeat(dbObj);

                BIdea.UpdateBak(dbObj);
                //自检
                var validResults = BIdea.ToValid(_Task.Key, dbObj, null, true);
                List<LocalStatusModel> validResult = null;

                if (validResults != null && validResults.Count > 0)
                {
                    validResult = new List<LocalStatusModel>();
                    foreach (ValidResult item in validResults)
                    {
                        LocalStatusModel validItem = new LocalStatusModel();
                        validItem.ColumnName = item.ColumnName;
                        validItem.ErrorCode = item.ErrorCode;
                        validResult.Add(validItem);
                    }
                }

                if (validResult == null || validResult.Count == 0)
                {
                    dbObj.LocalStatus = "";
                }
                else
                {
                    dbObj.LocalStatus = JsonHelper.SerializeObject(validResult);
                }

                DbCommand aCommand = null;
                // Made on the first idea insert and reused afterwards.
                if (_batchInsertCommand.ContainsKey(EDataType.Idea))
                {
                    aCommand = _batchInsertCommand[EDataType.Idea];
                }
                else
                {
                    aCommand = DalFactory.EditorDB.Idea.GetInsertCommand(conn);
                    _batchInsertCommand[EDataType.Idea] = aCommand;
                }
                DalFactory.EditorDB.Idea.SetParameter(aCommand, dbObj);
                DalFactory.EditorDB.Idea.ExecuteNonQuery(aCommand);

                //缓存编辑的分组
                _EditIdeaID3[dbObj.GroupUUID] = dbObj.GroupUUID;

                // The idea is indexed under its group's UUID; like keywords, it adds no tree node
                // and is not cached.
                gridIndexFactory.Add(EDataType.Idea, group.UUID, dbObj.UUID);

                //操作树节点
                treeEditStatusFactory.Add(EDataType.Idea, group.UUID);
                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }

        }
        /// <summary>
        /// 执行批量更新
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportReportModel AfterIdeaUpdateDataObj(ImportPackageModel dataPackage, DbConnection conn, TreeEditStatusFactory treeEditStatusFactory, MIdea dbObj, MIdea model, MGroup group)
        {
            // Updates a stored idea under its cached group. The steps are the same as for
            // keywords, except that Desc2 can be held out of the update by the chosen option.
            ImportReportModel reportModel = new ImportReportModel();
            reportModel.DataType = EDataType.Idea;
            reportModel.isError = false;
            try
            {
                List<string> updateColumn = new List<string> { "Tag", "LocalStatus" };
                foreach (ImportDataModel item in dataPackage.Package)
                {
                    // With Desc2Opt Ignore, Desc2 stays out of the update list. The stored value
                    // is then kept, and its old LocalStatus entries survive the merge below
                    // because that merge removes entries only for listed columns.
                    if (item.Column == ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaDesc2
                        && _SelectInfo.Setting.Desc2Opt == Desc2Operat.Ignore) continue;
                    if (ImportUpdateColumn.SogouColumn.IdeaColumn.ContainsKey(item.Column))
                    {
                        updateColumn.Add(item.Column);
                    }
                }

                DbCommand aCommand = null;
                // Reused across the run with the column list of the first idea update.
                if (_batchUpdateCommand.ContainsKey(EDataType.Idea) == true)
                {
                    aCommand = _batchUpdateCommand[EDataType.Idea];
                }
                else
                {
                    aCommand = DalFactory.EditorDB.Idea.GetUpdateCommand(conn, 0, updateColumn.ToArray());
                    _batchUpdateCommand[EDataType.Idea] = aCommand;
                }
                DbCommand tagCMD = null;
                if (_batchUpdateTagCommand.ContainsKey(EDataType.Idea) == true)
                {
                    tagCMD = _batchUpdateTagCommand[EDataType.Idea];
                }
                else
                {
                    tagCMD = DalFactory.EditorDB.Idea.GetDefaultTagCommand(conn, 0);
                    _batchUpdateTagCommand[EDataType.Idea] = tagCMD;
                }

                // Only the UUID and tag come from the stored row.
                dbObj.UUID = model.UUID;
                dbObj.Tag = model.Tag;

                var validResults = BIdea.ToValid(_Task.Key, dbObj, updateColumn, true);
                List<LocalStatusModel> validResult = null;

                if (validResults != null && validResults.Count > 0)
                {
                    validResult = new List<LocalStatusModel>();
                    foreach (ValidResult item in validResults)
                    {
                        LocalStatusModel validItem = new LocalStatusModel();
                        validItem.ColumnName = item.ColumnName;
                        validItem.ErrorCode = item.ErrorCode;
                        validResult.Add(validItem);
                    }
                }
                // Same merge as for plans: old entries for the updated columns are replaced and
                // the others kept.
                List<LocalStatusModel> oldStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(model.LocalStatus);
                if (validResult != null && validResult.Count > 0)
                {
                    if (oldStatus == null)
                    {
                        oldStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldStatus.RemoveAll(e => updateColumn.Contains(e.ColumnName));
                    }
                    oldStatus.AddRange(validResult);
                }
                else if (oldStatus != null)
                {
                    oldStatus.RemoveAll(e => updateColumn.Contains(e.ColumnName));
                }
                if (oldStatus == null || oldStatus.Count == 0)
                {
                    dbObj.LocalStatus = "";
                }
                else
                {
                    dbObj.LocalStatus = JsonHelper.SerializeObject(oldStatus);
                }

                // Default becomes Update; other tags are kept.
                if (dbObj.Tag == ETagType.Default)
                {
                    dbObj.Tag = ETagType.Update;
                }
                _NewEditIdeaID3.Add(dbObj.UUID);

                DalFactory.EditorDB.Idea.SetParameter(aCommand, "UUID", dbObj.UUID);

                DalFactory.EditorDB.Idea.SetParameter(aCommand, dbObj, updateColumn.ToArray());

                DalFactory.EditorDB.Idea.ExecuteNonQuery(aCommand);

                // The tag command runs only while IgnoreTagCheck is 0.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    //修改树节点
                    DalFactory.EditorDB.Idea.SetParameter(tagCMD, "UUID", dbObj.UUID);
                    DalFactory.EditorDB.Idea.ExecuteNonQuery(tagCMD);
                }

                // The edit status is recorded under the group's UUID.
                treeEditStatusFactory.Add(EDataType.Idea, group.UUID);

                return reportModel;
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                reportModel.isError = true;
                reportModel.ErrorData = AddErrorMessage(dataPackage.Line, null, null, ex.Message);
                return reportModel;
            }
        }

        #region 导入数据检测
        /// <summary>
        /// //选择编码
        /// </summary>
        /// <param name="aFilePath"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Check(string aFilePath)
        {
            // Returns an empty string when the file passes, or a message naming the first problem:
            // missing file, unreadable file, empty first line, or a first line without a comma.
            // The detected encoding is stored in _FileEncoding for the readers that follow.
            try
            {
                if (string.IsNullOrEmpty(aFilePath) || !File.Exists(aFilePath)) return Define.DIC["Import_FileNotExist"];
                try
                {
                    // The stream is opened and closed at once, only to prove the file can be read;
                    // the open error's text is added to the message.
                    using (FileStream fs = new FileStream(aFilePath, FileMode.Open, FileAccess.Read))
                    {

                    }
                }
                catch (System.Exception ex)
                {
                    return Define.DIC["Import_FileNotOpen"] + ex.Message;
                }

                // Every later reader of this file uses the encoding detected here.
                _FileEncoding = MyTools.GetFileType(aFilePath);//检测编码

                string headLine = "";
                using (StreamReader reader = new StreamReader(aFilePath, _FileEncoding))
                {
                    headLine = reader.ReadLine();
                }

                if (string.IsNullOrEmpty(headLine)) return Define.DIC["Import_FileMissingHeadlines"];//标题栏

                // Only a comma is accepted at this point, so a header line has to contain at least
                // one comma to get past Check.
                if (!headLine.Contains(CharHelper.Comma)) return Define.DIC["Import_FileNotCSV"];//标题栏

                return "";
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                // An unexpected error returns its own message, which Import treats as a failed
                // check.
                return ex.Message;
            }
        }

        /// <summary>
        /// 检测文件中所有待导入的字段
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckAllColumn()
        {
            // Chooses the field separator from the header line: a tab anywhere in it selects tab,
            // otherwise comma. For example, a header with both a tab and commas is read as
            // tab-separated. A failure is only logged and leaves the separator as it was.
            try
            {
                string filePath = _SelectInfo.CsvPath;

                // The encoding is detected again from _SelectInfo.CsvPath, which is the same path
                // Import has just checked.
                _FileEncoding = MyTools.GetFileType(filePath);

                string headLine = "";
                using (StreamReader reader = new StreamReader(filePath, _FileEncoding))
                {
                    headLine = reader.ReadLine();
                }
                if (headLine.Contains(CharHelper.Tab))
                {
                    _ImportSeparateStr = CharHelper.Tab;
                }
                else
                {
                    _ImportSeparateStr = CharHelper.Comma;
                }
            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 获取数据类型
        /// </summary>
        /// <param name="headLines"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private EDataType GetDataType(CsvReader reader)
        {

            // Classifies the current row by the first of four key columns that is present in the
            // header and non-empty, tried in the order idea title, keyword word, group name, plan
            // name. For example, a row with plan name, group name and keyword filled is a Keyword
            // row, and a row that also has an idea title is an Idea row. NONE is returned when
            // none applies or the read throws.
            try
            {
                //在同一行中导出的数据包含创意和关键词，那么设定时不检测
                if (_EditorColumn.ContainsKey(EDataType.Idea)
                    && _EditorColumn[EDataType.Idea].ContainsKey(ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaTitle))
                {
                    int Index = _EditorColumn[EDataType.Idea][ImportUpdateColumn.SogouColumn.IdeaColumn.IdeaTitle].Index;
                    // The field is read by the header index stored in _EditorColumn, not by header
                    // name.
                    if (!string.IsNullOrEmpty(reader.GetField<string>(Index)))
                    {
                        return EDataType.Idea;
                    }
                }
                if (_EditorColumn.ContainsKey(EDataType.Keyword)
                  && _EditorColumn[EDataType.Keyword].ContainsKey(ImportUpdateColumn.SogouColumn.KeywordColumn.KeywordWord))
                {
                    int Index = _EditorColumn[EDataType.Keyword][ImportUpdateColumn.SogouColumn.KeywordColumn.KeywordWord].Index;
                    if (!string.IsNullOrEmpty(reader.GetField<string>(Index)))
                    {
                        return EDataType.Keyword;
                    }
                }
                if (_EditorColumn.ContainsKey(EDataType.Group)
                    && _EditorColumn[EDataType.Group].ContainsKey(ImportUpdateColumn.SogouColumn.GroupColumn.GroupName))
                {
                    int Index = _EditorColumn[EDataType.Group][ImportUpdateColumn.SogouColumn.GroupColumn.GroupName].Index;
                    if (!string.IsNullOrEmpty(reader.GetField<string>(Index)))
                    {
                        return EDataType.Group;
                    }
                }
                if (_EditorColumn.ContainsKey(EDataType.Plan)
                    && _EditorColumn[EDataType.Plan].ContainsKey(ImportUpdateColumn.SogouColumn.PlanColumn.PlanName))
                {
                    int Index = _EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Index;
                    if (!string.IsNullOrEmpty(reader.GetField<string>(Index)))
                    {
                        return EDataType.Plan;
                    }
                }

                // No key column is filled, so the row carries no record of any level.
                return EDataType.NONE;

            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return EDataType.NONE;
            }
        }

        /// <summary>
        /// 添加错误消息
        /// </summary>
        /// <param name="line"></param>
        /// <param name="column"></param>
        /// <param name="data"></param>
        /// <param name="desc"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ImportErrorModel AddErrorMessage(int line, string column, string data, string desc)
        {
            // All three texts pass through the string cache before being stored; the line number
            // is kept as given.
            return new ImportErrorModel() { Line = line, Column = stringReference.GetReference(column), Data = stringReference.GetReference(data), Desc = stringReference.GetReference(desc) };
        }

        /// <summary>
        /// 补全地址前缀
        /// </summary>
        /// <param name="url"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillUrlPrefix(ref string url)
        {
            try
            {
                // Adds the QQ_1 prefix to a non-empty value that starts with neither QQ_1 nor
                // QQ_2. A value that already starts with either is unchanged, and a null or empty
                // value stays as it is.
                if (!string.IsNullOrEmpty(url) && !url.StartsWith(Editor.Domain.Common.CharHelper.QQ_1)
                    && !url.StartsWith(Editor.Domain.Common.CharHelper.QQ_2))
                {
                    url = Editor.Domain.Common.CharHelper.QQ_1 + url;
                }


            }
            catch (System.Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion

        #region 解析pkgdata内容

        /// <summary>
        /// Runs the whole import on the calling thread and returns the shared result once the
        /// consumer has finished. It checks the file, picks the separator, maps header columns to
        /// levels, then reads rows and queues packages, sending name-only parent packages ahead of
        /// children. Every exit queues the null end marker, so the consumer thread always ends.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImportResult Import()
        {
            try
            {
                // Records a tracking click for the import action before any file work.
                Privonex.Tracking.TrackingManager.Click(Privonex.Tracking.model.EModuleCode.Ribao_5_0, 131, Define.DIC["Track_ImportFile"], Privonex.Tracking.EDepth.Level1, "");

                // A failed check sets the result false and queues the end marker. The consumer
                // then rolls back its empty transaction and ends.
                string inforesult = Check(_SelectInfo.CsvPath);
                //检测内容是否可以导入
                if (!string.IsNullOrEmpty(inforesult))
                {
                    _Inforesult.Result = false;
                    _Inforesult.Message = inforesult;
                    InsertData(null);
                    return _Inforesult;
                }
                //检测分隔符
                CheckAllColumn();


                //读取最大行数
                sumCount = FileHelper.GetMaxCount(_SelectInfo.CsvPath, _FileEncoding);
                // The file is read again with the detected encoding; the first Read and ReadHeader
                // consume the header row.
                using (StreamReader reader = new StreamReader(_SelectInfo.CsvPath, _FileEncoding))
                {
                    using (CsvReader csv = new CsvReader(reader))
                    {
                        //有incell的csv文件解析某些行有问题，会导致程序终止
                        csv.Configuration.ReadingExceptionOccurred = ex => { OnReadingException(ex, csv); return false; };
                        //设置分隔符
                        csv.Configuration.Delimiter = _ImportSeparateStr;
                        csv.Read();
                        csv.ReadHeader();
                        // An empty header record fails the import with the header error and ends
                        // the consumer.
                        string[] headers = csv.Context.HeaderRecord;
                        //标题栏是否正确
                        if (headers == null || headers.Length == 0)
                        {
                            _Inforesult.Result = false;
                            _Inforesult.Message = Define.DIC["Import_ErrorHeadline"];
                            InsertData(null);
                            return _Inforesult;
                        }
                        //稍微优化，将需要读取的字段一次性判定出来，读取循环中不再检测,以空间换取时间优化
                        for (int i = 0; i < headers.Length; i++)
                        {
                            // Header names are trimmed before matching. A column is kept only if
                            // the user selected it and it exists in the column source table, and
                            // it is stored under its level with its index in the file. When two
                            // headers map to the same column, the later one overwrites the earlier
                            // one.
                            string caption = headers[i].Trim();
                            if (!_SelectInfo.CsvColumns.ContainsKey(caption)) continue;
                            if (!ImportColumnSource.SogouColumn.ContainsKey(caption)) continue;

                            ImportColumnItem Column = ImportColumnSource.SogouColumn[caption];
                            if (!_EditorColumn.ContainsKey(Column.DataType))
                            {
                                _EditorColumn[Column.DataType] = new ConcurrentDictionary<string, ImportHeaderModel>();
                            }
                            ImportHeaderModel item = new ImportHeaderModel();
                            item.Index = i;
                            item.Column = Column.Column;
                            item.Title = Column.Title;
                            item.DataType = Column.DataType;


                            _EditorColumn[Column.DataType][Column.Column] = item;
                        }


                        // Counts data rows from 1 for the first row after the header. It is the
                        // line number in packages and error reports.
                        int currentLint = 1;
                        while (csv.Read())
                        {
                            // Stops reading at once on cancel or when the consumer has failed.
                            if (_Task.IsCancel == true || !_Inforesult.Result) break;

                            EDataType checkDataType = GetDataType(csv);
                            if (checkDataType == EDataType.NONE)
                            {
                                // A row without data at counter 1 counts toward progress with no
                                // report and advances the counter. A later row without data is
                                // reported as an error at the current counter and does not advance
                                // it.
                                if (currentLint == 1)
                                {
                                    MyTools.CountIncrement(ref progressCount);
                                    _Task.ReportValue(progressCount, sumCount, null);
                                    currentLint++;
                                }
                                else
                                {
                                    ImportReportModel errorReportModel = new ImportReportModel();//生成数据改变
                                    errorReportModel.DataType = EDataType.NONE;
                                    errorReportModel.ErrorData = AddErrorMessage(currentLint, null, null, Define.DIC["Import_ErrorFileNotFoundData"]);
                                    errorReportModel.isError = true;


                                    MyTools.CountIncrement(ref progressCount);
                                    _Task.ReportValue(progressCount, sumCount, errorReportModel);
                                }

                                continue;
                            }

                            // Turned false when a parent name the row needs is null. The row's
                            // package is then queued empty, and the consumer reports it without
                            // error.
                            bool isIgnore = true;

                            switch (checkDataType)
                            {
                                case EDataType.Plan:
                                    #region
                                    // A plan row only registers its name, so later child rows do
                                    // not queue a separate name-only plan package for it.
                                    if (_EditorColumn.ContainsKey(EDataType.Plan) && _EditorColumn[EDataType.Plan].ContainsKey(ImportUpdateColumn.SogouColumn.PlanColumn.PlanName))
                                    {
                                        string name = stringReference.GetReference(csv.GetField<string>(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Index));
                                        if (name != null && !_NewExist.ContainsKey(name))
                                        {
                                            _NewExist[name] = new ConcurrentDictionary<string, string>();
                                        }
                                    }
                                    #endregion
                                    break;
                                case EDataType.Group:
                                    #region
                                    // A group row whose plan name is new queues a name-only plan
                                    // package first, so the plan is written and cached before this
                                    // group looks it up.
                                    ImportDataModel planModel = new ImportDataModel();
                                    if (_EditorColumn.ContainsKey(EDataType.Plan) && _EditorColumn[EDataType.Plan].ContainsKey(ImportUpdateColumn.SogouColumn.PlanColumn.PlanName))
                                    {
                                        planModel.Column = stringReference.GetReference(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Column);
                                        planModel.Title = stringReference.GetReference(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Title);
                                        planModel.Data = stringReference.GetReference(csv.GetField<string>(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Index));
                                        planModel.DataType = EDataType.Plan;

                                        if (planModel.Data != null)
                                        {
                                            if (!_NewExist.ContainsKey(planModel.Data))
                                            {
                                                _NewExist[planModel.Data] = new ConcurrentDictionary<string, string>();
                                                ImportPackageModel planpackModel = new ImportPackageModel();

                                                planpackModel.ParentPlanName = planModel.Data;
                                                planpackModel.Line = currentLint;
                                                planpackModel.DataType = EDataType.Plan;
                                                planpackModel.Package = new List<ImportDataModel>();
                                                planpackModel.Package.Add(planModel);
                                                // The parent package is counted under the row that
                                                // caused it, so it does not raise progress on its
                                                // own.
                                                planpackModel.IgnoreProgress = true;
                                                InsertData(planpackModel);
                                            }
                                        }
                                        else
                                        {
                                            isIgnore = false;
                                        }
                                    }

                                    // The group name is registered under its plan. No group
                                    // package is made here, because this row is itself the group
                                    // package.
                                    if (_EditorColumn.ContainsKey(EDataType.Group) && _EditorColumn[EDataType.Group].ContainsKey(ImportUpdateColumn.SogouColumn.GroupColumn.GroupName))
                                    {
                                        string name = stringReference.GetReference(csv.GetField<string>(_EditorColumn[EDataType.Group][ImportUpdateColumn.SogouColumn.GroupColumn.GroupName].Index));
                                        if (name != null && planModel.Data != null)
                                        {
                                            if (_NewExist.ContainsKey(planModel.Data))
                                            {
                                                if (!_NewExist[planModel.Data].ContainsKey(name))
                                                {
                                                    _NewExist[planModel.Data][name] = "";
                                                }
                                            }
                                        }
                                    }
                                    #endregion
                                    break;
                                default:
                                    #region
                                    // Keyword and idea rows may need both parents. A new plan name
                                    // queues a name-only plan package, then a group name new under
                                    // that plan queues a name-only group package, both ahead of
                                    // the row's own package.
                                    ImportDataModel planModel2 = new ImportDataModel();
                                    if (_EditorColumn.ContainsKey(EDataType.Plan) && _EditorColumn[EDataType.Plan].ContainsKey(ImportUpdateColumn.SogouColumn.PlanColumn.PlanName))
                                    {
                                        planModel2.Column = stringReference.GetReference(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Column);
                                        planModel2.Title = stringReference.GetReference(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Title);
                                        planModel2.Data = stringReference.GetReference(csv.GetField<string>(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Index));
                                        planModel2.DataType = EDataType.Plan;

                                        if (planModel2.Data != null)
                                        {
                                            if (!_NewExist.ContainsKey(planModel2.Data))
                                            {
                                                _NewExist[planModel2.Data] = new ConcurrentDictionary<string, string>();
                                                ImportPackageModel planpackModel = new ImportPackageModel();

                                                planpackModel.Line = currentLint;
                                                planpackModel.DataType = EDataType.Plan;
                                                planpackModel.Package = new List<ImportDataModel>();
                                                planpackModel.Package.Add(planModel2);
                                                planpackModel.IgnoreProgress = true;
                                                InsertData(planpackModel);
                                            }
                                        }
                                        else
                                        {
                                            isIgnore = false;
                                        }
                                    }


                                    ImportDataModel groupModel = new ImportDataModel();
                                    if (_EditorColumn.ContainsKey(EDataType.Group) && _EditorColumn[EDataType.Group].ContainsKey(ImportUpdateColumn.SogouColumn.GroupColumn.GroupName))
                                    {
                                        groupModel.Column = stringReference.GetReference(_EditorColumn[EDataType.Group][ImportUpdateColumn.SogouColumn.GroupColumn.GroupName].Column);
                                        groupModel.Title = stringReference.GetReference(_EditorColumn[EDataType.Group][ImportUpdateColumn.SogouColumn.GroupColumn.GroupName].Title);
                                        groupModel.Data = stringReference.GetReference(csv.GetField<string>(_EditorColumn[EDataType.Group][ImportUpdateColumn.SogouColumn.GroupColumn.GroupName].Index));
                                        groupModel.DataType = EDataType.Group;

                                        if (groupModel.Data != null && planModel2.Data != null)
                                        {
                                            // The group package is queued only once per plan and
                                            // group name pair; later rows with the same pair reuse
                                            // the cached group.
                                            if (_NewExist.ContainsKey(planModel2.Data) && !_NewExist[planModel2.Data].ContainsKey(groupModel.Data))
                                            {
                                                _NewExist[planModel2.Data][groupModel.Data] = "";
                                                ImportPackageModel grouppackModel = new ImportPackageModel();

                                                grouppackModel.ParentPlanName = planModel2.Data;
                                                grouppackModel.Line = currentLint;
                                                grouppackModel.DataType = EDataType.Group;
                                                grouppackModel.Package = new List<ImportDataModel>();
                                                grouppackModel.Package.Add(groupModel);
                                                grouppackModel.IgnoreProgress = true;
                                                InsertData(grouppackModel);
                                            }
                                        }
                                        else
                                        {
                                            isIgnore = false;
                                        }
                                    }
                                    #endregion
                                    break;

                            }

                            //组织数据包
                            ImportPackageModel dataPack = new ImportPackageModel();
                            // The row's own package carries its line number and the type
                            // GetDataType chose.
                            dataPack.Line = currentLint;
                            dataPack.DataType = checkDataType;
                            dataPack.Package = new List<ImportDataModel>();
                            // The parent names are copied so the consumer can find the cached plan
                            // and group by name.
                            if (isIgnore && checkDataType != EDataType.NONE && _EditorColumn.ContainsKey(checkDataType))
                            {
                                switch (checkDataType)
                                {
                                    case EDataType.Group:
                                        if (_EditorColumn.ContainsKey(EDataType.Plan) && _EditorColumn[EDataType.Plan].ContainsKey(ImportUpdateColumn.SogouColumn.PlanColumn.PlanName))
                                        {
                                            dataPack.ParentPlanName = stringReference.GetReference(csv.GetField<string>(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Index));
                                        }
                                        break;
                                    case EDataType.Plan:
                                        break;
                                    default:
                                        if (_EditorColumn.ContainsKey(EDataType.Plan) && _EditorColumn[EDataType.Plan].ContainsKey(ImportUpdateColumn.SogouColumn.PlanColumn.PlanName))
                                        {
                                            dataPack.ParentPlanName = stringReference.GetReference(csv.GetField<string>(_EditorColumn[EDataType.Plan][ImportUpdateColumn.SogouColumn.PlanColumn.PlanName].Index));
                                        }
                                        if (_EditorColumn.ContainsKey(EDataType.Group) && _EditorColumn[EDataType.Group].ContainsKey(ImportUpdateColumn.SogouColumn.GroupColumn.GroupName))
                                        {
                                            dataPack.ParentGroupName = stringReference.GetReference(csv.GetField<string>(_EditorColumn[EDataType.Group][ImportUpdateColumn.SogouColumn.GroupColumn.GroupName].Index));
                                        }
                                        break;
                                }
                                // Every mapped column of the row's level is packed, including
                                // empty ones, so an empty cell is written as empty on update.
                                foreach (ImportHeaderModel column in _EditorColumn[checkDataType].Values)
                                {
                                    ImportDataModel item = new ImportDataModel();
                                    item.Column = stringReference.GetReference(column.Column);
                                    item.Title = stringReference.GetReference(column.Title);
                                    item.Data = stringReference.GetReference(csv.GetField<string>(column.Index));
                                    item.DataType = checkDataType;
                                    dataPack.Package.Add(item);
                                }
                            }
                            // Queued after any parent packages made above for this row, so the
                            // consumer meets them first.
                            InsertData(dataPack);
                            currentLint++;
                        }
                    }
                }
                // The end marker makes the consumer finish its loop and commit or roll back.
                InsertData(null);
                //等待线程处理完成，不然会数据准确
                while (!IsExecuteImportComplete)
                {
                    // Waits for the consumer, pumping events in between, so the result returned
                    // below already reflects the commit or rollback.
                    System.Threading.Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }

                return _Inforesult;
            }
            catch (System.Exception ex)
            {
                // A reading failure sets the result false and still queues the end marker, so the
                // consumer rolls back and ends.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _Inforesult.Result = false;
                _Inforesult.Message = ex.Message;
                InsertData(null);
                return _Inforesult;
            }
        }
        #endregion

        #region 缓存 修改和插入
        /// <summary>
        /// 刷新计划对象
        /// </summary>
        /// <param name="key"></param>
        /// <param name="dbObj"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetExistPlan(string key, MPlan dbObj)
        {
            // A null name is ignored, because ConcurrentDictionary rejects null keys. A later
            // write with the same name replaces the cached plan.
            if (key == null) return;
            lock (_NewPlan)
            {
                _NewPlan[key] = dbObj;
            }
        }

        /// <summary>
        /// 获取存在的计划
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        MPlan GetExistPlan(string name)
        {
            // Returns null for a null name or a name not cached in this run; callers treat that as
            // a missing parent and skip the row.
            MPlan plan = null;

            if (name == null) return plan;

            lock (_NewPlan)
            {
                _NewPlan.TryGetValue(name, out plan);
            }

            return plan;
        }

        /// <summary>
        /// 刷新组对象
        /// </summary>
        /// <param name="planKey"></param>
        /// <param name="groupKey"></param>
        /// <param name="dbObj"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetExistGroup(string planKey, string groupKey, MGroup dbObj)
        {
            // Either name being null skips caching. The inner dictionary for a plan name is
            // created on the first group under it, and a later write with the same pair replaces
            // the entry.
            if (planKey == null || groupKey == null) return;
            lock (_NewGroup)
            {
                if (!_NewGroup.ContainsKey(planKey))
                {
                    _NewGroup[planKey] = new ConcurrentDictionary<string, MGroup>();
                }
                _NewGroup[planKey][groupKey] = dbObj;
            }
        }

        /// <summary>
        /// 获取组对象
        /// </summary>
        /// <param name="planKey"></param>
        /// <param name="groupKey"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        MGroup GetExistGroup(string planKey, string groupKey)
        {
            // A null or empty group name gives null without locking. The plan name is not checked
            // before the dictionary lookup below.
            MGroup aGroup = null;
            if (!string.IsNullOrEmpty(groupKey))
            {
                lock (_NewGroup)
                {
                    if (_NewGroup.ContainsKey(planKey))
                    {
                        _NewGroup[planKey].TryGetValue(groupKey, out aGroup);
                    }
                }
            }
            return aGroup;
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="dataPackage"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void InsertData(ImportPackageModel dataPackage)
        {

            // Producer side of the queue.
            if (_ImportOldData != null)
            {
                // Back-pressure: once the queue holds more than EditorConfig.QueueMaxCount
                // packages, the reader sleeps until the consumer has brought it back to that limit
                // or the task is cancelled. For example, with a limit of 1000 and 1001 queued, the
                // reader waits until at most 1000 remain.
                if (_ImportOldData.Count > EditorConfig.QueueMaxCount)//防止列队过长占用过多内存
                {
                    while (true)
                    {
                        if (_Task.IsCancel == true || _ImportOldData.Count <= EditorConfig.QueueMaxCount)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(1);
                    }
                }


                // After a cancel only the null end marker is queued; the consumer may be
                // blocked in Take and needs it to finish.
                if (_Task.IsCancel == true && dataPackage != null) return;
                _ImportOldData.Add(dataPackage);
            }

        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReadingException(Exception ex, IReader icr)
        {
            // The error is only logged; the CsvReader setup in Import returns false after this
            // call so that reading goes on.
            Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        }

    }
}
