// Stand-in for the Privonex sign-in SDK (an outside service that can't be had here): only the members the callers use.
using System.Collections.Generic;

namespace Privonex.MainSDK.Models
{
    /// <summary>
    /// 登录用户的信息
    /// </summary>
    public class ResGetInfo
    {
        public long Id { get; set; }

        public string UName { get; set; }

        public string Mobile { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// 各平台可绑定帐户数与已绑定数
        /// </summary>
        public List<ResPlatformPermission> Pers { get; set; } = new List<ResPlatformPermission>();

        /// <summary>
        /// 某平台的帐户数；没有记录时为 0/0
        /// </summary>
        public ResPlatformPermission GetPerByPT(EPlatform aPlatform)
        {
            if (Pers != null)
            {
                foreach (ResPlatformPermission item in Pers)
                {
                    if (item != null && item.PT == aPlatform)
                    {
                        return item;
                    }
                }
            }
            return new ResPlatformPermission() { PT = aPlatform };
        }
    }
}
