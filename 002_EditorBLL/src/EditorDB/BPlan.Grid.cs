using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 业务类：计划表格的载入（编辑器的计划表格 CenterPlanHelper 调用）
    /// </summary>
    public partial class BPlan
    {
        /// <summary>
        /// 表格视图(指定列表)载入数据：按 aUUIDs 的顺序；有报表时带报表数据
        /// </summary>
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            try
            {
                List<MPlan> _Plans = aRecordReportFilter != null && aRecordReportFilter.IsShowReport
                    ? GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns)
                    : GetListUnion(aKey, aUUIDs, aColumns);
                Dictionary<long, int> _Positions = new Dictionary<long, int>();
                for (int i = 0; i < aUUIDs.Count; i++)
                {
                    _Positions[aUUIDs[i]] = i;
                }
                return (_Plans ?? new List<MPlan>()).OrderBy(aPlan => _Positions[aPlan.UUID]).Cast<object>().ToList();
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return new List<object>();
            }
        }

        /// <summary>
        /// 表格视图获取序号选择条件（只取索引列）
        /// </summary>
        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            try
            {
                DBHelper _Helper = new DBHelper(aKey);
                return aRecordReportFilter != null && aRecordReportFilter.IsShowReport
                    ? PlanDal.GetSelectFullCommand(_Helper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, aIndexColumn)
                    : PlanDal.GetSelectUnionCommand(_Helper.Conn, aWheres, aSorts, null, aIndexColumn);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
    }
}
