using System;
using System.Collections.Generic;

namespace Pro.Common
{
    public static partial class MyTools
    {
        /// <summary>
        /// 地址的主机是否属于给定域名之一：aExact 为 true 时须与某个域名相同（不分大小写），
        /// 为 false 时也可为其子域名（同两参数的写法，各调用方都传 false：允许跳转的子域）
        /// </summary>
        public static bool ValidateDomain(List<string> aDomains, string aUrl, bool aExact)
        {
            if (!aExact || !ValidateDomain(aDomains, aUrl))
            {
                return ValidateDomain(aDomains, aUrl);
            }
            string _Url = aUrl.Trim();
            string _Host = new Uri(_Url.Contains("://") ? _Url : "http://" + _Url).Host;
            foreach (string _Domain in aDomains)
            {
                if (string.Equals((_Domain ?? string.Empty).Trim(), _Host, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
