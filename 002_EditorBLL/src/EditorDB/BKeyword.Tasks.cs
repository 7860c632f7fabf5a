using System.Collections.Concurrent;
using System.Collections.Generic;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// BKeyword.InsertRestoreRepeatRows 中按单元新增关键词的任务类（GroupInsertScope 的外层）的字段
    /// </summary>
    public partial class BKeyword
    {
        private sealed class AddContext
        {
            public TaskCommand aComm;
            public DBKey aKey;
            public MKeyword aData;
            public List<string> aWords;
            public GridIndexFactory _GridAgent;
            public TreeEditStatusFactory _TreeStatus;
        }

        private sealed class AddTask
        {
            public bool _TaskResult;
            public ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public AddContext Context;
        }
    }
}
