/*
 * Keeps an in-memory cache of keyword groups (tabs) for one database key. The cache is loaded from
 * the tabs table and updated as keywords are attached or detached. Three maps share one lock: name
 * to UUID, UUID to the MTabs row, and UUID to that tab's keyword ID list, which is the parsed form
 * of the row's KeywordIDs JSON. PreloadTabs fills all three and records the highest UUID in
 * _TabID, which GetTabsUUID then increments to give IDs to names it has not seen. SaveNewKeywordID
 * and RemoveKeywordID change a list, write it back into the cached row as JSON and persist that
 * row with BTabs.Replace. Every public method catches and logs its own exceptions instead of
 * throwing.
 */
using Bootstrap2;
using Editor.BLL.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 关键词分组表
    /// </summary>
    public class TabsItem
    {
        /// <summary>
        /// 分组名称 = 分组UUID
        /// </summary>
        private ConcurrentDictionary<string, long> _TabsUUIDs = new ConcurrentDictionary<string, long>();
        /// <summary>
        /// 分组UUID = 分组信息
        /// </summary>
        private ConcurrentDictionary<long, MTabs> _Tabs = new ConcurrentDictionary<long, MTabs>();
        /// <summary>
        /// 分组UUID = 关键词IDs
        /// </summary>
        private ConcurrentDictionary<long, List<long>> _TabKeywordIDs = new ConcurrentDictionary<long, List<long>>();
        /// <summary>
        /// 同步锁
        /// </summary>
        private object _objLock;
        /// <summary>
        /// Highest tab UUID loaded or handed out; GetTabsUUID increments it before use, so new IDs
        /// follow the largest existing one.
        /// </summary>
        private long _TabID;

        /// <summary>
        /// Database key handed to DBHelper when PreloadTabs opens its connection.
        /// </summary>
        private DBKey mDBkey;

        public TabsItem(DBKey aKey)
        {
            // Every method that reads or changes the three maps or _TabID locks on this object, so
            // an update spanning several maps is seen as one step.
            _objLock = MyTools.NewGuid();
            mDBkey = aKey;
        }

        /// <summary>
        /// 清空所有数据
        /// </summary>
        public void ClearTabs()
        {
            try
            {
                lock (_objLock)
                {
                    _TabsUUIDs.Clear();
                    _Tabs.Clear();
                    _TabKeywordIDs.Clear();
                    // Resetting _TabID means names registered after a clear get IDs starting again
                    // at 1; PreloadTabs, by contrast, never lowers it.
                    _TabID = 0;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 预加载分组数据
        /// </summary>
        public void PreloadTabs()
        {
            try
            {
                lock (_objLock)
                {
                    // The maps are emptied but _TabID is not, so after loading it holds the larger
                    // of its previous value and the largest UUID read.
                    _TabsUUIDs.Clear();
                    _Tabs.Clear();
                    _TabKeywordIDs.Clear();

                    DBHelper tmpHelper = new DBHelper(mDBkey);

                    // Rows arrive through the reader callback while _objLock is held, so other
                    // callers wait until every row has been read rather than seeing a half-filled
                    // cache.
                    BTabs.GetDataReader(tmpHelper.Conn, null, null, null, tmpDr =>
                         {
                             while (tmpDr.Read())
                             {
                                 MTabs tmpTabs = new MTabs();
                                 BTabs.ReaderToModel(tmpDr, tmpTabs, new SqlColumn[] { });

                                 long tmpTabUUID = tmpTabs.UUID;
                                 // If two rows share a TabsName, the row read later owns the name
                                 // in _TabsUUIDs, while both rows stay in _Tabs under their own
                                 // UUIDs.
                                 _TabsUUIDs[tmpTabs.TabsName] = tmpTabUUID;
                                 _Tabs[tmpTabUUID] = tmpTabs;

                                 // Every loaded tab gets a list even when KeywordIDs is null or
                                 // empty, so later code can index the list by UUID directly.
                                 _TabKeywordIDs[tmpTabUUID] = new List<long>();
                                 if (!string.IsNullOrEmpty(tmpTabs.KeywordIDs))
                                 {
                                     _TabKeywordIDs[tmpTabUUID] = JsonHelper.Deserialize<List<long>>(tmpTabs.KeywordIDs);
                                 }

                                 // Example: rows with UUIDs 3 and 7 leave _TabID at 7, so the next
                                 // unseen name passed to GetTabsUUID gets 8.
                                 if (tmpTabUUID > _TabID)
                                 {
                                     _TabID = tmpTabUUID;
                                 }
                             }

                         }, null);
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 获取分组信息
        /// </summary>
        /// <param name="aUUID"></param>
        /// <param name="oTabs"></param>
        /// <returns></returns>
        public bool GetTabs(long aUUID, out MTabs oTabs)
        {
            bool tmpResult = false;
            oTabs = null;

            try
            {
                lock (_objLock)
                {
                    if (_Tabs.TryGetValue(aUUID, out oTabs))
                    {
                        tmpResult = true;
                    }
                    else
                    {
                        tmpResult = false;
                        // A miss returns false with oTabs null and logs the UUID together with the
                        // current stack trace.
                        ServiceLocator.GetLogParent().Print.Error(aUUID + "|分组不存在: " + new System.Diagnostics.StackTrace().ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return tmpResult;
        }

        /// <summary>
        /// 获取分组UUID
        /// </summary>
        /// <param name="aTabsName"></param>
        /// <returns></returns>
        public long GetTabsUUID(string aTabsName)
        {
            try
            {
                // Null or empty names return 0 without taking the lock; 0 is also the result when
                // an exception is caught and logged.
                if (string.IsNullOrEmpty(aTabsName))
                {
                    return 0;
                }

                long tmpUUID = 0;
                // Trimming makes " Sports " and "Sports" resolve to the same entry.
                System.String tmpTabsName = aTabsName.Trim();
                lock (_objLock)
                {
                    if (_TabsUUIDs.TryGetValue(tmpTabsName, out tmpUUID))
                    {
                        return tmpUUID;
                    }
                    else
                    {
                        // An unseen name is registered in memory only: the next ID becomes both
                        // its UUID and ID, but no keyword list and no database row are written
                        // here.
                        this._TabID++;
                        _TabsUUIDs[tmpTabsName] = this._TabID;
                        _Tabs[this._TabID] = new MTabs() { UUID = this._TabID, ID = this._TabID, TabsName = tmpTabsName };

                        tmpUUID = this._TabID;

                        return tmpUUID;
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return 0;
            }
        }

        /// <summary>
        /// 通过关键词ID,获取分组UUID
        /// </summary>
        /// <param name="aKeywordID"></param>
        /// <returns></returns>
        public long GetTabsUUIDByKeywordID(long aKeywordID)
        {
            try
            {
                // 0 is also the not-found result, so an ID of 0 returns 0 at once without
                // searching.
                if (aKeywordID == 0)
                {
                    return 0;
                }

                lock (_objLock)
                {
                    // Linear scan over every tab's list; the first match is returned, and if an ID
                    // sits in several lists, which tab wins depends on the dictionary's
                    // unspecified enumeration order.
                    foreach (var item in _TabKeywordIDs)
                    {
                        if (item.Value.Contains(aKeywordID))
                        {
                            return item.Key;
                        }
                    }
                }

                return 0;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("根据keywordid获取分组错误", ex);
                return 0;
            }
        }

        /// <summary>
        /// 获取所有分组信息
        /// </summary>
        /// <param name="oAllTabs"></param>
        /// <returns></returns>
        public bool GetAllTabs(out List<MTabs> oAllTabs)
        {
            bool tmpResult = false;
            oAllTabs = null;

            try
            {
                lock (_objLock)
                {
                    // ToList builds a new list that callers can enumerate outside the lock, but
                    // its elements are the cached MTabs instances themselves.
                    oAllTabs = _Tabs.Values.ToList();

                    tmpResult = true;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("获取分组信息错误", ex);
                oAllTabs = null;
            }

            return tmpResult;
        }

        /// <summary>
        /// 更新这个Tab下的keyword
        /// </summary>
        /// <param name="aKeywordID"></param>
        public void SaveNewKeywordID(long aTabUUID, long aKeywordID, DbConnection aConn)
        {
            // This method takes _objLock, so it does not run at the same time as the locked
            // methods that touch the same lists.
            try
            {
                lock (_objLock)
                {
                    // A missing or null list is created, so a keyword can be attached to a UUID
                    // that PreloadTabs never read, such as one just handed out by GetTabsUUID.
                    if (!_TabKeywordIDs.ContainsKey(aTabUUID) || _TabKeywordIDs[aTabUUID] == null)
                    {
                        _TabKeywordIDs[aTabUUID] = new List<long>();
                    }

                    // Adding an ID that is already listed returns early and skips the database
                    // write.
                    if (_TabKeywordIDs[aTabUUID].Contains(aKeywordID))
                    {
                        return;
                    }

                    _TabKeywordIDs[aTabUUID].Add(aKeywordID);

                    MTabs tmpTabs = new MTabs();
                    // GetTabs takes _objLock again, which works because a C# lock is re-entrant on
                    // the thread that holds it; its out value replaces the MTabs created on the
                    // line above.
                    this.GetTabs(aTabUUID, out tmpTabs);
                    // The whole list, not just the new ID, is serialized into KeywordIDs, the
                    // field PreloadTabs parses on the next load.
                    tmpTabs.KeywordIDs = JsonHelper.SerializeObject(_TabKeywordIDs[aTabUUID]);
                    _Tabs[tmpTabs.UUID] = tmpTabs;

                    // The row is persisted through the caller's connection, so a later PreloadTabs
                    // reads the updated list.
                    BTabs.Replace(aConn, new List<MTabs>() { tmpTabs });
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新这个Tab下的keyword
        /// </summary>
        /// <param name="aKeywordID"></param>
        public void RemoveKeywordID(long aTabUUID, long aKeywordID, DbConnection aConn)
        {
            try
            {
                lock (_objLock)
                {
                    // As in SaveNewKeywordID, an unknown UUID gets an empty list, which stays in
                    // place even though the method then returns.
                    if (!_TabKeywordIDs.ContainsKey(aTabUUID) || _TabKeywordIDs[aTabUUID] == null)
                    {
                        _TabKeywordIDs[aTabUUID] = new List<long>();
                    }

                    // Removing an ID that is not listed returns early with no database write.
                    if (!_TabKeywordIDs[aTabUUID].Contains(aKeywordID))
                    {
                        return;
                    }

                    // List.Remove drops only the first occurrence of the ID.
                    _TabKeywordIDs[aTabUUID].Remove(aKeywordID);

                    MTabs tmpTabs = new MTabs();
                    this.GetTabs(aTabUUID, out tmpTabs);
                    tmpTabs.KeywordIDs = JsonHelper.SerializeObject(_TabKeywordIDs[aTabUUID]);
                    _Tabs[tmpTabs.UUID] = tmpTabs;

                    BTabs.Replace(aConn, new List<MTabs>() { tmpTabs });
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
