// Stand-in for the ad platform's API client: the request model of the picture-library service.

namespace Pro.QH360API.Model.Request.PicRequest
{
    /// <summary>
    /// 取图片库的一页（页码从 1 起，每页 PicHouseService.PageSize 张）
    /// </summary>
    public class getPicListType
    {
        public int page { get; set; }
    }
}
