using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Privonex.MainSDK.Models;
using Report.Bll.BLLManager;
using Report.Bll.ReportDownload;
using Report.Model;
using Report.Model.Log;
using Report.Model.ReportDB;
using Report.Model.Search;

namespace Report.MainReport.Command
{
    /// <summary>
    /// 账户本期与对比期的日报告（放在账户的 QH360Data.ReportData 中；主程序的账户报告有它自己的一份，带日期范围）
    /// </summary>
    public class AccountReportData
    {
        public List<MAccountRpt> SelectReport { get; set; }

        public List<MAccountRpt> ComparedReport { get; set; }
    }

    /// <summary>
    /// 账户分析报告的下载与导出
    /// </summary>
    public static class ReportCommand
    {
        /// <summary>
        /// 在后台下载所选账户本期与对比期的账户日报告，放进各账户的 QH360Data.ReportData，完成后把这些账户交给回调；
        /// 没有账户或日期时不开始，返回 false
        /// </summary>
        public static bool DownloadAccountsReport(List<long> aIdList, DateFilter aFilter, DeviceType aDevice, Action<List<ResGetAccList>> aCallback)
        {
            if (aIdList == null || aIdList.Count == 0 || aFilter == null || AccountManager.D_GetAccountList == null)
            {
                return false;
            }
            List<ResGetAccList> _Accounts = AccountManager.D_GetAccountList().FindAll(a => aIdList.Contains(a.AccID));
            Task.Run(() =>
            {
                try
                {
                    Parallel.ForEach(_Accounts, _Account =>
                    {
                        _Account.QH360Data.ReportData = new AccountReportData()
                        {
                            SelectReport = DownloadAccsReport.GetAccountReport(_Account, aFilter.CurrentDate.StartDate, aFilter.CurrentDate.EndDate, aDevice),
                            ComparedReport = DownloadAccsReport.GetAccountReport(_Account, aFilter.RefDate.StartDate, aFilter.RefDate.EndDate, aDevice)
                        };
                    });
                }
                catch (Exception ex)
                {
                    MyLog.Log.Print.Error("下载账户报告失败", ex);
                }
                finally
                {
                    aCallback(_Accounts);
                }
            });
            return true;
        }

        /// <summary>
        /// 导出账户对比报告：选择保存位置，写 CSV（标题一行，每行一个账户）
        /// </summary>
        public static void ExportCompareAccountReport(List<VCompareAccounts> aList, List<string> aTitles)
        {
            Microsoft.Win32.SaveFileDialog _Dialog = new Microsoft.Win32.SaveFileDialog() { Filter = "CSV|*.csv", FileName = "账户对比报告.csv" };
            if (_Dialog.ShowDialog() != true)
            {
                return;
            }
            StringBuilder _Text = new StringBuilder();
            _Text.AppendLine(string.Join(",", aTitles.Select(Quote)));
            foreach (VCompareAccounts _Row in aList)
            {
                _Text.AppendLine(string.Join(",", View.AccountRportControls.AccountReports.GetContentData(_Row).Select(Quote)));
            }
            File.WriteAllText(_Dialog.FileName, _Text.ToString(), new UTF8Encoding(true));
        }

        private static string Quote(string aValue)
        {
            return "\"" + (aValue ?? "").Replace("\"", "\"\"") + "\"";
        }
    }
}
