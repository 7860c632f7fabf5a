/*
 * Caches one TabsItem per database key, keyed by the key's string form, and forwards each read and
 * keyword change to that key's TabsItem. Each public accessor checks the key and calls Preload to
 * create and fill a missing entry. It then waits while any Load or Clear is running and indexes
 * the dictionary. Load and Clear raise a shared counter through BeginLoading and lower it through
 * EndLoading, and mLoading stays set until the counter returns to zero. Errors are logged and come
 * back as false, null, 0 or no effect instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using System.Collections.Concurrent;
using System.Threading;

namespace Editor.BLL.Factory
{
    public class TabsFactory
    {
        /// <summary>
        /// Readers index this without a lock while Load and Clear add and remove entries.
        /// </summary>
        static ConcurrentDictionary<string, TabsItem> mTabsDic = new ConcurrentDictionary<string, TabsItem>();
        /// <summary>
        /// Set while any Load or Clear runs; readers spin on it before using the dictionary. It is
        /// cleared only when the last running Load or Clear ends.
        /// </summary>
        private static bool mLoading = false;
        /// <summary>
        /// Serializes Load so that only one TabsItem is created per key and only one PreloadTabs
        /// call runs at a time. Clear does not take this lock.
        /// </summary>
        private static object mSyncObj = Pro.Common.MyTools.NewGuid();
        /// <summary>
        /// Counts Load and Clear calls that are in progress. For example, two overlapping loads
        /// take it 0→1→2, and mLoading clears only at the second EndLoading.
        /// </summary>
        private static int mLoadingCount = 0;
        private static readonly object mLoadingObj = new object();
        /// <summary>
        /// Both the count and the flag change under the lock that EndLoading also takes, so a
        /// decrement to zero cannot clear the flag after a new begin has set it.
        /// </summary>
        private static void BeginLoading()
        {
            lock (mLoadingObj)
            {
                mLoadingCount++;
                mLoading = true;
            }
        }
        /// <summary>
        /// Each call must pair with exactly one earlier BeginLoading. Otherwise the count goes
        /// negative, later pairs never bring it back to zero, and mLoading stays set, so readers
        /// spin without end.
        /// </summary>
        private static void EndLoading()
        {
            lock (mLoadingObj)
            {
                mLoadingCount--;
                if (mLoadingCount == 0) mLoading = false;
            }
        }
        /// <summary>
        /// The check runs outside any lock, so two threads can both find the key missing and both
        /// call Load. Load's locked recheck keeps a single entry, but PreloadTabs then runs twice.
        /// A null aKey throws on ToString, and the catch only logs it.
        /// </summary>
        public static void Preload(DBKey aKey)
        {
            try
            {
                string aQKey = aKey.ToString();
                if (mTabsDic.ContainsKey(aQKey) == false)
                {
                    Load(aKey);
                }
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
            }
        }
        /// <summary>
        /// BeginLoading runs before the wait on mSyncObj, so readers already spin while this call
        /// waits for the lock. PreloadTabs runs on every call, for a new entry or an existing one,
        /// so a direct Load call reloads an existing key.
        /// </summary>
        public static void Load(DBKey aKey)
        {
            try
            {
                BeginLoading();
                string aQKey = aKey.ToString();
                lock (mSyncObj)
                {
                    if (mTabsDic.ContainsKey(aQKey) == false)
                    {
                        mTabsDic[aQKey] = new TabsItem(aKey);
                    }
                    mTabsDic[aQKey].PreloadTabs();
                }
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
            }
            finally
            {
                // Keeps the counter balanced even when creating the TabsItem or calling
                // PreloadTabs throws.
                EndLoading();
            }
        }
        public static void Clear(DBKey aKey)
        {
            // Records whether BeginLoading ran, so the early return for a null or empty key skips
            // EndLoading and the count does not fall below zero.
            bool aBegun = false;
            try
            {
                if (aKey == null || string.IsNullOrEmpty(aKey.ToString())) return;
                BeginLoading();
                aBegun = true;
                string aQKey = aKey.ToString();
                // After the entry is removed, the next accessor's Preload builds a fresh TabsItem.
                if (mTabsDic.ContainsKey(aQKey))
                {
                    mTabsDic[aQKey].ClearTabs();
                    TabsItem outItem = null;
                    mTabsDic.TryRemove(aQKey, out outItem);
                }
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
            }
            finally
            {
                if (aBegun) EndLoading();
            }
        }
        public static bool GetTabs(DBKey aKey, long aUUID, out MTabs oWord)
        {
            oWord = null;
            try
            {
                if (aKey == null || string.IsNullOrEmpty(aKey.ToString()))
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabs DBKey 为 null ！");
                    return false;
                }
                Preload(aKey);
                // Waits in 10 ms steps until no Load or Clear is running for any key, not just
                // this one.
                while (mLoading)
                {
                    Thread.Sleep(10);
                }
                string aQKey = aKey.ToString();
                // The indexer throws KeyNotFoundException if the entry is missing, for example
                // after Clear removed it following Preload, or when creating the TabsItem failed.
                // The catch turns that into false.
                return mTabsDic[aQKey].GetTabs(aUUID, out oWord);
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
                return false;
            }
        }
        public static MTabs GetTabs(DBKey aKey, long aUUID)
        {
            MTabs oWord = null;
            try
            {
                if (aKey == null || string.IsNullOrEmpty(aKey.ToString()))
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabs DBKey 为 null ！");
                    return null;
                }
                Preload(aKey);
                while (mLoading)
                {
                    Thread.Sleep(10);
                }
                string aQKey = aKey.ToString();
                if (mTabsDic[aQKey].GetTabs(aUUID, out oWord))
                {
                    return oWord;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
                return null;
            }
        }
        public static List<MTabs> GetAllTabs(DBKey aKey)
        {
            // The out argument replaces this empty list, so it is never what the method returns.
            List<MTabs> old = new List<MTabs>();
            try
            {
                if (aKey == null || string.IsNullOrEmpty(aKey.ToString()))
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabs DBKey 为 null ！");
                    return null;
                }
                Preload(aKey);
                while (mLoading)
                {
                    Thread.Sleep(10);
                }
                string aQKey = aKey.ToString();
                if (mTabsDic[aQKey].GetAllTabs(out old))
                {
                    return old;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabs", ee);
                return null;
            }
        }
        public static long GetTabsUUID(DBKey aKey, string aWord)
        {
            try
            {
                if (aKey == null || string.IsNullOrEmpty(aKey.ToString()))
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabs DBKey 为 null ！");
                    // A bad key and a caught exception both give 0, so callers cannot tell these
                    // cases from an item result of 0.
                    return 0;
                }
                Preload(aKey);
                while (mLoading)
                {
                    Thread.Sleep(10);
                }
                string aQKey = aKey.ToString();
                return mTabsDic[aQKey].GetTabsUUID(aWord);
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
                return 0;
            }
        }
        public static long GetTabByKeywordID(DBKey aKey, long aKeywordID)
        {
            try
            {
                if (aKey == null || string.IsNullOrEmpty(aKey.ToString()))
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabs DBKey 为 null ！");
                    return 0;
                }
                Preload(aKey);
                while (mLoading)
                {
                    Thread.Sleep(10);
                }
                string aQKey = aKey.ToString();
                return mTabsDic[aQKey].GetTabsUUIDByKeywordID(aKeywordID);
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabByKeywordID", ee);
                return 0;
            }
        }
        public static void SaveNewKeywordID(DBKey aKey, long aTabID, long aKeywordID, DbConnection aConn)
        {
            try
            {
                if (aKey == null || string.IsNullOrEmpty(aKey.ToString()))
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabs DBKey 为 null ！");
                    return;
                }
                Preload(aKey);
                while (mLoading)
                {
                    Thread.Sleep(10);
                }
                string aQKey = aKey.ToString();
                // aConn is passed through. Any exception from the save is logged and not rethrown,
                // so the caller gets no signal of failure.
                mTabsDic[aQKey].SaveNewKeywordID(aTabID, aKeywordID, aConn);
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
            }
        }

        public static void RemoveKeywordID(DBKey aKey, long aTabID, long aKeywordID, DbConnection aConn)
        {
            try
            {
                if (aKey == null || string.IsNullOrEmpty(aKey.ToString()))
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error("TabsFactory GetTabs DBKey 为 null ！");
                    return;
                }
                Preload(aKey);
                while (mLoading)
                {
                    Thread.Sleep(10);
                }
                string aQKey = aKey.ToString();
                // As in SaveNewKeywordID, failures are logged and then swallowed.
                mTabsDic[aQKey].RemoveKeywordID(aTabID, aKeywordID, aConn);
            }
            catch (Exception ee)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ee);
            }
        }
    }
}
