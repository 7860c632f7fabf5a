/*
 * Validates MIdea fields and applies one value to many MIdea rows. ToValid returns field errors,
 * and ConflictValid writes status rows per parent uuid through InsertErrorStatus; both skip their
 * work when EditorConfig.IgnoreValidate is 1. Each Edit method opens one DBHelper transaction and
 * spreads the selected uuids over nested Parallel.ForEach loops. It updates each row through
 * UpdateModel with a delegate that sets the field, stamps LastUpdateTime, stores temp validation
 * data and marks the row's group in a TreeEditStatusFactory. Workers share a stop flag and a
 * progress counter. The order is: row updates, optional RepeatValid, failure check with rollback,
 * database commit, tree commit, and ReleaseWriter last.
 */
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.Error;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Pro.Common;
using Editor.Domain.Config;
using Editor.BLL.Validate;
using Editor.BLL.Factory;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Data;
using Editor.Domain.CommEnum;

namespace Editor.BLL.EditorDB
{
    public static partial class BIdea
    {
        #region 同表重复校验

        /// <summary>
        /// 修改是否触发验证
        /// </summary>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        public static bool NeedRepeat(List<string> aColumns)
        {
            // Returns true when at least one changed column is Title, Desc1 or Desc2, the same
            // three fields UpdateRepeat feeds into GetRepeatTag. Example: a list holding
            // JW_Idea.VisitUrl and JW_Idea.Desc1 gives true because Desc1 matches, while a list
            // holding only JW_Idea.ShowUrl gives false.
            try
            {
                // A null or empty list means no column changed, so no repeat check is requested.
                if (aColumns == null || aColumns.Count == 0)
                {
                    return false;
                }

                //同表校验修改的字段
                List<string> RepeatColumns = new List<string>()
                {
                    JW_Idea.Title,
                    JW_Idea.Desc1,
                    JW_Idea.Desc2
                };

                // List.Find returns the first matching name or null, so a non-null result means at
                // least one edited column is in RepeatColumns. List.Contains compares the names
                // with the default string equality, which is ordinal and case-sensitive.
                if (aColumns.Find(a => RepeatColumns.Contains(a)) != null)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and true is returned, so the repeat check is
                // still requested rather than skipped.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return true;
            }
        }

