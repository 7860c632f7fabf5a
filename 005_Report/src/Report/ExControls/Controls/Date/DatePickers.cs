using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Report.ExControls.Controls.Date
{
    /// <summary>
    /// 日期范围选择框：可选范围 StartDate~EndDate，选中的范围 SelectedStartDate~SelectedEndDate
    /// </summary>
    public abstract class DateRangePicker : UserControl
    {
        public static readonly RoutedEvent SelectedDateChangedEvent = EventManager.RegisterRoutedEvent("SelectedDateChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DateRangePicker));

        /// <summary>
        /// 选中的范围改变
        /// </summary>
        public event RoutedEventHandler SelectedDateChanged
        {
            add { AddHandler(SelectedDateChangedEvent, value); }
            remove { RemoveHandler(SelectedDateChangedEvent, value); }
        }

        private DateTime mSelectedStartDate = DateTime.Today;
        private DateTime mSelectedEndDate = DateTime.Today;
        private DateTime? mStartDate;
        private DateTime? mEndDate;

        /// <summary>
        /// 最早可选的日期
        /// </summary>
        public DateTime? StartDate
        {
            get { return mStartDate; }
            set { mStartDate = value; this.Refresh(); }
        }

        /// <summary>
        /// 最晚可选的日期
        /// </summary>
        public DateTime? EndDate
        {
            get { return mEndDate; }
            set { mEndDate = value; this.Refresh(); }
        }

        /// <summary>
        /// 选中范围的类型（None 为未选择）
        /// </summary>
        public EReportDate SelectedDateType { get; protected set; }

        public DateTime SelectedStartDate
        {
            get { return mSelectedStartDate; }
            set { mSelectedStartDate = value.Date; this.OnSelected(); }
        }

        public DateTime SelectedEndDate
        {
            get { return mSelectedEndDate; }
            set { mSelectedEndDate = value.Date; this.OnSelected(); }
        }

        /// <summary>
        /// 选中一个范围（不晚于 EndDate）
        /// </summary>
        protected void Select(DateTime aStart, DateTime aEnd, EReportDate aType)
        {
            if (mEndDate.HasValue && aEnd.Date > mEndDate.Value.Date)
            {
                aEnd = mEndDate.Value.Date;
            }
            mSelectedStartDate = aStart.Date;
            mSelectedEndDate = aEnd.Date;
            this.SelectedDateType = aType;
            this.OnSelected();
        }

        private void OnSelected()
        {
            this.ShowSelected();
            this.RaiseEvent(new RoutedEventArgs(SelectedDateChangedEvent, this));
        }

        /// <summary>
        /// 可选范围改变后重建选项
        /// </summary>
        protected virtual void Refresh()
        {
        }

        /// <summary>
        /// 显示选中的范围
        /// </summary>
        protected virtual void ShowSelected()
        {
        }
    }

    /// <summary>
    /// 按周、按月选择：列出截至 EndDate 的最近若干个周期
    /// </summary>
    public abstract class PeriodPicker : DateRangePicker
    {
        private readonly ComboBox mPeriods = new ComboBox() { MinWidth = 180, DisplayMemberPath = "Key" };
        private readonly EReportDate mType;
        private bool mRefreshing;

        protected PeriodPicker(EReportDate aType)
        {
            mType = aType;
            this.Content = mPeriods;
            mPeriods.SelectionChanged += (s, e) =>
            {
                if (!mRefreshing && mPeriods.SelectedItem is KeyValuePair<string, DateTime> _Item)
                {
                    this.Select(_Item.Value, this.PeriodEnd(_Item.Value), mType);
                }
            };
            this.Refresh();
        }

        /// <summary>
        /// 包含该日的周期的第一天
        /// </summary>
        protected abstract DateTime PeriodStart(DateTime aDay);

        protected abstract DateTime PeriodEnd(DateTime aStart);

        protected abstract DateTime Previous(DateTime aStart);

        protected override void Refresh()
        {
            mRefreshing = true;
            List<KeyValuePair<string, DateTime>> _Items = new List<KeyValuePair<string, DateTime>>();
            DateTime _Start = this.PeriodStart((this.EndDate ?? DateTime.Today).Date);
            for (int i = 0; i < 12; i++, _Start = this.Previous(_Start))
            {
                _Items.Add(new KeyValuePair<string, DateTime>(_Start.ToString("yyyy-MM-dd") + " ~ " + this.PeriodEnd(_Start).ToString("yyyy-MM-dd"), _Start));
            }
            mPeriods.ItemsSource = _Items;
            mRefreshing = false;
            mPeriods.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// 按月选择
    /// </summary>
    public class MonthPicker : PeriodPicker
    {
        public MonthPicker() : base(EReportDate.CurrentMonth)
        {
        }

        protected override DateTime PeriodStart(DateTime aDay) { return new DateTime(aDay.Year, aDay.Month, 1); }

        protected override DateTime PeriodEnd(DateTime aStart) { return aStart.AddMonths(1).AddDays(-1); }

        protected override DateTime Previous(DateTime aStart) { return aStart.AddMonths(-1); }
    }

    /// <summary>
    /// 按周选择（周一到周日）
    /// </summary>
    public class WeekPicker : PeriodPicker
    {
        public WeekPicker() : base(EReportDate.CurrentWeek)
        {
        }

        protected override DateTime PeriodStart(DateTime aDay) { return aDay.AddDays(-(((int)aDay.DayOfWeek + 6) % 7)); }

        protected override DateTime PeriodEnd(DateTime aStart) { return aStart.AddDays(6); }

        protected override DateTime Previous(DateTime aStart) { return aStart.AddDays(-7); }
    }

    /// <summary>
    /// 自定义范围：开始与结束两个日期框
    /// </summary>
    public class CalendarFrame : DateRangePicker
    {
        private readonly DatePicker mStart = new DatePicker();
        private readonly DatePicker mEnd = new DatePicker() { Margin = new Thickness(4, 0, 0, 0) };
        private bool mShowing;

        public CalendarFrame()
        {
            StackPanel _Panel = new StackPanel() { Orientation = Orientation.Horizontal };
            _Panel.Children.Add(mStart);
            _Panel.Children.Add(mEnd);
            this.Content = _Panel;
            mStart.SelectedDateChanged += (s, e) => this.OnPick();
            mEnd.SelectedDateChanged += (s, e) => this.OnPick();
        }

        private void OnPick()
        {
            if (!mShowing && mStart.SelectedDate.HasValue && mEnd.SelectedDate.HasValue && mStart.SelectedDate <= mEnd.SelectedDate)
            {
                this.Select(mStart.SelectedDate.Value, mEnd.SelectedDate.Value, EReportDate.UserSelf);
            }
        }

        protected override void Refresh()
        {
            mStart.DisplayDateStart = mEnd.DisplayDateStart = this.StartDate;
            mStart.DisplayDateEnd = mEnd.DisplayDateEnd = this.EndDate;
        }

        protected override void ShowSelected()
        {
            mShowing = true;
            mStart.SelectedDate = this.SelectedStartDate;
            mEnd.SelectedDate = this.SelectedEndDate;
            mShowing = false;
        }
    }
}
