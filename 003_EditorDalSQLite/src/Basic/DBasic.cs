using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Editor.DalInterface.Basic;
using Editor.DalSQLite.Manager;
using Editor.Domain.CommEnum;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.DalSQLite.Basic
{
    /// <summary>
    /// 单表数据访问的公共实现：表名与列取自 Editor.Domain.库.JW_表名（Editor.DalSQLite.库.D表名 对应
    /// Editor.Domain.库.JW_表名），值一律以参数传入
    /// </summary>
    public abstract partial class DBasic : IBasic
    {
        private static readonly Regex _PlainName = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        private static readonly Dictionary<ESqlSearchSign, string> _Comparers = new Dictionary<ESqlSearchSign, string>
        {
            { ESqlSearchSign.Equal, "=" }, { ESqlSearchSign.UnEqual, "<>" }, { ESqlSearchSign.Greater, ">" },
            { ESqlSearchSign.Lesser, "<" }, { ESqlSearchSign.GreaterEqual, ">=" }, { ESqlSearchSign.LesserEqual, "<=" },
            { ESqlSearchSign.Like, "LIKE" }, { ESqlSearchSign.NotLike, "NOT LIKE" },
        };

        /// <summary>
        /// 表名
        /// </summary>
        protected readonly string _TableName;

        /// <summary>
        /// 全部列（按 JW_ 类中的顺序）
        /// </summary>
        protected readonly string[] _Columns;

        protected DBasic()
        {
            Type _JW = typeof(Editor.Domain.EditorDB.JW_Plan).Assembly.GetType("Editor.Domain." + this.GetType().Namespace.Substring("Editor.DalSQLite.".Length) + ".JW_" + this.GetType().Name.Substring(1), true);
            List<string> _Names = _JW.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(aField => aField.IsLiteral && aField.FieldType == typeof(string))
                .Select(aField => (string)aField.GetRawConstantValue()).ToList();
            _TableName = _Names[0];
            _Columns = _Names.Skip(1).ToArray();
        }

        #region 生成命令
        public DbCommand GetInsertCommand(DbConnection aConn)
        {
            return this.GetWriteCommand(aConn, "INSERT");
        }

        public DbCommand GetReplaceCommand(DbConnection aConn)
        {
            return this.GetWriteCommand(aConn, "REPLACE");
        }

        public DbCommand GetDeleteCommand(DbConnection aConn, List<SqlWhere> aWheres)
        {
            DbCommand _Comm = NewCommand(aConn);
            _Comm.CommandText = "DELETE FROM " + Quote(_TableName) + this.WhereText(_Comm, aWheres, null);
            return _Comm;
        }

        /// <summary>
        /// 按UUID还原一行：标签与所给各列取其备份列（列名加 Bak），否定词个数为给出的值；参数 @UUID、@NegativeCount、@ExactNegativeCount
        /// </summary>
        protected DbCommand GetRestoreCommand(DbConnection aConn, long aUUID, int aNegativeCount, int aExactNegativeCount, string[] aBakColumns)
        {
            DbCommand _Comm = NewCommand(aConn);
            AddParameter(_Comm, "UUID", aUUID);
            AddParameter(_Comm, "NegativeCount", aNegativeCount);
            AddParameter(_Comm, "ExactNegativeCount", aExactNegativeCount);
            _Comm.CommandText = "UPDATE " + Quote(_TableName) + " SET \"Tag\" = \"TagBak\", "
                + string.Join(", ", aBakColumns.Select(aColumn => Quote(aColumn) + " = " + Quote(aColumn + "Bak")))
                + ", \"NegativeCount\" = @NegativeCount, \"ExactNegativeCount\" = @ExactNegativeCount WHERE \"UUID\" = @UUID";
            return _Comm;
        }

        /// <summary>
        /// 按UUID删除一行；条件参数 @UUID
        /// </summary>
        public DbCommand GetDeleteCommand(DbConnection aConn, long aUUID)
        {
            DbCommand _Comm = this.GetDeleteCommand(aConn, null);
            AddParameter(_Comm, "UUID", aUUID);
            _Comm.CommandText += " WHERE \"UUID\" = @UUID";
            return _Comm;
        }

        public DbCommand GetUpdateCommand(DbConnection aConn, List<SqlWhere> aWheres, params string[] aValueColumns)
        {
            DbCommand _Comm = NewCommand(aConn);
            foreach (string _Column in aValueColumns)
            {
                AddParameter(_Comm, _Column, null);
            }
            _Comm.CommandText = "UPDATE " + Quote(_TableName) + " SET "
                + string.Join(", ", aValueColumns.Select(aColumn => Quote(aColumn) + " = @" + aColumn))
                + this.WhereText(_Comm, aWheres, null);
            return _Comm;
        }

        public DbCommand GetCopyCommand(DbConnection aConn, long aSourceUUID, Dictionary<string, object> aNewValues)
        {
            DbCommand _Comm = NewCommand(aConn);
            foreach (KeyValuePair<string, object> _Value in aNewValues)
            {
                AddParameter(_Comm, _Value.Key, _Value.Value is Enum ? Convert.ToInt64(_Value.Value) : _Value.Value);
            }
            AddParameter(_Comm, "SourceUUID", aSourceUUID);
            _Comm.CommandText = "INSERT INTO " + Quote(_TableName) + " (" + string.Join(", ", _Columns.Select(aColumn => Quote(aColumn))) + ") SELECT "
                + string.Join(", ", _Columns.Select(aColumn => aNewValues.ContainsKey(aColumn) ? "@" + aColumn : Quote(aColumn)))
                + " FROM " + Quote(_TableName) + " WHERE \"UUID\" = @SourceUUID";
            return _Comm;
        }

        public DbCommand GetSelectCommand(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            return this.GetSelectFromCommand(aConn, Quote(_TableName), new string[0], aWheres, aSorts, aGroups, aColumns);
        }

        /// <summary>
        /// 调用方给出的 SQL 文本与参数
        /// </summary>
        public DbCommand GetCustomCommand(DbConnection aConn, string aSql, DbParameter[] aParameters)
        {
            DbCommand _Comm = NewCommand(aConn);
            _Comm.CommandText = aSql;
            if (aParameters != null)
            {
                _Comm.Parameters.AddRange(aParameters);
            }
            return _Comm;
        }

        /// <summary>
        /// 带上级名称的查询：计划名 PName、计划暂停 PPause（有 PlanUUID 列的表），
        /// 单元名 GName、单元暂停 GPause（有 GroupUUID 列的表），创意另有单元的图片ID IImages 与图片数
        /// IGImages、IGPCImages、IGMobileImages；其余同 GetSelectCommand
        /// </summary>
        public DbCommand GetSelectUnionCommand(DbConnection aConn, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            List<string> _Extra = new List<string>();
            return this.GetSelectFromCommand(aConn, this.UnionSource(_Extra), _Extra.ToArray(), aWheres, aSorts, aGroups, aColumns);
        }

        /// <summary>
        /// 带上级名称与报表数据的查询：同库的 JW_表名Rpt 按 ID 汇总日期范围内（设备为 All 时不分设备）
        /// 的展示、点击、消费，得 RImpression、RClick、RCost、RCpc、RCtr；关键词另有平均排名
        /// RAvgPosition、RMobileAvgPosition（各日平均排名的平均）
        /// </summary>
        public DbCommand GetSelectFullCommand(DbConnection aConn, DateTime aStartDate, DateTime aEndDate, EDeviceType aDeviceType, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, params SqlColumn[] aColumns)
        {
            List<string> _Extra = new List<string>();
            string _Source = this.UnionSource(_Extra) + " LEFT JOIN (SELECT \"ID\" AS RID, SUM(\"Impression\") AS RImpression, SUM(\"Click\") AS RClick, SUM(\"Cost\") AS RCost,"
                + " CASE WHEN SUM(\"Click\") > 0 THEN SUM(\"Cost\") / SUM(\"Click\") END AS RCpc,"
                + " CASE WHEN SUM(\"Impression\") > 0 THEN SUM(\"Click\") * 1.0 / SUM(\"Impression\") END AS RCtr"
                + (this.HasBid ? ", AVG(\"AvgPosition\") AS RAvgPosition, AVG(\"MobileAvgPosition\") AS RMobileAvgPosition" : "")
                + " FROM " + Quote(_TableName + "Rpt") + " WHERE \"ReportDate\" >= @rStart AND \"ReportDate\" <= @rEnd AND (@rDevice = @rAll OR \"DeviceType\" = @rDevice)"
                + " GROUP BY \"ID\") AS R ON R.RID = " + Quote(_TableName) + ".\"ID\"";
            _Extra.AddRange(new string[] { "RImpression", "RClick", "RCost", "RCpc", "RCtr" });
            if (this.HasBid)
            {
                _Extra.AddRange(new string[] { "RAvgPosition", "RMobileAvgPosition" });
            }
            DbCommand _Comm = this.GetSelectFromCommand(aConn, _Source, _Extra.ToArray(), aWheres, aSorts, aGroups, aColumns);
            AddParameter(_Comm, "rStart", aStartDate.Date);
            AddParameter(_Comm, "rEnd", aEndDate.Date);
            AddParameter(_Comm, "rDevice", (long)aDeviceType);
            AddParameter(_Comm, "rAll", (long)EDeviceType.All);
            return _Comm;
        }

        private DbCommand GetSelectFromCommand(DbConnection aConn, string aSource, string[] aExtra, List<SqlWhere> aWheres, List<SqlSort> aSorts, List<SqlGroup> aGroups, SqlColumn[] aColumns)
        {
            DbCommand _Comm = NewCommand(aConn);
            StringBuilder _Sql = new StringBuilder("SELECT ");
            _Sql.Append(aColumns == null || aColumns.Length == 0 ? "*" : string.Join(", ", aColumns.Select(aColumn => Quote(aColumn.TableName, aColumn.ColumnName)).Concat(aExtra)));
            _Sql.Append(" FROM ").Append(aSource);
            _Sql.Append(this.WhereText(_Comm, aWheres, aGroups));
            if (aSorts != null && aSorts.Count > 0)
            {
                _Sql.Append(" ORDER BY ").Append(string.Join(", ", aSorts.Select(aSort => Quote(aSort.TableName, aSort.ColumnName) + (aSort.Order == ESqlOrder.Desc ? " DESC" : " ASC"))));
            }
            _Comm.CommandText = _Sql.ToString();
            return _Comm;
        }

        /// <summary>
        /// 有单元与出价的表（关键词）：连同计划的移动出价比例 PPriceRatio（百分数）、单元出价 GPrice
        /// 与移动出价 MobilePrice（出价 × PPriceRatio / 100）
        /// </summary>
        private bool HasBid
        {
            get { return _Columns.Contains("GroupUUID") && _Columns.Contains("Price"); }
        }

        /// <summary>
        /// 本表连同上级名称的子查询，以本表名为别名（列名与表名限定都照旧可用）
        /// </summary>
        private string UnionSource(List<string> aExtra)
        {
            bool _HasPlan = _Columns.Contains("PlanUUID");
            bool _HasGroup = _Columns.Contains("GroupUUID");
            if (!_HasPlan)
            {
                return Quote(_TableName);
            }
            StringBuilder _Sql = new StringBuilder("(SELECT t.*, p.\"Name\" AS PName, p.\"Pause\" AS PPause");
            aExtra.AddRange(new string[] { "PName", "PPause" });
            if (_HasGroup)
            {
                _Sql.Append(", g.\"Name\" AS GName, g.\"Pause\" AS GPause");
                aExtra.AddRange(new string[] { "GName", "GPause" });
            }
            if (_TableName == "JW_Idea")
            {
                _Sql.Append(", g.\"ImageIDs\" AS IImages, g.\"ImageCounts\" AS IGImages, g.\"ImagePCCount\" AS IGPCImages, g.\"ImageMobileCount\" AS IGMobileImages");
                aExtra.AddRange(new string[] { "IImages", "IGImages", "IGPCImages", "IGMobileImages" });
            }
            if (this.HasBid)
            {
                _Sql.Append(", p.\"PriceRatio\" AS PPriceRatio, g.\"Price\" AS GPrice, t.\"Price\" * p.\"PriceRatio\" / 100 AS MobilePrice");
                aExtra.AddRange(new string[] { "PPriceRatio", "GPrice", "MobilePrice" });
            }
            _Sql.Append(" FROM ").Append(Quote(_TableName)).Append(" AS t LEFT JOIN \"JW_Plan\" AS p ON p.\"UUID\" = t.\"PlanUUID\"");
            if (_HasGroup)
            {
                _Sql.Append(" LEFT JOIN \"JW_Group\" AS g ON g.\"UUID\" = t.\"GroupUUID\"");
            }
            return _Sql.Append(") AS ").Append(Quote(_TableName)).ToString();
        }
        #endregion

        #region 条件
        public SqlWhere GetWhereEqual(ESqlConnectionSign aSign, string aColumn, object aValue)
        {
            return new SqlWhere() { ConnectionSign = aSign, SearchSign = ESqlSearchSign.Equal, ColumnName = aColumn, Value = aValue };
        }

        public SqlWhere GetWhereContain(ESqlConnectionSign aSign, string aColumn, List<long> aValues)
        {
            return new SqlWhere() { ConnectionSign = aSign, SearchSign = ESqlSearchSign.Contain, ColumnName = aColumn, Values = aValues };
        }

        public SqlWhere GetWhereBetweenAnd(ESqlConnectionSign aSign, string aColumn, object aStartValue, object aEndValue)
        {
            return new SqlWhere() { ConnectionSign = aSign, SearchSign = ESqlSearchSign.BetweenAnd, ColumnName = aColumn, Value = aStartValue, EndValue = aEndValue };
        }

        public SqlWhere GetWhereLike(ESqlConnectionSign aSign, string aColumn, string aValue)
        {
            return new SqlWhere() { ConnectionSign = aSign, SearchSign = ESqlSearchSign.Like, ColumnName = aColumn, Value = "%" + aValue + "%" };
        }

        public SqlWhere GetWhereCustom(ESqlConnectionSign aSign, string aSql)
        {
            return new SqlWhere() { ConnectionSign = aSign, SearchSign = ESqlSearchSign.Custom, Value = aSql };
        }
        #endregion

        #region 参数
        public void SetParameter(DbCommand aComm, object aModel)
        {
            this.SetParameter(aComm, aModel, _Columns);
        }

        public void SetParameter(DbCommand aComm, object aModel, string[] aColumns)
        {
            foreach (string _Column in aColumns)
            {
                PropertyInfo _Property = aModel.GetType().GetProperty(_Column);
                this.SetParameter(aComm, _Column, _Property == null ? null : _Property.GetValue(aModel));
            }
        }

        public void SetParameter(DbCommand aComm, string aColumn, object aValue)
        {
            string _Name = "@" + aColumn;
            if (!aComm.Parameters.Contains(_Name))
            {
                AddParameter(aComm, aColumn, null);
            }
            // 枚举按整数存
            aComm.Parameters[_Name].Value = aValue == null ? DBNull.Value : (aValue is Enum ? Convert.ToInt64(aValue) : PlainDate(aValue));
        }
        #endregion

        #region 执行
        public int ExecuteNonQuery(DbCommand aComm)
        {
            return aComm.ExecuteNonQuery();
        }

        public DbDataReader ExecuteReader(DbCommand aComm)
        {
            DbDataReader _Reader = aComm.ExecuteReader();
            DataReaderManager.Add(aComm.Connection.ConnectionString, _Reader);
            return _Reader;
        }

        public object ExecuteScalar(DbCommand aComm)
        {
            return aComm.ExecuteScalar();
        }
        #endregion

        #region 内部
        private DbCommand GetWriteCommand(DbConnection aConn, string aVerb)
        {
            DbCommand _Comm = NewCommand(aConn);
            foreach (string _Column in _Columns)
            {
                AddParameter(_Comm, _Column, null);
            }
            _Comm.CommandText = aVerb + " INTO " + Quote(_TableName) + " (" + string.Join(", ", _Columns.Select(aColumn => Quote(aColumn)))
                + ") VALUES (" + string.Join(", ", _Columns.Select(aColumn => "@" + aColumn)) + ")";
            return _Comm;
        }

        /// <summary>
        /// WHERE 子句：条件按各自的连接方式相连，每个条件组加括号后以 AND 相连；值都成参数 @w序号
        /// </summary>
        protected string WhereText(DbCommand aComm, List<SqlWhere> aWheres, List<SqlGroup> aGroups)
        {
            List<string> _Parts = new List<string>();
            string _Conditions = this.ConditionText(aComm, aWheres);
            if (_Conditions.Length > 0)
            {
                _Parts.Add("(" + _Conditions + ")");
            }
            if (aGroups != null)
            {
                foreach (SqlGroup _Group in aGroups)
                {
                    string _GroupText = this.ConditionText(aComm, _Group.DBWheres);
                    if (_GroupText.Length > 0)
                    {
                        _Parts.Add("(" + _GroupText + ")");
                    }
                }
            }
            return _Parts.Count == 0 ? string.Empty : " WHERE " + string.Join(" AND ", _Parts);
        }

        private string ConditionText(DbCommand aComm, List<SqlWhere> aWheres)
        {
            StringBuilder _Sql = new StringBuilder();
            if (aWheres == null)
            {
                return string.Empty;
            }
            foreach (SqlWhere _Where in aWheres)
            {
                if (_Sql.Length > 0)
                {
                    _Sql.Append(_Where.ConnectionSign == ESqlConnectionSign.OR ? " OR " : " AND ");
                }
                if (_Where.Group != null)
                {
                    _Sql.Append("(" + this.ConditionText(aComm, _Where.Group) + ")");
                    continue;
                }
                string _Column = Quote(_Where.TableName, _Where.ColumnName);
                switch (_Where.SearchSign)
                {
                    case ESqlSearchSign.Contain:
                    case ESqlSearchSign.NotContain:
                        List<string> _Names = _Where.Values.Select(aValue => NewWhereParameter(aComm, aValue)).ToList();
                        _Sql.Append(_Column + (_Where.SearchSign == ESqlSearchSign.NotContain ? " NOT IN (" : " IN (") + string.Join(", ", _Names) + ")");
                        break;
                    case ESqlSearchSign.BetweenAnd:
                        _Sql.Append(_Column + " BETWEEN " + NewWhereParameter(aComm, _Where.Value) + " AND " + NewWhereParameter(aComm, _Where.EndValue));
                        break;
                    case ESqlSearchSign.IsNull:
                        _Sql.Append(_Column + " IS NULL");
                        break;
                    case ESqlSearchSign.NotNull:
                        _Sql.Append(_Column + " IS NOT NULL");
                        break;
                    case ESqlSearchSign.Custom:
                        // 调用方给出的条件文本
                        _Sql.Append("(" + _Where.Value + ")");
                        break;
                    default:
                        _Sql.Append(_Column + " " + _Comparers[_Where.SearchSign] + " " + NewWhereParameter(aComm, _Where.Value is Enum ? Convert.ToInt64(_Where.Value) : _Where.Value, _Where.ColumnName));
                        break;
                }
            }
            return _Sql.ToString();
        }

        /// <summary>
        /// 条件参数以列名命名（列名可作参数名且尚未占用时），调用方可按列名用 SetParameter 重设条件值；否则为 w序号
        /// </summary>
        private static string NewWhereParameter(DbCommand aComm, object aValue, string aColumn = null)
        {
            string _Name = (aColumn != null && _PlainName.IsMatch(aColumn) && !aComm.Parameters.Contains("@" + aColumn)) ? aColumn : "w" + aComm.Parameters.Count;
            AddParameter(aComm, _Name, aValue);
            return "@" + _Name;
        }

        protected static DbCommand NewCommand(DbConnection aConn)
        {
            return new SQLiteCommand() { Connection = (SQLiteConnection)aConn };
        }

        protected static void AddParameter(DbCommand aComm, string aColumn, object aValue)
        {
            aComm.Parameters.Add(new SQLiteParameter("@" + aColumn, PlainDate(aValue) ?? DBNull.Value));
        }

        /// <summary>
        /// 日期一律不带时区存入、比较（本地时间与未指定时间写出的文本相同）
        /// </summary>
        private static object PlainDate(object aValue)
        {
            return aValue is DateTime ? DateTime.SpecifyKind((DateTime)aValue, DateTimeKind.Unspecified) : aValue;
        }

        private static string Quote(string aName)
        {
            return _PlainName.IsMatch(aName) ? "\"" + aName + "\"" : aName;
        }

        private static string Quote(string aTable, string aName)
        {
            return string.IsNullOrEmpty(aTable) ? Quote(aName) : Quote(aTable) + "." + Quote(aName);
        }
        #endregion
    }
}
