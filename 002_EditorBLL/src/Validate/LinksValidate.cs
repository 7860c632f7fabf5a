/*
 * Validates link entries. The model overload converts an MLinks through BLinks.ConvertToAPIModel
 * and passes the list on; a null model or a null conversion is accepted as is. The list overload
 * requires 2 to 10 entries and checks each entry in order: a unique description, then the
 * description, text and URL lengths and the allowed PC domains. It stops at the first failure, and
 * the error message is prefixed with the entry's 1-based position.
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
    public class LinksValidate
    {
        public static ValidResult Validate(DBKey aKey, MLinks aValue)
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

                List<LinksType> apivalue = BLinks.ConvertToAPIModel(aValue);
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

        public static ValidResult Validate(DBKey aKey, List<LinksType> aValues)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }

                // A null list, fewer than 2 entries or more than 10 entries gives 14002.
                if (aValues == null || aValues.Count < 2 || aValues.Count > 10)
                {
                    return ErrorManager.GetValidationResult(14002);
                }

                // Holds the descriptions seen so far, compared case-sensitively, so that a
                // repeated description is caught; a null description counts as empty.
                Dictionary<string, string> desDic = new Dictionary<string, string>();
                ValidResult result = new ValidResult { IsError = false };
                for (int i = 0; i < aValues.Count; i++)
                {
                    // The prefix gives the 1-based entry number, for example "第3个：" for the third
                    // entry, and is put in front of the error message.
                    var pre = "第" + (i + 1) +"个：";
                    LinksType value = aValues[i];
                    var des = value.dece ?? string.Empty;
                    if (desDic.ContainsKey(des))
                    {
                        // The loop breaks only when the returned result is an error; otherwise it
                        // goes on to the next check.
                        result = ErrorManager.GetValidationResult(14004);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }
                    desDic[des] = des;
                    // The description must be 4 to 8 bytes in Encoding.Default, so an empty
                    // description fails with 14003.
                    int byteCount = Encoding.Default.GetByteCount(des.ToString());
                    if (byteCount > 8 || byteCount < 4)
                    {
                        result = ErrorManager.GetValidationResult(14003);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }

                    string text = value.text ?? string.Empty;
                    int numb = Encoding.Default.GetByteCount(text);
                    // The link text must be 15 to 76 bytes; null is counted as empty and fails.
                    if (numb > 76 || numb < 15)
                    {
                        result = ErrorManager.GetValidationResult(14001);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }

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
                    // The PC allowed-domain list is fetched again for each entry; when it is null
                    // or empty, the domain check is skipped.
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
                // Returns the error from the entry that broke the loop; otherwise the no-argument
                // result.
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
