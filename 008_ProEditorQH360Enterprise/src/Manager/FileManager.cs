/*
 * Supplies static application paths and two shell launch helpers. The log and temp path getters
 * pass their paths through GetDirectory, so reading either property creates the folder on demand.
 * The two launch methods catch every exception and log it instead of throwing to the caller.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Pro.EditorQH360Enterprise.Manager
{
    /// <summary>
    /// 文件管理类
    /// </summary>
    public class FileManager
    {
        #region 共用文件变量属性
        /// <summary>
        /// Public and writable; UserDataTempPath is recombined from it on each read, so changing
        /// this value also moves the temp folder.
        /// </summary>
        public static string SysBaseFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SysData");               //程序共用的数据存档文件

        public static string ProgramPath = AppDomain.CurrentDomain.BaseDirectory;                   //程序执行路径

        public static string ProgramLogPath                 //程序日志文件路径            
        {
            get
            {
                return GetDirectory(Path.Combine(ProgramPath, "log"));
            }
        }

        public static string UserDataTempPath               //用户项目的暂存目录
        {
            get { return GetDirectory(Path.Combine(SysBaseFilePath, "temp")); }
        }
        #endregion

        /// <summary>
        /// 获取目录，如不存在，则创建一个新的目录
        /// </summary>
        /// <param name="strDir"></param>
        /// <returns></returns>
        private static string GetDirectory(string strDir)
        {
            // Directory.CreateDirectory also creates any missing parent folders, so a missing
            // SysData folder is created together with temp.
            if (!Directory.Exists(strDir))
            {
                Directory.CreateDirectory(strDir);
            }
            return strDir;
        }

        /// <summary>
        /// 调用windows QQ
        /// </summary>
        public static void OpenOfficerQQ()
        {
            try
            {
                // UseShellExecute lets the system's default handler open the web address.
                Process.Start(new ProcessStartInfo("http://wpa.qq.com/msgrd?v=3&uin=123456789&site=qq&menu=yes") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Log.Print.Error("OpenOfficerQQ:", ex);
            }

        }

        /// <summary>
        /// 打开文件目录
        /// </summary>
        /// <param name="strpath"></param>
        public static void OpenFilePath(string strpath)
        {
            try
            {
                if (string.IsNullOrEmpty(strpath))
                {
                    return;
                }

                // Only web addresses (any text containing the case-sensitive "http") and existing
                // folders are opened; plain file paths are silently ignored.
                if ((strpath.IndexOf("http") >= 0) || (Directory.Exists(strpath)))
                {
                    Process.Start(new ProcessStartInfo(strpath) { UseShellExecute = true });
                }
            }
            catch (Exception ex)
            {
                Log.Print.Error("OpenFilePath:", ex);
            }

        }
    }
}
