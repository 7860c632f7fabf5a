/*
 * Static helpers for MPhone records. They copy chosen fields from one instance to another, save
 * and restore the Tag, Num, Pause and Repeat values through their Bak counterparts, and load phone
 * lists from the database named by a DBKey. Loading uses three query shapes built by phoneDal: a
 * plain select, a union select that also returns PName, PPause, GName and GPause, and a full
 * select limited by a report filter's dates and device type that also returns report figures. Each
 * UUID-list overload turns the UUIDs into one filter and calls its filter-list counterpart.
 * GridLoadData picks the union or full shape from the filter's IsShowReport flag and puts the rows
 * back into the caller's UUID order. Each method catches its own exceptions and logs them through
 * ServiceLocator, then returns null, an empty list or nothing instead of throwing.
 */
namespace Editor.BLL.EditorDB
{
    using Bootstrap2;
    using Editor.BLL.Factory;
    using Editor.Domain.Common;
    using Editor.Domain.Common.Report;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Enum;
    using Editor.Domain.SQL.Model;
    using Pro.Common;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Runtime.CompilerServices;

    public partial class BPhone
    {
        /// <summary>
        /// Copies onto aSource only the properties named in aValueColumns and leaves every other
        /// property as it was. For example, Edit(a, b, "Num", "Pause") sets a.Num and a.Pause from
        /// b and nothing else. Names are matched by exact, case-sensitive string equality, so "num"
        /// or an unknown name is skipped silently. A name listed twice is simply copied twice.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Edit(MPhone aSource, MPhone aValue, params string[] aValueColumns)
        {
            try
            {
                // If either model is null, nothing is copied. A null column array fails in the
                // foreach; that error is caught and logged, and aSource is left unchanged.
                if ((aSource != null) && (aValue != null))
                {
                    foreach (string str in aValueColumns)
                    {
                        // Each recognised name maps to exactly one property of the same name.
                        // Adding a new copyable column means adding a branch here, or Edit will
                        // ignore it.
                        if (str == "UUID")
                        {
                            aSource.UUID = aValue.UUID;
                        }
                        else if (str == "ID")
                        {
                            aSource.ID = aValue.ID;
                        }
                        else if (str == "PlanUUID")
                        {
                            aSource.PlanUUID = aValue.PlanUUID;
                        }
                        else if (str == "PlanID")
                        {
                            aSource.PlanID = aValue.PlanID;
                        }
                        else if (str == "GroupUUID")
                        {
                            aSource.GroupUUID = aValue.GroupUUID;
                        }
                        else if (str == "GroupID")
                        {
                            aSource.GroupID = aValue.GroupID;
                        }
                        else if (str == "ConflictsStatus")
                        {
                            aSource.ConflictsStatus = aValue.ConflictsStatus;
                        }
                        else if (str == "RepeatStatus")
                        {
                            aSource.RepeatStatus = aValue.RepeatStatus;
                        }
                        else if (str == "OnlineStatus")
                        {
                            aSource.OnlineStatus = aValue.OnlineStatus;
                        }
                        else if (str == "LocalStatus")
                        {
                            aSource.LocalStatus = aValue.LocalStatus;
                        }
                        else if (str == "Tag")
                        {
                            aSource.Tag = aValue.Tag;
                        }
                        else if (str == "TagBak")
                        {
                            aSource.TagBak = aValue.TagBak;
                        }
                        else if (str == "Num")
                        {
                            aSource.Num = aValue.Num;
                        }
                        else if (str == "NumBak")
                        {
                            aSource.NumBak = aValue.NumBak;
                        }
                        else if (str == "Pause")
                        {
                            aSource.Pause = aValue.Pause;
                        }
                        else if (str == "PauseBak")
                        {
                            aSource.PauseBak = aValue.PauseBak;
                        }
                        else if (str == "Repeat")
                        {
                            aSource.Repeat = aValue.Repeat;
                        }
                        else if (str == "RepeatBak")
                        {
                            aSource.RepeatBak = aValue.RepeatBak;
                        }
                        else if (str == "LastUpdateTime")
                        {
                            aSource.LastUpdateTime = aValue.LastUpdateTime;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// Takes a snapshot of the four editable values Tag, Num, Pause and Repeat into TagBak,
        /// NumBak, PauseBak and RepeatBak. RestoreBak reads this snapshot back, so a later
        /// RestoreBak undoes only the changes made after this call. IDs, UUIDs, statuses and
        /// LastUpdateTime have no Bak field and are not covered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateBak(MPhone aSource)
        {
            try
            {
                if (aSource != null)
                {
                    aSource.TagBak = aSource.Tag;
                    aSource.NumBak = aSource.Num;
                    aSource.PauseBak = aSource.Pause;
                    aSource.RepeatBak = aSource.Repeat;
                }
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// Reverse of UpdateBak: it overwrites the four editable values with their Bak copies. Any
        /// changes made to Tag, Num, Pause or Repeat since the last snapshot are discarded. A null
        /// model is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RestoreBak(MPhone aSource)
        {
            try
            {
                if (aSource != null)
                {
                    aSource.Tag = aSource.TagBak;
                    aSource.Num = aSource.NumBak;
                    aSource.Pause = aSource.PauseBak;
                    aSource.Repeat = aSource.RepeatBak;
                }
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }

        /// <summary>
        /// Loads the phones for aUUIDs and returns them as objects in the same order as the list
        /// the caller passed. A null or empty UUID list returns an empty list without touching the
        /// database. Rows are only copied into the result after sorting, so an error at any step
        /// leaves the returned list empty rather than partly filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            List<object> list = new List<object>();
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return list;
                }
                // Maps each UUID to its position so the database rows can be re-sorted. If a UUID
                // appears more than once, the later index wins. For example, [7, 3, 7] maps 7 to 2
                // and 3 to 1, so the row for 3 sorts ahead of 7.
                ConcurrentDictionary<long, int> post = new ConcurrentDictionary<long, int>();
                for (int i = 0; i < aUUIDs.Count; i++)
                {
                    post[aUUIDs[i]] = i;
                }
                List<MPhone> list2 = new List<MPhone>();
                // Without a report, the union query supplies the names and pauses. With a report,
                // the full query adds the date-ranged report figures. The filter is dereferenced
                // here, so a null filter lands in the catch and yields an empty list.
                if (!aRecordReportFilter.IsShowReport)
                {
                    list2 = GetListUnion(aKey, aUUIDs, aColumns);
                }
                else
                {
                    list2 = GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns);
                }
                if (list2 != null && list2.Count > 0)
                {
                    // Orders rows by their position in aUUIDs. For example, requesting [30, 10,
                    // 20] builds {30:0, 10:1, 20:2}, so rows returned as 10, 20, 30 come out as
                    // 30, 10, 20. A row whose UUID is not in the map makes the dictionary indexer
                    // throw, and that error also ends in the catch.
                    list2.Sort(delegate (MPhone x, MPhone y)
                    {
                        return post[x.UUID].CompareTo(post[y.UUID]);
                    });
                    foreach (MPhone current in list2)
                    {
                        list.Add(current);
                    }
                }
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
            return list;
        }

        /// <summary>
        /// Builds but does not run a command that selects only aIndexColumn with the given filters
        /// and sorts, passing no grouping. It makes the same union-or-full choice as GridLoadData,
        /// so an index query and the later row load read the same source. The caller runs the
        /// command. Null is returned if building it fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            try
            {
                DBHelper dBHelper = new DBHelper(aKey);
                DbCommand result = null;
                if (!aRecordReportFilter.IsShowReport)
                {
                    result = phoneDal.GetSelectUnionCommand(dBHelper.Conn, aWheres, aSorts, null, new SqlColumn[]
                    {
                        aIndexColumn
                    });
                }
                else
                {
                    result = phoneDal.GetSelectFullCommand(dBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, new SqlColumn[]
                    {
                        aIndexColumn
                    });
                }
                return result;
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Runs the plain select and fills one MPhone per row. ReaderToModel reads only the
        /// requested columns, and SetViewValue is then called on each model. A null reader yields
        /// an empty list. Any exception, including one raised while reading, returns null, so
        /// callers can tell failure apart from "no rows".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPhone> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MPhone> list = new List<MPhone>();
                DBHelper dBHelper = new DBHelper(aKey);
                DbCommand selectCommand = phoneDal.GetSelectCommand(dBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader dbDataReader = phoneDal.ExecuteReader(selectCommand))
                {
                    if (dbDataReader != null)
                    {
                        while (dbDataReader.Read())
                        {
                            MPhone mPhone = new MPhone();
                            ReaderToModel(dbDataReader, mPhone, aColumns);
                            mPhone.SetViewValue();
                            list.Add(mPhone);
                        }
                    }
                }
                return list;
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Turns the UUID list into a single UUID filter, then delegates with no sorts or groups.
        /// The rows therefore come back in whatever order the database returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPhone> GetList(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPhone>();
                }
                List<SqlWhere> list = new List<SqlWhere>();
                // One UUID uses an equality test and several use a contains test. Both are joined
                // with And, and neither branch is reached for an empty list.
                if (aUUIDs.Count == 1)
                {
                    SqlWhere item = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs[0]);
                    list.Add(item);
                }
                else
                {
                    SqlWhere item2 = phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs);
                    list.Add(item2);
                }
                return GetList(aKey, list, null, null, aColumns);
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Same flow as the plain GetList, but over the union command. After the requested columns,
        /// it also reads PName, PPause, GName and GPause by name whatever aColumns holds. If the
        /// union result lacks one of these columns, the reader indexer throws and the call returns
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPhone> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MPhone> list = new List<MPhone>();
                DBHelper dBHelper = new DBHelper(aKey);
                DbCommand selectUnionCommand = phoneDal.GetSelectUnionCommand(dBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader dbDataReader = phoneDal.ExecuteReader(selectUnionCommand))
                {
                    if (dbDataReader != null)
                    {
                        while (dbDataReader.Read())
                        {
                            MPhone mPhone = new MPhone();
                            ReaderToModel(dbDataReader, mPhone, aColumns);
                            object obj = null;
                            obj = dbDataReader["PName"];
                            // A DBNull value leaves the property at its default instead of
                            // converting the null.
                            if (obj != DBNull.Value)
                            {
                                mPhone.PName = obj.ToString();
                            }
                            obj = dbDataReader["PPause"];
                            if (obj != DBNull.Value)
                            {
                                // The stored value is converted to a short through MyConvert and
                                // then cast to EPause. A number with no named member still casts
                                // without error.
                                mPhone.PPause = (Editor.Domain.CommEnum.EPause)MyConvert.ToShort(obj);
                            }
                            obj = dbDataReader["GName"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.GName = obj.ToString();
                            }
                            obj = dbDataReader["GPause"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.GPause = (Editor.Domain.CommEnum.EPause)MyConvert.ToShort(obj);
                            }
                            mPhone.SetViewValue();
                            list.Add(mPhone);
                        }
                    }
                }
                return list;
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Builds the same single UUID filter as the plain overload, then delegates to the union
        /// query. The result order comes from the database, not from aUUIDs; GridLoadData restores
        /// that order itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPhone> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPhone>();
                }
                List<SqlWhere> list = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    SqlWhere item = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs[0]);
                    list.Add(item);
                }
                else
                {
                    SqlWhere item2 = phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs);
                    list.Add(item2);
                }
                return GetListUnion(aKey, list, null, null, aColumns);
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Full-report version of the union loader. The filter's StartDate, EndDate and DeviceType
        /// are passed into the command builder along with the usual filters, sorts, groups and
        /// columns. Each row gets the same name and pause fields as the union loader, plus the
        /// report figures RCtr, RImpression, RClick, RCpc and RCost. A null filter throws on the
        /// first dereference and returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPhone> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MPhone> list = new List<MPhone>();
                DBHelper dBHelper = new DBHelper(aKey);
                DbCommand selectFullCommand = phoneDal.GetSelectFullCommand(dBHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader dbDataReader = phoneDal.ExecuteReader(selectFullCommand))
                {
                    if (dbDataReader != null)
                    {
                        while (dbDataReader.Read())
                        {
                            MPhone mPhone = new MPhone();
                            ReaderToModel(dbDataReader, mPhone, aColumns);
                            object obj = null;
                            obj = dbDataReader["PName"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.PName = obj.ToString();
                            }
                            obj = dbDataReader["PPause"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.PPause = (Editor.Domain.CommEnum.EPause)MyConvert.ToShort(obj);
                            }
                            obj = dbDataReader["GName"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.GName = obj.ToString();
                            }
                            obj = dbDataReader["GPause"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.GPause = (Editor.Domain.CommEnum.EPause)MyConvert.ToShort(obj);
                            }
                            obj = dbDataReader["RCtr"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.RCtr = MyConvert.ToDouble(obj);
                            }
                            obj = dbDataReader["RImpression"];
                            if (obj != DBNull.Value)
                            {
                                // Unlike the double fields, impressions and clicks are unboxed
                                // directly. The column must arrive as a boxed 64-bit integer,
                                // because any other boxed type throws here and the whole list
                                // comes back null.
                                mPhone.RImpression = (long)obj;
                            }
                            obj = dbDataReader["RClick"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.RClick = (long)obj;
                            }
                            obj = dbDataReader["RCpc"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.RCpc = MyConvert.ToDouble(obj);
                            }
                            obj = dbDataReader["RCost"];
                            if (obj != DBNull.Value)
                            {
                                mPhone.RCost = MyConvert.ToDouble(obj);
                            }
                            mPhone.SetViewValue();
                            list.Add(mPhone);
                        }
                    }
                }
                return list;
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Builds the same single UUID filter and passes the report filter through unchanged to the
        /// full loader, with no sorts or groups. Null or empty UUIDs return an empty list before
        /// the report filter is ever read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MPhone> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return new List<MPhone>();
                }
                List<SqlWhere> list = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    SqlWhere item = phoneDal.GetWhereEqual(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs[0]);
                    list.Add(item);
                }
                else
                {
                    SqlWhere item2 = phoneDal.GetWhereContain(ESqlConnectionSign.And, JW_Phone.UUID, aUUIDs);
                    list.Add(item2);
                }
                return GetListFull(aKey, list, aRecordReportFilter, null, null, aColumns);
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
                return null;
            }
        }

        /// <summary>
        /// Builds the plain select from the filters, sorts, groups and columns. It then hands that
        /// command and the callback to the GetDataReader overload that takes a DbCommand, so rows
        /// are handed to the callback instead of being collected into models here. Errors raised
        /// while building or handing off the command are logged, and the caller gets no signal that
        /// anything failed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper dBHelper = new DBHelper(aKey);
                DbCommand selectCommand = phoneDal.GetSelectCommand(dBHelper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(selectCommand, aCallback);
            }
            catch (Exception exception)
            {
                ServiceLocator.GetLogParent().Print.Error(exception);
            }
        }
    }
}
