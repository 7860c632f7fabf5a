// Stand-in for the ad platform's API client: the picture-library service over the local store (the account's
// pictures are the stored objects of kind "picture").

using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Pro.QH360API.Common;
using Pro.QH360API.Model.Request.PicRequest;
using Pro.QH360API.Model.Response.PicHouseResponse;

namespace Pro.QH360API.Services
{
    /// <summary>
    /// 图片库服务
    /// </summary>
    public class PicHouseService : ServiceBase
    {
        /// <summary>
        /// 每页图片数
        /// </summary>
        public const int PageSize = 200;

        public PicHouseService(APIAuthHeader aHeader) : base(aHeader)
        {
        }

        /// <summary>
        /// 按ID顺序取图片库的一页；页码小于 1 为参数错误
        /// </summary>
        public APIResult getPicList(getPicListType aRequest, out getPictureList aResponse)
        {
            getPictureList tResponse = null;
            APIResult tResult = Run((tData, tRes) =>
            {
                if (aRequest == null || aRequest.page < 1)
                {
                    AddFailure(tRes, 0, CodeParameter, "页码错误");
                    return false;
                }
                List<JObject> tAll = tData.List("picture").OrderBy(o => (long)o["id"]).ToList();
                tResponse = new getPictureList()
                {
                    count = tAll.Count,
                    pictureList = tAll.Skip((aRequest.page - 1) * PageSize).Take(PageSize).Select(o => o.ToObject<ResponsePicture>()).ToList()
                };
                return false;
            });
            aResponse = tResponse;
            return tResult;
        }
    }
}
