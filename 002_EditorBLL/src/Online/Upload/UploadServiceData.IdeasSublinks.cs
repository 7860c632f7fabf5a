/*
 * Turns ideas and sublinks into request items for the remote creative and sublink services, sends
 * each list as one batch, and records every local item as a success or failure entry in an
 * UploadDataResult. Each call builds a fresh service client from the shared authHeader field. The
 * Add methods match the returned ids to input items by position, store each new id on its item,
 * and treat a zero id as a per-item failure. The Delete methods succeed or fail as a whole batch,
 * while UpdateIdeas fails only the ids the service reports. Successful items are queued on
 * csvLogHelper with their data type and operation, and each internal entry point logs exceptions
 * and returns whatever result it had built so far.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Pro.QH360API.Common;
using Pro.Common;
using Pro.QH360API.Model.Request.CreativeRequest;
using Pro.QH360API.Model;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.BLL.Factory;
using Editor.Domain.EditorDB;
using Pro.QH360API.Services;
using Editor.Domain.Config;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadServiceData
    {
        #region Keyword

        /// <summary>
        /// Maps each keyword to a status-only update item that carries its ID and the status
        /// GetPause derives from its Pause value; no other field is set.
        /// </summary>
        private List<Pro.QH360API.Model.Request.KeywordRequest.UpdateStatusType> BuildKeywordStatusItems(List<MKeyword> modfs)
        {
            // Null or empty input yields null rather than an empty list, so callers must test for
            // null and for zero items alike.
            if (modfs == null || modfs.Count == 0)
            {
                return null;
            }
            try
            {
                List<Pro.QH360API.Model.Request.KeywordRequest.UpdateStatusType> types = new List<Pro.QH360API.Model.Request.KeywordRequest.UpdateStatusType>();
                foreach (MKeyword mKw in modfs)
                {
                    Pro.QH360API.Model.Request.KeywordRequest.UpdateStatusType type = new Pro.QH360API.Model.Request.KeywordRequest.UpdateStatusType();
                    type.id = mKw.ID;
                    type.status = GetPause(mKw.Pause);
                    types.Add(type);
                }
                return types;
            }
            catch (Exception ex)
            {
                // Any exception while mapping is logged and turns the whole batch into null, never
                // a partial list.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        #endregion

        #region Idea

        /// <summary>
        /// Uploads new ideas in one batch and reports each one separately. The reply lists new ids
        /// in request order, so the idea at index i is paired with creativeIdList[i]; no other key
        /// links reply to request.
        /// </summary>
        internal UploadDataResult AddIdeas(List<MIdea> modfs)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Idea);
            try
            {
                APIResult apiRes = new APIResult();
                CreativeService service = new CreativeService(authHeader);

                List<MIdea> serviceData = modfs;

                // _IAdd returns null for empty input or a mapping exception; in both cases nothing
                // is sent and every idea is failed without a fault.
                List<AddItemType> addTypes = _IAdd(serviceData);
                if (addTypes != null && addTypes.Count > 0)
                {
                    Pro.QH360API.Model.Response.CreativeResponse.AddType addRes = null;
                    // UploadTryTime is passed as the try count, and addRes is filled only through
                    // the out parameter.
                    apiRes = service.add(addTypes, out addRes, Editor.Domain.Config.OnlineConfig.UploadTryTime);
                    // A missing reply or an empty id list means no idea was created, so every idea
                    // gets the same fault: the first one the service reported, or null if there
                    // was none.
                    if (null == addRes || addRes.creativeIdList == null || addRes.creativeIdList.Count == 0)
                    {
                        //全部失败
                        FailureItem fault = null;
                        if (apiRes.Failures != null && apiRes.Failures.Count > 0)
                        {
                            fault = apiRes.Failures[0];
                        }
                        foreach (MIdea im in serviceData)
                        {
                            AddFailureItem(ref result, im.UUID, im.Title, fault);
                        }
                    }
                    else
                    {
                        //True,成功可能有部分失败
                        int tempCount = 0;
                        // Mixed outcome: a zero id marks a rejected idea. tempCount counts the
                        // zero ids seen so far and picks the matching fault. For example, ids [5,
                        // 0, 7, 0] with failures [A, B] give idea 1 fault A and idea 3 fault B,
                        // while ideas 0 and 2 succeed.
                        for (int i = 0; i < addRes.creativeIdList.Count; i++)
                        {
                            long id = addRes.creativeIdList[i];
                            MIdea im = serviceData[i];

                            if (id.Equals(0))
                            {
                                FailureItem fault = null;
                                // When the service returned fewer faults than zero ids, the later
                                // failures carry a null fault.
                                if (apiRes.Failures != null && apiRes.Failures.Count > tempCount)
                                {
                                    fault = apiRes.Failures[tempCount];
                                }
                                AddFailureItem(ref result, im.UUID, im.Title, fault);
                                tempCount++;
                            }
                            else
                            {
                                // The new server id is written onto the idea before it is
                                // recorded, so the success entry and the queued write task both
                                // carry it.
                                im.ID = id;

                                AddSuccessItem(ref result, im.UUID, im.ID, im.PlanUUID, im.PlanID, im.GroupUUID, im.GroupID);

                                //写ID回填任务
                                csvLogHelper.AddWriteTask(im, EUploadDataType.Idea, ETagType.Add);
                            }
                        }
                    }
                }
                else
                {
                    //验证失败
                    foreach (MIdea im in serviceData)
                    {
                        // Reached when no request items could be built, so each failure is
                        // recorded without a service fault.
                        AddFailureItem(ref result, im.UUID, im.Title, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere, including in the service call, is logged, and the partly
                // filled result is still returned, so items handled before the throw keep their
                // entries.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes ideas by their server IDs in one call; the outcome is all or nothing and depends
        /// only on apiRes.Status.
        /// </summary>
        internal UploadDataResult DeleteIdeas(List<MIdea> modfs)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Idea);
            try
            {
                APIResult apiRes = new APIResult();
                CreativeService service = new CreativeService(authHeader);


                List<MIdea> serviceData = modfs;

                // Select throws on a null list, which the catch turns into an empty result. ToList
                // never returns null, so only the count matters below; an empty input sends
                // nothing and records nothing.
                List<long> ids = serviceData.Select(c => c.ID).ToList();
                if (ids != null && ids.Count > 0)
                {
                    Pro.QH360API.Model.Response.CreativeResponse.DeleteByIdListType deleteRes = null;
                    // Unlike add and update, no try count is passed here.
                    apiRes = service.deleteByIdList(ids, out deleteRes);
                    // Only Success counts; any other status fails every idea with the first
                    // reported fault, or with null.
                    if (apiRes.Status == ResultStatus.Success)
                    {
                        foreach (MIdea im in serviceData)
                        {
                            AddSuccessItem(ref result, im.UUID, im.ID, im.PlanUUID, im.PlanID, im.GroupUUID, im.GroupID);

                            //写ID回填任务
                            csvLogHelper.AddWriteTask(im, EUploadDataType.Idea, ETagType.Delete);
                        }
                    }
                    else
                    {
                        FailureItem fault = null;
                        if (apiRes.Failures != null && apiRes.Failures.Count > 0)
                        {
                            fault = apiRes.Failures[0];
                        }
                        foreach (MIdea im in serviceData)
                        {
                            AddFailureItem(ref result, im.UUID, im.Title, fault);
                        }
                    }
                }
                else
                {
                    foreach (MIdea im in serviceData)
                    {
                        AddFailureItem(ref result, im.UUID, im.Title, null);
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
        /// Sends only the changed fields of existing ideas and decides success by elimination.
        /// hasSetIds collects the IDs of failed ideas, and at the end every idea whose ID is not in
        /// it is recorded as a success and queued as an Update write task. Ideas that share one ID
        /// therefore share one outcome.
        /// </summary>
        internal UploadDataResult UpdateIdeas(List<MIdea> modfs)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Idea);
            try
            {
                APIResult apiRes = new APIResult();
                CreativeService service = new CreativeService(authHeader);

                List<MIdea> serviceData = modfs;

                // Used as a set of failed IDs; each value simply repeats its key.
                ConcurrentDictionary<long, long> hasSetIds = new ConcurrentDictionary<long, long>();
                List<MIdea> hasSetIdeas = new List<MIdea>();
                // hasSetIds is still empty here, so every idea is copied into hasSetIdeas,
                // including duplicates by ID.
                foreach (MIdea idea in serviceData)
                {
                    if (!hasSetIds.ContainsKey(idea.ID))
                    {
                        hasSetIdeas.Add(idea);
                    }
                }

                // With an empty input the call is skipped, and the final loop then records
                // nothing.
                if (hasSetIdeas.Count > 0)
                {
                    // A null or empty list means nothing is sent. All items are then marked
                    // failed.
                    List<UpdateItemType> types = BuildIdeaUpdateItems(hasSetIdeas);
                    if (types != null && types.Count > 0)
                    {
                        Pro.QH360API.Model.Response.CreativeResponse.UpdateType setRes = null;
                        // BuildIdeaUpdateItems has already appended ModfColumn change records to
                        // each idea, and a failed call below does not remove them.
                        apiRes = service.update(types, out setRes, Editor.Domain.Config.OnlineConfig.UploadTryTime);
                        // Only a null reply or an Exception status fails the whole batch; any
                        // other status with a reply goes on to the per-id check below.
                        if (null == setRes || apiRes.Status == ResultStatus.Exception)
                        {
                            //全部失败
                            FailureItem fault = null;
                            if (apiRes.Failures != null && apiRes.Failures.Count > 0)
                            {
                                fault = apiRes.Failures[0];
                            }
                            // types holds one item per idea, each with that idea's ID, so marking
                            // these IDs marks every idea in the batch as failed and keeps them out
                            // of the success loop.
                            foreach (UpdateItemType it in types)
                            {
                                hasSetIds[it.id] = it.id;
                            }
                            foreach (MIdea im in hasSetIdeas)
                            {
                                AddFailureItem(ref result, im.UUID, im.Title, fault);
                            }
                        }
                        else
                        {
                            // failCreativeIds arrives as JSON text of an id array and is parsed
                            // here. A null or empty list means no idea failed, so the final loop
                            // records all of them as successes.
                            List<long> failIds = JsonHelper.Deserialize<List<long>>(setRes.failCreativeIds);
                            if (failIds != null && failIds.Count > 0)
                            {
                                // Indexes ideas by ID so that each reported failed ID can be
                                // mapped back to its idea; with duplicate IDs the later idea wins.
                                ConcurrentDictionary<long, MIdea> failDataDic = new ConcurrentDictionary<long, MIdea>();
                                foreach (MIdea idea in hasSetIdeas)
                                {
                                    failDataDic[idea.ID] = idea;
                                }

                                //True,成功可能有部分失败
                                for (int i = 0; i < failIds.Count; i++)
                                {
                                    long failId = failIds[i];
                                    // The indexer throws for an ID that is not in the batch; the
                                    // catch then logs it, and the method returns before any
                                    // success entry is recorded.
                                    MIdea im = failDataDic[failId];
                                    FailureItem fault = null;
                                    // Faults are paired with failed IDs by position: the i-th
                                    // failed ID takes Failures[i], or null when there are fewer
                                    // faults.
                                    if (apiRes.Failures != null && i < apiRes.Failures.Count)
                                    {
                                        fault = apiRes.Failures[i];
                                    }
                                    // Marking the ID keeps the idea out of the success loop. For
                                    // example, ideas 11, 12 and 13 with failCreativeIds [12] give
                                    // one failure for 12 and successes for 11 and 13.
                                    hasSetIds[im.ID] = im.ID;
                                    AddFailureItem(ref result, im.UUID, im.Title, fault);
                                }
                            }
                        }
                    }
                    else
                    {
                        // No update items were built, so every idea in the batch is marked failed
                        // without a service fault.
                        foreach (MIdea im in hasSetIdeas)
                        {
                            hasSetIds[im.ID] = im.ID;
                            AddFailureItem(ref result, im.UUID, im.Title, null);
                        }
                    }
                }

                // Runs after all failure marking and is reached only if nothing above threw; every
                // idea not marked failed is a success here.
                foreach (MIdea im in serviceData)
                {
                    if (!hasSetIds.ContainsKey(im.ID))
                    {
                        AddSuccessItem(ref result, im.UUID, im.ID, im.PlanUUID, im.PlanID, im.GroupUUID, im.GroupID);

                        //写ID回填任务
                        csvLogHelper.AddWriteTask(im, EUploadDataType.Idea, ETagType.Update);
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

        #region IdeaConvert

        /// <summary>
        /// Maps each new idea to a full add item with every field set, unlike the update builder,
        /// which sends only changed fields. Null or empty input and any mapping exception both
        /// yield null.
        /// </summary>
        private List<AddItemType> _IAdd(List<MIdea> modfs)
        {
            if (modfs == null || modfs.Count == 0)
            {
                return null;
            }
            try
            {
                List<AddItemType> types = new List<AddItemType>();
                foreach (MIdea im in modfs)
                {
                    AddItemType type = new AddItemType();
                    type.status = GetPause(im.Pause);
                    type.groupId = im.GroupID;
                    // The first element of SplitCaretPair's result becomes description1, and the
                    // second, when present, becomes description2; later elements are not sent.
                    // Desc2 goes separately into descSecondLine.
                    string[] descs = SplitCaretPair(im.Desc1);
                    type.title = im.Title;
                    type.description1 = descs[0];
                    type.description2 = descs.Length > 1 ? descs[1] : "";
                    type.descSecondLine = im.Desc2;
                    type.destinationUrl = im.VisitUrl;
                    type.displayUrl = im.ShowUrl;
                    type.mobileDestinationUrl = im.MobileVisitUrl;
                    type.mobileDisplayUrl = im.MobileShowUrl;
                    // The IsMedical value is sent as its integer form in attribute.
                    type.attribute = (int)im.IsMedical;
                    types.Add(type);
                }
                return types;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds update items that carry the ID plus only the fields whose value differs from its
        /// Bak copy, and appends one ModfColumn before/after record to im.Modfs for each change.
        /// The ideas themselves are mutated, so calling this twice on the same list adds the change
        /// records twice.
        /// </summary>
        private List<UpdateItemType> BuildIdeaUpdateItems(List<MIdea> modfs)
        {
            if (modfs == null || modfs.Count == 0)
            {
                return null;
            }
            try
            {
                List<UpdateItemType> types = new List<UpdateItemType>();
                foreach (MIdea im in modfs)
                {
                    UpdateItemType type = new UpdateItemType();
                    type.id = im.ID;
                    // The request gets the GetPause status, while the change record stores the
                    // GetPauseDes text of the old and new values.
                    if (im.Pause != im.PauseBak)
                    {
                        type.status = GetPause(im.Pause);
                        im.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = GetPauseDes(im.PauseBak),
                            ColumnAfter = GetPauseDes(im.Pause),
                            Column = ResourceCommon.STR_ModfColumn_Status
                        });
                    }
                    // The change record uses the binder text of both values under the Status
                    // column label.
                    if (im.IsMedical != im.IsMedicalBak)
                    {
                        type.attribute = (int)im.IsMedical;
                        im.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = im.IsMedicalBak.GetAttachBinderData(),
                            ColumnAfter = im.IsMedical.GetAttachBinderData(),
                            Column = ResourceCommon.STR_ModfColumn_Status
                        });
                    }
                    if (im.Title != im.TitleBak)
                    {
                        type.title = im.Title;
                        im.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = im.TitleBak,
                            ColumnAfter = im.Title,
                            Column = ResourceCommon.STR_ModfColumn_Title
                        });
                    }
                    // description1 and description2 both come from Desc1, and descSecondLine comes
                    // from Desc2, so a change in either resends all three fields together, while
                    // change records are added only for the field that changed. For example,
                    // editing only Desc2 resends the split Desc1 unchanged but logs only a Desc2
                    // record.
                    if (im.Desc1 != im.Desc1Bak || im.Desc2 != im.Desc2Bak)
                    {
                        string[] descs = SplitCaretPair(im.Desc1);
                        type.description1 = descs[0];
                        type.description2 = descs.Length > 1 ? descs[1] : "";
                        type.descSecondLine = im.Desc2;
                        if (im.Desc1 != im.Desc1Bak)
                        {
                            im.Modfs.Add(new ModfColumn()
                            {
                                ColumnBefore = im.Desc1Bak,
                                ColumnAfter = im.Desc1,
                                Column = ResourceCommon.STR_ModfColumn_Desc1
                            });
                        }
                        if (im.Desc2 != im.Desc2Bak)
                        {
                            im.Modfs.Add(new ModfColumn()
                            {
                                ColumnBefore = im.Desc2Bak,
                                ColumnAfter = im.Desc2,
                                Column = ResourceCommon.STR_ModfColumn_Desc2
                            });
                        }
                    }
                    // The URL fields follow the same pattern, each compared and recorded on its
                    // own.
                    if (im.VisitUrl != im.VisitUrlBak)
                    {
                        type.destinationUrl = im.VisitUrl;
                        im.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = im.VisitUrlBak,
                            ColumnAfter = im.VisitUrl,
                            Column = ResourceCommon.STR_ModfColumn_VisitUrl
                        });
                    }
                    if (im.ShowUrl != im.ShowUrlBak)
                    {
                        type.displayUrl = im.ShowUrl;
                        im.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = im.ShowUrlBak,
                            ColumnAfter = im.ShowUrl,
                            Column = ResourceCommon.STR_ModfColumn_ShowUrl
                        });
                    }
                    if (im.MobileVisitUrl != im.MobileVisitUrlBak)
                    {
                        type.mobileDestinationUrl = im.MobileVisitUrl;
                        im.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = im.MobileVisitUrlBak,
                            ColumnAfter = im.MobileVisitUrl,
                            Column = ResourceCommon.STR_ModfColumn_MobileVisitUrl
                        });
                    }
                    if (im.MobileShowUrl != im.MobileShowUrlBak)
                    {
                        type.mobileDisplayUrl = im.MobileShowUrl;
                        im.Modfs.Add(new ModfColumn()
                        {
                            ColumnBefore = im.MobileShowUrlBak,
                            ColumnAfter = im.MobileShowUrl,
                            Column = ResourceCommon.STR_ModfColumn_MobileShowUrl
                        });
                    }
                    // An idea with no changes still yields an item with only its ID set, so it is
                    // sent too.
                    types.Add(type);
                }
                return types;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same shape as the keyword status builder, but for ideas: ID plus GetPause status, and
        /// null on null, empty or failing input.
        /// </summary>
        private List<UpdateStatusType> BuildIdeaStatusItems(List<MIdea> modfs)
        {
            if (modfs == null || modfs.Count == 0)
            {
                return null;
            }
            try
            {
                List<UpdateStatusType> types = new List<UpdateStatusType>();
                foreach (MIdea idea in modfs)
                {
                    UpdateStatusType type = new UpdateStatusType();
                    type.id = idea.ID;
                    type.status = GetPause(idea.Pause);
                    types.Add(type);
                }
                return types;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        #endregion

        #region Sublink

        /// <summary>
        /// Same flow as AddIdeas for sublinks: reply ids are matched to input sublinks by position,
        /// a zero id is a failure, and Desc serves as the label on failure entries.
        /// </summary>
        internal UploadDataResult AddSublinks(List<MSublink> modfs)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Sublink);
            try
            {
                APIResult apiRes = new APIResult();
                SublinkService service = new SublinkService(authHeader);

                List<MSublink> serviceData = modfs;

                // If BuildAddSublinkItems returns null or an empty list, nothing is sent and every
                // sublink fails with no fault.
                List<Pro.QH360API.Model.Request.SublinkRequest.AddSublinkItemType> addTypes = BuildAddSublinkItems(serviceData);
                if (addTypes != null && addTypes.Count > 0)
                {
                    Pro.QH360API.Model.Response.SublinkResponse.AddType addRes = null;
                    apiRes = service.add(addTypes, out addRes, Editor.Domain.Config.OnlineConfig.UploadTryTime);
                    // With no reply or no ids, every sublink gets the first reported fault, or
                    // null.
                    if (null == addRes || addRes.sublinkIdList == null || addRes.sublinkIdList.Count == 0)
                    {
                        //全部失败
                        FailureItem fault = null;
                        if (apiRes.Failures != null && apiRes.Failures.Count > 0)
                        {
                            fault = apiRes.Failures[0];
                        }
                        foreach (MSublink sub in serviceData)
                        {
                            AddFailureItem(ref result, sub.UUID, sub.Desc, fault);
                        }
                    }
                    else
                    {
                        //True,成功可能有部分失败
                        int tempCount = 0;
                        // As in AddIdeas, tempCount counts the zero ids so far and picks the next
                        // fault. For example, ids [0, 9] with failures [A] fail sublink 0 with A
                        // and give sublink 1 the id 9.
                        for (int i = 0; i < addRes.sublinkIdList.Count; i++)
                        {
                            long id = addRes.sublinkIdList[i];
                            MSublink sub = serviceData[i];
                            if (id.Equals(0))
                            {
                                FailureItem fault = null;
                                if (apiRes.Failures != null && apiRes.Failures.Count > tempCount)
                                {
                                    fault = apiRes.Failures[tempCount];
                                }
                                AddFailureItem(ref result, sub.UUID, sub.Desc, fault);
                                tempCount++;
                            }
                            else
                            {
                                // The new id is stored on the sublink before the success entry and
                                // the write task use it.
                                sub.ID = id;

                                AddSuccessItem(ref result, sub.UUID, sub.ID, sub.PlanUUID, sub.PlanID, sub.GroupUUID, sub.GroupID);

                                //写ID回填任务
                                csvLogHelper.AddWriteTask(sub, EUploadDataType.Sublink, ETagType.Add);
                            }
                        }
                    }
                }
                else
                {
                    //验证失败
                    foreach (MSublink sub in serviceData)
                    {
                        AddFailureItem(ref result, sub.UUID, sub.Desc, null);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged; entries recorded before the throw are kept in the returned result.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Deletes sublinks by server ID in one call. Success marks every sublink done and queues a
        /// Delete write task; any other status fails them all with the first reported fault.
        /// </summary>
        internal UploadDataResult DeleteSublinks(List<MSublink> modfs)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Sublink);
            try
            {
                APIResult apiRes = new APIResult();
                SublinkService service = new SublinkService(authHeader);

                List<MSublink> serviceData = modfs;
                // A null list throws inside Select and ends in the catch; an empty list sends
                // nothing and records nothing.
                List<long> ids = serviceData.Select(c => c.ID).ToList();
                if (ids != null && ids.Count > 0)
                {
                    Pro.QH360API.Model.Response.SublinkResponse.DeleteByIdListType deleteRes = null;
                    // As with ideas, delete passes no try count.
                    apiRes = service.deleteByIdList(ids, out deleteRes);
                    if (apiRes.Status == ResultStatus.Success)
                    {
                        foreach (MSublink sub in serviceData)
                        {
                            AddSuccessItem(ref result, sub.UUID, sub.ID, sub.PlanUUID, sub.PlanID, sub.GroupUUID, sub.GroupID);

                            //写ID回填任务
                            csvLogHelper.AddWriteTask(sub, EUploadDataType.Sublink, ETagType.Delete);

                        }
                    }
                    else
                    {
                        FailureItem fault = null;
                        if (apiRes.Failures != null && apiRes.Failures.Count > 0)
                        {
                            fault = apiRes.Failures[0];
                        }
                        foreach (MSublink im in serviceData)
                        {
                            AddFailureItem(ref result, im.UUID, im.Desc, fault);
                        }
                    }
                }
                else
                {
                    //验证失败
                    foreach (MSublink sub in serviceData)
                    {
                        AddFailureItem(ref result, sub.UUID, sub.Desc, null);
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
