using System;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.ImportExport.Export
{
    /// <summary>
    /// 导出帮助类：关键词、创意的文本（列键为表的列名、上级名称 PName/GName 与统计列 Total*）
    /// </summary>
    public partial class ExportHelper
    {
        #region 获取关键词文本
        /// <summary>
        /// 获取关键词文本
        /// </summary>
        /// <param name="aKey">数据库唯一标识</param>
        /// <param name="aData">关键词</param>
        /// <param name="aColumn">字段名</param>
        public string Keyword_GetText(DBKey aKey, MKeyword aData, string aColumn)
        {
            try
            {
                if (aData == null) return "";
                switch (aColumn)
                {
                    case "ID":
                        return aData.ID.ToString();
                    case "PName":
                        return aData.PName;
                    case "GName":
                        return aData.GName;
                    case "Word":
                        return aData.Word;
                    case "OnlineStatus":
                        return GetOnlineStatus(aData.OnlineStatus);
                    case "Pause":
                        return GetPause(aData.Pause);
                    case "Price":
                        return aData.Price.ToString("f2");
                    case "MatchType":
                        return GetMatchType(aData.MatchType);
                    case "VisitUrl":
                        return aData.VisitUrl;
                    case "MobileVisitUrl":
                        return aData.MobileVisitUrl;
                    case "TotalAvgPosition":
                        return aData.RAvgPosition.ToString("f2");
                    case "TotalMobileAvgPosition":
                        return aData.RMobileAvgPosition.ToString("f2");
                }
                return ReportToText(aColumn, aData.RCost, aData.RClick, aData.RImpression, aData.RCpc, aData.RCtr);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region 获取创意文本
        /// <summary>
        /// 获取创意文本
        /// </summary>
        /// <param name="aKey">数据库唯一标识</param>
        /// <param name="aData">创意</param>
        /// <param name="aColumn">字段名</param>
        public string Idea_GetText(DBKey aKey, MIdea aData, string aColumn)
        {
            try
            {
                if (aData == null) return "";
                switch (aColumn)
                {
                    case "ID":
                        return aData.ID.ToString();
                    case "PName":
                        return aData.PName;
                    case "GName":
                        return aData.GName;
                    case "Title":
                        return aData.Title;
                    case "Desc1":
                        return aData.Desc1;
                    case "Desc2":
                        return aData.Desc2;
                    case "VisitUrl":
                        return aData.VisitUrl;
                    case "ShowUrl":
                        return aData.ShowUrl;
                    case "MobileVisitUrl":
                        return aData.MobileVisitUrl;
                    case "MobileShowUrl":
                        return aData.MobileShowUrl;
                    case "OnlineStatus":
                        return GetOnlineStatus(aData.OnlineStatus);
                    case "Pause":
                        return GetPause(aData.Pause);
                }
                return ReportToText(aColumn, aData.RCost, aData.RClick, aData.RImpression, aData.RCpc, aData.RCtr);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region 统计列文本
        /// <summary>
        /// 统计列（消费、点击、展示、点击价格、点击率）的文本，写法同计划、单元；其余列键为空文本
        /// </summary>
        private string ReportToText(string aColumn, double aCost, long aClick, long aImpression, double aCpc, double aCtr)
        {
            switch (aColumn)
            {
                case "TotalExpense":
                    return aCost.ToString("f2");
                case "TotalClick":
                    return aClick.ToString();
                case "TotalImpression":
                    return aImpression.ToString("f2");
                case "TotalCPC":
                    return aCpc.ToString("f2");
                case "TotalCTR":
                    if (aCtr == 0) return "0";
                    var tmpTotalCTR = aCtr / Pro.Common.MyTools.CtrMultiples * 100;
                    if (tmpTotalCTR < 0.01) return "<0.01";
                    tmpTotalCTR = Pro.Common.MyConvert.ToDouble(tmpTotalCTR.ToString("f2"));
                    if (tmpTotalCTR > 100) tmpTotalCTR = 100;
                    return tmpTotalCTR + "%";
            }
            return "";
        }
        #endregion
    }
}
