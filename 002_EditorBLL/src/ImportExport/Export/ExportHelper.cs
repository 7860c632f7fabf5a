/*
 * Turns plan and group records into export text one column at a time. Plan_GetText and
 * Group_GetText switch on a column name and hand each field to a protected helper. The helpers
 * turn enums, JSON lists of negative-word ids and area codes, weekly schedules, dates and
 * statistics into strings, joining several items with mSplitChar. The enum lookups build their
 * per-instance dictionary on first use from each enum value's GetAttachBinderData text. Most
 * helpers log an exception and return empty text, while the two public methods return null, so one
 * bad field does not stop a whole row.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Pro.Common;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.EditorDB;

namespace Editor.BLL.ImportExport.Export
{
    #region 导出帮助类
    /// <summary>
    /// 导出帮助类
    /// </summary>
    public partial class ExportHelper
    {
        /// <summary>
        /// 分隔符
        /// </summary>
        protected readonly char mSplitChar;
        /// <summary>
        /// 在线状态
        /// </summary>
        protected ConcurrentDictionary<EOnlineStatus, string> mDicOnlineStatus;
        /// <summary>
        /// 暂停
        /// </summary>
        protected ConcurrentDictionary<EPause, string> mDicPause;
        /// <summary>
        /// 匹配方式
        /// </summary>
        protected ConcurrentDictionary<EMatchType, string> mDicMatchType;
        /// <summary>
        /// 访问设备
        /// </summary>
        protected ConcurrentDictionary<EDeviceType, string> mDicDeviceType;

        #region 在线状态
        /// <summary>
        /// 在线状态
        /// </summary>
        /// <param name="aData">在线状态</param>
        protected string GetOnlineStatus(EOnlineStatus aData)
        {
            // On the first call the table is filled with every defined EOnlineStatus value and its
            // GetAttachBinderData text. Later calls read only from this cached dictionary.
            if (mDicOnlineStatus == null)
            {
                mDicOnlineStatus = new ConcurrentDictionary<EOnlineStatus, string>();
                foreach (EOnlineStatus tmpData in Enum.GetValues(typeof(EOnlineStatus)))
                {
                    mDicOnlineStatus[tmpData] = tmpData.GetAttachBinderData();
                }
            }
            // A value not defined in the enum, such as a cast integer, has no entry and yields an
            // empty string instead of throwing.
            if (mDicOnlineStatus.ContainsKey(aData))
                return mDicOnlineStatus[aData];
            return "";
        }
        #endregion

        #region 暂停
        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="aData">暂停</param>
        protected string GetPause(EPause aData)
        {
            // Same lazy table and lookup as GetOnlineStatus, keyed by EPause. An undefined value
            // returns "".
            if (mDicPause == null)
            {
                mDicPause = new ConcurrentDictionary<EPause, string>();
                foreach (EPause tmpData in Enum.GetValues(typeof(EPause)))
                {
                    mDicPause[tmpData] = tmpData.GetAttachBinderData();
                }
            }
            if (mDicPause.ContainsKey(aData))
                return mDicPause[aData];
            return "";
        }
        #endregion

        #region 匹配方式
        /// <summary>
        /// 匹配方式
        /// </summary>
        /// <param name="aData">匹配方式</param>
        protected string GetMatchType(EMatchType aData)
        {
            // Same lazy table and lookup as GetOnlineStatus, keyed by EMatchType.
            if (mDicMatchType == null)
            {
                mDicMatchType = new ConcurrentDictionary<EMatchType, string>();
                foreach (EMatchType tmpData in Enum.GetValues(typeof(EMatchType)))
                {
                    mDicMatchType[tmpData] = tmpData.GetAttachBinderData();
                }
            }
            if (mDicMatchType.ContainsKey(aData))
                return mDicMatchType[aData];
            return "";
        }
        #endregion

        #region 访问设备
        /// <summary>
        /// 访问设备
        /// </summary>
        /// <param name="aData">访问设备</param>
        protected string GetDeviceType(EDeviceType aData)
        {
            // Same lazy table and lookup as GetOnlineStatus, keyed by EDeviceType.
            if (mDicDeviceType == null)
            {
                mDicDeviceType = new ConcurrentDictionary<EDeviceType, string>();
                foreach (EDeviceType tmpData in Enum.GetValues(typeof(EDeviceType)))
                {
                    mDicDeviceType[tmpData] = tmpData.GetAttachBinderData();
                }
            }
            if (mDicDeviceType.ContainsKey(aData))
                return mDicDeviceType[aData];
            return "";
        }
        #endregion

        #region 格式化排期时段
        /// <summary>
        /// 格式化排期时段
        /// </summary>
        /// <param name="aData">时段</param>
        protected string FormatSchedule(PlanScheduleModel aData)
        {
            try
            {
                string tmpWeekName = "";
                // week runs from 1 for Sunday to 7 for Saturday. Any other value leaves the day
                // name empty, but the hour ranges are still written.
                switch (aData.week)
                {
                    case 1:
                        tmpWeekName = "周日";
                        break;
                    case 2:
                        tmpWeekName = "周一";
                        break;
                    case 3:
                        tmpWeekName = "周二";
                        break;
                    case 4:
                        tmpWeekName = "周三";
                        break;
                    case 5:
                        tmpWeekName = "周四";
                        break;
                    case 6:
                        tmpWeekName = "周五";
                        break;
                    case 7:
                        tmpWeekName = "周六";
                        break;
                }
                var tmpAllCode = "";
                // Each hour flag is appended as a digit, so 24 flags of 0 or 1 become a
                // 24-character string such as "000000001111001111000000". Its character index is
                // the hour.
                foreach (int tmpVar in aData.hour)
                {
                    tmpAllCode += tmpVar;
                }
                var tmpInfo = "";
                var tmpPstart = -1;
                var tmpPEnd = 0;
                // Without any "0" the whole day counts as scheduled. This also covers an empty
                // hour list, which gives "" and so reads as the whole day. A day with only zeros
                // finds no "1" in the loop below and adds nothing.
                if (tmpAllCode.Contains("0"))
                {
                    // Each pass finds one run of 1s. For the sample string, IndexOf("1",0)=8 and
                    // IndexOf("0",8)=12 give "周一8时-12时". The next pass finds 14 and 18. Then
                    // IndexOf("1",18)=-1 sets the end to 24 and stops the loop. The end hour is
                    // the first hour not scheduled.
                    while (tmpPEnd < 24)
                    {
                        tmpPstart = tmpAllCode.IndexOf("1", tmpPEnd);
                        if (tmpPstart > -1)
                        {
                            tmpPEnd = tmpAllCode.IndexOf("0", tmpPstart);
                            if (tmpPEnd == -1)
                            {
                                // A run that reaches the last hour has no closing "0", so it ends
                                // at the string length. With 24 flags that is 24, which also ends
                                // the loop.
                                tmpPEnd = tmpAllCode.Length;
                            }
                            if (tmpPEnd > -1)
                            {
                                // Every range, and the whole-day text below, ends with mSplitChar.
                                // Text from several days can then be concatenated directly,
                                // leaving a trailing separator.
                                tmpInfo += tmpWeekName + tmpPstart + "时-" + tmpPEnd + "时" + mSplitChar;
                            }
                            else
                            {
                                tmpPEnd = 24;
                            }
                        }
                        else
                        {
                            tmpPEnd = 24;
                        }
                    }
                }
                else
                {
                    tmpInfo = tmpWeekName + "全部时间排期" + mSplitChar;
                }
                return tmpInfo;
            }
            catch (Exception ex)
            {
                // A failing day is logged and contributes nothing, so ScheduleToText still joins
                // the other days.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return "";
            }
        }
        #endregion

        #region 日期对象转文本
        /// <summary>
        /// 日期对象转文本
        /// </summary>
        /// <param name="aDate">日期对象</param>
        protected string DateToString(DateTime aDate)
        {
            // HH is the 24-hour clock, so an afternoon time is written as 14:00:00 and not with AM
            // or PM.
            return aDate.ToString("yyyy-MM-dd HH:mm:ss");
        }
        #endregion

        #region 否定词格式处理
        /// <summary>
        /// 否定词格式处理
        /// </summary>
        /// <param name="aKey">数据库唯一标识</param>
        /// <param name="value">值</param>
        protected string NegativeWordsToString(DBKey aKey, string value)
        {
            try
            {
                // value is a JSON array of negative-word ids, for example "[3,7]". Each id is
                // resolved for this database key.
                var tmpValue = JsonHelper.Deserialize<System.Collections.Generic.List<long>>(value);
                // Null or empty input, or an empty array, exports as empty text.
                if (tmpValue == null || tmpValue.Count == 0) return "";
                var tmpResult = string.Empty;
                foreach (long tmp in tmpValue)
                {
                    // The separator goes before every word except the first non-empty one, so
                    // "[3,7]" becomes word3, mSplitChar, word7 with no trailing separator.
                    if (!string.IsNullOrEmpty(tmpResult)) tmpResult += mSplitChar;
                    tmpResult += BLL.Factory.NegativeWordFactory.GetNegativeWord(aKey, tmp);
                }
                return tmpResult;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Bad JSON or a failing lookup is logged, and the whole field becomes empty rather
                // than a partial list.
                return "";
            }
        }
        #endregion

        #region 地域格式转换
        /// <summary>
        /// 地域格式处理
        /// </summary>
        /// <param name="aRegions">地域</param>
        protected string RegionsToText(string aRegions)
        {
            var tmpResult = "";
            try
            {
                // The "all areas" code is checked before the empty test, so the configured value
                // is matched exactly and mapped to its fixed text.
                if (aRegions == Domain.Config.DafaultValueConfig.AreaAllCode)
                {
                    tmpResult = Domain.Config.DafaultValueConfig.AreaAllText;
                }
                else if (string.IsNullOrEmpty(aRegions))
                {
                    tmpResult = Domain.Config.DafaultValueConfig.AreaNoneText;
                }
                else
                {
                    // Any other value is a JSON array of area codes. Each code is resolved through
                    // RegionFactory.
                    var tmpReg = JsonHelper.Deserialize<System.Collections.Generic.List<long>>(aRegions);
                    var defReg = "";
                    foreach (var areaCode in tmpReg)
                    {
                        var tmpObj = Editor.BLL.Factory.RegionFactory.GetRegionByAreaCode(areaCode);
                        // Unknown codes are skipped without adding a separator.
                        if (tmpObj == null) continue;
                        // Level-0 areas are written by name alone. Every other area is written as
                        // "parent-child" using its parentareacode entry.
                        if (tmpObj.arealevel == 0)
                        {
                            if (!string.IsNullOrEmpty(defReg)) defReg += mSplitChar;
                            defReg += tmpObj.areaname;
                            continue;
                        }
                        var tmpCityObj = Editor.BLL.Factory.RegionFactory.GetRegionByAreaCode(tmpObj.parentareacode);
                        // An area whose parent cannot be found is left out entirely.
                        if (tmpCityObj == null) continue;
                        if (!string.IsNullOrEmpty(defReg)) defReg += mSplitChar;
                        defReg += string.Format("{0}-{1}", tmpCityObj.areaname, tmpObj.areaname);
                    }
                    tmpResult = defReg;
                }
            }
            catch (Exception ex)
            {
                // On failure tmpResult is still "", because it is only assigned after the whole
                // loop finishes.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return tmpResult;
        }
        #endregion

        #region 格式化排期
        /// <summary>
        /// 格式化排期
        /// </summary>
        /// <param name="aSchedule">排期</param>
        protected string ScheduleToText(string aSchedule)
        {
            var tmpResult = "";
            try
            {
                if (string.IsNullOrEmpty(aSchedule))
                {
                    tmpResult = "未设置";
                }
                else
                {
                    // Preset schedules are recognised by comparing the hash of the whole JSON
                    // string with the hashes held in DafaultValueConfig. The full list is parsed
                    // only when none of them match.
                    var tmpHasCode = aSchedule.GetHashCode();
                    if (tmpHasCode == Domain.Config.DafaultValueConfig.ScheduleAllHashCode)
                    {
                        tmpResult = "全部时间";
                    }
                    else if (tmpHasCode == Domain.Config.DafaultValueConfig.ScheduleWorkDayHashCode)
                    {
                        tmpResult = "全部工作日";
                    }
                    else if (tmpHasCode == Domain.Config.DafaultValueConfig.ScheduleWeekendHashCode)
                    {
                        tmpResult = "全部休息日";
                    }
                    else if (tmpHasCode == Domain.Config.DafaultValueConfig.ScheduleNoneHashCode)
                    {
                        tmpResult = "未设置";
                    }
                    else
                    {
                        // Each day's text from FormatSchedule already ends with mSplitChar, so
                        // concatenation gives one separated list with a trailing separator.
                        var tmpSchedule = JsonHelper.Deserialize<System.Collections.Generic.List<PlanScheduleModel>>(aSchedule);
                        foreach (var tmpItem in tmpSchedule)
                        {
                            tmpResult += FormatSchedule(tmpItem);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and any text built before the failure is returned.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return tmpResult;
        }
        #endregion
        
        #region 获取计划文本
        /// <summary>
        /// 获取计划文本
        /// </summary>
        /// <param name="aKey">数据库唯一标识</param>
        /// <param name="aData">计划</param>
        /// <param name="aColumn">字段名</param>
        public string Plan_GetText(DBKey aKey, MPlan aData, string aColumn)
        {
            try
            {
                // A null record exports as an empty cell. An exception exports as null (see the
                // catch), and a column name not listed below exports as "".
                if (aData == null) return "";
                var tmpResult = "";
                switch (aColumn)
                {
                    // Several cases share a body so that alternative column names, such as Name
                    // and PlanName, map to the same field.
                    case "TargetID":
                        tmpResult = aData.ID.ToString();
                        break;
                    case "Name":
                    case "PlanName":
                        tmpResult = aData.Name;
                        break;
                    case "OnlineStatus":
                        tmpResult = GetOnlineStatus(aData.OnlineStatus);
                        break;
                    case "Pause":
                        tmpResult = GetPause(aData.Pause);
                        break;
                    case "Budget":
                        // A zero budget is shown as the unlimited text. Any other budget is shown
                        // with two decimals.
                        if (aData.Budget == 0)
                            tmpResult = "不限";
                        else
                            tmpResult = aData.Budget.ToString("f2");
                        break;
                    case "PriceRatio":
                        tmpResult = aData.PriceRatio.ToString();
                        break;
                    case "Regions":
                    case "Region":
                        tmpResult = RegionsToText(aData.Regions);
                        break;
                    case "Schedule":
                        tmpResult = ScheduleToText(aData.Schedule);
                        break;
                    case "Negative":
                    case "PW_Normal":
                        tmpResult = NegativeWordsToString(aKey, aData.Negative);
                        break;
                    case "ExactNegative":
                    case "PW_Exact":
                        tmpResult = NegativeWordsToString(aKey, aData.ExactNegative);
                        break;
                    // CreateDate is filled from StartDate, like StartDate itself.
                    case "StartDate":
                    case "CreateDate":
                        tmpResult = DateToString(aData.StartDate);
                        break;
                    case "EndDate":
                    case "PW_DateEnd":
                        tmpResult = DateToString(aData.EndDate);
                        break;
                    case "DeviceType":
                    case "VisitDevice":
                        // The text is read straight from the enum value here, not through the
                        // cached GetDeviceType table.
                        tmpResult = aData.DeviceType.GetAttachBinderData();
                        break;
                    case "TotalExpense":
                        tmpResult = aData.RCost.ToString("f2");
                        break;
                    case "TotalClick":
                        tmpResult = aData.RClick.ToString();
                        break;
                    case "TotalImpression":
                        tmpResult = aData.RImpression.ToString("f2");
                        break;
                    case "TotalCPC":
                        tmpResult = aData.RCpc.ToString("f2");
                        break;
                    case "TotalCTR":
                        if (aData.RCtr == 0)
                            tmpResult = "0";
                        else
                        {
                            // RCtr is divided by MyTools.CtrMultiples to get a ratio and
                            // multiplied by 100 to get a percent. If RCtr equals CtrMultiples
                            // times 0.12344, the result is 12.344.
                            var tmpTotalCTR = aData.RCtr / Pro.Common.MyTools.CtrMultiples * 100;
                            // A non-zero rate that would round down to 0.00 is shown as "<0.01"
                            // instead of "0%".
                            if (tmpTotalCTR < 0.01)
                            {
                                tmpResult = "<0.01";
                            }
                            else
                            {
                                // Rounding goes through an "f2" string and back to double, so
                                // 12.344 becomes 12.34. Appending the double drops trailing zeros,
                                // so 12.50 is shown as "12.5%".
                                tmpTotalCTR = Pro.Common.MyConvert.ToDouble(tmpTotalCTR.ToString("f2"));
                                // The percent is capped at 100.
                                if (tmpTotalCTR > 100) tmpTotalCTR = 100;
                                tmpResult = tmpTotalCTR + "%";
                            }
                        }
                        break;
                }
                return tmpResult;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                // Unlike the helpers, a failure here returns null, so the caller can tell an error
                // from an empty field.
                return null;
            }
        }
        #endregion

        #region 获取分组文本
        /// <summary>
        /// 获取分组文本
        /// </summary>
        /// <param name="aKey">数据库唯一标识</param>
        /// <param name="aData">分组</param>
        /// <param name="aColumn">字段名</param>
        public string Group_GetText(DBKey aKey, MGroup aData, string aColumn)
        {
            try
            {
                // Same contract as Plan_GetText: null record gives "", an unknown column gives "",
                // and an exception gives null.
                if (aData == null) return "";
                var tmpResult = "";
                switch (aColumn)
                {
                    case "PName":
                    case "PlanName":
                        tmpResult = aData.PName;
                        break;
                    // For a group, TargetID is the owning plan's id. GroupID carries the group's
                    // own id.
                    case "TargetID":
                        tmpResult = aData.PlanID.ToString();
                        break;
                    case "GroupID":
                        tmpResult = aData.ID.ToString();
                        break;
                    case "Name":
                    case "GroupName":
                        tmpResult = aData.Name;
                        break;
                    case "OnlineStatus":
                        tmpResult = GetOnlineStatus(aData.OnlineStatus);
                        break;
                    case "Pause":
                        tmpResult = GetPause(aData.Pause);
                        break;
                    case "Price":
                        // The group bid price is always written with two decimals. Unlike Budget,
                        // zero has no special text.
                        tmpResult = aData.Price.ToString("f2");
                        break;
                    case "Negative":
                    case "PW_Normal":
                        tmpResult = NegativeWordsToString(aKey, aData.Negative);
                        break;
                    case "ExactNegative":
                    case "PW_Exact":
                        tmpResult = NegativeWordsToString(aKey, aData.ExactNegative);
                        break;
                    case "TotalExpense":
                        tmpResult = aData.RCost.ToString("f2");
                        break;
                    case "TotalClick":
                        tmpResult = aData.RClick.ToString();
                        break;
                    case "TotalImpression":
                        tmpResult = aData.RImpression.ToString("f2");
                        break;
                    case "TotalCPC":
                        tmpResult = aData.RCpc.ToString("f2");
                        break;
                    case "TotalCTR":
                        if (aData.RCtr == 0)
                            tmpResult = "0";
                        else
                        {
                            // Same CTR conversion as Plan_GetText: ratio to percent, "<0.01" for
                            // tiny non-zero values, two-decimal rounding, and a cap at 100.
                            var tmpTotalCTR = aData.RCtr / Pro.Common.MyTools.CtrMultiples* 100;
                            if (tmpTotalCTR < 0.01)
                            {
                                tmpResult = "<0.01";
                            }
                            else
                            {
                                tmpTotalCTR = Pro.Common.MyConvert.ToDouble(tmpTotalCTR.ToString("f2"));
                                if (tmpTotalCTR > 100) tmpTotalCTR = 100;
                                tmpResult = tmpTotalCTR + "%";
                            }
                        }
                        break;
                }
                return tmpResult;
            }
            catch (Exception ex)
            {
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
                return null;
            }
        }
        #endregion

    }
    #endregion
}
