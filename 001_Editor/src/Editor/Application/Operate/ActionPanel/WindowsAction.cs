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
    public class WindowsActionWork : GroupChildActionWork
    {
        public override EDataType DataType
        {
            get { return EDataType.Windows; }
        }

        protected override IEnumerable<long> GroupUUIDs(DBKey aKey, List<long> aSelected)
        {
            SqlColumn _GroupUUID = new SqlColumn() { TableName = JW_Windows.TableName, ColumnName = JW_Windows.GroupUUID };
            return BWindows.GetList(aKey, aSelected, _GroupUUID).Select(aRow => aRow.GroupUUID);
        }

        protected override bool PasteInto(TaskCommand aComm, List<long> aGroups, CopyCutPasteModel aData)
        {
            return BWindows.Paste(aComm, aComm.Key, aGroups, aData);
        }

        protected override bool AddInto(TaskCommand aComm, List<long> aGroups)
        {
            MWindows _Row = new MWindows();
            BWindows.SetAddDefault(aComm.Key, _Row);
            return BWindows.Add(aComm, aComm.Key, aGroups, _Row);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return BWindows.Delete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return BWindows.DeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return BWindows.Restore(aComm, aComm.Key, aSelected);
        }
    }
}
