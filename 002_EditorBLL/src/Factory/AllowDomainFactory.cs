using System.Collections.Concurrent;
using System.Collections.Generic;
using Editor.Domain.Common;

namespace Editor.BLL.Factory
{
    /// <summary>
    /// 各账户允许的推广域名（PC 与移动），取自账户信息
    /// </summary>
    public static class AllowDomainFactory
    {
        private static readonly ConcurrentDictionary<string, List<string>> _PCDomains = new ConcurrentDictionary<string, List<string>>();

        private static readonly ConcurrentDictionary<string, List<string>> _MobileDomains = new ConcurrentDictionary<string, List<string>>();

        public static void SetAllowDomain(DBKey aKey, List<string> aPCDomains, List<string> aMobileDomains)
        {
            _PCDomains[aKey.Key] = aPCDomains ?? new List<string>();
            _MobileDomains[aKey.Key] = aMobileDomains ?? new List<string>();
        }

        /// <summary>
        /// 账户的 PC 推广域名（未设置为 null）
        /// </summary>
        public static List<string> GetPCAllowDomain(DBKey aKey)
        {
            List<string> _Domains;
            return _PCDomains.TryGetValue(aKey.Key, out _Domains) ? _Domains : null;
        }

        /// <summary>
        /// 账户的移动推广域名（未设置为 null）
        /// </summary>
        public static List<string> GetMobileAllowDomain(DBKey aKey)
        {
            List<string> _Domains;
            return _MobileDomains.TryGetValue(aKey.Key, out _Domains) ? _Domains : null;
        }
    }
}
