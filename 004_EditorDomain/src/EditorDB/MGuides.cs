using System;
using System.Collections.Generic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 导航（表 JW_Guides 的一行）
    /// </summary>
    public class MGuides
    {
        /// <summary>
        /// 上传时记下的修改列（不入库）
        /// </summary>
        public List<ModfColumn> Modfs { get; set; } = new List<ModfColumn>();

        /// <summary>
        /// 上级计划名、单元名（不入库；追踪网址编辑填模板用）
        /// </summary>
        public string PName { get; set; }
        public string GName { get; set; }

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
        public string LocalStatus { get; set; }
        public ETagType Tag { get; set; }
        public ETagType TagBak { get; set; }
        public EPause Pause { get; set; }
        public EPause PauseBak { get; set; }
        public string Repeat { get; set; }
        public string RepeatBak { get; set; }
        public string Title1 { get; set; }
        public string Title1Bak { get; set; }
        public string Text11 { get; set; }
        public string Text11Bak { get; set; }
        public string Url11 { get; set; }
        public string Url11Bak { get; set; }
        public string Text12 { get; set; }
        public string Text12Bak { get; set; }
        public string Url12 { get; set; }
        public string Url12Bak { get; set; }
        public string Text13 { get; set; }
        public string Text13Bak { get; set; }
        public string Url13 { get; set; }
        public string Url13Bak { get; set; }
        public string Text14 { get; set; }
        public string Text14Bak { get; set; }
        public string Url14 { get; set; }
        public string Url14Bak { get; set; }
        public string Text15 { get; set; }
        public string Text15Bak { get; set; }
        public string Url15 { get; set; }
        public string Url15Bak { get; set; }
        public string Text16 { get; set; }
        public string Text16Bak { get; set; }
        public string Url16 { get; set; }
        public string Url16Bak { get; set; }
        public string Text17 { get; set; }
        public string Text17Bak { get; set; }
        public string Url17 { get; set; }
        public string Url17Bak { get; set; }
        public string Text18 { get; set; }
        public string Text18Bak { get; set; }
        public string Url18 { get; set; }
        public string Url18Bak { get; set; }
        public string Text19 { get; set; }
        public string Text19Bak { get; set; }
        public string Url19 { get; set; }
        public string Url19Bak { get; set; }
        public string Text110 { get; set; }
        public string Text110Bak { get; set; }
        public string Url110 { get; set; }
        public string Url110Bak { get; set; }
        public string Title2 { get; set; }
        public string Title2Bak { get; set; }
        public string Text21 { get; set; }
        public string Text21Bak { get; set; }
        public string Url21 { get; set; }
        public string Url21Bak { get; set; }
        public string Text22 { get; set; }
        public string Text22Bak { get; set; }
        public string Url22 { get; set; }
        public string Url22Bak { get; set; }
        public string Text23 { get; set; }
        public string Text23Bak { get; set; }
        public string Url23 { get; set; }
        public string Url23Bak { get; set; }
        public string Text24 { get; set; }
        public string Text24Bak { get; set; }
        public string Url24 { get; set; }
        public string Url24Bak { get; set; }
        public string Text25 { get; set; }
        public string Text25Bak { get; set; }
        public string Url25 { get; set; }
        public string Url25Bak { get; set; }
        public string Text26 { get; set; }
        public string Text26Bak { get; set; }
        public string Url26 { get; set; }
        public string Url26Bak { get; set; }
        public string Text27 { get; set; }
        public string Text27Bak { get; set; }
        public string Url27 { get; set; }
        public string Url27Bak { get; set; }
        public string Text28 { get; set; }
        public string Text28Bak { get; set; }
        public string Url28 { get; set; }
        public string Url28Bak { get; set; }
        public string Text29 { get; set; }
        public string Text29Bak { get; set; }
        public string Url29 { get; set; }
        public string Url29Bak { get; set; }
        public string Text210 { get; set; }
        public string Text210Bak { get; set; }
        public string Url210 { get; set; }
        public string Url210Bak { get; set; }
        public string Title3 { get; set; }
        public string Title3Bak { get; set; }
        public string Text31 { get; set; }
        public string Text31Bak { get; set; }
        public string Url31 { get; set; }
        public string Url31Bak { get; set; }
        public string Text32 { get; set; }
        public string Text32Bak { get; set; }
        public string Url32 { get; set; }
        public string Url32Bak { get; set; }
        public string Text33 { get; set; }
        public string Text33Bak { get; set; }
        public string Url33 { get; set; }
        public string Url33Bak { get; set; }
        public string Text34 { get; set; }
        public string Text34Bak { get; set; }
        public string Url34 { get; set; }
        public string Url34Bak { get; set; }
        public string Text35 { get; set; }
        public string Text35Bak { get; set; }
        public string Url35 { get; set; }
        public string Url35Bak { get; set; }
        public string Text36 { get; set; }
        public string Text36Bak { get; set; }
        public string Url36 { get; set; }
        public string Url36Bak { get; set; }
        public string Text37 { get; set; }
        public string Text37Bak { get; set; }
        public string Url37 { get; set; }
        public string Url37Bak { get; set; }
        public string Text38 { get; set; }
        public string Text38Bak { get; set; }
        public string Url38 { get; set; }
        public string Url38Bak { get; set; }
        public string Text39 { get; set; }
        public string Text39Bak { get; set; }
        public string Url39 { get; set; }
        public string Url39Bak { get; set; }
        public string Text310 { get; set; }
        public string Text310Bak { get; set; }
        public string Url310 { get; set; }
        public string Url310Bak { get; set; }
        public string Cause { get; set; }
        public DateTime LastUpdateTime { get; set; }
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
        public void SqlSetLocalStatus(object aValue) { this.LocalStatus = MyConvert.ToStr(aValue); }
        public void SqlSetTag(object aValue) { this.Tag = (ETagType)MyConvert.ToInt(aValue); }
        public void SqlSetTagBak(object aValue) { this.TagBak = (ETagType)MyConvert.ToInt(aValue); }
        public void SqlSetPause(object aValue) { this.Pause = (EPause)MyConvert.ToInt(aValue); }
        public void SqlSetPauseBak(object aValue) { this.PauseBak = (EPause)MyConvert.ToInt(aValue); }
        public void SqlSetRepeat(object aValue) { this.Repeat = MyConvert.ToStr(aValue); }
        public void SqlSetRepeatBak(object aValue) { this.RepeatBak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle1(object aValue) { this.Title1 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle1Bak(object aValue) { this.Title1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText11(object aValue) { this.Text11 = MyConvert.ToStr(aValue); }
        public void SqlSetText11Bak(object aValue) { this.Text11Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl11(object aValue) { this.Url11 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl11Bak(object aValue) { this.Url11Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText12(object aValue) { this.Text12 = MyConvert.ToStr(aValue); }
        public void SqlSetText12Bak(object aValue) { this.Text12Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl12(object aValue) { this.Url12 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl12Bak(object aValue) { this.Url12Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText13(object aValue) { this.Text13 = MyConvert.ToStr(aValue); }
        public void SqlSetText13Bak(object aValue) { this.Text13Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl13(object aValue) { this.Url13 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl13Bak(object aValue) { this.Url13Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText14(object aValue) { this.Text14 = MyConvert.ToStr(aValue); }
        public void SqlSetText14Bak(object aValue) { this.Text14Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl14(object aValue) { this.Url14 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl14Bak(object aValue) { this.Url14Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText15(object aValue) { this.Text15 = MyConvert.ToStr(aValue); }
        public void SqlSetText15Bak(object aValue) { this.Text15Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl15(object aValue) { this.Url15 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl15Bak(object aValue) { this.Url15Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText16(object aValue) { this.Text16 = MyConvert.ToStr(aValue); }
        public void SqlSetText16Bak(object aValue) { this.Text16Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl16(object aValue) { this.Url16 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl16Bak(object aValue) { this.Url16Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText17(object aValue) { this.Text17 = MyConvert.ToStr(aValue); }
        public void SqlSetText17Bak(object aValue) { this.Text17Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl17(object aValue) { this.Url17 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl17Bak(object aValue) { this.Url17Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText18(object aValue) { this.Text18 = MyConvert.ToStr(aValue); }
        public void SqlSetText18Bak(object aValue) { this.Text18Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl18(object aValue) { this.Url18 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl18Bak(object aValue) { this.Url18Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText19(object aValue) { this.Text19 = MyConvert.ToStr(aValue); }
        public void SqlSetText19Bak(object aValue) { this.Text19Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl19(object aValue) { this.Url19 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl19Bak(object aValue) { this.Url19Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText110(object aValue) { this.Text110 = MyConvert.ToStr(aValue); }
        public void SqlSetText110Bak(object aValue) { this.Text110Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl110(object aValue) { this.Url110 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl110Bak(object aValue) { this.Url110Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle2(object aValue) { this.Title2 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle2Bak(object aValue) { this.Title2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText21(object aValue) { this.Text21 = MyConvert.ToStr(aValue); }
        public void SqlSetText21Bak(object aValue) { this.Text21Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl21(object aValue) { this.Url21 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl21Bak(object aValue) { this.Url21Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText22(object aValue) { this.Text22 = MyConvert.ToStr(aValue); }
        public void SqlSetText22Bak(object aValue) { this.Text22Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl22(object aValue) { this.Url22 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl22Bak(object aValue) { this.Url22Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText23(object aValue) { this.Text23 = MyConvert.ToStr(aValue); }
        public void SqlSetText23Bak(object aValue) { this.Text23Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl23(object aValue) { this.Url23 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl23Bak(object aValue) { this.Url23Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText24(object aValue) { this.Text24 = MyConvert.ToStr(aValue); }
        public void SqlSetText24Bak(object aValue) { this.Text24Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl24(object aValue) { this.Url24 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl24Bak(object aValue) { this.Url24Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText25(object aValue) { this.Text25 = MyConvert.ToStr(aValue); }
        public void SqlSetText25Bak(object aValue) { this.Text25Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl25(object aValue) { this.Url25 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl25Bak(object aValue) { this.Url25Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText26(object aValue) { this.Text26 = MyConvert.ToStr(aValue); }
        public void SqlSetText26Bak(object aValue) { this.Text26Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl26(object aValue) { this.Url26 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl26Bak(object aValue) { this.Url26Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText27(object aValue) { this.Text27 = MyConvert.ToStr(aValue); }
        public void SqlSetText27Bak(object aValue) { this.Text27Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl27(object aValue) { this.Url27 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl27Bak(object aValue) { this.Url27Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText28(object aValue) { this.Text28 = MyConvert.ToStr(aValue); }
        public void SqlSetText28Bak(object aValue) { this.Text28Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl28(object aValue) { this.Url28 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl28Bak(object aValue) { this.Url28Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText29(object aValue) { this.Text29 = MyConvert.ToStr(aValue); }
        public void SqlSetText29Bak(object aValue) { this.Text29Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl29(object aValue) { this.Url29 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl29Bak(object aValue) { this.Url29Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText210(object aValue) { this.Text210 = MyConvert.ToStr(aValue); }
        public void SqlSetText210Bak(object aValue) { this.Text210Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl210(object aValue) { this.Url210 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl210Bak(object aValue) { this.Url210Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle3(object aValue) { this.Title3 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle3Bak(object aValue) { this.Title3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText31(object aValue) { this.Text31 = MyConvert.ToStr(aValue); }
        public void SqlSetText31Bak(object aValue) { this.Text31Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl31(object aValue) { this.Url31 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl31Bak(object aValue) { this.Url31Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText32(object aValue) { this.Text32 = MyConvert.ToStr(aValue); }
        public void SqlSetText32Bak(object aValue) { this.Text32Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl32(object aValue) { this.Url32 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl32Bak(object aValue) { this.Url32Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText33(object aValue) { this.Text33 = MyConvert.ToStr(aValue); }
        public void SqlSetText33Bak(object aValue) { this.Text33Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl33(object aValue) { this.Url33 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl33Bak(object aValue) { this.Url33Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText34(object aValue) { this.Text34 = MyConvert.ToStr(aValue); }
        public void SqlSetText34Bak(object aValue) { this.Text34Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl34(object aValue) { this.Url34 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl34Bak(object aValue) { this.Url34Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText35(object aValue) { this.Text35 = MyConvert.ToStr(aValue); }
        public void SqlSetText35Bak(object aValue) { this.Text35Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl35(object aValue) { this.Url35 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl35Bak(object aValue) { this.Url35Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText36(object aValue) { this.Text36 = MyConvert.ToStr(aValue); }
        public void SqlSetText36Bak(object aValue) { this.Text36Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl36(object aValue) { this.Url36 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl36Bak(object aValue) { this.Url36Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText37(object aValue) { this.Text37 = MyConvert.ToStr(aValue); }
        public void SqlSetText37Bak(object aValue) { this.Text37Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl37(object aValue) { this.Url37 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl37Bak(object aValue) { this.Url37Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText38(object aValue) { this.Text38 = MyConvert.ToStr(aValue); }
        public void SqlSetText38Bak(object aValue) { this.Text38Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl38(object aValue) { this.Url38 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl38Bak(object aValue) { this.Url38Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText39(object aValue) { this.Text39 = MyConvert.ToStr(aValue); }
        public void SqlSetText39Bak(object aValue) { this.Text39Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl39(object aValue) { this.Url39 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl39Bak(object aValue) { this.Url39Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText310(object aValue) { this.Text310 = MyConvert.ToStr(aValue); }
        public void SqlSetText310Bak(object aValue) { this.Text310Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl310(object aValue) { this.Url310 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl310Bak(object aValue) { this.Url310Bak = MyConvert.ToStr(aValue); }
        public void SqlSetCause(object aValue) { this.Cause = MyConvert.ToStr(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        #endregion

        #region 报表数据（不入库）
        public long RImpression { get; set; }
        public long RClick { get; set; }
        public double RCost { get; set; }
        public double RCpc { get; set; }
        public double RCtr { get; set; }
        #endregion

        /// <summary>
        /// 表格中的选中标记（不是表的列）
        /// </summary>
        public bool ProSelected { get; set; }

        /// <summary>
        /// 取 aSource 的值（表格刷新时更新已显示的行）
        /// </summary>
        public void Copy(MGuides aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
