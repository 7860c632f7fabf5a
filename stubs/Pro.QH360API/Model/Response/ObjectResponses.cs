// Stand-in for the ad platform's API client: the response models of the object services.
// Add responses list the new ids in input order (0 where the item failed); update responses list
// the failed ids as a JSON array text.

using System.Collections.Generic;

namespace Pro.QH360API.Model.Response.CampaignResponse
{
    public class AddType
    {
        public long id { get; set; }
    }

    public class UpdateType
    {
        public long id { get; set; }
    }

    public class DeleteByIdType
    {
        public int affectedRecords { get; set; }
    }

    /// <summary>
    /// 计划的基本信息
    /// </summary>
    public class PlanInfoResponseType
    {
        public CampaignPlanInfoListType CampaignPlanInfoList { get; set; }
    }

    public class CampaignPlanInfoListType
    {
        public System.Collections.Generic.List<CampaignPlanInfo> CampaignPlanInfo { get; set; }
    }

    public class CampaignPlanInfo
    {
        public long CampaignId { get; set; }

        public string CampaignName { get; set; }

        /// <summary>
        /// 计划状态（存储中的 status）
        /// </summary>
        public string SIStatus { get; set; }
    }
}

namespace Pro.QH360API.Model.Response.GroupResponse
{
    public class AddType
    {
        public long id { get; set; }
    }

    public class UpdateType
    {
        public long id { get; set; }
    }

    public class DeleteByIdType
    {
        public int affectedRecords { get; set; }
    }

    public class BatchAddType
    {
        public List<long> groupIdList { get; set; }
    }

    public class BatchUpdateType
    {
        /// <summary>
        /// 更新成功的组ID
        /// </summary>
        public List<long> affectedRecords { get; set; }
    }
}

namespace Pro.QH360API.Model.Response.KeywordResponse
{
    public class AddType
    {
        public List<long> keywordIdList { get; set; }
    }

    public class UpdateType
    {
        public string failKeywordIds { get; set; }
    }

    public class DeleteByIdListType
    {
        public int affectedRecords { get; set; }
    }
}

namespace Pro.QH360API.Model.Response.CreativeResponse
{
    public class AddType
    {
        public List<long> creativeIdList { get; set; }
    }

    public class UpdateType
    {
        public string failCreativeIds { get; set; }
    }

    public class DeleteByIdListType
    {
        public int affectedRecords { get; set; }
    }
}

namespace Pro.QH360API.Model.Response.SublinkResponse
{
    public class AddType
    {
        public List<long> sublinkIdList { get; set; }
    }

    public class UpdateType
    {
        public string failKeywordIds { get; set; }
    }

    public class DeleteByIdListType
    {
        public int affectedRecords { get; set; }
    }
}

namespace Pro.QH360API.Model.Response.MobileResponse
{
    public class AddSublinkType
    {
        public List<long> mobileSublinkIdList { get; set; }
    }

    public class UpdateSublinkType
    {
        public string failMobileSublinkIds { get; set; }
    }

    public class DeleteSublinkByIdListType
    {
        public int affectedRecords { get; set; }
    }

    public class AddPhoneType
    {
        public List<long> mobileSublinkPhoneIdList { get; set; }
    }

    public class UpdatePhoneType
    {
        public string failMobileSublinkPhoneIds { get; set; }
    }

    public class DeletePhoneByIdListType
    {
        public int affectedRecords { get; set; }
    }
}
