using System;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 计划报告（表 JW_PlanRpt 的一行）
    /// </summary>
    public class MPlanRpt
    {
        #region 列
        public long ID { get; set; }
        public DateTime ReportDate { get; set; }
        public EDeviceType DeviceType { get; set; }
        public long Click { get; set; }
        public double Cost { get; set; }
        public long Impression { get; set; }
        public double Cpc { get; set; }
        public double Ctr { get; set; }
        public DateTime LastUpdateTime { get; set; }
        #endregion

        #region 读库赋值
        public void SqlSetID(object aValue) { this.ID = MyConvert.ToLong(aValue); }
        public void SqlSetReportDate(object aValue) { this.ReportDate = MyConvert.ToDateTime(aValue); }
        public void SqlSetDeviceType(object aValue) { this.DeviceType = (EDeviceType)MyConvert.ToInt(aValue); }
        public void SqlSetClick(object aValue) { this.Click = MyConvert.ToLong(aValue); }
        public void SqlSetCost(object aValue) { this.Cost = MyConvert.ToDouble(aValue); }
        public void SqlSetImpression(object aValue) { this.Impression = MyConvert.ToLong(aValue); }
        public void SqlSetCpc(object aValue) { this.Cpc = MyConvert.ToDouble(aValue); }
        public void SqlSetCtr(object aValue) { this.Ctr = MyConvert.ToDouble(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        #endregion
    }
}
