namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 操作日志表（操作日志数据库）：表名与列名
    /// </summary>
    public static class JW_OperationLog
    {
        public const string TableName = "JW_OperationLog";

        public const string UUID = "UUID";
        public const string LogData = "LogData";
        public const string Function = "Function";
        public const string AccountName = "AccountName";
    }
}
