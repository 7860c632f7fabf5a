using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Report.Model.Common
{
    /// <summary>
    /// 实体成员的名称（列名）
    /// </summary>
    public static class ToList<T>
    {
        public static string GetName<TValue>(Expression<Func<T, TValue>> aMember)
        {
            Expression _Body = aMember.Body is UnaryExpression _Convert ? _Convert.Operand : aMember.Body;
            return ((MemberExpression)_Body).Member.Name;
        }
    }
}

namespace Report.Model.Search
{
    /// <summary>
    /// 日期范围
    /// </summary>
    public class DateRange
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }

    /// <summary>
    /// 报告的本期与对比期
    /// </summary>
    public class DateFilter
    {
        public DateRange CurrentDate { get; set; }

        public DateRange RefDate { get; set; }
    }
}

namespace Report.Model.ReportDB
{
    /// <summary>
    /// 账户对比报告的一行：本期与对比期的合计
    /// </summary>
    public class VCompareAccounts : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool mProSelected;

        public bool ProSelected
        {
            get { return mProSelected; }
            set { mProSelected = value; if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(nameof(ProSelected))); }
        }

        public long AccountID { get; set; }

        public string VAccountName { get; set; }

        public DateTime RDate { get; set; }

        public string VDataRange { get; set; }

        public string VRefDateRange { get; set; }

        public double RCost { get; set; }

        public long RImpression { get; set; }

        public long RClick { get; set; }

        public double RCpc { get; set; }

        public double RCtr { get; set; }

        public double RefReportCost { get; set; }

        public long RefReportImpression { get; set; }

        public long RefReportClick { get; set; }

        public double RefReportCpc { get; set; }

        public double RefReportCtr { get; set; }

        public string VReportCtr { get; set; }

        public string VRefReportCtr { get; set; }

        public string VReportCpc { get; set; }

        public string VRefReportCpc { get; set; }

        /// <summary>
        /// 点击率与点击均价的显示文字（本期与对比期）
        /// </summary>
        public void SetRefReportData()
        {
            VReportCtr = RCtr.ToString("P2");
            VRefReportCtr = RefReportCtr.ToString("P2");
            VReportCpc = RCpc.ToString("F2");
            VRefReportCpc = RefReportCpc.ToString("F2");
        }

        /// <summary>
        /// 把本行的值复制到另一行
        /// </summary>
        public void Copy(VCompareAccounts aTo)
        {
            foreach (var _Property in typeof(VCompareAccounts).GetProperties())
            {
                if (_Property.CanWrite)
                {
                    _Property.SetValue(aTo, _Property.GetValue(this));
                }
            }
        }
    }
}
