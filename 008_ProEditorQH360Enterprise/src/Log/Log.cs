using Pro.Common.Log;

namespace Pro.EditorQH360Enterprise
{
    /// <summary>
    /// 主程序日志（写入 Log/Pro.EditorQH360Enterprise.log）
    /// </summary>
    public static class Log
    {
        private static readonly MyLogParent _Log = new MyLogParent(MyLogParent.DefaultLogLevel, "Pro.EditorQH360Enterprise");

        /// <summary>
        /// 输出
        /// </summary>
        public static LogPrint Print { get { return _Log.Print; } }
    }
}
