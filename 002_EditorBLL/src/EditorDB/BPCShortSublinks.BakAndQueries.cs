/*
 * BLL helpers for MPCShortSublinks rows: a backup and restore of the model's editable fields, and
 * queries that build a DbCommand through dal, read each row into a new model with ReaderToModel,
 * and return the models. The plain variants read only the table's own columns. The Union variants
 * also copy four joined name and pause values, and the Full variants add five report statistics
 * limited by the filter's dates and device type. GridLoadData and GridSelectIndexCommand pick
 * Union or Full from GridReportFilter.IsShowReport, so a grid's index query and its data load use
 * the same join. Every method catches its own exceptions, logs them through ServiceLocator, and
 * returns null, an empty list or nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using System.Runtime.CompilerServices;
using Pro.Common;
using Bootstrap2;

using Editor.DalInterface.Basic;
namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// BPCShortSublinks 数据表访问BLL层。
    /// </summary>
    public partial class BPCShortSublinks
    {
        /// <summary>
        /// 要修改前将SRC表所有字段保存到Bak字段中。
        /// </summary>
        /// <param name="aSource">要更新的模型。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateBak(MPCShortSublinks aSource)
        {
            // Any exception is logged and swallowed, so the caller cannot tell whether the backup
            // finished.
            try
            {
                // A null model is ignored without logging.
                if (aSource != null)
                {
                    // Copies Tag, Pause, Repeat and the ten Text/Url pairs into their Bak fields;
                    // only these 23 fields can later be restored, and other edited fields are not
                    // covered. Call this before editing, because RestoreBak copies back whatever
                    // the Bak fields hold at that moment.
                    aSource.TagBak = aSource.Tag;
                    aSource.PauseBak = aSource.Pause;
                    aSource.RepeatBak = aSource.Repeat;
                    aSource.Text1Bak = aSource.Text1;
                    aSource.Url1Bak = aSource.Url1;
                    aSource.Text2Bak = aSource.Text2;
                    aSource.Url2Bak = aSource.Url2;
                    aSource.Text3Bak = aSource.Text3;
                    aSource.Url3Bak = aSource.Url3;
                    aSource.Text4Bak = aSource.Text4;
                    aSource.Url4Bak = aSource.Url4;
                    aSource.Text5Bak = aSource.Text5;
                    aSource.Url5Bak = aSource.Url5;
                    aSource.Text6Bak = aSource.Text6;
                    aSource.Url6Bak = aSource.Url6;
                    aSource.Text7Bak = aSource.Text7;
                    aSource.Url7Bak = aSource.Url7;
                    aSource.Text8Bak = aSource.Text8;
                    aSource.Url8Bak = aSource.Url8;
                    aSource.Text9Bak = aSource.Text9;
                    aSource.Url9Bak = aSource.Url9;
                    aSource.Text10Bak = aSource.Text10;
                    aSource.Url10Bak = aSource.Url10;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
        /// <summary>
        /// 放弃修改再将备份字段赋值SRC表返回原记录。
        /// </summary>
        /// <param name="aSource">要更新的模型。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreBak(MPCShortSublinks aSource)
        {
            try
            {
                if (aSource != null)
                {
                    // Copies each Bak field back over the field that UpdateBak saved. If UpdateBak
                    // was never called, this writes the Bak fields' current values, for example
                    // their defaults on a new model. Running it twice in a row gives the same
                    // result.
                    aSource.Tag = aSource.TagBak;
                    aSource.Pause = aSource.PauseBak;
                    aSource.Repeat = aSource.RepeatBak;
                    aSource.Text1 = aSource.Text1Bak;
                    aSource.Url1 = aSource.Url1Bak;
                    aSource.Text2 = aSource.Text2Bak;
                    aSource.Url2 = aSource.Url2Bak;
                    aSource.Text3 = aSource.Text3Bak;
                    aSource.Url3 = aSource.Url3Bak;
                    aSource.Text4 = aSource.Text4Bak;
                    aSource.Url4 = aSource.Url4Bak;
                    aSource.Text5 = aSource.Text5Bak;
                    aSource.Url5 = aSource.Url5Bak;
                    aSource.Text6 = aSource.Text6Bak;
                    aSource.Url6 = aSource.Url6Bak;
                    aSource.Text7 = aSource.Text7Bak;
                    aSource.Url7 = aSource.Url7Bak;
                    aSource.Text8 = aSource.Text8Bak;
                    aSource.Url8 = aSource.Url8Bak;
                    aSource.Text9 = aSource.Text9Bak;
                    aSource.Url9 = aSource.Url9Bak;
                    aSource.Text10 = aSource.Text10Bak;
                    aSource.Url10 = aSource.Url10Bak;
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 遍历列表记录所有数据并放到DataGridView中。
        /// </summary>
        /// <param name="aKey">数据库连接。</param>
        /// <param name="aUUIDs">记录uuid。</param>
        /// <param name="aRecordReportFilter">记录连表定义。</param>
        /// <param name="aColumns">要检索输出字段定义，如GetColumnDefinite或GetColumnAll。</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Object> GridLoadData(DBKey aKey, List<Int64> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            // This list is returned on every path, so callers get an empty list, never null, when
            // the input is empty, nothing matches or an error occurs.
            List<Object> lResultModelList = new List<Object>();
            try
            {
                // An empty or null id list skips the database call.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return lResultModelList;
                }
                // Maps each UUID to its position in the caller's list so the unordered query
                // result can be put back into that order.
                IDictionary<Int64, Int32> lDicPost = new SortedDictionary<Int64, Int32>();
                for (Int32 i = 0; i < aUUIDs.Count; i++)
                {
                    // A duplicate UUID keeps its last position, for example [7, 3, 7] gives {3: 1,
                    // 7: 2}. The query returns each matching row once, so that row appears once in
                    // the result.
                    lDicPost[aUUIDs[i]] = i;
                }
                List<MPCShortSublinks> lModels = new List<MPCShortSublinks>();
                // A null filter throws here; the catch logs it and the empty list is returned.
                if (!aRecordReportFilter.IsShowReport)
                {
                    //联合查询不显示统计值。
                    lModels = GetListUnion(aKey, aUUIDs, aColumns);
                }
                else
                {
                    // Report mode uses the Full query, which adds the statistics columns for the
                    // filter's date range and device type.
                    lModels = GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns);
                }
                // The Get methods return null after a failure they have logged, so a null result
                // is treated the same as no rows.
                if (lModels != null && lModels.Count > 0)
                {
                    // Sorts by each model's position in aUUIDs. For example, with ids [30, 10, 20]
                    // and rows returned as 10, 20, 30, the positions are 1, 2, 0, so the order
                    // becomes 30, 10, 20.
                    lModels.Sort(delegate(MPCShortSublinks x, MPCShortSublinks y)
                    {
                        // The dictionary indexer assumes every returned UUID was among the
                        // requested ids.
                        return lDicPost[x.UUID].CompareTo(lDicPost[y.UUID]);
                    });
                    // The models are copied into a List<Object> so the grid receives the type it
                    // expects.
                    foreach (MPCShortSublinks lModel in lModels)
                    {
                        lResultModelList.Add(lModel);
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            // If an exception occurs after some models were added, the partly filled list is still
            // returned.
            return lResultModelList;
        }
        
        /// <summary>
        /// Builds the command for the grid's index query but does not run it; the caller executes
        /// it and owns it. Groups are passed as null, and the single aIndexColumn is the only
        /// column requested. The result is null when the command cannot be built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            try
            {
                // Only the helper's connection is used, to build the command against the database
                // chosen by aKey.
                DBHelper lDBHelper = new DBHelper(aKey);
                DbCommand lCommand = null;
                // Uses the same IsShowReport branch as GridLoadData, so the ids this query selects
                // are later loaded with the same join.
                if (!aRecordReportFilter.IsShowReport)
                {
                    lCommand = dal.GetSelectUnionCommand(lDBHelper.Conn, aWheres, aSorts, null, aIndexColumn);
                }
                else
                {
                    // In report mode the filter's StartDate, EndDate and DeviceType go to the Full
                    // command along with the conditions and sorts.
                    lCommand = dal.GetSelectFullCommand(lDBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, aIndexColumn);
                }
                return lCommand;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 用指定的条件去访问数据库返回数据集。
        /// </summary>
        /// <param name="aKey">数据库连接。</param>
        /// <param name="aWheres">条件。</param>
        /// <param name="aSorts">排序。</param>
        /// <param name="aGroups">分组。</param>
        /// <param name="aColumns">要检索的字段名数组。</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPCShortSublinks> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            // Null is returned only when an exception is caught. A query with no matching rows
            // returns an empty list.
            try
            {
                List<MPCShortSublinks> lResultModelList = new List<MPCShortSublinks>();
                DBHelper lDBHelper = new DBHelper(aKey);
                // Uses the plain select, so only the table's own columns in aColumns are read;
                // joined and report values stay at their defaults.
                DbCommand lCommand = dal.GetSelectCommand(lDBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                // The using block disposes the reader even when a row conversion throws.
                using (DbDataReader lDataReader = dal.ExecuteReader(lCommand))
                {
                    // A null reader gives an empty list rather than an exception.
                    if (lDataReader != null)
                    {
                        while (lDataReader.Read())
                        {
                            MPCShortSublinks lModel = new MPCShortSublinks();
                            // Fills only the fields named in aColumns. The same array must be
                            // passed here as was used to build the command, so that the fields
                            // read match the columns selected.
                            ReaderToModel(lDataReader, lModel, aColumns);
                            // Runs after every reader field has been copied in, so it works on the
                            // complete row.
                            lModel.SetViewValue();
                            lResultModelList.Add(lModel);
                        }
                    }
                }
                return lResultModelList;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // Null here tells the caller the query failed, which is different from an empty
                // result.
                return null;
            }
        }
        /// <summary>
        /// Converts an id list into one WHERE condition and calls the condition-based GetList with
        /// no sorts or groups, so rows come back in database order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPCShortSublinks> GetList(DBKey aKey, List<Int64> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                // An empty or null list returns an empty list without querying.
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPCShortSublinks>();
                }
                List<SqlWhere> lWheres = new List<SqlWhere>();
                // A single id uses an equality condition and several ids use a contains condition,
                // both on the column looked up from the string table.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere lSqlWhereId = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs[0]);
                    lWheres.Add(lSqlWhereId);
                }
                else
                {
                    SqlWhere lSqlWhere = dal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs);
                    lWheres.Add(lSqlWhere);
                }
                // A null from the inner call is returned unchanged, so this overload can also
                // return null.
                return GetList(aKey, lWheres, null, null, aColumns);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 用指定的条件去访问数据库返回数据集，联合查询其它表。
        /// </summary>
        /// <param name="aKey">数据库连接。</param>
        /// <param name="aWheres">条件。</param>
        /// <param name="aSorts">排序。</param>
        /// <param name="aGroups">分组。</param>
        /// <param name="aColumns">要检索的字段名数组。</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPCShortSublinks> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                // Same flow as GetList, but the union command joins other tables and four extra
                // columns are read from each row.
                List<MPCShortSublinks> lResultModelList = new List<MPCShortSublinks>();
                DBHelper lDBHelper = new DBHelper(aKey);
                DbCommand lCommand = dal.GetSelectUnionCommand(lDBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader lDataReader = dal.ExecuteReader(lCommand))
                {
                    if (lDataReader != null)
                    {
                        while (lDataReader.Read())
                        {
                            MPCShortSublinks lModel = new MPCShortSublinks();
                            ReaderToModel(lDataReader, lModel, aColumns);
                            Object lValue = null;
                            // These four columns are read by name, whatever aColumns asks for, so
                            // the union command must always return them. A missing column makes
                            // the reader's indexer throw, and the catch then returns null for the
                            // whole list.
                            lValue = lDataReader[StringTable.StringTable.GetString(18150)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.PName = lValue.ToString();
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(102940)];
                            if (lValue != DBNull.Value)
                            {
                                // The stored number is converted with MyConvert.ToShort and cast
                                // to EPause. A DBNull value leaves the property at its default.
                                lModel.PPause = ((EPause)MyConvert.ToShort(lValue));
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(18136)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GName = lValue.ToString();
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(104702)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GPause = ((EPause)MyConvert.ToShort(lValue));
                            }
                            // Called after the joined names and pause values are set, so they are
                            // part of the row it works on.
                            lModel.SetViewValue();
                            lResultModelList.Add(lModel);
                        }
                    }
                }
                return lResultModelList;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Same id-to-condition conversion as the plain GetList overload, routed to the union
        /// query. GridLoadData calls this overload when IsShowReport is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPCShortSublinks> GetListUnion(DBKey aKey, List<Int64> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPCShortSublinks>();
                }
                List<SqlWhere> lWheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    SqlWhere lSqlWhereId = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs[0]);
                    lWheres.Add(lSqlWhereId);
                }
                else
                {
                    SqlWhere lSqlWhere = dal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs);
                    lWheres.Add(lSqlWhere);
                }
                // No sorts are passed, so GridLoadData's reordering is the only thing that sets
                // the order of these results.
                return GetListUnion(aKey, lWheres, null, null, aColumns);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 用指定的条件去访问数据库返回数据集，联合查询其它表及链接跟踪表。
        /// </summary>
        /// <param name="aKey">数据库连接。</param>
        /// <param name="aWheres">条件。</param>
        /// <param name="aRecordReportFilter">记录连表定义。</param>
        /// <param name="aSorts">排序。</param>
        /// <param name="aGroups">分组。</param>
        /// <param name="aColumns">要检索的字段名数组。</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPCShortSublinks> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                // Same flow as GetListUnion, plus five statistics columns from the report join.
                List<MPCShortSublinks> lResultModelList = new List<MPCShortSublinks>();
                DBHelper lDBHelper = new DBHelper(aKey);
                // The filter must not be null, since its dates and device type are read before the
                // command is built; a null filter ends up as a logged null result.
                DbCommand lCommand = dal.GetSelectFullCommand(lDBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader lDataReader = dal.ExecuteReader(lCommand))
                {
                    if (lDataReader != null)
                    {
                        while (lDataReader.Read())
                        {
                            MPCShortSublinks lModel = new MPCShortSublinks();
                            ReaderToModel(lDataReader, lModel, aColumns);
                            Object lValue = null;
                            lValue = lDataReader[StringTable.StringTable.GetString(18150)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.PName = lValue.ToString();
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(102940)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.PPause = ((EPause)MyConvert.ToShort(lValue));
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(18136)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GName = lValue.ToString();
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(104702)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GPause = ((EPause)MyConvert.ToShort(lValue));
                            }
                            // The statistics are read by name as well, so the Full command must
                            // return all five columns. DBNull leaves a statistic at its default
                            // value.
                            lValue = lDataReader[StringTable.StringTable.GetString(40532)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RCtr = MyConvert.ToDouble(lValue);
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(40494)];
                            if (lValue != DBNull.Value)
                            {
                                // The impression and click counts are unboxed directly rather than
                                // through MyConvert, so the provider must return them boxed as
                                // Int64. Any other type throws, and the whole list then becomes
                                // null.
                                lModel.RImpression = (Int64)lValue;
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(40478)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RClick = (Int64)lValue;
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(40520)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RCpc = MyConvert.ToDouble(lValue);
                            }
                            lValue = lDataReader[StringTable.StringTable.GetString(40464)];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RCost = MyConvert.ToDouble(lValue);
                            }
                            // Runs after the joined and statistics fields are set, so the complete
                            // row is available to it.
                            lModel.SetViewValue();
                            lResultModelList.Add(lModel);
                        }
                    }
                }
                return lResultModelList;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        /// <summary>
        /// Builds the same id condition as the other id overloads and passes the report filter to
        /// the condition-based GetListFull. GridLoadData calls this overload when IsShowReport is
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPCShortSublinks> GetListFull(DBKey aKey, List<Int64> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPCShortSublinks>();
                }
                List<SqlWhere> lWheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    SqlWhere lSqlWhereId = dal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs[0]);
                    lWheres.Add(lSqlWhereId);
                }
                else
                {
                    SqlWhere lSqlWhere = dal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs);
                    lWheres.Add(lSqlWhere);
                }
                // Sorts and groups are null, so row order is left to the database and GridLoadData
                // reorders afterwards.
                return GetListFull(aKey, lWheres, aRecordReportFilter, null, null, aColumns);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 用指定的条件去访问数据库返回数据阅读对象。
        /// </summary>
        /// <param name="aKey">数据库连接。</param>
        /// <param name="aWheres">条件。</param>
        /// <param name="aSorts">排序。</param>
        /// <param name="aGroups">分组。</param>
        /// <param name="aColumns">要检索的字段名数组。</param>
        /// <param name="aCallback">回掉函数。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper lDBHelper = new DBHelper(aKey);
                // Builds the plain select and hands it to the GetDataReader overload that takes a
                // command, which delivers the reader through aCallback. No models are built here.
                GetDataReader(dal.GetSelectCommand(lDBHelper.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 用指定的条件去访问数据库返回数据阅读对象，联合查询其它表。
        /// </summary>
        /// <param name="aKey">数据库连接。</param>
        /// <param name="aWheres">条件。</param>
        /// <param name="aSorts">排序。</param>
        /// <param name="aGroups">分组。</param>
        /// <param name="aColumns">要检索的字段名数组。</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper lDBHelper = new DBHelper(aKey);
                // Like GetDataReader, but with the union command, so the callback also sees the
                // joined columns.
                GetDataReader(dal.GetSelectUnionCommand(lDBHelper.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }

        /// <summary>
        /// 用指定的条件去访问数据库返回数据阅读对象，联合查询其它表及链接跟踪表。
        /// </summary>
        /// <param name="aKey">数据库连接。</param>
        /// <param name="aWheres">条件。</param>
        /// <param name="aRecordReportFilter">记录连表定义。</param>
        /// <param name="aSorts">排序。</param>
        /// <param name="aGroups">分组。</param>
        /// <param name="aColumns">要检索的字段名数组。</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper lDBHelper = new DBHelper(aKey);
                // Like GetDataReaderUnion, with the filter's StartDate, EndDate and DeviceType
                // added so the callback also receives the statistics columns.
                GetDataReader(dal.GetSelectFullCommand(lDBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns), aCallback);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
        }
    }
}
