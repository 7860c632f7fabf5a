// Stand-in for the separate bidding product: its log and its file/link opener, called by the main
// program's bidding payment window.

using System;
using System.Diagnostics;
using System.IO;

namespace Pro.BidQH360.Client.Common
{
    /// <summary>
    /// 竞价客户端日志
    /// </summary>
    public class BidQH360ClientLog
    {
        public static readonly BidQH360ClientLog Client = new BidQH360ClientLog();

        public LogPrinter Print { get; } = new LogPrinter(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "BidQH360"));
    }

    /// <summary>
    /// 写日志文件（每天一个）
    /// </summary>
    public class LogPrinter
    {
        private readonly object mLock = new object();

        private readonly string mFolder;

        public LogPrinter(string aFolder)
        {
            this.mFolder = aFolder;
        }

        public void Error(object aMessage)
        {
            Write("ERROR", Convert.ToString(aMessage));
        }

        public void Error(string aMessage, Exception aException)
        {
            Write("ERROR", aMessage + " " + aException);
        }

        private void Write(string aLevel, string aText)
        {
            try
            {
                lock (this.mLock)
                {
                    Directory.CreateDirectory(this.mFolder);
                    File.AppendAllText(Path.Combine(this.mFolder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), DateTime.Now.ToString("HH:mm:ss.fff") + " " + aLevel + " " + aText + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// 打开文件或链接
    /// </summary>
    public static class ManagerFile
    {
        /// <summary>
        /// 客服链接（设置；为空时不打开）
        /// </summary>
        public static string OfficerUrl { get; set; } = "";

        /// <summary>
        /// 打开客服链接
        /// </summary>
        public static void OpenOfficerQQ()
        {
            OpenFilePath(OfficerUrl);
        }

        public static void OpenFilePath(string aPath)
        {
            if (string.IsNullOrEmpty(aPath))
            {
                return;
            }
            Process.Start(new ProcessStartInfo(aPath) { UseShellExecute = true });
        }
    }
}
