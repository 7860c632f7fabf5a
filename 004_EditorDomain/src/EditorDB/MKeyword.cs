using System;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 关键词（表 JW_Keyword 的一行）
    /// </summary>
    public class MKeyword
    {
        /// <summary>
        /// 上传时记下的修改列（不入库）
        /// </summary>
        public System.Collections.Generic.List<Editor.Domain.Common.ModfColumn> Modfs { get; set; } = new System.Collections.Generic.List<Editor.Domain.Common.ModfColumn>();

        /// <summary>
        /// 去重时是否优先保留（不入库）
        /// </summary>
        public EAnyprefer IsAnyprefer { get; set; }

        #region 列
        public long UUID { get; set; }
        public long ID { get; set; }
        public long PlanUUID { get; set; }
        public long PlanID { get; set; }
        public long GroupUUID { get; set; }
        public long GroupID { get; set; }
        public EConflictsStatus ConflictsStatus { get; set; }
        public int RepeatStatus { get; set; }
        public EOnlineStatus OnlineStatus { get; set; }
        public EOnlineStatus MobileOnlineStatus { get; set; }
        public string LocalStatus { get; set; }
        public ETagType Tag { get; set; }
        public ETagType TagBak { get; set; }
        public EPause Pause { get; set; }
        public EPause PauseBak { get; set; }
        public string Repeat { get; set; }
        public string RepeatBak { get; set; }
        public string Word { get; set; }
        public string WordBak { get; set; }
        public int WordLength { get; set; }
        public int WordLengthBak { get; set; }
        public string PinYin { get; set; }
        public string PinYinBak { get; set; }
        public double Price { get; set; }
        public double PriceBak { get; set; }
        public string VisitUrl { get; set; }
        public string VisitUrlBak { get; set; }
        public EMatchType MatchType { get; set; }
        public EMatchType MatchTypeBak { get; set; }
        public string MobileVisitUrl { get; set; }
        public string MobileVisitUrlBak { get; set; }
        public int Quality { get; set; }
        public int MobileQuality { get; set; }
        public double PCLowestPrice { get; set; }
        public double MobileLowestPrice { get; set; }
        public double LeftLowestPrice { get; set; }
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 默认链接（链接UUID，0 为无）
        /// </summary>
        public long DefaultLink { get; set; }
        public int RankMobile { get; set; }
        public int RankPC { get; set; }
        public double PCLeftThreePrice { get; set; }
        public double PCLeftPrice { get; set; }
        public DateTime RankTime { get; set; }
        public string RankRegion { get; set; }
        public string Tab { get; set; }
        #endregion

        #region 表格视图（上级名称、出价与报表数据，不入库）
        /// <summary>
        /// 表格视图查询中上级计划名、单元名、单元出价的列名
        /// </summary>
        public const string cPName = "PName";
        public const string cGName = "GName";
        public const string cGPrice = "GPrice";

        public string PName { get; set; }
        public EPause PPause { get; set; }
        public double PPriceRatio { get; set; }
        public string GName { get; set; }
        public EPause GPause { get; set; }
        public double GPrice { get; set; }
        public double MobilePrice { get; set; }
        public long RImpression { get; set; }
        public long RClick { get; set; }
        public double RCost { get; set; }
        public double RCpc { get; set; }
        public double RCtr { get; set; }
        public double RAvgPosition { get; set; }
        public double RMobileAvgPosition { get; set; }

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
        public void SqlSetGroupUUID(object aValue) { this.GroupUUID = MyConvert.ToLong(aValue); }
        public void SqlSetGroupID(object aValue) { this.GroupID = MyConvert.ToLong(aValue); }
        public void SqlSetConflictsStatus(object aValue) { this.ConflictsStatus = (EConflictsStatus)MyConvert.ToInt(aValue); }
        public void SqlSetRepeatStatus(object aValue) { this.RepeatStatus = MyConvert.ToInt(aValue); }
        public void SqlSetOnlineStatus(object aValue) { this.OnlineStatus = (EOnlineStatus)MyConvert.ToInt(aValue); }
        public void SqlSetMobileOnlineStatus(object aValue) { this.MobileOnlineStatus = (EOnlineStatus)MyConvert.ToInt(aValue); }
        public void SqlSetLocalStatus(object aValue) { this.LocalStatus = MyConvert.ToStr(aValue); }
        public void SqlSetTag(object aValue) { this.Tag = (ETagType)MyConvert.ToInt(aValue); }
        public void SqlSetTagBak(object aValue) { this.TagBak = (ETagType)MyConvert.ToInt(aValue); }
        public void SqlSetPause(object aValue) { this.Pause = (EPause)MyConvert.ToInt(aValue); }
        public void SqlSetPauseBak(object aValue) { this.PauseBak = (EPause)MyConvert.ToInt(aValue); }
        public void SqlSetRepeat(object aValue) { this.Repeat = MyConvert.ToStr(aValue); }
        public void SqlSetRepeatBak(object aValue) { this.RepeatBak = MyConvert.ToStr(aValue); }
        public void SqlSetWord(object aValue) { this.Word = MyConvert.ToStr(aValue); }
        public void SqlSetWordBak(object aValue) { this.WordBak = MyConvert.ToStr(aValue); }
        public void SqlSetWordLength(object aValue) { this.WordLength = MyConvert.ToInt(aValue); }
        public void SqlSetWordLengthBak(object aValue) { this.WordLengthBak = MyConvert.ToInt(aValue); }
        public void SqlSetPinYin(object aValue) { this.PinYin = MyConvert.ToStr(aValue); }
        public void SqlSetPinYinBak(object aValue) { this.PinYinBak = MyConvert.ToStr(aValue); }
        public void SqlSetPrice(object aValue) { this.Price = MyConvert.ToDouble(aValue); }
        public void SqlSetPriceBak(object aValue) { this.PriceBak = MyConvert.ToDouble(aValue); }
        public void SqlSetVisitUrl(object aValue) { this.VisitUrl = MyConvert.ToStr(aValue); }
        public void SqlSetVisitUrlBak(object aValue) { this.VisitUrlBak = MyConvert.ToStr(aValue); }
        public void SqlSetMatchType(object aValue) { this.MatchType = (EMatchType)MyConvert.ToInt(aValue); }
        public void SqlSetMatchTypeBak(object aValue) { this.MatchTypeBak = (EMatchType)MyConvert.ToInt(aValue); }
        public void SqlSetMobileVisitUrl(object aValue) { this.MobileVisitUrl = MyConvert.ToStr(aValue); }
        public void SqlSetMobileVisitUrlBak(object aValue) { this.MobileVisitUrlBak = MyConvert.ToStr(aValue); }
        public void SqlSetQuality(object aValue) { this.Quality = MyConvert.ToInt(aValue); }
        public void SqlSetMobileQuality(object aValue) { this.MobileQuality = MyConvert.ToInt(aValue); }
        public void SqlSetPCLowestPrice(object aValue) { this.PCLowestPrice = MyConvert.ToDouble(aValue); }
        public void SqlSetMobileLowestPrice(object aValue) { this.MobileLowestPrice = MyConvert.ToDouble(aValue); }
        public void SqlSetLeftLowestPrice(object aValue) { this.LeftLowestPrice = MyConvert.ToDouble(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        public void SqlSetRankMobile(object aValue) { this.RankMobile = MyConvert.ToInt(aValue); }
        public void SqlSetRankPC(object aValue) { this.RankPC = MyConvert.ToInt(aValue); }
        public void SqlSetPCLeftThreePrice(object aValue) { this.PCLeftThreePrice = MyConvert.ToDouble(aValue); }
        public void SqlSetPCLeftPrice(object aValue) { this.PCLeftPrice = MyConvert.ToDouble(aValue); }
        public void SqlSetRankTime(object aValue) { this.RankTime = MyConvert.ToDateTime(aValue); }
        public void SqlSetRankRegion(object aValue) { this.RankRegion = MyConvert.ToStr(aValue); }
        public void SqlSetTab(object aValue) { this.Tab = MyConvert.ToStr(aValue); }
        #endregion

        /// <summary>
        /// 表格中的选中标记（不是表的列）
        /// </summary>
        public bool ProSelected { get; set; }

        /// <summary>
        /// 取 aSource 的值（表格刷新时更新已显示的行）
        /// </summary>
        public void Copy(MKeyword aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
