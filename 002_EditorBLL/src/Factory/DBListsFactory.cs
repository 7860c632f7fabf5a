using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Editor.Domain.Common;
using Editor.Domain.Config;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 列表的批量任务：任务的各行（TaskCommand.Tasks）按 EditorConfig.TaskCount 分批，并行交给回调（BLists.Pause 调用）
    /// </summary>
    public class DBListsFactory
    {
        private readonly DBHelper _DBHelper;

        public DBListsFactory(DBHelper aDBHelper)
        {
            this._DBHelper = aDBHelper;
        }

        /// <summary>
        /// 各批交给 aTask；任务没有行时不做事
        /// </summary>
        public void Update(TaskCommand aComm, Action<List<long>> aTask)
        {
            if (aComm.Tasks == null || aComm.Tasks.Count == 0 || this._DBHelper.Conn == null)
            {
                return;
            }
            Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aComm.Tasks, EditorConfig.TaskCount), aTask);
        }
    }
}
