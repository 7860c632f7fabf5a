using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Editor.Domain.Common;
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
    }
}
