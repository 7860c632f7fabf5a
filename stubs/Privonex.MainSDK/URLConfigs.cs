// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using Privonex.MainSDK.Config;

namespace Privonex.MainSDK
{
    /// <summary>
    /// 版本配置名与安装包地址；地址都在 SdkSettings.SoftServer（本机）下
    /// </summary>
    public static class URLConfigs
    {
        /// <summary>
        /// 企业版编辑器的版本配置名
        /// </summary>
        public const string EditorDianjing_UpdateConfigName = "EditorQH360Enterprise";

        /// <summary>
        /// 代理版编辑器的版本配置名
        /// </summary>
        public const string EditorDianjingAgency_UpdateConfigName = "EditorQH360EnterpriseAgency";

        public static string EditorDianjing_DownloadHost { get { return PackageUrl("EditorDianjing"); } }

        public static string EditorShenma_DownloadHost { get { return PackageUrl("EditorShenma"); } }

        public static string EditorBaidu_DownloadHost { get { return PackageUrl("EditorBaidu"); } }

        public static string EditorTencent_DownloadHost { get { return PackageUrl("EditorTencent"); } }

        public static string EditorWeixin_DownloadHost { get { return PackageUrl("EditorWeixin"); } }

        public static string XLPlat_DownloadHost { get { return PackageUrl("XLPlat"); } }

        /// <summary>
        /// 安装包地址：{SoftServer}packages/{名}.msi?from=appstore（调用方在后面接 &amp;uid=...）
        /// </summary>
        private static string PackageUrl(string aName)
        {
            return SdkSettings.SoftServer + "packages/" + aName + ".msi?from=appstore";
        }
    }
}
