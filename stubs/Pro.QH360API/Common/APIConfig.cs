// Stand-in for the ad platform's API client: its settings, and the setting that names the local store.

using System;
using System.IO;

namespace Pro.QH360API.Common
{
    /// <summary>
    /// 接口配置
    /// </summary>
    public static class APIConfig
    {
        public static string ApiKey { get; set; }

        public static string ApiSecretID { get; set; }

        public static string ApiVersion { get; set; }

        public static string OAuthAppkey { get; set; }

        public static string OAuthAppsecret { get; set; }

        /// <summary>
        /// 本地存储文件夹（每个账户一个 JSON 文件，导出文件在其 files 子文件夹）。
        /// 默认：环境变量 PRO_QH360API_STORE，否则临时文件夹下的 Pro.QH360API.Store。
        /// </summary>
        public static string StoreFolder { get; set; } = DefaultStoreFolder();

        /// <summary>
        /// 每个账户每天的调用配额（QuotaRemain 由此递减）
        /// </summary>
        public static long DailyQuota { get; set; } = 100000;

        private static string DefaultStoreFolder()
        {
            string tFolder = Environment.GetEnvironmentVariable("PRO_QH360API_STORE");
            if (string.IsNullOrEmpty(tFolder))
            {
                tFolder = Path.Combine(Path.GetTempPath(), "Pro.QH360API.Store");
            }
            return tFolder;
        }
    }
}
