namespace Editor.Domain.Common
{
    /// <summary>
    /// 后台任务的控制：取消标记与进度提示
    /// </summary>
    public class TaskCommand
    {
        /// <summary>
        /// 是否已取消
        /// </summary>
        public bool IsCancel { get; set; }

        /// <summary>
        /// 进度提示文字
        /// </summary>
        public string TaskTips { get; set; }

        /// <summary>
        /// 进度通知（任务、当前数、总数、附带消息）
        /// </summary>
        public event System.Action<TaskCommand, double, double, object> ReportValueEvent;

        /// <summary>
        /// 报告进度
        /// </summary>
        public void ReportValue(double aValue, double aTotal, object aMessage)
        {
            this.ReportValueEvent?.Invoke(this, aValue, aTotal, aMessage);
        }
    }
}
