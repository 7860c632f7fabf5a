using Bootstrap2;
using CsvHelper;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.Common.StringCache;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Privonex.Tracking;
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
    /// Holds the whole state of one import run. Each instance starts its own consumer thread in the
    /// constructor, and that thread ends after a single null end marker, so an instance serves one
    /// Import call.
    /// </summary>
    public class CsvImportShenma
    {
        #region 变量
        /// <summary>
        /// Task context: Key selects the account data used by every lookup and factory, IsCancel is
        /// polled by both threads, and ReportValue receives the progress counts together with each
        /// per-row report.
        /// </summary>
        private TaskCommand tmd = null;
        /// <summary>
        /// Import selection: supplies CsvPath, the user-chosen CsvColumns that filter which headers
        /// are mapped, and Setting with ImportOpt (insert, update or both) and Desc2Opt.
        /// </summary>
        private ImportSelectResult imr = null;
        /// <summary>
        /// Encoding used to read the file. Check and _editCSVSep replace this default with the
        /// result of MyTools.GetFileType before the CSV reader is opened.
        /// </summary>
        private Encoding ec = Encoding.Default;
        /// <summary>
        /// Field delimiter handed to CsvReader. _editCSVSep sets it to a tab when the header line
        /// contains a tab, and to a comma otherwise.
        /// </summary>
        private string csvSep = ",";
        /// <summary>
        /// Shared StringReference. Every cell, column name, title and error text passes through its
        /// GetReference before it is stored in a package or an error model.
        /// </summary>
        private StringReference sr = new StringReference();

        /// <summary>
        /// Update commands cached per data type, all bound to the consumer's connection. A command
        /// is built from the updateColumns of the first update of its type and then reused; later
        /// rows only rebind values through SetParameter.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> dicUpdate = new ConcurrentDictionary<EDataType, DbCommand>();
        /// <summary>
        /// Per-type commands from GetDefaultTagCommand. They run right after each update of that
        /// type when EditorConfig.IgnoreTagCheck is 0.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> dicInit = new ConcurrentDictionary<EDataType, DbCommand>();
        /// <summary>
        /// Per-type insert commands, built once from the consumer connection and rebound with
        /// SetParameter for each new record.
        /// </summary>
        private ConcurrentDictionary<EDataType, DbCommand> dicInsert = new ConcurrentDictionary<EDataType, DbCommand>();

        /// <summary>
        /// Consumer-side cache of written groups, keyed by plan name and then by group name. Idea
        /// and keyword rows find their parent group here, using the names read from the file.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, MGroup>> dicGroup = new ConcurrentDictionary<string, ConcurrentDictionary<string, MGroup>>();
        /// <summary>
        /// Consumer-side cache of written plans, keyed by the plan name from the file. Group rows
        /// find their parent plan here.
        /// </summary>
        private ConcurrentDictionary<string, MPlan> dicPlan = new ConcurrentDictionary<string, MPlan>();
        /// <summary>
        /// Producer-side record of the plan names already seen in the file, with the group names
        /// seen under each. Import uses it to decide whether a name-only parent package must be
        /// queued ahead of a child row.
        /// </summary>
        private ConcurrentDictionary<string, ConcurrentDictionary<string, string>> dicDetect = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();

        /// <summary>
        /// Keys are group UUIDs that received a newly inserted keyword. When the dictionary is not
        /// empty, the keys go to BKeyword.RepeatValid before commit.
        /// </summary>
        private ConcurrentDictionary<long, long> dicKeywordTmpH = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Collects the UUIDs of keywords updated by this run.
        /// </summary>
        private List<long> lstKeywordTmpH = new List<long>();
        /// <summary>
        /// Keys are group UUIDs that received a newly inserted idea. They are passed to
        /// BIdea.RepeatValid before commit.
        /// </summary>
        private ConcurrentDictionary<long, long> dicIdeaTmpH = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Collects the UUIDs of ideas updated by this run.
        /// </summary>
        private List<long> lstIdeaTmpH = new List<long>();
        /// <summary>
        /// Keys are plan UUIDs under which a group was inserted. They are passed to
        /// BGroup.RepeatValid before commit.
        /// </summary>
        private ConcurrentDictionary<long, long> dicGroupTmpH = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Collects the UUIDs of groups updated by this run.
        /// </summary>
        private List<long> lstGroupTmpH = new List<long>();
        /// <summary>
        /// Only the count matters here. _addPlan stores the single key -1, and a non-empty
        /// dictionary makes the consumer call BPlan.RepeatValid, which takes no UUID list.
        /// </summary>
        private ConcurrentDictionary<long, long> dicPlanTmpH = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// Collects the UUIDs of plans updated by this run.
        /// </summary>
        private List<long> lstPlanTmpH = new List<long>();

        /// <summary>
        /// Denominator passed to ReportValue. Import replaces the initial 1 with
        /// FileHelper.GetMaxCount for the file before any row is read.
        /// </summary>
        private int importLine = 1;                                                                         //总行数
        /// <summary>
        /// Progress numerator, raised through MyTools.CountIncrement for unrecognised rows and for
        /// each package not flagged IgnoreProgress. Name-only parent packages therefore do not
        /// advance it.
        /// </summary>
        private int importCount = 0;                                                                        //当前完成的条数
        /// <summary>
        /// Completion flag. The consumer sets it in its finally block, and Import spins on it after
        /// queuing the end marker, so the normal path of Import returns only after commit or
        /// rollback has finished.
        /// </summary>
        private bool lastAdd = false;

        /// <summary>
        /// Shared outcome of the run. Result starts true; either thread sets it false, with a
        /// Message, on failure, and both the reading loop and the consumer loop stop once it is
        /// false.
        /// </summary>
        private ImportResult ret = new ImportResult()
        {
            Result = true
        };
        /// <summary>
        /// Header map built by Import. It goes from data type to column name to the header's field
        /// Index, Column and Title. Only headers present both in imr.CsvColumns and in
        /// ImportColumnSource.ShenmaColumn get an entry.
        /// </summary>
        private ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>> dicHeader = new ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>>();
        /// <summary>
        /// Unbounded hand-off queue between Import and the consumer. A null item is the end marker,
        /// and _packageSendData limits growth by waiting while Count is above
        /// EditorConfig.QueueMaxCount.
        /// </summary>
        BlockingCollection<ImportPackageModel> queue = null;
        /// <summary>
        /// Background thread that runs _sendData.
        /// </summary>
        Thread tr = null;

        /// <summary>
        /// Cell validators that turn pause, budget, price, price-ratio, location, schedule,
        /// negative-word, date and match-type text into typed values, returning false when the text
        /// does not parse.
        /// </summary>
        CsvImportHelperQH360 dataCheck = new CsvImportHelperQH360();
        #endregion

        #region 消费线程数据
        /// <summary>
        /// Consumer loop on the background thread. It owns one DBHelper transaction for the whole
        /// run and handles packages strictly in queue order, which is what lets a name-only parent
        /// be written and cached before its children arrive. Only after the null end marker does it
        /// run the duplicate checks and commit the database and then the three factories. Every
        /// exit passes through finally, which releases the writer and sets lastAdd so that Import
        /// can return.
        /// </summary>
        void _sendData()
        {
            DBHelper dh = null;
            // Records that BeginTransaction succeeded, so the catch block calls Rollback only when
            // a transaction exists.
            bool inTransaction = false;

            try
            {
                dh = new DBHelper(tmd.Key);
                dh.BeginTransaction();
                inTransaction = true;
                // The three factories collect grid-index, tree-node and edit-status changes as
                // rows are written. They are committed only after the database commit, in the
                // success path.
                GridIndexFactory gif = new GridIndexFactory(tmd.Key);
                TreeNodeFactory tnf = new TreeNodeFactory(tmd.Key);
                TreeEditStatusFactory tef = new TreeEditStatusFactory(tmd.Key);
                while (true)
                {
                    // Checked before Take, so a cancel or a failure stops the loop without waiting
                    // for another package.
                    if (tmd.IsCancel || !ret.Result)
                    {
                        break;
                    }

                    // Blocks until an item arrives. On cancel, _packageSendData drops data
                    // packages but still adds the null end marker, and that marker releases this
                    // call.
                    var p = queue.Take();

                    // Checked again after Take, because cancel or a failure may have happened
                    // while this thread was waiting.
                    if (tmd.IsCancel || !ret.Result)
                    {
                        break;
                    }

                    // Null is the end marker. Import queues it when reading ends, when a check
                    // fails, or after an exception.
                    if (p == null)
                    {
                        break;
                    }

                    ImportReportModel r = null;
                    // A package typed NONE is reported as an unrecognised row and counted toward
                    // progress without touching the database.
                    if (p.DataType == EDataType.NONE)
                    {
                        r = new ImportReportModel();
                        r.DataType = EDataType.NONE;
                        r.ErrorData = _getError(p.Line, null, null, "无法识别的数据类型");
                        r.isError = true;
                        MyTools.CountIncrement(ref importCount);
                        tmd.ReportValue(importCount, importLine, r);
                        continue;
                    }

                    r = new ImportReportModel();
                    // Each _importX method catches its own exceptions and returns an error report,
                    // so a bad row is reported and the loop goes on. Only errors raised outside
                    // those methods reach the catch below and fail the whole run.
                    switch (p.DataType)
                    {
                        case EDataType.Plan:
                            r = _importPlan(dh.Conn, gif, tnf, tef, p);
                            break;
                        case EDataType.Group:
                            r = _importGroup(dh.Conn, gif, tnf, tef, p);
                            break;
                        case EDataType.Idea:
                            r = _importIdea(dh.Conn, gif, tef, p);
                            break;
                        case EDataType.Keyword:
                            r = _importKeyword(dh.Conn, gif, tef, p);
                            break;
                    }
                    // Name-only parent packages that Import creates for the first child row carry
                    // IgnoreProgress. Each file row therefore advances the count once, while every
                    // package is still reported.
                    if (!p.IgnoreProgress)
                    {
                        MyTools.CountIncrement(ref importCount);
                    }

                    tmd.ReportValue(importCount, importLine, r);
                }

                // After a cancel or a failure nothing from the run is kept: the transaction is
                // rolled back, the duplicate checks are skipped and the factories are not
                // committed.
                if (tmd.IsCancel || !ret.Result)
                {
                    ret.Result = false;
                    dh.Rollback();
                    return;
                }

                // Duplicate checks run only for types that had inserts. Group keys are plan UUIDs,
                // keyword and idea keys are group UUIDs, and plans pass no key list.
                if (dicPlanTmpH.Count > 0)
                {
                    BPlan.RepeatValid(dh.Conn);
                }
                if (dicGroupTmpH.Count > 0)
                {
                    BGroup.RepeatValid(dh.Conn, dicGroupTmpH.Keys.ToList());
                }
                if (dicKeywordTmpH.Count > 0)
                {
                    BKeyword.RepeatValid(dh.Conn, dicKeywordTmpH.Keys.ToList());
                }
                if (dicIdeaTmpH.Count > 0)
                {
                    BIdea.RepeatValid(dh.Conn, dicIdeaTmpH.Keys.ToList());
                }

                // Saves the negative words gathered during the run on the same connection, so they
                // commit or roll back together with the imported rows.
                NegativeWordFactory.SaveNewWord(tmd.Key, dh.Conn);

                // The database commit comes first. If it throws, control goes to the catch before
                // any factory Commit runs.
                dh.Commit();
                gif.Commit();
                tnf.Commit();
                tef.Commit();
            }
            catch (Exception e)
            {
                // Any exception that reaches here fails the whole run: ret carries the message,
                // and Import's reading loop stops at its next row.
                ret.Result = false;
                ret.Message = e.Message;
                if (inTransaction)
                {
                    dh.Rollback();
                }

                ServiceLocator.GetLogParent().Print.Error(e);
            }
            finally
            {
                // Runs on every exit, including the cancel path that returns after Rollback.
                if (dh != null)
                {
                    dh.ReleaseWriter();
                }
                // Set last, so Import's wait ends only after the commit or rollback and the writer
                // release have finished.
                lastAdd = true;
            }
        }
        #endregion

        #region 计划
        /// <summary>
        /// Handles one plan package: parses its cells, looks the plan up by its repeat key under
        /// the account Key, and inserts or updates according to ImportOpt. When neither branch
        /// applies, for example an existing plan under an Insert-only option, nothing is written
        /// and the plan is not cached. In that case group rows under that name find no cached
        /// parent and are skipped without an error.
        /// </summary>
        private ImportReportModel _importPlan(DbConnection c, GridIndexFactory gf, TreeNodeFactory nf, TreeEditStatusFactory ef, ImportPackageModel m)
        {
            // Local report returned for this package, separate from the ret field that holds the
            // outcome of the whole run.
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Plan;
            ret.isError = false;
            try
            {
                // An empty package produces a report with no error and no write.
                if (m.Package == null || m.Package.Count == 0)
                {
                    return ret;
                }

                MPlan mp = new MPlan();

                // On the first cell that fails to parse, that error report is returned and nothing
                // is written for the row.
                ret = _getPlanModel(m, out mp);
                if (ret.isError)
                {
                    return ret;
                }

                // Must run before GetByRepeat, which reads mp.Repeat.
                BPlan.UpdateRepeat(mp);

                // Loads only the listed columns of the stored plan. _updatePlan takes UUID, ID,
                // Tag and LocalStatus from this record.
                var oldmp = BPlan.GetByRepeat(tmd.Key, mp.Repeat
                        , JW_Plan.UUID
                        , JW_Plan.ID
                        , JW_Plan.Name
                        , JW_Plan.Tag
                        , JW_Plan.LocalStatus);
                // Not found: insert under Insert or InsertUpdate. Found: update under Update or
                // InsertUpdate. Any other combination falls through to the plain report below.
                if (oldmp == null)
                {
                    if (imr.Setting.ImportOpt == ImportOperat.Insert || imr.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        ret = _addPlan(m, c, gf, nf, ef, mp, oldmp);
                        return ret;
                    }
                }
                else
                {
                    if (imr.Setting.ImportOpt == ImportOperat.Update || imr.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        ret = _updatePlan(m, c, ef, mp, oldmp);
                        return ret;
                    }
                }

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Maps each cell to an MPlan property by its Column. Name is copied as is; every other
        /// known column goes through a dataCheck parser, and the first failure returns a format
        /// error naming the line, the column title and the raw text. Columns with no case are
        /// ignored. The out model is assigned even when an error is returned and then holds only
        /// the cells parsed so far.
        /// </summary>
        private ImportReportModel _getPlanModel(ImportPackageModel m, out MPlan p)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Plan;
            ret.isError = false;
            p = new MPlan();
            try
            {
                foreach (var v in m.Package)
                {
                    switch (v.Column)
                    {
                        case JW_Plan.Name:
                            p.Name = v.Data;
                            break;
                        case JW_Plan.Pause:
                            EPause pause;
                            if (dataCheck.IsPause(v.Data, out pause))
                            {
                                p.Pause = pause;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Plan.Budget:
                            double b;
                            if (dataCheck.IsBudget(v.Data, out b))
                            {
                                p.Budget = b;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Plan.PriceRatio:
                            double pr;
                            if (dataCheck.IsPriceRatio(v.Data, out pr))
                            {
                                p.PriceRatio = pr;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Plan.Regions:
                            string rg;
                            if (dataCheck.IsLocation(v.Data, out rg))
                            {
                                p.Regions = rg;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Plan.Schedule:
                            string sche;
                            if (dataCheck.IsSchedule(v.Data, out sche))
                            {
                                p.Schedule = sche;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Plan.Negative:
                            string w;
                            if (dataCheck.IsKeywords(tmd.Key, v.Data, out w))
                            {
                                // The text returned by IsKeywords is stored, and its count comes
                                // from GetNegativeCount on that same text rather than on the raw
                                // cell.
                                p.Negative = w;
                                p.NegativeCount = dataCheck.GetNegativeCount(w);
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Plan.ExactNegative:
                            string ew;
                            if (dataCheck.IsKeywords(tmd.Key, v.Data, out ew))
                            {
                                p.ExactNegative = ew;
                                p.ExactNegativeCount = dataCheck.GetNegativeCount(ew);
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Plan.StartDate:
                            DateTime sdate;
                            if (dataCheck.IsDate(v.Data, out sdate))
                            {
                                p.StartDate = sdate;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Plan.EndDate:
                            DateTime edate;
                            if (dataCheck.IsDate(v.Data, out edate))
                            {
                                p.EndDate = edate;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        default:
                            break;
                    }
                }

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }

        /// <summary>
        /// Updates an existing plan. Only Tag, LocalStatus and the package columns listed
        /// in PlanColumn are written, so columns missing from the CSV keep their stored values.
        /// </summary>
        private ImportReportModel _updatePlan(ImportPackageModel m, DbConnection c, TreeEditStatusFactory ef, MPlan mp, MPlan omp)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Plan;
            ret.isError = false;
            try
            {
                DbCommand cmd = null;
                // Tag and LocalStatus are always written, because the code below recomputes both
                // for every update.
                List<string> updateColumns = new List<string> { JW_Plan.Tag, JW_Plan.LocalStatus };

                foreach (var v in m.Package)
                {
                    // Only columns listed in ShenmaColumn.PlanColumn join the update, so cells in
                    // any other column parse but leave the stored row unchanged.
                    if (ImportUpdateColumn.ShenmaColumn.PlanColumn.ContainsKey(v.Column))
                    {
                        updateColumns.Add(v.Column);
                    }
                }
                // Built from this row's updateColumns the first time a plan is updated, and reused
                // for later plan updates.
                if (dicUpdate.ContainsKey(EDataType.Plan))
                {
                    cmd = dicUpdate[EDataType.Plan];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Plan.GetUpdateCommand(c, 0L, updateColumns.ToArray());
                    dicUpdate[EDataType.Plan] = cmd;
                }

                DbCommand cmd_init1 = null;
                if (dicInit.ContainsKey(EDataType.Plan))
                {
                    cmd_init1 = dicInit[EDataType.Plan];
                }
                else
                {
                    cmd_init1 = DalFactory.EditorDB.Plan.GetDefaultTagCommand(c, 0L);
                    dicInit[EDataType.Plan] = cmd_init1;
                }

                // Identity and current tag come from the stored row, so the write targets that row
                // and the tag rule below sees its present tag.
                mp.UUID = omp.UUID;
                mp.Tag = omp.Tag;
                mp.ID = omp.ID;

                // Validates the merged model for the update columns. Each returned issue becomes a
                // LocalStatusModel carrying its column name and error code.
                var result = BPlan.ToValid(tmd.Key, mp, updateColumns, true);
                List<LocalStatusModel> lst = null;
                if (result != null && result.Count > 0)
                {
                    lst = new List<LocalStatusModel>();
                    foreach (var v in result)
                    {
                        LocalStatusModel l = new LocalStatusModel();
                        l.ColumnName = v.ColumnName;
                        l.ErrorCode = v.ErrorCode;
                        lst.Add(l);
                    }
                }

                // Merges with the stored status: entries for columns this update rewrites are
                // dropped and replaced by the new issues, while entries for other columns stay.
                // Example: stored [{Budget,e1},{Name,e2}], update columns Tag, LocalStatus and
                // Budget, no new issues, so [{Name,e2}] is kept. An empty final list is stored as
                // "".
                var oldNegatives = JsonHelper.Deserialize<List<LocalStatusModel>>(omp.LocalStatus);
                if (lst != null && lst.Count > 0)
                {
                    if (oldNegatives == null)
                    {
                        oldNegatives = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldNegatives.RemoveAll(e => { return updateColumns.Contains(e.ColumnName); });
                    }
                    oldNegatives.AddRange(lst);
                }
                else
                {
                    if (oldNegatives != null)
                    {
                        oldNegatives.RemoveAll(e => { return updateColumns.Contains(e.ColumnName); });
                    }
                }
                if (oldNegatives == null || oldNegatives.Count == 0)
                {
                    mp.LocalStatus = "";
                }
                else
                {
                    mp.LocalStatus = JsonHelper.SerializeObject(oldNegatives);
                }

                // A row that has not been uploaded yet keeps its pending insert. Only an unchanged
                // row (Default) is moved to Update, and other tags are left as they are.
                if (mp.Tag == ETagType.Default)
                {
                    mp.Tag = ETagType.Update;
                }

                // Records the updated UUID in lstPlanTmpH.
                lstPlanTmpH.Add(mp.UUID);

                // UUID is bound on its own as the row key before the value columns from
                // updateColumns are bound.
                DalFactory.EditorDB.Plan.SetParameter(cmd, JW_Plan.UUID, mp.UUID);
                DalFactory.EditorDB.Plan.SetParameter(cmd, mp, updateColumns.ToArray());
                DalFactory.EditorDB.Plan.ExecuteNonQuery(cmd);

                // When IgnoreTagCheck is 0, the cached default-tag command runs for the same UUID
                // right after the update.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Plan.SetParameter(cmd_init1, JW_Plan.UUID, mp.UUID);
                    DalFactory.EditorDB.Plan.ExecuteNonQuery(cmd_init1);
                }

                // Plans register edit status with parent -1, the plan-level value used throughout
                // this class.
                ef.Add(EDataType.Plan, -1);

                // Caches the plan under its name from the file, so the following group rows of
                // that plan find the stored UUID and ID.
                _setPlanCache(mp.Name, mp);

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Inserts a new plan. It applies add defaults, recomputes the repeat and backup values,
        /// validates the whole model (a null column list) and stores any issues as JSON in
        /// LocalStatus, or "" when there are none. It then writes with the cached insert command,
        /// flags plans for the duplicate check, registers the plan in the grid index, tree and edit
        /// status with parent -1, and caches it by name for its groups.
        /// </summary>
        private ImportReportModel _addPlan(ImportPackageModel m, DbConnection c, GridIndexFactory gif, TreeNodeFactory tnf, TreeEditStatusFactory tef, MPlan mp, MPlan omp)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Plan;
            ret.isError = false;
            try
            {
                // Defaults are applied first, so UpdateRepeat and UpdateBak work on the completed
                // model.
                BPlan.SetAddDefault(tmd.Key, mp);
                BPlan.UpdateRepeat(mp);
                BPlan.UpdateBak(mp);

                var result = BPlan.ToValid(tmd.Key, mp, null, true);
                List<LocalStatusModel> lst = null;
                if (result != null && result.Count > 0)
                {
                    lst = new List<LocalStatusModel>();
                    foreach (var v in result)
                    {
                        LocalStatusModel l = new LocalStatusModel();
                        l.ColumnName = v.ColumnName;
                        l.ErrorCode = v.ErrorCode;
                        lst.Add(l);
                    }
                }
                if (lst == null || lst.Count == 0)
                {
                    mp.LocalStatus = "";
                }
                else
                {
                    mp.LocalStatus = JsonHelper.SerializeObject(lst);
                }

                DbCommand cmd = null;
                if (dicInsert.ContainsKey(EDataType.Plan))
                {
                    cmd = dicInsert[EDataType.Plan];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Plan.GetInsertCommand(c);
                    dicInsert[EDataType.Plan] = cmd;
                }
                DalFactory.EditorDB.Plan.SetParameter(cmd, mp);
                DalFactory.EditorDB.Plan.ExecuteNonQuery(cmd);

                // The single key -1 only records that at least one plan was inserted.
                dicPlanTmpH[-1] = -1;

                gif.Add(EDataType.Plan, -1, mp.UUID);
                tnf.Add(EDataType.Plan, -1, mp.UUID, 0, mp.Name, mp.Pause);
                tef.Add(EDataType.Plan, -1);

                _setPlanCache(mp.Name, mp);

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        #endregion

        #region 单元
        /// <summary>
        /// Handles one group package. The parent plan must already be in the plan cache under
        /// ParentPlanName; if it is missing or the package is empty, a report with no error is
        /// returned and nothing is written. Otherwise it parses, looks up by repeat key within that
        /// plan, and inserts or updates by the same ImportOpt rule as plans.
        /// </summary>
        private ImportReportModel _importGroup(DbConnection c, GridIndexFactory gf, TreeNodeFactory nf, TreeEditStatusFactory ef, ImportPackageModel m)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Group;
            ret.isError = false;
            try
            {
                // The plan is in dicPlan only after the consumer has handled that plan's package.
                // This is why Import queues a name-only plan package ahead of the first group row
                // of an unseen plan name.
                MPlan omp = _getPlanCache(m.ParentPlanName);

                if (m.Package == null || m.Package.Count == 0 || omp == null)
                {
                    return ret;
                }

                MGroup mg = new MGroup();

                ret = _getGroupModel(m, out mg);
                if (ret.isError)
                {
                    return ret;
                }

                BGroup.UpdateRepeat(mg);

                MGroup oldmg = null;
                // The lookup is scoped to the parent plan's UUID, so equal group names under
                // different plans are separate records.
                oldmg = BGroup.GetByRepeat(tmd.Key, omp.UUID, mg.Repeat
                        , JW_Group.UUID
                        , JW_Group.ID
                        , JW_Group.PlanUUID
                        , JW_Group.PlanID
                        , JW_Group.Name
                        , JW_Group.Tag
                        , JW_Group.LocalStatus);

                if (oldmg == null)
                {
                    if (imr.Setting.ImportOpt == ImportOperat.Insert || imr.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        ret = _addGroup(m, c, gf, nf, ef, mg, oldmg, omp);
                        return ret;
                    }
                }
                else
                {
                    if (imr.Setting.ImportOpt == ImportOperat.Update || imr.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        ret = _updateGroup(m, c, ef, mg, oldmg, omp);
                        return ret;
                    }
                }
                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Maps group cells by Column: Name is copied as is, while Pause, Price and the two
        /// negative-word lists are parsed. The first failure returns a format error with the line,
        /// title and raw text.
        /// </summary>
        private ImportReportModel _getGroupModel(ImportPackageModel m, out MGroup g)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Group;
            ret.isError = false;
            g = new MGroup();
            try
            {
                foreach (var v in m.Package)
                {
                    switch (v.Column)
                    {
                        case JW_Group.Name:
                            g.Name = v.Data;
                            break;
                        case JW_Group.Pause:
                            EPause pause;
                            if (dataCheck.IsPause(v.Data, out pause))
                            {
                                g.Pause = pause;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Group.Price:
                            double p;
                            if (dataCheck.IsPrice(v.Data, out p))
                            {
                                g.Price = p;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Group.Negative:
                            string w;
                            if (dataCheck.IsKeywords(tmd.Key, v.Data, out w))
                            {
                                // As for plans, the count is taken from the text returned by
                                // IsKeywords.
                                g.Negative = w;
                                g.NegativeCount = dataCheck.GetNegativeCount(w);
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Group.ExactNegative:
                            string ew;
                            if (dataCheck.IsKeywords(tmd.Key, v.Data, out ew))
                            {
                                g.ExactNegative = ew;
                                g.ExactNegativeCount = dataCheck.GetNegativeCount(ew);
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        default:
                            break;
                    }
                }

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Updates an existing group with the same steps as _updatePlan, filtered by
        /// ShenmaColumn.GroupColumn. It also keeps the stored plan links, registers edit status
        /// under the parent plan's UUID, and refreshes the group cache under the plan and group
        /// names.
        /// </summary>
        private ImportReportModel _updateGroup(ImportPackageModel m, DbConnection c, TreeEditStatusFactory ef, MGroup mg, MGroup omg, MPlan p)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Group;
            ret.isError = false;
            try
            {
                DbCommand cmd = null;
                // Tag and LocalStatus are always written, since both are recomputed below.
                List<string> updateColumns = new List<string> { JW_Group.Tag, JW_Group.LocalStatus };

                foreach (var v in m.Package)
                {
                    if (ImportUpdateColumn.ShenmaColumn.GroupColumn.ContainsKey(v.Column))
                    {
                        updateColumns.Add(v.Column);
                    }
                }
                if (dicUpdate.ContainsKey(EDataType.Group))
                {
                    cmd = dicUpdate[EDataType.Group];
                }
                else
                {
                    // Built from the first group update's columns and reused for later group
                    // updates.
                    cmd = DalFactory.EditorDB.Group.GetUpdateCommand(c, 0L, updateColumns.ToArray());
                    dicUpdate[EDataType.Group] = cmd;
                }

                DbCommand cmd_init1 = null;
                if (dicInit.ContainsKey(EDataType.Group))
                {
                    cmd_init1 = dicInit[EDataType.Group];
                }
                else
                {
                    cmd_init1 = DalFactory.EditorDB.Group.GetDefaultTagCommand(c, 0L);
                    dicInit[EDataType.Group] = cmd_init1;
                }

                // Identity and parent links come from the stored group, so the written row stays
                // under the same plan.
                mg.UUID = omg.UUID;
                mg.Tag = omg.Tag;
                mg.ID = omg.ID;
                mg.PlanUUID = omg.PlanUUID;
                mg.PlanID = omg.PlanID;

                var result = BGroup.ToValid(tmd.Key, mg, updateColumns, true);
                List<LocalStatusModel> lst = null;
                if (result != null && result.Count > 0)
                {
                    lst = new List<LocalStatusModel>();
                    foreach (var v in result)
                    {
                        LocalStatusModel l = new LocalStatusModel();
                        l.ColumnName = v.ColumnName;
                        l.ErrorCode = v.ErrorCode;
                        lst.Add(l);
                    }
                }

                // Same merge as for plans: stored entries for the rewritten columns are replaced
                // by the new issues, and entries for other columns are kept.
                var oldNegatives = JsonHelper.Deserialize<List<LocalStatusModel>>(omg.LocalStatus);
                if (lst != null && lst.Count > 0)
                {
                    if (oldNegatives == null)
                    {
                        oldNegatives = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldNegatives.RemoveAll(e => { return updateColumns.Contains(e.ColumnName); });
                    }
                    oldNegatives.AddRange(lst);
                }
                else
                {
                    if (oldNegatives != null)
                    {
                        oldNegatives.RemoveAll(e => { return updateColumns.Contains(e.ColumnName); });
                    }
                }
                if (oldNegatives == null || oldNegatives.Count == 0)
                {
                    mg.LocalStatus = "";
                }
                else
                {
                    mg.LocalStatus = JsonHelper.SerializeObject(oldNegatives);
                }

                // Same tag rule as for plans.
                if (mg.Tag == ETagType.Default)
                {
                    mg.Tag = ETagType.Update;
                }

                // Records the updated UUID in lstGroupTmpH.
                lstGroupTmpH.Add(mg.UUID);

                DalFactory.EditorDB.Group.SetParameter(cmd, JW_Group.UUID, mg.UUID);
                DalFactory.EditorDB.Group.SetParameter(cmd, mg, updateColumns.ToArray());
                DalFactory.EditorDB.Group.ExecuteNonQuery(cmd);

                // When IgnoreTagCheck is 0, the default-tag command runs for this group's UUID
                // after the update.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Group.SetParameter(cmd_init1, JW_Group.UUID, mg.UUID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(cmd_init1);
                }

                // Edit status for groups is keyed by the parent plan's UUID.
                ef.Add(EDataType.Group, p.UUID);

                // Cached under the plan name and group name, so idea and keyword rows, which carry
                // both names, find this group.
                _setGroupCache(p.Name, mg.Name, mg);

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Inserts a new group under plan p. It applies defaults, links the group to the plan's
        /// UUID and ID, recomputes repeat and backup values, validates the whole model, writes with
        /// the cached insert command, and registers the group in grid index, tree and edit status
        /// under the plan's UUID before caching it by plan and group name.
        /// </summary>
        private ImportReportModel _addGroup(ImportPackageModel m, DbConnection c, GridIndexFactory gif, TreeNodeFactory tnf, TreeEditStatusFactory tef, MGroup mg, MGroup omp, MPlan p)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Group;
            ret.isError = false;
            try
            {
                BGroup.SetAddDefault(tmd.Key, mg);
                // The parent links are set before UpdateRepeat, UpdateBak and ToValid read the
                // model.
                mg.PlanUUID = p.UUID;
                mg.PlanID = p.ID;

                BGroup.UpdateRepeat(mg);
                BGroup.UpdateBak(mg);

                var result = BGroup.ToValid(tmd.Key, mg, null, true);
                List<LocalStatusModel> lst = null;
                if (result != null && result.Count > 0)
                {
                    lst = new List<LocalStatusModel>();
                    foreach (var v in result)
                    {
                        LocalStatusModel l = new LocalStatusModel();
                        l.ColumnName = v.ColumnName;
                        l.ErrorCode = v.ErrorCode;
                        lst.Add(l);
                    }
                }
                if (lst == null || lst.Count == 0)
                {
                    mg.LocalStatus = "";
                }
                else
                {
                    // Issues from validation are kept as JSON in LocalStatus; with none,
                    // LocalStatus is "".
                    mg.LocalStatus = JsonHelper.SerializeObject(lst);
                }

                DbCommand cmd = null;
                if (dicInsert.ContainsKey(EDataType.Group))
                {
                    cmd = dicInsert[EDataType.Group];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Group.GetInsertCommand(c);
                    dicInsert[EDataType.Group] = cmd;
                }
                DalFactory.EditorDB.Group.SetParameter(cmd, mg);
                DalFactory.EditorDB.Group.ExecuteNonQuery(cmd);

                // Keyed by plan UUID, so BGroup.RepeatValid receives each plan that gained groups
                // once.
                dicGroupTmpH[mg.PlanUUID] = mg.PlanUUID;

                gif.Add(EDataType.Group, p.UUID, mg.UUID);
                tnf.Add(EDataType.Group, p.UUID, mg.UUID, 0, mg.Name, mg.Pause);
                tef.Add(EDataType.Group, p.UUID);

                _setGroupCache(p.Name, mg.Name, mg);

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        #endregion

        #region 创意
        /// <summary>
        /// Handles one idea package. The parent group comes from the group cache by plan name and
        /// group name; if it is missing or the package is empty, nothing is written and a report
        /// with no error is returned. Insert or update then follows ImportOpt.
        /// </summary>
        private ImportReportModel _importIdea(DbConnection c, GridIndexFactory gf, TreeEditStatusFactory ef, ImportPackageModel m)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Idea;
            ret.isError = false;
            try
            {
                MGroup omg = _getGroupCache(m.ParentPlanName, m.ParentGroupName);

                if (m.Package == null || m.Package.Count == 0 || omg == null)
                {
                    return ret;
                }

                MIdea mi = new MIdea();

                ret = _getIdeaModel(m, out mi);
                if (ret.isError)
                {
                    return ret;
                }

                BIdea.UpdateRepeat(mi);

                MIdea oldmi = null;
                // Under a parent group tagged Add the lookup is skipped, so oldmi stays null. The
                // idea then takes the insert path, or is left unwritten when ImportOpt is Update
                // only.
                if (omg.Tag != ETagType.Add)
                {
                    // The lookup is scoped to the group's plan UUID and the group UUID, and loads
                    // only UUID, Tag and LocalStatus.
                    oldmi = BIdea.GetByRepeat(tmd.Key, omg.PlanUUID, omg.UUID, mi.Repeat
                        , JW_Idea.UUID
                        , JW_Idea.Tag
                        , JW_Idea.LocalStatus);
                }

                if (oldmi == null)
                {
                    if (imr.Setting.ImportOpt == ImportOperat.Insert || imr.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        ret = _addIdea(m, c, gf, ef, mi, oldmi, omg);
                        return ret;
                    }
                }
                else
                {
                    if (imr.Setting.ImportOpt == ImportOperat.Update || imr.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        ret = _updateIdea(m, c, ef, mi, oldmi, omg);
                        return ret;
                    }
                }
                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Maps idea cells by Column. Text columns are copied as they are, Desc2 only when Desc2Opt
        /// is Reserve, and visit URLs get a scheme through _fixShenmaUrl while show URLs stay
        /// unchanged. Pause is the only column here that can return a format error.
        /// </summary>
        private ImportReportModel _getIdeaModel(ImportPackageModel m, out MIdea i)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Idea;
            ret.isError = false;
            i = new MIdea();
            try
            {
                foreach (var v in m.Package)
                {
                    switch (v.Column)
                    {
                        case JW_Idea.Title:
                            i.Title = v.Data;
                            break;
                        case JW_Idea.Desc1:
                            i.Desc1 = v.Data;
                            break;
                        case JW_Idea.Desc2:
                            // Under any other Desc2Opt the cell is not copied, and i.Desc2 keeps
                            // its value from new MIdea().
                            if (imr.Setting.Desc2Opt == Desc2Operat.Reserve)
                                i.Desc2 = v.Data;
                            break;
                        case JW_Idea.Pause:
                            EPause pause;
                            if (dataCheck.IsPause(v.Data, out pause))
                            {
                                i.Pause = pause;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Idea.VisitUrl:
                            string tmpvuvalue = v.Data;
                            _fixShenmaUrl(ref tmpvuvalue);

                            i.VisitUrl = tmpvuvalue;
                            break;
                        case JW_Idea.ShowUrl:
                            i.ShowUrl = v.Data;
                            break;
                        case JW_Idea.MobileShowUrl:
                            i.MobileShowUrl = v.Data;
                            break;
                        case JW_Idea.MobileVisitUrl:
                            string tmpmvuvalue = v.Data;
                            _fixShenmaUrl(ref tmpmvuvalue);

                            i.MobileVisitUrl = tmpmvuvalue;
                            break;
                        default:
                            break;
                    }
                }

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Updates an existing idea with the same merge of LocalStatus and the same tag rule as
        /// plans, filtered by ShenmaColumn.IdeaColumn. It registers edit status under the parent
        /// group's UUID and does not touch any cache, since nothing looks up ideas by name.
        /// </summary>
        private ImportReportModel _updateIdea(ImportPackageModel m, DbConnection c, TreeEditStatusFactory ef, MIdea mi, MIdea omi, MGroup g)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Idea;
            ret.isError = false;
            try
            {
                DbCommand cmd = null;
                List<string> updateColumns = new List<string> { JW_Idea.Tag, JW_Idea.LocalStatus };

                foreach (var v in m.Package)
                {
                    // With Desc2Opt Ignore, Desc2 is left out of the update, so the stored Desc2
                    // is not overwritten.
                    if (!(v.Column == JW_Idea.Desc2 && imr.Setting.Desc2Opt == Desc2Operat.Ignore))
                    {
                        if (ImportUpdateColumn.ShenmaColumn.IdeaColumn.ContainsKey(v.Column))
                        {
                            updateColumns.Add(v.Column);
                        }
                    }
                }
                if (dicUpdate.ContainsKey(EDataType.Idea))
                {
                    cmd = dicUpdate[EDataType.Idea];
                }
                else
                {
                    // Built from the first idea update's columns and reused for later idea
                    // updates.
                    cmd = DalFactory.EditorDB.Idea.GetUpdateCommand(c, 0L, updateColumns.ToArray());
                    dicUpdate[EDataType.Idea] = cmd;
                }

                DbCommand cmd_init1 = null;
                if (dicInit.ContainsKey(EDataType.Idea))
                {
                    cmd_init1 = dicInit[EDataType.Idea];
                }
                else
                {
                    cmd_init1 = DalFactory.EditorDB.Idea.GetDefaultTagCommand(c, 0L);
                    dicInit[EDataType.Idea] = cmd_init1;
                }

                // Only UUID and Tag are copied, since the idea lookup loaded just UUID, Tag and
                // LocalStatus.
                mi.UUID = omi.UUID;
                mi.Tag = omi.Tag;

                var result = BIdea.ToValid(tmd.Key, mi, updateColumns, true);
                List<LocalStatusModel> lst = null;
                if (result != null && result.Count > 0)
                {
                    lst = new List<LocalStatusModel>();
                    foreach (var v in result)
                    {
                        LocalStatusModel l = new LocalStatusModel();
                        l.ColumnName = v.ColumnName;
                        l.ErrorCode = v.ErrorCode;
                        lst.Add(l);
                    }
                }

                // Same merge as for plans: stored entries for the rewritten columns are replaced
                // by the new issues, others kept, and an empty result becomes "".
                var oldNegatives = JsonHelper.Deserialize<List<LocalStatusModel>>(omi.LocalStatus);
                if (lst != null && lst.Count > 0)
                {
                    if (oldNegatives == null)
                    {
                        oldNegatives = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldNegatives.RemoveAll(e => { return updateColumns.Contains(e.ColumnName); });
                    }
                    oldNegatives.AddRange(lst);
                }
                else
                {
                    if (oldNegatives != null)
                    {
                        oldNegatives.RemoveAll(e => { return updateColumns.Contains(e.ColumnName); });
                    }
                }
                if (oldNegatives == null || oldNegatives.Count == 0)
                {
                    mi.LocalStatus = "";
                }
                else
                {
                    mi.LocalStatus = JsonHelper.SerializeObject(oldNegatives);
                }

                // Same tag rule as for plans.
                if (mi.Tag == ETagType.Default)
                {
                    mi.Tag = ETagType.Update;
                }

                lstIdeaTmpH.Add(mi.UUID);

                DalFactory.EditorDB.Idea.SetParameter(cmd, JW_Idea.UUID, mi.UUID);
                DalFactory.EditorDB.Idea.SetParameter(cmd, mi, updateColumns.ToArray());
                DalFactory.EditorDB.Idea.ExecuteNonQuery(cmd);

                // When IgnoreTagCheck is 0, the default-tag command runs for this idea's UUID
                // after the update.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Idea.SetParameter(cmd_init1, JW_Idea.UUID, mi.UUID);
                    DalFactory.EditorDB.Idea.ExecuteNonQuery(cmd_init1);
                }

                ef.Add(EDataType.Idea, g.UUID);
                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Inserts a new idea under group g. It takes plan and group UUIDs and IDs from g, applies
        /// defaults, recomputes repeat and backup values, validates the whole model and writes with
        /// the cached insert command. It then registers the idea in the grid index and edit status
        /// under the group's UUID; no tree node or cache entry is made.
        /// </summary>
        private ImportReportModel _addIdea(ImportPackageModel m, DbConnection c, GridIndexFactory gif, TreeEditStatusFactory tef, MIdea mi, MIdea omi, MGroup g)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Idea;
            ret.isError = false;
            try
            {
                BIdea.SetAddDefault(tmd.Key, mi);
                // The parent links are set before UpdateRepeat, UpdateBak and ToValid read the
                // model.
                mi.PlanUUID = g.PlanUUID;
                mi.PlanID = g.PlanID;
                mi.GroupUUID = g.UUID;
                mi.GroupID = g.ID;

                BIdea.UpdateRepeat(mi);
                BIdea.UpdateBak(mi);

                var result = BIdea.ToValid(tmd.Key, mi, null, true);
                List<LocalStatusModel> lst = null;
                if (result != null && result.Count > 0)
                {
                    lst = new List<LocalStatusModel>();
                    foreach (var v in result)
                    {
                        LocalStatusModel l = new LocalStatusModel();
                        l.ColumnName = v.ColumnName;
                        l.ErrorCode = v.ErrorCode;
                        lst.Add(l);
                    }
                }
                if (lst == null || lst.Count == 0)
                {
                    mi.LocalStatus = "";
                }
                else
                {
                    mi.LocalStatus = JsonHelper.SerializeObject(lst);
                }

                DbCommand cmd = null;
                if (dicInsert.ContainsKey(EDataType.Idea))
                {
                    cmd = dicInsert[EDataType.Idea];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Idea.GetInsertCommand(c);
                    dicInsert[EDataType.Idea] = cmd;
                }
                DalFactory.EditorDB.Idea.SetParameter(cmd, mi);
                DalFactory.EditorDB.Idea.ExecuteNonQuery(cmd);

                // Keyed by group UUID, so BIdea.RepeatValid receives each group that gained ideas
                // once.
                dicIdeaTmpH[mi.GroupUUID] = mi.GroupUUID;

                gif.Add(EDataType.Idea, g.UUID, mi.UUID);
                tef.Add(EDataType.Idea, g.UUID);

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        #endregion

        #region 关键词
        /// <summary>
        /// Handles one keyword package the same way as ideas, with one difference: the repeat-key
        /// lookup always runs, whatever the parent group's tag.
        /// </summary>
        private ImportReportModel _importKeyword(DbConnection c, GridIndexFactory gf, TreeEditStatusFactory ef, ImportPackageModel m)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Keyword;
            ret.isError = false;
            try
            {
                MGroup omg = _getGroupCache(m.ParentPlanName, m.ParentGroupName);

                if (m.Package == null || m.Package.Count == 0 || omg == null)
                {
                    return ret;
                }

                MKeyword mk = new MKeyword();

                ret = _getKeywordModel(m, out mk);
                if (ret.isError)
                {
                    return ret;
                }

                BKeyword.UpdateRepeat(mk);

                MKeyword oldmk = null;
                // The lookup is scoped to the group's plan UUID and the group UUID, and loads only
                // UUID, Tag and LocalStatus.
                oldmk = BKeyword.GetByRepeat(tmd.Key, omg.PlanUUID, omg.UUID, mk.Repeat
                        , JW_Keyword.UUID
                        , JW_Keyword.Tag
                        , JW_Keyword.LocalStatus);

                if (oldmk == null)
                {
                    if (imr.Setting.ImportOpt == ImportOperat.Insert || imr.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        ret = _addKeyword(m, c, gf, ef, mk, oldmk, omg);
                        return ret;
                    }
                }
                else
                {
                    if (imr.Setting.ImportOpt == ImportOperat.Update || imr.Setting.ImportOpt == ImportOperat.InsertUpdate)
                    {
                        ret = _updateKeyword(m, c, ef, mk, oldmk, omg);
                        return ret;
                    }
                }
                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Maps keyword cells by Column. Word is trimmed and measured; Pause, Price and MatchType
        /// are parsed, and the first failure returns a format error; both visit URLs get a scheme
        /// through _fixShenmaUrl.
        /// </summary>
        private ImportReportModel _getKeywordModel(ImportPackageModel m, out MKeyword k)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Keyword;
            ret.isError = false;
            k = new MKeyword();
            try
            {
                foreach (var v in m.Package)
                {
                    switch (v.Column)
                    {
                        case JW_Keyword.Word:
                            // WordLength is the byte count of the trimmed word under
                            // Encoding.Default, not its character count. Example: "abc" gives 3,
                            // while characters that need several bytes in that encoding count more
                            // than once.
                            k.Word = v.Data.Trim();
                            k.WordLength = Encoding.Default.GetByteCount(k.Word);
                            break;
                        case JW_Keyword.Pause:
                            EPause pause;
                            if (dataCheck.IsPause(v.Data, out pause))
                            {
                                k.Pause = pause;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Keyword.Price:
                            double p;
                            if (dataCheck.IsPrice(v.Data, out p))
                            {
                                k.Price = p;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Keyword.MatchType:
                            EMatchType mt;
                            if (dataCheck.GetMatchType(v.Data, out mt))
                            {
                                k.MatchType = mt;
                            }
                            else
                            {
                                ret.isError = true;
                                ret.ErrorData = _getError(m.Line, v.Title, v.Data, "格式不正确");
                                return ret;
                            }
                            break;
                        case JW_Keyword.VisitUrl:
                            string tmp = v.Data;
                            _fixShenmaUrl(ref tmp);

                            k.VisitUrl = tmp;
                            break;
                        case JW_Keyword.MobileVisitUrl:
                            string mtmp = v.Data;
                            _fixShenmaUrl(ref mtmp);

                            k.MobileVisitUrl = mtmp;
                            break;
                        default:
                            break;
                    }
                }

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Updates an existing keyword with the same LocalStatus merge and tag rule as plans,
        /// filtered by ShenmaColumn.KeywordColumn. Only UUID and Tag are taken from the stored row,
        /// and edit status is registered under the parent group's UUID.
        /// </summary>
        private ImportReportModel _updateKeyword(ImportPackageModel m, DbConnection c, TreeEditStatusFactory ef, MKeyword mk, MKeyword omk, MGroup g)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Keyword;
            ret.isError = false;
            try
            {
                DbCommand cmd = null;
                List<string> updateColumns = new List<string> { JW_Keyword.Tag, JW_Keyword.LocalStatus };

                foreach (var v in m.Package)
                {
                    if (ImportUpdateColumn.ShenmaColumn.KeywordColumn.ContainsKey(v.Column))
                    {
                        updateColumns.Add(v.Column);
                    }
                }
                if (dicUpdate.ContainsKey(EDataType.Keyword))
                {
                    cmd = dicUpdate[EDataType.Keyword];
                }
                else
                {
                    // Built from the first keyword update's columns and reused for later keyword
                    // updates.
                    cmd = DalFactory.EditorDB.Keyword.GetUpdateCommand(c, 0L, updateColumns.ToArray());
                    dicUpdate[EDataType.Keyword] = cmd;
                }

                DbCommand cmd_init1 = null;
                if (dicInit.ContainsKey(EDataType.Keyword))
                {
                    cmd_init1 = dicInit[EDataType.Keyword];
                }
                else
                {
                    cmd_init1 = DalFactory.EditorDB.Keyword.GetDefaultTagCommand(c, 0L);
                    dicInit[EDataType.Keyword] = cmd_init1;
                }

                mk.UUID = omk.UUID;
                mk.Tag = omk.Tag;

                var result = BKeyword.ToValid(tmd.Key, mk, updateColumns, true);
                List<LocalStatusModel> lst = null;
                if (result != null && result.Count > 0)
                {
                    lst = new List<LocalStatusModel>();
                    foreach (var v in result)
                    {
                        LocalStatusModel l = new LocalStatusModel();
                        l.ColumnName = v.ColumnName;
                        l.ErrorCode = v.ErrorCode;
                        lst.Add(l);
                    }
                }

                // Same merge as for plans: stored entries for the rewritten columns are replaced
                // by the new issues, and others are kept.
                var oldNegatives = JsonHelper.Deserialize<List<LocalStatusModel>>(omk.LocalStatus);
                if (lst != null && lst.Count > 0)
                {
                    if (oldNegatives == null)
                    {
                        oldNegatives = new List<LocalStatusModel>();
                    }
                    else
                    {
                        oldNegatives.RemoveAll(e => { return updateColumns.Contains(e.ColumnName); });
                    }
                    oldNegatives.AddRange(lst);
                }
                else
                {
                    if (oldNegatives != null)
                    {
                        oldNegatives.RemoveAll(e => { return updateColumns.Contains(e.ColumnName); });
                    }
                }
                if (oldNegatives == null || oldNegatives.Count == 0)
                {
                    mk.LocalStatus = "";
                }
                else
                {
                    mk.LocalStatus = JsonHelper.SerializeObject(oldNegatives);
                }

                // Same tag rule as for plans.
                if (mk.Tag == ETagType.Default)
                {
                    mk.Tag = ETagType.Update;
                }

                lstKeywordTmpH.Add(mk.UUID);

                DalFactory.EditorDB.Keyword.SetParameter(cmd, JW_Keyword.UUID, mk.UUID);
                DalFactory.EditorDB.Keyword.SetParameter(cmd, mk, updateColumns.ToArray());
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(cmd);

                // When IgnoreTagCheck is 0, the default-tag command runs for this keyword's UUID
                // after the update.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Keyword.SetParameter(cmd_init1, JW_Keyword.UUID, mk.UUID);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(cmd_init1);
                }

                ef.Add(EDataType.Keyword, g.UUID);
                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        /// <summary>
        /// Inserts a new keyword under group g, linking plan and group UUIDs and IDs before the
        /// repeat, backup and validation steps. It writes with the cached insert command, marks the
        /// group for BKeyword.RepeatValid, and registers the keyword in the grid index and edit
        /// status under the group's UUID.
        /// </summary>
        private ImportReportModel _addKeyword(ImportPackageModel m, DbConnection c, GridIndexFactory gif, TreeEditStatusFactory ef, MKeyword mk, MKeyword omk, MGroup g)
        {
            ImportReportModel ret = new ImportReportModel();
            ret.DataType = EDataType.Keyword;
            ret.isError = false;
            try
            {
                BKeyword.SetAddDefault(tmd.Key, mk);
                mk.PlanUUID = g.PlanUUID;
                mk.PlanID = g.PlanID;
                mk.GroupUUID = g.UUID;
                mk.GroupID = g.ID;

                BKeyword.UpdateRepeat(mk);
                BKeyword.UpdateBak(mk);

                var result = BKeyword.ToValid(tmd.Key, mk, null, true);
                List<LocalStatusModel> lst = null;
                if (result != null && result.Count > 0)
                {
                    lst = new List<LocalStatusModel>();
                    foreach (var v in result)
                    {
                        LocalStatusModel l = new LocalStatusModel();
                        l.ColumnName = v.ColumnName;
                        l.ErrorCode = v.ErrorCode;
                        lst.Add(l);
                    }
                }
                if (lst == null || lst.Count == 0)
                {
                    mk.LocalStatus = "";
                }
                else
                {
                    mk.LocalStatus = JsonHelper.SerializeObject(lst);
                }

                DbCommand cmd = null;
                if (dicInsert.ContainsKey(EDataType.Keyword))
                {
                    cmd = dicInsert[EDataType.Keyword];
                }
                else
                {
                    cmd = DalFactory.EditorDB.Keyword.GetInsertCommand(c);
                    dicInsert[EDataType.Keyword] = cmd;
                }
                DalFactory.EditorDB.Keyword.SetParameter(cmd, mk);
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(cmd);

                // Keyed by group UUID, so each group that gained keywords is checked once.
                dicKeywordTmpH[mk.GroupUUID] = mk.GroupUUID;

                gif.Add(EDataType.Keyword, g.UUID, mk.UUID);
                ef.Add(EDataType.Keyword, g.UUID);

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.isError = true;
                ret.ErrorData = _getError(m.Line, null, null, e.Message);
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Stores the task and selection, creates the queue and starts the consumer at once. The
        /// consumer therefore opens its transaction and waits in Take before Import is called, and
        /// it ends only when the null end marker arrives; each return path of Import queues that
        /// marker. Exceptions here are only logged.
        /// </summary>
        public CsvImportShenma(TaskCommand aComm, ImportSelectResult aInfoModel)
        {
            try
            {
                tmd = aComm;
                imr = aInfoModel;

                lastAdd = false;

                sr = new StringReference();

                queue = new BlockingCollection<ImportPackageModel>();
                if (tr == null)
                {
                    tr = new Thread(new ThreadStart(_sendData));
                    // A background thread lets the process exit while the consumer is still
                    // waiting in Take.
                    tr.IsBackground = true;
                    tr.Start();
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        #region public-导入文件
        /// <summary>
        /// 导入文件
        /// </summary>
        public ImportResult Import()
        {
            // Producer side of the run. It checks the file, picks the delimiter, counts the lines,
            // reads the header into dicHeader, then classifies each row, queues any needed
            // name-only parents followed by the row's own package, and finally queues null and
            // waits for lastAdd. The early error paths and the catch path queue null and return at
            // once, without waiting for the consumer.
            try
            {
                TrackingManager.Click(Privonex.Tracking.model.EModuleCode.Plan, 131, "从神马excel表导入", Privonex.Tracking.EDepth.B1, "");

                // Check also sets ec. On failure, Result is set false before the end marker is
                // queued, so the waiting consumer breaks and rolls back instead of committing.
                string error = Check(imr.CsvPath);
                if (!string.IsNullOrEmpty(error))
                {
                    ret.Result = false;
                    ret.Message = error;

                    _packageSendData(null);
                    return ret;
                }

                // Reads the header line again to choose between tab and comma.
                _editCSVSep();

                importLine = FileHelper.GetMaxCount(imr.CsvPath, ec);

                using (StreamReader tr = new StreamReader(imr.CsvPath, ec))
                {
                    using (CsvReader csvReader = new CsvReader(tr))
                    {
                        // Returning false tells CsvHelper not to rethrow, so a record that fails
                        // to read is logged and reading goes on.
                        csvReader.Configuration.ReadingExceptionOccurred = ex =>
                        {
                            ServiceLocator.GetLogParent().Print.Error(ex);
                            return false;
                        };

                        csvReader.Configuration.Delimiter = csvSep;
                        // The first record is read as the header; each Index stored in dicHeader
                        // is a position in this record.
                        csvReader.Read();
                        csvReader.ReadHeader();
                        string[] headers = csvReader.Context.HeaderRecord;

                        if (headers == null || headers.Length == 0)
                        {
                            ret.Result = false;
                            ret.Message = "表格中没有找到字段头信息";

                            _packageSendData(null);
                            return ret;
                        }

                        // Example: if the header at position 3 trims to a title found in
                        // CsvColumns that ShenmaColumn maps to (Plan, Name), then
                        // dicHeader[Plan][Name].Index is 3. If two headers map to the same column,
                        // the later position wins.
                        for (int i = 0; i < headers.Length; i++)
                        {
                            string str = headers[i].Trim();
                            if (imr.CsvColumns.ContainsKey(str))
                            {
                                if (!ImportColumnSource.ShenmaColumn.ContainsKey(str))
                                {
                                    continue;
                                }
                                var value = ImportColumnSource.ShenmaColumn[str];
                                if (!dicHeader.ContainsKey(value.DataType))
                                {
                                    dicHeader[value.DataType] = new ConcurrentDictionary<string, ImportHeaderModel>();
                                }
                                ImportHeaderModel ihm = new ImportHeaderModel();
                                ihm.Index = i;
                                ihm.Column = value.Column;
                                ihm.Title = value.Title;
                                ihm.DataType = value.DataType;
                                dicHeader[value.DataType][value.Column] = ihm;
                            }
                        }

                        // i2 is the line number used in reports, 1 for the first data row.
                        // Unrecognised rows continue before it is incremented, so it counts only
                        // the rows that are queued.
                        int i2 = 1;
                        while (csvReader.Read())
                        {
                            // A cancel or a failure reported by the consumer stops reading, and
                            // the remaining rows are not queued.
                            if (tmd.IsCancel || !ret.Result)
                            {
                                break;
                            }

                            //判断这行属于什么类型数据
                            var dt = _checkDataType(csvReader);

                            // Unrecognised rows are reported here on the producer thread and are
                            // never queued.
                            if (dt == EDataType.NONE)
                            {
                                ImportReportModel r = new ImportReportModel();
                                r.DataType = EDataType.NONE;
                                r.ErrorData = _getError(i2, null, null, "无法识别的数据类型");
                                r.isError = true;
                                MyTools.CountIncrement(ref importCount);
                                tmd.ReportValue(importCount, importLine, r);
                                continue;
                            }

                            // isUpdate turns false when a required plan or group name reads as
                            // null. The row is then queued with an empty package, which the
                            // consumer reports without writing anything.
                            bool isUpdate = true;
                            switch (dt)
                            {
                                // A plan row only registers its name here; its own full package is
                                // queued below, so no name-only package is needed.
                                case EDataType.Plan:
                                    if (dicHeader.ContainsKey(EDataType.Plan))
                                    {
                                        if (dicHeader[EDataType.Plan].ContainsKey(JW_Plan.Name))
                                        {
                                            string planName = sr.GetReference(csvReader.GetField<string>(dicHeader[EDataType.Plan][JW_Plan.Name].Index));
                                            if (planName != null)
                                            {
                                                if (!dicDetect.ContainsKey(planName))
                                                {
                                                    dicDetect[planName] = new ConcurrentDictionary<string, string>();
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // For a group row whose plan name has not been seen, a name-only
                                // plan package flagged IgnoreProgress goes ahead of the row, so
                                // the plan is written and cached before this group reaches the
                                // consumer.
                                case EDataType.Group:
                                    var pm = new ImportDataModel();
                                    if (dicHeader.ContainsKey(EDataType.Plan))
                                    {
                                        if (dicHeader[EDataType.Plan].ContainsKey(JW_Plan.Name))
                                        {
                                            pm.Column = sr.GetReference(dicHeader[EDataType.Plan][JW_Plan.Name].Column);
                                            pm.Title = sr.GetReference(dicHeader[EDataType.Plan][JW_Plan.Name].Title);
                                            pm.Data = sr.GetReference(csvReader.GetField<string>(dicHeader[EDataType.Plan][JW_Plan.Name].Index));
                                            pm.DataType = EDataType.Plan;
                                            if (pm.Data != null)
                                            {
                                                if (!dicDetect.ContainsKey(pm.Data))
                                                {
                                                    dicDetect[pm.Data] = new ConcurrentDictionary<string, string>();

                                                    ImportPackageModel pk = new ImportPackageModel();
                                                    pk.ParentPlanName = pm.Data;
                                                    pk.Line = i2;
                                                    pk.DataType = EDataType.Plan;
                                                    pk.Package = new List<ImportDataModel>();
                                                    pk.Package.Add(pm);
                                                    pk.IgnoreProgress = true;
                                                    _packageSendData(pk);
                                                }
                                            }
                                            else
                                            {
                                                isUpdate = false;
                                            }
                                        }
                                    }
                                    // The group name is recorded under its plan; the group row
                                    // itself is queued below.
                                    if (dicHeader.ContainsKey(EDataType.Group))
                                    {
                                        if (dicHeader[EDataType.Group].ContainsKey(JW_Group.Name))
                                        {
                                            string g = sr.GetReference(csvReader.GetField<string>(dicHeader[EDataType.Group][JW_Group.Name].Index));
                                            if (g != null && pm.Data != null)
                                            {
                                                if (dicDetect.ContainsKey(pm.Data))
                                                {
                                                    if (!dicDetect[pm.Data].ContainsKey(g))
                                                    {
                                                        dicDetect[pm.Data][g] = "";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    break;
                                // Idea and keyword rows: name-only plan and group packages are
                                // queued for unseen names. Example: rows (P, G, k1) then (P, G,
                                // k2). The first queues plan P, group G under P, then keyword k1;
                                // the second finds both names in dicDetect and queues only k2.
                                default:
                                    var pm2 = new ImportDataModel();
                                    if (dicHeader.ContainsKey(EDataType.Plan))
                                    {
                                        if (dicHeader[EDataType.Plan].ContainsKey(JW_Plan.Name))
                                        {
                                            pm2.Column = sr.GetReference(dicHeader[EDataType.Plan][JW_Plan.Name].Column);
                                            pm2.Title = sr.GetReference(dicHeader[EDataType.Plan][JW_Plan.Name].Title);
                                            pm2.Data = sr.GetReference(csvReader.GetField<string>(dicHeader[EDataType.Plan][JW_Plan.Name].Index));
                                            pm2.DataType = EDataType.Plan;
                                            if (pm2.Data != null)
                                            {
                                                if (!dicDetect.ContainsKey(pm2.Data))
                                                {
                                                    dicDetect[pm2.Data] = new ConcurrentDictionary<string, string>();

                                                    // This plan package sets no ParentPlanName;
                                                    // _importPlan reads only its Package.
                                                    ImportPackageModel pk = new ImportPackageModel();
                                                    pk.Line = i2;
                                                    pk.DataType = EDataType.Plan;
                                                    pk.Package = new List<ImportDataModel>();
                                                    pk.Package.Add(pm2);
                                                    pk.IgnoreProgress = true;
                                                    _packageSendData(pk);
                                                }
                                            }
                                            else
                                            {
                                                isUpdate = false;
                                            }
                                        }
                                    }
                                    var gm = new ImportDataModel();
                                    if (dicHeader.ContainsKey(EDataType.Group))
                                    {
                                        if (dicHeader[EDataType.Group].ContainsKey(JW_Group.Name))
                                        {
                                            gm.Column = sr.GetReference(dicHeader[EDataType.Group][JW_Group.Name].Column);
                                            gm.Title = sr.GetReference(dicHeader[EDataType.Group][JW_Group.Name].Title);
                                            gm.Data = sr.GetReference(csvReader.GetField<string>(dicHeader[EDataType.Group][JW_Group.Name].Index));
                                            gm.DataType = EDataType.Group;
                                            if (gm.Data != null && pm2.Data != null)
                                            {
                                                if (dicDetect.ContainsKey(pm2.Data))
                                                {
                                                    if (!dicDetect[pm2.Data].ContainsKey(gm.Data))
                                                    {
                                                        dicDetect[pm2.Data][gm.Data] = "";

                                                        ImportPackageModel pk = new ImportPackageModel();
                                                        pk.ParentPlanName = pm2.Data;
                                                        pk.Line = i2;
                                                        pk.DataType = EDataType.Group;
                                                        pk.Package = new List<ImportDataModel>();
                                                        pk.Package.Add(gm);
                                                        pk.IgnoreProgress = true;
                                                        _packageSendData(pk);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                isUpdate = false;
                                            }
                                        }
                                    }
                                    break;
                            }

                            // The row's own package. Each header mapped to the row's type
                            // contributes one cell, and child rows also carry their parent names
                            // so the consumer can find the cached parents.
                            ImportPackageModel p = new ImportPackageModel();
                            p.Line = i2;
                            p.DataType = dt;
                            p.Package = new List<ImportDataModel>();
                            if (isUpdate && dt != EDataType.NONE && dicHeader.ContainsKey(dt))
                            {
                                switch (dt)
                                {
                                    case EDataType.Group:
                                        if (dicHeader.ContainsKey(EDataType.Plan) && dicHeader[EDataType.Plan].ContainsKey(JW_Plan.Name))
                                        {
                                            p.ParentPlanName = sr.GetReference(csvReader.GetField<string>(dicHeader[EDataType.Plan][JW_Plan.Name].Index));
                                        }
                                        break;
                                    case EDataType.Plan:
                                        break;
                                    default:
                                        if (dicHeader.ContainsKey(EDataType.Plan) && dicHeader[EDataType.Plan].ContainsKey(JW_Plan.Name))
                                        {
                                            p.ParentPlanName = sr.GetReference(csvReader.GetField<string>(dicHeader[EDataType.Plan][JW_Plan.Name].Index));
                                        }
                                        if (dicHeader.ContainsKey(EDataType.Group) && dicHeader[EDataType.Group].ContainsKey(JW_Group.Name))
                                        {
                                            p.ParentGroupName = sr.GetReference(csvReader.GetField<string>(dicHeader[EDataType.Group][JW_Group.Name].Index));
                                        }
                                        break;
                                }
                                // Every mapped column of this type is included, empty cells too,
                                // so an empty cell still goes through its parser on the consumer
                                // side.
                                foreach (var v in dicHeader[dt].Values)
                                {
                                    ImportDataModel m = new ImportDataModel();
                                    m.Column = sr.GetReference(v.Column);
                                    m.Title = sr.GetReference(v.Title);
                                    m.Data = sr.GetReference(csvReader.GetField<string>(v.Index));
                                    m.DataType = dt;

                                    p.Package.Add(m);
                                }
                            }

                            // Queued even when the package is empty, so the row is still reported
                            // and counted.
                            _packageSendData(p);
                            i2++;
                        }
                    }
                }
                // End marker after the last row; the consumer then runs the duplicate checks and
                // commits.
                _packageSendData(null);
                // Waits for lastAdd in 1 ms sleeps, calling DoEventHelper.DoEvent between them.
                // Once it is set, ret holds the consumer's final outcome.
                while (!lastAdd)
                {
                    Thread.Sleep(1);
                    DoEventHelper.DoEvent();
                }

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);

                ret.Result = false;
                ret.Message = e.Message;

                // End marker after an exception so the consumer stops waiting. Result is already
                // false, so it rolls back.
                _packageSendData(null);

                return ret;
            }
        }

        /// <summary>
        /// 检测导入文件
        /// </summary>
        /// <returns>错误内容</returns>
        public string Check(string aFilePath)
        {
            // Checks the path in order: it must be non-empty and exist, open for reading, and have
            // a non-empty first line under the detected encoding that contains a comma. Returns ""
            // on success or a message for the first rule that fails; an unexpected exception is
            // logged and its message returned.
            try
            {
                if (string.IsNullOrEmpty(aFilePath) || !File.Exists(aFilePath))
                {
                    return "文件不存在";
                }

                try
                {
                    // The stream is opened and closed at once, only to confirm that the file can
                    // be read.
                    using (FileStream fs = new FileStream(aFilePath, FileMode.Open, FileAccess.Read))
                    {
                        // fs没有写 是为了只检测能不能用 记得释放 固用using
                    }
                }
                catch (Exception oe)
                {
                    return "文件打开错误: " + oe.Message;
                }

                // Sets the encoding field that Import uses for the line count and the reader.
                ec = MyTools.GetFileType(aFilePath);

                string header = "";
                using (StreamReader sr = new StreamReader(aFilePath, ec))
                {
                    header = sr.ReadLine();
                }

                if (string.IsNullOrEmpty(header))
                {
                    return "文件中没有找到字段头信息";
                }

                // A comma is required even though _editCSVSep can choose a tab, so a tab-separated
                // file passes only if its header line also contains a comma.
                if (!header.Contains(","))
                {
                    return "神马导入字段分隔符必须为逗号";
                }

                return "";
            }
            catch (Exception oe)
            {
                ServiceLocator.GetLogParent().Print.Error(oe);

                return oe.Message;
            }
        }
        #endregion

        #region prirvate
        /// <summary>
        /// Detects the encoding again, reads the first line and sets csvSep. On an exception it
        /// only logs, and ec and csvSep keep their earlier values.
        /// </summary>
        private void _editCSVSep()
        {
            try
            {
                string filePath = imr.CsvPath;
                ec = MyTools.GetFileType(filePath);

                string header = "";
                using (StreamReader sr = new StreamReader(filePath, ec))
                {
                    header = sr.ReadLine();
                }

                // A header with both tabs and commas is read as tab-separated.
                if (header.Contains(@"	"))
                {
                    csvSep = @"	";
                }
                else
                {
                    csvSep = ",";
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        /// <summary>
        /// Classifies a row by which key cell is non-empty, in fixed priority: idea Title, then
        /// keyword Word, then group Name, then plan Name, otherwise NONE. A type whose key column
        /// is not mapped is skipped. Any exception while reading a field is logged and the row is
        /// treated as NONE.
        /// </summary>
        private EDataType _checkDataType(CsvReader r)
        {
            try
            {
                EDataType type = EDataType.Idea;
                if (dicHeader.ContainsKey(type) && dicHeader[type].ContainsKey(JW_Idea.Title))
                {
                    int index = dicHeader[type][JW_Idea.Title].Index;
                    if (!string.IsNullOrEmpty(r.GetField<string>(index)))
                    {
                        return EDataType.Idea;
                    }
                }

                EDataType type2 = EDataType.Keyword;
                if (dicHeader.ContainsKey(type2) && dicHeader[type2].ContainsKey(JW_Keyword.Word))
                {
                    int index = dicHeader[type2][JW_Keyword.Word].Index;
                    if (!string.IsNullOrEmpty(r.GetField<string>(index)))
                    {
                        return EDataType.Keyword;
                    }
                }

                EDataType type3 = EDataType.Group;
                if (dicHeader.ContainsKey(type3) && dicHeader[type3].ContainsKey(JW_Group.Name))
                {
                    int index = dicHeader[type3][JW_Group.Name].Index;
                    if (!string.IsNullOrEmpty(r.GetField<string>(index)))
                    {
                        return EDataType.Group;
                    }
                }

                EDataType type4 = EDataType.Plan;
                if (dicHeader.ContainsKey(type4) && dicHeader[type4].ContainsKey(JW_Plan.Name))
                {
                    int index = dicHeader[type4][JW_Plan.Name].Index;
                    if (!string.IsNullOrEmpty(r.GetField<string>(index)))
                    {
                        return EDataType.Plan;
                    }
                }

                return EDataType.NONE;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return EDataType.NONE;
            }
        }
        /// <summary>
        /// Builds the error entry for a report. Line is the number passed in, and the column title,
        /// raw data and description go through the shared StringReference; callers pass null column
        /// and data when the error is not tied to one cell.
        /// </summary>
        private ImportErrorModel _getError(int l, string col, string data, string desc)
        {
            return new ImportErrorModel()
            {
                Line = l,

                Column = sr.GetReference(col),
                Data = sr.GetReference(data),
                Desc = sr.GetReference(desc)
            };
        }
        private void _fixShenmaUrl(ref string value)
        {
            try
            {
                if (!string.IsNullOrEmpty(value) && !value.StartsWith(@"http://") && !value.StartsWith(@"https://"))
                {
                    value = @"http://" + value;
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        /// <summary>
        /// Stores the written plan under its file name; a null name is not cached. A later write
        /// for the same name replaces the entry.
        /// </summary>
        private void _setPlanCache(string name, MPlan p)
        {
            if (name == null)
                return;

            lock (dicPlan)
            {
                dicPlan[name] = p;
            }
        }
        /// <summary>
        /// Returns the cached plan for the name, or null when the name is null or unknown.
        /// </summary>
        private MPlan _getPlanCache(string name)
        {
            MPlan p = null;
            if (name == null)
                return p;

            lock (dicPlan)
            {
                dicPlan.TryGetValue(name, out p);
            }
            return p;
        }
        /// <summary>
        /// Stores the written group under its plan name and group name, creating the inner
        /// dictionary for the first group of a plan. A null plan or group name is not cached.
        /// </summary>
        private void _setGroupCache(string plan, string group, MGroup g)
        {
            if (plan == null || group == null)
                return;

            lock (dicGroup)
            {
                if (!dicGroup.ContainsKey(plan))
                {
                    dicGroup[plan] = new ConcurrentDictionary<string, MGroup>();
                }
                dicGroup[plan][group] = g;
            }
        }
        /// <summary>
        /// Returns null for an empty group name, or when the plan name has no entry or the group is
        /// not cached under it.
        /// </summary>
        private MGroup _getGroupCache(string plan, string group)
        {
            MGroup g = null;
            if (string.IsNullOrEmpty(group))
                return g;

            lock (dicGroup)
            {
                if (dicGroup.ContainsKey(plan))
                {
                    dicGroup[plan].TryGetValue(group, out g);
                }
            }
            return g;
        }
        #endregion

        #region private-数据包处理
        /// <summary>
        /// Hands a package to the consumer with back-pressure. While the queue holds more than
        /// EditorConfig.QueueMaxCount items, it waits in 1 ms steps until the consumer drains it or
        /// the task is cancelled. Nothing is added when queue is null.
        /// </summary>
        private void _packageSendData(ImportPackageModel p)
        {
            if (queue != null)
            {
                // Example: with QueueMaxCount 1000 and 1001 queued items, the producer waits until
                // Count falls to 1000 or below, then adds.
                if (queue.Count > EditorConfig.QueueMaxCount)
                {
                    while (true)
                    {
                        if (tmd.IsCancel || queue.Count <= EditorConfig.QueueMaxCount)
                        {
                            break;
                        }
                        Thread.Sleep(1);
                    }
                }

                // On cancel, data packages are dropped, but the null end marker is still added so
                // the consumer wakes from Take and ends.
                if (tmd.IsCancel && p != null)
                {
                    return;
                }

                queue.Add(p);
            }
        }
        #endregion
    }
}
