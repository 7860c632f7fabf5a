using System.Reflection;
using Pro.Common.Log;

namespace Report.Bll.Log
{
    /// <summary>
    /// 报告业务层的日志
    /// </summary>
    public static class BllLog
    {
        public static readonly MyLogParent Bll = new MyLogParent(MyLogParent.DefaultLogLevel, Assembly.GetExecutingAssembly().GetName().Name);
    }
}
