// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 本机硬件信息（c 处理器，cc 核数，m 内存，mac 网卡，rh/rw 屏幕高宽）
    /// </summary>
    public class ComputerInfo
    {
        public string c { get; set; }

        public int cc { get; set; }

        public string m { get; set; }

        public string mac { get; set; }

        public int rh { get; set; }

        public int rw { get; set; }

        /// <summary>
        /// 由各项算出的机器标识（MD5 十六进制）
        /// </summary>
        public string GetId()
        {
            string _Text = string.Join("|", c, cc, m, mac, rh, rw);
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(_Text))).ToLowerInvariant();
        }
    }
}
