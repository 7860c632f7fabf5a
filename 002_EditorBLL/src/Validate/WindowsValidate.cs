/*
 * Validates window entries. The model overload converts an MWindows through
 * BWindows.ConvertToAPIModel and passes the list on; a null model or a null conversion is accepted
 * as is. The list overload requires at least 4 entries and checks each one in order: a unique
 * title, the title and description lengths, the URL, the allowed PC domain and the image. The
 * first failing entry stops the loop, and its message carries that entry's 1-based position.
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
    public class WindowsValidate
    {
        public static ValidResult Validate(DBKey aKey, MWindows aValue)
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
                List<WindowsType> apivalue = BWindows.ConvertToAPIModel(aValue);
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

        public static ValidResult Validate(DBKey aKey, List<WindowsType> aValues)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1)
                {
                    return ErrorManager.GetValidationResult();
                }
                // There is no upper limit on the count; null or fewer than 4 entries gives 11008.
                if (aValues == null || aValues.Count < 4)
                {
                    return ErrorManager.GetValidationResult(11008);
                }
                // Fetched once and shared by every entry; when it is null or empty, the domain
                // check is skipped.
                List<string> allowDomains = AllowDomainFactory.GetPCAllowDomain(aKey);

                // Holds the titles seen so far, compared case-sensitively, with a null title
                // counted as empty, so that duplicates are found in a single pass.
                Dictionary<string, string> titileDic = new Dictionary<string, string>();
                ValidResult result = new ValidResult { IsError = false };
                for (int i = 0; i < aValues.Count; i++)
                {
                    var pre = "第" + (i + 1) +"个：";

                    WindowsType value = aValues[i];
                    string title = value.title ?? string.Empty;
                    // A repeated title gives 11006 for the later entry, before its length is
                    // checked.
                    if (titileDic.ContainsKey(title))
                    {
                        result = ErrorManager.GetValidationResult(11006);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }
                    titileDic[title] = title;
                    int byteCount = Encoding.Default.GetByteCount(title.ToString());
                    // The title must be 2 to 16 bytes in Encoding.Default; for example, a
                    // 17-character ASCII title gives 11001.
                    if (byteCount > 16 || byteCount < 2)
                    {
                        result = ErrorManager.GetValidationResult(11001);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }

                    string des = value.description ?? string.Empty;
                    int byteCount1 = Encoding.Default.GetByteCount(des.ToString());
                    // The description is required: null becomes empty, which is 0 bytes and fails
                    // with 11002, as does anything over 16 bytes.
                    if (byteCount1 > 16 || byteCount1 < 2)
                    {
                        result = ErrorManager.GetValidationResult(11002);
                        if (result.IsError)
                        {
                            result.Message = pre + result.Message;
                            break;
                        }
                    }

                    string url = value.url;
                    // A null or whitespace-only URL gives 11003.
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
                    // The image is checked last, so an entry missing both a valid URL and an image
                    // reports the URL error.
                    if (string.IsNullOrEmpty(value.image))
                    {
                        result = ErrorManager.GetValidationResult(11005);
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
