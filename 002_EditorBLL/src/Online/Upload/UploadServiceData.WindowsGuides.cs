/*
 * Builds FengWuService requests from edited window and guide records and uploads guides, gathering
 * each record's outcome in an UploadDataResult. The three window builders convert records through
 * BWindows.ConvertToAPIModel. They replace local image paths with Base64 file contents and share
 * the ImageBase64Cache between calls. The guide upload methods call builder helpers, send
 * requests, and collect the IDs of failed guides in a dictionary. Every other guide then gets a
 * success entry and a CSV log task. Exceptions are caught and logged: the builders then return
 * null, and the upload methods return the result gathered so far.
 */
namespace Editor.BLL.Online.Upload
{
    using Editor.BLL.EditorDB;
    using Editor.Domain.Common;
    using Editor.Domain.CommEnum;
    using Editor.Domain.Common.Upload;
    using Editor.Domain.Config;
    using Editor.Domain.EditorDB;
    using Pro.Common;
    using Pro.QH360API.Common;
    using Pro.QH360API.Model.Request.FengWuRequest;
    using Pro.QH360API.Model.Response.FengWuResponse;
    using Pro.QH360API.Services;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using UpdateStatusByIdListType = Pro.QH360API.Model.Request.FengWuRequest.UpdateStatusByIdListType;

    public partial class UploadServiceData
    {
        /// <summary>
        /// Builds the add request for one window record. The record's GroupID becomes the only
        /// entry of groupIdList, the converted window items are serialized into the windows string,
        /// and status comes from GetPause(c.Pause). Returns null for a null record, or when any
        /// step throws after the exception is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private AddItemType BuildWindowsAddItem(MWindows c)
        {
            if (c == null)
            {
                return null;
            }
            try
            {
                AddItemType type;
                type = new AddItemType
                {
                    groupIdList = new List<long> {
                        c.GroupID
                    }
                };
                // ConvertToAPIModel may give null or an empty list; both go to the else branch,
                // which sends the JSON of an empty list rather than leaving windows unset.
                List<WindowsType> list = BWindows.ConvertToAPIModel(c);
                if ((list != null) && (list.Count > 0))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        string image;
                        // A null or empty image stays as it is. A non-empty value is treated as a
                        // local file path: an existing file is replaced by its Base64 contents, a
                        // missing one by an empty string.
                        if (!string.IsNullOrEmpty(list[i].image))
                        {
                            image = list[i].image;
                            if (File.Exists(image))
                            {
                                // The cache is keyed by file path and also used by
                                // BuildWindowsUpdateItems, so the lock keeps the check and the
                                // store together. While a path stays in the cache, later calls
                                // reuse the stored text even if the file has changed since.
                                lock (this.ImageBase64Cache)
                                {
                                    if (this.ImageBase64Cache.ContainsKey(image))
                                    {
                                        list[i].image = this.ImageBase64Cache[image];
                                        // continue leaves the lock block, which releases the lock,
                                        // and moves to the next item.
                                        continue;
                                    }
                                    // The file read happens inside the lock, so other callers
                                    // building window requests wait for it. A read error
                                    // propagates to the catch, and the whole method returns null.
                                    string str2 = Convert.ToBase64String(File.ReadAllBytes(image));
                                    this.ImageBase64Cache[image] = str2;
                                    list[i].image = str2;
                                }
                                continue;
                            }
                            list[i].image = "";
                        }
                    }
                    // The items, now holding Base64 text or empty strings, are sent as one JSON
                    // string rather than as a list.
                    type.windows = JsonHelper.SerializeObject(list);
                }
                else
                {
                    type.windows = JsonHelper.SerializeObject(new List<WindowsType>());
                }
                type.status = GetPause(c.Pause);
                return type;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
            return null;
        }

