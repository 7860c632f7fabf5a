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
    }
}
