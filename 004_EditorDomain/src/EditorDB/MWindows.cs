using System;
using System.Collections.Generic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 窗体（表 JW_Windows 的一行）
    /// </summary>
    public class MWindows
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
        public string Description1 { get; set; }
        public string Description1Bak { get; set; }
        public string Url1 { get; set; }
        public string Url1Bak { get; set; }
        public string Image1 { get; set; }
        public string Image1Bak { get; set; }
        public string Title2 { get; set; }
        public string Title2Bak { get; set; }
        public string Description2 { get; set; }
        public string Description2Bak { get; set; }
        public string Url2 { get; set; }
        public string Url2Bak { get; set; }
        public string Image2 { get; set; }
        public string Image2Bak { get; set; }
        public string Title3 { get; set; }
        public string Title3Bak { get; set; }
        public string Description3 { get; set; }
        public string Description3Bak { get; set; }
        public string Url3 { get; set; }
        public string Url3Bak { get; set; }
        public string Image3 { get; set; }
        public string Image3Bak { get; set; }
        public string Title4 { get; set; }
        public string Title4Bak { get; set; }
        public string Description4 { get; set; }
        public string Description4Bak { get; set; }
        public string Url4 { get; set; }
        public string Url4Bak { get; set; }
        public string Image4 { get; set; }
        public string Image4Bak { get; set; }
        public string Cause { get; set; }
        public DateTime LastUpdateTime { get; set; }
        #endregion

        #region 表格视图（上级名称与报表数据，不入库）
        public string PName { get; set; }
        public EPause PPause { get; set; }
        public string GName { get; set; }
        public EPause GPause { get; set; }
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
        public void SqlSetUrl1(object aValue) { this.Url1 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl1Bak(object aValue) { this.Url1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetImage1(object aValue) { this.Image1 = MyConvert.ToStr(aValue); }
        public void SqlSetImage1Bak(object aValue) { this.Image1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle2(object aValue) { this.Title2 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle2Bak(object aValue) { this.Title2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDescription2(object aValue) { this.Description2 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription2Bak(object aValue) { this.Description2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl2(object aValue) { this.Url2 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl2Bak(object aValue) { this.Url2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetImage2(object aValue) { this.Image2 = MyConvert.ToStr(aValue); }
        public void SqlSetImage2Bak(object aValue) { this.Image2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle3(object aValue) { this.Title3 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle3Bak(object aValue) { this.Title3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDescription3(object aValue) { this.Description3 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription3Bak(object aValue) { this.Description3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl3(object aValue) { this.Url3 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl3Bak(object aValue) { this.Url3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetImage3(object aValue) { this.Image3 = MyConvert.ToStr(aValue); }
        public void SqlSetImage3Bak(object aValue) { this.Image3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetTitle4(object aValue) { this.Title4 = MyConvert.ToStr(aValue); }
        public void SqlSetTitle4Bak(object aValue) { this.Title4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDescription4(object aValue) { this.Description4 = MyConvert.ToStr(aValue); }
        public void SqlSetDescription4Bak(object aValue) { this.Description4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl4(object aValue) { this.Url4 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl4Bak(object aValue) { this.Url4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetImage4(object aValue) { this.Image4 = MyConvert.ToStr(aValue); }
        public void SqlSetImage4Bak(object aValue) { this.Image4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetCause(object aValue) { this.Cause = MyConvert.ToStr(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        #endregion

        /// <summary>
        /// 表格中的选中标记（不是表的列）
        /// </summary>
        public bool ProSelected { get; set; }

        /// <summary>
        /// 取 aSource 的值（表格刷新时更新已显示的行）
        /// </summary>
        public void Copy(MWindows aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
