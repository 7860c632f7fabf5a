using Editor.BLL.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 子链页的编辑栏：描述、暂停
    /// </summary>
    public class SublinkEdit : ObjectEdit
    {
        public SublinkEdit()
            : base("描述", null, "子链暂停")
        {
        }
    }

    /// <summary>
    /// 子链编辑栏的处理
    /// </summary>
    public class SublinkEditHelper : ObjectEditHelper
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
        public SublinkEditWork()
            : base(ReadRow, BSublink.EditDesc, BSublink.EditPause)
        {
        }

        private static ObjectEditValues ReadRow(DBKey aKey, long aUUID)
        {
            MSublink _Row = (BSublink.GetList(aKey, new List<long>() { aUUID }) ?? new List<MSublink>()).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Desc, Pause = _Row.Pause };
        }
    }
}
