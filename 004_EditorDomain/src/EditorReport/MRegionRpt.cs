using System;
using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorReport
{
    /// <summary>
    /// 地域报告（表 JW_RegionRpt 的一行）
    /// </summary>
    public class MRegionRpt
    {
        public DateTime ReportDate { get; set; }
        public EDeviceType DeviceType { get; set; }
        public long RegionID { get; set; }
        public long PlanID { get; set; }
        public string PlanName { get; set; }
        public long GroupID { get; set; }
        public string GroupName { get; set; }
        public long Click { get; set; }
        public double Cost { get; set; }
        public long Impression { get; set; }
        public double Cpc { get; set; }
        public double Ctr { get; set; }
        public DateTime LastUpdateTime { get; set; }
    }
}
