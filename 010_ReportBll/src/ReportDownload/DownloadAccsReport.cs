/*
 * Requests one account's daily report for a date range from the report service and turns each
 * returned day into an MAccountRpt. It authenticates with the account's AccID and AccessToken and
 * maps the device filter to the request's type string. Click-through rate and cost per click are
 * derived locally from views, clicks and total cost. Null is returned when the call fails, when it
 * yields no days, and when any exception is thrown, so callers cannot tell an error from an empty
 * period.
 */
using System;
using System.Collections.Generic;
using Report.Model;
using Report.Model.ReportDB;
using Pro.QH360API.Services;
using Pro.QH360API.Model.Response.ReportResponse;
using Pro.QH360API.Common;
using Pro.Common;
using Report.Bll.Log;

namespace Report.Bll.ReportDownload
{
    /// <summary>
    /// 类说明:下载账户报告的Bll
    /// </summary>
    public class DownloadAccsReport
    {
        /// <summary>
        /// 方法说明:获取账户报告列表
        /// </summary>
        /// <param name="aAccount">账户信息</param>
        /// <param name="aStartDate">开始日期</param>
        /// <param name="aEndDate">截止日期</param>
        /// <param name="aDeviceType">设备类型 0:所有设备 1:电脑端 2:移动端</param>
        /// <returns>返回账户报告列表</returns>
        public static List<MAccountRpt> GetAccountReport(
            Privonex.MainSDK.Models.ResGetAccList aAccount,
            DateTime aStartDate, DateTime aEndDate,
            DeviceType aDeviceType = DeviceType.All)
        {
            try
            {
                APIResult api_result = new APIResult();
                APIAuthHeader header = new APIAuthHeader(aAccount.AccID, aAccount.AccessToken, "");
                if (header == null)
                {
                    return null;
                }
                ReportService repService = new ReportService(header);
                Pro.QH360API.Model.Request.ReportRequest.AccountDailyType dailyType = new Pro.QH360API.Model.Request.ReportRequest.AccountDailyType();
                // Only the calendar date is sent; the yyyy-MM-dd format drops any time of day on
                // aStartDate or aEndDate.
                dailyType.startDate = aStartDate.ToString("yyyy-MM-dd");
                dailyType.endDate = aEndDate.ToString("yyyy-MM-dd");
                switch (aDeviceType)
                {
                    case DeviceType.All:
                        dailyType.type = ReportDeviceType.All.ToString();
                        break;
                    case DeviceType.PC:
                        dailyType.type = ReportDeviceType.PC.ToString();
                        break;
                    case DeviceType.Mobile:
                        dailyType.type = ReportDeviceType.Mobile.ToString();
                        break;
                    // Any DeviceType value outside the three named cases falls back to requesting
                    // all devices.
                    default:
                        dailyType.type = ReportDeviceType.All.ToString();;
                        break;
                }
                Pro.QH360API.Model.Response.ReportResponse.AccountDailyType datailyType = null;
                // accountDaily fills datailyType through the out parameter. The returned status,
                // together with a non-empty dailyList, decides whether any rows are built.
                api_result = repService.accountDaily(dailyType, out datailyType);
                if (api_result.Status == ResultStatus.Success && datailyType != null
                    && datailyType.dailyList != null && datailyType.dailyList.Count > 0)
                {
                    List<MAccountRpt> rlt = new List<MAccountRpt>();
                    foreach (AccountDailyItem ty in datailyType.dailyList)
                    {
                        MAccountRpt repModel = new MAccountRpt();
                        repModel.RDate = ty.date;
                        repModel.RImpression = ty.views;
                        repModel.RClick = ty.clicks;
                        repModel.RCost = ty.totalCost;
                        // Zero clicks or zero views gives a rate of 0, which also keeps a zero
                        // views count out of the division.
                        if (ty.clicks == 0 || ty.views == 0)
                        {
                            repModel.RCtr = 0;
                        }
                        else
                        {
                            // For 5 clicks over 200 views, the ratio 0.025 is scaled by
                            // MyTools.CtrMultiples, and the cast to long truncates any fraction
                            // left over.
                            repModel.RCtr = ((long)((ty.clicks / (double)ty.views) * MyTools.CtrMultiples));
                        }
                        if (ty.clicks == 0 || ty.totalCost == 0)
                        {
                            repModel.RCpc = 0;
                        }
                        else
                        {
                            // Cost per click is kept as a double in the same unit as totalCost: a
                            // total cost of 300 over 4 clicks gives 75.0.
                            repModel.RCpc = (double)ty.totalCost / ty.clicks;
                        }
                        rlt.Add(repModel);
                    }
                    return rlt;
                }
                return null;
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller receives the same null as
                // for a period with no data.
                BllLog.Bll.Print.Error(ex);
                return null;
            }
        }
    }
}
