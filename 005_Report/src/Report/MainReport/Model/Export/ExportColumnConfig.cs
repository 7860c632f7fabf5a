using System.Collections.Generic;

namespace Report.MainReport.Model.Export
{
    /// <summary>
    /// Each list gives the export columns for one report page, in the order they are listed.
    /// Entries are built with nameof on EntityExport members, so renaming a member updates the
    /// list, and deleting one stops the build instead of leaving a stale column name. A new column
    /// must therefore exist as a member of EntityExport before it can be listed here. Most lists
    /// start with AccountName then Total. CompareAccountRpt follows the order in which
    /// AccountReports.GetContentData writes a row (the grid's columns) and places each metric
    /// directly before its _Compare twin, for example Cost then Cost_Compare, so the two ranges'
    /// values sit side by side. Adding a metric to that list means adding both members as a pair to
    /// keep that alternation.
    /// </summary>
    public class ExportColumnConfig
    {
        /// <summary>
        /// 账户页面
        /// </summary>
        public static readonly List<string> AccountRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.IndustryAvgClick),
            nameof(EntityExport.IndustryAvgShowed),
            nameof(EntityExport.Cost),
            nameof(EntityExport.Click),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Filter),
            nameof(EntityExport.LocalWonRatio)
        };

        /// <summary>
        /// 推广单元页面
        /// </summary>
        public static readonly List<string> PlanRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.PlanName),
            nameof(EntityExport.Setting_StartTagForReport),
            nameof(EntityExport.Setting_PeriodForReport),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Filter),
            nameof(EntityExport.LocalWonRatio)
        };

        /// <summary>
        /// 推广组页面
        /// </summary>
        public static readonly List<string> GroupRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.PlanName),
            nameof(EntityExport.GroupName),
            nameof(EntityExport.IndustryAvgClick),
            nameof(EntityExport.IndustryAvgShowed),
            nameof(EntityExport.Setting_StartTagForReport),
            nameof(EntityExport.Setting_PeriodForReport),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Filter),
            nameof(EntityExport.LocalWonRatio),
        };

        /// <summary>
        /// 无效点击
        /// </summary>
        public static readonly List<string> InvalidateRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.推广计划),
            nameof(EntityExport.推广组),
            nameof(EntityExport.关键词_ForCommon),
            nameof(EntityExport.创意_ForCommon),
            nameof(EntityExport.Setting_StartTagForReport),
            nameof(EntityExport.Setting_PeriodForReport)
        };

        /// <summary>
        /// 推广关键词
        /// </summary>
        public static readonly List<string> KeywordRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.推广计划),
            nameof(EntityExport.推广组),
            nameof(EntityExport.关键词_ForCommon),
            nameof(EntityExport.Cost),
            nameof(EntityExport.Click),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Filter),
            nameof(EntityExport.LocalWonRatio),
            nameof(EntityExport.AvgPrice),
            nameof(EntityExport.QualityGrade)
        };

        /// <summary>
        /// 推广创意
        /// </summary>
        public static readonly List<string> CreativeRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.推广计划),
            nameof(EntityExport.推广组),
            nameof(EntityExport.创意标题_ForCommon),
            nameof(EntityExport.Cost),
            nameof(EntityExport.Click),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Filter),
            nameof(EntityExport.LocalWonRatio)
        };

        /// <summary>
        /// 推广子链
        /// </summary>
        public static readonly List<string> SublinkRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.推广计划),
            nameof(EntityExport.推广组),
            nameof(EntityExport.子链标题_ForCommon),
            nameof(EntityExport.Cost),
            nameof(EntityExport.Click),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Filter),
            nameof(EntityExport.LocalWonRatio)
        };

        /// <summary>
        /// 查询词
        /// </summary>
        public static readonly List<string> QuerywordRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.推广计划),
            nameof(EntityExport.推广组),
            nameof(EntityExport.查询词),
            nameof(EntityExport.匹配方式_ForCommon),
            nameof(EntityExport.匹配模式),
            nameof(EntityExport.词类型_ForCommon),
            nameof(EntityExport.Cost),
            nameof(EntityExport.Click),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Filter),
            nameof(EntityExport.LocalWonRatio)
        };

        /// <summary>
        /// 移动推广推荐词
        /// </summary>
        public static readonly List<string> FengwuRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.推广计划),
            nameof(EntityExport.推广组),
            nameof(EntityExport.移动推广推荐词_ForCommon),
            nameof(EntityExport.Cost),
            nameof(EntityExport.Click),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Filter),
            nameof(EntityExport.LocalWonRatio)
        };

        /// <summary>
        /// 账户对比报告
        /// </summary>
        public static readonly List<string> CompareAccountRpt = new List<string>()
        {
            nameof(EntityExport.AccountName),
            nameof(EntityExport.Total),
            nameof(EntityExport.AccountName_Compare),
            nameof(EntityExport.Showed),
            nameof(EntityExport.Showed_Compare),
            nameof(EntityExport.Click),
            nameof(EntityExport.Click_Compare),
            nameof(EntityExport.Filter),
            nameof(EntityExport.Filter_Compare),
            nameof(EntityExport.Cost),
            nameof(EntityExport.Cost_Compare),
            nameof(EntityExport.LocalWonRatio),
            nameof(EntityExport.LocalWonRatio_Compare)
        };
    }

    /// <summary>
    /// Pairs a column key with the header text shown for it. Neither property has a default, so
    /// both stay null until assigned.
    /// </summary>
    public class ExportColumnItem
    {
        /// <summary>
        /// Key of the column, given as a plain string.
        /// </summary>
        public string Column { get; set; }

        /// <summary>
        /// Header text for the column.
        /// </summary>
        public string Title { get; set; }
    }
}
