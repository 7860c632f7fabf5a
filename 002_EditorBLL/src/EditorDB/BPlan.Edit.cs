using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Bootstrap2;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 计划的本地编辑（BPlan.5–9）所用的按 UUID 修改
    /// </summary>
    public partial class BPlan
    {
        /// <summary>
        /// 按UUID修改一行的若干列，返回影响行数
        /// </summary>
        public static int Update(DbConnection aConn, long aIndex, SqlUpdateGroup aUpdate)
        {
            List<SqlWhere> _Wheres = new List<SqlWhere> { PlanDal.GetWhereEqual(ESqlConnectionSign.And, JW_Plan.UUID, aIndex) };
            DbCommand _Comm = PlanDal.GetUpdateCommand(aConn, _Wheres, aUpdate.Column);
            for (int i = 0; i < aUpdate.Column.Length; i++)
            {
                PlanDal.SetParameter(_Comm, aUpdate.Column[i], aUpdate.Value[i]);
            }
            return PlanDal.ExecuteNonQuery(_Comm);
        }

        /// <summary>
        /// 重复性检测
        /// </summary>
        /// <param name="aConn"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn)
        {
            try
            {
                if (Domain.Config.EditorConfig.IgnoreValidate == 1)
                {
                    return;
                }
                // The duplicate check is done entirely by the command PlanDal builds; this method
                // only runs it and ignores the affected-row count.
                DbCommand command = PlanDal.GetRepeatValidCommand(aConn);
                PlanDal.ExecuteNonQuery(command);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
