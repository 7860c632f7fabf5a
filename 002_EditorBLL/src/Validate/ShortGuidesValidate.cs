/*
 * Checks a short navigation guide of two to four titled groups, each with two to four links. The
 * model overload converts through BShortGuides and passes the list on; the list overload walks the
 * groups checking title uniqueness and a 4–8 byte length, link count, each link's text uniqueness
 * and 4–14 byte length, URL presence and allowed domains, and finally a cap on the group's total
 * link-text bytes that shrinks as links are added. The first failure ends the walk, prefixed with
 * the group's position.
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
	public class ShortGuidesValidate
	{
		/// <summary>
		/// Null input or a null conversion result returns the same no-argument result as a passing
		/// check.
		/// </summary>
		public static ValidResult Validate(DBKey aKey, MShortGuides aValue)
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

				List<ShortGuidesType> list = BShortGuides.ConvertToAPIModel(aValue);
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

		public static ValidResult Validate(DBKey aKey, List<ShortGuidesType> aValues)
		{
			try
			{
				if (EditorConfig.IgnoreValidate == 1)
				{
					return ErrorManager.GetValidationResult();
				}

				if (aValues == null || aValues.Count < 2 || aValues.Count > 4)
				{
					return ErrorManager.GetValidationResult(16001);
				}

				Dictionary<string, string> dict = new Dictionary<string, string>();

				List<string> allowDomainList = AllowDomainFactory.GetPCAllowDomain(aKey);

				ValidResult result = new ValidResult();
				result.IsError = false;

				for (int i = 0; i < aValues.Count; i++)
				{
					// Prefix naming the group's position, with one suffix for each of the four
					// allowed indices.
					string message = "导航内容，";
					switch (i)
					{
						case 0:
							message += "第一个标题";
							break;
						case 1:
							message += "第二个标题";
							break;
						case 2:
							message += "第三个标题";
							break;
						case 3:
							message += "第四个标题";
							break;
					}

					ShortGuidesType temp = aValues[i];
					string title = temp.title;
					if (dict.ContainsKey(title))
					{
						result = ErrorManager.GetValidationResult(16004);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}
					dict[title] = title;

					// Byte count in the process's default encoding, so a character can count as
					// more than one byte.
					int titleLength = Encoding.Default.GetByteCount(title);

					if (titleLength > 8 || titleLength < 4)
					{
						result = ErrorManager.GetValidationResult(16002);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}

					if (temp.links == null || temp.links.Count < 2 || temp.links.Count > 4)
					{
						result = ErrorManager.GetValidationResult(16006);
						if (result.IsError)
						{
							result.Message = message + result.Message;
							break;
						}
					}

					// Cap on the summed link-text bytes for this group: 21 for two links, 19 for
					// three, 17 for four; the title is not included.
					int LinkCount = temp.links.Count;
					int LinkAllWeight = 21;
					if (LinkCount == 2)
					{
						LinkAllWeight = 21;
					}
					else if (LinkCount == 3)
					{
						LinkAllWeight = 19;
					}
					else
					{
						LinkAllWeight = 17;
					}

					Dictionary<string, string> valueDict = new Dictionary<string, string>();
					int allLinkWeight = 0;
					foreach (LinksType link in temp.links)
					{
						// Null text is treated as empty, so two null texts count as duplicates and
						// an empty text fails the 4-byte minimum.
						string value = link.text ?? string.Empty;

						if (valueDict.ContainsKey(value))
						{
							result = ErrorManager.GetValidationResult(16005);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}

						valueDict[value] = value;

						int linkValueInt = Encoding.Default.GetByteCount(value);
						if (linkValueInt > 14 || linkValueInt < 4)
						{
							result = ErrorManager.GetValidationResult(16003);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}

						allLinkWeight += linkValueInt;

						string url = link.url;
						if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(url.Trim()))
						{
							result = ErrorManager.GetValidationResult(11003);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}

						// A null or empty domain list, fetched once per call, turns this check
						// off.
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

					// Inner breaks only leave the link loop, so this carries a link error out of
					// the group loop before the cap check.
					if (result.IsError)
					{
						break;
					}

					// For example three 7-byte links sum to 21, over the cap of 19, giving 16009;
					// two links of 10 and 11 bytes sum to 21 and pass.
					if (allLinkWeight > LinkAllWeight)
					{
						if (LinkCount == 2)
						{
							result = ErrorManager.GetValidationResult(16007);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}
						else if (LinkCount == 3)
						{
							result = ErrorManager.GetValidationResult(16009);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}
						else
						{
							result = ErrorManager.GetValidationResult(16008);
							if (result.IsError)
							{
								result.Message = message + result.Message;
								break;
							}
						}
					}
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
