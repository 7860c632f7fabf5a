using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Report.DataInterface.Basic;
using Report.Model.Common;
using Report.Model.SQL.Enum;
using Report.Model.SQL.Model;

namespace Report.Bll.ReportDB
{
    /// <summary>
    /// 报告数据库单表的数据访问：表名由调用方给出，列为实体的公有可写属性，值一律以参数传入
    /// </summary>
    public class DReport<T> : IBasic where T : new()
    {
        private readonly string _TableName;
        private readonly PropertyInfo[] _Properties;

        public DReport(string aTableName)
        {
            _TableName = aTableName;
            _Properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(aProperty => aProperty.CanWrite).ToArray();
        }

        #region 生成命令
        public DbCommand GetReplaceCommand(DbConnection aConn)
        {
            DbCommand _Comm = NewCommand(aConn);
            _Comm.CommandText = "REPLACE INTO \"" + _TableName + "\" (" + string.Join(", ", _Properties.Select(aProperty => "\"" + aProperty.Name + "\""))
                + ") VALUES (" + string.Join(", ", _Properties.Select(aProperty => "@" + aProperty.Name)) + ")";
            return _Comm;
        }

        public DbCommand GetDeleteCommand(DbConnection aConn, List<SqlWhere> aWheres)
        {
            DbCommand _Comm = NewCommand(aConn);
            _Comm.CommandText = "DELETE FROM \"" + _TableName + "\"" + WhereText(_Comm, aWheres);
            return _Comm;
        }

        public DbCommand GetCustomCommand(DbConnection aConn, string aSql, List<SqlWhere> aWheres)
        {
            DbCommand _Comm = NewCommand(aConn);
            _Comm.CommandText = aSql + WhereText(_Comm, aWheres);
            return _Comm;
        }
        #endregion

        #region 条件
        public SqlWhere GetWhereEqual(ESqlConnectionSign aSign, string aColumn, object aValue)
        {
            return new SqlWhere() { Connection = aSign, Search = ESqlSearchSign.Equal, ColumnName = aColumn, Value = aValue };
        }

        public SqlWhere GetWhereBetweenAnd(ESqlConnectionSign aSign, string aColumn, object aFrom, object aTo)
        {
            return new SqlWhere() { Connection = aSign, Search = ESqlSearchSign.Between, ColumnName = aColumn, Value = new object[] { aFrom, aTo } };
        }
        #endregion

        #region 执行
        public void SetParameter(DbCommand aComm, T aModel)
        {
            foreach (PropertyInfo _Property in _Properties)
            {
                object _Value = _Property.GetValue(aModel);
                SetValue(aComm, "@" + _Property.Name, _Value);
            }
        }

        public int ExecuteNonQuery(DbCommand aComm)
        {
            return aComm.ExecuteNonQuery();
        }

        public DbDataReader ExecuteReader(DbCommand aComm)
        {
            return aComm.ExecuteReader();
        }

