using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.EditPanel
{
    /// <summary>
    /// 橱窗页的编辑栏：标题1、暂停
    /// </summary>
    public class WindowsEdit : TextPauseEdit
    {
        public WindowsEdit()
            : base("标题1", "橱窗暂停")
        {
        }
    }

    /// <summary>
    /// 橱窗编辑栏的处理
    /// </summary>
    public class WindowsEditHelper : TextPauseEditHelper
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
        public override ObjectEditValues Load(DBKey aKey, long aUUID)
        {
            MWindows _Row = BWindows.GetList(aKey, new List<long>() { aUUID }).FirstOrDefault();
            return _Row == null ? null : new ObjectEditValues() { Name = _Row.Title1, Pause = _Row.Pause };
        }

        public override bool EditText(TaskCommand aComm, List<long> aSelected, string aText)
        {
            return BWindows.EditDefault(aComm, aComm.Key, aSelected, aText, JW_Windows.Title1);
        }

        public override bool EditPause(TaskCommand aComm, List<long> aSelected, EPause aPause)
        {
            return BWindows.EditPause(aComm, aComm.Key, aSelected, aPause);
        }
    }
}
