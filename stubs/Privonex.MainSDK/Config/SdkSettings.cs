// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): the stand-in's own settings.
using System;
using System.IO;

namespace Privonex.MainSDK.Config
{
    /// <summary>
    /// 本地替身的设置
    /// </summary>
    public static class SdkSettings
    {
        /// <summary>
        /// 环境变量名：本地用户文件的路径
        /// </summary>
        public const string UserFileVariable = "PRIVONEX_SDK_USER_FILE";

        /// <summary>
        /// 默认的本地用户文件名（在程序目录下）
        /// </summary>
        public const string DefaultUserFileName = "PrivonexUsers.json";

        private static string userFile = null;

        /// <summary>
        /// 本地用户文件：环境变量 PRIVONEX_SDK_USER_FILE，未设时为程序目录下的 PrivonexUsers.json
        /// </summary>
        public static string UserFile
        {
            get
            {
                if (!string.IsNullOrEmpty(userFile))
                {
                    return userFile;
                }
                string _FromEnv = Environment.GetEnvironmentVariable(UserFileVariable);
                if (!string.IsNullOrEmpty(_FromEnv))
                {
                    return _FromEnv;
                }
                return Path.Combine(AppContext.BaseDirectory, DefaultUserFileName);
            }
            set { userFile = value; }
        }
    }
}