        /// <summary>
        /// 更新重复标记
        /// </summary>
        /// <param name="aSource"></param>
        public static void UpdateRepeat(MIdea aSource)
        {
            try
            {
                // A null item is ignored and nothing is thrown.
                if (aSource != null)
                {
                    // The Repeat tag is built from Title, Desc1 and Desc2 together, so it has to
                    // be rebuilt whenever any one of the three changes.
                    aSource.Repeat = MyTools.GetRepeatTag(aSource.Title, aSource.Desc1, aSource.Desc2);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from GetRepeatTag are logged and swallowed, and Repeat keeps its
                // previous value.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region 本地规则验证

        /// <summary>
        /// ToValid
        /// </summary>
        /// <param name="aKey"></param>
        /// <param name="aItem"></param>
        /// <param name="aColumns"></param>
        /// <param name="aValidAll"></param>
        /// <returns></returns>
        public static List<ValidResult> ToValid(DBKey aKey, MIdea aItem, List<string> aColumns, bool aValidAll)
        {
            // Errors are gathered here from several worker threads. The list is returned even when
            // an exception interrupts the run, and then holds whatever was added before it.
            var ValidationResultList = new List<ValidResult>();

            try
            {
                // With the global switch at 1 no rule runs, and the empty list reads as "no
                // errors" to the caller.
                if (1 == EditorConfig.IgnoreValidate)
                {
                    return ValidationResultList;
                }

                // Null items and items tagged Delete are not checked and yield an empty list.
                if (aItem == null || aItem.Tag == ETagType.Delete)
                {
                    return ValidationResultList;
                }

                // When the caller names no columns, all seven text and URL columns are checked.
                // Otherwise only the listed ones are checked, and names the switch below does not
                // know are ignored.
                if (aColumns == null || aColumns.Count == 0)
                {
                    aColumns = new List<string>()
                    {
                        JW_Idea.Title,
                        JW_Idea.Desc1,
                        JW_Idea.Desc2,
                        JW_Idea.ShowUrl,
                        JW_Idea.VisitUrl,
                        JW_Idea.MobileVisitUrl,
                        JW_Idea.MobileShowUrl
                    };
                }

                var needBreak = false;//多线程不允许随便break

                // Each column is validated on its own worker. Each validator is passed only
                // aItem's field and, for URLs, aKey, so the results do not depend on each other.
                // The order of entries in the returned list is not fixed, however.
                Parallel.ForEach(aColumns, (column) =>
                {
                    ValidResult mValidationResult = null;

                    // Maps a column name to its validator. The four URL validators also receive
                    // aKey, while the three text validators receive only the value. An unknown
                    // name leaves mValidationResult null.
                    switch (column)
                    {
                        case JW_Idea.Title:

                            mValidationResult = IdeaTitleValidate.Validate(aItem.Title);

                            break;

                        case JW_Idea.Desc1:

                            mValidationResult = IdeaDesc1Validate.Validate(aItem.Desc1);

                            break;

                        case JW_Idea.Desc2:

                            mValidationResult = IdeaDesc2Validate.Validate(aItem.Desc2);

                            break;

                        case JW_Idea.VisitUrl:

                            mValidationResult = IdeaVisitURLValidate.Validate(aKey, aItem.VisitUrl);

                            break;

                        case JW_Idea.ShowUrl:

                            mValidationResult = IdeaShowURLValidate.Validate(aKey, aItem.ShowUrl);

                            break;

                        case JW_Idea.MobileVisitUrl:

                            mValidationResult = IdeaMobileVisitUrlValidate.Validate(aKey, aItem.MobileVisitUrl);

                            break;

                        case JW_Idea.MobileShowUrl:

                            mValidationResult = IdeaMobileShowUrlValidate.Validate(aKey, aItem.MobileShowUrl);

                            break;
                    }

                    // A column with no validator, or a validator that returned null, adds nothing.
                    if (mValidationResult == null)
                    {
                        return;
                    }

                    //报错信息==空，检查通过
                    if (mValidationResult.IsError == false)
                    {
                        // A passing result is dropped, so the list holds only failures.
                        return;
                    }

                    // List<T> is not thread-safe, so additions from parallel workers are
                    // serialized by locking on the list itself.
                    lock (ValidationResultList)
                    {
                        ValidationResultList.Add(mValidationResult);
                    }

                    //是否只要检查一个
                    if (!aValidAll)
                    {
                        needBreak = true;
                    }
                });
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside workers reach here wrapped in an AggregateException
                // from Parallel.ForEach and are only logged.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return ValidationResultList;
        }

        #endregion

        #region 同层规则校验

        /// <summary>
        /// 标题推广URL
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {
            //用新创词根表方式进行处理，这个方法将创想重复放在创词计划任务中统一处理
        }

        /// <summary>
        /// 同层规则校验
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aParentUuids"></param>
        public static void ConflictValid(DbConnection aConn, List<long> aParentUuids)
        {
            try
            {
                // No status rows are written when validation is switched off globally.
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }

                // Null or empty input writes nothing.
                if (aParentUuids == null || aParentUuids.Count == 0)
                {
                    return;
                }

                // Each ad group uuid is checked in turn on the same shared connection. Every
                // status row is written against the parent uuid, not the child item.
                Parallel.ForEach(aParentUuids, new ParallelOptions { MaxDegreeOfParallelism = 1 }, (uuid) =>
                {
                    //获取子节点中符合检查要求的项
                    var mItemList = GetConflictValidList(aConn, uuid);

                    //バラパラなし
                    if (mItemList == null || mItemList.Count == 0)
                    {
                        // A parent with no qualifying children gets Balance100003 under
                        // EValidParent.Idea and no further check. This return only ends the
                        // lambda, so the loop moves on to the next uuid.
                        InsertErrorStatus(aConn, uuid, EValidError.Balance100003, EValidParent.Idea);

                        return;
                    }

                    //加上区分标记，分为推广URL验证与创意均衡验证
                    EValidError eValidError = EValidError.Error;

                    // eValidParent starts as IdeaBalance and eValidError as Error. Error is the
                    // "nothing chosen yet" value that the 100003 and 100004 cases below test
                    // before overwriting it.
                    EValidParent eValidParent = EValidParent.IdeaBalance;

                    // Rebuilt for each child item inside the loop below.
                    List<ValidResult> errorValidResultList = null;


                    #region 推广URL/标题/描述1/描述2检查

                    // Four filters pick the children whose VisitUrl, Title, Desc1 or Desc2
                    // contains BConst.SymbolHalfCurly. Each field is tested on its own, so one
                    // item can appear in several lists.
                    var mPromotionUrlItemList = mItemList.Where(item => item.VisitUrl.Contains(BConst.SymbolHalfCurly)).ToList();

                    var mTitleItemList = mItemList.Where(item => item.Title.Contains(BConst.SymbolHalfCurly)).ToList();

                    var mDesc1ItemList = mItemList.Where(item => item.Desc1.Contains(BConst.SymbolHalfCurly)).ToList();

                    var mDesc2ItemList = mItemList.Where(item => item.Desc2.Contains(BConst.SymbolHalfCurly)).ToList();

                    // The parent is reclassified as IdeaPromotionUrl only when each of the four
                    // lists has exactly one entry. Example: with three children where one has the
                    // symbol in all four fields, the counts are 1,1,1,1 and the parent becomes
                    // IdeaPromotionUrl. If a second child also has it in its Title, the title
                    // count is 2 and the parent stays IdeaBalance.
                    if (mPromotionUrlItemList.Count == 1 &&
                        mTitleItemList.Count == 1 &&
                        mDesc1ItemList.Count == 1 &&
                        mDesc2ItemList.Count == 1)
                    {
                        //满足推广URL验证条件
                        eValidError = EValidError.Error;
                        // Only the parent kind changes here. eValidError is set to Error again, so
                        // the branch below that checks every child is taken, and its default
                        // status row is written under IdeaPromotionUrl.
                        eValidParent = EValidParent.IdeaPromotionUrl;
                    }

                    #endregion

                    // Error means no balance code has been chosen yet. Every child is then checked
                    // in list order until a deciding code is found.
                    if (eValidError == EValidError.Error)
                    {
                        #region Idea

                        foreach (var item in mItemList)
                        {
                            // Each child's results are built fresh. The URL pair check comes
                            // first, then the title, desc1 and desc2 balance checks are appended
                            // in that order, so index 0 below is the first failure in that order.
                            errorValidResultList = IdeaBalanceValidate.Validate(item.VisitUrl, item.ShowUrl);

                            errorValidResultList.AddRange(IdeaBalanceTitleValidate.Validate(item.Title));

                            errorValidResultList.AddRange(IdeaBalanceDesc1Validate.Validate(item.Desc1));

                            errorValidResultList.AddRange(IdeaBalanceDesc2Validate.Validate(item.Desc2));

                            // A child with no failures ends the whole lambda for this parent. The
                            // loop stops and no default status row is written for it.
                            if (errorValidResultList == null || errorValidResultList.Count == 0)
                            {
                                return;
                            }

                            // Only the first error code is used. It is mapped to an EValidError by
                            // searching EditorConfig.UseErrorCodeList, and a code not in that list
                            // makes FirstOrDefault yield the enum's default value.
                            var error = EditorConfig.UseErrorCodeList.FirstOrDefault(b => (long)b == errorValidResultList[0].ErrorCode);

                            // Codes are ranked. 100001 always replaces the current value, 100002
                            // replaces anything except 100001, and 100003 or 100004 only replace
                            // the initial Error. Example: children failing with 100003 and then
                            // 100002 give 100003 after the first child and 100002 after the
                            // second, which also ends the loop.
                            switch (error)
                            {
                                case EValidError.Balance100001:

                                    eValidError = EValidError.Balance100001;

                                    //同层规则校验与DLL申请函数取反前的检查
                                    var mIdea = GetByIndex(aConn, item.UUID);

                                    // The child is reloaded by uuid. If it is not found, this
                                    // return ends the lambda, and the parent gets no status row
                                    // from this pass.
                                    if (mIdea == null)
                                    {
                                        return;
                                    }

                                    // Both burst counts are taken from the same reloaded VisitUrl,
                                    // Title, Desc1 and Desc2.
                                    int showCount = GetShowURLBurstCount(mIdea.VisitUrl, mIdea.Title, mIdea.Desc1, mIdea.Desc2);

                                    int visitCount = GetVisitURLBurstCount(mIdea.VisitUrl, mIdea.Title, mIdea.Desc1, mIdea.Desc2);

                                    // An extra status row is written here only when the two counts
                                    // agree. If they differ, nothing is inserted here, and only
                                    // the default row after the loop records 100001.
                                    if (visitCount == showCount)
                                    {
                                        // Equal counts of 0 or 2 are recorded as Balance100005,
                                        // and any other equal count as 100001, both under
                                        // EValidParent.Idea. Example: show 2 and visit 2 give
                                        // 100005, show 1 and visit 1 give 100001, and show 1 with
                                        // visit 2 gives no row here.
                                        if (showCount == 0 || showCount == 2)
                                        {
                                            InsertErrorStatus(aConn, uuid, EValidError.Balance100005, EValidParent.Idea);
                                        }
                                        else
                                        {
                                            InsertErrorStatus(aConn, uuid, eValidError, EValidParent.Idea);
                                        }
                                    }

                                    break;

                                case EValidError.Balance100002:

                                    // A later 100002 never replaces an already chosen 100001.
                                    if (eValidError != EValidError.Balance100001)
                                    {
                                        eValidError = EValidError.Balance100002;
                                    }

                                    break;

                                case EValidError.Balance100003:

                                    // 100003 is kept only while nothing else has been chosen, so a
                                    // later 100001 or 100002 still overrides it, while the reverse
                                    // never happens.
                                    if (eValidError == EValidError.Error)
                                    {
                                        eValidError = EValidError.Balance100003;
                                    }

                                    break;

                                case EValidError.Balance100004:

                                    // Same rule as 100003: 100004 only replaces the initial Error
                                    // value.
                                    if (eValidError == EValidError.Error)
                                    {
                                        eValidError = EValidError.Balance100004;
                                    }

                                    break;
                            }

                            // 100001 and 100002 end the scan early. The chosen code is then
                            // written once as the parent's default status with eValidParent, even
                            // when 100001 already produced a row under EValidParent.Idea above.
                            if (eValidError == EValidError.Balance100001 || eValidError == EValidError.Balance100002)
                            {
                                break;
                            }
                        }

                        //插入默认标记
                        InsertErrorStatus(aConn, uuid, eValidError, eValidParent);

                        #endregion
                    }
                    else
                    {
                        #region 推广URL

                        // This branch checks only the first child whose VisitUrl contains the
                        // symbol, and only its URL pair, writing rows under IdeaPromotionUrl.
                        var item = mPromotionUrlItemList.FirstOrDefault();

                        if (item == null)
                        {
                            return;
                        }

                        // As in the loop above, an empty result writes no status row for this
                        // parent.
                        errorValidResultList = IdeaBalanceValidate.Validate(item.VisitUrl, item.ShowUrl);

                        if (errorValidResultList == null || errorValidResultList.Count == 0)
                        {
                            return;
                        }

                        // Same code lookup as above. Only 100001 and 100002 are handled here, and
                        // any other code leaves eValidError unchanged.
                        var error = EditorConfig.UseErrorCodeList.FirstOrDefault(b => (long)b == errorValidResultList[0].ErrorCode);

                        switch (error)
                        {
                            case EValidError.Balance100001:

                                eValidError = EValidError.Balance100001;

                                var mIdea = GetByIndex(aConn, item.UUID);

                                if (mIdea == null)
                                {
                                    return;
                                }

                                int showCount = GetShowURLBurstCount(mIdea.VisitUrl, mIdea.Title, mIdea.Desc1, mIdea.Desc2);

                                int visitCount = GetVisitURLBurstCount(mIdea.VisitUrl, mIdea.Title, mIdea.Desc1, mIdea.Desc2);

                                // Same equal-count rule as the loop above: 0 or 2 gives
                                // Balance100005, and any other equal count gives 100001, here
                                // under IdeaPromotionUrl.
                                if (visitCount == showCount)
                                {
                                    if (showCount == 0 || showCount == 2)
                                    {
                                        InsertErrorStatus(aConn, uuid, EValidError.Balance100005, EValidParent.IdeaPromotionUrl);
                                    }
                                    else
                                    {
                                        InsertErrorStatus(aConn, uuid, eValidError, EValidParent.IdeaPromotionUrl);
                                    }
                                }

                                break;

                            case EValidError.Balance100002:

                                if (eValidError != EValidError.Balance100001)
                                {
                                    eValidError = EValidError.Balance100002;
                                }

                                break;
                        }

                        // The default status row is written with whatever code was reached,
                        // including the initial value when the first error was neither 100001 nor
                        // 100002.
                        InsertErrorStatus(aConn, uuid, eValidError, eValidParent);

                        #endregion
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures inside workers arrive wrapped in AggregateException and are logged.
                // Rows already inserted on aConn are not undone here.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        #region 同表/跨表规则校验

        /// <summary>
        /// Title
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditTitle(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // One DBHelper and its transaction serve every row in this edit, and all workers share
            // _DBHelper.Conn. Each path below ends in Commit or Rollback, except the early cancel
            // return, and the finally block releases the writer.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            // Groups touched by the edit are collected here. They are published by
            // _TreeStatus.Commit only after the database commit.
            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // A task cancelled before it starts returns false without loading any row.
                if (aComm.IsCancel)
                {
                    return false;
                }

                #region 整理数据

                // Columns loaded for each row. All three text fields are selected, so the delegate
                // sees the row's current Title, Desc1 and Desc2.
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn {ColumnName = JW_Idea.UUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.GroupUUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Tag,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.LocalStatus,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Title,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Desc1,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Desc2,TableName =JW_Idea.TableName},
                };

                // Columns written back for each changed row: the new Title plus Tag, Repeat,
                // LocalStatus and LastUpdateTime. Repeat is listed because UpdateRepeat builds it
                // from Title together with Desc1 and Desc2.
                var _UpdateColumns = new string[]
                {
                    JW_Idea.Title,
                    JW_Idea.Tag,
                    JW_Idea.Repeat,
                    JW_Idea.LocalStatus,
                    JW_Idea.LastUpdateTime
                };

                // Recorded in each ClassPrevious and in the error model as the column under
                // validation.
                var ValidColumn = JW_Idea.Title;

                #endregion

                #region 验证规则

                //登录终端插入错误状态信息
                var _ErrorValid = IdeaTitleValidate.Validate(aData);

                // The new text is validated once, because every selected row receives the same
                // value. A failure becomes one LocalStatusModel holding column and code, which is
                // shared by every changed row through InsertTempAddItem. A pass leaves it null,
                // and the edit goes ahead in both cases.
                LocalStatusModel _ErrorModel = null;

                if (_ErrorValid.IsError)
                {
                    _ErrorModel = new LocalStatusModel();

                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ErrorValid.ErrorCode;
                }

                #endregion

                // Serves as a thread-safe set of touched GroupUUIDs, with key and value the same.
                // It feeds RepeatValid after the loops.
                var _ParentDic = new ConcurrentDictionary<long, long>();

                // One timestamp for the whole batch, so every row edited together gets the same
                // LastUpdateTime.
                var _UpdateTime = DateTime.Now;

                // The progress total counts every selected uuid, including rows later found
                // unchanged.
                var _TaskTotalCount = aSelectedUuid.Count;

                var _TaskCurrentCount = 0;

                // Shared stop flag. Cancel or any failed row sets it to false, and every worker
                // and the final check read it.
                bool _TaskResult = true;

                #region 每1000条一组，切分为10组。后执行每组10条的并行任务

                /* 说明：降低并行等待时间*/

                //每1000条一组，切分为10组
                var _AllGroups = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);

                // The uuids are split by SplitCollectionsByPer using EditorConfig.TaskCount. Both
                // the batches and the items inside each batch then run in parallel, all on the
                // same connection and transaction.
                Parallel.ForEach(_AllGroups, (_OnePerList) =>
               {
                   //10组里每组10条，进行多线程处理
                   Parallel.ForEach(_OnePerList, (_OneSelect) =>
                   {
                       //任务中断
                       if (_TaskResult == false)
                       {
                           // After a failure or cancel, items not yet started skip their work.
                           // Updates already running still finish.
                           return;
                       }

                       //用户主动中断
                       if (aComm.IsCancel)
                       {
                           // Cancel is turned into the shared failure flag, so other workers stop
                           // and the final check rolls the transaction back.
                           _TaskResult = false;

                           return;
                       }

                       //SQL流水线作业
                       var _PipLine = new SqlPipeLine<MIdea>(_SelectColumns, _DBHelper.Conn);

                       #region 更新数据

                       // UpdateModel runs the delegate on the loaded row. The delegate returns 0
                       // for an unchanged row and 1 for an updated one, and a negative result from
                       // UpdateModel fails the run.
                       var _UpdateResult = UpdateModel(_PipLine, _OneSelect, _UpdateColumns, null, null, null,

                         delegate (MIdea obj)
                         {
                             #region 更新前校验

                             // Rows that already hold the new text return 0. They count toward
                             // progress but get no write, no temp validation entry and no group
                             // mark.
                             if (aData == obj.Title)
                             {
                                 return 0;
                             }

                             #endregion

                             // Tells InsertTempAddItem which column was validated and which was
                             // edited; for a title edit both are Title.
                             var _Previous = new ClassPrevious()
                             {
                                 ValidColumn = ValidColumn,
                                 EditColumn = JW_Idea.Title
                             };

                             #region 更新后处理

                             // OnChanging receives the new value, a setter that puts it into
                             // Title, and a callback that stamps the shared update time.
                             OnChanging(_PipLine, obj, aData,
                                 (a, data) =>
                                 {
                                     a.Title = data;
                                 },
                                 (mdoel) =>
                                 {
                                     mdoel.LastUpdateTime = _UpdateTime;
                                 });

                             // ContainsKey followed by TryAdd can race between workers. A TryAdd
                             // that loses the race only means another worker already added the
                             // same key with the same value.
                             if (_ParentDic.ContainsKey(obj.GroupUUID) == false)
                             {
                                 _ParentDic.TryAdd(obj.GroupUUID, obj.GroupUUID);
                             }

                             #region 校验反射

                             // The temp validation entry carries _ErrorModel, which is null when
                             // the new title passed validation.
                             if (_Previous != null)
                             {
                                 //插入临时验证信息
                                 InsertTempAddItem(obj, _ErrorModel, _Previous);
                             }

                             #endregion

                             #endregion

                             #region 更新本地状态树

                             // Marks this row's group as holding edited Idea data. The mark is
                             // kept until _TreeStatus.Commit.
                             _TreeStatus.Add(EDataType.Idea, obj.GroupUUID);

                             #endregion

                             return 1;
                         });

                       // Both 0 and 1 count as success. The shared counter is advanced by
                       // reference through MyTools.CountIncrement before progress is reported.
                       if (_UpdateResult >= 0)
                       {
                           //进度条控制
                           MyTools.CountIncrement(ref _TaskCurrentCount);
                           aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                       }
                       else
                       {
                           // A failed row stops the run and rolls back at once. The final check
                           // then sees the flag, rolls back again and returns false.
                           _TaskResult = false;

                           _DBHelper.Rollback();
                           return;
                       }

                       #endregion
                   });

               });

                #region 检查

                // Runs after all rows are updated and before the cancel check, on the still-open
                // connection. It runs only when repeat checking is enabled and at least one row
                // changed.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)//标题的变化会影响AG下的分子分母特殊符号，
                {
                    //重复验证
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                #endregion

                #endregion

                #region 空任务终止

                // A cancel arriving after the loops, or any failed row, discards the whole edit.
                // No partial result is committed.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                #endregion

                // The database commit comes first, so the tree status below is only published for
                // changes that were stored.
                _DBHelper.Commit();

                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including an AggregateException from the parallel loops, rolls
                // back the transaction, is logged, and makes the method return false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // Runs on every exit path, including the early cancel return.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Desc1
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditDesc1(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // Same transaction, tree status and parallel layout as EditTitle. The differences are
            // a cross-table check for each row and no up-front validation of the new text.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // A cancelled task returns false before any row is loaded.
                if (aComm.IsCancel)
                {
                    return false;
                }

                #region 整理数据

                // Title is loaded because CheckUpdateDesc1 receives the row's current Title along
                // with the new Desc1.
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn {ColumnName = JW_Idea.UUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.GroupUUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Tag,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.LocalStatus,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Title,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Desc1,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Desc2,TableName =JW_Idea.TableName},
                };

                // Desc1 is the edited column here. Repeat is still written because UpdateRepeat
                // builds it from Desc1 as well.
                var _UpdateColumns = new string[]
                {
                    JW_Idea.Desc1,
                    JW_Idea.Tag,
                    JW_Idea.Repeat,
                    JW_Idea.LocalStatus,
                    JW_Idea.LastUpdateTime
                };

                #endregion

                // Collects touched GroupUUIDs for RepeatValid, as in EditTitle.
                var _ParentDic = new ConcurrentDictionary<long, long>();

                // Shared by every row and also passed to CheckUpdateDesc1.
                var _UpdateTime = DateTime.Now;

                var _TaskTotalCount = aSelectedUuid.Count;

                var _TaskCurrentCount = 0;

                // Shared stop flag, set false by cancel or by any delegate returning -1.
                bool _TaskResult = true;

                #region 每1000条一组，切分为10组。后执行每组10条的并行任务

                /* 说明：降低并行等待时间*/

                //每1000条一组，切分为10组
                var _AllGroups = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);

                // Same split by EditorConfig.TaskCount and the same nested parallel loops as
                // EditTitle.
                Parallel.ForEach(_AllGroups, (_OnePerList) =>
                {
                    //10组里每组10条，进行多线程处理
                    Parallel.ForEach(_OnePerList, (_OneSelect) =>
                    {
                        //任务中断
                        if (_TaskResult == false)
                        {
                            // Items not yet started are skipped once the run has failed or been
                            // cancelled.
                            return;
                        }

                        //用户主动中断
                        if (aComm.IsCancel)
                        {
                            // A user cancel becomes the shared failure flag, so the end of the
                            // method rolls back.
                            _TaskResult = false;

                            return;
                        }

                        //SQL流水线作业
                        var _PipLine = new SqlPipeLine<MIdea>(_SelectColumns, _DBHelper.Conn);

                        #region 更新数据

                        // Unlike the other edits, this delegate can return -1, which fails the
                        // whole run and rolls back every row.
                        var _UpdateResult = UpdateModel(_PipLine, _OneSelect, _UpdateColumns, null, null, null,

                            delegate (MIdea obj)
                            {
                                #region 更新前校验

                                // Unchanged rows return 0 before the cross-table check runs.
                                if (aData == obj.Desc1)
                                {
                                    return 0;
                                }

                                #endregion

                                #region 跨表更新检查与数据更新

                                // CheckUpdateDesc1 receives the open connection, the row's group,
                                // its current Title, the new Desc1 and the shared timestamp. It
                                // returns the ClassPrevious used for the temp validation entry.
                                var _Previous = CheckUpdateDesc1(_PipLine.Conn
                                    , obj.GroupUUID, obj.Title, aData, _UpdateTime);

                                // A null result from the cross-table check returns -1 and makes
                                // the run fail.
                                if (_Previous == null)
                                {
                                    return -1;
                                }

                                // The Title held in the returned ClassPrevious must pass
                                // CheckLengthValid. Since a single failing row rolls back the
                                // transaction, one row that fails here blocks the edit for every
                                // selected row.
                                if (CheckLengthValid(_Previous.Title) == false)
                                {
                                    return -1;
                                }

                                //当前项更新
                                _Previous.EditColumn = JW_Idea.Desc1;

                                #endregion

                                #region 更新后处理

                                // Stores the new Desc1 on the row and stamps the shared update
                                // time.
                                OnChanging(_PipLine, obj, aData,
                                    (a, data) =>
                                    {
                                        a.Desc1 = data;
                                    },
                                    (mdoel) =>
                                    {
                                        mdoel.LastUpdateTime = _UpdateTime;
                                    });

                                // Same race-tolerant set insert as in EditTitle.
                                if (_ParentDic.ContainsKey(obj.GroupUUID) == false)
                                {
                                    _ParentDic.TryAdd(obj.GroupUUID, obj.GroupUUID);
                                }

                                #region 校验反射

                                // InsertTempAddItem gets no error model here, unlike the Title and
                                // Desc2 edits. The ClassPrevious from CheckUpdateDesc1 now carries
                                // EditColumn set to Desc1.
                                if (_Previous != null)
                                {
                                    //插入临时验证信息
                                    InsertTempAddItem(obj, null, _Previous);
                                }

                                #endregion

                                #endregion

                                #region 更新本地状态树

                                // Marks the group for the tree status, published only after
                                // commit.
                                _TreeStatus.Add(EDataType.Idea, obj.GroupUUID);

                                #endregion

                                return 1;
                            });

                        // Rows returning 0 or 1 both advance progress.
                        if (_UpdateResult >= 0)
                        {
                            //进度条控制
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                        else
                        {
                            // A -1 from the delegate lands here. The run stops and the transaction
                            // is rolled back.
                            _TaskResult = false;

                            _DBHelper.Rollback();
                            return;
                        }

                        #endregion
                    });

                });

                #region 检查

                // Repeat check on the touched groups, as in EditTitle.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    //重复验证
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                #endregion

                #endregion

                #region 空任务终止

                // Any failure or cancel discards the whole batch.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                #endregion

                // Database first, then tree status, so the tree only reflects stored edits.
                _DBHelper.Commit();

                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions roll back, are logged, and make the method return false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released on every exit path.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// Desc2
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditDesc2(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // Mirrors EditTitle, with Desc2 as the edited and validated column and
            // IdeaDesc2Validate as the up-front check.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Cancelled before start returns false.
                if (aComm.IsCancel)
                {
                    return false;

                }

                #region 整理数据

                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn {ColumnName = JW_Idea.UUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.GroupUUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Tag,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.LocalStatus,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Title,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Desc1,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Desc2,TableName =JW_Idea.TableName},
                };

                // Repeat is written because UpdateRepeat builds it from Desc2 as well.
                var _UpdateColumns = new string[]
                {
                    JW_Idea.Desc2,
                    JW_Idea.Tag,
                    JW_Idea.Repeat,
                    JW_Idea.LocalStatus,
                    JW_Idea.LastUpdateTime
                };

                // Used both in ClassPrevious and in the shared error model.
                var ValidColumn = JW_Idea.Desc2;

                #endregion

                #region 验证规则

                //登录终端插入错误状态信息
                var _ErrorValid = IdeaDesc2Validate.Validate(aData);

                // The new text is validated once for all rows. On failure one error model with
                // column and code is shared by every changed row. A failure does not stop the
                // edit.
                LocalStatusModel _ErrorModel = null;

                if (_ErrorValid.IsError)
                {
                    _ErrorModel = new LocalStatusModel();

                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ErrorValid.ErrorCode;
                }

                #endregion

                // Touched groups for RepeatValid.
                var _ParentDic = new ConcurrentDictionary<long, long>();

                var _UpdateTime = DateTime.Now;

                var _TaskTotalCount = aSelectedUuid.Count;

                var _TaskCurrentCount = 0;

                // Shared stop flag for all workers.
                bool _TaskResult = true;

                #region 每1000条一组，切分为10组。后执行每组10条的并行任务

                /* 说明：降低并行等待时间*/

                //每1000条一组，切分为10组
                var _AllGroups = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);

                // Same batching and nested parallel loops as EditTitle.
                Parallel.ForEach(_AllGroups, (_OnePerList) =>
                {
                    //10组里每组10条，进行多线程处理
                    Parallel.ForEach(_OnePerList, (_OneSelect) =>
                    {
                        //任务中断
                        if (_TaskResult == false)
                        {
                            // Skips rows once the run has failed or been cancelled.
                            return;
                        }

                        //用户主动中断
                        if (aComm.IsCancel)
                        {
                            // Cancel is turned into the failure flag.
                            _TaskResult = false;

                            return;
                        }

                        //SQL流水线作业
                        var _PipLine = new SqlPipeLine<MIdea>(_SelectColumns, _DBHelper.Conn);

                        #region 更新数据

                        // The delegate returns 0 for unchanged rows and 1 for updated ones.
                        var _UpdateResult = UpdateModel(_PipLine, _OneSelect, _UpdateColumns, null, null, null,

                            delegate (MIdea obj)
                            {
                                #region 更新前校验

                                // A row already holding this Desc2 gets no write, no temp entry
                                // and no group mark.
                                if (aData == obj.Desc2)
                                {
                                    return 0;
                                }

                                #endregion

                                // Validated and edited column are both Desc2.
                                var _Previous = new ClassPrevious()
                                {
                                    ValidColumn = ValidColumn,
                                    EditColumn = JW_Idea.Desc2
                                };

                                #region 更新后处理

                                // Sets Desc2 and stamps the shared time.
                                OnChanging(_PipLine, obj, aData,
                                    (a, data) =>
                                    {
                                        a.Desc2 = data;
                                    },
                                    (mdoel) =>
                                    {
                                        mdoel.LastUpdateTime = _UpdateTime;
                                    });

                                if (_ParentDic.ContainsKey(obj.GroupUUID) == false)
                                {
                                    _ParentDic.TryAdd(obj.GroupUUID, obj.GroupUUID);
                                }

                                #region 校验反射

                                // The temp validation entry carries the shared error model, null
                                // when the new text passed.
                                if (_Previous != null)
                                {
                                    //插入临时验证信息
                                    InsertTempAddItem(obj, _ErrorModel, _Previous);
                                }

                                #endregion

                                #endregion

                                #region 更新本地状态树

                                // Group mark for the tree status.
                                _TreeStatus.Add(EDataType.Idea, obj.GroupUUID);

                                #endregion

                                return 1;
                            });

                        // 0 and 1 both advance progress.
                        if (_UpdateResult >= 0)
                        {
                            //进度条控制
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                        else
                        {
                            // A failing row stops the run and rolls back immediately.
                            _TaskResult = false;

                            _DBHelper.Rollback();
                            return;
                        }

                        #endregion
                    });

                });

                #region 检查

                // Repeat check over touched groups when enabled and non-empty.
                if (EditorConfig.IgnoreRepeatCheck == 0 && _ParentDic.Count > 0)
                {
                    //重复验证
                    RepeatValid(_DBHelper.Conn, _ParentDic.Keys.ToList());
                }

                #endregion

                #endregion

                #region 空任务终止

                // Cancel or failure rolls back and returns false.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                #endregion

                // Database commit precedes the tree status commit.
                _DBHelper.Commit();

                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions roll back, are logged, and make the method return false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released on every exit path.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 访问URL
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditVisitUrl(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // Follows the EditTitle pattern but collects no touched groups and never calls
            // RepeatValid. VisitUrl is not an input of GetRepeatTag, and Repeat is not among the
            // written columns.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Cancelled before start returns false.
                if (aComm.IsCancel)
                {
                    return false;

                }

                #region 整理数据

                // Only the key, group, Tag and LocalStatus are selected; no text fields are
                // loaded.
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn {ColumnName = JW_Idea.UUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.GroupUUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Tag,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.LocalStatus,TableName =JW_Idea.TableName},
                };

                // Written columns: the new VisitUrl plus Tag, LocalStatus and LastUpdateTime,
                // without Repeat.
                var _UpdateColumns = new string[]
                {
                    JW_Idea.VisitUrl,
                    JW_Idea.Tag,
                    JW_Idea.LocalStatus,
                    JW_Idea.LastUpdateTime
                };

                // Recorded in ClassPrevious and in the error model.
                var ValidColumn = JW_Idea.VisitUrl;

                #endregion

                #region 验证规则

                //登录终端插入错误状态信息
                var _ErrorValid = IdeaVisitURLValidate.Validate(aKey, aData);

                // The URL validator takes aKey as well as the value and runs once for all rows. A
                // failure is shared by every changed row through the error model and does not stop
                // the edit.
                LocalStatusModel _ErrorModel = null;

                if (_ErrorValid.IsError)
                {
                    _ErrorModel = new LocalStatusModel();

                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ErrorValid.ErrorCode;
                }

                #endregion

                // One timestamp for every row in the batch.
                var _UpdateTime = DateTime.Now;

                var _TaskTotalCount = aSelectedUuid.Count;

                var _TaskCurrentCount = 0;

                // Shared stop flag, set by cancel or by a failing row.
                bool _TaskResult = true;

                #region 每1000条一组，切分为10组。后执行每组10条的并行任务

                /* 说明：降低并行等待时间*/

                //每1000条一组，切分为10组
                var _AllGroups = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);

                // Same batching and nested parallel loops as EditTitle.
                Parallel.ForEach(_AllGroups, (_OnePerList) =>
                {
                    //10组里每组10条，进行多线程处理
                    Parallel.ForEach(_OnePerList, (_OneSelect) =>
                    {
                        //任务中断
                        if (_TaskResult == false)
                        {
                            // Skips rows once the run has failed.
                            return;
                        }

                        //用户主动中断
                        if (aComm.IsCancel)
                        {
                            // Cancel is turned into the failure flag.
                            _TaskResult = false;

                            return;
                        }

                        //SQL流水线作业
                        var _PipLine = new SqlPipeLine<MIdea>(_SelectColumns, _DBHelper.Conn);

                        #region 更新数据

                        // The delegate returns 0 for unchanged rows and 1 for updated ones.
                        var _UpdateResult = UpdateModel(_PipLine, _OneSelect, _UpdateColumns, null, null, null,

                            delegate (MIdea obj)
                            {
                                #region 更新前校验

                                // Rows whose VisitUrl already equals the new value return 0 and
                                // are left as they are.
                                if (aData == obj.VisitUrl)
                                {
                                    return 0;
                                }

                                #endregion

                                // Unlike the text edits, the ClassPrevious also carries the row's
                                // group as AdGroupId.
                                var _Previous = new ClassPrevious()
                                {
                                    ValidColumn = ValidColumn,
                                    EditColumn = JW_Idea.VisitUrl,
                                    AdGroupId = obj.GroupUUID
                                };

                                #region 更新后处理

                                // Sets VisitUrl and stamps the shared time.
                                OnChanging(_PipLine, obj, aData,
                                    (a, data) =>
                                    {
                                        a.VisitUrl = data;
                                    },
                                    (mdoel) =>
                                    {
                                        mdoel.LastUpdateTime = _UpdateTime;
                                    });

                                #region 校验反射

                                // The temp validation entry carries the shared error model, null
                                // when the URL passed.
                                if (_Previous != null)
                                {
                                    //插入临时验证信息
                                    InsertTempAddItem(obj, _ErrorModel, _Previous);
                                }

                                #endregion

                                #endregion

                                #region 更新本地状态树

                                // Group mark for the tree status, held until commit.
                                _TreeStatus.Add(EDataType.Idea, obj.GroupUUID);

                                #endregion

                                return 1;
                            });

                        // 0 and 1 both advance progress.
                        if (_UpdateResult >= 0)
                        {
                            //进度条控制
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                        else
                        {
                            // A failing row stops the run and rolls back immediately.
                            _TaskResult = false;

                            _DBHelper.Rollback();
                            return;
                        }

                        #endregion
                    });

                });

                #endregion

                #region 空任务终止

                // Cancel or failure rolls back and returns false; nothing is committed.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                #endregion

                // Database commit precedes the tree status commit.
                _DBHelper.Commit();

                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions roll back, are logged, and make the method return false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released on every exit path.
                _DBHelper.ReleaseWriter();
            }
        }

        /// <summary>
        /// 展示URL
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aKey"></param>
        /// <param name="aSelectedUuid"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        public static bool EditShowUrl(TaskCommand aComm, DBKey aKey, List<long> aSelectedUuid, string aData)
        {
            // Same flow as EditVisitUrl, applied to ShowUrl with IdeaShowURLValidate. No groups
            // are collected and RepeatValid is not called.
            var _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();

            var _TreeStatus = new TreeEditStatusFactory(aKey);

            try
            {
                // Cancelled before start returns false.
                if (aComm.IsCancel)
                {
                    return false;

                }

                #region 整理数据

                // Only the key, group, Tag and LocalStatus are selected.
                var _SelectColumns = new SqlColumn[]
                {
                    new SqlColumn {ColumnName = JW_Idea.UUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.GroupUUID,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.Tag,TableName =JW_Idea.TableName},
                    new SqlColumn {ColumnName = JW_Idea.LocalStatus,TableName =JW_Idea.TableName},
                };

                // Written columns: the new ShowUrl plus Tag, LocalStatus and LastUpdateTime,
                // without Repeat.
                var _UpdateColumns = new string[]
                {
                    JW_Idea.ShowUrl,
                    JW_Idea.Tag,
                    JW_Idea.LocalStatus,
                    JW_Idea.LastUpdateTime
                };

                // Recorded in ClassPrevious and in the error model.
                var ValidColumn = JW_Idea.ShowUrl;

                #endregion

                #region 验证规则

                //登录终端插入错误状态信息
                var _ErrorValid = IdeaShowURLValidate.Validate(aKey, aData);

                // The URL is validated once with aKey. A failure is shared by every changed row
                // and does not stop the edit.
                LocalStatusModel _ErrorModel = null;

                if (_ErrorValid.IsError)
                {
                    _ErrorModel = new LocalStatusModel();

                    _ErrorModel.ColumnName = ValidColumn;
                    _ErrorModel.ErrorCode = _ErrorValid.ErrorCode;
                }

                #endregion

                // One timestamp for the whole batch.
                var _UpdateTime = DateTime.Now;

                var _TaskTotalCount = aSelectedUuid.Count;

                var _TaskCurrentCount = 0;

                // Shared stop flag.
                bool _TaskResult = true;

                #region 每1000条一组，切分为10组。后执行每组10条的并行任务

                /* 说明：降低并行等待时间*/

                //每1000条一组，切分为10组
                var _AllGroups = TaskSplitHelper<long>.SplitCollectionsByPer(aSelectedUuid, EditorConfig.TaskCount);

                // Same batching and nested parallel loops as EditTitle.
                Parallel.ForEach(_AllGroups, (_OnePerList) =>
                {
                    //10组里每组10条，进行多线程处理
                    Parallel.ForEach(_OnePerList, (_OneSelect) =>
                    {
                        //任务中断
                        if (_TaskResult == false)
                        {
                            // Skips rows once the run has failed.
                            return;
                        }

                        //用户主动中断
                        if (aComm.IsCancel)
                        {
                            // Cancel is turned into the failure flag.
                            _TaskResult = false;

                            return;
                        }

                        //SQL流水线作业
                        var _PipLine = new SqlPipeLine<MIdea>(_SelectColumns, _DBHelper.Conn);

                        #region 更新数据

                        // The delegate returns 0 for unchanged rows and 1 for updated ones.
                        var _UpdateResult = UpdateModel(_PipLine, _OneSelect, _UpdateColumns, null, null, null,

                            delegate (MIdea obj)
                            {
                                #region 更新前校验

                                // Rows already holding this ShowUrl return 0 and are left as they
                                // are.
                                if (aData == obj.ShowUrl)
                                {
                                    return 0;
                                }

                                #endregion

                                // The row's group is passed as AdGroupId, as in EditVisitUrl.
                                var _Previous = new ClassPrevious()
                                {
                                    ValidColumn = ValidColumn,
                                    EditColumn = JW_Idea.ShowUrl,
                                    AdGroupId = obj.GroupUUID,
                                };

                                #region 更新后处理

                                // Sets ShowUrl and stamps the shared time.
                                OnChanging(_PipLine, obj, aData,
                                    (a, data) =>
                                    {
                                        a.ShowUrl = data;
                                    },
                                    (mdoel) =>
                                    {
                                        mdoel.LastUpdateTime = _UpdateTime;
                                    });

                                #region 校验反射

                                // The temp validation entry carries the shared error model.
                                if (_Previous != null)
                                {
                                    //插入临时验证信息
                                    InsertTempAddItem(obj, _ErrorModel, _Previous);
                                }

                                #endregion

                                #endregion

                                #region 更新本地状态树

                                // Group mark for the tree status.
                                _TreeStatus.Add(EDataType.Idea, obj.GroupUUID);

                                #endregion

                                return 1;
                            });

                        // 0 and 1 both advance progress.
                        if (_UpdateResult >= 0)
                        {
                            //进度条控制
                            MyTools.CountIncrement(ref _TaskCurrentCount);
                            aComm.ReportValue(_TaskCurrentCount, _TaskTotalCount, null);
                        }
                        else
                        {
                            // A failing row stops the run and rolls back immediately.
                            _TaskResult = false;

                            _DBHelper.Rollback();
                            return;
                        }

                        #endregion
                    });

                });

                #endregion

                #region 空任务终止

                // Cancel or failure rolls back and returns false.
                if (aComm.IsCancel || _TaskResult == false)
                {
                    _DBHelper.Rollback();
                    return false;
                }

                #endregion

                // Database commit precedes the tree status commit.
                _DBHelper.Commit();

                _TreeStatus.Commit();

                return true;
            }
            catch (Exception ex)
            {
                // Exceptions roll back, are logged, and make the method return false.
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            finally
            {
                // The writer is released on every exit path.
                _DBHelper.ReleaseWriter();
            }
        }

        #endregion
    }
}
