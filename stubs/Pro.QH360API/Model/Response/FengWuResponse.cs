// Stand-in for the ad platform's API client: the extension-ad (FengWu) service's response models.

using System.Collections.Generic;

namespace Pro.QH360API.Model.Response.FengWuResponse
{
    public class SuccessType
    {
        public long id { get; set; }

        public long groupId { get; set; }
    }

    public class FailuresType
    {
        public long id { get; set; }

        public long code { get; set; }

        public string type { get; set; }

        public string message { get; set; }
    }

    public class UpdateFailuresType : FailuresType
    {
    }

    public class AddType
    {
        public List<SuccessType> success { get; set; }

        public List<FailuresType> failures { get; set; }
    }

    public class UpdateType
    {
        public List<UpdateFailuresType> failures { get; set; }
    }

    public class UpdateStatusByIdListType
    {
        public List<long> idList { get; set; }

        public List<UpdateFailuresType> failures { get; set; }
    }

    /// <summary>
    /// 一个扩展广告的线上状态
    /// </summary>
    public class FengWuType
    {
        public long id { get; set; }

        public long campaignId { get; set; }

        public long groupId { get; set; }

        public string adType { get; set; }

        public string status { get; set; }

        public string cause { get; set; }
    }

    public class GetInfoByConditionType
    {
        public int fengwuCount { get; set; }

        public List<FengWuType> fengwuList { get; set; }
    }
}
