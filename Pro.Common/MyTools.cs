using System;
using System.Collections.Generic;

namespace Pro.Common
{
    /// <summary>
    /// 常用小工具
    /// </summary>
    public static class MyTools
    {
        /// <summary>
        /// 新的 Guid 字符串
        /// </summary>
        public static string NewGuid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 当前时间
        /// </summary>
        public static DateTime CurrentDateTime()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// 是否为带主机的 http/https 地址（不带协议的按 http:// 解析）
        /// </summary>
        public static bool IsValidUrl(string aUrl)
        {
            if (string.IsNullOrWhiteSpace(aUrl))
            {
                return false;
            }
            string _Url = aUrl.Trim();
            Uri _Uri;
            return Uri.TryCreate(_Url.Contains("://") ? _Url : "http://" + _Url, UriKind.Absolute, out _Uri)
                && (_Uri.Scheme == Uri.UriSchemeHttp || _Uri.Scheme == Uri.UriSchemeHttps) && _Uri.Host.Contains(".");
        }

        /// <summary>
        /// 地址的主机是否属于给定域名之一（等于该域名或为其子域名，不分大小写）；
        /// 不带协议的地址按 http:// 解析，解析不了的地址不属于任何域名
        /// </summary>
        public static bool ValidateDomain(List<string> aDomains, string aUrl)
        {
            if (string.IsNullOrWhiteSpace(aUrl))
            {
                return false;
            }
            string _Url = aUrl.Trim();
            Uri _Uri;
            if (!Uri.TryCreate(_Url.Contains("://") ? _Url : "http://" + _Url, UriKind.Absolute, out _Uri))
            {
                return false;
            }
            string _Host = _Uri.Host.ToLowerInvariant();
            foreach (string _Domain in aDomains)
            {
                string _Allowed = (_Domain ?? string.Empty).Trim().ToLowerInvariant();
                if (_Allowed.Length > 0 && (_Host == _Allowed || _Host.EndsWith("." + _Allowed)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
