using System;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 单元（表 JW_Group 的一行）
    /// </summary>
    public class MGroup
    {
        /// <summary>
        /// 上传时记下的修改列（不入库）
        /// </summary>
        public System.Collections.Generic.List<Editor.Domain.Common.ModfColumn> Modfs { get; set; } = new System.Collections.Generic.List<Editor.Domain.Common.ModfColumn>();

        #region 列
        public long UUID { get; set; }
        public long ID { get; set; }
        public long PlanUUID { get; set; }
        public long PlanID { get; set; }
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
        public double Price { get; set; } = 0.3;
        public double PriceBak { get; set; } = 0.3;
        public string Negative { get; set; }
        public string NegativeBak { get; set; }
        public string ExactNegative { get; set; }
        public string ExactNegativeBak { get; set; }
        public int NegativeCount { get; set; }
        public int ExactNegativeCount { get; set; }
        public string ImageIDs { get; set; }
        public int ImageCounts { get; set; }
        public int ImagePCCount { get; set; }
        public int ImageMobileCount { get; set; }
        public DateTime LastUpdateTime { get; set; }
        #endregion

        #region 表格视图（上级名称与报表数据，不入库）
        public string PName { get; set; }
        public EPause PPause { get; set; }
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
        public void SqlSetPlanUUID(object aValue) { this.PlanUUID = MyConvert.ToLong(aValue); }
        public void SqlSetPlanID(object aValue) { this.PlanID = MyConvert.ToLong(aValue); }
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
        public void SqlSetPrice(object aValue) { this.Price = MyConvert.ToDouble(aValue); }
        public void SqlSetPriceBak(object aValue) { this.PriceBak = MyConvert.ToDouble(aValue); }
        public void SqlSetNegative(object aValue) { this.Negative = MyConvert.ToStr(aValue); }
        public void SqlSetNegativeBak(object aValue) { this.NegativeBak = MyConvert.ToStr(aValue); }
        public void SqlSetExactNegative(object aValue) { this.ExactNegative = MyConvert.ToStr(aValue); }
        public void SqlSetExactNegativeBak(object aValue) { this.ExactNegativeBak = MyConvert.ToStr(aValue); }
        public void SqlSetNegativeCount(object aValue) { this.NegativeCount = MyConvert.ToInt(aValue); }
        public void SqlSetExactNegativeCount(object aValue) { this.ExactNegativeCount = MyConvert.ToInt(aValue); }
        public void SqlSetImageIDs(object aValue) { this.ImageIDs = MyConvert.ToStr(aValue); }
        public void SqlSetImageCounts(object aValue) { this.ImageCounts = MyConvert.ToInt(aValue); }
        public void SqlSetImagePCCount(object aValue) { this.ImagePCCount = MyConvert.ToInt(aValue); }
        public void SqlSetImageMobileCount(object aValue) { this.ImageMobileCount = MyConvert.ToInt(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        #endregion

        /// <summary>
        /// 表格中的选中标记（不是表的列）
        /// </summary>
        public bool ProSelected { get; set; }

        /// <summary>
        /// 取 aSource 的值（表格刷新时更新已显示的行）
        /// </summary>
        public void Copy(MGroup aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
