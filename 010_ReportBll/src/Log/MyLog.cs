using Pro.Common.Log;

namespace Report.Model.Log
{
    /// <summary>
    /// 报告界面与报告客户端的日志（报告业务层的日志）
    /// </summary>
    public static class MyLog
    {
        public static MyLogParent Log { get { return Report.Bll.Log.BllLog.Bll; } }
    }
}
