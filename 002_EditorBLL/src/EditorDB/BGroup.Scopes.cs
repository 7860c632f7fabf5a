using System.Collections.Concurrent;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 单元批量任务（BGroup.11 至 BGroup.17 中按任务拆出的嵌套类）共用的状态：这些类的另一半，片段里没有
    /// </summary>
    public partial class BGroup
    {
        /// <summary>
        /// 一次恢复任务的参数
        /// </summary>
        private sealed class RestoreScopeContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public DBHelper _DBHelper;
            public GridIndexFactory _GridAgent;
            public TreeNodeFactory _TreeAgent;
            public TreeEditStatusFactory _TreeStatus;
            public bool _aRestoreSubset;
        }

        /// <summary>
        /// 恢复任务：参数、读取的列、结果与进度
        /// </summary>
        private sealed partial class GroupRestoreScope
        {
            public RestoreScopeContext Context;
            public SqlColumn[] _SelectColumns;
            public bool _TaskResult = true;
            public ConcurrentDictionary<long, long> _ParentDic = new ConcurrentDictionary<long, long>();
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
        }
    }
}
