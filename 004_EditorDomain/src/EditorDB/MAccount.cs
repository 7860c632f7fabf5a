using System;
using Editor.Domain.CommEnum;
using Pro.Common;

namespace Editor.Domain.EditorDB
{
    /// <summary>
    /// 账户（表 JW_Account 的一行）
    /// </summary>
    public class MAccount
    {
        #region 列
        public long UUID { get; set; }
        public long ID { get; set; }
        public string LocalStatus { get; set; }
        public EOnlineStatus OnlineStatus { get; set; }
        public EChildStatus ChildStatus { get; set; }
        public ETagType Tag { get; set; }
        public ETagType TagBak { get; set; }
        public double Budget { get; set; }
        public double BudgetBak { get; set; }
        public double MvBudget { get; set; }
        public double MvBudgetBak { get; set; }
        public string ExcludeIps { get; set; }
        public string ExcludeIpsBak { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Category { get; set; }
        public string ComName { get; set; }
        public string Industry1 { get; set; }
        public string Industry2 { get; set; }
        public double Balance { get; set; }
        public string Resources { get; set; }
        public string Domain { get; set; }
        public string MobileDomain { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public string AllowDevice { get; set; }
        public EIsMedical IsMedical { get; set; }
        public double AppBudget { get; set; }
        public double AppBudgetBak { get; set; }
        #endregion

        #region 读库赋值
        public void SqlSetUUID(object aValue) { this.UUID = MyConvert.ToLong(aValue); }
        public void SqlSetID(object aValue) { this.ID = MyConvert.ToLong(aValue); }
        public void SqlSetLocalStatus(object aValue) { this.LocalStatus = MyConvert.ToStr(aValue); }
        public void SqlSetOnlineStatus(object aValue) { this.OnlineStatus = (EOnlineStatus)MyConvert.ToInt(aValue); }
        public void SqlSetChildStatus(object aValue) { this.ChildStatus = (EChildStatus)MyConvert.ToInt(aValue); }
        public void SqlSetTag(object aValue) { this.Tag = (ETagType)MyConvert.ToInt(aValue); }
        public void SqlSetTagBak(object aValue) { this.TagBak = (ETagType)MyConvert.ToInt(aValue); }
        public void SqlSetBudget(object aValue) { this.Budget = MyConvert.ToDouble(aValue); }
        public void SqlSetBudgetBak(object aValue) { this.BudgetBak = MyConvert.ToDouble(aValue); }
        public void SqlSetMvBudget(object aValue) { this.MvBudget = MyConvert.ToDouble(aValue); }
        public void SqlSetMvBudgetBak(object aValue) { this.MvBudgetBak = MyConvert.ToDouble(aValue); }
        public void SqlSetExcludeIps(object aValue) { this.ExcludeIps = MyConvert.ToStr(aValue); }
        public void SqlSetExcludeIpsBak(object aValue) { this.ExcludeIpsBak = MyConvert.ToStr(aValue); }
        public void SqlSetName(object aValue) { this.Name = MyConvert.ToStr(aValue); }
        public void SqlSetEmail(object aValue) { this.Email = MyConvert.ToStr(aValue); }
        public void SqlSetCategory(object aValue) { this.Category = MyConvert.ToStr(aValue); }
        public void SqlSetComName(object aValue) { this.ComName = MyConvert.ToStr(aValue); }
        public void SqlSetIndustry1(object aValue) { this.Industry1 = MyConvert.ToStr(aValue); }
        public void SqlSetIndustry2(object aValue) { this.Industry2 = MyConvert.ToStr(aValue); }
        public void SqlSetBalance(object aValue) { this.Balance = MyConvert.ToDouble(aValue); }
        public void SqlSetResources(object aValue) { this.Resources = MyConvert.ToStr(aValue); }
        public void SqlSetDomain(object aValue) { this.Domain = MyConvert.ToStr(aValue); }
        public void SqlSetMobileDomain(object aValue) { this.MobileDomain = MyConvert.ToStr(aValue); }
        public void SqlSetLastUpdateTime(object aValue) { this.LastUpdateTime = MyConvert.ToDateTime(aValue); }
        public void SqlSetAllowDevice(object aValue) { this.AllowDevice = MyConvert.ToStr(aValue); }
        public void SqlSetIsMedical(object aValue) { this.IsMedical = (EIsMedical)MyConvert.ToInt(aValue); }
        public void SqlSetAppBudget(object aValue) { this.AppBudget = MyConvert.ToDouble(aValue); }
        public void SqlSetAppBudgetBak(object aValue) { this.AppBudgetBak = MyConvert.ToDouble(aValue); }
        #endregion
    }
}