        /// <summary>
        /// 按条件删除，出错时返回 -1
        /// </summary>
        public int Delete(DBKey aKey, List<SqlWhere> aWheres)
        {
            try
            {
                using (DbCommand _Comm = this.GetDeleteCommand(BLLManager.BLLFactory.DBManager.DbCon.GetConn(aKey), aWheres))
                {
                    return _Comm.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Log.BllLog.Bll.Print.Error(ex);
                return -1;
            }
        }

        /// <summary>
        /// 按条件读取；aColumns 为空时读全部列，aTop 为最多行数
        /// </summary>
        public List<T> GetList(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aOrderBy, int? aTop, params SqlColumn[] aColumns)
        {
            DbCommand _Comm = NewCommand(aConn);
            string _Columns = aColumns == null || aColumns.Length == 0 ? "*" : string.Join(", ", aColumns.Select(aColumn => "\"" + aColumn.ColumnName + "\""));
            _Comm.CommandText = "SELECT " + _Columns + " FROM \"" + _TableName + "\"" + WhereText(_Comm, aWheres)
                + (aOrderBy == null || aOrderBy.Count == 0 ? "" : " ORDER BY " + string.Join(", ", aOrderBy.Select(aSort => "\"" + aSort.ColumnName + "\"" + (aSort.Order == ESqlOrder.Desc ? " DESC" : " ASC"))))
                + (aTop.HasValue ? " LIMIT " + aTop.Value : "");
            List<T> _List = new List<T>();
            using (_Comm)
            using (DbDataReader _Reader = _Comm.ExecuteReader())
            {
                while (_Reader.Read())
                {
                    T _Model = new T();
                    for (int i = 0; i < _Reader.FieldCount; i++)
                    {
                        PropertyInfo _Property = _Properties.FirstOrDefault(aProperty => string.Equals(aProperty.Name, _Reader.GetName(i), StringComparison.OrdinalIgnoreCase));
                        if (_Property != null && !_Reader.IsDBNull(i))
                        {
                            Type _Type = Nullable.GetUnderlyingType(_Property.PropertyType) ?? _Property.PropertyType;
                            object _Value = _Reader.GetValue(i);
                            _Property.SetValue(_Model, _Type.IsEnum ? Enum.ToObject(_Type, Convert.ToInt64(_Value)) : Convert.ChangeType(_Value, _Type));
                        }
                    }
                    _List.Add(_Model);
                }
            }
            return _List;
        }
        #endregion

        #region 内部
        private static DbCommand NewCommand(DbConnection aConn)
        {
            return new SQLiteCommand() { Connection = (SQLiteConnection)aConn };
        }

        private static void SetValue(DbCommand aComm, string aName, object aValue)
        {
            if (!aComm.Parameters.Contains(aName))
            {
                aComm.Parameters.Add(new SQLiteParameter(aName));
            }
            aComm.Parameters[aName].Value = DbValue(aValue);
        }

        /// <summary>
        /// WHERE 子句：值都成参数 @w序号
        /// </summary>
        private static string WhereText(DbCommand aComm, List<SqlWhere> aWheres)
        {
            if (aWheres == null || aWheres.Count == 0)
            {
                return string.Empty;
            }
            List<string> _Parts = new List<string>();
            foreach (SqlWhere _Where in aWheres)
            {
                string _Text;
                object[] _Values = _Where.Value as object[];
                switch (_Where.Search)
                {
                    case ESqlSearchSign.Between:
                        _Text = "\"" + _Where.ColumnName + "\" BETWEEN " + NewParameter(aComm, _Values[0]) + " AND " + NewParameter(aComm, _Values[1]);
                        break;
                    case ESqlSearchSign.IN:
                        _Text = "\"" + _Where.ColumnName + "\" IN (" + string.Join(", ", _Values.Select(aValue => NewParameter(aComm, aValue))) + ")";
                        break;
                    default:
                        _Text = "\"" + _Where.ColumnName + "\" = " + NewParameter(aComm, _Where.Value);
                        break;
                }
                _Parts.Add((_Parts.Count == 0 ? "" : _Where.Connection == ESqlConnectionSign.OR ? " OR " : " AND ") + _Text);
            }
            return " WHERE " + string.Concat(_Parts);
        }

        private static string NewParameter(DbCommand aComm, object aValue)
        {
            string _Name = "@w" + aComm.Parameters.Count;
            aComm.Parameters.Add(new SQLiteParameter(_Name, DbValue(aValue)));
            return _Name;
        }

        /// <summary>
        /// 枚举按整数存；报告的日期一律按 yyyy-MM-dd 存（与 DateTimeKind、时刻无关），比较与范围查询才一致
        /// </summary>
        private static object DbValue(object aValue)
        {
            if (aValue is Enum)
            {
                return Convert.ToInt64(aValue);
            }
            if (aValue is DateTime)
            {
                return ((DateTime)aValue).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            }
            return aValue ?? DBNull.Value;
        }
        #endregion
    }
}
