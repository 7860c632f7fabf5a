/*
 * Uploads PC sublink, mobile sublink and mobile phone configuration to the remote API in batches,
 * and turns each API reply into an UploadDataResult that holds a success or failure entry for each
 * model. Each entry point builds a request list from the MSublink or MPhone models with a Build...
 * helper and calls one SublinkService or MobileService method with the shared authHeader. It then
 * walks the reply and calls AddSuccessItem or AddFailureItem for each model. The update flows
 * first collect failed ids in a set and then report every other input as a success, while the add
 * flows match the returned new ids to the input models by position. Exceptions are logged, and the
 * partly filled result is still returned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Pro.Common;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.QH360API.Common;
using SublinkRequest = Pro.QH360API.Model.Request.SublinkRequest;
using Pro.QH360API.Model.Request.MobileRequest;
using Pro.QH360API.Model.Response.SublinkResponse;
using Pro.QH360API.Model.Response.MobileResponse;
using Pro.QH360API.Services;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 上传数据
    /// </summary>
    public partial class UploadServiceData
    {
        #region PC链接配置-上传
        /// <summary>
        /// Sends PC sublink edits as one update batch and reports each model as a success or
        /// failure. Successes also queue an Update entry in the CSV log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadSublinks(List<MSublink> models)
        {
            // The result is typed Sublink and is returned even when an exception stops the method,
            // holding only the entries recorded before the throw.
            UploadDataResult progress = new UploadDataResult(EUploadDataType.Sublink);

            try
            {
                APIResult apiResult = new APIResult();
                SublinkService service = new SublinkService(authHeader);

                var inModels = models;
                // Used as a set of ids that must not be reported as successes, with the value
                // equal to the key. Every failure branch adds to it, and the final loop reports
                // all inputs not in it as successes.
                ConcurrentDictionary<long, long> uploadedIds = new ConcurrentDictionary<long, long>();

                List<MSublink> addedModels = new List<MSublink>();
                // The set is still empty here, so each input model is copied into addedModels,
                // duplicates included.
                foreach (var item in inModels)
                {
                    if (!uploadedIds.ContainsKey(item.ID))
                    {
                        addedModels.Add(item);
                    }
                }

                if (addedModels.Count > 0)
                {
                    // Builds one update item per model that carries only the changed fields, and
                    // appends change records to each model's Modfs as a side effect.
                    var items = BuildUpdateSublinkItems(addedModels);
                    if (items != null && items.Count > 0)
                    {
                        UpdateType updated = null;
                        // OnlineConfig.UploadTryTime is passed through to the service call, and
                        // updated receives the reply payload.
                        apiResult = service.update(items, out updated, OnlineConfig.UploadTryTime);
                        // This is a whole-batch failure: a null payload or a Failure status marks
                        // every sent id and reports every model with the first API failure, or
                        // with null when the API gave none.
                        if (updated == null || apiResult.Status == ResultStatus.Failure)
                        {
                            FailureItem failItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failItem = apiResult.Failures[0];
                            }

                            // Items are built one per model with the model's ID, so marking item
                            // ids keeps every model of the batch out of the success loop.
                            foreach (var item in items)
                            {
                                uploadedIds[item.id] = item.id;
                            }

                            foreach (var model in addedModels)
                            {
                                AddFailureItem(ref progress, model.UUID, model.Desc, failItem);
                            }
                        }
                        else
                        {
                            // On partial success the payload lists the failed ids as a JSON array
                            // of longs, and a null or empty list means every model succeeded.
                            // Example: "[12,15]" marks ids 12 and 15 as failed and leaves the rest
                            // as successes.
                            var failIds = JsonHelper.Deserialize<List<long>>(updated.failKeywordIds);
                            if (failIds != null && failIds.Count > 0)
                            {
                                // Maps each id to its model. When two models share an ID, the
                                // later one wins.
                                ConcurrentDictionary<long, MSublink> dicIdToModel = new ConcurrentDictionary<long, MSublink>();
                                foreach (var model in addedModels)
                                {
                                    dicIdToModel[model.ID] = model;
                                }

                                // Failures are paired with failIds by position: the i-th failed id
                                // gets apiResult.Failures[i], or null if that list is shorter. An
                                // id that is not among the sent models makes the indexer throw
                                // KeyNotFoundException. The outer catch logs it, so no success
                                // entries are recorded.
                                for (int i = 0; i < failIds.Count; i++)
                                {
                                    var failId = failIds[i];
                                    var failModel = dicIdToModel[failId];
                                    FailureItem failItem = null;
                                    if (apiResult.Failures != null && i < apiResult.Failures.Count)
                                    {
                                        failItem = apiResult.Failures[i];
                                    }

                                    uploadedIds[failModel.ID] = failModel.ID;

                                    AddFailureItem(ref progress, failModel.UUID, failModel.Desc, failItem);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Here the builder returned null, which with a non-empty input happens
                        // only when it threw. Every model is reported failed with no failure
                        // detail and is kept out of the success loop.
                        foreach (var model in addedModels)
                        {
                            uploadedIds[model.ID] = model.ID;
                            AddFailureItem(ref progress, model.UUID, model.Desc, null);
                        }
                    }
                }

                // Every input whose id was never marked counts as a success. Example: inputs with
                // ids 1, 2 and 3 and failIds [2] give successes for 1 and 3 and one failure for 2.
                foreach (var add in inModels)
                {
                    if (!uploadedIds.ContainsKey(add.ID))
                    {
                        AddSuccessItem(ref progress, add.UUID, add.ID, add.PlanUUID, add.PlanID, add.GroupUUID, add.GroupID);
                        csvLogHelper.AddWriteTask(add, EUploadDataType.Sublink, ETagType.Update);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, and models not yet reported get no entry at all.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return progress;
        }

        /// <summary>
        /// Maps each model to an add item with the status from GetPause, the group id, the link and
        /// the text. Returns null for a null or empty list, or when mapping throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<SublinkRequest.AddSublinkItemType> BuildAddSublinkItems(List<MSublink> models)
        {
            if (models == null || models.Count == 0)
                return null;
            try
            {
                var items = new List<SublinkRequest.AddSublinkItemType>();
                foreach (var model in models)
                {
                    var item = new SublinkRequest.AddSublinkItemType();
                    item.status = GetPause(model.Pause);
                    item.groupId = model.GroupID;
                    item.link = model.DescUrl;
                    item.text = model.Desc;
                    items.Add(item);
                }
                return items;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// The id is always set, while status, link and text are set only when they differ from the
        /// model's Bak copies and otherwise stay at their defaults. Each change also appends a
        /// ModfColumn with its before and after values to model.Modfs, so calling this twice on the
        /// same model appends the records again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<SublinkRequest.UpdateSublinkItemType> BuildUpdateSublinkItems(List<MSublink> models)
        {
            if (models == null || models.Count == 0)
                return null;
            try
            {
                var items = new List<SublinkRequest.UpdateSublinkItemType>();
                foreach (var model in models)
                {
                    var item = new SublinkRequest.UpdateSublinkItemType();
                    item.id = model.ID;
                    // Example: with only Pause changed, the item carries just id and status, and
                    // Modfs gains one Status record that holds GetPauseDes of the old and new
                    // values.
                    if (model.Pause != model.PauseBak)
                    {
                        item.status = GetPause(model.Pause);

                        ModfColumn modfClm = new ModfColumn();
                        modfClm.ColumnBefore = GetPauseDes(model.PauseBak);
                        modfClm.ColumnAfter = GetPauseDes(model.Pause);
                        modfClm.Column = ResourceCommon.STR_ModfColumn_Status;
                        model.Modfs.Add(modfClm);
                    }
                    if (model.DescUrl != model.DescUrlBak)
                    {
                        item.link = model.DescUrl;

                        ModfColumn modfClm = new ModfColumn();
                        modfClm.ColumnBefore = model.DescUrlBak;
                        modfClm.ColumnAfter = model.DescUrl;
                        modfClm.Column = ResourceCommon.STR_ModfColumn_Sublink;
                        model.Modfs.Add(modfClm);
                    }
                    if (model.Desc != model.DescBak)
                    {
                        item.text = model.Desc;

                        ModfColumn modfClm = new ModfColumn();
                        modfClm.ColumnBefore = model.DescBak;
                        modfClm.ColumnAfter = model.Desc;
                        modfClm.Column = ResourceCommon.STR_ModfColumn_SublinkDesc;
                        model.Modfs.Add(modfClm);
                    }
                    items.Add(item);
                }
                return items;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Builds status-only items: every model sends its id and current pause status, whether or
        /// not the status changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<SublinkRequest.UpdateSublinkStatusItemType> BuildUpdateSublinkStatusItems(List<MSublink> models)
        {
            if (models == null || models.Count == 0)
                return null;
            try
            {
                var items = new List<SublinkRequest.UpdateSublinkStatusItemType>();
                foreach (var model in models)
                {
                    var item = new SublinkRequest.UpdateSublinkStatusItemType();
                    item.id = model.ID;
                    item.status = GetPause(model.Pause);
                    items.Add(item);
                }
                return items;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return null;
        }
        #endregion

        #region 手机链接配置-上传/更新/删除
        /// <summary>手机-上传</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult AddMobileSublinks(List<MSublink> models)
        {
            // Creates mobile sublinks in one addSublink call. The reply's id list is matched to
            // the input models by position, and a zero in it means that model was not created.
            UploadDataResult progress = new UploadDataResult(EUploadDataType.MobileSublink);
            try
            {
                APIResult apiResult = new APIResult();
                MobileService service = new MobileService(authHeader);

                List<MSublink> addedModels = models;
                // The builder returns null for an empty list, which leads to the else branch with
                // nothing to report.
                List<AddSublinkItemType> items = BuildMobileAddSublinkItems(addedModels);
                if (items != null && items.Count > 0)
                {
                    AddSublinkType added = null;
                    apiResult = service.addSublink(items, out added, OnlineConfig.UploadTryTime);
                    // Getting no ids back means the whole batch failed, so every model is reported
                    // with the first API failure, or with null.
                    if (added == null || added.mobileSublinkIdList == null || added.mobileSublinkIdList.Count == 0)
                    {
                        FailureItem failItem = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failItem = apiResult.Failures[0];
                        }

                        foreach (var addedModel in addedModels)
                        {
                            AddFailureItem(ref progress, addedModel.UUID, addedModel.Desc, failItem);
                        }
                    }
                    else
                    {
                        // failIndex counts only zero ids, so the n-th rejected model gets the n-th
                        // API failure. Example: ids [501, 0, 502, 0] give models 0 and 2 the ids
                        // 501 and 502, while model 1 gets Failures[0] and model 3 gets
                        // Failures[1].
                        int failIndex = 0;
                        for (int i = 0; i < added.mobileSublinkIdList.Count; i++)
                        {
                            long newId = added.mobileSublinkIdList[i];
                            // Indexes the inputs by reply position. An id list longer than the
                            // input throws ArgumentOutOfRangeException, which is caught and
                            // logged, and a shorter list leaves the trailing models unreported.
                            var addedModel = addedModels[i];
                            if (newId == 0)
                            {
                                FailureItem failItem = null;
                                if (apiResult.Failures != null && apiResult.Failures.Count > failIndex)
                                {
                                    failItem = apiResult.Failures[failIndex];
                                }
                                AddFailureItem(ref progress, addedModel.UUID, addedModel.Desc, failItem);
                                failIndex++;
                            }
                            else
                            {
                                // Writes the server id back onto the caller's model object before
                                // the success entry is recorded.
                                addedModel.ID = newId;
                                AddSuccessItem(ref progress, addedModel.UUID, addedModel.ID, addedModel.PlanUUID, addedModel.PlanID, addedModel.GroupUUID, addedModel.GroupID);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var addedModel in addedModels)
                    {
                        AddFailureItem(ref progress, addedModel.UUID, addedModel.Desc, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return progress;
        }

        /// <summary>手机-删除</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult DeleteMobileSublinks(List<MSublink> models)
        {
            // Deletes all models by id in one deleteSublinkByIdList call, and its Status alone
            // decides success or failure for every model. The resultData payload is not read, and
            // no retry setting is passed.
            UploadDataResult progress = new UploadDataResult(EUploadDataType.MobileSublink);

            try
            {
                APIResult apiResult = new APIResult();
                MobileService service = new MobileService(authHeader);

                List<MSublink> deletedModels = models;
                // Select never yields null, so the check only catches an empty input. A null
                // models list makes Select throw, and the catch returns an empty result.
                List<long> ids = deletedModels.Select(p => p.ID).ToList();
                if (ids != null && ids.Count > 0)
                {
                    DeleteSublinkByIdListType resultData = null;
                    apiResult = service.deleteSublinkByIdList(ids, out resultData);
                    if (apiResult.Status == ResultStatus.Success)
                    {
                        foreach (var deletedModel in deletedModels)
                        {
                            AddSuccessItem(ref progress, deletedModel.UUID, deletedModel.ID, deletedModel.PlanUUID, deletedModel.PlanID, deletedModel.GroupUUID, deletedModel.GroupID);
                        }
                    }
                    else
                    {
                        // A failed delete reports every model with the same first API failure, or
                        // with null.
                        FailureItem failItem = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failItem = apiResult.Failures[0];
                        }

                        foreach (var deletedModel in deletedModels)
                        {
                            AddFailureItem(ref progress, deletedModel.UUID, deletedModel.Desc, failItem);
                        }
                    }
                }
                else
                {
                    foreach (var deletedModel in deletedModels)
                    {
                        AddFailureItem(ref progress, deletedModel.UUID, deletedModel.Desc, null);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return progress;
        }

        /// <summary> 手机-更新</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UpdateMobileSublinks(List<MSublink> models)
        {
            // Uses the same failure bookkeeping as UploadSublinks, but against
            // MobileService.updateSublink and reading failMobileSublinkIds. Successes here queue
            // no CSV log entry.
            UploadDataResult progress = new UploadDataResult(EUploadDataType.MobileSublink);

            try
            {
                APIResult apiResult = new APIResult();
                MobileService service = new MobileService(authHeader);

                var inModels = models;
                ConcurrentDictionary<long, long> uploadedIds = new ConcurrentDictionary<long, long>();

                List<MSublink> addedModels = new List<MSublink>();
                foreach (var item in inModels)
                {
                    // The set is empty at this point, so every input model is selected.
                    if (!uploadedIds.ContainsKey(item.ID))
                    {
                        addedModels.Add(item);
                    }
                }

                if (addedModels.Count > 0)
                {
                    // The mobile builder sets only the changed fields and leaves the models' Modfs
                    // untouched.
                    var items = BuildMobileUpdateSublinkItems(addedModels);
                    if (items != null && items.Count > 0)
                    {
                        UpdateSublinkType updated = null;
                        apiResult = service.updateSublink(items, out updated, OnlineConfig.UploadTryTime);
                        // A null payload or Failure status marks every sent id and reports all
                        // models with the first failure, or with null.
                        if (updated == null || apiResult.Status == ResultStatus.Failure)
                        {
                            FailureItem failItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failItem = apiResult.Failures[0];
                            }

                            foreach (var item in items)
                            {
                                uploadedIds[item.id] = item.id;
                            }

                            foreach (var model in addedModels)
                            {
                                AddFailureItem(ref progress, model.UUID, model.Desc, failItem);
                            }
                        }
                        else
                        {
                            // Failed ids arrive as a JSON array of longs. Null or empty means the
                            // whole batch is treated as successful.
                            var failIds = JsonHelper.Deserialize<List<long>>(updated.failMobileSublinkIds);
                            if (failIds != null && failIds.Count > 0)
                            {
                                ConcurrentDictionary<long, MSublink> dicIdToModel = new ConcurrentDictionary<long, MSublink>();
                                foreach (var model in addedModels)
                                {
                                    dicIdToModel[model.ID] = model;
                                }

                                // Pairs the i-th failed id with Failures[i] when that index
                                // exists. An unknown id throws KeyNotFoundException, which the
                                // catch logs before any success is recorded.
                                for (int i = 0; i < failIds.Count; i++)
                                {
                                    var failId = failIds[i];
                                    var failModel = dicIdToModel[failId];
                                    FailureItem failItem = null;
                                    if (apiResult.Failures != null && i < apiResult.Failures.Count)
                                    {
                                        failItem = apiResult.Failures[i];
                                    }

                                    uploadedIds[failModel.ID] = failModel.ID;

                                    AddFailureItem(ref progress, failModel.UUID, failModel.Desc, failItem);
                                }
                            }
                        }
                    }
                }

                // Every input whose id was not marked as failed is reported as a success.
                foreach (var add in inModels)
                {
                    if (!uploadedIds.ContainsKey(add.ID))
                    {
                        AddSuccessItem(ref progress, add.UUID, add.ID, add.PlanUUID, add.PlanID, add.GroupUUID, add.GroupID);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return progress;
        }

        /// <summary>
        /// Builds the same add fields as BuildAddSublinkItems, but for the mobile request type.
        /// Returns null for empty input or when mapping throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<AddSublinkItemType> BuildMobileAddSublinkItems(List<MSublink> models)
        {
            if (models == null || models.Count == 0)
                return null;
            try
            {
                var items = new List<AddSublinkItemType>();
                foreach (var model in models)
                {
                    var item = new AddSublinkItemType();
                    item.status = GetPause(model.Pause);
                    item.groupId = model.GroupID;
                    item.link = model.DescUrl;
                    item.text = model.Desc;
                    items.Add(item);
                }
                return items;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Uses the same change detection as BuildUpdateSublinkItems: the id is always sent, and
        /// status, link and text only when they differ from their Bak copies. No ModfColumn records
        /// are written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<UpdateSublinkItemType> BuildMobileUpdateSublinkItems(List<MSublink> models)
        {
            if (models == null || models.Count == 0)
                return null;

            try
            {
                var items = new List<UpdateSublinkItemType>();
                foreach (var model in models)
                {
                    var item = new UpdateSublinkItemType();
                    item.id = model.ID;

                    // Example: if only Desc changed, the item carries the id and the new text, and
                    // its status and link stay unset.
                    if (model.Pause != model.PauseBak)
                    {
                        item.status = GetPause(model.Pause);
                    }
                    if (model.DescUrl != model.DescUrlBak)
                    {
                        item.link = model.DescUrl;
                    }
                    if (model.Desc != model.DescBak)
                    {
                        item.text = model.Desc;
                    }
                    items.Add(item);
                }
                return items;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Every model sends its id and current pause status, whether or not the status changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<UpdateSublinkStatusItemType> BuildMobileUpdateSublinkStatusItems(List<MSublink> models)
        {
            if (models == null || models.Count == 0)
                return null;
            try
            {
                var items = new List<UpdateSublinkStatusItemType>();
                foreach (var model in models)
                {
                    var item = new UpdateSublinkStatusItemType();
                    item.id = model.ID;
                    item.status = GetPause(model.Pause);
                    items.Add(item);
                }
                return items;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return null;
        }
        #endregion

        #region 手机电话号码配置-上传/更新/删除
        /// <summary>手机-上传</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult AddMobilePhones(List<MPhone> models)
        {
            // Creates mobile phone numbers in one addPhone call. New ids come back in
            // mobileSublinkPhoneIdList by input position, and a zero in it marks a rejected phone.
            // Num is used as the label in failure entries.
            UploadDataResult progress = new UploadDataResult(EUploadDataType.Phone);
            try
            {
                APIResult apiResult = new APIResult();
                MobileService service = new MobileService(authHeader);

                List<MPhone> addedModels = models;
                List<AddPhoneItemType> items = BuildAddPhoneItems(addedModels);
                // A null or empty build result reports every phone as failed with no detail.
                if (items != null && items.Count > 0)
                {
                    AddPhoneType added = null;
                    apiResult = service.addPhone(items, out added, OnlineConfig.UploadTryTime);
                    // Getting no ids back is treated as a whole-batch failure, and every phone
                    // gets the first API failure, or null.
                    if (added == null || added.mobileSublinkPhoneIdList == null || added.mobileSublinkPhoneIdList.Count == 0)
                    {
                        FailureItem failItem = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failItem = apiResult.Failures[0];
                        }
                        foreach (var addedModel in addedModels)
                        {
                            AddFailureItem(ref progress, addedModel.UUID, addedModel.Num, failItem);
                        }
                    }
                    else
                    {
                        // Only zero ids advance failIndex, so Failures are consumed in order by
                        // the rejected phones. Example: ids [0, 77] give phone 0 Failures[0] and
                        // phone 1 the id 77.
                        int failIndex = 0;
                        for (int i = 0; i < added.mobileSublinkPhoneIdList.Count; i++)
                        {
                            long newId = added.mobileSublinkPhoneIdList[i];
                            // A reply list longer than the input throws
                            // ArgumentOutOfRangeException, which the catch logs. A shorter one
                            // leaves the trailing phones unreported.
                            var addedModel = addedModels[i];
                            if (newId == 0)
                            {
                                FailureItem failItem = null;
                                if (apiResult.Failures != null && apiResult.Failures.Count > failIndex)
                                {
                                    failItem = apiResult.Failures[failIndex];
                                }
                                AddFailureItem(ref progress, addedModel.UUID, addedModel.Num, failItem);
                                failIndex++;
                            }
                            else
                            {
                                // The new id is written onto the model before the success entry
                                // and the Add log task, so both see the server id.
                                addedModel.ID = newId;
                                AddSuccessItem(ref progress, addedModel.UUID, addedModel.ID, addedModel.PlanUUID, addedModel.PlanID, addedModel.GroupUUID, addedModel.GroupID);
                                csvLogHelper.AddWriteTask(addedModel, EUploadDataType.Phone, ETagType.Add);
                            }
                        }
                    }
                }
                else
                {
                    foreach (var addedModel in addedModels)
                    {
                        AddFailureItem(ref progress, addedModel.UUID, addedModel.Num, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only logged, and phones not yet reported get no entry in the returned result.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return progress;
        }
        #endregion
    }
}
