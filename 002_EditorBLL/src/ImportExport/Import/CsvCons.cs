using Editor.Domain.EditorDB;

namespace Editor.BLL.ImportExport.Import
{
    /// <summary>
    /// 百度 CSV 导入的列键：导入列表（ImportColumnSource.BaiduColumn）登记的列名，即表的列名（改写已有对象时按它更新）
    /// </summary>
    public static class CsvCons
    {
        public const string Status_推广状态 = JW_Plan.Pause;
        public const string Status_日预算 = JW_Plan.Budget;
        public const string Status_移动出价比例 = JW_Plan.PriceRatio;
        public const string Status_投放地域 = JW_Plan.Regions;
        public const string Status_投放时段 = JW_Plan.Schedule;
        public const string Status_计划否定关键词 = JW_Plan.Negative;
        public const string Status_计划精确否定关键词 = JW_Plan.ExactNegative;
        public const string Status_开始日期 = JW_Plan.StartDate;
        public const string Status_结束日期 = JW_Plan.EndDate;
        public const string Status_默认出价 = JW_Group.Price;
        public const string Status_关键词 = JW_Keyword.Word;
        public const string Status_匹配方式 = JW_Keyword.MatchType;
        public const string Status_点击URL = JW_Keyword.VisitUrl;
        public const string Status_移动点击URL = JW_Keyword.MobileVisitUrl;
        public const string Status_创意标题 = JW_Idea.Title;
        public const string Status_推广描述1 = JW_Idea.Desc1;
        public const string Status_推广描述2 = JW_Idea.Desc2;
        public const string Status_展现URL = JW_Idea.ShowUrl;
        public const string Status_移动访问URL = JW_Idea.MobileShowUrl;
    }
}
