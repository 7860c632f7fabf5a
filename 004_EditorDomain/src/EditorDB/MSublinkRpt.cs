using System;
using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 子链报告（表 JW_SublinkRpt 的一行）
    /// </summary>
    public class MSublinkRpt
    {
        public long ID { get; set; }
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
