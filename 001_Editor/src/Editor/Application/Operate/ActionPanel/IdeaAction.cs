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
    /// 创意页的操作栏
    /// </summary>
    public class IdeaAction : ObjectAction
    {
    }

    /// <summary>
    /// 创意操作栏的处理
    /// </summary>
    public class IdeaActionHelper : ObjectActionHelper
    {
        public IdeaActionHelper(IdeaAction aControl)
            : base(aControl, new IdeaActionWork())
        {
        }
    }

    /// <summary>
    /// 创意的操作（非界面）：BIdea Paste、Add、Delete、DeleteReAdd、Restore
    /// </summary>
    public class IdeaActionWork : GroupChildActionWork
    {
        public override EDataType DataType
        {
            get { return EDataType.Idea; }
        }

        protected override IEnumerable<long> GroupUUIDs(DBKey aKey, List<long> aSelected)
        {
            SqlColumn _GroupUUID = new SqlColumn() { TableName = JW_Idea.TableName, ColumnName = JW_Idea.GroupUUID };
            return BIdea.GetList(aKey, aSelected, _GroupUUID).Select(aRow => aRow.GroupUUID);
        }

        protected override bool PasteInto(TaskCommand aComm, List<long> aGroups, CopyCutPasteModel aData)
        {
            return BIdea.Paste(aComm, aComm.Key, aGroups, aData);
        }

        protected override bool AddInto(TaskCommand aComm, List<long> aGroups)
        {
            MIdea _Row = new MIdea();
            BIdea.SetAddDefault(aComm.Key, _Row);
            return BIdea.Add(aComm, aComm.Key, aGroups, _Row);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return BIdea.Delete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return BIdea.DeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return BIdea.Restore(aComm, aComm.Key, aSelected);
        }
    }
}
