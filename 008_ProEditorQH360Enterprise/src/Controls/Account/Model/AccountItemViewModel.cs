using System;
using System.ComponentModel;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Pro.EditorQH360Enterprise.Controls.Account.Model
{
    /// <summary>
    /// 账户列表的一行：账户基本数据、收藏与备注、扫描期和对比期的报告合计，以及表格显示的文本（V* 字段由 SetViewValue 生成）
    /// </summary>
    public class AccountItemViewModel : INotifyPropertyChanged
    {
        public long AccountID { get; set; }
        public string AccountName { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string AgentName { get; set; } = "";
        public string Remark { get; set; } = "";
        /// <summary>收藏：1 是，0 否</summary>
        public int Common { get; set; }
        public int IsCloud { get; set; }
        public EOnlineStatus Status { get; set; } = EOnlineStatus.None;
        public double? Balance { get; set; }
        public double? Budget { get; set; }
        public long? Quota { get; set; }

        private bool proSelected;
        public bool ProSelected
        {
            get { return proSelected; }
            set { proSelected = value; NotifyPropertyChanged("ProSelected"); }
        }

        #region 报告
        public DateTime? RStartDate { get; set; }
        public DateTime? REndDate { get; set; }
        public DateTime? RStartDateCompared { get; set; }
        public DateTime? REndDateCompared { get; set; }
        public long RClick { get; set; }
        public double RCost { get; set; }
        public long RImpression { get; set; }
        /// <summary>点击率乘以 CtrMultiples 后取整</summary>
        public long RCtr { get; set; }
        public double RCpc { get; set; }
        public long RClickCompared { get; set; }
        public double RCostCompared { get; set; }
        public long RImpressionCompared { get; set; }
        public long RCtrCompared { get; set; }
        public double RCpcCompared { get; set; }
        #endregion

        #region 显示
        public string VStatus { get; private set; } = "";
        public string VRDateRange { get; private set; } = "";
        public string VRDateRangeCompared { get; private set; } = "";
        public string VRClick { get; private set; } = "";
        public string VRClickCompared { get; private set; } = "";
        public string VRCost { get; private set; } = "";
        public string VRCostCompared { get; private set; } = "";
        public string VRImpression { get; private set; } = "";
        public string VRImpressionCompared { get; private set; } = "";
        public string VRCpc { get; private set; } = "";
        public string VRCpcCompared { get; private set; } = "";
        public string VRCtr { get; private set; } = "";
        public string VRCtrCompared { get; private set; } = "";
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// 由原始字段生成显示文本；没有报告范围的期间显示 "-"
        /// </summary>
        public void SetViewValue()
        {
            VStatus = Status.GetAttachBinderData();
            bool _HasSelect = RStartDate.HasValue && REndDate.HasValue;
            bool _HasCompared = RStartDateCompared.HasValue && REndDateCompared.HasValue;
            VRDateRange = _HasSelect ? DateRangeText(RStartDate.Value, REndDate.Value) : "-";
            VRDateRangeCompared = _HasCompared ? DateRangeText(RStartDateCompared.Value, REndDateCompared.Value) : "-";
            VRClick = _HasSelect ? RClick.ToString() : "-";
            VRCost = _HasSelect ? RCost.ToString("0.00") : "-";
            VRImpression = _HasSelect ? RImpression.ToString() : "-";
            VRCpc = _HasSelect ? RCpc.ToString("0.00") : "-";
            VRCtr = _HasSelect ? CtrText(RCtr) : "-";
            VRClickCompared = _HasCompared ? RClickCompared.ToString() : "-";
            VRCostCompared = _HasCompared ? RCostCompared.ToString("0.00") : "-";
            VRImpressionCompared = _HasCompared ? RImpressionCompared.ToString() : "-";
            VRCpcCompared = _HasCompared ? RCpcCompared.ToString("0.00") : "-";
            VRCtrCompared = _HasCompared ? CtrText(RCtrCompared) : "-";
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// 把另一行的值复制到本行（表格重载时保留显示的行对象）
        /// </summary>
        public void Copy(AccountItemViewModel aSource)
        {
            if (aSource == null || ReferenceEquals(aSource, this))
                return;
            foreach (var _Property in typeof(AccountItemViewModel).GetProperties())
            {
                if (_Property.CanWrite && _Property.Name != "ProSelected")
                    _Property.SetValue(this, _Property.GetValue(aSource));
            }
            NotifyPropertyChanged(string.Empty);
        }

        private static string DateRangeText(DateTime aStart, DateTime aEnd)
        {
            return aStart.ToString("yyyy-MM-dd") + " ~ " + aEnd.ToString("yyyy-MM-dd");
        }

        private static string CtrText(long aCtr)
        {
            return ((double)aCtr / MyTools.CtrMultiples).ToString("0.00%");
        }
    }

    /// <summary>
    /// 账户搜索类型下拉项
    /// </summary>
    public class AccountComboxItem
    {
        public string Text { get; set; }

        public int Value { get; set; }
    }
}
