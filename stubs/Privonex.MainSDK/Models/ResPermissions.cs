// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 产品权限集合
    /// </summary>
    public class ResPermissions
    {
        public EProduct ProId { get; set; }

        /// <summary>
        /// 权限明细（JSON 文本，调用方按产品反序列化）
        /// </summary>
        public object Details { get; set; }

        public string PName { get; set; }

        public string PerName { get; set; }

        /// <summary>
        /// 到期日
        /// </summary>
        public DateTime EDate { get; set; }
    }
}
