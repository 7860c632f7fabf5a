/*
 * Defines data shapes for an operation log and for plan regions. MDetailsLog is a log record whose
 * fields are all strings. ModfColumn holds one column name with its before and after values.
 * MPlanDefRegion exposes plan and area fields that raise PropertyChanged on every set, so bound
 * views refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Editor.Domain.Common
{
    public class MDetailsLog
    {
        /// <summary>
        /// 记录时间
        /// </summary>
        public string RecordTime { get; set; }
        /// <summary>
        /// id
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        ///  登录账户
        /// </summary>
        public string LandingAccount { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string AccountName { get; set; }
        /// <summary>
        /// 数据类型
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// 数据类型名称
        /// </summary>
        public string DataName { get; set; }
        /// <summary>
        /// 操作类型
        /// </summary>
        public string OperationType { get; set; }
        /// <summary>
        /// 计划包名称
        /// </summary>
        public string PlanName { get; set; }
        /// <summary>
        /// 组包名称
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 操作前
        /// </summary>
        public string OperationBrfore { get; set; }
        /// <summary>
        /// 操作后
        /// </summary>
        public string OperationAfter { get; set; }
        /// <summary>
        /// 操作描述
        /// </summary>
        public string OperationContent { get; set; }
        /// <summary>
        /// Every string property starts as an empty string, so a new record can be shown or
        /// concatenated without null checks; RecordTime is also a string, so its format is whatever
        /// the caller writes.
        /// </summary>
        public MDetailsLog()
        {
            
            this.RecordTime = String.Empty;
            this.LandingAccount = String.Empty;
            this.AccountName = String.Empty;
            this.OperationType = string.Empty;
            this.ID = string.Empty;
            this.DataType = string.Empty;
            this.DataName = string.Empty;
            this.GroupName = String.Empty;
            this.PlanName = string.Empty;
            this.OperationBrfore = string.Empty;
            this.OperationAfter = string.Empty;
            this.OperationContent = string.Empty;
        }
    }
    /// <summary>
    /// This class has no constructor, so all three properties stay null until they are assigned.
    /// </summary>
    public class ModfColumn
    {
        /// <summary>
        /// 修改后
        /// </summary>
        public string ColumnAfter { get; set; }
        /// <summary>
        ///修改前
        /// </summary>
        public string ColumnBefore { get; set; }
        /// <summary>
        /// 修改列
        /// </summary>
        public string Column { get; set; }
    }
    public class MPlanDefRegion:INotifyPropertyChanged
    {
        private string _planName;
        private long _planUUID;
        private string _areaCode;
        private string _areaName;
        /// <summary>
        /// This field stays null until AllareaCodes is first read.
        /// </summary>
        private List<int> _allareaCodes;
        private bool _IsCorrectRegion;

        public bool IsCorrectRegion
        {
            get { return _IsCorrectRegion; }
            // The event fires on every assignment, even when the value has not changed.
            set { _IsCorrectRegion = value; NotifyPropertyChanged("IsCorrectRegion"); }
        }
        /// <summary>
        /// Each setter stores the value and then notifies with a literal name; that literal must
        /// match the property name exactly, or bindings will not refresh after a rename.
        /// </summary>
        public string PlanName { get { return _planName; }set { _planName = value;NotifyPropertyChanged("PlanName"); } }
        public long PlanUUID { get { return _planUUID; }set { _planUUID = value;NotifyPropertyChanged("PlanUUID"); } }
        public string AreaCode { get { return _areaCode; }set { _areaCode = value;NotifyPropertyChanged("AreaCode"); } }
        public string AreaName { get { return _areaName; }set { _areaName = value;NotifyPropertyChanged("AreaName"); } }
        /// <summary>
        /// The getter creates the list lazily without notifying, and adding items to the returned
        /// List&lt;int&gt; raises nothing; only replacing the whole list through the setter fires
        /// PropertyChanged.
        /// </summary>
        public List<int> AllareaCodes { get { 
            if(_allareaCodes == null)
            {
                _allareaCodes = new List<int>();
            }
            
            return _allareaCodes; } set { _allareaCodes = value;NotifyPropertyChanged("AllareaCodes"); } }

        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            // With no subscribers the event is null, so this check makes the call do nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion
    }
}
