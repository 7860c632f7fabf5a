// Stand-in for the ad platform's API client: the extension-ad (FengWu) service over the local store
// (add, update, status changes, query by plan/group).

using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.FengWuRequest;
using Res = Pro.QH360API.Model.Response.FengWuResponse;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 扩展广告服务
    /// </summary>
    public class FengWuService : ServiceBase
    {
        public FengWuService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        private static readonly string[] mAdTypes = new string[] { "windows", "guides", "lists", "links", "sublinks", "short_guides" };

        /// <summary>
        /// 添加：每个组一个扩展广告
        /// </summary>
        public APIResult add(AddItemType aRequest, out Res.AddType aResponse, int aTryTime = 1)
        {
            Res.AddType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aRequest == null || aRequest.groupIdList == null || aRequest.groupIdList.Count == 0)
                {
                    AddFailure(tRes, 0, CodeParameter, "请求为空");
                    return false;
                }
                JObject tContent = ToStored(aRequest);
                string tAdType = mAdTypes.FirstOrDefault(t => tContent[t] != null);
                if (tAdType == null)
                {
                    AddFailure(tRes, 0, CodeRequired, "扩展广告内容不能为空");
                    return false;
                }
                tResponse = new Res.AddType() { success = new List<Res.SuccessType>(), failures = new List<Res.FailuresType>() };
                Batch(tRes, aRequest.groupIdList, tGroupId =>
                {
                    JObject tGroup = tData.Find("group", tGroupId);
                    if (tGroup == null)
                    {
                        tResponse.failures.Add(new Res.FailuresType() { id = tGroupId, code = CodeParentNotFound, type = tAdType, message = "组不存在：" + tGroupId });
                        return Fail(tGroupId, CodeParentNotFound, "组不存在：" + tGroupId);
                    }
                    long tId = tData.NewId();
                    JObject tStored = new JObject();
                    tStored["id"] = tId;
                    tStored["campaignId"] = tGroup["campaignId"];
                    tStored["groupId"] = tGroupId;
                    tStored["adType"] = tAdType;
                    tStored["status"] = aRequest.status;
                    tStored["data"] = JToken.Parse((string)tContent[tAdType]);
                    tData.List("fengwu").Add(tStored);
                    tResponse.success.Add(new Res.SuccessType() { id = tId, groupId = tGroupId });
                    return null;
                });
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 更新内容
        /// </summary>
        public APIResult update(List<UpdateItemType> aRequest, out Res.UpdateType aResponse, int aTryTime = 1)
        {
            Res.UpdateType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new Res.UpdateType() { failures = new List<Res.UpdateFailuresType>() };
                Batch(tRes, aRequest, tItem =>
                {
                    JObject tStored = tItem == null ? null : tData.Find("fengwu", tItem.id);
                    if (tStored == null)
                    {
                        long tId = tItem == null ? 0 : tItem.id;
                        tResponse.failures.Add(new Res.UpdateFailuresType() { id = tId, code = CodeNotFound, type = "notfound", message = "扩展广告不存在：" + tId });
                        return Fail(tId, CodeNotFound, "扩展广告不存在：" + tId);
                    }
                    tStored["data"] = tItem.data == null ? JValue.CreateNull() : JToken.FromObject(tItem.data, mSerializer);
                    return null;
                });
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 批量修改状态（也用于下线）
        /// </summary>
        public APIResult updateStatusByIdList(UpdateStatusByIdListType aRequest, out Res.UpdateStatusByIdListType aResponse)
        {
            Res.UpdateStatusByIdListType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aRequest == null)
                {
                    AddFailure(tRes, 0, CodeParameter, "请求为空");
                    return false;
                }
                tResponse = new Res.UpdateStatusByIdListType() { idList = new List<long>(), failures = new List<Res.UpdateFailuresType>() };
                Batch(tRes, aRequest.idList, tId =>
                {
                    FailureItem tFailure = SetStatus(tData, "fengwu", tId, aRequest.status);
                    if (tFailure == null)
                    {
                        tResponse.idList.Add(tId);
                    }
                    else
                    {
                        tResponse.failures.Add(new Res.UpdateFailuresType() { id = tId, code = tFailure.code, type = "notfound", message = tFailure.message });
                    }
                    return tFailure;
                });
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 按计划、组、类型、状态分页查询
        /// </summary>
        public APIResult getInfoByCondition(GetInfoByConditionType aRequest, int aTryTime, out Res.GetInfoByConditionType aResponse)
        {
            Res.GetInfoByConditionType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aRequest == null)
                {
                    AddFailure(tRes, 0, CodeParameter, "请求为空");
                    return false;
                }
                List<JObject> tAll = tData.List("fengwu").FindAll(o =>
                    (aRequest.campaignId == 0 || (long?)o["campaignId"] == aRequest.campaignId)
                    && (aRequest.groupId == 0 || (long?)o["groupId"] == aRequest.groupId)
                    && (string.IsNullOrEmpty(aRequest.adType) || (string)o["adType"] == aRequest.adType)
                    && (string.IsNullOrEmpty(aRequest.status) || (string)o["status"] == aRequest.status));
                int tSize = aRequest.pageSize < 1 ? 200 : aRequest.pageSize;
                int tPage = aRequest.page < 1 ? 1 : aRequest.page;
                tResponse = new Res.GetInfoByConditionType()
                {
                    fengwuCount = tAll.Count,
                    fengwuList = tAll.Skip((tPage - 1) * tSize).Take(tSize).Select(o => new Res.FengWuType()
                    {
                        id = (long)o["id"],
                        campaignId = (long?)o["campaignId"] ?? 0,
                        groupId = (long?)o["groupId"] ?? 0,
                        adType = (string)o["adType"],
                        status = (string)o["status"],
                        cause = (string)o["cause"]
                    }).ToList()
                };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }
    }
}
