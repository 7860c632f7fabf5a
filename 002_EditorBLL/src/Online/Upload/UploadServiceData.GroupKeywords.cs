/*
 * Converts locally edited ad groups and keywords into remote API request objects, and uploads
 * keyword additions, deletions and updates through KeywordService, recording a success or failure
 * for each keyword in an UploadDataResult. A group stores its negative words as a JSON list of
 * numeric indexes; the group builders resolve these to words through NegativeWordFactory and keep
 * the resolved lists in the shared negativeWordCache, keyed by the raw JSON string. The update
 * builders compare each current value with its *Bak copy, send only the changed fields and append
 * a ModfColumn history entry to the model's Modfs. Each method logs any exception and returns
 * null, or the results gathered so far, instead of throwing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Pro.Common;
using Pro.QH360API;
using Pro.QH360API.Services;
using Pro.QH360API.Common;
using GroupRequest = Pro.QH360API.Model.Request.GroupRequest;
using KeywordRequest = Pro.QH360API.Model.Request.KeywordRequest;
using KeywordResponse = Pro.QH360API.Model.Response.KeywordResponse;
using CommEnum = Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Config;
using Editor.DalInterface;
using DI = Editor.DalInterface;
using Editor.Domain.Common.Upload;

namespace Editor.BLL.Online.Upload
{
    public partial class UploadServiceData
    {
        #region 创建类型转换
        #region Group

        /// <summary>
        /// Builds a full add request for one group, so every field is sent. Both negative-word
        /// lists are included and become empty lists rather than null when the group has none. Any
        /// exception inside the try is logged and yields null.
        /// </summary>
        private GroupRequest.AddType BuildAddGroupRequest(MGroup group)
        {
            if (group == null) { return null; }

            #region try
            try
            {
                GroupRequest.AddType graddtype = new GroupRequest.AddType();
                graddtype.status = GetPause(group.Pause);
                graddtype.name = group.Name;
                graddtype.campaignId = group.PlanID;
                graddtype.price = group.Price;
                graddtype.negativeWords = new APICommon.NegativeWordsType();

                // Resolution tries the empty string first, then the cache, then the database
                // lookup. For example, an ExactNegative of "[3,7]" is parsed to indexes 3 and 7,
                // and each is looked up. Words that come back empty are dropped, and the resulting
                // list is cached under "[3,7]", so later groups with the same string skip the
                // lookups.
                if (string.IsNullOrEmpty(group.ExactNegative))
                {
                    graddtype.negativeWords.exact = new List<string>();
                }
                else if (this.negativeWordCache.ContainsKey(group.ExactNegative))
                {
                    graddtype.negativeWords.exact = this.negativeWordCache[group.ExactNegative];
                }
                else
                {
                    var indexs = JsonHelper.Deserialize<List<long>>(group.ExactNegative);
                    List<string> list = new List<string>();
                    foreach (var item in indexs)
                    {
                        var word = NegativeWordFactory.GetNegativeWord(this.dbKey, item);
                        if (!string.IsNullOrEmpty(word))
                        {
                            list.Add(word);
                        }
                    }
                    // The same list instance is stored in the cache and in the request. Every
                    // request built from this JSON string therefore shares one list object, and
                    // adding to it would change all of them.
                    this.negativeWordCache[group.ExactNegative] = list;
                    graddtype.negativeWords.exact = list;
                }

                // Phrase negatives follow the same empty, cached, lookup sequence as the exact
                // ones and share the same cache. Identical JSON in either field is resolved only
                // once.
                if (string.IsNullOrEmpty(group.Negative))
                {
                    graddtype.negativeWords.phrase = new List<string>();
                }
                else if (this.negativeWordCache.ContainsKey(group.Negative))
                {
                    graddtype.negativeWords.phrase = this.negativeWordCache[group.Negative];
                }
                else
                {
                    var indexs = JsonHelper.Deserialize<List<long>>(group.Negative);
                    List<string> list = new List<string>();
                    foreach (var item in indexs)
                    {
                        var word = NegativeWordFactory.GetNegativeWord(this.dbKey, item);
                        if (!string.IsNullOrEmpty(word))
                        {
                            list.Add(word);
                        }
                    }
                    this.negativeWordCache[group.Negative] = list;
                    graddtype.negativeWords.phrase = list;
                }

                return graddtype;
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); return null; }
        }

        /// <summary>
        /// Maps a batch of groups to add requests. A null or empty input returns null, not an empty
        /// list. Groups whose conversion fails are left out, so the result can be shorter than the
        /// input and its positions need not match lstGroup.
        /// </summary>
        private List<GroupRequest.AddType> BuildAddGroupRequests(List<MGroup> lstGroup)
        {
            if (lstGroup == null || lstGroup.Count == 0) { return null; }

            #region try
            try
            {
                List<GroupRequest.AddType> lstgraddtype = new List<GroupRequest.AddType>();
                foreach (var item in lstGroup)
                {
                    // A null here means that group's conversion threw and was logged; the loop
                    // continues with the next group.
                    GroupRequest.AddType graddtype = BuildAddGroupRequest(item);
                    if (graddtype != null)
                    {
                        lstgraddtype.Add(graddtype);
                    }
                }
                return lstgraddtype;
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); return null; }
        }

        /// <summary>
        /// Builds a partial update for one group. The ID is always set, while price, status and
        /// name are set only when they differ from their backup values, and each change is also
        /// appended to group.Modfs. Calling this twice on the same group appends the history
        /// entries twice.
        /// </summary>
        private GroupRequest.UpdateType BuildUpdateGroupRequest(MGroup group)
        {
            if (group == null) { return null; }

            #region try
            try
            {
                GroupRequest.UpdateType grupdatetype = new GroupRequest.UpdateType();
                grupdatetype.id = group.ID;
                if (group.Price != group.PriceBak)
                {
                    grupdatetype.price = group.Price;
                    group.Modfs.Add(new ModfColumn() { ColumnBefore = group.PriceBak.ToString(), ColumnAfter = group.Price.ToString(), Column = ResourceCommon.STR_ModfColumn_Price });
                }
                if (group.Pause != group.PauseBak)
                {
                    grupdatetype.status = GetPause(group.Pause);
                    group.Modfs.Add(new ModfColumn() { ColumnBefore = GetPauseDes(group.PauseBak), ColumnAfter = GetPauseDes(group.Pause), Column = ResourceCommon.STR_ModfColumn_Status });
                }

                if (group.Name != group.NameBak)
                {
                    grupdatetype.name = group.Name;
                    group.Modfs.Add(new ModfColumn() { ColumnBefore = group.NameBak, ColumnAfter = group.Name, Column = ResourceCommon.STR_ModfColumn_Name });
                }

                // When either negative list differs from its backup, both lists are sent together
                // in one NegativeWordsType and both get a Modfs entry. A change to the phrase
                // negatives alone therefore still records an exact-negative entry whose before and
                // after names are the same.
                if (group.Negative != group.NegativeBak || group.ExactNegative != group.ExactNegativeBak)
                {
                    grupdatetype.negativeWords = new APICommon.NegativeWordsType();
                    // An empty ExactNegative sends an empty list, not an omitted field, so the
                    // request carries no exact negatives for this group.
                    if (string.IsNullOrEmpty(group.ExactNegative))
                    {
                        grupdatetype.negativeWords.exact = new List<string>();
                        group.Modfs.Add(new ModfColumn() { ColumnBefore = NegativeWordNames(this.dbKey, group.ExactNegativeBak), ColumnAfter = NegativeWordNames(this.dbKey, group.ExactNegative), Column = ResourceCommon.STR_ModfColumn_Exact_Negative });
                    }
                    else
                    {
                        if (this.negativeWordCache.ContainsKey(group.ExactNegative))
                        {
                            grupdatetype.negativeWords.exact = this.negativeWordCache[group.ExactNegative];
                        }
                        else
                        {
                            var indexs = JsonHelper.Deserialize<List<long>>(group.ExactNegative);
                            List<string> list = new List<string>();
                            foreach (var item in indexs)
                            {
                                var word = NegativeWordFactory.GetNegativeWord(this.dbKey, item);
                                if (!string.IsNullOrEmpty(word))
                                {
                                    list.Add(word);
                                }
                            }
                            this.negativeWordCache[group.ExactNegative] = list;
                            grupdatetype.negativeWords.exact = list;
                        }
                        group.Modfs.Add(new ModfColumn() { ColumnBefore = NegativeWordNames(this.dbKey, group.ExactNegativeBak), ColumnAfter = NegativeWordNames(this.dbKey, group.ExactNegative), Column = ResourceCommon.STR_ModfColumn_Exact_Negative });
                    }

                    // Phrase negatives repeat the empty, cached and lookup branches, adding the
                    // history entry in each branch.
                    if (string.IsNullOrEmpty(group.Negative))
                    {
                        grupdatetype.negativeWords.phrase = new List<string>();
                        group.Modfs.Add(new ModfColumn() { ColumnBefore = NegativeWordNames(this.dbKey, group.NegativeBak), ColumnAfter = NegativeWordNames(this.dbKey, group.Negative), Column = ResourceCommon.STR_ModfColumn_Negative });
                    }
                    else if (this.negativeWordCache.ContainsKey(group.Negative))
                    {
                        grupdatetype.negativeWords.phrase = this.negativeWordCache[group.Negative];
                        group.Modfs.Add(new ModfColumn() { ColumnBefore = NegativeWordNames(this.dbKey, group.NegativeBak), ColumnAfter = NegativeWordNames(this.dbKey, group.Negative), Column = ResourceCommon.STR_ModfColumn_Negative });
                    }
                    else
                    {
                        var indexs = JsonHelper.Deserialize<List<long>>(group.Negative);
                        List<string> list = new List<string>();
                        foreach (var item in indexs)
                        {
                            var word = NegativeWordFactory.GetNegativeWord(this.dbKey, item);
                            if (!string.IsNullOrEmpty(word))
                            {
                                list.Add(word);
                            }
                        }
                        this.negativeWordCache[group.Negative] = list;
                        grupdatetype.negativeWords.phrase = list;
                        group.Modfs.Add(new ModfColumn() { ColumnBefore = NegativeWordNames(this.dbKey, group.NegativeBak), ColumnAfter = NegativeWordNames(this.dbKey, group.Negative), Column = ResourceCommon.STR_ModfColumn_Negative });
                    }
                }

                return grupdatetype;
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); return null; }
        }

        /// <summary>
        /// Same shape as BuildAddGroupRequests: it returns null for null or empty input, and groups
        /// whose update cannot be built are skipped, so positions need not match the input.
        /// </summary>
        private List<GroupRequest.UpdateType> BuildUpdateGroupRequests(List<MGroup> lstGroup)
        {
            if (lstGroup == null || lstGroup.Count == 0) { return null; }

            #region try
            try
            {
                List<GroupRequest.UpdateType> lstgrUpdatetype = new List<GroupRequest.UpdateType>();
                foreach (var item in lstGroup)
                {
                    GroupRequest.UpdateType graddtype = BuildUpdateGroupRequest(item);
                    if (graddtype != null)
                    {
                        lstgrUpdatetype.Add(graddtype);
                    }
                }
                return lstgrUpdatetype;
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); return null; }
        }
        #endregion

        #region Keyword
        /// <summary>
        /// Uploads new keywords in one batch call and reports each one as a success or failure.
        /// Results are matched to keywords by position, which relies on BuildAddKeywordRequests
        /// producing exactly one request per keyword in input order. On an exception the result
        /// holds only the items recorded before it.
        /// </summary>
        internal UploadDataResult AddKeywords(List<MKeyword> lstmkeyword)
        {
            UploadDataResult uploadDataResult = new UploadDataResult(CommEnum.EUploadDataType.Keyword);
            #region try
            try
            {
                APIResult apiresult = new APIResult();
                KeywordService keywordservices = new KeywordService(authHeader);
                List<MKeyword> lstkeyword = lstmkeyword;
                // A null list here means conversion failed or the input was empty. The else branch
                // then marks every keyword failed without a failure detail, and for an empty input
                // it adds nothing.
                List<KeywordRequest.AddItemType> lstkeyworaddtype = BuildAddKeywordRequests(lstkeyword);
                if (lstkeyworaddtype != null && lstkeyworaddtype.Count > 0)
                {
                    KeywordResponse.AddType keywordAdd = null;
                    // OnlineConfig.UploadTryTime is passed through to the service's add call.
                    // apiresult carries the status and failure details, and keywordAdd receives
                    // the new IDs.
                    apiresult = keywordservices.add(lstkeyworaddtype, out keywordAdd, OnlineConfig.UploadTryTime);
                    // Getting no IDs back at all is treated as a whole-batch failure. Every
                    // keyword gets the first reported failure, or null if none was reported.
                    if (keywordAdd == null || keywordAdd.keywordIdList == null || keywordAdd.keywordIdList.Count == 0)
                    {
                        #region 失败处理
                        FailureItem failureitem = null;
                        if (apiresult.Failures != null && apiresult.Failures.Count > 0)
                        {
                            failureitem = apiresult.Failures[0];
                        }
                        foreach (var item in lstkeyword)
                        {
                            AddFailureItem(ref uploadDataResult, item.UUID, item.Word, failureitem);
                        }
                        return uploadDataResult;
                        #endregion
                    }

                    {
                        AccountManager.GetUserInfo();
                        AccountManager.GetAccountByID(Convert.ToInt64(dbKey.Key));
                    }

                    #region 客户端，和服务器上3级数据关联
                    // faildIndex counts the zero IDs seen so far, so failure details are consumed
                    // in order. With returned IDs [101, 0, 205, 0], the second and fourth keywords
                    // fail with Failures[0] and Failures[1], and the first and third succeed with
                    // IDs 101 and 205.
                    int faildIndex = 0;
                    for (int i = 0; i < keywordAdd.keywordIdList.Count; i++)
                    {
                        long id = keywordAdd.keywordIdList[i];
                        // An ID list longer than the keyword list makes this index throw. The
                        // outer catch logs it and returns what was recorded up to that point.
                        var item = lstkeyword[i];
                        // A zero ID marks a keyword the server did not create.
                        if (id == 0)
                        {
                            FailureItem failureitem = null;
                            if (apiresult.Failures != null && apiresult.Failures.Count > faildIndex)
                            {
                                failureitem = apiresult.Failures[faildIndex];
                            }
                            AddFailureItem(ref uploadDataResult, item.UUID, item.Word, failureitem);
                            faildIndex++;
                        }
                        else
                        {
                            // The server-assigned ID is written back onto the model, so the
                            // success record and the CSV log entry that follow carry it.
                            item.ID = id;
                            AddSuccessItem(ref uploadDataResult, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                            // The CSV write task tagged Add is queued only for keywords that
                            // received a nonzero ID.
                            this.csvLogHelper.AddWriteTask<MKeyword>(item, CommEnum.EUploadDataType.Keyword, CommEnum.ETagType.Add);
                        }
                    }
                    #endregion

                    return uploadDataResult;
                }
                else
                {
                    foreach (var item in lstkeyword)
                    {
                        AddFailureItem(ref uploadDataResult, item.UUID, item.Word, null);
                    }
                    return uploadDataResult;
                }
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); }
            return uploadDataResult;
        }

        /// <summary>
        /// Deletes keywords by ID in one call and treats the outcome as all or nothing. A Success
        /// status marks every keyword deleted and queues a CSV entry tagged Delete for each. Any
        /// other status marks every keyword failed with the first reported failure.
        /// </summary>
        internal UploadDataResult DeleteKeywords(List<MKeyword> lstmkeyword)
        {
            UploadDataResult uploadDataResult = new UploadDataResult(CommEnum.EUploadDataType.Keyword);
            #region try
            try
            {
                APIResult apiresult = new APIResult();
                KeywordService keywordservices = new KeywordService(authHeader);
                List<MKeyword> lstkeyword = lstmkeyword;
                // Select over the input always yields a list, so the emptiness check below is true
                // only for an empty input, and the else branch then loops over nothing. A null
                // input throws here; the exception is caught, and an empty result is returned.
                List<long> lstkeyworkId = lstkeyword.Select((k) => k.ID).ToList();
                if (lstkeyworkId != null && lstkeyworkId.Count > 0)
                {
                    KeywordResponse.DeleteByIdListType keywordDelete = null;
                    apiresult = keywordservices.deleteByIdList(lstkeyworkId, out keywordDelete);
                    if (apiresult.Status == ResultStatus.Success)
                    {
                        foreach (var item in lstkeyword)
                        {
                            AddSuccessItem(ref uploadDataResult, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                            this.csvLogHelper.AddWriteTask<MKeyword>(item, CommEnum.EUploadDataType.Keyword, CommEnum.ETagType.Delete);
                        }
                    }
                    else
                    {
                        FailureItem failureitem = null;
                        if (apiresult.Failures != null && apiresult.Failures.Count > 0)
                        {
                            failureitem = apiresult.Failures[0];
                        }
                        foreach (var item in lstkeyword)
                        {
                            AddFailureItem(ref uploadDataResult, item.UUID, item.Word, failureitem);
                        }
                        return uploadDataResult;
                    }
                    return uploadDataResult;
                }
                else
                {
                    foreach (var item in lstkeyword)
                    {
                        AddFailureItem(ref uploadDataResult, item.UUID, item.Word, null);
                    }
                    return uploadDataResult;
                }
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); }
            return uploadDataResult;
        }

        /// <summary>
        /// Updates keywords in one call and reports each one as a success or failure. dicId
        /// collects the IDs of keywords judged failed. After the API call, every keyword whose ID
        /// is not in dicId is reported as succeeded, so each failure must be recorded there before
        /// the final loop runs.
        /// </summary>
        internal UploadDataResult UpdateKeywords(List<MKeyword> lstmkeyword)
        {
            UploadDataResult uploadDataResult = new UploadDataResult(CommEnum.EUploadDataType.Keyword);
            #region try
            try
            {
                APIResult apiresult = new APIResult();
                KeywordService keywordservices = new KeywordService(authHeader);
                List<MKeyword> lstkeyword = lstmkeyword;

                ConcurrentDictionary<long, long> dicId = new ConcurrentDictionary<long, long>();
                List<MKeyword> temp = new List<MKeyword>();
                // dicId is still empty at this point, so every keyword in the input lands in temp.
                foreach (var item in lstkeyword)
                {
                    if (!dicId.ContainsKey(item.ID))
                    {
                        temp.Add(item);
                    }
                }
                if (temp.Count > 0)
                {

                    List<KeywordRequest.UpdateItemType> lstkeyworUpdatetype = BuildUpdateKeywordRequests(temp);
                    if (lstkeyworUpdatetype != null && lstkeyworUpdatetype.Count > 0)
                    {
                        KeywordResponse.UpdateType keywordupdate = null;
                        apiresult = keywordservices.update(lstkeyworUpdatetype, out keywordupdate, OnlineConfig.UploadTryTime);
                        // A null response or a Failure status fails the whole batch. All request
                        // IDs go into dicId, and every keyword gets the first failure detail.
                        if (keywordupdate == null || apiresult.Status == ResultStatus.Failure)
                        {
                            #region 失败处理
                            FailureItem failureitem = null;
                            if (apiresult.Failures != null && apiresult.Failures.Count > 0)
                            {
                                failureitem = apiresult.Failures[0];
                            }
                            foreach (var item in lstkeyworUpdatetype)
                            {
                                dicId[item.id] = item.id;
                            }
                            foreach (var item in temp)
                            {
                                AddFailureItem(ref uploadDataResult, item.UUID, item.Word, failureitem);
                            }
                            #endregion
                        }
                        else
                        {
                            // success holds the IDs parsed from failKeywordIds, which are the
                            // keywords the server did not update; IDs absent from it are left to
                            // the success loop. For temp IDs [11, 12, 13] and failKeywordIds
                            // "[12]", keyword 12 fails with Failures[0], and 11 and 13 are
                            // reported as succeeded.
                            var success = JsonHelper.Deserialize<List<long>>(keywordupdate.failKeywordIds);
                            if (success != null && success.Count > 0)
                            {
                                // Maps each ID to its keyword so a failed ID can be traced back to
                                // its model. With duplicate IDs in the input, the last keyword for
                                // an ID wins here, while dicId, being keyed by ID, excludes every
                                // keyword sharing that ID from the success loop.
                                ConcurrentDictionary<long, MKeyword> faildIndex = new ConcurrentDictionary<long, MKeyword>();
                                foreach (var item in temp)
                                {
                                    faildIndex[item.ID] = item;
                                }

                                for (int i = 0; i < success.Count; i++)
                                {
                                    long id = success[i];
                                    // An ID not present among the sent keywords throws
                                    // KeyNotFoundException here. The exception is caught below,
                                    // and the success loop is then skipped.
                                    var item = faildIndex[id];
                                    FailureItem failureitem = null;
                                    // Failure details are paired with failed IDs by position. A
                                    // failed ID beyond the end of Failures gets a null detail.
                                    if (apiresult.Failures != null && i < apiresult.Failures.Count)
                                    {
                                        failureitem = apiresult.Failures[i];
                                    }
                                    dicId[item.ID] = item.ID;
                                    AddFailureItem(ref uploadDataResult, item.UUID, item.Word, failureitem);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when no update request could be built; keywords are marked
                        // failed here and their IDs added to dicId, so the success loop below
                        // skips them.
                        foreach (var item in lstkeyword)
                        {
                            dicId[item.ID] = item.ID;
                            AddFailureItem(ref uploadDataResult, item.UUID, item.Word, null);
                        }

                    }
                }

                #region 客户端数据变更成功处理
                // This loop runs after every branch above, and for an empty input it adds nothing.
                // Each keyword not marked failed is reported as succeeded and queues a CSV log
                // entry tagged Update.
                foreach (var item in lstkeyword)
                {
                    if (!dicId.ContainsKey(item.ID))
                    {
                        AddSuccessItem(ref uploadDataResult, item.UUID, item.ID, item.PlanUUID, item.PlanID, item.GroupUUID, item.GroupID);
                        this.csvLogHelper.AddWriteTask<MKeyword>(item, CommEnum.EUploadDataType.Keyword, CommEnum.ETagType.Update);
                    }
                }
                #endregion
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); }
            return uploadDataResult;
        }

        /// <summary>
        /// Copies every sendable field of each keyword into an add request, one request per keyword
        /// in input order, with no skipping. AddKeywords depends on this to match returned IDs by
        /// position. Null or empty input, or any exception, returns null.
        /// </summary>
        private List<KeywordRequest.AddItemType> BuildAddKeywordRequests(List<MKeyword> lstkeyword)
        {
            if (lstkeyword == null || lstkeyword.Count == 0) { return null; }

            #region try
            try
            {
                List<KeywordRequest.AddItemType> lstkeyworaddtype = new List<KeywordRequest.AddItemType>();
                foreach (var item in lstkeyword)
                {
                    KeywordRequest.AddItemType keyworaddtype = new KeywordRequest.AddItemType();
                    keyworaddtype.status = GetPause(item.Pause);
                    keyworaddtype.groupId = item.GroupID;
                    keyworaddtype.matchType = GetMatchType(item.MatchType);
                    keyworaddtype.mobileUrl = item.MobileVisitUrl;
                    keyworaddtype.price = item.Price;
                    keyworaddtype.url = item.VisitUrl;
                    keyworaddtype.word = item.Word;
                    lstkeyworaddtype.Add(keyworaddtype);
                }
                return lstkeyworaddtype;
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); return null; }
        }

        /// <summary>
        /// Builds one update request per keyword in input order. The ID is always set, each other
        /// field is set only when it differs from its backup, and a Modfs history entry is appended
        /// for each change. Null or empty input, or any exception, returns null, which
        /// UpdateKeywords treats as failure of every keyword.
        /// </summary>
        private List<KeywordRequest.UpdateItemType> BuildUpdateKeywordRequests(List<MKeyword> lstkeyword)
        {
            if (lstkeyword == null || lstkeyword.Count == 0) { return null; }

            #region try
            try
            {
                List<KeywordRequest.UpdateItemType> lstkeyworUpdatetype = new List<KeywordRequest.UpdateItemType>();
                foreach (var item in lstkeyword)
                {
                    KeywordRequest.UpdateItemType keyworUpdatetype = new KeywordRequest.UpdateItemType();
                    keyworUpdatetype.id = item.ID;
                    #region 修改记录

                    // The order of these checks fixes the order of the Modfs entries: status,
                    // match type, mobile URL, price, then URL.
                    if (item.Pause != item.PauseBak)
                    {
                        keyworUpdatetype.status = GetPause(item.Pause);
                        item.Modfs.Add(new ModfColumn() { ColumnBefore = GetPauseDes(item.PauseBak), ColumnAfter = GetPauseDes(item.Pause), Column = ResourceCommon.STR_ModfColumn_Status });
                    }
                    if (item.MatchType != item.MatchTypeBak)
                    {
                        keyworUpdatetype.matchType = GetMatchType(item.MatchType);
                        item.Modfs.Add(new ModfColumn() { ColumnBefore = GetMatchTypeDes(item.MatchTypeBak), ColumnAfter = GetMatchTypeDes(item.MatchType), Column = ResourceCommon.STR_ModfColumn_MatchType });
                    }
                    if (item.MobileVisitUrl != item.MobileVisitUrlBak)
                    {
                        keyworUpdatetype.mobileUrl = item.MobileVisitUrl;
                        // ColumnAfter reads the value just copied into the request, which equals
                        // item.MobileVisitUrl.
                        item.Modfs.Add(new ModfColumn() { ColumnBefore = item.MobileVisitUrlBak, ColumnAfter = keyworUpdatetype.mobileUrl, Column = ResourceCommon.STR_ModfColumn_MobileVisitUrl });
                    }
                    if (item.Price != item.PriceBak)
                    {
                        keyworUpdatetype.price = item.Price;
                        item.Modfs.Add(new ModfColumn() { ColumnBefore = item.PriceBak.ToString(), ColumnAfter = item.Price.ToString(), Column = ResourceCommon.STR_ModfColumn_Price });
                    }
                    if (item.VisitUrl != item.VisitUrlBak)
                    {
                        keyworUpdatetype.url = item.VisitUrl;
                        item.Modfs.Add(new ModfColumn() { ColumnBefore = item.VisitUrlBak, ColumnAfter = item.VisitUrl, Column = ResourceCommon.STR_ModfColumn_VisitUrl });
                    }
                    #endregion

                    lstkeyworUpdatetype.Add(keyworUpdatetype);
                }
                return lstkeyworUpdatetype;
            #endregion
            }
            catch (Exception ex) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex); return null; }
        }
        #endregion
        #endregion
    }
}
