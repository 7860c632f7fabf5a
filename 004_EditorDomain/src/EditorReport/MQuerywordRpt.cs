using System;
using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorReport
{
    /// <summary>
    /// 搜索词报告（表 JW_QuerywordRpt 的一行）
    /// </summary>
    public class MQuerywordRpt
    {
        public DateTime ReportDate { get; set; }
        public EDeviceType DeviceType { get; set; }
        public long PlanID { get; set; }
        public string PlanName { get; set; }
        public long GroupID { get; set; }
        public string GroupName { get; set; }
        public long IdeaID { get; set; }
        public string IdeaTitle { get; set; }
        public string Keyword { get; set; }
        public string Queryword { get; set; }
        public ETriggerType TriggerType { get; set; }
        public long Click { get; set; }
        public double Cost { get; set; }
        public long Impression { get; set; }
        public double Cpc { get; set; }
        public double Ctr { get; set; }
        public DateTime LastUpdateTime { get; set; }
    }
}
