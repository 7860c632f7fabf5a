using Editor.Domain.Common;
using Editor.Domain.Common.Report;
using Editor.Domain.SQL.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.CustomControls.CustomDataGrid
{
    /// <summary>
    /// 表格条件的比较：相同为 true（两者都为空也算相同）
    /// </summary>
    public static class DataGridCompare
    {
        public static bool CompareDBKey(DBKey aA, DBKey aB)
        {
            if (aA == null || aB == null)
            {
                return aA == aB;
            }
            return aA.DBType == aB.DBType && aA.Key == aB.Key;
        }

        public static bool CompareReportFilter(GridReportFilter aA, GridReportFilter aB)
        {
            if (aA == null || aB == null)
            {
                return aA == aB;
            }
            return aA.IsShowReport == aB.IsShowReport && aA.DeviceType == aB.DeviceType
                && aA.StartDate == aB.StartDate && aA.EndDate == aB.EndDate;
        }

        public static bool CompareSqlSort(List<SqlSort> aA, List<SqlSort> aB)
        {
            return CompareList(aA, aB, (aX, aY) => aX.TableName == aY.TableName && aX.ColumnName == aY.ColumnName && aX.Order == aY.Order);
        }

        public static bool CompareSqlWhere(List<SqlWhere> aA, List<SqlWhere> aB)
        {
            return CompareList(aA, aB, (aX, aY) => aX.TableName == aY.TableName && aX.ColumnName == aY.ColumnName
                && aX.ConnectionSign == aY.ConnectionSign && aX.SearchSign == aY.SearchSign
                && Equals(aX.Value, aY.Value) && Equals(aX.EndValue, aY.EndValue)
                && CompareList(aX.Values, aY.Values, (aM, aN) => aM == aN));
        }

        private static bool CompareList<T>(List<T> aA, List<T> aB, Func<T, T, bool> aEqual)
        {
            int _CountA = aA == null ? 0 : aA.Count;
            int _CountB = aB == null ? 0 : aB.Count;
            if (_CountA != _CountB)
            {
                return false;
            }
            return _CountA == 0 || aA.Zip(aB, (aX, aY) => aX == null || aY == null ? ReferenceEquals(aX, aY) : aEqual(aX, aY)).All(aSame => aSame);
        }
    }
}
