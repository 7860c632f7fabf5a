/*
 * Collects tree changes for one DBKey in four queues (removals, renames, pause changes and
 * additions) and hands them to handlers when Commit runs. The handlers are static, so every
 * instance delivers to the same ones and passes its own DBKey with each change. The public Remove,
 * UpdateName, UpdatePause and Add methods only enqueue. Commit then drains the queues in a fixed
 * order, removals first and additions last. The model classes at the end carry the data for each
 * kind of change.
 */
using System;
using System.Collections.Concurrent;
using Bootstrap2;
using Editor.Domain.CommEnum;
using Pro.Common;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 树型结构工厂
    /// </summary>
    public class TreeNodeFactory
    {
        /// <summary>
        /// 方案树名称
        /// </summary>
        private DBKey mDBKey;

        // 移除树的回调
        public static Action<DBKey, long> TreeRemoveFun;
        /// <summary>
        /// 要刪除节点的索引值
        /// </summary>
        private ConcurrentQueue<long> mRemoveIndexQueue = new ConcurrentQueue<long>();

        // 更新树名称的回调
        public static Action<DBKey, TreeUpdateNameModel> TreeUpdateNameFun;
        /// <summary>
        /// 更新树的节点名称
        /// </summary>
        private ConcurrentQueue<TreeUpdateNameModel> mUpdateNameQueue = new ConcurrentQueue<TreeUpdateNameModel>();

        // 更新暂停状态
        public static Action<DBKey, TreeUpdatePauseModel> TreeUpdatePauseFun;
        /// <summary>
        /// 更新暂停树
        /// </summary>
        private ConcurrentQueue<TreeUpdatePauseModel> mUpdatePauseQueue = new ConcurrentQueue<TreeUpdatePauseModel>();

        // 添加树型结构行为
        public static Action<DBKey, TreeFactoryAddModel> TreeAddFun;
        /// <summary>
        /// 添加新树结构
        /// </summary>
        private ConcurrentQueue<TreeFactoryAddModel> mAddQueue = new ConcurrentQueue<TreeFactoryAddModel>();

        public TreeNodeFactory(DBKey aKey)
        {
            mDBKey = aKey;
        }

        /// <summary>
        /// 清空消息队列
        /// </summary>
        public void Clear()
        {
            try
            {
                // Swaps in new remove, rename and add queues, dropping entries in them that have
                // not been committed yet.
                mRemoveIndexQueue = new ConcurrentQueue<long>();
                mUpdateNameQueue = new ConcurrentQueue<TreeUpdateNameModel>();
                mAddQueue = new ConcurrentQueue<TreeFactoryAddModel>();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 提交变更
        /// </summary>
        public void Commit()
        {
            try
            {
                // Each queue is drained whole before the next, so if index 5 is queued as an Add
                // and then a Remove, Commit still calls the remove handler before the add handler.
                Remove();
                UpdateName();
                UpdatePause();
                Add();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 移除一个节点
        /// </summary>
        /// <param name="aIndex"></param>
        public void Remove(long aIndex)
        {
            try
            {
                // Only queues the index; nothing reaches the tree until Commit.
                mRemoveIndexQueue.Enqueue(aIndex);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        private void Remove()
        {
            try
            {
                // With no handler set, nothing is dequeued, so removals wait for a Commit after
                // TreeRemoveFun is assigned.
                if (TreeRemoveFun!=null)
                {
                    long tmpIndex = 0;
                    while (mRemoveIndexQueue.TryDequeue(out tmpIndex))
                    {
                        // If the handler throws, this loop stops and the index being handled is
                        // not re-queued; the rest stay queued for the next Commit, and Commit
                        // still moves on to renames because the exception is caught here.
                        TreeRemoveFun(this.mDBKey, tmpIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新节点名称
        /// </summary>
        /// <param name="aIndex"></param>
        public void UpdateName(TreeUpdateNameModel aIndex)
        {
            try
            {
                mUpdateNameQueue.Enqueue(aIndex);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// Builds the rename model from an index and a name and uses the same queue as the model
        /// overload.
        /// </summary>
        public void UpdateName(long aIndex,string aName)
        {
            try
            {
                TreeUpdateNameModel tmpModel = new TreeUpdateNameModel();
                tmpModel.Index = aIndex;
                tmpModel.Name = aName;
                mUpdateNameQueue.Enqueue(tmpModel);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        private void UpdateName()
        {
            try
            {
                if (TreeUpdateNameFun!=null)
                {
                    TreeUpdateNameModel tmpModer = null;
                    // Drains until the queue is empty, so renames enqueued by another thread while
                    // this loop runs are delivered in the same Commit.
                    while (mUpdateNameQueue.TryDequeue(out tmpModer))
                    {
                        TreeUpdateNameFun(this.mDBKey,tmpModer);
                    }
                }

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新暂停状态
        /// </summary>
        /// <param name="aIndex"></param>
        public void UpdatePause(TreeUpdatePauseModel aIndex)
        {
            try
            {
                mUpdatePauseQueue.Enqueue(aIndex);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新暂停状态
        /// </summary>
        /// <param name="aIndex"></param>
        public void UpdatePause(long aIndex,EPause aPause)
        {
            try
            {
                // Builds the pause model from an index and a state and queues it for the pause
                // stage of Commit.
                TreeUpdatePauseModel tmpModel = new TreeUpdatePauseModel();
                tmpModel.Index = aIndex;
                tmpModel.Pause = aPause;
                mUpdatePauseQueue.Enqueue(tmpModel);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        
        private void UpdatePause()
        {
            try
            {
                // Same pattern as the other stages: the whole stage is skipped while
                // TreeUpdatePauseFun is null, and queued pause changes wait.
                if (TreeUpdatePauseFun!=null)
                {
                    TreeUpdatePauseModel tmpModer = null;
                    while (mUpdatePauseQueue.TryDequeue(out tmpModer))
                    {
                        TreeUpdatePauseFun(this.mDBKey, tmpModer);
                    }
                }

            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 添加一个节点
        /// </summary>
        /// <param name="aIndex"></param>
        public void Add(TreeFactoryAddModel aIndex)
        {
            try
            {
                mAddQueue.Enqueue(aIndex);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        public void Add(EDataType aDataType, long aParentIndex, long aIndex, long aID, string aName, EPause aPause)
        {
            try
            {
                TreeFactoryAddModel tmpModel = new TreeFactoryAddModel();
                tmpModel.ID = aID;
                tmpModel.ItemType = aDataType;
                tmpModel.Name = aName;
                tmpModel.Pause = aPause;
                tmpModel.ParentIndex = aParentIndex;
                // aIndex becomes the model's UUID, the tree index, while aID is the data record's
                // ID; aParentIndex comes before aIndex in the parameter list.
                tmpModel.UUID = aIndex;
                // Goes through the model overload, so both Add forms feed the one add queue.
                this.Add(tmpModel);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        private void Add()
        {
            try
            {
                if (TreeAddFun!=null)
                {
                    TreeFactoryAddModel tmpModel;
                    while (this.mAddQueue.TryDequeue(out tmpModel))
                    {
                        // Additions run last in Commit, after all removals, renames and pause
                        // changes in this batch have been delivered.
                        TreeAddFun(this.mDBKey, tmpModel);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

    }


    /// <summary>
    /// 树添加信息
    /// </summary>
    public class TreeFactoryAddModel
    {
        /// <summary>
        /// 数据ID(planid,groupid,keywordid)
        /// </summary>
        public long ID;

        /// <summary>
        /// 索引ID
        /// </summary>
        public long UUID;

        /// <summary>
        /// 节点类型
        /// </summary>
        public EDataType ItemType;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name;

        /// <summary>
        /// 是否暂停
        /// </summary>
        public EPause Pause;

        /// <summary>
        /// 父节点,如果没有父节点.则父节点为0
        /// </summary>
        public long ParentIndex;
    }

    /// <summary>
    /// 修改树的节点名称
    /// </summary>
    public class TreeUpdateNameModel
    {
        /// <summary>
        /// 节点索引
        /// </summary>
        public long Index;

        /// <summary>
        /// 修改后的节点名称
        /// </summary>
        public string Name;
    }

    /// <summary>
    /// 修改树的节点暂停状态
    /// </summary>
    public class TreeUpdatePauseModel
    {
        /// <summary>
        /// 节点索引
        /// </summary>
        public long Index;

        /// <summary>
        /// 是否暂停
        /// </summary>
        public EPause Pause;
    }
}
