using System;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 计划（表 JW_Plan 的一行）
    /// </summary>
    public class MPlan
    {
        /// <summary>
        /// 上传时记下的修改列（不入库）
        /// </summary>
        public System.Collections.Generic.List<Editor.Domain.Common.ModfColumn> Modfs { get; set; } = new System.Collections.Generic.List<Editor.Domain.Common.ModfColumn>();

        #region 列
        public long UUID { get; set; }
        public long ID { get; set; }
        public string LocalStatus { get; set; }
        public EOnlineStatus OnlineStatus { get; set; }
        public int RepeatStatus { get; set; }
        public EConflictsStatus ConflictsStatus { get; set; }
        public EChildStatus ChildStatus { get; set; }
        public ETagType Tag { get; set; }
        public ETagType TagBak { get; set; }
        public EPause Pause { get; set; }
        public EPause PauseBak { get; set; }
        public string Repeat { get; set; }
        public string RepeatBak { get; set; }
        public string Name { get; set; }
        public string NameBak { get; set; }
        public string PinYin { get; set; }
        public string PinYinBak { get; set; }
        public double Budget { get; set; }
        public double BudgetBak { get; set; }
        public string Regions { get; set; }
        public string RegionsBak { get; set; }
        public ESearchIntention SearchIntention { get; set; }
        public ESearchIntention SearchIntentionBak { get; set; }
        public EPrecise Precise { get; set; }
        public EPrecise PreciseBak { get; set; }
        public string Schedule { get; set; }
        public string ScheduleBak { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StartDateBak { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime EndDateBak { get; set; }
        public string ExtendAdType { get; set; }
        public string ExtendAdTypeBak { get; set; }
        public double PriceRatio { get; set; }
        public double PriceRatioBak { get; set; }
        public string Negative { get; set; }
        public string NegativeBak { get; set; }
        public string ExactNegative { get; set; }
        public string ExactNegativeBak { get; set; }
        public int NegativeCount { get; set; }
        public int ExactNegativeCount { get; set; }
        public EPlanDeviceType DeviceType { get; set; }
        public EPlanDeviceType DeviceTypeBak { get; set; }
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 语义依赖（EPlanSDep）
        /// </summary>
        public int SemanticDependence { get; set; }
        #endregion

        #region 表格视图（报表数据，不入库）
        public long RImpression { get; set; }
        public long RClick { get; set; }
        public double RCost { get; set; }
        public double RCpc { get; set; }
        public double RCtr { get; set; }

        /// <summary>
        /// 读库后设置表格显示值（本模型没有派生的显示列）
        /// </summary>
        public void SetViewValue()
        {
        }
        #endregion

        #region 读库赋值
        public void SqlSetUUID(object aValue) { this.UUID = MyConvert.ToLong(aValue); }
        public void SqlSetID(object aValue) { this.ID = MyConvert.ToLong(aValue); }
        public void SqlSetLocalStatus(object aValue) { this.LocalStatus = MyConvert.ToStr(aValue); }
        public void SqlSetOnlineStatus(object aValue) { this.OnlineStatus = (EOnlineStatus)MyConvert.ToInt(aValue); }
        public void SqlSetRepeatStatus(object aValue) { this.RepeatStatus = MyConvert.ToInt(aValue); }
        public void SqlSetConflictsStatus(object aValue) { this.ConflictsStatus = (EConflictsStatus)MyConvert.ToInt(aValue); }
        public void SqlSetChildStatus(object aValue) { this.ChildStatus = (EChildStatus)MyConvert.ToInt(aValue); }
        public void SqlSetTag(object aValue) { this.Tag = (ETagType)MyConvert.ToInt(aValue); }
        public void SqlSetTagBak(object aValue) { this.TagBak = (ETagType)MyConvert.ToInt(aValue); }
        public void SqlSetPause(object aValue) { this.Pause = (EPause)MyConvert.ToInt(aValue); }
        public void SqlSetPauseBak(object aValue) { this.PauseBak = (EPause)MyConvert.ToInt(aValue); }
        public void SqlSetRepeat(object aValue) { this.Repeat = MyConvert.ToStr(aValue); }
        public void SqlSetRepeatBak(object aValue) { this.RepeatBak = MyConvert.ToStr(aValue); }
        public void SqlSetName(object aValue) { this.Name = MyConvert.ToStr(aValue); }
        public void SqlSetNameBak(object aValue) { this.NameBak = MyConvert.ToStr(aValue); }
        public void SqlSetPinYin(object aValue) { this.PinYin = MyConvert.ToStr(aValue); }
        public void SqlSetPinYinBak(object aValue) { this.PinYinBak = MyConvert.ToStr(aValue); }
        public void SqlSetBudget(object aValue) { this.Budget = MyConvert.ToDouble(aValue); }
        public void SqlSetBudgetBak(object aValue) { this.BudgetBak = MyConvert.ToDouble(aValue); }
        public void SqlSetRegions(object aValue) { this.Regions = MyConvert.ToStr(aValue); }
        public void SqlSetRegionsBak(object aValue) { this.RegionsBak = MyConvert.ToStr(aValue); }
        public void SqlSetSearchIntention(object aValue) { this.SearchIntention = (ESearchIntention)MyConvert.ToInt(aValue); }
        public void SqlSetSearchIntentionBak(object aValue) { this.SearchIntentionBak = (ESearchIntention)MyConvert.ToInt(aValue); }
        public void SqlSetPrecise(object aValue) { this.Precise = (EPrecise)MyConvert.ToInt(aValue); }
        public void SqlSetPreciseBak(object aValue) { this.PreciseBak = (EPrecise)MyConvert.ToInt(aValue); }
        public void SqlSetSchedule(object aValue) { this.Schedule = MyConvert.ToStr(aValue); }
        public void SqlSetScheduleBak(object aValue) { this.ScheduleBak = MyConvert.ToStr(aValue); }
        public void SqlSetStartDate(object aValue) { this.StartDate = MyConvert.ToDateTime(aValue); }
        public void SqlSetStartDateBak(object aValue) { this.StartDateBak = MyConvert.ToDateTime(aValue); }
        public void SqlSetEndDate(object aValue) { this.EndDate = MyConvert.ToDateTime(aValue); }
        public void SqlSetEndDateBak(object aValue) { this.EndDateBak = MyConvert.ToDateTime(aValue); }
        public void SqlSetExtendAdType(object aValue) { this.ExtendAdType = MyConvert.ToStr(aValue); }
        public void SqlSetExtendAdTypeBak(object aValue) { this.ExtendAdTypeBak = MyConvert.ToStr(aValue); }
        public void SqlSetPriceRatio(object aValue) { this.PriceRatio = MyConvert.ToDouble(aValue); }
        public void SqlSetPriceRatioBak(object aValue) { this.PriceRatioBak = MyConvert.ToDouble(aValue); }
        public void SqlSetNegative(object aValue) { this.Negative = MyConvert.ToStr(aValue); }
        public void SqlSetNegativeBak(object aValue) { this.NegativeBak = MyConvert.ToStr(aValue); }
        public void SqlSetExactNegative(object aValue) { this.ExactNegative = MyConvert.ToStr(aValue); }
        public void SqlSetExactNegativeBak(object aValue) { this.ExactNegativeBak = MyConvert.ToStr(aValue); }
        public void SqlSetNegativeCount(object aValue) { this.NegativeCount = MyConvert.ToInt(aValue); }
        public void SqlSetExactNegativeCount(object aValue) { this.ExactNegativeCount = MyConvert.ToInt(aValue); }
        public void SqlSetDeviceType(object aValue) { this.DeviceType = (EPlanDeviceType)MyConvert.ToInt(aValue); }
        public void SqlSetDeviceTypeBak(object aValue) { this.DeviceTypeBak = (EPlanDeviceType)MyConvert.ToInt(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        #endregion

        /// <summary>
        /// 表格中的选中标记（不是表的列）
        /// </summary>
        public bool ProSelected { get; set; }

        /// <summary>
        /// 取 aSource 的值（表格刷新时更新已显示的行）
        /// </summary>
        public void Copy(MPlan aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
