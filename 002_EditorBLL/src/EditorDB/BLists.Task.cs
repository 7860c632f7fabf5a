using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.DalInterface.Basic;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 列表的整理任务（BLists.Optimize）：按计划分批取出各行的UUID
    /// </summary>
    public partial class BLists
    {
        /// <summary>
        /// 表中（给出计划时只取该计划下）各行的UUID，按 EditorConfig.TaskCount 分批交给 aAction；读取出错时为假
        /// </summary>
        private static bool LoadIDataByPlanUUID(DbConnection aConn, IBasic aDal, long? aPlanUUID, Action<List<long>> aAction)
        {
            List<long> _UUIDs = new List<long>();
            try
            {
                List<SqlWhere> _Wheres = aPlanUUID.HasValue ? new List<SqlWhere> { aDal.GetWhereEqual(ESqlConnectionSign.And, "PlanUUID", aPlanUUID.Value) } : null;
                using (DbDataReader _Reader = aDal.ExecuteReader(aDal.GetSelectCommand(aConn, _Wheres, null, null, new SqlColumn { ColumnName = "UUID" })))
                {
                    while (_Reader != null && _Reader.Read())
                    {
                        _UUIDs.Add(Convert.ToInt64(_Reader.GetValue(0)));
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
            foreach (List<long> _Batch in TaskSplitHelper<long>.SplitCollectionsByPer(_UUIDs, EditorConfig.TaskCount))
            {
                aAction(_Batch);
            }
            return true;
        }
    }
}
