/*
 * Business-logic helpers for MWindows records, all static and all wrapping their work in try/catch
 * that logs through ServiceLocator and then returns null, an empty list or nothing. Reads come in
 * three query modes chosen by which DAL command builder is used: plain (GetSelectCommand), union
 * (GetSelectUnionCommand, which also yields PName, PPause, GName and GPause) and full
 * (GetSelectFullCommand, which takes the report filter's StartDate, EndDate and DeviceType and
 * adds the R* metrics). The grid path runs in two steps: GridSelectIndexCommand builds a command
 * that returns only the index column, and GridLoadData then loads the rows for a page of UUIDs and
 * puts them back in the caller's order. The file also restores backed-up fields, looks up single
 * records and validates an item before it is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Pro.Common;

using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.Domain.CommEnum;
using Editor.Domain.Error;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;

using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.BLL.Validate;

using Bootstrap2;

namespace Editor.BLL.EditorDB
{
	/// <summary>
	/// 窗口 业务逻辑层
	/// </summary>
	public partial class BWindows
    {
        /// <summary>
        /// 从备份中还原。
        /// </summary>
        /// <param name="aSource">源Model</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreBak(MWindows aSource)
        {
            // Copies every *Bak value back over its live field: Tag, Pause and Repeat, then Title,
            // Description, Url and Image for slots 1 to 4. A null source leaves everything
            // unchanged.
            try
            {
                // Fields that have no backup counterpart in this list are not touched, so only the
                // listed ones are reverted.
                if (aSource != null)
                {
                    aSource.Tag = aSource.TagBak;
                    aSource.Pause = aSource.PauseBak;
                    aSource.Repeat = aSource.RepeatBak;
                    aSource.Title1 = aSource.Title1Bak;
                    aSource.Description1 = aSource.Description1Bak;
                    aSource.Url1 = aSource.Url1Bak;
                    aSource.Image1 = aSource.Image1Bak;
                    aSource.Title2 = aSource.Title2Bak;
                    aSource.Description2 = aSource.Description2Bak;
                    aSource.Url2 = aSource.Url2Bak;
                    aSource.Image2 = aSource.Image2Bak;
                    aSource.Title3 = aSource.Title3Bak;
                    aSource.Description3 = aSource.Description3Bak;
                    aSource.Url3 = aSource.Url3Bak;
                    aSource.Image3 = aSource.Image3Bak;
                    aSource.Title4 = aSource.Title4Bak;
                    aSource.Description4 = aSource.Description4Bak;
                    aSource.Url4 = aSource.Url4Bak;
                    aSource.Image4 = aSource.Image4Bak;
                }
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); }
        }

        /// <summary>
        /// 将GridReportFilter转换。
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aUUIDs">UUID数值集合</param>
        /// <param name="aRecordReportFilter">GridReportFilter</param>
        /// <param name="aColumns">为每列显示字段</param>
        /// <returns>数据集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, Editor.Domain.SQL.Model.SqlColumn[] aColumns)
        {
            // The result is typed as List<object> so the grid can take boxed models. Every failure
            // path returns this list, empty, and never null.
            List<object> lresult = new List<object>();
            try
            {
                // An empty or null UUID list skips the database round trip entirely.
                if (aUUIDs == null || aUUIDs.Count == 0)
                { return lresult; }

                // Maps each UUID to its position in aUUIDs so the rows can be re-sorted into the
                // caller's order afterwards. If a UUID appears twice, the indexer keeps the later
                // position.
                ConcurrentDictionary<long, int> dicpost = new ConcurrentDictionary<long, int>();
                for (int i = 0; i < aUUIDs.Count; i++)
                {
                    dicpost[aUUIDs[i]] = i;
                }
                List<MWindows> ldata = new List<MWindows>();
                // IsShowReport picks the mode: false loads union rows without metrics, true loads
                // full rows with report metrics for the filter's date range and device type. A
                // null filter throws here, and the exception is logged, giving an empty result.
                if (aRecordReportFilter.IsShowReport == false)
                { ldata = GetListUnion(aKey, aUUIDs, aColumns); }
                else
                { ldata = GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns); }

                // GetListUnion and GetListFull return null when they catch an error, so a null
                // here also ends with an empty result.
                if (ldata != null && ldata.Count > 0)
                {
                    // Database order is not guaranteed to match aUUIDs. For example, aUUIDs [7, 3,
                    // 9] gives positions {7:0, 3:1, 9:2}; rows read as 3, 9, 7 sort to 7, 3, 9.
                    ldata.Sort(delegate(MWindows a, MWindows b)
                    {
                        return dicpost[a.UUID].CompareTo(dicpost[b.UUID]);
                    });
                    // Each model is added as an object, keeping the sorted order.
                    foreach (MWindows avm in ldata)
                    {
                        lresult.Add(avm);
                    }
                }
            }
            catch (Exception e1)
            { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); }
            return lresult;
        }

        /// <summary>
        /// 将GridReportFilter转换。
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aRecordReportFilter">GridReportFilter</param>
        /// <param name="aWheres">条件集合</param>
        /// <param name="aSorts">排序集合 排序在前</param>
        /// <param name="aIndexColumn">ID列</param>
        /// <returns>Command对象</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DbCommand GridSelectIndexCommand(Editor.Domain.Common.DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            // Builds the command but does not execute it; the caller runs it and owns its
            // lifetime. Null is returned if building fails.
            try
            {
                // DBHelper is created from the system key only to supply the connection that the
                // command is bound to.
                DBHelper dBHelper = new DBHelper(aKey);

                DbCommand Command = null;
                // The same IsShowReport switch as in GridLoadData, so the index query and the
                // later data load use the same mode and the same filters.
                if (aRecordReportFilter.IsShowReport == false)
                {
                    // Selects only aIndexColumn, with grouping passed as null, so the result is a
                    // sorted, filtered list of IDs that can be paged before full rows are loaded.
                    Command = windowsDal.GetSelectUnionCommand(dBHelper.Conn,
                        aWheres,
                        aSorts, null, new SqlColumn[] { aIndexColumn });
                }
                else
                {
                    // The full mode also passes the filter's date range and device type, so the ID
                    // list matches the rows that GridLoadData later loads with metrics.
                    Command = windowsDal.GetSelectFullCommand(dBHelper.Conn,
                        aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType,
                        aWheres,
                        aSorts, null, new SqlColumn[] { aIndexColumn });
                }
                return Command;
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }

        #region 【BWindows GetList】
        /// <summary>
        /// 获取数据集合
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aWheres">条件集合</param>
        /// <param name="aSorts">排序集合 排序在前</param>
        /// <param name="aGroups">分组集合</param>
        /// <param name="aColumns">显示列</param>
        /// <returns>数据集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MWindows> GetList(Editor.Domain.Common.DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            // Plain-mode read: every row becomes one MWindows filled from the requested columns.
            // Any exception discards the rows read so far and returns null rather than a partial
            // list.
            try
            {
                List<MWindows> lresult = new List<MWindows>();

                DBHelper dBHelper = new DBHelper(aKey);

                DbCommand Command = windowsDal.GetSelectCommand(dBHelper.Conn,
                    aWheres,
                    aSorts, aGroups, aColumns);
                // The reader is disposed by the using block even when mapping throws. A null
                // reader yields an empty list instead of an error.
                using (DbDataReader Reader = windowsDal.ExecuteReader(Command))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            MWindows avm = new MWindows();
                            // ReaderToModel fills only the fields named in aColumns. SetViewValue
                            // then runs on each model before it is added, so display values are
                            // ready on every returned item.
                            ReaderToModel(Reader, avm, aColumns);
                            avm.SetViewValue();
                            lresult.Add(avm);
                        }
                    }
                }
                return lresult;
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }

        /// <summary>
        /// 获取数据集合
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aUUIDs">UUID数值集合</param>
        /// <param name="aColumns">显示列</param>
        /// <returns>数据集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MWindows> GetList(Editor.Domain.Common.DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            // Turns a UUID list into a single WHERE condition and delegates to the condition-based
            // GetList with no sorting or grouping. The result order is therefore whatever the
            // database returns.
            try
            {
                // Empty or null input returns an empty list without building a command.
                if (aUUIDs == null || aUUIDs.Count == 0)
                { return new List<MWindows>(); }
                List<SqlWhere> lData = new List<SqlWhere>();
                // One UUID produces an equality test and several produce a contains test. Both are
                // joined with And on the UUID column.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhere = windowsDal.GetWhereEqual(ESqlConnectionSign.And
                        , JW_Windows.UUID
                        , aUUIDs[0]);
                    lData.Add(aWhere);
                }
                else
                {
                    SqlWhere aWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And
                        , JW_Windows.UUID
                        , aUUIDs);
                    lData.Add(aWhere);
                }
                return GetList(aKey, lData, null, null, aColumns);
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }
        #endregion 【BWindows GetList】

        #region 【BWindows GetFullList】
        /// <summary>
        /// 获取数据集合
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aWheres">条件集合</param>
        /// <param name="aSorts">排序集合 排序在前</param>
        /// <param name="aGroups">分组集合</param>
        /// <param name="aColumns">显示列</param>
        /// <returns>数据集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MWindows> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            // Union-mode read: the same mapping as GetList, plus four extra fields read by name
            // from each row.
            try
            {
                List<MWindows> lresult = new List<MWindows>();

                // The connection comes from the system key, and the DAL binds the command to it.
                DBHelper dBHelper = new DBHelper(aKey);

                DbCommand Command = windowsDal.GetSelectUnionCommand(dBHelper.Conn,
                    aWheres,
                    aSorts, aGroups, aColumns);
                // The reader is disposed when the block ends. A null reader yields an empty list.
                using (DbDataReader Reader = windowsDal.ExecuteReader(Command))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            MWindows avm = new MWindows();
                            ReaderToModel(Reader, avm, aColumns);
                            // Each extra field is assigned only when its value is not DBNull, so a
                            // missing value keeps the model's default. The Pause values go through
                            // MyConvert.ToShort and are then cast to EPause.
                            object obj = null;
                            obj = Reader[DBName.FN_PName]; if (obj != DBNull.Value) { avm.PName = obj.ToString(); }
                            obj = Reader[DBName.FN_PPause]; if (obj != DBNull.Value) { avm.PPause = (EPause)MyConvert.ToShort(obj); }
                            obj = Reader[DBName.FN_GName]; if (obj != DBNull.Value) { avm.GName = obj.ToString(); }
                            obj = Reader[DBName.FN_GPause]; if (obj != DBNull.Value) { avm.GPause = (EPause)MyConvert.ToShort(obj); }

                            // SetViewValue runs after the extra fields are set, so any display
                            // values it derives can use them.
                            avm.SetViewValue();
                            lresult.Add(avm);
                        }
                    }
                }
                return lresult;
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }

        /// <summary>
        /// 获取数据集合
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aUUIDs">UUID数值集合</param>
        /// <param name="aColumns">显示列</param>
        /// <returns>数据集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MWindows> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            // Same UUID-to-condition conversion as the UUID overload of GetList, but routed to the
            // union query.
            try
            {
                // Empty or null input returns an empty list without querying.
                if (aUUIDs == null || aUUIDs.Count == 0)
                { return new List<MWindows>(); }
                List<SqlWhere> lData = new List<SqlWhere>();

                // One UUID gives an equality condition and more than one gives a contains
                // condition.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhere = windowsDal.GetWhereEqual(ESqlConnectionSign.And
                        , JW_Windows.UUID
                        , aUUIDs[0]);
                    lData.Add(aWhere);
                }
                else
                {
                    SqlWhere aWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And
                        , JW_Windows.UUID
                        , aUUIDs);

                    lData.Add(aWhere);
                }
                // Sorting and grouping are passed as null, so GridLoadData's re-sort is what
                // orders rows for the grid.
                return GetListUnion(aKey, lData, null, null, aColumns);
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }
        #endregion 【BWindows GetFullList】

        #region 【BWindows GetFullList】
        /// <summary>
        /// 获取数据集合
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aWheres">条件集合</param>
        /// <param name="aRecordReportFilter">GridReportFilter</param>
        /// <param name="aSorts">排序集合 排序在前</param>
        /// <param name="aGroups">分组集合</param>
        /// <param name="aColumns">显示列</param>
        /// <returns>数据集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MWindows> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            // Full-mode read: union fields plus the report metrics, limited by the filter's date
            // range and device type. A null filter throws here, and the exception is logged,
            // giving null.
            try
            {
                List<MWindows> lresult = new List<MWindows>();

                DBHelper dBHelper = new DBHelper(aKey);

                // The filter's StartDate, EndDate and DeviceType go to the DAL before the
                // conditions, sorts, groups and columns.
                DbCommand Command = windowsDal.GetSelectFullCommand(dBHelper.Conn,
                        aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType,
                        aWheres,
                        aSorts, aGroups, aColumns);
                // The reader is disposed when the block ends. A null reader yields an empty list.
                using (DbDataReader Reader = windowsDal.ExecuteReader(Command))
                {
                    if (Reader != null)
                    {
                        while (Reader.Read())
                        {
                            MWindows avm = new MWindows();
                            ReaderToModel(Reader, avm, aColumns);
                            // As in GetListUnion, DBNull leaves a field at its default.
                            object obj = null;
                            obj = Reader[DBName.FN_PName]; if (obj != DBNull.Value) { avm.PName = obj.ToString(); }
                            obj = Reader[DBName.FN_PPause]; if (obj != DBNull.Value) { avm.PPause = (EPause)MyConvert.ToShort(obj); }
                            obj = Reader[DBName.FN_GName]; if (obj != DBNull.Value) { avm.GName = obj.ToString(); }
                            obj = Reader[DBName.FN_GPause]; if (obj != DBNull.Value) { avm.GPause = (EPause)MyConvert.ToShort(obj); }

                            // 效果分析数据
                            obj = Reader[DBName.FN_RCtr]; if (obj != DBNull.Value) { avm.RCtr = MyConvert.ToDouble(obj); }
                            obj = Reader[DBName.FN_RImpression]; if (obj != DBNull.Value) { avm.RImpression = (long)obj; }
                            obj = Reader[DBName.FN_RClick]; if (obj != DBNull.Value) { avm.RClick = (long)obj; }
                            obj = Reader[DBName.FN_RCpc]; if (obj != DBNull.Value) { avm.RCpc = MyConvert.ToDouble(obj); }
                            obj = Reader[DBName.FN_RCost]; if (obj != DBNull.Value) { avm.RCost = MyConvert.ToDouble(obj); }

                            // SetViewValue runs last, after the metric fields have been filled.
                            avm.SetViewValue();
                            lresult.Add(avm);
                        }
                    }
                }
                // Any exception thrown while reading discards the rows read so far and returns
                // null.
                return lresult;
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }

        /// <summary>
        /// 获取数据集合
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aUUIDs">UUID数值集合</param>
        /// <param name="aRecordReportFilter">GridReportFilter</param>
        /// <param name="aColumns">显示列</param>
        /// <returns>数据集合</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MWindows> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            // Builds the UUID condition and delegates to the condition-based GetListFull, passing
            // the report filter through unchanged.
            try
            {
                // Empty or null input returns an empty list before the filter is touched.
                if (aUUIDs == null || aUUIDs.Count == 0)
                { return new List<MWindows>(); }
                List<SqlWhere> lData = new List<SqlWhere>();

                // One UUID gives an equality condition and more than one gives a contains
                // condition.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere aWhere = windowsDal.GetWhereEqual(ESqlConnectionSign.And
                        , JW_Windows.UUID
                        , aUUIDs[0]);
                    lData.Add(aWhere);
                }
                else
                {
                    SqlWhere aWhere = windowsDal.GetWhereContain(ESqlConnectionSign.And
                        , JW_Windows.UUID
                        , aUUIDs);

                    lData.Add(aWhere);
                }
                // Sorting and grouping are passed as null.
                return GetListFull(aKey, lData, aRecordReportFilter, null, null, aColumns);
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }
        #endregion 【BWindows GetFullList】

        #region 【BWindows GetDataReader】
        /// <summary>
        /// 获取DataReader
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aWheres">条件集合</param>
        /// <param name="aSorts">排序集合 排序在前</param>
        /// <param name="aGroups">分组集合</param>
        /// <param name="aCallback">Callback</param>
        /// <param name="aColumns">显示列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            // Plain-mode streaming: no list is built. The command goes to the
            // GetDataReader(Command, callback) overload, which handles the reading and the
            // callback.
            try
            {
                DBHelper dBHelper = new DBHelper(aKey);

                DbCommand Command = windowsDal.GetSelectCommand(dBHelper.Conn,
                    aWheres,
                    aSorts, aGroups, aColumns);
                // If building the command throws, this call is never reached, and the error is
                // logged.
                GetDataReader(Command, aCallback);
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); }
        }

        /// <summary>
        /// 获取DataReader
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aWheres">条件集合</param>
        /// <param name="aSorts">排序集合 排序在前</param>
        /// <param name="aGroups">分组集合</param>
        /// <param name="aCallback">Callback</param>
        /// <param name="aColumns">显示列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            // Union-mode counterpart of GetDataReader. It differs only in which DAL command
            // builder is used.
            try
            {
                DBHelper dBHelper = new DBHelper(aKey);

                DbCommand Command = windowsDal.GetSelectUnionCommand(dBHelper.Conn,
                    aWheres,
                    aSorts, aGroups, aColumns);
                // The same overload consumes the command, so all three streaming modes share one
                // reading path.
                GetDataReader(Command, aCallback);
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); }
        }

        /// <summary>
        /// 获取Reader
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aWheres">条件集合</param>
        /// <param name="aRecordReportFilter">GridReportFilter</param>
        /// <param name="aSorts">排序集合 排序在前</param>
        /// <param name="aGroups">分组集合</param>
        /// <param name="aCallback">Callback</param>
        /// <param name="aColumns">显示列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            // Full-mode counterpart, which also needs the filter's date range and device type. A
            // null filter throws, and the exception is only logged.
            try
            {
                DBHelper dBHelper = new DBHelper(aKey);

                DbCommand Command = windowsDal.GetSelectFullCommand(dBHelper.Conn,
                        aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType,
                        aWheres,
                        aSorts, aGroups, aColumns);
                // The command is handed off here, and reading is done by the overload.
                GetDataReader(Command, aCallback);
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); }
        }
        #endregion 【BWindows GetDataReader】

        #region 【BWindows GetByIndex UUID】
        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aUUID">序号</param>
        /// <param name="aColumns">所有的列</param>
        /// <returns>Model</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MWindows GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            // Converts the system key into a connection and delegates to the connection-based
            // GetByIndex overload. A failure while creating DBHelper is logged and returns null.
            try
            {
                DBHelper dBHelper = new DBHelper(aKey);

                return GetByIndex(dBHelper.Conn, aUUID, aColumns);
            }
            catch (Exception e1) { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }
        #endregion 【BWindows GetByIndex UUID】

        #region 【BWindows GetByDevice Device】
        /// <summary>
        /// 获取对象
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aPlanUuid">计划序号</param>
        /// <param name="aGroupUuid">组序号</param>
		/// <param name="aRepeat">复制序号</param>
        /// <param name="aColumns">所有的列</param>
        /// <returns>Model</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MWindows GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            // Finds the first record that matches all three of Repeat, PlanUUID and GroupUUID. It
            // returns null if nothing matches or if anything fails.
            try
            {
                // The outer try covers DBHelper creation, and the inner one covers query building
                // and reading. Both log the error and return null.
                DBHelper dBHelper = new DBHelper(aKey);
                try
                {
                    // The three equality conditions are all joined with And, so a record must
                    // match every one of them.
                    List<SqlWhere> lData = new List<SqlWhere>();
                    SqlWhere swRepeat = windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.Repeat, aRepeat);
                    lData.Add(swRepeat);
                    SqlWhere swPlanUUID = windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.PlanUUID, aPlanUuid);
                    lData.Add(swPlanUUID);
                    SqlWhere swGroupUUID = windowsDal.GetWhereEqual(ESqlConnectionSign.And, JW_Windows.GroupUUID, aGroupUuid);
                    lData.Add(swGroupUUID);
                    // Columns arrive as plain names and are wrapped as SqlColumn objects on the
                    // window table. The same array is used both to build the SELECT and to map the
                    // row.
                    List<SqlColumn> lcols = new List<SqlColumn>();
                    foreach (string col in aColumns)
                    {
                        lcols.Add(new SqlColumn() { ColumnName = col, TableName = JW_Windows.TableName });
                    }
                    List<MWindows> ldata = new List<MWindows>();
                    DbCommand Command = windowsDal.GetSelectCommand(dBHelper.Conn, lData, null, null, lcols.ToArray());
                    using (DbDataReader Reader = windowsDal.ExecuteReader(Command))
                    {
                        if (Reader != null)
                        {
                            // The break after the first row means only one model is ever built,
                            // even when several records match.
                            while (Reader.Read())
                            {
                                MWindows aNewItem = new MWindows();
                                ReaderToModel(Reader, aNewItem, lcols.ToArray());
                                ldata.Add(aNewItem);
                                break;
                            }
                        }
                    }
                    // Returns the single mapped row, or null when there was none. SetViewValue is
                    // not called on this path.
                    if (ldata.Count != 0)
                    { return ldata[0]; }
                    return null;
                }
                catch (Exception e1)
                { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
            }
            catch (Exception e1)
            { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); return null; }
        }
        #endregion 【BWindows GetByDevice Device】


        #region 【BWindows SetAddDefault】
        /// <summary>
        /// 添加一个实体
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aSource">遗弃模型</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MWindows aSource)
        {
            try
            {
                // A null source is ignored. Otherwise the defaults for a new record are applied by
                // SetAddDefaultBase.
                if (aSource != null)
                {
                    SetAddDefaultBase(aKey, aSource);                    		
                }
            }
            catch (Exception e1)
            { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); }
        }
        #endregion 【BWindows SetAddDefault】


        #region 【BWindows NeedRepeat】

        /// <summary>
        /// 是否需要重复
        /// </summary>
        /// <param name="aColumns">指定列</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NeedRepeat(List<string> aColumns)
        {
            return false;
        }

        /// <summary>
        /// 更新重复
        /// </summary>
        /// <param name="aSource">基础模板</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateRepeat(MWindows aSource)
        { }
        #endregion 【BWindows NeedRepeat】
        
        #region 【BWindows ToValid】
        /// <summary>
        /// 验证条件
        /// </summary>
        /// <param name="aKey">系统号</param>
        /// <param name="aItem">数据</param>
        /// <returns>验证结果</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<ValidResult> ToValid(DBKey aKey, MWindows aItem)
        {
            // Returns a list of errors, where an empty list means either valid or not checked. The
            // list is never null, even after a caught exception.
            List<ValidResult> lresult = new List<ValidResult>();
            try
            {
                // A config value of 1 turns validation off completely and returns no errors for
                // any item.
                if (EditorConfig.IgnoreValidate == 1)
                { return lresult; }

                // Null items and items tagged for deletion are not validated.
                if (aItem == null || aItem.Tag == ETagType.Delete)
                { return lresult; }
                // WindowsValidate returns at most one result here. It is kept only when it is
                // non-null and IsError is true.
                ValidResult VResult = WindowsValidate.Validate(aKey, aItem);
                if (VResult != null && VResult.IsError)
                {
                    // The error is stamped with the item's UUID and attributed to the Title1
                    // column, whatever field actually failed, so the grid can place it on that row
                    // and cell.
                    VResult.UUID = aItem.UUID;
                    VResult.ColumnName = JW_Windows.Title1;
                    lock(lresult)
                    { lresult.Add(VResult); }
                }
            }
            catch (Exception e1)
            { Bootstrap2.ServiceLocator.GetLogParent().Print.Error(e1); }
            return lresult;
        }
        #endregion 【BWindows Validate】
    }
}
