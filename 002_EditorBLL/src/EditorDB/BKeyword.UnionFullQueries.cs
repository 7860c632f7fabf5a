/*
 * Loads keyword rows into MKeyword models through keywordDal in three shapes. The plain select
 * maps only the requested columns. The union select also fills the P* and G* fields. The full
 * select adds report metrics as well, bounded by the start date, end date and device type of a
 * GridReportFilter. Overloads that take id lists turn them into a single where clause and forward
 * to the matching list method. Every public method catches its own exceptions, logs them and
 * returns null or nothing, so a null list means failure while an empty id list gives an empty
 * list. A pair of helpers decides when the Repeat tag must be rebuilt from Word and rebuilds it.
 */
using System;
using System.Collections.Generic;
using Pro.Common;
using Bootstrap2;
using Editor.Domain.EditorDB;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Editor.BLL.Factory;

namespace Editor.BLL.EditorDB
{
    public partial class BKeyword
    {
        #region 获取SQL语句
        /// <summary>
        /// Builds the grid query without running it and returns the command to the caller. Groups
        /// are always passed as null, and the only projected column is aIndexColumn.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static System.Data.Common.DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            try
            {
                // A fresh DBHelper is made from aKey on every call, and only its Conn is handed to
                // the DAL.
                DBHelper lDBHelper = new DBHelper(aKey);
                System.Data.Common.DbCommand oCommand = null;
                // IsShowReport picks the query shape. When it is false, the union command is built
                // and the filter's dates and device type are ignored. When it is true, the full
                // command is built with them. A null aRecordReportFilter throws here, is logged,
                // and yields null.
                if (!aRecordReportFilter.IsShowReport)
                {
                    oCommand = keywordDal.GetSelectUnionCommand(lDBHelper.Conn, aWheres, aSorts, null, aIndexColumn);
                }
                else
                {
                    oCommand = keywordDal.GetSelectFullCommand(lDBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, aIndexColumn);
                }
                return oCommand;
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
            // Reached only after an exception has been logged, so callers must expect a null
            // command.
            return null;
        }
        #endregion

        #region 获取数据库数据
        /// <summary>
        /// Plain select: only the columns in aColumns are mapped into each model, and no union or
        /// report fields are read.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MKeyword> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MKeyword> oModels = new List<MKeyword>();
                DBHelper lDBHelper = new DBHelper(aKey);
                var oCommand = keywordDal.GetSelectCommand(lDBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                // A using block on a null reader is legal and disposes nothing. The null check
                // below then leaves oModels empty, so a missing reader gives an empty list rather
                // than null.
                using (System.Data.Common.DbDataReader oReader = keywordDal.ExecuteReader(oCommand))
                {
                    if (oReader != null)
                    {
                        while (oReader.Read())
                        {
                            MKeyword lModel = new MKeyword();
                            // ReaderToModel copies the requested columns. SetViewValue then runs
                            // on each fully mapped row before it is added, so view values are
                            // always derived after the data fields are set.
                            ReaderToModel(oReader, lModel, aColumns);
                            lModel.SetViewValue();
                            oModels.Add(lModel);
                        }
                    }
                }
                return oModels;
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
            // Only reached after an exception has been logged. Any failure discards the rows read
            // so far and returns null instead of a partial list.
            return null;
        }

