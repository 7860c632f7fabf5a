// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 版本配置（vc 最新版本号，vcl 最低可用版本号，url 安装包地址）
    /// </summary>
    public class Soft_Config
    {
        public string vc { get; set; }

        public string vcl { get; set; }

        /// <summary>
        /// 安装包地址（版本记录的 UpdateUrlPartial）
        /// </summary>
        public string url { get; set; }
    }
}
