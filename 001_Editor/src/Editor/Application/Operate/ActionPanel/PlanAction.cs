using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 计划页的操作栏
    /// </summary>
    public class PlanAction : ObjectAction
    {
    }

    /// <summary>
    /// 计划操作栏的处理
    /// </summary>
    public class PlanActionHelper : ObjectActionHelper
    {
        public PlanActionHelper(PlanAction aControl)
            : base(aControl, new PlanActionWork())
        {
        }
    }

    /// <summary>
    /// 计划的操作（非界面）：计划粘贴到账户下
    /// </summary>
    public class PlanActionWork : ObjectActionWork
    {
        public override EDataType DataType
        {
            get { return EDataType.Plan; }
        }

        public override bool Paste(TaskCommand aComm, List<long> aSelected)
        {
            CopyCutPasteModel _Data = this.TakeClipboard();
            return _Data != null && BPlan.Paste(aComm, aComm.Key, _Data);
        }

        public override bool Add(TaskCommand aComm, List<long> aSelected)
        {
            MPlan _Plan = new MPlan();
            BPlan.SetAddDefault(aComm.Key, _Plan);
            return BPlan.Add(aComm, aComm.Key, _Plan);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return BPlan.Delete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return BPlan.DeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return BPlan.Restore(aComm, aComm.Key, aSelected, false);
        }
    }
}
