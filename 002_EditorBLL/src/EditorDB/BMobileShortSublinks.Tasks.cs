using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        /// <summary>
        /// InactiveSublink 所用的连接（BMobileShortSublinks.PauseDefaultWorkers 的另一半）
        /// </summary>
        private sealed partial class InactiveSublinkContext
        {
            public DbConnection aConn;
        }

        /// <summary>
        /// 按查询条件模板成批修改的输入（BMobileShortSublinks.TemplateTrackByRow 的 TemplateBatchWorker 所用）
        /// </summary>
        private sealed class TemplateBatchContext
        {
            public TaskCommand aComm;
            public DBHelper _DBHelper;
            public MConditionTemplate aTemplate;
            public DBKey aKey;
            public TreeEditStatusFactory _TreeStatus;
            public AdvEditResult _EditResult;
        }

        /// <summary>
        /// TemplateBatchWorker 的任务状态（多块并行共用）
        /// </summary>
        private sealed partial class TemplateBatchWorker
        {
            public bool _TaskResult;
            public List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public DateTime _UpdateTime;
            public TemplateBatchContext Context;
        }

        /// <summary>
        /// 模板只改链接列：这些列的本地状态随重新校验替换
        /// </summary>
        private static class RFieldModel
        {
            public static readonly List<string> RFieldColumns = new List<string>()
            {
                JW_MobileShortSublinks.Url1, JW_MobileShortSublinks.Url2, JW_MobileShortSublinks.Url3, JW_MobileShortSublinks.Url4, JW_MobileShortSublinks.Url5,
                JW_MobileShortSublinks.Url6, JW_MobileShortSublinks.Url7, JW_MobileShortSublinks.Url8, JW_MobileShortSublinks.Url9, JW_MobileShortSublinks.Url10
            };
        }

        /// <summary>
        /// 批量剪切的任务状态（BMobileShortSublinks.MoveCopyEditWorkers 的 MoveGroupScope 所用）
        /// </summary>
        private sealed class MoveGroupTask
        {
            public bool _TaskResult;
            public SqlColumn[] _SelectColumns;
            public string[] _UpdateColumns;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _ParentDic;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public CopyTaskContext Context;
        }

        /// <summary>
        /// MoveGroupScope 的另一半：任务状态与目标分组
        /// </summary>
        private sealed partial class MoveGroupScope
        {
            public MoveGroupTask Task;
            public MGroup _ParentGroup;
        }

        /// <summary>
        /// 复制到其他分组所处理的UUID：任务所选的（TaskCommand.Tasks）
        /// </summary>
        private sealed class TaskUuidResponse
        {
            public TaskUuidResponse(TaskCommand aComm)
            {
                this.DataList = aComm.Tasks;
            }

            public List<long> DataList { get; }

            public bool Result { get { return this.DataList != null; } }
        }
    }
}
