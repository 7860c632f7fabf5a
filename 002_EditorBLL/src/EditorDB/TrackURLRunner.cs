using System;
using System.Collections.Generic;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 追踪URL的逐行建链任务（各 B 类 TrackURLByRow 所用）：一个事务，取消或失败时回滚
    /// </summary>
    internal static class TrackURLRunner
    {
        /// <summary>
        /// aWorker 以事务、树状态与结果建好本对象的逐行任务，返回处理一批 UUID 并告知任务是否仍成功的调用；
        /// UUID 按 EditorConfig.TaskCount 分批依次处理（各行先后把自己的链接写进共用模板的 URLString，不能并行）
        /// </summary>
        public static AdvEditResult Run(TaskCommand aComm, DBKey aKey, List<long> aUUIDs, Func<DBHelper, TreeEditStatusFactory, AdvEditResult, Func<List<long>, bool>> aWorker)
        {
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            TreeEditStatusFactory _TreeStatus = new TreeEditStatusFactory(aKey);
            AdvEditResult _EditResult = new AdvEditResult();
            try
            {
                Func<List<long>, bool> _Batch = aWorker(_DBHelper, _TreeStatus, _EditResult);
                bool _TaskResult = true;
                foreach (List<long> _Ids in TaskSplitHelper<long>.SplitCollectionsByPer(aUUIDs, EditorConfig.TaskCount))
                {
                    _TaskResult = _Batch(_Ids);
                }
                _EditResult.Result = _TaskResult && !aComm.IsCancel;
                if (_EditResult.Result)
                {
                    _DBHelper.Commit();
                    _TreeStatus.Commit();
                }
                else
                {
                    _DBHelper.Rollback();
                }
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                ServiceLocator.GetLogParent().Print.Error(ex);
                _EditResult.Result = false;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
            return _EditResult;
        }

        /// <summary>
        /// 写回的列：所给的修改时间、标记与本地状态列，加上模板所改的列
        /// </summary>
        public static List<string> Columns(MConditionTemplate aTemplate, params string[] aFixed)
        {
            List<string> _Columns = new List<string>(aFixed);
            if (aTemplate.URLModel.Coloums != null)
            {
                _Columns.AddRange(aTemplate.URLModel.Coloums);
            }
            return _Columns;
        }
    }
}
