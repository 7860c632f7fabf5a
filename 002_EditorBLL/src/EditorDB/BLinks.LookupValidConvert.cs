/*
 * Data-access and conversion helpers for link records, in one part of the BLinks class. Lookups
 * open a DBHelper from a DBKey, build a select command through linksDal and read rows into MLinks.
 * Errors are logged through the service locator and become null, an empty result or a silent
 * return instead of being thrown. Validation runs per link through LinksValidate and per parent
 * through the plan and keyword conflict checks, and both are skipped when
 * EditorConfig.IgnoreValidate is 1. UpdateDefaultTag keeps each link's Default flag in step with
 * the DefaultLink named by its group's keywords, and ConvertToDBModel maps API link entries onto
 * the ten numbered slots of one MLinks.
 */
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Editor.BLL.Validate;
using Editor.Domain;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.Config;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.DalInterface.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.QH360API.Model.Request;
using FengWuRequest = Pro.QH360API.Model.Request.FengWuRequest;
using Pro.QH360API.Model.Response;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Editor.BLL.EditorDB
{
    public partial class BLinks
    {
        /// <summary>
        /// 通过条件查询表信息
        /// </summary>
        /// <param name="aKey">数据库连接标识</param>
        /// <param name="aWheres">查询条件</param>
        /// <param name="aSorts">排序条件</param>
        /// <param name="aGroups">分组条件</param>
        /// <param name="aCallback">回显</param>
        /// <param name="aColumns">字段集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            // The report filter supplies the date range and device type on top of the where, sort
            // and group lists. Rows go to aCallback rather than being returned, so on any failure,
            // including a null filter, the caller receives no rows and the error is only logged.
            try
            {
                DBHelper dbhelp = new DBHelper(aKey);
                GetDataReader(linksDal.GetSelectFullCommand(dbhelp.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 通过主键查询实体
        /// </summary>
        /// <param name="aKey">数据库连接标识</param>
        /// <param name="aUUID">ImmutableId</param>
        /// <param name="aColumns">查询字段</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MLinks GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper dbhelp = new DBHelper(aKey);
                // Delegates to the connection-based overload. Any exception there, or while
                // creating the helper, is logged and becomes null, so callers cannot tell a
                // missing row from a failed query.
                return GetByIndex(dbhelp.Conn, aUUID, aColumns);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return null;
            }
        }

        /// <summary>
        /// Finds one link by its Repeat text within a plan and group, loading only the named
        /// columns. The outer catch covers creating the DBHelper and the inner one covers the query
        /// and the read. Both log and return null, which is also the result when no row matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MLinks GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            try
            {
                DBHelper dbhelp = new DBHelper(aKey);

                try
                {
                    List<SqlWhere> wheres = new List<SqlWhere>();
                    // The three conditions are all joined with And, so a row must match the Repeat
                    // value, the plan and the group at once.
                    SqlWhere where = linksDal.GetWhereEqual(ESqlConnectionSign.And, (JW_Links.Repeat), aRepeat);
                    wheres.Add(where);
                    where = linksDal.GetWhereEqual(ESqlConnectionSign.And, (JW_Links.PlanUUID), aPlanUuid);
                    wheres.Add(where);
                    where = linksDal.GetWhereEqual(ESqlConnectionSign.And, (JW_Links.GroupUUID), aGroupUuid);
                    wheres.Add(where);

                    // Plain column names are bound to the links table here. The same columns drive
                    // both the SELECT list and ReaderToModel, so only these fields are set on the
                    // returned model and the rest keep their defaults.
                    List<SqlColumn> aCols = new List<SqlColumn>();
                    foreach (string item in aColumns)
                    {
                        aCols.Add(new SqlColumn
                        {
                            ColumnName = item,
                            TableName = JW_Links.TableName,
                        });
                    }
                    List<MLinks> result = new List<MLinks>();
                    DbCommand dbCmd = linksDal.GetSelectCommand(dbhelp.Conn, wheres, null, null, aCols.ToArray());
                    using (DbDataReader reader = linksDal.ExecuteReader(dbCmd))
                    {
                        if (reader != null)
                        {
                            while (reader.Read())
                            {
                                MLinks tmp = new MLinks();
                                ReaderToModel(reader, tmp, aCols.ToArray());
                                result.Add(tmp);

                                // Only the first row is read. If several links share the same
                                // Repeat, plan and group, the one returned depends on the order in
                                // which the reader yields rows.
                                break;
                            }
                        }
                    }
                    if (result.Count > 0)
                        return result[0];
                    return null;
                }
                catch (Exception ex)
                {
                    Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                    return null;
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);

                return null;
            }
        }

        /// <summary>
        /// 默认保存基础信息:使用(添加)
        /// </summary>
        /// <param name="aKey">数据库连接标识</param>
        /// <param name="aSource">数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MLinks aSource)
        {
            try
            {
                // A null source is ignored without logging; otherwise SetAddDefaultBase fills in
                // the defaults.
                if (aSource == null)
                    return;
                SetAddDefaultBase(aKey, aSource);
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 是否需要重复度验证
        /// </summary>
        /// <param name="aColumns"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NeedRepeat(List<string> aColumns)
        {
            return false;
        }

        /// <summary>
        /// 重新计算重复度
        /// </summary>
        /// <param name="aSource">关键词</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateRepeat(MLinks aSource)
        {
        }

        /// <summary>
        /// 转为Valid实体
        /// </summary>
        /// <param name="aKey">数据库连接标识</param>
        /// <param name="aItem">要转的实体</param>
        /// <returns>Valid实体</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(DBKey aKey, MLinks aItem)
        {
            // The list holds at most one result, for the Text1 column. It stays empty when
            // validation is switched off, when the item is null or tagged for delete, when the
            // check passes, or when the check throws.
            List<ValidResult> list = new List<ValidResult>();
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                    return list;
                if (aItem == null || aItem.Tag == ETagType.Delete)
                    return list;
                ValidResult valid = LinksValidate.Validate(aKey, aItem);
                if (valid != null && valid.IsError)
                {
                    // The validator's result is stamped with the link's UUID and with Text1, so
                    // the caller can place the error on that record and field.
                    valid.UUID = aItem.UUID;
                    valid.ColumnName = JW_Links.Text1;
                    lock (list)
                    {
                        list.Add(valid);
                    }
                }
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return list;
        }

        /// <summary>
        /// 验重复度
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aParentUuids">要验的父级集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RepeatValid(DbConnection aConn, List<long> aParentUuids)
        {

        }
        /// <summary>
        /// 验冲突
        /// </summary>
        /// <param name="aConn">数据库连接</param>
        /// <param name="aParentUuids">要验的父级集合</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ConflictValid(DbConnection aConn, List<long> aParentUuids)
        {
            try
            {
                // With validation switched off, or with no parents given, no conflict check runs
                // at all.
                if (EditorConfig.IgnoreValidate == 1)
                    return;
                if (aParentUuids == null || aParentUuids.Count == 0)
                    return;

                // Each parent is checked in turn and all of them share aConn. An
                // exception inside one iteration surfaces as an AggregateException, is logged by
                // the outer catch, and ends the whole check.
                Parallel.ForEach(aParentUuids, new ParallelOptions { MaxDegreeOfParallelism = 1 }, aParentUuid =>
                {

                    #region 判断双方高拓互斥情况

                    // Only the UUID and GroupUUID of the parent's links are loaded, which is all
                    // the conflict lookup below needs.
                    List<MLinks> groupModels = BLinks.GetPagerByUUID(aConn, aParentUuid, JW_Links.UUID, JW_Links.PlanUUID, JW_Links.GroupUUID);
                    // A parent with no links is skipped. The return here leaves only this
                    // iteration, and the remaining parents are still checked.
                    if (groupModels == null || groupModels.Count == 0)
                        return;
                    // Each plan UUID is collected once, so the list passed to BPlan.GetList has no
                    // repeats even when several of the parent's links sit in the same plan.
                    List<long> planUuids = new List<long>();
                    foreach (var groupModel in groupModels)
                    {
                        if (!planUuids.Contains(groupModel.PlanUUID))
                        {
                            planUuids.Add(groupModel.PlanUUID);
                        }
                    }
                    // Only UUID and SemanticDependence are read for each plan, the two fields the
                    // filter below uses.
                    List<MPlan> planModels = BPlan.GetList(aConn, planUuids, ColumnsOf(JW_Plan.TableName, JW_Plan.UUID, JW_Plan.SemanticDependence));
                    // Groups whose plan has SemanticDependence equal to PCMobileSimilar are marked
                    // for the extra semantic check. Example: links in group 11 under plan 5
                    // (PCMobileSimilar) and in group 12 under plan 6 (another value) give [11].
                    var semanticGroupUuids = groupModels.Where(k => planModels.Any(j => j.UUID == k.PlanUUID && j.SemanticDependence == (int)EPlanSDep.PCMobileSimilar)).Select(k => k.GroupUUID).ToList();
                    Dictionary<long, List<long>> dic = BKeyword.GetKeyWordsByLinks(aConn, aParentUuid);////关键词
                    // Every key of the keyword map goes through ConflictPlanFV. The key is also
                    // matched against the marked group UUIDs, so in the example key 11 runs both
                    // checks and key 12 runs only the first.
                    foreach (var item in dic)
                    {
                        ConflictPlanFV(aConn, item.Key, item.Value);
                        if (semanticGroupUuids.Contains(item.Key))
                            ConflictSemanticPlanFV(aConn, item.Key, item.Value);
                    }


                    #endregion

                });
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 更新默认标记
        /// </summary>
        /// <param name="aConn"></param>
        /// <param name="aIndexs"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateDefaultTag(DbConnection aConn, List<long> aIndexs)
        {
            try
            {
                // A null or empty list returns before any work. Otherwise the UUIDs are cut into
                // chunks by SplitCollectionsByPer using EditorConfig.TaskCount, and the chunks run
                // in parallel on the same aConn.
                if (aIndexs == null || aIndexs.Count == 0)
                    return;
                Parallel.ForEach(TaskSplitHelper<long>.SplitCollectionsByPer(aIndexs, EditorConfig.TaskCount), items =>
                {
                    // The map is local to each chunk. Links are grouped by GroupUUID only among
                    // the chunk's own UUIDs, and chunks share no state apart from the connection.
                    Dictionary<long, List<long>> dic = new Dictionary<long, List<long>>();
                    List<MLinks> linkss = GetIndexs(aConn, items, JW_Links.UUID, JW_Links.PlanUUID, JW_Links.GroupUUID, JW_Links.Default);//获取链接集合

                    foreach (MLinks links in linkss)
                    {
                        if (dic.ContainsKey(links.GroupUUID))
                        {
                            dic[links.GroupUUID].Add(links.UUID);
                        }
                        else
                        {
                            dic.Add(links.GroupUUID, new List<long>() { links.UUID });
                        }
                    }

                    // Keywords are loaded for every group seen in the chunk. A DefaultLink of 0
                    // means the keyword names no default, so that keyword leaves its group
                    // untouched.
                    List<MKeyword> keywordss = BKeyword.GetByGroups(aConn, dic.Keys.ToList(), JW_Keyword.GroupUUID, JW_Keyword.DefaultLink, JW_Keyword.PlanUUID);
                    // A group with several keywords is walked once per keyword, so its links may
                    // be written more than once.
                    foreach (MKeyword kwss in keywordss)
                    {
                        if (kwss.DefaultLink == 0)
                            continue;
                        // The group's links are reloaded from the UUIDs gathered above, with only
                        // UUID and GroupUUID, and then written back one by one. Example: group 7
                        // with links 100, 101 and 102 and a keyword whose DefaultLink is 101
                        // writes 1 to link 101 and 0 to links 100 and 102.
                        linkss = BLinks.GetIndexs(aConn, dic[kwss.GroupUUID], JW_Links.UUID, JW_Links.GroupUUID);
                        if (linkss == null)
                            continue;
                        foreach (MLinks links in linkss)
                        {
                            // The link whose UUID equals the keyword's Default_Link is written
                            // back with Default = 1, and for it the plan and group modify state
                            // is also updated. Every other link of the group that no keyword of
                            // the chunk names as its default is written back with Default = 0.
                            if (links.UUID == kwss.DefaultLink)
                            {
                                links.Default = 1;
                                BLinks.UpdateByColumns(aConn, links, JW_Links.Default);
                                BOperate.UpdateModifyProperty(aConn, links.PlanUUID, links.GroupUUID);
                            }
                            else if (!keywordss.Any(k => k.DefaultLink == links.UUID))
                            {
                                links.Default = 0;
                                BLinks.UpdateByColumns(aConn, links, JW_Links.Default);
                            }
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // An exception in any chunk arrives here wrapped in an AggregateException, is
                // logged, and stops the whole update. Writes already made before the failure are
                // not undone here.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 转换为数据库模型:api->db
        /// </summary>
        /// <param name="aValue"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MLinks ConvertToDBModel(List<FengWuRequest.LinksType> aValue)
        {
            try
            {
                // An MLinks is returned even for a null or empty list, with no slot filled. Null
                // comes back only when mapping throws, for instance on a null entry.
                MLinks links = new MLinks();
                if (aValue != null && aValue.Count > 0)
                {
                    if (aValue.Count > 0)
                    {
                        // Entries map by position to the numbered slots, the first entry to Dece1,
                        // Text1 and Url1, and so on. With three entries, slots 4 to 10 keep their
                        // defaults, and any entries past the tenth are dropped.
                        links.Dece1 = aValue[0].dece;
                        links.Text1 = aValue[0].text;
                        links.Url1 = aValue[0].url;
                    }
                    if (aValue.Count > 1)
                    {
                        links.Dece2 = aValue[1].dece;
                        links.Text2 = aValue[1].text;
                        links.Url2 = aValue[1].url;
                    }
                    if (aValue.Count > 2)
                    {
                        links.Dece3 = aValue[2].dece;
                        links.Text3 = aValue[2].text;
                        links.Url3 = aValue[2].url;
                    }
                    if (aValue.Count > 3)
                    {
                        links.Dece4 = aValue[3].dece;
                        links.Text4 = aValue[3].text;
                        links.Url4 = aValue[3].url;
                    }
                    if (aValue.Count > 4)
                    {
                        links.Dece5 = aValue[4].dece;
                        links.Text5 = aValue[4].text;
                        links.Url5 = aValue[4].url;
                    }
                    if (aValue.Count > 5)
                    {
                        links.Dece6 = aValue[5].dece;
                        links.Text6 = aValue[5].text;
                        links.Url6 = aValue[5].url;
                    }
                    if (aValue.Count > 6)
                    {
                        links.Dece7 = aValue[6].dece;
                        links.Text7 = aValue[6].text;
                        links.Url7 = aValue[6].url;
                    }
                    if (aValue.Count > 7)
                    {
                        links.Dece8 = aValue[7].dece;
                        links.Text8 = aValue[7].text;
                        links.Url8 = aValue[7].url;
                    }
                    if (aValue.Count > 8)
                    {
                        links.Dece9 = aValue[8].dece;
                        links.Text9 = aValue[8].text;
                        links.Url9 = aValue[8].url;
                    }
                    if (aValue.Count > 9)
                    {
                        links.Dece10 = aValue[9].dece;
                        links.Text10 = aValue[9].text;
                        links.Url10 = aValue[9].url;
                    }
                }
                return links;
            }
            catch (Exception ex)
            {
                // Unlike the other methods here, this one logs with the method name as a label
                // before returning null.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error("ConvertToDBModel", ex);
                return null;
            }
        }
    }
}
