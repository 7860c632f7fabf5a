/*
 * Sends edited short-guide records to the remote service through FengWuService and records a
 * success or failure entry for each one in an UploadDataResult. The work runs in three passes over
 * the same input list, tied together by a local dictionary of failed IDs. First, items whose
 * title, text or URL fields changed go out in one update call. Next, the items still clear of
 * failures whose Pause flag changed get status calls, one per Pause value. Last, every item not
 * marked failed is recorded as a success and queued for CSV logging. The failure and success
 * helpers append under a lock on instanceId, and the remaining helpers turn caret-joined values,
 * schedules, negative-word ID lists and region-code lists into readable text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using Editor.Domain.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common.StringCache;
using Pro.QH360API.Common;
using Pro.QH360API.Services;
using AddItemType = Pro.QH360API.Model.Request.FengWuRequest.AddItemType;
using UpdateItemType = Pro.QH360API.Model.Request.FengWuRequest.UpdateItemType;
using UpdateStatusByIdListType = Pro.QH360API.Model.Request.FengWuRequest.UpdateStatusByIdListType;
using ShortGuidesType = Pro.QH360API.Model.Request.FengWuRequest.ShortGuidesType;
using UpdateType = Pro.QH360API.Model.Response.FengWuResponse.UpdateType;
using UpdateFailuresType = Pro.QH360API.Model.Response.FengWuResponse.UpdateFailuresType;
using FengWuResponse = Pro.QH360API.Model.Response.FengWuResponse;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 一次上传任务的业务处理类
    /// </summary>
    public partial class UploadServiceData
    {
        #region 处理新增、修改数据
        /// <summary>
        /// 处理短链数据
        /// </summary>
        /// <param name="dataList"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadShortGuides(List<MShortGuides> dataList)
        {
            // Collects every failure and success entry for this batch. It is returned even when an
            // exception cuts the passes short, so the entries added up to that point are kept.
            UploadDataResult uploadResult = new UploadDataResult(EUploadDataType.ShortGuides);
            try
            {
                // Reused by the update call and by each status call, so only the latest response
                // is inspected after each call.
                APIResult resultAPI = new APIResult();

                FengWuService service = new FengWuService(authHeader);

                // Set of item IDs that failed at any stage, with each key stored as its own value.
                // Both later passes skip every ID found here, and it is what keeps a failed item
                // out of the success list at the end.
                System.Collections.Concurrent.ConcurrentDictionary<long, long> checkFails = new System.Collections.Concurrent.ConcurrentDictionary<long, long>();
                List<MShortGuides> listupdate = new List<MShortGuides>();
                // Content pass: an item joins listupdate when any of its 36 Title, Text or Url
                // fields differs from its matching Bak field. The continue after each match adds
                // the item at most once. Pause is not compared here; it is handled by the status
                // pass.
                foreach (var item in dataList)
                {

                    if (checkFails.ContainsKey(item.ID))
                    {
                        continue;
                    }
                    // Fields are checked in a fixed order, Title1–4, then Text11–44, then
                    // Url11–44. An item whose only edit is Url44 passes the first 35 checks and is
                    // added by the last one.
                    if (item.Title1 != item.Title1Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Title2 != item.Title2Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Title3 != item.Title3Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Title4 != item.Title4Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text11 != item.Text11Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text12 != item.Text12Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text13 != item.Text13Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text14 != item.Text14Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text21 != item.Text21Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text22 != item.Text22Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text23 != item.Text23Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text24 != item.Text24Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text31 != item.Text31Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text32 != item.Text32Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text33 != item.Text33Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text34 != item.Text34Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text41 != item.Text41Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text42 != item.Text42Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text43 != item.Text43Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Text44 != item.Text44Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url11 != item.Url11Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url12 != item.Url12Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url13 != item.Url13Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url14 != item.Url14Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url21 != item.Url21Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url22 != item.Url22Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url23 != item.Url23Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url24 != item.Url24Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url31 != item.Url31Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url32 != item.Url32Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url33 != item.Url33Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url34 != item.Url34Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url41 != item.Url41Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url42 != item.Url42Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url43 != item.Url43Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                    if (item.Url44 != item.Url44Bak)
                    {
                        listupdate.Add(item);
                        continue;
                    }

                }

                // When no content changed, no update request is sent and the status pass still
                // runs.
                if (listupdate.Count > 0)
                {

                    // This returns null when the list is empty or when converting any item throws.
                    // In that case no update call is made, and the items are marked failed.
                    List<UpdateItemType> requestlist = BuildUpdateItems4(listupdate);

                    if (requestlist != null && requestlist.Count > 0)
                    {
                        UpdateType resultdata = null;
                        // One request carries the whole batch, with the configured
                        // OnlineConfig.UploadTryTime passed as the third argument.
                        resultAPI = service.update(requestlist, out resultdata, OnlineConfig.UploadTryTime);

                        // Whole-batch failure, meaning either no response data or a Failure
                        // status. Every item in the batch is marked failed with the same detail:
                        // the first API failure if there is one, otherwise null, which
                        // AddFailureItem replaces with the generic "EX" failure.
                        if (resultdata == null || resultAPI.Status == ResultStatus.Failure)
                        {
                            FailureItem checkdo = null;
                            if (resultAPI.Failures != null && resultAPI.Failures.Count > 0)
                                checkdo = resultAPI.Failures[0];

                            // The request IDs match listupdate's IDs because BuildUpdateItems4
                            // copies item.ID one-for-one, so either list can feed checkFails.
                            foreach (var item in requestlist)
                            {
                                checkFails[item.id] = item.id;
                            }

                            foreach (var item in listupdate)
                            {
                                AddFailureItem(ref uploadResult, item.UUID, GetFWType(EUploadDataType.ShortGuides), checkdo);
                            }
                        }
                        else if ((resultdata.failures != null) && (resultdata.failures.Count > 0))
                        {
                            // Partial failure: this maps each ID back to its item so each reported
                            // failure can be recorded against the item's UUID. Items that are not
                            // listed stay clear and can still succeed.
                            ConcurrentDictionary<long, MShortGuides> dic_s = new ConcurrentDictionary<long, MShortGuides>();
                            foreach (MShortGuides s in listupdate)
                            {
                                dic_s[s.ID] = s;
                            }
                            for (int i = 0; i < resultdata.failures.Count; i++)
                            {
                                UpdateFailuresType failure = resultdata.failures[i];
                                long failureID = failure.id;
                                // If the service reports an ID that was not in the batch, this
                                // indexer throws. The outer catch then ends the method, so no
                                // status calls run and no success entries are written.
                                MShortGuides lib = dic_s[failureID];
                                FailureItem sysitem = new FailureItem();
                                sysitem.id = failure.id;
                                sysitem.code = failure.code;
                                // The failure's type goes into desc, but AddFailureItem stores
                                // only code and message, so this value is not kept in the result.
                                sysitem.desc = failure.type;
                                sysitem.message = failure.message;
                                checkFails[lib.ID] = lib.ID;
                                AddFailureItem(ref uploadResult, lib.UUID, GetFWType(EUploadDataType.ShortGuides), sysitem);

                            }

                        }
                    }
                    else
                    {
                        // Building the request failed, so every changed item is marked failed with
                        // the generic failure detail.
                        foreach (var item in listupdate)
                        {
                            checkFails[item.ID] = item.ID;
                            AddFailureItem(ref uploadResult, item.UUID, GetFWType(EUploadDataType.ShortGuides), null);
                        }
                    }
                }


                // Status pass: only items that got through the content pass are considered. An
                // item that changed both content and Pause, and whose content update succeeded,
                // gets both calls.
                List<MShortGuides> updateStatusList = new List<MShortGuides>();
                foreach (var item in dataList)
                {
                    if (checkFails.ContainsKey(item.ID))
                    {

                        continue;
                    }

                    //处理暂停状态
                    if (item.Pause != item.PauseBak)
                    {
                        updateStatusList.Add(item);
                        continue;
                    }
                }

                if (updateStatusList.Count > 0)
                {
                    // The status request carries one status for its whole ID list, so items are
                    // grouped by Pause. For example, three paused items and two unpaused ones
                    // produce two calls.
                    foreach (List<MShortGuides> statusGroup in updateStatusList.GroupBy(s => s.Pause).Select(g => g.ToList()))
                    {
                    // Besides building the request, this appends a "Pause" change record to each
                    // item's Modfs. That happens before the call, so the record exists even if the
                    // call then fails.
                    UpdateStatusByIdListType updatestatus = BuildUpdateStatusItems(statusGroup);
                    if (updatestatus != null)
                    {
                        FengWuResponse.UpdateStatusByIdListType resultdata = null;
                        // Unlike the content update, no retry value is passed here. The response
                        // is judged only as a whole, with no per-ID failures.
                        resultAPI = service.updateStatusByIdList(updatestatus, out resultdata);
                        // A group-level failure marks every item in that group failed with the
                        // first API failure, or with the generic failure when there is none. Other
                        // groups are unaffected.
                        if (resultdata == null || resultAPI.Status == ResultStatus.Failure)
                        {
                            FailureItem checkdo = null;
                            if (resultAPI.Failures != null && resultAPI.Failures.Count > 0)
                                checkdo = resultAPI.Failures[0];
                            foreach (var item in statusGroup)
                            {
                                checkFails[item.ID] = item.ID;
                            }
                            foreach (var item in statusGroup)
                            {
                                AddFailureItem(ref uploadResult, item.UUID, GetFWType(EUploadDataType.ShortGuides), checkdo);
                            }
                        }
                    }
                    }
                }



                // Success pass: every item not in checkFails counts as a success. That includes
                // items with no content or Pause changes, which get a success entry and a CSV log
                // task too.
                foreach (var item in dataList)
                {
                    if (checkFails.ContainsKey(item.ID))
                    {
                        continue;
                    }
                    AddSuccessItem(ref uploadResult, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                    csvLogHelper.AddWriteTask(item, EUploadDataType.ShortGuides, ETagType.Update);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Items the passes had not reached yet end
                // up with neither a success nor a failure entry.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return uploadResult;

        }

        /// <summary>
        /// Builds an add request for one item, targeted at the item's single group. The short
        /// guides are stored as a JSON string, and an empty JSON list is written when conversion
        /// yields null or nothing, so the field always holds a serialized list. Returns null for
        /// null input or when any step throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private AddItemType BuildAddItem(MShortGuides lib)
        {
            if (lib == null)
            {
                return null;
            }
            try
            {
                AddItemType item = new AddItemType();
                item.groupIdList = new List<long>() { lib.GroupID };

                List<ShortGuidesType> data = BShortGuides.ConvertToAPIModel(lib);
                if (data != null && data.Count > 0)
                    item.short_guides = JsonHelper.SerializeObject(data);
                else
                    item.short_guides = JsonHelper.SerializeObject(new List<ShortGuidesType>());

                // The request status comes from the item's current Pause value through GetPause.
                item.status = GetPause(lib.Pause);
                return item;

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// Produces one update entry per item, in input order, each holding the item's ID and its
        /// converted guide list. Unlike the add request, the data is assigned as a list object
        /// rather than serialized, and a null conversion result is passed through as is. One
        /// failing item makes the whole result null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<UpdateItemType> BuildUpdateItems4(List<MShortGuides> updateList)
        {
            if (updateList == null || updateList.Count == 0)
            {
                return null;
            }

            try
            {
                List<UpdateItemType> list = new List<UpdateItemType>();

                foreach (var item in updateList)
                {
                    UpdateItemType updateItem = new UpdateItemType();
                    updateItem.id = item.ID;

                    List<ShortGuidesType> data = BShortGuides.ConvertToAPIModel(item);

                    updateItem.data = data;

                    list.Add(updateItem);
                }

                return list;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }

        }

        /// <summary>
        /// Packs the IDs of the given items into one status request. status is overwritten on each
        /// iteration, so the request takes the last item's Pause value, which is correct only when
        /// all items share it. The method also changes its input items by appending audit entries
        /// to their Modfs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private UpdateStatusByIdListType BuildUpdateStatusItems(List<MShortGuides> updateList)
        {
            if (updateList == null || updateList.Count == 0)
            {
                return null;
            }
            try
            {


                // A single status value is sent for the whole ID list, so callers pass items that
                // share the same Pause value.
                UpdateStatusByIdListType item = new UpdateStatusByIdListType();
                item.idList = new List<long>();
                foreach (var lib in updateList)
                {
                    item.idList.Add(lib.ID);
                    item.status = GetPause(lib.Pause);
                    // The caller passes only items whose Pause differs from PauseBak, so each of
                    // them gets a before/after record for the "Pause" column. If a later item
                    // throws, the earlier items keep their records even though null is returned.
                    if (lib.Pause != lib.PauseBak)
                    {
                        lib.Modfs.Add(new ModfColumn
                        {
                            ColumnBefore = GetPauseDes(lib.PauseBak),
                            ColumnAfter = GetPauseDes(lib.Pause),
                            Column = "Pause"
                        });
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

        #region  执行日志记录
        /// <summary>
        /// Records an error with an explicit code and description, with no FailureItem involved. It
        /// uses the same DataType and name handling as AddFailureItem.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddWorkErrorItem(ref UploadDataResult uploadResult, long uuid, string name, long code, string desc)
        {
            try
            {
                // All three recording helpers take this same lock before touching uploadResult's
                // lists, so concurrent calls on one instance do not interleave their adds.
                lock (instanceId)
                {
                    UploadWorkErrorItem track = new UploadWorkErrorItem();
                    track.Code = code;
                    track.DataType = stringRef.GetReference(uploadResult.UploadDataType.GetAttachBinderData());
                    track.Desc = stringRef.GetReference(desc);
                    track.Name = stringRef.GetReference(name);
                    track.Uuid = uuid;
                    uploadResult.ErrorItems.Add(track);
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddFailureItem(ref UploadDataResult uploadResult, long uuid, string name, FailureItem failuredDetail = null)
        {
            try
            {
                lock (instanceId)
                {
                    // A missing detail is replaced with the generic "EX" failure, so every failure
                    // entry carries a code and a message.
                    if (failuredDetail == null)
                    {
                        failuredDetail = APIFailureHelper.GetSysFailure("EX");
                    }

                    UploadWorkErrorItem track = new UploadWorkErrorItem();
                    track.Code = failuredDetail.code;
                    track.DataType = stringRef.GetReference(uploadResult.UploadDataType.GetAttachBinderData());
                    // The message, not the desc field, becomes the entry's description.
                    track.Desc = stringRef.GetReference(failuredDetail.message);
                    track.Name = stringRef.GetReference(name);
                    track.Uuid = uuid;
                    uploadResult.ErrorItems.Add(track);
                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

        }

        /// <summary>
        /// Appends one success entry that copies the item's own UUID and ID along with its plan and
        /// group IDs and UUIDs. Exceptions are logged and dropped, so a failed add just leaves the
        /// entry out.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSuccessItem(ref UploadDataResult uploadResult, long uuid, long id, long planuuid, long planid, long groupuuid, long groupid)
        {
            try
            {
                lock (instanceId)
                {

                    uploadResult.SuccessItems.Add(new UploadWorkSuccessItem()
                    {

                        UUID = uuid,
                        ID = id,
                        PlanUUID = planuuid,
                        PlanID = planid,
                        GroupUUID = groupuuid,
                        GroupID = groupid
                    });

                }

            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        #endregion

        /// <summary>
        /// Splits a value at its first caret after stripping carets from both ends, and always
        /// returns a two-element array. For example, "^a^b^c^" trims to "a^b^c" and gives ["a",
        /// "b^c"], while "abc" gives ["abc", ""]. A null or empty input leaves both elements null,
        /// whereas an all-caret input such as "^^" trims to "" and gives ["", ""].
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static string[] SplitCaretPair(string value)
        {
            string[] parts = new string[2];
            try
            {
                if (!string.IsNullOrEmpty(value))
                {
                    value = value.Trim('^');
                    int index = value.IndexOf('^');
                    if (index != -1)
                    {
                        parts[0] = value.Substring(0, index);
                        parts[1] = value.Substring(index + 1);
                    }
                    else
                    {
                        parts[0] = value;
                        parts[1] = "";
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return parts;
        }

        /// <summary>
        /// Turns a schedule string into display text. A null or empty value gets the same text as
        /// the configured "none" schedule. Known preset schedules are recognised by comparing the
        /// string's GetHashCode with values held in DafaultValueConfig. Anything else is read as a
        /// JSON list of per-day models whose descriptions are concatenated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string DescribeSchedule(string schedule)
        {
            string desc = "";
            try
            {
                if (string.IsNullOrEmpty(schedule))
                {
                    desc = StringTable.StringTable.GetString(21434);
                }
                else
                {
                    int hash = schedule.GetHashCode();
                    if (hash == DafaultValueConfig.ScheduleAllHashCode)
                    {
                        desc = StringTable.StringTable.GetString(21448);
                    }
                    else if (hash == DafaultValueConfig.ScheduleWorkDayHashCode)
                    {
                        desc = StringTable.StringTable.GetString(21460);
                    }
                    else if (hash == DafaultValueConfig.ScheduleWeekendHashCode)
                    {
                        desc = StringTable.StringTable.GetString(21470);
                    }
                    else if (hash == DafaultValueConfig.ScheduleNoneHashCode)
                    {
                        desc = StringTable.StringTable.GetString(21434);
                    }
                    else
                    {
                        // desc is extended one day at a time, so an exception partway through
                        // returns the days already described. A null deserialization result throws
                        // here and returns "".
                        foreach (PlanScheduleModel model in JsonHelper.Deserialize<List<PlanScheduleModel>>(schedule))
                        {
                            desc += DescribeWeekSchedule(model);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return desc;
        }

        /// <summary>
        /// Describes one day's schedule as text built from its hour flags. A week value outside 1–7
        /// leaves the day name empty but still produces the hour text. A null hour array throws, is
        /// logged and returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string DescribeWeekSchedule(PlanScheduleModel schedule)
        {
            try
            {
                string dayName = "";
                switch (schedule.week)
                {
                    case 1:
                        dayName = StringTable.StringTable.GetString(21478);
                        break;
                    case 2:
                        dayName = StringTable.StringTable.GetString(21488);
                        break;
                    case 3:
                        dayName = StringTable.StringTable.GetString(21498);
                        break;
                    case 4:
                        dayName = StringTable.StringTable.GetString(21508);
                        break;
                    case 5:
                        dayName = StringTable.StringTable.GetString(21518);
                        break;
                    case 6:
                        dayName = StringTable.StringTable.GetString(21528);
                        break;
                    case 7:
                        dayName = StringTable.StringTable.GetString(21538);
                        break;
                }

                string hours = "";
                int[] hourFlags = schedule.hour;
                // Each flag is appended as text, so positions in hours stand for hour numbers only
                // while every flag renders as one character.
                for (int i = 0; i < hourFlags.Length; i++)
                {
                    hours += hourFlags[i];
                }

                string result = "";
                int start = -1;
                int end = 0;
                // When the first marker is absent, the whole day gets a single description.
                // Otherwise the loop lists each run of hours.
                if (hours.Contains(StringTable.StringTable.GetString(21548)))
                {
                    // Each pass finds the next run: start is where the second marker first appears
                    // at or after end, and end is where the first marker next appears after that,
                    // or the end of the string. Each run is appended as the day name, start, a
                    // separator, end and a suffix. The loop stops once end reaches 24 or no
                    // further start is found, which also ends strings shorter than 24.
                    while (end < 24)
                    {
                        start = hours.IndexOf(StringTable.StringTable.GetString(21554), end);
                        if (start > -1)
                        {
                            end = hours.IndexOf(StringTable.StringTable.GetString(21548), start);
                            if (end == -1)
                            {
                                end = hours.Length;
                            }
                            if (end > -1)
                            {
                                result = result + dayName + start + StringTable.StringTable.GetString(21560) + end + StringTable.StringTable.GetString(21566);
                            }
                            else
                            {
                                end = 24;
                            }
                        }
                        else
                        {
                            end = 24;
                        }
                    }
                }
                else
                {
                    result = dayName + StringTable.StringTable.GetString(21574);
                }
                return result;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return "";
            }
        }

        /// <summary>
        /// Resolves a JSON list of negative-word IDs into names joined by a separator, looking each
        /// one up through NegativeWordFactory for the given database key. A null or empty list
        /// returns a fixed placeholder text. Any exception, such as invalid JSON, returns "".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string NegativeWordNames(DBKey dbKey, string idsJson)
        {
            try
            {
                List<long> ids = JsonHelper.Deserialize<List<long>>(idsJson);
                if (ids == null || ids.Count == 0)
                {
                    return StringTable.StringTable.GetString(21590);
                }
                string names = string.Empty;
                foreach (long id in ids)
                {
                    // The separator is added only once names is non-empty, so leading lookups that
                    // return empty strings produce no leading separator.
                    if (!string.IsNullOrEmpty(names))
                    {
                        names += StringTable.StringTable.GetString(21600);
                    }
                    names += NegativeWordFactory.GetNegativeWord(dbKey, id);
                }
                return names;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return "";
            }
        }

        /// <summary>
        /// Turns a region value into display text. One exact special value gets its own text,
        /// checked before the null or empty case, which gets another. Any other value is read as a
        /// JSON list of area codes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string RegionNames(string regionJson)
        {
            string desc = "";
            try
            {
                if (regionJson == StringTable.StringTable.GetString(21606))
                {
                    desc = StringTable.StringTable.GetString(21616);
                }
                else if (string.IsNullOrEmpty(regionJson))
                {
                    desc = StringTable.StringTable.GetString(21628);
                }
                else
                {
                    List<long> areaCodes = JsonHelper.Deserialize<List<long>>(regionJson);
                    string names = "";
                    // Unknown codes are skipped. Level-0 regions contribute their own name. Any
                    // other region is shown with its parent's name through a format string, parent
                    // first, and is skipped entirely when the parent cannot be found.
                    foreach (long areaCode in areaCodes)
                    {
                        RegionItem region = RegionFactory.GetRegionByAreaCode(areaCode);
                        if (region == null)
                        {
                            continue;
                        }
                        if (region.arealevel == 0L)
                        {
                            if (!string.IsNullOrEmpty(names))
                            {
                                names += StringTable.StringTable.GetString(21600);
                            }
                            names += region.areaname;
                        }
                        else
                        {
                            RegionItem parent = RegionFactory.GetRegionByAreaCode(region.parentareacode);
                            if (parent != null)
                            {
                                if (!string.IsNullOrEmpty(names))
                                {
                                    names += StringTable.StringTable.GetString(21600);
                                }
                                names += string.Format(StringTable.StringTable.GetString(21642), parent.areaname, region.areaname);
                            }
                        }
                    }
                    // desc is assigned only after the loop, so an exception midway, including a
                    // null list from deserialization, returns "" rather than the names gathered so
                    // far.
                    desc = names;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return desc;
        }
    }
}
