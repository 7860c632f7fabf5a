// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.

namespace Privonex.MainSDK.GPlatform
{
    /// <summary>
    /// 平台请求
    /// </summary>
    public static class GHttpClient
    {
        /// <summary>
        /// 请求的终端（PC 或移动）
        /// </summary>
        public enum HttpType
        {
            PCHost,
            MobileHost
        }
    }
}
