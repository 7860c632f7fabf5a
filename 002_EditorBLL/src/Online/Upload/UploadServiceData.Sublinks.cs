/*
 * Uploads edited short sublinks to the remote service through FengWuService and reports the
 * outcome of each record in an UploadDataResult. For PC records, the code first sends one batched
 * content update, then sends pause-state changes grouped by their target state, and then reports
 * success for every record that no step has marked as failed. The finishedIds dictionary is the
 * state shared by these steps: a record whose ID lands in it is skipped by every later step.
 * Mobile records are either added one request at a time or given a status change in one batch.
 * Each outcome is also queued to csvLogHelper.
 */
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using FengWuRequest = Pro.QH360API.Model.Request.FengWuRequest;
using FengWuResponse = Pro.QH360API.Model.Response.FengWuResponse;
using Editor.BLL.EditorDB;


namespace Editor.BLL.Online.Upload
{
    public partial class UploadServiceData
    {

        #region PC短链接
        /// <summary>
        /// 上传PC短链接
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadPcShortSublinks(List<MPCShortSublinks> pcSets)
        {
            // The result is built up through ref calls to AddFailureItem and AddSuccessItem, and
            // it is returned even when an exception cuts the run short; records that were not
            // reached by then get no entry at all.
            UploadDataResult result = new UploadDataResult(EUploadDataType.PCShortSublinks);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService fWService = new FengWuService(this.authHeader);
                // Holds the IDs of records that have already been reported as failed. Later steps
                // test it with ContainsKey so that a record that failed its edit is neither paused
                // nor reported as a success.
                ConcurrentDictionary<long, long> finishedIds = new ConcurrentDictionary<long, long>(); //已经更新的
                List<MPCShortSublinks> tryUpdates = new List<MPCShortSublinks>();
                foreach (var pc in pcSets)
                {
                    if (finishedIds.ContainsKey(pc.ID) == false)
                    {
                        #region 是否需要更新
                        // The else-if chain adds a record at most once per pass, as soon as any of
                        // its ten texts or ten URLs differs from its Bak copy. For example, a
                        // record whose Text2 and Url5 both changed is added once, at the Text2
                        // check.
                        if (pc.Text1 != pc.Text1Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text2 != pc.Text2Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text3 != pc.Text3Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text4 != pc.Text4Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text5 != pc.Text5Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text6 != pc.Text6Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text7 != pc.Text7Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text8 != pc.Text8Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text9 != pc.Text9Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Text10 != pc.Text10Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url1 != pc.Url1Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url2 != pc.Url2Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url3 != pc.Url3Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url4 != pc.Url4Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url5 != pc.Url5Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url6 != pc.Url6Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url7 != pc.Url7Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url8 != pc.Url8Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url9 != pc.Url9Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        else if (pc.Url10 != pc.Url10Bak)
                        {
                            tryUpdates.Add(pc);
                        }
                        #endregion
                    }
                }
                #region 编辑后上传
                // A record with only a pause change, or with no change at all, skips this block
                // and is handled by the pause and success steps below.
                if (tryUpdates.Count > 0)
                {
                    // A null or empty list here means the conversion threw, so the else branch
                    // below reports every edited record as failed.
                    List<FengWuRequest.UpdateItemType> items = BuildUpdateItems3(tryUpdates);
                    if (items != null && items.Count > 0)
                    {
                        FengWuResponse.UpdateType resultType = null;
                        // All items go in one call. Whether the call failed as a whole or only for
                        // some items decides which branch below runs.
                        apiResult = fWService.update(items, out resultType, OnlineConfig.UploadTryTime);
                        // A missing response or a Failure status counts as a failure of the whole
                        // batch. Every edited record then gets the first API failure, or null when
                        // there is none.
                        if (resultType == null || apiResult.Status == ResultStatus.Failure)
                        {
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            // Marking the IDs finished here keeps these records out of the pause
                            // request and out of the success list.
                            foreach (var item in items)
                            {
                                finishedIds[item.id] = item.id;
                            }
                            foreach (var pc in tryUpdates)
                            {
                                AddFailureItem(ref result, pc.UUID, GetFWType(EUploadDataType.PCShortSublinks), failureItem);
                            }
                        }
                        else if (resultType.failures != null && resultType.failures.Count > 0)
                        {
                            // The map from ID to record lets each per-item failure in the response
                            // be traced back to its record, and so to the UUID the result needs.
                            ConcurrentDictionary<long, MPCShortSublinks> updateMap = new ConcurrentDictionary<long, MPCShortSublinks>();
                            foreach (var pc in tryUpdates)
                            {
                                updateMap[pc.ID] = pc;
                            }
                            for (int i = 0; i < resultType.failures.Count; i++)
                            {
                                var failItem = resultType.failures[i];
                                long pc_key_id = failItem.id;
                                // The indexer throws KeyNotFoundException when the response names
                                // an ID that was not in tryUpdates; the outer catch then logs it
                                // and returns the partial result.
                                MPCShortSublinks failedPc = updateMap[pc_key_id];
                                FailureItem failureItem = new FailureItem();
                                failureItem.id = failItem.id;
                                failureItem.code = failItem.code;
                                // The response item's type is stored in the desc field of the
                                // FailureItem.
                                failureItem.desc = failItem.type;
                                failureItem.message = failItem.message;
                                finishedIds[failedPc.ID] = failedPc.ID;
                                AddFailureItem(ref result, failedPc.UUID, GetFWType(EUploadDataType.PCShortSublinks), failureItem);
                            }
                        }
                    }
                    else
                    {
                        // Reached only when BuildUpdateItems3 returned nothing, so no request was
                        // sent and each edited record is reported as failed with no failure
                        // detail.
                        foreach (var pc in tryUpdates)
                        {
                            finishedIds[pc.ID] = pc.ID;
                            AddFailureItem(ref result, pc.UUID, GetFWType(EUploadDataType.PCShortSublinks), null);
                        }
                    }
                }
                #endregion

                #region 状态更新:暂停和继续推广
                // Records whose edit succeeded are still eligible here, so one record can carry
                // both a content change and a pause change.
                var tryPauses = new List<MPCShortSublinks>();
                foreach (var pc in pcSets)
                {
                    if (!finishedIds.ContainsKey(pc.ID))
                    {
                        if (pc.Pause != pc.PauseBak)
                        {
                            tryPauses.Add(pc);
                        }
                    }
                }
                // For example, five changed records, three now paused and two resumed, produce two
                // requests: one with three IDs and one with two.
                foreach (var pauseItems in tryPauses.GroupBy(p => p.Pause).Select(g => g.ToList()))
                {
                    // Pause changes are sent in one request per target state, since each request
                    // carries a single status. See BuildUpdateStatusRequest2.
                    FengWuRequest.UpdateStatusByIdListType tryPausesAPIData = BuildUpdateStatusRequest2(
                        pauseItems);
                    // The request is null only when building it threw. In that case no ID is
                    // marked, so these records go on to the success step.
                    if (tryPausesAPIData != null)
                    {
                        FengWuResponse.UpdateStatusByIdListType resultType = null;
                        // No retry count is passed here, unlike the update and add calls.
                        apiResult = fWService.updateStatusByIdList(tryPausesAPIData, out resultType);
                        // Only a missing response or a Failure status marks the group as failed;
                        // the response is not checked for per-ID failures.
                        if (resultType == null || apiResult.Status == ResultStatus.Failure)
                        {
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            foreach (var pcsub in pauseItems)
                            {
                                finishedIds[pcsub.ID] = pcsub.ID;
                            }
                            foreach (var pcsub in pauseItems)
                            {
                                AddFailureItem(ref result, pcsub.UUID, GetFWType(EUploadDataType.PCShortSublinks), failureItem);
                            }
                        }
                    }
                }
                #endregion

                #region 不修改 不动服务器上的数据
                // Every record not yet marked finished is reported as a success and logged with
                // the Update tag. This includes records that had no change at all and so sent no
                // request.
                foreach (var item in pcSets)
                {
                    if (finishedIds.ContainsKey(item.ID) == false)
                    {
                        AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                        this.csvLogHelper.AddWriteTask(item, EUploadDataType.PCShortSublinks, ETagType.Update);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller always receives a result
                // object.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FengWuRequest.AddItemType BuildAddItem(MPCShortSublinks item)
        {
            // A null return is how callers learn that no request could be built, and they report
            // the record as failed.
            if (item == null)
            {
                return null;
            }
            try
            {
                FengWuRequest.AddItemType apiData = new FengWuRequest.AddItemType();
                // The add request targets only the record's own group.
                apiData.groupIdList = new List<long> { item.GroupID };
                var subList = BPCShortSublinks.ConvertToAPIModel(item);
                // Unlike BuildUpdateItems3, the sublinks are serialized to a JSON string here. An
                // empty list is serialized when conversion yields nothing, so the field is never
                // left unset.
                if (subList != null && subList.Count > 0)
                {
                    apiData.sublinks = Pro.Common.MyJson.SerializeObject(subList);
                }
                else
                {
                    apiData.sublinks = Pro.Common.MyJson.SerializeObject(
                        new List<FengWuRequest.SublinksType>());
                }
                // The record's current Pause value is mapped to the API status string by GetPause.
                apiData.status = GetPause(item.Pause);

                return apiData;
            }
            catch (Exception ex)
            {
                // Any exception during conversion or serialization is logged and turned into a
                // null result.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<FengWuRequest.UpdateItemType> BuildUpdateItems3(List<MPCShortSublinks> items)
        {
            // A null or empty input gives null, which UploadPcShortSublinks treats as "nothing to
            // send" and reports as a failure.
            if (items == null || items.Count == 0)
            {
                return null;
            }
            try
            {
                List<FengWuRequest.UpdateItemType> apiData = new List<FengWuRequest.UpdateItemType>();
                foreach(var item in items)
                {
                    // There is one update item per record, keyed by the record's ID, so the
                    // response's failure IDs can be matched back to records.
                    FengWuRequest.UpdateItemType subItem = new FengWuRequest.UpdateItemType();
                    subItem.id = item.ID;
                    // The converted list is assigned as an object and not serialized, unlike the
                    // sublinks in BuildAddItem.
                    var subList = BPCShortSublinks.ConvertToAPIModel(item);
                    subItem.data = subList;//注意必须转为Object类型
                    apiData.Add(subItem);
                }          
                return apiData;
            }
            catch (Exception ex)
            {
                // A single record that fails conversion discards the whole list, so every record
                // in the batch is reported as failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FengWuRequest.UpdateStatusByIdListType BuildUpdateStatusRequest2(List<MPCShortSublinks> items)
        {
            // The caller passes in one group per Pause value, so all the items here share one
            // target state.
            if (items == null || items.Count == 0)
            {
                return null;
            }
            try
            {
                FengWuRequest.UpdateStatusByIdListType apiData = new FengWuRequest.UpdateStatusByIdListType();
                // All IDs go into one request that carries a single status field.
                apiData.idList = new List<long>();
                foreach (var item in items)
                {
                    apiData.idList.Add(item.ID);
                    // The status is overwritten on each pass, so the last item's Pause is the one
                    // sent. This matches every item only because the caller groups the items by
                    // Pause.
                    apiData.status = GetPause(item.Pause);
                    if (item.Pause != item.PauseBak)
                    {
                        // Each changed record gets a ModfColumn entry with its old and new pause
                        // descriptions. The entry is added before the request is sent, so it stays
                        // even if the request later fails.
                        item.Modfs.Add(new ModfColumn() { ColumnBefore = GetPauseDes(item.PauseBak), ColumnAfter = GetPauseDes(item.Pause), Column = StringTable.StringTable.GetString(21138) });
                    }
                }
                // The returned request has not been sent yet; the caller sends it with
                // updateStatusByIdList.
                return apiData;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region 无线短链接
        /// <summary>
        /// 上传无线短链接
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadMobileShortSublinks(List<MMobileShortSublinks> mobileSets)
        {
            // Each mobile record is sent as its own add request, so one record's failure does not
            // affect the others. An exception, however, stops the loop for all records after it.
            UploadDataResult result = new UploadDataResult(EUploadDataType.MobileShortSublinks);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService fWService = new FengWuService(this.authHeader);
                //结果处理
                foreach (var mobile in mobileSets)
                {
                    #region 将记录传送至服务器
                    // BuildAddItem returns null when conversion fails, and that record is then
                    // reported as failed without any request being sent.
                    FengWuRequest.AddItemType tryAPIData = BuildAddItem(mobile);
                    if (tryAPIData != null)
                    {
                        FengWuResponse.AddType resultType = null;
                        // The call may be retried up to OnlineConfig.UploadTryTime times.
                        apiResult = fWService.add(tryAPIData, out resultType, OnlineConfig.UploadTryTime);
                        // A missing response or an empty success list counts as a failed add, and
                        // the first API failure, if any, is attached.
                        if (resultType == null || resultType.success == null || resultType.success.Count == 0)
                        {
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            AddFailureItem(ref result, mobile.UUID, GetFWType(EUploadDataType.MobileShortSublinks), failureItem);
                        }
                        else
                        {
                            // Only the first per-item failure is recorded, with its type stored in
                            // desc.
                            if (resultType.failures != null && resultType.failures.Count > 0)
                            {
                                FailureItem failureItem = new FailureItem();
                                failureItem.id = resultType.failures[0].id;
                                failureItem.code = resultType.failures[0].code;
                                failureItem.desc = resultType.failures[0].type;
                                failureItem.message = resultType.failures[0].message;
                                AddFailureItem(ref result, mobile.UUID, GetFWType(EUploadDataType.MobileShortSublinks), failureItem);
                            }
                            // When the response holds both failures and successes, the record gets
                            // a failure entry and a success entry.
                            if (resultType.success != null && resultType.success.Count > 0)
                            {
                                //上传成功就更正正式ID
                                mobile.ID = resultType.success[0].id;
                                // The success entry uses the ID returned by the server, which was
                                // assigned on the line above, and not the record's earlier local
                                // ID.
                                AddSuccessItem(ref result, mobile.UUID, mobile.ID, mobile.PlanUUID, mobile.PlanID, mobile.GroupUUID, mobile.GroupID);
                                this.csvLogHelper.AddWriteTask(mobile, EUploadDataType.MobileShortSublinks, ETagType.Add);
                            }
                        }
                    }
                    else
                    {
                        // No request was sent for this record, so no failure detail is attached.
                        AddFailureItem(ref result, mobile.UUID, GetFWType(EUploadDataType.MobileShortSublinks), null);
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and the records handled so far stay in the returned
                // result.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }


        /// <summary>
        /// 编辑后无线短链接 上线
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UpdateMobileStatus(List<MMobileShortSublinks> mobileSets)
        {
            // All records are sent together in one status request, unlike
            // UploadMobileShortSublinks, which sends one request per record.
            UploadDataResult result = new UploadDataResult(EUploadDataType.MobileShortSublinks);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService fWService = new FengWuService(this.authHeader);
                // This is the same list object as mobileSets, not a copy, so the two names below
                // refer to the same records.
                List<MMobileShortSublinks> tryUpdates = mobileSets;
                ConcurrentDictionary<long, long> finishedIds = new ConcurrentDictionary<long, long>(); //已经更新的

                //编辑过之后  用这个更新状态
                FengWuRequest.UpdateStatusByIdListType tryUpdatesAPIData = BuildUpdateStatusRequest(
                    tryUpdates);
                if (tryUpdatesAPIData != null)
                {
                    // Whatever status the request builder set is replaced by the fixed value read
                    // from the string table, so every record receives the same status.
                    tryUpdatesAPIData.status = StringTable.StringTable.GetString(21406);
                    FengWuResponse.UpdateStatusByIdListType resultType = null;
                    apiResult = fWService.updateStatusByIdList(tryUpdatesAPIData, out resultType);
                    // Only a failure of the whole call is detected; when it happens, every record
                    // is marked finished and reported with the first API failure.
                    if (resultType == null || apiResult.Status == ResultStatus.Failure)
                    {
                        FailureItem failureItem = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failureItem = apiResult.Failures[0];
                        }
                        foreach (var subMobile in tryUpdates)
                        {
                            finishedIds[subMobile.ID] = subMobile.ID;
                        }
                        foreach (var mobile in tryUpdates)
                        {
                            AddFailureItem(ref result, mobile.UUID, GetFWType(EUploadDataType.MobileShortSublinks), failureItem);
                        }
                    }                    
                }
                else
                {
                    // The request could not be built, so nothing was sent, and each record is
                    // reported as failed with no failure detail.
                    foreach (var mobile in mobileSets)
                    {
                        finishedIds[mobile.ID] = mobile.ID;
                        AddFailureItem(ref result, mobile.UUID, GetFWType(EUploadDataType.MobileShortSublinks), null);
                    }
                }


                #region 不修改 不动服务器上的数据
                // Any record not marked finished is reported as a success. Because marking is
                // all-or-nothing here, either every record succeeds or none does.
                foreach (var item in mobileSets)
                {
                    if (finishedIds.ContainsKey(item.ID) == false)
                    {
                        AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                        // These status changes are logged with the Delete tag, unlike the Update
                        // and Add tags used by the other uploads in this file.
                        this.csvLogHelper.AddWriteTask(item, EUploadDataType.MobileShortSublinks, ETagType.Delete);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // As in the other upload methods, the exception is swallowed and the partial
                // result is returned.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }
        #endregion
    }
}
