// Stand-in for the ad platform's API client: the tool service's response models.

namespace Pro.QH360API.Model.Response.ToolResponse
{
    /// <summary>
    /// 重置配额的结果（调用结果的 QuotaRemain 是重置后的剩余配额）
    /// </summary>
    public class ResetQuota
    {
    }
}
