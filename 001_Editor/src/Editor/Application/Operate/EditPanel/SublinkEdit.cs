using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 子链页的编辑栏：描述、暂停
    /// </summary>
    public class SublinkEdit : TextPauseEdit
    {
        public SublinkEdit()
            : base("描述", "子链暂停")
        {
        }
    }

    /// <summary>
    /// 子链编辑栏的处理
    /// </summary>
    public class SublinkEditHelper : TextPauseEditHelper
    {
        public SublinkEditHelper(SublinkEdit aControl)
            : base(aControl, new SublinkEditWork())
        {
        }
    }

    /// <summary>
    /// 子链的编辑（非界面）：BSublink.EditDesc、EditPause
    /// </summary>
    public class SublinkEditWork : TextPauseEditWork
    {
        public override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            MSublink _Row = BSublink.GetList(aKey, new List<long>() { aUUID }).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Desc, Pause = _Row.Pause };
        }

        public override bool EditText(TaskCommand aComm, List<long> aSelected, string aText)
        {
            return BSublink.EditDesc(aComm, aComm.Key, aSelected, aText);
        }

        public override bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return BSublink.EditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
