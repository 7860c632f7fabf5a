/*
 * Validates list entries. The model overload converts an MLists through BLists.ConvertToAPIModel
 * and calls the list overload with validateDes left false. The list overload requires at least 4
 * entries and checks each one in order: title, optional description, text, a minimum combined
 * length, URL presence and allowed PC domain. The first failure stops the loop, and its message is
 * prefixed with the 1-based entry number.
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
    public class ListsValidate
    {
        public static ValidResult Validate(DBKey aKey, MLists aValue)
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
                List<ListsType> apivalue = BLists.ConvertToAPIModel(aValue);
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
        public static ValidResult Validate(DBKey aKey, List<ListsType> aValues, bool validateDes = false)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                // There is no upper limit here; null or fewer than 4 entries gives 13005.
                if (aValues == null || aValues.Count < 4)
                {
                    return ErrorManager.GetValidationResult(13005);
                }
                // Fetched once before the loop and reused for every entry.
                List<string> allowDomains = AllowDomainFactory.GetPCAllowDomain(aKey);

                ValidResult result = new ValidResult { IsError = false };
                for (int i = 0; i < aValues.Count; i++)
                {
                    var pre = "第" + (i + 1) + "个：";
                    ListsType value = aValues[i];
                    string title = value.title ?? string.Empty;
                    int byteCount = Encoding.Default.GetByteCount(title);
                    // The title must be 2 to 28 bytes in Encoding.Default; a null title counts as
                    // empty and gives 13001.
                    if (byteCount > 28 || byteCount < 2)
                    {
                        result = ErrorManager.GetValidationResult(13001);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }
                    string des = value.description;
                    // Stays 0 when the description is absent, so an absent description adds
                    // nothing to the combined total below.
                    int byteCount1 = 0;
                    if (!string.IsNullOrEmpty(des))
                    {
                        byteCount1 = Encoding.Default.GetByteCount(des.ToString());
                        // A description that is present must be 2 to 12 bytes; an absent one fails
                        // with 13002 only when validateDes is true.
                        if (byteCount1 > 12 || byteCount1 < 2)
                        {
                            result = ErrorManager.GetValidationResult(13002);
                            if (result.IsError)
                            {
                                result.Message = pre + result.Message;
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (validateDes)
                        {
                            result = ErrorManager.GetValidationResult(13002);
                            if (result.IsError)
                            {
                                result.Message = pre + result.Message;
                                break;
                            }
                        }
                    }
                    string text = value.text ?? string.Empty;
                    int numb = Encoding.Default.GetByteCount(text);
                    // The text must be 2 to 12 bytes, else 13003.
                    if (numb > 12 || numb < 2)
                    {
                        result = ErrorManager.GetValidationResult(13003);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }
                    string click = value.clicktitle ?? string.Empty;
                    int byteCount3 = Encoding.Default.GetByteCount(click.ToString());
                    // Title, description, text and click title together must be at least 20 bytes.
                    // For example, a title of 8, no description, text of 6 and click title of 4
                    // add up to 18, which gives 13004. The click title has no limit of its own.
                    if (byteCount + byteCount1 + numb + byteCount3 < 20)
                    {
                        result = ErrorManager.GetValidationResult(13004);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }

                    string url = value.url;
                    // A null or whitespace-only URL gives 11003; the domain check after it runs
                    // only when the loop has not broken.
                    if (url == null || string.IsNullOrEmpty(url.Trim()))
                    {
                        result = ErrorManager.GetValidationResult(11003);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }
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
                // Returns the error of the entry that broke the loop; otherwise the no-argument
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
