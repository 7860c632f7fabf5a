/*
 * Runs create, read, update and delete work on the keyword table. For each call it asks a shared
 * data-access object for a DbCommand built from where-clauses, columns, sorts or groups, binds
 * parameters and executes it on the connection the caller passes in. Batch writes reuse one
 * command, bind each model in turn and add up the affected-row counts. Reads map rows into
 * MKeyword models, return a scalar, or hand the open reader to a callback. Every method catches
 * exceptions and logs them through the service locator's logger; all but the reader methods then
 * return a sentinel instead of throwing, so callers must check results.
 */
namespace Editor.BLL.EditorDB {
  using System;
  using System.Collections.Generic;
  using System.Data.Common;
  using System.Runtime.CompilerServices;

  using Pro.Common;

  using Editor.Domain;
  using Editor.Domain.EditorDB;
  using Editor.DalInterface.EditorDB;
  using Editor.Domain.SQL.Enum;
  using Editor.Domain.SQL.Model;

  /// <summary>
  /// 关键词
  /// </summary>
  public partial class BKeyword {
    /// <summary>
    /// Resolved once when the class is first used and shared by every call; no method replaces it,
    /// so all of them go through the same data-access object.
    /// </summary>
    private static IKeyword keywordDal = Factory.DalFactory.EditorDB.Keyword;

    /// <summary>
    /// 插入数据
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int Insert(DbConnection aConn, List<MKeyword> aList) {
      try {
        int r = 0;
        // One command is built up front and reused for each item; only its parameter values change
        // between executions. An empty list executes nothing and returns 0.
        DbCommand oDbCommand = keywordDal.GetInsertCommand(aConn);

        foreach (var item in aList) {
          //赋值SQL参数
          keywordDal.SetParameter(oDbCommand, item);

          //执行
          int oR = keywordDal.ExecuteNonQuery(oDbCommand);

          // Counts are summed across items: three models that each insert one row return 3. No
          // transaction is opened here, so if the third execution throws, the two rows already
          // written stay and the caller receives -1 instead of 2.
          r += oR;
        }

        return r;
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        // -1 marks failure, which keeps it apart from a legitimate result of 0 rows affected.
        return -1;
      }
    }

    /// <summary>
    /// 更新或者插入
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int Replace(DbConnection aConn, List<MKeyword> aList) {
      try {
        int r = 0;
        // Same reuse-one-command loop as Insert, but using the command the data layer builds for
        // replace, so each model is bound and executed in turn with the counts summed.
        DbCommand oDbCommand = keywordDal.GetReplaceCommand(aConn);

        foreach (var item in aList) {
          //赋值SQL参数
          keywordDal.SetParameter(oDbCommand, item);

          //执行
          int oR = keywordDal.ExecuteNonQuery(oDbCommand);

          r += oR;
        }

        return r;
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return -1;
      }
    }

    /// <summary>
    /// 删除数据
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int Delete(DbConnection aConn, List<SqlWhere> aWheres) {
      try {
        DbCommand oDbCommand = keywordDal.GetDeleteCommand(aConn, aWheres);

        // Deletes every row matching aWheres in one execution and returns the affected-row count
        // reported by the data layer.
        return keywordDal.ExecuteNonQuery(oDbCommand);
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return -1;
      }
    }

    /// <summary>
    /// 更新数据
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int Update(DbConnection aConn, List<SqlWhere> aWheres, List<MKeyword> aValueList, params string[] aValueColumns) {
      try {
        int r = 0;
        // The command is built for aValueColumns only, and SetParameter binds just those columns
        // from each model, so other fields on the models are ignored. The same aWheres apply to
        // every item in the loop.
        DbCommand oDbCommand = keywordDal.GetUpdateCommand(aConn, aWheres, aValueColumns);

        foreach (var item in aValueList) {
          //赋值SQL参数
          keywordDal.SetParameter(oDbCommand, item, aValueColumns);

          //执行
          int oR = keywordDal.ExecuteNonQuery(oDbCommand);

          r += oR;
        }

        return r;
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return -1;
      }
    }

    /// <summary>
    /// 单个数值，直接更新所有主键的值
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int Update(DbConnection aConn, List<SqlWhere> aWheres, object aValue, string aValueColumn) {
      try {
        // Every row matching aWheres receives the same single value in aValueColumn.
        DbCommand oDbCommand = keywordDal.GetUpdateCommand(aConn, aWheres, aValueColumn);
        //赋值SQL参数
        keywordDal.SetParameter(oDbCommand, aValueColumn, aValue);

        //执行
        return keywordDal.ExecuteNonQuery(oDbCommand);
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return -1;
      }
    }

    /// <summary>
    /// 单个数值，直接更新所有主键的值
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int Update(DbConnection aConn, List<long> aIndexs, object aValue, string aValueColumn) {
      try {
        List<SqlWhere> oWhere = new List<SqlWhere>();
        // A null or empty aIndexs names no rows, so nothing is updated.
        if (aIndexs == null || aIndexs.Count == 0) {
          return 0;
        }
        if (aIndexs != null && aIndexs.Count > 0) {
          // One key becomes an equality test and several become a containment test on UUID: for
          // keys [5] the filter is UUID equal to 5, for [5, 7] it is UUID among 5 and 7.
          if (aIndexs.Count == 1) {
            SqlWhere oD = keywordDal.GetWhereEqual( ESqlConnectionSign.And, JW_Keyword.UUID, aIndexs[0]);
            oWhere.Add(oD);
          }
          else {
            SqlWhere oD = keywordDal.GetWhereContain( ESqlConnectionSign.And, JW_Keyword.UUID, aIndexs);
            oWhere.Add(oD);
          }
        }
        DbCommand oDbCommand = keywordDal.GetUpdateCommand(aConn, oWhere, aValueColumn);
        keywordDal.SetParameter(oDbCommand, aValueColumn, aValue);

        //执行
        return keywordDal.ExecuteNonQuery(oDbCommand);
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return -1;
      }
    }

