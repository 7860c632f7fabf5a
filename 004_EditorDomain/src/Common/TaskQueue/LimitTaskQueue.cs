using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Editor.Domain.Common.TaskQueue
{
    /// <summary>
    /// 限制并发数的任务队列：同时最多执行 Limit 个任务，其余排队；WorkedCount 为排队与执行中的任务数
    /// </summary>
    public class LimitTaskQueue
    {
        private readonly ConcurrentQueue<Tuple<Action<object>, object>> _Queue = new ConcurrentQueue<Tuple<Action<object>, object>>();

        private int _Running = 0;

        private int _WorkedCount = 0;

        public LimitTaskQueue(int aLimit)
        {
            this.Limit = aLimit < 1 ? 1 : aLimit;
        }

        /// <summary>
        /// 同时执行的任务数上限
        /// </summary>
        public int Limit { get; private set; }

        /// <summary>
        /// 尚未执行完的任务数
        /// </summary>
        public int WorkedCount
        {
            get { return Volatile.Read(ref _WorkedCount); }
        }

        /// <summary>
        /// 加入任务，不等待
        /// </summary>
        public void AsynAddTask(Action<object> aWork, object aState)
        {
            Interlocked.Increment(ref _WorkedCount);
            _Queue.Enqueue(Tuple.Create(aWork, aState));
            TryStart();
        }

        /// <summary>
        /// 加入任务，等到执行中的任务数低于上限再返回
        /// </summary>
        public void AddTask(Action<object> aWork, object aState)
        {
            while (Volatile.Read(ref _Running) >= Limit)
            {
                Thread.Sleep(1);
            }
            AsynAddTask(aWork, aState);
        }

        private void TryStart()
        {
            while (true)
            {
                int _Current = Volatile.Read(ref _Running);
                if (_Current >= Limit || _Queue.IsEmpty)
                {
                    return;
                }
                if (Interlocked.CompareExchange(ref _Running, _Current + 1, _Current) != _Current)
                {
                    continue;
                }
                Task.Run(() => RunNext());
            }
        }

        private void RunNext()
        {
            Tuple<Action<object>, object> _Item;
            while (_Queue.TryDequeue(out _Item))
            {
                try
                {
                    _Item.Item1(_Item.Item2);
                }
                catch (Exception)
                {
                    // 任务自己记录异常，这里只保证计数减少
                }
                finally
                {
                    Interlocked.Decrement(ref _WorkedCount);
                }
            }
            Interlocked.Decrement(ref _Running);
            TryStart();
        }
    }
}
