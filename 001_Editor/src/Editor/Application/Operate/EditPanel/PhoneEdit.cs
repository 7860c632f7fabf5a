using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 电话页的编辑栏：电话号码、暂停
    /// </summary>
    public class PhoneEdit : TextPauseEdit
    {
        public PhoneEdit()
            : base("电话号码", "电话暂停")
        {
        }
    }

    /// <summary>
    /// 电话编辑栏的处理
    /// </summary>
    public class PhoneEditHelper : TextPauseEditHelper
    {
        public PhoneEditHelper(PhoneEdit aControl)
            : base(aControl, new PhoneEditWork())
        {
        }
    }

    /// <summary>
    /// 电话的编辑（非界面）：BPhone.EditNum、EditPause
    /// </summary>
    public class PhoneEditWork : TextPauseEditWork
    {
        public override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            MPhone _Row = BPhone.GetList(aKey, new List<long>() { aUUID }).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Num, Pause = _Row.Pause };
        }

        public override bool EditText(TaskCommand aComm, List<long> aSelected, string aText)
        {
            return BPhone.EditNum(aComm, aComm.Key, aSelected, aText);
        }

        public override bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return BPhone.EditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
