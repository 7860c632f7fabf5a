using System;
using Pro.QH360API.Common;
using Report.Model;

namespace Report.Bll.ReportDownload.Report
{
    /// <summary>
    /// 一种报告的下载
    /// </summary>
    public interface IReportManager
    {
        event Action<APIResult, DeviceType, ReportOrCount> APIFailureCallBack;

        void StartMission(DateTime aStartdate, DateTime aEnddate);
    }
}
