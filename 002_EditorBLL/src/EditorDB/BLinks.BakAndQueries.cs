/*
 * Backs up and restores the editable fields of an MLinks model, and loads MLinks rows through
 * linksDal in three query shapes. A plain select maps rows to models. A union select also fills P
 * and G name and pause values. A full select also takes a date range and device type from a
 * GridReportFilter and adds report metrics. The ID-list overloads turn IDs into one filter and
 * delegate to the filter-based overloads, while GridLoadData picks the union or full path from
 * IsShowReport and restores the caller's ID order. Every method catches and logs exceptions; the
 * GetList* loaders return null on failure but an empty list for null or empty ID input.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.Common;

namespace Editor.BLL.EditorDB
{
  public partial class BLinks
  {
    /// <summary>
    /// Snapshots Tag, Pause, Repeat and the ten Dece/Text/Url slots into their Bak counterparts, so
    /// a later RestoreBak can undo edits made in between. Only these 33 fields are copied: PName,
    /// GName, the pause values and the R report values are not backed up. A null model is ignored.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void UpdateBak(MLinks aSource)
    {
      try
      {
        if (aSource == null)
          return;
        aSource.TagBak = aSource.Tag;
        aSource.PauseBak = aSource.Pause;
        aSource.RepeatBak = aSource.Repeat;
        aSource.Dece1Bak = aSource.Dece1;
        aSource.Text1Bak = aSource.Text1;
        aSource.Url1Bak = aSource.Url1;
        aSource.Dece2Bak = aSource.Dece2;
        aSource.Text2Bak = aSource.Text2;
        aSource.Url2Bak = aSource.Url2;
        aSource.Dece3Bak = aSource.Dece3;
        aSource.Text3Bak = aSource.Text3;
        aSource.Url3Bak = aSource.Url3;
        aSource.Dece4Bak = aSource.Dece4;
        aSource.Text4Bak = aSource.Text4;
        aSource.Url4Bak = aSource.Url4;
        aSource.Dece5Bak = aSource.Dece5;
        aSource.Text5Bak = aSource.Text5;
        aSource.Url5Bak = aSource.Url5;
        aSource.Dece6Bak = aSource.Dece6;
        aSource.Text6Bak = aSource.Text6;
        aSource.Url6Bak = aSource.Url6;
        aSource.Dece7Bak = aSource.Dece7;
        aSource.Text7Bak = aSource.Text7;
        aSource.Url7Bak = aSource.Url7;
        aSource.Dece8Bak = aSource.Dece8;
        aSource.Text8Bak = aSource.Text8;
        aSource.Url8Bak = aSource.Url8;
        aSource.Dece9Bak = aSource.Dece9;
        aSource.Text9Bak = aSource.Text9;
        aSource.Url9Bak = aSource.Url9;
        aSource.Dece10Bak = aSource.Dece10;
        aSource.Text10Bak = aSource.Text10;
        aSource.Url10Bak = aSource.Url10;
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
      }
    }

    /// <summary>
    /// Exact inverse of UpdateBak over the same 33 fields, copying each Bak value back onto its
    /// live field. It restores whatever the Bak fields hold at that moment, so it only undoes edits
    /// when UpdateBak ran first.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void RestoreBak(MLinks aSource)
    {
      try
      {
        if (aSource == null)
          return;
        aSource.Tag = aSource.TagBak;
        aSource.Pause = aSource.PauseBak;
        aSource.Repeat = aSource.RepeatBak;
        aSource.Dece1 = aSource.Dece1Bak;
        aSource.Text1 = aSource.Text1Bak;
        aSource.Url1 = aSource.Url1Bak;
        aSource.Dece2 = aSource.Dece2Bak;
        aSource.Text2 = aSource.Text2Bak;
        aSource.Url2 = aSource.Url2Bak;
        aSource.Dece3 = aSource.Dece3Bak;
        aSource.Text3 = aSource.Text3Bak;
        aSource.Url3 = aSource.Url3Bak;
        aSource.Dece4 = aSource.Dece4Bak;
        aSource.Text4 = aSource.Text4Bak;
        aSource.Url4 = aSource.Url4Bak;
        aSource.Dece5 = aSource.Dece5Bak;
        aSource.Text5 = aSource.Text5Bak;
        aSource.Url5 = aSource.Url5Bak;
        aSource.Dece6 = aSource.Dece6Bak;
        aSource.Text6 = aSource.Text6Bak;
        aSource.Url6 = aSource.Url6Bak;
        aSource.Dece7 = aSource.Dece7Bak;
        aSource.Text7 = aSource.Text7Bak;
        aSource.Url7 = aSource.Url7Bak;
        aSource.Dece8 = aSource.Dece8Bak;
        aSource.Text8 = aSource.Text8Bak;
        aSource.Url8 = aSource.Url8Bak;
        aSource.Dece9 = aSource.Dece9Bak;
        aSource.Text9 = aSource.Text9Bak;
        aSource.Url9 = aSource.Url9Bak;
        aSource.Dece10 = aSource.Dece10Bak;
        aSource.Text10 = aSource.Text10Bak;
        aSource.Url10 = aSource.Url10Bak;
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
      }
    }

    /// <summary>
    /// Loads the models for a set of IDs and returns them boxed as objects in the order of aUUIDs,
    /// since the query returns rows in the database's own order. Null or empty aUUIDs give an empty
    /// list without a query. An exception is logged and the list is returned as built so far, never
    /// null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
    {
      List<object> objectList = new List<object>();
      try
      {
        if (aUUIDs == null)
          return objectList;
        if (aUUIDs.Count == 0)
          return objectList;
        // Maps each ID to its position in aUUIDs: [30, 10, 20] gives 30→0, 10→1, 20→2. If an ID
        // repeats, its later position overwrites the earlier one.
        ConcurrentDictionary<long, int> dicpost = new ConcurrentDictionary<long, int>();
        for (int index = 0; index < aUUIDs.Count; ++index)
          dicpost[aUUIDs[index]] = index;
        // Without the report view the union query is used. With it, the full query applies the
        // filter's date range and device type and adds metrics. A null aRecordReportFilter throws
        // here, is caught, and an empty list comes back.
        List<MLinks> list = !aRecordReportFilter.IsShowReport ? GetListUnion(aKey, aUUIDs, aColumns) : GetListFull(aKey, aUUIDs, aRecordReportFilter, aColumns);
        if (list != null && list.Count > 0)
        {
          // Orders rows by their ID's position, so rows returned as 10, 20, 30 come out as 30, 10,
          // 20 for the example above. An ID missing from the map gets position 0, because
          // TryGetValue leaves the default on a miss, and so sorts beside the first requested ID.
          // List.Sort is not stable, so rows sharing a position may come out in any order.
          list.Sort((x, y) =>
          {
            int num1 = 0;
            int num2 = 0;
            dicpost.TryGetValue(x.UUID, out num1);
            dicpost.TryGetValue(y.UUID, out num2);
            return num1.CompareTo(num2);
          });
          // Copies the typed models into the List<object> the signature returns; a null or empty
          // query result leaves it empty.
          foreach (object obj in list)
            objectList.Add(obj);
        }
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
      }
      return objectList;
    }

    /// <summary>
    /// Builds, but does not execute, a select that returns only aIndexColumn under the given
    /// filters and sorts. It makes the same union-versus-full choice as GridLoadData. The command
    /// goes back to the caller to run. On failure it is logged and null is returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
    {
      try
      {
        DBHelper dbHelper = new DBHelper(aKey);
        // Both branches pass no groups and a one-element column array holding only aIndexColumn.
        return !aRecordReportFilter.IsShowReport ? BLinks.linksDal.GetSelectUnionCommand(dbHelper.Conn, aWheres, aSorts, null, new SqlColumn[1]
        {
          aIndexColumn
        }) : BLinks.linksDal.GetSelectFullCommand(dbHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, new SqlColumn[1]
        {
          aIndexColumn
        });
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// Runs the plain select for the given filters, sorts and groups, and maps each row into a new
    /// MLinks through ReaderToModel limited to aColumns. A null reader from ExecuteReader yields an
    /// empty list, while any exception yields null, so callers must handle both.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<MLinks> GetList(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
    {
      try
      {
        List<MLinks> list = new List<MLinks>();
        DBHelper dbHelper = new DBHelper(aKey);
        DbCommand selectCommand = BLinks.linksDal.GetSelectCommand(dbHelper.Conn, aWheres, aSorts, aGroups, aColumns);
        using (DbDataReader reader = BLinks.linksDal.ExecuteReader(selectCommand))
        {
          if (reader != null)
          {
            while (reader.Read())
            {
              MLinks aCache = new MLinks();
              ReaderToModel(reader, aCache, aColumns);
              // Runs only after the row's columns are copied in, so it works on a fully populated
              // model.
              aCache.SetViewValue();
              list.Add(aCache);
            }
          }
        }
        return list;
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// Turns the ID list into a single filter, joined with And, on a column whose name comes from
    /// the string table. One ID uses an equality condition and several use a containment condition.
    /// Null or empty input returns an empty list without a query. No sorts or groups are passed, so
    /// row order is left to the database.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<MLinks> GetList(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
    {
      try
      {
        if (aUUIDs == null)
          return new List<MLinks>();
        if (aUUIDs.Count == 0)
          return new List<MLinks>();
        List<SqlWhere> wheres = new List<SqlWhere>();
        if (aUUIDs.Count == 1)
        {
          SqlWhere whereEqual = BLinks.linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs[0]);
          wheres.Add(whereEqual);
        }
        else
        {
          SqlWhere whereContain = BLinks.linksDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs);
          wheres.Add(whereContain);
        }
        return BLinks.GetList(aKey, wheres, null, null, aColumns);
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// Same reading loop as the plain GetList but on the union query, and each row also fills
    /// PName, PPause, GName and GPause from named columns. Those columns must be in the result even
    /// when aColumns does not list them, because reading a missing name from a DbDataReader throws
    /// and the whole call then returns null. A DBNull value leaves the property unset.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<MLinks> GetListUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
    {
      try
      {
        List<MLinks> list = new List<MLinks>();
        DBHelper dbHelper = new DBHelper(aKey);
        DbCommand selectUnionCommand = BLinks.linksDal.GetSelectUnionCommand(dbHelper.Conn, aWheres, aSorts, aGroups, aColumns);
        using (DbDataReader reader = BLinks.linksDal.ExecuteReader(selectUnionCommand))
        {
          if (reader != null)
          {
            while (reader.Read())
            {
              MLinks aCache = new MLinks();
              ReaderToModel(reader, aCache, aColumns);
              object obj1 = reader[StringTable.StringTable.GetString(18150)];
              if (obj1 != DBNull.Value)
                aCache.PName = obj1.ToString();
              object obj2 = reader[StringTable.StringTable.GetString(102940)];
              // The stored value is read as a short through MyConvert and then cast to EPause.
              if (obj2 != DBNull.Value)
                aCache.PPause = (EPause) MyConvert.ToShort(obj2);
              object obj3 = reader[StringTable.StringTable.GetString(18136)];
              if (obj3 != DBNull.Value)
                aCache.GName = obj3.ToString();
              object obj4 = reader[StringTable.StringTable.GetString(104702)];
              if (obj4 != DBNull.Value)
                aCache.GPause = (EPause) MyConvert.ToShort(obj4);
              // Called after the union extras are set, so the model it sees includes them.
              aCache.SetViewValue();
              list.Add(aCache);
            }
          }
        }
        return list;
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// ID-list front end for the union query, building the same single equality or containment
    /// filter as the plain ID-list GetList.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<MLinks> GetListUnion(DBKey aKey, List<long> aUUIDs, params SqlColumn[] aColumns)
    {
      try
      {
        if (aUUIDs == null)
          return new List<MLinks>();
        if (aUUIDs.Count == 0)
          return new List<MLinks>();
        List<SqlWhere> wheres = new List<SqlWhere>();
        if (aUUIDs.Count == 1)
        {
          SqlWhere whereEqual = BLinks.linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs[0]);
          wheres.Add(whereEqual);
        }
        else
        {
          SqlWhere whereContain = BLinks.linksDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs);
          wheres.Add(whereContain);
        }
        return BLinks.GetListUnion(aKey, wheres, null, null, aColumns);
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// Runs the report query for the filter's StartDate, EndDate and DeviceType. Besides the union
    /// extras, it fills RCtr, RImpression, RClick, RCpc and RCost. aRecordReportFilter must be
    /// non-null, or the call logs the exception and returns null.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<MLinks> GetListFull(DBKey aKey, List<SqlWhere> aWheres, GridReportFilter aRecordReportFilter, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
    {
      try
      {
        List<MLinks> list = new List<MLinks>();
        DBHelper dbHelper = new DBHelper(aKey);
        DbCommand selectFullCommand = BLinks.linksDal.GetSelectFullCommand(dbHelper.Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, aGroups, aColumns);
        using (DbDataReader reader = BLinks.linksDal.ExecuteReader(selectFullCommand))
        {
          if (reader != null)
          {
            while (reader.Read())
            {
              MLinks aCache = new MLinks();
              ReaderToModel(reader, aCache, aColumns);
              // Each block reads the same reader by a name from the string table; the numbered
              // DbDataReader locals are only aliases of reader.
              DbDataReader DbDataReader1 = reader;
              string name1 = StringTable.StringTable.GetString(18150);
              object json1 = DbDataReader1[name1];
              if (json1 != DBNull.Value)
                aCache.PName = json1.ToString();
              DbDataReader DbDataReader2 = reader;
              string name2 = StringTable.StringTable.GetString(102940);
              object obj1 = DbDataReader2[name2];
              if (obj1 != DBNull.Value)
                aCache.PPause = (EPause) MyConvert.ToShort(obj1);
              DbDataReader DbDataReader3 = reader;
              string name3 = StringTable.StringTable.GetString(18136);
              object json2 = DbDataReader3[name3];
              if (json2 != DBNull.Value)
                aCache.GName = json2.ToString();
              DbDataReader DbDataReader4 = reader;
              string name4 = StringTable.StringTable.GetString(104702);
              object obj2 = DbDataReader4[name4];
              if (obj2 != DBNull.Value)
                aCache.GPause = (EPause) MyConvert.ToShort(obj2);
              DbDataReader DbDataReader5 = reader;
              string name5 = StringTable.StringTable.GetString(40532);
              object obj3 = DbDataReader5[name5];
              if (obj3 != DBNull.Value)
                aCache.RCtr = MyConvert.ToDouble(obj3);
              DbDataReader DbDataReader6 = reader;
              string name6 = StringTable.StringTable.GetString(40494);
              object obj4 = DbDataReader6[name6];
              // This unboxing cast needs the provider to return a boxed 64-bit integer. Any other
              // type throws InvalidCastException, which is caught and makes the whole call return
              // null. The double metrics go through MyConvert instead.
              if (obj4 != DBNull.Value)
                aCache.RImpression = (long) obj4;
              DbDataReader DbDataReader7 = reader;
              string name7 = StringTable.StringTable.GetString(40478);
              object obj5 = DbDataReader7[name7];
              if (obj5 != DBNull.Value)
                aCache.RClick = (long) obj5;
              DbDataReader DbDataReader8 = reader;
              string name8 = StringTable.StringTable.GetString(40520);
              object obj6 = DbDataReader8[name8];
              if (obj6 != DBNull.Value)
                aCache.RCpc = MyConvert.ToDouble(obj6);
              DbDataReader DbDataReader9 = reader;
              string name9 = StringTable.StringTable.GetString(40464);
              object obj7 = DbDataReader9[name9];
              if (obj7 != DBNull.Value)
                aCache.RCost = MyConvert.ToDouble(obj7);
              // Called last, after all report metrics are filled in.
              aCache.SetViewValue();
              list.Add(aCache);
            }
          }
        }
        return list;
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// ID-list front end for GetListFull: the filter is passed through unchanged and no sorts or
    /// groups are applied.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<MLinks> GetListFull(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, params SqlColumn[] aColumns)
    {
      try
      {
        if (aUUIDs == null)
          return new List<MLinks>();
        if (aUUIDs.Count == 0)
          return new List<MLinks>();
        List<SqlWhere> wheres = new List<SqlWhere>();
        if (aUUIDs.Count == 1)
        {
          SqlWhere whereEqual = BLinks.linksDal.GetWhereEqual(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs[0]);
          wheres.Add(whereEqual);
        }
        else
        {
          SqlWhere whereContain = BLinks.linksDal.GetWhereContain(ESqlConnectionSign.And, StringTable.StringTable.GetString(12488), aUUIDs);
          wheres.Add(whereContain);
        }
        return BLinks.GetListFull(aKey, wheres, aRecordReportFilter, null, null, aColumns);
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// Hands the plain select to the command-based GetDataReader overload with aCallback instead of
    /// building models. Exceptions are logged and swallowed, so the caller gets no error signal.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void GetDataReader(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
    {
      try
      {
        DBHelper dbHelper = new DBHelper(aKey);
        BLinks.GetDataReader(BLinks.linksDal.GetSelectCommand(dbHelper.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
      }
    }

    /// <summary>
    /// Union-query variant of GetDataReader. No model mapping happens here, so the callback must
    /// read the union columns itself.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void GetDataReaderUnion(DBKey aKey, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns)
    {
      try
      {
        DBHelper dbHelper = new DBHelper(aKey);
        BLinks.GetDataReader(BLinks.linksDal.GetSelectUnionCommand(dbHelper.Conn, aWheres, aSorts, aGroups, aColumns), aCallback);
      }
      catch (Exception ex)
      {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
      }
    }
  }
}
