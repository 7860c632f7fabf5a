using System;
using System.Threading;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 新记录的 UUID：从启动时刻的 Ticks 起逐个加一，同一进程内不重复，重启后仍比先前的大
    /// </summary>
    public static class GuidFactory
    {
        private static long _Last = DateTime.UtcNow.Ticks;

        public static long GetGuid(DBKey aKey)
        {
            return Interlocked.Increment(ref _Last);
        }

        /// <summary>
        /// 操作日志库的新 UUID（与 GetGuid 同一序列）
        /// </summary>
        public static long GetEditorLogGuid(DBKey aKey)
        {
            return Interlocked.Increment(ref _Last);
        }
    }
}
