using System;
using System.IO;

namespace Pro.Common.Log
{
    /// <summary>
    /// 日志级别
    /// </summary>
    public enum LogLevel
    {
        Warn,
        Error
    }

    /// <summary>
    /// 日志：每个程序集一个文件 BaseDirectory/Log/程序集名.log
    /// </summary>
    public class MyLogParent
    {
        public static readonly LogLevel DefaultLogLevel = LogLevel.Warn;

        public MyLogParent(LogLevel aLevel, string aName)
        {
            this.Print = new LogPrint(aLevel, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", aName + ".log"));
        }

        /// <summary>
        /// 输出
        /// </summary>
        public LogPrint Print { get; }
    }

    /// <summary>
    /// 日志输出：写入不低于设定级别的条目
    /// </summary>
    public class LogPrint
    {
        private static readonly object _Lock = new object();
        private readonly LogLevel _Level;
        private readonly string _FilePath;

        public LogPrint(LogLevel aLevel, string aFilePath)
        {
            this._Level = aLevel;
            this._FilePath = aFilePath;
        }

        public void Error(Exception aEx)
        {
            this.Write(LogLevel.Error, aEx == null ? "" : aEx.ToString());
        }

        public void Error(string aMessage)
        {
            this.Write(LogLevel.Error, aMessage);
        }

        public void Error(string aMessage, Exception aEx)
        {
            this.Write(LogLevel.Error, aMessage + (aEx == null ? "" : Environment.NewLine + aEx));
        }

        public void Error(int aCode, Exception aEx)
        {
            this.Error(aCode.ToString(), aEx);
        }

        private void Write(LogLevel aLevel, string aText)
        {
            if (aLevel < this._Level)
            {
                return;
            }
            try
            {
                lock (_Lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(this._FilePath));
                    File.AppendAllText(this._FilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, aLevel, aText, Environment.NewLine));
                }
            }
            catch (IOException)
            {
                // 日志写不进文件时不影响调用方
            }
            catch (UnauthorizedAccessException)
            {
                // 同上
            }
        }
    }
}
