/*
 * Moves and prunes keyword rows. ParentDeleteReAdd re-creates every keyword of one group under a
 * new plan and group: it inserts copies with fresh UUIDs, then deletes or updates each original.
 * DelKeywordByFilter reads a filtered keyword set, groups it by plan, group or word, and sends the
 * UUIDs that SelectRepeatKeywords returns to Delete in one call. GetListUuids only reads the UUIDs
 * that a filter matches. All three build and run commands through the static keywordDal and check
 * aComm.IsCancel before doing work. Failures are logged and returned as false, null or a failed
 * result instead of being thrown.
 */
using Editor.BLL.Factory;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.CommEnum;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Setting;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Editor.DalInterface.EditorDB;


namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 关键词BLL
    /// </summary>
    public partial class BKeyword
    {
        /// <summary>
        /// 【父叶结节点】()实现父节点删除后，子节点批量重建（敬天爱人）
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ParentDeleteReAdd(TaskCommand aComm, DbConnection aConn, DBKey aKey, GridIndexFactory aGridAgent, TreeEditStatusFactory aTreeStatus, long aOldGroupUUID, long aNewPlanUUID, long aNewGroupUUID)
        {
            // Any exception from the query, copy, delete or update steps is caught below, logged
            // and turned into false, so callers only ever see the boolean.
            try
            {
                #region  === 验证以下 ===

                // Checked once before any command is built, so a task that is already cancelled
                // returns false without touching the database.
                if (aComm.IsCancel)
                {
                    return false;
                }

                #endregion

                #region === 获取 ===

                // Only UUID, GroupUUID and PlanUUID are selected, which is all the loop reads
                // before it builds the copy, delete and update commands.
                var listSqlColumns = new[] {
                    new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.PlanUUID, TableName = JW_Keyword.TableName } };

                // The update command writes only these two columns, and takes their values from
                // the MKeyword passed to SetParameter.
                var listUpdateColumns = new[] { JW_Keyword.PlanUUID, JW_Keyword.LastUpdateTime };
                // Used as a set of touched group UUIDs: key and value are the same, so repeated
                // rows of one group collapse into one entry. For example, five rows in group 42
                // leave the single key 42.
                var dicEditFlags = new ConcurrentDictionary<long, long>();

                var sqlWheres = new List<SqlWhere>();
                // The only condition is equality on the old group, so every keyword of that group
                // is copied and then deleted or updated.
                var joSqlWhere = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.GroupUUID, aOldGroupUUID);
                sqlWheres.Add(joSqlWhere);

                // The query, update and delete commands are prepared once on the same connection
                // before the loop. The update and delete commands are re-bound with each row's
                // UUID through SetParameter before every execution.
                DbCommand commQuery = keywordDal.GetSelectCommand(aConn, sqlWheres, null, null, listSqlColumns);
                DbCommand commUpdate = keywordDal.GetUpdateCommand(aConn, 0L, listUpdateColumns);
                DbCommand commDelete = keywordDal.GetDeleteCommand(aConn, 0L);

                // Rows are handled while the reader is still open, so the insert, delete and
                // update commands run on aConn during the read.
                using (DbDataReader reader = keywordDal.ExecuteReader(commQuery))
                {
                    // A null reader means no rows are processed; the method still goes on and
                    // returns true.
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            #region  === 验证以下 ===

                            // Checked for each row so a large group can be stopped part way. Rows
                            // handled before the cancel keep their inserted copy and their delete
                            // or update, because this method does not undo them.
                            if (aComm.IsCancel)
                            {
                                return false;
                            }

                            #endregion

                            var item = new MKeyword();
                            // ReaderToModel gets the same column list the query selected, so it
                            // reads just those columns from the current row.
                            ReaderToModel(reader, item, listSqlColumns);

                            // Each copy gets a new UUID from GuidFactory for aKey. That UUID is
                            // what the grid index records under the new group on the next lines.
                            var newUUID = GuidFactory.GetGuid(aKey);
                            DbCommand commInsert = GetCopyCommand(aConn, item.UUID, aNewPlanUUID, 0, aNewGroupUUID, 0, newUUID);
                            // The copy is inserted before the original is touched, so it exists
                            // whichever branch below runs for the original.
                            keywordDal.ExecuteNonQuery(commInsert);
                            //增量--(增加)
                            aGridAgent.Add(EDataType.Keyword, aNewGroupUUID, newUUID);

                            // An original tagged Add is removed from the table and from the grid
                            // index. Any other tag keeps the row, which goes through the update
                            // branch instead.
                            if (item.Tag == ETagType.Add)
                            {
                                //增量--(删除)
                                aGridAgent.Delete(EDataType.Keyword, item.UUID);
                                // The delete is keyed by the original UUID, so the copy inserted
                                // above, which has a different UUID, is not affected.
                                keywordDal.SetParameter(commDelete, JW_Keyword.UUID, item.UUID);
                                keywordDal.ExecuteNonQuery(commDelete);
                            }
                            else
                            {
                                //增量--1.修改标记;2.修改时间;3.生成sql，执行
                                item.Tag = ETagType.Delete;
                                item.LastUpdateTime = DateTime.Now;
                                // Binds the row key first, then copies PlanUUID and LastUpdateTime
                                // from item into the command. The stored PlanUUID is therefore the
                                // one just read, and the time is now.
                                keywordDal.SetParameter(commUpdate, JW_Keyword.UUID, item.UUID);
                                keywordDal.SetParameter(commUpdate, item, listUpdateColumns);
                                keywordDal.ExecuteNonQuery(commUpdate);
                            }

                            //树状图的状态
                            dicEditFlags[item.GroupUUID] = item.GroupUUID;
                            // Both the local set and the tree status agent record the row's group.
                            // The tree can then show it as edited, and RepeatValid receives its
                            // UUID below.
                            aTreeStatus.Add(EDataType.Keyword, item.GroupUUID);
                        }
                    }
                }

                #region === 查重 ===

                // Repeat checking runs only when the IgnoreRepeatCheck setting is 0 and at least
                // one row was processed. For an empty group the dictionary stays empty and
                // RepeatValid is skipped.
                if (EditorConfig.IgnoreRepeatCheck == 0 && dicEditFlags.Count > 0)
                {
                    // RepeatValid's outcome is not inspected here, so the method returns true
                    // whatever it finds.
                    RepeatValid(aConn, dicEditFlags.Keys.ToList());
                }

                #endregion

                #endregion

                // True is also returned when the query produced no rows at all.
                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged through the service locator's log and swallowed.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return false;
            }
        }


        /// <summary>
        /// 【关键词删除】根据条件删除关键词
        /// </summary>
        /// <param name="aKey">DB的键在认证工厂内获取</param>
        /// <param name="aWhere">删除的关键词条件</param>
        /// <param name="aType">重复词处理方式：1:删除重复的关键词；2:关联重复的关键词</param>
        /// <param name="aUuidWheres">返回删除范围(只有部分取前100条的时候用查询，其余时候都是根据uuid删除)</param>
        /// <returns>删除结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AdvEditResult DelKeywordByFilter(TaskCommand aComm, DBKey aKey, GridReportFilter aReportFilter,
            List<SqlWhere> aWhere, EDelRepeatKeywordType aType, DelRepeatKeywordSetting aSetting, out List<SqlWhere> aUuidWheres)
        {
            // The result starts with its default SuccessCount. Each exit sets Result, and only the
            // final success path sets SuccessCount.
            var returnResult = new AdvEditResult();
            try
            {
                #region  === 验证以下 ===

                // On cancel the out parameter is null, so callers must check Result before they
                // use aUuidWheres.
                if (aComm.IsCancel)
                {
                    aUuidWheres = null;
                    returnResult.Result = false;
                    return returnResult;
                }
                #endregion

                #region 获取关键词(uuid)

                // From here on aUuidWheres is a non-null list. It stays empty when aSetting is
                // null, because no keywords are read in that case.
                aUuidWheres = new List<SqlWhere>();

                var listDelUuids = new List<long>();
                // The fetched columns include word, length, match type, group and plan. The
                // grouping below uses PlanUUID, GroupUUID, Word and MatchType.
                var listSqlColumns = new[] {
                    new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.Word, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.WordLength, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.WordLength, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.MatchType, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.PlanUUID, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.GroupUUID, TableName = JW_Keyword.TableName },
                    new SqlColumn { ColumnName = JW_Keyword.PlanUUID, TableName = JW_Keyword.TableName } };

                // Keyword reading and repeat selection happen only when a setting is supplied.
                // Without one, aWhere and aReportFilter go unused and nothing is deleted.
                if (aSetting != null)
                {
                    var listTemp = new List<MKeyword>();
                    // Without a report view the keywords come from GetListUnion with the plain
                    // filter. With one, GetListFull is also given aReportFilter.
                    if (!aReportFilter.IsShowReport)
                    {
                        listTemp = GetListUnion(aKey, aWhere, null, null, listSqlColumns);
                    }
                    else
                    {
                        listTemp = GetListFull(aKey, aWhere, aReportFilter, null, null, listSqlColumns);
                    }

                    // aUuidWheres covers every fetched keyword, not only those chosen for
                    // deletion. For example, 10 fetched keywords with 3 repeats deleted still give
                    // a condition over all 10 UUIDs.
                    var listUuids = listTemp.Select(p => p.UUID).ToList();
                    SqlWhere sqlWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, listUuids);
                    aUuidWheres.Add(sqlWhere);

                    //短语类型
                    var phrashTypes = new List<EMatchType>() { EMatchType.phrase, EMatchType.phrase_intelligence };

                    // TargetType sets the scope: Plan and Idea group non-phrase and combined lists
                    // by PlanUUID, and Group uses GroupUUID. Any other value matches no case, so
                    // nothing is collected and the method returns success without deleting.
                    switch (aSetting.TargetType)
                    {
                        case EDataType.Plan:   //计划
                            {
                                // When IsSameMode and IsSamePhrash are both set, phrases and
                                // non-phrases are handled apart. Otherwise the whole list is
                                // grouped by plan in a single pass.
                                if (aSetting.IsSameMode)
                                { //创意

                                    if (aSetting.IsSamePhrash)
                                    { //短语相在同相同

                                        //短语
                                        var listPhrashList = new List<MKeyword>();
                                        //非短语
                                        var listNotPhrashList = new List<MKeyword>();
                                        //按【短语】【非短语】分组
                                        var groupByPhrash = listTemp.GroupBy(p => phrashTypes.Contains(p.MatchType));

                                        // GroupBy yields at most two groups, keyed true for
                                        // phrases and false for the rest. A kind that is absent
                                        // leaves its list empty, and its loop below does nothing.
                                        foreach (var item in groupByPhrash)
                                        {
                                            if (item.Key == true)
                                            {
                                                listPhrashList = item.ToList();//短语
                                            }
                                            else
                                            {
                                                listNotPhrashList = item.ToList();//非短语
                                            }
                                        }

                                        //分别处理短语和非短语，采用不同的规则（并发）
                                        Parallel.Invoke(
                                            //非短语，采用【计划下的逻辑】
                                            () =>
                                            {
                                                // Non-phrases are grouped per plan, so they are only
                                                // compared with keywords that share their PlanUUID.
                                                // Both lambdas run at the same time and append to
                                                // the one listDelUuids, which is why each AddRange
                                                // happens under a lock on it.
                                                foreach (var item in listNotPhrashList.GroupBy(p => p.PlanUUID))
                                                {
                                                    var oldList = item.ToList();

                                                    if (oldList == null || oldList.Count == 0)
                                                    {
                                                        continue;
                                                    }

                                                    //计划跨组(非插卡类计划时)
                                                    var newNePhrasetList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                                    if (newNePhrasetList != null && newNePhrasetList.Count > 0)
                                                    {
                                                        //复杂词已删除如：test test1        test1 test
                                                        //删除文本&境配匹配方式相同 
                                                        //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                        var tempUuids = newNePhrasetList.Select(p => p.UUID).ToList();
                                                        // The UUIDs of whatever SelectRepeatKeywords returns
                                                        // for this plan are queued for deletion. aType and
                                                        // IsSaveAllInGroup are passed through to it
                                                        // unchanged.
                                                        lock (listDelUuids) { listDelUuids.AddRange(tempUuids); }
                                                    }
                                                }
                                            },
                                            () =>
                                            {
                                                //短语，采用【不考虑插卡】技术，跨组情况也只会出现短语重复，所以考虑短语特殊情况
                                                foreach (var item in listPhrashList.GroupBy(p => p.Word))
                                                {
                                                    // Each group here holds phrases with the same Word
                                                    // from any plan. For example, phrase "shoes" in plan
                                                    // A and intelligent phrase "shoes" in plan B form
                                                    // one group of two.
                                                    var oldList = item.ToList();

                                                    if (oldList == null || oldList.Count == 0)
                                                    {
                                                        continue;
                                                    }

                                                    var newPhrasetList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                                    if (newPhrasetList != null && newPhrasetList.Count > 0)
                                                    {
                                                        //短语已删除如：test test1        test1 test
                                                        //删除文本&境配匹配方式相同 
                                                        //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                        var tempUuids = newPhrasetList.Select(p => p.UUID).ToList();
                                                        // The lock is needed because the non-phrase lambda
                                                        // may append at the same moment, and List<T> does
                                                        // not support concurrent writes.
                                                        lock (listDelUuids) { listDelUuids.AddRange(tempUuids); }
                                                    }
                                                }
                                            }
                                        );
                                    }
                                    else
                                    {
                                        // Single-threaded path, so the AddRange below needs no
                                        // lock even though listDelUuids is shared with the other
                                        // branches.
                                        foreach (var item in listTemp.GroupBy(p => p.PlanUUID))
                                        {
                                            var oldList = item.ToList();

                                            if (oldList == null || oldList.Count == 0)
                                            {
                                                continue;
                                            }

                                            //计划跨组(非插卡类计划时)
                                            var newList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                            if (newList != null && newList.Count > 0)
                                            {
                                                //复杂词已删除如：test test1        test1 test
                                                //删除文本&境配匹配方式相同 
                                                //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                var tempUuids = newList.Select(p => p.UUID).ToList();
                                                listDelUuids.AddRange(tempUuids);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without IsSameMode, the phrase and non-phrase keywords of
                                    // one plan are compared together, in one group per PlanUUID.
                                    foreach (var item in listTemp.GroupBy(p => p.PlanUUID))
                                    {
                                        var oldList = item.ToList();

                                        if (oldList == null || oldList.Count == 0)
                                        {
                                            continue;
                                        }

                                        //计划下(非插卡类计划)
                                        var newList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                        if (newList != null && newList.Count > 0)
                                        {
                                            //复杂词&短语已删除如：test test1        test1 test
                                            //删除文本&境配匹配方式相同 
                                            //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                            var tempUuids = newList.Select(p => p.UUID).ToList();
                                            listDelUuids.AddRange(tempUuids);
                                        }
                                    }
                                }
                                break;
                            }
                        case EDataType.Group:  //单元
                            {
                                // Same split as the Plan case, but the non-phrase and combined
                                // groupings use GroupUUID. Repeats are therefore only looked for
                                // inside one group, while phrases are still grouped by Word across
                                // all plans and groups.
                                if (aSetting.IsSameMode)
                                {
                                    //创意

                                    if (aSetting.IsSamePhrash)
                                    {//短语相在同相同

                                        //短语
                                        var listPhrashList = new List<MKeyword>();
                                        //非短语
                                        var listNotPhrashList = new List<MKeyword>();
                                        //按【短语】【非短语】分组
                                        var groupByPhrash = listTemp.GroupBy(p => phrashTypes.Contains(p.MatchType));

                                        foreach (var item in groupByPhrash)
                                        {
                                            if (item.Key == true)
                                            {
                                                listPhrashList = item.ToList();//短语
                                            }
                                            else
                                            {
                                                listNotPhrashList = item.ToList();//非短语
                                            }
                                        }

                                        //分别处理短语和非短语，采用不同的规则（并发）
                                        Parallel.Invoke(
                                            //非短语，采用【单元下的逻辑】
                                            () =>
                                            {
                                                // Non-phrases are compared per GroupUUID here, so
                                                // equal words in different groups of the same plan
                                                // never share a group.
                                                foreach (var item in listNotPhrashList.GroupBy(p => p.GroupUUID))
                                                {
                                                    var oldList = item.ToList();

                                                    if (oldList == null || oldList.Count == 0)
                                                    {
                                                        continue;
                                                    }

                                                    //计划下（插卡版本也用这个）
                                                    var newList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                                    if (newList != null && newList.Count > 0)
                                                    {
                                                        //复杂词已删除如：test test1        test1 test
                                                        //删除文本&境配匹配方式相同 
                                                        //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                        var tempUuids = newList.Select(p => p.UUID).ToList();
                                                        lock (listDelUuids) { listDelUuids.AddRange(tempUuids); }
                                                    }
                                                }
                                            },
                                            () =>
                                            {
                                                //短语，采用【不考虑插卡】技术，跨组情况也只会出现短语重复，所以考虑短语特殊情况
                                                foreach (var item in listPhrashList.GroupBy(p => p.Word))
                                                {
                                                    var oldList = item.ToList();

                                                    if (oldList == null || oldList.Count == 0)
                                                    {
                                                        continue;
                                                    }

                                                    // Phrase handling is the same as in the Plan case,
                                                    // so a phrase can be grouped with same-word phrases
                                                    // from other groups and plans.
                                                    var newPhrasetList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                                    if (newPhrasetList != null && newPhrasetList.Count > 0)
                                                    {
                                                        //短语已删除如：test test1        test1 test
                                                        //删除文本&境配匹配方式相同 
                                                        //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                        var tempUuids = newPhrasetList.Select(p => p.UUID).ToList();
                                                        lock (listDelUuids) { listDelUuids.AddRange(tempUuids); }
                                                    }
                                                }
                                            }
                                        );
                                    }
                                    else
                                    {
                                        // Without IsSamePhrash, phrases and non-phrases of one
                                        // group are passed to SelectRepeatKeywords together.
                                        foreach (var item in listTemp.GroupBy(p => p.GroupUUID))
                                        {
                                            var oldList = item.ToList();

                                            if (oldList == null || oldList.Count == 0)
                                            {
                                                continue;
                                            }

                                            //单元下（插卡版本也用这个）
                                            var newList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                            if (newList != null && newList.Count > 0)
                                            {
                                                //复杂词已删除如：test test1        test1 test
                                                //删除文本&境配匹配方式相同 
                                                //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                var tempUuids = newList.Select(p => p.UUID).ToList();
                                                listDelUuids.AddRange(tempUuids);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without IsSameMode, all keywords of a group go to
                                    // SelectRepeatKeywords as one list, whatever their match type.
                                    foreach (var item in listTemp.GroupBy(p => p.GroupUUID))
                                    {
                                        var oldList = item.ToList();

                                        if (oldList == null || oldList.Count == 0)
                                        {
                                            continue;
                                        }

                                        //单元下（非插卡类计划）
                                        var newList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                        if (newList != null && newList.Count > 0)
                                        {
                                            //复杂词&短语已删除如：test test1        test1 test
                                            //删除文本&境配匹配方式相同 
                                            //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                            var tempUuids = newList.Select(p => p.UUID).ToList();
                                            listDelUuids.AddRange(tempUuids);
                                        }
                                    }
                                }
                                break;
                            }
                        case EDataType.Idea: //组
                            {
                                // The Idea target uses PlanUUID for every non-phrase and combined
                                // grouping, the same scope as the Plan case, and Word for phrases.
                                if (aSetting.IsSameMode)
                                { //创意

                                    if (aSetting.IsSamePhrash)
                                    { //短语相在同相同

                                        //短语
                                        var listPhrashList = new List<MKeyword>();
                                        //非短语
                                        var listNotPhrashList = new List<MKeyword>();
                                        //按【短语】【非短语】分组
                                        var groupByPhrash = listTemp.GroupBy(p => phrashTypes.Contains(p.MatchType));

                                        foreach (var item in groupByPhrash)
                                        {
                                            if (item.Key == true)
                                            {
                                                listPhrashList = item.ToList();//短语
                                            }
                                            else
                                            {
                                                listNotPhrashList = item.ToList();//非短语
                                            }
                                        }

                                        //分别处理短语和非短语，采用不同的规则（并发）
                                        Parallel.Invoke(
                                            //非短语，采用【计划下的逻辑】
                                            () =>
                                            {
                                                // Grouped by plan, as in the Plan case, even though
                                                // the target is Idea.
                                                foreach (var item in listNotPhrashList.GroupBy(p => p.PlanUUID))
                                                {
                                                    var oldList = item.ToList();

                                                    if (oldList == null || oldList.Count == 0)
                                                    {
                                                        continue;
                                                    }

                                                    //计划下(续原代码care，这里有插卡)
                                                    var newList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                                    if (newList != null && newList.Count > 0)
                                                    {
                                                        //复杂词&短语已删除如：test test1        test1 test
                                                        //删除文本&境配匹配方式相同 
                                                        //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                        var tempUuids = newList.Select(p => p.UUID).ToList();
                                                        lock (listDelUuids) { listDelUuids.AddRange(tempUuids); }
                                                    }

                                                }
                                            },
                                            () =>
                                            {
                                                //短语，采用【不考虑插卡】技术，跨组情况也只会出现短语重复，所以考虑短语特殊情况
                                                foreach (var item in listPhrashList.GroupBy(p => p.Word))
                                                {
                                                    var oldList = item.ToList();

                                                    if (oldList == null || oldList.Count == 0)
                                                    {
                                                        continue;
                                                    }

                                                    var newPhrasetList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                                    if (newPhrasetList != null && newPhrasetList.Count > 0)
                                                    {
                                                        //短语已删除如：test test1        test1 test
                                                        //删除文本&境配匹配方式相同 
                                                        //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                        var tempUuids = newPhrasetList.Select(p => p.UUID).ToList();
                                                        lock (listDelUuids) { listDelUuids.AddRange(tempUuids); }
                                                    }
                                                }
                                            }
                                        );
                                    }
                                    else
                                    {
                                        // Without IsSamePhrash, each plan's keywords, phrases
                                        // included, form one group.
                                        foreach (var item in listTemp.GroupBy(p => p.PlanUUID))
                                        {
                                            var oldList = item.ToList();

                                            if (oldList == null || oldList.Count == 0)
                                            {
                                                continue;
                                            }

                                            var newList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);
                                            //计划下(续原代码care，这里有插卡)
                                            if (newList != null && newList.Count > 0)
                                            {
                                                //复杂词已删除如：test test1        test1 test
                                                //删除文本&境配匹配方式相同 
                                                //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                                var tempUuids = newList.Select(p => p.UUID).ToList();
                                                listDelUuids.AddRange(tempUuids);
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    // Without IsSameMode the Idea target behaves exactly like the
                                    // Plan target's combined path: one group per PlanUUID.
                                    foreach (var item in listTemp.GroupBy(p => p.PlanUUID))
                                    {
                                        var oldList = item.ToList();

                                        if (oldList == null || oldList.Count == 0)
                                        {
                                            continue;
                                        }

                                        //计划下(续原代码care，这里有插卡)
                                        var newList = SelectRepeatKeywords(oldList, aType, aSetting.IsSaveAllInGroup);

                                        if (newList != null && newList.Count > 0)
                                        {
                                            //复杂词&短语已删除如：test test1        test1 test
                                            //删除文本&境配匹配方式相同 
                                            //如果是计划，只保留1个; 如果是单元/组，保留1个/或者一个都不保存
                                            var tempUuids = newList.Select(p => p.UUID).ToList();
                                            listDelUuids.AddRange(tempUuids);
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }

                #endregion

                // Reached with an empty list when aSetting is null, when TargetType matched no
                // case, or when nothing was selected. The result is success, SuccessCount keeps
                // its default, and no delete is issued.
                if (listDelUuids.Count <= 0)
                {
                    returnResult.Result = true;
                    return returnResult;
                }

                #region  === 验证以下 ===

                // Checked again because reading and grouping can take a while. A cancel here
                // leaves the database unchanged, while aUuidWheres stays filled.
                if (aComm.IsCancel)
                {
                    returnResult.Result = false;
                    return returnResult;
                }

                #endregion

                // Delete receives the whole list in one call. A false from it fails the result,
                // and SuccessCount is not set.
                if (Delete(aComm, aKey, listDelUuids) == false)
                {
                    returnResult.Result = false;
                    return returnResult;
                }
                // This is the number of UUIDs handed to Delete, not a count reported back by
                // Delete.
                returnResult.SuccessCount = listDelUuids.Count;
                returnResult.Result = true;
                return returnResult;
            }
            catch (Exception ex)
            {
                // Exceptions are logged here, including those thrown by a lambda inside
                // Parallel.Invoke, which arrive wrapped in an AggregateException. They end as a
                // failed result with aUuidWheres set to null.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                aUuidWheres = null;
                returnResult.Result = false;
                return returnResult;
            }
        }

        /// <summary>
        /// 【关键词删除】根据条件，获取查询范围(只有部分取前X条的时候才用到，其余时候都是根据uuid查询)
        /// </summary>
        /// <param name="aKey">DB的键在认证工厂内获取</param>
        /// <param name="aWheres">查询条件</param>
        /// <returns>查询范围</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<long> GetListUuids(TaskCommand aComm, DBKey aKey, GridReportFilter aReportFilter, List<SqlWhere> aWheres)
        {
            // An empty list means the query ran and matched nothing. Null means cancelled or
            // failed, so callers need to tell the two apart.
            var uuids = new List<long>();
            try
            {
                #region  === 验证以下 ===

                // Cancel is checked only once, before the query; a cancel during reading is not
                // noticed by this method.
                if (aComm.IsCancel)
                {
                    return null;
                }
                #endregion

                #region  === 获取 ===

                // Only UUID is selected, since nothing else is read from the rows.
                var listSqlColumns = new[] {
                    new SqlColumn { ColumnName = JW_Keyword.UUID, TableName = JW_Keyword.TableName } };

                // The connection comes from a DBHelper built for aKey, not from the caller.
                var joDbHelper = new DBHelper(aKey);

                DbCommand commUnion = null;
                // Same choice as DelKeywordByFilter: a union select for the plain filter, or a
                // full select that also takes the report's start date, end date and device type.
                if (!aReportFilter.IsShowReport)
                {
                    commUnion = keywordDal.GetSelectUnionCommand(joDbHelper.Conn, aWheres, null, null, listSqlColumns);
                }
                else
                {
                    commUnion = keywordDal.GetSelectFullCommand(joDbHelper.Conn, aReportFilter.StartDate, aReportFilter.EndDate, aReportFilter.DeviceType, aWheres, null, null, listSqlColumns);
                }

                using (DbDataReader reader = keywordDal.ExecuteReader(commUnion))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // MyConvert.ToLong turns the column value into a long. UUIDs are added
                            // in the reader's order, and any duplicates the query returns are
                            // kept.
                            var uuid = MyConvert.ToLong(reader[JW_Keyword.UUID]);
                            uuids.Add(uuid);
                        }
                    }
                }
                #endregion

                return uuids;
            }
            catch (Exception ex)
            {
                // The method name is put in front of the logged exception text so the log entry
                // shows where it came from.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("【BKeyword.GetListUuids】" + ex);
                return null;
            }
        }
    }
}