        /// <summary>
        /// Filters by UUID. For example, [42] gives the single clause UUID = 42, while [1, 2, 3]
        /// gives one contain clause over all three values. Duplicates are passed through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MKeyword> GetList(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                // An empty or null id list returns an empty list without touching the database,
                // which keeps it apart from the null that signals an error.
                if (aUUIDs == null || aUUIDs.Count == 0) { return new List<MKeyword>(); }
                List<SqlWhere> lWheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    var lWhere = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, aUUIDs[0]);
                    lWheres.Add(lWhere);
                }
                else
                {
                    var lWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, aUUIDs);
                    lWheres.Add(lWhere);
                }
                // No sorts or groups are applied, so row order is whatever the plain select
                // returns.
                var lResult = GetList(aKey, lWheres, null, null, aColumns);
                return lResult;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same filter construction as the UUID overloads, but on the ID column. The rows come from
        /// the union select, so the P* and G* fields are filled too.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MKeyword> GetListUnionByID(DBKey aKey, List<long> aIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if (aIDs == null || aIDs.Count == 0) { return new List<MKeyword>(); }
                List<SqlWhere> lWheres = new List<SqlWhere>();
                // One id uses an equality clause; more than one uses a single contain clause.
                if (aIDs.Count == 1)
                {
                    var lWhere = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.ID, aIDs[0]);
                    lWheres.Add(lWhere);
                }
                else
                {
                    var lWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.ID, aIDs);
                    lWheres.Add(lWhere);
                }
                var lResult = GetListUnion(aKey, lWheres, null, null, aColumns);
                return lResult;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Union select: besides the requested columns, every row also reads the seven fixed P* and
        /// G* fields named by DBName, whatever aColumns holds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MKeyword> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MKeyword> oModels = new List<MKeyword>();
                DBHelper lDBHelper = new DBHelper(aKey);
                var oCommand = keywordDal.GetSelectUnionCommand(lDBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (System.Data.Common.DbDataReader oReader = keywordDal.ExecuteReader(oCommand))
                {
                    if (oReader != null)
                    {
                        while (oReader.Read())
                        {
                            MKeyword lModel = new MKeyword();
                            ReaderToModel(oReader, lModel, aColumns);
                            // Reused for each extra field. A DBNull value is skipped, so the model
                            // keeps its default for that property.
                            object lValue = null;
                            #region Union
                            // The reader indexer is by name, so the union command must project
                            // every one of these names. A DbDataReader throws
                            // IndexOutOfRangeException for an unknown name, which is logged and
                            // makes the whole call return null.
                            lValue = oReader[DBName.FN_PName];
                            if (lValue != DBNull.Value)
                            {
                                lModel.PName = lValue.ToString();
                            }
                            lValue = oReader[DBName.FN_PPause];
                            if (lValue != DBNull.Value)
                            {
                                // The stored value is narrowed by MyConvert.ToShort, widened to
                                // Int32 and then cast to EPause. Numbers with no named EPause
                                // member still cast without error.
                                lModel.PPause = (EPause)(Int32)(MyConvert.ToShort(lValue));
                            }
                            lValue = oReader[DBName.FN_PPriceRatio];
                            if (lValue != DBNull.Value)
                            {
                                lModel.PPriceRatio = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_GPrice];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GPrice = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_MobilePrice];
                            if (lValue != DBNull.Value)
                            {
                                lModel.MobilePrice = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_GName];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GName = lValue.ToString();
                            }
                            lValue = oReader[DBName.FN_GPause];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GPause = (EPause)(Int32)(MyConvert.ToShort(lValue));
                            }
                            #endregion
                            // SetViewValue runs after the union fields are set, so any view values
                            // built from them see the loaded data.
                            lModel.SetViewValue();
                            oModels.Add(lModel);
                        }
                    }
                }
                return oModels;
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
            return null;
        }

        /// <summary>
        /// UUID overload of the union select. It builds an equality clause for one id or a contain
        /// clause for several, and passes no sorts or groups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MKeyword> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                // Null or empty input short-circuits to an empty list, so no command is built.
                if (aUUIDs == null || aUUIDs.Count == 0) { return new List<MKeyword>(); }
                List<SqlWhere> lWheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    var lWhere = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, aUUIDs[0]);
                    lWheres.Add(lWhere);
                }
                else
                {
                    var lWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, aUUIDs);
                    lWheres.Add(lWhere);
                }
                var lResult = GetListUnion(aKey, lWheres, null, null, aColumns);
                return lResult;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Full select: the date range and device type from aRecordReportFilter are passed into the
        /// command. Each row gets the requested columns, the same seven union fields, and seven
        /// report metrics.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MKeyword> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MKeyword> oModels = new List<MKeyword>();
                DBHelper lDBHelper = new DBHelper(aKey);
                // aRecordReportFilter is dereferenced without a check. A null filter is caught
                // below and yields null.
                var oCommand = keywordDal.GetSelectFullCommand(lDBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                using (System.Data.Common.DbDataReader oReader = keywordDal.ExecuteReader(oCommand))
                {
                    if (oReader != null)
                    {
                        while (oReader.Read())
                        {
                            MKeyword lModel = new MKeyword();
                            ReaderToModel(oReader, lModel, aColumns);
                            object lValue = null;
                            #region Union
                            // Mirrors the union block of GetListUnion. Changes to how these fields
                            // are read must be made in both places.
                            lValue = oReader[DBName.FN_PName];
                            if (lValue != DBNull.Value)
                            {
                                lModel.PName = lValue.ToString();
                            }
                            lValue = oReader[DBName.FN_PPause];
                            if (lValue != DBNull.Value)
                            {
                                lModel.PPause = (EPause)(Int32)(MyConvert.ToShort(lValue));
                            }
                            lValue = oReader[DBName.FN_PPriceRatio];
                            if (lValue != DBNull.Value)
                            {
                                lModel.PPriceRatio = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_GPrice];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GPrice = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_MobilePrice];
                            if (lValue != DBNull.Value)
                            {
                                lModel.MobilePrice = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_GName];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GName = lValue.ToString();
                            }
                            lValue = oReader[DBName.FN_GPause];
                            if (lValue != DBNull.Value)
                            {
                                lModel.GPause = (EPause)(Int32)(MyConvert.ToShort(lValue));
                            }
                            #endregion

                            #region Full
                            // Report metrics follow. Each is read by name, and a DBNull value
                            // leaves the model default in place.
                            lValue = oReader[DBName.FN_RCtr];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RCtr = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_RImpression];
                            if (lValue != DBNull.Value)
                            {
                                // This is a direct unboxing cast, not a MyConvert call, so the
                                // column must arrive as exactly a 64-bit integer. Any other
                                // numeric type throws InvalidCastException and the whole call
                                // returns null.
                                lModel.RImpression = (Int64)lValue;
                            }
                            lValue = oReader[DBName.FN_RClick];
                            if (lValue != DBNull.Value)
                            {
                                // Same exact Int64 unboxing requirement as RImpression.
                                lModel.RClick = (Int64)lValue;
                            }
                            lValue = oReader[DBName.FN_RMobileAvgPosition];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RMobileAvgPosition = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_RAvgPosition];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RAvgPosition = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_RCpc];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RCpc = MyConvert.ToDouble(lValue);
                            }
                            lValue = oReader[DBName.FN_RCost];
                            if (lValue != DBNull.Value)
                            {
                                lModel.RCost = MyConvert.ToDouble(lValue);
                            }
                            #endregion
                            // View values are derived only after both the union and report fields
                            // are set.
                            lModel.SetViewValue();
                            oModels.Add(lModel);
                        }
                    }
                }
                return oModels;
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
            return null;
        }

        /// <summary>
        /// UUID overload of the full select. It builds an equality clause for one id or a contain
        /// clause for several, and forwards the report filter unchanged with no sorts or groups.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static List<MKeyword> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                // An empty id list returns an empty list even when the report filter is null,
                // because the filter is not touched before this check.
                if (aUUIDs == null || aUUIDs.Count == 0) { return new List<MKeyword>(); }
                List<SqlWhere> lWheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    var lWhere = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.UUID, aUUIDs[0]);
                    lWheres.Add(lWhere);
                }
                else
                {
                    var lWhere = keywordDal.GetWhereContain(ESqlConnectionSign.And, JW_Keyword.UUID, aUUIDs);
                    lWheres.Add(lWhere);
                }
                var lResult = GetListFull(aKey, lWheres, aRecordReportFilter, null, null, aColumns);
                return lResult;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

        #region 读取 SqlDataReader
        /// <summary>
        /// Streaming variant: the plain select command is handed with aCallback to the
        /// GetDataReader overload that takes a command, instead of collecting models. Nothing is
        /// returned, and a failure is only logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper lDBHelper = new DBHelper(aKey);
                var oCommand = keywordDal.GetSelectCommand(lDBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(oCommand, aCallback);
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
        }

        /// <summary>
        /// Same as GetDataReader, but the union select command is passed on. What the callback
        /// receives per row is decided by that overload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper lDBHelper = new DBHelper(aKey);
                var oCommand = keywordDal.GetSelectUnionCommand(lDBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(oCommand, aCallback);
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
        }

        /// <summary>
        /// Same as GetDataReaderUnion, but the full select command is passed on, built from the
        /// filter's start date, end date and device type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper lDBHelper = new DBHelper(aKey);
                var oCommand = keywordDal.GetSelectFullCommand(lDBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(oCommand, aCallback);
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
        }
        #endregion

        #region 获取数据库数据
        /// <summary>
        /// 根据UUID获取模型
        /// </summary>
        /// <param name="aUUID"></param>
        /// <returns>返回的模型可能为null</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MKeyword GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                // Builds the DBHelper from aKey and delegates to the GetByIndex overload that
                // takes a connection.
                DBHelper lDBHelper = new DBHelper(aKey);
                return GetByIndex(lDBHelper.Conn, aUUID, aColumns);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// Looks up one keyword by three values combined with And: its Repeat tag, PlanUUID and
        /// GroupUUID. Columns arrive as plain names and are wrapped as SqlColumn on
        /// JW_Keyword.TableName.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MKeyword GetByRepeat(DBKey aKey, long aPlanUuid, long aGroupUuid, string aRepeat, params string[] aColumns)
        {
            try
            {
                DBHelper lDBHelper = new DBHelper(aKey);
                // The inner try logs its own failures and falls through to the final return null.
                // The outer catch only covers creating the DBHelper.
                try
                {
                    List<SqlWhere> lWheres = new List<SqlWhere>();
                    // Repeat is only one of the three conditions. The same tag in another plan or
                    // group does not match.
                    var lWhere = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.Repeat, aRepeat);
                    lWheres.Add(lWhere);
                    var lWhere2 = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.PlanUUID, aPlanUuid);
                    lWheres.Add(lWhere2);
                    var lWhere3 = keywordDal.GetWhereEqual(ESqlConnectionSign.And, JW_Keyword.GroupUUID, aGroupUuid);
                    lWheres.Add(lWhere3);
                    List<SqlColumn> lOutputFields = new List<SqlColumn>();
                    foreach (var oCol in aColumns)
                    {
                        lOutputFields.Add(new SqlColumn { ColumnName = oCol, TableName = JW_Keyword.TableName });
                    }
                    MKeyword oModel = null;
                    List<MKeyword> oModels = new List<MKeyword>();
                    var oCommand = keywordDal.GetSelectCommand(lDBHelper.Conn, lWheres, null, null, lOutputFields.ToArray());
                    using (System.Data.Common.DbDataReader oReader = keywordDal.ExecuteReader(oCommand))
                    {
                        if (oReader != null)
                        {
                            // The loop stops after the first row, so at most one model is built
                            // even if several rows match. Unlike the list methods, SetViewValue is
                            // not called on it.
                            while (oReader.Read())
                            {
                                oModel = new MKeyword();
                                ReaderToModel(oReader, oModel, lOutputFields.ToArray());
                                oModels.Add(oModel);
                                break;
                            }
                        }
                    }
                    // No matching row, or a null reader, returns null. Callers cannot tell this
                    // apart from a logged failure.
                    if (oModels.Count == 0) { return null; }
                    return oModels[0];
                }
                catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetAddDefault(DBKey aKey, MKeyword aSource)
        {
            try
            {
                // A null source is ignored. Otherwise the defaults are applied by
                // SetAddDefaultBase.
                if (aSource != null)
                {
                    SetAddDefaultBase(aKey, aSource);
                }
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
        }
        #endregion

        #region 更新特征值Repeat
        /// <summary>
        /// Reports whether a column change touches Word, the only column checked here, so that
        /// Repeat must be recomputed. A null or empty column list means no recompute.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool NeedRepeat(List<string> aColumns)
        {
            try
            {
                if (aColumns == null || aColumns.Count == 0) { return false; }
                if (aColumns.Contains(JW_Keyword.Word))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                // On any exception it answers true rather than false.
                return true;
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void UpdateRepeat(MKeyword aSource)
        {
            try
            {
                if (aSource != null)
                {
                    if (!string.IsNullOrEmpty(aSource.Word))
                    {
                        // Word is lowercased before tagging. For example, "Shoes" and "shoes" both
                        // pass the string "shoes" to GetRepeatTag, so the tag ignores case.
                        aSource.Repeat = MyTools.GetRepeatTag(new string[] { aSource.Word.ToLower() });
                    }
                    else
                    {
                        // Null or empty Word cannot be lowercased, so it is passed to GetRepeatTag
                        // as is, and the source is then given whatever tag that produces.
                        aSource.Repeat = MyTools.GetRepeatTag(new string[] { aSource.Word });
                    }
                }
            }
            catch (Exception ex) { ServiceLocator.GetLogParent().Print.Error(ex); }
        }
        #endregion
    }
}
