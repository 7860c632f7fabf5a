/*
 * Writes log entries through SimpleLogger into AppConfig.TempFilePath. Both overloads share the
 * static IsInit flag, so the first call to either one creates the folder if it is missing and
 * calls SetLogFile, and later calls skip that setup.
 */
using System;
using AppConstants;

namespace Privonex.Startup.Log
{
    public class MyLog
    {
        private static bool IsInit = false;

        /// <summary>
        /// 输出日志,仅捕获异常
        /// </summary>
        public static void Log(Exception aExc = null)
        {
            // IsInit is set only after setup succeeds, so if CreateDirectory or SetLogFile throws,
            // the flag stays false and the next call tries again.
            if (!IsInit)
            {
                if (!System.IO.Directory.Exists(AppConfig.TempFilePath))
                {
                    System.IO.Directory.CreateDirectory(AppConfig.TempFilePath);
                }
                SimpleLogger.SimpleLog.SetLogFile(AppConfig.TempFilePath, null, null, null, null, null, null, false, true, null);
                IsInit = true;
            }

            if (aExc != null)
                SimpleLogger.SimpleLog.Log(aExc, true, 0);
        }

        //输出日志,捕获相关信息
        public static void Log(string aMessage = "", Exception aExc = null)
        {
            if (!IsInit)
            {
                if (!System.IO.Directory.Exists(AppConfig.TempFilePath))
                {
                    System.IO.Directory.CreateDirectory(AppConfig.TempFilePath);
                }
                SimpleLogger.SimpleLog.SetLogFile(AppConfig.TempFilePath, null, null, null, null, null, null, false, true, null);
                IsInit = true;
            }

            // The message is logged at Info even when it is empty, so a call that passes only an
            // exception still writes a blank Info entry first.
            SimpleLogger.SimpleLog.Log(aMessage, SimpleLogger.SimpleLog.Severity.Info, true, 0);
            if (aExc != null)
                SimpleLogger.SimpleLog.Log(aExc, true, 0);
        }
    }
}
