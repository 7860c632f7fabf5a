namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 报告下载记录：表名与列名
    /// </summary>
    public static class JW_LogRpt
    {
        public const string TableName = "JW_LogRpt";

        public const string ReportDate = "ReportDate";
        public const string Status = "Status";
    }
}
