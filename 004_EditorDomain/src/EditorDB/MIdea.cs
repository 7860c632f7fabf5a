using System;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 创意（表 JW_Idea 的一行）
    /// </summary>
    public class MIdea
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
        public long GroupUUID { get; set; }
        public long GroupID { get; set; }
        public EConflictsStatus ConflictsStatus { get; set; }
        public int RepeatStatus { get; set; }
        public EOnlineStatus OnlineStatus { get; set; }
        public EOnlineStatus MobileOnlineStatus { get; set; }
        public string LocalStatus { get; set; }
        public ETagType Tag { get; set; }
        public ETagType TagBak { get; set; }
        public string Title { get; set; }
        public string TitleBak { get; set; }
        public string Desc1 { get; set; }
        public string Desc1Bak { get; set; }
        public string Desc2 { get; set; }
        public string Desc2Bak { get; set; }
        public string MobileVisitUrl { get; set; }
        public string MobileVisitUrlBak { get; set; }
        public string VisitUrl { get; set; }
        public string VisitUrlBak { get; set; }
        public string MobileShowUrl { get; set; }
        public string MobileShowUrlBak { get; set; }
        public string ShowUrl { get; set; }
        public string ShowUrlBak { get; set; }
        public EPause Pause { get; set; }
        public EPause PauseBak { get; set; }
        public string Repeat { get; set; }
        public string RepeatBak { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public EIsMedical IsMedical { get; set; }
        public EIsMedical IsMedicalBak { get; set; }
        /// <summary>
        /// 修改来源（本地编辑时记为本行的UUID）
        /// </summary>
        public long SrcUUID { get; set; }
        #endregion

        #region 表格视图（上级名称、单元图片与报表数据，不入库）
        public string PName { get; set; }
        public EPause PPause { get; set; }
        public string GName { get; set; }
        public EPause GPause { get; set; }
        public string VImageState { get; set; }
        public string VGroupImages { get; set; }
        public string VGroupPCImages { get; set; }
        public string VGroupMobileImages { get; set; }
        public long RImpression { get; set; }
        public long RClick { get; set; }
        public double RCost { get; set; }
        public double RCpc { get; set; }
        public double RCtr { get; set; }

        /// <summary>
        /// 读库后设置表格显示值（本模型没有另外派生的显示列）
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
        public void SqlSetTitle(object aValue) { this.Title = MyConvert.ToStr(aValue); }
        public void SqlSetTitleBak(object aValue) { this.TitleBak = MyConvert.ToStr(aValue); }
        public void SqlSetDesc1(object aValue) { this.Desc1 = MyConvert.ToStr(aValue); }
        public void SqlSetDesc1Bak(object aValue) { this.Desc1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDesc2(object aValue) { this.Desc2 = MyConvert.ToStr(aValue); }
        public void SqlSetDesc2Bak(object aValue) { this.Desc2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetMobileVisitUrl(object aValue) { this.MobileVisitUrl = MyConvert.ToStr(aValue); }
        public void SqlSetMobileVisitUrlBak(object aValue) { this.MobileVisitUrlBak = MyConvert.ToStr(aValue); }
        public void SqlSetVisitUrl(object aValue) { this.VisitUrl = MyConvert.ToStr(aValue); }
        public void SqlSetVisitUrlBak(object aValue) { this.VisitUrlBak = MyConvert.ToStr(aValue); }
        public void SqlSetMobileShowUrl(object aValue) { this.MobileShowUrl = MyConvert.ToStr(aValue); }
        public void SqlSetMobileShowUrlBak(object aValue) { this.MobileShowUrlBak = MyConvert.ToStr(aValue); }
        public void SqlSetShowUrl(object aValue) { this.ShowUrl = MyConvert.ToStr(aValue); }
        public void SqlSetShowUrlBak(object aValue) { this.ShowUrlBak = MyConvert.ToStr(aValue); }
        public void SqlSetPause(object aValue) { this.Pause = (EPause)MyConvert.ToInt(aValue); }
        public void SqlSetPauseBak(object aValue) { this.PauseBak = (EPause)MyConvert.ToInt(aValue); }
        public void SqlSetRepeat(object aValue) { this.Repeat = MyConvert.ToStr(aValue); }
        public void SqlSetRepeatBak(object aValue) { this.RepeatBak = MyConvert.ToStr(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        public void SqlSetIsMedical(object aValue) { this.IsMedical = (EIsMedical)MyConvert.ToInt(aValue); }
        public void SqlSetIsMedicalBak(object aValue) { this.IsMedicalBak = (EIsMedical)MyConvert.ToInt(aValue); }
        #endregion

        /// <summary>
        /// 表格中的选中标记（不是表的列）
        /// </summary>
        public bool ProSelected { get; set; }

        /// <summary>
        /// 取 aSource 的值（表格刷新时更新已显示的行）
        /// </summary>
        public void Copy(MIdea aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
