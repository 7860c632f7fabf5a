/*
 * Copies selected fields between Idea models, snapshots and restores the editable fields against
 * their "Bak" twins, and loads Idea rows for a grid. GridLoadData and GridSelectIndexCommand both
 * branch on the report filter's IsShowReport flag, choosing the union path or the full report
 * path. GridLoadData also reorders its rows to match the caller's UUID list. GetList by UUIDs
 * builds a single where condition and hands off to the general GetList, which runs the command
 * through ideaDal and maps each row with ReaderToModel and SetViewValue. Each public method
 * catches and logs its own exceptions, so callers see an empty result, a null, or a partly updated
 * object rather than an exception.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Bootstrap2;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.SQL.Model;
using Editor.Domain.SQL.Enum;
using Editor.BLL.Factory;

#endregion

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// <see cref="EditorDB" />-Idea业务逻辑类
    /// </summary>
    public static partial class BIdea
    {
        #region 方法
        #region 数据动作
        /// <summary>
        /// Edit:编辑，修改对象数据（值类型复制）
        /// </summary>
        /// <param name="aSource">原始对象</param>
        /// <param name="aValue">待复制对象</param>
        /// <param name="aValueColumns">需要修改的列名称</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Edit(MIdea aSource, MIdea aValue, params string[] aValueColumns)
        {
            // An exception part way through the loop is logged and swallowed, so aSource keeps
            // every column copied before the failure.
            try
            {
                // A null source or value makes the call a silent no-op. A null aValueColumns array
                // throws in the foreach, and that exception is logged by the catch.
                if (aSource != null && aValue != null)
                {
                    // Columns are applied in the order given. A repeated name just copies the same
                    // value again. A name that matches no case is ignored, because the switch has
                    // no default branch.
                    foreach (string item in aValueColumns)
                    {
                        // The JW_Idea members must be compile-time constant strings to serve as
                        // case labels, so adding a column means adding both a constant and a case
                        // here.
                        switch (item)
                        {
                            // Identity columns such as UUID and ID are copyable too, so naming
                            // them in aValueColumns changes which record aSource represents.
                            case JW_Idea.UUID:
                                aSource.UUID = aValue.UUID;
                                break;
                            case JW_Idea.ID:
                                aSource.ID = aValue.ID;
                                break;
                            case JW_Idea.PlanUUID:
                                aSource.PlanUUID = aValue.PlanUUID;
                                break;
                            case JW_Idea.PlanID:
                                aSource.PlanID = aValue.PlanID;
                                break;
                            case JW_Idea.GroupUUID:
                                aSource.GroupUUID = aValue.GroupUUID;
                                break;
                            case JW_Idea.GroupID:
                                aSource.GroupID = aValue.GroupID;
                                break;
                            case JW_Idea.ConflictsStatus:
                                aSource.ConflictsStatus = aValue.ConflictsStatus;
                                break;
                            case JW_Idea.RepeatStatus:
                                aSource.RepeatStatus = aValue.RepeatStatus;
                                break;
                            case JW_Idea.OnlineStatus:
                                aSource.OnlineStatus = aValue.OnlineStatus;
                                break;
                            case JW_Idea.MobileOnlineStatus:
                                aSource.MobileOnlineStatus = aValue.MobileOnlineStatus;
                                break;
                            case JW_Idea.LocalStatus:
                                aSource.LocalStatus = aValue.LocalStatus;
                                break;
                            case JW_Idea.Tag:
                                aSource.Tag = aValue.Tag;
                                break;
                            // Bak columns are copied straight from aValue here, unlike UpdateBak,
                            // which derives them from aSource's own live fields.
                            case JW_Idea.TagBak:
                                aSource.TagBak = aValue.TagBak;
                                break;
                            case JW_Idea.Title:
                                aSource.Title = aValue.Title;
                                break;
                            case JW_Idea.TitleBak:
                                aSource.TitleBak = aValue.TitleBak;
                                break;
                            case JW_Idea.Desc1:
                                aSource.Desc1 = aValue.Desc1;
                                break;
                            case JW_Idea.Desc1Bak:
                                aSource.Desc1Bak = aValue.Desc1Bak;
                                break;
                            case JW_Idea.Desc2:
                                aSource.Desc2 = aValue.Desc2;
                                break;
                            case JW_Idea.Desc2Bak:
                                aSource.Desc2Bak = aValue.Desc2Bak;
                                break;
                            case JW_Idea.MobileVisitUrl:
                                aSource.MobileVisitUrl = aValue.MobileVisitUrl;
                                break;
                            case JW_Idea.MobileVisitUrlBak:
                                aSource.MobileVisitUrlBak = aValue.MobileVisitUrlBak;
                                break;
                            case JW_Idea.VisitUrl:
                                aSource.VisitUrl = aValue.VisitUrl;
                                break;
                            case JW_Idea.VisitUrlBak:
                                aSource.VisitUrlBak = aValue.VisitUrlBak;
                                break;
                            case JW_Idea.MobileShowUrl:
                                aSource.MobileShowUrl = aValue.MobileShowUrl;
                                break;
                            case JW_Idea.MobileShowUrlBak:
                                aSource.MobileShowUrlBak = aValue.MobileShowUrlBak;
                                break;
                            case JW_Idea.ShowUrl:
                                aSource.ShowUrl = aValue.ShowUrl;
                                break;
                            case JW_Idea.ShowUrlBak:
                                aSource.ShowUrlBak = aValue.ShowUrlBak;
                                break;
                            case JW_Idea.Pause:
                                aSource.Pause = aValue.Pause;
                                break;
                            case JW_Idea.PauseBak:
                                aSource.PauseBak = aValue.PauseBak;
                                break;
                            case JW_Idea.Repeat:
                                aSource.Repeat = aValue.Repeat;
                                break;
                            case JW_Idea.RepeatBak:
                                aSource.RepeatBak = aValue.RepeatBak;
                                break;
                            // LastUpdateTime, the status fields and the identity fields have no
                            // Bak twin, so UpdateBak and RestoreBak never touch them.
                            case JW_Idea.LastUpdateTime:
                                aSource.LastUpdateTime = aValue.LastUpdateTime;
                                break;
                            case JW_Idea.IsMedical:
                                aSource.IsMedical = aValue.IsMedical;
                                break;
                            case JW_Idea.IsMedicalBak:
                                aSource.IsMedicalBak = aValue.IsMedicalBak;
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. The caller cannot tell whether all requested columns
                // were copied.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion
        #region 数据备份
        /// <summary>
        /// 更新数据备份
        /// </summary>
        /// <param name="aSource">更新对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateBak(MIdea aSource)
        {
            try
            {
                if (aSource != null)
                {
                    // This takes a snapshot of the 11 editable fields into their Bak twins, so a
                    // later RestoreBak returns the object to exactly this state.
                    aSource.TagBak = aSource.Tag;
                    aSource.TitleBak = aSource.Title;
                    aSource.Desc1Bak = aSource.Desc1;
                    aSource.Desc2Bak = aSource.Desc2;
                    aSource.MobileVisitUrlBak = aSource.MobileVisitUrl;
                    aSource.VisitUrlBak = aSource.VisitUrl;
                    aSource.MobileShowUrlBak = aSource.MobileShowUrl;
                    aSource.ShowUrlBak = aSource.ShowUrl;
                    aSource.PauseBak = aSource.Pause;
                    aSource.RepeatBak = aSource.Repeat;
                    aSource.IsMedicalBak = aSource.IsMedical;
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged, and the Bak fields may be only partly refreshed.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 重置数据备份
        /// </summary>
        /// <param name="aSource">重置对象</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreBak(MIdea aSource)
        {
            try
            {
                if (aSource != null)
                {
                    // This is the mirror of UpdateBak over the same 11 pairs. Calling it right
                    // after UpdateBak changes nothing, and any edits made since the last UpdateBak
                    // are discarded.
                    aSource.Tag = aSource.TagBak;
                    aSource.Title = aSource.TitleBak;
                    aSource.Desc1 = aSource.Desc1Bak;
                    aSource.Desc2 = aSource.Desc2Bak;
                    aSource.MobileVisitUrl = aSource.MobileVisitUrlBak;
                    aSource.VisitUrl = aSource.VisitUrlBak;
                    aSource.MobileShowUrl = aSource.MobileShowUrlBak;
                    aSource.ShowUrl = aSource.ShowUrlBak;
                    aSource.Pause = aSource.PauseBak;
                    aSource.Repeat = aSource.RepeatBak;
                    aSource.IsMedical = aSource.IsMedicalBak;
                }
            }
            catch (Exception ex)
            {
                // A failure here is logged, and the live fields may be only partly restored.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        #endregion
        #region 数据查询
        /// <summary>
        /// 数据查询:按UUID列表查询数据，并按UUID列表的顺序排序
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aUUIDs">UUID列表</param>
        /// <param name="aRecordReportFilter">record工作级别筛选</param>
        /// <param name="aColumns">查询列</param>
        /// <returns>返回数据列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            // The list is created outside the try, so the catch path still returns a non-null,
            // possibly empty list.
            List<object> aReturn = new List<object>();
            try
            {
                // A null or empty UUID list returns at once, without touching the database.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return aReturn;
                }
                // This maps each UUID to its position in the caller's list. With duplicates, the
                // later index wins: for [7,3,7] the map holds 7→2 and 3→1.
                ConcurrentDictionary<long, int> dicpost = new ConcurrentDictionary<long, int>();
                for (int i = 0; i < aUUIDs.Count; i++)
                {
                    dicpost[aUUIDs[i]] = i;
                }
                //获取数据
                List<MIdea> alist = new List<MIdea>();
                // A null filter throws here, and the method then returns the empty list after
                // logging.
                if (!aRecordReportFilter.IsShowReport)
                {
                    // Without a report, rows come from GetListUnion; with one, GetListFull also
                    // receives the filter. Neither path guarantees the caller's order, hence the
                    // sort below.
                    alist = GetListUnion(aKey, aUUIDs, aColumns);
                }
                else
                {
                    alist = GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns);
                }
                if (alist != null && alist.Count > 0)
                {
                    //重新对列表排序
                    alist.Sort((a,b)=> {
                        // Null rows are ordered before all non-null rows.
                        if (a == null && b == null)
                        {
                            return 0;
                        }
                        if (a == null)
                        {
                            return -1;
                        }
                        if (b == null)
                        {
                            return 1;
                        }
                        // A row whose UUID is absent from the map gets position -1, so it sorts
                        // ahead of every requested UUID. For example, with aUUIDs [30,10,20] the
                        // positions are 30→0, 10→1 and 20→2, so rows fetched as 10,20,30 end up as
                        // 30,10,20.
                        int posta = -1, postb = -1;
                        if (dicpost.ContainsKey(a.UUID))
                        {
                            posta = dicpost[a.UUID];
                        }
                        if (dicpost.ContainsKey(b.UUID))
                        {
                            postb = dicpost[b.UUID];
                        }
                        // List.Sort is not stable, so rows sharing a position, such as two rows
                        // with one UUID, may come out in either order.
                        return posta.CompareTo(postb);
                    });

                    //赋值
                    foreach (MIdea item in alist)
                    {
                        // Rows are copied into a List<object> because that is this method's return
                        // type for grid use; the MIdea instances themselves are shared, not
                        // cloned.
                        aReturn.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            // An error after sorting has begun can leave aReturn partly filled; it is still
            // returned.
            return aReturn;
        }
        /// <summary>
        /// 检索列数据查询:获取检索列的查询命令
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aRecordReportFilter">record工作级别筛选</param>
        /// <param name="aWheres">Sql过滤条件列表</param>
        /// <param name="aSorts">Sql排序条件列表</param>
        /// <param name="aIndexColumn">检索列</param>
        /// <returns>返回数据查询命令</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            try
            {
                //获取数据
                DBHelper aHelper = new DBHelper(aKey);
                // This is built on the helper's connection without executing it; the caller owns
                // running and disposing the command.
                DbCommand aReturn = null;
                // The branch mirrors GridLoadData, so the index column is read from the same
                // source as the grid rows.
                if (!aRecordReportFilter.IsShowReport)
                {
                    // The union command gets the where and sort lists and the index column, with
                    // null passed in the position before aIndexColumn.
                    aReturn = ideaDal.GetSelectUnionCommand(aHelper.Conn, aWheres, aSorts, null, aIndexColumn);
                }
                else
                {
                    //record层数据report
                    aReturn = ideaDal.GetSelectFullCommand(aHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, aIndexColumn);
                }
                // On the report path, the filter's StartDate, EndDate and DeviceType narrow the
                // command's data.
                return aReturn;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Failure yields null, so callers must check before executing.
                return null;
            }
        }
        #endregion
        #region 仅数据查询
        /// <summary>
        /// 仅数据查询:查询列表
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aWheres">Sql过滤条件列表</param>
        /// <param name="aSorts">Sql排序条件列表</param>
        /// <param name="aGroups">Sql分组条件列表</param>
        /// <param name="aColumns">查询列</param>
        /// <returns>返回数据列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MIdea> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MIdea> aReturn = new List<MIdea>();
                // DBHelper is built from aKey; only its Conn is used, to build the command.
                DBHelper aHelper = new DBHelper(aKey);
                DbCommand aCommand = ideaDal.GetSelectCommand(aHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                // The using block disposes the reader even when ReaderToModel or SetViewValue
                // throws.
                using (DbDataReader reader = ideaDal.ExecuteReader(aCommand))
                {
                    // A null reader leaves the result as an empty list, not null.
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            MIdea aItem = new MIdea();
                            // Only the requested columns are copied into the fresh model; the
                            // others keep the defaults of a new MIdea.
                            ReaderToModel(reader, aItem, aColumns);
                            //修改ViewModel
                            aItem.SetViewValue();
                            // SetViewValue runs after mapping, so view values are derived from the
                            // loaded column data.
                            aReturn.Add(aItem);
                        }
                    }
                }
                return aReturn;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Null here means an error, which callers can tell apart from an empty list
                // meaning no matching rows.
                return null;
            }
        }
        /// <summary>
        /// 仅数据查询:按UUID列表查询列表
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aUUIDs">UUID列表</param>
        /// <param name="aColumns">查询列</param>
        /// <returns>返回数据列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MIdea> GetList(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    // An empty or null UUID list gives an empty list without a query, unlike the
                    // error path, which gives null.
                    return new List<MIdea>();
                }
                List<SqlWhere> aWheres = new List<SqlWhere>();
                // A single UUID uses an equality condition; for example [42] becomes UUID equal to
                // 42, while [1,2] uses one containment condition over the list.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhereEqual = ideaDal.GetWhereEqual(ESqlConnectionSign.And, JW_Idea.UUID, aUUIDs[0]);
                    aWheres.Add(aWhereEqual);
                }
                else
                {
                    SqlWhere aWhereContain = ideaDal.GetWhereContain(ESqlConnectionSign.And, JW_Idea.UUID, aUUIDs);
                    aWheres.Add(aWhereContain);
                }
                // No sorts or groups are passed, so row order is whatever the command yields;
                // GridLoadData reorders afterwards where order matters.
                return GetList(aKey, aWheres, null, null, aColumns);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Errors in building the where clause are logged here; errors inside the inner
                // GetList are logged there and also surface as null.
                return null;
            }
        }
        #endregion
        #endregion
    }
}
