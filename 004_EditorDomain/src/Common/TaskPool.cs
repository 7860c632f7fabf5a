using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Editor.Domain.Common
{
    /// <summary>
    /// 任务的工作池（TaskCommand.Pool）：先 Add 各项工作，Start 后并行执行，WaitAll 等全部结束
    /// </summary>
    public class TaskPool
    {
        private readonly List<Action> _Works = new List<Action>();

        private Task[] _Running = new Task[0];

        /// <summary>
        /// 并行的工作数
        /// </summary>
        public int ProcessorCount { get; set; } = Environment.ProcessorCount;

        public void Add(Action aWork)
        {
            this._Works.Add(aWork);
        }

        public void Start()
        {
            this._Running = this._Works.Select(w => Task.Run(w)).ToArray();
            this._Works.Clear();
        }

        /// <summary>
        /// 等全部工作结束；都未抛出异常时为 true
        /// </summary>
        public bool WaitAll()
        {
            try
            {
                Task.WaitAll(this._Running);
                return true;
            }
            catch (AggregateException)
            {
                return false;
            }
        }
    }
}
