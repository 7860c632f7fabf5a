// Stand-in for the ad platform's API client: the response models of the picture-library service and of the
// group service's pictures by group.

using System.Collections.Generic;

namespace Pro.QH360API.Model.Response.PicHouseResponse
{
    /// <summary>
    /// 图片库的一页：count 为图片总数
    /// </summary>
    public class getPictureList
    {
        public int count { get; set; }

        public List<ResponsePicture> pictureList { get; set; }
    }

    /// <summary>
    /// 图片库中的一张图片（type：pic 图片、block 色块）
    /// </summary>
    public class ResponsePicture
    {
        public long id { get; set; }

        public string type { get; set; }

        public string status { get; set; }

        public string updateTime { get; set; }
    }
}

namespace Pro.QH360API.Model.Response.GroupResponse
{
    /// <summary>
    /// 各组所挂的图片
    /// </summary>
    public class getPiclistByGroupId
    {
        public List<Image> pictureList { get; set; }
    }

    /// <summary>
    /// 组所挂的一张图片
    /// </summary>
    public class Image
    {
        public long picId { get; set; }

        public long groupId { get; set; }

        public string type { get; set; }

        public string status { get; set; }

        public string updateTime { get; set; }
    }
}
