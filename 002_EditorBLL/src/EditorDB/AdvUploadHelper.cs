using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 高级编辑的分批处理：一张表按计划、单元或整表取出行的UUID，分批（EditorConfig.TaskCount 一批）在一个事务中处理
    /// </summary>
    public static class AdvUploadHelper
    {
        /// <summary>
        /// 要处理的行数：整表（aWholeProject）或计划 aPlanUUID 下的行
        /// </summary>
        public static int GetTaskTotalCount(DBKey aKey, string aTable, long aPlanUUID, bool aWholeProject = true)
        {
            return GetUUIDs(aKey, aTable, aWholeProject ? null : JW_Sublink.PlanUUID, aPlanUUID).Count;
        }

        /// <summary>
        /// 要处理的行数：单元 aGroupUUID 下的行
        /// </summary>
        public static int GetTaskTotalCountByGroup(DBKey aKey, string aTable, long aGroupUUID)
        {
            return GetUUIDs(aKey, aTable, JW_Sublink.GroupUUID, aGroupUUID).Count;
        }

        /// <summary>
        /// 按计划（aByPlan）或整表分批处理各行
        /// </summary>
        public static MyTask EachTask(bool aByPlan, DBKey aKey, bool aParallel, string aTable, long aPlanUUID, Action<List<long>> aAction)
        {
            return Each(aKey, aParallel, GetUUIDs(aKey, aTable, aByPlan ? JW_Sublink.PlanUUID : null, aPlanUUID), aAction);
        }

        /// <summary>
        /// 分批处理一个单元下的各行
        /// </summary>
        public static MyTask EachTaskByGroup(bool aParallel, DBKey aKey, long aGroupUUID, string aTable, Action<List<long>> aAction)
        {
            return Each(aKey, aParallel, GetUUIDs(aKey, aTable, JW_Sublink.GroupUUID, aGroupUUID), aAction);
        }

        /// <summary>
        /// 查询所给各列
        /// </summary>
        public static SqlColumn[] GetSelectColumns(params string[] aColumns)
        {
            return aColumns.Distinct().Select(c => new SqlColumn(c)).ToArray();
        }

        /// <summary>
        /// 计划有了新的行：记下计划的修改时间
        /// </summary>
        public static void UpdatePlanStatus(DBKey aKey, long aPlanUUID, DateTime aUpdateTime)
        {
            BPlan.Update(new DBHelper(aKey).Conn, aPlanUUID, aUpdateTime, JW_Plan.LastUpdateTime);
        }

        /// <summary>
        /// 取得写锁，在一个事务中逐批（或并行）调用 aAction；异常时回滚，结果带出异常
        /// </summary>
        private static MyTask Each(DBKey aKey, bool aParallel, List<long> aUUIDs, Action<List<long>> aAction)
        {
            MyTask _Task = new MyTask();
            DBHelper _DBHelper = new DBHelper(aKey);
            _DBHelper.BeginTransaction();
            try
            {
                List<List<long>> _Batches = TaskSplitHelper<long>.SplitCollectionsByPer(aUUIDs, EditorConfig.TaskCount);
                if (aParallel)
                {
                    Parallel.ForEach(_Batches, aAction);
                }
                else
                {
                    _Batches.ForEach(aAction);
                }
                _DBHelper.Commit();
                _Task.Result.IsSucceed = true;
            }
            catch (Exception ex)
            {
                _DBHelper.Rollback();
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                _Task.Result.Exp = ex;
            }
            finally
            {
                _DBHelper.ReleaseWriter();
            }
            return _Task;
        }

        /// <summary>
        /// 表中各行（aColumn 为空时整表，否则该列等于 aValue 的行）的UUID
        /// </summary>
        private static List<long> GetUUIDs(DBKey aKey, string aTable, string aColumn, long aValue)
        {
            List<long> _UUIDs = new List<long>();
            using (DbCommand _Comm = new DBHelper(aKey).Conn.CreateCommand())
            {
                _Comm.CommandText = "SELECT \"UUID\" FROM \"" + aTable + "\"" + (aColumn == null ? "" : " WHERE \"" + aColumn + "\" = @Value");
                DbParameter _Param = _Comm.CreateParameter();
                _Param.ParameterName = "@Value";
                _Param.Value = aValue;
                _Comm.Parameters.Add(_Param);
                using (DbDataReader _Reader = _Comm.ExecuteReader())
                {
                    while (_Reader.Read())
                    {
                        _UUIDs.Add(_Reader.GetInt64(0));
                    }
                }
            }
            return _UUIDs;
        }
    }
}
