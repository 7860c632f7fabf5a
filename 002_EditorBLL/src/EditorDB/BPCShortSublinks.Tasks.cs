using System.Linq;
using Editor.Domain.SQL.Model;
using Editor.Domain.EditorDB;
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

        /// <summary>
        /// 模板只改链接列：这些列的本地状态随重新校验替换（BPCShortSublinks.TemplateTrackByRow）
        /// </summary>
        private static readonly System.Collections.Generic.List<string> UrlColumns = new System.Collections.Generic.List<string>()
        {
            JW_PCShortSublinks.Url1, JW_PCShortSublinks.Url2, JW_PCShortSublinks.Url3, JW_PCShortSublinks.Url4, JW_PCShortSublinks.Url5,
            JW_PCShortSublinks.Url6, JW_PCShortSublinks.Url7, JW_PCShortSublinks.Url8, JW_PCShortSublinks.Url9, JW_PCShortSublinks.Url10
        };

        /// <summary>
        /// 成批插入关键词的输入（BPCShortSublinks.WordBatchJobs 的 WordInsertJob 所用）
        /// </summary>
        private sealed class WordInsertContext
        {
            public Editor.Domain.Common.TaskCommand aComm;
            public Factory.DBHelper _DBHelper;
            public Editor.Domain.Common.WordInsertEditModel aData;
            public Editor.Domain.Common.DBKey aKey;
            public Factory.GridIndexFactory _GridAgent;
            public Factory.TreeEditStatusFactory _TreeStatus;
            public Editor.Domain.Common.AdvEditResult _EditResult;
        }

        /// <summary>
        /// WordInsertJob 的另一半：任务状态与输入
        /// </summary>
        private sealed partial class WordInsertJob
        {
            public bool _TaskResult;
            public System.Collections.Generic.List<string> _UpdateColumns;
            public int _TaskCurrentCount;
            public int _TaskTotalCount;
            public bool _NeedRepeat;
            public System.DateTime _UpdateTime;
            public System.Collections.Concurrent.ConcurrentDictionary<long, long> _ParentDic;
            public WordInsertContext Context;
        }
    }
}
