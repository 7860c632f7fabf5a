using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 组下对象（关键词、创意、子链、电话、橱窗、长子链）的操作（非界面）：交给对象 B 类的 Paste、Add、Delete、
    /// DeleteReAdd、Restore；新建与粘贴放进选中行所在的组
    /// </summary>
    public class GroupChildActionWork<T> : ObjectActionWork where T : new()
    {
        private readonly EDataType mDataType;

        private readonly Func<DBKey, List<long>, SqlColumn, IEnumerable<long>> mGroupUUIDs;

        private readonly SqlColumn mGroupColumn;

        private readonly Func<TaskCommand, DBKey, List<long>, CopyCutPasteModel, bool> mPaste;

        private readonly Action<DBKey, T> mSetAddDefault;

        private readonly Func<TaskCommand, DBKey, List<long>, T, bool> mAdd;

        private readonly Func<TaskCommand, DBKey, List<long>, bool> mDelete;

        private readonly Func<TaskCommand, DBKey, List<long>, bool> mDeleteReAdd;

        private readonly Func<TaskCommand, DBKey, List<long>, bool> mRestore;

        /// <param name="aGroupUUIDs">读选中行的 GroupUUID 列（对象 B 类的 GetList）</param>
        public GroupChildActionWork(EDataType aDataType, string aTableName, string aGroupUUIDColumn, Func<DBKey, List<long>, SqlColumn, IEnumerable<long>> aGroupUUIDs,
            Func<TaskCommand, DBKey, List<long>, CopyCutPasteModel, bool> aPaste, Action<DBKey, T> aSetAddDefault, Func<TaskCommand, DBKey, List<long>, T, bool> aAdd,
            Func<TaskCommand, DBKey, List<long>, bool> aDelete, Func<TaskCommand, DBKey, List<long>, bool> aDeleteReAdd, Func<TaskCommand, DBKey, List<long>, bool> aRestore)
        {
            this.mDataType = aDataType;
            this.mGroupColumn = new SqlColumn() { TableName = aTableName, ColumnName = aGroupUUIDColumn };
            this.mGroupUUIDs = aGroupUUIDs;
            this.mPaste = aPaste;
            this.mSetAddDefault = aSetAddDefault;
            this.mAdd = aAdd;
            this.mDelete = aDelete;
            this.mDeleteReAdd = aDeleteReAdd;
            this.mRestore = aRestore;
        }

        public override EDataType DataType
        {
            get { return this.mDataType; }
        }

        /// <summary>
        /// 选中行所在的组（不重复）
        /// </summary>
        private List<long> GroupsOf(DBKey aKey, List<long> aSelected)
        {
            return aSelected == null || aSelected.Count == 0 ? new List<long>() : this.mGroupUUIDs(aKey, aSelected, this.mGroupColumn).Distinct().ToList();
        }

        public override bool Paste(TaskCommand aComm, List<long> aSelected)
        {
            CopyCutPasteModel _Data = this.TakeClipboard();
            List<long> _Groups = this.GroupsOf(aComm.Key, aSelected);
            return _Data != null && _Groups.Count > 0 && this.mPaste(aComm, aComm.Key, _Groups, _Data);
        }

        /// <summary>
        /// 在各组中新建一行（SetAddDefault 的默认值）
        /// </summary>
        public override bool Add(TaskCommand aComm, List<long> aSelected)
        {
            List<long> _Groups = this.GroupsOf(aComm.Key, aSelected);
            if (_Groups.Count == 0)
            {
                return false;
            }
            T _Row = new T();
            this.mSetAddDefault(aComm.Key, _Row);
            return this.mAdd(aComm, aComm.Key, _Groups, _Row);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            return this.mDelete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            return this.mDeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            return this.mRestore(aComm, aComm.Key, aSelected);
        }
    }
}
