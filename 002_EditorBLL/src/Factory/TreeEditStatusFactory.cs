using System;
using System.Collections.Concurrent;
using Bootstrap2;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 树节点编辑状态工厂：记下子级被编辑过的父节点，提交时交给树的回调
    /// </summary>
    public class TreeEditStatusFactory
    {
        /// <summary>
        /// 数据库关键字
        /// </summary>
        private DBKey mDBKey;

        // 刷新节点编辑状态的回调
        public static Action<DBKey, EDataType, long> TreeEditStatusFun;
        /// <summary>
        /// 要刷新的节点（去重）
        /// </summary>
        private ConcurrentDictionary<Tuple<EDataType, long>, byte> mNodes = new ConcurrentDictionary<Tuple<EDataType, long>, byte>();

        public TreeEditStatusFactory(DBKey aKey)
        {
            mDBKey = aKey;
        }

        /// <summary>
        /// 记下一个被编辑的节点
        /// </summary>
        public void Add(EDataType aDataType, long aIndex)
        {
            mNodes.TryAdd(Tuple.Create(aDataType, aIndex), 0);
        }

        /// <summary>
        /// 提交变更
        /// </summary>
        public void Commit()
        {
            try
            {
                if (TreeEditStatusFun != null)
                {
                    foreach (Tuple<EDataType, long> tmpNode in mNodes.Keys)
                    {
                        byte tmpValue;
                        mNodes.TryRemove(tmpNode, out tmpValue);
                        TreeEditStatusFun(mDBKey, tmpNode.Item1, tmpNode.Item2);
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