    /// <summary>
    /// 单个数值，直接更新所有主键的值
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int Update(DbConnection aConn, long aIndex, object aValue, string aValueColumn) {
      try {
        List<SqlWhere> oWhere = new List<SqlWhere>();
        // Targets only the row whose UUID equals aIndex, setting aValueColumn to aValue.
        SqlWhere oD = keywordDal.GetWhereEqual( ESqlConnectionSign.And, JW_Keyword.UUID, aIndex);
        oWhere.Add(oD);
        DbCommand oDbCommand = keywordDal.GetUpdateCommand(aConn, oWhere, aValueColumn);
        keywordDal.SetParameter(oDbCommand, aValueColumn, aValue);

        //执行
        return keywordDal.ExecuteNonQuery(oDbCommand);
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return -1;
      }
    }

    /// <summary>
    /// 获取
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static MKeyword GetByIndex(DbConnection aConn, long aUUID, params SqlColumn[] aColumns) {
      try {
        List<SqlWhere> oWheres = new List<SqlWhere>();
        SqlWhere oW = keywordDal.GetWhereEqual( ESqlConnectionSign.And, JW_Keyword.UUID, aUUID);
        oWheres.Add(oW);


        List<MKeyword> r = new List<MKeyword>();

        // No sort or group lists are passed. aColumns goes both to the query builder and to
        // ReaderToModel, so the mapping works from the same column set the query selects.
        DbCommand oDbCommand = keywordDal.GetSelectCommand(aConn, oWheres, null, null, aColumns);

        using (DbDataReader oReader = keywordDal.ExecuteReader(oDbCommand) ) {
          if (oReader != null) {
            while (oReader.Read()) {
              MKeyword item = new MKeyword();
              ReaderToModel(oReader, item, aColumns);
              r.Add(item);
              // Only the first row is mapped; the loop stops after one pass even if more rows
              // match.
              break;
            }
          }
        }

        // Null here means no row had this UUID, but the catch below also returns null, so a caller
        // cannot tell a missing row from a failure.
        if (r.Count == 0) {
          return null;
        }

        return r[0];
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// 获取记录数
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static int GetCount(DbConnection aConn, List<SqlWhere> aWheres) {
      try {
        // A single pseudo-column carrying the COUNT(*) expression is requested, so the query
        // yields one value: the number of rows matching aWheres.
        DbCommand oDbCommand = keywordDal.GetSelectCommand(aConn, aWheres, null, null,
            new SqlColumn {
              ColumnName = "COUNT(*) AS int32"
            });


        // MyConvert.ToInt turns the scalar into an int. On failure the method returns 0, the same
        // as when nothing matches.
        return MyConvert.ToInt(keywordDal.ExecuteScalar(oDbCommand));
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return 0;
      }
    }

    /// <summary>
    /// 查询
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static List<MKeyword> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns) {
      try {
        // No matching rows give an empty list; null is returned only when an exception was caught.
        List<MKeyword> r = new List<MKeyword>();

        DbCommand oDbCommand = keywordDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);

        using (DbDataReader oReader = keywordDal.ExecuteReader(oDbCommand) ) {
          if (oReader != null) {
            // Each row becomes a fresh MKeyword filled from the selected columns.
            while (oReader.Read()) {
              MKeyword item = new MKeyword();
              ReaderToModel(oReader, item, aColumns);

              r.Add(item);
            }
          }
        }

        return r;
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// 获取单个数值
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static object GetScalar(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns) {
      try {
        DbCommand oDbCommand = keywordDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);

        // Whatever the data layer's ExecuteScalar yields is returned unchanged; null also stands
        // for a caught exception.
        return keywordDal.ExecuteScalar(oDbCommand);
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
        return null;
      }
    }

    /// <summary>
    /// 以读取器回调方式查询
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void GetDataReader(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, IDbDataReaderCallBack aCallback, params SqlColumn[] aColumns) {
      try {
        DbCommand oDbCommand = keywordDal.GetSelectCommand(aConn, aWheres, aSorts, aGroups, aColumns);

        // The reader is disposed as soon as the callback returns, so the callback must read
        // everything it needs before returning and must not keep the reader. A null reader skips
        // the callback entirely.
        using (System.Data.Common.DbDataReader oReader = keywordDal.ExecuteReader(oDbCommand) ) {
          if (oReader != null) {
            aCallback(oReader);
          }
        }
      }
      catch (Exception ex) {
        // Exceptions thrown inside the callback land here too and are only logged, so the caller
        // gets no signal that anything failed.
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
      }
    }

    /// <summary>
    /// 以读取器回调方式执行命令
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void GetDataReader(DbCommand _Comm, IDbDataReaderCallBack aCallback) {
      try {
        // Executes a command the caller has already built and bound, skipping query construction;
        // reader lifetime and error handling match the overload above.
        using (System.Data.Common.DbDataReader oReader = keywordDal.ExecuteReader(_Comm) ) {
          if (oReader != null) {
            aCallback(oReader);
          }
        }
      }
      catch (Exception ex) {
        Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
      }
    }
  }
}
