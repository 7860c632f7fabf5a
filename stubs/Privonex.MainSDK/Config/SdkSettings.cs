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

        /// <summary>
        /// 环境变量名：版本配置服务（stubs/UpdateServer）的地址
        /// </summary>
        public const string SoftServerVariable = "PRIVONEX_SDK_SOFT_SERVER";

        /// <summary>
        /// 默认的版本配置服务地址（与启动程序的更新服务相同）
        /// </summary>
        public const string DefaultSoftServer = "http://127.0.0.1:18080/";

        private static string softServer = null;

        /// <summary>
        /// 版本配置服务：环境变量 PRIVONEX_SDK_SOFT_SERVER，未设时为 http://127.0.0.1:18080/
        /// </summary>
        public static string SoftServer
        {
            get
            {
                string _Url = softServer;
                if (string.IsNullOrEmpty(_Url))
                {
                    _Url = Environment.GetEnvironmentVariable(SoftServerVariable);
                }
                if (string.IsNullOrEmpty(_Url))
                {
                    _Url = DefaultSoftServer;
                }
                return _Url.EndsWith("/") ? _Url : _Url + "/";
            }
            set { softServer = value; }
        }
    }
}
