/*
 * Copies the selected promotion plans from a source database into the current task's database
 * inside one transaction, together with their groups and each group's keywords, ideas, sublinks,
 * phones and nine other child kinds. Import finds the plan UUIDs and the progress total, then
 * ImportWorFun opens the transaction and walks plan, then group, then the children of each group
 * in parallel. After the walk it runs the RepeatValid passes and commits. Plans, groups, keywords
 * and ideas are matched by Repeat value against the target and inserted or updated as ImportOpt
 * allows; the other kinds are always inserted. Negative-word mappings, RepeatValid sets and the
 * progress counter are shared.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using Editor.Domain.Common.StringCache;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// 从工具箱导入推广计划
    /// </summary>
    public class AccountImportQH360
    {
        /// <summary>
        /// 进度条和日志相关的类
        /// </summary>
        private TaskCommand _Command;
        /// <summary>
        /// 导入的选项模型
        /// </summary>
        private ImportSelectResult _InfoModel;

        /// <summary>
        /// 原始否定词UUID为Key，导入后否定词UUID为Value的字典
        /// </summary>
        private ConcurrentDictionary<long, long> _NegativeWordDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 错误信息的对应关系
        /// </summary>
        private StringReference _StringRefer;

        /// <summary>
        /// 电话重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _PhoneRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 分均域名重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _WindowsRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 导航地址重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _GuidesRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 链接包重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _ListsRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 推广链接重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _LinksRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 设备子链重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _PCShortSublinksRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 移动设备子链重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _MobileShortSublinksRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 短导航重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _ShortGuidesRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 子链重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _SublinkRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 关键词重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _KeywordRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 更新过的关键词UUID
        /// </summary>
        private List<long> _KeywordRepeatValidList = new List<long>();
        /// <summary>
        /// 创意重复验证用的推广组UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _IdeaRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 更新过的创意UUID
        /// </summary>
        private List<long> _IdeaRepeatValidList = new List<long>();
        /// <summary>
        /// 推广组重复验证用的推广计划UUID
        /// </summary>
        private ConcurrentDictionary<long, long> _GroupRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 更新过的推广组UUID
        /// </summary>
        private List<long> _GroupRepeatValidList = new List<long>();
        /// <summary>
        /// 推广计划重复验证
        /// </summary>
        private ConcurrentDictionary<long, long> _PlanRepeatValidDic = new ConcurrentDictionary<long, long>();
        /// <summary>
        /// 更新过的推广计划UUID
        /// </summary>
        private List<long> _PlanRepeatValidList = new List<long>();

        /// <summary>
        /// 已处理的数量，用于进度条
        /// </summary>
        private int _Percent = 0;
        /// <summary>
        /// 推广组总量
        /// </summary>
        private int _AllGroupCount = 1;

        /// <summary>
        /// 跳转数据
        /// </summary>
        private ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>> _DicSkipHeader = new ConcurrentDictionary<EDataType, ConcurrentDictionary<string, ImportHeaderModel>>();

        /// <summary>
        /// 初始化构造
        /// </summary>
        /// <param name="aComm">进度条和日志相关的类</param>
        /// <param name="aInfoModel">导入的选项模型</param>
        public AccountImportQH360(TaskCommand aComm, ImportSelectResult aInfoModel)
        {
            // Only stores the task command, the selection model and a StringReference. Any
            // exception is logged and swallowed. If the StringReference constructor throws, the
            // first two fields are already set and _StringRefer stays null.
            try
            {
                // _Command.Key names the database that is written to, while
                // _InfoModel.PlanSelect.Key names the one that is read from. Every method below
                // keeps the two keys apart.
                _Command = aComm;
                // _InfoModel.PlanSelect.DicSelectPlans drives which plans are read.
                // _InfoModel.Setting supplies ImportOpt and Desc2Opt, and every insert or update
                // branch checks them.
                _InfoModel = aInfoModel;
                // _StringRefer is used only by GetImportError, to turn an exception message into
                // the Desc of an ImportErrorModel.
                _StringRefer = new StringReference();
            }
            catch (Exception ex)
            {
                // A constructor failure is logged, not rethrown, so the caller still gets an
                // instance.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 执行导入推广计划操作
        /// </summary>
        /// <returns></returns>
        public ImportResult Import()
        {
            // Records a usage click, then imports every plan in DicSelectPlans. Any exception,
            // including one thrown while counting or setting up, becomes a failed ImportResult
            // whose Message is ex.Message, so callers never see an exception from this method.
            try
            {
                //统计点击量
                Privonex.Tracking.TrackingManager.Click(Privonex.Tracking.model.EModuleCode.TOOL_CHEST, (int)Privonex.Tracking.model.EFunctionCode.IMPORT_ACCOUNT, "从其他账户导入推广计划", Privonex.Tracking.EDepth.VIEW, "");

                // The dictionary maps a source plan UUID to the name the plan should get in the
                // target. Its keys alone drive the import, and ExcuteReader reads the values again
                // for renaming.
                List<long> tempPlans = _InfoModel.PlanSelect.DicSelectPlans.Keys.ToList();
                if (tempPlans == null || tempPlans.Count == 0)
                {
                    // An empty selection counts as success. No transaction is opened and no
                    // counting query runs.
                    return new ImportResult { Result = true };
                }
                // The progress total is counted in the source database as the number of plans plus
                // the number of their groups. Only plans and groups advance _Percent. Example: 2
                // plans holding 3 and 5 groups give 2 + 8 = 10 steps.
                _AllGroupCount = GetMaxCount(_InfoModel.PlanSelect.Key, tempPlans);
                // The whole copy, including commit or rollback, happens inside ImportWorFun.
                return ImportWorFun(tempPlans);
            }
            catch (Exception ex)
            {
                // Reached only for failures before or outside ImportWorFun, because that method
                // catches its own exceptions.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return new ImportResult { Result = false, Message = ex.Message };
            }
        }

        /// <summary>
        /// 导入推广计划(直接根据数据库导入)
        /// </summary>
        /// <returns></returns>
        public ImportResult ImportWorFun(List<long> aUuids)
        {
            // Starts as success and is replaced by whatever ExcuteReader returns.
            ImportResult _Result = new ImportResult { Result = true };
            //源推广计划uuids
            DBKey _SourceKey = _InfoModel.PlanSelect.Key;
            // Every insert, update and repeat lookup goes to the task's own database. Plans,
            // groups and child rows are read through _SourceKey.
            DBKey _ImportKey = _Command.Key;
            // This helper owns the transaction. It is begun below, and later either committed or
            // rolled back.
            DBHelper _Helper = new DBHelper(_ImportKey);
            // The transaction is begun before the factories and the walk. Every exit path after
            // this point ends in Commit or Rollback and then ReleaseWriter.
            _Helper.BeginTransaction();
            // The grid index, tree node and tree status factories receive the entries added during
            // the walk. They are committed only after the database commit, so a rollback leaves
            // them uncommitted as well.
            GridIndexFactory _GridIndexFactory = new GridIndexFactory(_ImportKey);
            // Only plans and groups get tree nodes. The child kinds add grid and tree-status
            // entries only.
            TreeNodeFactory _TreeNodeFactory = new TreeNodeFactory(_ImportKey);
            // Tree status entries are added for plans, groups and every child kind, on both the
            // insert and the update path.
            TreeEditStatusFactory _TreeStatusFactory = new TreeEditStatusFactory(_ImportKey);
            // Everything up to the commits is inside this try, so any exception rolls back the
            // whole copy.
            try
            {
                // Walks every plan and its descendants. Along the way it writes rows and fills the
                // RepeatValid dictionaries that are read below.
                _Result = ExcuteReader(aUuids, _SourceKey, _ImportKey, _GridIndexFactory, _TreeNodeFactory, _TreeStatusFactory);
                // A cancel seen after the walk also forces failure. A partly copied account is
                // therefore rolled back, not committed, even when ExcuteReader itself returned
                // true.
                if (_Result.Result == false || _Command.IsCancel)
                {
                    // The flag is forced false even if ExcuteReader reported success, so a
                    // cancelled run always reads as failed.
                    _Result.Result = false;
                    // Rolled back before returning. The factories are skipped, so none of the
                    // collected grid or tree entries are committed.
                    _Helper.Rollback();
                    // The finally block still runs after this return and releases the writer.
                    return _Result;
                }

                //数据插入到数据表以后，需要对Server重复唯一关键字的数据进行更新
                if (_PlanRepeatValidDic.Count > 0)
                {
                    // _PlanRepeatValidDic acts only as a flag. InsertPlanAndRelateOtherWork is the
                    // only writer and stores the key -1, and BPlan.RepeatValid takes no UUID list.
                    // Updated plans do not set it, so a run with only plan updates skips this
                    // call.
                    BPlan.RepeatValid(_Helper.Conn);
                }
                // Any new group sets an entry here.
                if (_GroupRepeatValidDic.Count > 0)
                {
                    // The keys are target plan UUIDs that received at least one new group, not
                    // group UUIDs.
                    BGroup.RepeatValid(_Helper.Conn, _GroupRepeatValidDic.Keys.ToList());
                }
                // Only inserted keywords record their group here. Updated keywords go to a
                // separate list that these passes do not read.
                if (_KeywordRepeatValidDic.Count > 0)
                {
                    // The child sets below are keyed by target group UUID, with the key also
                    // stored as the value. A group therefore appears once however many rows were
                    // inserted under it.
                    BKeyword.RepeatValid(_Helper.Conn, _KeywordRepeatValidDic.Keys.ToList());
                }
                // As with keywords, only the insert path of ideas records a group.
                if (_IdeaRepeatValidDic.Count > 0)
                {
                    // The group UUIDs are passed as a list snapshot taken after the parallel child
                    // imports have finished.
                    BIdea.RepeatValid(_Helper.Conn, _IdeaRepeatValidDic.Keys.ToList());
                }
                // From sublinks down to short guides, rows are only ever inserted. Each of these
                // sets holds every target group that received at least one new row of that kind.
                if (_SublinkRepeatValidDic.Count > 0)
                {
                    // Each kind's pass runs on the same transaction connection, in a fixed order
                    // after the keyword and idea passes.
                    BSublink.RepeatValid(_Helper.Conn, _SublinkRepeatValidDic.Keys.ToList());
                }
                // Phones recorded by InsertPhoneAndRelateOtherWork are checked here.
                if (_PhoneRepeatValidDic.Count > 0)
                {
                    BPhone.RepeatValid(_Helper.Conn, _PhoneRepeatValidDic.Keys.ToList());
                }
                // Windows rows recorded by InsertWindowsAndRelateOtherWork are checked here.
                if (_WindowsRepeatValidDic.Count > 0)
                {
                    BWindows.RepeatValid(_Helper.Conn, _WindowsRepeatValidDic.Keys.ToList());
                }
                // Guides rows recorded per target group are checked here.
                if (_GuidesRepeatValidDic.Count > 0)
                {
                    BGuides.RepeatValid(_Helper.Conn, _GuidesRepeatValidDic.Keys.ToList());
                }
                // Lists rows recorded per target group are checked here.
                if (_ListsRepeatValidDic.Count > 0)
                {
                    BLists.RepeatValid(_Helper.Conn, _ListsRepeatValidDic.Keys.ToList());
                }
                if (_LinksRepeatValidDic.Count > 0)
                {
                    BLinks.RepeatValid(_Helper.Conn, _LinksRepeatValidDic.Keys.ToList());
                }
                // PC and mobile short sublinks use separate sets and separate passes.
                if (_PCShortSublinksRepeatValidDic.Count > 0)
                {
                    BPCShortSublinks.RepeatValid(_Helper.Conn, _PCShortSublinksRepeatValidDic.Keys.ToList());
                }
                if (_MobileShortSublinksRepeatValidDic.Count > 0)
                {
                    BMobileShortSublinks.RepeatValid(_Helper.Conn, _MobileShortSublinksRepeatValidDic.Keys.ToList());
                }
                // Short guides are the last RepeatValid pass, run before the negative words are
                // saved.
                if (_ShortGuidesRepeatValidDic.Count > 0)
                {
                    BShortGuides.RepeatValid(_Helper.Conn, _ShortGuidesRepeatValidDic.Keys.ToList());
                }
                //保存到否定词
                NegativeWordFactory.SaveNewWord(_ImportKey, _Helper.Conn);

                // The database commits first and the three factories after it. If Commit throws,
                // the catch rolls back, and the factories are never committed.
                _Helper.Commit();
                // The grid entries added during the walk are committed only once the data they
                // point to is committed.
                _GridIndexFactory.Commit();
                // The tree nodes added for new plans and groups are committed here.
                _TreeNodeFactory.Commit();
                // The tree status entries are committed last.
                _TreeStatusFactory.Commit();

                // The result is true unless ExcuteReader reported otherwise, because per-row
                // errors travel only through ReportValue.
                return _Result;
            }
            catch (Exception ex)
            {
                // Any exception from the RepeatValid passes, from saving negative words or from
                // the commits ends here. The message is returned in the result.
                _Result.Result = false;
                _Result.Message = ex.Message;
                // The rollback also undoes every row written during the walk, since all the writes
                // happened inside this transaction.
                _Helper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return _Result;
            }
            finally
            {
                // Runs on every path out of the method, including the early cancel return and the
                // catch.
                _Helper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 处理每一个推广计划，以及其下级的数据
        /// </summary>
        /// <returns></returns>
        private ImportResult ExcuteReader(List<long> aPlanUuids, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus)
        {
            // The result turns false only on a cancel or on an exception outside the per-plan try.
            // A plan that fails inside is logged and skipped, and the method still returns true.
            ImportResult _Result = new ImportResult { Result = true };
            // The report is created once, before the loop. Each plan overwrites it only when an
            // insert or update branch runs. If ImportOpt skips a plan, ReportValue receives the
            // previous plan's report, or this error-free one.
            ImportReportModel _ImportReport = new ImportReportModel();
            // Plan reports are tagged EDataType.Plan. Group and child reports are built in their
            // own methods.
            _ImportReport.DataType = EDataType.Plan;
            _ImportReport.isError = false;

            // The outer try covers creating the helper and the loop itself.
            try
            {
                // A separate DBHelper for the import key supplies the connection that the plan
                // commands are built on.
                DBHelper _Helper = new DBHelper(aImportKey);
                // Plans are handled one after another. Parallelism starts only below the group
                // level.
                foreach (long _PlanUuid in aPlanUuids)
                {
                    // The per-plan try lets one broken plan be logged and skipped without ending
                    // the loop.
                    try
                    {
                        //插入推广计划
                        DbCommand _PlanInsertCommand = DalFactory.EditorDB.Plan.GetInsertCommand(_Helper.Conn);
                        //更新推广计划
                        List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                        // The update columns are ID, Tag and TagBak plus the keys of
                        // QH360Column.PlanColumn. The same list is passed to validation and to the
                        // status merge in UpdatePlanAndRelateOtherWork.
                        _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.PlanColumn.Keys.ToList());
                        // Distinct removes a name that appears both in the fixed three and in
                        // PlanColumn. Example: a PlanColumn key equal to Tag would otherwise
                        // appear twice, giving {ID, Tag, TagBak, Tag, Name}, which becomes {ID,
                        // Tag, TagBak, Name}.
                        _UpdateColumns = _UpdateColumns.Distinct().ToList();
                        // The update command sets only these columns. Its UUID parameter is filled
                        // per plan in UpdatePlanAndRelateOtherWork.
                        DbCommand _PlanUpdateCommand = DalFactory.EditorDB.Plan.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                        //忽略以及暂停
                        DbCommand _PlanTagCommand = DalFactory.EditorDB.Plan.GetDefaultTagCommand(_Helper.Conn, 0);
                        // A cancel before the source read stops the walk and makes ExcuteReader
                        // fail, which leads ImportWorFun to roll back.
                        if (_Command.IsCancel)
                        {
                            _Result.Result = false;
                            return _Result;
                        }
                        //推广计划UUID
                        long _SourceUuid = 0;
                        // Reads the source plan by its UUID from the source database.
                        MPlan _ImportModel = BPlan.GetByIndex(aSourceKey, _PlanUuid, new SqlColumn[] { });
                        // The source UUID is saved before any change, because the update path
                        // overwrites _ImportModel.UUID with the target plan's UUID, and the groups
                        // must still be read by the source UUID.
                        _SourceUuid = _ImportModel.UUID;

                        // The selection's value is the name the plan gets in the target, so a plan
                        // can be imported under a new name.
                        if (_InfoModel.PlanSelect.DicSelectPlans.ContainsKey(_ImportModel.UUID))
                        {
                            _ImportModel.Name = _InfoModel.PlanSelect.DicSelectPlans[_ImportModel.UUID];
                        }
                        //否定词转换
                        _ImportModel.Negative = GetNegativeWord(aSourceKey, _ImportModel.Negative, aImportKey);
                        // Negative and ExactNegative hold JSON arrays of source negative-word
                        // UUIDs. GetNegativeWord rewrites each one to target UUIDs through the
                        // shared cache. Example: [9,10] could become [509,510].
                        _ImportModel.ExactNegative = GetNegativeWord(aSourceKey, _ImportModel.ExactNegative, aImportKey);

                        // The counts are recomputed from the converted lists, because words whose
                        // Word is empty are dropped there. Example: source [9,10,11] with one
                        // empty word yields two ids and a count of 2.
                        _ImportModel.NegativeCount = GetNegativeCount(_ImportModel.Negative);
                        _ImportModel.ExactNegativeCount = GetNegativeCount(_ImportModel.ExactNegative);

                        // UpdateRepeat runs on the final model, after the rename and the
                        // negative-word conversion, and before Repeat is used in the lookup below.
                        BPlan.UpdateRepeat(_ImportModel);
                        //获取数据库中重复的推广计划
                        MPlan _ParentRepeatPlan = BPlan.GetByRepeat(_Command.Key, _ImportModel.Repeat, JW_Plan.UUID,
                            JW_Plan.Repeat, JW_Plan.ID, JW_Plan.Tag);
                        // No target plan has the same Repeat value. The plan is inserted for
                        // Insert or InsertUpdate. Under Update-only, nothing is written, yet
                        // RelateOtherWork still runs with the model's UUID unchanged.
                        if (_ParentRepeatPlan == null)
                        {
                            // Insert only under Insert or InsertUpdate, and only when no existing
                            // plan matched.
                            if (_InfoModel.Setting.ImportOpt == ImportOperat.Insert || _InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate)
                                _ImportReport = this.InsertPlanAndRelateOtherWork(_PlanInsertCommand, aGridAgent, aTreeAgent, aTreeStatus, _ImportModel, _ParentRepeatPlan);
                        }
                        else
                        {
                            // A match exists, and it is updated under Update or InsertUpdate. The
                            // call passes _ImportModel as aParentModel and the existing row as
                            // aPlan, so the import model takes over the existing UUID, ID and Tag,
                            // and the groups then attach to that plan.
                            if (_InfoModel.Setting.ImportOpt == ImportOperat.Update || _InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate)
                                _ImportReport = this.UpdatePlanAndRelateOtherWork(_PlanUpdateCommand, _PlanTagCommand, _UpdateColumns, aTreeStatus, _ImportModel, _ParentRepeatPlan);
                        }

                        // The lock on _Command serialises the increment and the report with the
                        // other threads that report progress from the group and child walks.
                        lock (_Command)
                        {
                            // _Percent advances once per plan here and once per group in
                            // RelateOtherWork. This matches the plans-plus-groups total from
                            // GetMaxCount. Example: with 10 steps, after the first plan and its 3
                            // groups it reads 4.
                            Pro.Common.MyTools.CountIncrement(ref this._Percent);
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                        // Checked again before descending into the groups. The return value of
                        // RelateOtherWork is ignored, so a failed group walk does not stop the
                        // next plan.
                        if (_Command.IsCancel)
                        {
                            // Returning false here makes ImportWorFun roll back every plan already
                            // written.
                            _Result.Result = false;
                            return _Result;
                        }
                        //插入推广计划完成，然后处理下级
                        RelateOtherWork(_SourceUuid, _ImportModel, aSourceKey, aImportKey, aGridAgent, aTreeAgent, aTreeStatus);
                    }
                    catch (Exception ex)
                    {
                        // A per-plan exception is only logged. The plan's progress step may be
                        // missing, so the bar can finish short of the total.
                        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    }
                }

                // Reached after every plan is handled, whatever the per-plan outcomes were.
                _Result.Result = true;
                return _Result;
            }
            catch (Exception ex)
            {
                // Only errors outside the per-plan try arrive here, such as a failure building the
                // DBHelper.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _Result.Result = false;
                _Result.Message = ex.Message;
                return _Result;
            }
        }

        /// <summary>
        /// 插入推广计划
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertPlanAndRelateOtherWork(DbCommand aCommand, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, MPlan aPlan, MPlan aRepeatPlan)
        {
            //推广计划插入
            ImportReportModel _ImportReport = new ImportReportModel();
            // The report starts error-free and is flagged only in the catch below.
            _ImportReport.DataType = EDataType.Plan;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns the error-free report without writing anything, so
                // cancellation is not shown as a row error.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }
                //推广计划 处理
                BPlan.SetAddDefault(_Command.Key, aPlan);
                // UpdateRepeat and UpdateBak run after SetAddDefault, so they see the model with
                // its defaults filled in.
                BPlan.UpdateRepeat(aPlan);
                // UpdateBak runs after UpdateRepeat and before validation, on the model exactly as
                // it will be written.
                BPlan.UpdateBak(aPlan);
                //检验推广计划正确性
                List<ValidResult> _Valid = BPlan.ToValid(_Command.Key, aPlan, null, true);
                // A validation problem does not stop the insert. The problems are stored on the
                // row in LocalStatus as a JSON list of column name and error code.
                List<LocalStatusModel> _LocalStatus = null;
                // Null and empty validation results are treated the same. Only ColumnName and
                // ErrorCode are kept from each result.
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems leaves LocalStatus as an empty string rather than an empty JSON
                // array.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aPlan.LocalStatus = "";
                }
                else
                {
                    // Example: one error on a single column is stored as a one-element JSON array
                    // holding that ColumnName and ErrorCode.
                    aPlan.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Plan.SetParameter(aCommand, aPlan);
                // The insert runs on the command built once per plan in ExcuteReader, with its
                // parameters reset from this model.
                DalFactory.EditorDB.Plan.ExecuteNonQuery(aCommand);
                // Only the key -1 is stored here, so the dictionary holds at most one entry. It
                // tells ImportWorFun to run BPlan.RepeatValid.
                _PlanRepeatValidDic[-1] = -1; //重复验证用的推广计划UUID 加-1
                // Plans are top-level, so -1 is the parent in the grid index. The UUID is the one
                // the model carries after SetAddDefault, and it is also the UUID the groups use as
                // their parent.
                aGridAgent.Add(EDataType.Plan, -1, aPlan.UUID);
                //防止当前节点重复添加
                aTreeAgent.Add(EDataType.Plan, -1, aPlan.UUID, 0, aPlan.Name, aPlan.Pause);
                // The tree status is also recorded under parent -1.
                aTreeStatus.Add(EDataType.Plan, -1);
                // Returns the report that ExcuteReader passes to ReportValue.
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // An insert failure is caught here, so ExcuteReader still goes on to import this
                // plan's groups.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                // The exception message is mapped to a readable description by GetImportError, and
                // isError marks the report as an error.
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }

        /// <summary>
        /// 更新已存在的推广计划
        /// </summary>
        /// <returns></returns>
        private ImportReportModel UpdatePlanAndRelateOtherWork(DbCommand aCommand, DbCommand aDefaultTagCommand, List<string> aUpdateColumns, TreeEditStatusFactory aTreeStatus, MPlan aParentModel, MPlan aPlan)
        {
            // The report starts error-free. Only the catch marks it as an error.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Plan;
            _ImportReport.isError = false;

            try
            {
                // On cancel, nothing is written and an error-free report is returned.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }
                //推广计划 处理
                aParentModel.UUID = aPlan.UUID;
                // Here aParentModel is the imported plan and aPlan is the existing target row.
                // Copying UUID, Tag and ID onto the imported model makes the update hit that row,
                // and ExcuteReader then uses the same object as the parent of the groups.
                aParentModel.Tag = aPlan.Tag;
                // Keeping the existing ID lets the update column list, which includes ID, write
                // the target's own value back.
                aParentModel.ID = aPlan.ID;

                // Validation is limited to the update columns, so errors in other columns are
                // neither raised nor cleared.
                List<ValidResult> _Valid = BPlan.ToValid(_Command.Key, aParentModel, aUpdateColumns, true);
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // The stored problems are read from aPlan.LocalStatus. Entries for columns outside
                // the update set survive the merge unchanged.
                List<LocalStatusModel> _PlanStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(aPlan.LocalStatus);
                // Example: stored [{A,E1},{B,E2}], update columns include A, new result [{A,E3}].
                // The A entries are removed and the new ones appended, giving [{B,E2},{A,E3}].
                if (_LocalStatus != null && _LocalStatus.Count > 0)
                {
                    if (_PlanStatus == null)
                    {
                        // There is no stored list yet, so the new errors become the whole list.
                        _PlanStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        // Every stored entry for an updated column is dropped, even when the new
                        // result reports a different error for it.
                        _PlanStatus.RemoveAll(e => aUpdateColumns.Contains(e.ColumnName));
                    }
                    _PlanStatus.AddRange(_LocalStatus);
                }
                else
                {
                    //如果没有错误，则去掉对应列名的错误
                    if (_PlanStatus != null)
                        _PlanStatus.RemoveAll(e => aUpdateColumns.Contains(e.ColumnName));
                }

                // An empty merged list is stored as an empty string, the same as on insert.
                if (_PlanStatus == null || _PlanStatus.Count == 0)
                {
                    aParentModel.LocalStatus = "";
                }
                else
                {
                    // The merged list is written back as JSON on the imported model and goes out
                    // through the update command.
                    aParentModel.LocalStatus = JsonHelper.SerializeObject(_PlanStatus);
                }
                //曾经为删除的推广计划，或者修改过的推广计划,更新标识
                if (aParentModel.Tag == ETagType.Default)
                {
                    // A Default row becomes Update so that it counts as changed. Any other tag
                    // copied from the existing row is kept.
                    aParentModel.Tag = ETagType.Update;
                }
                _PlanRepeatValidList.Add(aParentModel.UUID); //重复验证用的推广计划UUID
                //赋值到SQL Command
                DalFactory.EditorDB.Plan.SetParameter(aCommand, JW_Plan.UUID, aParentModel.UUID);
                // The UUID parameter set just above selects the row. The model supplies values
                // only for aUpdateColumns.
                DalFactory.EditorDB.Plan.SetParameter(aCommand, aParentModel, aUpdateColumns.ToArray());
                // Executes the update on the shared command. It is built once per plan, so only
                // its parameters change between calls.
                DalFactory.EditorDB.Plan.ExecuteNonQuery(aCommand);

                // When EditorConfig.IgnoreTagCheck is 0, the default-tag command also runs for the
                // same UUID after the update. Any other value skips it.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Plan.SetParameter(aDefaultTagCommand, JW_Plan.UUID, aParentModel.UUID);
                    DalFactory.EditorDB.Plan.ExecuteNonQuery(aDefaultTagCommand);
                }

                // Only the tree status is touched here, because the plan already has its grid and
                // tree entries.
                aTreeStatus.Add(EDataType.Plan, -1);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failed update is reported, and the plan's groups are still imported.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }


        /// <summary>
        /// 导入 推广计划下级关联的信息
        /// </summary>
        /// <param name="aParentUuid"></param>
        /// <param name="aParentModel"></param>
        /// <param name="aSourceKey"></param>
        /// <param name="aImportKey"></param>
        /// <param name="aGridAgent"></param>
        /// <param name="aTreeAgent"></param>
        /// <param name="aTreeStatus"></param>
        /// <returns></returns>
        private bool RelateOtherWork(long aParentUuid, MPlan aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus)
        {
            // These locals are what the group callback and the parallel child lambdas capture.
            DBKey _SourceKey = aSourceKey;
            DBKey _ImportKey = aImportKey;
            GridIndexFactory _GridAgent = aGridAgent;
            TreeNodeFactory _TreeAgent = aTreeAgent;
            TreeEditStatusFactory _TreeStatus = aTreeStatus;
            // As in ExcuteReader, the report is shared across iterations. A group that ImportOpt
            // skips reports the previous group's result.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Group;
            _ImportReport.isError = false;
            // The try covers the command setup, the source read and every group row. One failure
            // ends the group walk for this plan.
            try
            {
                // The group commands are built once per plan on this helper's connection and
                // reused for every group row.
                DBHelper _Helper = new DBHelper(_ImportKey);

                //插入推广组
                DbCommand _GroupInsertCommand = DalFactory.EditorDB.Group.GetInsertCommand(_Helper.Conn);
                //更新组
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                // The group update columns are the same fixed three plus the keys of
                // QH360Column.GroupColumn, with duplicates removed below.
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.GroupColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                // This update command is shared by all groups of the plan.
                // UpdateGroupAndRelateOtherWork sets its UUID each time.
                DbCommand _GroupUpdateCommand = DalFactory.EditorDB.Group.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //忽略以及暂停
                DbCommand _GroupTagCommand = DalFactory.EditorDB.Group.GetDefaultTagCommand(_Helper.Conn, 0);

                //查询出下级组的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Groups are selected in the source database by the source plan UUID, not by the
                // target UUID the plan model may now carry.
                SqlWhere _Where = DalFactory.EditorDB.Group.GetWhereEqual(ESqlConnectionSign.And, JW_Group.PlanUUID, aParentUuid);
                _SetWhere.Add(_Where);

                #region 组回调
                // GetDataReader passes an open reader to the lambda. Groups are processed one at a
                // time on this thread, and each group's children run in parallel before the next
                // row is read.
                BGroup.GetDataReader(_SourceKey, _SetWhere, null, null, _Reader =>
                {
                    // Each Read yields one source group. An empty result skips the loop and
                    // returns true.
                    while (_Reader.Read())
                    {
                        // Returning ends only the group walk. RelateOtherWork still returns true,
                        // and ExcuteReader or ImportWorFun sees the cancel afterwards.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        //组UUID
                        long _SourceUuid = 0;
                        MGroup _ImportModel = new MGroup();
                        BGroup.ReaderToModel(_Reader, _ImportModel);
                        // The source group UUID is kept for the child queries before
                        // UpdateGroupAndRelateOtherWork can replace the model's UUID.
                        _SourceUuid = _ImportModel.UUID;

                        // Group negative words go through the same cache as plan negative words,
                        // so a word shared with the plan is looked up only once.
                        _ImportModel.Negative = GetNegativeWord(_SourceKey, _ImportModel.Negative, _ImportKey);
                        _ImportModel.ExactNegative = GetNegativeWord(_SourceKey, _ImportModel.ExactNegative, _ImportKey);
                        // The counts follow the converted lists, so a dropped empty word lowers
                        // them.
                        _ImportModel.NegativeCount = GetNegativeCount(_ImportModel.Negative);
                        _ImportModel.ExactNegativeCount = GetNegativeCount(_ImportModel.ExactNegative);

                        // Repeat is rebuilt after the negative-word conversion and before the
                        // lookup below.
                        BGroup.UpdateRepeat(_ImportModel);

                        MGroup _ParentRepeatGroup = null;
                        // When the target plan is tagged Delete, no existing group is looked up.
                        // Every group then takes the insert path, or is skipped under Update-only.
                        if (aParentModel.Tag == ETagType.Delete)
                        {
                            _ParentRepeatGroup = null;
                        }
                        else
                        {
                            // Matching is scoped to the target plan, whose UUID aParentModel holds
                            // after the plan insert or update.
                            _ParentRepeatGroup = BGroup.GetByRepeat(_Command.Key, aParentModel.UUID,
                                _ImportModel.Repeat, JW_Group.UUID, JW_Group.Repeat, JW_Group.ID,
                                JW_Group.Tag);
                        }
                        // With no match, the group is inserted under Insert or InsertUpdate. Under
                        // Update-only it is not written, but its children are still walked with
                        // its source UUID as parent.
                        if (_ParentRepeatGroup == null)
                        {
                            if (_InfoModel.Setting.ImportOpt == ImportOperat.Insert || _InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate)
                                _ImportReport = this.InsertGroupAndRelateOtherWork(_GroupInsertCommand, aParentModel, _GridAgent, _TreeAgent, _TreeStatus, _ImportModel, _ParentRepeatGroup);
                        }
                        else
                        {
                            // With a match, the group is updated under Update or InsertUpdate, and
                            // the model takes over the existing group's UUID, ID and Tag.
                            if (_InfoModel.Setting.ImportOpt == ImportOperat.Update || _InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate)
                                _ImportReport = this.UpdateGroupAndRelateOtherWork(_GroupUpdateCommand, _GroupTagCommand, aParentModel, _UpdateColumns, _TreeStatus, _ImportModel, _ParentRepeatGroup);
                        }
                        // Cancel is checked before the children start. Parallel.Invoke then runs
                        // all eleven child importers for this group and returns only when every
                        // one has finished. They share the grid agent, the tree status, the
                        // RepeatValid fields and _Command.
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        //插入组完成，然后并行处理下级
                        Parallel.Invoke(
                            () => RelateKeyword(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelateIdea(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelateSublink(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelatePhone(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelateWindows(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelateGuides(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelateLists(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelateLinks(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelatePCShortSublinks(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelateMobileShortSublinks(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus),
                            () => RelateShortGuides(_SourceUuid, _ImportModel, _SourceKey, _ImportKey, _GridAgent, _TreeStatus));

                        // Locked because the child importers report under the same lock from other
                        // threads.
                        lock (_Command)
                        {
                            // This is the second kind of step in the plans-plus-groups total.
                            // Child rows only re-report the current _Percent.
                            Pro.Common.MyTools.CountIncrement(ref this._Percent);
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, this._AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });
                #endregion

                // Returns true even when the walk was cut short by a cancel. Only an exception
                // yields false.
                return true;
            }
            catch (Exception ex)
            {
                // A failure here drops the rest of this plan's groups. ExcuteReader ignores the
                // result and moves on.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        #region 推广组插入
        /// <summary>
        /// 插入推广组
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertGroupAndRelateOtherWork(DbCommand aCommand, MPlan aParentModel, GridIndexFactory aGridAgent, TreeNodeFactory aTreeAgent, TreeEditStatusFactory aTreeStatus, MGroup aGroup, MGroup aRepeatGroup)
        {
            //推广组插入
            ImportReportModel _ImportReport = new ImportReportModel();
            // Group reports carry EDataType.Group and start error-free.
            _ImportReport.DataType = EDataType.Group;
            _ImportReport.isError = false;

            try
            {
                // On cancel, nothing is written and the report stays error-free.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }
                //推广组 处理
                BGroup.SetAddDefault(_Command.Key, aGroup);
                // Links the group to the target plan's UUID and ID, replacing the source plan
                // values read from the reader.
                aGroup.PlanUUID = aParentModel.UUID;
                aGroup.PlanID = aParentModel.ID;
                // Repeat and Bak are recomputed after SetAddDefault and after the plan link has
                // been set.
                BGroup.UpdateRepeat(aGroup);
                BGroup.UpdateBak(aGroup);
                //检验推广组正确性
                List<ValidResult> _Valid = BGroup.ToValid(_Command.Key, aGroup, null, true);
                // Problems are recorded in LocalStatus, not raised, exactly as for plans.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // An empty string means no stored problems.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aGroup.LocalStatus = "";
                }
                else
                {
                    aGroup.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Group.SetParameter(aCommand, aGroup);
                // Runs the shared insert command after SetParameter has reset its parameters from
                // this group.
                DalFactory.EditorDB.Group.ExecuteNonQuery(aCommand);

                // Keyed by the target plan UUID, so each plan appears once. BGroup.RepeatValid
                // receives these plan UUIDs.
                _GroupRepeatValidDic[aGroup.PlanUUID] = aGroup.PlanUUID;

                // Groups sit under their plan in both the grid index and the tree. The tree node
                // also takes the group's name and pause state.
                aGridAgent.Add(EDataType.Group, aParentModel.UUID, aGroup.UUID);
                aTreeAgent.Add(EDataType.Group, aParentModel.UUID, aGroup.UUID, 0, aGroup.Name, aGroup.Pause);
                // The tree status is added under the parent plan, as in the update path.
                aTreeStatus.Add(EDataType.Group, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failed insert is reported, and the group's children are still imported under
                // the group's current UUID.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }

        /// <summary>
        /// 更新已存在的推广组
        /// </summary>
        /// <returns></returns>
        private ImportReportModel UpdateGroupAndRelateOtherWork(DbCommand aCommand, DbCommand aDefaultTagCommand, MPlan aParentModel, List<string> aUpdateColumns, TreeEditStatusFactory aTreeStatus, MGroup aGroup, MGroup aRepeatGroup)
        {
            // Same report setup as the insert path.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Group;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns before touching the model or the database.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }
                //推广组 处理
                aGroup.UUID = aRepeatGroup.UUID;
                // aGroup is the imported group and aRepeatGroup is the target row. Its UUID, Tag
                // and ID are taken over, and because aGroup is the model RelateOtherWork passes to
                // the children, the children attach to the existing group.
                aGroup.Tag = aRepeatGroup.Tag;
                aGroup.ID = aRepeatGroup.ID;
                // The plan link is reset to the target plan, as on insert.
                aGroup.PlanUUID = aParentModel.UUID;
                aGroup.PlanID = aParentModel.ID;
                // Validation is limited to the update columns, so problems in other columns stay
                // as they were.
                List<ValidResult> _Valid = BGroup.ToValid(_Command.Key, aGroup, aUpdateColumns, true);
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // The stored problems come from the existing group's LocalStatus. The merge below
                // only touches entries for update columns.
                List<LocalStatusModel> _RepeatStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(aRepeatGroup.LocalStatus);
                // New problems replace the stored ones for the update columns. Example: stored
                // [{A,E1}], new [{A,E2}], A updated, gives [{A,E2}].
                if (_LocalStatus != null && _LocalStatus.Count > 0)
                {
                    if (_RepeatStatus == null)
                    {
                        _RepeatStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        _RepeatStatus.RemoveAll(e => aUpdateColumns.Contains(e.ColumnName));
                    }
                    _RepeatStatus.AddRange(_LocalStatus);
                }
                else
                {
                    //如果没有错误，则去掉对应列名的错误
                    if (_RepeatStatus != null)
                        _RepeatStatus.RemoveAll(e => aUpdateColumns.Contains(e.ColumnName));
                }

                // If nothing remains after the merge, LocalStatus is cleared to an empty string.
                if (_RepeatStatus == null || _RepeatStatus.Count == 0)
                {
                    aGroup.LocalStatus = "";
                }
                else
                {
                    aGroup.LocalStatus = JsonHelper.SerializeObject(_RepeatStatus);
                }
                //曾经为删除的推广组，或者修改过的推广组,更新标识
                if (aGroup.Tag == ETagType.Default)
                {
                    // Default becomes Update. Other tags stay as taken from the existing row.
                    aGroup.Tag = ETagType.Update;
                }
                _GroupRepeatValidList.Add(aGroup.UUID);
                //赋值到SQL Command
                DalFactory.EditorDB.Group.SetParameter(aCommand, JW_Group.UUID, aGroup.UUID);
                // The row is selected by the UUID parameter, and only aUpdateColumns are written
                // from the model.
                DalFactory.EditorDB.Group.SetParameter(aCommand, aGroup, aUpdateColumns.ToArray());
                DalFactory.EditorDB.Group.ExecuteNonQuery(aCommand);

                // The default-tag command runs only when EditorConfig.IgnoreTagCheck is 0.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Group.SetParameter(aDefaultTagCommand, JW_Group.UUID, aGroup.UUID);
                    DalFactory.EditorDB.Group.ExecuteNonQuery(aDefaultTagCommand);
                }

                // No grid or tree node is added, because the group already has them.
                aTreeStatus.Add(EDataType.Group, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // An update failure only marks the report. The children are still imported.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 关键词
        /// <summary>
        /// 导入推广组下级的关键词
        /// </summary>
        private bool RelateKeyword(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // One report variable serves every keyword of this group. A keyword skipped by
            // ImportOpt reports the previous keyword's result.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Keyword;
            _ImportReport.isError = false;
            // Runs on its own thread via Parallel.Invoke. An exception here ends only the keyword
            // walk for this group.
            try
            {
                // Each child importer makes its own DBHelper for the import key, so commands are
                // not shared between the parallel workers.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入关键词
                DbCommand _KeywordInsertCommand = DalFactory.EditorDB.Keyword.GetInsertCommand(_Helper.Conn);
                //更新关键词
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                // The keyword update columns are the fixed three plus the keys of
                // QH360Column.KeywordColumn, without duplicates.
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.KeywordColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                // Built once per group and reused for every matched keyword of that group.
                DbCommand _KeywordUpdateCommand = DalFactory.EditorDB.Keyword.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //忽略以及暂停
                DbCommand _KeywordTagCommand = DalFactory.EditorDB.Keyword.GetDefaultTagCommand(_Helper.Conn, 0);

                //查询出下级关键词的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Keywords are selected in the source database by the source group UUID passed
                // from RelateOtherWork.
                SqlWhere _Where = DalFactory.EditorDB.Keyword.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Rows are read and handled one by one inside the callback on this worker thread.
                BKeyword.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends this keyword walk only. The method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MKeyword _ImportModel = new MKeyword();
                        // The model is filled straight from the source row, including its Repeat
                        // value.
                        BKeyword.ReaderToModel(_Reader, _ImportModel);

                        MKeyword _ParentRepeatKeyword = null;
                        // A group tagged Delete skips the lookup, so its keywords are only
                        // inserted.
                        if (aParentModel.Tag == ETagType.Delete)
                        {
                            _ParentRepeatKeyword = null;
                        }
                        else
                        {
                            // The lookup is scoped to the target plan and group, and it uses the
                            // Repeat value exactly as read from the source row. UpdateRepeat runs
                            // only later, inside InsertKeywordAndRelateOtherWork.
                            _ParentRepeatKeyword = BKeyword.GetByRepeat(_Command.Key, aParentModel.PlanUUID,
                                aParentModel.UUID, _ImportModel.Repeat, JW_Keyword.UUID, JW_Keyword.ID,
                                JW_Keyword.Tag);
                        }
                        // Without a match, the keyword is inserted under Insert or InsertUpdate.
                        if (_ParentRepeatKeyword == null)
                        {
                            if (_InfoModel.Setting.ImportOpt == ImportOperat.Insert || _InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate)
                                _ImportReport = this.InsertKeywordAndRelateOtherWork(_KeywordInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel, _ParentRepeatKeyword);
                        }
                        else
                        {
                            // With a match, the keyword is updated under Update or InsertUpdate.
                            if (_InfoModel.Setting.ImportOpt == ImportOperat.Update || _InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate)
                                _ImportReport = this.UpdateKeywordAndRelateOtherWork(_KeywordUpdateCommand, _KeywordTagCommand, aParentModel, _UpdateColumns, aTreeStatus, _ImportModel, _ParentRepeatKeyword);
                        }
                        // Checked after each row, so a cancel stops the walk before the row is
                        // reported.
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports the keyword outcome without moving _Percent, so the bar stays at
                        // the group's step while its children stream results.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True means the walk finished or was cancelled. Row errors travel only through
                // the reports.
                return true;
            }
            catch (Exception ex)
            {
                // A failure here loses the remaining keywords of this group. The caller does not
                // read the return value.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入关键词
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertKeywordAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MKeyword aKeyword, MKeyword aRepeatKeyword)
        {
            // Keyword reports carry EDataType.Keyword.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Keyword;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //关键词 处理
                BKeyword.SetAddDefault(_Command.Key, aKeyword);
                // Keywords carry both the target plan link and the group link, copied from the
                // group model, which already holds target values.
                aKeyword.PlanUUID = aParentModel.PlanUUID;
                aKeyword.PlanID = aParentModel.PlanID;
                aKeyword.GroupUUID = aParentModel.UUID;
                aKeyword.GroupID = aParentModel.ID;
                // Repeat is recomputed only now, after the links are set, so the stored value can
                // differ from the one used for the lookup in RelateKeyword.
                BKeyword.UpdateRepeat(aKeyword);
                BKeyword.UpdateBak(aKeyword);
                //检验关键词正确性
                List<ValidResult> _Valid = BKeyword.ToValid(_Command.Key, aKeyword, null, true);
                // Validation problems are collected but do not block the insert.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // An empty string is stored when validation found nothing.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aKeyword.LocalStatus = "";
                }
                else
                {
                    aKeyword.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Keyword.SetParameter(aCommand, aKeyword);
                // Inserts through the command shared by all keywords of this group.
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(aCommand);
                //重复验证
                _KeywordRepeatValidDic[aKeyword.GroupUUID] = aKeyword.GroupUUID;

                // Keywords get a grid entry under the group but no tree node. Only plans and
                // groups are added to the tree.
                aGridAgent.Add(EDataType.Keyword, aParentModel.UUID, aKeyword.UUID);
                // The tree status is added under the group's target UUID.
                aTreeStatus.Add(EDataType.Keyword, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failed keyword insert is logged and reported, and the walk continues with the
                // next row.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }

        /// <summary>
        /// 更新已存在的关键词
        /// </summary>
        /// <returns></returns>
        private ImportReportModel UpdateKeywordAndRelateOtherWork(DbCommand aCommand, DbCommand aDefaultTagCommand, MGroup aParentModel, List<string> aUpdateColumns, TreeEditStatusFactory aTreeStatus, MKeyword aKeyword, MKeyword aRepeatKeyword)
        {
            // Same report setup as the keyword insert.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Keyword;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without touching the row.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }
                //关键词 处理
                aKeyword.UUID = aRepeatKeyword.UUID;
                // Only UUID and Tag are copied from the existing keyword.
                aKeyword.Tag = aRepeatKeyword.Tag;

                // Only the update columns are validated.
                List<ValidResult> _Valid = BKeyword.ToValid(_Command.Key, aKeyword, aUpdateColumns, true);
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // The existing keyword's stored problems are the base of the merge.
                List<LocalStatusModel> _RepeatStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(aRepeatKeyword.LocalStatus);
                // New problems replace the stored entries for the update columns, and entries for
                // other columns remain.
                if (_LocalStatus != null && _LocalStatus.Count > 0)
                {
                    if (_RepeatStatus == null)
                    {
                        _RepeatStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        _RepeatStatus.RemoveAll(e => aUpdateColumns.Contains(e.ColumnName));
                    }
                    _RepeatStatus.AddRange(_LocalStatus);
                }
                else
                {
                    //如果没有错误，则去掉对应列名的错误
                    if (_RepeatStatus != null)
                        _RepeatStatus.RemoveAll(e => aUpdateColumns.Contains(e.ColumnName));
                }

                // An empty merged list is stored as an empty string.
                if (_RepeatStatus == null || _RepeatStatus.Count == 0)
                {
                    aKeyword.LocalStatus = "";
                }
                else
                {
                    aKeyword.LocalStatus = JsonHelper.SerializeObject(_RepeatStatus);
                }
                //曾经为删除的关键词，或者修改过的关键词,更新标识
                if (aKeyword.Tag == ETagType.Default)
                {
                    // Default becomes Update. Other tags stay as they were.
                    aKeyword.Tag = ETagType.Update;
                }
                _KeywordRepeatValidList.Add(aKeyword.UUID);
                //赋值到SQL Command
                DalFactory.EditorDB.Keyword.SetParameter(aCommand, JW_Keyword.UUID, aKeyword.UUID);
                // The UUID parameter set above picks the row. Only aUpdateColumns are taken from
                // the model.
                DalFactory.EditorDB.Keyword.SetParameter(aCommand, aKeyword, aUpdateColumns.ToArray());
                DalFactory.EditorDB.Keyword.ExecuteNonQuery(aCommand);

                // The extra default-tag command runs only when EditorConfig.IgnoreTagCheck is 0.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Keyword.SetParameter(aDefaultTagCommand, JW_Keyword.UUID, aKeyword.UUID);
                    DalFactory.EditorDB.Keyword.ExecuteNonQuery(aDefaultTagCommand);
                }

                // Only the tree status is added, because an existing keyword already has its grid
                // entry.
                aTreeStatus.Add(EDataType.Keyword, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // An update failure is reported through the report and does not stop the walk.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 创意
        /// <summary>
        /// 导入推广组下级的创意
        /// </summary>
        private bool RelateIdea(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // The idea report is shared across rows, like the keyword report.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Idea;
            _ImportReport.isError = false;
            try
            {
                // A separate helper and its own commands serve this parallel worker.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入创意
                DbCommand _IdeaInsertCommand = DalFactory.EditorDB.Idea.GetInsertCommand(_Helper.Conn);
                //更新创意
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                // The idea update columns are the fixed three plus the keys of
                // QH360Column.IdeaColumn, with duplicates removed.
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.IdeaColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                //当导入创意的描述2选项选择保留原有值的时候从更新列去掉描述2
                if (_UpdateColumns.Contains(JW_Idea.Desc2) && _InfoModel.Setting.Desc2Opt == Desc2Operat.Reserve)
                {
                    // With Reserve, Desc2 is removed from the update columns, so matched ideas
                    // keep their stored Desc2.
                    _UpdateColumns.Remove(JW_Idea.Desc2);
                }
                // Built after the Desc2 decision, so the update command never sets Desc2 under
                // Reserve.
                DbCommand _IdeaUpdateCommand = DalFactory.EditorDB.Idea.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //忽略以及暂停
                DbCommand _IdeaTagCommand = DalFactory.EditorDB.Idea.GetDefaultTagCommand(_Helper.Conn, 0);

                //查询出下级创意的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Ideas are selected in the source database by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.Idea.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Rows are handled one at a time inside the callback.
                BIdea.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the idea walk. The method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MIdea _ImportModel = new MIdea();
                        BIdea.ReaderToModel(_Reader, _ImportModel);
                        //保留原有描述2时清空导入的描述2
                        if (_InfoModel.Setting.Desc2Opt == Desc2Operat.Reserve)
                        {
                            // Under Reserve, the imported Desc2 is blanked for every row. Example:
                            // a source idea with Desc2 "x" matched to a target idea holding "y"
                            // keeps "y", and an unmatched one is inserted with "".
                            _ImportModel.Desc2 = "";
                        }

                        MIdea _ParentRepeatModel = null;
                        // A group tagged Delete skips the lookup, so all its ideas take the insert
                        // path.
                        if (aParentModel.Tag == ETagType.Delete)
                        {
                            _ParentRepeatModel = null;
                        }
                        else
                        {
                            // The lookup is scoped to the target plan and group, and it uses the
                            // Repeat value read from the source row.
                            _ParentRepeatModel = BIdea.GetByRepeat(_Command.Key, aParentModel.PlanUUID,
                                aParentModel.UUID, _ImportModel.Repeat, JW_Idea.UUID, JW_Idea.ID,
                                JW_Idea.Tag);
                        }
                        // Without a match, the idea is inserted under Insert or InsertUpdate.
                        if (_ParentRepeatModel == null)
                        {
                            if (_InfoModel.Setting.ImportOpt == ImportOperat.Insert || _InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate)
                                _ImportReport = this.InsertIdeaAndRelateOtherWork(_IdeaInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel, _ParentRepeatModel);
                        }
                        else
                        {
                            // With a match, the idea is updated under Update or InsertUpdate.
                            if (_InfoModel.Setting.ImportOpt == ImportOperat.Update || _InfoModel.Setting.ImportOpt == ImportOperat.InsertUpdate)
                                _ImportReport = this.UpdateIdeaAndRelateOtherWork(_IdeaUpdateCommand, _IdeaTagCommand, aParentModel, _UpdateColumns, aTreeStatus, _ImportModel, _ParentRepeatModel);
                        }
                        // A cancel stops the walk before this row is reported.
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports the idea without advancing _Percent.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends the idea walk for this group only.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入创意
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertIdeaAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MIdea aIdea, MIdea aRepeatIdea)
        {
            //插入创意
            ImportReportModel _ImportReport = new ImportReportModel();
            // Idea reports carry EDataType.Idea.
            _ImportReport.DataType = EDataType.Idea;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //创意 处理
                BIdea.SetAddDefault(_Command.Key, aIdea);
                // The idea takes the target plan and group links from the group model.
                aIdea.PlanUUID = aParentModel.PlanUUID;
                aIdea.PlanID = aParentModel.PlanID;
                aIdea.GroupUUID = aParentModel.UUID;
                aIdea.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed on the linked model before validation.
                BIdea.UpdateRepeat(aIdea);
                BIdea.UpdateBak(aIdea);
                //检验创意正确性
                List<ValidResult> _Valid = BIdea.ToValid(_Command.Key, aIdea, null, true);
                // Validation problems are stored on the idea in LocalStatus, and the insert still
                // runs.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems means an empty LocalStatus.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aIdea.LocalStatus = "";
                }
                else
                {
                    aIdea.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Idea.SetParameter(aCommand, aIdea);
                // Inserts through the command shared by the ideas of this group.
                DalFactory.EditorDB.Idea.ExecuteNonQuery(aCommand);

                //重复验证
                _IdeaRepeatValidDic[aIdea.GroupUUID] = aIdea.GroupUUID;

                // The idea is added to the grid under its group, with no tree node.
                aGridAgent.Add(EDataType.Idea, aParentModel.UUID, aIdea.UUID);
                aTreeStatus.Add(EDataType.Idea, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // Logged and reported, and the next idea is still processed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        /// <summary>
        /// 更新已存在的创意
        /// </summary>
        /// <returns></returns>
        private ImportReportModel UpdateIdeaAndRelateOtherWork(DbCommand aCommand, DbCommand aDefaultTagCommand, MGroup aParentModel, List<string> aUpdateColumns, TreeEditStatusFactory aTreeStatus, MIdea aIdea, MIdea aRepeatIdea)
        {
            // Same report setup as the idea insert.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Idea;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns before writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }
                //创意 处理
                aIdea.UUID = aRepeatIdea.UUID;
                // Only UUID and Tag come from the existing idea.
                aIdea.Tag = aRepeatIdea.Tag;

                // Validation covers the update columns only. Under Reserve these no longer include
                // Desc2.
                List<ValidResult> _Valid = BIdea.ToValid(_Command.Key, aIdea, aUpdateColumns, true);
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // The existing idea's stored problems are the base of the merge.
                List<LocalStatusModel> _RepeatStatus = JsonHelper.Deserialize<List<LocalStatusModel>>(aRepeatIdea.LocalStatus);
                // Entries for update columns are replaced by the new problems. Entries for other
                // columns, such as Desc2 under Reserve, are kept.
                if (_LocalStatus != null && _LocalStatus.Count > 0)
                {
                    if (_RepeatStatus == null)
                    {
                        _RepeatStatus = new List<LocalStatusModel>();
                    }
                    else
                    {
                        _RepeatStatus.RemoveAll(e => aUpdateColumns.Contains(e.ColumnName));
                    }
                    _RepeatStatus.AddRange(_LocalStatus);
                }
                else
                {
                    //如果没有错误，则去掉对应列名的错误
                    if (_RepeatStatus != null)
                        _RepeatStatus.RemoveAll(e => aUpdateColumns.Contains(e.ColumnName));
                }

                // An empty merged list is stored as an empty string.
                if (_RepeatStatus == null || _RepeatStatus.Count == 0)
                {
                    aIdea.LocalStatus = "";
                }
                else
                {
                    aIdea.LocalStatus = JsonHelper.SerializeObject(_RepeatStatus);
                }
                //曾经为删除的创意，或者修改过的创意,更新标识
                if (aIdea.Tag == ETagType.Default)
                {
                    // Default becomes Update. Other tags remain.
                    aIdea.Tag = ETagType.Update;
                }
                _IdeaRepeatValidList.Add(aIdea.UUID);
                //赋值到SQL Command
                DalFactory.EditorDB.Idea.SetParameter(aCommand, JW_Idea.UUID, aIdea.UUID);
                // Writes only aUpdateColumns to the row picked by the UUID parameter.
                DalFactory.EditorDB.Idea.SetParameter(aCommand, aIdea, aUpdateColumns.ToArray());
                DalFactory.EditorDB.Idea.ExecuteNonQuery(aCommand);

                // The default-tag command runs only when EditorConfig.IgnoreTagCheck is 0.
                if (EditorConfig.IgnoreTagCheck == 0)
                {
                    DalFactory.EditorDB.Idea.SetParameter(aDefaultTagCommand, JW_Idea.UUID, aIdea.UUID);
                    DalFactory.EditorDB.Idea.ExecuteNonQuery(aDefaultTagCommand);
                }

                // Only the tree status is added for an updated idea.
                aTreeStatus.Add(EDataType.Idea, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failed update is reported and the walk goes on.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 子链
        /// <summary>
        /// 导入推广组下级的子链
        /// </summary>
        private bool RelateSublink(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // Sublink reports are tagged EDataType.Sublink and shared across rows.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Sublink;
            _ImportReport.isError = false;
            try
            {
                // The helper gives this worker its own connection for the insert command.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入子链
                DbCommand _SublinkInsertCommand = DalFactory.EditorDB.Sublink.GetInsertCommand(_Helper.Conn);
                //更新子链
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.SublinkColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _SublinkUpdateCommand = DalFactory.EditorDB.Sublink.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级子链的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Sublinks are read from the source database by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.Sublink.GetWhereEqual(ESqlConnectionSign.And, JW_Sublink.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Each row is read and inserted inside the callback.
                BSublink.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the sublink walk, and the method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MSublink _ImportModel = new MSublink();
                        // The model is filled straight from the source row.
                        BSublink.ReaderToModel(_Reader, _ImportModel);

                        // Sublinks have no repeat lookup. Every source row is inserted under the
                        // target group whatever ImportOpt is, and the group is then passed to
                        // BSublink.RepeatValid in ImportWorFun.
                        _ImportReport = this.InsertSublinkAndRelateOtherWork(_SublinkInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports without advancing _Percent, under the shared lock.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends the sublink walk for this group only.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入子链
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertSublinkAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MSublink aSublink)
        {
            //插入子链
            ImportReportModel _ImportReport = new ImportReportModel();
            // Sublink reports start error-free.
            _ImportReport.DataType = EDataType.Sublink;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //子链 处理
                BSublink.SetAddDefault(_Command.Key, aSublink);
                // DeviceType is set to PC on every imported sublink, whatever the source row held.
                aSublink.DeviceType = EDeviceType.PC;
                // The target plan and group links come from the group model, replacing the source
                // values.
                aSublink.PlanUUID = aParentModel.PlanUUID;
                aSublink.PlanID = aParentModel.PlanID;
                aSublink.GroupUUID = aParentModel.UUID;
                aSublink.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed after the device type and links are set.
                BSublink.UpdateRepeat(aSublink);
                BSublink.UpdateBak(aSublink);
                //检验子链正确性
                List<ValidResult> _Valid = BSublink.ToValid(_Command.Key, aSublink, null, true);
                // Validation problems are kept in LocalStatus and do not stop the insert.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // An empty string is stored when there are no problems.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aSublink.LocalStatus = "";
                }
                else
                {
                    aSublink.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Sublink.SetParameter(aCommand, aSublink);
                // The insert runs on this worker's own command.
                DalFactory.EditorDB.Sublink.ExecuteNonQuery(aCommand);

                //重复验证
                _SublinkRepeatValidDic[aSublink.GroupUUID] = aSublink.GroupUUID;

                // The grid entry goes under the group. Sublinks get no tree node.
                aGridAgent.Add(EDataType.Sublink, aParentModel.UUID, aSublink.UUID);
                aTreeStatus.Add(EDataType.Sublink, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failed sublink is reported, and the next row is still processed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 电话
        /// <summary>
        /// 导入推广组下级的电话
        /// </summary>
        private bool RelatePhone(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // Phone reports are shared across this group's phone rows.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Phone;
            _ImportReport.isError = false;
            try
            {
                // Each child worker builds its own helper, so the phone insert command is not used
                // by other threads.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入电话
                DbCommand _PhoneInsertCommand = DalFactory.EditorDB.Phone.GetInsertCommand(_Helper.Conn);
                //更新电话
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.PhoneColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _PhoneUpdateCommand = DalFactory.EditorDB.Phone.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级电话的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Phones are read from the source by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.Phone.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Rows stream through the callback one at a time.
                BPhone.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends this walk. The method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MPhone _ImportModel = new MPhone();
                        BPhone.ReaderToModel(_Reader, _ImportModel);

                        // Like sublinks, every phone row is inserted without a repeat lookup and
                        // regardless of ImportOpt.
                        _ImportReport = this.InsertPhoneAndRelateOtherWork(_PhoneInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports the phone outcome at the current _Percent.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends only the phone walk of this group.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入电话
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertPhoneAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MPhone aPhone)
        {
            //插入电话
            ImportReportModel _ImportReport = new ImportReportModel();
            // Phone reports carry EDataType.Phone.
            _ImportReport.DataType = EDataType.Phone;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //电话 处理
                BPhone.SetAddDefault(_Command.Key, aPhone);
                // The phone takes its plan and group links from the target group model.
                aPhone.PlanUUID = aParentModel.PlanUUID;
                aPhone.PlanID = aParentModel.PlanID;
                aPhone.GroupUUID = aParentModel.UUID;
                aPhone.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed after linking.
                BPhone.UpdateRepeat(aPhone);
                BPhone.UpdateBak(aPhone);
                //检验电话正确性
                List<ValidResult> _Valid = BPhone.ToValid(_Command.Key, aPhone, null, true);
                // Problems are kept in LocalStatus, and the insert proceeds.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // An empty string means no problems.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aPhone.LocalStatus = "";
                }
                else
                {
                    aPhone.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Phone.SetParameter(aCommand, aPhone);
                // Inserts on this worker's command.
                DalFactory.EditorDB.Phone.ExecuteNonQuery(aCommand);

                //重复验证
                _PhoneRepeatValidDic[aPhone.GroupUUID] = aPhone.GroupUUID;

                // A grid entry under the group and a tree status entry; phones have no tree node.
                aGridAgent.Add(EDataType.Phone, aParentModel.UUID, aPhone.UUID);
                aTreeStatus.Add(EDataType.Phone, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failed phone is reported and the walk continues.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 分均域名
        /// <summary>
        /// 导入推广组下级的分均域名
        /// </summary>
        private bool RelateWindows(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // Windows reports are shared across rows of this group.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Windows;
            _ImportReport.isError = false;
            try
            {
                // Own helper and commands for this parallel worker.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入分均域名
                DbCommand _WindowsInsertCommand = DalFactory.EditorDB.Windows.GetInsertCommand(_Helper.Conn);
                //更新分均域名
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.WindowsColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _WindowsUpdateCommand = DalFactory.EditorDB.Windows.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级分均域名的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Windows rows are read by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.Windows.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Handled row by row in the callback.
                BWindows.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the walk, and the method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MWindows _ImportModel = new MWindows();
                        BWindows.ReaderToModel(_Reader, _ImportModel);

                        // Always an insert: there is no repeat lookup and no ImportOpt check.
                        _ImportReport = this.InsertWindowsAndRelateOtherWork(_WindowsInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports without moving _Percent.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends only this walk.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入分均域名
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertWindowsAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MWindows aWindows)
        {
            //插入分均域名
            ImportReportModel _ImportReport = new ImportReportModel();
            // Windows reports carry EDataType.Windows.
            _ImportReport.DataType = EDataType.Windows;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //分均域名 处理
                BWindows.SetAddDefault(_Command.Key, aWindows);
                // The plan and group links are taken from the target group model.
                aWindows.PlanUUID = aParentModel.PlanUUID;
                aWindows.PlanID = aParentModel.PlanID;
                aWindows.GroupUUID = aParentModel.UUID;
                aWindows.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed on the linked model.
                BWindows.UpdateRepeat(aWindows);
                BWindows.UpdateBak(aWindows);
                //检验分均域名正确性
                List<ValidResult> _Valid = BWindows.ToValid(_Command.Key, aWindows);
                // This kind uses the two-argument ToValid, without the column list and flag passed
                // for plans, groups, keywords, ideas and sublinks. The results are stored in the
                // same way.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems gives an empty LocalStatus.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aWindows.LocalStatus = "";
                }
                else
                {
                    aWindows.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Windows.SetParameter(aCommand, aWindows);
                // Inserts on this worker's command.
                DalFactory.EditorDB.Windows.ExecuteNonQuery(aCommand);

                //重复验证
                _WindowsRepeatValidDic[aWindows.GroupUUID] = aWindows.GroupUUID;

                // Only a grid entry and a tree status entry; there is no tree node.
                aGridAgent.Add(EDataType.Windows, aParentModel.UUID, aWindows.UUID);
                aTreeStatus.Add(EDataType.Windows, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failed row is reported and the walk goes on.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 导航地址
        /// <summary>
        /// 导入推广组下级的导航地址
        /// </summary>
        private bool RelateGuides(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // Guides reports are shared across rows.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Guides;
            _ImportReport.isError = false;
            try
            {
                // A separate helper for this parallel worker.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入导航地址
                DbCommand _GuidesInsertCommand = DalFactory.EditorDB.Guides.GetInsertCommand(_Helper.Conn);
                //更新导航地址
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.GuidesColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _GuidesUpdateCommand = DalFactory.EditorDB.Guides.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级导航地址的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Guides are read by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.Guides.GetWhereEqual(ESqlConnectionSign.And, JW_Guides.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Rows are processed in the callback one by one.
                BGuides.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the walk, and the method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MGuides _ImportModel = new MGuides();
                        BGuides.ReaderToModel(_Reader, _ImportModel);

                        // Every guides row is inserted, whatever ImportOpt says.
                        _ImportReport = this.InsertGuidesAndRelateOtherWork(_GuidesInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports at the current _Percent under the shared lock.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends this walk for the group.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入导航地址
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertGuidesAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MGuides aGuides)
        {
            //插入导航地址
            ImportReportModel _ImportReport = new ImportReportModel();
            // Guides reports carry EDataType.Guides.
            _ImportReport.DataType = EDataType.Guides;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //导航地址 处理
                BGuides.SetAddDefault(_Command.Key, aGuides);
                // Links the row to the target plan and group.
                aGuides.PlanUUID = aParentModel.PlanUUID;
                aGuides.PlanID = aParentModel.PlanID;
                aGuides.GroupUUID = aParentModel.UUID;
                aGuides.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed after linking.
                BGuides.UpdateRepeat(aGuides);
                BGuides.UpdateBak(aGuides);
                //检验导航地址正确性
                List<ValidResult> _Valid = BGuides.ToValid(_Command.Key, aGuides);
                // Uses the two-argument ToValid, and any problems go into LocalStatus.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems gives an empty string.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aGuides.LocalStatus = "";
                }
                else
                {
                    aGuides.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Guides.SetParameter(aCommand, aGuides);
                // Inserts on this worker's command.
                DalFactory.EditorDB.Guides.ExecuteNonQuery(aCommand);

                //重复验证
                _GuidesRepeatValidDic[aGuides.GroupUUID] = aGuides.GroupUUID;

                // A grid entry under the group; no tree node.
                aGridAgent.Add(EDataType.Guides, aParentModel.UUID, aGuides.UUID);
                aTreeStatus.Add(EDataType.Guides, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failure is reported and the walk continues.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 链接包
        /// <summary>
        /// 导入推广组下级的链接包
        /// </summary>
        private bool RelateLists(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // Lists reports are shared across rows.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Lists;
            _ImportReport.isError = false;
            try
            {
                // Own helper for this parallel worker.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入链接包
                DbCommand _ListsInsertCommand = DalFactory.EditorDB.Lists.GetInsertCommand(_Helper.Conn);
                //更新链接包
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.ListsColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _ListsUpdateCommand = DalFactory.EditorDB.Lists.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级链接包的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Lists rows are read by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.Lists.GetWhereEqual(ESqlConnectionSign.And, JW_Lists.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Rows are handled one at a time in the callback.
                BLists.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the walk, and the method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MLists _ImportModel = new MLists();
                        BLists.ReaderToModel(_Reader, _ImportModel);

                        // Always inserted, with no repeat lookup.
                        _ImportReport = this.InsertListsAndRelateOtherWork(_ListsInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports without advancing _Percent.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends only this walk.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入链接包
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertListsAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MLists aLists)
        {
            //插入链接包
            ImportReportModel _ImportReport = new ImportReportModel();
            // Lists reports carry EDataType.Lists.
            _ImportReport.DataType = EDataType.Lists;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //链接包 处理
                BLists.SetAddDefault(_Command.Key, aLists);
                // The plan and group links come from the target group model.
                aLists.PlanUUID = aParentModel.PlanUUID;
                aLists.PlanID = aParentModel.PlanID;
                aLists.GroupUUID = aParentModel.UUID;
                aLists.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed after linking.
                BLists.UpdateRepeat(aLists);
                BLists.UpdateBak(aLists);
                //检验链接包正确性
                List<ValidResult> _Valid = BLists.ToValid(_Command.Key, aLists);
                // Problems are kept in LocalStatus, and the insert proceeds.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems gives an empty string.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aLists.LocalStatus = "";
                }
                else
                {
                    aLists.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Lists.SetParameter(aCommand, aLists);
                // Inserts on this worker's command.
                DalFactory.EditorDB.Lists.ExecuteNonQuery(aCommand);

                //重复验证
                _ListsRepeatValidDic[aLists.GroupUUID] = aLists.GroupUUID;

                // A grid entry and a tree status entry, without a tree node.
                aGridAgent.Add(EDataType.Lists, aParentModel.UUID, aLists.UUID);
                aTreeStatus.Add(EDataType.Lists, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failure is reported and the next row is handled.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 推广链接
        /// <summary>
        /// 导入推广组下级的推广链接
        /// </summary>
        private bool RelateLinks(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // Links reports are shared across rows.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.Links;
            _ImportReport.isError = false;
            try
            {
                // Own helper for this parallel worker.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入推广链接
                DbCommand _LinksInsertCommand = DalFactory.EditorDB.Links.GetInsertCommand(_Helper.Conn);
                //更新推广链接
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.LinksColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _LinksUpdateCommand = DalFactory.EditorDB.Links.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级推广链接的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Links are read by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.Links.GetWhereEqual(ESqlConnectionSign.And, JW_Links.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Rows are processed inside the callback.
                BLinks.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the walk, and the method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MLinks _ImportModel = new MLinks();
                        BLinks.ReaderToModel(_Reader, _ImportModel);
                        //长尾显示地址 不能为空
                        if (string.IsNullOrEmpty(_ImportModel.Dece1))
                        {
                            _ImportModel.Dece1 = "http://";
                        }
                        //移动显示地址 不能为空
                        if (string.IsNullOrEmpty(_ImportModel.Dece2))
                        {
                            _ImportModel.Dece2 = "http://";
                        }

                        // Every links row is inserted, whatever ImportOpt says.
                        _ImportReport = this.InsertLinksAndRelateOtherWork(_LinksInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports at the current _Percent.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends only this walk.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入推广链接
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertLinksAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MLinks aLinks)
        {
            //插入推广链接
            ImportReportModel _ImportReport = new ImportReportModel();
            // Links reports carry EDataType.Links.
            _ImportReport.DataType = EDataType.Links;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //推广链接 处理
                BLinks.SetAddDefault(_Command.Key, aLinks);
                // The plan and group links come from the target group model.
                aLinks.PlanUUID = aParentModel.PlanUUID;
                aLinks.PlanID = aParentModel.PlanID;
                aLinks.GroupUUID = aParentModel.UUID;
                aLinks.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed after the address defaults and the links are set.
                BLinks.UpdateRepeat(aLinks);
                BLinks.UpdateBak(aLinks);
                //检验推广链接正确性
                List<ValidResult> _Valid = BLinks.ToValid(_Command.Key, aLinks);
                // Problems are stored in LocalStatus, and the insert proceeds.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems gives an empty string.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aLinks.LocalStatus = "";
                }
                else
                {
                    aLinks.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.Links.SetParameter(aCommand, aLinks);
                // Inserts on this worker's command.
                DalFactory.EditorDB.Links.ExecuteNonQuery(aCommand);

                //重复验证
                _LinksRepeatValidDic[aLinks.GroupUUID] = aLinks.GroupUUID;

                // A grid entry under the group; no tree node.
                aGridAgent.Add(EDataType.Links, aParentModel.UUID, aLinks.UUID);
                aTreeStatus.Add(EDataType.Links, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failure is reported and the walk goes on.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 设备子链
        /// <summary>
        /// 导入推广组下级的设备子链
        /// </summary>
        private bool RelatePCShortSublinks(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // PC short sublink reports are shared across rows.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.PCShortSublinks;
            _ImportReport.isError = false;
            try
            {
                // Own helper for this parallel worker.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入设备子链
                DbCommand _PCShortSublinksInsertCommand = DalFactory.EditorDB.PCShortSublinks.GetInsertCommand(_Helper.Conn);
                //更新设备子链
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.PCShortSublinksColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _PCShortSublinksUpdateCommand = DalFactory.EditorDB.PCShortSublinks.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级设备子链的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Rows are read by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.PCShortSublinks.GetWhereEqual(ESqlConnectionSign.And, JW_PCShortSublinks.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Handled row by row in the callback.
                BPCShortSublinks.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the walk, and the method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MPCShortSublinks _ImportModel = new MPCShortSublinks();
                        BPCShortSublinks.ReaderToModel(_Reader, _ImportModel);

                        // Always inserted, with no repeat lookup.
                        _ImportReport = this.InsertPCShortSublinksAndRelateOtherWork(_PCShortSublinksInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports without moving _Percent.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends only this walk.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入设备子链
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertPCShortSublinksAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MPCShortSublinks aPCShortSublinks)
        {
            //插入设备子链
            ImportReportModel _ImportReport = new ImportReportModel();
            // Reports carry EDataType.PCShortSublinks.
            _ImportReport.DataType = EDataType.PCShortSublinks;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //设备子链 处理
                BPCShortSublinks.SetAddDefault(_Command.Key, aPCShortSublinks);
                // The plan and group links come from the target group model.
                aPCShortSublinks.PlanUUID = aParentModel.PlanUUID;
                aPCShortSublinks.PlanID = aParentModel.PlanID;
                aPCShortSublinks.GroupUUID = aParentModel.UUID;
                aPCShortSublinks.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed after linking.
                BPCShortSublinks.UpdateRepeat(aPCShortSublinks);
                BPCShortSublinks.UpdateBak(aPCShortSublinks);
                //检验设备子链正确性
                List<ValidResult> _Valid = BPCShortSublinks.ToValid(_Command.Key, aPCShortSublinks);
                // Problems are kept in LocalStatus.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems gives an empty string.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aPCShortSublinks.LocalStatus = "";
                }
                else
                {
                    aPCShortSublinks.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.PCShortSublinks.SetParameter(aCommand, aPCShortSublinks);
                // Inserts on this worker's command.
                DalFactory.EditorDB.PCShortSublinks.ExecuteNonQuery(aCommand);

                //重复验证
                _PCShortSublinksRepeatValidDic[aPCShortSublinks.GroupUUID] = aPCShortSublinks.GroupUUID;

                // A grid entry and a tree status entry; no tree node.
                aGridAgent.Add(EDataType.PCShortSublinks, aParentModel.UUID, aPCShortSublinks.UUID);
                aTreeStatus.Add(EDataType.PCShortSublinks, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failure is reported and the walk continues.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 移动设备子链
        /// <summary>
        /// 导入推广组下级的移动设备子链
        /// </summary>
        private bool RelateMobileShortSublinks(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // Mobile short sublink reports are shared across rows.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.MobileShortSublinks;
            _ImportReport.isError = false;
            try
            {
                // Own helper for this parallel worker.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入设备子链
                DbCommand _MobileShortSublinksInsertCommand = DalFactory.EditorDB.MobileShortSublinks.GetInsertCommand(_Helper.Conn);
                //更新设备子链
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.MobileShortSublinksColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _MobileShortSublinksUpdateCommand = DalFactory.EditorDB.MobileShortSublinks.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级设备子链的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Rows are read by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.MobileShortSublinks.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Handled row by row in the callback.
                BMobileShortSublinks.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the walk, and the method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MMobileShortSublinks _ImportModel = new MMobileShortSublinks();
                        BMobileShortSublinks.ReaderToModel(_Reader, _ImportModel);

                        // Always inserted, with no repeat lookup.
                        _ImportReport = this.InsertMobileShortSublinksAndRelateOtherWork(_MobileShortSublinksInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports without moving _Percent.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends only this walk.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入移动设备子链
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertMobileShortSublinksAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MMobileShortSublinks aMobileShortSublinks)
        {
            //插入设备子链
            ImportReportModel _ImportReport = new ImportReportModel();
            // Reports carry EDataType.MobileShortSublinks.
            _ImportReport.DataType = EDataType.MobileShortSublinks;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //设备子链 处理
                BMobileShortSublinks.SetAddDefault(_Command.Key, aMobileShortSublinks);
                // The plan and group links come from the target group model.
                aMobileShortSublinks.PlanUUID = aParentModel.PlanUUID;
                aMobileShortSublinks.PlanID = aParentModel.PlanID;
                aMobileShortSublinks.GroupUUID = aParentModel.UUID;
                aMobileShortSublinks.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed after linking.
                BMobileShortSublinks.UpdateRepeat(aMobileShortSublinks);
                BMobileShortSublinks.UpdateBak(aMobileShortSublinks);
                //检验设备子链正确性
                List<ValidResult> _Valid = BMobileShortSublinks.ToValid(_Command.Key, aMobileShortSublinks);
                // Problems are kept in LocalStatus.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems gives an empty string.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aMobileShortSublinks.LocalStatus = "";
                }
                else
                {
                    aMobileShortSublinks.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.MobileShortSublinks.SetParameter(aCommand, aMobileShortSublinks);
                // Inserts on this worker's command.
                DalFactory.EditorDB.MobileShortSublinks.ExecuteNonQuery(aCommand);

                //重复验证
                _MobileShortSublinksRepeatValidDic[aMobileShortSublinks.GroupUUID] = aMobileShortSublinks.GroupUUID;

                // A grid entry and a tree status entry; no tree node.
                aGridAgent.Add(EDataType.MobileShortSublinks, aParentModel.UUID, aMobileShortSublinks.UUID);
                aTreeStatus.Add(EDataType.MobileShortSublinks, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failure is reported and the walk continues.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 短导航
        /// <summary>
        /// 导入推广组下级的短导航
        /// </summary>
        private bool RelateShortGuides(long aParentUuid, MGroup aParentModel, DBKey aSourceKey, DBKey aImportKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus)
        {
            // Short guides reports are shared across rows.
            ImportReportModel _ImportReport = new ImportReportModel();
            _ImportReport.DataType = EDataType.ShortGuides;
            _ImportReport.isError = false;
            try
            {
                // Own helper for this parallel worker.
                DBHelper _Helper = new DBHelper(aImportKey);
                //插入短导航
                DbCommand _ShortGuidesInsertCommand = DalFactory.EditorDB.ShortGuides.GetInsertCommand(_Helper.Conn);
                //更新短导航
                List<string> _UpdateColumns = new List<string> { JW_Plan.ID, JW_Plan.Tag, JW_Plan.TagBak };
                _UpdateColumns.AddRange(ImportUpdateColumn.QH360Column.ShortGuidesColumn.Keys.ToList());
                _UpdateColumns = _UpdateColumns.Distinct().ToList();
                DbCommand _ShortGuidesUpdateCommand = DalFactory.EditorDB.ShortGuides.GetUpdateCommand(_Helper.Conn, 0, _UpdateColumns.ToArray());

                //查询出下级短导航的对应信息
                List<SqlWhere> _SetWhere = new List<SqlWhere>();
                // Rows are read by the source group UUID.
                SqlWhere _Where = DalFactory.EditorDB.ShortGuides.GetWhereEqual(ESqlConnectionSign.And, JW_ShortGuides.GroupUUID, aParentUuid);
                _SetWhere.Add(_Where);

                // Handled row by row in the callback.
                BShortGuides.GetDataReader(aSourceKey, _SetWhere, null, null, _Reader =>
                {
                    while (_Reader.Read())
                    {
                        // A cancel ends the walk, and the method still returns true.
                        if (_Command.IsCancel)
                        {
                            return;
                        }
                        MShortGuides _ImportModel = new MShortGuides();
                        BShortGuides.ReaderToModel(_Reader, _ImportModel);

                        // Always inserted, with no repeat lookup.
                        _ImportReport = this.InsertShortGuidesAndRelateOtherWork(_ShortGuidesInsertCommand, aParentModel, aGridAgent, aTreeStatus, _ImportModel);
                        if (_Command.IsCancel)
                        {
                            return;
                        }

                        // Reports without moving _Percent.
                        lock (_Command)
                        {
                            //成功后更新进度条
                            _Command.ReportValue(_Percent, _AllGroupCount, _ImportReport);
                        }
                    }
                }, new SqlColumn[] { });

                // True for a finished or cancelled walk.
                return true;
            }
            catch (Exception ex)
            {
                // An exception ends only this walk.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 插入短导航
        /// </summary>
        /// <returns></returns>
        private ImportReportModel InsertShortGuidesAndRelateOtherWork(DbCommand aCommand, MGroup aParentModel, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, MShortGuides aShortGuides)
        {
            //插入短导航
            ImportReportModel _ImportReport = new ImportReportModel();
            // Reports carry EDataType.ShortGuides.
            _ImportReport.DataType = EDataType.ShortGuides;
            _ImportReport.isError = false;

            try
            {
                // On cancel, returns without writing.
                if (_Command.IsCancel)
                {
                    return _ImportReport;
                }

                //短导航 处理
                BShortGuides.SetAddDefault(_Command.Key, aShortGuides);
                // The plan and group links come from the target group model.
                aShortGuides.PlanUUID = aParentModel.PlanUUID;
                aShortGuides.PlanID = aParentModel.PlanID;
                aShortGuides.GroupUUID = aParentModel.UUID;
                aShortGuides.GroupID = aParentModel.ID;
                // Repeat and Bak are recomputed after linking.
                BShortGuides.UpdateRepeat(aShortGuides);
                BShortGuides.UpdateBak(aShortGuides);
                //检验短导航正确性
                List<ValidResult> _Valid = BShortGuides.ToValid(_Command.Key, aShortGuides);
                // Problems are kept in LocalStatus.
                List<LocalStatusModel> _LocalStatus = null;
                if (_Valid != null && _Valid.Count > 0)
                {
                    _LocalStatus = new List<LocalStatusModel>();
                    foreach (ValidResult _Verr in _Valid)
                    {
                        LocalStatusModel _LocalModel = new LocalStatusModel();
                        _LocalModel.ColumnName = _Verr.ColumnName;
                        _LocalModel.ErrorCode = _Verr.ErrorCode;
                        _LocalStatus.Add(_LocalModel);
                    }
                }
                // No problems gives an empty string.
                if (_LocalStatus == null || _LocalStatus.Count == 0)
                {
                    aShortGuides.LocalStatus = "";
                }
                else
                {
                    aShortGuides.LocalStatus = JsonHelper.SerializeObject(_LocalStatus);
                }
                //赋值到SQL Command
                DalFactory.EditorDB.ShortGuides.SetParameter(aCommand, aShortGuides);
                // Inserts on this worker's command.
                DalFactory.EditorDB.ShortGuides.ExecuteNonQuery(aCommand);

                //重复验证
                _ShortGuidesRepeatValidDic[aShortGuides.GroupUUID] = aShortGuides.GroupUUID;

                // A grid entry and a tree status entry; no tree node.
                aGridAgent.Add(EDataType.ShortGuides, aParentModel.UUID, aShortGuides.UUID);
                aTreeStatus.Add(EDataType.ShortGuides, aParentModel.UUID);
                return _ImportReport;
            }
            catch (Exception ex)
            {
                // A failure is reported and the walk continues.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _ImportReport.isError = true;
                _ImportReport.ErrorData = GetImportError(ex.Message);
                return _ImportReport;
            }
        }
        #endregion

        #region 取得推广计划否定词
        /// <summary>
        /// 取得最新推广计划否定词
        /// </summary>
        /// <param name="aSourceKey"></param>
        /// <param name="aSourceNegative">id1,id2,id3,id4</param>
        /// <param name="aImportKey"></param>
        /// <returns></returns>
        public string GetNegativeWord(DBKey aSourceKey, string aSourceNegative, DBKey aImportKey)
        {
            // Turns a JSON array of source negative-word UUIDs into a JSON array of target UUIDs,
            // using _NegativeWordDic to avoid repeated lookups. It is called from the plan loop
            // and from the group callback.
            try
            {
                // Null or empty input returns "" at once, with no parsing and no query.
                if (string.IsNullOrEmpty(aSourceNegative))
                {
                    return "";
                }
                //最新的否定词id列表
                List<long> _NewNegativeList = new List<long>();
                //[9,10,11]
                List<long> _DeserializeNegative = JsonHelper.Deserialize<List<long>>(aSourceNegative);
                // A parsed array with no elements produces the empty result below.
                if (_DeserializeNegative != null && _DeserializeNegative.Count > 0)
                {
                    //原始否定词列表，从内存判断是否已经获得最新否定词列表
                    List<long> _OriginalNegative = new List<long>();
                    //取得最新的否定词ID列表
                    foreach (long _DeNegativeUUID in _DeserializeNegative)
                    {
                        // Example: source [9,10,11] with 10 already cached as 510. 510 goes into
                        // the result now, and 9 and 11 are queried below. Cached ids come first,
                        // so the output order can differ from the source order.
                        if (this._NegativeWordDic.ContainsKey(_DeNegativeUUID))
                        {
                            _NewNegativeList.Add(this._NegativeWordDic[_DeNegativeUUID]);
                        }
                        else
                        {
                            // Uncached ids are collected so that they are fetched in one call.
                            _OriginalNegative.Add(_DeNegativeUUID);
                        }
                    }
                    //如果原始否定词列表有数据则需要去本地数据库查询
                    if (_OriginalNegative != null || _OriginalNegative.Count > 0)
                    {

                        // The word rows are read from the source database by their source UUIDs.
                        List<MNegativeWord> _NegativeWords = BNegativeWord.GetList(aSourceKey, _OriginalNegative);
                        if (_NegativeWords != null && _NegativeWords.Count > 0)
                        {
                            foreach (MNegativeWord negativeModel in _NegativeWords)
                            {
                                // A word whose Word is empty is dropped from the result and not
                                // cached, so it is queried again the next time it appears.
                                if (!string.IsNullOrEmpty(negativeModel.Word))
                                {
                                    // The target UUID is looked up from the word text in the
                                    // import database, not from the source UUID.
                                    long _ImportNegativeUUID = NegativeWordFactory.GetNegativeUUID(aImportKey, negativeModel.Word);
                                    // Added after the cached ids, in the order GetList returns the
                                    // rows.
                                    _NewNegativeList.Add(_ImportNegativeUUID);
                                    //把当前否定词加入到 ConcurrentDictionary 对象中
                                    this._NegativeWordDic[negativeModel.UUID] = _ImportNegativeUUID;
                                }
                            }
                        }
                    }
                }

                // If no id resolves, "" is returned rather than "[]", the same value as empty
                // input.
                if (_NewNegativeList.Count > 0)
                {
                    // Example: resolved ids 510, 509 and 511 are serialized as "[510,509,511]".
                    return JsonHelper.SerializeObject(_NewNegativeList);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including invalid JSON, yields "", so the row is written with no
                // negative words.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return "";
            }

        }

        #endregion

        #region 取得否定词数量
        /// <summary>
        /// 取得否定词数量
        /// </summary>
        /// <param name="aSourceNegative">id1,id2,id3,id4</param>
        /// <returns></returns>
        public int GetNegativeCount(string aSourceNegative)
        {
            // Counts the entries of a JSON array of ids. Example: "[509,510,511]" gives 3.
            int _Count = 0;
            try
            {
                // Null, empty or unparsable input gives 0, whether the JsonHelper returns null or
                // throws.
                List<long> _DeserializeNegative = JsonHelper.Deserialize<List<long>>(aSourceNegative);
                if (_DeserializeNegative != null && _DeserializeNegative.Count > 0)
                {
                    _Count = _DeserializeNegative.Count;

                }
            }
            catch (Exception ex)
            {
                // A parse failure is logged with its own message and counts as 0.
                _Count = 0;
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("否定词转换失败", ex);
            }
            return _Count;
        }

        #endregion

        #region 取得错误信息

        /// <summary>
        /// 取得错误信息
        /// </summary>
        /// <param name="aKey"></param>
        /// <returns></returns>
        private ImportErrorModel GetImportError(string aKey)
        {
            // Looks up the exception message in _StringRefer and wraps the result as the Desc of a
            // new ImportErrorModel.
            return new ImportErrorModel { Desc = this._StringRefer.GetReference(aKey) };
        }

        #endregion

        #region 方法

        /// <summary>
        /// 给地址增加http://头
        /// </summary>
        /// <param name="aOldKeyword"></param>
        private void AddHeadPath(ref string aOldKeyword)
        {
            try
            {
                if (!string.IsNullOrEmpty(aOldKeyword) && !aOldKeyword.StartsWith("http://") && !aOldKeyword.StartsWith("https://"))
                {
                    // The caller's string is replaced through the ref parameter.
                    aOldKeyword = "http://" + aOldKeyword;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the value is left as it was.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #region 推广组总量
        /// <summary>
        /// 取得推广计划与推广组的总数
        /// </summary>
        /// <param name="aKey">DBKey</param>
        /// <param name="aPlanUuids">当前导入的推广计划ID</param>
        /// <returns></returns>
        public int GetMaxCount(DBKey aKey, List<long> aPlanUuids)
        {
            // Stays 0 unless both parts are counted. A failing query therefore gives a total of 0.
            int _Count = 0;

            try
            {
                // The helper is built on the key passed in, and Import passes the source key, so
                // the groups are counted where they will be read from.
                DBHelper helper = new DBHelper(aKey);
                // Each selected plan is one progress step, because ExcuteReader increments
                // _Percent once per plan.
                int _allPlansCount = aPlanUuids.Count;

                int _allGroupCount = 0;

                List<SqlWhere> _GroupWheres = new List<SqlWhere>();
                // One IN-style condition on PlanUUID covers every selected plan, so a single count
                // query suffices.
                SqlWhere _GroupWhere = DalFactory.EditorDB.Group.GetWhereContain(ESqlConnectionSign.And, JW_Group.PlanUUID, aPlanUuids);
                _GroupWheres.Add(_GroupWhere);
                // The group count is the other part of the total, matching the per-group increment
                // in RelateOtherWork.
                _allGroupCount = BGroup.GetCount(helper.Conn, _GroupWheres);

                // Example: 3 plans holding 40 groups in all give 43.
                _Count = _allPlansCount + _allGroupCount;
            }
            catch (Exception ex)
            {
                // A failure is only logged, and the method returns 0.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            // Import stores this value in _AllGroupCount, which is passed as the maximum to every
            // ReportValue call.
            return _Count;
        }

        #endregion
        #endregion
    }
}
