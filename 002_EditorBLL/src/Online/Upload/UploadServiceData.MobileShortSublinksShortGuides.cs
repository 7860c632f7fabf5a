/*
 * Pushes locally edited mobile short sublinks and short guides to the remote FengWu service and
 * records a per-item outcome in an UploadDataResult. UploadShortSublinks makes three passes over
 * one list: a batch content update, then pause-status requests, then a final pass that reports
 * every item not yet marked failed as successful. A shared set of IDs carries failures from pass
 * to pass so later passes skip those items. The Build helpers turn models into request objects and
 * return null on empty input or on a conversion error, and callers then report the affected items
 * as failed. Each entry point logs and swallows exceptions, returning whatever results were
 * recorded so far.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Upload;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Privonex.Tracking;
using Pro.Common;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.FengWuRequest;
using Pro.QH360API.Model.Response.FengWuResponse;
using Pro.QH360API.Services;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadServiceData
    {
        #region MShortSublinks

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadShortSublinks(List<MMobileShortSublinks> mShortSublinks)
        {
            var result = new UploadDataResult(EUploadDataType.MobileShortSublinks);
            try
            {
                var mAPIResult = new APIResult();

                var service = new FengWuService(this.authHeader);

                // Despite its name, this set holds the IDs of items already reported as failed,
                // and the pause and final passes skip any ID found here.
                var dic_Success = new ConcurrentDictionary<long, long>();

                #region 修改

                var updateList = new List<MMobileShortSublinks>();
                foreach (var g in mShortSublinks)
                {
                    // The set is still empty at this point, so no item is skipped in this first
                    // pass.
                    if (dic_Success.ContainsKey(g.ID))
                    {
                        continue;
                    }

                    // An item goes into the update batch when any of its ten text or ten URL
                    // fields differs from its backup copy. A changed Pause value alone doesn't
                    // qualify; the status pass below handles that.
                    if (g.Text1 != g.Text1Bak || g.Text2 != g.Text2Bak || g.Text3 != g.Text3Bak || g.Text4 != g.Text4Bak ||
                        g.Text5 != g.Text5Bak || g.Text6 != g.Text6Bak || g.Text7 != g.Text7Bak || g.Text8 != g.Text8Bak ||
                        g.Text9 != g.Text9Bak || g.Text10 != g.Text10Bak ||
                        g.Url1 != g.Url1Bak || g.Url2 != g.Url2Bak || g.Url3 != g.Url3Bak || g.Url4 != g.Url4Bak ||
                        g.Url5 != g.Url5Bak || g.Url6 != g.Url6Bak || g.Url7 != g.Url7Bak || g.Url8 != g.Url8Bak ||
                        g.Url9 != g.Url9Bak || g.Url10 != g.Url10Bak)
                    {
                        updateList.Add(g);
                    }
                }

                if (updateList.Count > 0)
                {
                    // This returns null on an empty list or on an exception while converting. In
                    // either case no update call is made, and these items are marked failed.
                    var list_data = BuildUpdateItems2(updateList);

                    if (list_data != null && list_data.Count > 0)
                    {
                        UpdateType mUpdateType = null;
                        // The whole batch is sent in one call. The result code lands in
                        // mAPIResult, and per-item outcomes come back through mUpdateType.
                        mAPIResult = service.update(list_data, out mUpdateType, OnlineConfig.UploadTryTime);

                        // A missing response or an exception status counts as a failure of the
                        // whole batch. Every item sent is reported with the first API failure, or
                        // with none, and kept out of the later passes.
                        if (mUpdateType == null || mAPIResult.Status == ResultStatus.Exception)
                        {
                            FailureItem item = null;
                            if (mAPIResult.Failures != null && mAPIResult.Failures.Count > 0)
                            {
                                item = mAPIResult.Failures[0];
                            }

                            foreach (var g in list_data)
                            {
                                dic_Success[g.id] = g.id;
                            }

                            foreach (var g in updateList)
                            {
                                this.AddFailureItem(ref result, g.UUID, GetFWType(EUploadDataType.MobileShortSublinks), item);
                            }
                        }
                        else if (mUpdateType.failures != null && mUpdateType.failures.Count > 0)
                        {
                            // Indexes the sent items by ID, because the response's failure entries
                            // carry only the ID and the UUID is needed for reporting.
                            var dic = new ConcurrentDictionary<long, MMobileShortSublinks>();

                            foreach (var g in updateList)
                            {
                                dic[g.ID] = g;
                            }

                            for (var i = 0; i < mUpdateType.failures.Count; i++)
                            {
                                var s = mUpdateType.failures[i];
                                var yxbUUID = s.id;

                                var f = dic[yxbUUID];

                                // The failure's type string is stored in desc.
                                var itemFa = new FailureItem
                                {
                                    id = s.id,
                                    code = s.code,
                                    desc = s.type,
                                    message = s.message,
                                };

                                // Only items named in the response's failures are excluded. Items
                                // the response didn't list go on to the pause pass and may still
                                // be reported as successful.
                                dic_Success[f.ID] = f.ID;

                                AddFailureItem(ref result, f.UUID, GetFWType(EUploadDataType.MobileShortSublinks), itemFa);
                            }
                        }
                    }
                    else
                    {
                        // When conversion yields nothing, every changed item is reported as failed
                        // with no API detail.
                        foreach (var g in updateList)
                        {
                            dic_Success[g.ID] = g.ID;
                            AddFailureItem(ref result, g.UUID, GetFWType(EUploadDataType.MobileShortSublinks), null);
                        }
                    }
                }

                #endregion
                // Only items that got through the update pass are checked for a pause change.
                var pauseList = new List<MMobileShortSublinks>();

                foreach (var g in mShortSublinks)
                {
                    if (dic_Success.ContainsKey(g.ID))
                    {
                        continue;
                    }

                    if (g.Pause != g.PauseBak)
                    {
                        pauseList.Add(g);
                    }
                }

                #region 状态修改

                // Example: three items whose Pause values are a, b, a become two requests, one
                // carrying two IDs and one carrying one ID.
                foreach (var pauseGroup in pauseList.GroupBy(g => g.Pause).Select(g => g.ToList()))
                {
                    // The request carries a single status for all listed IDs (see
                    // BuildUpdateStatusRequest), so each pause value gets its own request.
                    var list_data2 = BuildUpdateStatusRequest(pauseGroup);
                    if (list_data2 != null)
                    {
                        Pro.QH360API.Model.Response.FengWuResponse.UpdateStatusByIdListType mUpdateStatusByIdListType = null;
                        mAPIResult = service.updateStatusByIdList(list_data2, out mUpdateStatusByIdListType);

                        // Only a failure of the whole request is checked here. Per-item failures
                        // inside a returned status response are not inspected, so those items
                        // still reach the final pass.
                        if (mUpdateStatusByIdListType == null || mAPIResult.Status == ResultStatus.Exception)
                        {
                            FailureItem item = null;
                            if (mAPIResult.Failures != null && mAPIResult.Failures.Count > 0)
                            {
                                item = mAPIResult.Failures[0];
                            }

                            foreach (var g in pauseGroup)
                            {
                                dic_Success[g.ID] = g.ID;
                            }

                            foreach (var g in pauseGroup)
                            {
                                AddFailureItem(ref result, g.UUID, GetFWType(EUploadDataType.MobileShortSublinks), item);
                            }
                        }

                    }

                }

                #endregion

                #region 新增

                // Example: with items A (text changed), B (only pause changed) and C (unchanged),
                // A is sent in the update batch and B in a status request. C is reported as
                // successful here without any API call, as are A and B unless they were recorded
                // as failed.
                foreach (var g in mShortSublinks)
                {
                    if (dic_Success.ContainsKey(g.ID))
                    {
                        continue;
                    }

                    AddSuccessItem(ref result, g.UUID, g.ID, g.PlanUUID, g.PlanID, g.GroupUUID, g.GroupID);
                    // Every surviving item is logged with the Update tag, including items that
                    // needed no change.
                    csvLogHelper.AddWriteTask(g, EUploadDataType.MobileShortSublinks, ETagType.Update);
                }
                #endregion
            }
            catch (Exception exc)
            {
                // An exception in any pass stops the remaining passes. Items reported before that
                // point stay in the returned result.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private AddItemType BuildAddItem(MMobileShortSublinks m)
        {
            if (m == null)
            {
                return null;
            }
            try
            {
                var data = new AddItemType();

                // The request targets exactly one group, the item's GroupID.
                data.groupIdList = new List<long>
                {
                    m.GroupID
                };


                // The sublinks go into the request as a JSON string. A null or empty conversion
                // still sends a serialized empty list rather than leaving the field unset.
                var sublinks = BMobileShortSublinks.ConvertToAPIModel(m);
                if (sublinks != null && sublinks.Count > 0)
                {
                    data.sublinks = MyJson.SerializeObject(sublinks);
                }
                else
                {
                    data.sublinks = MyJson.SerializeObject(new List<SublinksType>());
                }

                data.status = GetPause(m.Pause);

                return data;
            }
            catch (Exception exc)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
                return null;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private List<UpdateItemType> BuildUpdateItems2(List<MMobileShortSublinks> list)
        {
            // A null or empty list yields null rather than an empty list, so the caller makes no
            // update call.
            if (list == null || list.Count == 0)
            {
                return null;
            }
            try
            {
                var data = new List<UpdateItemType>();
                foreach (var m in list)
                {
                    var item = new UpdateItemType();
                    item.id = m.ID;

                    // Each update entry pairs the item's remote ID with its converted API model,
                    // with no check on the conversion result.
                    var sub = BMobileShortSublinks.ConvertToAPIModel(m);

                    item.data = sub;

                    data.Add(item);
                }
                return data;
            }
            catch (Exception exc)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
                return null;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Pro.QH360API.Model.Request.FengWuRequest.UpdateStatusByIdListType BuildUpdateStatusRequest(List<MMobileShortSublinks> list)
        {
            // A null or empty group yields null, and the caller then skips the status request for
            // that group.
            if (list == null || list.Count == 0)
            {
                return null;
            }
            try
            {
                var data = new Pro.QH360API.Model.Request.FengWuRequest.UpdateStatusByIdListType();
                data.idList = new List<long>();
                foreach (var m in list)
                {
                    data.idList.Add(m.ID);

                    // The request holds one status value, overwritten on each iteration, so the
                    // last item's value wins. Grouping by Pause in the caller keeps every item's
                    // value the same.
                    data.status = GetPause(m.Pause);

                    if (m.Pause != m.PauseBak)
                    {
                        // Records the status change on the item before the request is sent, so the
                        // record exists even if the call later fails.
                        m.Modfs.Add(new ModfColumn
                        {
                            ColumnBefore = GetPauseDes(m.PauseBak),
                            ColumnAfter = GetPauseDes(m.Pause),
                            Column = "计划状态"
                        });
                    }
                }
                return data;
            }
            catch (Exception exc)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
                return null;
            }
        }

        #endregion

        #region 常用指引

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal UploadDataResult UploadShortGuides2(List<MShortGuides> mShortGuides)
        {
            var result = new UploadDataResult(EUploadDataType.ShortGuides);
            try
            {
                var mAPIResult = new APIResult();

                var service = new FengWuService(this.authHeader);

                // Each guide is sent in its own add call, so one guide's failure doesn't affect
                // the others.
                foreach (var m in mShortGuides)
                {
                    var data = BuildAddItem(m);
                    if (data != null)
                    {
                        AddType mAddType = null;

                        mAPIResult = service.add(data, out mAddType, OnlineConfig.UploadTryTime);

                        // With no response or no success entries, the guide is reported as failed
                        // with the first API failure, if one exists.
                        if (mAddType == null || mAddType.success == null || mAddType.success.Count == 0)
                        {
                            FailureItem item = null;
                            if (mAPIResult.Failures != null && mAPIResult.Failures.Count > 0)
                            {
                                item = mAPIResult.Failures[0];
                            }
                            AddFailureItem(ref result, m.UUID, GetFWType(EUploadDataType.ShortGuides), item);
                        }
                        else
                        {
                            // Only the first failure entry is reported. A response that holds both
                            // a failure and a success reports the guide once in each list.
                            if (mAddType.failures != null && mAddType.failures.Count > 0)
                            {
                                var itemFa = new FailureItem
                                {
                                    id = mAddType.failures[0].id,
                                    code = mAddType.failures[0].code,
                                    desc = mAddType.failures[0].type,
                                    message = mAddType.failures[0].message
                                };

                                AddFailureItem(ref result, m.UUID, GetFWType(EUploadDataType.ShortGuides), itemFa);
                            }

                            if (mAddType.success != null && mAddType.success.Count > 0)
                            {
                                // The remote ID from the first success entry is written back onto
                                // the model before it is reported and logged with the Add tag.
                                m.ID = mAddType.success[0].id;

                                AddSuccessItem(ref result, m.UUID, m.ID, m.PlanUUID, m.PlanID, m.GroupUUID, m.GroupID);
                                csvLogHelper.AddWriteTask(m, EUploadDataType.ShortGuides, ETagType.Add);
                            }

                        }

                    }
                    else
                    {
                        // A guide whose request couldn't be built is reported as failed without
                        // calling the API.
                        AddFailureItem(ref result, m.UUID, GetFWType(EUploadDataType.ShortGuides), null);
                    }
                }
            }
            catch (Exception exc)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal UploadDataResult UpdateGuidesStatus(List<MShortGuides> mShortGuides)
        {
            var result = new UploadDataResult(EUploadDataType.ShortGuides);
            try
            {
                var mAPIResult = new APIResult();

                var service = new FengWuService(this.authHeader);

                // mList refers to the same list as mShortGuides, so both loops below walk the same
                // items.
                var mList = mShortGuides;

                var dic_Success = new ConcurrentDictionary<long, long>();

                // One status request is built for the whole list of guides.
                var data = BuildUpdateStatusItems(mList);

                if (data != null)
                {
                    // Every guide in the request is set to this single fixed status value,
                    // overriding whatever the builder set.
                    data.status = "0";

                    Pro.QH360API.Model.Response.FengWuResponse.UpdateStatusByIdListType mUpdateType = null;
                    mAPIResult = service.updateStatusByIdList(data, out mUpdateType);

                    // As with sublinks, only a failure of the whole request is detected. In that
                    // case every guide is reported as failed and kept out of the success pass.
                    if (mUpdateType == null || mAPIResult.Status == ResultStatus.Exception)
                    {
                        FailureItem item = null;
                        if (mAPIResult.Failures != null && mAPIResult.Failures.Count > 0)
                        {
                            item = mAPIResult.Failures[0];
                        }

                        foreach (var f in mList)
                        {
                            dic_Success[f.ID] = f.ID;
                        }

                        foreach (var f in mList)
                        {
                            AddFailureItem(ref result, f.UUID, GetFWType(EUploadDataType.ShortGuides), item);
                        }

                    }
                }
                else
                {
                    // When no request could be built, all guides are reported as failed and no API
                    // call is made.
                    foreach (var m in mShortGuides)
                    {
                        dic_Success[m.ID] = m.ID;

                        AddFailureItem(ref result, m.UUID, GetFWType(EUploadDataType.ShortGuides), null);
                    }
                }

                // Guides not marked failed are reported as successful and logged with the Delete
                // tag.
                foreach (var m in mShortGuides)
                {
                    if (dic_Success.ContainsKey(m.ID))
                    {
                        continue;
                    }

                    AddSuccessItem(ref result, m.UUID, m.ID, m.PlanUUID, m.PlanID, m.GroupUUID, m.GroupID);
                    csvLogHelper.AddWriteTask(m, EUploadDataType.ShortGuides, ETagType.Delete);
                }
            }
            catch (Exception exc)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(exc);
            }
            return result;
        }

        #endregion
    }
}
