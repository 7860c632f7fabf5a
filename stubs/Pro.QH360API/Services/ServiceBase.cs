// Stand-in for the ad platform's API client: what every service does around a call (authorization
// against the local store, quota, failures, the result notification).

using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pro.QH360API.Common;
using Pro.QH360API.Store;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 服务基类
    /// </summary>
    public abstract class ServiceBase
    {
        /// <summary>
        /// 失败码：授权无效
        /// </summary>
        public const long CodeTokenInvalid = 80101;

        /// <summary>
        /// 失败码：今日配额已用完
        /// </summary>
        public const long CodeQuota = 10007;

        /// <summary>
        /// 失败码：对象不存在
        /// </summary>
        public const long CodeNotFound = 1001;

        /// <summary>
        /// 失败码：上级对象不存在
        /// </summary>
        public const long CodeParentNotFound = 1002;

        /// <summary>
        /// 失败码：必填字段为空
        /// </summary>
        public const long CodeRequired = 1003;

        /// <summary>
        /// 失败码：名称重复
        /// </summary>
        public const long CodeRepeat = 1004;

        /// <summary>
        /// 失败码：请求为空或参数错误
        /// </summary>
        public const long CodeParameter = 1005;

        protected static readonly JsonSerializer mSerializer = JsonSerializer.Create(new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });

        protected APIAuthHeader mHeader;

        protected ServiceBase(APIAuthHeader aHeader)
        {
            this.mHeader = aHeader;
        }

        /// <summary>
        /// 对授权账户的存储执行一次调用；aWork 返回是否写回存储
        /// </summary>
        protected APIResult Run(Func<AccountData, APIResult, bool> aWork)
        {
            APIResult tResult = new APIResult();
            tResult.Auth = this.mHeader;
            try
            {
                long tUid = 0;
                if (this.mHeader == null || !long.TryParse(this.mHeader.accountID, out tUid) || tUid <= 0)
                {
                    AddFailure(tResult, 0, CodeTokenInvalid, "授权无效：没有账户ID");
                }
                else
                {
                    AccountStore.Use(tUid, true, tData =>
                    {
                        if (!string.IsNullOrEmpty(tData.accessToken) && tData.accessToken != this.mHeader.accessToken)
                        {
                            AddFailure(tResult, 0, CodeTokenInvalid, "授权无效：accessToken 不符");
                            return false;
                        }
                        string tToday = DateTime.Now.ToString("yyyy-MM-dd");
                        if (tData.quotaDate != tToday)
                        {
                            tData.quotaDate = tToday;
                            tData.quotaUsed = 0;
                        }
                        if (tData.quotaUsed >= APIConfig.DailyQuota)
                        {
                            AddFailure(tResult, 0, CodeQuota, "今日调用配额已用完");
                            return false;
                        }
                        tData.quotaUsed = tData.quotaUsed + 1;
                        tResult.QuotaRemain = APIConfig.DailyQuota - tData.quotaUsed;
                        aWork(tData, tResult);
                        return true;
                    });
                }
            }
            catch (Exception ex)
            {
                tResult.Status = ResultStatus.Exception;
                tResult.Failures.Add(new FailureItem() { code = 1, desc = "exception", message = ex.Message });
            }
            tResult.ResultCode = tResult.Failures.Count > 0 ? (int)tResult.Failures[0].code : 0;
            APICommon.RaiseResult(tResult);
            return tResult;
        }

        /// <summary>
        /// 整个调用失败
        /// </summary>
        protected static void AddFailure(APIResult aResult, long aId, long aCode, string aMessage)
        {
            aResult.Status = ResultStatus.Failure;
            aResult.Failures.Add(new FailureItem() { id = aId, code = aCode, desc = aCode.ToString(), message = aMessage });
        }

        /// <summary>
        /// 批量调用：逐项执行，失败项按输入顺序记入 Failures；返回每项是否成功
        /// </summary>
        protected static List<bool> Batch<T>(APIResult aResult, IList<T> aItems, Func<T, FailureItem> aEach)
        {
            List<bool> tDone = new List<bool>();
            if (aItems == null || aItems.Count == 0)
            {
                AddFailure(aResult, 0, CodeParameter, "请求为空");
                return tDone;
            }
            int tFailed = 0;
            foreach (T tItem in aItems)
            {
                FailureItem tFailure = aEach(tItem);
                if (tFailure != null)
                {
                    tFailed++;
                    aResult.Failures.Add(tFailure);
                }
                tDone.Add(tFailure == null);
            }
            if (tFailed == 0)
            {
                aResult.Status = ResultStatus.Success;
            }
            else if (tFailed < aItems.Count)
            {
                aResult.Status = ResultStatus.PartialSuccess;
            }
            else
            {
                aResult.Status = ResultStatus.Failure;
            }
            return tDone;
        }

        protected static FailureItem Fail(long aId, long aCode, string aMessage)
        {
            return new FailureItem() { id = aId, code = aCode, desc = aCode.ToString(), message = aMessage };
        }

        /// <summary>
        /// 请求对象转为存储对象（空字段不写）
        /// </summary>
        protected static JObject ToStored(object aItem)
        {
            return JObject.FromObject(aItem, mSerializer);
        }

        /// <summary>
        /// 把请求中不为空的字段写入存储对象（id 不变）
        /// </summary>
        protected static void Merge(JObject aStored, object aItem)
        {
            JObject tChanges = ToStored(aItem);
            foreach (JProperty tProp in tChanges.Properties())
            {
                if (tProp.Name == "id")
                {
                    continue;
                }
                aStored[tProp.Name] = tProp.Value;
            }
        }

        /// <summary>
        /// 添加一个对象：检查上级，分配ID
        /// </summary>
        protected static FailureItem AddObject(AccountData aData, string aKind, object aItem, string aParentKind, long aParentId, string aRequiredName, string aRequiredValue, out long aNewId)
        {
            aNewId = 0;
            if (aItem == null)
            {
                return Fail(0, CodeParameter, "请求为空");
            }
            if (aParentKind != null && aData.Find(aParentKind, aParentId) == null)
            {
                return Fail(0, CodeParentNotFound, "上级对象不存在：" + aParentKind + " " + aParentId);
            }
            if (aRequiredName != null && string.IsNullOrWhiteSpace(aRequiredValue))
            {
                return Fail(0, CodeRequired, aRequiredName + " 不能为空");
            }
            JObject tStored = ToStored(aItem);
            aNewId = aData.NewId();
            tStored["id"] = aNewId;
            if (aParentKind == "group")
            {
                tStored["campaignId"] = (long?)aData.Find("group", aParentId)["campaignId"] ?? 0;
            }
            aData.List(aKind).Add(tStored);
            return null;
        }

        /// <summary>
        /// 更新一个对象
        /// </summary>
        protected static FailureItem UpdateObject(AccountData aData, string aKind, long aId, object aItem)
        {
            JObject tStored = aData.Find(aKind, aId);
            if (tStored == null)
            {
                return Fail(aId, CodeNotFound, aKind + " 不存在：" + aId);
            }
            Merge(tStored, aItem);
            return null;
        }

        /// <summary>
        /// 删除一个对象及其下级对象
        /// </summary>
        protected static FailureItem DeleteObject(AccountData aData, string aKind, long aId)
        {
            JObject tStored = aData.Find(aKind, aId);
            if (tStored == null)
            {
                return Fail(aId, CodeNotFound, aKind + " 不存在：" + aId);
            }
            aData.List(aKind).Remove(tStored);
            if (aKind == "campaign")
            {
                foreach (JObject tGroup in aData.List("group").FindAll(o => (long?)o["campaignId"] == aId))
                {
                    DeleteObject(aData, "group", (long)tGroup["id"]);
                }
            }
            else if (aKind == "group")
            {
                foreach (string tChild in new string[] { "keyword", "creative", "sublink", "mobileSublink", "phone" })
                {
                    aData.List(tChild).RemoveAll(o => (long?)o["groupId"] == aId);
                }
                aData.List("fengwu").RemoveAll(o => (long?)o["groupId"] == aId);
            }
            return null;
        }

        /// <summary>
        /// 修改一个对象的状态
        /// </summary>
        protected static FailureItem SetStatus(AccountData aData, string aKind, long aId, string aStatus)
        {
            JObject tStored = aData.Find(aKind, aId);
            if (tStored == null)
            {
                return Fail(aId, CodeNotFound, aKind + " 不存在：" + aId);
            }
            tStored["status"] = aStatus;
            return null;
        }

        /// <summary>
        /// 失败项的ID列表（JSON 文本）
        /// </summary>
        protected static string FailedIds(APIResult aResult)
        {
            List<long> tIds = new List<long>();
            foreach (FailureItem tItem in aResult.Failures)
            {
                tIds.Add(tItem.id);
            }
            return JsonConvert.SerializeObject(tIds);
        }

        /// <summary>
        /// 批量添加：返回按输入顺序的新ID（失败为0）
        /// </summary>
        protected List<long> AddMany<T>(APIResult aResult, AccountData aData, string aKind, IList<T> aItems, string aParentKind, Func<T, long> aParent, string aRequiredName, Func<T, string> aRequired)
        {
            List<long> tIds = new List<long>();
            Batch(aResult, aItems, tItem =>
            {
                long tId;
                FailureItem tFailure = AddObject(aData, aKind, tItem, aParentKind, tItem == null ? 0 : aParent(tItem), aRequiredName, tItem == null ? null : aRequired(tItem), out tId);
                tIds.Add(tId);
                return tFailure;
            });
            return tIds;
        }

        /// <summary>
        /// 批量更新：返回失败的ID（JSON 文本）
        /// </summary>
        protected string UpdateMany<T>(APIResult aResult, AccountData aData, string aKind, IList<T> aItems, Func<T, long> aId)
        {
            Batch(aResult, aItems, tItem => tItem == null ? Fail(0, CodeParameter, "请求为空") : UpdateObject(aData, aKind, aId(tItem), tItem));
            return FailedIds(aResult);
        }

        /// <summary>
        /// 批量删除：返回删除的个数
        /// </summary>
        protected int DeleteMany(APIResult aResult, AccountData aData, string aKind, IList<long> aIds)
        {
            List<bool> tDone = Batch(aResult, aIds, tId => DeleteObject(aData, aKind, tId));
            return tDone.FindAll(b => b).Count;
        }
    }
}
