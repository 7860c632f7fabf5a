using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Privonex.MainSDK.Models;
using Pro.EditorQH360Enterprise.Controls.Account.Model;
using Report.Model.ReportDB;
using AccountReportData = Pro.EditorQH360Enterprise.Controls.Account.Model.AccountReportData;

namespace Pro.EditorQH360Enterprise.Controls.Account.Report
{
    /// <summary>
    /// 报告折线图：把交给它的序列（每个序列一组按日的消费）画成折线，纵轴从 0 到最大值
    /// </summary>
    public abstract class ReportChartBase : UserControl
    {
        private static readonly Brush[] SeriesBrushes = { Brushes.SteelBlue, Brushes.DarkOrange };
        private readonly Canvas mCanvas = new Canvas() { ClipToBounds = true };
        private readonly StackPanel mLegend = new StackPanel() { Orientation = Orientation.Horizontal };
        private List<KeyValuePair<string, List<double>>> mSeries = new List<KeyValuePair<string, List<double>>>();

        protected ReportChartBase()
        {
            DockPanel _Panel = new DockPanel();
            DockPanel.SetDock(mLegend, Dock.Top);
            _Panel.Children.Add(mLegend);
            _Panel.Children.Add(mCanvas);
            Content = _Panel;
            mCanvas.SizeChanged += (s, e) => Draw();
        }

        /// <summary>
        /// 清空图表
        /// </summary>
        public void ClearDataSource()
        {
            mSeries = new List<KeyValuePair<string, List<double>>>();
            Draw();
        }

        /// <summary>
        /// 按账户的报告数据（QH360Data.ReportData）重画
        /// </summary>
        public void UpdateReportSource(List<ResGetAccList> aAccounts)
        {
            List<AccountReportData> _Reports = (aAccounts ?? new List<ResGetAccList>())
                .Select(c => c.QH360Data == null ? null : c.QH360Data.ReportData as AccountReportData)
                .Where(c => c != null).ToList();
            mSeries = BuildSeries(_Reports);
            Draw();
        }

        /// <summary>
        /// 由各账户的报告数据得出要画的序列（名称，按日的值）
        /// </summary>
        public abstract List<KeyValuePair<string, List<double>>> BuildSeries(List<AccountReportData> aReports);

        private void Draw()
        {
            mCanvas.Children.Clear();
            mLegend.Children.Clear();
            double _Width = mCanvas.ActualWidth, _Height = mCanvas.ActualHeight;
            double _Max = mSeries.SelectMany(c => c.Value).DefaultIfEmpty(0).Max();
            for (int i = 0; i < mSeries.Count; i++)
            {
                Brush _Brush = SeriesBrushes[i % SeriesBrushes.Length];
                mLegend.Children.Add(new TextBlock() { Text = mSeries[i].Key, Foreground = _Brush, Margin = new Thickness(4, 0, 12, 0) });
                List<double> _Values = mSeries[i].Value;
                if (_Values.Count == 0 || _Width <= 0 || _Height <= 0)
                    continue;
                Polyline _Line = new Polyline() { Stroke = _Brush, StrokeThickness = 2 };
                for (int j = 0; j < _Values.Count; j++)
                {
                    double _X = _Values.Count == 1 ? _Width / 2 : j * _Width / (_Values.Count - 1);
                    double _Y = _Max <= 0 ? _Height : _Height - _Values[j] / _Max * _Height;
                    _Line.Points.Add(new Point(_X, _Y));
                }
                mCanvas.Children.Add(_Line);
            }
        }
    }

    /// <summary>
    /// 合计图：所选账户扫描期逐日消费的合计
    /// </summary>
    public class TotalReportChart : ReportChartBase
    {
        public override List<KeyValuePair<string, List<double>>> BuildSeries(List<AccountReportData> aReports)
        {
            return ReportChartData.Total(aReports);
        }
    }

    /// <summary>
    /// 对比图：扫描期与对比期逐日消费的合计，按第几天对齐
    /// </summary>
    public class ComparedReportChart : ReportChartBase
    {
        public override List<KeyValuePair<string, List<double>>> BuildSeries(List<AccountReportData> aReports)
        {
            return ReportChartData.Compared(aReports);
        }
    }

    /// <summary>
    /// 图表的序列：各账户报告数据按日的消费合计
    /// </summary>
    public static class ReportChartData
    {
        /// <summary>
        /// 合计图的序列：扫描期逐日消费
        /// </summary>
        public static List<KeyValuePair<string, List<double>>> Total(List<AccountReportData> aReports)
        {
            return new List<KeyValuePair<string, List<double>>>()
            {
                new KeyValuePair<string, List<double>>("消费", DailyCost(aReports.Select(c => c.SelectReport), Span(aReports.Select(c => c.SelectRange))))
            };
        }

        /// <summary>
        /// 对比图的序列：扫描期与对比期逐日消费
        /// </summary>
        public static List<KeyValuePair<string, List<double>>> Compared(List<AccountReportData> aReports)
        {
            return new List<KeyValuePair<string, List<double>>>()
            {
                new KeyValuePair<string, List<double>>("扫描期消费", DailyCost(aReports.Select(c => c.SelectReport), Span(aReports.Select(c => c.SelectRange)))),
                new KeyValuePair<string, List<double>>("对比期消费", DailyCost(aReports.Select(c => c.ComparedReport), Span(aReports.Select(c => c.ComparedRange))))
            };
        }

        /// <summary>
        /// 各账户在 aRange 内逐日的消费合计（没有范围时为空）
        /// </summary>
        public static List<double> DailyCost(IEnumerable<List<MAccountRpt>> aReports, DateRange aRange)
        {
            List<double> _Values = new List<double>();
            if (aRange == null)
                return _Values;
            List<MAccountRpt> _Rows = aReports.Where(c => c != null).SelectMany(c => c).ToList();
            for (DateTime _Day = aRange.StartDte.Date; _Day <= aRange.EndDte.Date; _Day = _Day.AddDays(1))
            {
                _Values.Add(_Rows.Where(c => c.RDate.Date == _Day).Sum(c => c.RCost));
            }
            return _Values;
        }

        /// <summary>
        /// 几个期间合起来的最早开始和最晚结束（都没有时为 null）
        /// </summary>
        public static DateRange Span(IEnumerable<DateRange> aRanges)
        {
            List<DateRange> _Ranges = aRanges.Where(c => c != null).ToList();
            if (_Ranges.Count == 0)
                return null;
            return new DateRange() { StartDte = _Ranges.Min(c => c.StartDte.Date), EndDte = _Ranges.Max(c => c.EndDte.Date) };
        }
    }
}
