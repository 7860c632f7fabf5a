using System;
using System.Collections.Concurrent;
using Bootstrap2;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 编辑列表索引工厂：编辑任务中排队的行增删，提交时交给列表的回调
    /// </summary>
    public class GridIndexFactory
    {
        /// <summary>
        /// 数据库关键字
        /// </summary>
        private DBKey mDBKey;

        // 列表添加行的回调
        public static Action<DBKey, GridIndexModel> GridAddFun;
        /// <summary>
        /// 要添加的行
        /// </summary>
        private ConcurrentQueue<GridIndexModel> mAddQueue = new ConcurrentQueue<GridIndexModel>();

        // 列表删除行的回调
        public static Action<DBKey, GridIndexModel> GridDeleteFun;
        /// <summary>
        /// 要删除的行
        /// </summary>
        private ConcurrentQueue<GridIndexModel> mDeleteQueue = new ConcurrentQueue<GridIndexModel>();

        public GridIndexFactory(DBKey aKey)
        {
            mDBKey = aKey;
        }

        /// <summary>
        /// 添加一行
        /// </summary>
        public void Add(EDataType aDataType, long aParentIndex, long aIndex)
        {
            mAddQueue.Enqueue(new GridIndexModel() { ItemType = aDataType, ParentIndex = aParentIndex, UUID = aIndex });
        }

        /// <summary>
        /// 删除一行
        /// </summary>
        public void Delete(EDataType aDataType, long aIndex)
        {
            mDeleteQueue.Enqueue(new GridIndexModel() { ItemType = aDataType, UUID = aIndex });
        }

        /// <summary>
        /// 提交变更：先删后加
        /// </summary>
        public void Commit()
        {
            try
            {
                GridIndexModel tmpModel;
                while (GridDeleteFun != null && mDeleteQueue.TryDequeue(out tmpModel))
                {
                    GridDeleteFun(mDBKey, tmpModel);
                }
                while (GridAddFun != null && mAddQueue.TryDequeue(out tmpModel))
                {
                    GridAddFun(mDBKey, tmpModel);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }

    /// <summary>
    /// 列表行的变更
    /// </summary>
    public class GridIndexModel
    {
        /// <summary>
        /// 数据类型
        /// </summary>
        public EDataType ItemType;

        /// <summary>
        /// 父级索引（计划为 -1）
        /// </summary>
        public long ParentIndex;

        /// <summary>
        /// 行索引
        /// </summary>
        public long UUID;
    }
}
