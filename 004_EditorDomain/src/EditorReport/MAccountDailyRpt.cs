using System;
using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorReport
{
    /// <summary>
    /// 账户日报告（表 JW_AccountDailyRpt 的一行）
    /// </summary>
    public class MAccountDailyRpt
    {
        public DateTime ReportDate { get; set; }
        public EDeviceType DeviceType { get; set; }
        public long Click { get; set; }
        public double Cost { get; set; }
        public long Impression { get; set; }
        public double Cpc { get; set; }
        public double Ctr { get; set; }
        public DateTime LastUpdateTime { get; set; }
    }
}
