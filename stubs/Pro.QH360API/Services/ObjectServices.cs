// Stand-in for the ad platform's API client: the object services (plans, groups, keywords,
// creatives, sublinks, mobile sublinks and phones) applying add/update/delete to the local store.

using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Pro.QH360API.Common;
using CampaignRequest = Pro.QH360API.Model.Request.CampaignRequest;
using CampaignResponse = Pro.QH360API.Model.Response.CampaignResponse;
using GroupRequest = Pro.QH360API.Model.Request.GroupRequest;
using GroupResponse = Pro.QH360API.Model.Response.GroupResponse;
using KeywordRequest = Pro.QH360API.Model.Request.KeywordRequest;
using KeywordResponse = Pro.QH360API.Model.Response.KeywordResponse;
using CreativeRequest = Pro.QH360API.Model.Request.CreativeRequest;
using CreativeResponse = Pro.QH360API.Model.Response.CreativeResponse;
using SublinkRequest = Pro.QH360API.Model.Request.SublinkRequest;
using SublinkResponse = Pro.QH360API.Model.Response.SublinkResponse;
using MobileRequest = Pro.QH360API.Model.Request.MobileRequest;
using MobileResponse = Pro.QH360API.Model.Response.MobileResponse;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 计划服务
    /// </summary>
    public class CampaignService : ServiceBase
    {
        public CampaignService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        public APIResult add(CampaignRequest.AddType aRequest, out CampaignResponse.AddType aResponse)
        {
            CampaignResponse.AddType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aRequest != null && tData.List("campaign").Exists(o => (string)o["name"] == aRequest.name))
                {
                    AddFailure(tRes, 0, CodeRepeat, "计划名称重复：" + aRequest.name);
                    return false;
                }
                List<long> tIds = AddMany(tRes, tData, "campaign", new List<CampaignRequest.AddType>() { aRequest }, null, r => 0, "name", r => r.name);
                tResponse = tIds[0] > 0 ? new CampaignResponse.AddType() { id = tIds[0] } : null;
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult update(CampaignRequest.UpdateType aRequest, out CampaignResponse.UpdateType aResponse)
        {
            CampaignResponse.UpdateType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aRequest != null && aRequest.name != null && tData.List("campaign").Exists(o => (string)o["name"] == aRequest.name && (long)o["id"] != aRequest.id))
                {
                    AddFailure(tRes, aRequest.id, CodeRepeat, "计划名称重复：" + aRequest.name);
                    return false;
                }
                UpdateMany(tRes, tData, "campaign", new List<CampaignRequest.UpdateType>() { aRequest }, r => r.id);
                tResponse = tRes.Status == ResultStatus.Success ? new CampaignResponse.UpdateType() { id = aRequest.id } : null;
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 按ID取计划的名称与状态；存储中没有的ID不列出
        /// </summary>
        public APIResult getPlanInfo(out CampaignResponse.PlanInfoResponseType aResponse, List<long> aIds)
        {
            CampaignResponse.PlanInfoResponseType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                List<CampaignResponse.CampaignPlanInfo> tList = new List<CampaignResponse.CampaignPlanInfo>();
                foreach (long tId in aIds)
                {
                    JObject tStored = tData.Find("campaign", tId);
                    if (tStored != null)
                    {
                        tList.Add(new CampaignResponse.CampaignPlanInfo() { CampaignId = tId, CampaignName = (string)tStored["name"], SIStatus = (string)tStored["status"] });
                    }
                }
                tResponse = new CampaignResponse.PlanInfoResponseType() { CampaignPlanInfoList = new CampaignResponse.CampaignPlanInfoListType() { CampaignPlanInfo = tList } };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult deleteById(long aId, out CampaignResponse.DeleteByIdType aResponse)
        {
            CampaignResponse.DeleteByIdType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new CampaignResponse.DeleteByIdType() { affectedRecords = DeleteMany(tRes, tData, "campaign", new List<long>() { aId }) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }
    }

    /// <summary>
    /// 组服务
    /// </summary>
    public class GroupService : ServiceBase
    {
        public GroupService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        private static FailureItem CheckName(Store.AccountData aData, long aCampaignId, long aId, string aName)
        {
            if (aName != null && aData.List("group").Exists(o => (long?)o["campaignId"] == aCampaignId && (string)o["name"] == aName && (long)o["id"] != aId))
            {
                return Fail(aId, CodeRepeat, "组名称重复：" + aName);
            }
            return null;
        }

        public APIResult add(GroupRequest.AddType aRequest, out GroupResponse.AddType aResponse)
        {
            GroupResponse.BatchAddType tBatch;
            APIResult tResult = batchAdd(new List<GroupRequest.AddType>() { aRequest }, out tBatch, 1);
            aResponse = (tBatch != null && tBatch.groupIdList.Count > 0 && tBatch.groupIdList[0] > 0) ? new GroupResponse.AddType() { id = tBatch.groupIdList[0] } : null;
            return tResult;
        }

        public APIResult update(GroupRequest.UpdateType aRequest, out GroupResponse.UpdateType aResponse)
        {
            GroupResponse.BatchUpdateType tBatch;
            APIResult tResult = batchUpdate(new List<GroupRequest.UpdateType>() { aRequest }, out tBatch, 1);
            aResponse = (tResult.Status == ResultStatus.Success) ? new GroupResponse.UpdateType() { id = aRequest.id } : null;
            return tResult;
        }

        public APIResult deleteById(long aId, out GroupResponse.DeleteByIdType aResponse)
        {
            GroupResponse.DeleteByIdType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new GroupResponse.DeleteByIdType() { affectedRecords = DeleteMany(tRes, tData, "group", new List<long>() { aId }) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 批量添加组；aTryTime 为重试次数（本地存储不需要重试）
        /// </summary>
        public APIResult batchAdd(List<GroupRequest.AddType> aRequest, out GroupResponse.BatchAddType aResponse, int aTryTime)
        {
            GroupResponse.BatchAddType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                List<long> tIds = new List<long>();
                Batch(tRes, aRequest, tItem =>
                {
                    long tId = 0;
                    FailureItem tFailure = tItem == null ? Fail(0, CodeParameter, "请求为空") : CheckName(tData, tItem.campaignId, 0, tItem.name);
                    if (tFailure == null)
                    {
                        tFailure = AddObject(tData, "group", tItem, "campaign", tItem.campaignId, "name", tItem.name, out tId);
                    }
                    tIds.Add(tId);
                    return tFailure;
                });
                tResponse = new GroupResponse.BatchAddType() { groupIdList = tIds };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 批量更新组；失败项的 id 为组ID
        /// </summary>
        public APIResult batchUpdate(List<GroupRequest.UpdateType> aRequest, out GroupResponse.BatchUpdateType aResponse, int aTryTime)
        {
            GroupResponse.BatchUpdateType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                List<long> tDoneIds = new List<long>();
                Batch(tRes, aRequest, tItem =>
                {
                    if (tItem == null)
                    {
                        return Fail(0, CodeParameter, "请求为空");
                    }
                    Newtonsoft.Json.Linq.JObject tStored = tData.Find("group", tItem.id);
                    FailureItem tFailure = tStored == null ? null : CheckName(tData, (long?)tStored["campaignId"] ?? 0, tItem.id, tItem.name);
                    if (tFailure == null)
                    {
                        tFailure = UpdateObject(tData, "group", tItem.id, tItem);
                    }
                    if (tFailure == null)
                    {
                        tDoneIds.Add(tItem.id);
                    }
                    return tFailure;
                });
                tResponse = new GroupResponse.BatchUpdateType() { affectedRecords = tDoneIds };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 各组所挂的图片：组的 picIds 中在图片库里的图片；不存在的组ID记为失败项
        /// </summary>
        public APIResult getPicListByGroupId(List<long> aGroupIds, out GroupResponse.getPiclistByGroupId aResponse)
        {
            GroupResponse.getPiclistByGroupId tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                List<GroupResponse.Image> tList = new List<GroupResponse.Image>();
                Batch(tRes, aGroupIds, tId =>
                {
                    JObject tGroup = tData.Find("group", tId);
                    if (tGroup == null)
                    {
                        return Fail(tId, CodeNotFound, "group 不存在：" + tId);
                    }
                    foreach (long tPicId in (tGroup["picIds"] as JArray ?? new JArray()).Values<long>())
                    {
                        JObject tPicture = tData.Find("picture", tPicId);
                        if (tPicture != null)
                        {
                            GroupResponse.Image tImage = tPicture.ToObject<GroupResponse.Image>();
                            tImage.picId = tPicId;
                            tImage.groupId = tId;
                            tList.Add(tImage);
                        }
                    }
                    return null;
                });
                tResponse = new GroupResponse.getPiclistByGroupId() { pictureList = tList };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }
    }

    /// <summary>
    /// 关键词服务
    /// </summary>
    public class KeywordService : ServiceBase
    {
        public KeywordService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        public APIResult add(List<KeywordRequest.AddItemType> aRequest, out KeywordResponse.AddType aResponse, int aTryTime = 1)
        {
            KeywordResponse.AddType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new KeywordResponse.AddType() { keywordIdList = AddMany(tRes, tData, "keyword", aRequest, "group", r => r.groupId, "word", r => r.word) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult update(List<KeywordRequest.UpdateItemType> aRequest, out KeywordResponse.UpdateType aResponse, int aTryTime = 1)
        {
            KeywordResponse.UpdateType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new KeywordResponse.UpdateType() { failKeywordIds = UpdateMany(tRes, tData, "keyword", aRequest, r => r.id) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult deleteByIdList(List<long> aIds, out KeywordResponse.DeleteByIdListType aResponse, int aTryTime = 1)
        {
            KeywordResponse.DeleteByIdListType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new KeywordResponse.DeleteByIdListType() { affectedRecords = DeleteMany(tRes, tData, "keyword", aIds) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        /// <summary>
        /// 按ID获取关键词信息（存储中的字段与价格）；不存在的ID记为失败项
        /// </summary>
        public APIResult getInfoByIdList(List<long> aIds, out KeywordResponse.GetInfoByIdListType aResponse)
        {
            KeywordResponse.GetInfoByIdListType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                List<KeywordResponse.KeywordInfoType> tList = new List<KeywordResponse.KeywordInfoType>();
                Batch(tRes, aIds, tId =>
                {
                    JObject tStored = tData.Find("keyword", tId);
                    if (tStored == null)
                    {
                        return Fail(tId, CodeNotFound, "keyword 不存在：" + tId);
                    }
                    tList.Add(tStored.ToObject<KeywordResponse.KeywordInfoType>());
                    return null;
                });
                tResponse = new KeywordResponse.GetInfoByIdListType() { keywordList = tList };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }
    }

    /// <summary>
    /// 创意服务
    /// </summary>
    public class CreativeService : ServiceBase
    {
        public CreativeService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        public APIResult add(List<CreativeRequest.AddItemType> aRequest, out CreativeResponse.AddType aResponse, int aTryTime = 1)
        {
            CreativeResponse.AddType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new CreativeResponse.AddType() { creativeIdList = AddMany(tRes, tData, "creative", aRequest, "group", r => r.groupId, "title", r => r.title) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult update(List<CreativeRequest.UpdateItemType> aRequest, out CreativeResponse.UpdateType aResponse, int aTryTime = 1)
        {
            CreativeResponse.UpdateType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new CreativeResponse.UpdateType() { failCreativeIds = UpdateMany(tRes, tData, "creative", aRequest, r => r.id) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult deleteByIdList(List<long> aIds, out CreativeResponse.DeleteByIdListType aResponse, int aTryTime = 1)
        {
            CreativeResponse.DeleteByIdListType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new CreativeResponse.DeleteByIdListType() { affectedRecords = DeleteMany(tRes, tData, "creative", aIds) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }
    }

    /// <summary>
    /// 子链服务（PC）
    /// </summary>
    public class SublinkService : ServiceBase
    {
        public SublinkService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        public APIResult add(List<SublinkRequest.AddSublinkItemType> aRequest, out SublinkResponse.AddType aResponse, int aTryTime = 1)
        {
            SublinkResponse.AddType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new SublinkResponse.AddType() { sublinkIdList = AddMany(tRes, tData, "sublink", aRequest, "group", r => r.groupId, "text", r => r.text) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult update(List<SublinkRequest.UpdateSublinkItemType> aRequest, out SublinkResponse.UpdateType aResponse, int aTryTime = 1)
        {
            SublinkResponse.UpdateType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new SublinkResponse.UpdateType() { failKeywordIds = UpdateMany(tRes, tData, "sublink", aRequest, r => r.id) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult deleteByIdList(List<long> aIds, out SublinkResponse.DeleteByIdListType aResponse, int aTryTime = 1)
        {
            SublinkResponse.DeleteByIdListType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new SublinkResponse.DeleteByIdListType() { affectedRecords = DeleteMany(tRes, tData, "sublink", aIds) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }
    }

    /// <summary>
    /// 移动服务：移动子链与电话
    /// </summary>
    public class MobileService : ServiceBase
    {
        public MobileService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        public APIResult addSublink(List<MobileRequest.AddSublinkItemType> aRequest, out MobileResponse.AddSublinkType aResponse, int aTryTime = 1)
        {
            MobileResponse.AddSublinkType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new MobileResponse.AddSublinkType() { mobileSublinkIdList = AddMany(tRes, tData, "mobileSublink", aRequest, "group", r => r.groupId, "text", r => r.text) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult updateSublink(List<MobileRequest.UpdateSublinkItemType> aRequest, out MobileResponse.UpdateSublinkType aResponse, int aTryTime = 1)
        {
            MobileResponse.UpdateSublinkType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new MobileResponse.UpdateSublinkType() { failMobileSublinkIds = UpdateMany(tRes, tData, "mobileSublink", aRequest, r => r.id) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult deleteSublinkByIdList(List<long> aIds, out MobileResponse.DeleteSublinkByIdListType aResponse, int aTryTime = 1)
        {
            MobileResponse.DeleteSublinkByIdListType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new MobileResponse.DeleteSublinkByIdListType() { affectedRecords = DeleteMany(tRes, tData, "mobileSublink", aIds) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult addPhone(List<MobileRequest.AddPhoneItemType> aRequest, out MobileResponse.AddPhoneType aResponse, int aTryTime = 1)
        {
            MobileResponse.AddPhoneType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new MobileResponse.AddPhoneType() { mobileSublinkPhoneIdList = AddMany(tRes, tData, "phone", aRequest, "group", r => r.groupId, "phone", r => r.phone) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult updatePhone(List<MobileRequest.UpdatePhoneItemType> aRequest, out MobileResponse.UpdatePhoneType aResponse, int aTryTime = 1)
        {
            MobileResponse.UpdatePhoneType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new MobileResponse.UpdatePhoneType() { failMobileSublinkPhoneIds = UpdateMany(tRes, tData, "phone", aRequest, r => r.id) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }

        public APIResult deletePhoneByIdList(List<long> aIds, out MobileResponse.DeletePhoneByIdListType aResponse, int aTryTime = 1)
        {
            MobileResponse.DeletePhoneByIdListType tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                tResponse = new MobileResponse.DeletePhoneByIdListType() { affectedRecords = DeleteMany(tRes, tData, "phone", aIds) };
                return true;
            });
            aResponse = tResponse;
            return tResult;
        }
    }
}
