/*
 * Checks each line of a pasted batch document against every selected parent and decides, for each
 * line and parent, whether it adds a new group, keyword or idea or updates an existing one. Check
 * dispatches on the selection's data type to one of three loops. Each loop trims every line in
 * place, splits it with the helper, calls the matching line check once per parent and reports
 * progress through the task command after each call. The line checks share the name, ID and parent
 * caches, so a plan or group fetched once is not fetched again. Nested caches keyed by parent and
 * Repeat stop a duplicate line from producing a second item, and the items, grouped by type in
 * mDicCheckItem, go back to the caller with those caches.
 */
using System;
using System.Collections.Generic;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using Editor.Domain.Common.Batch;
using Editor.Domain.CommEnum;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common.StringCache;
using System.Text.RegularExpressions;
using Bootstrap2;

namespace Editor.BLL.ImportExport.Batch
{
    /// <summary>
    /// 检测已选择对象
    /// </summary>
    public class BatchCheckSelect
    {
        /// <summary>
        /// 处理过程
        /// </summary>
        private Dictionary<EBatchDataType, List<BatchEditCheckItem>> mDicCheckItem;
        /// <summary>
        /// 计划名称[UUID]
        /// </summary>
        public Dictionary<long, string> mDicPlanName;
        /// <summary>
        /// 推广组名称[UUID]
        /// </summary>
        public Dictionary<long, string> mDicGroupName;
        /// <summary>
        /// 计划编码[UUID]
        /// </summary>
        public Dictionary<long, long> mDicPlanUuid;
        /// <summary>
        /// 推广组编码[UUID]
        /// </summary>
        public Dictionary<long, long> mDicGroupUuid;
        /// <summary>
        /// 父物料
        /// </summary>
        public Dictionary<long, long> mDicParentUuidCache;
        /// <summary>
        /// 批量帮助
        /// </summary>
        private BatchCheckHelper mHelper;
        /// <summary>
        /// 通讯实例
        /// </summary>
        private TaskCommand mComm;
        /// <summary>
        /// 字符串帮助
        /// </summary>
        private StringReference mSameString;
        /// <summary>
        /// 数据选择
        /// </summary>
        private BatchEditSelectInfo mSelectInfo;

        //已存在的对象
        //推广组
        public Dictionary<long, Dictionary<string, long>> mDicGroupCache;
        //创意
        public Dictionary<long, Dictionary<long, Dictionary<string, long>>> mDicIdeaCache;
        //关键字
        public Dictionary<long, Dictionary<long, Dictionary<string, long>>> mDicKeywordCache;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="aComm"></param>
        /// <param name="aSameString"></param>
        /// <param name="aSelectResult"></param>
        public BatchCheckSelect(TaskCommand aComm, StringReference aSameString, BatchEditSelectInfo aSelectResult)
        {
            // Buckets of check items keyed by item type, filled only through AddCheckItem and
            // handed to the caller as the result's DicCheckItem.
            mDicCheckItem = new Dictionary<EBatchDataType, List<BatchEditCheckItem>>();

            // Name and ID maps are keyed by the UUID of a plan or group, and the ID maps store the
            // ID carried by the record or item at the time it is recorded.
            mDicPlanName = new Dictionary<long, string>();
            mDicGroupName = new Dictionary<long, string>();
            mDicPlanUuid = new Dictionary<long, long>();
            mDicGroupUuid = new Dictionary<long, long>();

            // Maps a group UUID to the UUID of its plan; the keyword and idea checks read it to
            // find the plan when the group is already known.
            mDicParentUuidCache = new Dictionary<long, long>();

            // The helper splits each line into columns and builds the check items, including
            // required-field errors.
            mHelper = new BatchCheckHelper();

            // Existing-object caches: groups are keyed by plan UUID then Repeat, while ideas and
            // keywords are keyed by plan UUID, then group UUID, then Repeat. Each Repeat maps to
            // the UUID chosen for it, so a later line with the same Repeat under the same parents
            // is skipped.
            mDicGroupCache = new Dictionary<long, Dictionary<string, long>>();
            mDicIdeaCache = new Dictionary<long, Dictionary<long, Dictionary<string, long>>>();
            mDicKeywordCache = new Dictionary<long, Dictionary<long, Dictionary<string, long>>>();

            try
            {
                //传入参数
                mComm = aComm;
                // The selection supplies the document lines, the selected parent UUIDs, the data
                // type and the Replace flag, and its Document array is rewritten in place by the
                // checks.
                mSelectInfo = aSelectResult;
                mSameString = aSameString;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 001 ", e);
            }
        }

