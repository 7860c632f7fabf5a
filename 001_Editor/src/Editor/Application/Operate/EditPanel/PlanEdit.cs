using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 计划页的编辑栏：计划名称、预算、暂停
    /// </summary>
    public class PlanEdit : ObjectEdit
    {
        public PlanEdit()
            : base("计划名称", "预算", "暂停")
        {
        }
    }

    /// <summary>
    /// 计划编辑栏的处理
    /// </summary>
    public class PlanEditHelper : ObjectEditHelper
    {
        public PlanEditHelper(PlanEdit aControl)
            : base(aControl, new PlanEditWork())
        {
        }
    }

    /// <summary>
    /// 计划的编辑（非界面）：BPlan.EditName、EditBudget、EditPause
    /// </summary>
    public class PlanEditWork : ObjectEditWork
    {
        public override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            MPlan _Plan = BPlan.GetList(aKey, new List<long>() { aUUID }).FirstOrDefault();
            return _Plan == null ? null : new ObjectEditValues() { Name = _Plan.Name, Number = _Plan.Budget, Pause = _Plan.Pause };
        }

        public override bool EditName(TaskCommand aComm, List<long> aSelected, string aName)
        {
            return BPlan.EditName(aComm, aComm.Key, aSelected, aName);
        }

        protected override bool EditNumber(TaskCommand aComm, List<long> aSelected, double aValue)
        {
            return BPlan.EditBudget(aComm, aComm.Key, aSelected, aValue);
        }

        public override bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return BPlan.EditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
