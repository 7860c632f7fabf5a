/*
 * Checks a list of 4–10 short PC sublinks. The model overload converts through BPCShortSublinks
 * and defers to the list overload, which checks each link's text for duplicates and a 4–14 byte
 * length, its URL for presence and allowed domains, and then the total text bytes across all
 * links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Editor.Domain;
using Editor.BLL.Factory;
using Editor.Domain.Error;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.EditorDB;
using Editor.BLL.EditorDB;
using Privonex.MainSDK.Config;
using Pro.QH360API.Model.Request.FengWuRequest;
using System.Web;
using Pro.Common;
using Pro.QH360API.Model.Request;
using Bootstrap2;

namespace Editor.BLL.Validate
{
	public class PCShortSublinksValidate
	{
		public static ValidResult Validate(DBKey aKey, MPCShortSublinks aValue)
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

				List<SublinksType> list = BPCShortSublinks.ConvertToAPIModel(aValue);

				if (list == null)
				{
					return ErrorManager.GetValidationResult();
				}

				return Validate(aKey, list);
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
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

				if (aValues == null || aValues.Count < 4 || aValues.Count > 10)
				{
					return ErrorManager.GetValidationResult(15001);
				}

				ValidResult result = new ValidResult();
				result.IsError = false;

				int allWeight = 0;

				Dictionary<string, string> dict = new Dictionary<string, string>();

				for (int i = 0; i < aValues.Count; i++)
				{
					// Prefix numbering the link from one, prepended to per-link error messages;
					// the duplicate error below returns without it.
					string message = "导航内容，第" + (i + 1) + "个链接";
					SublinksType temp = aValues[i];
					string value = temp.text ?? string.Empty;

					if (dict.ContainsKey(value))
					{
						//重复项
						return ErrorManager.GetValidationResult(15004);
					}

					dict[value] = value;

					// Byte count in the process's default encoding, so a character may count as
					// more than one byte.
					int valueInt = Encoding.Default.GetByteCount(value);
					if (valueInt > 14 || valueInt < 4)
					{
						result = ErrorManager.GetValidationResult(15002);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}

					// Only texts that passed the length check are added, since a length failure
					// breaks out first.
					allWeight += valueInt;

					string url = temp.url;
					if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(url.Trim()))
					{
						result = ErrorManager.GetValidationResult(11003);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}

					// Fetched again for every link; a null or empty list turns the domain check
					// off.
					List<string> allowDomainList = AllowDomainFactory.GetPCAllowDomain(aKey);

					//允许跳转的子域
					if (allowDomainList != null && allowDomainList.Count > 0 && !MyTools.ValidateDomain(allowDomainList, url, false))
					{
						result = ErrorManager.GetValidationResult(11004);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}
				}

				// Runs before the stored per-link error is returned, so a total above 56 takes
				// precedence; for example ten 6-byte texts sum to 60 and give 15003.
				if (allWeight > 56)
				{
					return ErrorManager.GetValidationResult(15003);
				}

				if (result.IsError)
				{
					return result;
				}

				return ErrorManager.GetValidationResult();
			}
			catch (Exception e)
			{
				ServiceLocator.GetLogParent().Print.Error(e);
			}

			return ErrorManager.GetValidationResult();
		}
	}
}
