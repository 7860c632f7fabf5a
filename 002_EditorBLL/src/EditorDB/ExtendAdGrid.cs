using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Bootstrap2;
using Editor.BLL.Factory;
using Editor.DalInterface.Basic;
using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.EditorDB;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 推广附加创意（攻略、短攻略、列表）的表格载入：索引命令与按索引读出的行（带上级计划、组的名称与暂停；
    /// 显示报表时按报表日期与设备汇总，这些表没有报表表，失败记日志）
    /// </summary>
    internal static class ExtendAdGrid
    {
        internal static DbCommand GridSelectIndexCommand(IBasic aDal, DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            try
            {
                DbConnection _Conn = new DBHelper(aKey).Conn;
                return aRecordReportFilter.IsShowReport
                    ? aDal.GetSelectFullCommand(_Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, aWheres, aSorts, null, aIndexColumn)
                    : aDal.GetSelectUnionCommand(_Conn, aWheres, aSorts, null, aIndexColumn);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }

        /// <summary>
        /// 按索引读出的行，按 aUUIDs 的次序；失败为空表
        /// </summary>
        internal static List<object> GridLoadData<T>(IBasic aDal, string aUUIDColumn, Func<T, long> aUUID, DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns) where T : new()
        {
            List<object> _Result = new List<object>();
            try
            {
                if (aUUIDs == null || aUUIDs.Count == 0)
                {
                    return _Result;
                }
                Dictionary<long, int> _Position = new Dictionary<long, int>();
                for (int i = 0; i < aUUIDs.Count; i++)
                {
                    _Position[aUUIDs[i]] = i;
                }
                DbConnection _Conn = new DBHelper(aKey).Conn;
                List<SqlWhere> _Wheres = new List<SqlWhere>() { aDal.GetWhereContain(ESqlConnectionSign.And, aUUIDColumn, aUUIDs) };
                DbCommand _Comm = aRecordReportFilter.IsShowReport
                    ? aDal.GetSelectFullCommand(_Conn, aRecordReportFilter.StartDate, aRecordReportFilter.EndDate, aRecordReportFilter.DeviceType, _Wheres, null, null, aColumns)
                    : aDal.GetSelectUnionCommand(_Conn, _Wheres, null, null, aColumns);
                List<T> _Rows = new List<T>();
                using (DbDataReader _Reader = aDal.ExecuteReader(_Comm))
                {
                    while (_Reader.Read())
                    {
                        T _Row = new T();
                        ExtendAdRows.ReaderToModel(_Reader, _Row);
                        SetUnionColumns(_Reader, _Row);
                        _Rows.Add(_Row);
                    }
                }
                _Result.AddRange(_Rows.OrderBy(aRow => _Position.TryGetValue(aUUID(aRow), out int _Index) ? _Index : 0).Cast<object>());
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return _Result;
        }

        /// <summary>
        /// 联合列（上级的名称 PName/GName、暂停 PPause/GPause）写入实体的同名属性（实体没有的略过）
        /// </summary>
        private static void SetUnionColumns(DbDataReader aReader, object aRow)
        {
            foreach (string _Column in new[] { "PName", "PPause", "GName", "GPause" })
            {
                System.Reflection.PropertyInfo _Property = aRow.GetType().GetProperty(_Column);
                int _Ordinal = Enumerable.Range(0, aReader.FieldCount).FirstOrDefault(i => aReader.GetName(i) == _Column, -1);
                if (_Property != null && _Property.CanWrite && _Ordinal >= 0 && !aReader.IsDBNull(_Ordinal))
                {
                    object _Value = aReader.GetValue(_Ordinal);
                    _Property.SetValue(aRow, _Property.PropertyType.IsEnum ? Enum.ToObject(_Property.PropertyType, Convert.ToInt32(_Value)) : Convert.ChangeType(_Value, _Property.PropertyType));
                }
            }
        }
    }

    public partial class BGuides
    {
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            return ExtendAdGrid.GridLoadData<MGuides>(guidesDal, JW_Guides.UUID, aRow => aRow.UUID, aKey, aUUIDs, aRecordReportFilter, aColumns);
        }

        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            return ExtendAdGrid.GridSelectIndexCommand(guidesDal, aKey, aRecordReportFilter, aWheres, aSorts, aIndexColumn);
        }
    }

    public partial class BLists
    {
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            return ExtendAdGrid.GridLoadData<MLists>(listDataAccess, JW_Lists.UUID, aRow => aRow.UUID, aKey, aUUIDs, aRecordReportFilter, aColumns);
        }

        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            return ExtendAdGrid.GridSelectIndexCommand(listDataAccess, aKey, aRecordReportFilter, aWheres, aSorts, aIndexColumn);
        }
    }

    public partial class BShortGuides
    {
        public static List<object> GridLoadData(DBKey aKey, List<long> aUUIDs, GridReportFilter aRecordReportFilter, SqlColumn[] aColumns)
        {
            return ExtendAdGrid.GridLoadData<MShortGuides>(guideDal, JW_ShortGuides.UUID, aRow => aRow.UUID, aKey, aUUIDs, aRecordReportFilter, aColumns);
        }

        public static DbCommand GridSelectIndexCommand(DBKey aKey, GridReportFilter aRecordReportFilter, List<SqlWhere> aWheres, List<SqlSort> aSorts, SqlColumn aIndexColumn)
        {
            return ExtendAdGrid.GridSelectIndexCommand(guideDal, aKey, aRecordReportFilter, aWheres, aSorts, aIndexColumn);
        }
    }
}
