// Stand-in for the outside logging library SimpleLogger (class SimpleLog), which is not on NuGet.
// Only the members the launcher calls (Privonex.Startup.Log.MyLog): SetLogFile, Log(message), Log(exception), Severity.
// It writes real log lines to a daily file in the folder given to SetLogFile.

using System;
using System.Diagnostics;
using System.IO;
using System.Text;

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
        private static string _Prefix = "Log_";
        private static string _Suffix = string.Empty;
        private static string _Extension = "log";
        private static string _DateFormat = "yyyy_MM_dd";
        private static string _TimeFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static Encoding _Encoding = new UTF8Encoding(false);
        private static bool _Append = true;
        private static string _FileName;

        /// <summary>
        /// 设置日志文件；为 null 的参数取默认值。文件名为 {前缀}{日期}{后缀}.{扩展名}，除非给出固定文件名。
        /// </summary>
        public static void SetLogFile(string aLogDir, string aPrefix, string aSuffix, string aExtension, string aDateFormat,
            string aTimeFormat, Encoding aEncoding, bool aWriteStartMessage, bool aAppend, string aFileName)
        {
            lock (_Lock)
            {
                _LogDir = aLogDir ?? AppDomain.CurrentDomain.BaseDirectory;
                _Prefix = aPrefix ?? "Log_";
                _Suffix = aSuffix ?? string.Empty;
                _Extension = aExtension ?? "log";
                _DateFormat = aDateFormat ?? "yyyy_MM_dd";
                _TimeFormat = aTimeFormat ?? "yyyy-MM-dd HH:mm:ss.fff";
                _Encoding = aEncoding ?? new UTF8Encoding(false);
                _Append = aAppend;
                _FileName = aFileName;
                Directory.CreateDirectory(_LogDir);
                if (!_Append && File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
            }
            if (aWriteStartMessage)
            {
                Log("Log started", Severity.Info, false, 0);
            }
        }

        /// <summary>
        /// 当前日志文件的完整路径
        /// </summary>
        private static string FileName
        {
            get
            {
                string _Name = _FileName ?? (_Prefix + DateTime.Now.ToString(_DateFormat) + _Suffix + "." + _Extension);
                return Path.Combine(_LogDir, _Name);
            }
        }

        /// <summary>
        /// 写一条消息；aShowCaller 为 true 时写出调用方法（跳过 aFramesToSkip 层）
        /// </summary>
        public static void Log(string aMessage, Severity aSeverity, bool aShowCaller, int aFramesToSkip)
        {
            string _Caller = aShowCaller ? GetCaller(aFramesToSkip) : null;
            Write(aSeverity, _Caller, aMessage);
        }

        /// <summary>
        /// 写一个异常（含内部异常与堆栈）
        /// </summary>
        public static void Log(Exception aException, bool aShowCaller, int aFramesToSkip)
        {
            if (aException == null)
            {
                return;
            }
            string _Caller = aShowCaller ? GetCaller(aFramesToSkip) : null;
            Write(Severity.Exception, _Caller, aException.ToString());
        }

        private static string GetCaller(int aFramesToSkip)
        {
            // 0: GetCaller, 1: Log, 2: 调用 Log 的方法
            var _Method = new StackFrame(2 + aFramesToSkip, false).GetMethod();
            return _Method == null ? null : _Method.DeclaringType?.FullName + "." + _Method.Name;
        }

        private static void Write(Severity aSeverity, string aCaller, string aText)
        {
            string _Line = DateTime.Now.ToString(_TimeFormat) + " [" + aSeverity + "] "
                + (string.IsNullOrEmpty(aCaller) ? string.Empty : aCaller + ": ") + aText + Environment.NewLine;
            lock (_Lock)
            {
                Directory.CreateDirectory(_LogDir);
                File.AppendAllText(FileName, _Line, _Encoding);
            }
        }
    }
}
