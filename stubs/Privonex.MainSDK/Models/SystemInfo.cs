// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 操作系统信息（p 平台，sn 机器名，sp 补丁，v 版本，vf 完整版本）
    /// </summary>
    public class SystemInfo
    {
        public PlatformID p { get; set; }

        public string sn { get; set; }

        public string sp { get; set; }

        public string v { get; set; }

        public string vf { get; set; }

        /// <summary>
        /// 由各项算出的系统标识（MD5 十六进制）
        /// </summary>
        public string GetId()
        {
            string _Text = string.Join("|", p, sn, sp, v, vf);
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(_Text))).ToLowerInvariant();
        }
    }
}
