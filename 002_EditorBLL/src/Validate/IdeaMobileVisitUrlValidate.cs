/*
 * Validates a mobile visit URL: its byte length, then the account's allowed mobile domains, then
 * the URL format.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bootstrap2;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.BLL.Factory;using Pro.Common;

namespace Editor.BLL.Validate
{
    public class IdeaMobileVisitUrlValidate
    {
        public static ValidResult Validate(DBKey aKey, string aMobileVisitUrl)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                // An empty or null URL is accepted, because this field is optional.
                if (string.IsNullOrEmpty(aMobileVisitUrl))
                {
                    return ErrorManager.GetValidationResult();
                }

                List<string> allowDomains = AllowDomainFactory.GetMobileAllowDomain(aKey);
                string value = (aMobileVisitUrl == null ? "" : aMobileVisitUrl.Trim());
                // The trimmed URL may be at most 1024 bytes in Encoding.Default; otherwise the
                // result is 1047.
                if (Encoding.Default.GetByteCount(value) > 1024)
                {
                    return ErrorManager.GetValidationResult(1047);
                }
                // The domain check is skipped when the allowed-domain list is null or empty.
                if (allowDomains != null && allowDomains.Count > 0 && !MyTools.ValidateDomain(allowDomains, value))
                {
                    return ErrorManager.GetValidationResult(10410);
                }
                // The format check runs last, so a URL with a disallowed domain reports 10410 and
                // not 1003.
                if (!MyTools.IsValidUrl(value))
                {
                    return ErrorManager.GetValidationResult(1003);
                }
                return ErrorManager.GetValidationResult();
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ErrorManager.GetValidationResult();
        }
    }
}
