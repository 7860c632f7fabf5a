/*
 * Turns local editor records (the account and plans) into QH360 API requests, sends them through
 * AccountService or CampaignService, and reports each outcome as an UploadDataResult. The
 * constructor must run first: it stores the database key and resolves the auth header that every
 * service call here uses. Plan requests are built by BuildAddRequest, which uses the lazily filled
 * enum-to-string helpers and two JSON-keyed caches, so plans with identical schedule or
 * negative-word text skip repeated parsing and lookups. After a plan is added, deleted or updated
 * successfully, a write task is queued on the CSV log helper. Failures keep only the first
 * FailureItem the API returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Editor.Domain.Common;
using System.Collections.Concurrent;
using Pro.QH360API.Common;
using Pro.Common;
using Pro.QH360API.Services;
using CampaignRequest = Pro.QH360API.Model.Request.CampaignRequest;
using AccountResponse = Pro.QH360API.Model.Response.AccountResponse;
using CampaignResponse = Pro.QH360API.Model.Response.CampaignResponse;
using Editor.BLL.Factory;
using Editor.Domain.EditorDB;
using Editor.Domain.CommEnum;
using static Pro.QH360API.Common.APICommon;
using Editor.Domain.Common.Upload;
using StringCache = Editor.Domain.Common.StringCache;
namespace Editor.BLL.Online.Upload
{
    /// <summary>
    /// 在线推广数据数据迁移
    /// </summary>
    public partial class UploadServiceData
    {
        /// <summary>
        /// Set by the constructor. Its Key selects the auth header, and the key itself is passed to
        /// NegativeWordFactory to turn negative-word ids into text.
        /// </summary>
        private DBKey dbKey;
        /// <summary>
        /// Resolved once in the constructor. Each Update/Add/Delete call builds a new service
        /// object around this same header.
        /// </summary>
        private APIAuthHeader authHeader;
        private StringCache.StringReference stringRef;
        /// <summary>
        /// Receives a write task after each successful plan add, delete or update, tagged with the
        /// matching ETagType.
        /// </summary>
        private CsvLogHelper csvLogHelper;

        /// <summary>
        /// Keyed by the raw schedule JSON string. The cached list object is assigned to each
        /// request as is, so every request with the same schedule text holds the same list
        /// instance.
        /// </summary>
        private ConcurrentDictionary<string, List<ScheduleType>> scheduleCache = new ConcurrentDictionary<string, List<ScheduleType>>();
        /// <summary>
        /// One cache serves both exact and phrase negatives, keyed by the raw id-list JSON.
        /// Identical text in either field therefore maps to the same resolved word list instance.
        /// </summary>
        private ConcurrentDictionary<string, List<string>> negativeWordCache = new ConcurrentDictionary<string, List<string>>();
        private ConcurrentDictionary<string, string> ImageBase64Cache = new ConcurrentDictionary<string, string>();
        #region [线上数据GetDes]
        /// <summary>
        /// Filled on first use with every declared EOnlineStatus value mapped to its ToString name.
        /// </summary>
        protected ConcurrentDictionary<EOnlineStatus, string> mDicOnlineStatus;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetOnlineStatus(EOnlineStatus aData)
        {
            if (this.mDicOnlineStatus == null)
            {
                this.mDicOnlineStatus = new ConcurrentDictionary<EOnlineStatus, string>();
                // Enum.GetValues lists only declared members. A value cast from an undeclared
                // number, such as (EOnlineStatus)999, is never added and gets the empty string
                // below.
                foreach (EOnlineStatus aKey in Enum.GetValues(typeof(EOnlineStatus)))
                {
                    this.mDicOnlineStatus[aKey] = aKey.ToString();
                }
            }
            if (this.mDicOnlineStatus.ContainsKey(aData))
            {
                return this.mDicOnlineStatus[aData];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Filled one value at a time on demand rather than pre-filled.
        /// </summary>
        protected ConcurrentDictionary<EOnlineStatus, string> mDicOnlineStatusDes;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetOnlineStatusDes(EOnlineStatus aData)
        {
            // If GetAttachBinderData throws, the error is logged and an empty string returned.
            // Nothing is stored for that value, so the next call tries again.
            try
            {
                if (this.mDicOnlineStatusDes == null)
                {
                    this.mDicOnlineStatusDes = new ConcurrentDictionary<EOnlineStatus, string>();
                }
                if (!this.mDicOnlineStatusDes.Keys.Contains(aData))
                {
                    this.mDicOnlineStatusDes[aData] = aData.GetAttachBinderData();
                }
                return this.mDicOnlineStatusDes[aData];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("线上数据GetDes出错", ex);
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Used by BuildAddRequest to set a new campaign's status text.
        /// </summary>
        protected ConcurrentDictionary<EPause, string> mDicPause;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetPause(EPause aData)
        {
            if (this.mDicPause == null)
            {
                this.mDicPause = new ConcurrentDictionary<EPause, string>();
                foreach (EPause aKey in Enum.GetValues(typeof(EPause)))
                {
                    this.mDicPause[aKey] = aKey.ToString();
                }
            }
            if (this.mDicPause.ContainsKey(aData))
            {
                return this.mDicPause[aData];
            }
            else
            {
                // Undeclared EPause values map to "Run" rather than an empty string, so an add
                // request always carries a non-empty status.
                return "Run";
            }
        }

        /// <summary>
        /// Same lazy per-value pattern and error handling as GetOnlineStatusDes, applied to EPause.
        /// </summary>
        protected ConcurrentDictionary<EPause, string> mDicPauseDes;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetPauseDes(EPause aData)
        {
            try
            {
                if (this.mDicPauseDes == null)
                {
                    this.mDicPauseDes = new ConcurrentDictionary<EPause, string>();
                }
                if (!this.mDicPauseDes.Keys.Contains(aData))
                {
                    this.mDicPauseDes[aData] = aData.GetAttachBinderData();
                }
                return this.mDicPauseDes[aData];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("线上数据GetDes出错", ex);
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Pre-filled on first use with every declared EMatchType name. Undeclared values give an
        /// empty string.
        /// </summary>
        protected ConcurrentDictionary<EMatchType, string> mDicMatchType;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetMatchType(EMatchType aData)
        {
            if (this.mDicMatchType == null)
            {
                this.mDicMatchType = new ConcurrentDictionary<EMatchType, string>();
                foreach (EMatchType aKey in Enum.GetValues(typeof(EMatchType)))
                {
                    this.mDicMatchType[aKey] = aKey.ToString();
                }
            }
            if (this.mDicMatchType.ContainsKey(aData))
            {
                return this.mDicMatchType[aData];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Per-value lazy cache of the GetAttachBinderData text for EMatchType. Errors are logged
        /// and produce an empty string that is not cached.
        /// </summary>
        protected ConcurrentDictionary<EMatchType, string> mDicMatchTypeDes;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetMatchTypeDes(EMatchType aData)
        {
            try
            {
                if (this.mDicMatchTypeDes == null)
                {
                    this.mDicMatchTypeDes = new ConcurrentDictionary<EMatchType, string>();
                }
                if (!this.mDicMatchTypeDes.Keys.Contains(aData))
                {
                    this.mDicMatchTypeDes[aData] = aData.GetAttachBinderData();
                }
                return this.mDicMatchTypeDes[aData];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("线上数据GetDes出错", ex);
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Used by BuildAddRequest for the request's searchIntention field. Undeclared values give
        /// an empty string.
        /// </summary>
        protected ConcurrentDictionary<ESearchIntention, string> mDicSearchIntention;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetSearchIntention(ESearchIntention aData)
        {
            if (this.mDicSearchIntention == null)
            {
                this.mDicSearchIntention = new ConcurrentDictionary<ESearchIntention, string>();
                foreach (ESearchIntention aKey in Enum.GetValues(typeof(ESearchIntention)))
                {
                    this.mDicSearchIntention[aKey] = aKey.ToString();
                }
            }
            if (this.mDicSearchIntention.ContainsKey(aData))
            {
                return this.mDicSearchIntention[aData];
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Per-value lazy description cache for ESearchIntention, with the same
        /// log-and-return-empty handling.
        /// </summary>
        protected ConcurrentDictionary<ESearchIntention, string> mDicSearchIntentionDes;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetSearchIntentionDes(ESearchIntention aData)
        {
            try
            {
                if (this.mDicSearchIntentionDes == null)
                {
                    this.mDicSearchIntentionDes = new ConcurrentDictionary<ESearchIntention, string>();
                }
                if (!this.mDicSearchIntentionDes.Keys.Contains(aData))
                {
                    this.mDicSearchIntentionDes[aData] = aData.GetAttachBinderData();
                }
                return this.mDicSearchIntentionDes[aData];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("线上数据GetDes出错", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the other name caches, this one is pre-filled with each value's
        /// GetAttachBinderData text instead of its ToString name. Any exception from that call is
        /// not caught here and reaches the caller.
        /// </summary>
        protected ConcurrentDictionary<EUploadDataType, string> mDicFWType;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetFWType(EUploadDataType aData)
        {
            if (this.mDicFWType == null)
            {
                this.mDicFWType = new ConcurrentDictionary<EUploadDataType, string>();
                foreach (EUploadDataType aKey in Enum.GetValues(typeof(EUploadDataType)))
                {
                    this.mDicFWType[aKey] = aKey.GetAttachBinderData();
                }
            }
            if (this.mDicFWType.ContainsKey(aData))
            {
                return this.mDicFWType[aData];
            }
            else
            {
                // An EUploadDataType value missing from the pre-filled map falls back to
                // "Campaign".
                return "Campaign";
            }
        }
        

        /// <summary>
        /// Per-value lazy description cache for EUploadDataType. An error while building a value's
        /// entry is logged and yields an empty string.
        /// </summary>
        protected ConcurrentDictionary<EUploadDataType, string> mDicFWTypeDes;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetFWTypeDes(EUploadDataType aData)
        {
            try
            {
                if (this.mDicFWTypeDes == null)
                {
                    this.mDicFWTypeDes = new ConcurrentDictionary<EUploadDataType, string>();
                }
                if (!this.mDicFWTypeDes.Keys.Contains(aData))
                {
                    this.mDicFWTypeDes[aData] =  aData.GetAttachBinderData();
                }
                return this.mDicFWTypeDes[aData];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("线上数据GetDes出错", ex);
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Only a description helper exists for EPrecise. It is filled lazily per value with the
        /// same error handling as the other Des methods.
        /// </summary>
        protected ConcurrentDictionary<EPrecise, string> mDicPreciseDes;
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected string GetPreciseDes(EPrecise aData)
        {
            try
            {
                if (this.mDicPreciseDes == null)
                {
                    this.mDicPreciseDes = new ConcurrentDictionary<EPrecise, string>();
                }
                if (!this.mDicPreciseDes.Keys.Contains(aData))
                {
                    this.mDicPreciseDes[aData] = aData.GetAttachBinderData();
                }
                return this.mDicPreciseDes[aData];
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("线上数据GetDes出错", ex);
                return string.Empty;
            }
        }
        


        #endregion

        private object instanceId = MyTools.NewGuid();
        /// <summary>
        /// Stores the key, string reference and CSV logger, then resolves the API auth header from
        /// aKey.Key. Every later API call depends on this header.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadServiceData(DBKey aKey,StringCache.StringReference aSameString,CsvLogHelper alogHelper)
        {
            dbKey = aKey;
            stringRef = aSameString;
            csvLogHelper = alogHelper;
            authHeader = AuthHeaderFactory.GetAuthHeaderByID(aKey.Key);
        }

        #region [Upload]

        /// <summary>
        /// Pushes the account budget and excluded IPs in sequence. The result always has type
        /// Account, and the success item uses c.ID with -1 for the other ids.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UpdateAccount(MAccount c)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Account);
            try
            {
                APIResult apistatus = new APIResult();
                AccountService service = new AccountService(authHeader);

                // The budget call is made only when Budget differs from BudgetBak. When they
                // match, apistatus is still the freshly constructed APIResult.
                if (c.Budget != c.BudgetBak)
                {
                    AccountResponse.UpdateBudgetType responseType = null;
                    apistatus = service.updateBudget(c.Budget, out responseType);
                }
                // The exclude-IP update runs only if the previous step counts as success or
                // partial success. With an unchanged budget that depends on the status a new
                // APIResult starts with.
                if (apistatus.Status == ResultStatus.Success || apistatus.Status == ResultStatus.PartialSuccess)
                {
                    AccountResponse.UpdateExcludeIpType responseType = null;
                    apistatus = service.updateExcludeIp(c.ExcludeIps, out responseType);
                }
                if (apistatus.Status == ResultStatus.Success || apistatus.Status == ResultStatus.PartialSuccess)
                {
                    //上传成功
                    AddSuccessItem(ref result, c.UUID, c.ID,-1,-1,-1,-1);
                }
                else
                {
                    FailureItem item = null;
                    // Only the first API failure is passed on. Without any failures the item is
                    // null, and the failure is recorded under id 0 and the label "更新账户".
                    if (apistatus.Failures != null && apistatus.Failures.Count > 0)
                    {
                        item = apistatus.Failures[0];
                    }
                    AddFailureItem(ref result, 0, "更新账户", item);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                // Unlike the plan methods, an exception here is also written into the result as a
                // work error carrying the exception message.
                AddWorkErrorItem(ref result, 0, "更新账户", 0, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Creates a campaign from the plan. Only a full Success counts; PartialSuccess goes to the
        /// failure branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult AddPlan(MPlan c)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Plan);

            try
            {
                APIResult apistatus = new APIResult();
                CampaignService service = new CampaignService(authHeader);

                MPlan plan = c;
                CampaignRequest.AddType atype = BuildAddRequest(plan);
                CampaignResponse.AddType responsetype = null;
                // A null request (null plan or a build error) is turned into an Exception status,
                // so it takes the failure path with no API call and a null failure item.
                if (atype != null)
                {
                    apistatus = service.add(atype, out responsetype);
                }
                else 
                {
                    apistatus.Status = ResultStatus.Exception;
                }
                // On success, the id returned by the API is written into the plan object the
                // caller passed in, since plan and c are the same reference. That new ID is what
                // the success item and the CSV log task carry.
                if (apistatus.Status == ResultStatus.Success)
                {
                    //添加成功
                    plan.ID = responsetype.id;
                    AddSuccessItem(ref result, plan.UUID, plan.ID,-1,-1,-1,-1);

                    csvLogHelper.AddWriteTask(plan, EUploadDataType.Plan,  ETagType.Add);
                }
                else
                {
                    FailureItem item = null;
                    if (apistatus.Failures!=null && apistatus.Failures.Count>0)
                    {
                        item = apistatus.Failures[0];
                    }
                    AddFailureItem(ref result,  plan.UUID, plan.Name, item);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. The returned result then holds no success or failure
                // item from this call.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }
        /// <summary>
        /// Deletes the campaign by plan.ID. Only ResultStatus.Success is treated as deleted, and
        /// then a Delete log task is queued.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult DeletePlan(MPlan c)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Plan);
            try
            {
                APIResult apistatus = new APIResult();
                CampaignService service = new CampaignService(authHeader);

                MPlan plan = c;
                CampaignResponse.DeleteByIdType atype = null;
                if (plan != null)
                {
                    // The delete uses the plan's stored ID, so the plan must already carry the id
                    // the API assigned to it, for example from AddPlan.
                    apistatus = service.deleteById(plan.ID, out atype);
                }
                else
                {
                    apistatus.Status = ResultStatus.Exception;
                }
                if (apistatus.Status == ResultStatus.Success)
                {
                    AddSuccessItem(ref result, plan.UUID, plan.ID,-1,-1,-1,-1);
                    csvLogHelper.AddWriteTask(plan, EUploadDataType.Plan, ETagType.Delete);
                }
                else
                {
                    FailureItem item = null;
                    if (apistatus.Failures != null && apistatus.Failures.Count > 0)
                    {
                        item = apistatus.Failures[0];
                    }
                    AddFailureItem(ref result, plan.UUID, plan.Name, item);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Sends a campaign update built by BuildPlanUpdate. Unlike AddPlan and DeletePlan,
        /// PartialSuccess also counts as success and queues an Update log task.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal UploadDataResult UpdatePlan(MPlan c)
        {
            UploadDataResult result = new UploadDataResult(EUploadDataType.Plan);
            try
            {
                APIResult apistatus = new APIResult();
                CampaignService service = new CampaignService(authHeader);

                MPlan plan = c;
                CampaignRequest.UpdateType atype = BuildPlanUpdate(plan);
                CampaignResponse.UpdateType responsetype = null;
                if (atype != null)
                {
                    apistatus = service.update(atype, out responsetype);
                }
                else
                {
                    // A null update request skips the API call and is reported as a failure for
                    // this plan.
                    apistatus.Status = ResultStatus.Exception;
                }
                if (apistatus.Status == ResultStatus.Success || apistatus.Status == ResultStatus.PartialSuccess)
                {
                    //修改成功
                    AddSuccessItem(ref result, plan.UUID, plan.ID,-1,-1,-1,-1);
                    csvLogHelper.AddWriteTask(plan, EUploadDataType.Plan, ETagType.Update);
                }
                else
                {
                    FailureItem item = null;
                    if (apistatus.Failures != null && apistatus.Failures.Count > 0)
                    {
                        item = apistatus.Failures[0];
                    }
                    AddFailureItem(ref result, plan.UUID, plan.Name, item);
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Maps an MPlan onto a CampaignRequest.AddType. It returns null for a null plan or for any
        /// exception during mapping; the exception is logged first, and AddPlan treats null as a
        /// failed add.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CampaignRequest.AddType BuildAddRequest(MPlan c)
        {
            if (c == null)
            {
                return null;
            }
            try
            {
                CampaignRequest.AddType type = new CampaignRequest.AddType();
                type.status = GetPause( c.Pause);
                type.budget = c.Budget;
                type.name = c.Name;
                type.mobilePriceRate = c.PriceRatio;
                type.searchIntention = GetSearchIntention(c.SearchIntention);
                // Both dates use the MyTools.FormatData format string.
                type.startDate = c.StartDate.ToString(MyTools.FormatData);
                type.endDate = c.EndDate.ToString(MyTools.FormatData);
                // A Regions value equal to ResourceCommon.STR_NonCharacter is sent as an empty
                // string; any other value is passed through unchanged.
                type.region = c.Regions == ResourceCommon.STR_NonCharacter ? string.Empty : c.Regions;
                // DeviceType is sent as its underlying integer value.
                type.device = (int)c.DeviceType;
                if (string.IsNullOrEmpty(c.Schedule))
                {
                    // An empty or null schedule uses the default JSON in
                    // ResourceCommon.STR_J_000_24. That default is parsed on every call and is not
                    // stored in scheduleCache.
                    type.schedule = JsonHelper.Deserialize<List<ScheduleType>>( ResourceCommon.STR_J_000_24);
                }
                else if (scheduleCache.ContainsKey(c.Schedule))
                {
                    type.schedule = scheduleCache[c.Schedule];
                }
                else
                {
                    // A new schedule string is parsed once and cached under its exact text.
                    // Invalid JSON throws into the catch below, and the whole request becomes
                    // null.
                    List<ScheduleType> item = JsonHelper.Deserialize<List<ScheduleType>>(c.Schedule);
                    scheduleCache[c.Schedule] = item;
                    type.schedule = item;
                }

                // Both negative-word lists are always set. An empty field gives a new empty list
                // instead of null.
                type.negativeWords = new NegativeWordsType();
                if (string.IsNullOrEmpty(c.ExactNegative))
                {
                    type.negativeWords.exact = new List<string>();
                }
                else 
                {
                    if (negativeWordCache.ContainsKey(c.ExactNegative))
                    {
                        type.negativeWords.exact = negativeWordCache[c.ExactNegative];
                    }
                    else
                    {
                        List<string> arr = new List<string>();
                        // The field holds a JSON array of library ids. For "[12,15]" each id is
                        // looked up through NegativeWordFactory; if 15 resolves to null or empty,
                        // the cached list holds only the word for 12.
                        List<long> libid = JsonHelper.Deserialize<List<long>>(c.ExactNegative);
                        foreach (long item in libid)
                        {
                            string word = NegativeWordFactory.GetNegativeWord(dbKey, item);
                            if (!string.IsNullOrEmpty(word))
                            {
                                arr.Add(word);
                            }
                        }
                        // The filtered list is cached under the raw JSON text, so later plans with
                        // the same text skip the id lookups.
                        negativeWordCache[c.ExactNegative] = arr; 
                        type.negativeWords.exact = arr;
                    }
                }
                if (string.IsNullOrEmpty(c.Negative))
                {
                    type.negativeWords.phrase = new List<string>();
                }
                else 
                {
                    if (negativeWordCache.ContainsKey(c.Negative))
                    {
                        type.negativeWords.phrase = negativeWordCache[c.Negative];
                    }
                    else 
                    {
                        List<string> arr = new List<string>();
                        // Phrase negatives follow the same id-to-word resolution, empty-word
                        // filtering and caching as the exact list above.
                        List<long> libid = JsonHelper.Deserialize<List<long>>(c.Negative);
                        foreach (long item in libid)
                        {
                            string word = NegativeWordFactory.GetNegativeWord(dbKey, item);
                            if (!string.IsNullOrEmpty(word))
                            {
                                arr.Add(word);
                            }
                        }
                        // Stored in the same cache as exact negatives. A phrase string that
                        // matches an earlier exact string reuses that resolved list.
                        negativeWordCache[c.Negative] = arr;
                        type.negativeWords.phrase = arr;
                    }
                }
                return type;
            }
            catch (Exception ex)
            {
                // Any mapping error, such as malformed negative-word JSON, is logged here and the
                // method returns null instead of a partly filled request.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion
    }
    
}
