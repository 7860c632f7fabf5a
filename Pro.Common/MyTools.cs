using System;
using System.Collections.Generic;

namespace Pro.Common
{
    /// <summary>
    /// 常用小工具
    /// </summary>
    public static partial class MyTools
    {
        /// <summary>
        /// 点击率存为整数时乘的倍数（万分之一）
        /// </summary>
        public const int CtrMultiples = 10000;

        /// <summary>
        /// 当天实时报告数据存放的日期
        /// </summary>
        public const string MinDate = "1900-01-01";

        /// <summary>
        /// 报告请求的日期格式
        /// </summary>
        public const string FormatData = "yyyy-MM-dd";

        /// <summary>
        /// 报告花费保存的格式（四位小数）
        /// </summary>
        public const string FORMATE_COST = "0.0000";

        /// <summary>
        /// 数据写入本地库失败时的日志文字
        /// </summary>
        public const string DATA_SQLLITE_SAVE_ERROR = "数据保存到本地数据库失败";

        /// <summary>
        /// 由新 Guid 得到的长整数 ID
        /// </summary>
        public static long GuidToLongID()
        {
            return BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
        }

        /// <summary>
        /// 按编号取资源文本：资源表不在代码里，返回编号本身（同 StringTable）
        /// </summary>
        public static string ResourceManager(string aCode)
        {
            return aCode;
        }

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

        /// <summary>
        /// 文件大小的文字（B、KB、MB、GB，保留两位小数）
        /// </summary>
        public static string GetFileSizeStr(long aSize)
        {
            string[] _Units = { "B", "KB", "MB", "GB" };
            double _Size = aSize;
            int _Unit = 0;
            while (_Size >= 1024 && _Unit < _Units.Length - 1)
            {
                _Size /= 1024;
                _Unit++;
            }
            return _Size.ToString("0.##") + _Units[_Unit];
        }

        /// <summary>
        /// 重复标记：由判断重复的各字段值连成，值相同的行标记相同
        /// </summary>
        public static string GetRepeatTag(params string[] aValues)
        {
            return string.Join("\t", aValues);
        }

        /// <summary>
        /// 多线程共用的计数加一
        /// </summary>
        public static int CountIncrement(ref int aCount)
        {
            return System.Threading.Interlocked.Increment(ref aCount);
        }

        /// <summary>
        /// 多线程共用的计数加一
        /// </summary>
        public static long CountIncrement(ref long aCount)
        {
            return System.Threading.Interlocked.Increment(ref aCount);
        }
    }
}
