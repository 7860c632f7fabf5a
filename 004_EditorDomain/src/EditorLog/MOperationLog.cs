using Editor.Domain.CommEnum;

namespace Editor.Domain.EditorLog
{
    /// <summary>
    /// 操作日志（表 JW_OperationLog 的一行）
    /// </summary>
    public class MOperationLog
    {
        public long UUID { get; set; }

        /// <summary>
        /// 操作内容
        /// </summary>
        public string LogData { get; set; }

        /// <summary>
        /// 功能
        /// </summary>
        public EFunctionType Function { get; set; }

        /// <summary>
        /// 账户名
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        /// 取 aSource 的值（表格刷新时更新已显示的行）
        /// </summary>
        public void Copy(MOperationLog aSource)
        {
            this.UUID = aSource.UUID;
            this.LogData = aSource.LogData;
            this.Function = aSource.Function;
            this.AccountName = aSource.AccountName;
        }
    }
}
