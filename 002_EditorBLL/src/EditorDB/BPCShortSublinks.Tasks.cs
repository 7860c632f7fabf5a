using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// 团队任务每块处理的行数
        /// </summary>
        private readonly int _BlockSize = EditorConfig.TaskCount;
    }
}
