using System;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 列表（表 JW_Lists 的一行）
    /// </summary>
    public class MLists
    {
        /// <summary>
        /// 上传时记下的修改列（不入库）
        /// </summary>
        public System.Collections.Generic.List<Editor.Domain.Common.ModfColumn> Modfs { get; set; } = new System.Collections.Generic.List<Editor.Domain.Common.ModfColumn>();
        /// <summary>
        /// 上级计划、组的名称（不入库）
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
        public string Description1 { get; set; }
        public string Description1Bak { get; set; }
        public string Text1 { get; set; }
        public string Text1Bak { get; set; }
        public string Url1 { get; set; }
        public string Url1Bak { get; set; }
        public string ClickTitle1 { get; set; }
        public string ClickTitle1Bak { get; set; }
        public string Title2 { get; set; }
        public string Title2Bak { get; set; }
        public string Description2 { get; set; }
        public string Description2Bak { get; set; }
        public string Text2 { get; set; }
        public string Text2Bak { get; set; }
        public string Url2 { get; set; }
        public string Url2Bak { get; set; }
        public string ClickTitle2 { get; set; }
        public string ClickTitle2Bak { get; set; }
        public string Title3 { get; set; }
        public string Title3Bak { get; set; }
        public string Description3 { get; set; }
        public string Description3Bak { get; set; }
        public string Text3 { get; set; }
        public string Text3Bak { get; set; }
        public string Url3 { get; set; }
        public string Url3Bak { get; set; }
        public string ClickTitle3 { get; set; }
        public string ClickTitle3Bak { get; set; }
        public string Title4 { get; set; }
        public string Title4Bak { get; set; }
        public string Description4 { get; set; }
        public string Description4Bak { get; set; }
        public string Text4 { get; set; }
        public string Text4Bak { get; set; }
        public string Url4 { get; set; }
        public string Url4Bak { get; set; }
        public string ClickTitle4 { get; set; }
        public string ClickTitle4Bak { get; set; }
        public string Title5 { get; set; }
        public string Title5Bak { get; set; }
        public string Description5 { get; set; }
        public string Description5Bak { get; set; }
        public string Text5 { get; set; }
        public string Text5Bak { get; set; }
        public string Url5 { get; set; }
        public string Url5Bak { get; set; }
        public string ClickTitle5 { get; set; }
        public string ClickTitle5Bak { get; set; }
        public string Title6 { get; set; }
        public string Title6Bak { get; set; }
        public string Description6 { get; set; }
        public string Description6Bak { get; set; }
        public string Text6 { get; set; }
        public string Text6Bak { get; set; }
        public string Url6 { get; set; }
        public string Url6Bak { get; set; }
        public string ClickTitle6 { get; set; }
        public string ClickTitle6Bak { get; set; }
        public string Cause { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string ListTypeName { get; set; }
        public string KeypointType { get; set; }
        public string KeypointName { get; set; }
        public string KeypointTags { get; set; }
        public string QualityStandard { get; set; }
        public string Label { get; set; }
        public string InputType { get; set; }
        public string InputName { get; set; }
        public string InputTags { get; set; }
        public string OutputType { get; set; }
        public string OutputTags { get; set; }
        public string LastUpdateUser { get; set; }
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
        public void SqlSetDescription1(object aValue) { this.Description1 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription1Bak(object aValue) { this.Description1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText1(object aValue) { this.Text1 = MyConvert.ToStr(aValue); }
        public void SqlSetText1Bak(object aValue) { this.Text1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl1(object aValue) { this.Url1 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl1Bak(object aValue) { this.Url1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle1(object aValue) { this.ClickTitle1 = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle1Bak(object aValue) { this.ClickTitle1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle2(object aValue) { this.Title2 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle2Bak(object aValue) { this.Title2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDescription2(object aValue) { this.Description2 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription2Bak(object aValue) { this.Description2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText2(object aValue) { this.Text2 = MyConvert.ToStr(aValue); }
        public void SqlSetText2Bak(object aValue) { this.Text2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl2(object aValue) { this.Url2 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl2Bak(object aValue) { this.Url2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle2(object aValue) { this.ClickTitle2 = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle2Bak(object aValue) { this.ClickTitle2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle3(object aValue) { this.Title3 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle3Bak(object aValue) { this.Title3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDescription3(object aValue) { this.Description3 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription3Bak(object aValue) { this.Description3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText3(object aValue) { this.Text3 = MyConvert.ToStr(aValue); }
        public void SqlSetText3Bak(object aValue) { this.Text3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl3(object aValue) { this.Url3 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl3Bak(object aValue) { this.Url3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle3(object aValue) { this.ClickTitle3 = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle3Bak(object aValue) { this.ClickTitle3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle4(object aValue) { this.Title4 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle4Bak(object aValue) { this.Title4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDescription4(object aValue) { this.Description4 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription4Bak(object aValue) { this.Description4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText4(object aValue) { this.Text4 = MyConvert.ToStr(aValue); }
        public void SqlSetText4Bak(object aValue) { this.Text4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl4(object aValue) { this.Url4 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl4Bak(object aValue) { this.Url4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle4(object aValue) { this.ClickTitle4 = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle4Bak(object aValue) { this.ClickTitle4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle5(object aValue) { this.Title5 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle5Bak(object aValue) { this.Title5Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDescription5(object aValue) { this.Description5 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription5Bak(object aValue) { this.Description5Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText5(object aValue) { this.Text5 = MyConvert.ToStr(aValue); }
        public void SqlSetText5Bak(object aValue) { this.Text5Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl5(object aValue) { this.Url5 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl5Bak(object aValue) { this.Url5Bak = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle5(object aValue) { this.ClickTitle5 = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle5Bak(object aValue) { this.ClickTitle5Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle6(object aValue) { this.Title6 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle6Bak(object aValue) { this.Title6Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDescription6(object aValue) { this.Description6 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription6Bak(object aValue) { this.Description6Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText6(object aValue) { this.Text6 = MyConvert.ToStr(aValue); }
        public void SqlSetText6Bak(object aValue) { this.Text6Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl6(object aValue) { this.Url6 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl6Bak(object aValue) { this.Url6Bak = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle6(object aValue) { this.ClickTitle6 = MyConvert.ToStr(aValue); }
        public void SqlSetClickTitle6Bak(object aValue) { this.ClickTitle6Bak = MyConvert.ToStr(aValue); }
        public void SqlSetCause(object aValue) { this.Cause = MyConvert.ToStr(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        public void SqlSetListTypeName(object aValue) { this.ListTypeName = MyConvert.ToStr(aValue); }
        public void SqlSetKeypointType(object aValue) { this.KeypointType = MyConvert.ToStr(aValue); }
        public void SqlSetKeypointName(object aValue) { this.KeypointName = MyConvert.ToStr(aValue); }
        public void SqlSetKeypointTags(object aValue) { this.KeypointTags = MyConvert.ToStr(aValue); }
        public void SqlSetQualityStandard(object aValue) { this.QualityStandard = MyConvert.ToStr(aValue); }
        public void SqlSetLabel(object aValue) { this.Label = MyConvert.ToStr(aValue); }
        public void SqlSetInputType(object aValue) { this.InputType = MyConvert.ToStr(aValue); }
        public void SqlSetInputName(object aValue) { this.InputName = MyConvert.ToStr(aValue); }
        public void SqlSetInputTags(object aValue) { this.InputTags = MyConvert.ToStr(aValue); }
        public void SqlSetOutputType(object aValue) { this.OutputType = MyConvert.ToStr(aValue); }
        public void SqlSetOutputTags(object aValue) { this.OutputTags = MyConvert.ToStr(aValue); }
        public void SqlSetLastUpdateUser(object aValue) { this.LastUpdateUser = MyConvert.ToStr(aValue); }
        #endregion

        #region 表格视图（上级名称与报表数据，不入库）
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
        public void Copy(MLists aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
