namespace Report.MainReport.Model.Export
{
    /// <summary>
    /// 导出报告的一行（ExportColumnConfig 按成员名列出各页面导出的列；_Compare 为对比账户的同一指标）
    /// </summary>
    public class EntityExport
    {
        public string AccountName { get; set; }

        public string AccountName_Compare { get; set; }

        public string Total { get; set; }

        public string PlanName { get; set; }

        public string GroupName { get; set; }

        public string QualityGrade { get; set; }

        public string Setting_PeriodForReport { get; set; }

        public string Setting_StartTagForReport { get; set; }

        public double Cost { get; set; }

        public double Cost_Compare { get; set; }

        public double AvgPrice { get; set; }

        public long Click { get; set; }

        public long Click_Compare { get; set; }

        public long Showed { get; set; }

        public long Showed_Compare { get; set; }

        public long Filter { get; set; }

        public long Filter_Compare { get; set; }

        public double IndustryAvgClick { get; set; }

        public double IndustryAvgShowed { get; set; }

        public double LocalWonRatio { get; set; }

        public double LocalWonRatio_Compare { get; set; }

        public string 推广计划 { get; set; }

        public string 推广组 { get; set; }

        public string 关键词_ForCommon { get; set; }

        public string 创意_ForCommon { get; set; }

        public string 创意标题_ForCommon { get; set; }

        public string 子链标题_ForCommon { get; set; }

        public string 查询词 { get; set; }

        public string 匹配方式_ForCommon { get; set; }

        public string 匹配模式 { get; set; }

        public string 移动推广推荐词_ForCommon { get; set; }

        public string 词类型_ForCommon { get; set; }
    }
}
