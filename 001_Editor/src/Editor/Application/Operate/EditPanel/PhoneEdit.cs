using Editor.BLL.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 电话页的编辑栏：电话号码、暂停
    /// </summary>
    public class PhoneEdit : ObjectEdit
    {
        public PhoneEdit()
            : base("电话号码", null, "电话暂停")
        {
        }
    }

    /// <summary>
    /// 电话编辑栏的处理
    /// </summary>
    public class PhoneEditHelper : ObjectEditHelper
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
        public PhoneEditWork()
            : base(ReadRow, BPhone.EditNum, BPhone.EditPause)
        {
        }

        private static ObjectEditValues ReadRow(DBKey aKey, long aUUID)
        {
            MPhone _Row = (BPhone.GetList(aKey, new List<long>() { aUUID }) ?? new List<MPhone>()).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Num, Pause = _Row.Pause };
        }
    }
}
