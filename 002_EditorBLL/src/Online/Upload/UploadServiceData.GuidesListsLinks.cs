/*
 * Builds FengWu API request models from guide, list and link records, and uploads lists and links,
 * collecting a per-record outcome in an UploadDataResult. Each upload method creates a
 * FengWuService with the shared authHeader, turns records into requests with the Build or Create
 * helpers, and calls add, update or updateStatusByIdList. API failures are mapped back onto record
 * UUIDs through AddFailureItem. Records that end without a failure get AddSuccessItem and a queued
 * csvLogHelper write tagged Add, Update or Delete. Every method catches exceptions, logs them and
 * returns null or the results gathered so far.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Editor.BLL.EditorDB;
using Editor.Domain.Common.Upload;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Pro.Common;
using Pro.QH360API;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.FengWuRequest;
using Pro.QH360API.Model.Response.FengWuResponse;
using Pro.QH360API.Services;
using Editor.Domain.Common;
using Editor.BLL.Factory;
using UpdateStatusByIdListType = Pro.QH360API.Model.Request.FengWuRequest.UpdateStatusByIdListType;
using UpdateStatusByIdListResult = Pro.QH360API.Model.Response.FengWuResponse.UpdateStatusByIdListType;

namespace Editor.BLL.Online.Upload
{
    /// <summary>
	///     封装类：完成各种类型数据的上传操作
    /// </summary>
    public partial class UploadServiceData
    {
        #region === 转换方法 ===

        /// <summary>
        ///     将排期数据转化为API上传数据模型
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private AddItemType BuildGuideAddItem(MGuides c)
        {
            // Turns one guide record into an add request. A null record, or any exception during
            // conversion, yields null, which tells the caller that no request could be built.
            if (c == null) return null;
            try
            {
                var item = new AddItemType();
                // The request targets exactly one group, the record's own GroupID.
                item.groupIdList = new List<long>();
                item.groupIdList.Add(c.GroupID);
                var list = BGuides.ConvertToAPIModel(c);
                // guides always holds a JSON array string: the converted models when there are
                // any, otherwise an empty list, so the request never carries a null guides field.
                if (list != null && list.Count > 0)
                {
                    item.guides = JsonHelper.SerializeObject(list);
                }
                else
                {
                    item.guides = JsonHelper.SerializeObject(new List<GuidesType>());
                }
                // The status comes from Pause through GetPause, the same mapping the status-update
                // builders use.
                item.status = GetPause(c.Pause);
                return item;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, and the null return below is the only
                // sign of it to the caller.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        ///     将排期列表转化为API上传数据模型
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private List<UpdateItemType> BuildGuideUpdateItems(List<MGuides> c)
        {
            // Builds one update entry per guide, keyed by its server ID. Null or empty input
            // returns null rather than an empty list, so callers must check for null before
            // sending.
            if (c == null || c.Count == 0) return null;
            try
            {
                var list = new List<UpdateItemType>();
                foreach (var p in c)
                {
                    var item = new UpdateItemType();
                    item.id = p.ID;
                    // Unlike the add request, the converted model goes into data as an object and
                    // is not serialized to a JSON string first.
                    var ps = BGuides.ConvertToAPIModel(p);
                    item.data = ps;
                    list.Add(item);
                }

                return list;
            }
            catch (Exception ex)
            {
                // An exception on any record discards the whole batch, not just the record that
                // failed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        ///     将排期列表转化为更新状态的模型
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private UpdateStatusByIdListType BuildGuideStatusUpdate(List<MGuides> c)
        {
            // Collects every ID into a single status request. Null or empty input returns null.
            if (c == null || c.Count == 0) return null;
            try
            {
                var item = new UpdateStatusByIdListType();
                item.idList = new List<long>();
                foreach (var p in c)
                {
                    item.idList.Add(p.ID);
                    // status is overwritten on each pass, so the request carries the status of the
                    // last record only. Two records whose Pause values differ both get the second
                    // record's status, so callers should pass records that share one Pause value.
                    item.status = GetPause(p.Pause);
                    // Side effect on the record: a status change-log entry is appended to Modfs
                    // whenever Pause differs from PauseBak. Each call appends again, so building
                    // twice for the same record logs the change twice.
                    if (p.Pause != p.PauseBak)
                    {
                        //有操作
                        p.Modfs.Add(new ModfColumn() { ColumnBefore = GetPauseDes(p.PauseBak), ColumnAfter = GetPauseDes(p.Pause), Column = "状态" });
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

        #region === 列表的4种上传办法 ===

        /// <summary>
        ///     新增上传
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        internal UploadDataResult UploadListsAdd(List<MLists> c)
        {
            // The result is typed for Lists. Every outcome below is added to it, and it is
            // returned even after an exception.
            UploadDataResult resultR = new UploadDataResult(EUploadDataType.Lists); //返回结果
            try
            {
                var apiResult = new APIResult();
                var service = new FengWuService(authHeader);
                // Each record gets its own add request, with no batching. A failed record does not
                // stop the others, but an exception ends the loop, leaving later records with
                // neither a success nor a failure entry.
                foreach (var p in c)
                {
                    AddItemType aex = BuildListAddItem(p);
                    if (aex != null)
                    {
                        AddType asx = null;
                        // Up to OnlineConfig.UploadTryTime attempts are made. apiResult carries
                        // call-level failures, while asx carries the server's per-item success and
                        // failure lists.
                        apiResult = service.add(aex, out asx, OnlineConfig.UploadTryTime);
                        // With no success entries the record counts as failed. The first
                        // call-level failure, if any, is attached as detail; otherwise the detail
                        // is null.
                        if (asx == null || asx.success == null || asx.success.Count == 0)
                        {
                            //没有成功，咋办？
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Lists), failureItem);
                        }
                        else
                        {
                            // A response can hold both failures and successes. Only the first
                            // failure entry is mapped, with its type going into desc. If a success
                            // entry also exists, the same record is reported as a success below
                            // too, so it can appear in both lists.
                            if (asx.failures != null && asx.failures.Count > 0)
                            {
                                //测试出现一个错误的Message42840
                                var failureItem = new FailureItem();
                                failureItem.id = asx.failures[0].id;
                                failureItem.code = asx.failures[0].code;
                                failureItem.desc = asx.failures[0].type;
                                failureItem.message = asx.failures[0].message;
                                AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Lists), failureItem);
                            }

                            if (asx.success != null && asx.success.Count > 0)
                            {
                                // The server-assigned ID from the first success entry is written
                                // back onto the record before reporting. AddSuccessItem and the
                                // CSV task therefore see the new ID.
                                p.ID = asx.success[0].id;
                                //这个地方不单单是错误的，还有部分成功
                                AddSuccessItem(ref resultR, p.UUID, p.ID, p.PlanUUID, p.PlanID, p.GroupUUID, p.GroupID);
                                //将ID写入该对象
                                csvLogHelper.AddWriteTask(p, EUploadDataType.Lists, ETagType.Add); //写csv，10刷新空间数据
                            }
                        }
                    }
                    else
                    {
                        // The request could not be built, so a failure with no detail is recorded.
                        AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Lists), null); //组织列表数据失败
                    }
                }
            }
            catch (Exception ex)
            {
                //日志
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return resultR;
        }

        /// <summary>
        ///     修改上传(只改变状态)
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        internal UploadDataResult UploadListsStatus(List<MLists> c)
        {
            // Sends one status request covering every record, then treats as successful each
            // record whose ID was not marked failed.
            UploadDataResult resultR = new UploadDataResult(EUploadDataType.Lists); //返回结果
            try
            {
                var apiResult = new APIResult();
                var service = new FengWuService(authHeader);

                // Holds the IDs of failed records, with key and value equal; only the presence of
                // a key matters. Records that share an ID share an outcome.
                var dict = new ConcurrentDictionary<long, long>(); //结果的汇总
                //第1步：上传信息
                var p1 = BuildListStatusUpdate(c);
                if (p1 != null)
                {
                    // The status computed by the builder is replaced with a fixed string from
                    // string table entry 21406, so every listed ID gets that same status whatever
                    // its Pause value.
                    p1.status = StringTable.StringTable.GetString(21406);
                    UpdateStatusByIdListResult data;
                    // This call passes no retry count, unlike the add and update calls.
                    apiResult = service.updateStatusByIdList(p1, out data);
                    // A missing payload or a Failure status fails every record in the request, all
                    // with the same first failure detail.
                    if (data == null || apiResult.Status == ResultStatus.Failure) //出现情况都一样，所以手工合并了
                    {
                        //整个都失败了
                        FailureItem failureItem = null;
                        if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                        {
                            failureItem = apiResult.Failures[0];
                        }

                        foreach (var cp in c)
                        {
                            dict[cp.ID] = cp.ID;
                        }

                        foreach (var p in c)
                        {
                            AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Lists), failureItem);
                        }
                    }
                }
                else
                {
                    // The builder returned null (empty input or an exception), so every record is
                    // failed with no detail. For an empty list, nothing is recorded at all.
                    foreach (var p in c)
                    {
                        dict[p.ID] = p.ID;
                        AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Lists), null);
                    }
                }

                //第3步：写csv，刷新空间数据
                foreach (var p in c)
                {
                    // Records not marked failed are reported as successes. Their CSV task is
                    // tagged Delete.
                    if (!dict.ContainsKey(p.ID))
                    {
                        //成功了
                        AddSuccessItem(ref resultR, p.UUID, p.ID, p.PlanUUID, p.PlanID, p.GroupUUID, p.GroupID);
                        csvLogHelper.AddWriteTask(p, EUploadDataType.Lists, ETagType.Delete);
                    }
                }
            }
            catch (Exception ex)
            {
                //日志
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return resultR;
        }

        /// <summary>
        ///     修改列表
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        internal UploadDataResult UploadChangedLists(List<MLists> c)
        {
            // Runs in phases that share dict of failed IDs. First, records whose text fields
            // changed get a content update. Next, records whose Pause changed get status updates.
            // Finally, every record not marked failed is reported as a success.
            UploadDataResult resultR = new UploadDataResult(EUploadDataType.Lists); //返回结果
            try
            {
                var apiResult = new APIResult();
                var service = new FengWuService(authHeader);

                //上传数据
                //第0步：过滤掉不相关的数据
                var dict = new ConcurrentDictionary<long, long>();
                List<MLists> cc = new List<MLists>();
                foreach (var p in c)
                {
                    // The comparison chain stops at the first field that differs from its backup,
                    // so a record enters cc at most once. The fields checked are Title,
                    // Description, Text, ClickTitle and Url, numbers 1 to 6 each. Pause is not
                    // among them, so a record whose only change is Pause skips the content update.
                    if (!dict.ContainsKey(p.ID))
                    {
                        if (p.Title1 != p.Title1Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Title2 != p.Title2Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Title3 != p.Title3Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Title4 != p.Title4Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Title5 != p.Title5Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Title6 != p.Title6Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Description1 != p.Description1Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Description2 != p.Description2Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Description3 != p.Description3Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Description4 != p.Description4Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Description5 != p.Description5Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Description6 != p.Description6Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Text1 != p.Text1Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Text2 != p.Text2Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Text3 != p.Text3Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Text4 != p.Text4Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Text5 != p.Text5Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Text6 != p.Text6Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.ClickTitle1 != p.ClickTitle1Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.ClickTitle2 != p.ClickTitle2Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.ClickTitle3 != p.ClickTitle3Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.ClickTitle4 != p.ClickTitle4Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.ClickTitle5 != p.ClickTitle5Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.ClickTitle6 != p.ClickTitle6Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Url1 != p.Url1Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Url2 != p.Url2Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Url3 != p.Url3Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Url4 != p.Url4Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Url5 != p.Url5Bak)
                        {
                            cc.Add(p);
                        }
                        else if (p.Url6 != p.Url6Bak)
                        {
                            cc.Add(p);
                        }
                    }
                }

                //第1步：上传信息
                if (cc.Count > 0)
                {
                    // Builds update entries only for the changed records in cc.
                    var p1 = BuildListUpdateItems(cc);
                    if (p1 != null && p1.Count > 0)
                    {
                        UpdateType data;
                        // Uses the same retry count as the add methods.
                        apiResult = service.update(p1, out data, OnlineConfig.UploadTryTime);
                        // A whole-request failure marks every changed record as failed, using the
                        // IDs in p1, which match those in cc.
                        if (data == null || apiResult.Status == ResultStatus.Failure) //出现情况都一样，所以手工合并了
                        {
                            //整个都失败了
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }

                            foreach (var cp in p1)
                            {
                                dict[cp.id] = cp.id;
                            }

                            foreach (var p in cc)
                            {
                                AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Lists), failureItem);
                            }
                        }
                        //如果有错误的话
                        else if (data.failures != null && data.failures.Count > 0)
                        {
                            //报错的情况
                            ConcurrentDictionary<long, MLists> f = new ConcurrentDictionary<long, MLists>();
                            // cc is indexed by ID so each per-item failure can be mapped back to
                            // its record. Say cc holds IDs 11 and 12 and the failures name only
                            // 12. Then only 12 enters dict and gets the failure, while 11 goes on
                            // to the status step and success. An id not in cc makes the indexer
                            // throw, which ends the method in the catch with the results so far.
                            foreach (var ci in cc)
                            {
                                f[ci.ID] = ci;
                            }
                            for (int i = 0; i < data.failures.Count; i++)
                            {
                                UpdateFailuresType item = data.failures[i];
                                long key = item.id;
                                MLists res = f[key];

                                //最后的错误对象
                                var failureItem = new FailureItem();
                                failureItem.id = item.id;
                                failureItem.code = item.code;
                                failureItem.desc = item.type;
                                failureItem.message = item.message;
                                dict[res.ID] = res.ID;
                                AddFailureItem(ref resultR, res.UUID, GetFWType(EUploadDataType.Lists), failureItem);
                            }
                        }
                    }
                    else
                    {
                        // No update entries could be built, so every changed record is failed with
                        // no detail and excluded from the later phases.
                        foreach (var p in cc)
                        {
                            dict[p.ID] = p.ID;
                            AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Lists), null);
                        }
                    }
                }

                //第3步：上传暂停数据
                var pauseList = new List<MLists>(); //列表
                // The status candidates are records not failed so far whose Pause changed. This
                // includes records that had no text change and so never went through the content
                // update.
                foreach (var i in c)
                {
                    if (!dict.ContainsKey(i.ID) && i.Pause != i.PauseBak)
                    {
                        pauseList.Add(i);
                    }
                }

                // Grouping by Pause sends one request per distinct Pause value, matching the
                // builder's single status per request. For example, five records, three with one
                // Pause value and two with the other, give two requests of three and two IDs.
                foreach (var batch in pauseList.GroupBy(x => x.Pause).Select(g => g.ToList()))
                {
                    var p2 = BuildListStatusUpdate(batch);
                    if (p2 != null)
                    {
                        UpdateStatusByIdListResult data;
                        // A failed status request marks every record in that batch as failed, with
                        // the first call-level failure as detail.
                        apiResult = service.updateStatusByIdList(p2, out data);
                        if (data == null || apiResult.Status == ResultStatus.Failure) //出现情况都一样，所以手工合并了
                        {
                            //整个都失败了
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }

                            foreach (var cp in batch)
                            {
                                dict[cp.ID] = cp.ID;
                            }

                            foreach (var p0 in batch)
                            {
                                AddFailureItem(ref resultR, p0.UUID, GetFWType(EUploadDataType.Lists), failureItem);
                            }
                        }
                    }
                }

                //第4步：写csv，刷新空间数据，写入成功项
                foreach (var p0 in c)
                {
                    // Every record in c not marked failed is reported as a success and queued with
                    // tag Update. This includes records with no detected change that were never
                    // sent.
                    if (!dict.ContainsKey(p0.ID))
                    {
                        //成功了
                        AddSuccessItem(ref resultR, p0.UUID, p0.ID, p0.PlanUUID, p0.PlanID, p0.GroupUUID, p0.GroupID);
                        csvLogHelper.AddWriteTask(p0, EUploadDataType.Lists, ETagType.Update);
                    }
                }
            }
            catch (Exception ex)
            {
                //日志
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return resultR;
        }

        #endregion

        #region === 私有方法 ===

        /// <summary>
        ///     将列表数据转化为API上传数据模型
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private AddItemType BuildListAddItem(MLists c)
        {
            // Same shape as the guide add builder, but fills lists. It is always a JSON array
            // string, empty when conversion gives nothing.
            if (c == null) return null;
            try
            {
                var item = new AddItemType();
                item.groupIdList = new List<long>();
                item.groupIdList.Add(c.GroupID);
                var list = BLists.ConvertToAPIModel(c);
                if (list != null && list.Count > 0)
                {
                    item.lists = JsonHelper.SerializeObject(list);
                }
                else
                {
                    item.lists = JsonHelper.SerializeObject(new List<ListsType>());
                }
                item.status = GetPause(c.Pause);
                return item;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        ///     将列表转化为API上传数据模型
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private List<UpdateItemType> BuildListUpdateItems(List<MLists> c)
        {
            // One update entry per list record, keyed by its server ID. Null input, empty input or
            // any exception returns null.
            if (c == null || c.Count == 0) return null;
            try
            {
                var list = new List<UpdateItemType>();
                foreach (var p in c)
                {
                    var item = new UpdateItemType();
                    item.id = p.ID;
                    // The converted model is passed as an object, not serialized.
                    var ps = BLists.ConvertToAPIModel(p);
                    item.data = ps;
                    list.Add(item);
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
        ///     将列表转化为更新状态的模型
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private UpdateStatusByIdListType BuildListStatusUpdate(List<MLists> c)
        {
            // Same last-record-wins status rule as the guide builder. UploadChangedLists groups
            // records by Pause before calling this, and UploadListsStatus overwrites the status
            // afterwards.
            if (c == null || c.Count == 0) return null;
            try
            {
                var item = new UpdateStatusByIdListType();
                item.idList = new List<long>();
                foreach (var p in c)
                {
                    item.idList.Add(p.ID);
                    item.status = GetPause(p.Pause);
                    if (p.Pause != p.PauseBak)
                    {
                        // The status change-log entry is appended each time this runs for a record
                        // whose Pause differs from PauseBak.
                        p.Modfs.Add(new ModfColumn() { ColumnBefore = GetPauseDes(p.PauseBak), ColumnAfter = GetPauseDes(p.Pause), Column = "状态" });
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

        #region === 链接的上传操作 ===

        /// <summary>
        ///     新增上传
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        internal UploadDataResult UploadAddLinks(List<MLinks> c)
        {
            // Mirrors UploadListsAdd for link records, with outcomes typed for Links. Each link is
            // sent as its own add request.
            UploadDataResult resultR = new UploadDataResult(EUploadDataType.Links); //返回结果
            try
            {
                var apiResult = new APIResult();
                var service = new FengWuService(authHeader);
                foreach (var p in c)
                {
                    // CreateAddItem builds the link request. A null result is recorded as a
                    // failure with no detail.
                    AddItemType aex = CreateAddItem(p);
                    if (aex != null)
                    {
                        AddType asx = null;
                        apiResult = service.add(aex, out asx, OnlineConfig.UploadTryTime);
                        // Without success entries, the first call-level failure, if any, becomes
                        // the record's failure detail.
                        if (asx == null || asx.success == null || asx.success.Count == 0)
                        {
                            //没有成功，咋办？
                            FailureItem failureItem = null;
                            if (apiResult.Failures != null && apiResult.Failures.Count > 0)
                            {
                                failureItem = apiResult.Failures[0];
                            }
                            AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Links), failureItem);
                        }
                        else
                        {
                            // Only the first per-item failure is mapped. A record with both a
                            // failure and a success entry is reported in both lists.
                            if (asx.failures != null && asx.failures.Count > 0)
                            {
                                //测试出现一个错误的Message42840
                                var failureItem = new FailureItem();
                                failureItem.id = asx.failures[0].id;
                                failureItem.code = asx.failures[0].code;
                                failureItem.desc = asx.failures[0].type;
                                failureItem.message = asx.failures[0].message;
                                AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Links), failureItem);
                            }

                            if (asx.success != null && asx.success.Count > 0)
                            {
                                // The server-assigned ID replaces the record's ID before the
                                // success entry and the Add-tagged CSV task are created.
                                p.ID = asx.success[0].id;
                                AddSuccessItem(ref resultR, p.UUID, p.ID, p.PlanUUID, p.PlanID, p.GroupUUID, p.GroupID);
                                //将ID写入该对象
                                csvLogHelper.AddWriteTask(p, EUploadDataType.Links, ETagType.Add); //写csv，10刷新空间数据
                            }
                        }
                    }
                    else
                    {
                        AddFailureItem(ref resultR, p.UUID, GetFWType(EUploadDataType.Links), null); //组织链接数据失败
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception ends the loop, and the results gathered so far are returned.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return resultR;
        }

        #endregion
    }
}
