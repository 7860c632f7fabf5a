// Stand-in for the ad platform's API client: the tool service's response models.

namespace Pro.QH360API.Model.Response.ToolResponse
{
    /// <summary>
    /// 重置配额的结果（调用结果的 QuotaRemain 是重置后的剩余配额）
    /// </summary>
    public class ResetQuota
    {
    }

    /// <summary>
    /// 实时排名查询的结果：左侧、右侧、底部各一个位置，没有展现的位置为空
    /// </summary>
    public class RealTimeQueryResultType
    {
        public RankingType left { get; set; }

        public RankingType right { get; set; }

        public RankingType bottom { get; set; }
    }

    /// <summary>
    /// 一个位置上的名次
    /// </summary>
    public class RankingType
    {
        public int ranking { get; set; }
    }
}
