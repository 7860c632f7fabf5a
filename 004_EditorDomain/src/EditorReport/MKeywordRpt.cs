using System;
using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorReport
{
    /// <summary>
    /// 账户关键词报告（表 JW_KeywordRpt 的一行）
    /// </summary>
    public class MKeywordRpt
    {
        public long ID { get; set; }
        public DateTime ReportDate { get; set; }
        public EDeviceType DeviceType { get; set; }
        public string Word { get; set; }
        public long PlanID { get; set; }
        public string PlanName { get; set; }
        public long GroupID { get; set; }
        public string GroupName { get; set; }
        public long Click { get; set; }
        public double Cost { get; set; }
        public long Impression { get; set; }
        public double Cpc { get; set; }
        public double Ctr { get; set; }
        public int AvgPosition { get; set; }
        public int MobileAvgPosition { get; set; }
        public DateTime LastUpdateTime { get; set; }
    }
}
