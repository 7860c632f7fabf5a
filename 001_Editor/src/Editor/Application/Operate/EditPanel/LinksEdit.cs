using Editor.BLL.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 长子链页的编辑栏：描述1、暂停
    /// </summary>
    public class LinksEdit : ObjectEdit
    {
        public LinksEdit()
            : base("描述1", null, "长子链暂停")
        {
        }
    }

    /// <summary>
    /// 长子链编辑栏的处理
    /// </summary>
    public class LinksEditHelper : ObjectEditHelper
    {
        public LinksEditHelper(LinksEdit aControl)
            : base(aControl, new LinksEditWork())
        {
        }
    }

    /// <summary>
    /// 长子链的编辑（非界面）：BLinks.EditDefault、EditPause
    /// </summary>
    public class LinksEditWork : TextPauseEditWork
    {
        public LinksEditWork()
            : base(ReadRow, (aComm, aKey, aSelected, aText) => BLinks.EditDefault(aComm, aKey, aSelected, aText, JW_Links.Dece1), BLinks.EditPause)
        {
        }

        private static ObjectEditValues ReadRow(DBKey aKey, long aUUID)
        {
            MLinks _Row = (BLinks.GetList(aKey, new List<long>() { aUUID }) ?? new List<MLinks>()).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Dece1, Pause = _Row.Pause };
        }
    }
}
