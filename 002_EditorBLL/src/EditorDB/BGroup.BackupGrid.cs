/*
 * Static helpers for group records (MGroup): copying chosen properties from one model to another,
 * saving and restoring eight editable fields in their Bak twins, and loading rows from the
 * database through groupDal. Grid loading fetches the rows for a list of UUIDs. It uses a union
 * query normally, or a full query bounded by start date, end date and device type when the report
 * filter asks for a report, then puts the rows back in the caller's UUID order. The list loaders
 * build SqlWhere conditions, open a reader on a DbCommand built over a DBHelper connection, and
 * map each row with ReaderToModel and then SetViewValue. Every method catches and logs its own
 * exceptions, so failures surface only as null or partial results.
 */
using System;
using System.Collections.Generic;
using Pro.Common;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Model;
using System.Data.Common;
using Editor.Domain.Common;
using Editor.DalInterface.EditorDB;
using Editor.BLL.Factory;
using Editor.Domain.Common.Report;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Editor.Domain.SQL.Enum;
using Bootstrap2;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 数据层 
    /// </summary>
    public partial class BGroup
    {
        /// <summary>
        /// 编辑数据(异步)
        /// 说明:如果两个数据模型属性值一致,则不修改相应属性值
        /// </summary>
        /// <param name="aSource">修改后的模型数据</param>
        /// <param name="aValue">修改前的模型数据</param>
        /// <param name="aValueColumns">修改过属性数组</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Edit(MGroup aSource, MGroup aValue, params string[] aValueColumns)
        {
            // Copies each property named in aValueColumns from aValue onto aSource, so aSource is
            // the object that changes. The summary's claim that equal values are skipped does not
            // happen here: each named property is assigned unconditionally.
            try
            {
                // A null model on either side makes the call a silent no-op; nothing is logged.
                if (aSource == null || aValue == null)
                {
                    return;
                }
                // Names are matched case-sensitively against the exact property names below.
                // Unknown names fall through the switch and are ignored, and duplicates just copy
                // the same value twice. A null array throws inside the foreach and is caught and
                // logged below.
                foreach (var column in aValueColumns)
                {
                    switch (column)
                    {
                        // UUID and ID are copyable like any other column, so passing them rewrites
                        // the identity of aSource as well.
                        case "UUID":
                            aSource.UUID = aValue.UUID;
                            break;
                        case "ID":
                            aSource.ID = aValue.ID;
                            break;
                        case "PlanUUID":
                            aSource.PlanUUID = aValue.PlanUUID;
                            break;
                        case "PlanID":
                            aSource.PlanID = aValue.PlanID;
                            break;
                        case "LocalStatus":
                            aSource.LocalStatus = aValue.LocalStatus;
                            break;
                        case "OnlineStatus":
                            aSource.OnlineStatus = aValue.OnlineStatus;
                            break;
                        case "RepeatStatus":
                            aSource.RepeatStatus = aValue.RepeatStatus;
                            break;
                        case "ConflictsStatus":
                            aSource.ConflictsStatus = aValue.ConflictsStatus;
                            break;
                        case "ChildStatus":
                            aSource.ChildStatus = aValue.ChildStatus;
                            break;
                        case "Tag":
                            aSource.Tag = aValue.Tag;
                            break;
                        case "TagBak":
                            aSource.TagBak = aValue.TagBak;
                            break;
                        case "Pause":
                            aSource.Pause = aValue.Pause;
                            break;
                        case "PauseBak":
                            aSource.PauseBak = aValue.PauseBak;
                            break;
                        case "Repeat":
                            aSource.Repeat = aValue.Repeat;
                            break;
                        case "RepeatBak":
                            aSource.RepeatBak = aValue.RepeatBak;
                            break;
                        case "Name":
                            aSource.Name = aValue.Name;
                            break;
                        case "NameBak":
                            aSource.NameBak = aValue.NameBak;
                            break;
                        case "PinYin":
                            aSource.PinYin = aValue.PinYin;
                            break;
                        case "PinYinBak":
                            aSource.PinYinBak = aValue.PinYinBak;
                            break;
                        case "Price":
                            aSource.Price = aValue.Price;
                            break;
                        case "PriceBak":
                            aSource.PriceBak = aValue.PriceBak;
                            break;
                        case "Negative":
                            aSource.Negative = aValue.Negative;
                            break;
                        case "NegativeBak":
                            aSource.NegativeBak = aValue.NegativeBak;
                            break;
                        case "ExactNegative":
                            aSource.ExactNegative = aValue.ExactNegative;
                            break;
                        case "ExactNegativeBak":
                            aSource.ExactNegativeBak = aValue.ExactNegativeBak;
                            break;
                        case "NegativeCount":
                            aSource.NegativeCount = aValue.NegativeCount;
                            break;
                        case "ExactNegativeCount":
                            aSource.ExactNegativeCount = aValue.ExactNegativeCount;
                            break;
                        case "ImageIDs":
                            aSource.ImageIDs = aValue.ImageIDs;
                            break;
                        case "ImageCounts":
                            aSource.ImageCounts = aValue.ImageCounts;
                            break;
                        case "ImagePCCount":
                            aSource.ImagePCCount = aValue.ImagePCCount;
                            break;
                        case "ImageMobileCount":
                            aSource.ImageMobileCount = aValue.ImageMobileCount;
                            break;
                        case "LastUpdateTime":
                            aSource.LastUpdateTime = aValue.LastUpdateTime;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so the caller gets no signal. Properties
                // assigned before the failure stay changed.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 更新备份
        /// </summary>
        /// <param name="aSource">修改后的模型数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateBak(MGroup aSource)
        {
            // Snapshots the current editable values into their Bak fields. Only these eight fields
            // are covered. Identity, status, count, image and time fields have no Bak copy and are
            // untouched.
            try
            {
                // Null input is ignored without logging.
                if (aSource == null)
                {
                    return;
                }
                // Each assignment pairs one live field with its Bak twin. RestoreBak below uses
                // the same eight pairs in reverse, so a field added to one method must be added to
                // the other.
                aSource.TagBak = aSource.Tag;
                aSource.PauseBak = aSource.Pause;
                aSource.RepeatBak = aSource.Repeat;
                aSource.NameBak = aSource.Name;
                aSource.PinYinBak = aSource.PinYin;
                aSource.PriceBak = aSource.Price;
                aSource.NegativeBak = aSource.Negative;
                aSource.ExactNegativeBak = aSource.ExactNegative;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// 恢复备份
        /// </summary>
        /// <param name="aSource">修改后的模型数据</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreBak(MGroup aSource)
        {
            // Reverts the eight editable fields to the values saved by the last UpdateBak. If
            // UpdateBak was never called, the fields take whatever the Bak fields already held.
            try
            {
                if (aSource == null)
                {
                    return;
                }
                // Mirror image of the UpdateBak assignments, one line per field pair.
                aSource.Tag = aSource.TagBak;
                aSource.Pause = aSource.PauseBak;
                aSource.Repeat = aSource.RepeatBak;
                aSource.Name = aSource.NameBak;
                aSource.PinYin = aSource.PinYinBak;
                aSource.Price = aSource.PriceBak;
                aSource.Negative = aSource.NegativeBak;
                aSource.ExactNegative = aSource.ExactNegativeBak;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #region GridView

        /// <summary>
        /// 表格视图(指定列表)载入数据
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aUUIDs">行唯一标识数组</param>
        /// <param name="aRecordReportFilter">记录报表过滤器</param>
        /// <param name="aColumns">列数组</param>
        /// <returns>数据列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            // Result is returned even on failure, so callers get an empty or partly filled list
            // rather than null.
            List<object> Result = new List<object>();
            try
            {
                // An empty or null UUID list skips the database entirely.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return Result;
                }

                // Maps each UUID to its position in the caller's list, for the sort below. If a
                // UUID appears twice, the later index overwrites the earlier one, and the row
                // sorts to that later position.
                var dicpost = new ConcurrentDictionary<long, int>();
                for (int i = 0; i < aUUIDs.Count; i++)
                {
                    dicpost[aUUIDs[i]] = i;
                }
                List<MGroup> ModelItems = new List<MGroup>();
                // Reading IsShowReport throws if aRecordReportFilter is null; that is caught below
                // and an empty list is returned.
                if (!aRecordReportFilter.IsShowReport)
                {
                    // Outside report mode the union query is used. The full query further down
                    // receives the report filter's dates and device type.
                    ModelItems = GetListUnion(aKey, aUUIDs, aColumns);
                }
                else
                {
                    ModelItems = GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns);
                }

                //排序
                if (ModelItems != null && ModelItems.Count > 0)
                {
                    //默认排序
                    ModelItems.Sort((aA, aB) =>                    {
                        // The database order is ignored. For example, if aUUIDs is [30, 10, 20],
                        // dicpost is {30:0, 10:1, 20:2}, and rows returned as 10, 20, 30 are
                        // reordered to 30, 10, 20. A returned row whose UUID is not in dicpost
                        // makes the lookup throw. The exception is caught below, and Result is
                        // still empty because it is filled only after sorting.
                        var NA = dicpost[aA.UUID];
                        var NB = dicpost[aB.UUID];
                        return NA.CompareTo(NB);
                    });

                    // Copies the typed models into the object list that the grid consumes.
                    foreach (var item in ModelItems)
                    {
                        Result.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return Result;
        }

        /// <summary>
        /// 表格视图获取序号选择条件
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aIndexColumn">索引列</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            // Builds but does not execute a command that selects only aIndexColumn under the given
            // filters and sorts. The caller owns running and disposing it.
            try
            {
                // The command is bound to this helper's connection, so the helper's lifetime must
                // cover the command's use.
                DBHelper Helper = new DBHelper(aKey);
                DbCommand cmd = null;
                // Chooses the same union or full query as GridLoadData, so the index query and the
                // data load see the same row set.
                if (!aRecordReportFilter.IsShowReport)
                {
                    cmd = groupDal.GetSelectUnionCommand
                        (
                            Helper.Conn,
                            aWheres,
                            aSorts,
                            null,
                            new SqlColumn[] 
                            {
                                aIndexColumn,
                            }
                        );
                }
                else
                {
                    // Report mode narrows the query by the filter's StartDate, EndDate and
                    // DeviceType.
                    cmd = groupDal.GetSelectFullCommand
                        (
                            Helper.Conn,
                            aRecordReportFilter.StartDate,
                            aRecordReportFilter.EndDate,
                            aRecordReportFilter.DeviceType,
                            aWheres,
                            aSorts,
                            null,
                            new SqlColumn[] 
                            {
                                aIndexColumn,
                            }
                        );
                }
                return cmd;
            }
            catch (Exception e)
            {
                // A null return means the command could not be built, including the case where
                // aRecordReportFilter is null.
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion


        #region

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aWheres">条件数组(只保留Where后面部分)</param>
        /// <param name="aSorts">是否排序数组</param>
        /// <param name="aGroups">是否分组数组</param>
        /// <param name="aColumns">指定列数组(如果为空默认为全部列)</param>
        /// <returns>数据模型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MGroup> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            // Generic loader that the UUID and ID overloads delegate to. It returns an empty list
            // when there are no rows or the reader is null, and null when anything throws, so
            // callers can tell "no data" from "error".
            try
            {
                List<MGroup> ModelItems = new List<MGroup>();
                DBHelper Helper = new DBHelper(aKey);
                // aColumns limits both the selected columns and which properties ReaderToModel
                // fills. Properties outside it keep their MGroup defaults.
                System.Data.Common.DbCommand cmd = groupDal.GetSelectCommand(Helper.Conn, aWheres, aSorts, aGroups, aColumns);
                // The using block disposes the reader even if mapping a row throws.
                using (DbDataReader dr = groupDal.ExecuteReader(cmd))
                {
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            MGroup ModelItem = new MGroup();
                            ReaderToModel(dr, ModelItem, aColumns);
                            // SetViewValue runs after the row's values are loaded, so any view
                            // values it sets come from the freshly read data.
                            ModelItem.SetViewValue();
                            ModelItems.Add(ModelItem);
                        }
                    }
                }
                return ModelItems;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aUUIDs">行唯一标识数组</param>
        /// <param name="aColumns">列数组</param>
        /// <returns>数据列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MGroup> GetList(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            // Loads rows by their UUID column. Empty input returns an empty list without querying.
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MGroup>();
                }

                List<SqlWhere> Wheres = new List<SqlWhere>();
                // A single UUID uses an equality condition. Two or more use a contain condition on
                // the whole list. Neither path adds sorting, so row order is whatever the database
                // returns.
                if (aUUIDs.Count == 1)
                {
                    var wUUID = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.UUID, aUUIDs[0]);
                    Wheres.Add(wUUID);
                }
                else
                {
                    var wUUID = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.UUID, aUUIDs);
                    Wheres.Add(wUUID);
                }
                // No sorts or groups are passed. Failures from the inner GetList already come back
                // as null, and only errors while building the conditions are caught here.
                return GetList(aKey, Wheres, null, null, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 字段ID的读取数据
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aUUIDs">行唯一标识数组</param>
        /// <param name="aColumns">列数组</param>
        /// <returns>数据列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MGroup> GetListByIds(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            // Same shape as the UUID overload but filters on the ID column. Despite the parameter
            // name, aUUIDs holds ID values here.
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MGroup>();
                }

                List<SqlWhere> Wheres = new List<SqlWhere>();
                // One ID gives an equality condition; more give a contain condition.
                if (aUUIDs.Count == 1)
                {
                    var wUUID = groupDal.GetWhereEqual(ESqlConnectionSign.And, JW_Group.ID, aUUIDs[0]);
                    Wheres.Add(wUUID);
                }
                else
                {
                    var wUUID = groupDal.GetWhereContain(ESqlConnectionSign.And, JW_Group.ID, aUUIDs);
                    Wheres.Add(wUUID);
                }
                return GetList(aKey, Wheres, null, null, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// 联合查询
        /// </summary>
        /// <param name="aKey">数据库关键字</param>
        /// <param name="aWheres">条件数组(只保留Where后面部分)</param>
        /// <param name="aSorts">是否排序数组</param>
        /// <param name="aGroups">是否分组数组</param>
        /// <param name="aColumns">指定列数组(如果为空默认为全部列)</param>
        /// <returns>数据模型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MGroup> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            // Like GetList but runs the union command, whose rows also carry PName and PPause
            // alongside the group columns.
            try
            {
                List<MGroup> ModelItems = new List<MGroup>();
                DBHelper Helper = new DBHelper(aKey);
                // Where, sort and group lists pass straight through to groupDal.
                DbCommand cmd = groupDal.GetSelectUnionCommand(Helper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader dr = groupDal.ExecuteReader(cmd))
                {
                    if (dr != null)
                    {
                        while (dr.Read())
                        {
                            MGroup ModelItem = new MGroup();
                            ReaderToModel(dr, ModelItem, aColumns);
                            // Holds each extra column's raw value so it can be tested against
                            // DBNull before conversion.
                            object значение;
                            // PName and PPause are read by name, regardless of aColumns, so the
                            // union command must return both columns. Otherwise the indexer throws
                            // and the whole call returns null.
                            значение = dr["PName"];
                            // A database NULL leaves PName at its default.
                            if (DBNull.Value != значение)
                            {
                                ModelItem.PName = значение.ToString();
                            }
                            значение = dr["PPause"];
                            if (DBNull.Value != значение)
                            {
                                // PPause is converted to short, widened to int, then cast to
                                // EPause. A database NULL leaves the property at its default.
                                ModelItem.PPause = (Editor.Domain.CommEnum.EPause)(int)MyConvert.ToShort(значение);
                            }
                            // SetViewValue runs after PName and PPause are set, so both are in
                            // place before the view values are computed.
                            ModelItem.SetViewValue();
                            ModelItems.Add(ModelItem);
                        }
                    }
                }
                return ModelItems;
            }
            catch (Exception e)
            {
                // Any failure discards rows already read and returns null, matching GetList.
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        #endregion


    }
}
