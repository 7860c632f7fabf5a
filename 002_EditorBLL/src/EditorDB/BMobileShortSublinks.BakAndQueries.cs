/*
 * Keeps a backup copy of the editable fields of a mobile short sublinks model and loads these
 * models from the database in three query shapes. The plain select maps only the requested
 * columns. The union select adds parent names and pause states (PName, PPause, GName, GPause). The
 * full select adds report metrics for the date range and device type in a GridReportFilter. The
 * UUID overloads turn an id list into one where clause and delegate to the where-list overloads;
 * GridLoadData picks union or full by IsShowReport and puts rows back into the caller's id order.
 * Each method catches and logs its exceptions instead of throwing, returning null, a possibly
 * empty list, or nothing.
 */
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.DalInterface.EditorDB;
using System.Collections.Generic;
using System.Data.Common;
using System;
using System.Collections.Concurrent;
using Editor.BLL.Factory;
using Editor.Domain.SQL;
using System.Runtime.CompilerServices;
using Pro.Common;
using Bootstrap2;
namespace Editor.BLL.EditorDB
{
    public partial class BMobileShortSublinks
    {
        #region Common

        /// <summary>
        /// Copies the live Tag, Pause, Repeat and the ten Text/Url pairs into their Bak fields so a
        /// later RestoreBak can undo edits; a null model is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateBak(MMobileShortSublinks aSource)
        {
            try
            {
                if (aSource != null)
                {
                    // The field list here must mirror RestoreBak exactly; a field copied in only
                    // one of the two methods will not survive an edit-and-restore round trip.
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
            catch (Exception e)
            {
                // The exception is logged and swallowed, so a caller cannot tell that the copy
                // stopped partway.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// Writes the Bak fields back over the live fields, the reverse of UpdateBak; without a
        /// prior UpdateBak the live fields receive whatever the Bak fields currently hold.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreBak(MMobileShortSublinks aSource)
        {
            try
            {
                if (aSource != null)
                {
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
            catch (Exception e)
            {
                // As in UpdateBak, a failure is only logged, leaving the model possibly half
                // restored.
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion

        //Grid查询的
        #region GridLoadData
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            // Created before the try so the catch path still returns a non-null list, empty or as
            // far as it was filled.
            List<object> iToReturnObj = new List<object>();
            try
            {
                // An empty or null id list returns at once without touching the database.
                if (aUUIDs == null || aUUIDs.Count == 0) { return iToReturnObj; }
                ConcurrentDictionary<long, int> dicpost = new ConcurrentDictionary<long, int>();
                // Maps each requested UUID to its position so sorting is a lookup rather than a
                // search; with ids [30, 10, 20] the map holds 30→0, 10→1, 20→2, and a duplicated
                // id keeps its last position.
                for (int i = 0; i < aUUIDs.Count; i++) { dicpost[aUUIDs[i]] = i; }//标记，设置索引表，加快排序速度

                List<MMobileShortSublinks> iResult = new List<MMobileShortSublinks>();
                // A null filter throws here, and the catch turns that into an empty result.
                if (!aRecordReportFilter.IsShowReport)
                {
                    // Without a report only the union query runs, so the metric properties stay at
                    // their defaults.
                    iResult = GetListUnion(aKey, aUUIDs, aColumns);
                }
                else
                {
                    // With a report the full query also fills the metric properties for the
                    // filter's dates and device type.
                    iResult = GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns);
                }
                //结果
                if (iResult != null && iResult.Count > 0)
                {
                    // The queries pass no sort, so rows come back in database order and are
                    // reordered here; rows for ids 10, 20, 30 end up as 30, 10, 20 for the request
                    // above.
                    iResult.Sort((v1, v2) =>
                    {
                        // A row whose UUID is not in the map gets position 0 and sorts among the
                        // first requested id; List.Sort is not stable, so such ties have no fixed
                        // order.
                        int pos1 = dicpost.ContainsKey(v1.UUID) ? dicpost[v1.UUID] : 0;
                        int pos2 = dicpost.ContainsKey(v2.UUID) ? dicpost[v2.UUID] : 0;
                        return pos1.CompareTo(pos2);
                    });
                    // Boxes each model into the object list the grid consumes.
                    foreach (var iKncEditorCampaign in iResult) { iToReturnObj.Add(iKncEditorCampaign); }
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return iToReturnObj;
        }
        #endregion

        #region GridSelectIndex
        /// <summary>
        /// Builds the id-selecting command for the grid without executing it, choosing the union or
        /// full query by the same IsShowReport test as GridLoadData; the only column selected is
        /// aIndexColumn and no grouping is applied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            try
            {
                DBHelper dbHelper = new DBHelper(aKey);

                DbCommand iCommand = null;
                if (!aRecordReportFilter.IsShowReport)
                {
                    iCommand = MobileShortSublinksDal.GetSelectUnionCommand(dbHelper.Conn, aWheres, aSorts, null, aIndexColumn);
                }
                else
                {
                    iCommand = MobileShortSublinksDal.GetSelectFullCommand(dbHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, aIndexColumn);
                }
                // The caller receives the unexecuted command and is responsible for running and
                // disposing it.
                return iCommand;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                // Null on failure, so callers must check before executing.
                return null;
            }
        }
        #endregion


        #region Common
        /// <summary>
        /// Runs a plain select and maps each row through ReaderToModel limited to aColumns, then
        /// calls SetViewValue on the model; a null reader yields an empty list, while an exception
        /// yields null, letting callers tell "no rows" from "failed".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MMobileShortSublinks> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MMobileShortSublinks> result = new List<MMobileShortSublinks>();
                DBHelper dbHelper = new DBHelper(aKey);
                DbCommand iCommand = MobileShortSublinksDal.GetSelectCommand(dbHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                // The using block disposes the reader even if mapping a row throws.
                using (DbDataReader iReader = MobileShortSublinksDal.ExecuteReader(iCommand))
                {
                    if (iReader != null)
                    {
                        while (iReader.Read())
                        {
                            MMobileShortSublinks iResult = new MMobileShortSublinks();
                            ReaderToModel(iReader, iResult, aColumns);
                            iResult.SetViewValue();
                            result.Add(iResult);
                        }
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        /// <summary>
        /// Loads the models whose UUID is in aUUIDs; null or empty input returns an empty list
        /// without a query.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MMobileShortSublinks> GetList(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0) { return new List<MMobileShortSublinks>(); }
                List<SqlWhere> iWheres = new List<SqlWhere>();
                // A single id uses an equality condition, several ids use one containment
                // condition; both are joined with And.
                if (aUUIDs.Count == 1)//批量更新选择一个时性能优化
                {
                    var iWhere = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aUUIDs[0]);
                    iWheres.Add(iWhere);
                }
                else
                {

                    var iWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aUUIDs);
                    iWheres.Add(iWhere);
                }
                // No sort is passed, so result order follows the database, not aUUIDs.
                return GetList(aKey, iWheres, null, null, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion

        #region GetListUnion
        /// <summary>
        /// Same as GetList but uses the union command and also reads the parent name and pause
        /// columns for each row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MMobileShortSublinks> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MMobileShortSublinks> result = new List<MMobileShortSublinks>();
                DBHelper dbHelper = new DBHelper(aKey);
                DbCommand iCommand = MobileShortSublinksDal.GetSelectUnionCommand(dbHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader iReader = MobileShortSublinksDal.ExecuteReader(iCommand))
                {
                    if (iReader != null)
                    {
                        while (iReader.Read())
                        {
                            MMobileShortSublinks iResult = new MMobileShortSublinks();
                            ReaderToModel(iReader, iResult, aColumns);
                            object value = null;
                            // These four columns are read by name regardless of aColumns, so the
                            // union command must always return them or the read throws and the
                            // whole call returns null.
                            value = iReader[DBName.FN_PName];
                            // A DBNull leaves the property at its default rather than overwriting
                            // it.
                            if (value != System.DBNull.Value) { iResult.PName = value.ToString(); }
                            value = iReader[DBName.FN_PPause];
                            // The stored short is cast directly to EPause, so an unknown number
                            // becomes an undefined enum value rather than an error.
                            if (value != System.DBNull.Value) { iResult.PPause = (EPause)MyConvert.ToShort(value); }
                            value = iReader[DBName.FN_GName];
                            if (value != System.DBNull.Value) { iResult.GName = value.ToString(); }
                            value = iReader[DBName.FN_GPause];
                            if (value != System.DBNull.Value) { iResult.GPause = (EPause)MyConvert.ToShort(value); }

                            iResult.SetViewValue();
                            result.Add(iResult);
                        }
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        /// <summary>
        /// UUID form of GetListUnion, building the same equality or containment clause as the plain
        /// GetList overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MMobileShortSublinks> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0) { return new List<MMobileShortSublinks>(); }
                List<SqlWhere> iWheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)//批量更新选择一个时性能优化
                {
                    var iWhere = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aUUIDs[0]);
                    iWheres.Add(iWhere);
                }
                else
                {

                    var iWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aUUIDs);
                    iWheres.Add(iWhere);
                }
                return GetListUnion(aKey, iWheres, null, null, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion

        #region GetListFull
        /// <summary>
        /// Same as GetListUnion but uses the full command, filtered by the filter's start date, end
        /// date and device type, and also reads the report metrics; a null filter throws and the
        /// call returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MMobileShortSublinks> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MMobileShortSublinks> result = new List<MMobileShortSublinks>();
                DBHelper dbHelper = new DBHelper(aKey);
                DbCommand iCommand = MobileShortSublinksDal.GetSelectFullCommand(dbHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader iReader = MobileShortSublinksDal.ExecuteReader(iCommand))
                {
                    if (iReader != null)
                    {
                        while (iReader.Read())
                        {
                            MMobileShortSublinks iResult = new MMobileShortSublinks();
                            ReaderToModel(iReader, iResult, aColumns);
                            object value = null;
                            value = iReader[DBName.FN_PName];
                            if (value != System.DBNull.Value) { iResult.PName = value.ToString(); }
                            value = iReader[DBName.FN_PPause];
                            if (value != System.DBNull.Value) { iResult.PPause = (EPause)MyConvert.ToShort(value); }
                            value = iReader[DBName.FN_GName];
                            if (value != System.DBNull.Value) { iResult.GName = value.ToString(); }
                            value = iReader[DBName.FN_GPause];
                            if (value != System.DBNull.Value) { iResult.GPause = (EPause)MyConvert.ToShort(value); }
                            // Metric columns, like the parent columns, are read by name outside
                            // aColumns and must be present in the full command's result.
                            value = iReader[DBName.FN_RCtr];
                            if (value != System.DBNull.Value) { iResult.RCtr = MyConvert.ToDouble(value); }
                            value = iReader[DBName.FN_RImpression];
                            // Impressions and clicks are unboxed directly as long, unlike the
                            // doubles that go through MyConvert, so the provider must return them
                            // as 64-bit integers; any other type throws and the catch returns null
                            // for the whole list.
                            if (value != System.DBNull.Value) { iResult.RImpression = (long)value; }
                            value = iReader[DBName.FN_RClick];
                            if (value != System.DBNull.Value) { iResult.RClick = (long)value; }
                            value = iReader[DBName.FN_RCpc];
                            if (value != System.DBNull.Value) { iResult.RCpc = MyConvert.ToDouble(value); }
                            value = iReader[DBName.FN_RCost];
                            if (value != System.DBNull.Value) { iResult.RCost = MyConvert.ToDouble(value); }

                            iResult.SetViewValue();
                            result.Add(iResult);
                        }
                    }
                }
                return result;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        /// <summary>
        /// UUID form of GetListFull; the filter is passed through unchanged to supply the report
        /// date range and device type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MMobileShortSublinks> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0) { return new List<MMobileShortSublinks>(); }
                List<SqlWhere> iWheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)//批量更新选择一个时性能优化
                {
                    var iWhere = MobileShortSublinksDal.GetWhereEqual(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aUUIDs[0]);
                    iWheres.Add(iWhere);
                }
                else
                {

                    var iWhere = MobileShortSublinksDal.GetWhereContain(ESqlConnectionSign.And, JW_MobileShortSublinks.UUID, aUUIDs);
                    iWheres.Add(iWhere);
                }
                return GetListFull(aKey, iWheres, aRecordReportFilter, null, null, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }
        #endregion

        #region GetDataReader
        /// <summary>
        /// Streams rows of the plain select to aCallback through the GetDataReader(DbCommand,
        /// callback) overload instead of building a list; failures are only logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper dbHelper = new DBHelper(aKey);
                DbCommand iCommand = MobileShortSublinksDal.GetSelectCommand(dbHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(iCommand, aCallback);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion

        #region GetDataReaderUnion
        /// <summary>
        /// Streaming counterpart of GetListUnion, handing the union command to the same
        /// command-based GetDataReader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper dbHelper = new DBHelper(aKey);
                DbCommand iCommand = MobileShortSublinksDal.GetSelectUnionCommand(dbHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(iCommand, aCallback);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion

        #region GetDataReaderFull
        /// <summary>
        /// Streaming counterpart of GetListFull; the report dates and device type come from
        /// aRecordReportFilter, which must not be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper dbHelper = new DBHelper(aKey);
                DbCommand iCommand = MobileShortSublinksDal.GetSelectFullCommand(dbHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(iCommand, aCallback);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
        #endregion
    }
}
