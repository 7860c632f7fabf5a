using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Editor.Application.MainWindow
{
    /// <summary>
    /// 账户树的一个节点（账户、推广计划、推广组）
    /// </summary>
    public class AccountTreeNode
    {
        public long UUID { get; set; }

        public long ID { get; set; }

        public EDataType ItemType { get; set; }

        public string Name { get; set; }

        public EPause Pause { get; set; }

        public AccountTreeNode Parent { get; set; }

        public ObservableCollection<AccountTreeNode> Children { get; } = new ObservableCollection<AccountTreeNode>();
    }

    /// <summary>
    /// 打开的账户的树（不含界面）：账户下的计划、计划下的推广组，按本地库载入；
    /// 之后的增删、改名、暂停由 TreeNodeFactory 的回调送来
    /// </summary>
    public class AccountTree
    {
        private readonly Dictionary<long, AccountTreeNode> mNodes = new Dictionary<long, AccountTreeNode>();

        /// <summary>
        /// 树的账户库
        /// </summary>
        public DBKey Key { get; private set; }

        /// <summary>
        /// 根节点（账户）
        /// </summary>
        public AccountTreeNode Root { get; private set; }

        /// <summary>
        /// 树有变化
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// 载入账户的计划与推广组（按 UUID 顺序）
        /// </summary>
        public void Load(DBKey aKey, string aAccountName)
        {
            lock (this.mNodes)
            {
                this.mNodes.Clear();
                this.Key = aKey;
                this.Root = new AccountTreeNode() { ItemType = EDataType.Account, Name = aAccountName };
                List<SqlSort> _Sorts = new List<SqlSort>() { new SqlSort() { ColumnName = JW_Plan.UUID, Order = ESqlOrder.Asc } };
                foreach (MPlan _Plan in BPlan.GetList(aKey, null, _Sorts, null) ?? new List<MPlan>())
                {
                    this.AddNode(new TreeFactoryAddModel() { UUID = _Plan.UUID, ID = _Plan.ID, ItemType = EDataType.Plan, Name = _Plan.Name, Pause = _Plan.Pause });
                }
                foreach (MGroup _Group in BGroup.GetList(aKey, null, _Sorts, null) ?? new List<MGroup>())
                {
                    this.AddNode(new TreeFactoryAddModel() { UUID = _Group.UUID, ID = _Group.ID, ItemType = EDataType.Group, Name = _Group.Name, Pause = _Group.Pause, ParentIndex = _Group.PlanUUID });
                }
            }
            this.Changed?.Invoke();
        }

        /// <summary>
        /// 按 UUID 找节点（账户根节点为 0）
        /// </summary>
        public AccountTreeNode Find(long aUUID)
        {
            lock (this.mNodes)
            {
                AccountTreeNode _Node;
                return aUUID == 0 ? this.Root : this.mNodes.TryGetValue(aUUID, out _Node) ? _Node : null;
            }
        }

        #region TreeNodeFactory 的回调

        public void Add(DBKey aKey, TreeFactoryAddModel aModel)
        {
            this.Apply(aKey, () => this.AddNode(aModel));
        }

        public void Remove(DBKey aKey, long aUUID)
        {
            this.Apply(aKey, () =>
            {
                AccountTreeNode _Node;
                if (this.mNodes.TryGetValue(aUUID, out _Node))
                {
                    foreach (AccountTreeNode _Child in _Node.Children)
                    {
                        this.mNodes.Remove(_Child.UUID);
                    }
                    this.mNodes.Remove(aUUID);
                    _Node.Parent.Children.Remove(_Node);
                }
            });
        }

        public void UpdateName(DBKey aKey, TreeUpdateNameModel aModel)
        {
            this.Apply(aKey, () =>
            {
                AccountTreeNode _Node = this.Find(aModel.Index);
                if (_Node != null)
                {
                    _Node.Name = aModel.Name;
                }
            });
        }

        public void UpdatePause(DBKey aKey, TreeUpdatePauseModel aModel)
        {
            this.Apply(aKey, () =>
            {
                AccountTreeNode _Node = this.Find(aModel.Index);
                if (_Node != null)
                {
                    _Node.Pause = aModel.Pause;
                }
            });
        }

        #endregion

        /// <summary>
        /// 只改同一账户的树
        /// </summary>
        private void Apply(DBKey aKey, Action aChange)
        {
            if (this.Root == null || aKey == null || aKey.Key != this.Key.Key)
            {
                return;
            }
            lock (this.mNodes)
            {
                aChange();
            }
            this.Changed?.Invoke();
        }

        /// <summary>
        /// 加入节点：计划挂在账户下，推广组挂在其计划下（计划不在树中则不加）
        /// </summary>
        private void AddNode(TreeFactoryAddModel aModel)
        {
            AccountTreeNode _Parent = aModel.ItemType == EDataType.Plan ? this.Root : this.Find(aModel.ParentIndex);
            if (_Parent == null || this.mNodes.ContainsKey(aModel.UUID))
            {
                return;
            }
            AccountTreeNode _Node = new AccountTreeNode() { UUID = aModel.UUID, ID = aModel.ID, ItemType = aModel.ItemType, Name = aModel.Name, Pause = aModel.Pause, Parent = _Parent };
            this.mNodes[aModel.UUID] = _Node;
            _Parent.Children.Add(_Node);
        }
    }
}
