using System;
using System.Threading;

namespace Editor.Domain.Common.TaskQueue
{
    /// <summary>
    /// 后进先出任务的状态：参数与是否已被后来的任务取消
    /// </summary>
    public class LIFOTaskState
    {
        public LIFOTaskState(object aTaskParam)
        {
            this.TaskParam = aTaskParam;
        }

        public object TaskParam { get; private set; }

        /// <summary>
        /// 已有更新的任务加入，本任务不必再做
        /// </summary>
        public bool TaskCancel { get; set; }
    }

    /// <summary>
    /// 后进先出的延时任务：短时间内加入的多个任务只执行最后一个（在后台线程上），其余标记取消
    /// </summary>
    public class LIFOTaskTimer
    {
        /// <summary>
        /// 加入任务后等待的毫秒数
        /// </summary>
        public const int Delay = 100;

        private readonly Action<LIFOTaskState> _Handler;

        private readonly object _Lock = new object();

        private readonly Timer _Timer;

        private LIFOTaskState _Pending;

        private bool _Stopped;

        public LIFOTaskTimer(Action<LIFOTaskState> aHandler)
        {
            this._Handler = aHandler;
            this._Timer = new Timer(this.OnTimer, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// 加入任务：之前未执行的任务被取消
        /// </summary>
        public void AddTask(LIFOTaskState aState)
        {
            lock (this._Lock)
            {
                if (this._Pending != null)
                {
                    this._Pending.TaskCancel = true;
                }
                this._Pending = aState;
                if (!this._Stopped)
                {
                    this._Timer.Change(Delay, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// 恢复执行（停止期间加入的最后一个任务随即执行）
        /// </summary>
        public void Start()
        {
            lock (this._Lock)
            {
                this._Stopped = false;
                if (this._Pending != null)
                {
                    this._Timer.Change(Delay, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// 暂停执行，任务仍可加入
        /// </summary>
        public void Stop()
        {
            lock (this._Lock)
            {
                this._Stopped = true;
                this._Timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void OnTimer(object aState)
        {
            LIFOTaskState _State;
            lock (this._Lock)
            {
                _State = this._Pending;
                this._Pending = null;
                if (_State == null || this._Stopped)
                {
                    this._Pending = _State;
                    return;
                }
            }
            this._Handler(_State);
        }
    }
}
