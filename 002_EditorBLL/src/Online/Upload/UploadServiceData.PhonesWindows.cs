/*
 * Pushes locally edited mobile phone numbers and FengWu front-end micro-site windows to the remote
 * service, and turns each server reply into one UploadDataResult of per-item successes and
 * failures. Each upload method builds request objects from the local models, calls MobileService
 * or FengWuService with the shared authHeader, and collects failures as it goes. A final pass then
 * reports every item not marked failed as a success. Each success is also queued on csvLogHelper
 * with an Add, Update or Delete tag. Window updates run in two phases, content first and then
 * pause status, and only windows that passed the first phase take part in the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pro.Common;
using Pro.QH360API;
using Pro.QH360API.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Common.Upload;
using Editor.BLL.Factory;
using Pro.QH360API.Services;
using System.Collections.Concurrent;
using Pro.QH360API.Model.Response.MobileResponse;
using Pro.QH360API.Model.Request.MobileRequest;
using Pro.QH360API.Model.Request.FengWuRequest;
using Pro.QH360API.Model.Response.FengWuResponse;
using System.Data;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadServiceData
    {
        #region 同步数据

        #region 手机端号码相关

        /// <summary>
        /// 删除手机端号码
        /// </summary>
        /// <param name="mPhones"></param>
        /// <returns></returns>
        internal UploadDataResult UploadDeletedPhones(List<MPhone> mPhones)
        {
            // Any exception below is logged and swallowed, so the caller always gets this result
            // back, holding whatever items were added before the throw. A null list throws inside
            // Select and yields an empty result.
            UploadDataResult result = new UploadDataResult(EUploadDataType.Phone);
            try
            {
                APIResult apiResult = new APIResult();
                MobileService mobileService = new MobileService(authHeader);
                List<MPhone> phoneDataList = mPhones;

                // All phones are deleted in one batched call keyed by ID.
                List<long> phoneIdList = phoneDataList.Select(m => m.ID).ToList();

                // ToList never returns null, so only Count decides this branch. An empty input
                // falls to the else branch, whose loop has nothing to visit, and the result comes
                // back empty.
                if (phoneIdList != null && phoneIdList.Count > 0)
                {
                    DeletePhoneByIdListType resultData = null;
                    // Unlike updatePhone, no retry count is passed here.
                    apiResult = mobileService.deletePhoneByIdList(phoneIdList, out resultData);

                    // The outcome is all-or-nothing: a Success status marks every phone deleted,
                    // and any other status marks every phone failed.
                    if (apiResult.Status == ResultStatus.Success)
                    {
                        //把数据从上传集合及上传表中移除
                        foreach (MPhone phoneData in phoneDataList)
                        {
                            AddSuccessItem(ref result, phoneData.UUID, phoneData.ID, phoneData.PlanUUID, phoneData.PlanID, phoneData.GroupUUID, phoneData.GroupID);
                            // Queued after AddSuccessItem and tagged Delete, so only confirmed
                            // deletions are logged.
                            csvLogHelper.AddWriteTask<MPhone>(phoneData, EUploadDataType.Phone, ETagType.Delete);
                        }
                    }
                    else
                    {
                        // Only the first failure the API returned is reported, and the same item
                        // is attached to every phone in the batch.
                        FailureItem failureItem = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failureItem = apiResult.Failures[0];
                        }
                        foreach (MPhone phoneData in phoneDataList)
                        {
                            AddFailureItem(ref result, phoneData.UUID, phoneData.Num, failureItem);
                        }
                    }

                }
                else
                {
                    foreach (MPhone phoneData in phoneDataList)
                    {
                        AddFailureItem(ref result, phoneData.UUID, phoneData.Num, null);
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
        /// 更新手机端号码
        /// </summary>
        /// <param name="mPhones"></param>
        /// <returns></returns>
        internal UploadDataResult UpdatePhoneData(List<MPhone> mPhones)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Phone);
            try
            {
                APIResult apiResult = new APIResult();
                MobileService mobileService = new MobileService(authHeader);
                List<MPhone> phoneDataList = mPhones;

                // Used as a set of failed phone IDs, and the value just repeats the key. The
                // failure branches below fill it, and the final loop reports every phone whose ID
                // is absent as a success.
                ConcurrentDictionary<long, long> failDict = new ConcurrentDictionary<long, long>();//记录失败的数据
                List<MPhone> phones = new List<MPhone>();
                foreach (MPhone phoneData in phoneDataList)
                {
                    if (failDict.ContainsKey(phoneData.ID) == false)
                    {
                        phones.Add(phoneData);
                    }
                }
                if (phones.Count > 0)
                {
                    // Besides building the request, this appends ModfColumn change records to each
                    // phone's Modfs. Building again for the same phones would record the changes
                    // twice.
                    List<UpdatePhoneItemType> updatePhones = BuildUpdatePhoneItems(phones);
                    if (updatePhones != null && updatePhones.Count > 0)
                    {
                        UpdatePhoneType resultData = null;
                        // OnlineConfig.UploadTryTime is passed along as the retry setting for this
                        // call.
                        apiResult = mobileService.updatePhone(updatePhones, out resultData, OnlineConfig.UploadTryTime);

                        #region 失败信息
                        // No response object or a Failure status counts as a whole-batch failure,
                        // so every sent ID goes into failDict.
                        if (resultData == null || apiResult.Status == ResultStatus.Failure)
                        {
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            foreach (UpdatePhoneItemType upPhone1 in updatePhones)
                            {
                                failDict[upPhone1.id] = upPhone1.id;
                            }
                            foreach (MPhone phoneData in phones)
                            {
                                AddFailureItem(ref result, phoneData.UUID, phoneData.Num,  failureItem);
                            }
                        }
                        else
                        {
                            // Partial failures come back as a JSON array of phone IDs in a string
                            // field. For example "[12,15]" deserializes to two IDs, and phones 12
                            // and 15 become failures while the rest succeed.
                            List<long> mWindowsIDsFail = JsonHelper.Deserialize<List<long>>(resultData.failMobileSublinkPhoneIds);
                            if (mWindowsIDsFail != null && mWindowsIDsFail.Count > 0)
                            {
                                // Maps phone ID back to the local model. If two phones share an
                                // ID, the later one wins.
                                ConcurrentDictionary<long, MPhone> phoneDataDict = new ConcurrentDictionary<long, MPhone>();
                                foreach (MPhone phoneData in phones)
                                {
                                    phoneDataDict[phoneData.ID] = phoneData;
                                }
                                for (int i = 0; i < mWindowsIDsFail.Count; i++)
                                {
                                    long failID = mWindowsIDsFail[i];
                                    // The indexer throws KeyNotFoundException for an ID that was
                                    // not in this batch. The outer catch then logs it and skips
                                    // the success loop, so the result holds only the failures
                                    // recorded so far.
                                    MPhone phoneData1 = phoneDataDict[failID];
                                    FailureItem failureItem = null;
                                    // Failures are paired with failed IDs by position: the i-th
                                    // failed ID takes the i-th API failure entry. If there are
                                    // fewer entries than IDs, the rest get a null failure item.
                                    if (apiResult.Failures != null && i < apiResult.Failures.Count)
                                    {
                                        failureItem = apiResult.Failures[i];
                                    }
                                    failDict[phoneData1.ID] = phoneData1.ID;
                                    AddFailureItem(ref result, phoneData1.UUID, phoneData1.Num,  failureItem);
                                }
                            }
                        }
                        #endregion
                    }
                }



                #region 以下为全部成功更新号码
                // Walks the original input rather than the filtered batch, so success is decided
                // only by absence from failDict.
                foreach (var phoneData in phoneDataList)
                {
                    if (failDict.ContainsKey(phoneData.ID) == false)
                    {
                        AddSuccessItem(ref result, phoneData.UUID, phoneData.ID, phoneData.PlanUUID, phoneData.PlanID, phoneData.GroupUUID, phoneData.GroupID);
                        // Tagged Update, while the delete and add paths tag Delete and Add.
                        csvLogHelper.AddWriteTask<MPhone>(phoneData, EUploadDataType.Phone, ETagType.Update);
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }



        /// <summary>
        /// 创建添加号码请求数据
        /// </summary>
        /// <param name="phoneDataList"></param>
        /// <returns></returns>
        private List<AddPhoneItemType> BuildAddPhoneItems(List<MPhone> phoneDataList)
        {
            // A null or empty input returns null instead of an empty list, and a failure while
            // mapping also returns null after logging.
            if (phoneDataList == null || phoneDataList.Count == 0) return null;
            try
            {
                List<AddPhoneItemType> result = new List<AddPhoneItemType>();
                foreach (MPhone item in phoneDataList)
                {
                    AddPhoneItemType addPhone = new AddPhoneItemType();
                    // The item's Pause flag is converted through GetPause into the request's
                    // status value.
                    addPhone.status = GetPause(item.Pause);
                    addPhone.groupId = item.GroupID;
                    addPhone.phone = item.Num;

                    result.Add(addPhone);
                }
                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// 创建更新号码请求数据
        /// </summary>
        /// <param name="phoneDataList"></param>
        /// <returns></returns>
        private List<UpdatePhoneItemType> BuildUpdatePhoneItems(List<MPhone> phoneDataList)
        {
            // Same null contract as the add builder: null or empty input, or an exception, yields
            // null.
            if (phoneDataList == null || phoneDataList.Count == 0) return null;
            try
            {
                List<UpdatePhoneItemType> result = new List<UpdatePhoneItemType>();
                foreach (MPhone item in phoneDataList)
                {
                    UpdatePhoneItemType updatePhone = new UpdatePhoneItemType();
                    // The ID is always sent. Status and phone are only set when they differ from
                    // their Bak values, so a phone with no changes goes out with only its ID.
                    updatePhone.id = item.ID;
                    if (item.Pause != item.PauseBak)
                    {
                        updatePhone.status = GetPause(item.Pause);
                        // The Bak value serves as the before value and the current value as the
                        // after value in the change record stored on the phone itself.
                        item.Modfs.Add(new ModfColumn() { ColumnBefore = GetPauseDes(item.PauseBak), ColumnAfter = GetPauseDes(item.Pause), Column = "状态" });
                    }
                    if (item.Num != item.NumBak)
                    {
                        // A changed number is recorded under its own column label, so a phone
                        // whose status and number both changed gets two change records in one
                        // pass.
                        updatePhone.phone = item.Num;
                        item.Modfs.Add(new ModfColumn() { ColumnBefore = item.NumBak, ColumnAfter = item.Num, Column = "号码" });
                    }

                    result.Add(updatePhone);
                }
                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 创建更新号码状态请求数据
        /// </summary>
        /// <param name="phoneDataList"></param>
        /// <returns></returns>
        private List<UpdatePhoneStatusItemType> BuildUpdatePhoneStatusItems(List<MPhone> phoneDataList)
        {
            if (phoneDataList == null || phoneDataList.Count == 0) return null;
            try
            {
                List<UpdatePhoneStatusItemType> result = new List<UpdatePhoneStatusItemType>();
                foreach (MPhone item in phoneDataList)
                {
                    UpdatePhoneStatusItemType updatePhone = new UpdatePhoneStatusItemType();
                    updatePhone.id = item.ID;
                    // Unlike the update builder, the status is always sent, whether or not Pause
                    // differs from PauseBak.
                    updatePhone.status = GetPause(item.Pause);

                    result.Add(updatePhone);
                }
                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        #endregion

        #region 风舞前台微站相关


        /// <summary>
        /// 添加风舞前台微站
        /// </summary>
        /// <param name="mWindowss"></param>
        /// <returns></returns>
        internal UploadDataResult UploadWindowsAdds(List<MWindows> mWindowss)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Windows);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService fengWuService = new FengWuService(authHeader);

                // One add request is sent per window rather than a batch, so the single returned
                // success ID can be tied back to the window it belongs to.
                foreach (var item in mWindowss)
                {
                    AddItemType addItem = BuildWindowsAddItem(item);
                    if (addItem != null)
                    {
                        AddType dataResult = null;
                        apiResult = fengWuService.add(addItem, out dataResult, OnlineConfig.UploadTryTime);

                        // A missing response or an empty success list means the window was not
                        // created. The first API failure, if any, is reported for it.
                        if (dataResult == null || dataResult.success == null || dataResult.success.Count == 0)
                        {
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Windows), failureItem);
                        }
                        else
                        {
                            // The first server failure is copied into a FailureItem, with the
                            // server's type field mapped to desc. This block and the success block
                            // below are independent, so a window can appear in both the failure
                            // and success lists.
                            if (dataResult.failures != null && dataResult.failures.Count > 0)
                            {
                                FailureItem failureTemp = new FailureItem();
                                failureTemp.id = dataResult.failures[0].id;
                                failureTemp.code = dataResult.failures[0].code;
                                failureTemp.desc = dataResult.failures[0].type;
                                failureTemp.message = dataResult.failures[0].message;
                                AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Windows), failureTemp);
                            }
                            if (dataResult.success != null && dataResult.success.Count > 0)
                            {
                                // The server-assigned ID is written back into item.ID before
                                // AddSuccessItem and the CSV log run, so both record the new ID.
                                item.ID = dataResult.success[0].id;
                                AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                                csvLogHelper.AddWriteTask<MWindows>(item, EUploadDataType.Windows, ETagType.Add);
                            }
                        }
                    }
                    else
                    {
                        // The builder returned null, so no request is sent and the window fails
                        // with no failure detail.
                        AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Windows), null);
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
        /// 删除风舞前台微站
        /// </summary>
        /// <param name="mWindowss"></param>
        /// <returns></returns>
        internal UploadDataResult UploadWindowsStatus(List<MWindows> mWindowss)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Windows);
            try
            {
                APIResult apiResult = new APIResult();
                FengWuService fengWuService = new FengWuService(authHeader);
                ConcurrentDictionary<long, long> failDict = new ConcurrentDictionary<long, long>();//记录失败的数据
                Pro.QH360API.Model.Request.FengWuRequest.UpdateStatusByIdListType updateStatus = BuildWindowsStatusUpdate(mWindowss);
                // Every window in the list is switched to off in one request, and successes are
                // logged with the Delete tag.
                updateStatus.status = "off";
                if (updateStatus != null)
                {
                    Pro.QH360API.Model.Response.FengWuResponse.UpdateStatusByIdListType resultObj = null;
                    apiResult = fengWuService.updateStatusByIdList(updateStatus, out resultObj);
                    // Only whole-call failure is checked. Per-window outcomes inside resultObj are
                    // not read, so a call that does not fail counts every window as a success.
                    if (resultObj == null || apiResult.Status == ResultStatus.Failure)
                    {
                        FailureItem failureItem = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failureItem = apiResult.Failures[0];
                        }

                        foreach (var item in mWindowss)
                        {
                            failDict[item.ID] = item.ID;
                        }

                        foreach (var item in mWindowss)
                        {
                            AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Windows), failureItem);
                        }
                    }
                }
                else
                {
                    // No request could be built, so every window is marked failed with no failure
                    // detail.
                    foreach (var item in mWindowss)
                    {
                        failDict[item.ID] = item.ID;
                        AddFailureItem(ref result, item.UUID, GetFWType(EUploadDataType.Windows), null);
                    }
                }

                // Reports every window not in failDict as a success, tagged Delete in the CSV log.
                foreach (var item in mWindowss)
                {
                    if (failDict.ContainsKey(item.ID) == false)
                    {
                        AddSuccessItem(ref result, item.UUID, item.ID,item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                        csvLogHelper.AddWriteTask<MWindows>(item, EUploadDataType.Windows, ETagType.Delete);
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
        /// 更新风舞前台微站
        /// </summary>
        /// <param name="mWindowss"></param>
        /// <returns></returns>
        internal UploadDataResult UploadWindowsUpdates(List<MWindows> mWindowss)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Windows);
            try
            {

                APIResult apiResult = new APIResult();
                FengWuService fengWuService = new FengWuService(authHeader);
                // Shared between both phases below. Windows that fail the content update are
                // excluded from the status update and from the final success pass.
                ConcurrentDictionary<long, long> failDict = new ConcurrentDictionary<long, long>();//记录失败的数据

                #region 先更新名称与链接
                List<MWindows> updateMWindowss = new List<MWindows>();

                // The else-if chain stops at the first of the sixteen content fields that differs
                // from its Bak value, so each window is added at most once. For example, if only
                // Url2 changed, the window is added at the Url2 check.
                foreach (var item in mWindowss)
                {
                    if (failDict.ContainsKey(item.ID) == false)
                    {
                        if (item.Title1 != item.Title1Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Description1 != item.Description1Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Url1 != item.Url1Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Image1 != item.Image1Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Title2 != item.Title2Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Description2 != item.Description2Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Url2 != item.Url2Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Image2 != item.Image2Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Title3 != item.Title3Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Description3 != item.Description3Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Url3 != item.Url3Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Image3 != item.Image3Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Title4 != item.Title4Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Description4 != item.Description4Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Url4 != item.Url4Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                        else if (item.Image4 != item.Image4Bak)
                        {
                            updateMWindowss.Add(item);
                        }
                    }
                }
                if (updateMWindowss.Count > 0)
                {
                    // Only windows with changed content are sent. Windows whose only change is
                    // Pause skip this request and are handled in the next phase.
                    List<UpdateItemType> updateItems = BuildWindowsUpdateItems(updateMWindowss);
                    if (updateItems != null && updateItems.Count > 0)
                    {
                        UpdateType postResult = null;
                        apiResult = fengWuService.update(updateItems, out postResult, OnlineConfig.UploadTryTime);

                        #region
                        // Whole-batch failure: every sent ID is marked failed, and all of them
                        // share the first API failure.
                        if (postResult == null || apiResult.Status == ResultStatus.Failure)
                        {
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            foreach (UpdateItemType item in updateItems)
                            {
                                failDict[item.id] = item.id;
                            }
                            foreach (MWindows mWindows in updateMWindowss)
                            {
                                AddFailureItem(ref result, mWindows.UUID, GetFWType(EUploadDataType.Windows), failureItem);
                            }
                        }
                        else if (postResult.failures != null && postResult.failures.Count > 0)
                        {
                            // Maps window ID back to the local model so each server failure can be
                            // reported under the right UUID.
                            ConcurrentDictionary<long, MWindows> mWindowsDict = new ConcurrentDictionary<long, MWindows>();
                            foreach (MWindows mWindows in updateMWindowss)
                            {
                                mWindowsDict[mWindows.ID] = mWindows;
                            }

                            for (int i = 0; i < postResult.failures.Count; i++)
                            {
                                UpdateFailuresType item = postResult.failures[i];
                                long failID = item.id;
                                // An ID the server returns that was not in this batch throws
                                // KeyNotFoundException. The outer catch then logs it and skips
                                // both the pause phase and the success pass.
                                MWindows mWindows = mWindowsDict[failID];
                                FailureItem failureItem = new FailureItem();
                                failureItem.id = item.id;
                                failureItem.code = item.code;
                                // The server's type field is mapped to desc, the same mapping the
                                // add path uses.
                                failureItem.desc = item.type;
                                failureItem.message = item.message;

                                failDict[mWindows.ID] = mWindows.ID;
                                AddFailureItem(ref result, mWindows.UUID, GetFWType(EUploadDataType.Windows), failureItem);
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // The builder produced nothing, so every window that needed a content
                        // update is marked failed with no detail.
                        foreach (MWindows mWindows in updateMWindowss)
                        {
                            failDict[mWindows.ID] = mWindows.ID;
                            AddFailureItem(ref result, mWindows.UUID, GetFWType(EUploadDataType.Windows), null);
                        }
                    }
                }
                #endregion


                #region 再更新停用或启用
                // Runs after the content phase so that a window whose content update failed does
                // not get its status changed. For example, if window A changed content and Pause
                // and window B changed only Pause, A's content failure leaves only B in this list.
                List<MWindows> pauseMWindows = new List<MWindows>();
                foreach (MWindows mWindows in mWindowss)
                {
                    if (failDict.ContainsKey(mWindows.ID) == false && mWindows.Pause != mWindows.PauseBak)
                    {
                        pauseMWindows.Add(mWindows);
                    }
                }
                // Example: three windows whose Pause values are X, Y and X form two groups and
                // produce two requests.
                foreach (List<MWindows> pauseGroup in pauseMWindows.GroupBy(w => w.Pause).Select(g => g.ToList()))
                {
                    // The target status comes from BuildWindowsStatusUpdate. Unlike the delete
                    // path, it is not forced to off here. It sends one status per request, so
                    // each pause value goes in its own request.
                    Pro.QH360API.Model.Request.FengWuRequest.UpdateStatusByIdListType pauseData = BuildWindowsStatusUpdate(pauseGroup);
                    if (pauseData != null)
                    {
                        Pro.QH360API.Model.Response.FengWuResponse.UpdateStatusByIdListType resultObj = null;
                        apiResult = fengWuService.updateStatusByIdList(pauseData, out resultObj);
                        // As in the delete path, only whole-call failure is checked, and the whole
                        // group is marked failed with the first API failure.
                        if (resultObj == null || apiResult.Status == ResultStatus.Failure)
                        {
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            foreach (MWindows mWindows in pauseGroup)
                            {
                                failDict[mWindows.ID] = mWindows.ID;
                            }
                            foreach (MWindows mWindows in pauseGroup)
                            {
                                AddFailureItem(ref result, mWindows.UUID, GetFWType(EUploadDataType.Windows), failureItem);
                            }
                        }
                    }
                }
                #endregion

                // A window that changed nothing at all is never sent and is still reported as a
                // success here, with an Update tag in the CSV log.
                foreach (var item in mWindowss)
                {
                    if (failDict.ContainsKey(item.ID) == false)
                    {
                        AddSuccessItem(ref result, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                        csvLogHelper.AddWriteTask<MWindows>(item, EUploadDataType.Windows, ETagType.Update);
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

        #endregion
    }
}
