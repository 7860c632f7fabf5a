/*
 * Hands out one ReaderWriterLockSlim per database key string, created on first use and never
 * removed, so callers can pair the Acquire and Release methods for shared reading or exclusive
 * writing. Locks created with the default constructor do not allow recursion, so the same thread
 * acquiring twice throws, and each release must happen on the thread that acquired the lock.
 */
using System.Collections.Concurrent;
using System.Threading;
using Editor.DalInterface.Manager;
using Editor.Domain.Common;
using Pro.Common;

namespace Editor.DalSQLite.Manager
{
    public class DBLockManager : IDBLockManager
    {
        private ConcurrentDictionary<string, ReaderWriterLockSlim> _dictRdWrLock;

        private object _syncObj;
        

        public DBLockManager()
        {
            _dictRdWrLock = new ConcurrentDictionary<string, ReaderWriterLockSlim>();
            _syncObj = MyTools.NewGuid();
        }

        /// <summary>
        /// Runs inside the lock and checks the key again there, so two threads that both missed in
        /// CheckLock still store only one lock object per key.
        /// </summary>
        private void CheckLockConatin(string aKey)
        {
            lock (_syncObj)
            {
                if (!_dictRdWrLock.ContainsKey(aKey))
                {
                    _dictRdWrLock[aKey] = new ReaderWriterLockSlim();
                }
            }
        }

        private void CheckLock(string aKey)
        {
            // This check runs without the lock, which keeps the common path fast once the key
            // exists.
            if (!_dictRdWrLock.ContainsKey(aKey))
            {
                CheckLockConatin(aKey);
            }
        }

        /// <summary>
        /// 获取指定的数据库的读锁，阻塞式
        /// </summary>
        /// <param name="aKey">数据库key</param>
        public void AcquireReader(DBKey aKey)
        {
            string l_DBKey = aKey.ToString();
            this.CheckLock(l_DBKey);
            // Blocks until the read lock is granted, with no time limit.
            _dictRdWrLock[l_DBKey].EnterReadLock();
        }

        /// <summary>
        /// 获取指定的数据库的读锁，有超时机制
        /// </summary>
        /// <param name="aKey">数据库key</param>
        /// <param name="aTimeout">超时时间</param>
        /// <returns>True表示值，False表示超时了</returns>
        public bool AcquireReader(DBKey aKey, int aTimeout)
        {
            string l_DBKey = aKey.ToString();
            this.CheckLock(l_DBKey);
            // The timeout is in milliseconds, and -1 waits forever; on false the lock is not held
            // and must not be released.
            return _dictRdWrLock[l_DBKey].TryEnterReadLock(aTimeout);
        }

        /// <summary>
        /// 获取指定数据库的写锁，阻塞式
        /// </summary>
        /// <param name="aKey">数据库key</param>
        public void AcquireWriter(DBKey aKey)
        {
            string l_DBKey = aKey.ToString();
            this.CheckLock(l_DBKey);
            _dictRdWrLock[l_DBKey].EnterWriteLock();
        }

        /// <summary>
        /// 获取指定数据库的写锁，有超时机制
        /// </summary>
        /// <param name="aKey">数据库key</param>
        /// <param name="aTimeout">超时时间</param>
        /// <returns>True表示值，False表示超时了</returns>
        public bool AcquireWriter(DBKey aKey, int aTimeout)
        {
            string l_DBKey = aKey.ToString();
            this.CheckLock(l_DBKey);
            return _dictRdWrLock[l_DBKey].TryEnterWriteLock(aTimeout);
        }

        /// <summary>
        /// 释放读锁
        /// </summary>
        /// <param name="aKey">数据库key</param>
        public void ReleaseReader(DBKey aKey)
        {
            string l_DBKey = aKey.ToString();
            this.CheckLock(l_DBKey);
            // Releasing a key never acquired creates a fresh lock through CheckLock, and
            // ExitReadLock then throws because the lock is not held.
            _dictRdWrLock[l_DBKey].ExitReadLock();
        }

        /// <summary>
        /// 释放写锁    
        /// </summary>
        /// <param name="aKey">数据库key</param>
        public void ReleaseWriter(DBKey aKey)
        {
            string l_DBKey = aKey.ToString();
            this.CheckLock(l_DBKey);
            // Throws if the calling thread does not hold the write lock for this key.
            _dictRdWrLock[l_DBKey].ExitWriteLock();
        }
    }
}
