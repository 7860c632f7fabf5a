using System;
using System.Collections.Concurrent;
using Bootstrap2;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 树节点编辑状态工厂：收集一次编辑中子数据被修改的节点，提交后通知方案树标记"已修改"
    /// </summary>
    public class TreeEditStatusFactory
    {
        /// <summary>
        /// 账户数据库
        /// </summary>
        private DBKey mDBKey;

        // 节点编辑状态的回调：数据类型与其父节点的 UUID
        public static Action<DBKey, EDataType, long> TreeEditStatusFun;
        /// <summary>
        /// 子数据被修改的节点（同一节点同一类型只通知一次）
        /// </summary>
        private ConcurrentDictionary<Tuple<EDataType, long>, byte> mStatusDic = new ConcurrentDictionary<Tuple<EDataType, long>, byte>();

        public TreeEditStatusFactory(DBKey aKey)
        {
            mDBKey = aKey;
        }

        /// <summary>
        /// 记下一个节点的某类子数据已修改
        /// </summary>
        /// <param name="aDataType">被修改数据的类型</param>
        /// <param name="aParentIndex">其父节点的 UUID（计划为自身 UUID 或 -1）</param>
        public void Add(EDataType aDataType, long aParentIndex)
        {
            mStatusDic.TryAdd(Tuple.Create(aDataType, aParentIndex), 0);
        }

        /// <summary>
        /// 清空消息队列
        /// </summary>
        public void Clear()
        {
            mStatusDic.Clear();
        }

        /// <summary>
        /// 提交变更；没有回调时保留，留待下次提交
        /// </summary>
        public void Commit()
        {
            try
            {
                if (TreeEditStatusFun == null)
                {
                    return;
                }
                foreach (var _Item in mStatusDic.Keys)
                {
                    byte _Value;
                    if (mStatusDic.TryRemove(_Item, out _Value))
                    {
                        TreeEditStatusFun(mDBKey, _Item.Item1, _Item.Item2);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
