using Editor.BLL.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 橱窗页的编辑栏：标题1、暂停
    /// </summary>
    public class WindowsEdit : ObjectEdit
    {
        public WindowsEdit()
            : base("标题1", null, "橱窗暂停")
        {
        }
    }

    /// <summary>
    /// 橱窗编辑栏的处理
    /// </summary>
    public class WindowsEditHelper : ObjectEditHelper
    {
        public WindowsEditHelper(WindowsEdit aControl)
            : base(aControl, new WindowsEditWork())
        {
        }
    }

    /// <summary>
    /// 橱窗的编辑（非界面）：BWindows.EditDefault、EditPause
    /// </summary>
    public class WindowsEditWork : TextPauseEditWork
    {
        public WindowsEditWork()
            : base(ReadRow, (aComm, aKey, aSelected, aText) => BWindows.EditDefault(aComm, aKey, aSelected, aText, JW_Windows.Title1), BWindows.EditPause)
        {
        }

        private static ObjectEditValues ReadRow(DBKey aKey, long aUUID)
        {
            MWindows _Row = (BWindows.GetList(aKey, new List<long>() { aUUID }) ?? new List<MWindows>()).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Title1, Pause = _Row.Pause };
        }
    }
}
