using System;
using System.Collections.Generic;
using Report.Bll.BLLManager;
using Report.Bll.Log;
using Report.Bll.ReportDB;
using Report.Model.Common;
using Report.Model.ReportDB;
using Report.Model.SQL.Enum;
using Report.Model.SQL.Model;

namespace Report.Bll.ReportDownload
{
    /// <summary>
    /// 报告下载的日期
    /// </summary>
    public static class ReportHelper
    {
        /// <summary>
        /// 日期范围内还没有下载记录（ReportDay）的日子，连续的日子合成一段：开始日期 → 结束日期；
        /// aDays 不为 0 时，今天往前 aDays 天之后的日子一律重新下载。出错时返回 null
        /// </summary>
        public static Dictionary<DateTime, DateTime> GetDate(DBKey aKey, DateTime aStartDate, DateTime aEndDate, int aDays)
        {
            try
            {
                DateTime _Again = DateTime.Now.Date.AddDays(0 - aDays);
                List<SqlWhere> _Wheres = new List<SqlWhere>() { BLLFactory.ReportDay.GetWhereBetweenAnd(ESqlConnectionSign.And, nameof(MReportDay.RDateTime), aStartDate.Date, aEndDate.Date) };
                HashSet<DateTime> _Done = new HashSet<DateTime>();
                foreach (MReportDay _Day in BReportDay.GetList(aKey, _Wheres, null, null, new SqlColumn() { ColumnName = nameof(MReportDay.RDateTime) }))
                {
                    _Done.Add(_Day.RDateTime.Date);
                }

                Dictionary<DateTime, DateTime> _Ranges = new Dictionary<DateTime, DateTime>();
                DateTime? _From = null;
                DateTime _To = DateTime.MinValue;
                for (DateTime _Date = aStartDate.Date; _Date <= aEndDate.Date; _Date = _Date.AddDays(1))
                {
                    if ((aDays != 0 && _Date > _Again) || !_Done.Contains(_Date))
                    {
                        if (_From == null || (_Date - _To).Days > 1)
                        {
                            _From = _Date;
                        }
                        _To = _Date;
                        _Ranges[_From.Value] = _To;
                    }
                }
                return _Ranges;
            }
            catch (Exception ex)
            {
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }
    }
}
