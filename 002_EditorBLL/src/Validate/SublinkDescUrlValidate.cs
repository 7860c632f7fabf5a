/*
 * Validates a sub-link's destination URL. It must be non-empty and its trimmed text at most 1024
 * bytes under Encoding.Default. When the account has a mobile allowed-domain list, the URL must
 * also pass MyTools.ValidateDomain against that list.
 */
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Pro.Common;
using System;
using System.Text;

namespace Editor.BLL.Validate
{
   /// <summary>
   /// 子链-推广链接 验证
    /// </summary>
    public class SublinkDescUrlValidate
    {
        /// <summary>
        /// 验证
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Domain.Error.ValidResult Validate(DBKey aKey, string aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1) return ErrorManager.GetValidationResult();

                // String.IsNullOrEmpty covers both null and empty, and either gives 1051.
                if (aValue == null || String.IsNullOrEmpty(aValue))
                    return ErrorManager.GetValidationResult(1051);

                // The byte limit and the domain check both use the trimmed text, so surrounding
                // spaces do not count toward 1024 bytes. A value of only spaces is not empty, so
                // it passes the first check.
                string temp = aValue.Trim();
                if (Encoding.Default.GetByteCount(temp) > 1024)
                    return ErrorManager.GetValidationResult(53403);

                #region 白域名验证
                // A null or empty list means no domain restriction, and the domain check is
                // skipped.
                var allowDomain = BLL.Factory.AllowDomainFactory.GetMobileAllowDomain(aKey);
                //有白域名限制
                if (allowDomain != null && allowDomain.Count > 0)
                {
                    //域名不在白域名范围
                    if (!Pro.Common.MyTools.ValidateDomain(allowDomain, temp, false))
                        return ErrorManager.GetValidationResult(53601);
                }
                #endregion

                return ErrorManager.GetValidationResult();

            }
            catch (Exception ex)
            {
                // Exceptions from the domain lookup or the domain check are logged and end in the
                // no-argument result, the same one returned when validation is off.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return ErrorManager.GetValidationResult();
        }
    }//end so
}
