using System;
using System.Threading;
using System.Threading.Tasks;

namespace Editor.Domain.Common.TaskQueue
{
    /// <summary>
    /// 限定并行数的工作队列：加入的工作在线程池上执行，同时运行的不超过给定数量；WorkedCount 是尚未做完的工作数
    /// </summary>
    public class LimitTaskQueue
    {
        private readonly SemaphoreSlim _Limit;

        private int _WorkedCount = 0;

        public LimitTaskQueue(int aLimit)
        {
            this._Limit = new SemaphoreSlim(Math.Max(1, aLimit));
        }

        /// <summary>
        /// 尚未做完的工作数
        /// </summary>
        public int WorkedCount
        {
            get { return this._WorkedCount; }
        }

        /// <summary>
        /// 加入一项工作（不等待它开始）
        /// </summary>
        public void AsynAddTask(Action<object> aWork, object aParam)
        {
            Interlocked.Increment(ref this._WorkedCount);
            Task.Run(() =>
            {
                this._Limit.Wait();
                try
                {
                    aWork(aParam);
                }
                finally
                {
                    this._Limit.Release();
                    Interlocked.Decrement(ref this._WorkedCount);
                }
            });
        }

        /// <summary>
        /// 加入一项工作，等到有空位时才返回
        /// </summary>
        public void AddTask(Action<object> aWork, object aParam)
        {
            Interlocked.Increment(ref this._WorkedCount);
            this._Limit.Wait();
            Task.Run(() =>
            {
                try
                {
                    aWork(aParam);
                }
                finally
                {
                    this._Limit.Release();
                    Interlocked.Decrement(ref this._WorkedCount);
                }
            });
        }
    }
}
