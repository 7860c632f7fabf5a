using System;
using System.Collections.Concurrent;
using Bootstrap2;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 表格行索引工厂：收集一次编辑中增加和删除的行，提交后通知表格
    /// </summary>
    public class GridIndexFactory
    {
        /// <summary>
        /// 账户数据库
        /// </summary>
        private DBKey mDBKey;

        // 表格增加行的回调
        public static Action<DBKey, GridIndexItem> GridAddFun;
        /// <summary>
        /// 要增加的行
        /// </summary>
        private ConcurrentQueue<GridIndexItem> mAddQueue = new ConcurrentQueue<GridIndexItem>();

        // 表格删除行的回调
        public static Action<DBKey, GridIndexItem> GridDeleteFun;
        /// <summary>
        /// 要删除的行
        /// </summary>
        private ConcurrentQueue<GridIndexItem> mDeleteQueue = new ConcurrentQueue<GridIndexItem>();

        public GridIndexFactory(DBKey aKey)
        {
            mDBKey = aKey;
        }

        /// <summary>
        /// 增加一行
        /// </summary>
        /// <param name="aDataType">行的数据类型</param>
        /// <param name="aParentIndex">父节点的 UUID（无父节点为 -1）</param>
        /// <param name="aIndex">行的 UUID</param>
        public void Add(EDataType aDataType, long aParentIndex, long aIndex)
        {
            mAddQueue.Enqueue(new GridIndexItem { DataType = aDataType, ParentIndex = aParentIndex, Index = aIndex });
        }

        /// <summary>
        /// 删除一行
        /// </summary>
        /// <param name="aDataType">行的数据类型</param>
        /// <param name="aIndex">行的 UUID</param>
        public void Delete(EDataType aDataType, long aIndex)
        {
            mDeleteQueue.Enqueue(new GridIndexItem { DataType = aDataType, ParentIndex = -1, Index = aIndex });
        }

        /// <summary>
        /// 清空消息队列
        /// </summary>
        public void Clear()
        {
            mAddQueue = new ConcurrentQueue<GridIndexItem>();
            mDeleteQueue = new ConcurrentQueue<GridIndexItem>();
        }

        /// <summary>
        /// 提交变更：先删除后增加，同一次编辑中删除又增加的行留在表格中
        /// </summary>
        public void Commit()
        {
            try
            {
                Send(mDeleteQueue, GridDeleteFun);
                Send(mAddQueue, GridAddFun);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 没有回调时队列保留，留待下次提交
        /// </summary>
        private void Send(ConcurrentQueue<GridIndexItem> aQueue, Action<DBKey, GridIndexItem> aFun)
        {
            if (aFun == null)
            {
                return;
            }
            GridIndexItem tmpItem;
            while (aQueue.TryDequeue(out tmpItem))
            {
                aFun(mDBKey, tmpItem);
            }
        }
    }

    /// <summary>
    /// 表格中增加或删除的一行
    /// </summary>
    public class GridIndexItem
    {
        /// <summary>
        /// 行的数据类型
        /// </summary>
        public EDataType DataType;

        /// <summary>
        /// 父节点的 UUID
        /// </summary>
        public long ParentIndex;

        /// <summary>
        /// 行的 UUID
        /// </summary>
        public long Index;
    }
}
