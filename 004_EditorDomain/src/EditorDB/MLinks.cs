using System;
using System.Collections.Generic;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 链接（表 JW_Links 的一行）
    /// </summary>
    public class MLinks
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
        public string Dece1 { get; set; }
        public string Dece1Bak { get; set; }
        public string Text1 { get; set; }
        public string Text1Bak { get; set; }
        public string Url1 { get; set; }
        public string Url1Bak { get; set; }
        public string Dece2 { get; set; }
        public string Dece2Bak { get; set; }
        public string Text2 { get; set; }
        public string Text2Bak { get; set; }
        public string Url2 { get; set; }
        public string Url2Bak { get; set; }
        public string Dece3 { get; set; }
        public string Dece3Bak { get; set; }
        public string Text3 { get; set; }
        public string Text3Bak { get; set; }
        public string Url3 { get; set; }
        public string Url3Bak { get; set; }
        public string Dece4 { get; set; }
        public string Dece4Bak { get; set; }
        public string Text4 { get; set; }
        public string Text4Bak { get; set; }
        public string Url4 { get; set; }
        public string Url4Bak { get; set; }
        public string Dece5 { get; set; }
        public string Dece5Bak { get; set; }
        public string Text5 { get; set; }
        public string Text5Bak { get; set; }
        public string Url5 { get; set; }
        public string Url5Bak { get; set; }
        public string Dece6 { get; set; }
        public string Dece6Bak { get; set; }
        public string Text6 { get; set; }
        public string Text6Bak { get; set; }
        public string Url6 { get; set; }
        public string Url6Bak { get; set; }
        public string Dece7 { get; set; }
        public string Dece7Bak { get; set; }
        public string Text7 { get; set; }
        public string Text7Bak { get; set; }
        public string Url7 { get; set; }
        public string Url7Bak { get; set; }
        public string Dece8 { get; set; }
        public string Dece8Bak { get; set; }
        public string Text8 { get; set; }
        public string Text8Bak { get; set; }
        public string Url8 { get; set; }
        public string Url8Bak { get; set; }
        public string Dece9 { get; set; }
        public string Dece9Bak { get; set; }
        public string Text9 { get; set; }
        public string Text9Bak { get; set; }
        public string Url9 { get; set; }
        public string Url9Bak { get; set; }
        public string Dece10 { get; set; }
        public string Dece10Bak { get; set; }
        public string Text10 { get; set; }
        public string Text10Bak { get; set; }
        public string Url10 { get; set; }
        public string Url10Bak { get; set; }
        public string Cause { get; set; }
        public DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// 是否为关键词的默认链接（1 是）
        /// </summary>
        public int Default { get; set; }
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
        public void SqlSetDece1(object aValue) { this.Dece1 = MyConvert.ToStr(aValue); }
        public void SqlSetDece1Bak(object aValue) { this.Dece1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText1(object aValue) { this.Text1 = MyConvert.ToStr(aValue); }
        public void SqlSetText1Bak(object aValue) { this.Text1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl1(object aValue) { this.Url1 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl1Bak(object aValue) { this.Url1Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece2(object aValue) { this.Dece2 = MyConvert.ToStr(aValue); }
        public void SqlSetDece2Bak(object aValue) { this.Dece2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText2(object aValue) { this.Text2 = MyConvert.ToStr(aValue); }
        public void SqlSetText2Bak(object aValue) { this.Text2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl2(object aValue) { this.Url2 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl2Bak(object aValue) { this.Url2Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece3(object aValue) { this.Dece3 = MyConvert.ToStr(aValue); }
        public void SqlSetDece3Bak(object aValue) { this.Dece3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText3(object aValue) { this.Text3 = MyConvert.ToStr(aValue); }
        public void SqlSetText3Bak(object aValue) { this.Text3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl3(object aValue) { this.Url3 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl3Bak(object aValue) { this.Url3Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece4(object aValue) { this.Dece4 = MyConvert.ToStr(aValue); }
        public void SqlSetDece4Bak(object aValue) { this.Dece4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText4(object aValue) { this.Text4 = MyConvert.ToStr(aValue); }
        public void SqlSetText4Bak(object aValue) { this.Text4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl4(object aValue) { this.Url4 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl4Bak(object aValue) { this.Url4Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece5(object aValue) { this.Dece5 = MyConvert.ToStr(aValue); }
        public void SqlSetDece5Bak(object aValue) { this.Dece5Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText5(object aValue) { this.Text5 = MyConvert.ToStr(aValue); }
        public void SqlSetText5Bak(object aValue) { this.Text5Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl5(object aValue) { this.Url5 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl5Bak(object aValue) { this.Url5Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece6(object aValue) { this.Dece6 = MyConvert.ToStr(aValue); }
        public void SqlSetDece6Bak(object aValue) { this.Dece6Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText6(object aValue) { this.Text6 = MyConvert.ToStr(aValue); }
        public void SqlSetText6Bak(object aValue) { this.Text6Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl6(object aValue) { this.Url6 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl6Bak(object aValue) { this.Url6Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece7(object aValue) { this.Dece7 = MyConvert.ToStr(aValue); }
        public void SqlSetDece7Bak(object aValue) { this.Dece7Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText7(object aValue) { this.Text7 = MyConvert.ToStr(aValue); }
        public void SqlSetText7Bak(object aValue) { this.Text7Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl7(object aValue) { this.Url7 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl7Bak(object aValue) { this.Url7Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece8(object aValue) { this.Dece8 = MyConvert.ToStr(aValue); }
        public void SqlSetDece8Bak(object aValue) { this.Dece8Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText8(object aValue) { this.Text8 = MyConvert.ToStr(aValue); }
        public void SqlSetText8Bak(object aValue) { this.Text8Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl8(object aValue) { this.Url8 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl8Bak(object aValue) { this.Url8Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece9(object aValue) { this.Dece9 = MyConvert.ToStr(aValue); }
        public void SqlSetDece9Bak(object aValue) { this.Dece9Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText9(object aValue) { this.Text9 = MyConvert.ToStr(aValue); }
        public void SqlSetText9Bak(object aValue) { this.Text9Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl9(object aValue) { this.Url9 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl9Bak(object aValue) { this.Url9Bak = MyConvert.ToStr(aValue); }
        public void SqlSetDece10(object aValue) { this.Dece10 = MyConvert.ToStr(aValue); }
        public void SqlSetDece10Bak(object aValue) { this.Dece10Bak = MyConvert.ToStr(aValue); }
        public void SqlSetText10(object aValue) { this.Text10 = MyConvert.ToStr(aValue); }
        public void SqlSetText10Bak(object aValue) { this.Text10Bak = MyConvert.ToStr(aValue); }
        public void SqlSetUrl10(object aValue) { this.Url10 = MyConvert.ToStr(aValue); }
        public void SqlSetUrl10Bak(object aValue) { this.Url10Bak = MyConvert.ToStr(aValue); }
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
        public void Copy(MLinks aSource)
        {
            Editor.Domain.Common.ModelCopy.CopyProperties(aSource, this);
        }
    }
}
