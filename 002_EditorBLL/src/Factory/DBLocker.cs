using System;
using System.Collections.Concurrent;
using System.Threading;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 一个数据库（按 DBKey 的 Key）的批量修改锁：Lock 取得，Dispose 释放
    /// </summary>
    public class DBLocker : IDisposable
    {
        private static readonly ConcurrentDictionary<string, object> _Locks = new ConcurrentDictionary<string, object>();

        private readonly object _Lock;

        private bool _Taken;

        public DBLocker(DBKey aKey)
        {
            this._Lock = _Locks.GetOrAdd(aKey.Key ?? string.Empty, aName => new object());
        }

        public void Lock()
        {
            Monitor.Enter(this._Lock, ref this._Taken);
        }

        public void Dispose()
        {
            if (this._Taken)
            {
                this._Taken = false;
                Monitor.Exit(this._Lock);
            }
        }
    }
}
