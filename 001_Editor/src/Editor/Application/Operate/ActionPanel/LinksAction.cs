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
    /// 长子链页的操作栏
    /// </summary>
    public class LinksAction : ObjectAction
    {
    }

    /// <summary>
    /// 长子链操作栏的处理
    /// </summary>
    public class LinksActionHelper : ObjectActionHelper
    {
        public LinksActionHelper(LinksAction aControl)
            : base(aControl, new LinksActionWork())
        {
        }
    }

    /// <summary>
    /// 长子链的操作（非界面）：BLinks Paste、Add、Delete、DeleteReAdd、Restore
    /// </summary>
    public class LinksActionWork : GroupChildActionWork
    {
        public override EDataType DataType
        {
            get { return EDataType.Links; }
        }

        protected override IEnumerable<long> GroupUUIDs(DBKey aKey, List<long> aSelected)
        {
            SqlColumn _GroupUUID = new SqlColumn() { TableName = JW_Links.TableName, ColumnName = JW_Links.GroupUUID };
            return BLinks.GetList(aKey, aSelected, _GroupUUID).Select(aRow => aRow.GroupUUID);
        }

        protected override bool PasteInto(TaskCommand aComm, List<long> aGroups, CopyCutPasteModel aData)
        {
            return BLinks.Paste(aComm, aComm.Key, aGroups, aData);
        }

        protected override bool AddInto(TaskCommand aComm, List<long> aGroups)
        {
            MLinks _Row = new MLinks();
            BLinks.SetAddDefault(aComm.Key, _Row);
            return BLinks.Add(aComm, aComm.Key, aGroups, _Row);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return BLinks.Delete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return BLinks.DeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return BLinks.Restore(aComm, aComm.Key, aSelected);
        }
    }
}
