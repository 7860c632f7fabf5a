using System.Linq;
using Editor.Domain.SQL.Model;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// 团队任务每块处理的行数
        /// </summary>
        private readonly int _BlockSize = EditorConfig.TaskCount;

        /// <summary>
        /// 所给列名的查询列
        /// </summary>
        private static SqlColumn[] Columns(params string[] aNames)
        {
            return aNames.Select(aName => new SqlColumn(aName)).ToArray();
        }
    }
}
