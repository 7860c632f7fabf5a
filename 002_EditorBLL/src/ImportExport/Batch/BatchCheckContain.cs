/*
 * Pre-checks the lines of a batch-add text before anything is written. Each line of the selected
 * document is split into columns and resolved to a plan, a group and then an idea or keyword, and
 * each row is marked as adding new objects or updating existing ones. Check picks the per-type
 * pass from the selection's data type. That pass cleans each line, calls the matching per-line
 * method and reports progress through the task command after every line. The per-line methods
 * share the instance dictionaries, so a name repeated across lines resolves to one UUID, is queued
 * once and hits the database only on a cache miss. The caches are never cleared, so a second Check
 * on the same instance starts from the first run's entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Text.RegularExpressions;
using Editor.Domain.CommEnum;
using Editor.Domain;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Common.Batch;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Pro.Common;
using System.Runtime.CompilerServices;
using Editor.Domain.Common.StringCache;

namespace Editor.BLL.ImportExport.Batch
{
    /// <summary>
    /// 批量添加检查相关元素
    /// </summary>
    public class BatchCheckContain
    {
        /// <summary>
        /// 最终检查结果
        /// </summary>
        Dictionary<EBatchDataType, List<BatchEditCheckItem>> mDicCheckItem;
        /// <summary>
        /// 计划UUID - 计划名
        /// </summary>
        public Dictionary<long, string> mDicPlanName;
        /// <summary>
        /// 组UUID - 组名
        /// </summary>
        public Dictionary<long, string> mDicGroupName;
        /// <summary>
        /// 计划UUID - 计划ID
        /// </summary>
        public Dictionary<long, long> mDicPlanUuid;
        /// <summary>
        /// 组UUID - 组ID
        /// </summary>
        public Dictionary<long, long> mDicGroupUuid;

        /// <summary>
        /// Builds the check items and splits each cleaned line into columns. It is created in the
        /// constructor and used by all three per-type passes.
        /// </summary>
        BatchCheckHelper mHelper;
        /// <summary>
        /// Task command that supplies the Key passed to every database lookup and GUID request, and
        /// receives the per-line progress reports.
        /// </summary>
        TaskCommand mComm;

        StringReference mSameString;

        /// <summary>
        /// Selection being checked. DataType picks the pass, Document holds the raw lines, which
        /// are cleaned in place during the pass, and Replace decides whether existing groups,
        /// keywords or ideas are looked up at all.
        /// </summary>
        BatchEditSelectInfo mSelectInfo;

        //组相关的缓存
        /// <summary>
        /// 计划UUID ， 组名 , 组UUID
        /// </summary>
        public Dictionary<long, Dictionary<string, long>> mDicGroupCache;
        /// <summary>
        /// 计划UUID ， 组UUID , 创意名 , 创意UUID
        /// </summary>
        public Dictionary<long, Dictionary<long, Dictionary<string, long>>> mDicIdeaCache;
        /// <summary>
        /// 计划UUID ， 组UUID , 关键词名 , 关键词UUID
        /// </summary>
        public Dictionary<long, Dictionary<long, Dictionary<string, long>>> mDicKeywordCache;
        /// <summary>
        /// 计划名 , 计划 UUID
        /// </summary>
        public Dictionary<string, long> mDicPlanCache;
        /// <summary>
        /// Creates every dictionary up front so the check methods can index them without null
        /// checks, then stores the arguments. Nothing is validated here, so a null selection only
        /// fails later inside Check, where the exception is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BatchCheckContain(TaskCommand aComm, StringReference aSameString, BatchEditSelectInfo aSelectResult)
        {
            mDicCheckItem = new Dictionary<EBatchDataType, List<BatchEditCheckItem>>();
            mDicPlanName = new Dictionary<long, string>();
            mDicGroupName = new Dictionary<long, string>();
            mDicPlanUuid = new Dictionary<long, long>();
            mDicGroupUuid = new Dictionary<long, long>();
            mHelper = new BatchCheckHelper();
            // The cache dictionaries are keyed by the Repeat value that each business class
            // computes from a name, not by the raw name. Two names that give the same Repeat
            // therefore count as one object.
            mDicGroupCache = new Dictionary<long, Dictionary<string, long>>();
            mDicIdeaCache = new Dictionary<long, Dictionary<long, Dictionary<string, long>>>();
            mDicKeywordCache = new Dictionary<long, Dictionary<long, Dictionary<string, long>>>();
            mDicPlanCache = new Dictionary<string, long>();

            try
            {
                mComm = aComm;
                mSelectInfo = aSelectResult;
                mSameString = aSameString;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41004), ex);
            }
        }

        /// <summary>
        /// Dispatches to the pass for the selected data type and returns its result. For any other
        /// data type, or if the dispatch itself throws, the fresh default result is returned and
        /// the exception is only logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BatchEditCheckResult Check()
        {
            BatchEditCheckResult aResult = new BatchEditCheckResult();
            try
            {
                switch (mSelectInfo.DataType)
                {
                    case EDataType.Group: aResult = CheckGroup(); break;
                    case EDataType.Idea: aResult = CheckIdea(); break;
                    case EDataType.Keyword: aResult = CheckKeyword(); break;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41042), ex);
            }
            return aResult;
        }
        /// <summary>
        /// 组
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BatchEditCheckResult CheckGroup()
        {
            BatchEditCheckResult aResult = new BatchEditCheckResult();
            try
            {
                // An absent or empty document counts as a passed check: Result is set true and
                // none of the dictionaries are attached.
                if (mSelectInfo.Document == null || mSelectInfo.Document.Length == 0)
                {
                    aResult.Result = true;
                    return aResult;
                }

                // aMax counts blank lines too, so a pass that finishes reports aMax of aMax. For
                // example, 5 lines with 2 blank ones give reports 1/5 through 5/5.
                var aMax = mSelectInfo.Document.Length;
                var aDone = 0;
                for (int i = 0; i < mSelectInfo.Document.Length; i++)
                {
                    // The pattern is read from the string table on every iteration, and whatever
                    // it matches is removed before trimming.
                    string aBRPattern = StringTable.StringTable.GetString(41056);
                    string aDoucment = mSelectInfo.Document[i];
                    aDoucment = Regex.Replace(aDoucment, aBRPattern, "").Trim();
                    // Writes the cleaned text back into the selection, so the SelectInfo attached
                    // to the result holds the cleaned lines rather than the raw ones.
                    mSelectInfo.Document[i] = aDoucment;

                    // A blank line still advances the progress count, but it reports a null
                    // outcome and files no check item.
                    if (string.IsNullOrEmpty(aDoucment))
                    {
                        aDone++;
                        mComm.ReportValue(aDone, aMax, null);
                        continue;
                    }

                    // The per-line check returns the actions queued for this row, or null if it
                    // threw, and that list travels with the progress report.
                    string[] aData = mHelper.GetBatchLine(aDoucment);
                    List<EBatchDataType> aPreResult = CheckLineContain_Group(i, aData);
                    aDone++;
                    mComm.ReportValue(aDone, aMax, aPreResult);

                }

                // These are references to the instance dictionaries, not copies, so anything later
                // added to them also shows through the result.
                aResult.DicCheckItem = mDicCheckItem;
                aResult.DicGroupName = mDicGroupName;
                aResult.DicPlanName = mDicPlanName;
                aResult.DicGroupUuid = mDicGroupUuid;
                aResult.DicPlanUuid = mDicPlanUuid;
                aResult.SelectInfo = mSelectInfo;
            }
            catch (Exception ex)
            {
                // The per-line methods catch their own errors, so this only sees failures from
                // cleaning, splitting or reporting. In that case the dictionaries are never
                // attached and the caller gets a result holding only its defaults.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41078), ex);
            }

            return aResult;
        }
        /// <summary>
        /// 逐行检查新添加组数据
        /// </summary>
        /// <param name="aLineIndex"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EBatchDataType> CheckLineContain_Group(int aLineIndex, string[] aData)
        {
            // Resolves one row of group data. Column 0 is the plan name and column 1 the group
            // name, and both are required. Returns the actions queued for the row, a single Ignore
            // for a rejected row, or null after a logged exception.
            List<EBatchDataType> aResult = new List<EBatchDataType>();
            try
            {
                string aPlanName = "";
                const int aPlanNameIndex = 0;
                // A short row or an empty plan column files a required-field error, using the
                // entry at the same index of Contain_Group_Source, and stops without examining
                // later columns.
                if (aData.Length <= aPlanNameIndex || string.IsNullOrEmpty(aData[aPlanNameIndex]))
                {
                    var aCheckItemPlanError = mHelper.GetProgressItem_RequiredError(aLineIndex, BatchColumnSource.Contain_Group_Source[aPlanNameIndex]);
                    AddCheckItem(aCheckItemPlanError);
                    aResult.Add(EBatchDataType.Ignore);
                    return aResult;
                }
                else
                {
                    aPlanName = aData[aPlanNameIndex];
                }

                string aGroupName = "";
                const int aGroupNameIndex = 1;
                // The group column is checked only once the plan is present, so a row missing both
                // reports just the plan error.
                if (aData.Length <= aGroupNameIndex || string.IsNullOrEmpty(aData[aGroupNameIndex]))
                {
                    var aCheckItemPlanError = mHelper.GetProgressItem_RequiredError(aLineIndex, BatchColumnSource.Contain_Group_Source[aGroupNameIndex]);
                    AddCheckItem(aCheckItemPlanError);
                    aResult.Add(EBatchDataType.Ignore);
                    return aResult;
                }
                else
                {
                    aGroupName = aData[aGroupNameIndex];
                }

                var aPlan = new MPlan();
                aPlan.Name = aPlanName;
                // UpdateRepeat fills aPlan.Repeat from the name. That value, not the name, is the
                // key both in mDicPlanCache and in the database lookup.
                BPlan.UpdateRepeat(aPlan);
                // A cache hit means an earlier row already resolved this plan. Its name and ID
                // maps are already filled, so no second PlanAdd is queued.
                if (mDicPlanCache.ContainsKey(aPlan.Repeat))
                {
                    aPlan.UUID = mDicPlanCache[aPlan.Repeat];
                }
                else
                {
                    // On a cache miss the database is searched once by Repeat under the task key.
                    // An existing plan supplies its UUID and ID and queues nothing, because plans
                    // are only ever added here, never updated.
                    MPlan aDbModel = BPlan.GetByRepeat(mComm.Key, aPlan.Repeat
                        , new string[] { StringTable.StringTable.GetString(12488), StringTable.StringTable.GetString(21694) });
                    if (aDbModel != null)
                    {
                        aPlan.UUID = aDbModel.UUID;
                        aPlan.ID = aDbModel.ID;
                    }
                    else
                    {
                        // A plan missing from the database gets a new UUID from GuidFactory and a
                        // PlanAdd item with no parent UUIDs. Its ID stays whatever a fresh MPlan
                        // holds.
                        aPlan.UUID = GuidFactory.GetGuid(mComm.Key);
                        var aCheckItemPlan = mHelper.GetProgressItem(aLineIndex, EBatchDataType.PlanAdd, aPlan.UUID, 0L, 0L);
                        AddCheckItem(aCheckItemPlan);
                        aResult.Add(EBatchDataType.PlanAdd);
                    }
                    // Recorded for found and new plans alike, so every plan UUID used by a later
                    // item has name and ID entries. The cache is written last so later rows with
                    // this plan take the cache path.
                    mDicPlanName[aPlan.UUID] = aPlan.Name;
                    mDicPlanUuid[aPlan.UUID] = aPlan.ID;
                    mDicPlanCache[aPlan.Repeat] = aPlan.UUID;
                }
                var aGroup = new MGroup();
                aGroup.Name = aGroupName;
                BGroup.UpdateRepeat(aGroup);

                // Group cache entries are scoped per plan UUID, so the same group name under two
                // plans stays two groups.
                if (!mDicGroupCache.ContainsKey(aPlan.UUID))
                {
                    mDicGroupCache[aPlan.UUID] = new Dictionary<string, long>();
                }
                // Only the first row naming this group under this plan does anything. A repeated
                // row falls through and returns an empty list with no check item.
                if (!mDicGroupCache[aPlan.UUID].ContainsKey(aGroup.Repeat))
                {
                    MGroup v_DataGroupModel = null;
                    // When Replace is set the database is not consulted, so every group counts as
                    // new and is queued as GroupAdd with a fresh UUID.
                    if (!mSelectInfo.Replace)
                    {
                        v_DataGroupModel = BGroup.GetByRepeat(mComm.Key, aPlan.UUID
                            , aGroup.Repeat
                , new string[] { StringTable.StringTable.GetString(12488), StringTable.StringTable.GetString(21694) });
                    }
                    // An existing group queues GroupUpdate carrying the group and plan UUIDs. For
                    // example, rows P1,G1 and P1,G2, with P1 and G1 stored and Replace off, give
                    // GroupUpdate for the first row, GroupAdd for the second and no PlanAdd.
                    if (v_DataGroupModel != null)
                    {
                        aGroup.UUID = v_DataGroupModel.UUID;
                        aGroup.ID = v_DataGroupModel.ID;
                        var aCheckItemPlan = mHelper.GetProgressItem(aLineIndex, EBatchDataType.GroupUpdate, aGroup.UUID, aPlan.UUID, 0L);
                        AddCheckItem(aCheckItemPlan);
                        aResult.Add(EBatchDataType.GroupUpdate);
                    }
                    else
                    {
                        aGroup.UUID = GuidFactory.GetGuid(mComm.Key);
                        //添加
                        var aCheckItemGroup = mHelper.GetProgressItem(aLineIndex, EBatchDataType.GroupAdd, aGroup.UUID, aPlan.UUID, 0L);
                        AddCheckItem(aCheckItemGroup);
                        aResult.Add(EBatchDataType.GroupAdd);
                    }
                    // Both outcomes record the name and ID maps and the cache entry. The cache
                    // entry is what suppresses later duplicates of this row.
                    mDicGroupName[aGroup.UUID] = aGroup.Name;
                    mDicGroupUuid[aGroup.UUID] = aGroup.ID;
                    mDicGroupCache[aPlan.UUID][aGroup.Repeat] = aGroup.UUID;
                }


            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41078), ex);
                // Returns null rather than the partial list, so this row's progress report carries
                // no outcome even if some items were already filed.
                return null;
            }

            return aResult;
        }

        /// <summary>
        /// 关键词
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BatchEditCheckResult CheckKeyword()
        {
            // Runs the same line loop as CheckGroup and differs only in the per-line method and
            // the log message. The cleaning, blank-line and progress rules described there hold
            // here too.
            BatchEditCheckResult aResult = new BatchEditCheckResult();
            try
            {
                if (mSelectInfo.Document == null || mSelectInfo.Document.Length == 0)
                {
                    aResult.Result = true;
                    return aResult;
                }

                var aMax = mSelectInfo.Document.Length;
                var aDone = 0;
                for (int i = 0; i < mSelectInfo.Document.Length; i++)
                {
                    string aBRPattern = StringTable.StringTable.GetString(41056);
                    string aDoucment = mSelectInfo.Document[i];
                    aDoucment = Regex.Replace(aDoucment, aBRPattern, "").Trim();
                    mSelectInfo.Document[i] = aDoucment;

                    if (string.IsNullOrEmpty(aDoucment))
                    {
                        aDone++;
                        mComm.ReportValue(aDone, aMax, null);
                        continue;
                    }

                    string[] aData = mHelper.GetBatchLine(aDoucment);
                    List<EBatchDataType> aPreResult = CheckLineContain_Keyword(i, aData);
                    aDone++;
                    mComm.ReportValue(aDone, aMax, aPreResult);

                }

                // The same five dictionaries are attached as in the group pass; the keyword cache
                // is not part of the result.
                aResult.DicCheckItem = mDicCheckItem;
                aResult.DicGroupName = mDicGroupName;
                aResult.DicPlanName = mDicPlanName;
                aResult.DicGroupUuid = mDicGroupUuid;
                aResult.DicPlanUuid = mDicPlanUuid;
                aResult.SelectInfo = mSelectInfo;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41102), ex);
            }

            return aResult;
        }
        /// <summary>
        /// 逐行检查关键词添加数据
        /// </summary>
        /// <param name="aLineIndex"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EBatchDataType> CheckLineContain_Keyword(int aLineIndex, string[] aData)
        {
            // Resolves one keyword row: plan, group and keyword in columns 0 to 2, all required.
            // They are checked in that order, and the first missing one is reported against its
            // Contain_Keyword_Source entry.
            var aResult = new List<EBatchDataType>();
            try
            {
                string aPlanName = "";
                const int aPlanNameIndex = 0;
                if (aData.Length <= aPlanNameIndex || string.IsNullOrEmpty(aData[aPlanNameIndex]))
                {
                    var aCheckItemPlanError = mHelper.GetProgressItem_RequiredError(aLineIndex, BatchColumnSource.Contain_Keyword_Source[aPlanNameIndex]);
                    AddCheckItem(aCheckItemPlanError);
                    aResult.Add(EBatchDataType.Ignore);
                    return aResult;
                }
                else
                {
                    aPlanName = aData[aPlanNameIndex];
                }

                string aGroupName = "";
                const int aGroupNameIndex = 1;
                if (aData.Length <= aGroupNameIndex || string.IsNullOrEmpty(aData[aGroupNameIndex]))
                {
                    var aCheckItemPlanError = mHelper.GetProgressItem_RequiredError(aLineIndex, BatchColumnSource.Contain_Keyword_Source[aGroupNameIndex]);
                    AddCheckItem(aCheckItemPlanError);
                    aResult.Add(EBatchDataType.Ignore);
                    return aResult;
                }
                else
                {
                    aGroupName = aData[aGroupNameIndex];
                }

                string aKeywordName = "";
                const int aKeywordNameIndex = 2;
                if (aData.Length <= aKeywordNameIndex || string.IsNullOrEmpty(aData[aKeywordNameIndex]))
                {
                    var aCheckItemPlanError = mHelper.GetProgressItem_RequiredError(aLineIndex, BatchColumnSource.Contain_Keyword_Source[aKeywordNameIndex]);
                    AddCheckItem(aCheckItemPlanError);
                    aResult.Add(EBatchDataType.Ignore);
                    return aResult;
                }
                else
                {
                    aKeywordName = aData[aKeywordNameIndex];
                }

                var aPlan = new MPlan();
                aPlan.Name = aPlanName;
                // Plan resolution matches the group pass: the cache by Repeat first, then the
                // database, otherwise a new UUID with PlanAdd.
                BPlan.UpdateRepeat(aPlan);
                if (mDicPlanCache.ContainsKey(aPlan.Repeat))
                {
                    aPlan.UUID = mDicPlanCache[aPlan.Repeat];
                }
                else
                {
                    MPlan aDbModel = BPlan.GetByRepeat(mComm.Key, aPlan.Repeat
                          , new string[] { StringTable.StringTable.GetString(12488), StringTable.StringTable.GetString(21694) });
                    if (aDbModel != null)
                    {
                        aPlan.UUID = aDbModel.UUID;
                        aPlan.ID = aDbModel.ID;
                    }
                    else
                    {
                        aPlan.UUID = GuidFactory.GetGuid(mComm.Key);
                        var aCheckItemPlan = mHelper.GetProgressItem(aLineIndex, EBatchDataType.PlanAdd, aPlan.UUID, 0L, 0L);
                        AddCheckItem(aCheckItemPlan);
                        aResult.Add(EBatchDataType.PlanAdd);
                    }
                    mDicPlanName[aPlan.UUID] = aPlan.Name;
                    mDicPlanUuid[aPlan.UUID] = aPlan.ID;
                    mDicPlanCache[aPlan.Repeat] = aPlan.UUID;
                }


                var aGroup = new MGroup();
                aGroup.Name = aGroupName;
                BGroup.UpdateRepeat(aGroup);
                if (!mDicGroupCache.ContainsKey(aPlan.UUID))
                {
                    mDicGroupCache[aPlan.UUID] = new Dictionary<string, long>();
                }
                // Unlike the group pass, a cached group here only supplies its UUID so the row can
                // go on to its keyword.
                if (mDicGroupCache[aPlan.UUID].ContainsKey(aGroup.Repeat))
                {
                    aGroup.UUID = mDicGroupCache[aPlan.UUID][aGroup.Repeat];
                }
                else
                {
                    //组 
                    MGroup v_DataGroupModel = BGroup.GetByRepeat(mComm.Key, aPlan.UUID
                         , aGroup.Repeat
                        , new string[] { StringTable.StringTable.GetString(12488), StringTable.StringTable.GetString(21694) });
                    // An existing group is reused silently, with no GroupUpdate. This lookup does
                    // not check Replace, so rows attach to stored groups even when Replace is set;
                    // only unknown groups queue GroupAdd.
                    if (v_DataGroupModel != null)
                    {
                        aGroup.UUID = v_DataGroupModel.UUID;
                        aGroup.ID = v_DataGroupModel.ID;
                    }
                    else
                    {
                        aGroup.UUID = GuidFactory.GetGuid(mComm.Key);
                        var aCheckItemGroup = mHelper.GetProgressItem(aLineIndex, EBatchDataType.GroupAdd, aGroup.UUID, aPlan.UUID, 0L);
                        AddCheckItem(aCheckItemGroup);
                        aResult.Add(EBatchDataType.GroupAdd);
                    }
                    mDicGroupName[aGroup.UUID] = aGroup.Name;
                    mDicGroupUuid[aGroup.UUID] = aGroup.ID;
                    mDicGroupCache[aPlan.UUID][aGroup.Repeat] = aGroup.UUID;
                }

                var aKeyword = new MKeyword();
                aKeyword.Word = aKeywordName;
                BKeyword.UpdateRepeat(aKeyword);
                // The keyword cache is nested by plan UUID, then group UUID, then keyword Repeat.
                // Both inner levels are created on first use, so the final lookup never hits a
                // missing key.
                if (!mDicKeywordCache.ContainsKey(aPlan.UUID))
                {
                    mDicKeywordCache[aPlan.UUID] = new Dictionary<long, Dictionary<string, long>>();
                }
                if (!mDicKeywordCache[aPlan.UUID].ContainsKey(aGroup.UUID))
                {
                    mDicKeywordCache[aPlan.UUID][aGroup.UUID] = new Dictionary<string, long>();
                }
                // Example with nothing stored: rows P1,G1,K1 and P1,G1,K2 give PlanAdd, GroupAdd
                // and KeywordAdd for the first and only KeywordAdd for the second. A third row
                // P1,G1,K1 then returns an empty list.
                if (!mDicKeywordCache[aPlan.UUID][aGroup.UUID].ContainsKey(aKeyword.Repeat))
                {
                    MKeyword aDataKeywordModel = null;
                    // With Replace set the keyword lookup is skipped, and every keyword is queued
                    // as KeywordAdd with a fresh UUID.
                    if (!mSelectInfo.Replace)
                    {
                        //如果批量添加后的关键词已存在，则进行更新
                        aDataKeywordModel = BKeyword.GetByRepeat(mComm.Key, aPlan.UUID
                            , aGroup.UUID , aKeyword.Repeat
                             , new string[] { StringTable.StringTable.GetString(12488) });
                    }
                    // KeywordUpdate and KeywordAdd items both carry the plan and group UUIDs as
                    // parents. For an update only the UUID is taken from the stored keyword.
                    if (aDataKeywordModel != null)
                    {
                        aKeyword.UUID = aDataKeywordModel.UUID;
                        var aCheckItemKeyword = mHelper.GetProgressItem(aLineIndex, EBatchDataType.KeywordUpdate, aKeyword.UUID, aPlan.UUID, aGroup.UUID);
                        AddCheckItem(aCheckItemKeyword);
                        aResult.Add(EBatchDataType.KeywordUpdate);
                    }
                    else
                    {
                        aKeyword.UUID = GuidFactory.GetGuid(mComm.Key);
                        var aCheckItemKeyword = mHelper.GetProgressItem(aLineIndex, EBatchDataType.KeywordAdd, aKeyword.UUID, aPlan.UUID, aGroup.UUID);
                        AddCheckItem(aCheckItemKeyword);
                        aResult.Add(EBatchDataType.KeywordAdd);
                    }
                    // Cached after either outcome, so a repeated keyword in the same group is
                    // queued only once.
                    mDicKeywordCache[aPlan.UUID][aGroup.UUID][aKeyword.Repeat] = aKeyword.UUID;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41102), ex);
                return null;
            }

            return aResult;
        }
        /// <summary>
        /// 创意
        /// 1、检查
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BatchEditCheckResult CheckIdea()
        {
            // Third copy of the line loop, calling the idea row check. Blank lines, cleaning and
            // progress work as in CheckGroup.
            BatchEditCheckResult aResult = new BatchEditCheckResult();
            try
            {
                if (mSelectInfo.Document == null || mSelectInfo.Document.Length == 0)
                {
                    aResult.Result = true;
                    return aResult;
                }

                var aMax = mSelectInfo.Document.Length;
                var aDone = 0;
                for (int i = 0; i < mSelectInfo.Document.Length; i++)
                {
                    string aBRPattern = StringTable.StringTable.GetString(41056);
                    string aDoucment = mSelectInfo.Document[i];
                    aDoucment = Regex.Replace(aDoucment, aBRPattern, "").Trim();
                    mSelectInfo.Document[i] = aDoucment;

                    if (string.IsNullOrEmpty(aDoucment))
                    {
                        aDone++;
                        mComm.ReportValue(aDone, aMax, null);
                        continue;
                    }

                    string[] aData = mHelper.GetBatchLine(aDoucment);
                    List<EBatchDataType> aPreResult = CheckLineContain_Idea(i, aData);
                    aDone++;
                    mComm.ReportValue(aDone, aMax, aPreResult);

                }

                aResult.DicCheckItem = mDicCheckItem;
                aResult.DicGroupName = mDicGroupName;
                aResult.DicPlanName = mDicPlanName;
                aResult.DicGroupUuid = mDicGroupUuid;
                aResult.DicPlanUuid = mDicPlanUuid;
                aResult.SelectInfo = mSelectInfo;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41130), ex);
            }

            return aResult;
        }
        /// <summary>
        /// 逐行检查创意添加数据
        /// </summary>
        /// <param name="aLineIndex"></param>
        /// <param name="aData"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<EBatchDataType> CheckLineContain_Idea(int aLineIndex, string[] aData)
        {
            // Resolves one idea row. The title in column 2 is required after plan and group, while
            // columns 3 and 4 hold two optional descriptions that default to empty strings when
            // the row is shorter.
            List<EBatchDataType> aResult = new List<EBatchDataType>();
            try
            {
                string aPlanName = "";
                const int aPlanNameIndex = 0;
                if (aData.Length <= aPlanNameIndex || string.IsNullOrEmpty(aData[aPlanNameIndex]))
                {
                    var aCheckItemPlanError = mHelper.GetProgressItem_RequiredError(aLineIndex, BatchColumnSource.Contain_Idea_Source[aPlanNameIndex]);
                    AddCheckItem(aCheckItemPlanError);
                    aResult.Add(EBatchDataType.Ignore);
                    return aResult;
                }
                else
                {
                    aPlanName = aData[aPlanNameIndex];
                }

                string aGroupName = "";
                const int aGroupNameIndex = 1;
                if (aData.Length <= aGroupNameIndex || string.IsNullOrEmpty(aData[aGroupNameIndex]))
                {
                    var aCheckItemPlanError = mHelper.GetProgressItem_RequiredError(aLineIndex, BatchColumnSource.Contain_Idea_Source[aGroupNameIndex]);
                    AddCheckItem(aCheckItemPlanError);
                    aResult.Add(EBatchDataType.Ignore);
                    return aResult;
                }
                else
                {
                    aGroupName = aData[aGroupNameIndex];
                }

                string aIdeaName = "";
                const int aIdeaNameIndex = 2;
                if (aData.Length <= aIdeaNameIndex || string.IsNullOrEmpty(aData[aIdeaNameIndex]))
                {
                    var aCheckItemPlanError = mHelper.GetProgressItem_RequiredError(aLineIndex, BatchColumnSource.Contain_Idea_Source[aIdeaNameIndex]);
                    AddCheckItem(aCheckItemPlanError);
                    aResult.Add(EBatchDataType.Ignore);
                    return aResult;
                }
                else
                {
                    aIdeaName = aData[aIdeaNameIndex];
                }

                string aIdeaDesc1 = "";
                const int aIdeaDesc1Index = 3;
                // A row of 4 columns gets Desc1 from column 3 and an empty Desc2. An empty column
                // 3 is taken as it is, not rejected.
                if (aData.Length > aIdeaDesc1Index)
                {
                    aIdeaDesc1 = aData[aIdeaDesc1Index];
                }

                string aIdeaDesc2 = "";
                const int aIdeaDesc2Index = 4;
                if (aData.Length > aIdeaDesc2Index)
                {
                    aIdeaDesc2 = aData[aIdeaDesc2Index];
                }

                var aPlan = new MPlan();
                aPlan.Name = aPlanName;
                BPlan.UpdateRepeat(aPlan);
                if (mDicPlanCache.ContainsKey(aPlan.Repeat))
                {
                    aPlan.UUID = mDicPlanCache[aPlan.Repeat];
                }
                else
                {
                    MPlan aDbModel = BPlan.GetByRepeat(mComm.Key, aPlan.Repeat
                        , new string[] { StringTable.StringTable.GetString(12488), StringTable.StringTable.GetString(21694) });
                    if (aDbModel != null)
                    {
                        aPlan.UUID = aDbModel.UUID;
                        aPlan.ID = aDbModel.ID;
                    }
                    else
                    {
                        aPlan.UUID = GuidFactory.GetGuid(mComm.Key);
                        var aCheckItemPlan = mHelper.GetProgressItem(aLineIndex, EBatchDataType.PlanAdd, aPlan.UUID, 0L, 0L);
                        AddCheckItem(aCheckItemPlan);
                        aResult.Add(EBatchDataType.PlanAdd);
                    }
                    mDicPlanName[aPlan.UUID] = aPlan.Name;
                    mDicPlanUuid[aPlan.UUID] = aPlan.ID;
                    mDicPlanCache[aPlan.Repeat] = aPlan.UUID;
                }

                var aGroup = new MGroup();
                aGroup.Name = aGroupName;
                BGroup.UpdateRepeat(aGroup);
                if (!mDicGroupCache.ContainsKey(aPlan.UUID))
                {
                    mDicGroupCache[aPlan.UUID] = new Dictionary<string, long>();
                }
                // Group handling matches the keyword pass: a group is reused from the cache or the
                // database without an update item, GroupAdd is queued only for new groups, and
                // Replace is not checked.
                if (mDicGroupCache[aPlan.UUID].ContainsKey(aGroup.Repeat))
                {
                    aGroup.UUID = mDicGroupCache[aPlan.UUID][aGroup.Repeat];
                }
                else
                {
                    //组
                    MGroup v_DataGroupModel = BGroup.GetByRepeat(mComm.Key, aPlan.UUID
                        , aGroup.Repeat
                        , new string[] { StringTable.StringTable.GetString(12488), StringTable.StringTable.GetString(21694) });
                    if (v_DataGroupModel != null)
                    {
                        aGroup.UUID = v_DataGroupModel.UUID;
                        aGroup.ID = v_DataGroupModel.ID;
                    }
                    else
                    {
                        aGroup.UUID = GuidFactory.GetGuid(mComm.Key);
                        var aCheckItemGroup = mHelper.GetProgressItem(aLineIndex, EBatchDataType.GroupAdd, aGroup.UUID, aPlan.UUID, 0L);
                        AddCheckItem(aCheckItemGroup);
                        aResult.Add(EBatchDataType.GroupAdd);
                    }
                    mDicGroupName[aGroup.UUID] = aGroup.Name;
                    mDicGroupUuid[aGroup.UUID] = aGroup.ID;
                    mDicGroupCache[aPlan.UUID][aGroup.Repeat] = aGroup.UUID;
                }

                var aIdea = new MIdea();
                aIdea.Title = aIdeaName;
                aIdea.Desc1 = aIdeaDesc1;
                aIdea.Desc2 = aIdeaDesc2;
                // Title and both descriptions are set before UpdateRepeat is called. The idea
                // cache is keyed by plan UUID, then group UUID, then the resulting Repeat.
                BIdea.UpdateRepeat(aIdea);
                if (!mDicIdeaCache.ContainsKey(aPlan.UUID))
                {
                    mDicIdeaCache[aPlan.UUID] = new Dictionary<long, Dictionary<string, long>>();
                }
                if (!mDicIdeaCache[aPlan.UUID].ContainsKey(aGroup.UUID))
                {
                    mDicIdeaCache[aPlan.UUID][aGroup.UUID] = new Dictionary<string, long>();
                }
                if (!mDicIdeaCache[aPlan.UUID][aGroup.UUID].ContainsKey(aIdea.Repeat))
                {
                    MIdea aDataIdeaModel = null;
                    // With Replace set the stored-idea lookup is skipped, so every idea becomes
                    // IdeaAdd.
                    if (!mSelectInfo.Replace)
                    {
                        //如果批量添加后的创意已存在，则进行更新
                        aDataIdeaModel = BIdea.GetByRepeat(mComm.Key
                            , aPlan.UUID
                            , aGroup.UUID
                            , aIdea.Repeat
                             , new string[] { StringTable.StringTable.GetString(12488) });
                    }
                    // An idea already stored in this group becomes IdeaUpdate with its stored
                    // UUID; otherwise it gets a new UUID and IdeaAdd. Both items carry the plan
                    // and group UUIDs.
                    if (aDataIdeaModel != null)
                    {
                        aIdea.UUID = aDataIdeaModel.UUID;
                        var aCheckItemIdea = mHelper.GetProgressItem(aLineIndex, EBatchDataType.IdeaUpdate, aIdea.UUID, aPlan.UUID, aGroup.UUID);
                        AddCheckItem(aCheckItemIdea);
                        aResult.Add(EBatchDataType.IdeaUpdate);
                    }
                    else
                    {
                        aIdea.UUID = GuidFactory.GetGuid(mComm.Key);
                        var aCheckItemIdea = mHelper.GetProgressItem(aLineIndex, EBatchDataType.IdeaAdd, aIdea.UUID, aPlan.UUID, aGroup.UUID);
                        AddCheckItem(aCheckItemIdea);
                        aResult.Add(EBatchDataType.IdeaAdd);
                    }
                    // Cached after either outcome, so a later row with the same Repeat under the
                    // same group queues nothing.
                    mDicIdeaCache[aPlan.UUID][aGroup.UUID][aIdea.Repeat] = aIdea.UUID;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41130), ex);
                return null;
            }

            return aResult;
        }

        /// <summary>
        /// 添加检查结果
        /// </summary>
        /// <param name="aCheckItem"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCheckItem(BatchEditCheckItem aCheckItem)
        {
            // Files items into one list per action type, creating each list on first use. Items
            // keep their filing order, which follows line order because rows are checked in
            // sequence. A failure here is logged and swallowed, and the caller still records the
            // action in its own row list.
            try
            {
                if (!mDicCheckItem.ContainsKey(aCheckItem.DataType))
                {
                    mDicCheckItem[aCheckItem.DataType] = new List<BatchEditCheckItem>();
                }
                mDicCheckItem[aCheckItem.DataType].Add(aCheckItem);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(StringTable.StringTable.GetString(41152), ex);
            }
        }
    }
}
