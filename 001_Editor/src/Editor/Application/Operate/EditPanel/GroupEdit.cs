using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 组页的编辑栏：名字、出价、暂停
    /// </summary>
    public class GroupEdit : ObjectEdit
    {
        public GroupEdit()
            : base("名字", "出价", "组暂停")
        {
        }
    }

    /// <summary>
    /// 组编辑栏的处理
    /// </summary>
    public class GroupEditHelper : ObjectEditHelper
    {
        public GroupEditHelper(GroupEdit aControl)
            : base(aControl, new GroupEditWork())
        {
        }
    }

    /// <summary>
    /// 组的编辑（非界面）：BGroup.EditName、EditPrice、EditPause
    /// </summary>
    public class GroupEditWork : ObjectEditWork
    {
        public override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            MGroup _Group = BGroup.GetList(aKey, new List<long>() { aUUID }).FirstOrDefault();
            return _Group == null ? null : new ObjectEditValues() { Name = _Group.Name, Number = _Group.Price, Pause = _Group.Pause };
        }

        public override bool EditName(TaskCommand aComm, List<long> aSelected, string aName)
        {
            return BGroup.EditName(aComm, aComm.Key, aSelected, aName);
        }

        protected override bool EditNumber(TaskCommand aComm, List<long> aSelected, double aValue)
        {
            return BGroup.EditPrice(aComm, aComm.Key, aSelected, aValue);
        }

        public override bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return BGroup.EditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
