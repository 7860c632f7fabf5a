using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 组页的操作栏
    /// </summary>
    public class GroupAction : ObjectAction
    {
    }

    /// <summary>
    /// 组操作栏的处理
    /// </summary>
    public class GroupActionHelper : ObjectActionHelper
    {
        public GroupActionHelper(GroupAction aControl)
            : base(aControl, new GroupActionWork())
        {
        }
    }

    /// <summary>
    /// 组的操作（非界面）：新建与粘贴放进选中组所在的计划
    /// </summary>
    public class GroupActionWork : ObjectActionWork
    {
        public override EDataType DataType
        {
            get { return EDataType.Group; }
        }

        /// <summary>
        /// 选中组所在的计划（不重复）
        /// </summary>
        private static List<long> PlansOf(DBKey aKey, List<long> aSelected)
        {
            SqlColumn _PlanUUID = new SqlColumn() { TableName = JW_Group.TableName, ColumnName = JW_Group.PlanUUID };
            return BGroup.GetList(aKey, aSelected, _PlanUUID).Select(aGroup => aGroup.PlanUUID).Distinct().ToList();
        }

        public override bool Paste(TaskCommand aComm, List<long> aSelected)
        {
            CopyCutPasteModel _Data = this.TakeClipboard();
            List<long> _Plans = PlansOf(aComm.Key, aSelected);
            return _Data != null && _Plans.Count > 0 && BGroup.Paste(aComm, aComm.Key, _Plans, _Data);
        }

        public override bool Add(TaskCommand aComm, List<long> aSelected)
        {
            List<long> _Plans = PlansOf(aComm.Key, aSelected);
            if (_Plans.Count == 0)
            {
                return false;
            }
            MGroup _Group = new MGroup();
            BGroup.SetAddDefault(aComm.Key, _Group);
            List<long> _Added;
            return BGroup.Add(aComm, aComm.Key, _Plans, _Group, out _Added);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return BGroup.Delete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return BGroup.DeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return BGroup.Restore(aComm, aComm.Key, aSelected);
        }
    }
}