        /// <summary>
        /// 检测
        /// </summary>
        /// <returns></returns>
        public BatchEditCheckResult Check()
        {
            // Any data type other than group, keyword or idea falls through and returns this fresh
            // result untouched.
            BatchEditCheckResult oResult = new BatchEditCheckResult();

            try
            {
                //处理文件
                switch (mSelectInfo.DataType)
                {
                    //查找推广组
                    case EDataType.Group:
                        // For groups the selected parents are plan UUIDs; for keywords and ideas
                        // they are group UUIDs, as the line checks look them up.
                        oResult = CheckByGroup();
                        break;
                    case EDataType.Keyword:
                        oResult = CheckByKeyword();
                        break;
                    case EDataType.Idea:
                        oResult = CheckByIdea();
                        break;
                }
            }
            catch (Exception e)
            {
                // Exceptions escaping a check are logged here and the default result is returned,
                // so the caller gets a result object instead of the throw.
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 004 ", e);
            }

            return oResult;
        }

        /// <summary>
        /// 以推广组为条件
        /// </summary>
        /// <returns></returns>
        private BatchEditCheckResult CheckByGroup()
        {
            BatchEditCheckResult oResult = new BatchEditCheckResult();

            try
            {
                //没有数据
                if (mSelectInfo.Document == null || mSelectInfo.Document.Length == 0)
                {
                    // An absent or empty document counts as success at once: no progress is
                    // reported and none of the dictionaries are attached.
                    oResult.Result = true;
                    return oResult;
                }

                // Progress counts one step per line per selected parent, e.g. 4 lines and 3 plans
                // give 12 steps.
                int iTotalCount = mSelectInfo.Document.Length * mSelectInfo.SelectParent.Count;
                int iCurrentCount = 0;

                //处理文件
                for (int i = 0; i < mSelectInfo.Document.Length; i++)
                {
                    //***************************************************************************

                    //去除\t
                    string sFilter = "^\t+|\t+$";
                    string sLine = mSelectInfo.Document[i]; ;

                    // Only tabs at either end are removed, so a tab inside the line still
                    // separates columns for GetBatchLine (the batch exports write tab-separated
                    // lines).
                    sLine = Regex.Replace(sLine, sFilter, "").Trim();
                    // The cleaned line is written back into the shared document, so later steps
                    // see the line without surrounding tabs and spaces.
                    mSelectInfo.Document[i] = sLine;

                    //***************************************************************************

                    //去除空行
                    if (string.IsNullOrEmpty(sLine))
                    {
                        // A blank line is skipped for every parent at once, so it advances the
                        // count by the parent total and keeps the final value equal to
                        // iTotalCount; e.g. with 3 plans, a blank second line moves the count from
                        // 3 to 6.
                        iCurrentCount += mSelectInfo.SelectParent.Count;
                        mComm.ReportValue(iCurrentCount, iTotalCount, null);
                        continue;
                    }

                    //***************************************************************************

                    //转换
                    string[] aData = mHelper.GetBatchLine(sLine);

                    // The line is split once and the same columns are checked against every
                    // selected plan, so one group name can yield one check item per plan.
                    foreach (long parentUuid in mSelectInfo.SelectParent)
                    {
                        List<EBatchDataType> specicalResult = CheckGroupLine(i, aData, parentUuid);
                        iCurrentCount++;
                        // The list returned for this parent goes out with the progress value; it
                        // is null when the line check caught an exception and empty when the group
                        // was already handled for this plan.
                        mComm.ReportValue(iCurrentCount, iTotalCount,specicalResult);
                    }
                }

                //***************************************************************************

                oResult.DicCheckItem = mDicCheckItem;
                // The name and ID maps filled during the checks go back with the check items so
                // the caller can label each item by its plan and group.
                oResult.DicGroupName = mDicGroupName;
                oResult.DicPlanName = mDicPlanName;
                oResult.DicGroupUuid = mDicGroupUuid;
                oResult.DicPlanUuid = mDicPlanUuid;

                // The selection is returned too, carrying the document lines trimmed above.
                oResult.SelectInfo = mSelectInfo;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 005 ", e);
            }

            return oResult;
        }

