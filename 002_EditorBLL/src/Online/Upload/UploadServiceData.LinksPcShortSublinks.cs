/*
 * Sends edited external links and PC short sublinks to the FengWu service and reports, per item,
 * whether the remote change took effect. Each upload method builds a request with a builder
 * method, calls FengWuService once per batch (once per item for sublink adds), and records the IDs
 * of failed items in a local errorAll dictionary. After the remote calls, each item whose ID is
 * not in errorAll goes through AddSuccessItem and is queued to csvLogHelper with a tag type for
 * the operation. Failures go through AddFailureItem. Both helpers get the same UploadDataResult by
 * ref, so results build up across steps, and an exception is logged while the partial result is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pro.QH360API.Common;
using FengWuResponse = Pro.QH360API.Model.Response.FengWuResponse;
using FengWuRequest = Pro.QH360API.Model.Request.FengWuRequest;
using Pro.QH360API.Services;
using Pro.Common;
using System.Runtime.CompilerServices;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using System.Collections.Concurrent;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadServiceData
    {
        #region 上传外链
        /// <summary>
        /// 外链上传（批量修改状态）
        /// </summary>
        /// <param name="links">外链集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadLinks(List<MLinks> links)
        {
            // The result is created before the try so the catch path can still return whatever
            // entries were added before an exception.
            UploadDataResult result = new UploadDataResult(EUploadDataType.Links);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService service = new FengWuService(authHeader);
                // errorAddLinks refers to the same list object as links, not a copy, so every loop
                // below walks the same items.
                List<MLinks> errorAddLinks = links;
                // Only the keys matter: an ID present here marks a failed link that the success
                // pass at the end must skip. The value just repeats the key.
                ConcurrentDictionary<long, long> errorAll = new ConcurrentDictionary<long, long>();

                // BuildStatusRequest returns null for an empty list or when it throws. It also
                // appends a pause ModfColumn to any link whose Pause differs from PauseBak, before
                // the remote call is made.
                FengWuRequest.UpdateStatusByIdListType upstatus = BuildStatusRequest(errorAddLinks);
                if (upstatus != null)
                {
                    // This overwrites the status that BuildStatusRequest took from the last link's
                    // Pause, so every listed ID is set to Define.Offline in a single request.
                    upstatus.status = Define.Offline;
                    FengWuResponse.UpdateStatusByIdListType response = null;
                    apiResult = service.updateStatusByIdList(upstatus, out response);
                    // A missing response or an exception status fails the whole batch. Any other
                    // outcome leaves errorAll empty, so the final loop reports every link as a
                    // success.
                    if (response == null || apiResult.Status == ResultStatus.Exception)
                    {
                        FailureItem failure = null;
                        // Only the first failure reported by the API call is kept, and that one
                        // FailureItem is shared by every link in the batch. It stays null when no
                        // failure was reported.
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failure = apiResult.Failures[0];
                        }
                        foreach (var item in errorAddLinks)
                        {
                            errorAll[item.ID] = item.ID;
                        }

                        //失败数据放置到错误队列
                        foreach (var item in errorAddLinks)
                        {
                            AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Links), failure);
                        }
                    }
                }
                else
                {
                    // Reached when the request could not be built. For an empty input list this
                    // loop does nothing and the method returns an empty result.
                    foreach (var item in links)
                    {
                        errorAll[item.ID] = item.ID;
                        AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Links), null);
                    }
                }

                // Success pass: each link with no failure recorded is reported with its plan and
                // group identifiers and logged with the Delete tag, matching the offline status
                // sent above.
                foreach (var item in links)
                {
                    if (!errorAll.ContainsKey(item.ID))
                    {
                        AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);

                        csvLogHelper.AddWriteTask<MLinks>(item, EUploadDataType.Links, ETagType.Delete);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown. Items handled before the throw keep their
                // entries in result, and the rest get none.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }
        /// <summary>
        /// 修改外链上传
        /// </summary>
        /// <param name="links">外链集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UpdateLinks(List<MLinks> links)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Links);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService service = new FengWuService(authHeader);

                // Collects the IDs of links that fail in either the content update or the pause
                // update. A link that fails the first step is then skipped in the second, and a
                // link that fails either step is never counted as a success.
                ConcurrentDictionary<long, long> errorAll = new ConcurrentDictionary<long, long>();
                // Holds the links whose description, text or URL content changed and must be sent
                // through service.update.
                List<MLinks> updatelinks = new List<MLinks>();
                //描述、文字、链接有变化的外链
                foreach (var item in links)
                {
                    if (!errorAll.ContainsKey(item.ID))
                    {
                        // The else-if chain compares each of Dece1 to Dece10, Text1 to Text10 and
                        // Url1 to Url10 against its Bak copy and stops at the first difference, so
                        // a link is added at most once. For example, a link whose Text3 and Url1
                        // both changed is added at the Text3 comparison, and Url1 is never
                        // checked.
                        if (item.Dece1 != item.Dece1Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece2 != item.Dece2Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece3 != item.Dece3Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece4 != item.Dece4Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece5 != item.Dece5Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece6 != item.Dece6Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece7 != item.Dece7Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece8 != item.Dece8Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece9 != item.Dece9Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Dece10 != item.Dece10Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text1 != item.Text1Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text2 != item.Text2Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text3 != item.Text3Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text4 != item.Text4Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text5 != item.Text5Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text6 != item.Text6Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text7 != item.Text7Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text8 != item.Text8Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text9 != item.Text9Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Text10 != item.Text10Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url1 != item.Url1Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url2 != item.Url2Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url3 != item.Url3Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url4 != item.Url4Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url5 != item.Url5Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url6 != item.Url6Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url7 != item.Url7Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url8 != item.Url8Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url9 != item.Url9Bak)
                        {
                            updatelinks.Add(item);
                        }
                        else if (item.Url10 != item.Url10Bak)
                        {
                            updatelinks.Add(item);
                        }
                    }
                }
                //修改外链
                if (updatelinks.Count > 0)
                {
                    // BuildUpdateItems returns null when it throws. In that case the changed links
                    // are marked failed here and skip the pause step.
                    List<FengWuRequest.UpdateItemType> itemList = BuildUpdateItems(updatelinks);
                    if (itemList != null && itemList.Count > 0)
                    {
                        FengWuResponse.UpdateType response = null;
                        // A single update call carries all changed links, and
                        // OnlineConfig.UploadTryTime is passed through to the service call.
                        apiResult = service.update(itemList, out response, OnlineConfig.UploadTryTime);
                        // When the whole call fails, every changed link is marked failed with the
                        // first API failure, so none of them reach the pause step.
                        if (response == null || apiResult.Status == ResultStatus.Exception)
                        {
                            FailureItem failure = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failure = apiResult.Failures[0];
                            }
                            //失败数据放置到错误队列
                            foreach (var item in itemList)
                            {
                                // item.id is the link ID copied in by BuildUpdateItems, so these
                                // keys match the item.ID checks in the later loops.
                                errorAll[item.id] = item.id;
                            }
                            foreach (var item in updatelinks)
                            {
                                AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Links), failure);
                            }
                        }
                        else
                        {
                            //有失败数据
                            if (response.failures != null && response.failures.Count > 0)
                            {
                                //转换为字典
                                ConcurrentDictionary<long, MLinks> updatelinksDic = new ConcurrentDictionary<long, MLinks>();
                                // Indexes the changed links by ID so each per-item failure in the
                                // response can be traced back to its link. If two links share an
                                // ID, only the last one is kept.
                                foreach (var item in updatelinks)
                                {
                                    updatelinksDic[item.ID] = item;
                                }
                                // Only the IDs listed in response.failures are marked failed. The
                                // other changed links stay eligible for the pause step and the
                                // success pass.
                                for (int i = 0; i < response.failures.Count; i++)
                                {
                                    var errItem = response.failures[i];
                                    long id = errItem.id;
                                    // The indexer throws if the response names an ID that was not
                                    // among the changed links. The outer catch then logs it, and
                                    // the method returns the result built so far.
                                    var fwitem = updatelinksDic[id];
                                    FailureItem failure = new FailureItem();
                                    failure.id = errItem.id;
                                    failure.code = errItem.code;
                                    // The response's type field is carried as the failure
                                    // description, alongside its id, code and message.
                                    failure.desc = errItem.type;
                                    failure.message = errItem.message;

                                    errorAll[fwitem.ID] = fwitem.ID;

                                    AddFailureItem(ref result, fwitem.UUID, GetFWType(EUploadDataType.Links), failure);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when BuildUpdateItems returned null or an empty list. Each
                        // changed link is marked failed without a FailureItem.
                        foreach (var item in updatelinks)
                        {
                            errorAll[item.ID] = item.ID;
                            AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Links), null);
                        }
                    }
                }
                //修改外链是否暂停
                List<MLinks> updatePause = new List<MLinks>();
                // Pause changes are sent only for links that did not fail the content update, and
                // only when Pause differs from PauseBak.
                foreach (var item in links)
                {
                    if (!errorAll.ContainsKey(item.ID))
                    {
                        if (item.Pause != item.PauseBak)
                        {
                            updatePause.Add(item);
                        }
                    }
                }
                // Example: links A and C sharing one Pause value and link B with another form the
                // groups {A, C} and {B}, which means two status requests.
                foreach (List<MLinks> pauseGroup in updatePause.GroupBy(l => l.Pause).Select(g => g.ToList()))
                {
                    // BuildStatusRequest sends a single status value per request, so pause changes
                    // are grouped by their pause value and each group goes in its own request.
                    FengWuRequest.UpdateStatusByIdListType upstatus = BuildStatusRequest(pauseGroup);
                    if (upstatus != null)
                    {
                        FengWuResponse.UpdateStatusByIdListType response = null;
                        // The status is left as BuildStatusRequest set it from the group's shared
                        // Pause value, unlike the Offline override used in UploadLinks.
                        apiResult = service.updateStatusByIdList(upstatus, out response);
                        if (response == null || apiResult.Status == ResultStatus.Exception)
                        {
                            FailureItem failure = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failure = apiResult.Failures[0];
                            }
                            foreach (var item in pauseGroup)
                            {
                                errorAll[item.ID] = item.ID;
                            }
                            //失败数据放置到错误队列
                            foreach (var item in pauseGroup)
                            {
                                AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Links), failure);
                            }
                        }
                    }
                }
                //成功数据tagset改正
                foreach (var item in links)
                {
                    // Each link not in errorAll is reported as a success and logged with the
                    // Update tag. This includes links with no content or pause change, which were
                    // never sent.
                    if (!errorAll.ContainsKey(item.ID))
                    {
                        AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                        csvLogHelper.AddWriteTask<MLinks>(item, EUploadDataType.Links, ETagType.Update);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Builds one add request for a link from its single group ID, its content serialized to
        /// JSON, and a status taken from its Pause value. A null link, or any exception while
        /// converting or serializing, gives null, and the exception is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FengWuRequest.AddItemType CreateAddItem(MLinks link)
        {
            if (link == null)
            {
                return null;
            }
            try
            {
                FengWuRequest.AddItemType item = new FengWuRequest.AddItemType();
                item.groupIdList = new List<long>() { link.GroupID };
                // A null or empty result from BLinks.ConvertToAPIModel is replaced below by a
                // serialized empty list, so item.links always holds JSON text.
                List<FengWuRequest.LinksType> links = BLinks.ConvertToAPIModel(link);
                if (links != null && links.Count > 0)
                {
                    item.links = MyJson.SerializeObject(links);
                }
                else
                {
                    item.links = MyJson.SerializeObject(new List<FengWuRequest.LinksType>());
                }
                item.status = GetPause(link.Pause);
                return item;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds one update entry per link, in input order, carrying the link ID and its converted
        /// content. Returns null for a null or empty list, and also when converting any link
        /// throws, so no partial list is ever returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<FengWuRequest.UpdateItemType> BuildUpdateItems(List<MLinks> links)
        {
            if (links == null || links.Count == 0)
            {
                return null;
            }
            try
            {
                List<FengWuRequest.UpdateItemType> item = new List<FengWuRequest.UpdateItemType>();
                foreach (var dItem in links)
                {
                    FengWuRequest.UpdateItemType upitem = new FengWuRequest.UpdateItemType();
                    upitem.id = dItem.ID;
                    List<FengWuRequest.LinksType> links1 = BLinks.ConvertToAPIModel(dItem);
                    // data is assigned as ConvertToAPIModel returns it, without the null-to-empty
                    // replacement used in CreateAddItem.
                    upitem.data = links1;
                    item.Add(upitem);
                }
                return item;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds a single status request whose idList holds every link ID in input order. Returns
        /// null for a null or empty list, or on an exception, which is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FengWuRequest.UpdateStatusByIdListType BuildStatusRequest(List<MLinks> links)
        {
            if (links == null || links.Count == 0)
            {
                return null;
            }
            try
            {
                FengWuRequest.UpdateStatusByIdListType item = new FengWuRequest.UpdateStatusByIdListType();
                item.idList = new List<long>();
                foreach (var dItem in links)
                {
                    item.idList.Add(dItem.ID);
                    // status is reassigned on every pass, so the request ends up with the last
                    // link's status. That only fits when all links share one Pause value, as in
                    // the grouped calls of UpdateLinks, or when the caller overwrites it, as
                    // UploadLinks does with Define.Offline.
                    item.status = GetPause(dItem.Pause);
                    // Side effect on the input: each link whose pause state changed gets a
                    // ModfColumn with before and after descriptions from GetPauseDes. Calling this
                    // twice for the same link appends a second entry.
                    if (dItem.Pause != dItem.PauseBak)
                    {
                        dItem.Modfs.Add(new ModfColumn() { ColumnBefore = GetPauseDes(dItem.PauseBak), ColumnAfter = GetPauseDes(dItem.Pause), Column = "投放外链" });
                    }
                }
                return item;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        #endregion

        #region 上传PC展现子链 / 无名链

        /// <summary>
        /// Adds PC short sublinks one at a time, with one service.add call per item. On success,
        /// the ID assigned by the service is written back to item.ID before the success entry and
        /// the Add log task are recorded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadShortSublinks2(List<MPCShortSublinks> pcshortsub)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.PCShortSublinks);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService service = new FengWuService(authHeader);

                foreach (var item in pcshortsub)
                {
                    // A null from BuildAddItem means no request could be built, so the item goes
                    // to the failure list with no FailureItem.
                    FengWuRequest.AddItemType upitem = BuildAddItem(item);
                    if (upitem != null)
                    {
                        FengWuResponse.AddType response = null;
                        apiResult = service.add(upitem, out response, OnlineConfig.UploadTryTime);
                        // Here the outcome is judged by the response's success list alone, and
                        // apiResult.Status is not checked. A missing or empty success list fails
                        // the item with the first API failure, if there is one.
                        if (response == null || response.success == null || response.success.Count == 0)
                        {
                            FailureItem failure = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failure = apiResult.Failures[0];
                            }
                            AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.PCShortSublinks), failure);
                        }
                        else
                        {
                            //有失败数据
                            if (response.failures != null && response.failures.Count > 0)
                            {
                                // Only the first entry of response.failures is recorded. The
                                // success check below runs on its own, so an item can land in both
                                // the failure and success lists when the response carries both.
                                FailureItem failure = new FailureItem();
                                failure.id = response.failures[0].id;
                                failure.code = response.failures[0].code;
                                failure.desc = response.failures[0].type;
                                failure.message = response.failures[0].message;
                                AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.PCShortSublinks), failure);
                            }

                            if (response.success != null && response.success.Count > 0)
                            {
                                // Replaces the local ID with the first ID the service returned.
                                // AddSuccessItem and the log task below receive this value.
                                item.ID = response.success[0].id;
                                AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);

                                csvLogHelper.AddWriteTask<MPCShortSublinks>(item, EUploadDataType.PCShortSublinks, ETagType.Add);
                            }

                        }
                    }
                    else
                    {
                        AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.PCShortSublinks), null);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so items after the one that threw get neither a
                // success nor a failure entry.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Sets every given sublink to Define.Offline in one status call. Unless that call fails
        /// outright, each sublink is then reported as a success with the Delete log tag. The steps
        /// mirror UploadLinks, with BuildUpdateStatusRequest2 building the request.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UpdateShortSublinks(List<MPCShortSublinks> pcshortsub)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.PCShortSublinks);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService service = new FengWuService(authHeader);

                List<MPCShortSublinks> errorAddLinks = pcshortsub;
                ConcurrentDictionary<long, long> errorAll = new ConcurrentDictionary<long, long>();

                FengWuRequest.UpdateStatusByIdListType upstatus = BuildUpdateStatusRequest2(errorAddLinks);
                if (upstatus != null)
                {
                    // The status from BuildUpdateStatusRequest2 is replaced, so every ID in the
                    // request gets the offline status.
                    upstatus.status = Define.Offline;
                    FengWuResponse.UpdateStatusByIdListType response = null;
                    apiResult = service.updateStatusByIdList(upstatus, out response);
                    if (response == null || apiResult.Status == ResultStatus.Exception)
                    {
                        FailureItem failure = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failure = apiResult.Failures[0];
                        }
                        foreach (var item in errorAddLinks)
                        {
                            errorAll[item.ID] = item.ID;
                        }

                        //失败数据放置到错误队列
                        foreach (var item in errorAddLinks)
                        {
                            AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.PCShortSublinks), failure);
                        }
                    }
                }
                else
                {
                    // Reached when no request was built. Every sublink is marked failed without a
                    // FailureItem, and an empty input gives an empty result.
                    foreach (var item in pcshortsub)
                    {
                        errorAll[item.ID] = item.ID;
                        AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.PCShortSublinks), null);
                    }
                }

                // Only IDs recorded in errorAll are excluded. Per-item failures inside a returned
                // response are not read, so once the call returns a response without an exception
                // status, every sublink counts as succeeded.
                foreach (var item in pcshortsub)
                {
                    if (!errorAll.ContainsKey(item.ID))
                    {
                        AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                        
                        csvLogHelper.AddWriteTask<MPCShortSublinks>(item, EUploadDataType.PCShortSublinks, ETagType.Delete);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }
        #endregion
    }
}