        /// <summary>
        /// Builds one update item per window, keyed by the record's ID, with the converted items as
        /// data. Unlike the add builder, the list goes into data without JSON serialization, and a
        /// null conversion leaves data null. Returns null for a null or empty input, and for the
        /// whole batch if any record throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<UpdateItemType> BuildWindowsUpdateItems(List<MWindows> c)
        {
            if ((c == null) || (c.Count == 0))
            {
                return null;
            }
            try
            {
                List<UpdateItemType> list = new List<UpdateItemType> ();
                foreach (MWindows windowss in c)
                {
                    UpdateItemType item;
                    item = new UpdateItemType
                    {
                        id = windowss.ID
                    };
                    List<WindowsType> l = BWindows.ConvertToAPIModel(windowss);
                    if ((l != null) && (l.Count > 0))
                    {
                        for (int i = 0; i < l.Count; i++)
                        {
                            string image;
                            // Same image rule as in BuildWindowsAddItem: Base64 for an existing
                            // file, an empty string for a missing one, unchanged when empty.
                            if (!string.IsNullOrEmpty(l[i].image))
                            {
                                image = l[i].image;
                                if (File.Exists(image))
                                {
                                    lock (this.ImageBase64Cache)
                                    {
                                        if (this.ImageBase64Cache.ContainsKey(image))
                                        {
                                            l[i].image = this.ImageBase64Cache[image];
                                            continue;
                                        }
                                        string str2 = Convert.ToBase64String(File.ReadAllBytes(image));
                                        this.ImageBase64Cache[image] = str2;
                                        l[i].image = str2;
                                    }
                                    continue;
                                }
                                l[i].image = "";
                            }
                        }
                    }
                    // The item is added even when conversion gave null or an empty list, so every
                    // input window has exactly one entry.
                    item.data = l;
                    list.Add(item);
                }
                return list;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
            return null;
        }

        /// <summary>
        /// Collects every window ID into a single status request. status is reassigned on each
        /// pass, so the request carries the pause value of the last window in the list. For
        /// example, windows with pause values A, B, B send GetPause(B) for all three IDs. Returns
        /// null for a null or empty list, or after logging an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private UpdateStatusByIdListType BuildWindowsStatusUpdate(List<MWindows> c)
        {
            if ((c == null) || (c.Count == 0))
            {
                return null;
            }
            try
            {
                UpdateStatusByIdListType type;
                type = new UpdateStatusByIdListType
                {
                    idList = new List<long>()
                };
                foreach (MWindows windowss in c)
                {
                    type.idList.Add(windowss.ID);
                    type.status = GetPause(windowss.Pause);
                    // Side effect on the input: each window whose pause differs from its backup
                    // gets a ModfColumn entry holding the old and new pause descriptions. The
                    // entry is added while the request is built, so it stays on the window
                    // whatever happens to the request afterwards.
                    if (windowss.Pause != windowss.PauseBak)
                    {
                        windowss.Modfs.Add(new ModfColumn
                        {
                            ColumnBefore = GetPauseDes(windowss.PauseBak),
                            ColumnAfter = GetPauseDes(windowss.Pause),
                            Column = StringTable.StringTable.Get(21138)
                        });
                    }
                }
                return type;
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
            return null;
        }

        /// <summary>
        /// Sends one add request per guide and passes OnlineConfig.UploadTryTime to each call. A
        /// guide fails when its builder returns null or the response has no success entry.
        /// Otherwise, its server ID is written into guides.ID, a success is recorded, and an Add
        /// CSV log task is queued. A null list throws inside the try, is logged, and gives an empty
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadGuidesAdd(List<MGuides> c)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Guides);
            try
            {
                APIResult result2 = new APIResult();
                // A new service is created for each call with this instance's authHeader.
                FengWuService service = new FengWuService(this.authHeader);
                foreach (MGuides guides in c)
                {
                    AddItemType type = this.BuildGuideAddItem(guides);
                    if (type != null)
                    {
                        AddType type2 = null;
                        result2 = service.@add(type, out type2, OnlineConfig.UploadTryTime);
                        // A null response or an empty success list means the guide was not
                        // created. The first transport-level failure from APIResult is attached if
                        // there is one; otherwise the failure carries null.
                        if ((type2 == null) || ((type2.success == null) || (type2.success.Count == 0)))
                        {
                            FailureItem fail = null;
                            if ((result2.Failures != null) && (result2.Failures.Count > 0))
                            {
                                fail = result2.Failures[0];
                            }
                            this.AddFailureItem(ref result, guides.UUID, this.GetFWType(EUploadDataType.Guides), fail);
                            continue;
                        }
                        // A response can hold both failures and successes. Only the first entry of
                        // each is read, and both are recorded, so one guide can appear in the
                        // result as a failure and as a success.
                        if ((type2.failures != null) && (type2.failures.Count > 0))
                        {
                            FailureItem item = new FailureItem
                            {
                                id = type2.failures[0].id,
                                code = type2.failures[0].code,
                                desc = type2.failures[0].type,
                                message = type2.failures[0].message
                            };
                            this.AddFailureItem(ref result, guides.UUID, this.GetFWType(EUploadDataType.Guides), item);
                        }
                        if ((type2.success != null) && (type2.success.Count > 0))
                        {
                            // The caller's guide object keeps the server-assigned ID after this
                            // method returns.
                            guides.ID = type2.success[0].id;
                            this.AddSuccessItem(ref result, guides.UUID, guides.ID, guides.PlanUUID, guides.PlanID, guides.GroupUUID, guides.GroupID);
                            this.csvLogHelper.AddWriteTask<MGuides>(guides, EUploadDataType.Guides, ETagType.Add);
                        }
                        continue;
                    }
                    // Reached only when BuildGuideAddItem returned null; the failure carries no
                    // detail item.
                    this.AddFailureItem(ref result, guides.UUID, this.GetFWType(EUploadDataType.Guides), null);
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
            return result;
        }

        /// <summary>
        /// Sends a single status request covering every guide in the list. The status built from
        /// the guides is replaced by StringTable entry 21406, so the guides' own pause values do
        /// not decide what is sent. Failed IDs are collected in the dictionary. Each guide whose ID
        /// is absent afterwards is reported as succeeded and logged with the Delete tag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadGuidesStatus(List<MGuides> c)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Guides);
            try
            {
                APIResult result2 = new APIResult();
                FengWuService service = new FengWuService(this.authHeader);
                ConcurrentDictionary<long, long> dictionary = new ConcurrentDictionary<long, long>();
                UpdateStatusByIdListType type = this.BuildGuideStatusUpdate(c);
                if (type != null)
                {
                    type.status = StringTable.StringTable.Get(21406);
                    Pro.QH360API.Model.Response.FengWuResponse.UpdateStatusByIdListType type3 = null;
                    result2 = service.updateStatusByIdList(type, out type3);
                    // Only a null response or a Failure status fails the batch, and then every
                    // guide gets the same first failure item. Per-item failures inside a non-null
                    // response are not read here, so those guides are counted as succeeded.
                    if ((type3 == null) || (result2.Status == ResultStatus.Failure))
                    {
                        FailureItem item = null;
                        if ((result2.Failures != null) && (result2.Failures.Count > 0))
                        {
                            item = result2.Failures[0];
                        }
                        foreach (MGuides guides in c)
                        {
                            dictionary[guides.ID] = guides.ID;
                        }
                        foreach (MGuides guides2 in c)
                        {
                            this.AddFailureItem(ref result, guides2.UUID, this.GetFWType(EUploadDataType.Guides), item);
                        }
                    }
                }
                else
                {
                    // When BuildGuideStatusUpdate returns null, no call is made and every guide is
                    // marked failed without detail.
                    foreach (MGuides guides3 in c)
                    {
                        dictionary[guides3.ID] = guides3.ID;
                        this.AddFailureItem(ref result, guides3.UUID, this.GetFWType(EUploadDataType.Guides), null);
                    }
                }
                // Outcomes are matched by ID, so guides that share an ID share their outcome: one
                // failed entry in the dictionary blocks the success entry for all of them.
                foreach (MGuides guides4 in c)
                {
                    if (!dictionary.ContainsKey(guides4.ID))
                    {
                        this.AddSuccessItem(ref result, guides4.UUID, guides4.ID, guides4.PlanUUID, guides4.PlanID, guides4.GroupUUID, guides4.GroupID);
                        this.csvLogHelper.AddWriteTask<MGuides>(guides4, EUploadDataType.Guides, ETagType.Delete);
                    }
                }
            }
            catch (Exception exception)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
            return result;
        }

        /// <summary>
        /// Uploads edited guides in stages: a content update for guides whose titles, texts or URLs
        /// differ from their backup values, status requests for guides whose pause changed, and
        /// then the final report. The dictionary holds the IDs of guides that have already failed,
        /// and a guide that fails the content stage is left out of the status stage. Example: guide
        /// A (ID 5) has a changed Title1 and guide B (ID 7) has only a changed pause. If the update
        /// response lists a failure for ID 5, the dictionary holds 5, only B gets a status request,
        /// and the result shows A as failed and B as succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadGuidesUpdate(List<MGuides> c)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Guides);
            try
            {
                APIResult result2 = new APIResult();
                FengWuService service = new FengWuService(this.authHeader);
                ConcurrentDictionary<long, long> dictionary = new ConcurrentDictionary<long, long>();
                List<MGuides> list = new List<MGuides>();
                // Each guide is compared with its backup fields in order: Title1 to Title3, Text11
                // to Text110, Text21 to Text210, Text31 to Text310, then the Url fields in the
                // same pattern. The first difference adds the guide once and skips the remaining
                // checks. Pause is not part of this test.
                foreach (MGuides guides in c)
                {
                    if (dictionary.ContainsKey(guides.ID))
                    {
                        continue;
                    }
                    if (guides.Title1 != guides.Title1Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Title2 != guides.Title2Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Title3 != guides.Title3Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text11 != guides.Text11Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text12 != guides.Text12Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text13 != guides.Text13Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text14 != guides.Text14Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text15 != guides.Text15Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text16 != guides.Text16Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text17 != guides.Text17Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text18 != guides.Text18Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text19 != guides.Text19Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text110 != guides.Text110Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text21 != guides.Text21Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text22 != guides.Text22Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text23 != guides.Text23Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text24 != guides.Text24Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text25 != guides.Text25Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text26 != guides.Text26Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text27 != guides.Text27Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text28 != guides.Text28Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text29 != guides.Text29Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text210 != guides.Text210Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text31 != guides.Text31Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text32 != guides.Text32Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text33 != guides.Text33Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text34 != guides.Text34Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text35 != guides.Text35Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text36 != guides.Text36Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text37 != guides.Text37Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text38 != guides.Text38Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text39 != guides.Text39Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Text310 != guides.Text310Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url11 != guides.Url11Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url12 != guides.Url12Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url13 != guides.Url13Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url14 != guides.Url14Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url15 != guides.Url15Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url16 != guides.Url16Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url17 != guides.Url17Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url18 != guides.Url18Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url19 != guides.Url19Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url110 != guides.Url110Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url21 != guides.Url21Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url22 != guides.Url22Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url23 != guides.Url23Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url24 != guides.Url24Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url25 != guides.Url25Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url26 != guides.Url26Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url27 != guides.Url27Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url28 != guides.Url28Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url29 != guides.Url29Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url210 != guides.Url210Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url31 != guides.Url31Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url32 != guides.Url32Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url33 != guides.Url33Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url34 != guides.Url34Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url35 != guides.Url35Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url36 != guides.Url36Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url37 != guides.Url37Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    if (guides.Url38 != guides.Url38Bak)
                    {
                        list.Add(guides);
                        continue;
                    }
                    // The last two URL checks end the chain with if and else instead of continue;
                    // the effect is the same because nothing follows in the loop body.
                    if (guides.Url39 != guides.Url39Bak)
                    {
                        list.Add(guides);
                    }
                    else if (guides.Url310 != guides.Url310Bak)
                    {
                        list.Add(guides);
                    }
                }
                // The update request goes out only when at least one guide has a changed title,
                // text or URL. If the build step returns null or an empty list, every changed
                // guide is marked failed.
                if (list.Count > 0)
                {
                    List<UpdateItemType> list2 = this.BuildGuideUpdateItems(list);
                    if ((list2 != null) && (list2.Count > 0))
                    {
                        UpdateType type = null;
                        result2 = service.update(list2, out type, OnlineConfig.UploadTryTime);
                        // A null response or a Failure status fails the whole batch. The built
                        // items' IDs go into the dictionary, which keeps these guides out of the
                        // status stage and the success report. Each changed guide gets the first
                        // transport failure.
                        if ((type == null) || (result2.Status == ResultStatus.Failure))
                        {
                            FailureItem item = null;
                            if ((result2.Failures != null) && (result2.Failures.Count > 0))
                            {
                                item = result2.Failures[0];
                            }
                            foreach (UpdateItemType type2 in list2)
                            {
                                dictionary[type2.id] = type2.id;
                            }
                            foreach (MGuides guides2 in list)
                            {
                                this.AddFailureItem(ref result, guides2.UUID, this.GetFWType(EUploadDataType.Guides), item);
                            }
                        }
                        else if ((type.failures != null) && (type.failures.Count > 0))
                        {
                            // On a partly failed response, guides are looked up by the ID the
                            // server returns. An ID that is not in list makes the indexer throw
                            // KeyNotFoundException. The outer catch then logs it, and the method
                            // returns without the status stage or the success report. Guides with
                            // a duplicate ID collapse to the last one in list.
                            ConcurrentDictionary<long, MGuides> dictionary2 = new ConcurrentDictionary<long, MGuides>();
                            foreach (MGuides guides3 in list)
                            {
                                dictionary2[guides3.ID] = guides3;
                            }
                            for (int i = 0; i < type.failures.Count; i++)
                            {
                                UpdateFailuresType type3 = type.failures[i];
                                long num2 = type3.id;
                                MGuides guides4 = dictionary2[num2];
                                FailureItem item2 = new FailureItem
                                {
                                    id = type3.id,
                                    code = type3.code,
                                    desc = type3.type,
                                    message = type3.message
                                };
                                dictionary[guides4.ID] = guides4.ID;
                                this.AddFailureItem(ref result, guides4.UUID, this.GetFWType(EUploadDataType.Guides), item2);
                            }
                        }
                    }
                    else
                    {
                        // The builder gave null or no items, so no request is sent and every
                        // changed guide fails without detail.
                        foreach (MGuides guides2 in list)
                        {
                            dictionary[guides2.ID] = guides2.ID;
                            this.AddFailureItem(ref result, guides2.UUID, this.GetFWType(EUploadDataType.Guides), null);
                        }
                    }
                }
                // Pause changes are sent even for guides whose content did not change, but not for
                // guides that failed in the content stage.
                List<MGuides> list3 = new List<MGuides>();
                foreach (MGuides guides5 in c)
                {
                    if (!dictionary.ContainsKey(guides5.ID) && (guides5.Pause != guides5.PauseBak))
                    {
                        list3.Add(guides5);
                    }
                }
                // One status goes with each request, so each pause value gets its own request.
                foreach (List<MGuides> list4 in list3.GroupBy(g => g.Pause).Select(g => g.ToList()))
                {
                    UpdateStatusByIdListType type4 = this.BuildGuideStatusUpdate(list4);
                    // When BuildGuideStatusUpdate returns null for a group, nothing is sent and
                    // its guides are not marked failed, so they are reported as succeeded below.
                    if (type4 != null)
                    {
                        Pro.QH360API.Model.Response.FengWuResponse.UpdateStatusByIdListType type5 = null;
                        result2 = service.updateStatusByIdList(type4, out type5);
                        // As in UploadGuidesStatus, only a null response or a Failure status fails
                        // the group, and every guide in it gets the same first failure item.
                        if ((type5 == null) || (result2.Status == ResultStatus.Failure))
                        {
                            FailureItem item3 = null;
                            if ((result2.Failures != null) && (result2.Failures.Count > 0))
                            {
                                item3 = result2.Failures[0];
                            }
                            foreach (MGuides guides6 in list4)
                            {
                                dictionary[guides6.ID] = guides6.ID;
                            }
                            foreach (MGuides guides7 in list4)
                            {
                                this.AddFailureItem(ref result, guides7.UUID, this.GetFWType(EUploadDataType.Guides), item3);
                            }
                        }
                    }
                }
                // Every guide not in the dictionary is reported as succeeded and logged with the
                // Update tag. This includes guides with no content or pause change, which were
                // never sent.
                foreach (MGuides guides8 in c)
                {
                    if (!dictionary.ContainsKey(guides8.ID))
                    {
                        this.AddSuccessItem(ref result, guides8.UUID, guides8.ID, guides8.PlanUUID, guides8.PlanID, guides8.GroupUUID, guides8.GroupID);
                        this.csvLogHelper.AddWriteTask<MGuides>(guides8, EUploadDataType.Guides, ETagType.Update);
                    }
                }
            }
            catch (Exception exception)
            {
                // An exception ends the remaining stages; the result keeps the outcomes recorded
                // before it.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exception);
            }
            return result;
        }
    }
}