        /// <summary>
        /// 查找推广组
        /// </summary>
        /// <param name="iLine"></param>
        /// <returns></returns>
        private List<EBatchDataType> CheckGroupLine(int iLine, string[] aLine, long parentUuid)
        {
            // Returns the item types produced for this line and plan: Ignore for a missing name,
            // GroupUpdate or GroupAdd when the group is first seen, an empty list for a duplicate,
            // or null after a caught exception.
            List<EBatchDataType> ret = new List<EBatchDataType>();

            try
            {
                //获取列必填项
                string sName = "";

                //推广组名称
                {
                    int iIndex = 0;
                    //没有一列
                    if (aLine.Length <= iIndex || string.IsNullOrEmpty(aLine[iIndex]))
                    {
                        // A missing or empty first column makes a required-field error item for
                        // the group-name column, and the line is not checked further for this
                        // plan.
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem_RequiredError(iLine,
                            BatchColumnSource.Contain_Group_Source[iIndex]);
                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.Ignore);
                        return ret;
                    }
                    sName = aLine[iIndex];
                }

                long uParentUuid = parentUuid;

                //***************************************************************************
                if (mDicPlanName.ContainsKey(uParentUuid))
                {
                    //已存在
                }
                else
                {
                    //查找上级是否已经存在
                    MPlan pItem = BPlan.GetByIndex(mComm.Key, uParentUuid);
                    // The plan's name and ID are fetched only when this plan UUID is not cached
                    // yet, then reused for the rest of the document.
                    mDicPlanName[uParentUuid] = pItem.Name;
                    mDicPlanUuid[uParentUuid] = pItem.ID;
                }

                //***************************************************************************

                //***************************************************************************
                //对象格式编码 以获取Repeat
                MGroup item = new MGroup();
                item.Name = sName;
                // Only the name is filled in before UpdateRepeat, which sets the Repeat key that
                // the duplicate check and the database lookup match on.
                BGroup.UpdateRepeat(item);
                //***************************************************************************

                //*******************************************************************************

                //设置参数
                if (!mDicGroupCache.ContainsKey(uParentUuid))
                {
                    mDicGroupCache[uParentUuid] = new Dictionary<string, long>();
                }

                // A Repeat already cached under this plan means an earlier line produced the same
                // group, so no second item is made and the list stays empty.
                if (!mDicGroupCache[uParentUuid].ContainsKey(item.Repeat))
                {
                    MGroup pItem = null;

                    // With Replace set no lookup happens, so every newly seen group is treated as
                    // new and gets a fresh UUID.
                    if (!mSelectInfo.Replace)
                    {
                        //查找是否存在
                        pItem = BGroup.GetByRepeat(mComm.Key, uParentUuid, item.Repeat,
                            JW_Group.UUID, JW_Group.ID
                            );
                    }

                    // A match reuses the stored UUID and ID, so the group is marked for update
                    // instead of being created.
                    if (pItem != null)
                    {
                        //存在
                        item.UUID = pItem.UUID;
                        item.ID = pItem.ID;

                        //***************************************************************************
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem(iLine,
                            EBatchDataType.GroupUpdate,
                            item.UUID, uParentUuid, 0);

                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.GroupUpdate);
                        //***************************************************************************
                    }
                    else
                    {
                        //不存在,创建UUID
                        item.UUID = GuidFactory.GetGuid(mComm.Key);

                        //***************************************************************************
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem(iLine,
                            EBatchDataType.GroupAdd,
                             item.UUID, uParentUuid, 0);

                        // The UUID from GuidFactory identifies the new group both in this check
                        // item and in the caches below.
                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.GroupAdd);
                        //***************************************************************************
                    }

                    // The chosen UUID is remembered under plan and Repeat, which is what sends
                    // later duplicate lines into the skip path.
                    mDicGroupCache[uParentUuid][item.Repeat] = item.UUID;
                }

                //*******************************************************************************

