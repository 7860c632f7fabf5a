// Stand-in for the outside logging library SimpleLogger (class SimpleLog), which is not on NuGet.
// Only the members the launcher calls (Privonex.Startup.Log.MyLog): SetLogFile, Log(message), Log(exception), Severity.
// It writes real log lines to a daily file in the folder given to SetLogFile; the launcher passes null for every
// naming and format argument, so the file is always Log_{yyyy_MM_dd}.log in UTF-8, appended to.

using System;
using System.Diagnostics;
using System.IO;

namespace SimpleLogger
{
    /// <summary>
    /// 文件日志
    /// </summary>
    public static class SimpleLog
    {
        /// <summary>
        /// 日志级别
        /// </summary>
        public enum Severity
        {
            Info,
            Exception
        }

        private static readonly object _Lock = new object();
        private static string _LogDir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 设置日志目录（其余参数调用方均传 null/默认值）
        /// </summary>
        public static void SetLogFile(string aLogDir, string aPrefix, string aSuffix, string aExtension, string aDateFormat,
            string aTimeFormat, System.Text.Encoding aEncoding, bool aWriteStartMessage, bool aAppend, string aFileName)
        {
            _LogDir = aLogDir ?? AppDomain.CurrentDomain.BaseDirectory;
            if (aWriteStartMessage)
            {
                Log("Log started", Severity.Info, false, 0);
            }
        }

        /// <summary>
        /// 写一条消息；aShowCaller 为 true 时写出调用方法（跳过 aFramesToSkip 层）
        /// </summary>
        public static void Log(string aMessage, Severity aSeverity, bool aShowCaller, int aFramesToSkip)
        {
            Write(aSeverity, aShowCaller ? GetCaller(aFramesToSkip) : null, aMessage);
        }

        /// <summary>
        /// 写一个异常（含内部异常与堆栈）
        /// </summary>
        public static void Log(Exception aException, bool aShowCaller, int aFramesToSkip)
        {
            if (aException != null)
            {
                Write(Severity.Exception, aShowCaller ? GetCaller(aFramesToSkip) : null, aException.ToString());
            }
        }

        private static string GetCaller(int aFramesToSkip)
        {
            // 0: GetCaller, 1: Log, 2: 调用 Log 的方法
            var _Method = new StackFrame(2 + aFramesToSkip, false).GetMethod();
            return _Method == null ? null : _Method.DeclaringType?.FullName + "." + _Method.Name;
        }

        private static void Write(Severity aSeverity, string aCaller, string aText)
        {
            string _Line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + aSeverity + "] "
                + (string.IsNullOrEmpty(aCaller) ? string.Empty : aCaller + ": ") + aText + Environment.NewLine;
            lock (_Lock)
            {
                Directory.CreateDirectory(_LogDir);
                File.AppendAllText(Path.Combine(_LogDir, "Log_" + DateTime.Now.ToString("yyyy_MM_dd") + ".log"), _Line);
            }
        }
    }
}
