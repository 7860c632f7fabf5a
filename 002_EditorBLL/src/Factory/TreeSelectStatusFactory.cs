/*
 * Answers whether a plan or a group is selected for one DBKey by asking static callbacks for the
 * selected IDs once and caching them. Each status method builds its dictionary on first use with a
 * double-checked lock on the instance. The volatile fields let later callers skip the lock once a
 * dictionary is set. The cached set is then kept for the life of the instance, so selection
 * changes that the callbacks report later are not seen.
 */
using Bootstrap2;
using Editor.Domain.Common;
using Pro.Common;
using System;
using System.Collections.Generic;

namespace Editor.BLL.Factory
{
    public class TreeSelectStatusFactory
    {
        #region 获取项目选中节点操作
        /// <summary>
        /// 获取选中的计划
        /// </summary>
        public static System.Func<DBKey, List<long>> GetSelectPlanFun;

        /// <summary>
        /// 获取选中的元素
        /// </summary>
        public static System.Func<DBKey, List<long>> GetSelectGroupFun;
        #endregion

        private DBKey mDBKey;

        /// <summary>
        /// Selected plan IDs used as a set, with key and value both the ID; null until the first
        /// GetPlanSelectStatus call.
        /// </summary>
        private volatile Dictionary<long, long> _PlanIDs;

        /// <summary>
        /// Selected group IDs, built the same way on the first GetGroupSelectStatus call.
        /// </summary>
        private volatile Dictionary<long, long> _GroupIDs;

        public TreeSelectStatusFactory(DBKey aKey)
        {
            mDBKey = aKey;
        }
        /// <summary>
        /// 获取计划是否选中
        /// </summary>
        /// <param name="aPlanID"></param>
        /// <returns></returns>
        public bool GetPlanSelectStatus(long aPlanID)
        {
            try
            {
                if (_PlanIDs == null)
                {
                    lock (this)
                    {
                        // Checked again inside the lock so that two first callers do not both run
                        // the callback.
                        if (_PlanIDs == null)
                        {
                            Dictionary<long, long> tmpPlanIDs = new Dictionary<long, long>();
                            // If the callback is not set yet, an empty dictionary is still stored,
                            // and this instance then reports every plan as unselected.
                            if (GetSelectPlanFun != null)
                            {
                                List<long> tmpPlans = GetSelectPlanFun(mDBKey);
                                if (tmpPlans != null)
                                {
                                    foreach (long item in tmpPlans)
                                    {
                                        // Duplicates collapse: a callback result of [4, 4, 9]
                                        // gives keys 4 and 9, so plan 9 reads as selected and plan
                                        // 5 does not.
                                        tmpPlanIDs[item] = item;
                                    }
                                }
                            }
                            _PlanIDs = tmpPlanIDs;
                        }
                    }
                }
                // The dictionary is published only after it has been filled inside the lock.
                if (_PlanIDs != null && _PlanIDs.ContainsKey(aPlanID))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions, including ones from the callback, are logged and read as not
                // selected; _PlanIDs then stays null, so the next call tries the build again.
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// 获取组是否选中
        /// </summary>
        /// <param name="aGroupID"></param>
        /// <returns></returns>
        public bool GetGroupSelectStatus(long aGroupID)
        {
            try
            {
                // Same lazy build as for plans, using GetSelectGroupFun and _GroupIDs.
                if (_GroupIDs == null)
                {
                    lock (this)
                    {
                        if (_GroupIDs == null)
                        {
                            Dictionary<long, long> tmpGroupIDs = new Dictionary<long, long>();
                            if (GetSelectGroupFun != null)
                            {
                                List<long> tmpPlans = GetSelectGroupFun(mDBKey);
                                if (tmpPlans != null)
                                {
                                    foreach (long item in tmpPlans)
                                    {
                                        tmpGroupIDs[item] = item;
                                    }
                                }
                            }
                            _GroupIDs = tmpGroupIDs;
                        }
                    }
                }
                if (_GroupIDs != null && _GroupIDs.ContainsKey(aGroupID))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }
    }
}
