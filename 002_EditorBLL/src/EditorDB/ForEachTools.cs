using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 团队任务的数据行按块并行处理（每块最多 aBlockSize 个UUID）
    /// </summary>
    public static class ForEachTools
    {
        /// <summary>
        /// 任务关联的数据行按块交给 aBlock（块内为各行的UUID）
        /// </summary>
        public static void TaskKeyList(List<MTaskNewLink> aTaskDatas, int aBlockSize, Action<List<long>> aBlock)
        {
            TaskDefaultTagList(aTaskDatas.Select(aTask => aTask.UUID).ToList(), aBlockSize, aBlock);
        }

        /// <summary>
        /// 所给UUID按块交给 aBlock
        /// </summary>
        public static void TaskDefaultTagList(List<long> aIndexs, int aBlockSize, Action<List<long>> aBlock)
        {
            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, Math.Max(1, aBlockSize)), aBlock);
        }

        /// <summary>
        /// 所给UUID每 EditorConfig.TaskCount 个一块交给 aBlock
        /// </summary>
        public static void SplitTask(this List<long> aIndexs, Action<List<long>> aBlock)
        {
            TaskDefaultTagList(aIndexs, EditorConfig.TaskCount, aBlock);
        }

        /// <summary>
        /// 所给UUID每 _BlockCount 个一块交给 aBlock（命令建在 aConn 上）
        /// </summary>
        public static void ListExecuteNonQuery(this List<long> aIndexs, DbConnection aConn, Action<List<long>> aBlock, int _BlockCount)
        {
            TaskDefaultTagList(aIndexs, _BlockCount, aBlock);
        }
    }

    /// <summary>
    /// 任务的UUID按块并行交给 aBlock；任务取消时为 false
    /// </summary>
    public static class HTask
    {
        public static bool Run(TaskCommand aComm, List<long> aUUIDs, Action<List<long>> aBlock)
        {
            aUUIDs.SplitTask(aBlock);
            return !aComm.IsCancel;
        }
    }
}
