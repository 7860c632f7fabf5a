/*
 * Holds static startup settings: a default version entry whose Version is read from the running
 * assembly, the server address, and three file paths placed beside the executable.
 */
using System;
using System.IO;
using Privonex.Startup.Common;
using Privonex.Startup.Model;

namespace AppConstants
{
    #region AppConfig
    
    class AppConfig
    {
        internal static Privonex.Startup.Model.ConfigItem DefaultConfig = new Privonex.Startup.Model.ConfigItem()
        {
            Hash = FrmMsg.LocalConfigName,
            ExeName = FrmMsg.StartupExe,
            UpdateTag = FrmMsg.UptTag,
            Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString()
        };
        internal static string ServerUrl = FrmMsg.UpdConfigName;
        /// <summary>
        /// Every path is joined to AppDomain.CurrentDomain.BaseDirectory, so the files resolve next
        /// to the executable whatever the current working directory is.
        /// </summary>
        internal static string ConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FrmMsg.LocalConfigFile);
        internal static string DataFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FrmMsg.UpdConfigFile);
        internal static string TempFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, FrmMsg.DefUpdPkg);
    }

    #endregion AppConfig
}
