/*
 * Validates mobile short sublinks. The model overload converts through
 * BMobileShortSublinks.ConvertToAPIModel and passes the list on. The list overload requires 4 to
 * 10 entries with unique texts, checks each text's byte length and URL, and adds up the text
 * bytes. After the loop the total is checked before any per-entry error is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bootstrap2;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.Domain.Error;
using Editor.BLL.EditorDB;
using Editor.BLL.Factory;
using Pro.Common;
using Pro.QH360API.Model.Request.FengWuRequest;

namespace Editor.BLL.Validate
{
    public class MobileShortSublinksValidate
    {
        public static ValidResult Validate(DBKey aKey, MMobileShortSublinks aValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                if (aValue == null)
                {
                    return ErrorManager.GetValidationResult();
                }

                List<SublinksType> apivalue = BMobileShortSublinks.ConvertToAPIModel(aValue);
                if (apivalue == null)
                {
                    return ErrorManager.GetValidationResult();
                }
                return Validate(aKey, apivalue);
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return ErrorManager.GetValidationResult();
        }

        public static ValidResult Validate(DBKey aKey, List<SublinksType> aValues)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }

                // A null list, fewer than 4 entries or more than 10 entries gives 15001.
                if (aValues == null || aValues.Count < 4 || aValues.Count > 10)
                {
                    return ErrorManager.GetValidationResult(15001);
                }

                ValidResult result = new ValidResult { IsError = false };
                int totalByteCount = 0;
                Dictionary<string, string> desDic = new Dictionary<string, string>();
                for (int i = 0; i < aValues.Count; i++)
                {
                    var pre = "第" + (i + 1) + "个：";
                    SublinksType value = aValues[i];
                    string text = value.text ?? string.Empty;

                    // A repeated text, compared case-sensitively with null counted as empty,
                    // returns 15004 at once, without the position prefix and without the
                    // total-length check.
                    if (desDic.ContainsKey(text))
                    {
                        return ErrorManager.GetValidationResult(15004);
                    }
                    desDic[text] = text;

                    int byteCount = Encoding.Default.GetByteCount(text);
                    // Each text must be 4 to 14 bytes in Encoding.Default, else 15002.
                    if (byteCount > 14 || byteCount < 4)
                    {
                        result = ErrorManager.GetValidationResult(15002);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }
                    // Only entries that pass the length check are added before any break, so the
                    // total covers the entries checked so far.
                    totalByteCount += byteCount;
                    string url = value.url;
                    if (url == null || string.IsNullOrEmpty(url.Trim()))
                    {
                        result = ErrorManager.GetValidationResult(11003);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }
                    // The PC allowed-domain list is fetched for each entry; a null or empty list
                    // skips the domain check.
                    List<string> allowDomains = AllowDomainFactory.GetPCAllowDomain(aKey);
                    if (allowDomains != null && allowDomains.Count > 0 && !MyTools.ValidateDomain(allowDomains, url))
                    {
                        result = ErrorManager.GetValidationResult(11004);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }
                }
                // Checked before the per-entry result, so an over-long total wins over an entry
                // error found in the loop. For example, five texts of 14 bytes reach 70, which is
                // over 56, so the result is 15003.
                if (totalByteCount> 56)
                {
                    return ErrorManager.GetValidationResult(15003);
                }
                if (result.IsError)
                {
                    return result;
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
