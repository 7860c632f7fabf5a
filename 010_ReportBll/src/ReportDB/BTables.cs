using Report.Bll.ReportDB;
using Report.Model.ReportDB;

namespace Report.Bll.ReportDB
{
    /// <summary>
    /// 账户日报告
    /// </summary>
    public class BAccountRpt : BReport<MAccountRpt>
    {
    }

    /// <summary>
    /// 已下载的报告日
    /// </summary>
    public class BReportDay : BReport<MReportDay>
    {
    }

    /// <summary>
    /// 子链报告
    /// </summary>
    public class BSublink : BReport<MSublinkRpt>
    {
    }
}

namespace Report.Bll.GroupReport
{
    /// <summary>
    /// 推广组报告
    /// </summary>
    public class BGroup : BReport<MGroup>
    {
    }
}

namespace Report.Bll.IdeaReport
{
    /// <summary>
    /// 创意报告
    /// </summary>
    public class BIdeaRpt : BReport<MIdeaRpt>
    {
    }
}

namespace Report.Bll.KeywordReport
{
    /// <summary>
    /// 关键词报告
    /// </summary>
    public class BKeyword : BReport<MKeyword>
    {
    }
}

namespace Report.Bll.RegionReport
{
    /// <summary>
    /// 地域报告
    /// </summary>
    public class BAccountRegion : BReport<MAccountRegion>
    {
    }

    /// <summary>
    /// 城市报告
    /// </summary>
    public class BCityReport : BReport<MCityReport>
    {
    }
}

namespace Report.Bll.InvalidClickReport
{
    /// <summary>
    /// 无效点击报告
    /// </summary>
    public class BInvalidClick : BReport<MInvalidClick>
    {
    }
}

namespace Report.Bll.PlanReport
{
    /// <summary>
    /// 推广计划报告
    /// </summary>
    public class BPlan : BReport<MPlan>
    {
    }
}
