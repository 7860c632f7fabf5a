using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// BLinks.SyncJobs 的批量通用文字任务（LinkSyncJob）的共享状态，以及各任务清理旧校验状态所用的列匹配
    /// </summary>
    public partial class BLinks
    {
        private sealed partial class LinkSyncJob
        {
            public bool _TaskResult;

            public List<string> _UpdateColumns;

            public int _TaskCurrentCount;

            public int _TaskTotalCount;

            public bool _NeedRepeat;

            public DateTime _UpdateTime;

            public ConcurrentDictionary<long, long> _ParentDic;

            public LinkTaskContext Context;
        }

        /// <summary>
        /// 新校验结果写入前去掉的旧状态：链接的校验结果记在 Text1 列（见 ToValid）
        /// </summary>
        private sealed class ColumnMatchers
        {
            public static readonly ColumnMatchers Default = new ColumnMatchers();

            private static bool IsValidColumn(LocalStatusModel aStatus) { return aStatus.ColumnName == JW_Links.Text1; }

            internal bool MatchesColumn3(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn4(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn5(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn6(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn7(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn8(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn9(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn10(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn11(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn12(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn13(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
            internal bool MatchesColumn14(LocalStatusModel aStatus) { return IsValidColumn(aStatus); }
        }
    }
}
