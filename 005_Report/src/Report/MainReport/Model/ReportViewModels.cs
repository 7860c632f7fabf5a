using System;
using Report.Model.MReportClient;

namespace Report.MainReport.Model
{
    /// <summary>
    /// 创建报告窗口的账户项
    /// </summary>
    public class MoudleAccountViewModel
    {
        public long VAccountID { get; set; }

        public string VAccountName { get; set; }

        public string LoginName { get; set; }

        public int VOnlineStatus { get; set; }
    }

    /// <summary>
    /// 报告文件的显示状态
    /// </summary>
    public class VReportFileNew : MReportFile
    {
        public void Copy(MReportFile aFile)
        {
            if (aFile == null)
            {
                return;
            }
            foreach (var _Property in typeof(MReportFile).GetProperties())
            {
                _Property.SetValue(this, _Property.GetValue(aFile));
            }
        }
    }
}
