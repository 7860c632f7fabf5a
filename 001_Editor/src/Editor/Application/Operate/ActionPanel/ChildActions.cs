using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Operate.ActionPanel
{
    /// <summary>
    /// 组下对象（蹊径、列表、短蹊径、移动/PC短子链）页的操作栏处理：右键菜单的名字指向 <see cref="ObjectActionHelper"/> 的操作
    /// </summary>
    public class ChildActionHelper : ObjectActionHelper
    {
        private readonly ChildActionWork mWork;

        public ChildActionHelper(ObjectAction aControl, ChildActionWork aWork)
            : base(aControl, aWork)
        {
            this.mWork = aWork;
        }

        /// <summary>
        /// 停止操作：取消正在进行的操作
        /// </summary>
        public void StopOperate()
        {
            this.mWork.Cancel();
        }
    }

    /// <summary>
    /// 组下对象的操作（非界面）：新建与粘贴放进选中行所在的组，删除、删除后重新添加、还原交给对象的 B 类
    /// </summary>
    public class ChildActionWork : ObjectActionWork
    {
        private readonly EDataType mDataType;

        private readonly Func<DBKey, List<long>, List<long>> mGroupsOf;

        private readonly Func<TaskCommand, DBKey, List<long>, CopyCutPasteModel, bool> mPaste;

        private readonly Func<TaskCommand, DBKey, List<long>, bool> mAdd;

        private readonly Func<TaskCommand, DBKey, List<long>, bool> mDelete;

        private readonly Func<TaskCommand, DBKey, List<long>, bool> mDeleteReAdd;

        private readonly Func<TaskCommand, DBKey, List<long>, bool> mRestore;

        /// <param name="aGroupsOf">选中行所在的组（不重复）</param>
        /// <param name="aAdd">在各组中新建一行</param>
        public ChildActionWork(EDataType aDataType, Func<DBKey, List<long>, List<long>> aGroupsOf,
            Func<TaskCommand, DBKey, List<long>, CopyCutPasteModel, bool> aPaste, Func<TaskCommand, DBKey, List<long>, bool> aAdd,
            Func<TaskCommand, DBKey, List<long>, bool> aDelete, Func<TaskCommand, DBKey, List<long>, bool> aDeleteReAdd, Func<TaskCommand, DBKey, List<long>, bool> aRestore)
        {
            this.mDataType = aDataType;
            this.mGroupsOf = aGroupsOf;
            this.mPaste = aPaste;
            this.mAdd = aAdd;
            this.mDelete = aDelete;
            this.mDeleteReAdd = aDeleteReAdd;
            this.mRestore = aRestore;
        }

        /// <summary>
        /// 正在进行的操作（停止操作时取消）
        /// </summary>
        private TaskCommand mRunning;

        public override EDataType DataType
        {
            get { return this.mDataType; }
        }

        public void Cancel()
        {
            TaskCommand _Running = this.mRunning;
            if (_Running != null)
            {
                _Running.IsCancel = true;
            }
        }

        public override bool Paste(TaskCommand aComm, List<long> aSelected)
        {
            this.mRunning = aComm;
            CopyCutPasteModel _Data = this.TakeClipboard();
            List<long> _Groups = this.mGroupsOf(aComm.Key, aSelected);
            return _Data != null && _Groups.Count > 0 && this.mPaste(aComm, aComm.Key, _Groups, _Data);
        }

        public override bool Add(TaskCommand aComm, List<long> aSelected)
        {
            this.mRunning = aComm;
            List<long> _Groups = this.mGroupsOf(aComm.Key, aSelected);
            return _Groups.Count > 0 && this.mAdd(aComm, aComm.Key, _Groups);
        }

        public override bool Delete(TaskCommand aComm, List<long> aSelected)
        {
            this.mRunning = aComm;
            return this.mDelete(aComm, aComm.Key, aSelected);
        }

        public override bool DeleteReAdd(TaskCommand aComm, List<long> aSelected)
        {
            this.mRunning = aComm;
            return this.mDeleteReAdd(aComm, aComm.Key, aSelected);
        }

        public override bool Restore(TaskCommand aComm, List<long> aSelected)
        {
            this.mRunning = aComm;
            return this.mRestore(aComm, aComm.Key, aSelected);
        }

        /// <summary>
        /// 在各组中新建一行：SetAddDefault 的默认值交给 Add
        /// </summary>
        internal static Func<TaskCommand, DBKey, List<long>, bool> AddDefault<T>(Action<DBKey, T> aSetAddDefault, Func<TaskCommand, DBKey, List<long>, T, bool> aAdd) where T : new()
        {
            return (aComm, aKey, aGroups) =>
            {
                T _Row = new T();
                aSetAddDefault(aKey, _Row);
                return aAdd(aComm, aKey, aGroups, _Row);
            };
        }

        /// <summary>
        /// 逐行读出的组 UUID（不重复，读不到的行略过）
        /// </summary>
        internal static List<long> GroupsOf<T>(DBKey aKey, List<long> aSelected, Func<System.Data.Common.DbConnection, long, T> aRead, Func<T, long> aGroup) where T : class
        {
            System.Data.Common.DbConnection _Conn = DalFactory.DBManager.DBConn.GetConn(aKey);
            return aSelected.Select(aUUID => aRead(_Conn, aUUID)).Where(aRow => aRow != null).Select(aGroup).Distinct().ToList();
        }
    }

    public class GuidesAction : ObjectAction
    {
    }

    public class GuidesActionHelper : ChildActionHelper
    {
        public GuidesActionHelper(GuidesAction aControl)
            : base(aControl, new GuidesActionWork())
        {
        }
    }

    /// <summary>
    /// 蹊径的操作：BGuides
    /// </summary>
    public class GuidesActionWork : ChildActionWork
    {
        public GuidesActionWork()
            : base(EDataType.Guides, (aKey, aSelected) => GroupsOf(aKey, aSelected, (aConn, aUUID) => BGuides.GetByIndex(aConn, aUUID), aRow => aRow.GroupUUID), BGuides.Paste,
                  AddDefault<MGuides>(BGuides.SetAddDefault, BGuides.Add), BGuides.Delete, BGuides.DeleteReAdd, BGuides.Restore)
        {
        }
    }

    public class ListsAction : ObjectAction
    {
    }

    public class ListsActionHelper : ChildActionHelper
    {
        public ListsActionHelper(ListsAction aControl)
            : base(aControl, new ListsActionWork())
        {
        }
    }

    /// <summary>
    /// 列表的操作：BLists
    /// </summary>
    public class ListsActionWork : ChildActionWork
    {
        public ListsActionWork()
            : base(EDataType.Lists, (aKey, aSelected) => GroupsOf(aKey, aSelected, (aConn, aUUID) => BLists.GetByIndex(aConn, aUUID), aRow => aRow.GroupUUID), BLists.Paste,
                  (aComm, aKey, aGroups) => BLists.Add(aComm, aKey, aGroups, new MLists()), BLists.Delete, BLists.DeleteReAdd, BLists.Restore)
        {
        }
    }

    public class ShortGuidesAction : ObjectAction
    {
    }

    public class ShortGuidesActionHelper : ChildActionHelper
    {
        public ShortGuidesActionHelper(ShortGuidesAction aControl)
            : base(aControl, new ShortGuidesActionWork())
        {
        }
    }

    /// <summary>
    /// 短蹊径的操作：BShortGuides
    /// </summary>
    public class ShortGuidesActionWork : ChildActionWork
    {
        public ShortGuidesActionWork()
            : base(EDataType.ShortGuides, (aKey, aSelected) => GroupsOf(aKey, aSelected, (aConn, aUUID) => BShortGuides.GetByIndex(aConn, aUUID), aRow => aRow.GroupUUID), BShortGuides.Paste,
                  (aComm, aKey, aGroups) => BShortGuides.Add(aComm, aKey, aGroups, new MShortGuides()), BShortGuides.Delete, BShortGuides.DeleteReAdd, BShortGuides.Restore)
        {
        }
    }

    public class MobileShortSublinksAction : ObjectAction
    {
    }

    public class MobileShortSublinksActionHelper : ChildActionHelper
    {
        public MobileShortSublinksActionHelper(MobileShortSublinksAction aControl)
            : base(aControl, new MobileShortSublinksActionWork())
        {
        }
    }

    /// <summary>
    /// 移动短子链的操作：BMobileShortSublinks
    /// </summary>
    public class MobileShortSublinksActionWork : ChildActionWork
    {
        public MobileShortSublinksActionWork()
            : base(EDataType.MobileShortSublinks, (aKey, aSelected) => BMobileShortSublinks.GetList(aKey, aSelected).Select(aRow => aRow.GroupUUID).Distinct().ToList(), BMobileShortSublinks.Paste,
                  AddDefault<MMobileShortSublinks>(BMobileShortSublinks.SetAddDefault, BMobileShortSublinks.Add), BMobileShortSublinks.Delete, BMobileShortSublinks.DeleteReAdd, BMobileShortSublinks.Restore)
        {
            this.TrackURL = BMobileShortSublinks.TrackURLByRow;
        }
    }

    public class PCShortSublinksAction : ObjectAction
    {
    }

    public class PCShortSublinksActionHelper : ChildActionHelper
    {
        public PCShortSublinksActionHelper(PCShortSublinksAction aControl)
            : base(aControl, new PCShortSublinksActionWork())
        {
        }
    }

    /// <summary>
    /// PC短子链的操作：BPCShortSublinks
    /// </summary>
    public class PCShortSublinksActionWork : ChildActionWork
    {
        public PCShortSublinksActionWork()
            : base(EDataType.PCShortSublinks, (aKey, aSelected) => Rows(aKey, aSelected).Select(aRow => aRow.GroupUUID).Distinct().ToList(), BPCShortSublinks.Paste,
                  AddDefault<MPCShortSublinks>(BPCShortSublinks.SetAddDefault, BPCShortSublinks.Add), BPCShortSublinks.Delete, BPCShortSublinks.DeleteReAdd, BPCShortSublinks.Restore)
        {
            this.TrackURL = BPCShortSublinks.TrackURLByRow;
        }

        /// <summary>
        /// 选中的行（按表的 UUID 列读；BPCShortSublinks.GetList(aKey, aUUIDs) 按隐藏的列名读，读不到）
        /// </summary>
        public static List<MPCShortSublinks> Rows(DBKey aKey, List<long> aSelected)
        {
            List<Editor.Domain.SQL.Model.SqlWhere> _Wheres = new List<Editor.Domain.SQL.Model.SqlWhere>() { DalFactory.EditorDB.PCShortSublinks.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_PCShortSublinks.UUID, aSelected) };
            return BPCShortSublinks.GetList(DalFactory.DBManager.DBConn.GetConn(aKey), _Wheres, null, null) ?? new List<MPCShortSublinks>();
        }
    }
}
