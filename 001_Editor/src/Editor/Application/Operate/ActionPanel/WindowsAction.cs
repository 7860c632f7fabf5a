using Editor.BLL.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 橱窗页的操作栏
    /// </summary>
    public class WindowsAction : ObjectAction
    {
    }

    /// <summary>
    /// 橱窗操作栏的处理
    /// </summary>
    public class WindowsActionHelper : ObjectActionHelper
    {
        public WindowsActionHelper(WindowsAction aControl)
            : base(aControl, new WindowsActionWork())
        {
        }
    }

    /// <summary>
    /// 橱窗的操作（非界面）：BWindows Paste、Add、Delete、DeleteReAdd、Restore
    /// </summary>
    public class WindowsActionWork : GroupChildActionWork<MWindows>
    {
        public WindowsActionWork()
            : base(EDataType.Windows, JW_Windows.TableName, JW_Windows.GroupUUID, (aKey, aSelected, aColumn) => (BWindows.GetList(aKey, aSelected, aColumn) ?? new List<MWindows>()).Select(aRow => aRow.GroupUUID),
                  BWindows.Paste, BWindows.SetAddDefault, BWindows.Add, BWindows.Delete, BWindows.DeleteReAdd, BWindows.Restore)
        {
            this.TrackURL = BWindows.TrackURLByRow;
        }
    }
}