                //Check
                mDicGroupName[item.UUID] = item.Name;
                // Group name, ID and plan are recorded under the group UUID so the caller and
                // later lookups can resolve them.
                mDicGroupUuid[item.UUID] = item.ID;
                mDicParentUuidCache[item.UUID] = uParentUuid;

                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 005 ", e);
                // A null return still counts as a progress step in the caller.
                return null;
            }
        }

        /// <summary>
        /// 以关键字为条件
        /// </summary>
        /// <returns></returns>
        private BatchEditCheckResult CheckByKeyword()
        {
            BatchEditCheckResult oResult = new BatchEditCheckResult();

            try
            {
                //没有数据
                if (mSelectInfo.Document == null || mSelectInfo.Document.Length == 0)
                {
                    // Same empty-document success path as the group check.
                    oResult.Result = true;
                    return oResult;
                }

                // Here each selected parent is a group UUID; e.g. 5 lines and 2 groups give 10
                // progress steps.
                int iTotalCount = mSelectInfo.Document.Length*mSelectInfo.SelectParent.Count;
                int iCurrentCount = 0;

                //处理文件
                for (int i = 0; i < mSelectInfo.Document.Length; i++)
                {
                    //***************************************************************************

                    //去除\t
                    string sFilter = "^\t+|\t+$";
                    string sLine = mSelectInfo.Document[i]; ;

                    sLine = Regex.Replace(sLine, sFilter, "").Trim();
                    // Lines are trimmed and written back exactly as in the group check.
                    mSelectInfo.Document[i] = sLine;

                    //***************************************************************************

                    //去除空行
                    if (string.IsNullOrEmpty(sLine))
                    {
                        // A blank line advances progress by the number of groups, matching what
                        // the inner loop would add.
                        iCurrentCount += mSelectInfo.SelectParent.Count;
                        mComm.ReportValue(iCurrentCount, iTotalCount, null);
                        continue;
                    }

                    //***************************************************************************

                    //转换
                    string[] aData = mHelper.GetBatchLine(sLine);

                    foreach (long parentUuid in mSelectInfo.SelectParent)
                    {
                        // Each keyword line is checked under every selected group.
                        List<EBatchDataType> specicalResult = CheckKeywordLine(i, aData, parentUuid);
                        iCurrentCount++;
                        mComm.ReportValue(iCurrentCount, iTotalCount, specicalResult);
                    }
                }

                //***************************************************************************

                oResult.DicCheckItem = mDicCheckItem;
                // These maps include the groups and plans that the keyword checks fetched from the
                // database.
                oResult.DicGroupName = mDicGroupName;
                oResult.DicPlanName = mDicPlanName;
                oResult.DicGroupUuid = mDicGroupUuid;
                oResult.DicPlanUuid = mDicPlanUuid;

                oResult.SelectInfo = mSelectInfo;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 006 ", e);
            }

            return oResult;
        }

        /// <summary>
        /// 检查一行
        /// </summary>
        /// <param name="iLine"></param>
        /// <returns></returns>
        private List<EBatchDataType> CheckKeywordLine(int iLine, string[] aLine, long parentUuid)
        {
            // Returns Ignore, KeywordUpdate or KeywordAdd, an empty list for a duplicate keyword,
            // or null when the group or its plan cannot be found or an exception is caught.
            List<EBatchDataType> ret = new List<EBatchDataType>();
            try
            {
                //获取列必填项
                string sName = "";

                //关键字名称
                {
                    int iIndex = 0;
                    //没有一列
                    if (aLine.Length <= iIndex || string.IsNullOrEmpty(aLine[iIndex]))
                    {
                        // A missing keyword in the first column yields a required-field error for
                        // the keyword column.
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem_RequiredError(iLine,
                            BatchColumnSource.Contain_Keyword_Source[iIndex]);

                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.Ignore);
                        return ret;
                    }
                    sName = aLine[iIndex];
                }

                long uParentName = 0;
                long uGrandParentName = 0;

                //***************************************************************************
                if (mDicGroupName.ContainsKey(parentUuid))
                {
                    //已存在
                    uGrandParentName = mDicParentUuidCache[parentUuid];
                }
                else
                {
                    //查找上级是否已经存在
                    MPlan pGrandItem = null;
                    // An unseen group is loaded, then its plan through PlanUUID; if either is
                    // missing, an error is logged and null is returned with no check item for the
                    // line.
                    MGroup pItem = BGroup.GetByIndex(mComm.Key, parentUuid);
                    if (pItem != null)
                    {
                        uParentName = pItem.PlanUUID;
                        pGrandItem = BPlan.GetByIndex(mComm.Key, uParentName);
                        if (pGrandItem != null)
                        {
                            uGrandParentName = pGrandItem.UUID;
                        }
                        else
                        {
                            ServiceLocator.GetLogParent().Print.Error("推广组未找到祖父计划");
                            return null;
                        }
                    }
                    else
                    {
                        ServiceLocator.GetLogParent().Print.Error("推广组未找到祖父计划");
                        return null;
                    }

                    // Group and plan details are cached and the group is linked to its plan, so
                    // the next line under this group takes the cached branch, which reads the plan
                    // UUID back from mDicParentUuidCache.
                    mDicGroupName[pItem.UUID] = pItem.Name;
                    mDicGroupUuid[pItem.UUID] = pItem.ID;
                    mDicPlanName[pGrandItem.UUID] = pGrandItem.Name;
                    mDicPlanUuid[pGrandItem.UUID] = pGrandItem.ID;

                    mDicParentUuidCache[pItem.UUID] = pGrandItem.UUID;
                }

                //***************************************************************************

                //***************************************************************************
                //对象格式编码 以获取Repeat
                MKeyword item = new MKeyword();
                item.Word = sName;
                // UpdateRepeat fills in the Repeat key from the keyword text set just above.
                BKeyword.UpdateRepeat(item);
                //***************************************************************************

                //***************************************************************************
                
                //设置参数
                if (!mDicKeywordCache.ContainsKey(uGrandParentName))
                {
                    // The keyword cache is nested by plan, then group, then Repeat, so the same
                    // word under two different groups is checked separately.
                    mDicKeywordCache[uGrandParentName] = new Dictionary<long, Dictionary<string, long>>();
                }

                if (!mDicKeywordCache[uGrandParentName].ContainsKey(parentUuid))
                {
                    mDicKeywordCache[uGrandParentName][parentUuid] = new Dictionary<string, long>();
                }

                // A Repeat already seen under this plan and group skips the lookup and adds no
                // item.
                if (!mDicKeywordCache[uGrandParentName][parentUuid].ContainsKey(item.Repeat))
                {
                    MKeyword pItem = null;

                    // Replace skips the database lookup, so every newly seen keyword gets a new
                    // UUID.
                    if (!mSelectInfo.Replace)
                    {
                        //查找是否存在
                        pItem = BKeyword.GetByRepeat(mComm.Key, uGrandParentName, parentUuid, item.Repeat,
                          JW_Keyword.UUID, JW_Keyword.ID
                          );
                    }

                    // The existing keyword's UUID is reused, and the item is given the plan UUID
                    // then the group UUID, where the group check passes the plan and 0.
                    if (pItem != null)
                    {
                        //存在
                        item.UUID = pItem.UUID;

                        //***************************************************************************
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem(iLine,
                            EBatchDataType.KeywordUpdate,
                            item.UUID, uGrandParentName, parentUuid);

                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.KeywordUpdate);
                        //***************************************************************************
                    }
                    else
                    {
                        //不存在,创建UUID
                        item.UUID = GuidFactory.GetGuid(mComm.Key);

                        //***************************************************************************
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem(iLine,
                            EBatchDataType.KeywordAdd,
                             item.UUID, uGrandParentName, parentUuid);

                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.KeywordAdd);
                        //***************************************************************************
                    }

                    // Records the UUID under plan, group and Repeat so that identical later lines
                    // are detected as duplicates.
                    mDicKeywordCache[uGrandParentName][parentUuid][item.Repeat] = item.UUID;
                }
                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 006 ", e);
                return null;
            }
        }

        /// <summary>
        /// 以创意为条件
        /// </summary>
        /// <returns></returns>
        private BatchEditCheckResult CheckByIdea()
        {
            BatchEditCheckResult oResult = new BatchEditCheckResult();

            try
            {
                //没有数据
                if (mSelectInfo.Document == null || mSelectInfo.Document.Length == 0)
                {
                    // Empty document: success without progress, as in the other two paths.
                    oResult.Result = true;
                    return oResult;
                }

                // Selected parents are group UUIDs here too, and the total number of steps is
                // lines times groups.
                int iTotalCount = mSelectInfo.Document.Length * mSelectInfo.SelectParent.Count;
                int iCurrentCount = 0;

                //处理文件
                for (int i = 0; i < mSelectInfo.Document.Length; i++)
                {
                    //***************************************************************************

                    //去除\t
                    string sFilter = "^\t+|\t+$";
                    string sLine = mSelectInfo.Document[i]; ;

                    sLine = Regex.Replace(sLine, sFilter, "").Trim();
                    mSelectInfo.Document[i] = sLine;

                    //***************************************************************************

                    //去除空行
                    if (string.IsNullOrEmpty(sLine))
                    {
                        // Blank lines advance progress by one step per group.
                        iCurrentCount += mSelectInfo.SelectParent.Count;
                        mComm.ReportValue(iCurrentCount, iTotalCount, null);
                        continue;
                    }

                    //***************************************************************************

                    //转换
                    string[] aData = mHelper.GetBatchLine(sLine);

                    foreach (long parentUuid in mSelectInfo.SelectParent)
                    {
                        // Each idea line is checked under every selected group.
                        List<EBatchDataType> specicalResult = CheckIdeaLine(i, aData, parentUuid);
                        iCurrentCount++;
                        mComm.ReportValue(iCurrentCount, iTotalCount, specicalResult);
                    }
                }

                //***************************************************************************

                oResult.DicCheckItem = mDicCheckItem;
                oResult.DicGroupName = mDicGroupName;
                oResult.DicPlanName = mDicPlanName;
                oResult.DicGroupUuid = mDicGroupUuid;
                oResult.DicPlanUuid = mDicPlanUuid;

                oResult.SelectInfo = mSelectInfo;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 007 ", e);
            }

            return oResult;
        }


        /// <summary>
        /// 检查一行
        /// </summary>
        /// <param name="iLine"></param>
        /// <returns></returns>
        private List<EBatchDataType> CheckIdeaLine(int iLine, string[] aLine, long parentUuid)
        {
            // Returns Ignore, IdeaUpdate, IdeaAdd, an empty list for a duplicate, or null when the
            // group or plan is missing or an exception is caught.
            List<EBatchDataType> ret = new List<EBatchDataType>();
            try
            {
                //获取列必填项
                string sName = "";

                //创意名称
                {
                    int iIndex = 0;
                    //没有一列
                    if (aLine.Length <= iIndex || string.IsNullOrEmpty(aLine[iIndex]))
                    {
                        // The first column is required; without it a required-field error for the
                        // first idea column is recorded.
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem_RequiredError(iLine,
                            BatchColumnSource.Contain_Idea_Source[iIndex]);

                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.Ignore);
                        return ret;
                    }
                    sName = aLine[iIndex];
                }

                long uParentName = 0;
                long uGrandParentName = 0;

                //***************************************************************************
                if (mDicGroupName.ContainsKey(parentUuid))
                {
                    //已存在
                    uGrandParentName = mDicParentUuidCache[parentUuid];
                }
                else
                {
                    //查找上级是否已经存在
                    MPlan pGrandItem = null;
                    // Group and plan lookups, and the caching that follows, work as in the keyword
                    // check.
                    MGroup pItem = BGroup.GetByIndex(mComm.Key, parentUuid);
                    if (pItem != null)
                    {
                        uParentName = pItem.PlanUUID;
                        pGrandItem = BPlan.GetByIndex(mComm.Key, uParentName);
                        if (pGrandItem != null)
                        {
                            uGrandParentName = pGrandItem.UUID;
                        }
                        else
                        {
                            ServiceLocator.GetLogParent().Print.Error("父推广组未找到祖父计划");
                            return null;
                        }
                    }
                    else
                    {
                        ServiceLocator.GetLogParent().Print.Error("父推广组未找到祖父计划");
                        return null;
                    }

                    mDicGroupName[pItem.UUID] = pItem.Name;
                    mDicGroupUuid[pItem.UUID] = pItem.ID;
                    mDicPlanName[pGrandItem.UUID] = pGrandItem.Name;
                    mDicPlanUuid[pGrandItem.UUID] = pGrandItem.ID;

                    // Linking the group to its plan lets later idea lines under the same group
                    // take the cached branch.
                    mDicParentUuidCache[pItem.UUID] = pGrandItem.UUID;
                }

                //***************************************************************************

                //***************************************************************************
                string sDesc2 = "";
                {
                    // Columns 1 and 2 are optional descriptions, and a short row leaves them
                    // empty; e.g. a row with only a title gets two empty descriptions.
                    int iIndex = 2;
                    if (aLine.Length > iIndex)
                    {
                        sDesc2 = aLine[iIndex];
                    }
                }

                string sDesc1 = "";
                {
                    int iIndex = 1;
                    if (aLine.Length > iIndex)
                    {
                        sDesc1 = aLine[iIndex];
                    }
                }

                //***************************************************************************

                //***************************************************************************
                //对象格式编码 以获取Repeat
                MIdea item = new MIdea();
                // Title and both descriptions are set before UpdateRepeat, so the Repeat key it
                // fills in can take all three into account; two lines count as one idea only when
                // their Repeat keys match.
                item.Title = sName;
                item.Desc1 = sDesc1;
                item.Desc2 = sDesc2;
                BIdea.UpdateRepeat(item);
                //***************************************************************************

                //***************************************************************************
                //设置参数
                if (!mDicIdeaCache.ContainsKey(uGrandParentName))
                {
                    // This uses the same plan, group and Repeat nesting as the keyword cache.
                    mDicIdeaCache[uGrandParentName] = new Dictionary<long, Dictionary<string, long>>();
                }

                if (!mDicIdeaCache[uGrandParentName].ContainsKey(parentUuid))
                {
                    mDicIdeaCache[uGrandParentName][parentUuid] = new Dictionary<string, long>();
                }

                if (!mDicIdeaCache[uGrandParentName][parentUuid].ContainsKey(item.Repeat))
                {
                    MIdea pItem = null;

                    // With Replace set the database is not searched, so each distinct Repeat
                    // becomes an add.
                    if (!mSelectInfo.Replace)
                    {
                        //查找是否存在
                        pItem = BIdea.GetByRepeat(mComm.Key, uGrandParentName, parentUuid, item.Repeat,
                            JW_Idea.UUID, JW_Idea.ID
                                                );
                    }

                    // A matching idea keeps its UUID and is queued for update under its plan and
                    // group.
                    if (pItem != null)
                    {
                        //存在
                        item.UUID = pItem.UUID;

                        //***************************************************************************
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem(iLine,
                            EBatchDataType.IdeaUpdate,
                            item.UUID, uGrandParentName, parentUuid);

                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.IdeaUpdate);
                        //***************************************************************************
                    }
                    else
                    {
                        //不存在,创建UUID
                        item.UUID = GuidFactory.GetGuid(mComm.Key);

                        //***************************************************************************
                        BatchEditCheckItem cScheckItem = mHelper.GetProgressItem(iLine,
                            EBatchDataType.IdeaAdd,
                             item.UUID, uGrandParentName, parentUuid);

                        AddCheckItem(cScheckItem);
                        ret.Add(EBatchDataType.IdeaAdd);
                        //***************************************************************************
                    }

                    // Remembering the UUID under plan, group and Repeat makes later identical
                    // lines return an empty list.
                    mDicIdeaCache[uGrandParentName][parentUuid][item.Repeat] = item.UUID;
                }
                return ret;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 007 ", e);
                return null;
            }
        }



        /// <summary>
        /// 放入数组
        /// </summary>
        /// <param name="cItem"></param>
        private void AddCheckItem(BatchEditCheckItem cItem)
        {
            try
            {
                // Buckets are created on first use of each item type, so the result holds only the
                // types that occurred, and items keep the order in which lines and parents were
                // checked.
                if (!mDicCheckItem.ContainsKey(cItem.DataType))
                {
                    mDicCheckItem[cItem.DataType] = new List<BatchEditCheckItem>();
                }

                mDicCheckItem[cItem.DataType].Add(cItem);
            }
            catch (Exception e)
            {
                // A failure here is only logged, and the line check still reports its type to the
                // caller.
                ServiceLocator.GetLogParent().Print.Error("BatchCheckSelect 002 ", e);
            }
        }
    }
}
