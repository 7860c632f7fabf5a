/*
 * Turns locally edited plans and groups into upload requests for the remote API and reports the
 * outcome for each item. For a plan, BuildPlanUpdate compares each edited field with its Bak copy.
 * It fills only the changed fields of an update request and appends a before/after change record
 * to the plan. It shares scheduleCache and negativeWordCache across calls, keyed by the raw stored
 * strings. For groups, the single and batch create, update and delete methods build a request and
 * call GroupService with authHeader. They sort each group into success or failure entries of an
 * UploadDataResult through AddSuccessItem and AddFailureItem, and queue successes to csvLogHelper.
 * Each method catches and logs its own exceptions; the plan builder then returns null, and the
 * group methods return whatever result was collected.
 */
using System.Collections.Concurrent;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.QH360API.Common;
using static Pro.QH360API.Common.APICommon;
using GroupRequest = Pro.QH360API.Model.Request.GroupRequest;
using Pro.QH360API.Model.Request.CampaignRequest;
using GroupResponse = Pro.QH360API.Model.Response.GroupResponse;
using Pro.QH360API.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using MPlan = Editor.Domain.EditorDB.MPlan;
using Pro.Common;
using Editor.Domain.CommEnum;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadServiceData
    {
        /// <summary>
        /// 更新计划
        /// </summary>
        /// <param name="plan"></param>
        /// <returns></returns>
        private UpdateType BuildPlanUpdate(MPlan plan)
        {
            // A null plan yields no request. Callers also get null when any step below throws, so
            // null means there is nothing to send.
            if (plan == null)
            {
                return null;
            }

            try
            {
                UpdateType obj = new UpdateType();
                // The ID is set on every request that reaches this point. Each block below sets a
                // field only when it differs from its Bak copy, so an unchanged plan produces a
                // request carrying just the ID.
                obj.id = plan.ID;

                //2.	预算（非百度、搜狗）
                if (plan.Budget != plan.BudgetBak)
                {
                    obj.budget = plan.Budget;
                    // Every changed field also appends a ModfColumn to plan.Modfs. Entries added
                    // before a later step throws stay on the plan even though the method then
                    // returns null.
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = plan.BudgetBak.ToString(), ColumnAfter = plan.Budget.ToString(), Column = ResourceCommon.STR_ModfColumn_Budget });
                }
                //名称
                if (plan.Name != plan.NameBak)
                {
                    obj.name = plan.Name;
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = plan.NameBak, ColumnAfter = plan.Name, Column = ResourceCommon.STR_ModfColumn_Name });
                }
                //4.	移动出价比例（非百度、搜狗）
                if (plan.PriceRatio != plan.PriceRatioBak)
                {
                    obj.mobilePriceRate = plan.PriceRatio;
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = plan.PriceRatioBak.ToString(), ColumnAfter = plan.PriceRatio.ToString(), Column = ResourceCommon.STR_ModfColumn_PriceRatio });
                }
                //6.	是否关键词匹配（非AdWords）
                if (plan.SearchIntention != plan.SearchIntentionBak)
                {
                    // The request gets the value converted by GetSearchIntention, while the change
                    // record uses the readable descriptions of the old and new values.
                    obj.searchIntention = GetSearchIntention(plan.SearchIntention);
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = GetSearchIntentionDes(plan.SearchIntentionBak), ColumnAfter = GetSearchIntentionDes(plan.SearchIntention)
                        , Column = ResourceCommon.STR_ModfColumn_SearchIntention });
                }
                //7.	是否精确匹配（非AdWords）
                if (plan.Precise != plan.PreciseBak)
                {
                    obj.isPrecise = (int)plan.Precise;
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = GetPreciseDes(plan.PreciseBak), ColumnAfter = GetPreciseDes(plan.Precise), Column = ResourceCommon.STR_ModfColumn_Precise });
                }
                //8.	开始日期
                if (!plan.StartDate.Date.Equals(plan.StartDateBak.Date))
                {
                    // Only the calendar date is compared, so an edit that changes just the time of
                    // day is not sent. The record reuses the already formatted new value, so both
                    // sides use MyTools.FormatData.
                    obj.startDate = plan.StartDate.ToString(MyTools.FormatData);
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = plan.StartDateBak.ToString(MyTools.FormatData), ColumnAfter = obj.startDate, Column = ResourceCommon.STR_ModfColumn_StartDate });
                }
                //9.	结束日期
                if (!plan.EndDate.Date.Equals(plan.EndDateBak.Date))
                {
                    obj.endDate = plan.EndDate.ToString(MyTools.FormatData);
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = plan.EndDateBak.ToString(MyTools.FormatData), ColumnAfter = obj.endDate, Column = ResourceCommon.STR_ModfColumn_EndDate });
                }
                //10.	地域
                if (plan.Regions != plan.RegionsBak)
                {
                    // STR_NonCharacter is sent as an empty string. The record maps both old and
                    // new values the same way before RegionNames turns them into display text.
                    obj.region = plan.Regions == ResourceCommon.STR_NonCharacter ? string.Empty : plan.Regions;
                    plan.Modfs.Add(new ModfColumn()
                    {
                        ColumnBefore = RegionNames(plan.RegionsBak == ResourceCommon.STR_NonCharacter ? string.Empty : plan.RegionsBak),
                        ColumnAfter = RegionNames(plan.Regions == ResourceCommon.STR_NonCharacter ? string.Empty : plan.Regions), Column = ResourceCommon.STR_ModfColumn_Region
                    });
                }
                //11.	计划推广状态
                if (plan.Pause != plan.PauseBak)
                {
                    obj.status = GetPause(plan.Pause);
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = GetPauseDes(plan.PauseBak), ColumnAfter = GetPauseDes(plan.Pause), Column = ResourceCommon.STR_ModfColumn_Status });
                }
                //12.	计划时段
                if (plan.Schedule != plan.ScheduleBak)
                {
                    // An empty schedule is not sent as empty. It is replaced by the list parsed
                    // from the STR_J_000_24 resource.
                    if (string.IsNullOrEmpty(plan.Schedule))
                    {
                        obj.schedule = JsonHelper.Deserialize<List<ScheduleType>>(ResourceCommon.STR_J_000_24);
                    }
                    else
                    {
                        // scheduleCache is keyed by the raw schedule JSON, so plans with identical
                        // schedule text reuse the parsed list instead of parsing it again.
                        if (scheduleCache.ContainsKey(plan.Schedule))
                        {
                            obj.schedule = scheduleCache[plan.Schedule];
                        }
                        else
                        {
                            var schedules_ = JsonHelper.Deserialize<List<ScheduleType>>(plan.Schedule);
                            scheduleCache[plan.Schedule] = schedules_;
                            obj.schedule = schedules_;
                        }
                    }
                    // The record describes the raw stored strings, not the parsed list sent to the
                    // API.
                    plan.Modfs.Add(new ModfColumn()
                    { ColumnBefore = DescribeSchedule(plan.ScheduleBak), ColumnAfter = DescribeSchedule(plan.Schedule), Column = ResourceCommon.STR_ModfColumn_Schedule });
                }
                //13.	全部否定关键词
                if (plan.Negative != plan.NegativeBak || plan.ExactNegative != plan.ExactNegativeBak)
                {
                    // A change to either negative list rebuilds negativeWords as a whole, so both
                    // the exact and phrase lists are sent. The unchanged list is still resolved
                    // and can get its own record with equal before and after text.
                    obj.negativeWords = new NegativeWordsType();
                    // An empty exact list sends an empty list, clearing the exact negatives. The
                    // record lists the old words, resolved from their stored IDs, with an empty
                    // after value.
                    if (string.IsNullOrEmpty(plan.ExactNegative))
                    {
                        obj.negativeWords.exact = new List<string>();
                        List<string> exactList = new List<string>();
                        var indexs = JsonHelper.Deserialize<List<long>>(plan.ExactNegativeBak);
                        foreach (var item in indexs)
                        {
                            // Each stored long is looked up as a word for this dbKey. IDs that
                            // resolve to null or empty are dropped, so the word list can be
                            // shorter than the ID list.
                            var word = NegativeWordFactory.GetNegativeWord(dbKey, item);
                            if (!string.IsNullOrEmpty(word))
                            {
                                exactList.Add(word);
                            }
                        }
                        plan.Modfs.Add(new ModfColumn()
                        { ColumnBefore = string.Join(ResourceCommon.STR_ModfColumn_Negative_Split, exactList), ColumnAfter = string.Empty, Column = ResourceCommon.STR_ModfColumn_Exact_Negative });

                    }
                    //缓存
                    else if (negativeWordCache.ContainsKey(plan.ExactNegative))
                    {
                        // On a cache hit the cached list is reused, and no change record is
                        // written for the exact negatives.
                        obj.negativeWords.exact = negativeWordCache[plan.ExactNegative];
                    }
                    else
                    {
                        List<string> exactList = new List<string>();
                        var indexs = JsonHelper.Deserialize<List<long>>(plan.ExactNegative);
                        foreach (var index in indexs)
                        {
                            var word = NegativeWordFactory.GetNegativeWord(dbKey, index);
                            if (!string.IsNullOrEmpty(word))
                            {
                                exactList.Add(word);
                            }
                        }
                        // The resolved list is cached under the raw ID string for later plans with
                        // the same text. The backup IDs are then resolved separately, without
                        // caching, only to build the record.
                        negativeWordCache[plan.ExactNegative] = exactList;
                        obj.negativeWords.exact = exactList;

                        List<string> exactListBak = new List<string>();
                        var indexsBak = JsonHelper.Deserialize<List<long>>(plan.ExactNegativeBak);
                        foreach (var item in indexsBak)
                        {
                            var word = NegativeWordFactory.GetNegativeWord(dbKey, item);
                            if (!string.IsNullOrEmpty(word))
                            {
                                exactListBak.Add(word);
                            }
                        }
                        plan.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = string.Join(ResourceCommon.STR_ModfColumn_Negative_Split, exactListBak),
                            ColumnAfter = string.Join(ResourceCommon.STR_ModfColumn_Negative_Split, exactList), Column = ResourceCommon.STR_ModfColumn_Exact_Negative
                        });
                    }

                    // Phrase negatives follow the same three cases as exact ones. Empty sends an
                    // empty list and records the old words, a cache hit reuses the list without a
                    // record, and otherwise the words are resolved, cached and recorded.
                    if (string.IsNullOrEmpty(plan.Negative))
                    {
                        obj.negativeWords.phrase = new List<string>();
                        List<string> wordlist = new List<string>();
                        var indexsBak = JsonHelper.Deserialize<List<long>>(plan.NegativeBak);
                        foreach (var item in indexsBak)
                        {
                            var word = NegativeWordFactory.GetNegativeWord(dbKey, item);
                            if (!string.IsNullOrEmpty(word))
                            {
                                wordlist.Add(word);
                            }
                        }
                        plan.Modfs.Add(new ModfColumn()
                        { ColumnBefore = string.Join(ResourceCommon.STR_ModfColumn_Negative_Split, wordlist), ColumnAfter = string.Empty, Column = ResourceCommon.STR_ModfColumn_Negative });
                    }
                    else if (negativeWordCache.ContainsKey(plan.Negative))
                    {
                        obj.negativeWords.phrase = negativeWordCache[plan.Negative];
                    }
                    else
                    {
                        List<string> wordlist = new List<string>();
                        var indexs = JsonHelper.Deserialize<List<long>>(plan.Negative);
                        foreach (var index in indexs)
                        {
                            var word = NegativeWordFactory.GetNegativeWord(dbKey, index);
                            if (!string.IsNullOrEmpty(word))
                            {
                                wordlist.Add(word);
                            }
                        }
                        negativeWordCache[plan.Negative] = wordlist;
                        obj.negativeWords.phrase = wordlist;

                        List<string> wordlistbak = new List<string>();
                        var indexsBak = JsonHelper.Deserialize<List<long>>(plan.NegativeBak);
                        foreach (var item in indexsBak)
                        {
                            var word = NegativeWordFactory.GetNegativeWord(dbKey, item);
                            if (!string.IsNullOrEmpty(word))
                            {
                                wordlistbak.Add(word);
                            }
                        }

                        plan.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = string.Join(ResourceCommon.STR_ModfColumn_Negative_Split, wordlistbak),
                            ColumnAfter = string.Join(ResourceCommon.STR_ModfColumn_Negative_Split, wordlist), Column = ResourceCommon.STR_ModfColumn_Negative
                        });
                    }
                }

                // The returned request may hold only the ID. The caller decides whether such a
                // request is worth sending.
                return obj;
            }
            catch (Exception ex)
            {
                // Any failure, including unparsable schedule or negative-word JSON, is logged here
                // and turns into a null return.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return null;
        }

        internal UploadDataResult UploadGroupCreate(MGroup value)
        {
            // The result collects one entry per group. It is returned even when an exception stops
            // the work, in which case it may be empty.
            UploadDataResult result = new UploadDataResult(EUploadDataType.Group);
            try
            {
                APIResult apiResult = new APIResult();
                GroupService _groupService = new GroupService(authHeader);
                var data = value;
                GroupRequest.AddType item = BuildAddGroupRequest(data);
                GroupResponse.AddType replydata = null;

                // A null request from BuildAddGroupRequest skips the API call and is treated as a
                // failure with no failure item.
                if (item != null)
                {
                    apiResult = _groupService.add(item, out replydata);
                }
                else
                {
                    apiResult.Status = ResultStatus.Failure;
                }

                if (apiResult.Status == ResultStatus.Success)
                {
                    // The server-assigned ID is written back into the group before it is reported
                    // and logged, so both the result and the CSV log carry the new ID.
                    data.ID = replydata.id;
                    AddSuccessItem(ref result, data.UUID, data.ID, value.PlanUUID, value.PlanID, -1, -1);
                    csvLogHelper.AddWriteTask(data, EUploadDataType.Group, ETagType.Add);
                }
                else
                {
                    // Only the first reported failure is attached. A null or empty Failures list
                    // gives a failure entry without detail.
                    FailureItem failure = null;
                    if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                    {
                        failure = apiResult.Failures[0];
                    }
                    AddFailureItem(ref result, data.UUID, data.Name, failure);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return result;
        }

        internal UploadDataResult UploadGroupDelete(MGroup value)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Group);
            try
            {
                APIResult apiResult = new APIResult();
                GroupService _groupService = new GroupService(authHeader);
                var data = value;
                GroupResponse.DeleteByIdType replydata = null;

                if (data != null)
                {
                    // Deletion sends only the group's ID, and nothing is read from replydata
                    // afterwards.
                    apiResult = _groupService.deleteById(data.ID, out replydata);
                }
                else
                {
                    apiResult.Status = ResultStatus.Failure;
                }

                if (apiResult.Status == ResultStatus.Success)
                {
                    AddSuccessItem(ref result, data.UUID, data.ID, value.PlanUUID, value.PlanID, -1, -1);
                    csvLogHelper.AddWriteTask(data, EUploadDataType.Group, ETagType.Delete);
                }
                else
                {
                    FailureItem failure = null;
                    if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                    {
                        failure = apiResult.Failures[0];
                    }
                    AddFailureItem(ref result, data.UUID, data.Name, failure);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return result;
        }

        internal UploadDataResult UploadGroupUpdate(MGroup value)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Group);
            try
            {
                APIResult apiResult = new APIResult();
                GroupService _groupService = new GroupService(authHeader);
                var data = value;
                GroupRequest.UpdateType item = BuildUpdateGroupRequest(data);
                GroupResponse.UpdateType replydata = null;

                if (item != null)
                {
                    apiResult = _groupService.update(item, out replydata);
                }
                else
                {
                    apiResult.Status = ResultStatus.Failure;
                }

                // Unlike create and delete, PartialSuccess counts as success here, so the group is
                // reported and logged as updated.
                if (apiResult.Status == ResultStatus.Success || apiResult.Status == ResultStatus.PartialSuccess)
                {
                    AddSuccessItem(ref result, data.UUID, data.ID, value.PlanUUID, value.PlanID, -1, -1);
                    csvLogHelper.AddWriteTask(data, EUploadDataType.Group, ETagType.Update);
                }
                else
                {
                    FailureItem failure = null;
                    if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                    {
                        failure = apiResult.Failures[0];
                    }
                    AddFailureItem(ref result, data.UUID, data.Name, failure);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return result;
        }
        /// <summary>
        /// 上传批量修改动作
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        internal UploadDataResult BatchUploadGroupUpdate(List<MGroup> values)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Group);
            try
            {
                APIResult apiResult = new APIResult();
                GroupService _groupService = new GroupService(authHeader);
                var datas = values;
                //防止某个元素无法解析，不能上传所有计划
                var actionkeys = new ConcurrentDictionary<long, MGroup>();
                foreach (MGroup item in datas)
                {
                    actionkeys[item.ID] = item;
                }

                // Requests are matched back to groups by ID further down, so a group without a
                // request is reported as a failure rather than blocking the others.
                List<GroupRequest.UpdateType> items = BuildUpdateGroupRequests(datas);
                if (items != null && items.Count > 0)
                {
                    GroupResponse.BatchUpdateType data = null;
                    // The call receives OnlineConfig.UploadTryTime. The outcome below is decided
                    // by the returned data and the failure list, not by apiResult.Status.
                    apiResult = _groupService.batchUpdate(items, out data, OnlineConfig.UploadTryTime);
                    // No affected records means total failure, and every group, whether sent or
                    // not, gets the same first failure item.
                    if (data == null || data.affectedRecords == null || data.affectedRecords.Count == 0)
                    {
                        FailureItem failure = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failure = apiResult.Failures[0];
                        }

                        foreach (MGroup item in datas)
                        {
                            AddFailureItem(ref result, item.UUID, item.Name, failure);
                        }
                    }
                    else
                    {
                        // errorids holds every failing ID, including IDs not found in actionkeys,
                        // so that all of them are kept out of the success pass below.
                        ConcurrentDictionary<long, long> errorids = new ConcurrentDictionary<long, long>();
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            foreach (FailureItem failure in apiResult.Failures)
                            {
                                errorids[failure.id] = failure.id;
                                if (actionkeys.ContainsKey(failure.id))
                                {
                                    AddFailureItem(ref result, actionkeys[failure.id].UUID, actionkeys[failure.id].Name, failure);
                                }
                            }
                        }

                        // Any sent group whose ID has no failure is reported as a success, whether or
                        // not it appears in affectedRecords; a group that was not sent fails.
                        foreach (MGroup item in datas)
                        {
                            // items.Any scans every request for each group, so this check grows
                            // with the product of the batch sizes.
                            if (!items.Any(x => x.id == item.ID))
                            {
                                AddFailureItem(ref result, item.UUID, item.Name, null);
                            }
                            else if (!errorids.ContainsKey(item.ID))
                            {
                                AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID
                                    , -1, -1);
                                csvLogHelper.AddWriteTask(item, EUploadDataType.Group, ETagType.Update);
                            }
                        }
                    }
                }
                else
                {
                    // When there is nothing to send, the API is not called and every group fails
                    // without detail.
                    foreach (MGroup item in datas)
                    {
                        AddFailureItem(ref result, item.UUID, item.Name, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return result;
        }

        internal UploadDataResult BatchUploadGroupCreate(List<MGroup> values)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Group);
            try
            {
                APIResult apiResult = new APIResult();
                GroupService _groupService = new GroupService(authHeader);
                var datas = values;


                // Unlike the update batch, no ID map is built. The results below are matched to
                // the groups by position only.
                List<GroupRequest.AddType> items = BuildAddGroupRequests(datas);
                if (items != null && items.Count > 0)
                {
                    GroupResponse.BatchAddType data = null;
                    // As with batch update, the returned data rather than apiResult.Status decides
                    // each group's outcome.
                    apiResult = _groupService.batchAdd(items, out data, OnlineConfig.UploadTryTime);
                    // An empty or missing ID list means total failure, and every group gets the
                    // same first failure item.
                    if (data == null || data.groupIdList == null || data.groupIdList.Count == 0)
                    {
                        FailureItem failure = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failure = apiResult.Failures[0];
                        }

                        foreach (MGroup item in datas)
                        {
                            AddFailureItem(ref result, item.UUID, item.Name, failure);
                        }
                    }
                    else
                    {
                        // groupIdList[i] belongs to datas[i], and a zero marks a failed add.
                        // Failures are consumed in order, so with groupIdList [101, 0, 0] the
                        // first group gets ID 101, the second Failures[0] and the third
                        // Failures[1]. Groups past the end of groupIdList get no entry at all.
                        int errorindex = 0;
                        for (int i = 0; i < data.groupIdList.Count; i++)
                        {
                            long bakid = data.groupIdList[i];
                            var id = datas[i];
                            if (bakid == 0)
                            {
                                FailureItem failure = null;
                                if (apiResult.Failures != null && apiResult.Failures.Count > errorindex)
                                {
                                    failure = apiResult.Failures[errorindex];
                                }
                                AddFailureItem(ref result, id.UUID, id.Name, failure);
                                errorindex++;
                            }
                            else
                            {
                                // The new ID is stored on the group before reporting, so the
                                // success entry and the CSV log use the server ID.
                                id.ID = bakid;
                                AddSuccessItem(ref result, id.UUID, id.ID, id.PlanUUID, id.PlanID, -1, -1);
                                csvLogHelper.AddWriteTask(id, EUploadDataType.Group, ETagType.Add);
                            }
                        }
                    }
                }
                else
                {
                    // When no add request could be built, the API is not called and every group is
                    // reported as a failure without detail.
                    foreach (MGroup item in datas)
                    {
                        AddFailureItem(ref result, item.UUID, item.Name, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return result;
        }
    }
}
