/*
 * Loads ad-group rows for one account database, identified by a DBKey, in three query shapes:
 * plain selects, "union" selects, and "full" selects that also join report figures for a date
 * range and device type. Each method opens a DBHelper for the key, asks the group DAL for a
 * command, and then either maps rows into MGroup models or passes the command with a callback to a
 * shared GetDataReader overload. The UUID-list overloads turn the list into a single where clause
 * and delegate to the where-list overloads. Most methods catch any exception, log it, and return
 * null (or nothing), so callers cannot treat a null result as an empty result.
 */
namespace Editor.BLL.EditorDB
{
    using Bootstrap2;
    using Editor.DalInterface.Basic;
    using Editor.DalInterface.EditorDB;
    using Pro.Common;
    using Editor.BLL.Factory;
    using Editor.Domain;
    using Editor.Domain.Common;
    using Editor.Domain.Common.Report;
    using Editor.Domain.CommEnum;
    using Editor.Domain.EditorDB;
    using Editor.Domain.SQL.Model;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Runtime.CompilerServices;
    using System.Text;

    public partial class BGroup
    {
        /// <summary>
        /// Fetches groups by UUID through the union query. An empty or null list returns a new
        /// empty list without querying. One UUID becomes an equality clause and several become a
        /// contain clause. The where-list overload is then called with no sorts or groups. If it
        /// throws, the error is logged and null is returned instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MGroup> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
        {
            try
            {
                if ((aUUIDs == null) || (aUUIDs.Count == 0))
                {
                    return new List<MGroup>();
                }
                List<SqlWhere> wheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    SqlWhere item = groupDal.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Group.UUID, aUUIDs[0]);
                    wheres.Add(item);
                }
                else
                {
                    SqlWhere item = groupDal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Group.UUID, aUUIDs);
                    wheres.Add(item);
                }
                return GetListUnion(aKey, wheres, null, null, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Runs the full select, bounded by the filter's StartDate, EndDate and DeviceType, and
        /// maps each row into an MGroup. A null filter throws here, and the catch turns that into
        /// null. A null reader gives an empty list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MGroup> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            try
            {
                List<MGroup> list = new List<MGroup>();
                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = groupDal.GetSelectFullCommand(helper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                using (DbDataReader reader = groupDal.ExecuteReader(cmd))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            MGroup item = new MGroup();
                            // ReaderToModel fills only the requested columns. The parent and
                            // report columns below are read by name, so the full command must
                            // return them or the indexer throws.
                            ReaderToModel(reader, item, aColumns);
                            object o = null;
                            o = reader["PName"];
                            // A DBNull value is skipped, and the model field keeps its default.
                            if (!DBNull.Value.Equals(o))
                            {
                                item.PName = o.ToString();
                            }
                            o = reader["PPause"];
                            if (!DBNull.Value.Equals(o))
                            {
                                item.PPause = (Editor.Domain.CommEnum.EPause)MyConvert.ToShort(o);
                            }
                            o = reader["RCtr"];
                            if (!DBNull.Value.Equals(o))
                            {
                                item.RCtr = MyConvert.ToDouble(o);
                            }
                            o = reader["RImpression"];
                            if (!DBNull.Value.Equals(o))
                            {
                                // The direct cast needs the column to come back as a boxed Int64.
                                // Any other numeric type throws InvalidCastException, and the
                                // whole call returns null.
                                item.RImpression = (long)o;
                            }
                            o = reader["RClick"];
                            if (!DBNull.Value.Equals(o))
                            {
                                item.RClick = (long)o;
                            }
                            o = reader["RCpc"];
                            if (!DBNull.Value.Equals(o))
                            {
                                item.RCpc = MyConvert.ToDouble(o);
                            }
                            o = reader["RCost"];
                            if (!DBNull.Value.Equals(o))
                            {
                                item.RCost = MyConvert.ToDouble(o);
                            }
                            // This runs only after every raw field is assigned, so the derived
                            // display values see the final numbers.
                            item.SetViewValue();
                            list.Add(item);
                        }
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Same UUID handling as the union overload: empty or null input gives an empty list, one
        /// UUID becomes an equality clause, and several become a contain clause. It then runs the
        /// full query with the given report filter and no sorts or groups.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<MGroup> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
        {
            try
            {
                if ((aUUIDs == null) || (aUUIDs.Count == 0))
                {
                    return new List<MGroup>();
                }
                List<SqlWhere> wheres = new List<SqlWhere>();
                if (aUUIDs.Count == 1)
                {
                    SqlWhere item = groupDal.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Group.UUID, aUUIDs[0]);
                    wheres.Add(item);
                }
                else
                {
                    SqlWhere item = groupDal.GetWhereContain(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Group.UUID, aUUIDs);
                    wheres.Add(item);
                }
                return GetListFull(aKey, wheres, aRecordReportFilter, null, null, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Selects only the JW_Group.ID column with no where, sort or group clause, so the result
        /// holds the ID of every row the plain select returns. Each ID goes through
        /// MyConvert.ToLong.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<long> GetGIDList(DBKey aKey)
        {
            try
            {
                List<long> list = new List<long>();
                DBHelper helper = new DBHelper(aKey);
                SqlColumn item = new SqlColumn {
                    ColumnName = JW_Group.ID
                };
                DbCommand cmd = groupDal.GetSelectCommand(helper.Conn, null, null, null, new SqlColumn[] { item });
                using (DbDataReader reader = groupDal.ExecuteReader(cmd))
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            list.Add(MyConvert.ToLong(reader[JW_Group.ID]));
                        }
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Builds a DBKey from the account ID, with DBType 0 and the ID as a decimal string, and
        /// looks up one group by its ID through the union query. An ID of 0 returns null without
        /// touching the database.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CommonGroupModel GetModelByID(long aAccountID, long ID)
        {
            CommonGroupModel model = null;
            try
            {
                if (ID == 0L)
                {
                    return model;
                }
                DBKey key = new DBKey {
                    DBType = 0,
                    Key = aAccountID.ToString()
                };
                List<SqlWhere> wheres = new List<SqlWhere>();
                SqlWhere item = groupDal.GetWhereEqual(Editor.Domain.SQL.Enum.ESqlConnectionSign.And, JW_Group.ID, ID);
                wheres.Add(item);
                // No column list is passed here. The union overload decides which columns come
                // back, but PlanID, ID, PName and Name must be among them.
                List<MGroup> listUnion = GetListUnion(key, wheres, null, null, null);
                // Only the first row is used. A missing row, a null result or a caught exception
                // all leave the model null.
                if ((listUnion != null) && (listUnion.Count > 0))
                {
                    model = new CommonGroupModel {
                        PlanID = listUnion[0].PlanID,
                        GroupID = listUnion[0].ID,
                        PlanName = listUnion[0].PName,
                        GroupName = listUnion[0].Name
                    };
                }
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
            return model;
        }

        /// <summary>
        /// Opens a connection for the key and delegates to the connection-based GetByIndex
        /// overload. An exception from either step is logged and turned into null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MGroup GetByIndex(DBKey aKey, long aUUID, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper helper = new DBHelper(aKey);
                return GetByIndex(helper.Conn, aUUID, aColumns);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Builds a plain select and hands the command with the callback to the shared
        /// GetDataReader overload, so the caller consumes rows as they stream. Failures are only
        /// logged, and the callback may never be invoked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = groupDal.GetSelectCommand(helper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(cmd, aCallback);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// Builds raw SQL that selects IDM, aliased as GID, from tbKeyWordSelection rows with DEL=0
        /// and isNegative=0, filtered by the given IDs. This method has no try/catch, so exceptions
        /// reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetImageDataReader(DBKey aKey, List<long> aUUIDs, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            DBHelper helper = new DBHelper(aKey);
            StringBuilder builder = new StringBuilder();
            builder.Append("select IDM as GID from tbKeyWordSelection where DEL=0 and isNegative=0");
            // A single ID is appended as an equality test. For example, [42] yields " and  IDM =
            // 42 ".
            if (aUUIDs.Count == 1)
            {
                builder.Append(" and " + " IDM" + " = " + aUUIDs[0] + " ");
            }
            else
            {
                // Several IDs are joined with a trailing comma, and that last comma is then
                // removed. For example, [5,7] builds "5,7," and becomes " and  IDM in(5,7) ". An
                // empty list makes the Remove call start at -1, which throws
                // ArgumentOutOfRangeException.
                StringBuilder builder2 = new StringBuilder();
                foreach (long num in aUUIDs)
                {
                    builder2.Append(num);
                    builder2.Append(",");
                }
                int length = builder2.Length;
                builder2 = builder2.Remove(length - 1, 1);
                builder.Append(" and " + " IDM" + " in(" + builder2.ToString() + ") ");
            }
            // The command is built from the DalFactory's group DAL rather than the groupDal field,
            // and no parameters are passed.
            DbCommand selectCommand = DalFactory.EditorDB.Group.GetCustomCommand(helper.Conn, builder.ToString(), null);
            GetDataReader(selectCommand, aCallback);
        }

        /// <summary>
        /// Same streaming pattern as GetDataReader, but the command comes from
        /// GetSelectUnionCommand. Errors are logged and swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = groupDal.GetSelectUnionCommand(helper.Conn, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(cmd, aCallback);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }

        /// <summary>
        /// Streams the full query bounded by the report filter's dates and device type. A null
        /// filter throws before any command exists, and the catch only logs it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetDataReaderFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
        {
            try
            {
                DBHelper helper = new DBHelper(aKey);
                DbCommand cmd = groupDal.GetSelectFullCommand(helper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
                GetDataReader(cmd, aCallback);
            }
            catch (Exception e)
            {
                ServiceLocator.GetLogParent().Print.Error(e);
            }
        }
    }
}
