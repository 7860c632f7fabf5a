using System;
using System.Collections.Generic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 短导航（表 JW_ShortGuides 的一行）
    /// </summary>
    public class MShortGuides
    {
        /// <summary>
        /// 上传时记下的修改列（不入库）
        /// </summary>
        public List<ModfColumn> Modfs { get; set; } = new List<ModfColumn>();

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
        public string Title4 { get; set; }
        public string Title4Bak { get; set; }
        public string Text41 { get; set; }
        public string Text41Bak { get; set; }
        public string Url41 { get; set; }
        public string Url41Bak { get; set; }
        public string Text42 { get; set; }
        public string Text42Bak { get; set; }
        public string Url42 { get; set; }
        public string Url42Bak { get; set; }
        public string Text43 { get; set; }
        public string Text43Bak { get; set; }
        public string Url43 { get; set; }
        public string Url43Bak { get; set; }
        public string Text44 { get; set; }
        public string Text44Bak { get; set; }
        public string Url44 { get; set; }
        public string Url44Bak { get; set; }
        public string Cause { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string DescriptionTags { get; set; }
        public string DescriptionAppend { get; set; }
        public string DescriptionExtension { get; set; }
        public string DescriptionLiannan { get; set; }
        public int Level { get; set; }
        public int KaoTag { get; set; }
        public long KaoVideoUUID { get; set; }
        public long KaoVideoAttachUUID { get; set; }
        public string KaoVideoAttachHash { get; set; }
        public string KaoVideoDownloadUrl { get; set; }
        public int KaoVideoIsChecked { get; set; }
        public string KaoVideoAppend { get; set; }
        public long KaoVideoLiannanUUID { get; set; }
        public long KaoVideoLiannanAttachUUID { get; set; }
        public string KaoVideoLiannanAttachHash { get; set; }
        public string KaoVideoLiannanDownloadUrl { get; set; }
        public int KaoVideoLiannanIsChecked { get; set; }
        public string KaoVideoLiannanAppend { get; set; }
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
        public void SqlSetTitle4(object aValue) { this.Title4 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle4Bak(object aValue) { this.Title4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText41(object aValue) { this.Text41 = MyConvert.ToStr(aValue); }
        public void SqlSetText41Bak(object aValue) { this.Text41Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl41(object aValue) { this.Url41 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl41Bak(object aValue) { this.Url41Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText42(object aValue) { this.Text42 = MyConvert.ToStr(aValue); }
        public void SqlSetText42Bak(object aValue) { this.Text42Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl42(object aValue) { this.Url42 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl42Bak(object aValue) { this.Url42Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText43(object aValue) { this.Text43 = MyConvert.ToStr(aValue); }
        public void SqlSetText43Bak(object aValue) { this.Text43Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl43(object aValue) { this.Url43 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl43Bak(object aValue) { this.Url43Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText44(object aValue) { this.Text44 = MyConvert.ToStr(aValue); }
        public void SqlSetText44Bak(object aValue) { this.Text44Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl44(object aValue) { this.Url44 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl44Bak(object aValue) { this.Url44Bak = MyConvert.ToStr(aValue); }
        public void SqlSetCause(object aValue) { this.Cause = MyConvert.ToStr(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        public void SqlSetDescriptionTags(object aValue) { this.DescriptionTags = MyConvert.ToStr(aValue); }
        public void SqlSetDescriptionAppend(object aValue) { this.DescriptionAppend = MyConvert.ToStr(aValue); }
        public void SqlSetDescriptionExtension(object aValue) { this.DescriptionExtension = MyConvert.ToStr(aValue); }
        public void SqlSetDescriptionLiannan(object aValue) { this.DescriptionLiannan = MyConvert.ToStr(aValue); }
        public void SqlSetLevel(object aValue) { this.Level = MyConvert.ToInt(aValue); }
        public void SqlSetKaoTag(object aValue) { this.KaoTag = MyConvert.ToInt(aValue); }
        public void SqlSetKaoVideoUUID(object aValue) { this.KaoVideoUUID = MyConvert.ToLong(aValue); }
        public void SqlSetKaoVideoAttachUUID(object aValue) { this.KaoVideoAttachUUID = MyConvert.ToLong(aValue); }
        public void SqlSetKaoVideoAttachHash(object aValue) { this.KaoVideoAttachHash = MyConvert.ToStr(aValue); }
        public void SqlSetKaoVideoDownloadUrl(object aValue) { this.KaoVideoDownloadUrl = MyConvert.ToStr(aValue); }
        public void SqlSetKaoVideoIsChecked(object aValue) { this.KaoVideoIsChecked = MyConvert.ToInt(aValue); }
        public void SqlSetKaoVideoAppend(object aValue) { this.KaoVideoAppend = MyConvert.ToStr(aValue); }
        public void SqlSetKaoVideoLiannanUUID(object aValue) { this.KaoVideoLiannanUUID = MyConvert.ToLong(aValue); }
        public void SqlSetKaoVideoLiannanAttachUUID(object aValue) { this.KaoVideoLiannanAttachUUID = MyConvert.ToLong(aValue); }
        public void SqlSetKaoVideoLiannanAttachHash(object aValue) { this.KaoVideoLiannanAttachHash = MyConvert.ToStr(aValue); }
        public void SqlSetKaoVideoLiannanDownloadUrl(object aValue) { this.KaoVideoLiannanDownloadUrl = MyConvert.ToStr(aValue); }
        public void SqlSetKaoVideoLiannanIsChecked(object aValue) { this.KaoVideoLiannanIsChecked = MyConvert.ToInt(aValue); }
        public void SqlSetKaoVideoLiannanAppend(object aValue) { this.KaoVideoLiannanAppend = MyConvert.ToStr(aValue); }
        #endregion

        #region 表格视图（上级名称与报表数据，不入库）
        public string PName { get; set; }
        public string GName { get; set; }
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
        public void Copy(MShortGuides aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
