using Editor.Domain.Common;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 组下对象（关键词、创意、子链、电话、橱窗、长子链）的操作（非界面）：新建与粘贴放进选中行所在的组
    /// </summary>
    public abstract class GroupChildActionWork : ObjectActionWork
    {
        /// <summary>
        /// 选中行所在的组（各行的 GroupUUID）
        /// </summary>
        protected abstract IEnumerable<long> GroupUUIDs(DBKey aKey, List<long> aSelected);

        /// <summary>
        /// 把复制或剪切的行粘贴进各组（对象的 B 类 Paste）
        /// </summary>
        protected abstract bool PasteInto(TaskCommand aComm, List<long> aGroups, CopyCutPasteModel aData);

        /// <summary>
        /// 在各组中新建一行（对象的 B 类 SetAddDefault 与 Add）
        /// </summary>
        protected abstract bool AddInto(TaskCommand aComm, List<long> aGroups);

        /// <summary>
        /// 选中行所在的组（不重复）
        /// </summary>
        protected List<long> GroupsOf(DBKey aKey, List<long> aSelected)
        {
            return aSelected == null || aSelected.Count == 0 ? new List<long>() : this.GroupUUIDs(aKey, aSelected).Distinct().ToList();
        }

        public override bool Paste(TaskCommand aComm, List<long> aSelected)
        {
            CopyCutPasteModel _Data = this.TakeClipboard();
            List<long> _Groups = this.GroupsOf(aComm.Key, aSelected);
            return _Data != null && _Groups.Count > 0 && this.PasteInto(aComm, _Groups, _Data);
        }

        public override bool Add(TaskCommand aComm, List<long> aSelected)
        {
            List<long> _Groups = this.GroupsOf(aComm.Key, aSelected);
            return _Groups.Count > 0 && this.AddInto(aComm, _Groups);
        }
    }
}
